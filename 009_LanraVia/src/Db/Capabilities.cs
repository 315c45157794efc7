/*
 * Describes an external data source. Marks can be sent to it, received from it and removed from
 * it, and files can be downloaded from it, all through Task-returning methods. Each provider
 * reports a Flags enum saying which of these operations it supports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public interface IExternalDataProvider
    {
        Capabilities Capabilities { get;  }

        Task Send(List<IMarkEx> marks);

        Task Remove(IMarkEx markex);
        Task<List<IMarkEx>> Receive();
        Task<bool> Download(Files.FileProperties file, string localpath);

        string Name { get; set; }
        string Info { get; }
        string StatusText { get; }
        object SendParameterControl(Selection selection, ReportProgressDelegate progress);
    }


    [Flags()]
    public enum Capabilities
    {
        None = 0,
        UploadWP = 0x1,
        UploadTracks = 0x2,
        UploadRoutes = 0x4,
        UploadMaps = 0x8,
        UploadDatabases = 0x10,

        DownloadWP = 0x20,
        DownloadTracks = 0x40,
        DownloadRoutes = 0x80,
        DownloadTcx = 0x100,
        DownloadDatabases = 0x200,
        Delete = 0x400,
        DownloadPhotos = 0x800,
        DownloadFit = 0x1000,

        Location = 0x100000,
        UploadMapFiles = 0x00200000,

        /// <summary>
        /// Combines the six upload bits, 0x1F | 0x200000 = 0x20001F, so testing (caps &amp;
        /// AllUpload) != 0 detects any upload support, while testing equality would require all six
        /// bits.
        /// </summary>
        AllUpload = UploadWP | UploadTracks | UploadRoutes | UploadMaps | UploadDatabases | UploadMapFiles,

        /// <summary>
        /// Shares the value 0x200000 with UploadMapFiles, so a bit test cannot tell the two names
        /// apart.
        /// </summary>
        __test = UploadMapFiles,
    }



}
