/*
 * Holds process-wide static settings that the host application assigns at startup: factory
 * delegates for navigation and geocoding objects, the host and OS, folders, titles, theme and
 * flags. The Is… properties are computed on each read from OS_Platform, Host or FileSuffix, so
 * they follow later assignments. Other classes read these values; MyHttpClient, for example,
 * chooses its User-Agent from IsLanraVia and IsQv7.
 */
using LanraVia.Navi;
using System;
using System.Collections.Generic;
using LanraVia.Localization;
using static LanraVia.HelperWeb;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Portal;

namespace LanraVia
{
    public class PlatformDependant
    {
        public delegate INavi NaviQmrCreateDelegate(  Route route , List<RouteWaypoint> rwps, string defaultqmrfile);
        public delegate INavi NaviHereCreateDelegate(Route route, List<RouteWaypoint> rwps);
        public delegate INavi NaviZennetiaCreateDelegate(Route route, List<RouteWaypoint> rwps);
        public delegate IOnlinePortal GeocodingHereCreateDelegate();

        public enum HostApp { Qvm3, LanraVia1 }
        /// <summary>
        /// The creation delegates stay null until the host assigns them.
        /// </summary>
        public static NaviZennetiaCreateDelegate CreateZennetiaNavi;
        public static NaviQmrCreateDelegate CreateQmrNavi;
        public static NaviHereCreateDelegate CreateHereNavi;
        public static GeocodingHereCreateDelegate CreateHereGeocoder;
        
        /// <summary>
        /// Its default is Qvm3, the first enum member, so IsLanraVia is false until Host is set to
        /// LanraVia1.
        /// </summary>
        public static HostApp Host { get; set; }

        public static string AppDataRootFolder;
        
        private static string _applicationTitle;



         public enum OS { _WindowsstoreappPhone, _Windowsstoreapp, _WP8, Android, IOS, AndroidXF, _WindowsstoreappPhoneXF, WindowsUwpXF, dontknow, WindowsQv7, MacOS,Windows }

        public static OS OS_Platform
        {
            get { return _os; }
            set {
                _os = value;
                // The value is stored before the check, so after the exception OS_Platform still
                // reads AndroidXF and IsAndroid returns true.
                if (_os == OS.AndroidXF) { throw new Exception("LanraVia.dll, set build-argument ANDROID"); } }
        }
        /// <summary>
        /// Starts as dontknow, so IsQv7, IsIOS, IsAndroid and IsUWP are all false until the host
        /// sets the platform.
        /// </summary>
        private static OS _os = OS.dontknow;

        public static string WikiBase { get; set; }
        public static string ApplicationTitle { get => _applicationTitle; set => _applicationTitle = value; }
        public static string Readme { get; set; }
      
        public static string FileSuffix { get; set; }
        public static string Theme { get; set; } = string.Empty;
        public static string BackcolorHex { get; set; }
        public static string AppNameShort { get; set; } =  "QV???";
        public static bool IsAdminTesting { get; set; }
        /// <summary>
        /// True only for an exact, case-sensitive "erm"; a null suffix gives false.
        /// </summary>
        public static bool IsEasyRoutes { get { return FileSuffix == "erm"; } }
        public static bool IsQv7 { get { return OS_Platform == OS.WindowsQv7; } }
        public static bool IsIOS { get { return OS_Platform == OS.IOS; } }
        public static bool IsAndroid { get { return OS_Platform == OS.AndroidXF; } }
        public static bool IsUWP { get { return OS_Platform == OS.WindowsUwpXF; } }
        public static bool IsUWPMobile { get; set; }
        public static bool IsUWPMobileDarkTheme { get; set; }

        public static bool IsLanraVia { get { return Host == HostApp.LanraVia1; } }
        /// <summary>
        /// The two UWP mobile flags are set separately from OS_Platform, so either of them makes
        /// this true on any OS value.
        /// </summary>
        public static bool IsQVM { get { return IsIOS || IsAndroid || IsUWP || IsUWPMobile || IsUWPMobileDarkTheme; }  } // including UWP mobile with and without dark theme

        public static bool WriteableDbs { get; set; } = true;
        public static bool Offline { get; set; }
    }
}
