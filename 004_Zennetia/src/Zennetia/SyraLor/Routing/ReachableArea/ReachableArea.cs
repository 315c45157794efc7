/*
 * Computes the area reachable from a start point within a time or distance budget, using native
 * routing. The static factories encode the limit into a LinkCost and call the private constructor.
 * The constructor checks the licence, gives the calculator one stop and has native code compute
 * the network on the calculator's handle. Polygons and street links are then derived through that
 * same handle, so they are meant to be requested before Dispose clears the calculator.
 */
namespace Zennetia.SyraLor.Routing.ReachableArea
{
    using Support;
    using System;
    using System.Collections.Generic;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.GeoFence;

    public partial class ReachableArea : IDisposable
    {
        private LinkCost linkCost;
        private PolygonFence convexPolygon;
        private PolygonFence concavePolygon;
        private bool disposed;
        private IRouteCalculator2 calculator = new TimeConverter();

        private unsafe ReachableArea(LatLon start, LinkCost cost, RoutingStrategy strategy)
        {
            Zennetia.SyraLor.Internal.SyraLorLicense.CheckCanUseReachableAreas();
            this.linkCost = cost;
            this.calculator.Strategy = strategy;
            this.calculator.FullStops = new FullStop[] { new FullStop(new RouteStop(start)) };
            // The stop is copied into a local so that its address can be passed. The pointer is
            // valid only for the ComputeNetwork call.
            RouteStopFullUnmanaged nativeStop = this.calculator.FullStops[0].NativeStop;
            ReachableAreaNative.ComputeNetwork(this.calculator.Handle, &nativeStop, cost, this.calculator.Strategy.UnmanagedStrategy);
        }

        public PolygonFence ComputeConvexPolygon()
        {
            return this.ComputeConvexPolygon(null);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The calculator is released only on an explicit Dispose. The finalizer path just
            // marks the object disposed, and a second call does nothing.
            if (!this.disposed && (disposing && (this.calculator != null)))
            {
                this.calculator.Dispose();
                this.calculator = null;
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ReachableArea()
        {
            this.Dispose(false);
        }

        public unsafe PolygonFence ComputeConvexPolygon(ReachableAreaProgress progress)
        {
            // The first result is cached, and later calls return it without recomputing or
            // reporting to a new progress callback. A null result is not cached, so the next call
            // computes again.
            return (this.convexPolygon ?? (this.convexPolygon = this.ComputePolygon(new PolygonComputation(ReachableAreaNative.ComputeConvexPolygon), progress)));
        }

        public PolygonFence ComputeConcavePolygon()
        {
            return this.ComputeConcavePolygon(null);
        }

        public unsafe PolygonFence ComputeConcavePolygon(ReachableAreaProgress progress)
        {
            return (this.concavePolygon ?? (this.concavePolygon = this.ComputePolygon(new PolygonComputation(ReachableAreaNative.ComputeConcavePolygon), progress)));
        }

        public static ReachableArea WithinTimeSpan(LatLon start, TimeSpan maxTime, RoutingStrategy strategy)
        {
            // The time limit goes into the third slot in hundredths of a second, with fractions
            // truncated first: 90.7 s becomes 90 and then 9000. The other two slots stay at
            // uint.MaxValue.
            return new ReachableArea(start, new LinkCost(uint.MaxValue, uint.MaxValue, ((uint) maxTime.TotalSeconds) * 100), strategy);
        }

        public static ReachableArea WithinDistance(LatLon start, double maxDistance, DistanceUnit unit, RoutingStrategy strategy)
        {
            // Distance is converted to meters and truncated into the second slot, so a limit that
            // converts to 2500.9 meters is stored as 2500.
            return new ReachableArea(start, new LinkCost(uint.MaxValue, (uint) MathUtil.ConvertUnits(maxDistance, unit, DistanceUnit.METERS), uint.MaxValue), strategy);
        }

        public GeoFenceCollection ComputeStreetLinks()
        {
            return this.ComputeStreetLinks(null);
        }

        public GeoFenceCollection ComputeStreetLinks(ReachableAreaProgress progress)
        {
            GeoFenceCollection fences = new GeoFenceCollection();
            foreach (StreetLinkFence fence in this.EnumerateStreetLinks(progress))
            {
                fences.Add(fence);
            }
            // 100 is reported only after the whole enumeration has finished, and only when a
            // callback was given.
            if (progress != null)
            {
                progress(100);
            }
            return fences;
        }

        /// <summary>
        /// The method runs lazily: the native iterator is created on the first MoveNext. The
        /// finally block deletes it when enumeration ends or when the enumerator is disposed early,
        /// as foreach does.
        /// </summary>
        internal IEnumerable<StreetLinkFence> EnumerateStreetLinks(ReachableAreaProgress progress)
        {
            FeatureInfo featureInfo;
            uint linkCostA;
            int segmentCount;
            IntPtr streetLinkHandle;
            uint linkCostB;
            RectangleProgressRelay rectangleRelay = new RectangleProgressRelay();
            rectangleRelay.progress = progress;
            IntPtr iterator = IntPtr.Zero;
            try
            {
                IntPtr routingHandle = this.calculator.Handle;
                LinkCost cost = this.linkCost;
                ValueChangedCallback progressCallback = new ValueChangedCallback(rectangleRelay.Report);
                iterator = ReachableAreaNative.CreateStreetLinkIterator(routingHandle, cost, progressCallback);
                // Stops when Next returns 0 or once this object is disposed, so disposing
                // mid-enumeration ends the sequence after the current item.
                while (!this.disposed && (ReachableAreaNative.StreetLinkIteratorNext(iterator, out featureInfo, out linkCostA, out segmentCount, out streetLinkHandle, out linkCostB) != 0))
                {
                    yield return new StreetLinkFence(featureInfo, linkCostA, segmentCount, streetLinkHandle, linkCostB);
                }
            }
            finally
            {
                if (iterator != IntPtr.Zero)
                {
                    ReachableAreaNative.DeleteStreetLinkIterator(iterator);
                }
            }
        }

        private sealed class NearestProgressRelay
        {
            public ReachableAreaProgress progress;

            public NearestProgressRelay()
            {
            }

            /// <summary>
            /// Forwards native progress values to the user callback and drops them when none was
            /// given, so a null progress is allowed.
            /// </summary>
            public void Report(int value)
            {
                if (this.progress != null)
                {
                    this.progress(value);
                }
            }
        }

        private sealed class RectangleProgressRelay
        {
            public ReachableAreaProgress progress;

            public RectangleProgressRelay()
            {
            }

            public void Report(int value)
            {
                if (this.progress != null)
                {
                    this.progress(value);
                }
            }
        }

        private unsafe delegate void PolygonComputation(IntPtr routing, LinkCost cost, ValueChangedCallback progress, ref LatLon* hull, out uint hullSize);
    }
}
