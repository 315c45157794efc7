using Support;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// A route matrix the server keeps in its cache between JSON-RPC calls (RouteMatrix.json),
	/// found again by the guid the client was given. It is calculated in memory only.
	/// </summary>
	internal class CachedObject : LocalRouteMatrix
	{
		internal CachedObject(RouteStop[] stops, RoutingStrategy strategy, string[] customRoutingAccessKeys)
			: base(stops, strategy, CacheMode.None, string.Empty, null, customRoutingAccessKeys ?? new string[0])
		{
		}
	}
}
