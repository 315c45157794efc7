/*
 * Keeps a route's stops in one order: an optional Start, the intermediate stops in m_Stops, then
 * an optional End, and numbers them from 1 in that order after each change. The Start and End
 * setters and VerifyStopToAdd reject duplicates and stops that cannot be routed, and they clear
 * bCalculated and NetworkValid; clearing bCalculated also discards the cached directions.
 * AddStop(stop) picks an insertion point from distances to the existing stops. Calculation, cost
 * matrices and path building are abstract; the convenience overloads all funnel into
 * Calculate(units, handler, token), and the directions getters read the directions field that
 * calculation fills. The routing strategy is disposed with the route only while the route still
 * owns it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Support;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
	/// <summary> Finds a route between two points </summary>
	[JSONSerializable(SerializeAs = "Zennetia.SyraLor.Routing.Route")]
	internal abstract class RouteBase : IRoute, IMapRenderer, IMapMouseHandler, IDisposable
	{
		/// <summary>
		/// Holds only the intermediate stops; Start and End live in m_start and m_end, so indexes
		/// -1 and m_Stops.Count are used below to stand for them.
		/// </summary>
		protected internal List<RouteStop> m_Stops = new List<RouteStop>();
		protected internal RouteStop m_start;
		protected internal RouteStop m_end;
		/// <summary>
		/// Backing flag for bCalculated; set it through that property so the cached directions are
		/// dropped when it becomes false.
		/// </summary>
		private bool m_calculated;
        /// <summary>
        /// Keys are stored as numbers and exposed as strings through CustomRoutingAccessKeys.
        /// </summary>
        private uint[] _customRoutingAccessKeys = new uint[0];
		protected internal RouteTypes NetworkValidType;
		protected internal abstract bool NetworkValid { get; set; }
		internal ITimeCostEstimator m_RouteCostProvider;
		/// <summary>
		/// Result of the last calculation; set to null whenever bCalculated is set to false, so it
		/// is only meaningful while Calculated is true.
		/// </summary>
		protected internal Directions directions;
		protected bool _useContractionHierarchies = true;
        private bool _disposed;
		/// <summary>
		/// Created here and owned by the route, so Dispose disposes it until a different strategy
		/// is assigned.
		/// </summary>
		private RoutingStrategy _strategy = new RoutingStrategyFastest();
		/// <summary>
		/// Becomes false once Strategy is replaced with a different instance; from then on no
		/// strategy is disposed by this route.
		/// </summary>
		private bool _strategyIsOwnedByMe = true;
	    protected bool _persistNetwork;
		private string _contractionHierarchyServerHostName;
		private int _contractionHierarchyServerPort;

		public abstract VehicleSpec VehicleSpec { get; set; }
		public abstract DateTime CurrentTime { get; set; }

		internal RouteBase() 
		{
            _customRoutingAccessKeys = new uint[0];
		}
		internal RouteBase(RouteStop start, RouteStop end) : this()
		{
			Start = start;
			End = end;
		}

		/// <summary>
		/// Draws Start first, then the intermediate stops in list order, then End, so End is drawn
		/// last.
		/// </summary>
		public virtual void Render(Graphics graphics, RenderContext rc)
		{
			if (Start != null)
				Start.Render(graphics, rc);
			for (int i=0; i < m_Stops.Count; i++)
			{
				RouteStop stop = m_Stops[i];
				stop.Render(graphics, rc);
			}
			if (End != null)
				End.Render(graphics, rc);
		}

		public RenderMode RequiredRendermodes
		{
			get
			{
				return RenderMode.PostLabelling;
			}
		}

		/// <summary>
		/// Asks Start, then each intermediate stop, then End, and returns the first non-null
		/// handler; null means nothing was hit.
		/// </summary>
		public virtual IMapMouseHandler HitTest(int x, int y, IMap aMap)
		{
			IMapMouseHandler result;
			if (Start != null)
				if ((result = Start.HitTest(x,y, aMap)) != null)
					return result;
			for (int i=0; i < m_Stops.Count; i++)
				if ((result = ((IMapMouseHandler)(m_Stops[i])).HitTest(x,y, aMap)) != null)
					return result;
			if (End != null)
				if ((result = End.HitTest(x,y, aMap)) != null)
					return result;
			return null;
		}

		public virtual MapMouseEventsHandler MapMouseEventsHandler
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Setting this to false also clears the cached directions, which is how stop and setting
		/// changes force a fresh calculation.
		/// </summary>
		protected internal virtual bool bCalculated
		{
			get
			{
				return m_calculated;
			}
			set
			{
				m_calculated = value;
				if (!m_calculated)
				{
					directions = null;
				}
			}
		}
		/// <summary>
		/// Numbers run across all three groups: with Start, two stops and End set, they get 1, 2, 3
		/// and 4; without Start, the first intermediate stop gets 1.
		/// </summary>
		internal void NumberStops()
		{
			int stopNumber = 1;
			if (Start != null)
				Start.StopNumber = stopNumber++;
			for (int i = 0; i < m_Stops.Count; i++)
				m_Stops[i].StopNumber = stopNumber++;
			if (End != null)
				End.StopNumber = stopNumber++;
		}

	    [OptionalMember]
		[Serialize]
        internal virtual string[] CustomRoutingAccessKeys
        {
            // The property is serialized as strings, while the uint array is what the route keeps
            // internally.
            get { return Route.ConvertCustomRoutingAccessKeysToStrings(_customRoutingAccessKeys); }
            set { _customRoutingAccessKeys = Route.ConvertCustomRoutingAccessKeysFromStrings(value); }
        }
        #region IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing, so Dispose and the finalizer can both run safely in
            // sequence.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // A strategy supplied by a caller is left for the caller to dispose.
                if (_strategyIsOwnedByMe)
                {
                    _strategy.Dispose();
                }
            }
            _disposed = true;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="RouteBase"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so the managed strategy is not touched from the finalizer
        /// thread.
        /// </summary>
        ~RouteBase()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Scans from currentIndex-1 downward while above the bound and returns the first index
        /// whose stop has a location; if none is found it returns the value where the scan stopped,
        /// which is -1 (meaning Start) when Start is set.
        /// </summary>
        internal int PreviousFullStopIndex(int currentIndex)
        {
	        int lowerBound = Start == null ? 0 : -1;

	        int i = currentIndex-1;
	        for(;i > lowerBound;i--)
	        {
		        if(m_Stops[i].Location != LatLon.Empty)
			        return i;
	        }
	        // When the scan finds nothing this is the bound itself, or currentIndex-1 if that was
	        // already at or below the bound.
	        return i;
        }
        /// <summary>
        /// Scans from currentIndex+1 upward and returns the first index with a located stop; if
        /// none is found it returns where the scan stopped, which is m_Stops.Count (meaning End)
        /// when End is set.
        /// </summary>
        internal int NextFullStopIndex(int currentIndex)
        {
	        int upperBound = End == null ? m_Stops.Count-1 : m_Stops.Count;

	        int i = currentIndex+1;
	        for(;i < upperBound;i++)
	        {
		        if(m_Stops[i].Location != LatLon.Empty)
			        return i;
	        }
	        return i;
        }
        #region IRoute Members

        #region Stops and Start/End
        [Serialize]
        public virtual RouteStop Start
        {
            get { return m_start; }
            set
            {
                // Checks run in order: Break, duplicate, then routability; each throws before any
                // state changes.
                if (value is Break)
                    throw new BreakStartEndException();

                if (value != null)
                    if (value == End || m_Stops.Contains(value))
                        throw new DuplicateRouteStopException(value);
                if (value != null)
                    if (!value.IsRoutable())
                        throw new RouteStopTooFarAwayException(value);
                bCalculated = false;
                NetworkValid = false;
                m_start = value;
                // Marks the new stop as the start; the previous start stop is not touched here.
                if (value != null)
                    value.Start = true;
                NumberStops();
            }
        }

        [Serialize]
        public virtual RouteStop[] Stops
        {
            get
            {
                // Returns a copy, so callers cannot change the route's list through it.
                return m_Stops.ToArray();
            }
        }
        [Serialize]
        public virtual RouteStop End
        {
            get { return m_end; }
            set
            {
                if (value is Break)
					throw new BreakStartEndException();
                if (value != null)
                    if (value == Start || m_Stops.Contains(value))
                        throw new DuplicateRouteStopException(value);
                if (value != null)
                    if (!value.IsRoutable())
                        throw new RouteStopTooFarAwayException(value);
                bCalculated = false;
                NetworkValid = false;
                m_end = value;
                if (value != null)
                    value.End = true;
                NumberStops();
            }
        }
        #endregion

        public bool PersistNetwork
        {
            get
            {
                return _persistNetwork;
            }
            set
            {
                _persistNetwork = value;
            }
        }

        [Serialize]
        [OptionalMember]
        public string ContractionHierarchyServerHostName
        {
            get { return _contractionHierarchyServerHostName; }
            set
            {
                // Invalidates before storing, even when the value is unchanged.
                ForceRecalculate();
                _contractionHierarchyServerHostName = value;
            }
        }

        [Serialize]
        [OptionalMember]
        public int ContractionHierarchyServerPort
        {
            get { return _contractionHierarchyServerPort; }
            set
            {
                ForceRecalculate();
                _contractionHierarchyServerPort = value;
            }
        }

        public virtual bool UseContractionHierarchies
        {
            get { return _useContractionHierarchies; }
            set
            {
                // Only a real change invalidates the calculation.
                if (value != _useContractionHierarchies)
                {
                    _useContractionHierarchies = value;
                    ForceRecalculate();
                }
            }
        }

		#region AddStop(s)
		/// <summary>
		/// Inserts the stop next to its nearest located neighbour. For example, with Start S, stops
		/// [A, B] and End E, if A is nearest, preIndex gives S and nextIndex gives B; a stop closer
		/// to S than to B goes in at index 0 (S, new, A, B, E), otherwise at index 1 (S, A, new, B,
		/// E).
		/// </summary>
		public virtual void AddStop(RouteStop stop)
		{
			VerifyStopToAdd(stop);
			// Counts the stops that can anchor the distance search; Start and End are added below
			// when present.
			int fullStops = StopCount;
			int start = 0;
			int end = m_Stops.Count - 1;
			if (Start != null)
			{
				fullStops++;
				start = -1;	// indicates the Start is to be used in the algorithm
			}
			if (End != null)
			{
				fullStops++;
				end = m_Stops.Count; // indicates the End is to be used in the algorithm
			}

			// With fewer than two anchors there is nothing to insert between, so the stop is
			// appended.
			if (fullStops < 2)
			{
				// no end and no start just add it
				// or the inserted stop is for showing something on the map
				m_Stops.Add(stop);
				NumberStops();
				NetworkValid = false;
				return;
			}
			// A stop without a location cannot be placed by distance, so it goes at the end of the
			// intermediate list.
			if (stop.Location == LatLon.Empty)
			{
				m_Stops.Add(stop);
				NumberStops();
				NetworkValid = false;
				return;
			}
			// will place the stop between the two closest points
			int MinIndex = 0;
			double MinValue = Double.MaxValue; // cant use modified UInt64.MaxValue - 1 as MaxValue without adding an unchecked keyword somewhere
			// Stops without a location are skipped, so MinIndex only lands on a located stop, or
			// stays 0 if none is found.
			for (int i = start; i <= end; i++)
			{
				RouteStop compareStop;
				if (i == -1) // indices don't have elements in the array
					compareStop = Start;
				else if (i == m_Stops.Count)
					compareStop = End;
				else
					compareStop = m_Stops[i];
				// find the distance to the current stop from the new stop
				if (compareStop.Location == LatLon.Empty) continue;
				
				double tmpdist = (stop.Location.DistanceTo(compareStop.Location, DistanceUnit.RADIANS));
				if (tmpdist < MinValue)
				{
					MinIndex = i; 
					MinValue = tmpdist;
				}
			}

	        int preIndex = PreviousFullStopIndex(MinIndex);
	        int nextIndex = NextFullStopIndex(MinIndex);
            // Strictly inside the range: the stop goes before the nearest stop if it is closer to
            // the previous located stop, otherwise at the next located stop's index.
            if (MinIndex > start && MinIndex < end) // not at the start or end
			{
				// need to determine what side of the closest stop to insert at
			    RouteStop previous;
			        
		            if (preIndex >= 0) 
				        previous = m_Stops[preIndex];
			        else
			            previous = Start;
		            RouteStop next;
			        if (nextIndex < m_Stops.Count) 
				        next = m_Stops[nextIndex]; 
			        else 
				        next = End;
				double preDist = stop.Location.DistanceTo(previous.Location, DistanceUnit.RADIANS);
				double nextDist = stop.Location.DistanceTo(next.Location, DistanceUnit.RADIANS);

				if (preDist < nextDist)
					MinIndex = MinIndex; // add it in before the closest point
				else
					MinIndex = nextIndex; // add it in after the closest point
			}
			else if (MinIndex == start) // we must be at the start
			{
				// Start is nearest, so the stop goes right after it at index 0.
				if (MinIndex == -1) // Start doesn't have an appropriate index -> use the first stop
					MinIndex = 0;
				else
				{
					// With no Start set, the first stop is nearest: if the new stop lies farther
					// from the next stop than the first stop does, it becomes the new first stop;
					// otherwise it goes at nextIndex.
					RouteStop startCompare = m_Stops[MinIndex];
					RouteStop end_ = (nextIndex < m_Stops.Count) ? m_Stops[nextIndex] : End;
					double startCompareDist = startCompare.Location.DistanceTo(end_.Location, DistanceUnit.RADIANS);
					double stopCompareDist = stop.Location.DistanceTo(end_.Location, DistanceUnit.RADIANS);
					if (stopCompareDist > startCompareDist)
						MinIndex = MinIndex; // add it in before the closest point	
					else
						MinIndex = nextIndex; // add it in after the closest point
				}
			}
			else if (MinIndex == end)
			{
			    // End is nearest, so inserting at m_Stops.Count places the stop right before End.
			    if (MinIndex == m_Stops.Count )
			        MinIndex = MinIndex;
			    else
			    {
                    // With no End set, the last stop is nearest: if the new stop lies farther from
                    // the previous stop than the last stop does, it goes at nextIndex, which is
                    // m_Stops.Count here, so it is appended; otherwise it goes before the last
                    // stop.
                    RouteStop endCompare = m_Stops[MinIndex];
                    RouteStop prevCheck = (preIndex >= 0) ? m_Stops[preIndex] : Start;
                    double endCompareDist = endCompare.Location.DistanceTo(prevCheck.Location, DistanceUnit.RADIANS);
                    double stopCompareDist = stop.Location.DistanceTo(prevCheck.Location, DistanceUnit.RADIANS);
                    if (stopCompareDist > endCompareDist)
                        MinIndex = nextIndex; // add it in before the closest point	
                    else
                        MinIndex = MinIndex; // add it in after the closest point
			    }
			} 
            else
            {
                // Reached only when MinIndex lies outside the start..end range.
                throw new InternalRoutingException("Serious bug!");
            }
            m_Stops.Insert(MinIndex, stop);
		    NumberStops();
			NetworkValid = false;
		}

		protected abstract void ValidateStop(RouteStop stop, RouteStop prev, RouteStop next);

		protected void ValidateStop(RouteStop stop)
		{
			ValidateStop(stop, null, null);
		}

		/// <summary>
		/// An index of -1 is passed to the exceptions when the caller gives no position.
		/// </summary>
		internal void VerifyStopToAdd(RouteStop stop)
		{
			const int index = -1;
			VerifyStopToAdd(stop, index);
		}

		internal void VerifyStopToAdd(RouteStop stop, int stopIndex)
		{
			// Routability is checked only for stops with a location, unlike the Start and End
			// setters, which check it for any non-null stop.
			if (stop != null)
				if (stop == Start || stop == End || m_Stops.Contains(stop))
					throw new DuplicateRouteStopException(stop, stopIndex);
			if (stop != null)
				if (stop.Location != LatLon.Empty && !stop.IsRoutable())
					throw new RouteStopTooFarAwayException(stop, stopIndex);
			bCalculated = false;
			NetworkValid = false;
		}

		public virtual void AddStop(RouteStop stop, int at)
		{
			AddStopNoNumber(stop, at);
			NumberStops();
		}
		
		/// <summary>
		/// Does not renumber, so AddStops can insert many stops and number them once at the end.
		/// </summary>
		internal virtual void AddStopNoNumber(RouteStop stop, int at)
		{
      		VerifyStopToAdd(stop, at);
			m_Stops.Insert(at, stop);
		}
		public virtual void AddStops(params RouteStop[] stops)
		{
			for (int i = 0; i < stops.Length; i++)
            {
                // Each stop is appended at the current count, so the stops keep the order they
                // were given in.
                AddStopNoNumber(stops[i], StopCount);
            }
            NumberStops();
		}

		#endregion

        #region Calculate
		public virtual void Calculate()
		{
		    Calculate(Settings.Units, null, new CancellationToken());
		}

	    public virtual void Calculate(CancellationToken cancelToken)
	    {
	        // A null token is replaced with a new one so subclasses always receive a token.
	        Calculate(Settings.Units, null, cancelToken ?? new CancellationToken());
	    }
	    public virtual void Calculate(UnitSystem units)
		{
		    Calculate(units, null, new CancellationToken());
		}
	    public virtual void Calculate(UnitSystem units, CancellationToken cancelToken)
	    {
            Calculate(units, null, cancelToken ?? new CancellationToken());
	    }
	    public abstract void Calculate(UnitSystem units, IAsyncDirectionsHandler handler);
	    public abstract void Calculate(UnitSystem units, IAsyncDirectionsHandler handler, CancellationToken cancelToken);
	    #endregion

	    public abstract void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost);
	    public abstract void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken);

	    public virtual void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time)
		{
            GetTimeAndDistance(units, out distance, out time, LinkCost.Infinite, new CancellationToken());
		}
        
        public virtual void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, CancellationToken cancelToken)
        {
            GetTimeAndDistance(units, out distance, out time, LinkCost.Infinite, cancelToken ?? new CancellationToken());
        }

        public abstract double[][] CalculateCostMatrix(CancellationToken cancelToken);

        public virtual double[][] CalculateCostMatrix()
        {
            return CalculateCostMatrix(new CancellationToken());
        }

        public abstract void CreateConstraint(ulong fromLink, ulong[] linkids, int length, LatLon startLoc, LatLon firstInterLoc, LatLon endLoc);

        /// <summary>
        /// Start and End are kept; only the intermediate stops are removed.
        /// </summary>
        public virtual void ClearStops()
		{
			bCalculated = false;
			NetworkValid = false;
			m_Stops.Clear();
            NumberStops();
		}
		public virtual void Clear()
		{
			ClearStops();
			// The assignment runs the End setter, then the Start setter, each with null, which
			// passes their checks and renumbers.
			Start = End = null;
		}
		public virtual int StopCount
		{
			get
			{
				return m_Stops.Count;
			}
		}
		public virtual RouteStop GetStop(int number)
		{
			return m_Stops[number];
		}
		/// <summary>
		/// Start and End are cleared through their setters; intermediate stops are removed by
		/// reference.
		/// </summary>
		public virtual void DeleteStop(RouteStop aStop)
		{
		    try
		    {
		        bCalculated = false;
                NetworkValid = false;
                if (Start != null && aStop == Start)
                {
                    Start = null;
                    return;
                }
                if (End != null && aStop == End)
                {
                    End = null;
                    return;
                }
                for (int i = 0; i < m_Stops.Count; i++)
                {
                    if (m_Stops[i] == aStop)
                    {
                        m_Stops.RemoveAt(i);
                        return;
                    }
                }
            }
		    finally
		    {
		        // Runs on every path, including the early returns, so numbering stays consistent.
		        NumberStops();
		    }
		    // Reached only when the stop is neither Start, End, nor in the list, after the
		    // renumbering above has run.
		    throw new StopNotFoundException("Stop not found");
		}

		public virtual bool Calculated { get { return bCalculated; } }
		
		public virtual void ForceRecalculate()
		{
			bCalculated = false; // otherwise it won't work
		}

        #region draw

        public abstract Directions GetQuickDirections();
        public abstract Directions GetQuickDirections(CancellationToken cancelToken);
        public abstract Directions GetPath();
        public abstract Directions GetPath(CancellationToken cancelToken);
        public abstract Directions GetRouteHighlight();
        public abstract Directions GetRouteHighlight(CancellationToken cancelToken);
        public abstract Directions GetRouteHighlight(string dataUrl);
        public abstract Directions GetRouteHighlight(string dataUrl, CancellationToken cancelToken);

        /// <summary>
        /// Calls Calculate directly rather than GetDirectionsImpl, and applies no culture or
        /// handler.
        /// </summary>
        public virtual Directions GetDirections() 
        {
            Calculate(Settings.Units, null, new CancellationToken());
            return directions;
        }

        public virtual Directions GetDirections(CancellationToken cancelToken)
        {
            Calculate(Settings.Units, null, cancelToken ?? new CancellationToken());
            return directions;
        }
        public Directions GetDirections(UnitSystem units) { return GetDirections(units, null, null, new CancellationToken()); }
        public Directions GetDirections(UnitSystem units, CancellationToken cancelToken){ return GetDirections(units, null, null, cancelToken ?? new CancellationToken()); }
        public Directions GetDirections(string culture) { return GetDirections(Settings.Units, culture, null, new CancellationToken()); }
        public Directions GetDirections(string culture, CancellationToken cancelToken) { return GetDirections(Settings.Units, culture, null, cancelToken ?? new CancellationToken()); }
        public Directions GetDirections(UnitSystem units, string culture)
        {
            return GetDirections(units, culture, null, new CancellationToken());
        }
        public Directions GetDirections(UnitSystem units, string culture, CancellationToken cancelToken)
        {
            return GetDirections(units, culture, null, cancelToken ?? new CancellationToken());
        }
        public Directions GetDirections(UnitSystem units, string culture, IAsyncDirectionsHandler handler) {return GetDirections(units, culture, handler, new CancellationToken());}
        /// <summary>
        /// Every culture or handler overload ends here: GetDirectionsImpl fills directions, then
        /// culture and handler are applied to that result.
        /// </summary>
        public Directions GetDirections(UnitSystem units, string culture, IAsyncDirectionsHandler handler, CancellationToken cancelToken) 
        {
            GetDirectionsImpl(units, culture, handler, cancelToken ?? new CancellationToken());
            // The culture is applied only when a culture is given and the local package folder
            // exists with at least one subfolder.
            if (culture != null && Directory.Exists(Settings.GetLocalPackagePath()) && Directory.GetDirectories(Settings.GetLocalPackagePath()).Length > 0)
            {
                directions.SetCulture(culture);
            }
            if (handler != null)
            {
                // The handler is told that the whole result is committed, with UncommittedIndex
                // equal to the number of directions.
                handler.OnDirectionsCompleted(new AsyncDirectionsEventArgs {Directions = directions, IsCompleted = true, UncommittedIndex = directions.Count});
            }
            return directions;
        }

        public Directions GetDirectionsAsync(UnitSystem units, string culture)
        {
            return null;
        }
        protected virtual void GetDirectionsImpl(UnitSystem units, string culture, IAsyncDirectionsHandler handler, CancellationToken cancelToken)
        {
            Calculate(units, handler, cancelToken ?? new CancellationToken());
        }

        #endregion

        #region TSP

        /// <summary>
        /// Runs without time windows, with one thread and DateTime.MinValue as the start time.
        /// </summary>
        public void OptimizeStops()
        {
			OptimizeStops(DateTime.MinValue, OptimizeStopOptions.None, 1);
        }

		public OptimizeResult OptimizeStops(DateTime startTime)
        {
			return OptimizeStops(startTime, OptimizeStopOptions.UseWindows, 1);
		}

		/// <summary>
		/// In this class it only checks the time-window licence when windows are requested,
		/// invalidates the calculation and returns null.
		/// </summary>
		internal virtual OptimizeResult OptimizeStops(DateTime StartTime, OptimizeStopOptions options, int numberThreads)
		{
			if (options == OptimizeStopOptions.UseWindows)
				SyraLorLicense.CheckCanUseTimeWindows();

			bCalculated = false;
			return null;
		}

        #endregion
        #endregion

        [Serialize]
        public RoutingStrategy Strategy
        {
            get { return _strategy; }
            set
            {
                // The first time a different strategy is assigned, the owned default is disposed
                // and ownership passes to the caller, so later replacements and Dispose leave
                // strategies alone.
                if (_strategyIsOwnedByMe && _strategy != value)
                {
                    _strategy.Dispose();
                    _strategyIsOwnedByMe = false;
                }
                _strategy = value;
            }
        }
    }
}
