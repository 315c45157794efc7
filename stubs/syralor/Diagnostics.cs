// Stand-in for the native syralor engine: the diagnostic figure GeoStream's live statistics page reads
// (Settings.GlobalNumOfWaitingThreads). This engine's calls don't queue on one engine-wide lock, so no thread
// ever waits on it.
using System;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static partial class Exports
    {
        internal static int _interop_GetGlobalWaitingThreadsCount(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return 0;
        }
    }
}
