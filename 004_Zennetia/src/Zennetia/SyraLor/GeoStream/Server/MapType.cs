namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Type of map.
    /// </summary>
    public enum MapType
    {
        /// <summary>
        /// Represents primary map layer
        /// </summary>
        LocalMap,
        /// <summary>
        /// Represents an overlay map layer
        /// </summary>
        MapOverlay
    }
}
