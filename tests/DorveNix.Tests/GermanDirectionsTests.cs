using DorveNix;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using OsmSharp;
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
            string folder = QmrToolsTests.NewFolder();
            // an L of two streets: "Ringstraße" east, then "Bergweg" north
            var geos = new List<OsmGeo>();
            // Five nodes form an L: east along lat 50, then north along lon 8.002.
            double[][] pts = { new[] { 50.0, 8.0 }, new[] { 50.0, 8.001 }, new[] { 50.0, 8.002 }, new[] { 50.001, 8.002 }, new[] { 50.002, 8.002 } };
            for (int i = 0; i < pts.Length; i++)
                geos.Add(OsmInput.Node(i + 1, pts[i][0], pts[i][1]));
            geos.Add(OsmInput.Way(1, new long[] { 1, 2, 3 }, new Tag("highway", "residential"), new Tag("name", "Ringstraße")));
            geos.Add(OsmInput.Way(2, new long[] { 3, 4, 5 }, new Tag("highway", "residential"), new Tag("name", "Bergweg")));
            string pbf = OsmInput.WritePbf(Path.Combine(folder, "dorf-latest.osm.pbf"), geos);
            string result = await QmrTools.CompileQmrMulti(new List<string> { pbf }, folder, true, false, true, false, true, true, (m, s, p) => true);
            Assert.StartsWith("Ok, ", result);

            // AppResources.Culture is static and shared by all tests, so the finally block
            // restores it.
            var before = AppResources.Culture;
            AppResources.Culture = new CultureInfo("de-DE");
            try
            {
                // The file name comes from "dorf-latest.osm.pbf", as Grid_c.qmr comes from
                // "grid-latest.osm.pbf".
                INavi navi = HelperItinero.CreateItineroNavi(Path.Combine(folder, "Dorf_c.qmr"));
                var rwps = new List<RouteWaypoint> { new RouteWaypoint { Lat = 50.0, Lon = 8.0, Name = "Start" }, new RouteWaypoint { Lat = 50.002, Lon = 8.002, Name = "Ziel" } };
                var status = await navi.CalcRouteAsync(rwps, new Profile(OptionFlags.EngineOnroadQMR | OptionFlags.VehicleCar | OptionFlags.VehicleFastest), null);
                Assert.True(status.ResultOk, status.ResultSummary);
                var texts = navi.ResultDirectons.Select(r => r.Info).Where(i => !string.IsNullOrEmpty(i)).ToList();
                // Empty instructions are left out. East then north is a left turn onto Bergweg.
                Assert.Equal(new[] { "Links abbiegen auf Bergweg.", "Sie haben das Ziel erreicht." }, texts);
            }
            finally { AppResources.Culture = before; }
        }
    }
}
