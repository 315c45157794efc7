using System;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Converts between DateTime and the native engine's time: seconds since 1970-01-01 UTC (the
    /// static half; the routing code also creates TimeConverter instances as a route calculator).
    /// </summary>
    internal partial class TimeConverter
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds since the epoch; a local time is turned into UTC first.</summary>
        public static double DateTimeToUnixTime(DateTime time)
        {
            return (ToUtc(time) - Epoch).TotalSeconds;
        }

        public static DateTime UnixTimeToDateTime(double seconds)
        {
            return Epoch.AddSeconds(seconds);
        }

        public static DateTime FromUnixTime(double seconds)
        {
            return UnixTimeToDateTime(seconds);
        }

        public static long ToEpoch(DateTime time)
        {
            return (long)DateTimeToUnixTime(time);
        }

        public static long ToNativeTime(DateTime time)
        {
            return ToEpoch(time);
        }

        public static long DateTimeToUTCTime(DateTime time)
        {
            return ToEpoch(time);
        }

        static DateTime ToUtc(DateTime time)
        {
            return time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time.ToUniversalTime();
        }
    }
}
