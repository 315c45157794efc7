/*
 * Request stages numbered implicitly, from New = 0 to RenderingTraffic = 13.
 */
namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents progress of a http request
    /// </summary>
    public enum RequestStatus
    {
        New,
        Queued,
        Processing,
        QueryingSatellite,
        RetrievingAuthSatellite,
        RetrievingAuthDGSatellite,
        Rendering,
        FetchingWMS,
        GettingFallbackTile,
        /// <summary>
        /// None is 9, not 0, so the default value of this enum is New.
        /// </summary>
        None,
        SlicingSuperTile,
        CachingSuperTile,

        FetchingTraffic,
        RenderingTraffic,
    }
}
