using System;
using System.Xml.Serialization;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.GeoFence;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// The <see cref="RoutingStrategyShortest"/> class exposes member that conrol how <see cref="Route"/> objects are
    /// created by a <see cref="Router"/> object. A <see cref="RoutingStrategyShortest"/> object affects the route
    /// resulting from a <see cref="Router"/> object's RouteX() methods.
    /// </summary>
    [JSONSerializable]
    public class RoutingStrategyShortest : RoutingStrategy, IDisposable
    {
        /// <summary>
        /// Created on first access to UnmanagedStrategy and zeroed again after deletion.
        /// </summary>
        IntPtr unmanagedStrategy = IntPtr.Zero;

        public RoutingStrategyShortest()
        {
        }

        public override RouteCostUnits CostUnits { get { return RouteCostUnits.Meters; } }

        internal override IntPtr UnmanagedStrategy
        {
            get
            {
                if (unmanagedStrategy == IntPtr.Zero)
                    unmanagedStrategy = RoutingNativeMethods.UnmanagedStrategyShortest();
                return unmanagedStrategy;
            }
        }

        /// <summary>
        /// Public access to the protected flag. It sends 1 or 0 to native code.
        /// </summary>
        public bool EnhanceRoute
        {
            get { return EnhancedShortestRouting; }
            set { EnhancedShortestRouting = value; }
        }

        /// <summary>
        /// The handle is zeroed after deletion, so repeated Dispose calls and the finalizer do
        /// nothing further.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (unmanagedStrategy != IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteStrategy(unmanagedStrategy);

                unmanagedStrategy = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        public override void Dispose() { Dispose(true); }

        ~RoutingStrategyShortest()
        {
            Dispose(false);
        }
    }
}
