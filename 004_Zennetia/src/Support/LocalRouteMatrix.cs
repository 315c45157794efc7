/*
 * Computes rows of travel times and distances between stops by delegating to a
 * contraction-hierarchy route object that holds the stops, their cached rows and the loaded
 * network. The constructor either adds and numbers the given stops and loads the network, or, in
 * Memory cache mode, loads a journal instead. Times and Distances compute a stop's row on first
 * request and reuse it afterwards. Changing strategy, vehicle spec or constraint handling clears
 * every cached row through RecalculateFull, so the next request recomputes. AddStops reuses the
 * index of any stop already present at the same location and appends only the new ones.
 */
namespace Support
{
    using System;
	using System.Runtime.InteropServices;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Concurrency;
	using Zennetia.SyraLor.Exceptions;
	using Zennetia.SyraLor.Geometry;
	using Zennetia.SyraLor.Internal;
	using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
	using Zennetia.SyraLor.Routing;

	/// <summary>
	/// This class provides calculation of the shortest path drive time or driving distance
	/// between a pair of locations. In other words, a route. With the <seealso cref="RouteMatrix"/>
	/// class you specify locations within the network being considered, which are called
	/// stops. Stops are created using the <see cref="RouteStop"/> class.
	/// </summary>
	internal class LocalRouteMatrix : RouteMatrixBase, Zennetia.SyraLor.Routing.IRouteMatrix, System.IDisposable, IHierarchyServerConfig
	{
		/// <summary>
		/// Falls back to a fresh token when none is passed, so the routing calls below never
		/// receive a null token.
		/// </summary>
		private readonly Zennetia.SyraLor.Concurrency.CancellationToken m_cancellationToken;
		private readonly Zennetia.SyraLor.Routing.LocalRoute m_CHRouting;
		/// <summary>
		/// Passed to each row calculation; Init sets it false, and assigning a vehicle spec sets it
		/// true.
		/// </summary>
		private bool obeyConstraints;
		private bool disposed;

		public LocalRouteMatrix(Zennetia.SyraLor.RouteStop[] stops, Zennetia.SyraLor.Routing.RoutingStrategy strategy, CacheMode cacheMode, string journalFile, Zennetia.SyraLor.Concurrency.CancellationToken cancellationToken, string[] customRoutingAccessKeys) 
		{
			this.m_cancellationToken = cancellationToken ?? new Zennetia.SyraLor.Concurrency.CancellationToken();
			this.m_CHRouting = new Zennetia.SyraLor.Internal.Routing.ContractionHierarchy.ContractionHierarchyRoute
			{
				Strategy = strategy,
				PersistNetwork = true,
				CustomRoutingAccessKeys = customRoutingAccessKeys
			};
			// Any mode other than None records a journal to the given file; None turns journaling
			// off.
			if (cacheMode != CacheMode.None)
			{
				this.m_CHRouting.RecordJournal = true;
				this.m_CHRouting.JournalFile = journalFile;
			}
			else
			{
				this.m_CHRouting.RecordJournal = false;
			}

			// In Memory mode the passed stops are not read at all; state comes from LoadJournal
			// instead.
			if (cacheMode != CacheMode.Memory)
			{
				for (int i = 0; i < stops.Length; ++i)
				{
					// Waypoints are rejected here and in AddStops; each stop is added with its
					// array position as its index.
					if (stops[i] is Waypoint)
					{
						throw new WaypointException();
					}
                    
                    this.m_CHRouting.AddStopNoNumber(stops[i], i);
				}

				// Starts with constraints off, no persisted network and not hierarchy-only.
				this.Init(false, false, false);
			}
			else
			{
				 this.m_CHRouting.LoadJournal(this.m_cancellationToken);
			}
		}

		#region properties

		public DateTime CurrentTime
		{
			get
			{
				return this.m_CHRouting.CurrentTime;
			}

			set
			{
				this.m_CHRouting.CurrentTime = value;
			}
		}

		/// <summary>
		/// forces a full recalculation the next time Times or Distances is called
		/// </summary>
		public void RecalculateFull()
		{
			// Clearing all three arrays makes the null checks in Times and Distances fail, so each
			// stop's row is recalculated on its next request.
			for (int i = 0; i < this.m_CHRouting.FullStops.Length; i++)
			{
				this.m_CHRouting.FullStops[i].Costs = null;
				this.m_CHRouting.FullStops[i].Times = null;
				this.m_CHRouting.FullStops[i].Distances = null;
			}
		}

		/// <summary>
		/// <see cref="IRouteMatrix.AddStop(RouteStop)"/>
		/// </summary>
		public int AddStop(Zennetia.SyraLor.RouteStop newStop)
		{
			return this.AddStops(new RouteStop[] { newStop })[0];
		}

		/// <summary>
		/// <see cref="IRouteMatrix.AddStops(RouteStop[])"/>
		/// </summary>
		public int[] AddStops(Zennetia.SyraLor.RouteStop[] newStops)
		{
			int size = newStops.Length;

			int[] returnIndexes = new int[newStops.Length];

			for (int i = 0; i < newStops.Length; i++)
			{
				if (newStops[i] is Waypoint)
				{
					throw new WaypointException();
				}

				// int.MaxValue marks a stop with no existing stop at the same location; each match
				// decrements size, so the array built below holds only the unmatched stops.
				returnIndexes[i] = int.MaxValue;

				for (int j = 0; j < this.m_CHRouting.FullStops.Length; j++)
				{
					if (this.m_CHRouting.FullStops[j].Stop.Location.Equals(newStops[i].Location))
					{
						size--;
						returnIndexes[i] = j;
						break;
					}
				}
			}

			RouteStop[] actualNewStops = new RouteStop[size];

			int k = 0;
			// Unmatched stops get indexes after the current end, in input order. Example: with 5
			// existing stops and input [A, B, C] where B matches stop 2, the result is [5, 2, 6].
			for (int i = 0; i < newStops.Length; i++)
			{
				if (returnIndexes[i] == int.MaxValue)
				{
					actualNewStops[k] = newStops[i];
					returnIndexes[i] = this.m_CHRouting.FullStops.Length + k;
					k++;
				}
			}

			// The indexes above were computed from the FullStops length before this call.
			this.m_CHRouting.AddStopsAndUpdateNetwork(actualNewStops, this.m_cancellationToken);
			return returnIndexes;
		}

		private void Init(bool obeyConstraints, bool persistNetwork, bool hierarchyOnly)
		{
			// Stops are numbered before the network is loaded for a matrix route.
			this.m_CHRouting.NumberStops();
			this.obeyConstraints = obeyConstraints;
			this.m_CHRouting.LoadNetwork(persistNetwork, hierarchyOnly, Zennetia.SyraLor.Routing.RouteTypes.Matrix, this.m_cancellationToken);
		}

		/// <summary>
		/// <see cref="IRouteMatrix.Stops"/>
		/// </summary>
		public Zennetia.SyraLor.RouteStop[] Stops
		{
			get
			{
				Zennetia.SyraLor.RouteStop[] stops = new RouteStop[this.m_CHRouting.FullStops.Length];

				for (int i = 0; i < this.m_CHRouting.FullStops.Length; ++i)
				{
					stops[i] = this.m_CHRouting.FullStops[i].Stop;
				}

				return stops;
			}
		}

		public double[] Times(int stopNumber, int maxStops, Zennetia.SyraLor.Routing.LinkCost maxCost)
		{
            // Throws if stopNumber is outside FullStops. The helper runs only when the cached row
            // is null; after that the cached array is returned whatever maxStops and maxCost are,
            // until RecalculateFull clears it.
            FullStop fullStop = this.m_CHRouting.FullStops[stopNumber];

			if (fullStop.Times == null)
			{
				this.m_CHRouting.CalculateMatrixHelper(fullStop, stopNumber, maxStops, maxCost, this.obeyConstraints, this.m_cancellationToken);
			}

			return fullStop.Times;
		}

		public double[] Distances(int stopNumber, int maxStops, Zennetia.SyraLor.Routing.LinkCost maxCost)
		{
			// Uses the same caching as Times, but checks the Distances array.
			FullStop fullStop = this.m_CHRouting.FullStops[stopNumber];

			if (fullStop.Distances == null)
			{
				this.m_CHRouting.CalculateMatrixHelper(fullStop, stopNumber, maxStops, maxCost, this.obeyConstraints, this.m_cancellationToken);
			}

			return fullStop.Distances;
		}

		public Zennetia.SyraLor.Routing.RoutingStrategy Strategy
		{
			set
			{
				this.m_CHRouting.Strategy = value;
				this.RecalculateFull();
			}
		}

		public Zennetia.SyraLor.Routing.VehicleSpec VehicleSpec
		{
			get
			{
				return this.m_CHRouting.VehicleSpec;
			}

			set
			{
				// Any truck bit requires a licence check before the spec is stored.
				if ((value.VehicleType & Zennetia.SyraLor.Routing.VehicleType.Truck) != 0)
				{
					SyraLorLicense.CheckCanUseTruckAttributes();
				}

				this.m_CHRouting.VehicleSpec = value;
				// Goes through the property setter, so constraints are turned on and all cached
				// rows are cleared.
				this.ObeyConstraints = true;
			}
		}

		public bool ObeyConstraints
		{
			set
			{
				this.obeyConstraints = value;
				this.RecalculateFull();
			}
		}

		public void Dispose()
		{
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void ReleaseResources(bool disposing)
		{
			// Repeated disposal does nothing; the routing object is released only on the disposing
			// path.
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				this.m_CHRouting.Dispose();
			}

			this.disposed = true;
		}

        /// <summary>
        /// Hostname of the route server
        /// </summary>
		public string ContractionHierarchyServerHostName
		{
			get
			{
				return this.m_CHRouting.ContractionHierarchyServerHostName;
			}

			set
			{
				this.m_CHRouting.ContractionHierarchyServerHostName = value;
			}
		}

        ///<summary>
        /// Port of the route server
        /// </summary>
		public int ContractionHierarchyServerPort
		{
			get
			{
				return this.m_CHRouting.ContractionHierarchyServerPort;
			}

			set
			{
				this.m_CHRouting.ContractionHierarchyServerPort = value;
			}
		}
		#endregion
	}
}
