/*
 * Computes routes remotely: each query sends the route itself, with any extra arguments, to a
 * Route.ashx method through a JSONCall and casts the reply. Results from the directions methods
 * are cached in directions, guarded by bCalculated, which every stop or endpoint change resets.
 * Every query holds _queryLock and _cancellationLock for its whole run, so one query runs at a
 * time. AbortComputation can abort the pending call only while the cancellation lock is held.
 * _padlock guards the pending call and the storing of fetched directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Support;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Routing
{
	[JSONSerializable(SerializeAs = "Zennetia.SyraLor.Routing.Route")]
	class RemoteRoute : RouteBase
	{
		/// <summary>
		/// Default server method for GetDirectionsWork; the navigation variant is used only by
		/// GetDirectionsNavigation, together with GeoStreamMode.Navigation.
		/// </summary>
		const string SERVER_METHOD_NORMAL = "GetDirectionsStateless";
		const string SERVER_METHOD_NAVIGATION = "GetDirectionsStatelessNavigation";

		VehicleSpec vehicleSpec;
		/// <summary>
		/// The call in flight, created under _padlock in QueryHelper and cleared in its finally
		/// block whether the call succeeds or fails.
		/// </summary>
		JSONCall m_pendingJsonCall;
		readonly object _padlock = new object();
		readonly LockGuard<RouteBusyException> _queryLock = new LockGuard<RouteBusyException>();
		/// <summary>
		/// Held around each query so that AbortComputation knows a call may be pending.
		/// </summary>
		readonly LockGuard<RouteBusyException> _cancellationLock = new LockGuard<RouteBusyException>();

		public RemoteRoute()                                { }
		public RemoteRoute(RouteStop start, RouteStop end) : base(start, end) { }

		public override void Render(Graphics graphics, RenderContext rc)
		{
			base.Render(graphics, rc);
		}

		[Serialize]
		public override DateTime CurrentTime { get; set; } = DateTime.Now;

		[Serialize]
		public override VehicleSpec VehicleSpec
		{
			get { return vehicleSpec; }
			set
			{
				// Throws an exception if the license doesn't allow truck attributes.
				if ((value.VehicleType & VehicleType.Truck) != 0)
					SyraLorLicense.CheckCanUseTruckAttributes();

				// The check runs before this assignment, so a rejected spec leaves the previous
				// value in place.
				vehicleSpec = value;
			}
		}

		internal void AbortComputation()
		{
			// Taking _padlock keeps the check and the Abort call together with QueryHelper's
			// creation of the call.
			lock (_padlock)
			{
				if (_cancellationLock.IsLocked && m_pendingJsonCall != null)
					m_pendingJsonCall.Abort();
			}
		}

		public override void AddStop(RouteStop stop)
		{
			// Clearing the flag makes the next directions query go to the server instead of
			// returning the cached result.
			bCalculated = false;

			base.AddStop(stop);
		}

		public override void AddStop(RouteStop stop, int at)
		{
			bCalculated = false;

			base.AddStop(stop, at);
		}

		public override void Calculate(UnitSystem units, IAsyncDirectionsHandler handler)
		{
			// Runs synchronously through GetDirectionsWork with no culture; a null token is
			// replaced with a fresh one.
			Calculate(units, handler, new CancellationToken());
		}

		public override void Calculate(UnitSystem units, IAsyncDirectionsHandler handler,
		                               CancellationToken cancelToken)
		{
			GetDirectionsWork(units, null, cancelToken ?? new CancellationToken());
		}

		public override void ForceRecalculate()
		{
			base.ForceRecalculate();
		}

		protected override void ValidateStop(RouteStop stop, RouteStop prev, RouteStop next)
		{
		}

		public override double[][] CalculateCostMatrix()
		{
			return CalculateCostMatrix(new CancellationToken());
		}

		public override double[][] CalculateCostMatrix(CancellationToken cancelToken)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			object[] result;
			double[][] dMatrix;
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				// If the route has 0 or 1 stops then simply return null.
				if (StopCount < 2)
					return null;

				result = (object[])QueryHelper("Route.ashx", "CalculateCostMatrixStateless", GeoStreamMode.NotSpecified, cancelToken, new object[] { this });

				dMatrix = new double[result.Length][];

				// Convert from 2D object array to 2D double array
				for (int i = 0; i < result.Length; i++)
				{
					dMatrix[i] = new double[((object[])result[i]).Length];

					for (int j = 0; j < ((object[])result[i]).Length; j++)
					{
						dMatrix[i][j] = Convert.ToDouble(((object[])result[i])[j]);
					}
				}
			}

			return dMatrix;
		}

		/// <summary>
		/// These overloads only fill in defaults: a fresh token, GeoStreamMode.NotSpecified and an
		/// empty argument array.
		/// </summary>
		object QueryHelper(string target, string method)
		{
			return QueryHelper(target, method, new CancellationToken());
		}

		object QueryHelper(string target, string method, object[] args)
		{
			return QueryHelper(target, method, new CancellationToken(), args);
		}

		object QueryHelper(string target, string method, CancellationToken cancelToken)
		{
			return QueryHelper(target, method, GeoStreamMode.NotSpecified, cancelToken);
		}

		object QueryHelper(string target, string method, CancellationToken cancelToken, object[] args)
		{
			return QueryHelper(target, method, GeoStreamMode.NotSpecified, cancelToken, args);
		}

		object QueryHelper(string target, string method, GeoStreamMode gsMode,
		                   CancellationToken cancelToken)
		{
			return QueryHelper(target, method, gsMode, cancelToken, new object[0]);
		}

		object QueryHelper(string target, string method, GeoStreamMode gsMode,
		                   CancellationToken cancelToken, object[] args)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			lock (_padlock)
			{
				// The call is stored before the cancellation check so that AbortComputation can
				// reach it. A token already canceled clears it and throws RouteCanceledException
				// without sending anything.
				m_pendingJsonCall = new JSONCall(target);

				if (cancelToken.IsCancellationRequested)
				{
					m_pendingJsonCall = null;
					throw new RouteCanceledException();
				}
			}

			// The current thread's repository is cast with as, so a repository of another kind
			// arrives at Invoke as null.
			var repository = Repository.CurrentThreadRepository as GeoStreamRepository;

			object result;
			try
			{
				// The token is checked only once, before this point, and is not passed to Invoke.
				// Cancellation during the call works through AbortComputation, whose abort
				// surfaces as GeoStreamRequestAbortedException and is rethrown as
				// RouteCanceledException.
				result = m_pendingJsonCall.Invoke(repository, method, gsMode, args);
			}
			catch (GeoStreamRequestAbortedException)
			{
				throw new RouteCanceledException();
			}
			finally
			{
				m_pendingJsonCall = null;
			}

			return result;
		}

		void OptimizeStopsOld()
		{
			// The server returns the stops in their new order; each element is cast to RouteStop
			// and replaces m_Stops before renumbering.
			var result = (object[])QueryHelper("Route.ashx", "OptimizeStateless",
			                                   new CancellationToken(), new[] { this });

			var stops = new List<RouteStop>(result.Length);
			foreach (RouteStop stop in result)
				stops.Add(stop);

			m_Stops.Clear();
			m_Stops.AddRange(stops);
			NumberStops();
			bCalculated = false;
		}

		internal override OptimizeResult OptimizeStops(DateTime startTime, OptimizeStopOptions options, int numberThreads)
		{
			using (_queryLock.Enter())
			{
				// The base call always gets one thread whatever numberThreads says, and its result
				// is discarded. The None option takes the older path and returns null.
				base.OptimizeStops(startTime, options, 1);

				if (options == OptimizeStopOptions.None)
				{
					OptimizeStopsOld();
				}
				else
				{
					// We pass through the start time as a parameter here rather than setting the route's CurrentTime.
					var optimizeResult = (OptimizeResult)QueryHelper("Route.ashx", "OptimizeStatelessWithWindows",
					                                                 new CancellationToken(), new object[] { this, startTime, options });

					if (optimizeResult != null)
					{

						// Rearrange the stops into their corrected order.
						var newStops = new List<RouteStop>(optimizeResult.m_stops.Length);
						// The server list includes the origin and destination when they are set,
						// and these are skipped. For example, with both set and five entries, only
						// indices 1 to 3 are matched back. Each match ignores stop numbers and is
						// removed from m_Stops so that equal stops map to separate entries.
						for (int i = 0; i < optimizeResult.m_stops.Length; i++)
						{
							if ((m_start != null) && (i == 0))
								continue; // Skip origin

							if ((m_end != null) && (i == optimizeResult.m_stops.Length - 1))
								continue; // Skip destination

							var optimizeStop = optimizeResult.m_stops[i];
							RouteStop matchingStop = m_Stops.Find(s => s.EqualsIgnoreStopNumber(optimizeStop.RouteStop));
							newStops.Add(matchingStop);
							m_Stops.Remove(matchingStop);
						}

						m_Stops.Clear();
						m_Stops.AddRange(newStops);
						NumberStops();
					}

					// The flag is reset even when the result is null and the stops are left
					// unchanged.
					bCalculated = false;

					return optimizeResult;
				}
			}

			return null;
		}

		public override void Clear()
		{
			base.Clear();
			bCalculated = false;
		}

		public override void ClearStops()
		{
			base.ClearStops();
			bCalculated = false;
		}

		public override void DeleteStop(RouteStop aStop)
		{
			int index = m_Stops.IndexOf(aStop);

			// Only stops in the list, or the exact Start or End instance, are deleted. Deleting a
			// stop whose location is LatLon.Empty leaves the cache flag untouched.
			if (index != -1 || ReferenceEquals(aStop, Start) || ReferenceEquals(aStop, End))
			{
				base.DeleteStop(aStop);

				if (aStop.Location != LatLon.Empty)
					bCalculated = false;
			}
		}

		public override RouteStop End
		{
			get { return base.End; }
			set
			{
				// Changing either endpoint resets the cache flag.
				base.End = value;
				bCalculated = false;
			}
		}

		public override RouteStop Start
		{
			get { return base.Start; }
			set
			{
				base.Start = value;
				bCalculated = false;
			}
		}

		public override Directions GetQuickDirections()
		{
			return GetQuickDirections(new CancellationToken());
		}

		#region Directions

		public override Directions GetQuickDirections(CancellationToken cancelToken)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			object result;

			// Only allow running one query on the route at a time.
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				// The cache is shared with GetPath and GetDirections, so this can return
				// directions fetched by another method.
				if (bCalculated && directions != null)
					return directions;

				result = QueryHelper("Route.ashx", "GetQuickDirectionsStateless", cancelToken, new object[] { this });
				directions = (Directions)result;
				directions.Remote = true;
				bCalculated = true;

				return directions;
			}
		}

		public override Directions GetPath()
		{
			return GetPath(new CancellationToken());
		}

		public override Directions GetPath(CancellationToken cancelToken)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			object result;

			// Only allow running one query on a route at a time.
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				if (bCalculated && directions != null)
					return directions;

				result = QueryHelper("Route.ashx", "GetPathStateless", cancelToken, new object[] { this });
				directions = (Directions)result;
				directions.Remote = true;
				bCalculated = true;

				return directions;
			}
		}

		public override void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost)
		{
			GetTimeAndDistance(units, out distance, out time, maxCost, new CancellationToken());
		}

		public override void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost,
		                                        CancellationToken cancelToken)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			// Not cached; units are sent as their int value and both out values come from the
			// server reply.
			JSONRoute.TimeAndDistance result = new JSONRoute.TimeAndDistance();

			// Only allow running one query on a route at a time.
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				result = (JSONRoute.TimeAndDistance)QueryHelper("Route.ashx", "GetTimeAndDistanceStateless", cancelToken,
				                                                new object[] { this, (int)units, maxCost });
				distance = result.distance;
				time = result.time;
			}
		}

		public override Directions GetRouteHighlight()
		{
			return GetRouteHighlight(new CancellationToken());
		}

		public override Directions GetRouteHighlight(CancellationToken cancelToken)
		{
			// The cache is checked here before the query lock is taken, unlike the other
			// directions methods.
			if (bCalculated && directions != null)
				return directions;

			var data = new RouteHighlightData(this);

			return GetRouteHighlight(data, cancelToken ?? new CancellationToken());
		}

		public override Directions GetRouteHighlight(string dataUrl)
		{
			return GetRouteHighlight(dataUrl, new CancellationToken());
		}

		public override Directions GetRouteHighlight(string dataUrl, CancellationToken cancelToken)
		{
			var data = new RouteHighlightData(dataUrl, Strategy, CustomRoutingAccessKeys);

			// The result does not describe this route's stops, so it is not kept as its directions.
			return GetRouteHighlight(data, cancelToken ?? new CancellationToken(), false);
		}

		Directions GetRouteHighlight(RouteHighlightData data, CancellationToken cancelToken, bool keepAsDirections = true)
		{
			object result;

			// Only allow running one query on a route at a time.
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				result = QueryHelper("Route.ashx", "GetRouteHighlightStateless", cancelToken, new object[] { data });
				var highlight = (Directions)result;
				highlight.Remote = true;
				// With keepAsDirections false, the cache is left as it was.
				if (!keepAsDirections)
					return highlight;
				lock (_padlock)
				{
					directions = highlight;
					bCalculated = true;
					return directions;
				}
			}
		}

		public override Directions GetDirections()
		{
			return GetDirections(new CancellationToken());
		}

		public override Directions GetDirections(CancellationToken cancelToken)
		{
			return GetDirectionsWork(Settings.Units, null, cancelToken ?? new CancellationToken());
		}

		public Directions GetDirectionsNavigation()
		{
			return GetDirectionsWork(Settings.Units, null, SERVER_METHOD_NAVIGATION, GeoStreamMode.Navigation, new CancellationToken());
		}

		protected override void GetDirectionsImpl(UnitSystem units, string culture, IAsyncDirectionsHandler handler,
		                                          CancellationToken cancelToken)
		{
			GetDirectionsWork(units, culture, cancelToken ?? new CancellationToken());
		}

		public Directions GetDirectionsWork(UnitSystem? units, string culture, CancellationToken cancelToken)
		{
			return GetDirectionsWork(units, culture, SERVER_METHOD_NORMAL, GeoStreamMode.NotSpecified, cancelToken ?? new CancellationToken());
		}

		internal Directions GetDirectionsWork(UnitSystem? units, string culture, string serverMethod, GeoStreamMode geoStreamMode,
		                                      CancellationToken cancelToken)
		{
			cancelToken = cancelToken ?? new CancellationToken();

			object result;

			// Only allow running one query on a route at a time.
			using (_queryLock.Enter())
			using (_cancellationLock.Enter())
			{
				// A cached result is reused only when its units match; culture is not compared.
				if (bCalculated && directions != null &&
					directions.Units == units)
					return directions;

				// The server gets culture as a third argument only when one is given, otherwise
				// two arguments.
				if (culture != null)
					result = QueryHelper("Route.ashx", serverMethod, geoStreamMode, cancelToken, new object[] { this, units, culture });
				else
					result = QueryHelper("Route.ashx", serverMethod, geoStreamMode, cancelToken, new object[] { this, units });

				lock (_padlock)
				{
					directions = (Directions)result;
					directions.Remote = true;
					bCalculated = true;
					return directions;
				}
			}
		}

		#endregion

		public override RouteStop GetStop(int number)
		{
			return base.GetStop(number);
		}

		public override void CreateConstraint(ulong fromLink, ulong[] linkids, int length,
		                                      LatLon startLoc, LatLon firstInterLoc, LatLon endLoc)
		{
			// Always throws NotSupportedException, whatever the arguments.
			throw new NotSupportedException("CreateConstraint is not supported over GeoStream");
		}

		protected internal override bool NetworkValid
		{
			// Always reports false; assigned values are ignored.
			get { return false; }
			set { }
		}
	}
}
