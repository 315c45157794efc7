/*
 * Exposes route planning as JSON-RPC methods on a JSONHandler, in two styles. Stateful calls
 * create a Route and store it in the request context's cache under a GUID string; later calls
 * fetch it by that key and change or query it. Stateless calls get the whole Route in the request
 * and compute a result from it in one step. Most results that build directions or optimize stops
 * go through RouteConfiguration.RunPreservingHierarchy and, for directions, RunWithCancellation,
 * which can cancel the work through a token after DirectionsCalculationTimeout milliseconds.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Web.Caching;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.InternalAPI.Routing.AccessPath;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using Support;
using CancellationToken = Zennetia.SyraLor.Concurrency.CancellationToken;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// JSON-RPC endpoint for routes; each public method tagged JsonRpcMethod is callable by the
    /// name given in the attribute, and several overloads share one name.
    /// </summary>
    public class JSONRoute : JSONHandler
    {
        /// <summary>
        /// Passed to MaximumExpectedProcessingTime on the methods that compute directions,
        /// highlights, access paths or optimizations.
        /// </summary>
        private const int MaximumProcessingTimeMs = 45000;

        /// <summary>
        /// Milliseconds after which a directions or highlight computation is told to cancel; as a
        /// static int it starts at 0 unless assigned, and 0 makes RunWithCancellation run with no
        /// time limit.
        /// </summary>
        public static int DirectionsCalculationTimeout;
        public static int RouteHighlightTimeout;

        public JSONRoute()
        {
        }

		/// <summary>
		/// Create a new route.
		/// </summary>
		/// <returns>A working ID for this route</returns>
		[JsonRpcMethod("Route", false)]
		public string Route(string guid)
        {
			// The permission check only runs when a user is attached to the request; when it
			// passes, RouteDone is called before the route is created.
			if (user != null)
			{
			    if (!user.CanRoute())
			        throw new PermissionException("create routes.");
			    user.RouteDone();
			}
            Guid g;
            // A caller may supply its own id; new Guid throws FormatException on a string that is
            // not a GUID. Either way the key stored is g.ToString(), the lowercase hyphenated
            // form.
            if (guid != null)
            {
                g = new Guid(guid);
            }
            else
            {
                g = Guid.NewGuid();
            }
            Route r = new Route();
            // New routes get the hierarchy settings here, before any stop is added or any other
            // call is made.
            RouteConfiguration.ApplyHierarchySettings(r);
            // Sliding expiration of one hour, so each access to the entry pushes its removal back;
            // NotRemovable keeps the cache from dropping it under memory pressure. Cache.Add does
            // not overwrite an existing key, so reusing a GUID that is still cached leaves the old
            // route in place.
            Context.Cache.Add(g.ToString(), r, null, Cache.NoAbsoluteExpiration, TimeSpan.FromHours(1), CacheItemPriority.NotRemovable, null);
            return g.ToString();
        }

		/// <summary>
		/// Sets the custom routing access keys for the specified route.
		/// </summary>
		/// <param name="guid">The unique identifier for the route.</param>
		/// <param name="customRoutingAccessKeys">The custom routing access keys.</param>
		[JsonRpcMethod("SetCustomRoutingAccessKeys", false)]
		public void SetCustomRoutingAccessKeys(string guid, string[] customRoutingAccessKeys)
		{
			// Replaces any earlier key set on the cached route with the given array.
			Route r = GetRouteByGuid(guid);
			r.CustomRoutingAccessKeys = customRoutingAccessKeys;
		}

        /// <summary>
        /// Add a stop to a route.
        /// </summary>
        /// <param name="guid">The GUID of the route</param>
        /// <param name="stop">The stop to add</param>
        [JsonRpcMethod("AddStop", false)]
        public void AddStop(string guid, RouteStop stop)
        {
            Route route = GetRouteByGuid(guid);
            route.AddStop(stop);
        }

        [JsonRpcMethod("AddStops", false)]
        public void AddStops(string guid, object[] stops)
        {
            // Array.CopyTo casts each element to RouteStop and throws if one of them is not a
            // RouteStop, so no stop is added when the input has a bad element.
            RouteStop[] routeStops = new RouteStop[stops.Length];
            stops.CopyTo(routeStops, 0);

            Route route = GetRouteByGuid(guid);
            route.AddStops(routeStops);
        }

        /// <summary>
        /// Add a stop to a route at a specific index.
        /// </summary>
        /// <param name="guid">The GUID of the route</param>
        /// <param name="stop">The stop to add</param>
        /// <param name="at">The index within the route to add the stop</param>
        [JsonRpcMethod("AddStopAt", false)]
        public void AddStop(string guid, RouteStop stop, int at)
        {
            Route route = GetRouteByGuid(guid);

            route.AddStop(stop, at);
        }

        /// <summary>
        /// Calculate a route.
        /// </summary>
        /// <param name="guid">The GUID of the route</param>
        [JsonRpcMethod("Calculate", false)]
        public void Calculate(string guid)
        {
            // Runs in place on the cached route; nothing is returned, so callers read results with
            // later calls on the same GUID.
            Route route = GetRouteByGuid(guid);

            route.Calculate();
        }

        [JsonRpcMethod("CalculateCostMatrix", false)]
        public double[][] CalculateCostMatrix(string guid)
        {
            Route route = GetRouteByGuid(guid);

            return route.CalculateCostMatrix();
        }

        [JsonRpcMethod("CalculateCostMatrixStateless", false)]
        public double[][] CalculateCostMatrixStateless(Route r)
        {
            // Cost matrix for a route sent in the request, computed inside RunPreservingHierarchy
            // rather than on a cached route.
            return RouteConfiguration.RunPreservingHierarchy<double[][]>(r, delegate
            {
                return r.CalculateCostMatrix();
            });
        }

        [JsonRpcMethod("Clear", false)]
        public void Clear(string guid)
        {
            Route route = GetRouteByGuid(guid);

            route.Clear();
        }

        [JsonRpcMethod("ClearStops", false)]
        public void ClearStops(string guid)
        {
            Route route = GetRouteByGuid(guid);

            route.ClearStops();
        }

        [JsonRpcMethod("DeleteStop", false)]
        public void DeleteStop(string guid, int at)
        {
            Route route = GetRouteByGuid(guid);

            // The index is resolved to the stop object first, then that stop is removed from the
            // route.
            route.DeleteStop(route.GetStop(at));
        }

        [JsonRpcMethod("SetStart", false)]
        public void SetStart(string guid, RouteStop stop)
        {
            Route route = GetRouteByGuid(guid);
            // Assigns the start stop directly on the cached route; SetEnd below does the same for
            // the end stop.
            route.Start = stop;
        }

        [JsonRpcMethod("SetEnd", false)]
        public void SetEnd(string guid, RouteStop stop)
        {
            Route route = GetRouteByGuid(guid);
            route.End = stop;
        }

        [JsonRpcMethod("ForceRecalculate", false)]
        public void ForceRecalculate(string guid)
        {
            Route route = GetRouteByGuid(guid);
            route.ForceRecalculate();
        }

        [JsonRpcMethod("GetQuickDirections", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetQuickDirections(string guid)
        {
            Route route = GetRouteByGuid(guid);

            // Quick directions are bounded by DirectionsCalculationTimeout; the statistics counter
            // only rises once the call returns without throwing.
            Directions ret = GetShortDirectionRequest(route);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        [JsonRpcMethod("GetQuickDirectionsStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetQuickDirectionsStateless(Route r)
        {
            Directions ret = GetShortDirectionRequest(r);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        [JsonRpcMethod("GetPath", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetPath(string guid)
        {
            Route route = GetRouteByGuid(guid);

            // GetPath goes through the same timeout and hierarchy wrapping as full directions, but
            // asks the route for its path.
            var ret = BasicDirectionsRequest(route);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        [JsonRpcMethod("GetPathStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetPathStateless(Route r)
        {
            Directions direction = BasicDirectionsRequest(r);

            GeoStreamStatistics.IncrementDirections();
            return direction;
        }

        /// <summary>
        /// Result of the time-and-distance calls; only the fields marked Serialize are written to
        /// the JSON reply.
        /// </summary>
        [JSONSerializable]
        public struct TimeAndDistance
        {
            [Serialize]
            public double distance;
            [Serialize]
            public TimeSpan time;
        }

        [JsonRpcMethod("GetTimeAndDistance", false)]
        public TimeAndDistance GetTimeAndDistance(string guid, DistanceUnit units)
        {
            Route r = GetRouteByGuid(guid);

            // Starts zeroed, and both fields are then set through out parameters of
            // Route.GetTimeAndDistance.
            TimeAndDistance tnd = default(TimeAndDistance);

            // Locks on the route object so another request working on the same cached route under
            // a lock waits for this read.
            lock (r)
            {
                r.GetTimeAndDistance(units, out tnd.distance, out tnd.time);
            }
            return tnd;
        }


        [JsonRpcMethod("GetTimeAndDistanceStateless", false)]
        public TimeAndDistance GetTimeAndDistanceStateless(Route r, DistanceUnit units)
        {
            // The route came with this request; the lock is held while RunPreservingHierarchy runs
            // the query.
            lock (r)
            {
                return RouteConfiguration.RunPreservingHierarchy<TimeAndDistance>(r, delegate
                {
                    TimeAndDistance tnd = default(TimeAndDistance);
                    r.GetTimeAndDistance(units, out tnd.distance, out tnd.time);
                    return tnd;
                });
            }
        }


        /// <summary>
        /// Same RPC name as the overload above, with a MaxCost value passed on to
        /// Route.GetTimeAndDistance.
        /// </summary>
        [JsonRpcMethod("GetTimeAndDistanceStateless", false)]
        public TimeAndDistance GetTimeAndDistanceStateless(Route r, DistanceUnit units, LinkCost MaxCost)
        {
            lock (r)
            {
                return RouteConfiguration.RunPreservingHierarchy<TimeAndDistance>(r, delegate
                {
                    TimeAndDistance tnd = default(TimeAndDistance);
                    r.GetTimeAndDistance(units, out tnd.distance, out tnd.time, MaxCost);
                    return tnd;
                });
            }
        }

        [JsonRpcMethod("GetDirections", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirections(string guid)
        {
            Route route = GetRouteByGuid(guid);

            Directions ret;
            // Unlike GetQuickDirections and GetPath, this call holds the route's lock for the
            // whole directions computation.
            lock (route)
            {
                ret = DirectionsRequest(route);
            }

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        /// <summary>
        /// Plain per-step summary returned by GetHumanDirections, copied field by field from a
        /// Direction.
        /// </summary>
        public struct HumanDirection
        {
            public TimeSpan Time;
            public double Distance;
            public String Instruction;
            public String Street;
            public Direction.CompassDirection Heading;
            public String HeadingString;
        }

        [JsonRpcMethod("GetHumanDirections", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public HumanDirection[] GetHumanDirections(string guid, string units)
        {
            // Unit name is matched case-insensitively, so "miles" and "Miles" both work; an
            // unknown name throws ArgumentException before the route is fetched.
            DistanceUnit u = (DistanceUnit)Enum.Parse(typeof(DistanceUnit), units, true);

            Route route = GetRouteByGuid(guid);
            Directions dirs = DirectionsRequest(route);
            // One HumanDirection per step, in the order the directions list them; an empty
            // Directions gives an empty array.
            HumanDirection[] hds = new HumanDirection[dirs.Count];

            for (int i = 0; i < dirs.Count; i++)
            {
                Direction d = (Direction)dirs[i];
                // Distance is converted to the requested unit here; the other fields are copied as
                // the Direction holds them.
                hds[i].Distance = d.GetDistance(u);
                hds[i].Heading = d.Heading;
                hds[i].HeadingString = d.HeadingString;
                hds[i].Instruction = d.Instructions;
                hds[i].Street = d.Street;
                hds[i].Time = d.Time;
            }

            GeoStreamStatistics.IncrementDirections();
            return hds;
        }

        [JsonRpcMethod("OptimizeStops", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public void OptimizeStops(string guid)
        {
            Route route = GetRouteByGuid(guid);
            // Stop optimization reorders the cached route's stops in place while holding the
            // route's lock.
            lock (route)
            {
                route.OptimizeStops();
            }
        }

        [JsonRpcMethod("GetStops", false)]
        public RouteStop[] GetStops(string guid)
        {
            Route route = GetRouteByGuid(guid);

            RouteStop[] stops = null;

            // Count and stops are read under the lock, so the array matches a single state of the
            // route.
            lock (route)
            {
                stops = new RouteStop[route.StopCount];
                for (int i = 0; i < stops.Length; i++)
                {
                    stops[i] = route.GetStop(i);
                }
            }
            return stops;
        }

        [JsonRpcMethod("Destroy", false)]
        public void Destroy(string guid)
        {
            // Removes the cache entry whose key equals the given string exactly; ToString on a
            // string returns the same string.
            Context.Cache.Remove(guid.ToString());
        }

        [JsonRpcMethod("SetStrategy", false)]
        public void SetStrategy(string guid, RoutingStrategy strategy)
        {
            Route route = GetRouteByGuid(guid);

            // Replaces the strategy used by later calculations on this cached route.
            route.Strategy = strategy;
        }

        [JsonRpcMethod("BoundingBox", false)]
        public Rectangle BoundingBox(string guid)
        {
            Route route = GetRouteByGuid(guid);
            // Computes full directions, then grows a box over every point of the path; the box's
            // rectangle is returned.
            Directions dirs = DirectionsRequest(route);

            BoundingBox b = new BoundingBox();

            foreach (LatLon g in dirs.Points)
                b.Add(g);

            return b.Rectangle;
        }

        [JsonRpcMethod("GetRouteStopWithAccessPaths", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        internal RouteStop CreateRouteStopWithAccessPaths(AccessPathRequest[] r)
        {
            // The stop is placed at the first request's location, so an empty array throws
            // IndexOutOfRangeException here.
            RouteStop toReturn = new RouteStop(r[0].StopLocation);
            foreach (AccessPathRequest apr in r)
            {
                // Every request, the first included, must give an equal location; one mismatch
                // aborts the whole call with ArgumentException.
                if (!apr.StopLocation.Equals(toReturn.Location))
                    throw new ArgumentException("The stop locations do not match");

                // A request may carry an approach, a departure, both or neither; each non-null one
                // becomes an AccessPath on the matching list.
                AccessPathRequest ReturnRequest = apr.GetRequest(AccessPathRequest.Type.Approach);
                if (ReturnRequest != null)
                    toReturn.Approaches.Add(new AccessPath(ReturnRequest));

                ReturnRequest = apr.GetRequest(AccessPathRequest.Type.Departure);
                if (ReturnRequest != null)
                    toReturn.Departures.Add(new AccessPath(ReturnRequest));
            }
            return toReturn;
        }

        [JsonRpcMethod("GetAccessPaths", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        internal AccessPath[] GetAccessPathsInternal(AccessPathRequest[] r)
        {
            // Unlike CreateRouteStopWithAccessPaths, locations are not compared and all paths go
            // into one flat list: for each request its approach first, then its departure,
            // skipping nulls. An empty input gives an empty array.
            List<AccessPath> toReturn = new List<AccessPath>();

            foreach (AccessPathRequest apr in r)
            {
                AccessPathRequest ReturnRequest = apr.GetRequest(AccessPathRequest.Type.Approach);
                if (ReturnRequest != null)
                    toReturn.Add(new AccessPath(ReturnRequest));

                ReturnRequest = apr.GetRequest(AccessPathRequest.Type.Departure);
                if (ReturnRequest != null)
                    toReturn.Add(new AccessPath(ReturnRequest));
            }
            return toReturn.ToArray();
        }

        [JsonRpcMethod("GetDirectionsStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStateless(Route r)
        {
            // Traffic setup runs on the incoming route before directions are computed; the other
            // stateless directions overloads do the same.
            r.SetUpGeoStreamTraffic();
            Directions ret = DirectionsRequest(r);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        /// <summary>
        /// Same result as GetDirectionsStateless; only the GeoStreamMode in the attribute differs.
        /// </summary>
        [JsonRpcMethod("GetDirectionsStatelessNavigation", false, GeoStreamMode = GeoStreamMode.Navigation)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStatelessNavigation(Route r) { return GetDirectionsStateless(r); }

        [JsonRpcMethod("GetDirectionsStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStateless(Route r, UnitSystem units)
        {
            r.SetUpGeoStreamTraffic();
            Directions ret = DirectionsRequest(r, units);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        [JsonRpcMethod("GetDirectionsStatelessNavigation", false, GeoStreamMode = GeoStreamMode.Navigation)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStatelessNavigation(Route r, UnitSystem units) { return GetDirectionsStateless(r, units); }

        [JsonRpcMethod("GetDirectionsStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStateless(Route r, UnitSystem units, string culture)
        {
            r.SetUpGeoStreamTraffic();
            Directions ret = DirectionsRequest(r, units, culture);

            GeoStreamStatistics.IncrementDirections();
            return ret;
        }

        [JsonRpcMethod("GetDirectionsStatelessNavigation", false, GeoStreamMode = GeoStreamMode.Navigation)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetDirectionsStatelessNavigation(Route r, UnitSystem units, string culture) { return GetDirectionsStateless(r, units, culture); }

        [JsonRpcMethod("OptimizeStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public RouteStop[] OptimizeStateless(Route r)
        {
            r.SetUpGeoStreamTraffic();
            // The route is optimized in place, then its stops are read back so the reply lists
            // them in their new order.
            RouteConfiguration.RunPreservingHierarchy(r, delegate { r.OptimizeStops(); });

            RouteStop[] stops = new RouteStop[r.StopCount];
            for (int i = 0; i < r.StopCount; i++)
            {
                stops[i] = r.GetStop(i);
            }

            GeoStreamStatistics.IncrementOptimizes();
            return stops;
        }

        [JsonRpcMethod("OptimizeStatelessWithWindows", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        internal OptimizeResult OptimizeStatelessWithWindowsInternal(Route r, string start, OptimizeStopOptions ctx)
        {
            r.SetUpGeoStreamTraffic();
            // DateTime.Parse uses the server's current culture and throws FormatException on an
            // unreadable start time, before any optimization runs.
            DateTime startTime = DateTime.Parse(start);
            OptimizeResult ret = RouteConfiguration.RunPreservingHierarchy<OptimizeResult>(r, delegate
            {
                // The start time, the options and the literal 1 are passed straight to
                // Route.OptimizeStops; the OptimizeResult is returned as it comes.
                return r.OptimizeStops(startTime, ctx, 1);
            });

            GeoStreamStatistics.IncrementOptimizes();
            return ret;
        }


        /// <summary>
        /// Get a directions object that highlights this route.
        /// </summary>
        /// <param name="rhd">The route highlight data object used to specify conditions and routing options.</param>
        /// <returns>A Directions object of the highlighted route.</returns>
        [JsonRpcMethod("GetRouteHighlightStateless", false)]
        [MaximumExpectedProcessingTime(MaximumProcessingTimeMs)]
        public Directions GetRouteHighlightStateless(RouteHighlightData rhd)
        {
            // When GetRouteData yields no route, an empty Directions is returned and the highlight
            // counter is not incremented.
            Route r = rhd.GetRouteData(Logger, RequestId);

            if (r == null)
                return new Directions();

            Directions ret = RouteHighlightRequest(r);

            GeoStreamStatistics.IncrementRouteHighlights();
            return ret;
        }

        #region Utility
        private Route GetRouteByGuid(string guid)
        {
            // The as cast gives null when the cached object is not a Route, rather than throwing.
            return GetObjectByGuid(guid) as Route;
        }

        /// <summary>
        /// Every directions helper below has this shape: RunPreservingHierarchy around
        /// RunWithCancellation, with DirectionsCalculationTimeout as the limit and the Route call
        /// receiving the token.
        /// </summary>
        private Directions BasicDirectionsRequest(Route r)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetPath(c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        private Directions GetShortDirectionRequest(Route r)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetQuickDirections(c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        private Directions DirectionsRequest(Route r)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetDirections(c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }


        private Directions DirectionsRequest(Route r, UnitSystem units)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetDirections(units, c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        /// <summary>
        /// Variant that passes only a culture string to Route.GetDirections, with the same wrapping
        /// as the other helpers.
        /// </summary>
        private Directions DirectionsRequest(Route r, string culture)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetDirections(culture, c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        private Directions DirectionsRequest(Route r, UnitSystem units, string culture)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetDirections(units, culture, c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        private Directions RouteHighlightRequest(Route r)
        {
            return RouteConfiguration.RunPreservingHierarchy<Directions>(
                r,
                delegate
                {
                    return RunWithCancellation(
                        delegate(CancellationToken c)
                        {
                            return r.GetRouteHighlight(c);
                        },
                        JSONRoute.DirectionsCalculationTimeout);
                });
        }

        /// <summary>
        /// Work that returns Directions and is handed the token that RunWithCancellation may
        /// cancel.
        /// </summary>
        internal delegate Directions CancellableDirectionsFunction(CancellationToken directionsCancelToken);

        /// <summary>
        /// Runs c with a fresh token; with a non-zero limit a watchdog thread cancels the token
        /// after that many milliseconds. For example, with 30000 the token is cancelled 30 seconds
        /// after the watchdog starts if c is still running. How c reacts to cancellation is up to
        /// c.
        /// </summary>
        internal static Directions RunWithCancellation(CancellableDirectionsFunction c, int cancelTimeInMs)
        {
            using (CancellationToken dToken = new CancellationToken())
            {
                // A limit of 0 means no watchdog thread is created and c runs to completion.
                if (cancelTimeInMs == 0)
                    return c(dToken);

                ThreadStart ts = delegate
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(cancelTimeInMs));
                    dToken.Cancel();
                };

                Thread r = new Thread(ts);
                r.Name = "Cancel Route Thread";
                // Background, so a watchdog still sleeping does not keep the process alive;
                // below-normal priority keeps it from competing with request threads.
                r.IsBackground = true;
                r.Priority = ThreadPriority.BelowNormal;
                r.Start();

                // c runs on the calling thread; when it returns the watchdog is aborted so it does
                // not cancel a token that is about to be disposed.
                Directions d = c(dToken);
                r.Abort();
                return d;
            }
        }
        #endregion

        /// <summary>
        /// Parses a comma-separated request string: the first field is a precision, the second a
        /// strategy name, and the rest are latitude and longitude pairs.
        /// </summary>
        public class Parameters
        {
            private string[] values;

            public Parameters(string p)
            {
                // Split on commas only; empty fields are kept, so two commas in a row give an
                // empty value at that position.
                values = p.Split(new char[] { ',' });
            }

            /// <summary>
            /// Reads value as a base-64 number, most significant character first, then divides by
            /// 10 to the precision and subtracts 180. Digits map as '0'-'9' to 0-9, 'A' upward to
            /// 10 upward, 'a' upward to 36 upward, '-' to 62 and '_' to 63. Example: "2s" at
            /// precision 2 gives 2*64+54 = 182, then 1.82, then -178.18.
            /// </summary>
            private double DecodeCoordinate(string value, int precision)
            {
                double result = 0;
                for (int i = 0; i < value.Length; i++)
                {
                    int digit = value[i];
                    if (digit == '_')
                        digit = 63;
                    else if (digit == '-')
                        digit = 62;
                    else if (digit >= 'a')
                        digit -= 61;
                    else if (digit >= 'A')
                        digit -= 55;
                    else if (digit >= '0')
                        digit -= 48;

                    result += digit * Math.Pow(64, value.Length - 1 - i);
                }
                result /= Math.Pow(10, precision);
                result -= 180;
                return result;
            }

            public int Precision
            {
                // Re-parsed on each read; a non-numeric first field throws FormatException.
                get { return int.Parse(values[0]); }
            }

            public RoutingStrategy Strategy
            {
                get
                {
                    // Only the exact upper-case names are accepted, and each read returns a new
                    // strategy object; anything else throws UnexpectedArgumentException.
                    switch (values[1])
                    {
                        case "FASTEST":
                            return new RoutingStrategyFastest();
                        case "SHORTEST":
                            return new RoutingStrategyShortest();
                    }
                    throw new UnexpectedArgumentException("Invalid routing strategy specified.");
                }
            }

            public List<RouteStop> Stops
            {
                get
                {
                    int precision = Precision;
                    List<RouteStop> stops = new List<RouteStop>();
                    // Precision 0 means plain decimal coordinates; any other value means the
                    // encoded form read by DecodeCoordinate.
                    if (precision == 0)
                    {
                        // Pairs start at index 2; the bound of Length - 1 drops a trailing field
                        // with no partner. Example: "0,FASTEST,47.6,-122.3,45.5" yields one stop
                        // at 47.6, -122.3.
                        for (int i = 2; i < values.Length - 1; i += 2)
                        {
                            double lat = double.Parse(values[i]);
                            double lon = double.Parse(values[i + 1]);
                            stops.Add(new RouteStop(lat, lon));
                        }
                    }
                    else
                    {
                        for (int i = 2; i < values.Length - 1; i += 2)
                        {
                            // Both coordinates of a pair are decoded with the same precision and
                            // shifted by the same 180.
                            double lat = DecodeCoordinate(values[i], precision);
                            double lon = DecodeCoordinate(values[i + 1], precision);
                            stops.Add(new RouteStop(lat, lon));
                        }
                    }
                    return stops;
                }
            }
        }
    }
}
