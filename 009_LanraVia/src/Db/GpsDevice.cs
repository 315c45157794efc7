/*
 * Presents a GPS data provider as a folder entry. When the device can download and a temp folder
 * is given, Source becomes a .qvmdb path in that folder, built from the filtered device name and
 * the current time.
 */
using System.IO;
using LanraVia.Files;


namespace LanraVia.Db
{
    /// <summary>
    /// Files für QLOUD und Files Manager
    /// </summary>
    public class GpsDevice : FolderItem
    {


        public GpsDevice(Gps.IGpsDataProvider gps, string tmpfolder)
        {
            Properties = new FileProperties(false);
            ExternalDataProvider = gps;
            Name = gps.Name;
            if (gps.CanDownload() && !string.IsNullOrEmpty(tmpfolder))
            {
                Source = Path.Combine(tmpfolder, HelperX.Filter_09azAZ(gps.Name, true) + "_" + HelperX.DateToString(System.DateTime.Now, false)) + ".qvmdb";
            }
        }

        public Gps.IGpsDataProvider Gps => ExternalDataProvider as Gps.IGpsDataProvider;

    }

}
