using System;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Navigation;
namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  ///  IRoute contains the basic Route interface.
  /// </summary>
  public interface IRoute : IMapRenderer, IMapMouseHandler, IDisposable
  {
    /// <summary>
    /// Adds a stop to the route. Invalidates calculated state.
    /// </summary>
    /// <param name="stop"></param>
    void AddStop(RouteStop stop);
    /// <summary>
    /// Adds a stop to the route at the specified index. Invalidates calculated state.
    /// </summary>
    /// <param name="stop"></param>
    /// <param name="at"></param>
    void AddStop(RouteStop stop, int at);
    /// <summary>
    /// Adds one or many stops to the route. Invalidates calculated state.
    /// </summary>
    /// <param name="stops"></param>
    void AddStops(params RouteStop[] stops);
    /// <summary>
    ///  Calculates the point to point route metric cost in metres using a box.
    /// </summary>
    void Calculate();
    /// <summary>
    /// Calculates the point to point route metric cost in metres using a box.
    /// </summary>
    /// <param name="cancelToken"></param>
    void Calculate(CancellationToken cancelToken);
    /// <summary>
    /// Calculates point to point route metric cost in metres using a box.
    /// </summary>
    /// <param name="units"></param>
    void Calculate(UnitSystem units);
    /// <summary>
    /// Calculates the point to point route metric cost in metres using a box.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="cancelToken"></param>
    void Calculate(UnitSystem units, CancellationToken cancelToken);
    /// <summary>
    /// Calculates the point to point route metric cost in metres using a box asynchronously.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="handler">Handler for each part of the directions output. May be null.</param>
    void Calculate(UnitSystem units, IAsyncDirectionsHandler handler);
    /// <summary>
    /// Calculates the point to point route metric cost in metres using a box asynchronously.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="handler">Handler for each part of the directions output. May be null.</param>
    /// <param name="cancelToken">Token to cancel the request.</param>
    void Calculate(UnitSystem units, IAsyncDirectionsHandler handler, CancellationToken cancelToken);
    /// <summary>
    ///  Calculates a full cost matrix between all stops.
    /// </summary>
    double[][] CalculateCostMatrix();
    /// <summary>
    /// Calculates a full cost matrix between all stops.
    /// </summary>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    double[][] CalculateCostMatrix(CancellationToken cancelToken);
    /// <summary>
    /// Whether the route is in a calculated state.
    /// </summary>
    bool Calculated { get; }
    /// <summary>
    ///  Removes all stops, clears start and end.
    /// </summary>
    void Clear();
    /// <summary>
    ///  Clears just the stops; preserves start and end.
    /// </summary>
    void ClearStops();
    /// <summary>
    /// Deletes a stop from the route. Invalidates calculated state.
    /// </summary>
    /// <param name="aStop"></param>
    void DeleteStop(RouteStop aStop);
    /// <summary>
    /// On get returns the end of the route, on set sets it.
    /// </summary>
    RouteStop End { get; set; }
    /// <summary>
    ///  Forces the Route to recalculate the route next time it is requested. Mostly useful for debugging.
    /// </summary>
    void ForceRecalculate();
    /// <summary>
    /// Gets or sets whether the route network is persisted.
    /// </summary>
    bool PersistNetwork { get; set; }
    /// <summary>
    ///  Gets the specified direction between two points using the currently selected strategy.
    /// </summary>
    /// <returns></returns>
    Directions GetDirections();
    /// <summary>
    /// Gets the specified direction between two points using the currently selected strategy.
    /// </summary>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    Directions GetDirections(CancellationToken cancelToken);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units, CancellationToken cancelToken);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units, string culture);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="culture"></param>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units, string culture, CancellationToken cancelToken);
    /// <summary>
    /// Gets the specified direction between two points using the currently selected strategy.
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    Directions GetDirections(string culture);
    /// <summary>
    /// Gets the specified direction between two points using the currently selected strategy.
    /// </summary>
    /// <param name="culture"></param>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    Directions GetDirections(string culture, CancellationToken cancelToken);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy. Directions are generated asynchronously.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="culture"></param>
    /// <param name="handler">Handler for each part of the directions output.</param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units, string culture, IAsyncDirectionsHandler handler);
    /// <summary>
    /// Gets the specified direction between two points using the specified strategy. Directions are generated asynchronously.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="culture"></param>
    /// <param name="handler">Handler for each part of the directions output.</param>
    /// <param name="cancelToken">Token to cancel the directions generation.</param>
    /// <returns></returns>
    Directions GetDirections(UnitSystem units, string culture, IAsyncDirectionsHandler handler, CancellationToken cancelToken);
    /// <summary>
    /// Gets the stop at the given numeric offset.
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    RouteStop GetStop(int number);
    /// <summary>
    /// Optimize the route ordering for the current stops.
    /// </summary>
    void OptimizeStops();
    /// <summary>
    /// Optimize the route ordering for the current stops.
    /// </summary>
    /// <param name="startTime"></param>
    /// <returns></returns>
    OptimizeResult OptimizeStops(DateTime startTime);
    /// <summary>
    /// On get returns the start of the route, on set sets it.
    /// </summary>
    RouteStop Start { get; set; }
    /// <summary>
    /// On get/set the current time you are likely to encounter such as departure time or arrival time.
    /// Used to solve for when constraints are relevant.
    /// </summary>
    DateTime CurrentTime { get; set; }
    /// <summary>
    /// On get, returns the current number of stops, the number of stops cannot be changed (until the route is recreated).
    /// </summary>
    int StopCount { get; }
    /// <summary>
    /// Strategy used to route.
    /// </summary>
    RoutingStrategy Strategy { get; set; }
    /// <summary>
    /// Gets the time and distance for the route, taking into account VehicleSpec and Strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="maxCost"></param>
    /// <param name="distance"></param>
    /// <param name="time"></param>
    void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost);
    /// <summary>
    /// Gets the time and distance for the route, taking into account VehicleSpec and Strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="maxCost"></param>
    /// <param name="distance"></param>
    /// <param name="time"></param>
    /// <param name="cancelToken"></param>
    void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, LinkCost maxCost, CancellationToken cancelToken);
    /// <summary>
    /// Gets the time and distance for the route, taking into account VehicleSpec and Strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="distance"></param>
    /// <param name="time"></param>
    void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time);
    /// <summary>
    /// Gets the time and distance for the route, taking into account VehicleSpec and Strategy.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="distance"></param>
    /// <param name="time"></param>
    /// <param name="cancelToken"></param>
    void GetTimeAndDistance(DistanceUnit units, out double distance, out TimeSpan time, CancellationToken cancelToken);
    /// <summary>
    /// Vehicle specification to use when routeing.
    /// </summary>
    VehicleSpec VehicleSpec { get; set; }
    /// <summary>
    /// Gets quick directions between the stops using the current vehicle spec.
    /// </summary>
    /// <returns>Directions</returns>
    Directions GetQuickDirections();
    /// <summary>
    /// Gets quick directions between the stops using the current vehicle spec.
    /// </summary>
    /// <param name="cancelToken">Cancellation token. <see cref="Zennetia.SyraLor.Concurrency.CancellationToken"/></param>
    /// <returns>Directions</returns>
    Directions GetQuickDirections(CancellationToken cancelToken);
    /// <summary>
    /// Gets path for this route.
    /// </summary>
    /// <returns>Directions describing the path for this route.</returns>
    Directions GetPath();
    /// <summary>
    /// Gets the path for this route.
    /// </summary>
    /// <param name="cancelToken">Used for allowing the request to be cancelled.</param>
    /// <returns>Path for this route.</returns>
    Directions GetPath(CancellationToken cancelToken);
    /// <summary>
    /// Gets directions describing the route highlight.
    /// </summary>
    /// <returns>Directions describing the route highlight.</returns>
    Directions GetRouteHighlight();
    /// <summary>
    /// Gets directions describing the route highlight.
    /// </summary>
    /// <param name="cancelToken">Used for allowing the request to be cancelled.</param>
    /// <returns>Directions describing the route highlight.</returns>
    Directions GetRouteHighlight(CancellationToken cancelToken);
    /// <summary>
    /// Gets directions describing the route highlight.
    /// </summary>
    /// <param name="dataUrl">Base url for getting the route highlight data from.</param>
    /// <returns>Directions describing the route highlight.</returns>
    Directions GetRouteHighlight(string dataUrl);
    /// <summary>
    /// Gets directions describing the route highlight.
    /// </summary>
    /// <param name="cancelToken">Used for allowing the request to be cancelled.</param>
    /// <param name="dataUrl">Base url for getting the route highlight data from.</param>
    /// <returns>Directions describing the route highlight.</returns>
    Directions GetRouteHighlight(string dataUrl, CancellationToken cancelToken);
    /// <summary>
    /// Create a route constraint for a route to follow
    /// </summary>
    /// <param name="fromLink">The link to start the constraint from. WARNING: This is not actually checked to ensure it is a valid link and could cause map crash if the link is bad</param>
    /// <param name="linkids">The links the contraint must follow</param>
    /// <param name="length">Number of links</param>
    /// <param name="startLoc">The start location of the from link </param>
    /// <param name="firstInterLoc">The start location of the first link in the calculation</param>
    /// <param name="endLoc">The location where the link will end up after traversing linkids.
    /// If the next constraint was to continue from this link it will need to continue from this location.</param>
    void CreateConstraint(ulong fromLink, ulong[] linkids, int length, LatLon startLoc, LatLon firstInterLoc, LatLon endLoc);
  }
}
