using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;
using Zennetia.SyraLor.Diagnostics;

namespace Zennetia.SyraLor.GeoStream
{
    /// <summary>
    /// The GeoStream server's settings, read from the appSettings of web.config (or the
    /// application's config file), with the server's loggers and the plug-in loader.
    /// </summary>
    public static class GeoStreamSettings
    {
        /// <summary>
        /// Each logger is created once, when the class is first used, and every request in the app
        /// domain shares it.
        /// </summary>
        public static readonly EventLogger GeoStreamLog = new EventLogger();
        public static readonly EventLogger WMSLogger = new EventLogger();
        public static readonly EventLogger RequestLogger = new EventLogger();
        public static readonly EventLogger LiveStatsLogger = new EventLogger();
        public static readonly EventLogger FailedGeoCodeLogger = new EventLogger();

        internal static string GetString(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // AppSettings returns null for a missing key, and an empty value is treated as missing
            // too.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        internal static bool GetBool(string key, bool defaultValue)
        {
            bool value;
            // Accepts "true" or "false" in any case. Values such as "1" or "yes", or a missing
            // key, give the default.
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        internal static int GetInt(string key, int defaultValue)
        {
            int value;
            // Parsing uses the invariant culture. "1,000", or a value outside the Int32 range,
            // fails and gives the default.
            return int.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>A list such as "256,512"; the default when the key is missing.</summary>
        internal static int[] GetIntList(string key, int[] defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Unlike GetInt, a bad entry here throws FormatException or OverflowException. Empty
            // entries are dropped, so "256,,512" gives {256, 512}. A blank entry such as "256, "
            // still reaches int.Parse as "" and throws.
            return Array.ConvertAll(value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
                                    s => int.Parse(s.Trim(), CultureInfo.InvariantCulture));
        }

        /// <summary>A list of name=number pairs such as "WorkIntensive=4;Light=16".</summary>
        internal static Dictionary<string, int> GetIntMap(string key)
        {
            var map = new Dictionary<string, int>();
            string value = ConfigurationManager.AppSettings[key];
            if (!string.IsNullOrEmpty(value))
            {
                foreach (string pair in value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A pair must hold exactly one '='. Other pairs, and pairs with non-numeric
                    // values, are skipped. A repeated name keeps its last value, and names are
                    // case-sensitive.
                    string[] parts = pair.Split('=');
                    int number;
                    if (parts.Length == 2 && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        map[parts[0].Trim()] = number;
                    }
                }
            }
            return map;
        }

        /// <summary>The web application's folder when hosted, else the application's base folder.</summary>
        internal static string ApplicationDirectory
        {
            // AppDomainAppPath is null outside ASP.NET hosting.
            get { return HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory; }
        }

        private static string Directory(string key, string defaultName)
        {
            string path = GetString(key, defaultName);
            // A relative setting such as "logs" resolves under ApplicationDirectory, and a rooted
            // path is used as it is.
            return Path.IsPathRooted(path) ? path : Path.Combine(ApplicationDirectory, path);
        }

        public static string BinDirectory
        {
            get { return HttpRuntime.AppDomainAppPath != null ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// These getters re-read appSettings on every call; nothing is cached.
        /// </summary>
        public static string LogsDirectory { get { return Directory("LogsDirectory", "logs"); } }
        public static string StatsDirectory { get { return Directory("StatsDirectory", "stats"); } }
        public static string TileCacheDirectory { get { return Directory("TileCacheDirectory", "tilecache"); } }

        public static bool UseLegacyStyle { get { return GetBool("UseLegacyStyle", false); } }
        public static bool EnforceFontsInstalled { get { return GetBool("EnforceFontsInstalled", false); } }
        public static bool EnableTilesWithoutAuth { get { return GetBool("EnableTilesWithoutAuth", false); } }
        public static bool LogClientInfo { get { return GetBool("LogClientInfo", false); } }
        public static bool SkipTileCachePluginCheck { get { return GetBool("SkipTileCachePluginCheck", false); } }
        public static bool SkipStatisticsDataSourcePluginCheck { get { return GetBool("SkipStatisticsDataSourcePluginCheck", false); } }
        public static int TrafficSuperTileMaxCacheSize { get { return GetInt("TrafficSuperTileMaxCacheSize", 1000); } }

        /// <summary>
        /// Each get returns a new array, so a caller can change it without affecting other callers.
        /// </summary>
        public static int[] AllowedBaseTileSizes { get { return GetIntList("AllowedBaseTileSizes", new[] { 256, 512 }); } }
        public static int[] AllowedScales { get { return GetIntList("AllowedScales", new[] { 1, 2 }); } }

        public static Dictionary<string, int> WorkerPoolMaxQueuesById { get { return GetIntMap("WorkerPoolMaxQueues"); } }
        public static Dictionary<string, int> WorkerPoolActiveTasksById { get { return GetIntMap("WorkerPoolActiveTasks"); } }

        /// <summary>
        /// Loads a plug-in assembly, creates the first public class in it that is a T with the
        /// given constructor arguments and hands it to onLoaded. A missing file or a failure is
        /// logged and false is returned.
        /// </summary>
        public static bool TryLoadPlugin<T>(string path, Action<T> onLoaded, params object[] constructorArguments) where T : class
        {
            try
            {
                // This check sits inside the try so that a LoadFrom failure is logged, not thrown.
                if (!File.Exists(path))
                {
                    GeoStreamLog.Error("Plugin {0} not found", path);
                    return false;
                }
                Assembly assembly = Assembly.LoadFrom(path);
                // Only public types are searched, and only the first match is created.
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (typeof(T).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                    {
                        // If no constructor fits these arguments, MissingMethodException is
                        // thrown. It, and any exception from onLoaded, lands in the catch, so
                        // false can be returned after a plug-in was already created.
                        T plugin = (T)Activator.CreateInstance(type, constructorArguments);
                        onLoaded(plugin);
                        GeoStreamLog.Info("Plugin {0} loaded from {1}", type.FullName, path);
                        return true;
                    }
                }
                GeoStreamLog.Error("Plugin {0} holds no {1}", path, typeof(T).Name);
            }
            catch (Exception ex)
            {
                GeoStreamLog.LogException(ex, "Could not load plugin {0}", path);
            }
            return false;
        }
    }

    /// <summary>
    /// Which GeoStream logs are written and how, from the appSettings of web.config.
    /// </summary>
    public static class LogConfig
    {
        public static bool UseGeoStreamLog { get { return GeoStreamSettings.GetBool("UseGeoStreamLog", true); } }
        public static bool UseFailedGeoCodeLog { get { return GeoStreamSettings.GetBool("UseFailedGeoCodeLog", false); } }
        public static bool UseRequestLog { get { return GeoStreamSettings.GetBool("UseRequestLog", false); } }
        public static bool UseWMSLog { get { return GeoStreamSettings.GetBool("UseWMSLog", false); } }
        public static bool UseLiveStatsLog { get { return GeoStreamSettings.GetBool("UseLiveStatsLog", false); } }
        public static bool GeoStreamLogging { get { return GeoStreamSettings.GetBool("GeoStreamLogging", true); } }
        public static bool ExceptionLogging { get { return GeoStreamSettings.GetBool("ExceptionLogging", true); } }
        public static string LogRequestFormat { get { return GeoStreamSettings.GetString("LogRequestFormat", ""); } }
        /// <summary>
        /// The integer setting is widened to float. A value such as "1.5" fails to parse as an int
        /// and gives 0.
        /// </summary>
        public static float FileSizeLimitMB { get { return GeoStreamSettings.GetInt("LogFileSizeLimitMB", 0); } }
        public static float CheckSizeFrequencySeconds { get { return GeoStreamSettings.GetInt("LogCheckSizeFrequencySeconds", 0); } }
        public static bool DeleteOldLogsOnFull { get { return GeoStreamSettings.GetBool("DeleteOldLogsOnFull", false); } }
    }
}
