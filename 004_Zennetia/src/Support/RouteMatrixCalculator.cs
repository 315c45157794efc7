/*
 * Computes a travel cost matrix between route stops by sending the stops' coordinates to a remote
 * calculation service at the stored host and port, and raises RowCalculated once for each row the
 * service returns. CalculateMatrix maps the stops to their locations, and RequestMatrix wraps them
 * in a CostMatrixRequest with the current routing strategy, vehicle spec, cost types and access
 * keys before a CalculationDispatcher executes it. Each returned row is converted to meters and
 * seconds, and any entry above the cost limit becomes positive infinity. The request also receives
 * a callback that can replace the stored strategy and vehicle for later requests.
 */
using System;
using System.IO;
using System.Windows;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class RouteMatrixCalculator : ICustomRouteCalculator, IRowCalculator, ICancellable
    {
        string host;

        /// <summary>
        /// The initializer is always replaced by the constructor argument. Meters is compared with
        /// distances in meters, and Time divided by 100 is compared with seconds.
        /// </summary>
        private readonly LinkCost costLimit = LinkCost.Infinite;

        int port;

        RoutingStrategy routingStrategy;
        VehicleSpec vehicleSpec;

        CostType[] costTypes;

        internal RouteMatrixCalculator(string host, int port, RoutingStrategy routingStrategy, VehicleSpec vehicleSpec, LinkCost costLimit, EventHandler<RowCalculatedEventArgs> rowCalculatedHandler, params CostType[] costTypes)
        {
            // The license check runs before any field is stored.
            SyraLorLicense.CheckCanUseRouteMatrices();
            this.host = host;
            this.port = port;

            this.costLimit = costLimit;

            // The handler goes through the custom add accessor below, so subscribing here is as
            // thread-safe as subscribing later.
            RowCalculated += rowCalculatedHandler;

            this.routingStrategy = routingStrategy;
            this.vehicleSpec = vehicleSpec;
            this.costTypes = costTypes;
            // Starts as an empty array, so the request gets no access keys unless a caller assigns
            // some.
            CustomRoutingAccessKeys = new String[0];
        }

        string[] customRoutingAccessKeys;
        public string[] CustomRoutingAccessKeys
        {
            get
            {
                return customRoutingAccessKeys;
            }
            set
            {
                customRoutingAccessKeys = value;
            }
        }

        EventHandler<RowCalculatedEventArgs> rowCalculated;
        /// <summary>
        /// Raised when a row is calculated. Provides both the results of that row calculation,
        /// as well as the index of the row number.
        /// </summary>
        public event EventHandler<RowCalculatedEventArgs> RowCalculated
        {
            add
            {
                // Lock-free subscribe: a combined delegate is built from a snapshot, and
                // CompareExchange stores it only if the field still holds that snapshot. Otherwise
                // the loop retries with the newer value, so concurrent adds are not lost.
                EventHandler<RowCalculatedEventArgs> a = rowCalculated;
                while (true)
                {
                    EventHandler<RowCalculatedEventArgs> b = a;
                    EventHandler<RowCalculatedEventArgs> c = (EventHandler<RowCalculatedEventArgs>)Delegate.Combine(b, value);
                    a = System.Threading.Interlocked.CompareExchange(ref rowCalculated, c, b);
                    if ((object)a == (object)b)
                    {
                        break;
                    }
                }
            }
            remove
            {
                // Same retry pattern as add, using Delegate.Remove instead.
                EventHandler<RowCalculatedEventArgs> a = rowCalculated;
                while (true)
                {
                    EventHandler<RowCalculatedEventArgs> b = a;
                    EventHandler<RowCalculatedEventArgs> c = (EventHandler<RowCalculatedEventArgs>)Delegate.Remove(b, value);
                    a = System.Threading.Interlocked.CompareExchange(ref rowCalculated, c, b);
                    if ((object)a == (object)b)
                    {
                        break;
                    }
                }
            }
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Hashes the raw binary latitude and longitude of each stop in order. The same coordinates
        /// in a different order give a different hash, and an empty array hashes zero bytes.
        /// </summary>
        internal static string ComputeRouteHash(RouteStop[] stops)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memoryStream))
                {
                    foreach (RouteStop stop in stops)
                    {
                        writer.Write(stop.Location.Lat);
                        writer.Write(stop.Location.Lon);
                    }
                    return StringUtil.GetMD5String(memoryStream.ToArray());
                }
            }
        }

        protected void OnRowCalculated(object sender, int rowIndex, LatLon origin, double[] times, double[] distances)
        {
            // Copying to a local means a concurrent unsubscribe cannot null the field between the
            // check and the call.
            EventHandler<RowCalculatedEventArgs> handler = rowCalculated;
            if (handler != null)
            {
                handler(sender, new RowCalculatedEventArgs(rowIndex, origin, times, distances));
            }
        }

        private void RequestMatrix(params LatLon[] origins)
        {
            // The row callback captures origins, so each row is converted with the full origin
            // list. UpdateRoutingParameters is handed over so the request can change the strategy
            // and vehicle used by later requests.
            CostMatrixRequest com = new CostMatrixRequest(origins, routingStrategy, vehicleSpec, delegate(int rowIndex, CostProfile[] row) { OnRowCalculated(origins, rowIndex, row); }, UpdateRoutingParameters, costTypes) { CustomRoutingAccessKeys = CustomRoutingAccessKeys }
            ;
            // A new dispatcher is created for every request.
            new CalculationDispatcher(host, port).Execute(com);
        }

        /// <summary>
        /// The list of origins is also used as the destinations, so row must hold at least
        /// origins.Length entries, one per origin in the same order.
        /// </summary>
        protected void OnRowCalculated(LatLon[] origins, int rowIndex, CostProfile[] row)
        {
            double[] distances = new double[origins.Length];
            double[] times = new double[origins.Length];
            for (int i = 0; i < origins.Length; i++)
            {
                double meters = row[i].GetDistance(DistanceUnit.METERS);
                double seconds = row[i].TravelTime.TotalSeconds;
                // If either limit is exceeded, both values become infinite. For example, with Time
                // 36000 the limit is 360 seconds, so a 400-second entry is marked infinite even
                // when its distance is within Meters.
                if ((meters > costLimit.Meters) || (seconds > (costLimit.Time / 100f)))
                {
                    meters = double.PositiveInfinity;
                    seconds = double.PositiveInfinity;
                }
                distances[i] = meters;
                times[i] = seconds;
            }
            OnRowCalculated(this, rowIndex, origins[rowIndex], (double[])distances.Clone(), (double[])times.Clone());
        }

        private void RaiseRowsFromMatrix(LatLon[] origins, CostProfile[,] matrix)
        {
            double[] distances = new double[origins.Length];
            double[] times = new double[origins.Length];


            // Rows are emitted in order i = 0..n-1, each covering every origin as a destination.
            for (int i = 0; i < origins.Length; i++)
            {
                for (int j = 0; j < origins.Length; j++)
                {
                    double meters = matrix[i, j].GetDistance(DistanceUnit.METERS);
                    double seconds = matrix[i, j].TravelTime.TotalSeconds;
                    if ((meters > costLimit.Meters) || (seconds > (costLimit.Time / 100f)))
                    {
                        meters = double.PositiveInfinity;
                        seconds = double.PositiveInfinity;
                    }
                    distances[j] = meters;
                    times[j] = seconds;
                }
                // The same two arrays are overwritten for every row, so the clones give each event
                // its own snapshot.
                OnRowCalculated(this, i, origins[i], (double[])distances.Clone(), (double[])times.Clone());
            }
        }

        #region IRowCalculator Members

        /// <summary>
        /// Only stops is used, and the whole set is always calculated as one square matrix.
        /// </summary>
        public void CalculateMatrix(RouteStop[] stops, uint first, uint second, uint third)
        {
            CalculateForStops(stops);
        }

        #endregion

        private void CalculateForStops(params RouteStop[] stops)
        {
            RouteStop[] b = stops;
            // Order is preserved, so the row index and column index i both refer to stops[i].
            RequestMatrix(Zennetia.SyraLor.ArrayUtils.ConvertAll(b, GetStopLocation));
        }

        /// <summary>
        /// Invoked by the request. The new values stay in the fields and apply to every later
        /// CalculateMatrix call.
        /// </summary>
        private void UpdateRoutingParameters(RoutingStrategy strategy, VehicleSpec vehicle)
        {
            routingStrategy = strategy;
            vehicleSpec = vehicle;
        }

        private static LatLon GetStopLocation(RouteStop stop)
        {
            return stop.Location;
        }

    }
}
