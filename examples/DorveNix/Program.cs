using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DorveNix;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using OsmSharp;
using OsmSharp.Streams;
using OsmSharp.Tags;

// Writes a small OSM file (two streets), builds the .qmr routing file from it with QmrTools,
// routes on it and prints the directions in German:
// mono examples/DorveNix/bin/Debug/net48/DorveNix.Example.exe [folder]
class Program
{
    static async Task<int> Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "dorvenix-example");
        Directory.CreateDirectory(folder);
        var geos = new List<OsmGeo>();
        // Points 1 to 3 run east along latitude 50.0, and points 3 to 5 run north along longitude
        // 8.002. Node 3 is shared, so the two ways meet there.
        double[][] points = { new[] { 50.0, 8.0 }, new[] { 50.0, 8.001 }, new[] { 50.0, 8.002 }, new[] { 50.001, 8.002 }, new[] { 50.002, 8.002 } };
        // Ids run 1 to 5 (i + 1) so that they match the node lists of the ways below.
        for (int i = 0; i < points.Length; i++)
            geos.Add(new Node { Id = i + 1, Latitude = points[i][0], Longitude = points[i][1], Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "example", Visible = true });
        geos.Add(new Way { Id = 1, Nodes = new long[] { 1, 2, 3 }, Tags = new TagsCollection(new Tag("highway", "residential"), new Tag("name", "Ringstraße")), Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "example", Visible = true });
        geos.Add(new Way { Id = 2, Nodes = new long[] { 3, 4, 5 }, Tags = new TagsCollection(new Tag("highway", "residential"), new Tag("name", "Bergweg")), Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "example", Visible = true });
        string pbf = Path.Combine(folder, "dorf-latest.osm.pbf");
        // The stream is flushed and the file closed before CompileQmrMulti reads it.
        using (var fs = File.Create(pbf))
        {
            var target = new PBFOsmStreamTarget(fs);
            target.RegisterSource(geos);
            target.Pull();
            target.Flush();
        }

        string result = await QmrTools.CompileQmrMulti(new List<string> { pbf }, folder, true, false, true, false, true, true,
            (message, status, percent) => { Console.WriteLine("  " + message); return true; });
        Console.WriteLine("QmrTools: " + result);

        // This is set before routing so that the direction texts come out in German.
        AppResources.Culture = new CultureInfo("de-DE");
        INavi navi = HelperItinero.CreateItineroNavi(Path.Combine(folder, "Dorf_c.qmr"));
        // Start and goal are nodes 1 and 5, so the route has to pass node 3 and use both streets.
        var waypoints = new List<RouteWaypoint> { new RouteWaypoint { Lat = 50.0, Lon = 8.0, Name = "Start" }, new RouteWaypoint { Lat = 50.002, Lon = 8.002, Name = "Ziel" } };
        var route = await navi.CalcRouteAsync(waypoints, new Profile(OptionFlags.EngineOnroadQMR | OptionFlags.VehicleCar | OptionFlags.VehicleFastest), null);
        Console.WriteLine("route: " + route.ResultSummary);
        // Directions with an empty Info are skipped.
        foreach (var direction in navi.ResultDirectons)
            if (!string.IsNullOrEmpty(direction.Info))
                Console.WriteLine("  " + direction.Info);
        // The exit code is 0 only when the route succeeded.
        return route.ResultOk ? 0 : 1;
    }
}
