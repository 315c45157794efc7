// Stand-in for the native syralor engine: the router and strategy handles (RoutingNativeMethods), the road links
// registered with AddRoadLink (both ways, at a speed; the links of a street added by AddStreet) and the
// reachable-area search (ReachableAreaNative): ComputeNetwork runs the search of Route.cs on travel time from the
// node nearest the start and keeps every node within the cost limit; the polygons are the convex hull of those
// nodes and a concave outline of them around the start, and the street-link iterator hands out each street link
// with a reached end. Routes, directions and matrices are in Route.cs.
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

        /// <summary>
        /// A router: where the last network computation started, the nodes it reached, and the metres and
        /// time (hundredths of a second) to each node of its network (infinite: not reached).
        /// </summary>
        private partial class Router
        {
            public List<LatLon> Reached = new List<LatLon>();
            public LatLon Start;
            public double[] Meters, Time;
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
            router.Start = ((RouteStopFullUnmanaged*)start)->Location;
            BuildNetwork(router, true);
            if (router.Nodes.Count == 0)
                return;
            LatLon origin = router.Start;
            int first = 0;
            for (int i = 1; i < router.Nodes.Count; i++)
                if (router.Nodes[i].Location.DistanceTo(origin, DistanceUnit.METERS) < router.Nodes[first].Location.DistanceTo(origin, DistanceUnit.METERS))
                    first = i;
            int[] via;
            Search(router, first, false, cost, out via, out router.Meters, out router.Time);
            for (int i = 0; i < router.Nodes.Count; i++)
                if (!double.IsInfinity(router.Time[i]))
                    router.Reached.Add(router.Nodes[i].Location);
        }

        /// <summary>The convex hull (monotone chain, counter-clockwise) of the reached nodes; none reached: no corners.</summary>
        internal static void _interop_ReachableAreaComputeConvexPolygon(IntPtr routing, LinkCost cost, ValueChangedCallback progress, ref void* hull, out uint hullSize, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var points = new List<LatLon>(RouterOf(routing).Reached);
            points.Sort((a, b) => a.Lon != b.Lon ? a.Lon.CompareTo(b.Lon) : a.Lat.CompareTo(b.Lat));
            var chain = new List<LatLon>();
            for (int pass = 0; pass < 2 && points.Count > 1; pass++)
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
            HandOut(chain, ref hull, out hullSize, progress);
        }

        /// <summary>A polygon's corners in memory DeletePolygon frees.</summary>
        private static void HandOut(List<LatLon> corners, ref void* polygon, out uint size, ValueChangedCallback progress)
        {
            size = (uint)corners.Count;
            LatLon* buffer = (LatLon*)Marshal.AllocHGlobal(Math.Max(1, corners.Count) * sizeof(LatLon));
            for (int i = 0; i < corners.Count; i++)
                buffer[i] = corners[i];
            polygon = buffer;
            if (progress != null)
                progress(100);
        }

        private const int Sectors = 8;

        /// <summary>
        /// The concave outline of the reached nodes, clockwise from north around the start: in each of eight
        /// equal sectors the reached node farthest from the start, or the start itself where the sector holds
        /// none, so that an arm of road not reached leaves a notch; none reached: no corners.
        /// </summary>
        internal static void _interop_ReachableAreaComputeConcavePolygon(IntPtr routing, LinkCost cost, ValueChangedCallback progress, ref void* polygon, out uint polygonSize, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router router = RouterOf(routing);
            var corners = new List<LatLon>();
            var farthest = new double[Sectors];
            for (int i = 0; i < Sectors && router.Reached.Count > 0; i++)
                corners.Add(router.Start);
            foreach (LatLon p in router.Reached)
            {
                double meters = router.Start.DistanceTo(p, DistanceUnit.METERS);
                if (meters == 0)
                    continue;
                int sector = (int)Math.Floor(MathUtil.GetHeading(router.Start, p) / (360.0 / Sectors) + 0.5) % Sectors;
                if (meters > farthest[sector])
                {
                    farthest[sector] = meters;
                    corners[sector] = p;
                }
            }
            HandOut(corners, ref polygon, out polygonSize, progress);
        }

        /// <summary>A street link reached: the cost at its first and last points, and its segments within the limit.</summary>
        private class ReachedLink
        {
            public Edge Edge;
            public uint StartCost, EndCost;
            public int Segments;
        }

        /// <summary>A street-link iterator: the links it hands out, the next one, and the record it fills for each.</summary>
        private class LinkIterator
        {
            public readonly List<ReachedLink> Links = new List<ReachedLink>();
            public int Next;
            public IntPtr Record = Marshal.AllocHGlobal(sizeof(UnmanagedStreetLink));
        }

        /// <summary>
        /// Each street link of the network with a reached end, once (from its first point to its last), with
        /// the cost at each end in the units of the limit (time where it limits time, else metres); an end
        /// not reached costs the other end's cost and the link's.
        /// </summary>
        internal static IntPtr _interop_ReachableAreaCreateStreetLinkIterator(IntPtr routing, LinkCost cost, ValueChangedCallback progress, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router r = RouterOf(routing);
            var iterator = new LinkIterator();
            *(UnmanagedStreetLink*)iterator.Record = default(UnmanagedStreetLink);
            bool byTime = cost.Time != uint.MaxValue || cost.Meters == uint.MaxValue;
            double[] reached = byTime ? r.Time : r.Meters;
            foreach (Edge edge in r.Edges)
            {
                if (edge.At == FeatureInfo.Empty || r.Nodes[edge.From].Location != streets[(int)edge.At.offset].Points[edge.LinkNo])
                    continue;
                double a = reached[edge.From], b = reached[edge.To], length = byTime ? edge.Centiseconds : edge.Meters;
                if (double.IsInfinity(a) && double.IsInfinity(b))
                    continue;
                iterator.Links.Add(new ReachedLink
                {
                    Edge = edge, StartCost = (uint)Math.Round(Math.Min(a, b + length)), EndCost = (uint)Math.Round(Math.Min(b, a + length)),
                    Segments = double.IsInfinity(a) || double.IsInfinity(b) ? 0 : 1,
                });
            }
            if (progress != null)
                progress(100);
            return NewHandle(iterator);
        }

        /// <summary>The next link: its street, the cost at its first point, its segments within the limit, its street link and the cost at its last point; 0 at the end.</summary>
        internal static int _interop_ReachableAreaStreetLinkIteratorNext(IntPtr handle, out FeatureInfo street, out uint startCost, out int segments, out IntPtr link, out uint endCost, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var iterator = (LinkIterator)GCHandle.FromIntPtr(handle).Target;
            var record = (UnmanagedStreetLink*)iterator.Record;
            _interop_SyraLorUnrefLink(ref *record, out error, out message);
            street = FeatureInfo.Empty;
            startCost = endCost = 0;
            segments = 0;
            link = iterator.Record;
            if (iterator.Next == iterator.Links.Count)
                return 0;
            ReachedLink next = iterator.Links[iterator.Next++];
            _interop_SyraLorBuildLink(next.Edge.At, (uint)next.Edge.LinkNo, ref *record, out error, out message);
            street = next.Edge.At;
            startCost = next.StartCost;
            endCost = next.EndCost;
            segments = next.Segments;
            return 1;
        }

        internal static void _interop_ReachableAreaDeleteStreetLinkIterator(IntPtr handle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var iterator = (LinkIterator)GCHandle.FromIntPtr(handle).Target;
            _interop_SyraLorUnrefLink(ref *(UnmanagedStreetLink*)iterator.Record, out error, out message);
            Marshal.FreeHGlobal(iterator.Record);
            GCHandle.FromIntPtr(handle).Free();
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
