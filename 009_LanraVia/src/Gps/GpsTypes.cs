using LanraVia.Db;

namespace LanraVia.Gps
{
    /// <summary>The capacity limits a GPS data provider reports for its device.</summary>
    public class GpsDeviceLimits
    {
    }

    /// <summary>The position a GPS listener last received.</summary>
    public class CurrentLocation
    {
    }

    /// <summary>A connected GPS device shown as a folder of its content.</summary>
    public class GpsDeviceEx : FolderEx
    {
        public GpsDeviceEx(GpsDevice device) : base(device, null)
        {
        }
    }

    /// <summary>The folder listing the connected GPS devices.</summary>
    public class GpsDeviceListEx : FolderEx
    {
        public GpsDeviceListEx(FolderItem folder, IDbOperations dboperations) : base(folder, dboperations)
        {
        }
    }
}
