using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;

namespace Zennetia.Tests
{
    public class NavigationTests
    {
        static string Nmea(string body)
        {
            byte sum = 0;
            foreach (char c in body) sum ^= (byte)c;
            return "$" + body + "*" + sum.ToString("X2");
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void NmeaGpsReadsFixesFromTheSerialPortAndTheKalmanFilterFollowsThem()
        {
            GbInit.Initialize();
            // The GPS reading thread runs on the default repository, an empty one here.
            Zennetia.SyraLor.Repositories.Repository.Default = new Zennetia.SyraLor.Repositories.MultiRepository();
            // The serial port stand-in reads the sentences from the file the port name gives.
            string port = Path.GetTempFileName();
            File.WriteAllLines(port, new[]
            {
                Nmea("GPRMC,120000.00,A,5130.0000,N,00007.6500,W,10.0,90.0,131226,,"), // first fix after power-up is only counted
                "$GPRMC,120001.50,A,5130.0000,N,00007.6400,W,10.0,90.0,131226,,*00",   // bad checksum: dropped
                Nmea("GPRMC,120002.00,A,5130.0000,N,00007.6300,W,10.0,90.0,131226,,"),
                Nmea("GPRMC,120003.00,A,5130.0000,N,00007.6200,W,10.0,90.0,131226,,"),
            });
            using (var gps = new NMEAGps(port, 4800))
            {
                WaitFor(() => gps.Position.PositionNumber >= 3);
                Position p = gps.Position;
                Assert.Equal(51.5, p.location.Lat, 5);
                Assert.Equal(-7.62 / 60, p.location.Lon, 5);
                Assert.Equal(10.0, p.speed);
                Assert.Equal(90.0, p.heading);
                Assert.Equal(SpeedUnit.Knots, p.units);
                Assert.Equal(new DateTime(2026, 12, 13, 12, 0, 3, DateTimeKind.Utc), p.time);
                Assert.True(p.IsGoodFix);

                var filtered = new KalmanFilteredGps(gps);
                Assert.Same(gps, filtered.InnerGps);
                Position f = filtered.Position;
                Assert.True(f.IsGoodFix);
                Assert.True(f.location.DistanceTo(p.location, DistanceUnit.METERS) < 50);
            }
            File.Delete(port);
        }

        [Fact]
        public void KalmanTrackerPredictsTheFixItWasJustGiven()
        {
            // As KalmanFilteredGps drives it: a fix 1 s after the start, then a prediction at once.
            var tracker = new AdaptiveTracker();
            tracker.Initialize(0.00001, 0.00001, 0.00001, 0.00001, 0.5, 51.5);
            tracker.Update(51.6, 1);
            Assert.Equal(51.6, tracker.Predict(0), 9);
        }

        /// <summary>
        /// A route up the start's meridian to the destination's latitude ("High St"), then right along it ("Park Rd"),
        /// made from its links by the directions state machine as IntersectionBuilder drives it.
        /// </summary>
        private class CornerRoute : IRouteCalculator
        {
            public Directions Directions { get; private set; }
            public VehicleSpec VehicleSpec { get; set; }
            public MessagesBundle MessagesBundle { get; set; }
            public void UpdatePosition(Position pos) { }
            public void Dispose() { }

            public bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress)
            {
                LatLon corner = new LatLon(dest.Location.Lat, start.Location.Lon);
                LatLon[] at = { start.Location, new LatLon((start.Location.Lat + corner.Lat) / 2, corner.Lon), corner, dest.Location, new LatLon(dest.Location.Lat, dest.Location.Lon + 0.001) };
                var a = new IntersectionAppearance[5];
                var l = new DirectionLink[4];
                var d = new IntersectionDescription[4];
                IntersectionType[] types = { IntersectionType.int_Departure, IntersectionType.int_Continue, IntersectionType.int_T, IntersectionType.int_EndPoint };
                for (int i = 0; i < 5; i++)
                {
                    a[i] = RoutingTests.Appearance(at[i].Lat, at[i].Lon, i == 0 ? start : i == 3 ? dest : null, i == 0 ? null : a[i - 1]);
                    if (i > 0)
                        l[i - 1] = RoutingTests.Link(a[i - 1], a[i], i < 3 ? "High St" : "Park Rd");
                }
                for (int i = 0; i < 4; i++)
                    d[i] = new IntersectionDescription(i == 0 ? null : d[i - 1], a[i]) { Type = types[i], inbound = i == 0 ? null : l[i - 1], outbound = l[i],
                        EnterStreetName = i == 0 ? null : l[i - 1].Name, ExitStreetName = l[i].Name, EntryHeading = i == 3 ? 90 : 0, ExitHeading = i >= 2 ? 90 : 0, TurnRight = i == 2 };
                Directions = new Directions { MessagesBundle = MessagesBundle };
                DrivingEvent current = new DepartEvent(d[0], Directions), first = current;
                DirectionState state = new DepartureState(null);
                foreach (var description in d) state = state.Process(description, ref current, Directions);
                for (DrivingEvent e = first; e != null; e = e.next)
                    if (e is MovementEvent) Directions.directs.Add(((MovementEvent)e).CreateMovement());
                return true;
            }
        }

        [Fact]
        public void NavigatorOnAnNmeaGpsAnnouncesTheRouteItFollowsUpToTheGeocodingLicenceCheck()
        {
            GbInit.Initialize();
            Zennetia.SyraLor.Repositories.Repository.Default = new Zennetia.SyraLor.Repositories.MultiRepository();
            string port = Path.GetTempFileName();
            using (var gps = new NMEAGps(port, 4800))
            {
                // The constructor runs up to its navigation licence check (which refuses); behind it, the rest of its work,
                // with a route calculator over links in place of the repository's.
                var navigator = (Navigator)FormatterServices.GetUninitializedObject(typeof(Navigator));
                var refused = Assert.Throws<TargetInvocationException>(() => typeof(Navigator).GetConstructor(new[] { typeof(IGps), typeof(MessagesBundle) })
                    .Invoke(navigator, new object[] { gps, Navigator.defaultMessagesBundle }));
                Assert.IsType<InvalidLicenseException>(refused.InnerException);
                navigator.AutoRaiseEvents = true;
                navigator.Gps = gps;
                navigator.MessagesBundle = Navigator.defaultMessagesBundle;
                navigator.RouteCalculator = new CornerRoute();

                var events = new List<string>();
                foreach (string name in new[] { "GpsQuality", "RouteCalculating", "RouteChanged", "NewRoute", "OnCourse", "Arrived" })
                    typeof(Navigator).GetEvent(name).AddEventHandler(navigator, (NotificationDelegate)((sender, e) => events.Add(name)));
                navigator.AddNotification(new DepartureNotification((sender, e) => events.Add(e.ToString())));
                navigator.Departure = new RouteStop(0, 0) { Description = "Home" };
                navigator.Destination = new RouteStop(51.5020, -0.0980) { Description = "Work" };

                // Northbound at 10 knots on the meridian 0.1 W, south of the corner.
                File.WriteAllLines(port, new[]
                {
                    Nmea("GPRMC,120000.00,A,5130.0200,N,00006.0000,W,10.0,0.0,131226,,"),
                    Nmea("GPRMC,120001.00,A,5130.0300,N,00006.0000,W,10.0,0.0,131226,,"),
                });
                WaitFor(() => gps.Position.PositionNumber >= 2);
                // Every update looks up the address it is at, which stops at the geocoding licence check.
                Assert.Throws<InvalidLicenseException>(() => navigator.AddPoint());
                Assert.Equal(new[] { "GpsQuality", "RouteCalculating", "RouteChanged", "NewRoute", "OnCourse", "Depart on High St", "OnCourse" }, events.ToArray());
                Assert.Equal("Depart on High St", navigator.CurrentNavigationEvent.ToString());
                Assert.Equal("Turn right onto Park Rd", navigator.NextNavigationEvent.ToString());
                Assert.False(navigator.IsOffCourse);
            }
            File.Delete(port);
        }

        [Fact]
        public void AfterClearGpsTheStatusRefreshShowsNavigationOff()
        {
            GbInit.Initialize();
            Zennetia.SyraLor.Repositories.Repository.Default = new Zennetia.SyraLor.Repositories.MultiRepository();
            string port = Path.GetTempFileName();
            var strings = new StringMessagesBundle("<Lang><Strings><Phrases><Phrase Id=\"gb_ready\">Ready</Phrase>" +
                                                   "<Phrase Id=\"gb_get_directions\">Get directions</Phrase></Phrases></Strings></Lang>");
            using (var gps = new NMEAGps(port, 4800))
            using (var map = new MapCtrl())
            using (var instructions = new LabelBox())
            {
                // A navigator and a manager behind their navigation licence checks, on a map control and a status box.
                var navigator = (Navigator)FormatterServices.GetUninitializedObject(typeof(Navigator));
                Assert.Throws<TargetInvocationException>(() => typeof(Navigator).GetConstructor(new[] { typeof(IGps), typeof(MessagesBundle) })
                    .Invoke(navigator, new object[] { gps, Navigator.defaultMessagesBundle }));
                navigator.Gps = gps;
                typeof(Navigator).GetField("pos", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(navigator, gps.Position);
                var manager = (NavigationManager)FormatterServices.GetUninitializedObject(typeof(NavigationManager));
                typeof(NavigationManager).GetField("m_navigation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, navigator);
                typeof(NavigationManager).GetField("m_messages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, strings);
                manager.zoomLevels = new SortedList<double, NavigationManager.ZoomLevel>();
                manager.map = map;
                manager.SetControls(new DefaultNavigationStatus(instructions, null, null, null, null, strings));
                manager.Resume();

                manager.ClearGps();
                // The map's recalculation after an update, as the map control runs it.
                manager.Invalidate();
                typeof(NavigationManager).GetMethod("Invalidate_INTERNAL", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
                Assert.Equal("Get directions", instructions.MajorText);
            }
            File.Delete(port);
        }

        [Fact]
        public void ZoomLevelsStayUsableAfterARejectedReplacementAndCanBeAddedDuringARecalculation()
        {
            var manager = (NavigationManager)FormatterServices.GetUninitializedObject(typeof(NavigationManager));
            manager.zoomLevels = new SortedList<double, NavigationManager.ZoomLevel>();
            using (var map = new MapCtrl())
            {
                manager.map = map;
                var far = new NavigationManager.ZoomLevel(25, MapPerspective.TwoD, MapOrientation.North);
                manager.ReplaceZoomLevels(new[] { new NavigationManager.ZoomLevel(0.2, MapPerspective.TwoPointFiveD, MapOrientation.VehicleHeading), far }, 1);
                Assert.Throws<UnexpectedArgumentException>(() => manager.ReplaceZoomLevels(new[] { far, new NavigationManager.ZoomLevel(1.5, MapPerspective.TwoD, MapOrientation.North) }, 0));

                // Added from another thread while the map's recalculation holds the manager, then takes the zoom levels.
                lock (manager)
                {
                    var adding = new Thread(() => manager.AddZoomLevel(new NavigationManager.ZoomLevel(100, MapPerspective.TwoD, MapOrientation.North))) { IsBackground = true };
                    adding.Start();
                    Assert.True(adding.Join(TimeSpan.FromSeconds(5)));
                }
                Assert.Same(far, manager.CurrentZoom);
            }
        }

        /// <summary>A GPS without a fix whose reading waits while Release is reset.</summary>
        private class HeldGps : IGps
        {
            public readonly ManualResetEvent Reading = new ManualResetEvent(false), Release = new ManualResetEvent(true);
            public void PowerUp() { }
            public void PowerDown() { }
            public bool PoweredUp { get { return true; } }
            public Position Position { get { Reading.Set(); Release.WaitOne(); return new Position(GpsFixType.FixNone); } }
            public event EventHandler Update { add { } remove { } }
            public event Action<Exception> GPSException { add { } remove { } }
        }

        [Fact]
        public void PumpThreadMovesTheIntersectionLabelsAndDisposeWaitsForItsUpdate()
        {
            GbInit.Initialize();
            var gps = new HeldGps();
            var navigator = (Navigator)FormatterServices.GetUninitializedObject(typeof(Navigator));
            Assert.Throws<TargetInvocationException>(() => typeof(Navigator).GetConstructor(new[] { typeof(IGps), typeof(MessagesBundle) })
                .Invoke(navigator, new object[] { gps, Navigator.defaultMessagesBundle }));
            navigator.Gps = gps;
            typeof(Navigator).GetField("location", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(navigator, new LatLon(51.5, -0.1));
            var manager = (NavigationManager)FormatterServices.GetUninitializedObject(typeof(NavigationManager));
            var wake = new AutoResetEvent(false);
            // The labels were left at the map center while suspended.
            var labeller = new IntersectionLabeller();
            labeller.UpdatePosition(new LatLon(34, -118), 0);
            foreach (var field in new Dictionary<string, object> { { "m_navigation", navigator }, { "m_pumpThreadRunNow", wake }, { "alive", true }, { "m_intersectionLabeller", labeller } })
                typeof(NavigationManager).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, field.Value);
            manager.zoomLevels = new SortedList<double, NavigationManager.ZoomLevel>();
            manager.PumpedEvent = new AutoResetEvent(false);
            using (var map = new MapCtrl())
            {
                manager.map = map;
                var pump = new Thread(() => typeof(NavigationManager).GetMethod("PumpThreadFunction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null)) { IsBackground = true };
                pump.Start();
                wake.Set();
                Assert.True(manager.PumpedEvent.WaitOne(TimeSpan.FromSeconds(5)));
                var at = (List<IntersectionLabeller.Position>)typeof(IntersectionLabeller).GetField("positions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(labeller);
                Assert.Equal(51.5, at[0].Location.Lat);

                // Disposed while the pump thread's update reads the GPS.
                gps.Release.Reset();
                gps.Reading.Reset();
                wake.Set();
                Assert.True(gps.Reading.WaitOne(TimeSpan.FromSeconds(5)));
                var disposing = new Thread(manager.Dispose) { IsBackground = true };
                disposing.Start();
                Assert.False(disposing.Join(TimeSpan.FromMilliseconds(500)));
                gps.Release.Set();
                Assert.True(disposing.Join(TimeSpan.FromSeconds(5)));
                Assert.True(pump.Join(TimeSpan.FromSeconds(5)));
            }
        }
    }
}