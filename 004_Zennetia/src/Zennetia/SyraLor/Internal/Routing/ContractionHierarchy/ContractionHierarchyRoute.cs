/*
 * Routes through a native router whose path-finding step calls back into managed code, so that
 * each path comes either from a contraction hierarchy server or from a detour computed locally.
 * The constructors wrap GetPath in a native behavior handle and install it on the router. GetPath
 * answers each callback with a zero-terminated Int64 array in unmanaged memory, which stays
 * tracked until FreeChRoutes releases it at FinishCalculating or Dispose. Server paths are cached
 * per endpoint pair in chPaths, and chDetours stops the same detour being tried twice. Matrix,
 * time-and-distance and highlight calls either query the server or fall back to the base search,
 * swapping in a default behavior handle and restoring the stored one in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal.Routing;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;
using Support;

namespace Zennetia.SyraLor.Internal.Routing.ContractionHierarchy
{
    /// <summary>
    /// A LocalRoute whose native behavior handle can be switched between the managed GetPath
    /// callback and a default handle, with server-backed matrix and cost calculations layered on
    /// top.
    /// </summary>
    [JSONSerializable]
    class ContractionHierarchyRoute : LocalRoute
    {
        private static readonly ILogger Logger = Log.WithCategory("ContractionHierarchyRoute");
        /// <summary>
        /// Signature the native router calls back with: the endpoints, whether to use the
        /// hierarchy, a time offset in seconds from CurrentTime and a constraints pointer. It
        /// returns a pointer to a zero-terminated Int64 array, with the count of entries before the
        /// terminator in length.
        /// </summary>
        [NativeType("RouteContractionHierarchyRouteFunc")]
        internal delegate IntPtr ContractionHierarchyCallback(LatLon start, LatLon end, bool useCh, Double seconds, IntPtr constraints, out int length, out RunResult result);
        /// <summary>
        /// Set by the first Dispose call so that later calls, including the one from the finalizer,
        /// return at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Holds the callback delegate for the object's lifetime; the same instance is wrapped
        /// again whenever UseContractionHierarchies is switched back on.
        /// </summary>
        private ContractionHierarchyCallback chDelegate;
        /// <summary>
        /// The behavior handle currently installed on the router: a NativeRouteHandle around
        /// chDelegate, or a plain SafeRouteHandle when hierarchies are off. The Dijkstra helpers
        /// restore this handle after each temporary swap.
        /// </summary>
        private NativeResource behavior;
        /// <summary>
        /// Every unmanaged block handed to native code by GetPath, kept so that FreeChRoutes can
        /// release them all together.
        /// </summary>
        readonly List<IntPtr> chPtrList = new List<IntPtr>();
        /// <summary>
        /// Endpoint pairs already tried as detours since the last CH lookup or free. A repeated
        /// pair is refused in GetDetourDirections; the stored time is not read in this class.
        /// </summary>
        readonly Dictionary<RouteEndpointsKey<LatLon, LatLon>, DateTime> chDetours = new Dictionary<RouteEndpointsKey<LatLon, LatLon>, DateTime>();
        /// <summary>
        /// Cache of server results per endpoint pair, empty ones included, so each pair is queried
        /// at most once per calculation.
        /// </summary>
        readonly Dictionary<RouteEndpointsKey<LatLon, LatLon>, Directions> chPaths = new Dictionary<RouteEndpointsKey<LatLon, LatLon>, Directions>();
        /// <summary>
        /// Defaults to true while _allowsDetour defaults to false; both are reapplied to a new
        /// native handle whenever hierarchies are switched on.
        /// </summary>
        bool _allowsFallback = true;
        bool _allowsDetour;

        public ContractionHierarchyRoute() : base()
        {
            // The callback must be installed before any calculation, because the native router
            // asks GetPath for its paths through this handle.
            chDelegate = new ContractionHierarchyCallback(this.GetPath);
            behavior = new NativeRouteHandle(chDelegate);
            RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
        }

        public ContractionHierarchyRoute(RouteStop start, RouteStop end) : base(start, end)
        {
            chDelegate = new ContractionHierarchyCallback(this.GetPath);
            behavior = new NativeRouteHandle(chDelegate);
            RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
        }

        public override void SetContractionHierarchyBehaviorProperties(bool allowsFallback, bool allowsDetour)
        {
            // The flags are sent to native code only while a NativeRouteHandle is installed.
            // Otherwise they are only stored and applied later by the UseContractionHierarchies
            // setter.
            if (UseContractionHierarchies)
            {
                RoutingNativeMethods.BehaviorSetProperties(behavior.Handle, allowsFallback, allowsDetour);
            }
            // A change in either flag invalidates the current result; setting the same values
            // again triggers no recalculation.
            if (this._allowsDetour != allowsDetour || this._allowsFallback != allowsFallback)
            {
                ForceRecalculate();
            }
            this._allowsFallback = allowsFallback;
            this._allowsDetour = allowsDetour;
        }

        public override bool UseContractionHierarchies
        {
            set
            {
                // Assigning the current value does nothing, so no handle is created and no
                // recalculation is forced.
                if (_useContractionHierarchies != value)
                {
                    ForceRecalculate();

                    _useContractionHierarchies = value;

                    if (value)
                    {
                        // Uses the saved flags because the new native handle starts without the
                        // properties pushed earlier by SetContractionHierarchyBehaviorProperties.
                        behavior = new NativeRouteHandle(chDelegate);
                        RoutingNativeMethods.BehaviorSetProperties(behavior.Handle, _allowsFallback, _allowsDetour);
                    }
                    else
                    {
                        behavior = new SafeRouteHandle();
                    }
                    RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
                }
            }
        }

        public override Directions GetRouteHighlight(CancellationToken cancelToken)
        {
            try
            {
                // The highlight is computed with a fresh default handle, so the managed callback
                // plays no part in it; the finally block puts the stored handle back even if the
                // base call throws.
                using (SafeRouteHandle normalSettings = new SafeRouteHandle())
                {
                    RoutingNativeMethods.SetBehavior(routing.NativeHandle, normalSettings.Handle);
                    return base.GetRouteHighlight(cancelToken);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
            }
        }

        internal override void LoadNetwork(Boolean quick, Boolean removeDupes, RouteTypes routeType, CancellationToken cancelToken)
        {
            // A null token is replaced with a new one before any base call; both routeType cases
            // then pass identical arguments to the base loader.
            cancelToken = cancelToken ?? new CancellationToken();
            switch (routeType)
            {
                case RouteTypes.PointToPoint:
                    {
                        base.LoadNetwork(quick, removeDupes, routeType, cancelToken);
                        break;
                    }
                default:
                    {
                        base.LoadNetwork(quick, removeDupes, routeType, cancelToken);
                        break;
                    }
            }
        }

        ~ContractionHierarchyRoute()
        {
            this.Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            // The behavior handle is a managed object, so it is disposed only on an explicit
            // Dispose and not from the finalizer.
            if (disposing)
            {
                this.behavior.Dispose();
            }
            // Unmanaged blocks are freed on both paths, because the finalizer is the last chance
            // to release them.
            this.FreeChRoutes();
            this.disposed = true;
            base.Dispose(disposing);
        }

        private Directions GetCHDirections(LocalRoute aRoute, out RunResult result)
        {
            // Each hierarchy lookup resets the detour guard, so a pair refused earlier as a detour
            // can be tried again after the next CH request.
            chDetours.Clear();
            Directions toReturn;
            var selfRoutePair = new RouteEndpointsKey<LatLon, LatLon>(aRoute.Start.Location, aRoute.End.Location);

            // A cached entry with no points means the server found no route, which is reported as
            // NoRoutesPossible rather than queried again.
            if (chPaths.TryGetValue(selfRoutePair, out toReturn))
            {
                if (toReturn.Points.Length == 0)
                {
                    result = RunResult.NoRoutesPossible;
                }
                else
                {
                    result = RunResult.FoundRoute;
                }
                return toReturn;
            }

            // With no server configured, an empty result is returned as NoRoutesFound and is not
            // cached, so a later call with a host set still queries.
            if (String.IsNullOrEmpty(ContractionHierarchyServerHostName))
            {
                result = RunResult.NoRoutesFound;
                return new Directions();
            }

            toReturn = new CHDirections(aRoute, ContractionHierarchyServerHostName, ContractionHierarchyServerPort);

            if (toReturn.Points.Length == 0)
            {
                result = RunResult.NoRoutesPossible;
            }
            else
            {
                result = RunResult.FoundRoute;
            }
            // Add cannot hit a duplicate key here, because a cached pair returns before this
            // point.
            chPaths.Add(selfRoutePair, toReturn);
            return toReturn;
        }

        private Directions GetDetourDirections(LocalRoute aRoute, IntPtr voidConstraints, out RunResult result)
        {
            Directions toReturn;
            DateTime dt;
            var selfRoutePair = new RouteEndpointsKey<LatLon, LatLon>(aRoute.Start.Location, aRoute.End.Location);
            // A second detour request for the same endpoints since the last clear is answered with
            // an empty NoRoutesFound result instead of being computed again.
            if (chDetours.TryGetValue(selfRoutePair, out dt))
            {
                result = RunResult.NoRoutesFound;
                return new Directions();
            }
            chDetours.Add(selfRoutePair, aRoute.CurrentTime);

            // The native constraints are converted to links and added to the temporary route, and
            // ForceRecalculate then makes GetDirections honour them.
            var detour = TimeConverter.ConstraintLinksFromPointer(voidConstraints);

            foreach (var constraint in detour)
            {
                aRoute.AddConstraint(constraint.fromLinkId, new List<ulong>(constraint.links), constraint.startLocation, constraint.endLocation, constraint.endLocation);
            }
            aRoute.ForceRecalculate();
            try
            {
                var l = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                toReturn = aRoute.GetDirections(l);
            }
            catch (RouteNotFoundException ex)
            {
                Logger.LogException(ex, "No detour found");
                result = RunResult.NoRoutesFound;
                return new Directions();
            }
            // A route that passes a prohibited link is reported as ReachedMaxCost, but its
            // directions are still returned to the caller.
            if (toReturn.FinalAppearance.Cost.ProhibitedLink)
            {
                result = RunResult.ReachedMaxCost;
                return toReturn;
            }
            if (toReturn.Violations.Length > 0)
            {
                var onlyAllowV6s = true;
                // The tolerance is the larger of the U-turn penalty (only when U-turns are
                // allowed) and the crossing penalty (only when crossings are not forbidden), both
                // in centiseconds.
                uint maxPenalty = 0;
                if (Strategy.AllowUTurns)
                {
                    maxPenalty = Strategy.InternalUTurnPenaltyCentiseconds;
                }
                if (Strategy.RoadCrossingBehavior != RoadCrossingBehavior.Forbidden &&
                    Strategy.InternalCrossingTurnPenaltyCentiseconds > maxPenalty)
                {
                    maxPenalty = Strategy.InternalCrossingTurnPenaltyCentiseconds;
                }
                foreach (var violation in toReturn.Violations)
                {
                    // Centiseconds times 10 gives milliseconds. With a 1500 cs limit, a 12 s
                    // penalty passes and a 20 s one fails, as does any violation with zero speed;
                    // one failure is enough for ReachedMaxCost.
                    if (violation.milesPerHour == 0 || violation.TimePenalty.TotalMilliseconds > maxPenalty * 10.0)
                    {
                        onlyAllowV6s = false;
                        break;
                    }
                }
                if (!onlyAllowV6s)
                {
                    result = RunResult.ReachedMaxCost;
                    return toReturn;
                }
            }
            result = RunResult.FoundRoute;
            return toReturn;
        }

        private IntPtr GetPath(LatLon start, LatLon end, Boolean useCh, Double seconds, IntPtr voidConstraints, out int length, out RunResult result)
        {
            // These defaults stand if anything below throws, since length is only assigned after
            // the array is copied out.
            length = 0;
            result = RunResult.NoRoutesFound;
            try
            {
                Directions directions;
                long[] toConvert;
                // A temporary route carries this route's access keys, strategy, vehicle spec and
                // time shifted by the callback's offset, so each callback is answered under the
                // same settings.
                using (LocalRoute aRoute = new LocalRoute(new RouteStop(start), new RouteStop(end))
                {
                     CustomRoutingAccessKeys = CustomRoutingAccessKeys
                 })
                {
                    aRoute.Strategy = this.Strategy;
                    aRoute.VehicleSpec = this.VehicleSpec;
                    aRoute.CurrentTime = CurrentTime.AddSeconds(seconds);
                    if (useCh)
                    {
                        directions = GetCHDirections(aRoute, out result);
                        // One slot per point plus a trailing terminator. An empty result gives a
                        // one-slot array and a reported length of 0.
                        toConvert = new Int64[directions.Points.Length + 1];
                        for (int i = 0; i < directions.Points.Length; i++)
                        {
                            toConvert[i] = directions.Points[i].AsInt64;
                        }
                    }
                    else
                    {
                        directions = GetDetourDirections(aRoute, voidConstraints, out result);
                        var directionLinks = directions.GetDirectionLinks();
                        // Link start points, then the last link's end point, then the terminator:
                        // 3 links give 5 slots, with length reported as 4. No links gives only the
                        // terminator.
                        toConvert = new Int64[directionLinks.Length > 0 ? directionLinks.Length + 2 : 1];
                        for (int i = 0; i < directionLinks.Length; i++)
                        {
                            toConvert[i] = directionLinks[i].FirstPoint.AsInt64;
                        }
                        if (directionLinks.Length > 0)
                        {
                            toConvert[directionLinks.Length] = directionLinks[directionLinks.Length - 1].LastPoint.AsInt64;
                        }
                    }
                }
                toConvert[toConvert.Length - 1] = 0;
                // Eight bytes per Int64 slot. The block stays valid until FreeChRoutes runs, which
                // happens at FinishCalculating or Dispose.
                IntPtr toReturn = Marshal.AllocHGlobal(Marshal.SizeOf(toConvert[0]) * toConvert.Length);
                Marshal.Copy(toConvert, 0, toReturn, toConvert.Length);
                this.chPtrList.Add(toReturn);
                length = toConvert.Length - 1; // Don't count the 0
                return toReturn;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                result = RunResult.NoRoutesFound;
                return IntPtr.Zero;
            }
        }

        private void FreeChRoutes()
        {
            // Releases every block returned to native code and clears both caches, so the next
            // calculation queries and detours afresh.
            foreach (var i in chPtrList)
            {
                Marshal.FreeHGlobal(i);
            }
            chPtrList.Clear();
            chDetours.Clear();
            chPaths.Clear();
        }

        protected override void FinishCalculating()
        {
            // Blocks are freed before the base finishes, once the native side has stopped calling
            // back for this run.
            FreeChRoutes();
            base.FinishCalculating();
        }

        private void TryCalculateMatrixRow(int stopNum)
        {
            // Requests one row of costs from the server, from stop stopNum to every stop, using
            // all stop locations in FullStops order.
            var matrixWrite = new CalculationDispatcher(ContractionHierarchyServerHostName, ContractionHierarchyServerPort);
            matrixWrite.Execute(new CostMatrixRowRequest(
                ArrayUtils.ConvertAll<FullStop, LatLon>(FullStops, s => s.Stop.Location),
                stopNum,
                Strategy,
                VehicleSpec,
                (data) =>
                {
                    // A row must hold one entry per stop. Any other length throws, which callers
                    // catch and use as the signal to fall back to the base search.
                    if (data.Length != FullStops.Length)
                    {
                        throw new InternalRoutingException("Incorrect CH response length");
                    }
                    var currentStop = FullStops[stopNum];
                    // Arrays are created only if missing, so a stop keeps its arrays across calls
                    // and each row is overwritten in place.
                    if (currentStop.Times == null)
                    {
                        currentStop.Times = new Double[FullStops.Length];
                    }
                    if (currentStop.Costs == null)
                    {
                        currentStop.Costs = new Double[FullStops.Length];
                    }
                    if (currentStop.Distances == null)
                    {
                        currentStop.Distances = new Double[FullStops.Length];
                    }
                    for (var i = 0; i < FullStops.Length; i++)
                    {
                        // Times are stored in seconds and distances in meters, whatever units the
                        // caller uses elsewhere.
                        currentStop.Times[i] = data[i].TravelTime.TotalSeconds;
                        currentStop.Distances[i] = data[i].GetDistance(DistanceUnit.METERS);
                        currentStop.Costs[i] = Convert.ToDouble(data[i].AbstractCost);
                    }
                },
                (strat, spec) =>
                {
                    // This callback replaces this route's Strategy and VehicleSpec with the pair
                    // the dispatcher supplies.
                    Strategy = strat;
                    VehicleSpec = spec;
                },
                new CostType[0]) { CustomRoutingAccessKeys = CustomRoutingAccessKeys });
        }

        private void CalculateMatrixHelperDijkstra(FullStop stop, int stopNum, int maxStops, LinkCost maxCost, Boolean obeyConstraints, CancellationToken cancelToken)
        {
            try
            {
                // The base matrix search runs under a default handle, so the managed callback is
                // not used; the stored handle is restored in finally.
                using (SafeRouteHandle normalSettings = new SafeRouteHandle())
                {
                    RoutingNativeMethods.SetBehavior(routing.NativeHandle, normalSettings.Handle);
                    base.CalculateMatrixHelper(stop, stopNum, maxStops, maxCost, obeyConstraints, cancelToken);
                }
            } 
            finally 
            {
                RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
            }
        }
        internal override void CalculateMatrixHelper(FullStop stop, Int32 stopNum, Int32 maxStops, LinkCost maxCost, Boolean obeyConstraints, CancellationToken cancelToken)
        {
            // The base search is used when no server is configured or hierarchies are off, and
            // also when the server request throws for any reason.
            if (String.IsNullOrEmpty(ContractionHierarchyServerHostName) || !UseContractionHierarchies)
            {
                CalculateMatrixHelperDijkstra(stop, stopNum, maxStops, maxCost, obeyConstraints, cancelToken);
                return;
            }
            try
            {
                TryCalculateMatrixRow(stopNum);
            }
            catch (Exception)
            {
                CalculateMatrixHelperDijkstra(stop, stopNum, maxStops, maxCost, obeyConstraints, cancelToken);
            }
        }

        private void GetTimeAndDistanceDijkstra(DistanceUnit units, out Double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken)
        {
            try
            {
                using (SafeRouteHandle normalSettings = new SafeRouteHandle())
                {
                    RoutingNativeMethods.SetBehavior(routing.NativeHandle, normalSettings.Handle);
                    base.GetTimeAndDistance(units, out distance, out time, maxCost, cancelToken);
                }
            }
            finally
            {
                RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
            }
        }
        public override void GetTimeAndDistance(DistanceUnit units, out Double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken)
        {
            if (String.IsNullOrEmpty(ContractionHierarchyServerHostName) || !UseContractionHierarchies)
            {
                GetTimeAndDistanceDijkstra(units, out distance, out time, maxCost, cancelToken);
                return;
            }

            try
            {
                // Built before the request so that the request, the length check and the summing
                // loop all use the same stop list.
                CreateFullStops(false);
                var matrixWrite = new CalculationDispatcher(ContractionHierarchyServerHostName, ContractionHierarchyServerPort);
                var totalTime = new TimeSpan();
                Double totalDistance = 0;
                matrixWrite.Execute(new PointToPointCostsRequest(
                    ArrayUtils.ConvertAll<FullStop, LatLon>(FullStops, s => s.Stop.Location),
                    Strategy,
                    VehicleSpec,
                    (data) =>
                    {
                        // One leg per consecutive pair of stops: 4 stops give 3 legs, and the
                        // totals are those legs summed in the caller's units.
                        if (data.Length != (FullStops.Length - 1))
                        {
                            throw new InternalRoutingException("Incorrect CH response length");
                        }
                        for (int i = 0; i < FullStops.Length - 1; i++)
                        {
                            totalDistance += data[i].GetDistance(units);
                            totalTime += data[i].TravelTime;
                        }
                    },
                    (strat, spec) =>
                    {
                        Strategy = strat;
                        VehicleSpec = spec;
                    },
                    new CostType[0]) { CustomRoutingAccessKeys = CustomRoutingAccessKeys });
                distance = totalDistance;
                time = totalTime;
            }
            catch (Exception)
            {
                // On any failure the base result overwrites both outputs, so a partial server sum
                // is never returned.
                GetTimeAndDistanceDijkstra(units, out distance, out time, maxCost, cancelToken);
            }
        }

        private void CalculateMatrixDijkstra(out Double[][] costMatrix, out Double[][] timeMatrix, LocalRoute.MatrixMode mode, Int32 rowIndex, CancellationToken cancelToken)
        {
            try
            {
                using (SafeRouteHandle normalSettings = new SafeRouteHandle())
                {
                    RoutingNativeMethods.SetBehavior(routing.NativeHandle, normalSettings.Handle);
                    base.CalculateMatrix(out costMatrix, out timeMatrix, mode, rowIndex, cancelToken);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                RoutingNativeMethods.SetBehavior(routing.NativeHandle, behavior.Handle);
            }
        }
        protected override void CalculateMatrix(out Double[][] costMatrix, out Double[][] timeMatrix, LocalRoute.MatrixMode mode, int rowIndex, CancellationToken cancelToken)
        {
            if (String.IsNullOrEmpty(ContractionHierarchyServerHostName) || !UseContractionHierarchies)
            {
                CalculateMatrixDijkstra(out costMatrix, out timeMatrix, mode, rowIndex, cancelToken);
                return;
            }
            try
            {
                if (this.FullStops.Length > 1)
                {
                    // Row mode computes only row rowIndex and returns one-row arrays; otherwise
                    // every row is computed. For example, rowIndex 2 in Row mode gives first 2 and
                    // count 1.
                    var first = mode == MatrixMode.Row ? rowIndex : 0;
                    var count = mode == MatrixMode.Row ? 1 : FullStops.Length;
                    var costMatrix_temp = new Double[count][];
                    var timeMatrix_temp = new Double[count][];
                    for (int i = first; i < first + count; i++)
                    {
                        TryCalculateMatrixRow(i);
                        // Rows are stored from index 0 in the result, offset by first, and hold
                        // the same arrays TryCalculateMatrixRow filled on each stop.
                        costMatrix_temp[i - first] = FullStops[i].Costs;
                        timeMatrix_temp[i - first] = FullStops[i].Times;
                    }
                    timeMatrix = timeMatrix_temp;
                    costMatrix = costMatrix_temp;
                }
                else
                {
                    // With one stop or none there is nothing to compute, so both matrices are
                    // returned as null without a server request.
                    timeMatrix = null;
                    costMatrix = null;
                }
            }
            catch (Exception)
            {
                CalculateMatrixDijkstra(out costMatrix, out timeMatrix, mode, rowIndex, cancelToken);
            }
        }

        /// <summary>
        /// Dictionary key for a start and end pair; two keys match when both components are equal
        /// by Equals, whatever the instances.
        /// </summary>
        private class RouteEndpointsKey<TFirst, TSecond> : Pair<TFirst, TSecond>
        {
            public RouteEndpointsKey(TFirst firstValue, TSecond secondValue) : base(firstValue, secondValue)
            {
            }

            public static bool IsEqualKey(RouteEndpointsKey<TFirst, TSecond> left, RouteEndpointsKey<TFirst, TSecond> right)
            {
                return left.first.Equals(right.first) && left.second.Equals(right.second);
            }

            public static bool IsNotEqualKey(RouteEndpointsKey<TFirst, TSecond> left, RouteEndpointsKey<TFirst, TSecond> right)
            {
                return !IsEqualKey(left, right);
            }

            public override bool Equals(object obj)
            {
                return obj is RouteEndpointsKey<TFirst, TSecond> && IsEqualKey(this, obj as RouteEndpointsKey<TFirst, TSecond>);
            }

            public override int GetHashCode()
            {
                // Order matters, so swapping start and end changes the hash. For example,
                // component hashes 1 and 2 give 13*7+1 = 92, then 92*7+2 = 646.
                int hash = 13;
                hash = hash * 7 + first.GetHashCode();
                hash = hash * 7 + second.GetHashCode();
                return hash;
            }
        }
    }
}
