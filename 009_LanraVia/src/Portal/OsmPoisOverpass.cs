using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Portal
{
    /// <summary>
    /// OpenStreetMap POIs from the Overpass API: nodes of a category (Key) around the job's center,
    /// optionally filtered by Phrase. The key "wayatpoiont" asks for the highway at the center.
    /// </summary>
    public class OsmPoisOverpass : IOnlinePortal
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string UrlApi = "https://lz4.overpass-api.de/api/interpreter?data=";

        static readonly Dictionary<string, string> _filters = new Dictionary<string, string>
        {
            { "Accomodation", "[tourism~\"camp_site|caravan_site|chalet|guest_house|hostel|hotel|motel\"]" },
            { "Eating", "[amenity~\"restaurant|fast_food|cafe|bar|pub\"]" },
            { "Fuel", "[amenity=fuel]" },
            { "Shopping", "[shop]" },
            { "Health", "[amenity~\"doctors|dentist|hospital|pharmacy|clinic\"]" },
            { "Tourism", "[tourism~\"attraction|viewpoint|museum|information\"]" },
        };

        /// <summary>The categories shown when the OSM POI layer is first added.</summary>
        public static List<string> DefaultCategories => new List<string> { "Accomodation", "Eating", "Fuel" };

        public string Description => "OpenStreetMap POIs (Overpass API)";

        /// <summary>The symbol of each category: the OSM tag of its typical POI.</summary>
        static readonly Dictionary<string, string> _icons = new Dictionary<string, string>
        {
            { "Accomodation", "tourism=hotel" }, { "Eating", "amenity=restaurant" }, { "Fuel", "amenity=fuel" },
            { "Shopping", "shop=supermarket" }, { "Health", "amenity=hospital" }, { "Tourism", "tourism=information" },
        };

        public List<Category> Categories => _filters.Keys.Select(k => new Category(k, k, _icons[k], DefaultCategories.Contains(k))).ToList();

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (thissearch.Center == null)
                return new SearchResults { ErrorMessage = Localization.AppResources.SarchErrorNoArea };
            string lat = Units.FormatDouble5US(thissearch.Center.Latitude), lon = Units.FormatDouble5US(thissearch.Center.Longitude);
            string radius = ((int)Math.Max(thissearch.Radius_meter, 1)).ToString(CultureInfo.InvariantCulture);
            string query;
            if (thissearch.Key == "wayatpoiont")
                query = $"way[highway](around:{radius},{lat},{lon});out tags center 1;";
            else
            {
                string filter = thissearch.Key != null && _filters.TryGetValue(thissearch.Key, out var f) ? f : "[name]";
                query = $"node{filter}(around:{radius},{lat},{lon});out {thissearch.MaxResults};";
            }
            thissearch.Url = UrlApi + Uri.EscapeDataString(query);
            var response = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.xml);
            var results = response.IsOk && response.ResultAsXml != null
                ? Parse(response.ResultAsXml, thissearch.Phrase, thissearch.MaxResults)
                : new SearchResults { ErrorMessage = response.ErrorMessage };
            results.Tag = thissearch.Tag;
            return results;
        }

        /// <summary>
        /// One waypoint per node or way (center) that has a name or amenity; its other tags go to
        /// the info. With a phrase, only elements with a tag containing it are kept.
        /// </summary>
        internal static SearchResults Parse(XElement root, string phrase, int maxresults)
        {
            var sr = new SearchResults();
            phrase = phrase?.ToLowerInvariant();
            foreach (var item in root.Elements().Where(e => e.Name.LocalName == "node" || e.Name.LocalName == "way"))
            {
                var pos = item.Name.LocalName == "way" ? item.Element("center") : item;
                if (pos == null) continue;
                var wp = new Waypoint { Lat = HelperXml.XeAttributeDouble(pos, "lat"), Lon = HelperXml.XeAttributeDouble(pos, "lon"), Source = "@osm/" + (string)item.Attribute("id") };
                string name = null, amenity = null, info = "";
                bool contains = string.IsNullOrEmpty(phrase);
                foreach (var tag in item.Elements("tag"))
                {
                    string k = (string)tag.Attribute("k"), v = (string)tag.Attribute("v");
                    if (k == "name") name = v;
                    else if (k == "amenity") amenity = v;
                    else info += k + "=" + v + "\n";
                    if (!contains) contains = k.ToLowerInvariant().Contains(phrase) || (v ?? "").ToLowerInvariant().Contains(phrase);
                }
                wp.Name = name ?? amenity;
                wp.Info = info.TrimEnd('\n');
                if (string.IsNullOrEmpty(wp.Name) || !contains) continue;
                sr.Marks.Add(new WaypointEx(wp));
                if (sr.Marks.Count >= maxresults) break;
            }
            return sr;
        }
    }
}
