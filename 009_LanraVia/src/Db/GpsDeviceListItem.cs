using LanraVia.Files;

namespace LanraVia.Db
{
    
    /// <summary>
    /// Liste der marken (Garmin) GPS devices
    /// </summary>
    public class GpsDeviceListItem : FolderItem
    {

    }
}
