/*
 * Computes navigation directions through a remote route object tied to one geo-stream repository.
 * The constructor fixes that repository, falling back to the thread's current one when none is
 * passed. RecalculateRoute copies the stops, strategy and vehicle spec onto the reused route and
 * makes the repository the thread's current one while the lookup runs. It then puts back the
 * thread's earlier repository. Directions holds only the result of the latest call.
 */
using System.Windows.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internationalization;
using System;

namespace Support
{
    /// <summary>
    /// RemoteRouteCalculator calculates navigation directions using a remote (GeoStream) repository.
    /// </summary>
    internal class RemoteRouteCalculator : IRouteCalculator, IDisposable
    {
        private VehicleSpec _vehicleSpec;
        /// <summary>
        /// Reused across calls; each RecalculateRoute overwrites its start, end, strategy and
        /// vehicle spec.
        /// </summary>
        private RemoteRoute _route;

        private Directions _directions;
        private GeoStreamRepository _repository;
        private MessagesBundle _messagesBundle;
        #region Constructors

        public RemoteRouteCalculator(GeoStreamRepository repository)
            : this(repository, null)
        {
        }

        public RemoteRouteCalculator(GeoStreamRepository repository, MessagesBundle messagesBundle)
        {
            _route = new RemoteRoute();

            //If we haven't passed in a repository and the current repo is remote
            //just use that, else throw an exception.
            if (repository == null)
            {
                // The thread's repository is used as a fallback only when the thread is remote;
                // otherwise a null argument throws NoRemoteDataException.
                if (Repository.ThreadIsRemote)
                {
                    repository = Repository.CurrentThreadRepository as GeoStreamRepository;
                }
                else
                {
                    throw new NoRemoteDataException();
                }
            }
            _repository = repository;
        }
        #endregion

        public Directions Directions
        {
            get { return _directions; }
        }

        public VehicleSpec VehicleSpec
        {
            get { return _vehicleSpec; }
            set
            {
                _vehicleSpec = value;
            }
        }

        public MessagesBundle MessagesBundle
        {
            get { return _messagesBundle; }
            set { _messagesBundle = value; }
        }

        public void UpdatePosition(Position pos)
        {
        }

        public bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress)
        {
            // Captured before the swap so the finally block can restore the thread's earlier
            // repository.
            var oldRepository = Repository.RawCurrentThreadRepository;
            Repository.CurrentThreadRepository = _repository;

            _route.Start = start;
            _route.End = dest;
            _route.Strategy = strategy;
            // Copied at call time, so a VehicleSpec set later only takes effect on the next
            // recalculation.
            _route.VehicleSpec = _vehicleSpec;

            // Cleared first so a throwing lookup leaves Directions null; the thread
            // repository is restored either way.
            _directions = null;
            try
            {
                _directions = _route.GetDirectionsNavigation();
            }
            finally
            {
                Repository.CurrentThreadRepository = oldRepository;
            }

            // Returns true whenever GetDirectionsNavigation does not throw; failures surface as
            // exceptions rather than as false.
            return true;
        }

        public void Dispose()
        {
        }
    }
}
