using System.Collections.Generic;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An IGps that can be "driven along" a specified navigation / route.
    /// </summary>
    public interface ISimulatedGps : IGps
    {
        /// <summary>
        /// Command the GPS to start generating position locations to simulate driving along a route.
        /// </summary>
        void BeginNavigation(IEnumerable<LatLon> path);

        /// <summary>
        /// Command the GPS to no longer generate position locations to simulate driving along a route.
        /// </summary>
        void EndNavigation();
    }
}
