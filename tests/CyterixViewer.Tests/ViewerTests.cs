using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyterixViewer;
using OsmSharp;
using OsmSharp.Math.Geo;
using OsmSharp.Tags;
using OsmSharp.UI.Map.Layers;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.WinForms.UI;
using LanraVia.Db;
using SQLite;
using Xunit;

namespace CyterixViewer.Tests
{
    public class ViewerTests
    {
        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cyterixviewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A 3x3 grid of nodes 0.001 degrees apart: "A-Str" along the south row (residential), "B-Str"
        /// up the east column (primary), a forest over the west half, the village "Dorf" and the fuel
        /// station "Tanke".
        /// </summary>
        static string WritePbf(string folder)
        {
            return OsmInput.WritePbf(Path.Combine(folder, "grid.osm.pbf"), OsmInput.Grid().Concat(new OsmGeo[] {
                OsmInput.Node(10, 50.0015, 8.0005, new Tag("place", "village"), new Tag("name", "Dorf")),
                OsmInput.Node(11, 50.0005, 8.0015, new Tag("amenity", "fuel"), new Tag("name", "Tanke")),
                OsmInput.Way(1, new long[] { 1, 2, 3 }, new Tag("highway", "residential"), new Tag("name", "A-Str")),
                OsmInput.Way(2, new long[] { 3, 6, 9 }, new Tag("highway", "primary"), new Tag("name", "B-Str")),
                OsmInput.Way(3, new long[] { 4, 5, 8, 7, 4 }, new Tag("landuse", "forest")) }));
        }

        /// <summary>
        /// grid.cyterix and grid.qmr (car), compiled once from the grid by the CyterixCompiler's
        /// Project as its window does, with its shipped tag mapping and both themes.
        /// </summary>
        static readonly Lazy<string> Compiled = new Lazy<string>(() =>
        {
            string folder = NewFolder();
            var project = new CyterixCompiler.Project
            {
                Name = "grid",
                Files = new[] { WritePbf(folder) },
                Tagmapping = "TM_easyROUTES_desktop.xml",
                Renderthemes = new List<string> { "RT_easyROUTES_land.xml", "RT_easyROUTES_land_HC.xml" },
                LabelLanguages = new List<string> { "name" },
                CompileQmr = true
            };
            Task.Run(() => project.Compile((m, s, p) => true, folder, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Cyterix", "xml"))).Wait();
            Assert.Equal(string.Empty, project.LastError);
            return folder;
        });

        /// <summary>
        /// A fresh copy of the compiled map (or routing file) for one test.
        /// </summary>
        static string Copy(string extension)
        {
            string file = Path.Combine(NewFolder(), "grid" + extension);
            File.Copy(Path.Combine(Compiled.Value, "grid" + extension), file);
            return file;
        }

        static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < end)
                System.Threading.Thread.Sleep(20);
        }

        /// <summary>
        /// A click on the map; without a synchronization context its async results come back on the
        /// thread pool, whatever thread the test runs on.
        /// </summary>
        static void Click(frmMain form, double lat, double lon)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            Call(form, "mapControl1_MapMouseClick", new MapControlEventArgs(null, new GeoCoordinate(lat, lon)));
        }

        static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        static void Open(frmMain form, string file)
        {
            Get<TextBox>(form, "txtInputFile2").Text = file;
            Call(form, "LoadMaps");
        }

        /// <summary>
        /// Opens the map and looks at the grid from zoom 16.
        /// </summary>
        static MapControl OpenGrid(frmMain form, string file)
        {
            Open(form, file);
            return LookAtGrid(Get<MapControl>(form, "mapControl1"));
        }

        static MapControl LookAtGrid(MapControl map)
        {
            map.MapCenter = new GeoCoordinate(50.001, 8.001);
            map.MapZoom = 16;
            map.NotifyMapViewChanged();
            return map;
        }

        static bool IsRgb(int color, int rgb) => (color & 0xFFFFFF) == rgb;

        static Line2D Primary(MapControl map) => map.Scene.OfType<Line2D>().Single(l => IsRgb(l.Color, 0xf8d86a));

        [Fact]
        public void OpenCompiledMap_DrawsLinesAreasPoisAndLabels_SwitchingThemeRedraws()
        {
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                Assert.Same(Get<Panel>(form, "panelMap"), map.Parent);
                Open(form, Copy(".cyterix"));
                Assert.Equal(4, map.MapZoom);
                var themes = Get<ComboBox>(form, "cmbThemes");
                Assert.Equal(new[] { "RT_easyROUTES_land", "RT_easyROUTES_land_HC" }, (IEnumerable<string>)themes.DataSource);

                LookAtGrid(map);
                Assert.Contains(map.Scene.OfType<Line2D>(), l => IsRgb(l.Color, 0xffffff));
                Assert.Contains(map.Scene.OfType<Polygon2D>(), p => p.Fill && IsRgb(p.Color, 0xb5d29e));
                Assert.Contains(map.Scene.OfType<LineText2D>(), t => t.Text == "B-Str");
                Assert.Contains(map.Scene.OfType<Text2D>(), t => t.Text == "Dorf");
                Assert.Contains(map.Scene.OfType<Text2D>(), t => t.Text == "Tanke");
                float width = Primary(map).Width;

                themes.SelectedIndex = 1;
                Assert.StartsWith("Rendertheme \"RT_easyROUTES_land_HC\" loaded", Get<RichTextBox>(form, "richTextBox1").Text);
                Assert.True(Primary(map).Width > width);
            }
        }

        [Fact]
        public void FindLinePoiLabelPoiInfo_ClickSelectsNearestPoiOrLine()
        {
            using (var form = new frmMain())
            {
                OpenGrid(form, Copy(".cyterix"));
                var status = Get<RichTextBox>(form, "richTextBox1");
                string Find(int kind, string text)
                {
                    Get<TextBox>(form, "txtFind").Text = text;
                    Get<ComboBox>(form, "cmbFind").SelectedIndex = kind;
                    Call(form, "btnFind_Click", null, EventArgs.Empty);
                    return status.Text.Replace("\r", "").Trim();
                }
                // B-Str twice: the compiler adds a simplified copy of the primary road for low zooms
                Assert.Equal("Total hits: 3\nname=A-Str\nname=B-Str\nname=B-Str", Find(0, "Str"));
                Assert.Equal("Total hits: 1\nDorf", Find(1, "Dor"));
                Assert.Equal("Total hits: 1\namenity=fuel,name=Tanke", Find(2, "fuel"));

                Click(form, 50.0015, 8.0005);
                WaitFor(() => status.Text.Contains("Label="));
                Assert.Contains("Label=Dorf Styleid=", status.Text);
                Assert.Contains("place=village", status.Text);

                Click(form, 50.0012, 8.002);
                WaitFor(() => status.Text.Contains("B-Str"));
                Assert.Contains("Label=name=B-Str Styleid=", status.Text);
                Assert.Contains("highway=primary", status.Text);
            }
        }

        [Fact]
        public void EditThemeXmlAndReload_Zoom_TestKnobs()
        {
            string file = Copy(".cyterix");
            using (var form = new frmMain())
            {
                var map = OpenGrid(form, file);
                var status = Get<RichTextBox>(form, "richTextBox1");

                Call(form, "btnEditXml_Click", null, EventArgs.Empty);
                string xml = Path.ChangeExtension(file, null) + "__RT_easyROUTES_land.xml";
                File.WriteAllText(xml, File.ReadAllText(xml).Replace("#f8d86a", "#0000ff"));
                Call(form, "btnStyle_Click", null, EventArgs.Empty);
                Assert.Contains(map.Scene.OfType<Line2D>(), l => IsRgb(l.Color, 0x0000ff));
                Assert.DoesNotContain(map.Scene.OfType<Line2D>(), l => IsRgb(l.Color, 0xf8d86a));

                Call(form, "btnZoomIn_Click", null, EventArgs.Empty);
                Assert.Equal(17, map.MapZoom);
                Call(form, "btnZoomOut_Click", null, EventArgs.Empty);
                Call(form, "btnZoomOut_Click", null, EventArgs.Empty);
                Assert.Equal(15, map.MapZoom);

                Call(form, "btnCounts_Click", null, EventArgs.Empty);
                Assert.Contains("1\tw highway=primary", status.Text);

                // the line width factor waits while nothing is loaded from the database
                float width = map.Scene.OfType<Line2D>().Max(l => l.Width);
                Get<CheckBox>(form, "chkDontLoadfromDb").Checked = true;
                Get<NumericUpDown>(form, "nudLinewitdhFactor").Value = 3;
                Assert.Equal(width, map.Scene.OfType<Line2D>().Max(l => l.Width));
                Get<CheckBox>(form, "chkDontLoadfromDb").Checked = false;
                Assert.True(map.Scene.OfType<Line2D>().Max(l => l.Width) > 2 * width);

                Get<ComboBox>(form, "cmbPois").SelectedItem = "Petrol";
                Assert.DoesNotContain(map.Scene.OfType<Text2D>(), t => t.Text == "Dorf");
                Assert.Contains(map.Scene.OfType<Text2D>(), t => t.Text == "Tanke");

                Get<CheckBox>(form, "chkDontRender").Checked = true;
                map.NotifyMapViewChanged();
                Assert.Empty(map.Scene.OfType<Line2D>());
                Get<CheckBox>(form, "chkDontRender").Checked = false;
                Assert.NotEmpty(map.Scene.OfType<Line2D>());

                File.Delete(xml);
                Call(form, "btnStyle_Click", null, EventArgs.Empty);
                Assert.Equal("Rendertheme-file not found: " + xml, status.Text);
            }
        }

        [Fact]
        public void ZoomReloadsTheThinnedLines_PanAtSameZoomReusesThem()
        {
            using (var form = new frmMain())
            {
                var map = OpenGrid(form, Copy(".cyterix"));
                var status = Get<RichTextBox>(form, "richTextBox1");
                map.MapZoom = 17;
                map.NotifyMapViewChanged();
                Assert.Contains(" hits 0 time", status.Text);

                map.MapCenter = new GeoCoordinate(50.001, 8.006);
                map.NotifyMapViewChanged();
                Assert.DoesNotContain(" hits 0 time", status.Text);
            }
        }

        [Fact]
        public void ReloadEditedTheme_TwoMapsOpen_EachMapGetsTheTheme()
        {
            string first = Copy(".cyterix"), second = Copy(".cyterix");
            using (var form = new frmMain())
            {
                Open(form, first);
                Open(form, second);
                Call(form, "btnEditXml_Click", null, EventArgs.Empty);
                string xml = Path.ChangeExtension(first, null) + "__RT_easyROUTES_land.xml";
                File.WriteAllText(xml, File.ReadAllText(xml).Replace("#f8d86a", "#0000ff"));
                Call(form, "btnStyle_Click", null, EventArgs.Empty);
            }
            using (var map = new LanraVia.Cyterix.VectorMap(new SQLiteConnectionEx(second, true)))
            {
                map.OpenForRead();
                Assert.Contains("#0000ff", map.GetRenderTheme("RT_easyROUTES_land", false)?.Xml);
            }
        }

        [Fact]
        public void OpenPbfWithDefaultMapcss_QmzTiles_WebTiles_AreInTheScene()
        {
            string folder = NewFolder();
            string pbf = WritePbf(folder);
            File.WriteAllText(Path.Combine(folder, "default.mapcss"), "way[highway=primary] { color: #00ff00; width: 3; }\nway[highway=residential]|z15- { color: #ffffff; }");
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                map.MapCenter = new GeoCoordinate(50.001, 8.001);
                Open(form, pbf);

                Assert.IsType<LayerScene>(map.Map[0]);
                var lines = map.Scene.OfType<Line2D>().ToList();
                Assert.Single(lines);
                Assert.Equal(unchecked((int)0xFF00FF00), lines[0].Color);
                Assert.Equal(3, lines[0].Width);
            }

            // a .qmz tile archive: root/zoom/x/y.png
            string qmz = Path.Combine(folder, "tiles.qmz");
            using (var zip = System.IO.Compression.ZipFile.Open(qmz, System.IO.Compression.ZipArchiveMode.Create))
            using (var png = zip.CreateEntry("tiles/4/8/5.png").Open())
            using (var bmp = new System.Drawing.Bitmap(256, 256))
            {
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                bmp.Save(Path.Combine(folder, "tile.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                map.MapCenter = new GeoCoordinate(47.5, 9);
                map.MapZoom = 4;
                Open(form, qmz);

                Assert.IsType<LayerTileQmz>(map.Map[0]);
                Assert.Single(map.Scene.OfType<Image2D>());
            }

            // web tiles from a tile server on this machine
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            byte[] tile = File.ReadAllBytes(Path.Combine(folder, "tile.png"));
            using (var server = new System.Net.HttpListener())
            using (var form = new frmMain())
            {
                server.Prefixes.Add(url);
                server.Start();
                var requests = new List<string>();
                Task.Run(() =>
                {
                    while (server.IsListening)
                    {
                        var ctx = server.GetContext();
                        lock (requests) requests.Add(ctx.Request.Url.AbsolutePath);
                        ctx.Response.OutputStream.Write(tile, 0, tile.Length);
                        ctx.Response.Close();
                    }
                });
                var map = Get<MapControl>(form, "mapControl1");
                map.MapCenter = new GeoCoordinate(47.5, 9);
                map.MapZoom = 4;
                Open(form, url + "{0}/{1}/{2}.png");

                Assert.IsType<LayerTileQweb>(map.Map[0]);
                Assert.Contains("/4/8/5.png", requests);
                Assert.Equal(requests.Count, map.Scene.OfType<Image2D>().Count());
            }
        }

        [Fact]
        public void OpenCyterixWithTiles_EachViewChangeDrawsTheLinesOnce()
        {
            // the grid and one zoom-16 raster tile over it, from an .mbtiles file
            string folder = NewFolder(), mbtiles = Path.Combine(folder, "tiles.mbtiles");
            double lat = 50.001 * Math.PI / 180;
            int x = (int)((8.001 + 180) / 360 * 65536), y = (int)((1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * 65536);
            using (var png = new MemoryStream())
            using (var bmp = new System.Drawing.Bitmap(256, 256))
            using (var conn = new SQLiteConnectionEx(mbtiles, false))
            {
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                conn.Execute("CREATE TABLE tiles (zoom_level integer, tile_column integer, tile_row integer, tile_data blob)");
                conn.Execute("INSERT INTO tiles VALUES (16, ?, ?, ?)", x, 65535 - y, png.ToArray());
            }
            var project = new CyterixCompiler.Project { Name = "grid", Files = new[] { WritePbf(folder), mbtiles }, Tagmapping = "TM_easyROUTES_desktop.xml",
                Renderthemes = new List<string> { "RT_easyROUTES_land.xml" }, LabelLanguages = new List<string> { "name" } };
            Task.Run(() => project.Compile((m, s, p) => true, folder, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Cyterix", "xml"))).Wait();
            using (var form = new frmMain())
            {
                var map = OpenGrid(form, Path.Combine(folder, "grid.cyterix"));
                Assert.Single(map.Scene.OfType<Image2D>());
                int count = map.Scene.Count;
                map.NotifyMapViewChanged();
                Assert.Equal(count, map.Scene.Count);
            }
        }

        [Fact]
        public void OpenQmrAndClickTwoWaypoints_RouteAndDirectionsAreShown()
        {
            using (var form = new frmMain())
            {
                var map = OpenGrid(form, Copy(".cyterix"));
                Call(form, "LoadRouting", Copy(".qmr"));
                var profiles = Get<ComboBox>(form, "cmbRoutingProfile");
                Assert.Single(profiles.Items);

                Get<CheckBox>(form, "chkRoute").Checked = true;
                Click(form, 50.0, 8.0);
                Click(form, 50.002, 8.002);
                var status = Get<RichTextBox>(form, "richTextBox1");
                WaitFor(() => status.Text.Contains("B-Str"));

                Assert.Contains("B-Str", status.Text);
                map.NotifyMapViewChanged();
                Assert.Contains(map.Scene.OfType<Line2D>(), l => l.Color == OsmSharp.UI.SimpleColor.FromArgb(128, 112, 200, 255).Value && l.Width == 10);
                var navi = Get<LanraVia.Navi.NaviOsmSharp>(form, "_naviOsmSharp");
                Assert.InRange(navi.ResultingRoute.TotalDistance, 350, 380);
                Assert.Contains(navi.ResultDirectons, r => r.Maneuver == (int)LanraVia.Navi.eManeuver.Left);
            }
        }

        [Fact]
        public void RoutingFile_MissingProfileOrFarPoint_StatusSaysWhy()
        {
            var navi = new LanraVia.Navi.NaviOsmSharp(File.OpenRead(Copy(".qmr")));
            LanraVia.Navi.NaviStatus done = null;
            navi.StatusAction = st => { if (!st.IsBusy) done = st; };
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            var qmr = LanraVia.Navi.Profiles.OptionFlags.EngineOnroadQMR;

            navi.CalcRoute(new List<RouteWaypoint> { new RouteWaypoint { Lat = 50, Lon = 8 }, new RouteWaypoint { Lat = 50.002, Lon = 8.002 } },
                new LanraVia.Navi.Profiles.Profile(qmr | LanraVia.Navi.Profiles.OptionFlags.VehicleBicycle));
            WaitFor(() => done != null);
            Assert.Equal("Profile Bicycle not found in current local routing file", done.ResultSummary);

            done = null;
            navi.CalcRoute(new List<RouteWaypoint> { new RouteWaypoint { Lat = 50, Lon = 8 }, new RouteWaypoint { Lat = 51, Lon = 8 } },
                new LanraVia.Navi.Profiles.Profile(qmr | LanraVia.Navi.Profiles.OptionFlags.VehicleCar | LanraVia.Navi.Profiles.OptionFlags.VehicleFastest));
            WaitFor(() => done != null);
            Assert.False(done.ResultOk);
            Assert.Equal("Can't resolve point 1 (51.00000 8.00000)", done.ResultSummary);
        }

        [Fact]
        public void RouteModeWithoutRoutingFile_ClickSelectsInstead()
        {
            using (var form = new frmMain())
            {
                OpenGrid(form, Copy(".cyterix"));
                Get<CheckBox>(form, "chkRoute").Checked = true;
                Click(form, 50.0015, 8.0005);
                var status = Get<RichTextBox>(form, "richTextBox1");
                WaitFor(() => status.Text.Contains("Label="));
                Assert.Contains("Label=Dorf", status.Text);
                Assert.Null(Get<object>(form, "_routeLayer"));
            }
        }

        [Fact]
        public void OpenFileOfUnknownType_SaysNotSupported_AddsNoLayer()
        {
            string file = Path.Combine(NewFolder(), "notes.txt");
            File.WriteAllText(file, "no map");
            using (var form = new frmMain())
            {
                var shown = new List<string>();
                var status = Get<RichTextBox>(form, "richTextBox1");
                status.TextChanged += (s, e) => shown.Add(status.Text);
                Open(form, file);
                Assert.Contains("map not supported: " + file, shown);
                Assert.Equal(0, Get<MapControl>(form, "mapControl1").Map.LayerCount);
            }
        }

        [Fact]
        public void OpenMapWithoutTheme_ThemeListStaysEmpty()
        {
            string file = Copy(".cyterix");
            using (var conn = new SQLiteConnectionEx(file, false))
                conn.Execute("DELETE FROM RenderThemes");
            using (var form = new frmMain())
            {
                var e = Assert.Throws<TargetInvocationException>(() => Open(form, file));
                Assert.IsType<ArgumentOutOfRangeException>(e.InnerException);
                Assert.Empty((IEnumerable<string>)Get<ComboBox>(form, "cmbThemes").DataSource);
            }
        }
    }
}
