/*
 * Searches the GPSies server for tracks around a point and later fills in their geometry. The
 * search builds an API URL from the job's center, radius, limit, category and phrase, then
 * downloads the XML reply. Each listed track becomes a TrackEx whose Source is its download link
 * and whose flags mark it as needing full data. OnlinePortal.DownloadFullData later fetches that
 * link and calls FullDataDownloaded, which parses the coordinate lines into one segment and clears
 * those markers.
 */
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Cyterix;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal
{
    public class GPSies : IOnlinePortal
    {
        /// <summary>
        /// Prefix for the map page; each track's fileId is appended and shown as a link in its info
        /// text.
        /// </summary>
        const string UrlMap = "http://www.gpsies.com/map.do?fileId=";

        const string ApiKey = "YOUR_GPSIES_API_KEY";
        /// <summary>
        /// Rebuilt on each read from AppSettings.UrlGpsies, so a changed server setting takes
        /// effect on the next search.
        /// </summary>
        static string UrlApi => AppSettings.UrlGpsies + "/api.do?key=" + ApiKey;

        public string Description => "Online den GPSies-Server nach Tracks durchsuchen";

        /// <summary>
        /// The "All" entry has a null Key, which the search treats as no track-type filter. The
        /// other entries have no Label, so they display their Key.
        /// </summary>
        public List<Category> Categories => new List<Category>()
        {
            new Category ( ){ Key = null, Label = "All"},
            new Category ( ){ Key = "Trekking" },
            new Category ( ){ Key = "Walking" },
            new Category ( ){ Key = "Jogging" },
            new Category ( ){ Key = "Skating" },
            new Category ( ){ Key = "Crossskating" },
            new Category ( ){ Key = "Biking" },
            new Category ( ){ Key = "Racingbike" },
            new Category ( ){ Key = "Mountainbiking" },
            new Category ( ){ Key = "Motorbiking" },
            new Category ( ){ Key = "Car" },
            new Category ( ){ Key = "Riding" },
            new Category ( ){ Key = "Canoeing" },
            new Category ( ){ Key = "Boating" },
            new Category ( ){ Key = "Climbing" },
            new Category ( ){ Key = "Flying" },
            new Category ( ){ Key = "Train" },
            new Category ( ){ Key = "SkiingAlpine" },
            new Category ( ){ Key = "SkiingNordic" },
            new Category ( ){ Key = "Wintersports" },
            new Category ( ){ Key = "Geocaching" },
            new Category ( ){ Key = "Miscellaneous" },
        };


        /// <summary>
        /// An explicit interface implementation, so it can only be called through an IOnlinePortal
        /// reference.
        /// </summary>
        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            const string paras = "&lat={0}&lon={1}&perimeter={2}&limit={3}&filetype=kompass";
            // Converts the radius from meters to kilometers for the perimeter parameter.
            var dist = thissearch.Radius_meter / 1000;
            var url = UrlApi + string.Format(paras,
                    Units.FormatDouble5US(thissearch.Center.Latitude),
                    Units.FormatDouble5US(thissearch.Center.Longitude),
                    Units.FormatDouble5US(dist),
                    thissearch.MaxResults);

            // Keys are lowercased before sending, so "Mountainbiking" becomes "mountainbiking".
            if (!string.IsNullOrEmpty(thissearch.Key))
                url += "&trackTypes=" + thissearch.Key.ToLower();

            if (!string.IsNullOrEmpty(thissearch.Phrase))
                url += "&searchText=" + Uri.EscapeDataString(thissearch.Phrase);

            // The URL is stored on the job so callers can see or reuse the request
            // actually sent.
            thissearch.Url = url;
            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);

            SearchResults portresult;
            if (result.IsOk)
            {
                portresult = ParseResult(result.ResultAsString, thissearch);
            }
            else
            {
                portresult = new SearchResults { ErrorMessage = result.ErrorMessage };
            }

            portresult.Tag = thissearch.Tag;

            return portresult;
        }

        /// <summary>
        /// Deserialization errors are rethrown into the catch so they become the result's
        /// ErrorMessage. If one track fails midway, the tracks already added stay in Marks
        /// alongside the message.
        /// </summary>
        private SearchResults ParseResult(string xml, SearchJob thissearch)
        {
            var marks = new SearchResults();
            marks.Marks = new List<IMarkEx>();

            try
            {
                var deserialized = HelperX.DeserialiseXmlString<LanraVia.Portal.Xml.gpsies>(xml, out Exception ex);
                if (ex != null)
                    throw ex;

                foreach (var track in deserialized.tracks)
                {
                    var dist = Units.ToStringDist(track.trackLengthM, false, false, false);

                    // The NeedsFullDataDownloaded flag together with a non-empty Source is what
                    // makes OnlinePortal.DownloadFullData fetch the geometry later.
                    var db = new LanraVia.Db.Track
                    {
                        Name = track.title,
                        Flags = (int)Mark.eFlagTypes.NeedsFullDataDownloaded
                    };

                    db.Source = track.downloadLink;
                    // Shows the country once when start and end match, otherwise as start and end
                    // joined by a dash, for example "DE-AT".
                    var info = "TrackLength: " + dist + " / #" + track.countTrackpoints.ToString()
                       + "\nDescription: " + track.description
                       + "\nCountry: " + track.startPointCountry + (track.startPointCountry != track.endPointCountry ? "-" + track.endPointCountry : "")
                       + "\nAlt min/max/diff: " + track.altitudeMinHeightM.ToString() + "m / " + track.altitudeMaxHeightM.ToString() + "m / " + track.altitudeDifferenceM.ToString() + "m"
                       + "\nAscent/decent: " + track.totalAscentM.ToString() + "m / " + track.totalDescentM.ToString() + "m"
                       + "\nGPSies Info: " + HelperX.HtmlLink(UrlMap + track.fileId);
                    if (!string.IsNullOrEmpty(track.externalLink))
                    {
                        info += "\nExternal Info: " + HelperX.HtmlLink(track.externalLink);
                    }

                    db.Info = info.ToHtml();

                    db.Summary = dist;

                    marks.Marks.Add(new TrackEx(db));
                }

                return marks;
            }
            catch (Exception ex)
            {
                marks.ErrorMessage = HelperX.CreateExeptionMessage(ex, true);
                return marks;
            }
        }

        /// <summary>
        /// Parses lines of exactly three comma-separated numbers as latitude, longitude and
        /// altitude, for example "47.1,11.2,850", and skips all other lines. On success it replaces
        /// the mark's whole track with one segment, clears Source and Flags so no further download
        /// is attempted, requests a recalculation and returns null. Any exception is returned as a
        /// message instead.
        /// </summary>
        internal static string FullDataDownloaded(IMarkEx markex, string data)
        {
            try
            {
                var segment = new Segment();
                foreach (var line in data.Split('\n'))
                {
                    var values = line.Split(',');
                    if (values != null && values.Length == 3)
                    {
                        var point = new LanraVia.Db.Trackpoint
                        {
                            Lat = Units.StringToDouble(values[0]),
                            Lon = Units.StringToDouble(values[1]),
                            Alt = Units.StringToDouble(values[2])
                        };
                        segment.Add(point);
                    }
                }

                markex.Track = new Segments { segment };
                markex.Mark.Source = null;
                markex.Mark.Flags = 0;
                markex.NeedRecalc = true;
                return null;
            }
            catch (Exception ex)
            {
                return HelperX.CreateExeptionMessage(ex, false);
            }
        }
    }
}
