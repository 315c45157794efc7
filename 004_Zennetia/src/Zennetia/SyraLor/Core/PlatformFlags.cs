using System;

namespace Zennetia.SyraLor
{
    /// <summary>What the running platform offers.</summary>
    internal static class PlatformFlags
    {
        public static readonly bool runningOnMono = Type.GetType("Mono.Runtime") != null;

        public static bool IsUnix
        {
            get
            {
                var p = Environment.OSVersion.Platform;
                return p == PlatformID.Unix || p == PlatformID.MacOSX || (int)p == 128;
            }
        }

        /// <summary>Whether the native engine loaded (no load error recorded).</summary>
        public static bool IsNativeAvailable
        {
            get { return Settings.LoadError == null; }
        }

        /// <summary>Check each native library can load before binding to it.</summary>
        public static bool HardFailNativeLibLoad { get; set; } = true;
    }
}
