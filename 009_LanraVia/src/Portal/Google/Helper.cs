/*
 * Turns a Google Places JSON reply into SearchResults. The nested classes mirror the reply's
 * fields, and ParseResult deserialises into them through HelperX and maps each result to a
 * Waypoint wrapped in WaypointEx. The status decides the outcome: OK fills Marks, ZERO_RESULTS
 * sets an empty error message, and any other status sets a message carrying status and
 * error_message. Any exception also becomes the message. Marks is never null, whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using LanraVia.Portal.OSM;

namespace LanraVia.Portal.Google
{
    /// <summary>
    /// https://developers.google.com/places/web-service/details
    /// https://developers.google.com/places/web-service/search
    /// </summary>
    internal class Helper
    {
        /// <summary>
        /// Shape of the whole reply: results plus the status and error_message that ParseResult
        /// checks before reading results.
        /// </summary>
        public class Rootobject
        {
            public Result[] results { get; set; }
            public string status { get; set; }
            public string error_message { get; set; }
        }

        public class Result
        {
            public Address_Components[] address_components { get; set; }
            public string formatted_address { get; set; }
            public Geometry geometry { get; set; }
            public string name { get; set; }
            public string place_id { get; set; }
            public string icon { get; set; }
            public string vicinity { get; set; }
            public bool permanently_closed { get; set; }
            public float rating { get; set; }
            public int user_ratings_total { get; set; }
            public string[] types { get; set; }
        }

        public class Address_Components
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public string[] types { get; set; }
        }

        public class Geometry
        {
            public Location location { get; set; }
            public string location_type { get; set; }
        }

        public class Location
        {
            public float lat { get; set; }
            public float lng { get; set; }
        }


        /// <summary>
        /// Marks is created before the try, so even a failed parse returns a list.
        /// </summary>
        internal static SearchResults ParseResult(string json, SearchJob thissearch)
        {
            var ret = new SearchResults();
            ret.Marks = new List<IMarkEx>();
            try
            {
                // A null result from the deserialiser leaves Marks empty and ErrorMessage unset.
                var data = HelperX.DeserialiseJsonString<Rootobject>(json);
                if (data != null)
                {
                    if (data.status == "OK")
                    {
                        // With status OK but no results array, the foreach throws, and the catch
                        // turns that into the error message.
                        foreach (var item in data.results)
                        {
                            // Absent parts are passed as "": a rating of 0, no types, or not
                            // permanently closed.
                            var info = "";
                            HelperX.AddLine(ref info, item.formatted_address);
                            HelperX.AddLine(ref info, item.vicinity);
                            HelperX.AddLine(ref info, item.rating > 0 ? "Rating " + item.rating : "");
                            HelperX.AddLine(ref info, item.types != null ? string.Join(", ", item.types) : "");
                            HelperX.AddLine(ref info, item.permanently_closed ? "permanently_closed" : "");
                            HelperX.AddLine(ref info, item.icon);
                            // Name falls back to formatted_address. Source encodes the rating
                            // times ten as two digits: a rating of 4.3 gives "@google/43", and no
                            // rating gives "@google/00". A missing geometry throws and ends in the
                            // catch.
                            var wp = new Waypoint()
                            {
                                Name = string.IsNullOrEmpty(item.name) ? item.formatted_address : item.name,
                                Lat = item.geometry.location.lat,
                                Lon = item.geometry.location.lng,
                                Symbol = item.icon,
                                Source = "@google/" + (item.rating*10).ToString("00"),
                                Info = info
                            };
                            ret.Marks.Add(new WaypointEx(wp, null));
                        }
                    }
                    else if (data.status == "ZERO_RESULTS")
                    {
                        // No hits is not treated as an error: the message is empty and Marks stays
                        // empty.
                        ret.ErrorMessage = "";
                    }
                    else
                    {
                        ret.ErrorMessage = "Error: Google geocode returns: " + data.status + ", " + data.error_message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Marks added before the exception stay in the returned result.
                ret.ErrorMessage = HelperX.CreateExeptionMessage(ex, true);
            }
            return ret;
        }
    }
}
