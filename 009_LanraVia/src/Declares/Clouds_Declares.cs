/*
 * Enumerations used as settings values: cloud targets, export destinations and formats, folder
 * sources, search origin, compass mode and map display mode.
 */
using System;

namespace LanraVia.Declares
{
    public class Clouds
    {
        /// <summary>
        /// The values are spaced 0, 10 and 50 rather than numbered in sequence, so code that stores
        /// them must use these numbers.
        /// </summary>
        public enum eClouds
        {
            Skydrive = 0,
            Dropbox_todo_ = 10,
            FTP_todo_ = 50,
        } //eClouds

        /// <summary>
        /// Destination bits are 1 to 16 and format bits are 32 and 64, so one value can hold both.
        /// For example, DestOneDrive | FormatGpx = 34.
        /// </summary>
        [Flags]
        public enum eExport
        {
            DestLocal = 1,
            DestOneDrive = 2,
            DestEmail = 4,
            DestICloud = 8,
            DestDropBox = 16,
            FormatGpx = 32,
            FormatQvmdb = 64,
        }

        public enum eExportDest
        {
            LocalFolder,
            EMail,
            OneDrive,
            iCloudDrive,
            DropBox,
            iTunesAppFiles,
        }
        public enum eExportFormat
        {
            Gpx,
            QvmDb,

        }


        public enum eListFolder
        {
            Local,
            SD_Card,
            Cloud,
        } //eListFolder

    }
    public class Search
    {
        public enum eSearchLocation
        {
            My_location = 0,
            Map_cursor = 1
        }
    }

    public class CompassControl
    {
        public enum eCompassMode
        {
            Gps = 0,
            Magnetic = 1
        }
    }
    public class Map
    {
        public enum eMapMode
        {
            None = 0,
            Road = 1,
            Sat = 2,
            Hybrid = 3,
            Terrain = 4
        }
    }
}
