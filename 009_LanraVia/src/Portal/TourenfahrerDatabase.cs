using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal
{
    /// <summary>The TOURENFAHRER POI database for motorcyclists: POIs of a category around the center.</summary>
    public class TourenfahrerDatabase : IOnlinePortal
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string UrlApi = "https://www.tourenfahrer.de/api/pois";
        const string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// Each name here is sent as the category key and shown as the label.
        /// </summary>
        static readonly string[] _categories = { "Hotel", "Restaurant", "Biker-Treff", "Werkstatt", "Tankstelle", "Sehenswuerdigkeit" };

        /// <summary>The categories shown when the layer is first added.</summary>
        public static List<string> DefaultCategories => new List<string> { "Hotel", "Biker-Treff" };

        public string Description => "TOURENFAHRER Poi-Datenbank";

        /// <summary>The symbol of each category (same order as the categories): the OSM tag of its typical POI.</summary>
        static readonly string[] _icons = { "tourism=hotel", "amenity=restaurant", "amenity=biergarten", "shop=motorcycle", "amenity=fuel", "tourism=attraction" };

        /// <summary>
        /// A new list on every call; a category is preselected only when its exact name is in
        /// DefaultCategories.
        /// </summary>
        public List<Category> Categories => _categories.Select((c, i) => new Category(c, c, _icons[i], DefaultCategories.Contains(c))).ToList();

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (thissearch.Center == null)
                return new SearchResults { ErrorMessage = Localization.AppResources.SarchErrorNoArea };
            // Unlike GeoNames, the radius stays in meters. The job's Key carries the category.
            var url = UrlApi + string.Format("?key={0}&lat={1}&lon={2}&radius={3}&category={4}&q={5}&limit={6}", ApiKey,
                Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude),
                (int)thissearch.Radius_meter, Uri.EscapeDataString(thissearch.Key ?? ""), Uri.EscapeDataString(thissearch.Phrase ?? ""), thissearch.MaxResults);
            thissearch.Url = url;
            var response = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
            // Tag is set before any exit, so error results still carry it.
            var sr = new SearchResults { Tag = thissearch.Tag };
            if (!response.IsOk)
            {
                sr.ErrorMessage = response.ErrorMessage;
                return sr;
            }
            try
            {
                // The answer must be a top-level JSON array; an object or a missing lat/lon ends
                // up as the error message.
                foreach (var p in JArray.Parse(response.ResultAsString))
                {
                    var wp = new Waypoint
                    {
                        Name = (string)p["name"],
                        Lat = (double)p["lat"],
                        Lon = (double)p["lon"],
                        Info = (string)p["description"],
                        Source = "@tourenfahrer/" + (string)p["id"]
                    };
                    sr.Marks.Add(new WaypointEx(wp));
                }
            }
            catch (Exception ex)
            {
                sr.ErrorMessage = ex.Message;
            }
            return sr;
        }
    }
}
