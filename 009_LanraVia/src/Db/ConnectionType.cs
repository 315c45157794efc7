/*
 * Numbers connection kinds in bands: Folder at 0, cloud from 10, FTP from 20 and the device list
 * at 30.
 */
using LanraVia.Files;

namespace LanraVia.Db
{
    public enum ConnectionType
    {
        Folder = 0,

        // cloud
        Cloud = 10,
        DropBox = Cloud + 1,
        OneDrive = Cloud + 2,

        // ftp
        Ftp = 20,
        FtpServer = Ftp + 1,

        GpsDeviceList = 30,
        /// <summary>
        /// These continue their bands after the earlier members: DropboxToken is 13, OneDriveToken
        /// 14 and FtpAccount 22.
        /// </summary>
        DropboxToken = Cloud + 3,
        OneDriveToken = Cloud + 4,
        FtpAccount = Ftp + 2,
    }


}
