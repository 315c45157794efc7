namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// The spatial reference systems for maps
    /// </summary>
    public enum SRS
    {
        /// <summary>
        /// Represents All`s WGS84 projection, used for zoom level
        /// </summary>
        None = 0,
        /// <summary>
        /// Represents EPSG-4326 spatial reference system
        /// </summary>
        EPSG4326 = 1,
        /// <summary>
        /// Represents EPSG-3857 spatial reference system
        /// </summary>
        EPSG3857 = 2,
        /// <summary>
        /// Represents EPSG-3395 spatial reference system
        /// </summary>
        EPSG3395 = 3,
        Other = 4 // the SRS is taken from the layer URL
    }
}
