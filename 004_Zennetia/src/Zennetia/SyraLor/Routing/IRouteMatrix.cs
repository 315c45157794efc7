/*
 * Contract for a disposable stop matrix. Stops are added singly or in batches, and distance and
 * time rows are read per stop number, limited by a stop count and a cost.
 */
using System;

namespace Zennetia.SyraLor.Routing
{
  public interface IRouteMatrix : IDisposable
  {
    int AddStop(RouteStop newStop);
    int[] AddStops(RouteStop[] newStops);
    double[] Distances(int stopNumber, int maxStops, LinkCost maxCost);
    void RecalculateFull();
    RouteStop[] Stops { get; }
    double[] Times(int stopNumber, int maxStops, LinkCost maxCost);
    /// <summary>
    /// Strategy, ObeyConstraints and CurrentTime have setters only, so callers must keep their own
    /// copies to read them back.
    /// </summary>
    RoutingStrategy Strategy { set; }
    VehicleSpec VehicleSpec { get; set; }
    bool ObeyConstraints { set; }
    DateTime CurrentTime { set; }
  }
}
