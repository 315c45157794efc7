using LanraVia.Cyterix;
using OsmSharp;
using OsmSharp.Streams;
using OsmSharp.Tags;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace CyterixCompiler.Tests
{
    public class ProjectTests
    {
        private static readonly string XmlRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Cyterix", "xml");

        private static string NewFolderWithOsm()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cyterix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "small.osm"), @"<?xml version='1.0' encoding='UTF-8'?>
<osm version='0.6' generator='test'>
 <node id='1' lat='50.000' lon='8.000' version='1'/>
 <node id='2' lat='50.000' lon='8.002' version='1'/>
 <node id='3' lat='50.002' lon='8.002' version='1'/>
 <node id='4' lat='50.001' lon='8.001' version='1'><tag k='place' v='village'/><tag k='name' v='Dorf'/></node>
 <way id='10' version='1'><nd ref='1'/><nd ref='2'/><nd ref='3'/><tag k='highway' v='primary'/><tag k='name' v='Hauptstr'/></way>
</osm>");
            return dir;
        }

        private static Project SmallProject(string dir) => new Project
        {
            Name = "small",
            Files = new[] { Path.Combine(dir, "small.osm") },
            Tagmapping = "TM_easyROUTES_desktop.xml",
            Renderthemes = new List<string> { "RT_easyROUTES_land.xml", "RT_easyROUTES_land_HC.xml" },
            LabelLanguages = new List<string> { "name" }
        };

        [Fact]
        public async System.Threading.Tasks.Task Compile_Osm_WritesMapWithModuleLock()
        {
            string dir = NewFolderWithOsm();
            Project p = SmallProject(dir);
            p.ModuleId = "V13003";
            await p.Compile((m, s, pc) => true, dir, XmlRoot);

            Assert.Equal(string.Empty, p.LastError);
            using (var map = new VectorMap(new SQLiteConnectionEx(Path.Combine(dir, "small.cyterix"), true)))
            {
                map.OpenForRead();
                Assert.True(map.Map.NeedOnlineActivation);
                Assert.NotNull(map.Map.ModuleId);
                Assert.Equal("V13003", map.Map.GetModuleId());
                Assert.Equal(2, map.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM RenderThemes WHERE Name IN ('RT_easyROUTES_land', 'RT_easyROUTES_land_HC')"));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Compile_Pbf_WritesRoutingFileAndPackage()
        {
            string dir = NewFolderWithOsm();
            var geos = new List<OsmGeo>();
            for (int i = 0; i < 3; i++)
                geos.Add(new Node { Id = i + 1, Latitude = 50 + i * 0.001, Longitude = 8 + i * 0.001, Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "t", Visible = true });
            geos.Add(new Way { Id = 1, Nodes = new long[] { 1, 2, 3 }, Tags = new TagsCollection(new Tag("highway", "primary")), Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "t", Visible = true });
            using (var fs = File.Create(Path.Combine(dir, "small.pbf")))
            {
                var target = new PBFOsmStreamTarget(fs);
                target.RegisterSource(geos);
                target.Pull();
                target.Flush();
            }
            Project p = SmallProject(dir);
            p.Files = new[] { Path.Combine(dir, "small.pbf") };
            p.CompileQmr = true;
            p.ContractPedestrianFastest = true;
            p.Package = true;
            await p.Compile((m, s, pc) => true, dir, XmlRoot);

            Assert.Equal(string.Empty, p.LastError);
            var profiles = DorveNix.HelperItinero.CreateItineroNavi(Path.Combine(dir, "small.qmr")).GetSupportedProfiles();
            Assert.Equal(2, profiles.Count(pr => pr.QmrContracted));
            Assert.True(new FileInfo(Path.Combine(dir, "small.qmp")).Length > 0);
        }

        [Fact]
        public async System.Threading.Tasks.Task Compile_LandPolygonShapefile_ClipsToMapInWgs84()
        {
            string dir = NewFolderWithOsm();
            // a square around the map in web mercator meters, as the land polygons are shipped
            double X(double lon) => 6378137 * lon * Math.PI / 180;
            double Y(double lat) => 6378137 * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360));
            var square = new NetTopologySuite.Geometries.GeometryFactory().CreatePolygon(new[]
            {
                new NetTopologySuite.Geometries.Coordinate(X(7.9), Y(49.9)), new NetTopologySuite.Geometries.Coordinate(X(8.1), Y(49.9)),
                new NetTopologySuite.Geometries.Coordinate(X(8.1), Y(50.1)), new NetTopologySuite.Geometries.Coordinate(X(7.9), Y(50.1)),
                new NetTopologySuite.Geometries.Coordinate(X(7.9), Y(49.9))
            });
            string shp = Path.Combine(dir, "simplified_land_polygons.shp");
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { new NetTopologySuite.Features.Feature(square, new NetTopologySuite.Features.AttributesTable { { "FID", 1 } }) }, shp,
                "PROJCS[\"WGS_84_Pseudo_Mercator\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]],PROJECTION[\"Mercator\"],PARAMETER[\"central_meridian\",0],PARAMETER[\"false_easting\",0],PARAMETER[\"false_northing\",0],UNIT[\"Meter\",1],PARAMETER[\"standard_parallel_1\",0.0]]");
            Project p = SmallProject(dir);
            p.Files = new[] { Path.Combine(dir, "small.osm"), shp };
            await p.Compile((m, s, pc) => true, dir, XmlRoot);

            Assert.Equal(string.Empty, p.LastError);
            using (var map = new VectorMap(new SQLiteConnectionEx(Path.Combine(dir, "small.cyterix"), true)))
            {
                // the square clipped to the map's bounding box (50.000..50.002, 8.000..8.002)
                long styleId = map.Connection.ExecuteScalar<long>("SELECT Id FROM Styles WHERE Tags LIKE 'shp=simplified-land-polygons%'");
                Assert.Equal(1, map.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines WHERE StyleId = ?", styleId));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Compile_StopsWithError_OnMissingFileOrNoTagmapping()
        {
            string dir = NewFolderWithOsm();
            Project missing = SmallProject(dir);
            missing.Files = new[] { Path.Combine(dir, "none.osm") };
            await missing.Compile((m, s, pc) => true, dir, XmlRoot);
            Assert.Contains("File not found: " + Path.Combine(dir, "none.osm"), missing.LastError);

            Project untagged = SmallProject(dir);
            untagged.Tagmapping = null;
            await untagged.Compile((m, s, pc) => true, dir, XmlRoot);
            Assert.Contains("Please add a tag-mapping file before any other file.", untagged.LastError);
        }
    }
}
