using System;
using System.Linq;
using LanraVia.Cyterix;
using LanraVia.Cyterix.Xml.MapsForge;
using LanraVia.Db;
using SQLite;
using Xunit;

namespace LanraVia.Tests
{
    /// <summary>
    /// Stores a Mapsforge render theme in a map, reads it back and turns its rules into styles.
    /// </summary>
    public class ThemeTests
    {
        /// <summary>
        /// The background has no alpha digits and must come back opaque. The cafe symbol's bytes
        /// come from the icon callback, not from a file.
        /// </summary>
        internal const string Theme = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<rendertheme xmlns=""http://mapsforge.org/renderTheme"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" version=""5"" map-background=""#f8f8f8"">
  <stylemenu id=""menu"" defaultvalue=""x"" />
  <rule e=""way"" k=""highway"" v=""primary|secondary"" zoom-min=""8"">
    <line stroke=""#ff8000"" stroke-width=""2.5"" stroke-linecap=""round"" />
    <pathText k=""name"" font-style=""bold"" font-size=""12"" fill=""#101010"" stroke=""#ffffff"" stroke-width=""2"" />
  </rule>
  <rule e=""node"" k=""amenity"" v=""cafe"" zoom-min=""15"">
    <symbol src=""cafe.svg"" symbol-width=""16"" />
    <caption k=""name"" dy=""14"" font-size=""10"" fill=""#000000"" stroke=""#ffffff"" stroke-width=""1"" />
  </rule>
</rendertheme>";

        /// <summary>
        /// Covers a zoom-appear per tag, a zoom-disappear and a tag marked renderable="false".
        /// </summary>
        internal const string TagMapping = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<tag-mapping xmlns=""http://mapsforge.org/tag-mapping"" profile-name=""test-profile"" default-zoom-appear=""16"">
  <pois>
    <osm-tag key=""amenity"" value=""cafe"" zoom-appear=""15"" />
  </pois>
  <ways>
    <osm-tag key=""highway"" value=""primary"" zoom-appear=""8"" />
    <osm-tag key=""highway"" value=""track"" zoom-appear=""13"" zoom-disappear=""17"" />
    <osm-tag key=""building"" value=""yes"" renderable=""false"" zoom-appear=""14"" />
  </ways>
</tag-mapping>";

        [Fact]
        public void RenderThemeStoredInMapAndTurnedIntoStyles()
        {
            var file = VectorMapTests.NewFile("theme.cyterix");
            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.CreateNew(new MapItem { Name = "theme", Url = "theme.cyterix" });
                // Every icon the theme names resolves to {1, 2, 3}, the bytes checked for the cafe
                // symbol.
                new RenderThemeEx("mytheme.xml", Theme, icon => new byte[] { 1, 2, 3 }).Save(vm);

                // The theme is looked up without its ".xml" ending.
                var stored = vm.GetRenderTheme("mytheme", false);
                var ex = new RenderThemeEx(new[] { new StyleTags { Id = 101, Tags = "highway=primary" } });
                ex.SetRenderTheme(stored);

                // #f8f8f8 gets full alpha and becomes 0xFFF8F8F8. The cast is unchecked because
                // that value is above int.MaxValue.
                Assert.Equal(unchecked((int)0xFFF8F8F8), ex.BackColor);
                var road = ex.MapsforgeGetStyle("highway=primary", "way").Styles;
                var line = road.Single(s => s.IsLine);
                Assert.Equal(unchecked((int)0xFFFF8000), line.Color);
                Assert.Equal(8, line.MinZoom);
                Assert.True(road.Single(s => s.IsPolylineText).Bold);

                var cafe = ex.MapsforgeGetStyle("amenity=cafe", "node").Styles;
                Assert.Equal(new byte[] { 1, 2, 3 }, cafe.Single(s => s.IsPoi).Image);
                // Styles may be null when no rule matches, so null and empty both count as no
                // style.
                Assert.Empty(ex.MapsforgeGetStyle("amenity=bank", "node").Styles ?? new System.Collections.Generic.List<SingleStyle>());
            }
        }

        [Fact]
        public void NegatedValueListExcludesEveryAlternative()
        {
            var ex = new RenderThemeEx(new StyleTags[0]);
            // The "!" applies to the whole list: track and path are excluded and every other value
            // matches.
            ex.SetRenderTheme(new RenderTheme { Name = "neg", Xml = Theme.Replace(@"v=""primary|secondary""", @"v=""!track|path""") });
            Assert.Empty(ex.MapsforgeGetStyle("highway=track", "way").Styles ?? new System.Collections.Generic.List<SingleStyle>());
            Assert.Single(ex.MapsforgeGetStyle("highway=primary", "way").Styles, s => s.IsLine);
        }

        [Fact]
        public void TagMappingGivesZoomLevels()
        {
            var tm = new TagMappingEx(TagMapping);
            // Tags are comma-separated with a trailing comma, and an extra tag such as name=A1
            // does not stop the match.
            Assert.Equal(8f, tm.GetMinZoom("highway=primary,name=A1,", "ways"));
            Assert.Equal(15f, tm.GetMinZoom("amenity=cafe,", "pois"));
            // A tag marked renderable="false" yields no zoom at all.
            Assert.Null(tm.GetMinZoom("building=yes,", "ways"));
            // zoom-disappear="17" yields a max zoom just below 17 (16.9999).
            Assert.Equal(17f - 0.0001f, tm.GetMaxZoom("highway=track,", "ways"));
            Assert.Equal("test-profile", HelperX.DeserialiseXmlString<tagmapping>(TagMapping, out _).profilename);
        }
    }
}
