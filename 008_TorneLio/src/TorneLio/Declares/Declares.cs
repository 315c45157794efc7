/*
 * Holds shared file-extension constants and small enums grouped in nested classes, with no logic
 * of their own.
 */
namespace TorneLio.Declares
{
    public class Constants
    {
        public const string DB_EXTENSION = "qvmdb";
        /// <summary>
        /// This is concatenated at compile time from DB_EXTENSION, so the dotted form always
        /// follows the bare extension.
        /// </summary>
        public const string DB_DOT_EXTENSION = "." + DB_EXTENSION;

        public const string GPX_EXTENSION = "gpx";
        public const string GPX_DOT_EXTENSION = "." + GPX_EXTENSION;

        public const string MAP_EXTENSION = "qmz";
        public const string MAP_DOT_EXTENSION = "." + MAP_EXTENSION;
    }

    public class Clouds
    {
        /// <summary>
        /// The explicit values leave gaps, so Skydrive is 0, Dropbox_todo_ is 10 and FTP_todo_ is
        /// 50.
        /// </summary>
        public enum eClouds { Skydrive, Dropbox_todo_ = 10, FTP_todo_ = 50 };
        public enum eListFolder { Local, SD_Card, Cloud};
    }

    public class OnlinePortal
    {
        /// <summary>
        /// Nominatim is pinned to 3, so value 2 has no name. The trailing comma is legal.
        /// </summary>
        public enum ePortal { GPSies_Tracks, OSM_Pois ,Nominatim = 3,};
    }

    public class Search
    {
        public enum eSearchLocation { My_location, Map_cursor }
        public enum eWhere { Address, AllFromMap, Db }
    }

    public class CompassControl
    {
        public enum eCompassMode { Gps, Magnetic}
    }

    public class Map
    {
        /// <summary>
        /// None is explicitly 0, so Road through Terrain take 1 through 4.
        /// </summary>
        public enum eMapMode { None=0, Road, Sat, Hybrid,Terrain} 

    }
}
