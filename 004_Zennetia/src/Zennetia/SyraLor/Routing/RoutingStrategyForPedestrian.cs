/*
 * Pedestrian routing strategy whose route cost is in meters and which is backed by a native
 * strategy handle. UnmanagedStrategy creates the handle through RoutingNativeMethods on first
 * access and reuses it afterward. Dispose and the finalizer both go through Dispose(bool), which
 * deletes the handle and resets it to zero.
 */
namespace Zennetia.SyraLor.Routing
{
    using Support;
    using Zennetia.SyraLor.Internal;

    /// <summary>
    ///     This strategy caters for Pedestrian
    /// </summary>
    [JSONSerializable]
    public class RoutingStrategyForPedestrian : RoutingStrategy, System.IDisposable
    {
        private System.IntPtr unmanagedStrategy = System.IntPtr.Zero;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RoutingStrategyForPedestrian" /> class.
        /// </summary>
        public RoutingStrategyForPedestrian()
        {
        }

        /// <summary>
        ///     Gets units used by the cost of the route
        /// </summary>
        public override RouteCostUnits CostUnits
        {
            get { return RouteCostUnits.Meters; }
        }

        internal override System.IntPtr UnmanagedStrategy
        {
            get
            {
                // Zero means no native strategy exists, either before first use or after disposal;
                // reading the property after Dispose creates a fresh one.
                if (this.unmanagedStrategy == System.IntPtr.Zero)
                {
                    this.unmanagedStrategy = RoutingNativeMethods.UnmanagedStrategyForPedestrian();
                }

                return this.unmanagedStrategy;
            }
        }

        private void Dispose(System.Boolean disposing)
        {
            if (this.unmanagedStrategy != System.IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteStrategy(this.unmanagedStrategy);
                this.unmanagedStrategy = System.IntPtr.Zero;
            }

            // Suppressing finalization after an explicit Dispose keeps the finalizer from running
            // Dispose(false) again.
            System.GC.SuppressFinalize(this);
        }

        /// <exclude />
        public override void Dispose()
        {
            this.Dispose(true);
        }

        #region Finalization

        ~RoutingStrategyForPedestrian()
        {
            this.Dispose(false);
        }

        #endregion
    }
}
