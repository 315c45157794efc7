using System;
using Support;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Times and distances between every pair of a set of stops, worked out on the local routing
    /// network row by row as they are asked for. With a journal file the network and stops are
    /// recorded so that a later matrix can be reloaded from it instead of rebuilt.
    /// </summary>
    public class RouteMatrix : IRouteMatrix
    {
        private readonly LocalRouteMatrix matrix;

        /// <summary>A matrix of the stops kept in memory only.</summary>
        internal RouteMatrix(RouteStop[] stops, RoutingStrategy strategy)
        {
            matrix = new LocalRouteMatrix(stops, strategy, CacheMode.None, string.Empty, null, new string[0]);
        }

        /// <summary>A matrix of the stops recorded to the journal file.</summary>
        internal RouteMatrix(RouteStop[] stops, RoutingStrategy strategy, string journalFileName)
        {
            matrix = new LocalRouteMatrix(stops, strategy, CacheMode.Disk, journalFileName, null, new string[0]);
        }

        /// <summary>The matrix recorded in the journal file, with its stops.</summary>
        internal RouteMatrix(RoutingStrategy strategy, string journalFileName)
        {
            matrix = new LocalRouteMatrix(new RouteStop[0], strategy, CacheMode.Memory, journalFileName, null, new string[0]);
        }

        public int AddStop(RouteStop newStop)
        {
            return matrix.AddStop(newStop);
        }

        public int[] AddStops(RouteStop[] newStops)
        {
            return matrix.AddStops(newStops);
        }

        public double[] Distances(int stopNumber, int maxStops, LinkCost maxCost)
        {
            return matrix.Distances(stopNumber, maxStops, maxCost);
        }

        public double[] Times(int stopNumber, int maxStops, LinkCost maxCost)
        {
            return matrix.Times(stopNumber, maxStops, maxCost);
        }

        public void RecalculateFull()
        {
            matrix.RecalculateFull();
        }

        public RouteStop[] Stops
        {
            get { return matrix.Stops; }
        }

        public RoutingStrategy Strategy
        {
            set { matrix.Strategy = value; }
        }

        public VehicleSpec VehicleSpec
        {
            get { return matrix.VehicleSpec; }
            set { matrix.VehicleSpec = value; }
        }

        public bool ObeyConstraints
        {
            set { matrix.ObeyConstraints = value; }
        }

        public DateTime CurrentTime
        {
            set { matrix.CurrentTime = value; }
        }

        public void Dispose()
        {
            matrix.Dispose();
        }
    }
}
