using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Portal
{
    /// <summary>
    /// OpenStreetMap's Nominatim geocoder: a place search by phrase, or (reverse) the address at
    /// the job's center.
    /// </summary>
    public class Nominatim : IOnlinePortal
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string UrlApi = "https://nominatim.openstreetmap.org/";

        readonly bool _reverse;

        public Nominatim(bool reverse = false)
        {
            _reverse = reverse;
        }

        public string Description => _reverse ? "OpenStreetMap Nominatim: address at a position" : "OpenStreetMap Nominatim: find places and addresses";

        public List<Category> Categories => new List<Category>();

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            string url;
            if (_reverse)
                url = UrlApi + string.Format("reverse?format=xml&lat={0}&lon={1}&zoom={2}&addressdetails=1",
                    Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude), thissearch.ZoomLevel > 0 ? thissearch.ZoomLevel : 18);
            else
                url = UrlApi + string.Format("search?format=xml&q={0}&limit={1}&addressdetails=1", Uri.EscapeDataString(thissearch.Phrase ?? ""), thissearch.MaxResults);
            thissearch.Url = url;
            var response = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.xml);
            // An OK answer that gives no XML is treated like a failed download.
            var results = response.IsOk && response.ResultAsXml != null
                ? Parse(response.ResultAsXml)
                : new SearchResults { ErrorMessage = response.ErrorMessage };
            results.Tag = thissearch.Tag;
            return results;
        }

        /// <summary>Reads a reverse answer (result + addressparts) or a search answer (place elements).</summary>
        internal static SearchResults Parse(XElement root)
        {
            var sr = new SearchResults();
            // The checks run in order: error, then a reverse "result", then search "place"
            // elements. A result element makes the answer count as reverse, so its places are
            // ignored.
            var error = root.Element("error");
            if (error != null)
            {
                sr.ErrorMessage = error.Value;
                return sr;
            }
            var result = root.Element("result");
            if (result != null)
            {
                sr.Address = ToAddress(result.Value, root.Element("addressparts"));
                return sr;
            }
            foreach (var place in root.Elements("place"))
            {
                var wp = new Waypoint
                {
                    Name = (string)place.Attribute("display_name"),
                    Lat = HelperXml.XeAttributeDouble(place, "lat"),
                    Lon = HelperXml.XeAttributeDouble(place, "lon"),
                    Info = ((string)place.Attribute("class") + "=" + (string)place.Attribute("type")).Trim('='),
                    Source = "@nominatim"
                };
                sr.Marks.Add(new WaypointEx(wp));
            }
            return sr;
        }

        static Address ToAddress(string text, XElement parts)
        {
            // Default keeps the full text even when there are no addressparts.
            var a = new Address { Default = text };
            if (parts != null)
            {
                a.Road = (string)parts.Element("road");
                a.HouseNumber = (string)parts.Element("house_number");
                a.Postcode = (string)parts.Element("postcode");
                // The first of city, town and village present wins; null when none is given.
                a.City = (string)parts.Element("city") ?? (string)parts.Element("town") ?? (string)parts.Element("village");
                a.Region = (string)parts.Element("state");
                a.Country = (string)parts.Element("country");
                a.CountryCode = (string)parts.Element("country_code");
            }
            return a;
        }
    }
}
