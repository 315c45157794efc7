using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyterixViewer;
using DorveNix;
using LanraVia.Cyterix;
using LanraVia.Db;
using OsmSharp;
using OsmSharp.Math.Geo;
using OsmSharp.Streams;
using OsmSharp.Tags;
using OsmSharp.UI.Map.Layers;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.WinForms.UI;
using SQLite;
using Xunit;

namespace CyterixViewer.Tests
{
    public class ViewerTests
    {
        const string Theme = "<rendertheme xmlns=\"http://mapsforge.org/renderTheme\" version=\"4\" map-background=\"#f0f0f0\">"
            + "<rule e=\"way\" k=\"highway\" v=\"*\"><line stroke=\"{0}\" stroke-width=\"2\"/></rule></rendertheme>";

        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cyterixviewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A .cyterix map written with LanraVia's VectorMap: one primary road "Main Street" over two
        /// degrees, and a theme drawing highways red.
        /// </summary>
        static string WriteMap(string folder)
        {
            string file = Path.Combine(folder, "test.cyterix");
            var vecMap = new VectorMap(new SQLiteConnectionEx(file, false));
            vecMap.CreateNew(new MapItem { Name = "test", Url = "test.cyterix", Flags = 1, Datetime = DateTime.UtcNow });
            var ll = new ListLatLon
            {
                new LatLon { Lat = 47, Lon = 8 }, new LatLon { Lat = 48, Lon = 9 }, new LatLon { Lat = 47.5f, Lon = 10 }
            };
            ll.Boundingbox.Z0 = 0;
            ll.Boundingbox.Z1 = 20;
            vecMap.AddLine(new Line { Id = 1000, Label = "Main Street", StyleId = 5, LatLons = ll });
            new RenderThemeEx("TestTheme.xml", string.Format(Theme, "#ff0000"), null).Save(vecMap);
            vecMap.FinalizeNewMap(new List<StyleTags> { new StyleTags { Id = 5, Count = 1, Tags = "highway=primary", Z0 = 0, Z1 = 20 } }, (m, s, p) => true);
            vecMap.Dispose();
            return file;
        }

        /// <summary>
        /// A 3x3 grid of nodes 0.001 degrees apart: "A-Str" along the south row (residential), "B-Str"
        /// up the east column (primary).
        /// </summary>
        static string WritePbf(string folder)
        {
            var geos = new List<OsmGeo>();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    geos.Add(new Node { Id = i * 3 + j + 1, Latitude = 50 + i * 0.001, Longitude = 8 + j * 0.001, Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "t", Visible = true });
            Way Way(long id, long[] nodes, params Tag[] tags) => new Way { Id = id, Nodes = nodes, Tags = new TagsCollection(tags), Version = 1, ChangeSetId = 1, TimeStamp = DateTime.UtcNow, UserId = 1, UserName = "t", Visible = true };
            geos.Add(Way(1, new long[] { 1, 2, 3 }, new Tag("highway", "residential"), new Tag("name", "A-Str")));
            geos.Add(Way(2, new long[] { 3, 6, 9 }, new Tag("highway", "primary"), new Tag("name", "B-Str")));
            string file = Path.Combine(folder, "grid.osm.pbf");
            using (var fs = File.Create(file))
            {
                var target = new PBFOsmStreamTarget(fs);
                target.RegisterSource(geos);
                target.Pull();
                target.Flush();
            }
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

        [Fact]
        public void OpenCyterixMap_LinesAreInTheMapControlsScene_AndFindListsThem()
        {
            string file = WriteMap(NewFolder());
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                Assert.Same(Get<Panel>(form, "panelMap"), map.Parent);
                Open(form, file);

                Assert.Equal(4, map.MapZoom);
                Assert.Contains("TestTheme", (IEnumerable<string>)Get<ComboBox>(form, "cmbThemes").DataSource);
                Assert.Contains(map.Scene.OfType<Line2D>(), l => l.Color == unchecked((int)0xFFFF0000) && l.X.Length >= 2);

                Get<TextBox>(form, "txtFind").Text = "Main";
                Get<ComboBox>(form, "cmbFind").SelectedIndex = 0;
                Call(form, "btnFind_Click", null, EventArgs.Empty);
                var status = Get<RichTextBox>(form, "richTextBox1");
                Assert.Equal("Total hits: 1\nMain Street", status.Text.Replace("\r", "").Trim());

                Click(form, 48, 9);
                WaitFor(() => status.Text.Contains("Label="));
                Assert.Contains("Label=Main Street Styleid=5 highway=primary", status.Text);
            }
        }

        [Fact]
        public void EditThemeXmlAndReload_ZoomButtons_StyleCounts()
        {
            string file = WriteMap(NewFolder());
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                Open(form, file);

                Call(form, "btnEditXml_Click", null, EventArgs.Empty);
                string xml = Path.ChangeExtension(file, null) + "__TestTheme.xml";
                Assert.Contains("#ff0000", File.ReadAllText(xml));
                File.WriteAllText(xml, string.Format(Theme, "#0000ff"));
                Call(form, "btnStyle_Click", null, EventArgs.Empty);
                Assert.Contains(map.Scene.OfType<Line2D>(), l => l.Color == unchecked((int)0xFF0000FF));
                Assert.DoesNotContain(map.Scene.OfType<Line2D>(), l => l.Color == unchecked((int)0xFFFF0000));

                Call(form, "btnZoomIn_Click", null, EventArgs.Empty);
                Assert.Equal(5, map.MapZoom);
                Call(form, "btnZoomOut_Click", null, EventArgs.Empty);
                Call(form, "btnZoomOut_Click", null, EventArgs.Empty);
                Assert.Equal(3, map.MapZoom);

                Call(form, "btnCounts_Click", null, EventArgs.Empty);
                Assert.Contains("1\tw highway=primary", Get<RichTextBox>(form, "richTextBox1").Text);

                File.Delete(xml);
                Call(form, "btnStyle_Click", null, EventArgs.Empty);
                Assert.Equal("Rendertheme-file not found: " + xml, Get<RichTextBox>(form, "richTextBox1").Text);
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
        public async Task OpenQmrAndClickTwoWaypoints_RouteAndDirectionsAreShown()
        {
            string folder = NewFolder();
            string pbf = WritePbf(folder);
            await QmrTools.CompileQmrMulti(new List<string> { pbf }, folder, true, false, false, false, true, true, (m, s, p) => true);
            string qmr = Directory.GetFiles(folder, "*.qmr").Single();
            using (var form = new frmMain())
            {
                var map = Get<MapControl>(form, "mapControl1");
                Call(form, "LoadRouting", qmr);
                var profiles = Get<ComboBox>(form, "cmbRoutingProfile");
                Assert.Single(profiles.Items);

                Get<CheckBox>(form, "chkRoute").Checked = true;
                Click(form, 50.0, 8.0);
                Click(form, 50.002, 8.002);
                var status = Get<RichTextBox>(form, "richTextBox1");
                WaitFor(() => status.Text.Contains("B-Str"));

                Assert.Contains("B-Str", status.Text);
                map.MapCenter = new GeoCoordinate(50.001, 8.001);
                map.MapZoom = 15;
                map.NotifyMapViewChanged();
                Assert.Contains(map.Scene.OfType<Line2D>(), l => l.Color == OsmSharp.UI.SimpleColor.FromArgb(128, 112, 200, 255).Value && l.Width == 10);
                var navi = Get<LanraVia.Navi.NaviOsmSharp>(form, "_naviOsmSharp");
                Assert.InRange(navi.ResultingRoute.TotalDistance, 350, 380);
                Assert.Contains(navi.ResultDirectons, r => r.Maneuver == (int)LanraVia.Navi.eManeuver.Left);
            }
        }

        [Fact]
        public async Task RoutingFile_MissingProfileOrFarPoint_StatusSaysWhy()
        {
            string folder = NewFolder();
            await QmrTools.CompileQmrMulti(new List<string> { WritePbf(folder) }, folder, true, false, false, false, true, true, (m, s, p) => true);
            var navi = new LanraVia.Navi.NaviOsmSharp(File.OpenRead(Directory.GetFiles(folder, "*.qmr").Single()));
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
    }
}
