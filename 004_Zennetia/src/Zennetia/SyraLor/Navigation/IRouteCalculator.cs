/*
 * Core route calculator contract. It holds the current directions, vehicle spec and message
 * bundle, accepts position updates, and recalculates a route between two stops from a strategy and
 * route progress, returning a bool.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Navigation
{
    public interface IRouteCalculator : IDisposable
    {
        Directions Directions { get; }
        VehicleSpec VehicleSpec { get; set; }
        MessagesBundle MessagesBundle { get; set; }
        void UpdatePosition(Position pos);
        bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress);
    }
}
