/*
 * Wraps a managed route stop so it can be exchanged with native routing code as a
 * RouteStopFullUnmanaged struct. Reading NativeStop packs the stop's fields into a fresh struct
 * and marshals its approach and departure paths into unmanaged memory, recording every pointer in
 * a shared list. Assigning NativeStop copies cost, distance and time arrays out of a struct and
 * writes location, heading, timing, speed and the direct-to-next flag back onto the stop. The
 * recorded memory stays allocated until Dispose or the finalizer frees it, so a struct read
 * earlier must not be used after disposal.
 */
namespace Support {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Internal;
    using Zennetia.SyraLor.Routing;
    
    
    internal class FullStop : System.IDisposable {
        
        public Zennetia.SyraLor.RouteStop Stop;

        // Read under these names by LocalRoute and Intersection.
        internal Zennetia.SyraLor.RouteStop stop { get { return this.Stop; } }
        internal Zennetia.SyraLor.RouteStop StopData { get { return this.Stop; } }
        internal double[] travelCosts { get { return this.Costs; } }
        internal double[] travelTimes { get { return this.Times; } }
        
        public double[] Costs;
        
        public double[] Distances;
        
        public double[] Times;
        
        private bool disposed = false;
        
        /// <summary>
        /// Holds the unmanaged blocks handed out by MakeUnmanaged; each read of NativeStop appends
        /// more, and none are freed before disposal.
        /// </summary>
        private System.Collections.Generic.List<System.IntPtr> allocations = new System.Collections.Generic.List<System.IntPtr>();
        
        public FullStop(Zennetia.SyraLor.RouteStop stop) {
            this.Stop = stop;
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        ~FullStop() {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Frees the unmanaged blocks on both the Dispose and the finalizer path, because the
        /// garbage collector does not reclaim them; the disposed flag makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (this.disposed) {
                return;
            }
            if ((this.allocations != null)) {
                for (int i=0; (i < this.allocations.Count); i = (i + 1)) {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(this.allocations[i]);
                }
                this.allocations = null;
            }
            this.disposed = true;
        }
        
        internal Zennetia.SyraLor.Routing.RouteStopFullUnmanaged NativeStop {
            get {
                Zennetia.SyraLor.Routing.RouteStopFullUnmanaged native = default(Zennetia.SyraLor.Routing.RouteStopFullUnmanaged);
                // Flags cross as integers: 1 when the stop is a Waypoint, otherwise 0.
                native.IsWaypoint = ((this.Stop is Waypoint) ? 1 : 0);
                native.Location = this.Stop.Location;
                native.Heading = this.Stop.Heading;
                native.TimeSincePreviousStop = this.Stop.TimeSincePreviousStop;
                native.Speed = this.Stop.Speed;
                // DirectToNext and NumCosts start at zero here; the setter reads them from
                // whatever struct it is given.
                native.DirectToNext = 0;
                native.NumCosts = 0;
                if ((this.Stop.Approaches != null)) {
                    native.NumApproaches = ((uint)(this.Stop.Approaches.Count));
                    native.Approaches = Zennetia.SyraLor.InternalAPI.Routing.AccessPath.AccessPath.MakeUnmanaged(this.Stop, this.Stop.Approaches, this.allocations);
                }
                if ((this.Stop.Departures != null)) {
                    native.NumDepartures = ((uint)(this.Stop.Departures.Count));
                    native.Departures = Zennetia.SyraLor.InternalAPI.Routing.AccessPath.AccessPath.MakeUnmanaged(this.Stop, this.Stop.Departures, this.allocations);
                }
                return native;
            }
            // Each array gets NumCosts elements, and a zero pointer leaves the matching array
            // unchanged; e.g. a non-zero Costs with NumCosts 3 copies three doubles into a new
            // Costs array. Times is allocated and copied whenever Distances is non-zero, so both
            // pointers must then cover NumCosts doubles.
            set {
                if ((value.Costs != System.IntPtr.Zero)) {
                    this.Costs = new double[value.NumCosts];
                    System.Runtime.InteropServices.Marshal.Copy(value.Costs, this.Costs, 0, value.NumCosts);
                }
                if ((value.Distances != System.IntPtr.Zero)) {
                    this.Distances = new double[value.NumCosts];
                    this.Times = new double[value.NumCosts];
                    System.Runtime.InteropServices.Marshal.Copy(value.Distances, this.Distances, 0, value.NumCosts);
                    System.Runtime.InteropServices.Marshal.Copy(value.Times, this.Times, 0, value.NumCosts);
                }
                this.Stop.DirectToNext = (value.DirectToNext != 0);
                this.Stop.Location = value.Location;
                this.Stop.Heading = value.Heading;
                this.Stop.TimeSincePreviousStop = value.TimeSincePreviousStop;
                this.Stop.Speed = value.Speed;
            }
        }
    }
}
