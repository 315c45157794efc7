using LanraVia.Db;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace CyterixCompiler.Tests
{
    /// <summary>Project.Compile as frmMain calls it: routing file and package, and the errors it stops with.</summary>
    public class ProjectTests
    {
        private static Project SmallProject(params string[] files) => new Project
        {
            Name = "small",
            Files = files,
            Tagmapping = "TM_easyROUTES_desktop.xml",
            Renderthemes = new List<string> { "RT_easyROUTES_land.xml" },
            LabelLanguages = new List<string> { "name" }
        };

        [Fact]
        public async System.Threading.Tasks.Task Compile_Pbf_WritesRoutingFileThatRoutes_AndPackageHoldingMapAndRouting()
        {
            string dir = Inputs.NewFolder();
            Project p = SmallProject(Inputs.Pbf(dir));
            p.CompileQmr = true;
            p.ContractPedestrianFastest = true;
            p.Package = true;
            // The progress callback answers true to every report.
            await p.Compile((m, s, pc) => true, dir, Ui.XmlRoot);

            Assert.Equal(string.Empty, p.LastError);
            // The routing file is opened on its own, without the package, to show it routes by
            // itself.
            INavi navi = DorveNix.HelperItinero.CreateItineroNavi(Path.Combine(dir, "small.qmr"));
            // Two of the supported profiles must come out contracted.
            Assert.Equal(2, navi.GetSupportedProfiles().Count(pr => pr.QmrContracted));
            // These are the first and last nodes of the .pbf primary road.
            var rwps = new List<RouteWaypoint> { new RouteWaypoint { Lat = 50.0, Lon = 8.0 }, new RouteWaypoint { Lat = 50.002, Lon = 8.002 } };
            var status = await navi.CalcRouteAsync(rwps, new Profile(OptionFlags.EngineOnroadQMR | OptionFlags.VehicleCar | OptionFlags.VehicleFastest), null);
            Assert.True(status.ResultOk, status.ResultSummary);
            string unpacked = Directory.CreateDirectory(Path.Combine(dir, "unpacked")).FullName;
            Assert.True(await LanraVia.Packages.PackageManager.UnpackAll(Path.Combine(dir, "small.qmp"), unpacked, (m, s, pc) => true));
            // The package holds exactly the map, routing and xml files, each named after the
            // project.
            Assert.Equal(new[] { "small.cyterix", "small.qmr", "small.xml" }, Directory.GetFiles(unpacked).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public async System.Threading.Tasks.Task Compile_StopsWithError_OnMissingFileOrNoTagmapping_SkipsUnknownXml()
        {
            string dir = Inputs.NewFolder();
            string osm = Inputs.Osm(dir);
            Project missing = SmallProject(Path.Combine(dir, "none.osm"));
            await missing.Compile((m, s, pc) => true, dir, Ui.XmlRoot);
            // A missing source stops the compile with the full path in LastError.
            Assert.Contains("File not found: " + Path.Combine(dir, "none.osm"), missing.LastError);

            Project untagged = SmallProject(osm);
            // Without a tag mapping, the compile refuses before reading any source.
            untagged.Tagmapping = null;
            await untagged.Compile((m, s, pc) => true, dir, Ui.XmlRoot);
            Assert.Contains("Please add a tag-mapping file before any other file.", untagged.LastError);

            string other = Path.Combine(dir, "other.xml");
            File.WriteAllText(other, "<gpx/>");
            var messages = new List<string>();
            // The unknown xml comes first, yet it is only reported and skipped. The .osm after it
            // still compiles without error.
            Project unknown = SmallProject(other, osm);
            await unknown.Compile((m, s, pc) => { messages.Add(m); return true; }, dir, Ui.XmlRoot);
            Assert.Equal(string.Empty, unknown.LastError);
            Assert.Contains("Unknown content in file " + other, messages);
        }
    }
}
