using System;
using System.Linq;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Xml;
using Xunit;

namespace LanraVia.Tests
{
    public class GeoAndRulesTests
    {
        [Fact]
        public void GreatCircleDistanceCourseAndDestination()
        {
            var munich = new Coordinate(48.1372, 11.5756);
            var vienna = new Coordinate(48.2082, 16.3738);
            // Munich to Vienna is about 355 km, on a course a little north of east.
            Assert.InRange(Calculations.CalcDistanceMeter(munich, vienna), 354000, 356000);
            Assert.InRange(Calculations.CalcCourse(munich, vienna), 85, 90);
            // Going the same distance along the start course must land within a metre of Vienna,
            // so the destination formula inverts distance and course.
            var back = Calculations.CalcPointDistCourse(munich, Calculations.CalcDistanceMeter(munich, vienna), Calculations.CalcCourse(munich, vienna));
            Assert.True(Calculations.CalcDistanceMeter(back, vienna) < 1);
            // Headings 10 and 200 are 190 degrees apart one way and 170 the other, and the smaller
            // angle is expected.
            Assert.Equal(170, Calculations.CalcAngleBetween(10, 200), 6);
        }

        [Fact]
        public void OffroadRouteRunsStraightThroughTheStations()
        {
            var navi = new Navi.NaviOffroad(null, null);
            var rwps = new System.Collections.Generic.List<RouteWaypoint>
            {
                new RouteWaypoint { Name = "A", Lat = 47.0, Lon = 11.0 },
                new RouteWaypoint { Name = "B", Lat = 47.0, Lon = 11.1 },
                new RouteWaypoint { Name = "C", Lat = 47.1, Lon = 11.1 },
            };
            // Offroad legs are straight lines. A to B is about 7.6 km along latitude 47 and B to C
            // about 11.1 km north, which adds up to 18.7 to 18.8 km.
            var status = navi.CalcRouteAsync(rwps, new Navi.Profiles.Profile(Navi.Profiles.OptionFlags.EngineOffroad | Navi.Profiles.OptionFlags.VehicleWalking), null).Result;
            Assert.True(status.ResultOk);
            Assert.InRange(status.LengthMeters, 18700, 18800);
            // Walking is timed at 4 km/h, so seconds are metres divided by 4/3.6 m/s.
            Assert.Equal(status.LengthMeters / (4 / 3.6), status.DurationSeconds, 3);
            Assert.Equal(new[] { "A", "B", "C" }, navi.ResultDirectons.Select(d => d.Name));
            // Only the last direction carries the destination maneuver.
            Assert.Equal((int)Navi.eManeuver.Destination, navi.ResultDirectons.Last().Maneuver);
        }

        [Fact]
        public void TrackTimesFollowEachLegOfTheRoute()
        {
            // A leg of about 7.6 km in 10 minutes, then one as long in 20 minutes.
            Func<double[], Segment> track = lons => { var s = new Segment(); foreach (var lon in lons) s.Add(new Trackpoint { Lat = 47.0, Lon = lon }); s.RecalcDistanceCourse(); return s; };
            Func<System.Collections.Generic.List<RouteWaypoint>> legs = () => new System.Collections.Generic.List<RouteWaypoint>
            {
                new RouteWaypoint { Lat = 47.0, Lon = 11.0, Datetime = new DateTime(2024, 5, 1, 10, 0, 0) },
                new RouteWaypoint { Lat = 47.0, Lon = 11.1, TotalMeters = 7590, TotalSeconds = 600 },
                new RouteWaypoint { Lat = 47.0, Lon = 11.2, TotalMeters = 15180, TotalSeconds = 1800 },
            };
            var fine = track(new[] { 11.0, 11.05, 11.1, 11.15, 11.2 });
            // 11.05 lies halfway along the 600 s leg and gets 300. 11.15 lies halfway along the
            // 1200 s leg and gets 600 + 600 = 1200.
            fine.RecalcTimes(legs());
            Assert.Equal(new[] { 0, 300, 600, 1200, 1800 }, fine.Select(p => (int)Math.Round(p.TotalSeconds)));
            var coarse = track(new[] { 11.0, 11.1, 11.2 });
            coarse.RecalcTimes(legs());
            Assert.Equal(new[] { 0, 600, 1800 }, coarse.Select(p => (int)Math.Round(p.TotalSeconds)));
            // A stop listed twice makes a leg without time.
            var twice = track(new[] { 11.0, 11.1, 11.1, 11.2 });
            var stops = legs();
            stops.Insert(2, new RouteWaypoint { Lat = 47.0, Lon = 11.1, TotalMeters = 7590, TotalSeconds = 600 });
            twice.RecalcTimes(stops);
            // Both points at 11.1 get 600, and the zero-length leg between them adds no time.
            Assert.Equal(new[] { 0, 600, 600, 1800 }, twice.Select(p => (int)Math.Round(p.TotalSeconds)));
        }

        [Fact]
        public void UtmTextIsParsedThroughTheProjection()
        {
            Coordinatesystems.Init(Units.eCoordinatesystem.UTM);
            var coo = new Coordinate();
            // Easting 500000 in zone 32 is the zone's central meridian, 9 E.
            Assert.True(Coordinatesystems.TryParse("32 500000 5300000", ref coo));
            Assert.Equal(9.0, coo.Longitude, 4);
            Assert.InRange(coo.Latitude, 47.84, 47.86);
        }

        [Fact]
        public void SwissGridPrintsAndParsesTheOldObservatoryOfBern()
        {
            Coordinatesystems.Init(Units.eCoordinatesystem.CH1903);
            var bern = new Coordinate(46.9524, 7.4396);
            string text = Coordinatesystems.ToStringCoo(bern);
            // Dropping the prefix and separators leaves only the two grid numbers. The old
            // observatory of Bern is the grid origin near 600000 / 200000.
            var xy = Coordinatesystems.ParseNumbers(text.Replace("CH", "").Replace(",", "").Replace(".", ""));
            Assert.InRange(xy[0], 599800, 600200);
            Assert.InRange(xy[1], 199800, 200200);
            var coo = new Coordinate();
            Assert.True(Coordinatesystems.TryParse(text, ref coo));
            // Printing and parsing back must round-trip within 2 m.
            Assert.True(Calculations.CalcDistanceMeter(bern, coo) < 2);
        }

        [Fact]
        public void ModuleIdIsStoredEncryptedAndReadBack()
        {
            var map = new MapItem { Url = "alps.cyterix" };
            map.SetModuleId("01-ABC-DEFG-0");
            // Setting an id marks the map for online activation.
            Assert.True(map.NeedOnlineActivation);
            // The stored bytes must not hold the id as plain text.
            Assert.DoesNotContain("ABC", System.Text.Encoding.UTF8.GetString(map.ModuleId));
            Assert.Equal("BCDEFG", map.GetModuleId());
            // Another file name gives another key, so the id does not come back.
            var copy = new MapItem { Url = "other.cyterix", ModuleId = map.ModuleId };
            Assert.NotEqual("BCDEFG", copy.GetModuleId());
        }

        [Fact]
        public void GpxImportGivesWaypointsRoutesAndTrackSegments()
        {
            var gpx = new GpxManager(@"<gpx xmlns=""http://www.topografix.com/GPX/1/1"" version=""1.1"">
  <wpt lat=""47.1"" lon=""11.1""><ele>1200.5</ele><name>Hut</name></wpt>
  <rte><name>R</name><rtept lat=""47.1"" lon=""11.1"" /><rtept lat=""47.2"" lon=""11.2"" /></rte>
  <trk><name>T</name><trkseg><trkpt lat=""47.1"" lon=""11.1""><time>2024-05-01T10:00:00Z</time></trkpt><trkpt lat=""47.2"" lon=""11.2"" /></trkseg>
       <trkseg><trkpt lat=""47.3"" lon=""11.3"" /></trkseg></trk>
</gpx>");
            Assert.Equal(1200.5, ((Waypoint)gpx.Marks.OfType<WaypointEx>().Single().Mark).Alt, 3);
            Assert.Equal(2, gpx.Marks.OfType<RouteEx>().Single().RWPs.Count);
            var track = gpx.Marks.OfType<TrackEx>().Single().Track;
            // Each trkseg becomes its own segment of the one track.
            Assert.Equal(2, track.Count);
            // The GPX time is UTC, so the check converts back before comparing.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), track.FirstPoint.Datetime.ToUniversalTime());
        }

        [Fact]
        public void UnitsConvertAndParseInTheChosenSystem()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes "." as the decimal and "," as the thousands separator in
            // the expected strings. The finally block restores the culture for other tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                Units.Init(Units.eUnits.English);
                // 5000 m is 3.107 miles, printed with two decimals.
                Assert.Equal("3.11mi", Units.ToStringDist(5000));
                // English units parse altitudes as feet: 1000 ft = 304.8 m.
                Assert.Equal(304.8, Units.ParseAlt("1000"), 6);
                Units.Init(Units.eUnits.Metric);
                Assert.Equal("5.00km", Units.ToStringDist(5000));
                // With meter_below_1km a short distance prints in whole metres, coarsened rather
                // than exact: 260 gives 250m.
                Assert.Equal("250m", Units.ToStringDist(260, meter_below_1km: true));
                Assert.Equal("1,000m", Units.ToStringAlt(1000));
                Assert.False(Units.ParseAlt("high", out double alt));
                // 3600 s prints as hours and minutes and keeps the zero minutes.
                Assert.Equal("1h0m", Units.ToStringDuration(3600));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void CoordinatesParseInEveryFormatAndPrintInTheCurrentOne()
        {
            var coo = new Coordinate();
            Coordinatesystems.Init(Units.eCoordinatesystem.DDMMM);
            // Parsing accepts decimal degrees whatever the print format is.
            Assert.True(Coordinatesystems.TryParse("47.5, 11.25", ref coo));
            Assert.Equal(11.25, coo.Longitude, 6);
            Assert.True(Coordinatesystems.TryParse("N 47 30.000 E 11 15.000", ref coo));
            Assert.Equal(47.5, coo.Latitude, 6);
            // 33 + 51/60 + 54/3600 = 33.865, and S makes it negative.
            Assert.True(Coordinatesystems.TryParse("S 33 51 54 E 151 12 36", ref coo));
            Assert.Equal(-33.865, coo.Latitude, 3);
            Assert.False(Coordinatesystems.TryParse("no place", ref coo));
            // After a failed parse the coordinate prints as "-".
            Assert.Equal("-", Coordinatesystems.ToStringCoo(coo));
            // DDMMM prints 47.5 as 47 degrees 30.000 minutes.
            Assert.Contains("30.000", Coordinatesystems.ToStringCoo(new Coordinate(47.5, 11.25)));
        }

        [Fact]
        public void BadGpxInputIsRefused()
        {
            // Truncated XML throws XmlException. A waypoint without lat throws
            // ArgumentNullException. An empty gpx element gives no marks.
            Assert.Throws<System.Xml.XmlException>(() => new GpxManager("<gpx><wpt lat=\"47\""));
            Assert.Throws<ArgumentNullException>(() => new GpxManager("<gpx><wpt lon=\"11\" /></gpx>"));
            Assert.Empty(new GpxManager("<gpx />").Marks);
        }
    }
}
