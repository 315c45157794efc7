/*
 * Fetches ground elevations from the Bing Maps Elevation REST service and writes them onto
 * coordinates or segment points. One overload sends all coordinates in a single GET query string.
 * The other sends one POST per non-empty segment and assigns the heights in a callback. In both,
 * the i-th value of the returned elevations array goes to the i-th point. Each returns a bool, and
 * a caught exception leaves its message in LastError.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using LanraVia.Geo;

using static LanraVia.HelperWeb;


namespace LanraVia
{
    public class BingElevation
    {
        /// <summary>
        /// Expression-bodied, so AppSettings.UrlBingMaps is read again on every access and a
        /// changed setting applies to the next request.
        /// </summary>
        static string BASEURL => AppSettings.UrlBingMaps + "/REST/v1/Elevation/List?{0}&key=YOUR_BING_MAPS_KEY";
        
        public static string LastError { get; private set; }
        
        public static async Task<bool> GetElevation(params Coordinate[] coo)
        {
            
            LastError = null;
            try
            {
                // Each coordinate is formatted by Units.FormatLatLon5US and the results are joined
                // with commas after "points=", in the same order as coo.
                var latlons = from c in coo select Units.FormatLatLon5US(c);
                string request = "points=" + string.Join(",", latlons);

                DownloadResult res = await HelperWeb.DownloadAsyncResult(string.Format(BASEURL, request), HelperWeb.eWhat.text);
                if (res.IsOk)
                {
                    var elev = HelperX.DeserialiseJsonString<Rootobject>(res.ResultAsString);
                    // The response is matched to the input by position only. An elevations array
                    // shorter than coo throws inside this loop, and the catch records LastError
                    // after the earlier coordinates have already been updated.
                    for (int i = 0; i < coo.Length; i++)
                    {
                        coo[i].Altitude = elev.resourceSets.FirstOrDefault().resources.FirstOrDefault().elevations[i];
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LastError = HelperX.CreateExeptionMessage(ex);
            }
            return false;
        }

        public static async Task<bool> GetElevation(Segments  segments)
        {
            LastError = null;
            try
            {
                // Segments are sent one request each, in order; empty segments are skipped, and an
                // empty Segments collection returns true without any request.
                foreach (var seg in segments)
                {
                    if (seg.Count > 0)
                    {
                        var latlons = from c in seg select Units.FormatLatLon5US(c.Coordinate);
                        string request = "points=" + string.Join(",", latlons);
                        // The callback captures this iteration's seg, so each response is written
                        // to the segment it was built from, again by index into elevations.
                        Action<DownloadResult> ok = response =>
                             {
                                 var elev = HelperX.DeserialiseJsonString<Rootobject>(response.ResultAsString);
                                 for (int i = 0; i < seg.Count; i++)
                                 {
                                     seg[i].Alt = elev.resourceSets.FirstOrDefault().resources.FirstOrDefault().elevations[i];
                                 }
                             };
                        
                        
                        // The first failed post ends the method with false and LastError null, and
                        // segments handled before it keep their new altitudes.
                        if (!(await HelperWeb.DownloadAsyncJsonPost(BASEURL, ok, request)))                   
                        {                   
                            return false;
                        }
                        
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LastError = HelperX.CreateExeptionMessage(ex);
            }
            return false;
        }



        /// <summary>
        /// Shapes of the Elevation JSON response; both overloads read only
        /// resourceSets[0].resources[0].elevations, as whole numbers.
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
