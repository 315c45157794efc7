using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Cyterix;
using LanraVia.Db;
using SQLite;
using Xunit;

namespace LanraVia.Tests
{
    public class VectorMapTests
    {
        internal static string NewFile(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "lanravia_tests");
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, name);
            if (File.Exists(file)) File.Delete(file);
            return file;
        }

        /// <summary>Writes a map the way the compiler's Project does and reads it back.</summary>
        internal static string WriteSampleMap(string name, VecmapSettings settings = null, int cafestyle = 102)
        {
            var file = NewFile(name + ".cyterix");
            var map = new MapItem { Name = name, Info = "test map", Source = "unit test", Flags = 1, Datetime = DateTime.UtcNow };
            map.Url = name + ".cyterix";
            if (settings != null) map.Vecmapsettings = settings;
            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.CreateNew(map);
                var ll = new ListLatLon { new LatLon { Lat = 48.10f, Lon = 11.50f }, new LatLon { Lat = 48.20f, Lon = 11.60f }, new LatLon { Lat = 48.25f, Lon = 11.70f } };
                ll.Boundingbox.Z0 = 1;
                ll.Boundingbox.Z1 = 32;
                vm.AddLine(new Line { Id = 10, Label = "Main Street", StyleId = 101, Flags = 0, LatLons = ll });
                vm.AddPoi(new Poi { Id = 20, Label = "Cafe Central", Info = "amenity=cafe", Lat = 48.15f, Lon = 11.55f, Z = 1, StyleId = cafestyle });
                vm.FinalizeNewMap(new List<StyleTags> { new StyleTags { Id = 101, Count = 1, Tags = "highway=primary" }, new StyleTags { Id = cafestyle, Count = 1, Tags = "amenity=cafe" } },
                    (m, s, p) => true);
            }
            return file;
        }

        [Fact]
        public void LineCutWithOnePointPerSegmentGivesTwoPointPieces()
        {
            var ll = new ListLatLon { new LatLon { Lat = 48.10f, Lon = 11.50f }, new LatLon { Lat = 48.20f, Lon = 11.60f }, new LatLon { Lat = 48.25f, Lon = 11.70f } };
            var cut = System.Threading.Tasks.Task.Run(() => ll.Cut(1));
            Assert.True(cut.Wait(10000), "Cut did not end");
            Assert.Equal(new[] { 2, 2 }, cut.Result.Select(p => p.Count));
        }

        [Fact]
        public void CyterixMapWrittenAndReadBack()
        {
            var file = WriteSampleMap("vmtest");
            using (var vm = new VectorMap(new SQLiteConnectionEx(file, true)))
            {
                vm.OpenForRead();
                Assert.Equal("vmtest", vm.Map.Name);

                var line = vm.GetLinesByLabel("Main").Single();
                Assert.Equal(3, line.LatLons.Count);
                Assert.Equal(11.60f, line.LatLons[1].Lon, 3);

                // The area query finds the street and the map's own outline (Id 1).
                Assert.Equal(new long[] { 1, 10 }, vm.GetLinesInArea(48.3, 48.0, 11.8, 11.4, 10, false).Select(l => l.Id).OrderBy(i => i));
                Assert.Empty(vm.GetLinesInArea(10.3, 10.0, 1.8, 1.4, 10, false));

                var poi = vm.GetPoisInArea(48.3, 48.0, 11.8, 11.4, 10).Single();
                Assert.Equal("Cafe Central", poi.Label);
                Assert.Equal(1, vm.GetPoisInAreaCount(48.3, 48.0, 11.8, 11.4, 10));
                Assert.Equal("amenity=cafe", vm.GetStyle(102).Tags);
            }
        }

        [Fact]
        public void CyterixMapKeepsItsSettings()
        {
            var file = WriteSampleMap("vmsettings", new VecmapSettings { AreaTransparency = 0.25f });
            using (var vm = new VectorMap(new SQLiteConnectionEx(file, true)))
            {
                vm.OpenForRead();
                Assert.Equal(0.25f, vm.Map.Vecmapsettings.AreaTransparency);
            }
        }
    }
}
