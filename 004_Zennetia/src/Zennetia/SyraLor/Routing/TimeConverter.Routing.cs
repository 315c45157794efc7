using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;
using RouteCalcInfo = Zennetia.SyraLor.Internal.Routing.RouteCalcInfo;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// The route calculator half of TimeConverter: one native router (syralor's
    /// SyraLor::Routing::Router) and the managed mirrors of what it holds - the full stops, the
    /// intersections and intersection appearances it hands out (one object per native pointer, so
    /// they can key dictionaries), and the U-turns found illegal. LocalRoute, ReachableArea and
    /// the directions builder work through it (Support.IRouteCalculator2).
    /// </summary>
    internal partial class TimeConverter : IRouteCalculator2
    {
        /// <summary>Largest number of vertices one link's geometry is read with.</summary>
        private const int MaxLinkPoints = 2048;

        private IntPtr handle = IntPtr.Zero;
        private VehicleSpec vehicle;
        private RouteProgress progress;
        private RouteProgressHolder progressHolder;
        private ulong calcId;
        private string apiKey;
        private string language;
        private readonly Dictionary<IntPtr, Intersection> intersections = new Dictionary<IntPtr, Intersection>();
        private readonly Dictionary<IntPtr, IntersectionAppearance> appearances = new Dictionary<IntPtr, IntersectionAppearance>();

        public TimeConverter()
        {
            RememberedIllegalUTurns = new List<RoutePath2>();
            Virtuals = new LinkedList<VirtualIntersection2>();
        }

        /// <summary>The native router, made when first needed.</summary>
        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    handle = RoutingNativeMethods.CreateRouting();
                }
                return handle;
            }
            set { handle = value; }
        }

        public IntPtr NativeHandle
        {
            get { return Handle; }
        }

        public RoutingStrategy Strategy { get; set; }

        public FullStop[] FullStops { get; set; }

        public List<RoutePath2> RememberedIllegalUTurns { get; set; }

        public Dictionary<IntersectionAppearance, IntersectionDescription> InterDescs { get; set; }

        public LinkedList<VirtualIntersection2> Virtuals { get; set; }

        public bool GotDirections { get; set; }

        public double ProgressOffset { get; set; }

        public double Distance { get; set; }

        public bool IsRerouting { get; set; }

        public bool IsComplete { get; set; }

        public IntersectionAppearance CurrentAppearance { get; set; }

        public Directions Directions { get; set; }

        /// <summary>The vehicle routed for; setting it passes it to the router.</summary>
        public VehicleSpec Vehicle
        {
            get { return vehicle; }
            set
            {
                vehicle = value;
                RoutingNativeMethods.SetVehicleSpec(Handle, value);
            }
        }

        /// <summary>Progress reports of the router go to this delegate, offset by ProgressOffset.</summary>
        public RouteProgress Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                progressHolder = value == null ? null : new RouteProgressHolder(this, value);
                RoutingNativeMethods.SetRouteProgress(Handle, progressHolder == null ? null : progressHolder.Callback);
            }
        }

        /// <summary>The time the route starts at (the router keeps seconds since 1970, UTC).</summary>
        public DateTime StartTime
        {
            get
            {
                double seconds;
                RoutingNativeMethods.GetCurrentTime(Handle, out seconds);
                return UnixTimeToDateTime(seconds);
            }
            set { RoutingNativeMethods.SetCurrentTime(Handle, DateTimeToUnixTime(value)); }
        }

        public string ApiKey
        {
            set { apiKey = value; }
        }

        /// <summary>Drops the network and every mirror of it; the router itself is kept.</summary>
        public void Reset()
        {
            ApplyReset(RouteResetType.Full);
            RoutingNativeMethods.ClearNetwork(Handle);
            IsComplete = false;
        }

        public void Initialize(FullStop[] originalRoute)
        {
            FullStops = originalRoute;
            RouteStopFullUnmanaged[] stops = NativeStops(originalRoute);
            RoutingNativeMethods.BuildStopNodes(Handle, stops, stops.Length);
        }

        /// <summary>The mirror of a native intersection appearance, made once per pointer.</summary>
        public IntersectionAppearance FindAppearance(IntPtr appearance)
        {
            if (appearance == IntPtr.Zero)
            {
                return null;
            }
            IntersectionAppearance found;
            if (appearances.TryGetValue(appearance, out found))
            {
                return found;
            }
            // The chain back to the start is read iteratively; each appearance needs the one it
            // was reached from.
            var pending = new List<KeyValuePair<IntPtr, IntersectionAppearanceUnmanaged>>();
            IntPtr current = appearance;
            while (current != IntPtr.Zero && !appearances.ContainsKey(current))
            {
                var native = new IntersectionAppearanceUnmanaged();
                RoutingNativeMethods.GetIntersectionAppearance(Handle, current, ref native);
                pending.Add(new KeyValuePair<IntPtr, IntersectionAppearanceUnmanaged>(current, native));
                current = native.route;
            }
            for (int i = pending.Count - 1; i >= 0; i--)
            {
                IntersectionAppearanceUnmanaged native = pending[i].Value;
                var app = new IntersectionAppearance();
                app.Ptr = pending[i].Key;
                app.Cost = native.cost;
                app.intersection = FindIntersection(native.inter);
                IntersectionAppearance from;
                if (native.route != IntPtr.Zero && appearances.TryGetValue(native.route, out from))
                {
                    app.route = from;
                    if (from.Inter != null && app.Inter != null)
                    {
                        app.RouteTo = from.Inter.LinkTo(app.Inter);
                    }
                }
                appearances[app.Ptr] = app;
            }
            return appearances[appearance];
        }

        /// <summary>
        /// Called once the directions reach the end of the route: the route from the exit arrow
        /// to the coming arrow is the one being followed, so re-routing starts from its exit.
        /// </summary>
        public void ResolveUTurn(IntersectionAppearance exitArrow, IntersectionAppearance cormingArrow, CancellationToken cancelToken)
        {
            if (exitArrow != null)
            {
                CurrentAppearance = exitArrow;
            }
        }

        public void ApplyReset(RouteResetType interactive)
        {
            RoutingNativeMethods.ResetNetwork(Handle, interactive);
            intersections.Clear();
            appearances.Clear();
            Virtuals.Clear();
            InterDescs = null;
            if (interactive == RouteResetType.Full)
            {
                CurrentAppearance = null;
            }
        }

        /// <summary>The intersection of the loaded network at the point, or null.</summary>
        public Intersection NearestIntersection(LatLon point)
        {
            IntPtr inter = RoutingNativeMethods.QueryIntersectionAtPoint(Handle, point);
            return inter == IntPtr.Zero ? null : FindIntersection(inter);
        }

        /// <summary>
        /// True when the path is a U-turn already found illegal, or when one of the violated
        /// constraints forbids it.
        /// </summary>
        public bool IsIllegalUTurn(RoutePath2 path, ConstraintLinks[] links)
        {
            if (RememberedIllegalUTurns.Contains(path))
            {
                return true;
            }
            if (links != null)
            {
                foreach (ConstraintLinks constraint in links)
                {
                    if (path.MatchesConstraints(constraint))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Remembers a U-turn found illegal (against the given violated constraints).</summary>
        public void AddIllegalUTurn(RoutePath2 path, ConstraintLinks[] links)
        {
            if (!RememberedIllegalUTurns.Contains(path))
            {
                RememberedIllegalUTurns.Add(path);
            }
        }

        /// <summary>The mirror of a native intersection, made once per pointer.</summary>
        public Intersection FindIntersection(IntPtr inter)
        {
            if (inter == IntPtr.Zero)
            {
                return null;
            }
            Intersection found;
            if (!intersections.TryGetValue(inter, out found))
            {
                var native = new IntersectionUnmanaged();
                RoutingNativeMethods.GetIntersection(Handle, inter, ref native);
                found = Intersection.ConstructFromUnmanaged(this, native);
                intersections[inter] = found;
                var virt = found as VirtualIntersection2;
                if (virt != null)
                {
                    Virtuals.AddLast(virt);
                }
            }
            return found;
        }

        /// <summary>The intersection at the point, added to the network when there is none.</summary>
        public Intersection FindIntersection(LatLon point)
        {
            return FindIntersection(RoutingNativeMethods.GetIntersectionAtPoint(Handle, point));
        }

        /// <summary>The first link leaving a native intersection.</summary>
        public unsafe IntPtr GetNextIntersection(IntPtr inter)
        {
            var native = new IntersectionUnmanaged();
            RoutingNativeMethods.GetIntersection(Handle, inter, ref native);
            return (IntPtr)native.links;
        }

        /// <summary>Number of the last calculation run on this router.</summary>
        public ulong GetCalcId()
        {
            return calcId;
        }

        /// <summary>
        /// Costs from each stop in [start, start + count) to every stop: the rows land in each
        /// full stop's Costs, Distances and Times.
        /// </summary>
        public void CalculateRoute(FullStop[] points, RoutingStrategy type, bool detailed, int NumSegments, int NumSpecial, CancellationToken cancelToken)
        {
            calcId++;
            RouteStopFullUnmanaged[] stops = NativeStops(points);
            for (int i = NumSegments; i < NumSegments + NumSpecial; i++)
            {
                RouteStopFullUnmanaged row = stops[i];
                RoutingNativeMethods.CalculateMatrix(Handle, stops, stops.Length, ref row, i, type.UnmanagedStrategy,
                    detailed, stops.Length, LinkCost.Infinite, false, cancelToken.NativeHandle);
                points[i].NativeStop = row;
                RoutingNativeMethods.FreeStopCosts(ref row, detailed);
            }
        }

        /// <summary>Costs from one stop, standing at position PosInFullStop, to the other stops.</summary>
        public void CalculateRouteVia(FullStop[] points, FullStop originalStart, int PosInFullStop, RoutingStrategy type, bool detailed, int numSpecial, LinkCost costValues, bool evalLinkCost, CancellationToken cancelToken)
        {
            calcId++;
            RouteStopFullUnmanaged[] stops = NativeStops(points);
            RouteStopFullUnmanaged row = originalStart.NativeStop;
            RoutingNativeMethods.CalculateMatrix(Handle, stops, stops.Length, ref row, PosInFullStop, type.UnmanagedStrategy,
                detailed, numSpecial, costValues, evalLinkCost, cancelToken.NativeHandle);
            originalStart.NativeStop = row;
            RoutingNativeMethods.FreeStopCosts(ref row, detailed);
        }

        public void ClearRoute()
        {
            RoutingNativeMethods.ClearNetwork(Handle);
            intersections.Clear();
            appearances.Clear();
            Virtuals.Clear();
        }

        /// <summary>Adds a stop node to the network, after the stops it holds.</summary>
        public unsafe void AddStop(RouteStop newStart, CancellationToken cancelToken)
        {
            var stop = new FullStop(newStart);
            RouteStopFullUnmanaged native = stop.NativeStop;
            int index = FullStops == null ? 0 : FullStops.Length;
            RoutingNativeMethods.AddStopNode(Handle, &native, index, newStart is Waypoint, cancelToken.NativeHandle);
        }

        /// <summary>Takes the given stops out of the stops this router routes between.</summary>
        public void RemoveStops(FullStop[] points, bool detailed, CancellationToken cancelToken)
        {
            if (FullStops == null)
            {
                return;
            }
            var kept = new List<FullStop>(FullStops);
            foreach (FullStop removed in points)
            {
                kept.RemoveAll(stop => stop.Stop.Location == removed.Stop.Location);
            }
            FullStops = kept.ToArray();
        }

        /// <summary>Carries on a journalled calculation after stops were added.</summary>
        public void Recalculate()
        {
            calcId++;
            RoutingNativeMethods.ResumeJournal(Handle);
        }

        public void SetStartPoint(LatLon point)
        {
            RoutingNativeMethods.EnsureIntersectionExists(Handle, point);
        }

        /// <summary>Writes the network within the bounds to a file and returns the number of links written.</summary>
        public int CountLinks(BoundingBox bounds, string filter, bool firstOption, bool secondOption)
        {
            return RoutingNativeMethods.WriteNetworkToFile(Handle, Strategy.UnmanagedStrategy, bounds.Rectangle, filter, firstOption, secondOption);
        }

        /// <summary>Loads the network around the stops.</summary>
        public unsafe void OptimizeRoute(FullStop[] points, bool option, RouteTypes routeType, CancellationToken cancelToken)
        {
            ApplyReset(RouteResetType.Full);
            RouteStopFullUnmanaged[] stops = NativeStops(points);
            fixed (RouteStopFullUnmanaged* first = stops)
            {
                RoutingNativeMethods.InitNetwork(Handle, first, stops.Length, Strategy.UnmanagedStrategy, option, routeType, cancelToken.NativeHandle);
            }
            IsComplete = false;
        }

        /// <summary>
        /// Replays the recorded journal into the network and takes the stops it held as the full
        /// stops.
        /// </summary>
        public void Abort(CancellationToken cancelToken)
        {
            int numStops;
            RoutingNativeMethods.ReplayJournal(Handle, Strategy.UnmanagedStrategy, out numStops, cancelToken.NativeHandle);
            int size = Marshal.SizeOf(typeof(RouteStopFullUnmanaged));
            IntPtr buffer = Marshal.AllocHGlobal(Math.Max(1, numStops) * size);
            try
            {
                RoutingNativeMethods.GetFullStops(Handle, buffer);
                var stops = new FullStop[numStops];
                for (int i = 0; i < numStops; i++)
                {
                    var native = (RouteStopFullUnmanaged)Marshal.PtrToStructure(buffer + i * size, typeof(RouteStopFullUnmanaged));
                    RouteStop stop = native.IsWaypoint != 0 ? new Waypoint(native.Location) : new RouteStop(native.Location);
                    stops[i] = new FullStop(stop);
                    stops[i].NativeStop = native;
                }
                FullStops = stops;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public void SetLanguage(string language, bool apply)
        {
            this.language = language;
        }

        public List<ConstraintLinks> FindConstraintLinks(LatLon pos, uint AngleSymbols, TimeZone tz, bool useTraffic)
        {
            IntPtr entries = IntPtr.Zero;
            RoutingNativeMethods.GetConstraints(Handle, pos, ref entries, AngleSymbols, ref tz, useTraffic);
            try
            {
                return ConstraintLinksFromPointer(entries);
            }
            finally
            {
                if (entries != IntPtr.Zero)
                {
                    RoutingNativeMethods.FreeConstraints(Handle, entries);
                }
            }
        }

        public List<ConstraintLinks> FindConstraintLinks(LatLon pos, uint AngleSymbols, TimeZone tz)
        {
            return FindConstraintLinks(pos, AngleSymbols, tz, false);
        }

        /// <summary>
        /// Routes the legs [NumSegments, NumSegments + NumSpecial) and, when directions are wanted,
        /// appends the links driven to them. Returns the distance in metres; the time comes back
        /// through estTrafficTime and the first and last appearances of the route through the
        /// arrows.
        /// </summary>
        public double ComputeCost(Directions dirs, RoutingStrategy type, int NumSegments, int NumSpecial, TimeSpan calctime, RouteTypes routeType, LinkCost CostVals, out TimeSpan estTrafficTime, out IntersectionAppearance firstArrow, out IntersectionAppearance CormingArrow, bool keepOldApproachArrow, CancellationToken cancelToken)
        {
            calcId++;
            IntPtr startApp = IntPtr.Zero, endApp = IntPtr.Zero, violations = IntPtr.Zero;
            double seconds = 0;
            int culled;
            int found = RoutingNativeMethods.CalculateRoute(Handle, type.UnmanagedStrategy, NumSegments, NumSpecial,
                (int)calctime.TotalSeconds, routeType, CostVals, 0, ref startApp, ref endApp, ref seconds,
                keepOldApproachArrow, ref violations, out culled, cancelToken.NativeHandle);
            if (cancelToken.IsCancellationRequested)
            {
                throw new RouteCanceledException();
            }
            if (found == 0 || endApp == IntPtr.Zero)
            {
                throw new RouteNotFoundException();
            }
            if (violations != IntPtr.Zero)
            {
                List<ConstraintLinks> violated = ConstraintLinksFromPointer(violations);
                RoutingNativeMethods.FreeConstraints(Handle, violations);
                if (dirs != null)
                {
                    dirs.m_allViolations = violated.ToArray();
                    dirs.m_Violations = dirs.m_allViolations;
                }
            }

            CormingArrow = FindAppearance(endApp);
            firstArrow = startApp == IntPtr.Zero ? null : FindAppearance(startApp);
            var chain = new List<IntersectionAppearance>();
            for (IntersectionAppearance app = CormingArrow; app != null; app = app.route)
            {
                chain.Add(app);
                if (app == firstArrow)
                {
                    break;
                }
            }
            chain.Reverse();
            if (firstArrow == null)
            {
                firstArrow = chain[0];
            }

            LinkCost first = firstArrow.Cost, last = CormingArrow.Cost;
            estTrafficTime = seconds > 0 ? TimeSpan.FromSeconds(seconds) : TimeSpan.FromMilliseconds((last.Time - first.Time) * 10.0);
            if (dirs != null)
            {
                // The directions of this leg are built from its first appearance.
                dirs.StartAppearance = firstArrow;
                AppendLinks(dirs, chain);
            }
            IsComplete = true;
            return last.Meters - first.Meters;
        }

        public RouteCalcInfo GetCalcInfo()
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RouteCalcInfo)));
            try
            {
                RoutingNativeMethods.GetCalcInfo(Handle, buffer);
                return (RouteCalcInfo)Marshal.PtrToStructure(buffer, typeof(RouteCalcInfo));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public void FillAddress(LatLon pos, ref GBMarshalHelper.gb_address address, ref GBMarshalHelper.GbEdgeInfo edge)
        {
            RoutingNativeMethods.GetIntersectionInfo(Handle, pos, ref address, ref edge);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteRouting(handle);
                handle = IntPtr.Zero;
            }
            intersections.Clear();
            appearances.Clear();
            GC.SuppressFinalize(this);
        }

        ~TimeConverter()
        {
            if (handle != IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteRouting(handle);
                handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads a native array of LinkConstraintData pointers (null-terminated) into constraints.
        /// </summary>
        internal static unsafe List<ConstraintLinks> ConstraintLinksFromPointer(IntPtr entries)
        {
            var result = new List<ConstraintLinks>();
            if (entries == IntPtr.Zero)
            {
                return result;
            }
            for (LinkConstraintData** entry = (LinkConstraintData**)entries; *entry != null; entry++)
            {
                LinkConstraintData* data = *entry;
                var links = new ulong[data->numLinks];
                for (int i = 0; i < links.Length; i++)
                {
                    links[i] = data->links[i];
                }
                result.Add(new ConstraintLinks(data->fromLinkId, data->milesPerHour, data->penaltyCentiseconds, links,
                    data->startLocation, data->endLocation, new List<ConditionBlock>()));
            }
            return result;
        }

        /// <summary>Native mirror of one link constraint (LinkConstraintData).</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal unsafe struct LinkConstraintData
        {
            public ulong fromLinkId;
            public uint milesPerHour;
            public uint penaltyCentiseconds;
            public ulong* links;
            public int numLinks;
            public LatLon startLocation;
            public LatLon endLocation;
        }

        private static RouteStopFullUnmanaged[] NativeStops(FullStop[] points)
        {
            var stops = new RouteStopFullUnmanaged[points == null ? 0 : points.Length];
            for (int i = 0; i < stops.Length; i++)
            {
                stops[i] = points[i].NativeStop;
            }
            return stops;
        }

        /// <summary>
        /// Appends one direction link per link driven between consecutive appearances, with the
        /// link's geometry (oriented the way it is driven) and address. A leg starts with a
        /// waypoint link at its first appearance.
        /// </summary>
        private void AppendLinks(Directions dirs, List<IntersectionAppearance> chain)
        {
            uint[] vertices = new uint[MaxLinkPoints * 2];
            for (int i = 0; i + 1 < chain.Count; i++)
            {
                IntersectionAppearance from = chain[i], to = chain[i + 1];
                Intersection.Link link = to.RouteTo ?? (from.Inter == null ? null : from.Inter.LinkTo(to.Inter));
                var address = new GBMarshalHelper.gb_address();
                LatLon[] points;
                if (link != null)
                {
                    int numPoints = MaxLinkPoints;
                    RoutingNativeMethods.QueryLinkInfo(link.Street, link.LinkNo, ref address, vertices, ref numPoints, MaxLinkPoints);
                    points = new LatLon[numPoints];
                    for (int p = 0; p < numPoints; p++)
                    {
                        points[p] = LatLon.FromXY(vertices[2 * p], vertices[2 * p + 1]);
                    }
                    if (points.Length > 1 && from.Inter != null && points[points.Length - 1].DistanceTo(from.Inter.Location, DistanceUnit.METERS) < points[0].DistanceTo(from.Inter.Location, DistanceUnit.METERS))
                    {
                        Array.Reverse(points);
                    }
                }
                else
                {
                    // Consecutive appearances without a known link are joined straight.
                    points = new[] { from.Inter.Location, to.Inter.Location };
                    link = new Intersection.Link();
                    link.flags = new RouteFlag();
                }
                var addr = new AddressEx(address);
                if (dirs.m_Current == null)
                {
                    StopIntersection stop = from.Inter as StopIntersection;
                    dirs.AddWaypoint(stop == null ? new RouteStop(from.Inter.Location) : stop.EndPoint, addr, from, to);
                }
                dirs.AddLink(points, addr, from, to, link);
            }
        }
    }
}
