/*
 * Exposes reachable-area calculations over JSON-RPC as server-side objects addressed by a GUID
 * string. WithinTimeSpan or WithinDistance computes an area, stores it in the ASP.NET cache with a
 * one-hour sliding expiration, and returns the key. The Compute methods look the area up by that
 * key and build fences from it, and Destroy drops the entry before it expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Routing.ReachableArea;
using Zennetia.SyraLor.GeoFence;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class JSONReachableArea : JSONHandler
	{
		public JSONReachableArea()
			: base()
		{

		}

		[JsonRpcMethod("WithinTimeSpan")]
		public string WithinTimeSpan(LatLon start, double maxTime, RoutingStrategy strategy)
		{
			var guid = Guid.NewGuid();

			// maxTime is taken as seconds, so 900 gives a 15-minute span.
			var ra = ReachableArea.WithinTimeSpan(start, TimeSpan.FromSeconds(maxTime), strategy);

			Context.Cache.Add(
				guid.ToString(),
				ra,
				null,
				Cache.NoAbsoluteExpiration,
				TimeSpan.FromHours(1),
				CacheItemPriority.NotRemovable,
				null);

			return guid.ToString();
		}

		[JsonRpcMethod("WithinDistance")]
		public string WithinDistance(LatLon start, double maxDistance, DistanceUnit unit, RoutingStrategy strategy)
		{
			var guid = Guid.NewGuid();

			var ra = ReachableArea.WithinDistance(start, maxDistance, unit, strategy);

			Context.Cache.Add(
				guid.ToString(),
				ra,
				null,
				Cache.NoAbsoluteExpiration,
				TimeSpan.FromHours(1),
				CacheItemPriority.NotRemovable,
				null);

			return guid.ToString();
		}

		private ReachableArea GetArea(string guid)
		{
			// The as cast gives null when the cached entry is not a ReachableArea, and the calling
			// Compute method then fails on that null.
			return GetObjectByGuid(guid) as ReachableArea;
		}

		[JsonRpcMethod("Destroy")]
		public void Destroy(string guid)
		{
			Context.Cache.Remove(guid.ToString());
		}

		[JsonRpcMethod("ComputeConvexPolygon")]
		public PolygonFence ComputeConvexPolygon(string guid)
		{
			return GetArea(guid).ComputeConvexPolygon();
		}

		[JsonRpcMethod("ComputeConcavePolygon")]
		public PolygonFence ComputeConcavePolygon(string guid)
		{
			return GetArea(guid).ComputeConcavePolygon();
		}

		[JsonRpcMethod("ComputeStreetLinks")]
		public StreetLinkFence[] ComputeStreetLinks(string guid)
		{
			return System.Array.ConvertAll(GetArea(guid).ComputeStreetLinks().ToArray(), fence => (StreetLinkFence)fence);
		}
	}
}
