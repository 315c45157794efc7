/*
 * Computes a point-to-point route against one local repository and then hands out its directions
 * step by step through an IntersectionBuilder. RecalculateRoute makes this repository the thread's
 * current one while it works. It also keeps the violations and remembered illegal U-turns from the
 * previous result, reloads the network, calculates, and starts a new builder. DescribeNext,
 * IsRouteLegal, Completed and Directions then work on that builder. The builder stays null until a
 * route is calculated, and it is cleared at the start of each recalculation and on dispose.
 */
namespace Support {
using Zennetia.SyraLor;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;
using System;
using System.Collections.Generic;

    internal class LocalRouteCalculator2 : ILazyRouteCalculator, IRouteCalculator, IDisposable {
        private IntersectionBuilder builder;
        private MessagesBundle messagesBundle;
        private LocalRoute route;
        /// <summary>
        /// Only IsRouteLegal sets this, so it starts false and the first RecalculateRoute takes the
        /// full-reset and remembered-U-turn path.
        /// </summary>
        private bool routeLegal;
        private readonly LocalRepository repository;
        private bool disposed;
        public LocalRouteCalculator2(LocalRepository repository) : this(repository, null) {
        }
        /// <summary>
        /// The same token is passed to every load, calculate and resolve call, so CancelCalculation
        /// affects whichever of them is running.
        /// </summary>
        private CancellationToken cancellationToken = new CancellationToken();
        /// <summary>
        /// A null repository falls back to the thread's current repository, but only if that one is
        /// a LocalRepository; otherwise construction fails with NoLocalDataException.
        /// </summary>
        public LocalRouteCalculator2(LocalRepository repository, MessagesBundle messagesBundle) {
            this.messagesBundle =  messagesBundle;
            this.route =  new LocalRoute();
            if ((repository == null)) {
                if ((Repository.CurrentThreadRepository is LocalRepository)) {
                    repository =  (Repository.CurrentThreadRepository as LocalRepository);
                }
                else {
                    throw new NoLocalDataException();
                }
            }
            this.repository =  repository;
        }
        private static readonly ILogger logger = Log.WithCategory("nav");
        public Directions Directions {
            get {
                if ((this.builder == null)) {
                    return null;
                }
                return this.builder.Directions;
            }
        }
        /// <summary>
        /// Returns false before any route exists. Otherwise it runs one Build step with this
        /// repository set as current, then puts back the raw previous value.
        /// </summary>
        public bool DescribeNext() {
            if ((this.builder == null)) {
                return false;
            }
            Repository previous =  Repository.RawCurrentThreadRepository;
            Repository.CurrentThreadRepository =  this.repository;
            var built =  this.builder.Build();
            Repository.CurrentThreadRepository =  previous;
            return built;
        }
        /// <summary>
        /// Reports true when no builder exists, so a calculator with no route counts as finished.
        /// </summary>
        public bool Completed {
            get {
                if ((this.builder == null)) {
                    return true;
                }
                return this.builder.IsEndOfRoute;
            }
        }
        public VehicleSpec VehicleSpec {
            get {
                return this.route.VehicleSpec;
            }
            set {
                this.route.VehicleSpec =  value;
            }
        }
        public MessagesBundle MessagesBundle {
            get {
                return this.messagesBundle;
            }
            set {
                this.messagesBundle =  value;
            }
        }
        /// <summary>
        /// The result is cached in routeLegal and steers the next RecalculateRoute. Resolve runs
        /// only once the builder is both legal and at the end of the route.
        /// </summary>
        public bool IsRouteLegal() {
            if ((this.builder == null)) {
                return false;
            }
            this.routeLegal =  this.builder.PassesTurnRules();
            if ((this.routeLegal && this.builder.IsEndOfRoute)) {
                this.builder.Resolve(this.cancellationToken);
            }
            return this.routeLegal;
        }
        public void UpdatePosition(Position pos) {
        }
        public bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress) {
            Repository previous =  Repository.RawCurrentThreadRepository;
            Repository.CurrentThreadRepository =  this.repository;
            try {
                logger.Info("Routing from {0} to {1}", new object[] { start.Location, dest.Location });
                // Violations must be read here, because the builder that holds them is discarded a
                // few lines below; if there are none, an empty array is used.
                ConstraintLinks[] violations = default(ConstraintLinks[]);
                if (((this.builder != null) 
                            && ((this.builder.Directions != null) 
                            && (this.builder.Directions.m_allViolations != null)))) {
                    violations =  this.builder.Directions.m_allViolations;
                }
                else {
                    violations =  new ConstraintLinks[0];
                }
                this.builder = null;
                this.route.ForceRecalculate();
                this.route.Strategy = strategy;
                this.route.Start = start;
                // End is reassigned only when the destination actually differs.
                if ((this.route.End != dest)) {
                    this.route.End = dest;
                }
                List<RoutePath2> illegalUTurns = default(List<RoutePath2>);
                // Remembered illegal U-turns are captured before LoadNetwork runs, and only when
                // the network is invalid or the last legality check failed.
                if ((!this.route.NetworkValid || !this.routeLegal)) {
                    illegalUTurns =  this.route.routing.RememberedIllegalUTurns;
                }
                this.route.RouteProgress = routeProgress;
                this.route.LoadNetwork(true, true, RouteTypes.PointToPoint, this.cancellationToken);
                // After an illegal result the routing state gets a full reset before calculation.
                if (!this.routeLegal) {
                    this.route.routing.ApplyReset(RouteResetType.Full);
                }
                if ((illegalUTurns != null)) {
                    // A carried-over U-turn is re-added only if its start location still has an
                    // intersection in the newly loaded network.
                    foreach (RoutePath2 uTurn in illegalUTurns) {
                        if ((this.route.routing.FindIntersection(uTurn.StartLocation) != null)) {
                            this.route.routing.AddIllegalUTurn(uTurn, violations);
                        }
                    }
                }
                this.route.Calculate(LocalRoute.RouteCalcMode.None, RouteTypes.PointToPoint, null, this.messagesBundle, this.cancellationToken);
                this.builder = this.route.BeginGenerator();
                logger.Info("Route found", new object[0]);
                // True is returned whenever no exception occurs. Failures propagate to the caller,
                // and the finally block still restores the thread's repository.
                return true;
            }
            finally {
                Repository.CurrentThreadRepository =  previous;
            }
        }
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag makes repeated calls do nothing. The route is disposed only on an
        /// explicit Dispose, while the finalizer path just drops the references.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (this.disposed) {
                return;
            }
            this.disposed =  true;
            if (disposing) {
                this.route.Dispose();
            }
            this.route = null;
            this.builder = null;
        }
        ~LocalRouteCalculator2() {
            this.Dispose(false);
        }
        internal void CancelCalculation() {
            this.cancellationToken.Cancel();
        }
    }
}
