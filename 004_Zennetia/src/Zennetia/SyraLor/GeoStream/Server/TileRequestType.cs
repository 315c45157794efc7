namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Type of server layer.
    /// </summary>
    public enum TileRequestType
    {
        /// <summary>
        /// Zero means no request type.
        /// </summary>
        NoReq = 0,

        GBMap = 1,

        Wms = 2,

        Traffic = 3,

        GSRenderer = 4,

        ImageUnderlay = 5
    }
}
