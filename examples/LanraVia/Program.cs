using System;
using System.IO;
using System.Linq;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal;
using LanraVia.Xml;
using SQLite;

// Creates a marks database, imports a GPX file into it, computes a few geo values and runs one
// search against the local online-services stand-in (stubs/OnlineServices), printing the results.
// Usage: LanraVia.Example.exe [folder for the files, default: a temp folder]
class Program
{
    static int Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "lanravia-example");
        Directory.CreateDirectory(folder);
        // Both must be set up before any of the ToString calls below format a value.
        Units.Init(Units.eUnits.Metric);
        Coordinatesystems.Init(Units.eCoordinatesystem.DDMMM);

        // 1. a marks database
        string dbfile = Path.Combine(folder, "marks.qvmdb");
        // The file is deleted so that each run starts with an empty database and newly made
        // categories.
        if (File.Exists(dbfile)) File.Delete(dbfile);
        using (var conn = new SQLiteConnectionEx(dbfile))
        {
            var vm = new ViewModel(conn, dbfile, "marks", EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.Track | EnumsConsts.eDatatypes.Route);
            // A database that can't be used is only reported; the run goes on.
            Console.WriteLine("marks database: " + dbfile + (vm.CantUse ? " (can't use: " + vm.CantUseReason + ")" : ""));

            // 2. import a GPX file
            string gpxfile = Path.Combine(folder, "tour.gpx");
            File.WriteAllText(gpxfile, @"<gpx xmlns=""http://www.topografix.com/GPX/1/1"" version=""1.1"" creator=""example"">
  <wpt lat=""47.9955"" lon=""7.8529""><ele>280</ele><name>Münster</name></wpt>
  <wpt lat=""47.9114"" lon=""7.8983""><ele>1284</ele><name>Schauinsland</name></wpt>
  <trk><name>Up the hill</name><trkseg>
    <trkpt lat=""47.9959"" lon=""7.8522""><ele>278</ele><time>2024-05-01T09:00:00Z</time></trkpt>
    <trkpt lat=""47.9600"" lon=""7.8800""><ele>480</ele><time>2024-05-01T09:40:00Z</time></trkpt>
    <trkpt lat=""47.9114"" lon=""7.8983""><ele>1284</ele><time>2024-05-01T11:10:00Z</time></trkpt>
  </trkseg></trk>
</gpx>");
            var gpx = new GpxManager(File.ReadAllText(gpxfile));
            int wpcat = vm.GetOrCreateCategorieId("Imported", EnumsConsts.eDatatypes.Waypoint);
            foreach (var wpex in gpx.Marks.OfType<WaypointEx>())
            {
                // The cast throws InvalidCastException if a WaypointEx holds another mark type.
                var wp = (Waypoint)wpex.Mark;
                wp.IdCat = wpcat;
                vm.SaveWaypoint(wp);
            }
            int trcat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Track);
            foreach (var trex in gpx.Marks.OfType<TrackEx>())
            {
                var track = (Track)trex.Mark;
                track.IdCat = trcat;
                vm.SaveTrack(track);
                foreach (var seg in trex.Track)
                    foreach (var p in seg)
                        vm.AddTrackPoint(track, p.Coordinate, p == seg[0]);
            }
            foreach (var wp in vm.GetWaypoints(wpcat))
                Console.WriteLine($"  waypoint {wp.Name}: {Coordinatesystems.ToStringCoo(wp.Coordinate)}, {Units.ToStringAlt(wp.Alt)}");
            // The sample track spans 09:00 to 11:10 UTC (7800 s) and climbs 278 → 480 → 1284 m,
            // 1006 m in all.
            foreach (var track in vm.GetTracks(trcat))
            {
                var points = new Segments(vm.GetTrackPoints(track));
                var stats = new LanraVia.Db.Statistic.StatsManager(points);
                Console.WriteLine($"  track {track.Name}: {points.CountPoints} points, {Units.ToStringDist(stats.LengthMeters)}, up {Units.ToStringAlt(stats.Statistics.AltSumUp)}, {Units.ToStringDuration(stats.DurationSeconds)}");
            }

            // 3. geo values
            var a = vm.GetWaypoints(wpcat).First(w => w.Name == "Münster").Coordinate;
            var b = vm.GetWaypoints(wpcat).First(w => w.Name == "Schauinsland").Coordinate;
            Console.WriteLine($"distance Münster - Schauinsland: {Units.ToStringDist(Calculations.CalcDistanceMeter(a, b))}, course {Units.ToStringCourse(Calculations.CalcCourse(a, b))}");
            var utm = new Coordinate();
            // The return value is ignored, so utm stays a default Coordinate if parsing fails.
            // Easting 500000 lies on the central meridian of zone 32, which is 9° E (6 × 32 −
            // 183).
            Coordinatesystems.TryParse("32 500000 5300000", ref utm);
            Console.WriteLine($"UTM 32 500000 5300000 is {Coordinatesystems.ToStringCoo(utm)}");
            // A quadkey has one digit per zoom level, so this one has 14 digits.
            Console.WriteLine("quadkey of tile 8645/5755 at zoom 14: " + LanraVia.Tiles.BingTiles.TileXYToQuadKey(8645, 5755, 14));
        }

        // 4. one search against the local server, reached through the library's setting
        using (var server = OnlineServices.OnlineServer.Start(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
        {
            // This must be set before the search is built. The trailing slash is added to BaseUrl
            // here.
            Nominatim.UrlApi = server.BaseUrl + "/";
            Console.WriteLine("search \"Münster\" at " + server.BaseUrl + ":");
            var search = new MultiSearch();
            search.AddPortalSearch(eSearchWhere.Nominatim, "Münster");
            // Result blocks until all jobs finish, because Main is not async.
            var results = search.AsyncSearchAllJobs().Result;
            foreach (var m in results.Marks)
                Console.WriteLine($"  {m.Mark.Name}");
            Console.WriteLine("  " + results.Status + (string.IsNullOrEmpty(results.ErrorMessage) ? "" : " " + results.ErrorMessage));
        }
        return 0;
    }
}
