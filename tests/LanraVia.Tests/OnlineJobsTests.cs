using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Live;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using LanraVia.Portal;
using LanraVia.Tiles;
using OnlineServices;
using SQLite;
using Xunit;

namespace LanraVia.Tests
{
    /// <summary>The online jobs against stubs/OnlineServices on 127.0.0.1, reached through the library's settings.</summary>
    public class OnlineJobsTests
    {
        static readonly OnlineServer Server = StartServer();

        static OnlineServer StartServer()
        {
            var s = OnlineServer.Start(0, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            AppSettings.UrlGoogleMaps = AppSettings.UrlGoogleApis = AppSettings.UrlGraphhopper = AppSettings.UrlWikidata = AppSettings.UrlGpsies =
                AppSettings.UrlTourenfahrer = AppSettings.UrlOpenWeatherMap = AppSettings.UrlInReach = AppSettings.UrlBingMaps = s.BaseUrl;
            Nominatim.UrlApi = s.BaseUrl + "/";
            OsmPoisOverpass.UrlApi = s.BaseUrl + "/api/interpreter?data=";
            GeoNamesOrg.UrlApi = s.BaseUrl + "/";
            TourenfahrerDatabase.UrlApi = s.BaseUrl + "/api/pois";
            NaviOsrm.ServerUrl = s.BaseUrl;
            HelperWeb.InitNetStuff(() => true); // the host's network check
            NaviBing.ServerUrl = s.BaseUrl + "/REST/v1/Routes";
            return s;
        }

        static readonly Coordinate Freiburg = new Coordinate(47.9959, 7.8522);

        [Fact]
        public async Task MultiSearchJoinsOnlinePortalAndDatabase()
        {
            var file = VectorMapTests.NewFile("search.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var vm = new ViewModel(conn, file, "search", EnumsConsts.eDatatypes.Waypoint);
                vm.SaveWaypoint(new Waypoint { Name = "Freiburg Hbf", Lat = 47.9977, Lon = 7.8413, IdCat = vm.GetOrCreateCategorieId("Places", EnumsConsts.eDatatypes.Waypoint) });

                var search = new MultiSearch();
                search.AddPortalSearch(eSearchWhere.Nominatim, "Freiburg");
                search.AddDatabaseSearch(new List<ViewModel> { vm }, "freiburg", null, Freiburg, eSearchInWhichDbs.Wps, eSearchDbFieldsFlags.Name);
                var results = await search.AsyncSearchAllJobs();
                Assert.True(results.Done);
                Assert.Contains(results.Marks, m => m.Mark.Name == "Freiburg Hbf");
                Assert.Contains(results.Marks, m => m.Mark.Name.StartsWith("Freiburger Münster, Münsterplatz"));

                // an empty search: nothing found, the status says so
                var none = new MultiSearch();
                none.AddDatabaseSearch(new List<ViewModel> { vm }, "Atlantis", null, Freiburg, eSearchInWhichDbs.Wps, eSearchDbFieldsFlags.Name);
                none.AddPortalSearch(eSearchWhere.None, "Atlantis"); // a job without a server finds nothing
                var empty = await none.AsyncSearchAllJobs();
                Assert.False(empty.HasResult);
                Assert.Equal(Localization.AppResources.TextNotFound, empty.Status);
            }
            var address = await MultiSearch.SearchAddress(new Coordinate(47.9955, 7.8529), 18);
            Assert.Equal("79098", address.Postcode);
        }

        [Fact]
        public async Task EachOnlinePortalFindsItsData()
        {
            foreach (var where in new[] { eSearchWhere.GoogleGeocode, eSearchWhere.GooglePlaces, eSearchWhere.OsmOverpass, eSearchWhere.Wikidata, eSearchWhere.GPSies, eSearchWhere.easyROUTES, eSearchWhere.GeoNamesOrg, eSearchWhere.TourenfahrerDB })
            {
                var job = new SearchJob(where) { Phrase = where == eSearchWhere.GoogleGeocode ? "Freiburg" : "", Center = Freiburg, Radius_meter = 30000, MaxResults = 20, UserId = "demo",
                    Key = where == eSearchWhere.OsmOverpass ? "Eating" : where == eSearchWhere.GooglePlaces ? "restaurant" : where == eSearchWhere.TourenfahrerDB ? "Hotel" : "" };
                var result = await MultiSearch.AsyncSearchJob(job);
                Assert.True(result.HasResult, where + ": " + result.ErrorMessage);
            }
        }

        [Fact]
        public async Task OnlineRoutingEnginesReturnRoutes()
        {
            var rwps = new List<RouteWaypoint> { new RouteWaypoint { Name = "A", Lat = 47.9959, Lon = 7.8600 }, new RouteWaypoint { Name = "B", Lat = 47.9039, Lon = 8.1550 } };
            var car = new Profile(OptionFlags.VehicleCar | OptionFlags.VehicleFastest);
            foreach (INavi navi in new INavi[] { new NaviGoogle(null, rwps), new NaviGraphhopper(null, rwps), new NaviOsrm(null, rwps), new NaviBing(null, rwps) })
            {
                var status = await navi.CalcRouteAsync(rwps, car, (m, st, pc) => true);
                Assert.True(status.ResultOk, navi.GetType().Name + ": " + status.ResultSummary);
                Assert.InRange(status.LengthMeters, 20000, 40000);
            }
            var none = await new NaviNone().CalcRouteAsync(rwps, car, null);
            Assert.False(none.ResultOk);
        }

        [Fact]
        public async Task WeatherForecastForFiveDays()
        {
            var weather = await WeatherOnline.OpenWeathermapOrg.GetWeather(Freiburg, WeatherOnline.eMode.Five_days_at_mapcorsor);
            Assert.True(weather.ok, weather.error);
            Assert.Equal(5, weather.forecasts.Count);
            Assert.Equal("1", weather.forecasts[0].temp_low);
        }

        [Fact]
        public async Task InReachSharesPositionAndTrack()
        {
            var live = LiveLocation.GetServer("InReach,pw123,AnnaOnTour");
            var wp = (await live.GetAllShared("InReach,pw123,AnnaOnTour", null)).Single();
            Assert.Equal(47.8650, wp.Lat, 4);
            var track = new TrackEx(new Track()) { Track = new Segments() };
            await live.DownloadTrack(new WaypointEx(wp), track, new DateTime(2011, 1, 1), null);
            Assert.Equal(6, track.Track.CountPoints);
            Assert.Empty(await live.GetAllShared("InReach,wrong,AnnaOnTour", null));
        }

        [Fact]
        public async Task CredentialsGoOnlyWithTheCallerThatGaveThem()
        {
            string feed = Server.BaseUrl + "/feed/Share/AnnaOnTour";
            var plain = MyHttpClient.GetInstance(); // e.g. a search, about to send
            var withcreds = MyHttpClient.GetInstance(new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pw123"))));
            Assert.Equal(HttpStatusCode.Unauthorized, (await plain.GetAsync(feed)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await withcreds.GetAsync(feed)).StatusCode);
        }

        [Fact]
        public async Task ElevationAndWebTilesFromTheServer()
        {
            var coos = new[] { new Coordinate(47.8738, 8.0045) };
            Assert.True(await Dems.BingElevation.GetElevation(coos), Dems.BingElevation.LastError);
            Assert.InRange(coos[0].Altitude, 1400, 1600);

            var file = VectorMapTests.NewFile("tilecache.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var cache = new ViewModel(conn, file, "cache", EnumsConsts.eDatatypes.MapTile);
                var map = new MapItem { Name = "local", Url = Server.BaseUrl + "/tiles/{0}/{1}/{2}.png", Flags = (int)EnumsConsts.eFlagsMap.CacheRasterTiles };
                var tiles = new WebTileManager(map, cache, null);
                var png = await tiles.GetTile(8645, 5755, 14, CancellationToken.None);
                Assert.True(png != null && png.IsImage(), tiles.LastError);
                Assert.Equal(png, cache.GetMapTile(14, 8645, 5755).Tile);
            }
        }
    }
}
