namespace Zennetia.SyraLor
{
    /// <summary>
    /// Specifies how a query value is compared
    /// </summary>
    public enum QueryType : int
    {
        /// <summary>
        /// Greater than the value
        /// </summary>
        GREATER = 0,
        /// <summary>
        /// Less than the value
        /// </summary>
        LESS = 1,
        /// <summary>
        /// Equal to the value
        /// </summary>
        EQUALS = 2,
        /// <summary>
        /// Contains the value
        /// </summary>
        CONTAINS = 3
    }
}
