using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal;
using SQLite;
using Xunit;

namespace LanraVia.Tests
{
    public class MarksDatabaseTests
    {
        [Fact]
        public void WaypointsTracksAndRoutesAreStoredAndRead()
        {
            var file = VectorMapTests.NewFile("marks.qvmdb");
            var tables = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.Track | EnumsConsts.eDatatypes.Route | EnumsConsts.eDatatypes.Map | EnumsConsts.eDatatypes.Photo;
            using (var conn = new SQLiteConnectionEx(file))
            {
                var vm = new ViewModel(conn, file, "marks", tables);
                Assert.False(vm.CantUse, vm.CantUseReason);

                int wpcat = vm.GetOrCreateCategorieId("Places", EnumsConsts.eDatatypes.Waypoint);
                vm.SaveWaypoint(new Waypoint { Name = "Summit", Lat = 47.42, Lon = 10.98, Alt = 2962, IdCat = wpcat });

                int trcat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Track);
                var track = new Track { Name = "Walk", IdCat = trcat };
                vm.SaveTrack(track);
                vm.AddTrackPoint(track, new Coordinate(47.40, 10.90), true);
                vm.AddTrackPoint(track, new Coordinate(47.41, 10.91), false);
                vm.AddTrackPoint(track, new Coordinate(47.42, 10.92), true);

                int rtcat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Route);
                vm.SaveRoute(new Route { Name = "Tour", IdCat = rtcat });

                var wp = vm.GetWaypoints(wpcat).Single();
                Assert.Equal("Summit", wp.Name);
                Assert.Equal(2962, wp.Alt, 3);
                vm.SaveWaypoint(new Waypoint { Name = "Hut", Lat = 47.41, Lon = 10.97, IdCat = wpcat });
                Assert.Equal("Hut", conn.QuerySimple<Waypoint>("SELECT * FROM Waypoint WHERE Name = ?", "Hut").Single().Name);

                var stored = vm.GetTracks(trcat).Single();
                // The third point starts a second segment.
                var segments = new Segments(vm.GetTrackPoints(stored));
                Assert.Equal(2, segments.Count);
                Assert.Equal(3, segments.CountPoints);
                Assert.Equal(47.42, segments.LastPoint.Latitude, 6);

                Assert.Equal("Tour", vm.GetRoutes(rtcat).Single().Name);

                int mapcat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { Name = "Topo", Url = "http://127.0.0.1:1/{0}/{1}/{2}.png", IdCat = mapcat, MaxZoomLevel = 17 });
                Assert.Equal(17, vm.GetMaps(mapcat).Single().MaxZoomLevel);

                int phcat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Photo);
                vm.SaveMark(new Photo { Name = "Hut", IdCat = phcat, Layer = 3, PhotoDataEx = new PhotoDataExType { Rotation = 90 } });
                var photo = (Photo)vm.GetCategorieRecords(EnumsConsts.eDatatypes.Photo, phcat).Single();
                Assert.Equal(3, photo.Layer);
                Assert.Equal(90, photo.PhotoDataEx.Rotation);
            }
        }

        [Fact]
        public void PoisMadeFromWaypointsAreAllStored()
        {
            var file = VectorMapTests.NewFile("pois.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var vm = new ViewModel(conn, file, "pois", EnumsConsts.eDatatypes.Poi);
                var pois = new[] { "Inn", "Hut" }.Select(n => new Waypoint { Name = n, Lat = 47.4, Lon = 10.9 }.ToPois).ToList();
                pois.Add(new PoiMark { Name = "Bakery", OriginalId = 7 });
                pois.Add(new PoiMark { Name = "Bakery again", OriginalId = 7 });
                Assert.Equal(3, vm.SavePoiMarks(pois));
                Assert.Equal(3, vm.CountPois);
            }
        }

        [Fact]
        public async Task LinkingAMarkToAProjectMakesNoCopy()
        {
            var file = VectorMapTests.NewFile("project.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var vm = new ViewModel(conn, file, "project", EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.Project);
                var wp = new Waypoint { Name = "Summit", IdCat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Waypoint) };
                vm.SaveWaypoint(wp);
                var project = new ProjectEx(new Project { Name = "Tour", IdCat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Project) }, vm, new List<ProjectItem>(), null);
                var source = new Selection(new WaypointEx(wp, vm));
                var dest = new Selection(project);
                Assert.Equal(DragDrop.DropAction.Link, CopyPasteSelections.CanPaste(source, dest, DragDrop.DropAction.Copy));
                await CopyPasteSelections.Paste(source, dest, DragDrop.DropAction.Link, -1, (m, s, p) => true);
                Assert.Single(project.ProjectItems);
                Assert.Equal(1, vm.CountWaypoints);
            }
        }

        [Fact]
        public void DrawingKeepsPointsAddedAfterClear()
        {
            var drawing = new DrawingEx { NewEntityType = DrawingEntityType.Polyline, NewEntityStyle = new MarkStyle() };
            drawing.AddPoint(new Trackpoint { Lat = 47.40, Lon = 10.90 });
            drawing.ClearPoints();
            drawing.AddPoint(new Trackpoint { Lat = 47.41, Lon = 10.91 });
            Assert.Equal(47.41, drawing.DREs.Single().Segment.Single().Lat, 6);
        }

        [Fact]
        public async Task AreaSearchFindsOnlyTheDrawingsInside()
        {
            var file = VectorMapTests.NewFile("drawings.qvmdb");
            using (var conn = new SQLiteConnectionEx(file))
            {
                var vm = new ViewModel(conn, file, "drawings", EnumsConsts.eDatatypes.Drawing);
                int cat = vm.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Drawing);
                foreach (var (name, lat) in new[] { ("Near", 47.40), ("Far", 52.50) })
                {
                    var drawing = new DrawingEx(new Drawing { Name = name, IdCat = cat }, vm) { NewEntityType = DrawingEntityType.Polyline, NewEntityStyle = new MarkStyle() };
                    drawing.AddPoint(new Trackpoint { Lat = lat, Lon = 10.90 });
                    drawing.AddPoint(new Trackpoint { Lat = lat + 0.01, Lon = 10.91 });
                    drawing.Save(true);
                }
                var search = new MultiSearch();
                search.AddDatabaseSearch(new List<ViewModel> { vm }, null, null, null, eSearchInWhichDbs.Drawings, eSearchDbFieldsFlags.Name, new LocationArea(47.5, 10.8, 47.3, 11.0));
                Assert.Equal("Near", (await search.AsyncSearchAllJobs()).Marks.Single().Mark.Name);
            }
        }

        [Fact]
        public void TrackAndRouteEditsHitTheGivenPoint()
        {
            var track = new TrackEx(new Track()) { Track = new Segments() };
            track.AddPoint(new Trackpoint { Lat = 47.0, Lon = 11.0 });
            track.AddPoint(new Trackpoint { Lat = 47.2, Lon = 11.0 });
            Assert.True(track.AddPoint(new Trackpoint { Lat = 47.1, Lon = 11.0 }, 1));
            Assert.Equal(new[] { 47.0, 47.1, 47.2 }, Enumerable.Range(0, 3).Select(i => track.Track.GetPoint(i).Lat));

            // The waypoint is deleted through an equal copy, not the instance the route holds.
            var route = new RouteEx(new Route { Name = "Tour" });
            route.RWPs.AddRange(new[] { new RouteWaypoint { Id = 1, Name = "A" }, new RouteWaypoint { Id = 2, Name = "B" } });
            Assert.True(route.DeleteRouteWp(new RouteWaypoint { Id = 1, Name = "A" }));
            Assert.Equal("B", route.RWPs.Single().Name);
        }
    }
}
