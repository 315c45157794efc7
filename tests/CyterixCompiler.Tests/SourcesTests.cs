using LanraVia.Cyterix;
using SQLite;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static CyterixCompiler.Tests.Ui;

namespace CyterixCompiler.Tests
{
    /// <summary>Each kind of source compiled from the window (project started, Start pressed) and read back through VectorMap.</summary>
    public class SourcesTests
    {
        private static VectorMap CompileFromWindow(string dir, string tagmapping, params string[] files)
        {
            // Both themes are listed, so the map is expected to carry two render themes.
            var p = new Project { Name = "map", Files = files, Tagmapping = tagmapping, Renderthemes = new List<string> { "RT_easyROUTES_land.xml", "RT_easyROUTES_land_HC.xml" } };
            using (frmMain form = Open(dir, p))
                Assert.DoesNotContain("ERROR", Compile(form));
            // The map is opened only after the window is disposed.
            return Read(Path.Combine(dir, "map.cyterix"));
        }

        private static string[] Styles(VectorMap map) => map.GetAllStyles().Select(s => s.Tags).ToArray();

        [Fact]
        public void OsmAndPbf_LinesAreasAndPoisThroughTagMapping() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            using (var map = CompileFromWindow(dir, "TM_easyROUTES_desktop.xml", Inputs.Osm(dir), Inputs.Pbf(dir)))
            {
                // Lines and POIs hold only a style id, so the tags are looked up to check the
                // mapping.
                string Style(int id) => map.GetStyle(id).Tags;
                Assert.Contains(map.GetLinesByLabel("Hauptstr"), l => Style(l.StyleId).Contains("highway=primary"));
                Assert.Contains(map.GetLinesByLabel("Bahnhofstr"), l => Style(l.StyleId).Contains("highway=primary"));
                Assert.Contains("place=village", Style(map.GetPoisByLabel("Dorf").Single().StyleId));
                Assert.Contains("amenity=fuel", Style(map.GetPoisByLabel("Tanke").Single().StyleId));
                string[] styles = Styles(map);
                Assert.Contains(styles, t => t.Contains("natural=water"));  // the closed way: an area
                Assert.DoesNotContain(styles, t => t.Contains("bench"));      // not in the tag mapping
                // One entry for each theme named in the project.
                Assert.Equal(2, map.GetAllRenderThemeNames().Count);
            }
        });

        [Fact]
        public void Shapefiles_BradevioLinesAreasPointsAndLocalities() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            var files = Inputs.BradevioShapefiles(dir).Concat(new[] { Inputs.Localities(dir) }).ToArray();
            using (var map = CompileFromWindow(dir, "TM_sources.xml", files))
            {
                Assert.Single(map.GetLinesByLabel("Swakop"));
                Assert.Single(map.GetLinesByLabel("Stausee"));
                Poi camp = map.GetPoisByLabel("Camp Swakop").Single();
                // The POI id is the number taken from spat_id "P4711".
                Assert.Equal(4711, camp.Id);
                Assert.Contains("phone=+264 1", camp.Info);
                Assert.Empty(map.GetPoisByLabel("Old camp"));             // category "exclude ..."
                Poi town = map.GetPoisByLabel("Okahandja").Single();     // at its LATITUDE/LONGITUDE
                Assert.Equal(-21.98, town.Lat, 3);
                Assert.Equal(16.91, town.Lon, 3);
            }
        });

        [Fact]
        public void SqliteGeonamesAndMbtiles() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            using (var map = CompileFromWindow(dir, "TM_sources.xml", Inputs.BradevioSqlite(dir), Inputs.Geonames(dir), Inputs.MbTiles(dir)))
            {
                Assert.Contains("address=B2", map.GetPoisByLabel("Camp Sqlite").Single().Info);
                // The info starts with the country code, then the alternate names.
                Assert.StartsWith("NA,Windhuk", map.GetPoisByLabel("Windhoek").Single().Info);
                Assert.Empty(map.GetPoisByLabel("Quelle"));             // class H is not mapped
                Tile tile = map.GetTilesIntersectingArea(-10, -20, 20, 10, 1).Single();
                // The south-east tile at zoom 1 has its top-left corner at lon 0, lat 0.
                Assert.Equal(0, tile.Left, 3);
                Assert.Equal(0, tile.Top, 3);
                Assert.NotEmpty(tile.Bitmap);
            }
        });

        [Fact]
        public void Sqlite_IconNameWithoutExtension_PoiIsImported() => Run(() =>
        {
            string dir = Inputs.NewFolder();
            string sqlite = Inputs.BradevioSqlite(dir);
            using (var db = new SQLiteConnection(sqlite))
                db.Execute("UPDATE p_points SET pic_url = 'icons/camp_3'");
            using (var map = CompileFromWindow(dir, "TM_sources.xml", sqlite))
                Assert.Single(map.GetPoisByLabel("Camp Sqlite"));
        });
    }
}
