/*
 * Status callback, and the platform contract a drop worker uses to build send and settings
 * controls, import a received package, and describe the destination for a data type.
 */
using LanraVia.Db;
using System.Threading.Tasks;

namespace LanraVia.NetDrop
{
    public delegate void StatusChangedDelegate(string status);

    public interface IWorkerPlatform
    {
        object CreateSendParameterControl(string info);
        Task<string> DoImport(DropPackage package);
        string GetDestinationInfo(EnumsConsts.eDatatypes datatype);
        object SettingsControl();
        DropSettings SettingsInstance { get; set; }
    }
}
