/*
 * Answers, from an external data provider's Capabilities flags, whether data can be sent to it or
 * fetched from it. The selection-based upload check also refuses a cloud service that is not
 * connected. The two parameterless checks look at the flags only.
 */
using LanraVia.Live.Cloud;

namespace LanraVia.Db
{
    public static class DataProviderHelper
    {
        /// <summary>
        /// Each datatype needs its own upload flag: a Track selection passes only if UploadTracks
        /// is set. Any datatype outside the five listed, such as RouteWP, returns false.
        /// </summary>
        public static bool CanUpload(this IExternalDataProvider device, Selection selection)
        {
            if (device == null)
                return false;
            // Only providers that also implement ICloudServices have a connection status; other
            // providers skip this check.
            if (device is ICloudServices service && service.Status != ConnectionStatus.Connected)
                return false;
            if ((selection.Datatype == EnumsConsts.eDatatypes.Waypoint && device.Capabilities.HasFlag(Capabilities.UploadWP)) ||
                (selection.Datatype == EnumsConsts.eDatatypes.Route && device.Capabilities.HasFlag(Capabilities.UploadRoutes)) ||
                (selection.Datatype == EnumsConsts.eDatatypes.Track && device.Capabilities.HasFlag(Capabilities.UploadTracks)) ||
                (selection.Datatype == EnumsConsts.eDatatypes.Map && device.Capabilities.HasFlag(Capabilities.UploadMaps)) ||
                (selection.Datatype == EnumsConsts.eDatatypes.Database && device.Capabilities.HasFlag(Capabilities.UploadDatabases)))
                return true;
            return false;
        }

        /// <summary>
        /// True when any one of the five upload flags is set; unlike the overload above, it checks
        /// neither a selection nor a connection status.
        /// </summary>
        public static bool CanUpload(this IExternalDataProvider device)
        {
            return
                device.Capabilities.HasFlag(Capabilities.UploadWP) ||
                device.Capabilities.HasFlag(Capabilities.UploadRoutes) ||
                device.Capabilities.HasFlag(Capabilities.UploadTracks) ||
                device.Capabilities.HasFlag(Capabilities.UploadMaps) ||
                device.Capabilities.HasFlag(Capabilities.UploadDatabases);
        }

        /// <summary>
        /// True when any of the seven download flags is set; there is no per-datatype download
        /// check.
        /// </summary>
        public static bool CanDownload(this IExternalDataProvider device)
        {
            return device.Capabilities.HasFlag(Capabilities.DownloadWP) ||
                device.Capabilities.HasFlag(Capabilities.DownloadRoutes) ||
                device.Capabilities.HasFlag(Capabilities.DownloadTracks) ||
                device.Capabilities.HasFlag(Capabilities.DownloadTcx) ||
                device.Capabilities.HasFlag(Capabilities.DownloadFit) ||
                device.Capabilities.HasFlag(Capabilities.DownloadPhotos) ||
                device.Capabilities.HasFlag(Capabilities.DownloadDatabases);
        }

    }
}
