namespace Zennetia.SyraLor.Routing.ReachableArea
{
    using Support;
    using Zennetia.SyraLor.GeoFence;

    public partial class ReachableArea
    {
        /// <summary>
        /// Runs one of the native hull computations over the reachable network and copies the
        /// hull it returns into a polygon fence; the native hull is freed afterwards. Progress
        /// reports are passed on as they come and end with 100.
        /// </summary>
        private unsafe PolygonFence ComputePolygon(PolygonComputation computation, ReachableAreaProgress progress)
        {
            NearestProgressRelay relay = new NearestProgressRelay();
            relay.progress = progress;
            ValueChangedCallback callback = new ValueChangedCallback(relay.Report);
            LatLon* hull = null;
            uint hullSize;
            computation(this.calculator.Handle, this.linkCost, callback, ref hull, out hullSize);
            PolygonFence fence = new PolygonFence();
            try
            {
                for (uint i = 0; i < hullSize; i++)
                {
                    fence.Add(hull[i]);
                }
            }
            finally
            {
                if (hull != null)
                {
                    ReachableAreaNative.DeletePolygon(hull);
                }
            }
            System.GC.KeepAlive(callback);
            if (progress != null)
            {
                progress(100);
            }
            return fence;
        }
    }
}
