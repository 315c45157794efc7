/*
 * Route calculator that also offers a readiness check and an asynchronous recalculation method
 * returning a bool.
 */
using System;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Navigation
{
    public interface IAsyncRouteCalculator : IRouteCalculator, IDisposable
    {
        bool IsReady { get; }
        bool RecalculateRouteAsync(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress);
    }
}
