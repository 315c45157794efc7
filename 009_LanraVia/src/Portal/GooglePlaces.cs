/*
 * Searches nearby places through the Google Places nearby-search service within the job's circle.
 * It requires a radius and a valid center, and BuildKeyType supplies the type and keyword part of
 * the request. After parsing, it keeps at most MaxResults marks and stores web icons inline as
 * base64 symbols.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal.Google;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    class GooglePlaces : IOnlinePortal
    {
        //https://developers.google.com/maps/documentation/places/web-service/search

        public string Description { get; } = "Online Google places, pois";
        /// <summary>
        /// A new list is built on each read. The keys "100" and "110" are the ones BuildKeyType
        /// turns into place types.
        /// </summary>
        public List<Category> Categories => new List<Category>()
        {
            new Category{Key="100", Label="Accomodation"},
            new Category{Key="110", Label="Camping"},
        };

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            // A zero radius or an invalid center returns an error result at once, before Tag is
            // set.
            if (thissearch.Radius_meter == 0 || !Coordinate.IsCoordinateOk(thissearch.Center))
                return new SearchResults { ErrorMessage = AppResources.SarchErrorNoArea };

            // Placeholder {0} takes BuildKeyType's text, which is either empty or begins with "&".
            // The radius is written without decimals.
            string url = AppSettings.UrlGoogleApis + "/maps/api/place/nearbysearch/json?{0}&location={1},{2}&radius={3}&language={4}&key={5}";
            var keytype = BuildKeyType(thissearch.Key, thissearch.Phrase);

            var result = await HelperWeb.DownloadAsyncResult(string.Format(url, keytype,
                Units.FormatDouble5US(thissearch.Center.Latitude),
                Units.FormatDouble5US(thissearch.Center.Longitude),
                thissearch.Radius_meter.ToString("0"),
                AppResources.ResourceLanguage,
                "YOUR_GOOGLE_MAPS_KEY"),
                 HelperWeb.eWhat.text);

            SearchResults results;
            if (result.IsOk)
            {
                results = Google.Helper.ParseResult(result.ResultAsString, thissearch);
            }
            else
            {
                results = new SearchResults { ErrorMessage = result.ErrorMessage };
            }

            if (results.HasResult)
            {
                // Sorts by Mark.Source in descending order before taking the first MaxResults, so
                // that string order decides which marks survive.
                var first = results.Marks.OrderByDescending(m => m.Mark.Source).Take(thissearch.MaxResults).ToList();
                results.Marks = first;

                foreach(var markex in results.Marks)
                {
                    var markstyle = markex.Mark as IMarkStyle;
                    // Web-hosted symbols are downloaded and stored inline, and Flagstyle is
                    // switched so the symbol is read as base64 rather than as a URL.
                    if(markstyle.Symbol.IsWebUrl())
                    {
                        await LanraVia.Db.Style.MarkStyleFactory<string>.LoadWebIconAsBase64(markstyle);
                        markstyle.Flagstyle = (int)Mark.eFlagStyle.Symbol_Base64;
                    }
                }
            }

            results.Tag = thissearch.Tag;

            return results;
        }

        /// <summary>
        /// Example: key "110" with phrase " camp " gives "&amp;type=campground&amp;keyword=camp".
        /// An unknown key adds no type, and an empty key with an empty phrase gives "".
        /// </summary>
        string BuildKeyType(string key, string phrase)
        {
            var keytype = "";
            switch (key)
            {
                case "100":
                    keytype = "&type=lodging";
                    break;
                case "110":
                    keytype = "&type=campground";
                    break;
            }

            if (!string.IsNullOrEmpty(phrase))
                keytype += "&keyword=" + Uri.EscapeDataString(phrase.Trim());

            return keytype;
        }
    }
}
