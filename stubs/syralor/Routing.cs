// Stand-in for the native syralor engine: the router and strategy handles (RoutingNativeMethods) and the
// reachable-area search (ReachableAreaNative). There is no street data here: the network is the road links
// registered with AddRoadLink (both ways, at a speed). ComputeNetwork runs Dijkstra on travel time from the
// node nearest the start and keeps every node within the cost limit; the polygons are the convex hull of
// those nodes. Other routing entry points (route, directions, matrix, street links) keep their native import.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        private class RoadLink
        {
            public int To;
            public double Meters;
            public double Centiseconds;
        }

        /// <summary>A router: the nodes the last network computation reached.</summary>
        private class Router
        {
            public List<LatLon> Reached = new List<LatLon>();
        }

        private static readonly List<LatLon> roadNodes = new List<LatLon>();
        private static readonly List<List<RoadLink>> roadLinks = new List<List<RoadLink>>();

        /// <summary>Registers a road between two points, driven both ways at the speed given.</summary>
        internal static void AddRoadLink(LatLon a, LatLon b, double kilometresPerHour)
        {
            lock (padlock)
            {
                int from = RoadNode(a), to = RoadNode(b);
                double meters = a.DistanceTo(b, DistanceUnit.METERS);
                double centiseconds = meters / (kilometresPerHour / 3.6) * 100;
                roadLinks[from].Add(new RoadLink { To = to, Meters = meters, Centiseconds = centiseconds });
                roadLinks[to].Add(new RoadLink { To = from, Meters = meters, Centiseconds = centiseconds });
            }
        }

        /// <summary>Forgets every registered road.</summary>
        internal static void ClearRoadLinks()
        {
            lock (padlock)
            {
                roadNodes.Clear();
                roadLinks.Clear();
            }
        }

        private static int RoadNode(LatLon point)
        {
            int index = roadNodes.IndexOf(point);
            if (index < 0)
            {
                roadNodes.Add(point);
                roadLinks.Add(new List<RoadLink>());
                index = roadNodes.Count - 1;
            }
            return index;
        }

        internal static IntPtr _interop_CreateRouting(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return GCHandle.ToIntPtr(GCHandle.Alloc(new Router()));
        }

        internal static void _interop_DeleteRouting(IntPtr routing, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            GCHandle.FromIntPtr(routing).Free();
        }

        /// <summary>A strategy handle: only the U-turn penalty it is given is held.</summary>
        internal static IntPtr _interop_RoutingUnmanagedStrategyFastest(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return GCHandle.ToIntPtr(GCHandle.Alloc(new uint[1]));
        }

        internal static void _interop_RoutingStrategySetUTurnPenalty(IntPtr strategy, uint penalty, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            ((uint[])GCHandle.FromIntPtr(strategy).Target)[0] = penalty;
        }

        internal static void _interop_RoutingDeleteStrategy(IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            GCHandle.FromIntPtr(strategy).Free();
        }

        /// <summary>
        /// Dijkstra on travel time from the registered node nearest the start; a node is reached when
        /// both its time (hundredths of a second) and its distance (metres) stay within the limit.
        /// </summary>
        internal static void _interop_ReachableAreaComputeNetwork(IntPtr routing, void* start, LinkCost cost, IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var router = (Router)GCHandle.FromIntPtr(routing).Target;
            router.Reached.Clear();
            lock (padlock)
            {
                if (roadNodes.Count == 0)
                    return;
                LatLon origin = ((RouteStopFullUnmanaged*)start)->Location;
                int first = 0;
                for (int i = 1; i < roadNodes.Count; i++)
                    if (roadNodes[i].DistanceTo(origin, DistanceUnit.METERS) < roadNodes[first].DistanceTo(origin, DistanceUnit.METERS))
                        first = i;
                var time = new double[roadNodes.Count];
                var meters = new double[roadNodes.Count];
                var done = new bool[roadNodes.Count];
                for (int i = 0; i < time.Length; i++)
                    time[i] = double.PositiveInfinity;
                time[first] = 0;
                while (true)
                {
                    int next = -1;
                    for (int i = 0; i < time.Length; i++)
                        if (!done[i] && !double.IsInfinity(time[i]) && (next < 0 || time[i] < time[next]))
                            next = i;
                    if (next < 0)
                        break;
                    done[next] = true;
                    router.Reached.Add(roadNodes[next]);
                    foreach (RoadLink link in roadLinks[next])
                    {
                        double t = time[next] + link.Centiseconds, m = meters[next] + link.Meters;
                        if (t <= cost.Time && m <= cost.Meters && t < time[link.To])
                        {
                            time[link.To] = t;
                            meters[link.To] = m;
                        }
                    }
                }
            }
        }

        /// <summary>The convex hull (monotone chain, counter-clockwise) of the reached nodes.</summary>
        internal static void _interop_ReachableAreaComputeConvexPolygon(IntPtr routing, LinkCost cost, ValueChangedCallback progress, ref void* hull, out uint hullSize, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var points = new List<LatLon>(((Router)GCHandle.FromIntPtr(routing).Target).Reached);
            points.Sort((a, b) => a.Lon != b.Lon ? a.Lon.CompareTo(b.Lon) : a.Lat.CompareTo(b.Lat));
            var chain = new List<LatLon>();
            for (int pass = 0; pass < 2; pass++)
            {
                int floor = chain.Count;
                foreach (LatLon p in points)
                {
                    while (chain.Count >= floor + 2 && Cross(chain[chain.Count - 2], chain[chain.Count - 1], p) <= 0)
                        chain.RemoveAt(chain.Count - 1);
                    chain.Add(p);
                }
                chain.RemoveAt(chain.Count - 1);
                points.Reverse();
            }
            if (points.Count == 1)
                chain.Add(points[0]);
            hullSize = (uint)chain.Count;
            LatLon* buffer = (LatLon*)Marshal.AllocHGlobal(Math.Max(1, chain.Count) * sizeof(LatLon));
            for (int i = 0; i < chain.Count; i++)
                buffer[i] = chain[i];
            hull = buffer;
            if (progress != null)
                progress(100);
        }

        private static double Cross(LatLon o, LatLon a, LatLon b)
        {
            return (a.Lon - o.Lon) * (b.Lat - o.Lat) - (a.Lat - o.Lat) * (b.Lon - o.Lon);
        }

        internal static void _interop_ReachableAreaDeletePolygon(void* polygon, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Marshal.FreeHGlobal((IntPtr)polygon);
        }
    }
}
