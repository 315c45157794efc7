// Stand-in for the native syralor engine: a router's network and route search (RoutingNativeMethods). The network
// is the road links registered with AddRoadLink that belong to streets of the map files open (AddStreet,
// Geocoding.cs): a node per road node, each stop placed on its nearest link, splitting it. Dijkstra runs on
// travel time for the fastest strategy and on length for the shortest; a route is the chain of appearances
// (node, cost, the appearance before) along the path, which the managed side turns into links and directions.
// Intersections, links and appearances are handed out as their number in the router plus one.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
using Zennetia.SyraLor.Routing;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        private class Node
        {
            public LatLon Location;
            public bool Stop, Waypoint;
            public readonly List<int> Edges = new List<int>();
        }

        /// <summary>A link of the network, one way, along link LinkNo of a street (At; empty for a plain road).</summary>
        private class Edge
        {
            public int From, To, LinkNo;
            public FeatureInfo At;
            public double Meters, Centiseconds;
            public IntPtr Flags;
        }

        /// <summary>An appearance: a node reached at a cost from the appearance before it (-1: none).</summary>
        private class Label
        {
            public int Node, From;
            public double Meters, Centiseconds;
            public LinkCost Cost;
        }

        private partial class Router
        {
            public IntPtr Behavior, Allocator;
            public readonly List<Node> Nodes = new List<Node>();
            public readonly List<Edge> Edges = new List<Edge>();
            public readonly List<Label> Labels = new List<Label>();
            public int[] Stops = new int[0];
        }

        private static Router RouterOf(IntPtr routing)
        {
            return (Router)GCHandle.FromIntPtr(routing).Target;
        }

        private static bool ByLength(IntPtr strategy)
        {
            return ((Strategy)GCHandle.FromIntPtr(strategy).Target).ByLength;
        }

        /// <summary>
        /// Builds the network: every road (everyRoad), else the links of the streets of the open map files,
        /// each with its flag block.
        /// </summary>
        private static void BuildNetwork(Router r, bool everyRoad)
        {
            ClearNetwork(r);
            r.Allocator = NewAllocator();
            var fileOf = new Dictionary<uint, uint>();
            foreach (FeatureInfo at in OpenStreets())
                fileOf[at.offset] = at.file;
            lock (padlock)
            {
                foreach (LatLon node in roadNodes)
                    r.Nodes.Add(new Node { Location = node });
                for (int i = 0; i < roadLinks.Count; i++)
                    foreach (RoadLink link in roadLinks[i])
                    {
                        uint file = 0;
                        bool onMap = link.Street >= 0 && fileOf.TryGetValue((uint)link.Street, out file);
                        if (!onMap && !everyRoad)
                            continue;
                        var at = onMap ? new FeatureInfo { file = file, offset = (uint)link.Street } : FeatureInfo.Empty;
                        AddEdge(r, new Edge { From = i, To = link.To, At = at, LinkNo = link.LinkNo, Meters = link.Meters, Centiseconds = link.Centiseconds });
                    }
            }
        }

        private static void AddEdge(Router r, Edge edge)
        {
            if (edge.At != FeatureInfo.Empty && edge.Flags == IntPtr.Zero)
                WriteFlags((byte*)(edge.Flags = Alloc(r.Allocator, 16)), edge.At);
            r.Nodes[edge.From].Edges.Add(r.Edges.Count);
            r.Edges.Add(edge);
        }

        private static void ClearNetwork(Router r)
        {
            FreeAllocator(r.Allocator);
            r.Allocator = IntPtr.Zero;
            r.Nodes.Clear();
            r.Edges.Clear();
            r.Labels.Clear();
            r.Stops = new int[0];
        }

        /// <summary>
        /// The flag block of a street's links (a NativeHeaderBlock: 32 bits, then 12 characters): open to
        /// every vehicle both ways and paved; a local street (class 5, no route number) of its speed
        /// category; its country's place among the file's countries; its speed posted in km/h.
        /// </summary>
        private static void WriteFlags(byte* block, FeatureInfo at)
        {
            MapStreet street = streets[(int)at.offset];
            *(uint*)block = 0x3BF;
            int country = 0;
            GBError error;
            IntPtr message;
            foreach (Country c in Enum.GetValues(typeof(Country)))
                if (c != Country.Unknown && c < street.Country && _interop_ReposGetCountryById(repositoriesById[at.file], (int)c, out error, out message) != 0)
                    country++;
            string chars = "5" + SpeedLimitTable.GetSpeedCat((uint)street.Speed, SpeedUnit.KilometersPerHour) + "1NBH " + (char)(country << 2) + ((int)street.Speed).ToString("X2") + "MY";
            for (int i = 0; i < 12; i++)
                block[4 + i] = (byte)chars[i];
        }

        /// <summary>
        /// A stop node at the stop's location, on the link nearest to it: the link is split where the
        /// stop meets it, its length and time shared by the two parts.
        /// </summary>
        private static int PlaceStop(Router r, RouteStopFullUnmanaged stop)
        {
            int s = r.Nodes.Count;
            r.Nodes.Add(new Node { Location = stop.Location, Stop = true, Waypoint = stop.IsWaypoint != 0 });
            Edge nearest = null;
            LatLon point = LatLon.Empty;
            double best = double.MaxValue;
            foreach (Edge edge in r.Edges)
            {
                int segment;
                double meters;
                LatLon q = Snap(new[] { r.Nodes[edge.From].Location, r.Nodes[edge.To].Location }, false, stop.Location, out segment, out meters);
                if (meters < best)
                {
                    best = meters;
                    nearest = edge;
                    point = q;
                }
            }
            if (nearest == null)
                return s;
            int a = nearest.From, b = nearest.To;
            foreach (Edge edge in r.Edges.ToArray())
                if ((edge.From == a && edge.To == b) || (edge.From == b && edge.To == a))
                {
                    double length = r.Nodes[a].Location.DistanceTo(r.Nodes[b].Location, DistanceUnit.METERS);
                    double part = length == 0 ? 0 : r.Nodes[edge.From].Location.DistanceTo(point, DistanceUnit.METERS) / length;
                    AddEdge(r, new Edge { From = s, To = edge.To, At = edge.At, LinkNo = edge.LinkNo, Meters = edge.Meters * (1 - part), Centiseconds = edge.Centiseconds * (1 - part), Flags = edge.Flags });
                    edge.To = s;
                    edge.Meters *= part;
                    edge.Centiseconds *= part;
                }
            return s;
        }

        /// <summary>
        /// Dijkstra from a node over the network, on length or on travel time, as far as the limit allows
        /// (both its metres and its time): the cost, metres and hundredths of a second to each node
        /// (infinite: not reached) and the link it is reached by.
        /// </summary>
        private static double[] Search(Router r, int from, bool byLength, LinkCost limit, out int[] via, out double[] meters, out double[] time)
        {
            int n = r.Nodes.Count;
            var cost = new double[n];
            var done = new bool[n];
            via = new int[n];
            meters = new double[n];
            time = new double[n];
            for (int i = 0; i < n; i++)
            {
                cost[i] = meters[i] = time[i] = double.PositiveInfinity;
                via[i] = -1;
            }
            cost[from] = meters[from] = time[from] = 0;
            while (true)
            {
                int next = -1;
                for (int i = 0; i < n; i++)
                    if (!done[i] && !double.IsInfinity(cost[i]) && (next < 0 || cost[i] < cost[next]))
                        next = i;
                if (next < 0)
                    break;
                done[next] = true;
                foreach (int e in r.Nodes[next].Edges)
                {
                    Edge edge = r.Edges[e];
                    double m = meters[next] + edge.Meters, t = time[next] + edge.Centiseconds, c = byLength ? m : t;
                    if (m <= limit.Meters && t <= limit.Time && c < cost[edge.To])
                    {
                        cost[edge.To] = c;
                        meters[edge.To] = m;
                        time[edge.To] = t;
                        via[edge.To] = e;
                    }
                }
            }
            return cost;
        }

        private static int NewLabel(Router r, int node, int from, double meters, double centiseconds, bool byLength)
        {
            r.Labels.Add(new Label
            {
                Node = node, From = from, Meters = meters, Centiseconds = centiseconds,
                Cost = new LinkCost((uint)Math.Round(byLength ? meters : centiseconds), (uint)Math.Round(meters), (uint)Math.Round(centiseconds)),
            });
            return r.Labels.Count - 1;
        }

        internal static void _interop_RoutingInitNetwork(IntPtr routing, void* _stops, int numStops, IntPtr strat, bool quick, RouteTypes routeType, IntPtr cancelHandle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router r = RouterOf(routing);
            BuildNetwork(r, false);
            r.Stops = new int[numStops];
            for (int i = 0; i < numStops; i++)
                r.Stops[i] = PlaceStop(r, ((RouteStopFullUnmanaged*)_stops)[i]);
        }

        /// <summary>The searches of the route are forgotten; the network stays.</summary>
        internal static void _interop_RoutingResetNetwork(IntPtr routing, RouteResetType type, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            RouterOf(routing).Labels.Clear();
        }

        internal static void _interop_RoutingClearNetwork(IntPtr routing, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            ClearNetwork(RouterOf(routing));
        }

        /// <summary>
        /// The legs from stop startLegIndex through the next numberOfLegs stops, each the best path from
        /// the end of the one before: the appearances of the start and of the end; 0 when a stop can't be
        /// reached.
        /// </summary>
        internal static int _interop_RoutingCalculateRoute(IntPtr routing, IntPtr strategy, int startLegIndex, int numberOfLegs, int legStartSecs, RouteTypes routeType,
            LinkCost maxCost, int maxMemoryUsage, ref IntPtr startAppPtr, ref IntPtr endAppPtr, ref double seconds, bool illegal_retry, ref IntPtr violations,
            out int culled, IntPtr cancelHandle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            culled = 0;
            Router r = RouterOf(routing);
            bool byLength = ByLength(strategy);
            int label = NewLabel(r, r.Stops[startLegIndex], -1, 0, 0, byLength);
            startAppPtr = (IntPtr)(label + 1);
            for (int leg = startLegIndex; leg < startLegIndex + numberOfLegs; leg++)
            {
                int[] via;
                double[] meters, time;
                int from = r.Stops[leg], to = r.Stops[leg + 1];
                Search(r, from, byLength, maxCost, out via, out meters, out time);
                if (double.IsInfinity(meters[to]))
                    return 0;
                var path = new List<int>();
                for (int node = to; node != from; node = r.Edges[via[node]].From)
                    path.Insert(0, node);
                Label start = r.Labels[label];
                foreach (int node in path)
                    label = NewLabel(r, node, label, start.Meters + meters[node], start.Centiseconds + time[node], byLength);
            }
            endAppPtr = (IntPtr)(label + 1);
            return 1;
        }

        internal static void _interop_RoutingGetIntersectionAppearance(IntPtr routing, IntPtr appearance, ref IntersectionAppearanceUnmanaged marshalledAppearance, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Label label = RouterOf(routing).Labels[(int)appearance - 1];
            marshalledAppearance.cost = label.Cost;
            marshalledAppearance.route = (IntPtr)(label.From + 1);
            marshalledAppearance.inter = (IntPtr)(label.Node + 1);
            marshalledAppearance.ptr = appearance;
        }

        /// <summary>A node: a stop, or a road node (a real intersection unless it only carries a street on).</summary>
        internal static void _interop_RoutingGetIntersection(IntPtr routing, IntPtr start, ref IntersectionUnmanaged iu, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router r = RouterOf(routing);
            Node node = r.Nodes[(int)start - 1];
            iu.isWaypoint = node.Waypoint ? 1 : 0;
            iu.isEndPoint = node.Stop && !node.Waypoint ? 1 : 0;
            iu.isRealIntersection = !node.Stop && (node.Edges.Count != 2 || r.Edges[node.Edges[0]].At != r.Edges[node.Edges[1]].At) ? 1 : 0;
            iu.location = node.Location;
            iu.type = node.Stop ? IntersectionClass.StopIntersection : IntersectionClass.Intersection;
            iu.links = (FeatureRecord*)(node.Edges.Count == 0 ? 0 : node.Edges[0] + 1);
            iu.native = start;
        }

        /// <summary>A link leaving a node: its length (m), id, flags, street link, the node it reaches and the next link of the node.</summary>
        internal static void _interop_LinkGetUniDetails(IntPtr routing, IntPtr link, ref uint distance, ref ulong linkid, ref IntPtr flags, ref ushort linkno, ref FeatureInfo street,
            ref IntPtr other, ref IntPtr prev, ref uint isMask, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router r = RouterOf(routing);
            Edge edge = r.Edges[(int)link - 1];
            List<int> edges = r.Nodes[edge.From].Edges;
            int next = edges.IndexOf((int)link - 1) + 1;
            distance = (uint)Math.Round(edge.Meters);
            linkid = LinkId(edge.At, edge.LinkNo);
            flags = edge.Flags;
            linkno = (ushort)edge.LinkNo;
            street = edge.At;
            other = (IntPtr)(edge.To + 1);
            prev = (IntPtr)(next < edges.Count ? edges[next] + 1 : 0);
            isMask = (uint)Intersection.LinkMaskFlags.LINK_MASK_ROUTABLE;
        }

        /// <summary>A link id as StreetLink.LinkId makes it: the street offset, then the file number and the link number.</summary>
        private static ulong LinkId(FeatureInfo at, int linkNo)
        {
            return ((ulong)at.offset << 32) | ((ulong)(at.file & 0xFFFF) << 16) | (uint)linkNo;
        }

        /// <summary>There are no super links here.</summary>
        internal static int _interop_LinkIsSuper(IntPtr link, ref IntPtr other, ref IntPtr prev, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return 0;
        }

        /// <summary>The address of a street link (at its first house number) and its two points.</summary>
        internal static int _interop_SyraLorQueryLinkInfo(FeatureInfo street, uint link, ref GBMarshalHelper.gb_address result, uint[] points, ref int num_points, uint max_points,
            out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            MapStreet s = streets[(int)street.offset];
            FillAddress(ref result, street, NumberAt(s, (int)link, s.Points[link]));
            num_points = 2;
            for (int i = 0; i < 2; i++)
            {
                points[2 * i] = s.Points[link + i]._x;
                points[2 * i + 1] = s.Points[link + i]._y;
            }
            return 1;
        }

        /// <summary>The address and street link of a point on the network (a stop): those of the reverse geocoder.</summary>
        internal static void _interop_RoutingGetIntersectionInfo(IntPtr routing, LatLon loc, ref GBMarshalHelper.gb_address gba, ref GBMarshalHelper.GbEdgeInfo gei, out GBError error, out IntPtr message)
        {
            var args = new GBMarshalHelper.ReverseGeocodeInteropArgs { location = loc };
            _interop_SyraLor_ReverseGeoCoder_RgcFull(ref gba, ref gei, ref args, out error, out message);
        }

        /// <summary>
        /// The costs, metres and seconds from stop stopNum to every stop (infinite: not reached), in
        /// memory FreeStopCosts frees.
        /// </summary>
        internal static void _interop_RoutingCalculateMatrix(IntPtr routing, RouteStopFullUnmanaged[] stops, int numStops, ref RouteStopFullUnmanaged aStop, int stopNum,
            IntPtr strat, bool CalcTimeDist, int maxStops, LinkCost maxCost, bool obeyConstraints, IntPtr cancelHandle, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Router r = RouterOf(routing);
            int[] via;
            double[] meters, time;
            double[] cost = Search(r, r.Stops[stopNum], ByLength(strat), maxCost, out via, out meters, out time);
            aStop.NumCosts = numStops;
            aStop.Costs = Row(r, cost, 1);
            if (CalcTimeDist)
            {
                aStop.Distances = Row(r, meters, 1);
                aStop.Times = Row(r, time, 100);
            }
        }

        private static IntPtr Row(Router r, double[] values, double divisor)
        {
            var row = (double*)Marshal.AllocHGlobal(sizeof(double) * Math.Max(1, r.Stops.Length));
            for (int i = 0; i < r.Stops.Length; i++)
                row[i] = values[r.Stops[i]] / divisor;
            return (IntPtr)row;
        }

        internal static void _interop_RoutingFreeStopCosts(ref RouteStopFullUnmanaged stop, bool calcTimeAndDist, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Marshal.FreeHGlobal(stop.Costs);
            Marshal.FreeHGlobal(stop.Distances);
            Marshal.FreeHGlobal(stop.Times);
            stop.Costs = stop.Distances = stop.Times = IntPtr.Zero;
        }

        /// <summary>The registered roads have no custom access restrictions for keys to open.</summary>
        internal static void _interop_RoutingSetCustomRoutingAccessKeys(IntPtr routing, void* _customRoutingAccessKeys, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
        }

        /// <summary>
        /// A search behavior: plain search, or a contraction hierarchy's callback. There is no hierarchy
        /// here, so a router searches its network itself whichever it holds.
        /// </summary>
        internal static IntPtr _interop_RoutingUnmanagedBehaviorDijkstra(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(new object());
        }

        internal static IntPtr _interop_RoutingUnmanagedBehaviorContractionHierarchy(ContractionHierarchyRoute.ContractionHierarchyCallback func, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewHandle(func);
        }

        internal static void _interop_RoutingSetBehavior(IntPtr routing, IntPtr UnmanagedBehavior, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            RouterOf(routing).Behavior = UnmanagedBehavior;
        }

        internal static void _interop_RoutingDeleteBehavior(IntPtr behavior, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            GCHandle.FromIntPtr(behavior).Free();
        }
    }
}
