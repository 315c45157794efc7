/*
 * Contract for a route calculator that wraps a native handle and holds route state, including
 * stops, strategy, vehicle, directions, progress and remembered illegal U-turns. Its members fall
 * into three groups: state properties, calculation calls that mostly take a CancellationToken, and
 * lookups of intersections, constraint links, costs and addresses. Because it extends IDisposable,
 * whoever holds an instance should dispose it.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Routing;
using RouteCalcInfo = Zennetia.SyraLor.Internal.Routing.RouteCalcInfo;
using TimeZone = Zennetia.SyraLor.TimeZone;

namespace Support
{
    interface IRouteCalculator2 : IDisposable
    {
        /// <summary>
        /// Handle can be set, while NativeHandle is read-only; the interface does not tie either
        /// one to the other.
        /// </summary>
        IntPtr Handle { get; set; }

        IntPtr NativeHandle { get; }

        RoutingStrategy Strategy { get; set; }

        FullStop[] FullStops { get; set; }

        List<RoutePath2> RememberedIllegalUTurns { get; set; }

        Dictionary<IntersectionAppearance, IntersectionDescription> InterDescs { get; set; }

        LinkedList<VirtualIntersection2> Virtuals { get; set; }

        bool GotDirections { get; set; }

        double ProgressOffset { get; set; }

        double Distance { get; set; }

        bool IsRerouting { get; set; }

        bool IsComplete { get; set; }

        IntersectionAppearance CurrentAppearance { get; set; }

        VehicleSpec Vehicle { get; set; }

        RouteProgress Progress { get; set; }

        Directions Directions { get; set; }

        DateTime StartTime { get; set; }

        /// <summary>
        /// ApiKey has no getter, so callers cannot read the key back through this interface.
        /// </summary>
        string ApiKey { set; }

        void Reset();

        void Initialize(FullStop[] originalRoute);

        IntersectionAppearance FindAppearance(IntPtr linkFlags);

        void ResolveUTurn(IntersectionAppearance exitArrow, IntersectionAppearance cormingArrow, CancellationToken cancelToken);

        void ApplyReset(RouteResetType interactive);

        Intersection NearestIntersection(LatLon point);

        /// <summary>
        /// IsIllegalUTurn and AddIllegalUTurn take the same path and links pair, so a check and a
        /// later add can share one set of arguments.
        /// </summary>
        bool IsIllegalUTurn(RoutePath2 path, ConstraintLinks[] links);

        void AddIllegalUTurn(RoutePath2 path, ConstraintLinks[] links);

        Intersection FindIntersection(IntPtr inter);

        Intersection FindIntersection(LatLon point);

        IntPtr GetNextIntersection(IntPtr linkFlags);

        ulong GetCalcId();

        /// <summary>
        /// CancellationToken resolves through the imported Zennetia namespaces, since
        /// System.Threading is not imported.
        /// </summary>
        void CalculateRoute(FullStop[] points, RoutingStrategy type, bool detailed, int NumSegments, int NumSpecial, CancellationToken cancelToken);

        /// <summary>
        /// Unlike CalculateRoute, this call also takes an original start stop, a position
        /// PosInFullStop, explicit cost values and an evalLinkCost switch.
        /// </summary>
        void CalculateRouteVia(FullStop[] points, FullStop originalStart, int PosInFullStop, RoutingStrategy type, bool detailed, int numSpecial, LinkCost costValues, bool evalLinkCost, CancellationToken cancelToken);

        void ClearRoute();

        void AddStop(RouteStop newStart, CancellationToken cancelToken);

        void RemoveStops(FullStop[] points, bool detailed, CancellationToken cancelToken);

        void Recalculate();

        void SetStartPoint(LatLon point);

        int CountLinks(BoundingBox bounds, string filter, bool firstOption, bool secondOption);

        void OptimizeRoute(FullStop[] points, bool option, RouteTypes routeType, CancellationToken cancelToken);

        void Abort(CancellationToken cancelToken);

        void SetLanguage(string language, bool apply);

        /// <summary>
        /// TimeZone is aliased to the Zennetia.SyraLor type, because System is also imported and has
        /// its own TimeZone.
        /// </summary>
        List<ConstraintLinks> FindConstraintLinks(LatLon pos, uint AngleSymbols, TimeZone tz, bool useTraffic);

        /// <summary>
        /// Besides the returned cost, ComputeCost reports an estimated traffic time and two
        /// intersection arrows through out parameters, so every caller must supply variables for
        /// all three.
        /// </summary>
        double ComputeCost(Directions dirs, RoutingStrategy type, int NumSegments, int NumSpecial, TimeSpan calctime, RouteTypes routeType, LinkCost CostVals, out TimeSpan estTrafficTime, out IntersectionAppearance firstArrow, out IntersectionAppearance CormingArrow, bool keepOldApproachArrow, CancellationToken cancelToken);

        RouteCalcInfo GetCalcInfo();

        /// <summary>
        /// This overload has no useTraffic argument; which traffic setting it uses is left to the
        /// implementation.
        /// </summary>
        List<ConstraintLinks> FindConstraintLinks(LatLon pos, uint AngleSymbols, TimeZone tz);

        /// <summary>
        /// Both address and edge are passed by ref, so the implementation writes its results
        /// straight into the caller's structs.
        /// </summary>
        void FillAddress(LatLon pos, ref GBMarshalHelper.gb_address address, ref GBMarshalHelper.GbEdgeInfo edge);
    }
}
