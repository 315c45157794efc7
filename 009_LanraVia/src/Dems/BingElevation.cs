/*
 * Fetches ground heights for coordinates from the remote REST elevation List endpoint and writes
 * them back onto the caller's objects. Both overloads turn the points into comma-joined lat/lon
 * text and deserialise the JSON reply into Rootobject, Resourceset and Resource. They then copy
 * elevations[i] onto item i by position, so the reply's order must match the input order. The
 * coordinate overload uses one GET, while the Segments overload sends one POST per non-empty
 * segment. Exceptions become a message in the static LastError, and false signals failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using System.Net.Http;
using System.Net.Http.Headers;

namespace LanraVia.Dems
{
    public class BingElevation
    {
        /// <summary>
        /// Shared by both overloads and reset to null at the start of each call, so it only
        /// describes the latest call; a failed download that throws nothing leaves it null.
        /// </summary>
        public static string LastError { get; private set; }

        /// <summary>
        /// The {0} slot takes the "points=..." text. The coordinate overload fills it with
        /// string.Format, while the segment overload passes the URL as is and sends the points as
        /// the POST body.
        /// </summary>
        private static string BASEURL => AppSettings.UrlBingMaps + "/REST/v1/Elevation/List?{0}&key=YOUR_BING_MAPS_KEY";
        public static async Task<bool> GetElevation(params Coordinate[] coo)
        {
            LastError = null;
            try
            {
                var kom = coo.Select(c => Units.FormatLatLon5US(c));
                var all = $"points=" + string.Join(",", kom);
                var response = await HelperWeb.DownloadAsyncResult(string.Format(BASEURL, all), HelperWeb.eWhat.text);
                // A response that is not OK falls through to return false without setting
                // LastError.
                if (response.IsOk)
                {
                    var r = HelperX.DeserialiseJsonString<Rootobject>(response.ResultAsString);
                    for (int i = 0; i < coo.Length; i++)
                    {
                        // Only the first resource set and its first resource are read. If they
                        // hold fewer than coo.Length values, the exception lands in the catch
                        // after the earlier coordinates were already updated.
                        coo[i].Altitude = r.resourceSets.FirstOrDefault().resources.FirstOrDefault().elevations[i];
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LastError = HelperX.CreateExeptionMessage(e);
            }
            return false;
        }

        public static async Task<bool> GetElevation(Segments segments)
        {
            LastError = null;
            try
            {
                foreach (var seg in segments)
                {
                    // Empty segments are skipped and still count as success.
                    if (seg.Count > 0)
                    { 
                        var kom = seg.Select(c => Units.FormatLatLon5US(c.Coordinate));
                        var all = $"points=" + string.Join(",", kom);
                        // Runs with the downloaded reply and writes altitudes onto the segment's
                        // points by position.
                        Action<HelperWeb.DownloadResult> onc = (HelperWeb.DownloadResult response) =>
                        {
                            var r = HelperX.DeserialiseJsonString<Rootobject>(response.ResultAsString);
                            for (int i = 0; i < seg.Count; i++)
                            {
                                seg[i].Alt = r.resourceSets.FirstOrDefault().resources.FirstOrDefault().elevations[i];
                            }
                        };
                        // The first failed POST ends the call with false; segments handled before
                        // it keep their new altitudes.
                        if (!await HelperWeb.DownloadAsyncJsonPost(BASEURL, onc, all, "text/plain"))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LastError = HelperX.CreateExeptionMessage(e);
            }
            return false;
        }
        /// <summary>
        /// Mirrors the JSON reply; only resourceSets, resources and elevations are read.
        /// </summary>
        internal class Rootobject
        {
            public string authenticationResultCode { get; set; }
            public string brandLogoUri { get; set; }
            public string copyright { get; set; }
            public Resourceset[] resourceSets { get; set; }
            public int statusCode { get; set; }
            public string statusDescription { get; set; }
            public string traceId { get; set; }
        }

        internal class Resourceset
        {
            public int estimatedTotal { get; set; }
            public Resource[] resources { get; set; }
        }

        internal class Resource
        {
            public string __type { get; set; }
            public int[] elevations { get; set; }
            public int zoomLevel { get; set; }
        }
    }
}
