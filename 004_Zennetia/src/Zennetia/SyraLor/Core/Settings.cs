using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Library-wide settings. LoadError holds the failure met while loading the native engine;
    /// every native wrapper throws it instead of calling the engine while it is set.
    /// The data directory comes from the SYRALOR_DATA environment variable, else the folder of
    /// this assembly.
    /// </summary>
    [Unobfuscated]
    public static partial class Settings
    {
        /// <summary>Set when the native engine failed to load or its version did not match.</summary>
        public static Exception LoadError { get; set; }

        /// <summary>How many native threads wait on an engine lock right now.</summary>
        public static int GlobalNumOfWaitingThreads
        {
            get { return Support.NativeBindings.GetGlobalWaitingThreads(); }
        }

        /// <summary>The unit system used when a route or directions name none.</summary>
        public static UnitSystem Units { get; set; } = UnitSystem.Metric;

        private static MessagesBundle _messagesBundle;

        /// <summary>The default message bundle (lang.xml under the data directory, current culture).</summary>
        public static MessagesBundle MessagesBundle
        {
            get
            {
                if (_messagesBundle == null)
                    _messagesBundle = new DirectoryMessagesBundle(GetApplicationDataDirectory(), "lang.xml", CultureInfo.CurrentCulture, false);
                return _messagesBundle;
            }
            set { _messagesBundle = value; }
        }

        /// <summary>Use the legacy map style instead of the current one.</summary>
        public static bool UseLegacyStyle { get; set; }

        /// <summary>Draw the beta/debug watermarks on rendered maps.</summary>
        public static bool WatermarksEnabled { get; set; }

        /// <summary>The version of this library, "major.minor.build.revision".</summary>
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

#if DEBUG
        public static bool IsRelease { get { return false; } }
#else
        public static bool IsRelease { get { return true; } }
#endif

        /// <summary>A beta build carries a zero build number.</summary>
        public static bool IsBeta
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.Build == 0 && !IsRelease; }
        }

        /// <summary>Whether this assembly's member names were obfuscated (this class keeps its name).</summary>
        public static bool IsObfuscated
        {
            get { return typeof(Settings).Name != "Settings"; }
        }

        /// <summary>Whether unobfuscated assemblies are required of plug-ins; set by obfuscated builds.</summary>
        public static bool enforceUnobfuscated
        {
            get { return IsObfuscated; }
        }

        /// <summary>Turns a packed version (one byte each, major first) into "a.b.c.d".</summary>
        public static string FromIntVersion(uint version)
        {
            return string.Format("{0}.{1}.{2}.{3}", version >> 24, (version >> 16) & 0xFF, (version >> 8) & 0xFF, version & 0xFF);
        }

        private static string _dataDirectory;

        /// <summary>The folder holding the library's data files.</summary>
        public static string GetApplicationDataDirectory()
        {
            if (_dataDirectory == null)
            {
                var env = Environment.GetEnvironmentVariable("SYRALOR_DATA");
                _dataDirectory = !string.IsNullOrEmpty(env)
                    ? env
                    : Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return _dataDirectory;
        }

        public static void SetApplicationDataDirectory(string directory)
        {
            _dataDirectory = directory;
            _messagesBundle = null;
        }

        /// <summary>The folder holding the language packages.</summary>
        public static string GetLocalPackagePath()
        {
            return Path.Combine(GetApplicationDataDirectory(), "lang");
        }

        /// <summary>The folder holding the turn icons.</summary>
        public static string GetTurnIconsPath()
        {
            return Path.Combine(GetApplicationDataDirectory(), "turnicons");
        }

        /// <summary>The folder holding the spoken announcement sounds.</summary>
        public static string GetSoundsPath()
        {
            return Path.Combine(GetApplicationDataDirectory(), "sounds");
        }
    }
}
