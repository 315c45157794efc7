// Stand-in for the native syralor engine: the router and strategy handles (RoutingNativeMethods), the road links
// registered with AddRoadLink (both ways, at a speed; the links of a street added by AddStreet) and the
// reachable-area search (ReachableAreaNative): ComputeNetwork runs the search of Route.cs on travel time from the
// node nearest the start and keeps every node within the cost limit; the polygons are the convex hull of those
// nodes. Routes, directions and matrices are in Route.cs.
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
            public int Street = -1, LinkNo;
        }

        /// <summary>A router: the nodes the last network computation reached.</summary>
        private partial class Router
        {
            public List<LatLon> Reached = new List<LatLon>();
        }

        private static readonly List<LatLon> roadNodes = new List<LatLon>();
        private static readonly List<List<RoadLink>> roadLinks = new List<List<RoadLink>>();

        /// <summary>Registers a road between two points, driven both ways at the speed given (link linkNo of a registered street).</summary>
        internal static void AddRoadLink(LatLon a, LatLon b, double kilometresPerHour, int street = -1, int linkNo = 0)
        {
            lock (padlock)
            {
                int from = RoadNode(a), to = RoadNode(b);
                double meters = a.DistanceTo(b, DistanceUnit.METERS);
                double centiseconds = meters / (kilometresPerHour / 3.6) * 100;
                roadLinks[from].Add(new RoadLink { To = to, Meters = meters, Centiseconds = centiseconds, Street = street, LinkNo = linkNo });
                roadLinks[to].Add(new RoadLink { To = from, Meters = meters, Centiseconds = centiseconds, Street = street, LinkNo = linkNo });
            }
        }

        /// <summary>Forgets every registered road, street and feature.</summary>
        internal static void ClearRoadLinks()
        {
            lock (padlock)
            {
                roadNodes.Clear();
                roadLinks.Clear();
                streets.Clear();
                features.Clear();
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
            return NewHandle(new Router());
        }

        internal static void _interop_DeleteRouting(IntPtr routing, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            ClearNetwork(RouterOf(routing));
            GCHandle.FromIntPtr(routing).Free();
        }

        /// <summary>A strategy handle: the U-turn penalty it is given, and whether it routes by length rather than time.</summary>
        private class Strategy
        {
            public uint UTurnPenalty;
            public bool ByLength;
        }

        internal static IntPtr _interop_RoutingUnmanagedStrategyFastest(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new Strategy());
        }

        internal static IntPtr _interop_RoutingUnmanagedStrategyShortest(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new Strategy { ByLength = true });
        }

        internal static void _interop_RoutingStrategySetUTurnPenalty(IntPtr strategy, uint penalty, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            ((Strategy)GCHandle.FromIntPtr(strategy).Target).UTurnPenalty = penalty;
        }

        internal static void _interop_RoutingDeleteStrategy(IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            GCHandle.FromIntPtr(strategy).Free();
        }

        /// <summary>
        /// The search of Route.cs on travel time over every registered road, from the node nearest the
        /// start; a node is reached when both its time (hundredths of a second) and its distance (metres)
        /// stay within the limit.
        /// </summary>
        internal static void _interop_ReachableAreaComputeNetwork(IntPtr routing, void* start, LinkCost cost, IntPtr strategy, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router router = RouterOf(routing);
            router.Reached.Clear();
            BuildNetwork(router, true);
            if (router.Nodes.Count == 0)
                return;
            LatLon origin = ((RouteStopFullUnmanaged*)start)->Location;
            int first = 0;
            for (int i = 1; i < router.Nodes.Count; i++)
                if (router.Nodes[i].Location.DistanceTo(origin, DistanceUnit.METERS) < router.Nodes[first].Location.DistanceTo(origin, DistanceUnit.METERS))
                    first = i;
            int[] via;
            double[] meters, time;
            Search(router, first, false, cost, out via, out meters, out time);
            for (int i = 0; i < router.Nodes.Count; i++)
                if (!double.IsInfinity(time[i]))
                    router.Reached.Add(router.Nodes[i].Location);
        }

        /// <summary>The convex hull (monotone chain, counter-clockwise) of the reached nodes.</summary>
        internal static void _interop_ReachableAreaComputeConvexPolygon(IntPtr routing, LinkCost cost, ValueChangedCallback progress, ref void* hull, out uint hullSize, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var points = new List<LatLon>(RouterOf(routing).Reached);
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
