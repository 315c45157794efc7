/*
 * Drives turn-by-turn navigation on a map control by tying a Navigator to a MapCtrl. While
 * running, each navigator Update event wakes a background pump thread. That thread adds a point,
 * raises the navigator's events and calls Invalidate, which queues a recalculation onto the map's
 * UI thread. The recalculation picks zoom, perspective, heading and center and pushes address,
 * speed and route text to the status object. The map then calls Render to draw the route, horizon,
 * labels, status and vehicle. The lock on this guards the navigator and drawing, and the
 * zoomLevels lock guards the zoom list, the recalculation flag and the zoom controllers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using IOPath = System.IO.Path;

using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation.Announcements;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Provides a high level interface for performing navigation / turn by turn. The API is not simple, some doc
    /// review and a sample app are highly recommended.
    /// </summary>
    public class NavigationManager : IDisposable, IMapRenderer, IMapMouseHandler
    {
        private const double ZoomCrossover = 1.3;
        /// <summary>
        /// Used as the zoom value of the second default zoom level, a 2D heading-up view.
        /// </summary>
        private const double backDist = 1.5;
        /// <summary>
        /// Starting map zoom and the zoom of the first default level; it matches the default of
        /// m_slowzoom.
        /// </summary>
        private const double slowZoom = 0.2;
        private const double fastZoom = 0.3;
        /// <summary>
        /// Spinner frames shown after the satellite count; GetGpsInfo picks one by PositionNumber
        /// modulo the length, which is 6, so each new fix shows the next frame.
        /// </summary>
        private const string chars = "\t\t/|\\|";

        private MapMode m_mapMode;
        /// <summary>
        /// When set, Render draws the GPS class name in the top-left corner, but only while memory
        /// stats are off.
        /// </summary>
        private bool m_showGpsInfo;
        private bool m_freeLook;
        /// <summary>
        /// Set by Invalidate and cleared by Invalidate_INTERNAL, both under the zoomLevels lock, so
        /// queued UI calls after the first find it false and return at once.
        /// </summary>
        private bool m_recalcMap;
        /// <summary>
        /// The Navigator that owns routing, the GPS and navigation events; its events are raised
        /// only from the pump thread because AutoRaiseEvents is off.
        /// </summary>
        private Navigator m_navigation;
        /// <summary>
        /// Created lazily by the Announcer getter; stays null until first used, and is disposed and
        /// set back to null by a culture change or NullifyAnnouncer.
        /// </summary>
        private IAnnouncer m_announcer;
        private UnitSystem m_units;
        private MessagesBundle m_messages;
        private VehicleMarker m_vehicleIcon;
        private HorizonRenderer m_horizonRenderer;
        /// <summary>
        /// Gate for the whole update cycle: Resume sets it and hooks Update, Suspend clears it and
        /// unhooks, and Invalidate_INTERNAL does nothing while it is false.
        /// </summary>
        private bool running;
        /// <summary>
        /// Snapped point at which cachedAddress was geocoded; a new reverse geocode runs only once
        /// the vehicle moves more than 5 m from it.
        /// </summary>
        private LatLon cachedAddressPoint;
        private GeoCodeFull cachedAddress;
        private bool m_showMemStats;
        private TimeSpan m_lastMapTime;
        /// <summary>
        /// Wakes the pump thread; as an AutoResetEvent, several Update events that arrive while the
        /// thread is busy result in just one more pass.
        /// </summary>
        private AutoResetEvent m_pumpThreadRunNow;
        private string m_lastStatusMessage;
        /// <summary>
        /// When true, text set through SetStatus or SetStatusPhrase stays on screen and the
        /// manager's own status messages are skipped; ClearStatus sets it back to false.
        /// </summary>
        private bool UISetText;
        /// <summary>
        /// The map control; its BeginInvoke carries all recalculation work onto its UI thread.
        /// </summary>
        internal MapCtrl map;
        private INavigationStatus m_statusInfo;
        private bool disposed;
        private SpeedZoomController m_speedZoomer;
        private DistanceZoomController m_NextNavEventZoomer;
        private string langPath;
        private string cultureName;
        private bool debugMode;
        private bool m_forceAnnouncement;
        private DynamicZoomer m_dynamicZoomer;

        /// <summary>
        /// Map zoom used below the crossover speed, when stopped, or with no fix, in CrossoverZoom
        /// mode.
        /// </summary>
        private double m_slowzoom = 0.2;
        private double m_fastzoom = 0.3;
        private bool m_renderHorizon = true;
        /// <summary>
        /// Pixel margin for 2D north-up recentering; at int.MaxValue no position can lie inside the
        /// margins, so the map recenters on every change.
        /// </summary>
        private int m_2DRecenterBorderSize = int.MaxValue;
        /// <summary>
        /// Crossover speed, always stored in km/h; GetZoomCrossoverSpeed and SetZoomCrossoverSpeed
        /// convert at the boundary.
        /// </summary>
        private double m_crossover = 50;
        private MapOrientation m_orientation = MapOrientation.VehicleHeading;
        private bool m_announcerEnabled = true;
        /// <summary>
        /// Zoom levels keyed and sorted by their zoom value, so an index into Values is the zoom
        /// step; the object is also the lock for zoom state and the recalculation flag.
        /// </summary>
        internal SortedList<double, ZoomLevel> zoomLevels = new SortedList<double, ZoomLevel>();
        /// <summary>
        /// Index into zoomLevels.Values, or -1 when none has been chosen; the Zoom setter clamps it
        /// to the list size.
        /// </summary>
        private int m_currentZoom = -1;
        /// <summary>
        /// When set, overrides the perspective that the zoom logic picks, until
        /// UnforceMapPerspective clears it.
        /// </summary>
        private MapPerspective? m_forcedPerspective = null;
        /// <summary>
        /// Cleared by Dispose so the pump thread leaves its loop on its next wake-up.
        /// </summary>
        private bool alive = true;
        /// <summary>
        /// Set once after every pump pass, including passes that caught an exception, so another
        /// thread can wait for one pump cycle to finish.
        /// </summary>
        [Zennetia.SyraLor.Internal.Unobfuscated]
        internal AutoResetEvent PumpedEvent = new AutoResetEvent(false);
        /// <summary>
        /// GPS time at which the last arrival message was stored; that message stays in the status
        /// area for 15 seconds of GPS time after it.
        /// </summary>
        private DateTime m_lastStatusMessageSetTime = DateTime.MinValue;
        private readonly object syncLock = new object();
        private IntersectionLabeller m_intersectionLabeller = new IntersectionLabeller() { Font = new Font(FontFamily.GenericSansSerif, 10f) };
        private Font m_memStatsFont = new Font("Tahoma", 12f, FontStyle.Regular);
        private Brush m_memStatsBrush = Brushes.Red;
        private Brush m_buttonBackBrush = new SolidBrush(Color.FromArgb(128, Color.White));
        private MovementRenderer m_movementArrow = new MovementRenderer();
        private bool m_showMovementArrow = true;

        /// <summary>
        /// Uses debugMode false; the other overloads pass the culture's Name, so all four end in
        /// the last constructor.
        /// </summary>
        public NavigationManager(MapCtrl map, string langPath, string cultureName)
            : this(map, langPath, cultureName, false)
        {
        }

        public NavigationManager(MapCtrl map, string langPath, System.Globalization.CultureInfo culture)
            : this(map, langPath, culture.Name)
        {
        }

        public NavigationManager(MapCtrl map, string langPath, System.Globalization.CultureInfo culture, bool debugMode)
            : this(map, langPath, culture.Name, debugMode)
        {
        }

        public NavigationManager(MapCtrl map, string langPath, string cultureName, bool debugMode)
        {
            // The same bundle serves the navigator's text and the manager's status strings until
            // ChangeCulture replaces it.
            DirectoryMessagesBundle messages = new DirectoryMessagesBundle(langPath, "lang.xml", cultureName, debugMode);
            // A fixed-position GPS gives the navigator a location before SetGps supplies a real
            // receiver; events are held back until the pump thread calls RaiseEvents.
            m_navigation = new Navigator(new StaticGps(34, -118), messages) { AutoRaiseEvents = false };
            m_messages = messages;
            this.langPath = langPath;
            this.cultureName = cultureName;
            this.debugMode = debugMode;
            this.map = map;
            this.map.Zoom = slowZoom;
            m_pumpThreadRunNow = new AutoResetEvent(false);
            m_vehicleIcon = new VehicleMarker(m_navigation);
            m_horizonRenderer = new HorizonRenderer();
            // Goes through the property setter, so Invalidate runs here; the announcer does not
            // exist yet and gets the units when it is created.
            Units = UnitSystem.Metric;

            // Both route calculation and route change use the same handler, which shows a
            // calculating message and repaints.
            m_navigation.RouteCalculating += m_navigation_RouteChanged;
            m_navigation.RouteChanged += m_navigation_RouteChanged;
            m_navigation.Arrived += m_navigation_Arrived;

            // Each notification calls Announce on its trigger, with time warnings 3, 8 and 20
            // seconds before a turn and two distance warnings given in meters; roundabout exits
            // only beep.
            m_navigation.AddNotification(new DepartureNotification(Announce));
            m_navigation.AddNotification(new BeforeTurnTimeNotification(TimeSpan.FromSeconds(3), TimeSpan.Zero, Announce));
            m_navigation.AddNotification(new BeforeTurnTimeNotification(TimeSpan.FromSeconds(8), TimeSpan.Zero, Announce));
            m_navigation.AddNotification(new BeforeTurnTimeNotification(TimeSpan.FromSeconds(20), TimeSpan.Zero, Announce));
            m_navigation.AddNotification(new BeforeTurnDistanceNotification(750, 450, DistanceUnit.METERS, Announce));
            m_navigation.AddNotification(new BeforeTurnDistanceNotification(2000, 1750, DistanceUnit.METERS, Announce));
            m_navigation.AddNotification(new RoundaboutExitNotification(QuickBeep));

            // Goes through the property setter so the GPS type overlay starts hidden.
            ShowGpsType = false;

            m_speedZoomer = new SpeedZoomController();
            m_NextNavEventZoomer = new DistanceZoomController();
            // Must come after both controllers exist, because DynamicZoomer writes straight into
            // them.
            DynamicZoomSettings = new DynamicZoomer(this);

            // Speed levels as percent zoom, speed in km/h and transition time: 120 percent from 45
            // km/h, 140 from 65, 160 from 85; the distance controller uses 75 percent within 150 m
            // of the next event.
            m_speedZoomer.AddLevel(120, 45, TimeSpan.FromSeconds(3));
            m_speedZoomer.AddLevel(140, 65, TimeSpan.FromSeconds(3));
            m_speedZoomer.AddLevel(160, 85, TimeSpan.FromSeconds(3));
            m_NextNavEventZoomer.AddLevel(75, 150, TimeSpan.FromSeconds(3));

            // The three default levels sort as 0.2, 1.5 and 25, so index 0 is close 2.5D
            // heading-up, 1 is 2D heading-up and 2 is wide 2D north-up; the first Add moves Zoom
            // from -1 to 0.
            AddZoomLevel(new ZoomLevel(slowZoom, MapPerspective.TwoPointFiveD, MapOrientation.VehicleHeading));
            AddZoomLevel(new ZoomLevel(backDist, MapPerspective.TwoD, MapOrientation.VehicleHeading));
            AddZoomLevel(new ZoomLevel(25, MapPerspective.TwoD, MapOrientation.North));

            // Hooks the Update event before the pump thread starts, so no update is lost between
            // the two.
            Resume();

            // The thread runs PumpThreadFunction until Dispose clears alive; it is created with
            // Repository.Default.
            Thread pumpThread = GBThread.CreateThread(new ThreadStart(PumpThreadFunction), Repository.Default, "Navigator Pump Thread", ThreadPriority.Normal);
            pumpThread.Start();
        }

        /// <summary>
        /// Occurs when you (The vehicle) have arrived to the destination you were navigated to.
        /// </summary>
        public event EventHandler Arrive;

        /// <summary>
        /// Forwarded from the status object's RequestDirections event through
        /// RequestDirectionsListener.
        /// </summary>
        public event EventHandler RequestDirections;

        /// <summary>
        /// Each of these display setters stores the value and calls Invalidate so the next UI pass
        /// redraws with it.
        /// </summary>
        public bool RenderHorizon
        {
            get { return m_renderHorizon; }
            set
            {
                m_renderHorizon = value;
                Invalidate();
            }
        }
        public HorizonRenderer HorizonRenderer
        {
            get
            {
                return m_horizonRenderer;
            }
        }
        public double SlowZoom
        {
            get
            {
                return m_slowzoom;
            }
            set
            {
                m_slowzoom = value;
                Invalidate();
            }
        }
        public double FastZoom
        {
            get
            {
                return m_fastzoom;
            }
            set
            {
                m_fastzoom = value;
                Invalidate();
            }
        }
        public MapCtrl MapCtrl
        {
            get
            {
                return map;
            }
            set
            {
                map = value;
            }
        }
        /// <summary>
        /// Before returning, drops a TTSAnnouncer when the current country has no language data,
        /// then creates an announcer if there is none; every read runs a reverse geocode through
        /// languageValueIsValid.
        /// </summary>
        public IAnnouncer Announcer
        {
            get
            {
                if (!languageValueIsValid && m_announcer is TTSAnnouncer)
                {
                    NullifyAnnouncer();
                }

                if (m_announcer == null)
                    CreateAndInitializeAnnouncer();

                return m_announcer;
            }
        }

        /// <summary>
        /// Disposes and clears the announcer under syncLock, so a concurrent creation in
        /// CreateAndInitializeAnnouncer cannot interleave.
        /// </summary>
        void NullifyAnnouncer()
        {
            lock (syncLock)
            {
                if (m_announcer != null)
                {
                    m_announcer.Dispose();
                    m_announcer = null;
                }
            }
        }

        /// <summary>
        /// Checks for null again inside the lock, so two threads that both saw null create only one
        /// announcer.
        /// </summary>
        private void CreateAndInitializeAnnouncer()
        {
            lock (syncLock)
            {
                if (m_announcer == null)
                {
                    m_announcer = CreateAnnouncer(langPath, cultureName, debugMode);
                    m_announcer.Units = Units;
                }
            }
        }

        /// <summary>
        /// Subclasses may override this to supply another announcer; the default is a wave-file
        /// announcer with the bell turned off, so QuickBeep makes no sound by default.
        /// </summary>
        protected virtual IAnnouncer CreateAnnouncer(String langPath, String cultureName, bool debugMode)
        {
            return new XmlWaveAnnouncer(langPath, cultureName, debugMode) { BellEnabled = false };
        }

        /// <summary>
        /// True when any SimpleRepository referenced by the current thread's repository has
        /// languages for the country at the navigator's location; false when that location cannot
        /// be geocoded.
        /// </summary>
        bool languageValueIsValid
        {
            get
            {
                Address address = GeoCoder.ReverseGeoCode(m_navigation.Location);
                if (address != null)
                {
                    foreach (Repository repo in Repository.CurrentThreadRepository.GetReferencedRepositories())
                    {
                        SimpleRepository simpleRepo = repo as SimpleRepository;
                        if (simpleRepo != null && simpleRepo.HasLanguages(address.Country))
                            return true;
                    }
                }
                return false;
            }
        }

        public VehicleMarker VehicleIcon
        {
            get
            {
                return m_vehicleIcon;
            }
            set
            {
                m_vehicleIcon = value;
                Invalidate();
            }
        }

        public bool AnnouncerEnabled
        {
            get
            {
                return m_announcerEnabled;
            }
            set
            {
                m_announcerEnabled = value;
            }
        }

        public Navigator Navigator
        {
            get
            {
                return m_navigation;
            }
        }
        /// <summary>
        /// The announcer is updated here only if it already exists; one created later picks up the
        /// value in CreateAndInitializeAnnouncer.
        /// </summary>
        public UnitSystem Units
        {
            get
            {
                return m_units;
            }
            set
            {
                m_units = value;
                if (m_announcer != null) m_announcer.Units = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Read by the CrossoverZoom path and by RecenterMap's border test; the fixed and dynamic
        /// zoom paths take orientation from the zoom level instead.
        /// </summary>
        public MapOrientation Orientation
        {
            set
            {
                m_orientation = value;
                Invalidate();
            }
            get
            {
                return m_orientation;
            }
        }

        public MapMode MapControlMode
        {
            get
            {
                return m_mapMode;
            }
            set
            {
                m_mapMode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Values at or above the count clamp to the last index and negative values to 0, or to -1
        /// when the list is empty; with three levels, 5 becomes 2 and -3 becomes 0.
        /// </summary>
        public int Zoom
        {
            get
            {
                return m_currentZoom;
            }
            set
            {
                lock (zoomLevels)
                {
                    if (value < zoomLevels.Count)
                    {
                        if (value >= 0)
                        {
                            m_currentZoom = value;
                        }
                        else
                        {
                            m_currentZoom = Math.Min(0, zoomLevels.Count - 1);
                        }
                    }
                    else
                    {
                        m_currentZoom = zoomLevels.Count - 1;
                    }
                }

                Invalidate();
            }
        }
        /// <summary>
        /// Returns null while the index is outside the list, for example -1 before any level is
        /// added.
        /// </summary>
        public ZoomLevel CurrentZoom
        {
            get
            {
                lock (zoomLevels)
                {
                    if (Zoom >= 0 && Zoom < zoomLevels.Count)
                        return zoomLevels.Values[Zoom];
                }
                return null;
            }
        }

        public bool ShowMemoryStats
        {
            get
            {
                return m_showMemStats;
            }
            set
            {
                m_showMemStats = value;
                Invalidate();
            }
        }

        public bool ShowGpsType
        {
            get
            {
                return m_showGpsInfo;
            }
            set
            {
                m_showGpsInfo = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Copied from the map during each recalculation that has a valid fix.
        /// </summary>
        public TimeSpan LastMapTime
        {
            get { return m_lastMapTime; }
        }
        public INavigationStatus StatusInfo
        {
            get { return m_statusInfo; }
        }

        /// <summary>
        /// Toggle free look navigation.  If free look is enabled, the view will
        /// not automatically update according to changing position.
        /// </summary>
        public bool FreeLook
        {
            // While true, Invalidate_INTERNAL leaves the map's zoom, center, heading and
            // perspective alone, though status text still updates.
            set
            {
                m_freeLook = value;
                Invalidate();
            }
            get
            {
                return m_freeLook;
            }
        }

        /// <summary>
        /// Passed to SayMovement by Announce; ForceAnnounce always passes true regardless of it.
        /// </summary>
        protected bool ForceAnnouncement
        {
            set
            {
                m_forceAnnouncement = value;
            }
            get
            {
                return m_forceAnnouncement;
            }
        }

        /// <summary>
        /// If the current time update puts the map object within this number of pixels of the edge of the 
        /// screen (in 2D mode), recenter the screen on the new position.  
        /// The maximum size is 2147483647 which technically shouldn't require re-centering anyway.
        /// </summary>
        public int TwoDRecenterBorderSize
        {
            // Applied by RecenterMap only in 2D with the Orientation property set to North.
            get
            {
                return m_2DRecenterBorderSize;
            }
            set
            {
                m_2DRecenterBorderSize = value;
                Invalidate();
            }
        }
        #region Public Functions

        /// <summary>
        /// Changes the culture.
        /// NavigationManager must be suspended to change culture.
        /// See <see cref="NavigationManager.Suspend"/>.
        /// The culture change will not be applied until NavigationManager.Resume is called.
        /// </summary>
        /// <param name="langPath"></param>
        /// <param name="cultureName"></param>
        /// <param name="debugMode"></param>
        public void ChangeCulture(string langPath, string cultureName, bool debugMode)
        {
            // Throws while running; call Suspend first, then Resume after the change.
            if (running)
                throw new NavigationManagerNotSuspendedException("Cannot set change culture unless NavigationManager is suspended.");

            // The announcer is disposed and dropped so the next Announcer read builds one for the
            // new culture.
            if (m_announcer != null)
            {
                m_announcer.Dispose();
                m_announcer = null;
            }

            this.langPath = langPath;
            this.cultureName = cultureName;
            this.debugMode = debugMode;

            // A fresh bundle is given to both the navigator and a default status object, so their
            // text follows the new culture.
            m_messages = new DirectoryMessagesBundle(langPath, "lang.xml", cultureName, debugMode);

            if (m_navigation != null)
            {
                m_navigation.MessagesBundle = m_messages;
            }

            if (m_statusInfo != null)
            {
                // Status objects of other types keep whichever bundle they had.
                if (m_statusInfo is DefaultNavigationStatus)
                    (m_statusInfo as DefaultNavigationStatus).MessagesBundle = m_messages;
            }
        }

        /// <summary>
        /// Changes the culture.
        /// NavigationManager must be suspended to change culture.
        /// See <see cref="NavigationManager.Suspend"/>.
        /// The culture change will not be applied until NavigationManager.Resume is called.
        /// </summary>
        /// <param name="langPath"></param>
        /// <param name="culture"></param>
        /// <param name="debugMode"></param>
        public void ChangeCulture(string langPath, System.Globalization.CultureInfo culture, bool debugMode)
        {
            ChangeCulture(langPath, culture.Name, debugMode);
        }

        /// <summary>
        /// Resumes the NavigationManager
        /// </summary>
        public void Resume()
        {
            // Calling it again while running does nothing, so the handler is never attached twice.
            if (!running && m_navigation != null)
            {
                m_navigation.Update += MapUpdated;
                running = true;
            }
        }

        /// <summary>
        /// Suspends the NavigationManager. The state can be brough back from suspension by calling
        /// <see cref="NavigationManager.Resume"/>
        /// </summary>
        public void Suspend()
        {
            // Clears running before unhooking, so an Update already in flight does not wake the
            // pump.
            if (running && m_navigation != null)
            {
                running = false;
                m_navigation.Update -= MapUpdated;
            }
        }

        /// <summary>
        /// Builds the GPS line for the status area: a searching message framed by a dash count that
        /// cycles with each fix, a drive-to-street message when a destination has no directions
        /// yet, or the satellite count followed by a spinner frame.
        /// </summary>
        private string GetGpsInfo()
        {
            Position pos = m_navigation.Gps.Position;

            if (pos.quality.Mode == GpsFixType.FixNone)
            {
                // The dash count is PositionNumber mod 3 plus 1; position 4 gives 2 dashes on each
                // side, so the text visibly pulses while searching.
                return string.Format("{0} {1} {0}", "-".PadLeft(pos.PositionNumber % 3 + 1, '-'), m_messages.GetString("Strings", "gb_searching_for_gps", null));
            }
            else if (m_navigation.Destination != null && m_navigation.Directions == null)
            {
                return m_messages.GetString("Strings", "gb_drive_to_street", null);
            }
            else
            {
                return string.Format("{0} {1}",
                    m_messages.GetString("Strings", "gb_num_satellites", pos.quality),
                    chars[pos.PositionNumber % chars.Length]);
            }
        }

        /// <summary>
        /// Adds a zoom level to the list of zoom levels for this NavigationManager.
        /// </summary>
        /// <param name="zoom">ZoomLevel to add to list.</param>
        public void AddZoomLevel(ZoomLevel zoom)
        {
            lock (zoomLevels)
            {
                zoomLevels.Add(zoom.Zoom, zoom);
                // The first level added selects index 0.
                if (Zoom < 0)
                    Zoom = 0;
            }

            Invalidate();
        }
        /// <summary>
        /// Removes a zoom level from the list of zoom levels for this NavigationManager.
        /// </summary>
        /// <param name="zoom">ZoomLevel to remove from the list.</param>
        public void RemoveZoomLevel(ZoomLevel zoom)
        {
            // Removes by zoom value, so any level with the same zoom matches; afterwards the index
            // is pulled back inside the shortened list.
            lock (zoomLevels)
            {
                zoomLevels.Remove(zoom.Zoom);
                if (Zoom >= zoomLevels.Count)
                    Zoom = zoomLevels.Count - 1;
            }

            Invalidate();
        }

        /// <summary>
        /// Replaces all levels at once; initialZoom goes through the Zoom setter, so with 3 levels
        /// an initialZoom of 7 selects index 2.
        /// </summary>
        public void ReplaceZoomLevels(ZoomLevel[] zooms, int initialZoom)
        {
            lock (zoomLevels)
            {
                // The sort check comes before the list is cleared, so an unsorted array leaves the
                // levels and the current index as they were.
                if (!IsSortedAscending(zooms))
                    throw new UnexpectedArgumentException("zooms must be sorted in ascending order");
                zoomLevels.Clear();
                for (int i = 0; i < zooms.Length; i++)
                    zoomLevels.Add(zooms[i].Zoom, zooms[i]);

                Zoom = initialZoom;
            }

            Invalidate();
        }

        /// <summary>
        /// Strict check: equal neighbours fail too, because equal zoom values would collide as
        /// keys.
        /// </summary>
        private static bool IsSortedAscending(ZoomLevel[] zooms)
        {
            for (int i = 0; i < zooms.Length - 1; i++)
                if (zooms[i].Zoom >= zooms[i + 1].Zoom)
                    return false;
            return true;
        }

        /// <summary>
        /// Gets the list of zoomlevels for this NavigationManager.
        /// </summary>
        public IList<ZoomLevel> ZoomLevels
        {
            // Returns a copy taken under the lock, so callers can enumerate it while levels
            // change.
            get
            {
                IList<ZoomLevel> zooms;
                lock (zoomLevels)
                {
                    zooms = new List<ZoomLevel>(zoomLevels.Values);
                }
                return zooms;
            }
        }
        /// <summary>
        /// Clears the list of zoom levels for this NavigationManager.
        /// </summary>
        public void ClearZoomLevels()
        {
            // The list is empty once this returns; CurrentZoom then yields null and recalculation
            // falls back to the crossover zoom path.
            lock (zoomLevels)
            {
                Zoom = -1;
                zoomLevels.Clear();
            }

            Invalidate();
        }
        /// <summary>
        /// With the default 50 km/h, asking in miles per hour gives about 31.
        /// </summary>
        public double GetZoomCrossoverSpeed(SpeedUnit units)
        {
            return MathUtil.ConvertUnits(m_crossover, SpeedUnit.KilometersPerHour, units);
        }
        public void SetZoomCrossoverSpeed(double speed, SpeedUnit units)
        {
            m_crossover = MathUtil.ConvertUnits(speed, units, SpeedUnit.KilometersPerHour);
            Invalidate();
        }
        public void UnforceMapPerspective()
        {
            m_forcedPerspective = null;
            Invalidate();
        }
        public void ForceMapPerspective(MapPerspective persp)
        {
            m_forcedPerspective = persp;
            Invalidate();
        }

        /// <summary>
        /// Queues the call onto the map's UI thread and returns at once; a failed BeginInvoke, for
        /// example when the control cannot accept calls, is logged instead of thrown.
        /// </summary>
        private void YieldMapControlCall(Action fn)
        {
            try
            {
                map.BeginInvoke(fn);
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }

        /// <summary>
        /// Invalidates (basicly updates) the next time a renderer is run through this new data.
        /// </summary>
        public void Invalidate()
        {
            // The flag is set under the lock before the UI-thread call is queued, so several
            // Invalidate calls in a row collapse into one recalculation. It is the zoomLevels lock,
            // not this: the zoom-level methods call Invalidate holding zoomLevels, and the
            // recalculation holds this while it takes zoomLevels.
            lock (zoomLevels)
            {
                m_recalcMap = true;
            }

            YieldMapControlCall(Invalidate_INTERNAL);
        }
        /// <summary>
        /// Runs on the map's UI thread; it computes zoom, perspective, heading and center,
        /// refreshes the status object, then repaints the map.
        /// </summary>
        private void Invalidate_INTERNAL()
        {
            lock (zoomLevels)
            {
                if (!m_recalcMap)
                    return;
                m_recalcMap = false;
            }

            // The flag is already cleared, so an update that arrived while suspended is not
            // replayed on Resume until the next Invalidate.
            if (!running)
                return;

            lock (this)
            {
                // Holding this keeps the pump thread's AddPoint from changing the navigator during
                // the calculation.
                Position position = m_navigation.Position;

                double newZoom = map.Zoom;
                double kphSpeed = MathUtil.ConvertUnits(position.speed, position.units, SpeedUnit.KilometersPerHour);

                MapOrientation orient = Orientation;

                // Default for the crossover path: north-up shows flat 2D and any other orientation
                // 2.5D.
                MapPerspective newPersp = orient == MapOrientation.North ? MapPerspective.TwoD : MapPerspective.TwoPointFiveD;
                MapPerspective defaultPersp = MapPerspective.TwoD;


                lock (zoomLevels)
                {
                    if (zoomLevels.Count > 0)
                    {
                        ZoomLevel current = zoomLevels.Values[m_currentZoom];
                        if (current != null)
                            defaultPersp = current.Perspective;
                    }
                }

                // CrossoverZoom mode, and any mode when no levels exist, chooses between two zoom
                // values by speed alone; at 60 km/h with the default 50 km/h crossover the fast
                // zoom 0.3 is used.
                if (MapControlMode == MapMode.CrossoverZoom || zoomLevels.Count == 0)
                {
                    // Speeds under 5 km/h, no fix or an invalid location keep the slow zoom, so
                    // GPS jitter while stopped does not switch zoom.
                    if (position.quality.Mode == GpsFixType.FixNone || !position.location.IsValid || kphSpeed < 5)
                    {
                        newZoom = m_slowzoom;
                    }
                    else if (kphSpeed < m_crossover)
                    {
                        newZoom = m_slowzoom;
                    }
                    else
                    {
                        newZoom = m_fastzoom;
                    }
                }
                else if (MapControlMode == MapMode.DynamicZooms && defaultPersp == MapPerspective.TwoPointFiveD)
                {

                    // With no upcoming event the distance stays at double.MaxValue, which the
                    // distance controller treats as far from any event.
                    double distanceToNextRenderableEvent = double.MaxValue;

                    if (Navigator.CurrentNavigationEvent != null)
                    {
                        distanceToNextRenderableEvent = position.location.DistanceTo(Navigator.CurrentNavigationEvent.Dir.Location, DistanceUnit.METERS);
                    }

                    lock (zoomLevels)
                    {
                        // Both controllers move toward the level for the current speed and event
                        // distance; their percent values are combined with the level's zoom below.
                        m_speedZoomer.SelectLevel(kphSpeed);
                        m_NextNavEventZoomer.SelectLevel(distanceToNextRenderableEvent);
                    }

                    //zoom
                    orient = this.CurrentZoom.Orientation;
                    newPersp = this.CurrentZoom.Perspective;

                    // In TwoPoint5DOnly mode a 2D level keeps its plain zoom; AnyPerspective lets
                    // the percentages scale 2D levels too.
                    if (newPersp == MapPerspective.TwoPointFiveD ||
                        this.DynamicZoomSettings.PerspectiveMode == DynamicZoomer.PerspectiveModes.AnyPerspective)
                    {
                        //force 2 point 5d only in 2 point 5d mode - don't generate a 100% zoom in 2d mode
                        newZoom = CurrentZoom.Zoom *
                            m_speedZoomer.CurrentPercentZoom *
                            m_NextNavEventZoomer.CurrentPercentZoom;
                    }
                    else
                    {
                        newZoom = CurrentZoom.Zoom;
                    }
                }
                else
                {

                    // FixedZooms and ManualZoom, and DynamicZooms on a 2D level, use the selected
                    // level's zoom, orientation and perspective unchanged.
                    lock (zoomLevels)
                    {
                        ZoomLevel level = zoomLevels.Values[Zoom];
                        newZoom = level.Zoom;
                        orient = level.Orientation;
                        newPersp = level.Perspective;
                    }
                }

                // ManualZoom still takes orientation and perspective from the level but leaves the
                // zoom to the user.
                if (newZoom != map.Zoom && !m_freeLook && MapControlMode != MapMode.ManualZoom)
                    map.Zoom = newZoom;

                // Centering, heading, perspective and the address cache refresh only with a fix
                // and a valid location; otherwise the last cached address keeps being shown.
                if (position.quality.Mode != GpsFixType.FixNone && position.location.IsValid)
                {
                    if (m_navigation.Location.IsValid)
                    {
                        LatLon location = m_navigation.Location;
                        if (!m_freeLook)
                        {
                            RecenterMap(m_navigation.Location, m_navigation.Heading, position.speed, position.units);

                            if (orient == MapOrientation.VehicleHeading)
                                map.Heading = m_navigation.Heading;
                            else
                                map.Heading = 0;
                            if (m_forcedPerspective != null)
                                map.Perspective = m_forcedPerspective.Value;
                            else
                                map.Perspective = newPersp;
                        }

                        this.m_lastMapTime = map.LastMapTime;

                        // The address is looked up at the point snapped to the road, not the raw
                        // GPS point.
                        location = m_navigation.SnapPoint(location);

                        // Reverse geocoding is skipped until the snapped point is more than 5 m
                        // from the last lookup; for example, a 3 m move keeps the old address.
                        if (cachedAddress == null || !cachedAddressPoint.IsValid || location.DistanceTo(cachedAddressPoint, DistanceUnit.METERS) > 5)
                        {
                            cachedAddress = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { Heading = position.heading });

                            cachedAddressPoint = location;
                        }
                    }
                }

                Address cachedStreetAddress = null;
                int cachedImpliedSpeedLimit = -1;
                bool cachedSpeedLimitIsPosted = false;
                // Without street data the speed shows in the user's units and the limit stays -1,
                // meaning unknown.
                SpeedUnit cachedSpeedUnit = m_units == UnitSystem.Metric ? SpeedUnit.KilometersPerHour : SpeedUnit.MilesPerHour;

                if (cachedAddress != null)
                {
                    cachedStreetAddress = cachedAddress.Address;
                    if (cachedAddress.StreetLink != null)
                    {
                        cachedImpliedSpeedLimit = cachedAddress.StreetLink.Flags.ImpliedSpeedLimit;
                        cachedSpeedLimitIsPosted = cachedAddress.StreetLink.Flags.SpeedLimitSource == SpeedLimitSource.Posted;
                        // A street link switches the display to the street's own unit, mph unless
                        // flagged km/h; at 50 mph on a km/h street the speed shows as 80.
                        cachedSpeedUnit = SpeedUnit.MilesPerHour;
                        if (cachedAddress.StreetLink.Flags.SPEED_UNITS == SpeedUnit.KilometersPerHour)
                            cachedSpeedUnit = SpeedUnit.KilometersPerHour;
                    }
                }

                if (m_statusInfo != null)
                {
                    m_statusInfo.SetAddress(cachedStreetAddress, m_navigation.DisplayNameMode);
                    if (m_navigation.Gps != null)
                        m_statusInfo.SetGpsInfo(GetGpsInfo());
                    m_statusInfo.SetSpeed(cachedImpliedSpeedLimit, cachedSpeedLimitIsPosted, (int)Math.Round(MathUtil.ConvertUnits(
                        position.speed, position.units, cachedSpeedUnit), 0), cachedSpeedUnit);

                    // With an upcoming event and a destination, the instruction, distance to it,
                    // ETA, remaining distance and turn icon are shown.
                    if (m_navigation.CurrentNavigationEvent != null && m_navigation.Destination != null)
                    {
                        if (!UISetText)
                            m_statusInfo.SetStatusMessage(m_messages.GetString("Strings", "gb_ready", null), "");

                        m_statusInfo.SetInstruction(
                            m_messages.GetString(
                            "Strings", "gb_dist", DistanceFormatter.Format(m_navigation.CurrentNavigationEvent.GetDistance(DistanceUnit.RADIANS),
                            Units))
                            , m_navigation.CurrentNavigationEvent.ToString()
                            );

                        m_statusInfo.SetEta(m_navigation.TotalTimeRemaining, m_messages.GetString(
                            "Strings", "gb_dist", DistanceFormatter.Format(m_navigation.GetTotalDistanceRemaining(DistanceUnit.RADIANS),
                            Units)));

                        m_statusInfo.SetUpcomingTurn(m_navigation.CurrentNavigationEvent);
                    }
                    else
                    {
                        m_statusInfo.HideInstructions();
                        m_statusInfo.HideEta();
                        m_statusInfo.HideUpcomingTurn();

                        // Without instructions, the message is chosen in order: calculating when a
                        // destination exists, the arrival message within 15 seconds of GPS time
                        // after arrival, otherwise ready with navigation shown as off.
                        if (m_navigation.Destination != null)
                        {
                            if (!UISetText)
                                m_statusInfo.SetStatusMessage(m_messages.GetString("Strings", "gb_calculating_route", null), "");
                        }
                        else if (m_navigation.Gps != null && m_navigation.Gps.Position.time - m_lastStatusMessageSetTime < TimeSpan.FromSeconds(15))
                        {
                            if (!UISetText)
                                m_statusInfo.SetStatusMessage("", m_lastStatusMessage);
                        }
                        else
                        {
                            if (!UISetText)
                                m_statusInfo.SetStatusMessage(m_messages.GetString("Strings", "gb_ready", null), "");
                            m_statusInfo.SetNavigationOff();
                        }
                    }
                }
            }

            // Repaints even when suspended or when the status object is absent.
            map.Invalidate(false);
        }

        private string GetMemStatsString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.CurrentCulture.NumberFormat, "\nPrevious Map Time: {0:0}ms\nMap Zoom: {1}\nMap Size: {2} {3}",
                map.LastMapTime.TotalMilliseconds, map.Zoom, map.Width, map.Height
            );
            return sb.ToString();
        }

        /// <summary>
        /// Moves the map center ahead of the vehicle along its heading so more of the road ahead is
        /// visible; speed and its unit are accepted but not used here.
        /// </summary>
        protected void RecenterMap(LatLon location, double heading, double speed, SpeedUnit speedUnits)
        {
            int prevx, prevy, newx, newy;

            double pixelSizeMeters = map.PixelSizeMeters;
            LatLon newLocation;
            if (map.Perspective == MapPerspective.TwoPointFiveD && pixelSizeMeters > 0)
            {
                // In 2.5D the center goes about a seventh of the map height ahead: a
                // 700-pixel-high map at 2 m per pixel puts it 200 m ahead.
                newLocation = MathUtil.MoveAhead(location, heading, map.Height / 7 * pixelSizeMeters, DistanceUnit.METERS);
            }
            else if (pixelSizeMeters > 0)
            {
                // In 2D it goes a tenth of the shorter side: 800 by 600 pixels at 2 m per pixel
                // gives 60 pixels, or 120 m.
                newLocation = MathUtil.MoveAhead(location, heading, Math.Min(map.Width, map.Height) / 10 * pixelSizeMeters, DistanceUnit.METERS);
            }
            else
            {
                // Without a pixel size the center is the vehicle itself.
                newLocation = location;
            }

            map.LatLontoXY(out prevx, out prevy, map.Center);
            map.LatLontoXY(out newx, out newy, newLocation);

            // Skips the update when the new center maps to the same pixel, avoiding redraws for
            // sub-pixel movement.
            if (prevy == newy && prevx == newx)
                return;

            // In 2D north-up the map stays still while the new center lies more than
            // TwoDRecenterBorderSize pixels inside every edge.
            if (map.Perspective == MapPerspective.TwoD && MapOrientation.North == m_orientation &&
                newx > TwoDRecenterBorderSize && newx < map.Width - TwoDRecenterBorderSize &&
                newy > TwoDRecenterBorderSize && newy < map.Height - TwoDRecenterBorderSize)
            {
                return;
            }

            if (newLocation.IsValid)
                map.Center = newLocation;

        }

        #endregion

        #region Internal Functions
        /// <summary>
        /// Wired to the navigator's Update event by Resume; it only signals the pump thread so the
        /// navigator's thread is not blocked.
        /// </summary>
        private void MapUpdated(object sender, EventArgs ea)
        {
            if (running)
                m_pumpThreadRunNow.Set();
        }
        /// <summary>
        /// The loop runs one pass per wake-up: add a point under the lock, raise events outside it,
        /// then request a redraw and signal PumpedEvent.
        /// </summary>
        private void PumpThreadFunction()
        {
            while (alive)
            {
                m_pumpThreadRunNow.WaitOne();
                if (!alive)
                    return;
                try
                {
                    lock (this)
                    {
                        // Dispose may have run while this thread waited for the lock.
                        if (!alive)
                            return;
                        m_navigation.AddPoint();
                        // While running the intersection labels follow the vehicle; Render moves
                        // them to the map center only while suspended.
                        m_intersectionLabeller.UpdatePosition(m_navigation.Location, m_navigation.Heading);
                    }
                    // Events run outside the lock, so handlers such as Announce and Arrived run
                    // without holding it.
                    m_navigation.RaiseEvents();
                }
                catch (OutOfMemoryException)
                { }
                catch (GeoStreamRPCException e)
                {
                    // Shown from the pump thread itself; the loop continues once the box closes.
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }

                try
                {
                    Invalidate();
                }
                catch (MessagesBundleException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.ToString());
                }

                PumpedEvent.Set();
            }
        }
        /// <summary>
        /// Called by the navigation notifications; the next event is passed along so the announcer
        /// can mention the turn after this one.
        /// </summary>
        public void Announce(object sender, NavigationEvent evt)
        {
            QueueSpeech(delegate { Announcer.SayMovement(evt, m_navigation.NextNavigationEvent, m_forceAnnouncement); });
        }
        public void ForceAnnounce(object sender, NavigationEvent evt)
        {
            QueueSpeech(delegate { Announcer.SayMovement(evt, m_navigation.NextNavigationEvent, true); });
        }

        public void QuickBeep(object sender, NavigationEvent evt)
        {
            QueueSpeech(
                delegate
                {
                    if (Announcer.BellEnabled)
                        Announcer.Bell();
                });
        }

        /// <summary>
        /// Runs the action at once on the calling thread, usually the pump thread; nothing happens
        /// while announcements are disabled, and errors are swallowed unless debugMode is on.
        /// </summary>
        private void QueueSpeech(Action speech)
        {
            if (AnnouncerEnabled)
            {
                try
                {
                    speech();
                }
                catch (Exception)
                {
                    if (debugMode)
                        throw;
                }
            }
        }

        /// <summary>
        /// The status message is set on the UI thread, and only if no user text is being held by
        /// UISetText.
        /// </summary>
        void m_navigation_RouteChanged(object sender, NavigationEvent evt)
        {
            YieldMapControlCall(delegate
                {
                    if (m_statusInfo != null && !UISetText)
                        m_statusInfo.SetStatusMessage("Calculating Route", "");

                    map.Invalidate(false);
                });
        }
        void m_navigation_Arrived(object sender, NavigationEvent gap)
        {
            // The arrival message and its GPS time are kept so the recalculation shows it for the
            // next 15 seconds of GPS time.
            QueueSpeech(delegate { Announcer.SayArrival(gap); });

            m_lastStatusMessage = gap.ToString();
            m_lastStatusMessageSetTime = m_navigation.Gps.Position.time;

            // Arrive is raised on the UI thread, with null sender and arguments.
            YieldMapControlCall(delegate
                {
                    if (Arrive != null)
                        Arrive(null, null);
                });
        }
        #endregion

        #region Interface Functions
        /// <summary>
        /// Sets the status info using a string.
        /// </summary>
        /// <param name="text">The string to display.</param>
        public void SetStatus(string text)
        {
            // Holds this text against the manager's own messages until ClearStatus; without a
            // status object nothing is held.
            if (m_statusInfo != null)
            {
                m_statusInfo.SetStatusMessage(text, "");
                UISetText = true;
            }

            // Pumps pending window messages so the text paints even when called from a busy UI
            // handler.
            System.Windows.Forms.Application.DoEvents();
        }
        public void SetStatusPhrase(string phrase)
        {
            if (m_statusInfo != null)
            {
                m_statusInfo.SetStatusMessage(m_messages.GetString("Strings", phrase, null), "");
                UISetText = true;
            }

            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// Lets the next recalculation replace the status message again.
        /// </summary>
        public void ClearStatus()
        {
            UISetText = false;
        }
        /// <summary>
        /// Unhooks the old status object's RequestDirections before hooking the new one, so a
        /// status object is never subscribed twice; null removes it.
        /// </summary>
        public void SetControls(INavigationStatus status)
        {
            if (m_statusInfo != null)
            {
                m_statusInfo.RequestDirections -= RequestDirectionsListener;
            }

            m_statusInfo = status;

            if (m_statusInfo != null)
            {
                m_statusInfo.RequestDirections += RequestDirectionsListener;
            }
        }

        private void RequestDirectionsListener(object sender, EventArgs ea)
        {
            EventHandler rdirs = RequestDirections;
            if (rdirs != null)
                rdirs(sender, ea);
        }

        /// <summary>
        /// Sets the GPS to use.
        /// </summary>
        /// <param name="gps"></param>
        public void SetGps(IGps gps)
        {
            // The old receiver is powered down before the swap; gps must be non-null since PowerUp
            // is called on it, and ClearGps is the way to remove one.
            if (m_navigation.Gps != null)
            {
                m_navigation.Gps.PowerDown();
            }

            m_navigation.Gps = gps;

            gps.PowerUp();
        }
        /// <summary>
        /// Sets the destination (free-space) attempts to auto-snap to the nearest road link the navigator sees.
        /// </summary>
        /// <param name="location"></param>
        public void SetDestination(LatLon location)
        {
            // Wraps the point in a new route stop; the navigator then calculates a route, which
            // raises RouteCalculating.
            m_navigation.Destination = new RouteStop(location);
        }

        /// <summary>
        /// Loads a routing profile from the specified filename, Country doesn't matter all Xpedite profiles 
        /// should share the same speed profiles, popular countries can it's own speed profile though.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="country"></param>
        public void LoadRoutingProfile(string filename, Country country)
        {
            StreamReader sr = new StreamReader(filename);
            SpeedUnit speedUnits = SpeedUnit.MilesPerHour;
            try
            {
                speedUnits = (SpeedUnit)Enum.Parse(typeof(SpeedUnit), sr.ReadLine(), true);
            }
            catch (ArgumentException)
            {
            }
            RoutingProfile profile = new RoutingProfile();
            // Up to 6 further lines, numbered 1 to 6, each with up to 7 comma-separated speeds
            // numbered 1 to 7; for example the third value on the second line sets entry 3, 2.
            for (int j = 1; j < 7 && !sr.EndOfStream; j++)
            {
                string busy = sr.ReadLine();
                string[] parts = busy.Split(',');
                for (int i = 1; i < 8 && i - 1 < parts.Length; i++)
                {
                    // Parsed with the current culture, so the decimal separator follows the system
                    // settings.
                    double speed = Double.Parse(parts[i - 1]);
                    profile.SetSpeed(i, j, speed, speedUnits);
                }
            }
            // Replaces the strategy's profile for that country.
            m_navigation.Strategy.SetProfile(country, profile);
            sr.Close();
        }
        /// <summary>
        /// Stop navigation (destroys the destination).
        /// </summary>
        public void Stop()
        {
            m_navigation.Destination = null;
        }

        /// <summary>
        /// Clear the GPS from the navigation object, leaving the last known location detectable.
        /// </summary>
        public void ClearGps()
        {
            // The receiver is powered down first; the navigator keeps its last location.
            if (m_navigation.Gps != null)
            {
                m_navigation.Gps.PowerDown();
            }

            m_navigation.Gps = null;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path stops the pump thread and releases the navigator and announcer;
        /// the finalizer path just marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                alive = false;
                Suspend();
                // Wakes the waiting pump thread, which sees alive false and returns.
                m_pumpThreadRunNow.Set(); // Causes pump thread to shut down.
                // Under the pump thread's lock, so an AddPoint in progress ends first.
                lock (this)
                {
                    m_navigation.Dispose();
                }
                if (m_announcer != null)
                    m_announcer.Dispose();
            }
            disposed = true;
        }

        ~NavigationManager()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Exposes dynamic-zoom settings; each change goes into the parent's speed and distance
        /// controllers under the parent's zoomLevels lock.
        /// </summary>
        public class DynamicZoomer
        {
            public enum PerspectiveModes : int
            {
                /// <summary>
                /// The zooms only apply when in 2.5D mode
                /// </summary>
                TwoPoint5DOnly = 0,
                /// <summary>
                /// The zooms apply in 2D or 2.5D mode with no zoom change on perspective change
                /// </summary>
                AnyPerspective = 1
            }

            NavigationManager m_parent;
            PerspectiveModes m_perspectiveMode;
            SpeedValue m_hysteresisLimit;

            internal DynamicZoomer(NavigationManager parent)
            {
                this.m_parent = parent;
            }

            public PerspectiveModes PerspectiveMode
            {
                get
                {
                    lock (m_parent.zoomLevels)
                    {
                        return m_perspectiveMode;
                    }
                }
                set
                {
                    lock (m_parent.zoomLevels)
                    {
                        m_perspectiveMode = value;
                    }
                }
            }

            /// <summary>
            /// Stored as given but passed to the speed controller in km/h.
            /// </summary>
            public SpeedValue HysteresisLimit
            {
                get { return m_hysteresisLimit; }
                set
                {
                    m_hysteresisLimit = value;
                    lock (m_parent.zoomLevels)
                    {
                        m_parent.m_speedZoomer.HysteresisLimit = MathUtil.ConvertUnits(m_hysteresisLimit.Value, m_hysteresisLimit.Units,
                            SpeedUnit.KilometersPerHour);
                    }
                }
            }

            /// <summary>
            /// Adds a speed level: the percent applies from zoomOutSpeed upward, converted to km/h,
            /// and changes over transitionTime.
            /// </summary>
            public void SetZoomAtSpeed(int percentageZoom, SpeedValue zoomOutSpeed, TimeSpan transitionTime)
            {
                lock (m_parent.zoomLevels)
                {
                    m_parent.m_speedZoomer.AddLevel(percentageZoom, MathUtil.ConvertUnits(zoomOutSpeed.Value, zoomOutSpeed.Units,
                        SpeedUnit.KilometersPerHour), transitionTime);
                }
            }

            /// <summary>
            /// Adds a distance level: the distance from the next navigation event is converted to
            /// meters.
            /// </summary>
            public void SetZoomAtDistance(int percentageZoom, double fromEventValue, DistanceUnit fromEventUnits, TimeSpan transitionTime)
            {
                lock (m_parent.zoomLevels)
                {
                    m_parent.m_NextNavEventZoomer.AddLevel(percentageZoom, MathUtil.ConvertUnits(fromEventValue, fromEventUnits,
                        DistanceUnit.METERS), transitionTime);
                }
            }

            /// <summary>
            /// Removes every level from both controllers, including the ones the constructor added;
            /// unlike the other setters it does not take the zoomLevels lock.
            /// </summary>
            public void Clear()
            {
                m_parent.m_speedZoomer.ClearLevels();
                m_parent.m_NextNavEventZoomer.ClearLevels();
            }
        }
        public DynamicZoomer DynamicZoomSettings
        {
            get { return m_dynamicZoomer; }
            private set { m_dynamicZoomer = value; }
        }

        /// <summary>
        /// One zoom step: a map zoom value plus the perspective and orientation used at that step.
        /// </summary>
        public class ZoomLevel
        {
            private double m_zoom;
            private MapPerspective m_perspective;
            private MapOrientation m_orientation;

            public ZoomLevel(double zoom, MapPerspective perspective, MapOrientation orientation)
            {
                this.Zoom = zoom;
                this.Perspective = perspective;
                this.Orientation = orientation;
            }

            public double Zoom
            {
                get
                {
                    return m_zoom;
                }
                set
                {
                    m_zoom = value;
                }
            }
            public MapPerspective Perspective
            {
                get
                {
                    return m_perspective;
                }
                set
                {
                    m_perspective = value;
                }
            }
            public MapOrientation Orientation
            {
                get
                {
                    return m_orientation;
                }
                set
                {
                    m_orientation = value;
                }
            }
        }
        /// <summary>
        /// CrossoverZoom switches between slow and fast zoom by speed, FixedZooms uses the selected
        /// level, DynamicZooms scales a 2.5D level by speed and event distance, and ManualZoom
        /// leaves the zoom to the user.
        /// </summary>
        public enum MapMode : int
        {
            CrossoverZoom, FixedZooms, DynamicZooms, ManualZoom
        }


        #region IMapRenderer Members

        /// <summary>
        /// Union of the modes needed by every part Render may draw, so the map calls Render in each
        /// of those passes.
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get
            {
                RenderMode modes;
                lock (this)
                {
                    modes = m_navigation.RequiredRendermodes | m_horizonRenderer.RequiredRendermodes;
                    if (m_intersectionLabeller != null)
                        modes |= m_intersectionLabeller.RequiredRendermodes;
                    if (this.m_statusInfo != null)
                        modes |= m_statusInfo.RequiredRendermodes;
                    if (VehicleIcon != null)
                        modes |= VehicleIcon.RequiredRendermodes;
                }
                return modes;
            }
        }

        public bool ShowMovementArrow
        {
            get { return m_showMovementArrow; }
            set
            {
                m_showMovementArrow = value;
                this.Invalidate();
            }
        }

        public MovementRenderer MovementArrow
        {
            get { return m_movementArrow; }
        }


        /// <summary>
        /// Called once per render pass; each part draws only when its required mode matches the
        /// pass, and the lock keeps the pump thread from changing the navigator during drawing.
        /// </summary>
        public void Render(Graphics graphics, RenderContext rc)
        {
            lock (this)
            {
                if (this.Navigator.Destination != null)
                {
                    // The route and the movement arrow are drawn only while a destination is set.
                    if ((rc.Mode & Navigator.RequiredRendermodes) != 0)
                        Navigator.Render(graphics, rc);

                    if (ShowMovementArrow && Navigator.Directions != null && Navigator.CurrentNavigationEvent != null &&
                        (rc.Mode & m_movementArrow.RequiredRendermodes) != 0)
                    {
                        m_movementArrow.Movement = Navigator.CurrentNavigationEvent.Dir;
                        m_movementArrow.Render(graphics, rc);

                    }
                }

                if (RenderHorizon && (rc.Mode & HorizonRenderer.RequiredRendermodes) != 0)
                {
                    HorizonRenderer.Render(graphics, rc);
                }

                // Intersection labels are drawn only when the map is not drawing its own labels;
                // while suspended they follow the map center.
                if (!rc.Map.RenderLabels && (rc.Mode & m_intersectionLabeller.RequiredRendermodes) != 0)
                {
                    if (!running)
                        m_intersectionLabeller.UpdatePosition(rc.Map.Center, rc.Map.Heading);
                    m_intersectionLabeller.Render(graphics, rc);
                }

                if (this.m_statusInfo != null && (rc.Mode & m_statusInfo.RequiredRendermodes) != 0)
                {
                    m_statusInfo.Render(graphics, rc);
                }

                if (VehicleIcon != null && (rc.Mode & VehicleIcon.RequiredRendermodes) != 0)
                {
                    VehicleIcon.Render(graphics, rc);
                }

                // Memory stats and the GPS type share the top-left corner, so the GPS type shows
                // only when stats are off.
                if (ShowMemoryStats && rc.Mode == RenderMode.PostLabelling)
                {
                    String text = GetMemStatsString();
                    SizeF size = graphics.MeasureString(text, m_memStatsFont);
                    graphics.FillRectangle(m_buttonBackBrush, 0, 0, size.Width, size.Height);
                    graphics.DrawString(text, m_memStatsFont, m_memStatsBrush, 0, 0);
                }

                if (!ShowMemoryStats && ShowGpsType && rc.Mode == RenderMode.PostLabelling)
                {
                    String text;
                    if (m_navigation.Gps != null)
                    {
                        text = m_navigation.Gps.GetType().Name;
                        // For a wrapping GPS the inner receiver's type is added in parentheses, or
                        // null when there is none.
                        if (m_navigation.Gps is IGpsWrapper)
                        {
                            if (((IGpsWrapper)m_navigation.Gps).InnerGps != null)
                                text += string.Format(" ({0})", ((IGpsWrapper)m_navigation.Gps).InnerGps.GetType().Name);
                            else
                                text += " (null)";
                        }
                    }
                    else
                    {
                        text = "null Gps";
                    }
                    SizeF size = graphics.MeasureString(text, m_memStatsFont);
                    graphics.FillRectangle(m_buttonBackBrush, 0, 0, size.Width, size.Height);
                    graphics.DrawString(text, m_memStatsFont, m_memStatsBrush, 0, 0);
                }
            }
        }

        #endregion

        #region IMapMouseHandler Members

        public MapMouseEventsHandler MapMouseEventsHandler
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Mouse hits go only to the status object; without one nothing is hit.
        /// </summary>
        public IMapMouseHandler HitTest(int x, int y, IMap aMap)
        {
            if (this.m_statusInfo != null)
            {
                return this.m_statusInfo.HitTest(x, y, aMap);
            }
            return null;
        }
        #endregion

        public void SetControls(LabelBox instructions, LabelBox address, LabelBox speed, TurnBox turn, LabelBox eta)
        {
            // Builds a default status object from the given boxes using the current bundle, which
            // ChangeCulture later updates.
            SetControls(new DefaultNavigationStatus(instructions, address, speed, turn, eta, m_messages));
        }
    }
}
