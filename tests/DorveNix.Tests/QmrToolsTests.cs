using DorveNix;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using OsmSharp;
using OsmSharp.Tags;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DorveNix.Tests
{
    public class QmrToolsTests
    {
        /// <summary>
        /// A 3x3 grid of nodes 0.001 degrees apart: "A-Str" along the south row (residential),
        /// "B-Str" up the east column (primary), a footway along the west and north sides.
        /// </summary>
        private static string WriteGridPbf(string folder)
        {
            // The footway runs up the west column and along the north row, so the file also has
            // walking edges.
            return OsmInput.WritePbf(Path.Combine(folder, "grid-latest.osm.pbf"), OsmInput.Grid().Concat(new OsmGeo[] {
                OsmInput.Way(1, new long[] { 1, 2, 3 }, new Tag("highway", "residential"), new Tag("name", "A-Str")),
                OsmInput.Way(2, new long[] { 3, 6, 9 }, new Tag("highway", "primary"), new Tag("name", "B-Str")),
                OsmInput.Way(3, new long[] { 1, 4, 7, 8, 9 }, new Tag("highway", "footway")) }));
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dorvenix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public async System.Threading.Tasks.Task CompileQmrMulti_WritesRoutingFileThatRoutes()
        {
            string folder = NewFolder();
            string pbf = WriteGridPbf(folder);
            string result = await QmrTools.CompileQmrMulti(new List<string> { pbf }, folder, true, false, true, false, true, true, (m, s, p) => true);

            // The output is named after the input: "grid-latest.osm.pbf" gives Grid_c.qmr.
            string qmr = Path.Combine(folder, "Grid_c.qmr");
            Assert.StartsWith("Ok, " + qmr, result);
            INavi navi = HelperItinero.CreateItineroNavi(qmr);
            var profiles = navi.GetSupportedProfiles();
            // A car fastest profile is contracted, and a walking profile exists because of the
            // footway.
            Assert.Contains(profiles, p => p.HasFlag(OptionFlags.VehicleCar) && p.HasFlag(OptionFlags.VehicleFastest) && p.QmrContracted);
            Assert.Contains(profiles, p => p.HasFlag(OptionFlags.VehicleWalking));

            var rwps = new List<RouteWaypoint> { new RouteWaypoint { Lat = 50.0, Lon = 8.0, Name = "start" }, new RouteWaypoint { Lat = 50.002, Lon = 8.002, Name = "end" } };
            NaviStatus status = await navi.CalcRouteAsync(rwps, new Profile(OptionFlags.EngineOnroadQMR | OptionFlags.VehicleCar | OptionFlags.VehicleFastest), null);
            Assert.True(status.ResultOk, status.ResultSummary);
            // the car takes A-Str then turns left into B-Str: about 143 m + 222 m
            Assert.InRange(status.LengthMeters, 350, 380);
            // Only the start and end entries are marked relevant.
            Assert.Equal(new[] { "start", "end" }, navi.ResultDirectons.Where(r => r.IsRelevant).Select(r => r.Name));
            Assert.Contains(navi.ResultDirectons, r => r.Maneuver == (int)eManeuver.Left && r.Info.Contains("B-Str"));
        }

        [Fact]
        public async System.Threading.Tasks.Task CompileQmrMulti_CancelledBeforeContracting_WritesNoFile()
        {
            string folder = NewFolder();
            string pbf = WriteGridPbf(folder);
            // The callback returns false once a progress message mentions "add contraction", which
            // cancels the compile.
            string result = await QmrTools.CompileQmrMulti(new List<string> { pbf }, Path.Combine(folder, "x.qmr"), true, false, false, false, true, true,
                (m, s, p) => !m.Contains("add contraction"));
            Assert.Equal(AppResources.TextCancelled, result);
            Assert.False(File.Exists(Path.Combine(folder, "x.qmr")));
        }

        [Fact]
        public async System.Threading.Tasks.Task CompileQmrMulti_NotJoined_EachInputKeepsItsOwnFile()
        {
            string folder = NewFolder();
            string pbf = WriteGridPbf(folder);
            string pbf2 = Path.Combine(folder, "town-latest.osm.pbf");
            File.Copy(pbf, pbf2);
            // Without joining, each input gets its own "_nc" file named after it, not after the
            // given output path.
            string result = await QmrTools.CompileQmrMulti(new List<string> { pbf, pbf2 }, Path.Combine(folder, "x.qmr"), true, false, false, false, false, false, (m, s, p) => true);

            Assert.Contains("Ok, " + Path.Combine(folder, "Grid_nc.qmr"), result);
            Assert.Contains("Ok, " + Path.Combine(folder, "Town_nc.qmr"), result);
            Assert.True(File.Exists(Path.Combine(folder, "Grid_nc.qmr")) && File.Exists(Path.Combine(folder, "Town_nc.qmr")));
        }

        [Fact]
        public void CreateItineroNavi_RefusesOtherVersions()
        {
            string folder = NewFolder();
            string old = Path.Combine(folder, "old.qmr");
            // The first byte, 8, is reported as the file's version in the message.
            File.WriteAllBytes(old, new byte[] { 8, 0, 0 });
            var ex = Assert.Throws<Exception>(() => HelperItinero.CreateItineroNavi(old));
            Assert.Equal(string.Format(AppResources.ItineroHintUpdatePackage, "old.qmr", "8"), ex.Message);
            Assert.Throws<FileNotFoundException>(() => HelperItinero.CreateItineroNavi(Path.Combine(folder, "none.qmr")));
        }
    }
}
