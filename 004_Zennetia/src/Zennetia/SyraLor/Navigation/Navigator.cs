using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An instance of a Navigator encapsulates all of the state and logic required to perform turn-by-turn navigation.
    /// 
    /// <para>
    /// Routes are calculated by a route calculator created for the current thread's repository,
    /// or by the calculator assigned to <see cref="RouteCalculator" />.
    /// </para>
    /// </summary>
    public class Navigator : IDisposable, IMapRenderer
    {
        private const double OffRouteMinSpeed = 5.0;
        private const double OffRouteSearchMeters = 75.0;
        private static readonly Zennetia.SyraLor.Diagnostics.ILogger s_logger = Zennetia.SyraLor.Diagnostics.Log.WithCategory("nav");

        /// <summary>
        /// Shared default message bundle, loaded once per process from the "en_US" resource entry;
        /// used only by the obsolete single-argument constructor.
        /// </summary>
        internal static StringMessagesBundle defaultMessagesBundle = new StringMessagesBundle((string)new ComponentResourceManager(typeof(global::Support.NavigatorMessages)).GetObject("en_US", System.Globalization.CultureInfo.InvariantCulture));

        private Exception routeFailedException;
        private RouteStop lastStaticDepartureStop;
        private RouteStop destination;
        private IRouteCalculator m_RouteCalculator;
        private RouteProgress routeProgress;
        private bool recalc;
        private MessagesBundle messagesBundle;
        private Directions CurrentDirections;
        private IGps gps;
        private Position pos;
        private LatLon location;
        private double heading;
        private GeoCodeFull address;
        private GpsQuality gpsQuality;
        private int updateTimeMS;
        private bool onCourse;
        private bool useRouteHeading;
        private int deviatedTimeMS;
        private Zennetia.SyraLor.Routing.IntersectionDescription firstRouteSegment;
        private uint lastStatDistSecsTime;
        private uint lastStatDistMetersTime;
        private NavigationEvent curInstr;
        private NavigationEvent nextInstr;
        private double totalDistRem;
        private double totalTimeRem;
        private bool disposed;
        private bool autoRaiseEvents;

        private object _serializationSync = new object();
        private List<PendingNotification> delayedActions = new List<PendingNotification>();
        private RoutingStrategy strategy = new RoutingStrategyFastest();
        /// <summary>
        /// Grace time before recalculating while the heading differs from the route by 45 degrees
        /// or more.
        /// </summary>
        private TimeSpan unalignedOffroutTime = TimeSpan.FromSeconds(0.5);
        /// <summary>
        /// Grace time before recalculating while the heading is within 45 degrees of the route.
        /// </summary>
        private TimeSpan deviationGraceTime = TimeSpan.FromSeconds(1.5);
        /// <summary>
        /// Off-route distance in meters that applies while aligned; set through
        /// SetDeviationThreshold.
        /// </summary>
        private double deviationDistanceThreshold = 30.0;
        /// <summary>
        /// Off-route distance in meters that applies while unaligned; set through
        /// SetDeviationThreshold.
        /// </summary>
        private double offRouteSnapDistance = 30.0;
        private double GeoCoderMaxDistanceMeters = 500.0;
        private ArrayList notifications = new ArrayList();
        private DistanceMeter dist = new DistanceMeter();
        /// <summary>
        /// Seconds; a later junction counts as chained to the current turn when it is reached
        /// within this time.
        /// </summary>
        private double ChainedJunctionMaxTimeToFuture = 2.0;
        /// <summary>
        /// Arrival is tested against totalDistRem, which is kept in radians, so the 20 meter
        /// threshold is converted once here.
        /// </summary>
        private double ArrivedDistanceThresholdInRadians = MathUtil.UnitsToRadians(20.0, DistanceUnit.METERS);

        #region constructors

        /// <summary>
        /// Initializes a new navigator instance, using GPS instance as its Position source.
        /// </summary>
        /// <param name="gps"></param>
        [Obsolete]
        public Navigator(IGps gps) : this(gps, defaultMessagesBundle) { }

        /// <summary>
        /// <para>
        /// Initializes a new navigator instance, using GPS instance as its Position source.
        /// </para>
        /// </summary>
        /// <param name="gps"></param>
        /// <param name="langPath">The directory path of the lang.xml file to load</param>
        /// <param name="culture">Culture for temporal ie. displaying distance according to Metric or Imperial system.</param>
        public Navigator(IGps gps, String langPath, System.Globalization.CultureInfo culture) : this(gps, langPath, culture, false) { }

        /// <summary>
        /// <para>
        /// Initializes a new navigator instance, using GPS instance as its Position source.
        /// </para>
        /// </summary>
        /// <param name="gps"></param>
        /// <param name="langPath">The directory path of the lang.xml file to load</param>
        /// <param name="culture">Culture for temporal ie. displaying distance according to Metric or Imperial system.</param>
        /// <param name="debugMode"></param>
        public Navigator(IGps gps, String langPath, System.Globalization.CultureInfo culture, bool debugMode)
            : this(gps, null)
        {
            // The license is checked here and again in the chained constructor, before the bundle
            // is replaced.
            SyraLorLicense.CheckCanUseNavigation();
            // Overwrites the null bundle that the chained constructor stored; the setter also passes
            // it to the calculator created there.
            MessagesBundle = new DirectoryMessagesBundle(langPath, "lang.xml", culture, debugMode);
        }

        /// <summary>
        /// Initializes a new navigator instance, using GPS instance as its Position source.
        /// </summary>
        /// <param name="gps"></param>
        /// <param name="messagesBundle">The messages used to describe movements.</param>
        public Navigator(IGps gps, MessagesBundle messagesBundle)
        {
            SyraLorLicense.CheckCanUseNavigation();
            // Set before Gps so that any event raised while wiring up the GPS is raised at once
            // rather than queued.
            AutoRaiseEvents = true;
            Gps = gps;
            // Gps must be assigned first; the setter subscribes to updates, and reading Position
            // here throws if gps is null.
            pos = Gps.Position;
            this.messagesBundle = messagesBundle;
            // A calculator always exists after construction, so RouteCalculator and VehicleSpec
            // can be read without a null check.
            InternalSetRepository(Repository.CurrentThreadRepository);
        }

        #endregion constructors

        #region Events

        /// <summary>
        /// <para>
        /// Occurs when the GPS reports a new position.
        /// </para>
        /// </summary>
        public event EventHandler Update;

        /// <summary>
        /// <para>
        /// Fired when the vehicle returns to the route.
        /// </para>
        /// </summary>
        public event NotificationDelegate OnCourse;

        /// <summary>
        /// <para>
        /// Fired when the vehicle leaves the route.
        /// </para>
        /// </summary>
        public event NotificationDelegate OffCourse;

        /// <summary>
        /// <para>
        /// Fired when a route is recalculating.
        /// </para>
        /// </summary>
        public event NotificationDelegate RouteCalculating;

        /// <summary>
        /// <para>
        /// Fired when the directions have changed.
        /// </para>
        /// </summary>
        public event NotificationDelegate RouteChanged;

        /// <summary>
        /// <para>
        /// Fired when a new route has been given.
        /// </para>
        /// </summary>
        public event NotificationDelegate NewRoute;

        /// <summary>
        /// <para>
        /// Fired when the current instruction has been completed and the next one becomes current.
        /// </para>
        /// </summary>
        public event NotificationDelegate MovementListChanged;

        /// <summary>
        /// <para>
        /// Fired when the quality of the position changes, eg. number of satellites, hreliability.
        /// </para>
        /// </summary>
        public event NotificationDelegate GpsQuality;

        /// <summary>
        /// <para>
        /// Fired when the destination has been reached (i.e. has arrived).
        /// </para>
        /// </summary>
        public event NotificationDelegate Arrived;

        /// <summary>
        /// <para>
        /// Fired when a route calculation has failed.
        /// </para>
        /// </summary>
        public event ExceptionHandler RouteFailed;

        #endregion Event Handlers

        #region public properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Navigator"/> should automatically raise events when they are ready, or hold them until a call to <see cref="RaiseEvents"/>.
        /// </summary>
        /// <value>
        /// <c>true</c> if events are to be raised immediately; otherwise, <c>false</c>.
        /// </value>
        public bool AutoRaiseEvents { get { return autoRaiseEvents; } set { autoRaiseEvents = value; } }

        /// <summary>
        /// <para>
        /// Gets and sets the route progress used when generating new directions.
        /// If not set, this property returns the same RouteProgress used in the most recent route calculation.
        /// Is not set back to default after use, ensure you set the property to null if you wish the navigator to calculate from the beginning again.
        /// </para>
        /// </summary>
        public RouteProgress RouteProgress
        {
            get { lock (_serializationSync) return routeProgress; }
            set { lock (_serializationSync) routeProgress = value; }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the route calculator used by this navigator.
        /// Setting it to null creates a calculator for the current thread's repository.
        /// </para>
        /// </summary>
        public IRouteCalculator RouteCalculator
        {
            get
            {
                lock (_serializationSync) return m_RouteCalculator;
            }
            set
            {
                lock (_serializationSync)
                {
                    // Assigning the same calculator again does nothing, so it is neither disposed
                    // nor subscribed twice.
                    if (m_RouteCalculator == value) return;

                    if (value == null)
                        InternalSetRepository(Repository.CurrentThreadRepository);
                    else
                    {
                        if (m_RouteCalculator != null)
                        {
                            // The vehicle spec is carried over before disposal so that swapping
                            // calculators keeps the configured vehicle.
                            var spec = m_RouteCalculator.VehicleSpec;
                            m_RouteCalculator.Dispose();
                            m_RouteCalculator = value;
                            m_RouteCalculator.VehicleSpec = spec;
                        }
                        else
                            m_RouteCalculator = value;

                        m_RouteCalculator.MessagesBundle = messagesBundle;
                    }

                    // Only routing services report errors asynchronously; their failures go to
                    // RouteFailed, or are held until RaiseEvents.
                    if (m_RouteCalculator is global::Support.IRoutingService)
                        (m_RouteCalculator as global::Support.IRoutingService).ErrorOccurred += DispatchRouteCalculatorException;
                }
            }
        }

        void DispatchRouteCalculatorException(Exception e)
        {
            if(AutoRaiseEvents)
            {
                ExceptionHandler handler = RouteFailed;
                if(handler != null)
                    handler(e);
            }
            else
                routeFailedException = e;
        }

        /// <summary>
        /// When set all generated movement descriptions will be translated according to IMessageBundle provided
        /// </summary>
        public MessagesBundle MessagesBundle
        {
            get { return messagesBundle; }
            set
            {
                messagesBundle = value;
                // Keeps the calculator's bundle in sync so that later descriptions use the new
                // language.
                if (m_RouteCalculator != null)
                    m_RouteCalculator.MessagesBundle = messagesBundle;
            }
        }

        /// <summary>
        /// <para>
        /// Gets the Directions for the current route. Can be <c>null</c> if there is no route.
        /// </para>
        /// </summary>
        public Directions Directions
        {
            get { return CurrentDirections; }
            private set
            {
                // Events fire only on a real change; assigning the same Directions again raises
                // nothing.
                if ((CurrentDirections != value))
                {
                    CurrentDirections = value;

                    // RouteChanged is raised on every change, including a change to null; NewRoute
                    // is raised only when a route is present.
                    RaiseEvent(RouteChanged);
                    if (CurrentDirections != null)
                        RaiseEvent(NewRoute);
                }
            }
        }

        /// <summary>
        /// A new route is only calculated after the route deviation grace time has expired while the heading is not aligned with the route.
        /// The default is 0.5 seconds.
        /// </summary>
        public TimeSpan UnalignedDeviationGraceTime { get { return unalignedOffroutTime; } set { unalignedOffroutTime = value; } }

        /// <summary>
        /// A new route is only calculated after the deviation grace time has expired while the heading is aligned with the route.
        /// The default is 1.5, seconds.
        /// </summary>
        public TimeSpan DeviationGraceTime { get { return deviationGraceTime; } set { deviationGraceTime = value; } }

    /// <summary>
    /// Gets whether the vehicle is off course or not.
    /// </summary>
    public bool IsOffCourse { get { return !onCourse; } }

    /// <summary>
    /// <para>
    /// Get / set the strategy for navigation routes.
    /// Defaults to <see cref="RoutingStrategyFastest"/>.
    /// </para>
    /// </summary>
    public RoutingStrategy Strategy
    {
        get { return strategy; }
        set { strategy = value; }
    }

    /// <summary>
    /// The destination RouteStop this Navigator is navigating to.
    /// <para>
    /// Setting this resets all variables for a fresh route calculation.
    /// </para>
    /// </summary>
    public RouteStop Destination
    {
        get { return destination; }
        set
        {
            // Stop the simulation if any
            lock (_serializationSync)
            {
                // Searches through wrapper GPS devices for an inner simulator.
                ISimulatedGps simulatedGps = FindSimulator();
                if (simulatedGps != null)
                    simulatedGps.EndNavigation();
                SetDestination(value);
            }
        }
    }


    internal RouteStop Departure { get; set; }

    /// <summary>
    /// Returns the Gps used by the navigator.
    /// <para>
    /// You can change the Gps used at any time by setting this property.
    /// </para>
    /// </summary>
    public IGps Gps
    {
        get { return gps; }
        set
        {
            Position pos;
            lock (_serializationSync)
            {
                // Unsubscribes from the old device first, so that a replaced GPS no longer drives
                // this navigator.
                if (gps != null)
                {
                    gps.Update -= OnGpsPointChanged;
                    gps.GPSException -= OnGpsException;
                }

                gps = value;
                s_logger.Info("Gps set to {0}", (value == null ? "<null>" : value.GetType().Name));

                if (gps != null)
                {
                    pos = gps.Position;
                    // Location and address are seeded only from a valid fix whose speed units are
                    // known; otherwise the previous values are kept.
                    if (pos.location.IsValid && pos.units != SpeedUnit.Unknown)
                    {
                        location = pos.location;
                        heading = pos.heading;
                        address = GetAddress(location, heading, pos.speed, pos.units);
                    }

                    gps.Update += OnGpsPointChanged;
                    gps.GPSException += OnGpsException;
                }
            }
        }
    }

    /// <summary>
    /// Gets the current vehicle specification being used.
    /// </summary>
    public VehicleSpec VehicleSpec
    {
        // RouteCalculator is never null after construction; a null assignment creates a new one
        // for the thread's repository.
        get { return RouteCalculator.VehicleSpec; }
        set { RouteCalculator.VehicleSpec = value; }
    }

    /// <summary>
    /// Gets the current instruction.
    /// </summary>
    public NavigationEvent CurrentNavigationEvent { get { return curInstr; } }

    /// <summary>
    /// Gets the next instruction.
    /// </summary>
    public NavigationEvent NextNavigationEvent { get { return nextInstr; } }

    /// <summary>
    /// Returns the last position, snapped to the route while on course.
    /// </summary>
    public LatLon Location { get { return location; } }

    /// <summary>
    /// <para>
    /// Gets the last position known exactly at the Gps Point's timestamp.
    /// </para>
    /// </summary>
    public Position Position { get { return pos; } }

    /// <summary>
    /// Gets the last known heading.
    /// </summary>
    public double Heading { get { return heading; } }

    /// <summary>
    /// Returns the geocoded street when <see cref="Location"/> changes.
    /// </summary>
    public GeoCodeFull Address { get { return address; } }

    /// <summary>
    /// Gets or sets whether the routes calculated by the navigator may contain U-turns.
    /// </summary>
    public bool AllowUTurns
    {
        get { return Strategy.AllowUTurns; }
        set { Strategy.AllowUTurns = value; }
    }

    /// <summary>
    /// Gets the time remaining until the destination is reached.
    /// </summary>
    public TimeSpan TotalTimeRemaining { get { return TimeSpan.FromSeconds(totalTimeRem); } }
    #endregion public properties

    #region public functions

    /// <summary>
    /// <para>
    /// When <see cref="AutoRaiseEvents"/> is set to false, will raise all events fired since last call.
    /// </para>
    /// </summary>
    public void RaiseEvents()
    {
        // With automatic raising on, nothing is queued, so there is nothing to flush.
        if(AutoRaiseEvents)
            return;

        // A held route failure is raised before the queued notifications.
        if(routeFailedException != null)
        {
            ExceptionHandler handler = RouteFailed;
            if(handler != null)
                handler(routeFailedException);
            routeFailedException = null;
        }
        
        foreach(var action in delayedActions)
            action.Raise();
        // The queue is cleared only after every action has run; a handler that adds to it during
        // the loop would break the foreach.
        delayedActions.Clear();
    }

    public void AddNotification(Notification n)
    {
        // Duplicates are allowed, but each handler fires at most once per update; see
        // DoArrivalCheck.
        notifications.Add(n);
    }

    public void RemoveNotification(Notification n)
    {
        notifications.Remove(n);
    }

    public void ClearNotifications()
    {
        notifications.Clear();
    }
    #endregion public functions

    public void SetRepository(Repository repository)
    {
        // Checked before locking; after disposal the calculator has already been released.
        if (disposed)
            throw new ObjectDisposedException("Navigator has already been disposed");

        lock (_serializationSync)
            InternalSetRepository(repository);
    }

    /// <summary>
    /// Chooses the calculator from the repository type. A positive internal crossing turn penalty
    /// needs LocalRouteCalculator rather than the threaded one. Any other repository type throws.
    /// </summary>
    void InternalSetRepository(Repository repo)
    {
        IRouteCalculator calc = null;

        if (repo is GeoStreamRepository)
            calc = new global::Support.RemoteRouteCalculator((GeoStreamRepository)repo, messagesBundle);
        else if (repo is LocalRepository)
            if (Strategy.InternalCrossingTurnPenaltyCentiseconds > 0)
                calc = new global::Support.LocalRouteCalculator((LocalRepository)repo, messagesBundle);
            else
                calc = new global::Support.ThreadedRouteCalculator((LocalRepository)repo, messagesBundle);
        else
            throw new ArgumentException("Repository repo");

        // When replacing a calculator, its VehicleSpec is kept and the old instance is disposed;
        // on the first call there is nothing to carry over.
        if (m_RouteCalculator != null)
        {
            calc.VehicleSpec = m_RouteCalculator.VehicleSpec;
            m_RouteCalculator.Dispose();
        }

        m_RouteCalculator = calc;
    }

    /// <summary>
    /// Sets the off course deviation distance thresholds.
    /// The unaligned threshold applies while the heading differs from the route by 45 degrees or more, the aligned threshold otherwise.
    /// The route is not recalculated until the matching grace time has expired after getting off route.
    /// </summary>
    public void SetDeviationThreshold(DistanceUnit unit, double unalignedAmount, double alignedAmount)
    {
        // The unaligned amount is stored in offRouteSnapDistance and the aligned amount in
        // deviationDistanceThreshold; both are stored in meters.
        offRouteSnapDistance = MathUtil.ConvertUnits(unalignedAmount, unit, DistanceUnit.METERS);
        deviationDistanceThreshold = MathUtil.ConvertUnits(alignedAmount, unit, DistanceUnit.METERS);
    }

    [Obsolete("OffRouteSnapDistance is now based on SetDeviationThreshold")]
    public void SetOffRouteSnapDistance(DistanceUnit unit, double amount)
    {
        SetDeviationThreshold(unit, amount, amount);
    }

    private void OnGpsException(Exception e)
    {
        // Ignore any errors. We'll wait for a better fix or for the user to handle the end point behaviour
        Log.LogException(e);
    }

    /// <summary>
    /// Only relays the GPS update to subscribers; the caller must call AddPoint to advance
    /// navigation.
    /// </summary>
    private void OnGpsPointChanged(object s, EventArgs e)
    {
        EventHandler handler = Update;
        if (handler != null) handler(this, null);
    }

    /// <summary>
    /// Requests that the route be recalculated on the next update.
    /// </summary>
    public void RecalculateRoute()
    {
        lock (_serializationSync)
        {
            // The flag is read under the same lock by HandleRouteCalculator on the next AddPoint.
            recalc = true;
        }
    }

    /// <summary>
    /// Adds the current GPS point and updates the navigation.
    /// </summary>
    public bool AddPoint()
    {
        lock (_serializationSync)
        {
            pos = gps.Position;
            // The fix tick count is the clock for the grace time checks in UpdateCourseState.
            updateTimeMS = pos.TickCount;

            s_logger.Debug("GPS type:{0} no:{1} loc:{2} heading:{3} speed:{4} units:{5} mode:{6} sats:{7} hdop:{8} vdop:{9} pdop:{10} ticks:{11}",
                gps.GetType().Name,
                pos.PositionNumber,
                pos.location,
                pos.heading,
                pos.speed.ToString("0.00"),
                pos.units.ToString(),
                pos.quality.Mode,
                pos.quality.NumSats,
                pos.quality.hdop.ToString("0.00"),
                pos.quality.vdop.ToString("0.00"),
                pos.quality.pdop.ToString("0.00"),
                pos.TickCount
            );

            // Quality is checked on every point, even a bad fix, so that subscribers see the loss
            // of a fix.
            RaiseGpsQuality();

            // TryGetAddress runs when there is no destination or route, and after a failed
            // calculation.
            if (pos.IsGoodFix && !HandleRouteCalculator())
                TryGetAddress();
            
            return true;
        }
    }

    void SetDestination(RouteStop dest)
    {
        s_logger.Info("Destination set to {0}", dest == null ? "null" : dest.Location.ToString());
        destination = dest;
        curInstr = null;
        nextInstr = null;
        // The next AddPoint recalculates from a fresh departure point.
        recalc = true;
        // Clearing the destination resets the calculator through the RouteCalculator setter; the
        // old calculator is disposed there.
        if(destination == null)
            RouteCalculator = null;
    }

    /// <summary>
    /// Raises <see cref="GpsQuality"/> when the quality of the position has changed.
    /// </summary>
    private void RaiseGpsQuality()
    {
        NotificationDelegate eh = GpsQuality;
        // The stored quality is updated only after the handler has run, so a throwing handler gets
        // the same change again on the next point.
        if(eh == null || gpsQuality.Equals(pos.quality))
            return;
        
        eh(this, curInstr);
        gpsQuality = pos.quality;
    }

    private GeoCodeFull GetAddress(LatLon actualLocation, double actualHeading, double speedValue, SpeedUnit speedUnit)
    {
        var args = new ReverseGeoCodeArgs(actualLocation)
        {
            MaxDistance = MathUtil.ConvertUnits(GeoCoderMaxDistanceMeters, DistanceUnit.METERS, DistanceUnit.DEGREES),
            CrossStreetDist = 0.0,
            UseRoadWidth = true,
            Global = false,
        };

        // The value is in miles per hour even though the name says kph; OffRouteMinSpeed is
        // compared in the same unit.
        var kph = MathUtil.ConvertUnits(speedValue, speedUnit, SpeedUnit.MilesPerHour);
        // Heading and speed are passed to the geocoder only when moving, because the heading is
        // unreliable at low speed.
        if(kph > OffRouteMinSpeed)
        {
            args.Heading = actualHeading;
            args.Speed = kph;
        }

        GeoCodeFull address = GeoCoder.ReverseGeoCodeFull(args);
        return address;
    }

    /// <summary>
    /// Fallback used when not navigating. It reports the raw position, marks the vehicle off
    /// course, zeroes the remaining totals and drops the instructions.
    /// </summary>
    private void TryGetAddress()
    {
        location = pos.location;
        heading = this.pos.heading;
        address = GetAddress(location, heading, pos.speed, pos.units);
        onCourse = false;
        useRouteHeading = false;
        totalDistRem = 0.0;
        totalTimeRem = 0.0;
        curInstr = null;
        nextInstr = null;
        
        // A handler registered by several notifications is called at most once per update.
        var invokedList = new ArrayList();
        for (int n = 0; n < notifications.Count; n++)
        {
            var notification = (Notification)notifications[n];
            if(invokedList.Contains(notification.Handler))
                continue;
            if (notification.ShouldRaiseMapFollow(this.pos, location))
            {
                invokedList.Add(notification.Handler);
                notification.Handler(this, null);
            }
        }
    }

    /// <summary>
    /// Gets the distance remaining to the destination.
    /// </summary>
    /// <returns>
    /// The remaining distance in the given unit.
    /// </returns>
    public double GetTotalDistanceRemaining(DistanceUnit unit)
    {
        // totalDistRem is kept in radians and converted on request.
        return MathUtil.ConvertUnits(totalDistRem, DistanceUnit.RADIANS, unit);
    }

    /// <summary>
    /// Advances a lazy calculator at least the given number of steps, and keeps going for about 500
    /// ms from the start, until it completes or the route becomes illegal. A non-lazy calculator
    /// returns after one check.
    /// </summary>
    bool CalculateLazy(int iterations)
    {
        var timeout = Environment.TickCount;

        // The loop runs while either the step count or the time window remains, so 3 steps taking
        // 100 ms still continue until about 500 ms.
        for(var i = 0; i < iterations || Environment.TickCount <= timeout + 500; i++)
        {
            if(!Move())
                break;
        }

        return HasLazyAndIsRouteLegal();
    }

    /// <summary>
    /// Returns true only while the lazy calculator has more to describe and the route is still
    /// legal.
    /// </summary>
    bool Move()
    {
        var calc = RouteCalculator as ILazyRouteCalculator;
        if(calc == null)
            return false;

        calc.DescribeNext();

        if(!calc.IsRouteLegal())
            return false;

        return !calc.Completed;
    }

    private void DescribeInstructions()
    {
        // An empty next instruction means the last movement is current; it stays current.
        if (Directions == null || nextInstr == null)
            return;

        curInstr = nextInstr;
        nextInstr = null;
        if(curInstr != null)
            nextInstr = DescribeNext(curInstr, CurrentDirections);
    }

    NavigationEvent DescribeNext(NavigationEvent describing, Zennetia.SyraLor.Routing.Directions iterator)
    {
        do
        {
        } while(NextChainLink(describing.Dir, iterator) == null && Move());

        Zennetia.SyraLor.Routing.Movement nextDirection = NextChainLink(describing.Dir, iterator);
        if (nextDirection == null) // HAS REACHED FINAL DESTINATION
            return null;

        return DescribeMovement(nextDirection);
    }

    NavigationEvent DescribeMovement(Zennetia.SyraLor.Routing.Movement nextDirection)
        => new NavigationEvent(nextDirection, MessagesBundle)
        {
            DisplayNameFunc = () => DisplayNameMode
        };

    Zennetia.SyraLor.Routing.Movement NextChainLink(Zennetia.SyraLor.Routing.Movement describing, Zennetia.SyraLor.Routing.Directions iterator)
    {
        IList records = iterator.directs;
        // When describing is not in the list, IndexOf returns -1 and the search starts at the
        // first record.
        int index = records.IndexOf(describing) + 1;
        for (int i = index; i < records.Count; ++i)
            if (records[i] is Zennetia.SyraLor.Routing.Movement)
                return (Zennetia.SyraLor.Routing.Movement)records[i];

        return null;
    }

    bool HandleRouteCalculator()
    {
        // Check we have a destination and calculator
        if (destination == null)
        {
            Directions = null;
            return false;
        }

        // We need a new start point every time for proper recalcing
        RouteCalculator.UpdatePosition(pos);

        // Validate the route, get user's proposed route again if needed
        if(Directions == null || !HasLazyAndIsRouteLegal() || recalc)
        {
            // An explicit request discards the cached departure, so CreateRoute starts again from
            // the current position.
            if(recalc) lastStaticDepartureStop = null;
            recalc = false;
            CreateRoute();
            if(Directions == null)
                return false;
        }

        // Three steps, or about half a second, of lazy description per update keep the route ahead
        // of the vehicle.
        if(!CalculateLazy(3))
        {
            Directions = null;
            return false;
        }

        RouteCandidate candidate = GetRouteCandidateInfo();
        UpdateCourseState(candidate);
        UpdatePosition(candidate);

        // Instructions, totals and arrival are updated only while snapped to the route; off course
        // the last values are kept.
        if (onCourse)
        {
            UpdateDirections(candidate);
            UpdateCurrentAndNext(candidate);
            OnCourseCheck();
            DoArrivalCheck();
        }

        return true;
    }

    private void CreateRoute()
    {
        if (destination == null) return;

        // The departure is reused across recalculations unless it is missing or equal to the
        // destination.
        if (lastStaticDepartureStop == null || lastStaticDepartureStop.Location == destination.Location)
        {
            lastStaticDepartureStop = new RouteStop(pos.location);
            // A starting heading is set only when moving above OffRouteMinSpeed, measured in miles
            // per hour.
            if (MathUtil.ConvertUnits(pos.speed, pos.units, SpeedUnit.MilesPerHour) > OffRouteMinSpeed)
                lastStaticDepartureStop.Heading = (float)pos.heading;

            // Starting at the destination means there is nothing to route; the destination is
            // cleared without raising events.
            if (lastStaticDepartureStop.Location.EqualsNoZ(destination.Location))
            {
                destination = null;
                return;
            }
        }

        // A caller-supplied Departure object is kept but moved to the computed start location.
        if (Departure != null && Departure != lastStaticDepartureStop)
        {
            Departure.Location = lastStaticDepartureStop.Location;
            lastStaticDepartureStop = Departure;
        }

        Directions newRoute;
        try
        {
            RaiseEvent(RouteCalculating);

            // An async calculator is started and read immediately; if it has no Directions yet,
            // the method returns and the route is attempted on a later update.
            if(RouteCalculator is IAsyncRouteCalculator)
            {
                if(!((IAsyncRouteCalculator)RouteCalculator).RecalculateRouteAsync(lastStaticDepartureStop, destination, strategy, RouteProgress))
                    return;
            }

            if(!(RouteCalculator is IAsyncRouteCalculator) && !RouteCalculator.RecalculateRoute(lastStaticDepartureStop, destination, strategy, RouteProgress))
                return;

            newRoute = RouteCalculator.Directions;
            if(newRoute == null)
                return;
        }
        catch(Exception e)
        {
            Log.LogException(e);
            // Goes through the Destination setter, so any simulator is stopped and the calculator
            // reset before RouteFailed is raised.
            Destination = null;
            Directions = null;
            DispatchRouteCalculatorException(e);
            return;
        }

        CalculateRouteStrategyTimes(newRoute);
    }

    private void CalculateRouteStrategyTimes(Directions newRoute)
    {
        // The first calculation describes more eagerly (10 steps) so that a first Movement exists.
        if (!CalculateLazy(10))
        {
            Directions = null;
            return;
        }

        while (newRoute.GetFirstMovement() == null && Move()) ;
        var firstMove = newRoute.GetFirstMovement();

        if(firstMove == null)
        {
            Directions = null;
            return;
        }

        curInstr = DescribeMovement(firstMove);
        nextInstr = DescribeNext(curInstr, newRoute);

        Directions = newRoute;
        // Restarts the grace clock so a new route is not judged off course straight away.
        deviatedTimeMS = updateTimeMS;
        firstRouteSegment = firstMove.Dir.inter;
        // Walks back to the head of the intersection chain so that candidate matching starts at
        // the beginning of the route.
        while (firstRouteSegment.last != null)
            firstRouteSegment = firstRouteSegment.last;

        ISimulatedGps sim = FindSimulator();
        if (sim != null)
            sim.BeginNavigation(Directions.Points);

        // The distance travelled is measured per instruction, so it is reset for the first one.
        dist.ClearFull();

        s_logger.Debug("Instruction: {0}", curInstr);

        // OnCourse is raised here without updating onCourse; UpdateCourseState may raise it again
        // on the next point.
        RaiseEvent(OnCourse);
        DoArrivalCheck();
    }

    private ISimulatedGps FindSimulator()
    {
        IGps device = gps;
        // Unwraps decorators but stops at the first simulator, even if that simulator also wraps
        // another GPS.
        while (device is IGpsWrapper && !(device is ISimulatedGps))
            device = ((IGpsWrapper)device).InnerGps;
        return device as ISimulatedGps;
    }

    private bool HasLazyAndIsRouteLegal()
    {
        var calc = RouteCalculator as ILazyRouteCalculator;
        // Calculators that are not lazy are always treated as legal.
        return calc == null || calc.IsRouteLegal();
    }

    private void UpdateCurrentAndNext(RouteCandidate candidate)
    {
        if (curInstr != null)
        {
            // Switch to the next instruction once the end of the current movement has been passed
            if (GetMetersToTime(curInstr.Dir.LastNode.Description.IntersectionAppearance) <= 0.0)
            {
                s_logger.Debug("Finished instruction: {0}", curInstr);

                DescribeInstructions();
                dist.ClearFull();

                // Chained-junction counting starts again from the segment after the matched one.
                nextDestInters = firstRouteSegment.next;

                s_logger.Debug("Instruction: {0}", curInstr);
                RaiseEvent(MovementListChanged);
            }

            // Stored in radians despite the name; clamped at zero once the point has been passed.
            curInstr.DistanceUntilBeginAppearance = Math.Max(0, GetMetersToTime(curInstr.Dir.BeginAppearance));
            // Holds seconds, not a movement type; OnCourseCheck reads it as the time remaining.
            curInstr.DistanceUntilMovementType = Math.Max(0, GetSecondsToTime(curInstr.Dir.BeginAppearance));
            curInstr.GpsQualityOnCreate = pos.quality;
        }

        dist.Add(candidate.snappedPoint);
        // Runs after dist is updated, so the chain check sees the latest position.
        DescribeCallBackToNextIntersectionAppearanceBeginIfItsAJunction();
    }

    private void DescribeCallBackToNextIntersectionAppearanceBeginIfItsAJunction()
    {
        // The turn count is only lowered while above 1, so it never drops below 1.
        if (nextDestInters != null && curInstr != null && curInstr.m_Number > 1)
        {
            MovementType type = curInstr.Dir.MovementType;
            // Each chained junction within ChainedJunctionMaxTimeToFuture seconds that offers the
            // same turn side lowers the ordinal by one, at most one junction per update.
            if ((type & MovementType.Turn) != 0 && GetSecondsToTime(nextDestInters.IntersectionAppearance) < ChainedJunctionMaxTimeToFuture)
            {
                bool left  = (type & MovementType.Left ) != 0;
                bool right = (type & MovementType.Right) != 0;
                
                if ((left && nextDestInters.Hasleft) || (right && nextDestInters.Hasright))
                {
                    curInstr.m_Number--;
                }

                nextDestInters = nextDestInters.next;
            }
        }
    }

    private void RaiseEvent(NotificationDelegate handler)
    {
        if (handler == null)
            return;

        // Queued notifications capture curInstr now, not when they are raised later.
        if (AutoRaiseEvents)
            handler(this, curInstr);
        else
            delayedActions.Add(new PendingNotification(handler, this, curInstr));
    }

    /// <summary>
    /// Updates the remaining distance and time and checks whether the destination has been reached.
    /// </summary>
    private void OnCourseCheck()
    {
        // On the final movement the per-instruction figures already give the remainder.
        if (curInstr != null && curInstr.Dir.Dir is ArrivalMovementEvent)
        {
            totalDistRem   = curInstr.DistanceUntilBeginAppearance;
            totalTimeRem   = curInstr.DistanceUntilMovementType;
        }
        else
        {
            totalDistRem   = Math.Max(0, GetMetersToTime(Directions.FinalAppearance));
            totalTimeRem   = Math.Max(0, GetSecondsToTimeAfterMeters(Directions.FinalAppearance));
        }

        // Route over
        if (totalDistRem < ArrivedDistanceThresholdInRadians)
        {
            var old = Destination;

            s_logger.Debug("Arrived");
            RaiseEvent(Arrived);

            // An Arrived handler may set a new destination; it is cleared only if it is unchanged.
            if (Destination == old)
                SetDestination(null);
        }
    }

    private void UpdateDirections(RouteCandidate candidate)
    {
        // Fraction along the matched segment; for example, 30 m done of 120 m gives 0.25.
        double arrivalTimeRatio = GetCurrentSegmentRatio(candidate.intersection, candidate.segmentIndex, candidate.snappedPoint);

        LinkCost firstSeg = candidate.intersection.IntersectionAppearance.Cost;

        // The matched intersection is assumed to have a next entry; the weighting runs between the
        // two cumulative costs.
        LinkCost nextSeg = candidate.intersection.next.IntersectionAppearance.Cost;

        // Weighted average of the two costs
        lastStatDistMetersTime = (uint)(firstSeg.Meters * (1 - arrivalTimeRatio) + nextSeg.Meters * arrivalTimeRatio);
        lastStatDistSecsTime = (uint)(firstSeg.Time * (1 - arrivalTimeRatio) + nextSeg.Time * arrivalTimeRatio);
    }

    double GetSecondsToTimeAfterMeters(IntersectionAppearance inter)
    {
        // Costs are in centiseconds. The long cast keeps the difference negative once passed; for
        // example, 12000 - 9000 gives 30 s.
        return ((long)inter.Cost.Time - lastStatDistSecsTime) / 100.0;
    }

    private double GetSecondsToTime(IntersectionAppearance inter)
    {
        var seconds = GetSecondsToTimeAfterMeters(inter);
        Position pos = Position;
        // When moving, the straight-line time to the junction at the current speed is used if it
        // is shorter than the route estimate.
        if(pos.speed > 0)
        {
            double seconds2 = pos.location.DistanceTo(inter.Inter.Location, DistanceUnit.METERS) / MathUtil.ConvertUnits(pos.speed, pos.units, SpeedUnit.MetersPerSecond);
            if(seconds2 < seconds)
                return seconds2;
        }
        return seconds;
    }

    private double GetMetersToTime(IntersectionAppearance inter)
    {
        // Route meters are converted to radians, the unit of totalDistRem and of the arrival
        // threshold.
        return MathUtil.UnitsToRadians((long)inter.Cost.Meters - lastStatDistMetersTime, DistanceUnit.METERS);
    }

    private double GetCurrentSegmentRatio(Zennetia.SyraLor.Routing.IntersectionDescription inter, int idx, LatLon point)
    {
        var cost1 = new DistanceMeter();
        var cost2 = new DistanceMeter();

        int i;
        for (i = 0; i <= idx; i++)
            cost1.Add(inter.outbound.Points[i]);
        cost1.Add(point);

        cost2.Add(point);
        for(i = idx + 1; i < inter.outbound.Points.Length; i++)
            cost2.Add(inter.outbound.Points[i]);

        double d1 = cost1.Distance(DistanceUnit.METERS);
        double d2 = cost2.Distance(DistanceUnit.METERS);

        // A zero-length segment counts as fully traversed.
        if(d1 + d2 != 0)
            return d1 / (d1 + d2);

        return 1.0;
    }

    private void UpdatePosition(RouteCandidate candidate)
    {
        // Snapped position and route heading are used only when on course and aligned; otherwise
        // the raw GPS values are used.
        location = onCourse ? candidate.snappedPoint : pos.location;
        heading = useRouteHeading ? candidate.routeHeading : pos.heading;
        address = GetAddress(location, heading, pos.speed, pos.units);
    }

    /// <summary>
    /// Decides whether the vehicle is on course, raising <see cref="OnCourse"/> or <see cref="OffCourse"/> when that changes,
    /// and requests a new route once the grace time has expired while off course.
    /// </summary>
    private void UpdateCourseState(RouteCandidate candidate)
    {
        // The alignment cutoff is 45 degrees. The candidate's delta is 180 when the vehicle is
        // slow, so the unaligned settings then apply.
        bool aligned = candidate.headingDelta < 45.0;
        double threshold = aligned ? deviationDistanceThreshold : offRouteSnapDistance;
        int graceTimeMS = aligned ? (int)deviationGraceTime.TotalMilliseconds : (int)unalignedOffroutTime.TotalMilliseconds;

        bool withinThreshold = candidate.distanceToRoute < threshold;
        if (withinThreshold)
            deviatedTimeMS = updateTimeMS;

        useRouteHeading = aligned && withinThreshold;
        bool inGraceTime = updateTimeMS < deviatedTimeMS + graceTimeMS;

        if (onCourse != withinThreshold)
        {
            onCourse = withinThreshold;
            RaiseEvent(onCourse ? OnCourse : OffCourse);
        }

        // Recalculation only once the grace time has passed, and only while a geocoded road is
        // within OffRouteSearchMeters of the position; far from any road there is none to route from.
        if (!GeoCodeIsOffRoute && !onCourse && !inGraceTime)
            recalc = true;
    }

    Zennetia.SyraLor.Routing.IntersectionDescription nextDestInters;

    private RouteCandidate GetRouteCandidateInfo()
    {
        RouteCandidate candidate = null;

        DistanceMeter prior = new DistanceMeter();
        prior.Add(pos.location);
        Zennetia.SyraLor.Routing.IntersectionDescription intersection = firstRouteSegment;
        int reverseSteps = 0;
        // Looks back at most one intersection, so a vehicle just before the matched segment can
        // still be matched.
        for (; reverseSteps < 1; reverseSteps++)
        {
            if (intersection.last == null) break;
            intersection = intersection.last;
        }


        // Scores the previous segment and up to five ahead, taking the lowest score.
        for (int j = -reverseSteps; j < 5 && intersection != null && intersection.outbound != null; ++j, intersection = intersection.next)
        {
            LatLon[] points = intersection.outbound.Points;

            if (points.Length > 1)
            {
                int index;
                double unalignedDistInUnits = MathUtil.DistToUnits(MathUtil.Distance(points, out index, pos.location), DistanceUnit.METERS);
                // The index from MathUtil.Distance is the start of the closest line piece, so
                // index + 1 is in range when there are at least 2 points.
                LatLon start = points[index], end = points[index + 1];
                double vectorBearingDifference = 180.0;

                double bearing = pos.heading;

                // Heading is compared only above OffRouteMinSpeed in miles per hour; otherwise the
                // delta stays at 180.
                if(MathUtil.ConvertUnits(pos.speed, pos.units, SpeedUnit.MilesPerHour) > OffRouteMinSpeed && start != end)
                {
                    bearing = MathUtil.GetHeading(start, end);
                    vectorBearingDifference = Math.Abs(MathUtil.HeadingDiff(bearing, pos.heading));
                }

                RouteCandidate candidateAttempt = new RouteCandidate()
                {
                    intersection = intersection,
                    distanceAlong = prior.Distance(DistanceUnit.METERS),
                    distanceToRoute = unalignedDistInUnits,
                    headingDelta = vectorBearingDifference,
                    routeHeading = bearing,
                    snappedPoint = MathUtil.QuickClosestPointOnLine(pos.location, start, end),
                    segmentIndex = index,
                };

                if(candidate == null || candidateAttempt.Score < candidate.Score)
                    candidate = candidateAttempt;

                // Distance along starts counting only after the first forward segment.
                if(j > 0)
                    prior.AddPoints(intersection.outbound.Points);
            }
        }

        bool empty = candidate == null;
        // No segment had two or more points; the match moves one intersection forward and uses the
        // raw position.
        if(empty)
        {
            if(firstRouteSegment.next != null)
                firstRouteSegment = firstRouteSegment.next;

            candidate = new RouteCandidate()
            {
                intersection = firstRouteSegment,
                distanceAlong = 0d,
                distanceToRoute = pos.location.DistanceTo(firstRouteSegment.loc, DistanceUnit.METERS),
                headingDelta = 0d,
                snappedPoint = pos.location,
                segmentIndex = 0
            };
        }
        // The best match becomes the search start for the next update, so the matching only moves
        // by a few segments at a time.
        firstRouteSegment = candidate.intersection;
        return candidate;
    }

    /// <summary>
    /// Snaps the given point to this navigators target point if possible, otherwise  returns the given value.
    /// </summary>
    public LatLon SnapPoint(LatLon point)
    {
        if(destination == null || firstRouteSegment == null)
            return point;

        var points = firstRouteSegment.outbound.points;
        // A single-point segment snaps to that point.
        if(points.Length == 1)
            return points[0];

        int index;
        MathUtil.Distance(points, out index, point);

        return MathUtil.QuickClosestPointOnLine(point, points[index], points[index + 1]);
    }

    bool GeoCodeIsOffRoute
    {
        get
        {
            // A missing address counts as off route.
            return address == null || address.Intersection.DistanceTo(location, DistanceUnit.METERS) > OffRouteSearchMeters;
        }
    }

    private void DoArrivalCheck()
    {
        // Notifications need a current instruction.
        if (curInstr == null)
            return;

        // A handler registered by several notifications is called once per update.
        var stuff = new ArrayList();
        for (int n = 0; n < notifications.Count; n++)
        {
            var notification = (Notification)notifications[n];
            if (stuff.Contains(notification.Handler))
                continue;

            if (notification.ShouldRaise(curInstr, pos, location, dist))
            {
                if(autoRaiseEvents)
                    ((Notification)notifications[n]).Handler(notifications[n], curInstr);
                else
                    delayedActions.Add(new PendingNotification(notification.Handler, notifications[n], curInstr));
                stuff.Add(notification.Handler);
            }
        }
    }

    public DisplayNameMode DisplayNameMode { get; set; }

    #region dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        disposed = true;

        // Also reached from the finalizer; there only the flag and this call matter, and managed
        // objects are left alone.
        GC.SuppressFinalize(this);

        if (disposing)
        {
            if(gps != null)
            {
                gps.Update -= OnGpsPointChanged;
                gps.GPSException -= OnGpsException;
            }

            if(m_RouteCalculator != null)
            {
                m_RouteCalculator.Dispose();
                m_RouteCalculator = null;
            }

            strategy.Dispose();
        }
    }

    ~Navigator()
    {
        Dispose(false);
    }

    public void Render(System.Drawing.Graphics graphics, RenderContext renderContext)
    {
        Zennetia.SyraLor.Routing.Directions dirs = Directions;
        // The route is drawn only while a destination is set and the directions are not empty.
        if (dirs != null && dirs.Count != 0 && Destination != null)
            dirs.Render(graphics, renderContext);
    }

    public RenderMode RequiredRendermodes
    {
        get
        {
            Zennetia.SyraLor.Routing.Directions dirs = Directions;
            if (dirs != null && dirs.Count != 0 && Destination != null)
                return dirs.RequiredRendermodes;
            return RenderMode.None;
        }
    }

    #endregion dispose

    private class PendingNotification
    {
        private NotificationDelegate handler;
        private object sender;
        private NavigationEvent navigationEvent;

        public PendingNotification(NotificationDelegate handler, object sender, NavigationEvent navigationEvent)
        {
            this.handler = handler;
            this.sender = sender;
            this.navigationEvent = navigationEvent;
        }

        public void Raise()
        {
            handler(sender, navigationEvent);
        }
    }

    /// <summary>
    /// One possible match of the position to a route segment; the lowest Score wins.
    /// </summary>
    private class RouteCandidate
    {
        public Zennetia.SyraLor.Routing.IntersectionDescription intersection;
        public double distanceToRoute;
        public double distanceAlong;
        public double headingDelta;
        public LatLon snappedPoint;
        public double routeHeading;
        public int segmentIndex;

        public double Score
        {
            get
            {
                // Favours nearness and penalises heading. The heading delta counts as at least 30;
                // for example, 10 m off, 50 m along and 20 degrees gives 9 + 5 + 30 = 44.
                return distanceToRoute * 0.9 + distanceAlong * 0.1 + MathUtil.Clamp(headingDelta, 30.0, 180.0) * 1.0;
            }
        }
    }
}
}
