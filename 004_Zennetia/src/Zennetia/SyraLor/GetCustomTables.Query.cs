namespace Zennetia.SyraLor
{
    public partial class CustomIndex
    {
        /// <summary>
        /// The attribute value a text value is stored under in this index: the text after the
        /// index's corrections.
        /// </summary>
        internal object EnumerateAttribute(string value)
        {
            return ApplyTransforms(value);
        }
    }
}
