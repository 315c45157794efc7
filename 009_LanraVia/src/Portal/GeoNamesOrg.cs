using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal
{
    /// <summary>Place names from geonames.org around the job's center (needs a geonames user in UserId).</summary>
    public class GeoNamesOrg : IOnlinePortal
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string UrlApi = "http://api.geonames.org/";

        public string Description => "GeoNames.org: place names";

        public List<Category> Categories => new List<Category>();

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (thissearch.Center == null)
                return new SearchResults { ErrorMessage = Localization.AppResources.SarchErrorNoArea };
            // Geonames takes the radius in whole kilometres, so meters are divided and truncated:
            // 2500 m gives 2, and anything under 1000 m gives 0.
            var url = UrlApi + string.Format("searchJSON?name_startsWith={0}&lat={1}&lng={2}&radius={3}&maxRows={4}&username={5}",
                Uri.EscapeDataString(thissearch.Phrase ?? ""), Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude),
                (int)(thissearch.Radius_meter / 1000), thissearch.MaxResults, Uri.EscapeDataString(thissearch.UserId ?? ""));
            thissearch.Url = url;
            var response = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
            var results = response.IsOk ? Parse(response.ResultAsString) : new SearchResults { ErrorMessage = response.ErrorMessage };
            results.Tag = thissearch.Tag;
            return results;
        }

        internal static SearchResults Parse(string json)
        {
            var sr = new SearchResults();
            try
            {
                var o = JObject.Parse(json);
                // Geonames reports failures such as a bad user as a "status" object inside a
                // normal answer, so it is checked before the results are read.
                if (o["status"] != null)
                {
                    sr.ErrorMessage = (string)o["status"]["message"];
                    return sr;
                }
                // An answer without a "geonames" array yields an empty result, not an error.
                foreach (var g in o["geonames"] ?? new JArray())
                {
                    var wp = new Waypoint
                    {
                        Name = (string)g["name"],
                        Lat = (double)g["lat"],
                        Lon = (double)g["lng"],
                        Info = ((string)g["fcodeName"] + "\n" + (string)g["countryName"]).Trim(),
                        Source = "@geonames/" + (string)g["geonameId"]
                    };
                    sr.Marks.Add(new WaypointEx(wp));
                }
            }
            catch (Exception ex)
            {
                // A missing or non-numeric lat/lng aborts here; marks read before the bad entry
                // stay in the result.
                sr.ErrorMessage = ex.Message;
            }
            return sr;
        }
    }
}
