using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using OsmSharp;
using OsmSharp.Tags;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using Shp = NetTopologySuite.IO.Esri.Shapefile;

namespace CyterixCompiler.Tests
{
    /// <summary>Small input files made for the tests, one kind each.</summary>
    internal static class Inputs
    {
        private static readonly GeometryFactory Geo = new GeometryFactory();

        public static string NewFolder()
        {
            // Each test gets a fresh folder named by a GUID, so outputs never clash.
            string dir = Path.Combine(Path.GetTempPath(), "cyterix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A primary road (with a German name), a lake (closed way) and a village.</summary>
        public static string Osm(string dir, string name = "small.osm")
        {
            string file = Path.Combine(dir, name);
            // Way 11 ends on its first node (5), so it is closed and becomes an area. The bench
            // way 12 is left out by the tag mapping.
            File.WriteAllText(file, @"<?xml version='1.0' encoding='UTF-8'?>
<osm version='0.6' generator='test'>
 <node id='1' lat='50.000' lon='8.000' version='1'/>
 <node id='2' lat='50.000' lon='8.002' version='1'/>
 <node id='3' lat='50.002' lon='8.002' version='1'/>
 <node id='4' lat='50.001' lon='8.001' version='1'><tag k='place' v='village'/><tag k='name' v='Dorf'/></node>
 <node id='5' lat='50.0015' lon='8.0000' version='1'/>
 <node id='6' lat='50.0015' lon='8.0005' version='1'/>
 <node id='7' lat='50.0020' lon='8.0005' version='1'/>
 <way id='10' version='1'><nd ref='1'/><nd ref='2'/><nd ref='3'/><tag k='highway' v='primary'/><tag k='name' v='Hauptstr'/><tag k='name:de' v='Hauptstraße'/></way>
 <way id='11' version='1'><nd ref='5'/><nd ref='6'/><nd ref='7'/><nd ref='5'/><tag k='natural' v='water'/></way>
 <way id='12' version='1'><nd ref='1'/><nd ref='5'/><tag k='amenity' v='bench'/></way>
</osm>");
            return file;
        }

        /// <summary>Three nodes on a primary road and a fuel station, as .pbf.</summary>
        public static string Pbf(string dir, string name = "small.pbf")
        {
            var geos = new List<OsmGeo>();
            // Nodes 1 to 3 lie at 50.000/8.000, 50.001/8.001 and 50.002/8.002. The routing test
            // routes from the first to the last.
            for (int i = 0; i < 3; i++)
                geos.Add(OsmInput.Node(i + 1, 50 + i * 0.001, 8 + i * 0.001));
            // a POI keeps its node id, so the fuel station takes one the .osm (1 to 7) doesn't use
            geos.Add(OsmInput.Node(8, 50.0005, 8.001, new Tag("amenity", "fuel"), new Tag("name", "Tanke")));
            geos.Add(OsmInput.Way(1, new long[] { 1, 2, 3 }, new Tag("highway", "primary"), new Tag("name", "Bahnhofstr")));
            return OsmInput.WritePbf(Path.Combine(dir, name), geos);
        }

        private static void WriteShp(string file, string wkt, params (Geometry g, AttributesTable a)[] shapes)
        {
            var features = new List<Feature>();
            foreach (var s in shapes)
                features.Add(new Feature(s.g, s.a));
            Shp.WriteAllFeatures(features, file, wkt);
        }

        private const string Wgs84 = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]]";

        /// <summary>A square around the .osm data in web mercator meters, as the land polygons are shipped.</summary>
        public static string LandPolygons(string file)
        {
            // This is spherical web mercator. X(8.1) = 6378137 × 8.1 × π/180 ≈ 901,688 m, and
            // Y(50) ≈ 6,446,276 m.
            double X(double lon) => 6378137 * lon * Math.PI / 180;
            double Y(double lat) => 6378137 * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360));
            // The square spans 7.9–8.1 lon and 49.9–50.1 lat, which encloses every .osm node. The
            // ring repeats its first coordinate because polygon rings must be closed.
            var square = Geo.CreatePolygon(new[] { new Coordinate(X(7.9), Y(49.9)), new Coordinate(X(8.1), Y(49.9)), new Coordinate(X(8.1), Y(50.1)), new Coordinate(X(7.9), Y(50.1)), new Coordinate(X(7.9), Y(49.9)) });
            // The projected WKT goes into the .prj, which declares the coordinates as meters
            // rather than degrees.
            WriteShp(file, "PROJCS[\"WGS_84_Pseudo_Mercator\"," + Wgs84 + ",PROJECTION[\"Mercator\"],PARAMETER[\"central_meridian\",0],PARAMETER[\"false_easting\",0],PARAMETER[\"false_northing\",0],UNIT[\"Meter\",1],PARAMETER[\"standard_parallel_1\",0.0]]",
                (square, new AttributesTable { { "FID", 1 } }));
            return file;
        }

        /// <summary>BRADEVIO l_rivers, a_lakes and p_points shapefiles in a folder named bradevio.</summary>
        public static string[] BradevioShapefiles(string dir)
        {
            string b = Path.Combine(dir, "bradevio");
            Directory.CreateDirectory(b);
            var river = Geo.CreateLineString(new[] { new Coordinate(17.0, -22.0), new Coordinate(17.01, -22.01), new Coordinate(17.02, -22.0) });
            // This is a triangle closed back on its first point, the smallest valid ring.
            var lake = Geo.CreatePolygon(new[] { new Coordinate(17.0, -22.02), new Coordinate(17.01, -22.02), new Coordinate(17.01, -22.03), new Coordinate(17.0, -22.02) });
            WriteShp(Path.Combine(b, "l_rivers.shp"), Wgs84, (river, new AttributesTable { { "TYPE", "river" }, { "DISPLAY", "Swakop" } }));
            WriteShp(Path.Combine(b, "a_lakes.shp"), Wgs84, (lake, new AttributesTable { { "TYPE", "lake" }, { "DISPLAY", "Stausee" } }));
            WriteShp(Path.Combine(b, "p_points.shp"), Wgs84,
                (Geo.CreatePoint(new Coordinate(17.005, -22.005)), Bradevio("Camp Swakop", "P4711", "camp", "site")),
                (Geo.CreatePoint(new Coordinate(17.006, -22.006)), Bradevio("Old camp", "P4712", "exclude camp", "site")));
            return new[] { Path.Combine(b, "l_rivers.shp"), Path.Combine(b, "a_lakes.shp"), Path.Combine(b, "p_points.shp") };
        }

        private static AttributesTable Bradevio(string name, string id, string category, string subcat) =>
            new AttributesTable { { "name", name }, { "spat_id", id }, { "type", "POI" }, { "category", category }, { "subcat", subcat }, { "descript", "by the river" }, { "phone", "+264 1" } };

        /// <summary>The generic localities shapefile (its lat/lon columns win over the geometry).</summary>
        public static string Localities(string dir)
        {
            string file = Path.Combine(dir, "XYLocalities_coordinates_new_namibia.shp");
            // The geometry sits at 0/0, so a POI at −21.98/16.91 can only come from the
            // LATITUDE/LONGITUDE columns.
            WriteShp(file, Wgs84, (Geo.CreatePoint(new Coordinate(0, 0)), new AttributesTable { { "TYPE_", "town" }, { "NAME", "Okahandja" }, { "LATITUDE", -21.98 }, { "LONGITUDE", 16.91 } }));
            return file;
        }

        /// <summary>A BRADEVIO sqlite file: table p_points.</summary>
        public static string BradevioSqlite(string dir)
        {
            string file = Path.Combine(dir, "p_points.sqlite");
            using (var db = new SQLiteConnection(file))
            {
                db.Execute("CREATE TABLE p_points (name TEXT, spat_id TEXT, type TEXT, category TEXT, subcat TEXT, x_coord REAL, y_coord REAL, descript TEXT, address TEXT, email TEXT, phone TEXT, website TEXT, pic_url TEXT)");
                // type and pic_url are left null. The icon test fills pic_url afterwards.
                db.Execute("INSERT INTO p_points (name, spat_id, category, subcat, x_coord, y_coord, address) VALUES (?, ?, ?, ?, ?, ?, ?)", "Camp Sqlite", "P815", "camp", "site", 17.1, -22.1, "B2");
            }
            return file;
        }

        /// <summary>A geonames text file: a town (class P) and a spring (class H, not in the mapping).</summary>
        public static string Geonames(string dir)
        {
            string file = Path.Combine(dir, "na.geonames");
            File.WriteAllLines(file, new[]
            {
                "3352136\tWindhoek\tWindhoek\tWindhuk,Vindhuk\t-22.55941\t17.08323\tP\tPPLC\tNA\t\t21\t\t\t\t268132\t\t1725\tAfrica/Windhoek\t2019-09-05",
                "3353000\tQuelle\tQuelle\t\t-22.6\t17.1\tH\tSPNG\tNA\t\t\t\t\t\t0\t\t\tAfrica/Windhoek\t2019-09-05"
            });
            return file;
        }

        /// <summary>An .mbtiles file with one 1x1 PNG tile at zoom 1, column 1, TMS row 0 (the south-east tile).</summary>
        public static string MbTiles(string dir)
        {
            string file = Path.Combine(dir, "raster.mbtiles");
            byte[] png;
            using (var bmp = new System.Drawing.Bitmap(1, 1))
            using (var ms = new MemoryStream())
            {
                // A real PNG is encoded, so the imported tile holds a non-empty bitmap.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                png = ms.ToArray();
            }
            using (var db = new SQLiteConnection(file))
            {
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                // At zoom 1, column 1 with TMS row 0 covers lon 0–180 and the southern half, so
                // its top-left corner is 0/0.
                db.Execute("INSERT INTO tiles VALUES (?, ?, ?, ?)", 1, 1, 0, png);
            }
            return file;
        }
    }
}
