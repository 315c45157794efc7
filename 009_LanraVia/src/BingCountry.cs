/*
 * Looks up a coordinate's country and administrative districts through the Bing Maps Locations
 * REST service and stores the text on the coordinate. GetCountry first checks a process-wide cache
 * keyed by the formatted coordinate. On a miss it downloads JSON, deserialises it into the nested
 * response classes, builds a comma-joined place string, caches it and assigns it to
 * coo.More.Address. Success or failure comes back as a bool, and an exception message is left in
 * the static LastError.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LanraVia.Geo;

using static LanraVia.HelperWeb;
using System.Resources;

namespace LanraVia
{
    public class BingCountry
    {
        /// <summary>
        /// Shared by every caller for the life of the process; built with the parameterless
        /// ObjectCache constructor, so its limit is int.MaxValue and it is effectively never
        /// trimmed.
        /// </summary>
        static ObjectCache<string, string> countrycache = new ObjectCache<string, string>();
        
        public static string LastError { get; private set; }
        static string BASEURL = "http://dev.virtualearth.net/REST/v1/Locations/List?{0}&key=YOUR_BING_MAPS_KEY";

        public static async Task<bool> GetCountry(Coordinate coo)
        {
            LastError = null;
            try
            {
                // The cache key is this formatted text, so any two coordinates that format to the
                // same string share one lookup and one stored answer.
                string latlon = Units.FormatLatLon1US(coo);
                string country;
                // A hit writes the cached text to the coordinate and returns without any network
                // call.
                if (countrycache.TryGetValue(latlon, out country))
                {

                    coo.More.Address = new Geo.Address { Default = country };
                    return true;
                }

                // Only admin-division and country entities are requested, and the culture
                // parameter follows HelperX.IsGerman, so the cached text carries the language that
                // was active at the first lookup for that key.
                var url = string.Format("http://dev.virtualearth.net/REST/v1/Locations/{0}?includeEntityTypes=AdminDivision1,AdminDivision2,CountryRegion&c={1}&key=YOUR_BING_MAPS_KEY", latlon, HelperX.IsGerman? "de":"en");
  
                DownloadResult res = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
               
                // A download that is not OK falls through to return false with LastError still
                // null, so callers can't tell it apart from an error by LastError alone.
                if (res.IsOk)
                {
                    var rs = HelperX.DeserialiseJsonString<Rootobject>(res.ResultAsString);
                    
                   // Only the first resource of the first resource set is read; any other matches
                   // in the response are ignored.
                   var resourcexx=rs.resourceSets.FirstOrDefault().resources.FirstOrDefault();
                    var  address = resourcexx.address;
                  
                    country = string.Empty;
                    // The parts are appended in the order country, first-level district,
                    // second-level district, each through HelperX.AddToString with ", " as
                    // separator.
                    HelperX.AddToString( ref country, ", ", address.countryRegion);
                    HelperX.AddToString(ref country, ", ",address.adminDistrict);
                    HelperX.AddToString(ref country, ", ",address.adminDistrict2);

                    // AddItem uses TryAdd, so when two calls race for the same key the first
                    // stored text stays.
                    countrycache.AddItem(latlon, country);
                    coo.More.Address = new Geo.Address { Default = country };
                    return true;
                }
                
            }
            catch (Exception ex)
            {
                LastError = HelperX.CreateExeptionMessage(ex);
            }
            return false;
        }

       
       

       /// <summary>
       /// Shapes of the Locations JSON response; GetCountry reads only resourceSets, resources and
       /// the address fields countryRegion, adminDistrict and adminDistrict2.
       /// </summary>
       public class Rootobject
        {
            public string authenticationResultCode { get; set; }
            public string brandLogoUri { get; set; }
            public string copyright { get; set; }
            public Resourceset[] resourceSets { get; set; }
            public int statusCode { get; set; }
            public string statusDescription { get; set; }
            public string traceId { get; set; }
        }

        public class Resourceset
        {
            public int estimatedTotal { get; set; }
            public Resource[] resources { get; set; }
        }

        public class Resource
        {
            public string __type { get; set; }
            public float[] bbox { get; set; }
            public string name { get; set; }
            public Point point { get; set; }
            public Address address { get; set; }
            public string confidence { get; set; }
            public string entityType { get; set; }
            public Geocodepoint[] geocodePoints { get; set; }
            public string[] matchCodes { get; set; }
        }

        public class Point
        {
            public string type { get; set; }
            public float[] coordinates { get; set; }
        }

        public class Address
        {
            public string adminDistrict { get; set; }
            public string adminDistrict2 { get; set; }
            public string countryRegion { get; set; }
            public string formattedAddress { get; set; }
        }

        public class Geocodepoint
        {
            public string type { get; set; }
            public float[] coordinates { get; set; }
            public string calculationMethod { get; set; }
            public string[] usageTypes { get; set; }
        }
    }
}
