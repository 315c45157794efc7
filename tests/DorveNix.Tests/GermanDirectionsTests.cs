using DorveNix;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using OsmSharp;
using OsmSharp.Streams;
using OsmSharp.Tags;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace DorveNix.Tests
{
    public class GermanDirectionsTests
    {
        [Fact]
        public async System.Threading.Tasks.Task RouteOnQmrFromSmallOsmFile_HasGermanInstructions()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dorvenix-de-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // an L of two streets: "Ringstraße" east, then "Bergweg" north
            var geos = new List<OsmGeo>();
            var t = new DateTime(2024, 1, 1);
            double[][] pts = { new[] { 50.0, 8.0 }, new[] { 50.0, 8.001 }, new[] { 50.0, 8.002 }, new[] { 50.001, 8.002 }, new[] { 50.002, 8.002 } };
            for (int i = 0; i < pts.Length; i++)
                geos.Add(new Node { Id = i + 1, Latitude = pts[i][0], Longitude = pts[i][1], Version = 1, ChangeSetId = 1, TimeStamp = t, UserId = 1, UserName = "t", Visible = true });
            geos.Add(new Way { Id = 1, Nodes = new long[] { 1, 2, 3 }, Tags = new TagsCollection(new Tag("highway", "residential"), new Tag("name", "Ringstraße")), Version = 1, ChangeSetId = 1, TimeStamp = t, UserId = 1, UserName = "t", Visible = true });
            geos.Add(new Way { Id = 2, Nodes = new long[] { 3, 4, 5 }, Tags = new TagsCollection(new Tag("highway", "residential"), new Tag("name", "Bergweg")), Version = 1, ChangeSetId = 1, TimeStamp = t, UserId = 1, UserName = "t", Visible = true });
            string pbf = Path.Combine(folder, "dorf-latest.osm.pbf");
            using (var fs = File.Create(pbf))
            {
                var target = new PBFOsmStreamTarget(fs);
                target.RegisterSource(geos);
                target.Pull();
                target.Flush();
            }
            string result = await QmrTools.CompileQmrMulti(new List<string> { pbf }, folder, true, false, true, false, true, true, (m, s, p) => true);
            Assert.StartsWith("Ok, ", result);

            var before = AppResources.Culture;
            AppResources.Culture = new CultureInfo("de-DE");
            try
            {
                INavi navi = HelperItinero.CreateItineroNavi(Path.Combine(folder, "Dorf_c.qmr"));
                var rwps = new List<RouteWaypoint> { new RouteWaypoint { Lat = 50.0, Lon = 8.0, Name = "Start" }, new RouteWaypoint { Lat = 50.002, Lon = 8.002, Name = "Ziel" } };
                var status = await navi.CalcRouteAsync(rwps, new Profile(OptionFlags.EngineOnroadQMR | OptionFlags.VehicleCar | OptionFlags.VehicleFastest), null);
                Assert.True(status.ResultOk, status.ResultSummary);
                var texts = navi.ResultDirectons.Select(r => r.Info).Where(i => !string.IsNullOrEmpty(i)).ToList();
                Assert.Equal(new[] { "Links abbiegen auf Bergweg.", "Sie haben das Ziel erreicht." }, texts);
            }
            finally { AppResources.Culture = before; }
        }
    }
}
