/*
 * Holds route matrices as server-side cached objects addressed by GUID strings over JSON-RPC.
 * RouteMatrix builds one from the initial stops, applies hierarchy settings and stores it in the
 * ASP.NET cache with a one-hour sliding expiration. Every other method fetches the matrix by its
 * key through GetCacheItemByGuid and either forwards the call or sets a property on it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;

using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;
using Support;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class JSONRouteMatrix : JSONHandler
	{
		public JSONRouteMatrix()
			: base()
		{
		}

		[JsonRpcMethod("RouteMatrix")]
		public string RouteMatrix(string guid, object[] initialStops, RoutingStrategy strategy)
		{
			return RouteMatrix(guid, initialStops, strategy, null);
		}

		[JsonRpcMethod("RouteMatrix")]
		public string RouteMatrix(string guid, object[] initialStops, RoutingStrategy strategy, string[] customRoutingAccessKeys)
		{
			// The permission check runs only when a user is set; with no user, creation goes
			// ahead.
			if (user != null && !user.CanRoute()) { throw new PermissionException("create RouteMatrix instances"); }

			// A caller-supplied key must parse as a GUID or the Guid constructor throws; Cache.Add
			// keeps an existing entry under the same key rather than replacing it.
			var newGuid = guid == null
			              	? Guid.NewGuid()
			              	: new Guid(guid);

			var arrayInitialStops = new RouteStop[initialStops.Length];
			// The array copy casts each element, so any initial stop that isn't a RouteStop throws
			// InvalidCastException.
			initialStops.CopyTo(arrayInitialStops, 0);

			var routeMatrix = new CachedObject(arrayInitialStops, strategy, customRoutingAccessKeys);

			RouteConfiguration.ApplyHierarchySettings(routeMatrix);

			Context.Cache.Add(
				newGuid.ToString(),
				routeMatrix,
				null,
				Cache.NoAbsoluteExpiration,
				TimeSpan.FromHours(1),
				CacheItemPriority.NotRemovable,
				null);

			return newGuid.ToString();
		}

		[JsonRpcMethod("RecalculateFull")]
		public void RecalculateFull(string guid)
		{
			GetCacheItemByGuid(guid).RecalculateFull();
		}

		[JsonRpcMethod("AddStop")]
		public int AddStop(string guid, RouteStop newStop)
		{
			return GetCacheItemByGuid(guid).AddStop(newStop);
		}

		[JsonRpcMethod("AddStops")]
		public int[] AddStop(string guid, object[] newStops)
		{
			var rm = GetCacheItemByGuid(guid);
			// Each incoming object is cast to RouteStop, and the returned array comes straight
			// from the matrix's AddStops.
			return rm.AddStops(Array.ConvertAll(newStops, item=>(RouteStop)item));
		}

		[JsonRpcMethod("GetStops")]
		public RouteStop[] GetStops(string guid)
		{
			return GetCacheItemByGuid(guid).Stops;
		}

		[JsonRpcMethod("Times")]
		public double[] Times(string guid, int stopNumber, int maxStops, LinkCost maxCost)
		{
			return GetCacheItemByGuid(guid).Times(stopNumber, maxStops, maxCost);
		}

		[JsonRpcMethod("Distances")]
		public double[] Distances(string guid, int stopNumber, int maxStops, LinkCost maxCost)
		{
			return GetCacheItemByGuid(guid).Distances(stopNumber, maxStops, maxCost);
		}

		[JsonRpcMethod("SetStrategy")]
		public void SetStrategy(string guid, RoutingStrategy strategy)
		{
			GetCacheItemByGuid(guid).Strategy = strategy;
		}

		[JsonRpcMethod("SetVehicleSpec")]
		public void SetVehicleSpec(string guid, VehicleSpec spec)
		{
			GetCacheItemByGuid(guid).VehicleSpec = spec;
		}

		[JsonRpcMethod("SetObeyConstraints")]
		public void SetVehicleSpec(string guid, bool obeyConstraints)
		{
			GetCacheItemByGuid(guid).ObeyConstraints = obeyConstraints;
		}

		[JsonRpcMethod("SetCurrentTime")]
		public void SetCurrentTime(string guid, string currentTimeStr)
		{
			// Parsing with the invariant culture keeps the accepted text format independent of the
			// server's locale.
			var currentTime = DateTime.Parse(currentTimeStr, System.Globalization.CultureInfo.InvariantCulture);
			GetCacheItemByGuid(guid).CurrentTime = currentTime;
		}
	}
}
