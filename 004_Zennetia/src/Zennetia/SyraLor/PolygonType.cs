namespace Zennetia.SyraLor
{
    /// <summary>
    /// Specifies the type of a polygon
    /// </summary>
    public enum PolygonType : int
    {
        /// <summary>
        /// A large water area
        /// </summary>
        LARGE_WATER	= 0x01,
        /// <summary>
        /// A small water area
        /// </summary>
        SMALL_WATER	= 0x02,
        /// <summary>
        /// Regular land
        /// </summary>
        LAND		= 0x04,
        /// <summary>
        /// A large urban area
        /// </summary>
        LARGE		= 0x08,
        /// <summary>
        /// A small urban area
        /// </summary>
        SMALL		= 0x10,
        /// <summary>
        /// A simple area
        /// </summary>
        SIMPLE		= 0x20,
        /// <summary>
        /// A super simple area (no tiling)
        /// </summary>
        SUPER_SIMPLE		= 0x40,
        /// <summary>
        /// Any of the above options
        /// </summary>
        ALL	= 0xff
    }

}
