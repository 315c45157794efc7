/*
 * Returns the managed stopwatch adapter when native support is missing or the platform is Unix,
 * otherwise the native stopwatch.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;

namespace Support
{
    internal static class DiagnosticsFactory
    {
        internal static IStopwatch CreateStopwatch()
        {
            if (!PlatformFlags.IsNativeAvailable || PlatformFlags.IsUnix)
            {
                return new StopwatchAdapter();
            }

            return new NativeStopwatch();
        }
    }
}
