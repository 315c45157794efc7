/*
 * Declares the route matrix contracts. IRouteMatrixAPI answers distance and time queries between
 * locations, addressed either by LatLon or by ushort slot, with optional flags that say whether a
 * value was estimated. GetSlot and GetLocation convert between the two forms of address. Streaming
 * matrices raise an event for each computed row and events around the whole calculation, and they
 * can be cancelled. The enums give matrix state, matrix kind and XML route output flags.
 */
using System;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    public interface ICancellable
    {
        void Cancel();
    }

    public interface IRouteMatrixAPI
    {
        double AddStatusPercentage { get; }
        bool AreSlotNumbersConstant { get; }
        bool AvoidResidentialStreets { get; }
        bool Contains(LatLon location);
        object Context { get; set; }
        LatLon[] GetAllLocations();
        /// <summary>
        /// Slots are ushort values, so a matrix can address at most 65,536 locations, and Size,
        /// also a ushort, caps the count it can report at 65,535.
        /// </summary>
        uint GetDistance(LatLon from, LatLon to);
        uint GetDistance(LatLon from, LatLon to, out bool estimated);
        uint GetDistance(ushort from, ushort to);
        uint GetDistance(ushort from, ushort to, out bool estimated);
        LatLon[] GetFlatOrderedLocations();
        LatLon GetLocation(ushort slot);
        LatLon[][] GetOrderedLocations();
        ushort GetSlot(LatLon location);
        float GetTime(LatLon from, LatLon to);
        float GetTime(LatLon from, LatLon to, out bool estimated);
        float GetTime(ushort from, ushort to);
        float GetTime(ushort from, ushort to, out bool estimated);
        void Initialize();
        /// <summary>
        /// Nullable, so a matrix may have no identifier at all.
        /// </summary>
        Guid? MatrixIdentifier { get; set; }
        int NumThreads { get; set; }
        ushort Size { get; }
    }

    public interface IRowCalculator
    {
        event EventHandler<RowCalculatedEventArgs> RowCalculated;
    }

    public interface IStreamingMatrix : IRowCalculator, ICancellable
    {
        event EventHandler<MatrixEventArgs> MatrixCalculated;
        event EventHandler<MatrixEventArgs> MatrixCalculating;
    }

    public delegate void MatrixCalculatedHandler(object sender, MatrixEventArgs args);

    public delegate void MatrixCalculatingHandler(object sender, MatrixEventArgs args);

    public enum RouteMatrixState
    {
        Ready = 1,
        Busy = 2,
    }

    public enum RouteMatrixType
    {
        NoMatrix = 0,
        FileMatrix = 1,
        ContractionHierarchyMatrix = 2,
        MultiThreadMatrix = 3,
    }

    public delegate void RowCalculatedHandler(object sender, RowCalculatedEventArgs args);

    /// <summary>
    /// Everything is 2 | 4 | 16 | 64 = 86, which leaves out the two failure-message bits, 8 and 32;
    /// request those explicitly.
    /// </summary>
    [Flags]
    public enum XMLRouteFlags
    {
        Movements = 2,
        Violations = 4,
        DirectionsFailureMessage = 8,
        Points = 16,
        PointsFailureMessage = 32,
        Length = 64,
        Everything = Movements | Violations | Points | Length,
    }
}
