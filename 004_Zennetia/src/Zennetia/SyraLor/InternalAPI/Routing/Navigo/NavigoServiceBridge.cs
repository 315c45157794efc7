/*
 * Wraps a truck route request for the given stops in one call that returns Directions.
 */
using System;
using Support;

using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.InternalAPI.Routing.Navigo
{
    public class NavigoServiceBridge
    {
        public static Directions GetDirections(Uri uri, string configID, string password, params RouteStop[] stops)
        {

            var req = new DirectionsRequest(uri);

            Directions value = new Directions();
            // The callback replaces value; if it has not run by the time Request returns, the
            // empty Directions created above is returned.
            req.Request(new TruckRouteRequest(stops, configID, password, v => value = v));

            return value;
        }
    }
}
