namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>net48 keeps this attribute internal; ViewModel uses it on an out parameter.</summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        public NotNullWhenAttribute(bool returnValue) { ReturnValue = returnValue; }
        public bool ReturnValue { get; }
    }
}
