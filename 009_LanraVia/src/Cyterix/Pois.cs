namespace LanraVia.Cyterix
{
    using System.Collections.Generic;
    using LanraVia.Localization;
    using LanraVia.Pois;
    using LanraVia.Cyterix;

    public class Pois
    {
        #region // StylesIds based on Poigroups (LoadPois)
        /// <summary>
        /// Static and never cleared, and a Dictionary that is unsynchronised for concurrent access.
        /// Entries are keyed by the map's file and the tag string, as each map numbers its styles
        /// its own way; the same string with another invert value returns the first result.
        /// </summary>
        static Dictionary<string, HashSet<int>> _poiFilterIdsCache = new Dictionary<string, HashSet<int>>();

        // NICHT: "l_roads=" == self_service=no als Amenity
        static string[] _poiFilerMustNotContain = new[] { "l_roads=" };

        #region // PoiFilter
        public static List<PoiGroup> GetForSelection(bool including_all)
        {
            // PoiGroup => Tagstrings e.g. "Historic" => {"historic=archaeological_site", "historic=castle" ...}
            var ret = new List<PoiGroup>((PoiGroup[])System.Enum.GetValues(typeof(PoiGroup)));
            // None is the parse failure value and is never offered.
            ret.Remove(PoiGroup.None);
            if (!including_all)
                ret.Remove(PoiGroup.All);
            return ret;
        }

        public static List<string> GetForSelectionString(List<PoiGroup> poigroups)
        {
            // PoiGroup => Tagstrings e.g. "Historic" => {"historic=archaeological_site", "historic=castle" ...}
            var ret = new List<string>();
            foreach (var poigroup in poigroups)
                ret.Add(poigroup.LocalizeEnum());
            return ret;
        }

        public static PoiGroup Parse(string poigroup)
        {
            PoiGroup poig;
            if (System.Enum.TryParse<PoiGroup>(poigroup, out poig))
                return poig;
            return PoiGroup.None;
        }
        #endregion


        /// <summary>
        /// returns null for no filtering
        /// Has chaching so it checks if tags match only once
        /// </summary>
        /// <param name="poigroup"></param>
        /// <param name="vmap"></param>
        /// <param name="poisource"></param>
        /// <returns></returns>
        public static HashSet<int> GetStylePoiFilter(PoiGroup poigroup, VectorMap vmap, LanraVia.Pois.IPoiSource poisource = null)
        {
            // Null means no filter. An unknown group throws here; without a poisource the OSM tag
            // keys apply, the same a Cyterix source gives.
            if (poigroup == PoiGroup.All)
                return null;
            // format <tag1>,<tag2>,<tag3>,...
            var taglines = (poisource ?? new LanraVia.Pois.OnlinePoisPoiSource(null)).PoiGroupKeys[poigroup];
            var invert = poigroup == PoiGroup.AllOthers;
            return GetStylePoiFilter( taglines, vmap, invert);
        }

        /// <summary>
        /// Changed for performance reasons (lots of transfer for filtering)
        /// Now works styleid based
        /// 
        /// LanraVia.Styles.MatcherType.Equals,  e.g. amenity=clock
        /// LanraVia.Styles.MatcherType.MatchAll, e.g. archeological_sides
        /// </summary>
        /// <param name="tagstring"></param>
        /// <param name="vmap"></param>
        /// <returns></returns>
        public static HashSet<int> GetStylePoiFilter(string tagstring, VectorMap vmap, bool invert = false)
        {
            // An empty tag string gives an empty set, which matches no POI, unlike null.
            if (string.IsNullOrEmpty(tagstring))
                return new HashSet<int>();

            // Caches Poi StyleId Filter per map for comma seperated tags/filter string
            var key = vmap.Connection.DatabasePath + "|" + tagstring;
            if (!_poiFilterIdsCache.ContainsKey(key))
            {
                var hs = new HashSet<int>();

                var tags = tagstring.Split(new[] { ',' });
                foreach (var style in vmap.GetStylesContainingTags(tags, _poiFilerMustNotContain, invert))
                    hs.Add(style.Id);

                _poiFilterIdsCache.Add(key, hs);
            }
            return _poiFilterIdsCache[key];
        }

        public static bool UsePoi(Poi poi, CurrentlyVisiblePois current)
        {
            // The zoom threshold applies only without a filter; filtered POIs pass on StyleId
            // alone, whatever their zoom.
            if (current.StyleIdsFilter == null)
                return (current.DisplayZoom >= poi.Z); // NO other filter

            if  (current.StyleIdsFilter.Contains(poi.StyleId))
                return true;

            return false;
        }

        /// <summary>
        /// 2015-05-01 ich denke die multithreading situationen sind die klasse fürs "aufbereiten",
        /// dafür ist das hier da
        /// </summary>
        public class CurrentlyVisiblePois
        {
            public bool HasPoiFilter { get { return StyleIdsFilter?.Count > 0; } }
            public HashSet<int> StyleIdsFilter { get; set; }

            public float QueryZoom { get; set; }

            /// <summary>
            /// Ignored for Queries!
            /// </summary>
            public float DisplayZoom { get; set; }
        }
        #endregion

    }
}
