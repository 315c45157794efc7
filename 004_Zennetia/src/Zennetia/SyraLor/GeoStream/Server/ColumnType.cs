namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Type of database column.
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// A string column.
        /// </summary>
        STRING,
        /// <summary>
        /// A number column. Integers are sorted by value.
        /// </summary>
        NUMBER
    }
}
