/*
 * Contract for a cloud storage service. It reports connection status, lists files of a subtype,
 * returns account info, initialises for a chosen cloud with progress reporting, and uploads a
 * local file.
 */
using LanraVia.Db;
using LanraVia.Declares;
using LanraVia.Files;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Live.Cloud
{
    public enum ConnectionStatus { Disconnected, Connected, Error }

    public interface ICloudServices : IExternalDataProvider
    {
        ConnectionStatus Status { get; }
        Task<List<FileProperties>> GetFiles(Subtype subtype);
        Task<bool> Connect();
        Task<string> GetAccountInfo();
        Task<bool> Init(Clouds.eExport which_cloud, ReportProgressDelegate reportprogress);
        Task<bool> Upload(string localpathfile);
    }
}
