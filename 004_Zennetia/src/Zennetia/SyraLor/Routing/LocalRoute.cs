/*
 * Computes routes, cost and time matrices, route highlights and stop orderings by driving an
 * in-process route calculator held in the routing field. Public entry points claim a busy flag
 * through BeginCalculating. LoadNetwork then rebuilds FullStops and AllStops with CreateFullStops
 * and hands them to the calculator. The main Calculate splits FullStops into super-legs, runs
 * CalculateSuperLeg on each, sums time and distance, and builds Directions. FullStops, the
 * directions field, NetworkValid with its route type, and the calculating flag are shared by these
 * methods. The inner Calculate overloads never take the busy flag, so callers claim it first,
 * release it with FinishCalculating in a finally block, and often invalidate and reset the network
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internal.Routing;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Concurrency;

namespace Zennetia.SyraLor.Routing
{
#pragma warning disable 1591
    /// <summary>
    /// Undocumented and liable to change
    /// </summary>
    [JSONSerializable]
    internal partial class LocalRoute : RouteBase
    {
        /// <summary>
        /// The calculator that does all routing work and owns the native handle. CurrentTime,
        /// VehicleSpec, RouteProgress and RecordJournal read and write its properties directly, and
        /// Dispose releases it.
        /// </summary>
        internal readonly IRouteCalculator2 routing = new TimeConverter();

        /// <summary>
        /// The stops actually routed through, in order: Start, each entry of Stops with a non-empty
        /// location (optionally minus consecutive duplicates), then End. Each routed stop's
        /// FullStopIndex is its position here. CreateFullStops rebuilds the array, and LoadNetwork
        /// sets it to null when loading fails.
        /// </summary>
        internal FullStop[] FullStops;

        /// <summary>
        /// Every stop in route order, including stops with an empty location and duplicates left
        /// out of FullStops. It hides the base member, and OptimizeStops reads it.
        /// </summary>
        [Serialize]
        new private RouteStop[] AllStops;

        /// <summary>
        /// Turn constraints added through AddConstraint. Calculate loads each one into the
        /// calculator's native handle before any leg is computed, and Clear replaces the list with
        /// an empty one.
        /// </summary>
        internal List<RoutePath2> Constraints = new List<RoutePath2>();
        /// <summary>
        /// Busy flag. BeginCalculating and the per-stop CalculateMatrixHelper set it while holding
        /// _padlock and throw RouteBusyException if it is already set. FinishCalculating clears it,
        /// and Clear and Dispose read it, all without taking the lock.
        /// </summary>
        private bool calculating;
        private bool disposed;
        private readonly object _padlock = new object();
        /// <summary>
        /// Backing value for NetworkValid. The property also reports false whenever the calculator
        /// says it is complete.
        /// </summary>
        private bool m_networkValid;
        #region Public interface

        public LocalRoute(RouteStop start, RouteStop end)
            : base(start, end)
        {
        }

        public LocalRoute()
        {
        }

        /// <summary>
        /// Custom routing access keys that enable vehicle sub-categorisation when determining
        /// access for roads with custom restrictions.
        /// </summary>
        internal override string[] CustomRoutingAccessKeys
        {
            // Only the setter is overridden; reads of CustomRoutingAccessKeys go to the base
            // getter, so the comparisons below use the previously stored keys. Example: old
            // {"a","b"} and new {"a","c"} have equal lengths but differ at index 1, which forces
            // recalculation. Passing the same array reference, or null when null is stored, does
            // not.
            set
            {
                // If any access keys change, recalculation and building the network is required
                bool bForceRecalculate = false;
                if (!ReferenceEquals(value, CustomRoutingAccessKeys))
                {
                    // When exactly one of the old and new arrays is null, the else branch forces
                    // recalculation.
                    if (value != null && CustomRoutingAccessKeys != null)
                    {
                        if (value.Length != CustomRoutingAccessKeys.Length)
                        {
                            bForceRecalculate = true;
                        }
                        else
                        {
                            for (int i = 0; i < value.Length; i++)
                            {
                                // Strings are compared with ==, which is ordinal and
                                // case-sensitive, so keys differing only by case also force
                                // recalculation.
                                if (value[i] != CustomRoutingAccessKeys[i])
                                {
                                    bForceRecalculate = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        bForceRecalculate = true;
                    }
                }
                else
                {
                    bForceRecalculate = false;
                }

                if (bForceRecalculate)
                {
                    // ForceRecalculate runs before the new keys are stored in the base.
                    ForceRecalculate();
                }

                base.CustomRoutingAccessKeys = value;

                // Pass to backing routing object without validating as that routing object
                // handles null, zero-length and case-sensitivity
                RoutingNativeBridge.ApplyAccessKeys(routing.Handle, Route.ConvertCustomRoutingAccessKeysFromStrings(value));

                // A loaded network is invalidated and the calculator reset whenever this setter
                // runs, even when the keys are unchanged, so the next LoadNetwork rebuilds it with
                // the applied keys.
                if (NetworkValid)
                {
                    NetworkValid = false;
                    routing.Reset();
                }
            }
        }

        /// <summary>
        /// Route between stops are not allowed to cross a U-Turn
        /// (Direction reversal) at the specified IntersectionStop.
        /// Using a <code>Zennetia.Search.MatchResult</code> as provided by
        /// <code>Zennetia.Search.Search.IntersectionSearch</code> restricts the
        /// U-Turn along a specific link reference
        /// and is more accurate than specifying a RouteStop location.
        /// </summary>
        /// <param name="firstLinkId">linkId of first link in constraint</param>
        /// <param name="LinkIds">collection of linkids covered by constraint</param>
        /// <param name="startLocation">location of starting constraint location</param>
        /// <param name="firstInterLocation">location of intersection on constraint</param>
        /// <param name="endLocation">location of ending constraint location</param>
        internal void AddConstraint(ulong firstLinkId,
                                  List<ulong> LinkIds,
                                  LatLon startLocation,
                                  LatLon firstInterLocation,
                                  LatLon endLocation)
        {
            // Builds a segment key from the first link, the covered link ids and the three
            // locations, then queues it in Constraints. Calculate loads it into the native handle
            // on the next run.
            RouteSegmentKey constraint = new RouteSegmentKey(0u);
            constraint.Initialize(firstLinkId, LinkIds, startLocation, firstInterLocation, endLocation);
            Constraints.Add(constraint);

            // Ensure navigation network is recreated with constraint.
            ForceRecalculate();
        }


        #endregion

        #region RouteBase methods
        protected internal override bool bCalculated
        {
            get { return base.bCalculated; }
            // Setting false also drops the calculator's Directions, so directions from an earlier
            // calculation are not reused.
            set
            {
                base.bCalculated = value;
                if (!value) routing.Directions = null;
            }
        }

        /// <summary>
        /// Reads and writes the calculator's IsRerouting flag. AddStopsAndUpdateNetwork checks it
        /// to decide whether to clear and recalculate the calculator's route.
        /// </summary>
        public bool RecordJournal
        {
            get { return routing.IsRerouting; }
            set { routing.IsRerouting = value; }
        }

        /// <summary>
        /// Write-only. The value is passed straight to the calculator's ApiKey.
        /// </summary>
        public string JournalFile
        {
            set { routing.ApiKey = value; }
        }

        public override VehicleSpec VehicleSpec
        {
            get { return routing.Vehicle; }
            // For a vehicle with the Truck flag, the licence check runs before the calculator's
            // vehicle is replaced.
            set
            {
                if ((value.VehicleType & VehicleType.Truck) != 0)
                {
                    SyraLorLicense.CheckCanUseTruckAttributes();
                }
                routing.Vehicle = value;
            }
        }

        public RouteProgress RouteProgress
        {
            get { return routing.Progress; }
            set { routing.Progress = value; }
        }

        public override void CreateConstraint(ulong fromLink, ulong[] linkids, int length,
                                       LatLon startLoc, LatLon firstInterLoc, LatLon endLoc)
        {
            // Copies linkids into a new list and forwards to AddConstraint, so a later change to
            // the caller's array does not affect the stored constraint.
            AddConstraint(fromLink, new List<ulong>(linkids), startLoc, firstInterLoc, endLoc);
        }

        internal ulong GetMemoryUsage()
        {
            return routing.GetCalcId();
        }


        /// <summary>
        /// Calculate travel time and cost matrices without taking traffic into account.
        /// </summary>
        internal void CalculateCostAndTimeMatrixWithoutTraffic(out double[][] costMatrix, out double[][] timeMatrix)
        {
            // Out parameters cannot be captured inside an anonymous method, so the results go
            // through these locals and are copied out afterwards.
            double[][] costs = null;
            double[][] times = null;
            CalculateWithoutTraffic(
                delegate
                {
                    CalculateMatrix(out costs, out times,
                        MatrixMode.Full, -1);
                });
            costMatrix = costs;
            timeMatrix = times;
        }

        /// <summary>
        /// Full computes one row per full stop. Row computes a single row, starting at the given
        /// rowIndex.
        /// </summary>
        protected enum MatrixMode
        {
            Full,
            Row
        }

        private delegate void CalculationAction();

        /// <summary>
        /// Calculate a row in the travel time matrix for the specified departure time.
        /// Row index is coresponding to the stop index in <see cref="Stops"/> for which
        /// this row is calculated. The stop index can be obtained using the <see cref="IndexOf"/>
        /// method.
        /// </summary>
        internal void CalculateMatrixRowAtTime(out double[] costMatrixRow, out double[] timeMatrixRow,
                                                        DateTime time, int rowIndex)
        {
            // The matrix is computed at the requested departure time by setting the calculator's
            // StartTime, and the previous time is put back afterwards.
            DateTime oldTime = CurrentTime;
            CurrentTime = time;
            double[][] costMatrix, timeMatrix;
            CalculateMatrix(out costMatrix, out timeMatrix, MatrixMode.Row, rowIndex);
            // Row mode yields a one-row matrix, so index 0 holds the requested row.
            costMatrixRow = costMatrix[0];
            timeMatrixRow = timeMatrix[0];
            CurrentTime = oldTime;
        }

        private void CalculateWithoutTraffic(CalculationAction calculation)
        {
            // Saves the strategy's native link-speed override, strips traffic, runs the
            // calculation, and restores the override only if there was one.
            var nativeStrategy = NativeTrafficMethods.GetLinkSpeedOverride(Strategy.UnmanagedStrategy);
            TrafficRouting.RemoveTrafficFromRouteStrategy(Strategy);
            calculation();
            if (nativeStrategy != IntPtr.Zero)
            {
                NativeTrafficMethods.SetLinkSpeedOverride(nativeStrategy, Strategy.UnmanagedStrategy);
            }
        }

        /// <summary>
        /// Calculate a row in the travel time matrix without taking traffic into account.
        /// Row index is coresponding to the stop index in <see cref="Stops"/> for which
        /// this row is calculated. The stop index can be obtained using the <see cref="IndexOf"/>
        /// method.
        /// </summary>
        internal void CalculateMatrixRowWithoutTraffic(out double[] costMatrixRow, out double[] timeMatrixRow,
                                                            int rowIndex)
        {
            double[] costs = null;
            double[] times = null;
            // With traffic removed, DateTime.MinValue is used as the departure time.
            CalculateWithoutTraffic(() => CalculateMatrixRowAtTime(out costs, out times, DateTime.MinValue, rowIndex));
            costMatrixRow = costs;
            timeMatrixRow = times;
        }

        /// <summary>
        /// Calculate time from each stop to each stop
        /// </summary>
        public override double[][] CalculateCostMatrix(CancellationToken cancelToken)
        {
            double[][] times, dist;
            // The first out argument, named dist here, receives the cost matrix, and that is what
            // is returned; the time matrix is discarded.
            CalculateMatrix(out dist, out times, MatrixMode.Full, -1, cancelToken ?? new CancellationToken());
            return dist;
        }

        /// <summary>
        /// Calculate the cost (obeying constraints) and time to from each stop to each stop
        /// </summary>
        private void CalculateMatrix(out double[][] costMatrix, out double[][] timeMatrix,
                                             MatrixMode mode, int rowIndex)
        {
            CalculateMatrix(out costMatrix, out timeMatrix, mode, rowIndex, new CancellationToken());
        }

        /// <summary>
        /// Builds the network in Matrix mode, has the calculator fill each FullStop's travelCosts
        /// and travelTimes, and returns those arrays as matrix rows. The busy flag is held for the
        /// whole call.
        /// </summary>
        protected virtual void CalculateMatrix(out double[][] costMatrix, out double[][] timeMatrix,
            MatrixMode mode, int rowIndex, CancellationToken cancelToken)
        {
            BeginCalculating();
            cancelToken = cancelToken ?? new CancellationToken();
            try
            {
                // Duplicates are kept, so every stop with a location gets a row and row indexes
                // match FullStopIndex. LoadNetwork throws NotEnoughStopsException when fewer than
                // two full stops exist.
                LoadNetwork(false, false, RouteTypes.Matrix, cancelToken);
                if(FullStops.Length > 1)
                {
                    // Example: Row mode with rowIndex 3 gives start 3 and numStops 1, so only
                    // FullStops[3] is calculated. Full mode over 5 stops gives start 0 and
                    // numStops 5.
                    int start = mode == MatrixMode.Row ? rowIndex : 0;
                    int numStops = mode == MatrixMode.Row ? 1 : FullStops.Length;
                    cancelToken = cancelToken ?? new CancellationToken();
                    routing.CalculateRoute(FullStops, Strategy, true, start, numStops, cancelToken);
                    double[][] costs = new double[numStops][];
                    double[][] times = new double[numStops][];
                    for (int i = 0; i < numStops; i++)
                    {
                        // The returned rows are the same array objects held by the FullStops; they
                        // are not copies.
                        costs[i] = FullStops[start + i].travelCosts;
                        times[i] = FullStops[start + i].travelTimes;
                    }
                    timeMatrix = times;
                    costMatrix = costs;
                }
                else
                {
                    // Both outputs are null when there is at most one full stop.
                    timeMatrix = null;
                    costMatrix = null;
                }
            }
            finally
            {
                FinishCalculating();
            }
        }

        /// <summary>
        /// Calculate time from each stop to each stop
        /// </summary>
        internal void CalculateMatrixHelper(CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            routing.CalculateRoute(FullStops, Strategy, true, 0, FullStops.Length, cancelToken);
        }

        /// <summary>
        /// Calculates routes from one given stop through the calculator's CalculateRouteVia. It
        /// claims the busy flag itself and checks for cancellation under the same lock, so a
        /// cancelled token throws before the flag is set. The flag is released in the finally
        /// block.
        /// </summary>
        internal virtual void CalculateMatrixHelper(FullStop stop, int stopNum, int maxStops, LinkCost maxCost,
                                                    bool obeyConstraints, CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            lock (_padlock)
            {
                if (calculating)
                    throw new RouteBusyException();
                if (cancelToken.IsCancellationRequested)
                    throw new RouteCanceledException();
                calculating = true;
            }
            try
            {
                routing.CalculateRouteVia(FullStops, stop, stopNum, Strategy, true,
                                                    maxStops, maxCost, obeyConstraints, cancelToken);
            }
            finally
            {
                FinishCalculating();
            }
        }

        // Check for waypoints
        private void CheckForWaypoints()
        {
            foreach (var stop in Stops)
            {
                if (stop is Waypoint)
                {
                    throw new WaypointException();
                }
            }
        }

        internal override OptimizeResult OptimizeStops(DateTime StartTime, OptimizeStopOptions options, int numberThreads)
        {
            // The base implementation runs first, and then the waypoint check.
            base.OptimizeStops(StartTime, options, numberThreads);

            CheckForWaypoints();

            // get traffic Speeds

            if(NativeTrafficMethods.GetLinkSpeedOverride(Strategy.UnmanagedStrategy) != IntPtr.Zero && options == OptimizeStopOptions.UseWindows)
            {
                options = OptimizeStopOptions.UseTimedTraffic;
            }
            // Builds AllStops without removing duplicates, so every stop takes part in
            // optimisation.
            CreateFullStops(false);

            // Don't use windows if not needed.
            if (Array.TrueForAll(AllStops, stop => !OptimizeResult.IsTimeValid(stop.WindowStart) && !OptimizeResult.IsTimeValid(stop.WindowEnd)))
            {
                options = OptimizeStopOptions.None;
            }

            if (AllStops.Length == 0) return null;
            // A single stop needs no optimisation and is returned at its window start.
            if (AllStops.Length == 1) return new OptimizeResult(new[] {new OptimizedStop(AllStops[0], AllStops[0].WindowStart)});

            if (Array.TrueForAll(AllStops, stop => stop.Location == LatLon.Empty))
            {
                throw new ArgumentException("Cannot optimize Route made up only of Breaks with no location");
            }

            if (options == OptimizeStopOptions.UseTimedTraffic)
            {
                // Timed traffic uses a cost cache that can use numberThreads. Otherwise
                // PrecomputedRouteCost is used.
                m_RouteCostProvider = new RouteCostCache(this, numberThreads);
            }
            else
            {
                m_RouteCostProvider = new PrecomputedRouteCost(this);
            }
            
            var stops = new List<RouteStop>();
            for (int i = 0; i < AllStops.Length; i++)
            {
                stops.Add(AllStops[i]);
                // The UTC window times are written back onto the stop objects themselves, not onto
                // copies.
                stops[i].WindowStart = stops[i].WindowStart.ToUniversalTime();
                stops[i].WindowEnd = stops[i].WindowEnd.ToUniversalTime();
            }

            var op = new RouteOptimizer(stops.ToArray(), StartTime.ToUniversalTime(), m_RouteCostProvider, Strategy, options);
            // The two flags tell the optimiser whether a fixed Start and End exist.
            List<OptimizedStop> results = op.Run(m_start != null, m_end != null, 5);
            m_RouteCostProvider.Reset();
            m_Stops.Clear();
            
            for (int i = 0; i < results.Count; i++)
            {
                // When present, Start comes first and End last in the results, and both are
                // skipped so m_Stops holds only the reordered intermediate stops. Example: Start
                // S, End E and results [S,C,A,B,E] leave m_Stops as [C,A,B].
                if((i==0 && m_start != null) || (i+1 == results.Count && m_end != null )) continue;
                m_Stops.Add(results[i].RouteStop);
            }
            NumberStops();
            // Renumbers the stops, then rebuilds FullStops in the new order with consecutive
            // duplicates removed.
            CreateFullStops(true);

            return new OptimizeResult(results.ToArray());
        }

        protected override void ValidateStop(RouteStop stop, RouteStop prev, RouteStop next)
        {
            if (stop != null)
            {
                // A stop with no reverse-geocode match is rejected only if it has a location.
                // Empty-location stops, such as breaks without a location, pass.
                var mr = GBMarshalHelper.ReverseGeoCodeFull(new ReverseGeoCodeArgs(stop.Location), GBMarshalHelper.DefaultSearchCoreParams);
                if (mr == null && stop.Location != LatLon.Empty)
                {
                    throw new NoStreetDataException("Can not find route to this stop (no street data in this location)", stop);
                }
                if (stop is Waypoint)
                {
                    var wayPoint = (Waypoint)stop;
                    // Waypoints are snapped to a street, which changes the stop object passed in.
                    wayPoint.SnapToStreet();
                }
            }
        }

        internal void AddStopsAndUpdateNetwork(RouteStop[] stops, CancellationToken cancelToken)
        {
            var bounds = new BoundingBox();
            // FullStops must already be built here; a null array would throw.
            foreach (var stop in FullStops) bounds.Add(stop.stop.Location);

            // The new stops are appended and FullStops is rebuilt without removing duplicates. The
            // stops are then passed to the calculator with AddStop and RemoveStops. When
            // RecordJournal is set, the calculator is first cleared and afterwards given the new
            // FullStops and recalculated.
            m_Stops.AddRange(stops);
            CreateFullStops(false);
            if (RecordJournal)
                routing.ClearRoute();
            foreach (var stop in stops) routing.AddStop(stop, cancelToken ?? new CancellationToken());
            routing.RemoveStops(ArrayUtils.ConvertAll(stops, stop => new FullStop(stop)), false, cancelToken ?? new CancellationToken());
            if (RecordJournal)
            {
                routing.FullStops = FullStops;
                routing.Recalculate();
            }
        }

        /// <summary>
        /// Removes duplicates of stops that don't contain direction changes so as to make the route easier to process.
        /// Breaks and dummy points are still added to the route (as directional changes on a straight link may be important)
        /// </summary>
        protected void CreateFullStops(bool removeDupes)
        {
            // Builds two arrays together: FullStops for routing, and AllStops with every stop for
            // index tracking. Start, intermediate stops and End are validated in that order.
            // Example with removeDupes: Start at P, then A at P, B at P and C at Q gives FullStops
            // [Start, A, C, End?]. A is kept because the first intermediate stop is never compared
            // with Start, and B is dropped because it matches A.
            var temp = new List<FullStop>();

            // Used strictly to keep track of the index of the route returned by GetDirections()
            var fullRouteStops = new List<RouteStop>();


            // Add Start
            int fullStopIndex = 0;
            if (Start != null)
            {
                ValidateStop(Start);
                Start.FullStopIndex = fullStopIndex++;
                temp.Add(new FullStop(Start));
                fullRouteStops.Add(Start);
            }
            var first = true;
            for (int i = 0; i < Stops.Length; i++)
            {
                // To help work out where to route
                int prevFullStopIndex = PreviousFullStopIndex(i);
                // A negative previous index means the previous routed point is Start.
                RouteStop prevFullStop = (prevFullStopIndex >= 0 ? Stops[prevFullStopIndex] : Start);

                int nextFullStopIndex = NextFullStopIndex(i);
                // An index past the end of Stops means the next routed point is End.
                RouteStop nextFullStop = (nextFullStopIndex < Stops.Length ? Stops[nextFullStopIndex] : End);

                RouteStop currentStop = Stops[i];

                ValidateStop(currentStop, prevFullStop, nextFullStop);

                fullRouteStops.Add(currentStop);
                // Reset first, so a stop that is skipped below keeps -1 instead of an index from
                // an earlier build.
                currentStop.FullStopIndex = -1;

                // If we have a zero location, do not add it as a fullstop.
                if(currentStop.Location != LatLon.Empty)
                {
                    if (removeDupes && !first)
                    {
                        LatLon l = currentStop.Location;
                        if (l.Equals(temp[temp.Count - 1].stop.Location))
                        {
                            continue;
                        }
                    }
                    first = false;
                    currentStop.FullStopIndex = fullStopIndex++;
                    temp.Add(new FullStop(currentStop));
                }
            }

            // Add End
            if (End != null)
            {
                ValidateStop(End);
                fullRouteStops.Add(End);
                // End is added unless duplicates are being removed and it matches the last full
                // stop. When no full stop has been added yet, it is always added. End's location
                // is not checked for emptiness.
                if (!removeDupes || fullStopIndex == 0 || !End.Location.Equals(temp[temp.Count - 1].stop.Location))
                {
                    End.FullStopIndex = fullStopIndex++;
                    temp.Add(new FullStop(End));
                }
            }

            FullStops = temp.ToArray();

            AllStops = fullRouteStops.ToArray();
        }

        public int WriteNetworkToFile(string filename)
        {
            // Reads an XML list of Instruction elements and applies each one in document order.
            // Unknown actions are ignored. It then returns the calculator's CountLinks for the
            // region, graph type and constraint flag collected along the way. Missing elements or
            // attributes make the lookups throw.
            var doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not loaded.
            doc.XmlResolver = null;
            doc.Load(filename);
            var nl = doc.SelectSingleNode("Instructions").SelectNodes("Instruction");

            var bounds = new BoundingBox();
            // Allows a region given by Setup to span the antimeridian.
            bounds.AllowCrossAntimeridian = true;
            bool isEdgeBased = false;
            bool includeConstraints = false;

            foreach (XmlNode node in nl)
            {
                var element = node as XmlElement;
                string action = element.SelectSingleNode("@action").Value;
                if (action == "SetStrategy")
                {
                    var strategy = RoutingStrategy.FromXml(element.SelectSingleNode("Strategy"));
                    Strategy = strategy;
                    routing.Strategy = strategy;
                }
                else if (action == "SetVehicleSpec")
                {
                    VehicleSpec spec = VehicleSpec.FromXml(element.SelectSingleNode("VehicleSpec"));
                    this.VehicleSpec = spec;
                    // The spec goes through the VehicleSpec setter above, which runs the truck
                    // licence check and sets the calculator's vehicle. It is then assigned to the
                    // calculator again.
                    routing.Vehicle = spec;
                }
                else if (action == "SetDataFiles")
                {
                    var repositories = new MultiRepository();
                    // Parse all data files for repositories.
                    var dataFiles = node.SelectSingleNode("DataFiles").SelectNodes("DataFile");
                    foreach (XmlNode dataFileNode in dataFiles)
                    {
                        var repo = new SimpleRepository(dataFileNode.InnerText);
                        repositories.AddRepository(repo);
                    }

                    // Replaces the static default repository, not one held by this route.
                    Repository.Default = repositories;
                }
                else if (action == "Setup")
                {
                    // Setup region and graph type.
                    isEdgeBased = Boolean.Parse(element.SelectSingleNode("IsEdgeBased").InnerText);
                    includeConstraints = Boolean.Parse(element.SelectSingleNode("IncludeConstraints").InnerText);
                    var region = element.SelectSingleNode("Region");
                    // y values are read as latitude and x values as longitude. The low corner and
                    // the high corner are added to the bounds.
                    bounds.Add(new LatLon(Single.Parse(region.Attributes["y_low"].Value),
                                           Single.Parse(region.Attributes["x_low"].Value)));
                    bounds.Add(new LatLon(Single.Parse(region.Attributes["y_high"].Value),
                                           Single.Parse(region.Attributes["x_high"].Value)));
                }
                else if (action == "SetCustomRoutingAccessKeys")
                {
                    XmlNodeList customRoutingAccessKeys = node.SelectSingleNode("CustomRoutingAccessKeys").SelectNodes("CustomRoutingAccessKey");
                    List<string> customRoutingAccessKeysList = new List<string>();
                    foreach (XmlNode customRoutingAccessKeyNode in customRoutingAccessKeys)
                    {
                        customRoutingAccessKeysList.Add(customRoutingAccessKeyNode.InnerText);
                    }
                    // Goes through the access-key setter, so changed keys force recalculation and
                    // a loaded network is reset.
                    CustomRoutingAccessKeys = customRoutingAccessKeysList.ToArray();
                }
            }
            return routing.CountLinks(bounds, filename, isEdgeBased, includeConstraints);
        }

        /// <summary>
        /// This is called every time the route is changed, or a calculation happens.
        /// Only loads whats required to be loaded
        /// </summary>
        virtual internal void LoadNetwork(bool quick, bool removeDupes, RouteTypes routeType, CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            // A network already built for the same route type is reused as is, even if it was
            // built with a different removeDupes setting.
            if (NetworkValid && NetworkValidType == routeType) return;
            bCalculated = false;
            CreateFullStops(removeDupes);

            // Two or more full stops are required. Stops with empty locations and removed
            // duplicates do not count.
            if (FullStops == null || FullStops.Length < 2)
                throw new NotEnoughStopsException("Must have two or more different stops to route");

            try
            {
                routing.Strategy = Strategy;
                routing.FullStops = FullStops;
                routing.OptimizeRoute(FullStops, quick, routeType, cancelToken);
            }
            catch
            {
                // On any failure, the stops and the network are discarded on both sides before the
                // exception is rethrown, so the next call rebuilds from scratch.
                FullStops = null;
                routing.FullStops = null;
                NetworkValid = false;
                routing.Reset();
                throw;
            }
            NetworkValid = true;
            NetworkValidType = routeType;
        }

        public void LoadJournal(CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            routing.Strategy = Strategy;
            // Aborts the calculator, then rebuilds FullStops and m_Stops from the stops the
            // calculator reports. The calculator's FullStops must be non-null.
            routing.Abort(cancelToken);
            FullStops = routing.FullStops;
            m_Stops = new List<RouteStop>(FullStops.Length);
            foreach (var stop in FullStops) m_Stops.Add(stop.stop);
        }

        internal IntersectionBuilder BeginGenerator()
        {
            // Needs the directions field from an earlier calculation that produced directions.
            // With exactly two full stops, the generator also gets the start and final
            // appearances.
            var gen = directions.BeginGenerator(routing, TimeSpan.Zero);

            if (FullStops.Length == 2)
            {
                gen.FromAppearance = directions.StartAppearance;
                gen.ToAppearance = directions.FinalAppearance;
            }
            return gen;
        }

        private void BeginCalculating()
        {
            lock (_padlock)
            {
                if (calculating)
                    throw new RouteBusyException();
                calculating = true;
            }
        }

        protected virtual void FinishCalculating()
        {
            calculating = false;
        }

        /// <summary>
        /// Bit flags: Optimise is bit 1 and GetDirections2 is bit 2, and they can be combined
        /// (value 3 means both).
        /// </summary>
        internal enum RouteCalcMode : byte { None = 0, Optimise = 1, GetDirections2 = 2 }
        internal void Calculate(RouteCalcMode mode, RouteTypes routeType, out TimeSpan totaltime, out double totaldist, LinkCost maxCost, IAsyncDirectionsHandler handler)
        {
            Calculate(mode, routeType, out totaltime, out totaldist, maxCost, handler, null, new CancellationToken());
        }

        internal void Calculate(RouteCalcMode mode, RouteTypes routeType, out TimeSpan totaltime, out double totaldist, LinkCost maxCost, IAsyncDirectionsHandler handler, CancellationToken cancelToken)
        {
            Calculate(mode, routeType, out totaltime, out totaldist, maxCost, handler, null, cancelToken ?? new CancellationToken());
        }

        internal void Calculate(RouteCalcMode mode, RouteTypes routeType,
            out TimeSpan totaltime, out double totaldist, LinkCost maxCost,
            IAsyncDirectionsHandler handler, MessagesBundle messagesBundle, CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            bool optimise = ((byte)mode & (byte) RouteCalcMode.Optimise) != 0;
            bool getDirections = ((byte)mode & (byte) RouteCalcMode.GetDirections2) != 0;

            if((routeType & RouteTypes.Highlight) > 0)
            {
                CheckForWaypoints();
            }

            var sw = DiagnosticsFactory.CreateStopwatch();
            sw.Start();
            try
            {
                routing.Strategy = Strategy;
                // A quick load is used when not optimising, and duplicates are removed.
                LoadNetwork(!optimise, true, routeType, cancelToken);
                routing.InterDescs = null;
                routing.FullStops = FullStops;

                // Set turn constraints
                foreach (var con in Constraints)
                {
                    con.LoadFromNative(routing.Handle);
                }
                bool success = false;
                {
                    // One retry budget is shared by reference across all super-legs of this
                    // calculation.
                    int retriesLeft = 25;
                    totaltime = TimeSpan.Zero;
                    totaldist = 0;
                    var legs = GetSuperLegs(routeType);
                    IntersectionAppearance startAppearance = null;
                    IntersectionAppearance endAppearance = null;
                    var appearances = new IntersectionAppearance[legs.Count];
                    var nextAppearances = new IntersectionAppearance[legs.Count];

                    // Progress starts at 40. CalculateSuperLeg adds each leg's share, and the
                    // shares over all legs add up to the remaining 60.
                    routing.ProgressOffset = 40;
                    directions = null;

                    if (getDirections)
                        directions = new Directions(messagesBundle);

                    routing.GotDirections = getDirections;
                    for (int i = 0; i < legs.Count; i++)
                    {
                        if (cancelToken.IsCancellationRequested)
                            throw new RouteCanceledException();

                        routing.ApplyReset(RouteResetType.Full);
                        DirectionLink lastRoad = null;
                        // The last direction link before this leg is remembered so the join at the
                        // leg's start can be snapped in highlight mode.
                        if (getDirections) lastRoad = directions.m_Current;
                        double legDist;
                        TimeSpan legTime;
                        success = CalculateSuperLeg(legs[i].StartStop, legs[i].NumLegs, ref retriesLeft, optimise, getDirections, totaltime, routeType, maxCost, handler, out legDist, out legTime, out startAppearance, out endAppearance, cancelToken);

                        // A failed leg stops the loop. The totals then cover only the legs done so
                        // far, and bCalculated is still set below.
                        if (!success)
                            break;

                        if(routeType == RouteTypes.Highlight && lastRoad != null) SnapRouteHighlightStop(FullStops[legs[i].StartStop].stop.Location, lastRoad);

                        totaltime = totaltime.Add(legTime);

                        if (i < legs.Count - 1)
                        {
                            // A stop's AverageTime is added between legs, never after the last
                            // one. Example: legs of 10 and 15 minutes with a 5-minute middle stop
                            // give 30 minutes.
                            int nextStop = legs[i].StartStop + legs[i].NumLegs;
                            totaltime = totaltime + FullStops[nextStop].stop.AverageTime;
                        }

                        totaldist = totaldist + legDist;
                        appearances[i] = startAppearance;
                        nextAppearances[i] = endAppearance;
                        if (i != 0)
                        {
                            // Each leg's start appearance is linked to the previous leg's end
                            // appearance.
                            appearances[i].Route = nextAppearances[i - 1];
                        }

                        if (directions != null)
                        {
                            directions.UpdateTimesAndDistances(i, legTime, legDist, DistanceUnit.METERS);
                        }
                    }
                    if (success)
                    {
                        // Highlights carry no appearances. Other route types start from the first
                        // leg's start appearance, and endAppearance is the last leg's.
                        switch(routeType)
                        {
                            case RouteTypes.Highlight:
                                startAppearance = null;
                                endAppearance = null;
                                break;
                            default:
                                startAppearance = appearances[0];
                                break;
                        }

                        routing.CurrentAppearance = startAppearance;
                        if (directions != null)
                        {
                            directions.StartAppearance = startAppearance;
                            directions.FinalAppearance = endAppearance;
                            directions.Optimised = optimise;
                        }
                        if (RouteProgress != null) RouteProgress(100, "Route Complete");
                    }
                    routing.Directions = directions;
                    bCalculated = true;
                }
            }
            catch (RouteCanceledException)
            {
                throw;                
            }

            sw.Stop();
            // Runs longer than 60000 ms (one minute) are logged with the whole route serialised.
            // The check is skipped when an exception leaves the method.
            if(sw.ElapsedMilliseconds > 60000)
            {
                LogLongRoute((int) sw.ElapsedMilliseconds/1000);
            }

        }

        private void LogLongRoute(int elaspedSeconds)
        {
            try
            {
                Log.Warn("Route took {0}s to complete - details on next line", elaspedSeconds); 

                // GetBuffer can be longer than the data written, so only stream.Length bytes are
                // decoded. Any exception while logging is swallowed so the route result is
                // unaffected.
                using(var stream = new System.IO.MemoryStream())
                {
                    JsonSerialization.SerializeJson(stream, this); 
                    Log.Warn("{0}", Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int) stream.Length));    
                }
            }
            catch (Exception)
            {                
                // Don't really care; just don't throw.
            }

            
        }

        internal void Calculate(RouteCalcMode mode, RouteTypes routeType, IAsyncDirectionsHandler handler, MessagesBundle messagesBundle, CancellationToken cancelToken)
        {
            TimeSpan totaltime;
            double totaldist;
            // No maxCost as results are thrown away
            Calculate((RouteCalcMode)((byte)mode | (byte)RouteCalcMode.GetDirections2), routeType, out totaltime, out totaldist, LinkCost.Infinite, handler, messagesBundle, cancelToken ?? new CancellationToken()); // Force direction calculations
        }

        public override void Calculate(UnitSystem units, IAsyncDirectionsHandler handler)
        {
            Calculate(units, handler, new CancellationToken());
        }

        public override void Calculate(UnitSystem units, IAsyncDirectionsHandler handler, CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            // If forward optimization not missed
            if (bCalculated && directions != null && directions.Units == units)
            {
                if (directions.Optimised) return;
                if (directions.Generator != null)
                {
                    directions.Optimise(routing, TimeSpan.Zero, null, null, null, true, handler, 0, FullStops);
                    if (handler != null)
                    {
                        handler.OnDirectionsCompleted(new AsyncDirectionsEventArgs { Directions = directions, UncommittedIndex = directions.Count });
                    }
                    return;
                }
            }

            BeginCalculating();
            try
            {
                // A full optimised point-to-point calculation with directions. Afterwards the
                // network is dropped unless PersistNetwork is set.
                Calculate(RouteCalcMode.Optimise, RouteTypes.PointToPoint, handler, null, cancelToken);
                if (directions != null) directions.Units = units;
                if (!PersistNetwork)
                {
                    NetworkValid = false;
                    routing.Reset();
                }
            }
            finally
            {
                FinishCalculating();
            }
        }

        public override void Clear()
        {
            // The busy flag is checked without the lock. Clearing resets the calculator and drops
            // all constraints.
            if (calculating)
                throw new RouteBusyException();
            base.Clear();
            routing.Reset();
            Constraints = new List<RoutePath2>();
        }

        public override void GetTimeAndDistance(DistanceUnit units,
                                                out double distance, out TimeSpan time, LinkCost maxCost)
        {
            GetTimeAndDistance(units, out distance, out time, maxCost, new CancellationToken());
        }

        public override void GetTimeAndDistance(DistanceUnit units,
                                                out double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            BeginCalculating();
            try
            {
                routing.Strategy = Strategy;
                Calculate(RouteCalcMode.None, RouteTypes.PointToPoint, out time, out distance, maxCost, null, cancelToken);
                // The calculator's distance is in meters and is converted to the requested unit.
                // Calculated state and the network are then dropped, so the next call rebuilds
                // them.
                distance = MathUtil.ConvertUnits(distance, DistanceUnit.METERS, units);
                bCalculated = false; // chew memory only if you have to!
                NetworkValid = false;
                routing.Reset();
            }
            catch
            {
                throw;
            }
            finally
            {
                FinishCalculating();
            }
        }

        public override Directions GetQuickDirections()
        {
            return GetQuickDirections(new CancellationToken());
        }

        public override Directions GetQuickDirections(CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            BeginCalculating();
            try
            {
                routing.Strategy = Strategy;
                // Mode None, but the forced directions bit means unoptimised directions are built
                // and returned. The network stays valid for later calls.
                Calculate(RouteCalcMode.None, RouteTypes.PointToPoint, null, null, cancelToken);
                return directions;
            }
            catch
            {
                throw;
            }
            finally
            {
                FinishCalculating();
            }            
        }

        public override Directions GetPath()
        {
            Directions dirs = GetDirections();
            // The returned object has its directs list replaced by an empty one.
            dirs.directs = new ArrayList();
            return dirs;
        }

        public override Directions GetPath(CancellationToken cancelToken)
        {
            Directions dirs = GetDirections(cancelToken);
            dirs.directs = new ArrayList();
            return dirs;
        }

        public override Directions GetRouteHighlight()
        {
            return GetRouteHighlight(new CancellationToken());
        }

        /// <summary>
        /// The busy flag is claimed before close stops are thinned. LoadNetwork builds a Highlight
        /// network without removing duplicates, so the LoadNetwork call inside Calculate sees a
        /// valid Highlight network and returns early. The finally block puts the original stops
        /// back and renumbers them.
        /// </summary>
        public override Directions GetRouteHighlight(CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            BeginCalculating();
            
            var stops = RemoveCloseStops();

            try
            {
                routing.Strategy = Strategy;
                LoadNetwork(true, false, RouteTypes.Highlight, cancelToken);
                Calculate(RouteCalcMode.None, RouteTypes.Highlight, null, null, cancelToken);
                return directions;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Restore original stops
                m_Stops.Clear();
                m_Stops.AddRange(stops);
                NumberStops();
                FinishCalculating();
            }
        }


        private RouteStop[] RemoveCloseStops()
        {
            // This resulted in loss of accuracy for RouteHighlights so we remove stops less that 10m apart. (and that don't have wait times).
            // We reinsert them in the correct locations after the route has finnished.

            var original = Stops;

            // Thinning happens only when at least one stop has TimeSincePreviousStop above 0. The
            // first and last stops are always kept.
            if (ArrayUtils.Any(original, stop => stop.TimeSincePreviousStop > 0))
            {
                ClearStops();
                m_Stops.Add(original[0]);

                int timeSincePreviousStop = 0;
                for (int i = 1; i < original.Length - 1; i++)
                {
                    RouteStop routeStop;
                    // A middle stop is kept if its time exceeds 10 minus the time accumulated from
                    // dropped stops, or if it is more than 10 meters from the preceding original
                    // stop. Example: times 3, 4, 5 at close positions: 3 > 10 fails (kept total
                    // 3), 4 > 7 fails (total 7), 5 > 3 passes, so that stop is kept with time 12.
                    if (original[i].TimeSincePreviousStop > 10 - timeSincePreviousStop
                        || original[i].Location.QuickDistanceTo(original[i - 1].Location, DistanceUnit.METERS) > 10)
                    {
                        // Kept stops are clones, so the originals returned to the caller keep
                        // their own times.
                        routeStop = original[i].Clone();
                        routeStop.TimeSincePreviousStop += timeSincePreviousStop;
                        timeSincePreviousStop = 0;
                        m_Stops.Add(routeStop);
                    }
                    else
                    {
                        timeSincePreviousStop += original[i].TimeSincePreviousStop;
                    }
                }
                m_Stops.Add(original[original.Length - 1]);
                NumberStops();
            }
            return original;
        }

        public override Directions GetRouteHighlight(string dataUrl)
        {
            return GetRouteHighlight(dataUrl, new CancellationToken());
        }

        public override Directions GetRouteHighlight(string dataUrl, CancellationToken cancelToken)
        {
            // Highlights from a URL are always rejected with NotSupportedException here.
            throw new NotSupportedException("Cannot obtain route highlight data from URL when routing in local mode.");
        }

        public override DateTime CurrentTime
        {
            get { return routing.StartTime; }
            set { routing.StartTime = value; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Calling again after disposal does nothing. Disposing while busy throws, and disposed
            // stays false. The calculator is released before the base is disposed.
            if (disposed)
                return;
            if (disposing)
            {
                if (calculating)
                    throw new RouteBusyException();
                routing.Dispose();
            }
            base.Dispose(disposing);
            disposed = true;
        }

        internal List<ConstraintLinks> GetConstraints(LatLon latLon, TimeZone tz, bool validOnly)
        {
            // Looks up constraint links near the location through the calculator, passing 0 as its
            // second argument.
            return routing.FindConstraintLinks(latLon, 0, tz, validOnly);
        }

        private bool CalculateSuperLeg(int startLegIndex, int numberOfLegs,
                               ref int retriesLeft, bool doOptimize,
                               bool getDirections, TimeSpan startTimeOffset, RouteTypes routeType, LinkCost maxCost,
                               IAsyncDirectionsHandler handler,
                               out double dist, out TimeSpan time,
                               out IntersectionAppearance startApp, out IntersectionAppearance endApp,
                               CancellationToken cancelToken)
        {
            cancelToken = cancelToken ?? new CancellationToken();
            double thisStepProgress;
            double postProgress;

            // Computes one super-leg: from FullStops[startLegIndex] over numberOfLegs legs to
            // FullStops[startLegIndex + numberOfLegs]. When directions are optimised and
            // optimisation fails, the attempt is rolled back and retried while the shared budget
            // lasts.
            RouteStop start = FullStops[startLegIndex].stop;
            RouteStop end = FullStops[startLegIndex + numberOfLegs].stop;

            if (doOptimize)
            {
                thisStepProgress = 20;
                postProgress = 40;
            }
            else
            {
                thisStepProgress = 60;
                postProgress = 0;
            }

            // Reduce due to increasing number of stops.
            thisStepProgress /= FullStops.Length - 1;
            postProgress /= FullStops.Length - 1;

            var upDateString = String.Format("Routing from {0:0.0000},{1:0.0000} to {2:0.0000},{3:0.0000}",
                                              start.Location.Lat, start.Location.Lon, end.Location.Lat,
                                              end.Location.Lon);

            bool haveWON = false;

            bool succeed = true;
            do
            {
                // The step's progress share is written to the calculator's Distance property
                // before the cost is computed.
                routing.Distance = thisStepProgress;
                if (RouteProgress != null) RouteProgress(routing.ProgressOffset, upDateString);

                // cuts off this stage at indicated cost.
                DirectionLink progress = null;

                int origDirCount = 0;
                if (getDirections)
                {
                    // The current link and the directions count are saved so that a failed
                    // optimisation can remove exactly what this attempt added.
                    progress = directions.m_Current;
                    origDirCount = directions.directs.Count;
                }

                if (cancelToken.IsCancellationRequested)
                    throw new RouteCanceledException();

                try
                {
                    dist = routing.ComputeCost(directions, Strategy, startLegIndex, numberOfLegs, startTimeOffset, routeType, maxCost,
                                      out time, out startApp, out endApp, haveWON, cancelToken);
                }
                catch (RouteCanceledException)
                {
                    throw;
                }
                catch
                {
                    // Failures other than cancellation mark the network invalid before rethrowing.
                    NetworkValid = false;
                    throw;
                }
                routing.ProgressOffset += thisStepProgress;

                routing.Distance = postProgress;
                if (cancelToken.IsCancellationRequested)
                    throw new RouteCanceledException();


                if (getDirections)
                {
                    if (doOptimize)
                    {
                        // Only optimised runs with directions can fail here. Otherwise succeed
                        // stays true and the loop makes a single pass. The last retry is flagged
                        // by passing retriesLeft == 0.
                        succeed = directions.Optimise(routing, startTimeOffset, RouteProgress, progress, upDateString,
                                                      retriesLeft == 0, handler, startLegIndex, FullStops);
                        if (succeed)
                        {
                            if (handler != null)
                            {
                                handler.OnDirectionsCommitted(new AsyncDirectionsEventArgs { Directions = directions, UncommittedIndex = directions.Count});
                            }
                        }
                        else
                        {
                            // Rollback: the entries added by this attempt are removed, the current
                            // link is restored, and the chain after it is cut in both directions.
                            // The handler is notified only if something was removed.
                            int dirCount = directions.directs.Count - origDirCount;
                            // Rollback!
                            directions.directs.RemoveRange(origDirCount, dirCount);
                            directions.m_Current = progress;
                            if (progress != null && progress.Next != null)
                            {
                                progress.Next.Prev = null;
                                progress.Next = null;
                            }
                            directions.ClearPointsCache();
                            if (handler != null && dirCount > 0)
                            {
                                handler.OnDirectionsClearUncommitted(new AsyncDirectionsEventArgs { Directions = directions, UncommittedIndex = directions.Count });
                            }
                        }
                    }
                }
                if (succeed)
                {
                    routing.ProgressOffset += postProgress;
                    break;
                }

                // With no retries left, the loop exits and returns false, keeping only the compute
                // share of progress.
                if (retriesLeft == 0)
                    break;

                // The compute share is taken back before the retry, so progress is not counted
                // twice. Later attempts pass haveWON as true to ComputeCost.
                routing.ProgressOffset -= thisStepProgress;
                retriesLeft--;
                haveWON = true;
            } while (true);
            return succeed;
        }

        private List<SuperLeg> GetSuperLegs(RouteTypes routeType)
        {
            var superSteps = new List<SuperLeg>();

            SuperLeg curr = new SuperLeg(0);

            // The first and last full stops must not be waypoints.
            if (FullStops[0].stop is Waypoint || FullStops[FullStops.Length-1].stop is Waypoint)
            {
                throw new WaypointStartEndException();
            }

            if(routeType != RouteTypes.Highlight)
            {
                // Outside highlight mode, each waypoint is absorbed into the current super-leg
                // through NumLegs, and each non-waypoint stop starts a new one. Example: [S, W, A,
                // E] gives super-legs starting at S and at A.
                for (int i = 1; i < FullStops.Length - 1; i++)
                {
                    // If we are a waypoint, we can just continue to the next leg.
                    if (FullStops[i].stop is Waypoint)
                    {
                        curr.NumLegs++;
                        continue;
                    }

                    // We can't ignore the waypoint, so we need to create two supersteps.
                    superSteps.Add(curr);
                    curr = new SuperLeg(i);
                }
                superSteps.Add(curr);
                return superSteps;
            }
            
            // Route highlight mode.

            curr = new SuperLeg(0); 

            // In highlight mode, a new super-leg starts wherever either end of a leg has
            // DirectToNext set. Otherwise the leg joins the current super-leg.
            for(int i = 0; i < FullStops.Length -1; i++)
            {
                if (FullStops[i+1].stop.DirectToNext || FullStops[i].stop.DirectToNext)
                {
                    superSteps.Add(curr);
                    curr = new SuperLeg(i+1);
                }
                else
                {
                    curr.NumLegs++;
                }
            }
            // The final super-leg's NumLegs is reduced by one, and the leg is added only if that
            // leaves a positive count.
            if ((curr.NumLegs = curr.NumLegs - 1) > 0) superSteps.Add(curr);

            return superSteps;
        }

        /// <summary>
        /// Snaps paths for route highlight points, so there are no weird artifacts when going through the stop point
        /// </summary>
        /// <param name="stopLocation"></param>
        /// <param name="prevLegEndLink"></param>
        private void SnapRouteHighlightStop(LatLon stopLocation, DirectionLink prevLegEndLink)
        {
            var nextLegLink = prevLegEndLink.Next;
            var prevLegLink = prevLegEndLink;

            // Find second road.
            for (int i = 0; i < 2 && nextLegLink != null && prevLegLink != null; nextLegLink = nextLegLink.Next, prevLegLink = prevLegLink.Prev, i++ )
            {}

            if (prevLegLink == null || nextLegLink == null || nextLegLink.Next == null) return;
            if (prevLegLink.LastPoint != nextLegLink.FirstPoint) return;
            // Splicing happens only when N3 has a successor, P2 ends where N3 begins, and that
            // point is within 50 meters of the stop.
            if (prevLegLink.LastPoint.DistanceTo(stopLocation, DistanceUnit.METERS) >= 50) return;

            // P2 is joined directly to N3, and the links between them (P1, L0, N1, N2) are
            // detached at both ends.
            prevLegLink.Next.Prev = null;
            prevLegLink.Next = nextLegLink;
            nextLegLink.Prev.Next = null;
            nextLegLink.Prev = prevLegLink;
        }


        protected internal override bool NetworkValid
        {
            // Reports false once the calculator says it is complete, even when the stored flag is
            // true.
            get { return m_networkValid && !routing.IsComplete; }
            set { m_networkValid = value; }
        }

        internal Zennetia.SyraLor.Internal.Routing.RouteCalcInfo CalcInfo
        {
            get
            {
                return routing.GetCalcInfo();
            }
        }

        public virtual void SetContractionHierarchyBehaviorProperties(bool allowsFallback, bool allowsDetour)
        {
            // No can do.
            throw new InvalidOperationException("Behavior properties are immutable");
        }
    }
#pragma warning restore 1591
}
