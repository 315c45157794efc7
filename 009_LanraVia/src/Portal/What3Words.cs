using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal
{
    /// <summary>what3words: three-word address to position (forward) and back (reverse).</summary>
    public class What3Words : IOnlinePortal
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string UrlApi = "https://api.what3words.com/v3/";
        const string ApiKey = "YOUR_WHAT3WORDS_API_KEY";

        readonly bool _reverse;

        public What3Words(bool reverse)
        {
            _reverse = reverse;
        }

        /// <summary>
        /// Up to three leading slashes, then three runs of letters (any script) separated by dots;
        /// digits, hyphens or spaces inside fail.
        /// </summary>
        static readonly Regex _w3w = new Regex(@"^/{0,3}\p{L}+\.\p{L}+\.\p{L}+$");

        /// <summary>True for text of the form word.word.word (optionally led by "///").</summary>
        public static bool IsWhat3Word(string text)
        {
            // Surrounding spaces are trimmed before matching.
            return !string.IsNullOrEmpty(text) && _w3w.IsMatch(text.Trim());
        }

        public string Description => "what3words";

        public List<Category> Categories => new List<Category>();

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            string url = _reverse
                ? UrlApi + $"convert-to-3wa?coordinates={Units.FormatDouble5US(thissearch.Center.Latitude)},{Units.FormatDouble5US(thissearch.Center.Longitude)}&key={ApiKey}"
                : UrlApi + $"convert-to-coordinates?words={Uri.EscapeDataString((thissearch.Phrase ?? "").Trim().TrimStart('/'))}&key={ApiKey}";
            thissearch.Url = url;
            var response = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
            var sr = new SearchResults { Tag = thissearch.Tag };
            if (!response.IsOk)
            {
                sr.ErrorMessage = response.ErrorMessage;
                return sr;
            }
            try
            {
                var o = JObject.Parse(response.ResultAsString);
                // An error object in the body is checked before the coordinates are read.
                if (o["error"] != null)
                    sr.ErrorMessage = (string)o["error"]["message"];
                else
                {
                    var wp = new Waypoint
                    {
                        Name = "///" + (string)o["words"],
                        Lat = (double)o["coordinates"]["lat"],
                        Lon = (double)o["coordinates"]["lng"],
                        Info = (string)o["nearestPlace"],
                        Source = "@what3words"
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
