using System;
using Support;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Internal.Routing.ContractionHierarchy
{
    /// <summary>
    /// Directions of a route worked out by the contraction-hierarchy server: the path between the
    /// route's start and end is asked for (PointToPointPathsRequest) and each path returned becomes
    /// one leg, a link along its points with the time and distance the server gave. No path gives
    /// directions without points.
    /// </summary>
    internal class CHDirections : Directions
    {
        internal CHDirections(LocalRoute route, string host, int port)
        {
            var stops = new[] { route.Start.Location, route.End.Location };
            RoutePath[] paths = new RoutePath[0];
            var request = new PointToPointPathsRequest(stops, route.Strategy, route.VehicleSpec, found => paths = found, null);
            new CalculationDispatcher(host, port).Execute(request);

            for (int leg = 0; leg < paths.Length; leg++)
            {
                RoutePath path = paths[leg];
                if (path == null || path.Points == null || path.Points.Length == 0)
                {
                    continue;
                }
                CostProfile cost = path.Cost ?? new CostProfile();
                IntersectionAppearance from = Appearance(path.Points[0], null, LinkCost.Free);
                IntersectionAppearance to = Appearance(path.Points[path.Points.Length - 1], from,
                    new LinkCost(0, (uint)cost.DistanceMeters, (uint)(cost.TimeSeconds * 100)));
                var link = new Intersection.Link();
                link.flags = new RouteFlag();
                var address = new AddressEx(-1, new string[0], string.Empty, string.Empty, string.Empty, default(Country));
                if (m_Current == null)
                {
                    AddWaypoint(route.Start, address, from, to);
                    StartAppearance = from;
                }
                AddLink(path.Points, address, from, to, link);
                FinalAppearance = to;
                UpdateTimesAndDistances(leg, TimeSpan.FromSeconds(cost.TimeSeconds), cost.DistanceMeters, DistanceUnit.METERS);
            }
        }

        private static IntersectionAppearance Appearance(LatLon location, IntersectionAppearance from, LinkCost cost)
        {
            var appearance = new IntersectionAppearance();
            appearance.intersection = new StopIntersection();
            appearance.intersection.Location = location;
            appearance.route = from;
            appearance.Cost = cost;
            return appearance;
        }
    }
}
