using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Db.Statistic;
using LanraVia.Db.Style;
using LanraVia.Dems;
using LanraVia.Dems.Gmg;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.NetDrop;
using LanraVia.Pois;
using LanraVia.Tiles;
using SQLite;
using Xunit;

namespace LanraVia.Tests
{
    /// <summary>The offline library jobs on files the tests make.</summary>
    public class LibraryJobsTests
    {
        /// <summary>A Global Mapper grid of 8x8 samples (0.125 degrees) in four constant 4x4 tiles, top left at 48.5 N 7.5 E.</summary>
        static string WriteGmg(params int[] tiles)
        {
            var file = VectorMapTests.NewFile("dem.gmg");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                uint header = 91, layer = 13, sizes = header + layer, data = sizes + 2u * (uint)tiles.Length;
                w.Write((int)header); w.Write(195934928u);
                w.Write(7.5); w.Write(48.5); w.Write(0.125); w.Write(0.125);
                w.Write(8); w.Write(8); w.Write((byte)2); w.Write((byte)2); w.Write((sbyte)0);
                w.Write(tiles.Min()); w.Write(tiles.Max());
                w.Write(0u); w.Write(0u); w.Write(header); w.Write(layer); w.Write(layer); w.Write(sizes); w.Write(2u); w.Write(data);
                w.Write((byte)0); w.Write(0u); w.Write(2u); w.Write(2u);
                foreach (var t in tiles) w.Write((ushort)3);
                foreach (var t in tiles) w.Write(t);
            }
            return file;
        }

        [Fact]
        public void DemGridGivesElevationPerTile()
        {
            using (var dem = DemTools.CreateDemReader(WriteGmg(100, 200, 300, 400)))
            {
                Assert.Equal(100, dem.GetAlt(48.45, 7.55));
                Assert.Equal(200, dem.GetAlt(48.45, 8.45));
                Assert.Equal(400, dem.GetAlt(47.55, 8.45));
                Assert.Equal(dem.NO_ELEVATION_VALUE, dem.GetAlt(47.0, 7.55));
            }
            Assert.Throws<FileNotFoundException>(() => new DemGMG(VectorMapTests.NewFile("none.gmg")));
        }

        [Fact]
        public void CyterixPoisByCategoryAndFilter()
        {
            var file = VectorMapTests.WriteSampleMap("pois");
            var map = new MapItem { Name = "pois", Url = file };
            var source = PoiManager.Create(map);
            Assert.IsType<CyterixPoiSource>(source);
            Assert.Contains("Places", map.Vecmapsettings.VisiblePoiCategories);
            Assert.Contains("cafe", source.PoiGroupKeys[Cyterix.PoiGroup.EatingDrinking]);
            source.GetQueryParams("Central", out string table, out string where, out string sql);
            var found = source.Viewmodel.GetConenction().Query<Waypoint>(sql + where);
            Assert.Equal("Cafe Central", found.Single().Name);

            using (var vm = new Cyterix.VectorMap(new SQLiteConnectionEx(file, true)))
            {
                vm.OpenForRead();
                Assert.Equal(new[] { 102 }, Cyterix.Pois.GetStylePoiFilter(Cyterix.PoiGroup.EatingDrinking, vm));
            }
            // another map numbers its styles its own way
            using (var vm = new Cyterix.VectorMap(new SQLiteConnectionEx(VectorMapTests.WriteSampleMap("pois2", null, 105), true)))
            {
                vm.OpenForRead();
                Assert.Equal(new[] { 105 }, Cyterix.Pois.GetStylePoiFilter(Cyterix.PoiGroup.EatingDrinking, vm, source));
            }

            // an online POI layer takes its categories from its portal
            var online = new MapItem { Name = "OSM Pois", Url = "https://overpass-turbo.eu", Flags = (int)EnumsConsts.eFlagsMap.OnlinePois, Source = Portal.eSearchWhere.OsmOverpass.ToString() };
            Assert.IsType<OnlinePoisPoiSource>(PoiManager.Create(online));
            Assert.Equal(Portal.OsmPoisOverpass.DefaultCategories, online.Vecmapsettings.VisiblePoiCategories);
        }

        [Fact]
        public async Task QmzArchiveAndQuadkeyTiles()
        {
            var qmz = VectorMapTests.NewFile("tiles.qmz");
            using (var zip = ZipFile.Open(qmz, ZipArchiveMode.Create))
            using (var s = zip.CreateEntry("topo/12/2200/1343.png").Open())
                s.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }, 0, 7);
            var map = new MapItem { Url = qmz, MinZoomLevel = 10, MaxZoomLevel = 14 };
            using (var tiles = new QmzManager(File.OpenRead(qmz), map, null, null))
            {
                Assert.Equal(7, tiles.GetTile(2200, 1343, 12).Length);
                Assert.Null(tiles.GetTile(2200, 1344, 12));
                Assert.Null(tiles.GetTile(2200, 1343, 15));
            }
            Assert.Equal("213", BingTiles.TileXYToQuadKey(3, 5, 3));
            // a {4} slot asks for tiles by quadkey: the URL gets the key, the cache serves it
            var file = VectorMapTests.NewFile("quadcache.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var cache = new ViewModel(conn, file, "cache", EnumsConsts.eDatatypes.MapTile);
                cache.SaveMapTile(6, 35, 21, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
                var web = new WebTileManager(new MapItem { Url = "http://127.0.0.1:1/{4}.png", Flags = (int)EnumsConsts.eFlagsMap.CacheRasterTiles }, cache, null);
                Assert.Equal(4, (await web.GetTile(35, 21, 6, CancellationToken.None)).Length);
            }
        }

        [Fact]
        public void ProjectionsSimplificationAndPolylines()
        {
            var gk = new Proj4("EPSG:31467");
            gk.LatLon2XY(48.0, 9.0, out double x, out double y);
            Assert.InRange(x, 3499800, 3500200);
            Assert.InRange(y, 5317500, 5318500);
            var back = gk.XY2LatLon(x, y);
            Assert.Equal(48.0, back.Latitude, 5);

            var potsdam = new GeoDatum(1, 0, "Potsdam", 6377397.155, 299.1528128, 598.1, 73.7, 418.2, "DHDN");
            Assert.StartsWith("+proj=longlat +a=6377397.155 +rf=299.1528128 +towgs84=598.1,73.7,418.2", potsdam.ParameterForProj4);
            Assert.Equal("WGS 84", GeoDatum.WGS84.name);

            var seg = new Segment();
            foreach (var p in new[] { (47.0, 11.0), (47.00001, 11.05), (47.0, 11.1), (47.1, 11.1) })
                seg.Add(new Trackpoint { Lat = p.Item1, Lon = p.Item2 });
            var reduced = DouglasPeuckerSegment.Reduce(seg, 0.001, out double maxdist); // degrees
            Assert.Equal(new[] { 11.0, 11.1, 11.1 }, reduced.Select(t => t.Lon));

            // Google's documented example polyline
            var pts = GooglePoly.DecodePolyline("_p~iF~ps|U_ulLnnqC_mqNvxq`@");
            Assert.Equal(new[] { 38.5, 40.7, 43.252 }, pts.Select(p => p.Lat));
            Assert.Equal(-126.453, pts[2].Lon, 6);
        }

        [Fact]
        public void TrackStatisticsAndStyle()
        {
            var seg = new Segment();
            var t0 = new DateTime(2024, 5, 1, 10, 0, 0);
            seg.Add(new Trackpoint { Lat = 47.0, Lon = 11.0, Alt = 1000, Datetime = t0 });
            seg.Add(new Trackpoint { Lat = 47.01, Lon = 11.0, Alt = 1100, Datetime = t0.AddMinutes(20) });
            seg.Add(new Trackpoint { Lat = 47.02, Lon = 11.0, Alt = 1050, Datetime = t0.AddMinutes(40) });
            var stats = new StatsManager(seg);
            Assert.InRange(stats.LengthMeters, 2220, 2226);
            Assert.Equal(2400, stats.DurationSeconds);
            Assert.Equal(100, stats.Statistics.AltSumUp, 3);
            Assert.Equal(50, stats.Statistics.AltSumDown, 3);

            var track = new Track { Name = "T", Color1 = HelperX.Rgb2Color(255, 0, 0), Size1 = 200 };
            var inner = track.ToInnerLineStyle();
            Assert.Equal(track.Color1, inner.Color);
            Assert.Equal(2 * track.ToInnerLineStyle(0.5f).Size, inner.Size, 3);
        }

        [Fact]
        public void PhotosAreNeitherRoutingNorPoiFiles()
        {
            Assert.True(Navi.RouterDbFactory.IsRouterDb("alps.qmr"));
            Assert.False(Navi.RouterDbFactory.IsRouterDb("summit.jpg"));
            Assert.False(PoiManager.IsPoi("summit.nef"));
            Assert.Contains(".jpg", Files.Filetypes.DialogExtensions(Files.Subtype.Photo));
        }

        [Fact]
        public void CopyFromAMissingFileKeepsTheDestination()
        {
            var dest = VectorMapTests.NewFile("kept.gpx");
            File.WriteAllText(dest, "<gpx />");
            Assert.Equal("", new Files.BasicFileOperations().CopyFile(dest + ".missing", dest, false, true));
            Assert.Equal("<gpx />", File.ReadAllText(dest));
        }

        class LoopbackPlatform : IWorkerPlatform
        {
            public List<DropPackage> Received = new List<DropPackage>();
            public object CreateSendParameterControl(string info) => null;
            public Task<string> DoImport(DropPackage package) { lock (Received) Received.Add(package); return Task.FromResult("imported"); }
            public string GetDestinationInfo(EnumsConsts.eDatatypes datatype) => "my waypoints";
            public object SettingsControl() => null;
            public DropSettings SettingsInstance { get; set; }
        }

        [Fact]
        public async Task NetDropFindsItselfAndSendsOnLoopback()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var platform = new LoopbackPlatform { SettingsInstance = new DropSettings { Port = port, BroadcastAddress = "127.0.0.1" } };
            var manager = new DropManager(platform);
            platform.SettingsInstance.Listening = true;
            for (int i = 0; i < 50 && manager.WorkerStatus?.StartsWith("Listening") != true; i++) Thread.Sleep(100);
            Assert.StartsWith("Listening", manager.WorkerStatus);

            Assert.True(await manager.Scan(EnumsConsts.eDatatypes.Waypoint));
            var device = (DropDevice)manager.AvailableDevices.Single();
            Assert.Equal("my waypoints", device.Info);

            await device.Send(new List<IMarkEx> { new WaypointEx(new Waypoint { Name = "Sent", Lat = 47, Lon = 11 }) });
            for (int i = 0; i < 50 && platform.Received.Count == 0; i++) Thread.Sleep(100);
            Assert.Equal(DropPackage.eType.SendSelection, platform.Received.Single().Command);
            platform.SettingsInstance.Listening = false;
            Assert.Null(manager.WorkerStatus);
        }

        [Fact]
        public void NetDropListenerNamesThePeerThatSent()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string sender = null;
            IPAddress from = null;
            using (var listener = new NetDrop.Tcp.Listener(port, null, "me", IPAddress.Parse("192.0.2.1")))
            {
                listener.OnDataReceived += (data, name, address) => { sender = name; from = address; };
                for (int i = 0; i < 50 && from == null; i++)
                {
                    try { using (var client = new NetDrop.Tcp.Client(IPAddress.Loopback, port, null)) client.Send(new byte[] { 1 }); }
                    catch (System.Net.Sockets.SocketException) { }
                    Thread.Sleep(100);
                }
            }
            Assert.Equal(IPAddress.Loopback, from);
            Assert.Equal("127.0.0.1", sender);
        }

        [Fact]
        public void NetDropPackageKeepsTheInheritedFieldsOfAPoi()
        {
            var poi = new PoiMarkEx(new PoiMark { Name = "Inn", Lat = 47.5, Lon = 11.25 }, null);
            string json = DropPackage.CreateSendSelection(new List<IMarkEx> { poi }).Serialze().ByteArrayToString();
            Assert.Contains("\"Lat\": 47.5", json);
        }
    }
}
