// Stand-in for the native syralor engine: the traffic store (NativeTrafficMethods). A traffic object holds the
// sources registered with it, in order; a real-time source holds the speeds added to it per packed TMC code and
// time span (seconds since 1970, compared as given: no time zone is applied); a managed source is the callback of
// a traffic source written in .NET, which sets each link's source speed. There is no map here, so a link's TMC
// codes are only those the caller puts in its LinkInfo. Filling link speeds asks each registered source in turn
// and keeps the first speed one of them gives; a link no source knows is left as it is. A routing strategy's speed
// override is the traffic object set on it. Historical traffic files (the engine's own format) keep their native
// import.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Traffic;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        private struct TimedSpeed
        {
            public ulong Start, End;
            public int Mph;
        }

        /// <summary>A real-time source (speeds by TMC code) or, with a callback, a managed one.</summary>
        private class TrafficSource
        {
            public readonly Dictionary<uint, List<TimedSpeed>> Speeds = new Dictionary<uint, List<TimedSpeed>>();
            public TrafficInfoCallback Callback;
        }

        private static readonly Dictionary<IntPtr, IntPtr> speedOverrides = new Dictionary<IntPtr, IntPtr>();

        private static IntPtr NewHandle(object target)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(target));
        }

        /// <summary>Frees a handle; a zero handle (an object whose creation never ran) is left alone.</summary>
        private static void FreeHandle(IntPtr handle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            if (handle != IntPtr.Zero)
                GCHandle.FromIntPtr(handle).Free();
        }

        internal static IntPtr _interop_TrafficCreateUnmanaged(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new List<IntPtr>());
        }

        internal static void _interop_TrafficDeleteUnmanaged(IntPtr traffic, out GBError error, out IntPtr message)
        {
            FreeHandle(traffic, out error, out message);
        }

        internal static void _interop_TrafficRegisterSource(IntPtr traffic, IntPtr source, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            ((List<IntPtr>)GCHandle.FromIntPtr(traffic).Target).Add(source);
        }

        internal static IntPtr _interop_RealTimeTrafficSourceCreate(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new TrafficSource());
        }

        internal static void _interop_RealTimeTrafficSourceDelete(IntPtr source, out GBError error, out IntPtr message)
        {
            FreeHandle(source, out error, out message);
        }

        /// <summary>Holds a speed for the TMC code from startTime to endTime.</summary>
        internal static void _interop_RealTimeAddEntry(IntPtr source, ulong startTime, ulong endTime, uint packed, int mph, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var speeds = ((TrafficSource)GCHandle.FromIntPtr(source).Target).Speeds;
            lock (speeds)
            {
                List<TimedSpeed> entries;
                if (!speeds.TryGetValue(packed, out entries))
                    speeds[packed] = entries = new List<TimedSpeed>();
                entries.Add(new TimedSpeed { Start = startTime, End = endTime, Mph = mph });
            }
        }

        internal static IntPtr _interop_ManagedSourceWrapperCreate(TrafficInfoCallback callback, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new TrafficSource { Callback = callback });
        }

        internal static void _interop_ManagedSourceWrapperDelete(IntPtr wrapper, out GBError error, out IntPtr message)
        {
            FreeHandle(wrapper, out error, out message);
        }

        /// <summary>Sets each link's source speed from one source: its callback, or its speeds for the link's TMC codes at the link's time.</summary>
        private static void FillFromSource(IntPtr handle, LinkInfo* links, int count)
        {
            var source = (TrafficSource)GCHandle.FromIntPtr(handle).Target;
            for (int i = 0; i < count; i++)
                links[i].sourceTrafficSpeedMph = -1;
            if (source.Callback != null)
            {
                source.Callback((IntPtr)links, count);
                return;
            }
            lock (source.Speeds)
            {
                for (int i = 0; i < count; i++)
                {
                    List<TimedSpeed> entries;
                    for (int t = 0; t < Zennetia.SyraLor.Traffic.Traffic.MAX_TMCS_PER_LINK && links[i].tmcs[t] != 0 && links[i].sourceTrafficSpeedMph < 0; t++)
                        if (source.Speeds.TryGetValue(links[i].tmcs[t], out entries))
                            foreach (TimedSpeed entry in entries)
                                if (entry.Start <= links[i].time && links[i].time <= entry.End)
                                    links[i].sourceTrafficSpeedMph = entry.Mph;
                }
            }
        }

        internal static void _interop_TrafficSourceFillLinkSpeedsMph(IntPtr source, void* linkInfos, int count, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var links = (LinkInfo*)linkInfos;
            FillFromSource(source, links, count);
            for (int i = 0; i < count; i++)
                links[i].trafficSpeedMph = links[i].sourceTrafficSpeedMph;
        }

        internal static void _interop_TrafficFillLinkSpeedsMph(IntPtr traffic, void* linkInfos, int count, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var links = (LinkInfo*)linkInfos;
            var found = new bool[count];
            foreach (IntPtr source in (List<IntPtr>)GCHandle.FromIntPtr(traffic).Target)
            {
                FillFromSource(source, links, count);
                for (int i = 0; i < count; i++)
                    if (!found[i] && links[i].sourceTrafficSpeedMph >= 0)
                    {
                        links[i].trafficSpeedMph = links[i].sourceTrafficSpeedMph;
                        found[i] = true;
                    }
            }
        }

        internal static void _interop_TrafficSetLinkSpeedOverride(IntPtr traffic, IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (speedOverrides)
                speedOverrides[strategy] = traffic;
        }

        internal static IntPtr _interop_TrafficGetLinkSpeedOverride(IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            IntPtr traffic;
            lock (speedOverrides)
                return speedOverrides.TryGetValue(strategy, out traffic) ? traffic : IntPtr.Zero;
        }

        internal static void _interop_TrafficRemoveLinkSpeedOverride(IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (speedOverrides)
                speedOverrides.Remove(strategy);
        }
    }
}
