/*
 * Geocodes a free-text phrase through the Google geocoding web service and turns the JSON reply
 * into search results. The request carries the phrase and the app language and can be biased to a
 * box around the search circle. Google.Helper.ParseResult parses the reply, and a failed download
 * becomes an error result instead.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal.Google;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    class GoogleGeocode : IOnlinePortal
    {

        /// <summary>
        /// An empty list, so this portal offers no categories.
        /// </summary>
        public List<Category> Categories { get; } = new List<Category>();

        public string Description { get; } = "Online Google geocoding";

        public async Task<SearchResults> Search(SearchJob search)
        {
            var url = $"{AppSettings.UrlGoogleMaps}/maps/api/geocode/json?address={Uri.EscapeDataString(search.Phrase ?? "")}&language={AppResources.ResourceLanguage}&key=YOUR_GOOGLE_MAPS_KEY";

            //https://developers.google.com/maps/documentation/geocoding/intro
            if (search.Radius_meter > 0 && Coordinate.IsCoordinateOk(search.Center))
            {
                // Only a positive radius around a valid center adds the bounds rectangle, which
                // encloses the search circle.
                var bounds = new LocationArea(search.Center, search.Radius_meter);
                url += $"&bounds={Units.FormatDouble5US(bounds.South)}|{Units.FormatDouble5US(bounds.West)}|{Units.FormatDouble5US(bounds.North)}|{Units.FormatDouble5US(bounds.East)}";
            }

            var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);

            SearchResults portresult;
            if (result.IsOk)
            {
                portresult = Google.Helper.ParseResult(result.ResultAsString, search);
            }
            else
            {
                portresult = new SearchResults { ErrorMessage = result.ErrorMessage };
            }

            // Copied onto both success and error results so the caller can match each reply to its
            // request.
            portresult.Tag = search.Tag;

            return portresult;
        }
    }
}
