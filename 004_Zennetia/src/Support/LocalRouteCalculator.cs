using System;
using A = System.Array;
using M = System.Math;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Support
{
    /// [EXPERIMENTAL]
    /// This API might be removed or changed at any time.
    /// 
    internal class LocalRouteCalculator : IRouteCalculator, IDisposable
    {
        #region Constructors

        /// <summary>
        /// A null repository falls back to the thread's current repository, but only if it is
        /// local; otherwise construction fails with NoLocalDataException.
        /// </summary>
        public LocalRouteCalculator(LocalRepository repository)
        {
            _route = new LocalRoute();

            if (repository == null)
            {
                if (Repository.CurrentThreadRepository is LocalRepository)
                {
                    repository = Repository.CurrentThreadRepository as LocalRepository;
                }
                else
                {
                    throw new NoLocalDataException();
                }
            }
            _repository = repository;
        }

        /// <summary>
        /// Same repository fallback as the single-argument constructor, and also stores the
        /// messages bundle.
        /// </summary>
        public LocalRouteCalculator(LocalRepository repository, Zennetia.SyraLor.Internationalization.MessagesBundle MessagesBundle)
        {
            _route = new LocalRoute();

            if (repository == null)
            {
                if (Repository.CurrentThreadRepository is LocalRepository)
                {
                    repository = Repository.CurrentThreadRepository as LocalRepository;
                }
                else
                {
                    throw new NoLocalDataException();
                }
            }
            _repository = repository;

            this.MessagesBundle = MessagesBundle;
        }
        #endregion

        #region Instance Properties
        private LocalRoute _route;
        private readonly LocalRepository _repository;
        public Directions Directions { get; private set; }
        private VehicleSpec _vehicleSpec;
        public VehicleSpec VehicleSpec
        {               
            get { return _vehicleSpec; }
            set
            {
                // Setting a spec whose type flags include Truck runs the licence check first; the
                // value is stored only after the check returns. A null spec throws here because
                // the getter-free flag test reads VehicleType.
                if ((value.VehicleType & VehicleType.Truck) != 0)
                {
                    SyraLorLicense.CheckCanUseTruckAttributes();    
                }

                _vehicleSpec = value;
            }
        }

        public Zennetia.SyraLor.Internationalization.MessagesBundle MessagesBundle
        {
            get; set;
        }

        #endregion
        #region Public API

        public void UpdatePosition(Position pos)
        {
        }

        /// <summary>
        /// This method is used to calculate a new route for the driver. This is a blocking method.
        /// </summary>
        /// <param name="start">An object representing the RouteStop from. This includes information such as 
        /// the current off-route point of the driver.</param>
        /// <param name="dest">The destination of the driver</param>
        /// <param name="strategy">The RoutingStrategy we are using when this route was calculated, mostly used so we
        /// know when we are off route and require a new route</param>
        /// <param name="RouteProgress">A RouteProgress object which contains status information about the route navigation being performed,
        /// such as when a route has been found, a recalculation required etc.</param>
        public bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress RouteProgress)
        {
            // The thread's repository is swapped to this calculator's own local repository for the
            // duration of the calculation and restored afterwards, since route lookup reads map
            // data from the thread's current repository.
            var oldRepository = Repository.RawCurrentThreadRepository;
            Repository.CurrentThreadRepository = _repository;

            _route.Start = start;
            _route.End = dest;
            _route.Strategy = strategy;
            // The vehicle spec is copied onto the route on every call, so changes made between
            // calls take effect on the next recalculation.
            _route.VehicleSpec = VehicleSpec;

            // Clearing first means that if GetDirections throws, Directions is left null rather
            // than holding the previous route; the thread repository is still restored.
            Directions = null;
            try
            {
                Directions = _route.GetDirections();
            }
            finally
            {
                Repository.CurrentThreadRepository = oldRepository;
            }

            // Always reports true; failure shows only as an exception.
            return true;
        }

        public void Dispose()
        {
        }
        #endregion
    }
}
