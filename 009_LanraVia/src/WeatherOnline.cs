/*
 * Gets a short weather forecast for a coordinate from the OpenWeatherMap XML API and turns it into
 * display text. GetWeather picks the daily or the plain forecast endpoint by mode, adds German
 * when the resource language is "de", downloads the XML and hands it to Parse. Parse builds one
 * Forecast per time element from its child elements. Weather.ToString and Forecast.ToString then
 * produce the lines to show. Failures come back as a Weather whose ok is false and whose error is
 * set, not as exceptions from the parsing path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

using static LanraVia.HelperWeb;
using LanraVia.Geo;
using LanraVia.Portal;

namespace LanraVia
{
    public class WeatherOnline
    {

        const string APPID = "YOUR_OPENWEATHERMAP_APPID";
        
        /// <summary>
        /// Result of one request; ok is set to true only by Parse, and the failure paths in
        /// GetWeather fill error instead.
        /// </summary>
        public class Weather
        {
            public bool ok;
            public string place;
            public string datum;
            public string error;
            public Coordinate location;
            public List<Forecast> forecasts = new List<Forecast>();
            /// <summary>
            /// One forecast block per item, each followed by a line break.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var f in forecasts)
                {
                    sb.AppendLine(f.ToString());
                }
                return sb.ToString();
            }

#pragma warning disable CA1034 // Nested types should not be visible
            /// <summary>
            /// All values stay as strings taken from the XML attributes; GetAttributeValue has
            /// already cut off any part from the first '.' onward.
            /// </summary>
            public class Forecast
            {
                public string condition;
                public string humidity;
                public byte[] icon;
                public string iconname;
                public string wind;
                public string datetime;
                public bool hourly;
                public string temp_low;
                public string temp_high;
                public string press;
                public string rain;
                /// <summary>
                /// Same text as ToString, offered as a property.
                /// </summary>
                public string Full
                {
                    get { return ToString(); }
                }

                /// <summary>
                /// iconname holds the full image URL that Parse built, not just the code from the
                /// XML.
                /// </summary>
                public string ImageUrl { get
                    {
                        return iconname;
                    }
                }

                public override string ToString()
                {
                    string result = string.Empty;
                    if (!string.IsNullOrEmpty(datetime))
                    {
                        DateTime d = new DateTime();
                        if (DateTime.TryParse(datetime, out d))
                        {
                            // The day difference is truncated toward zero. A time tomorrow at
                            // 15:00 is 1.625 days ahead and gives 1, so it is labelled tomorrow. A
                            // time earlier today, or less than a day back, gives 0 and is labelled
                            // today. Two days ahead or more uses the weekday and date format.
                            var day = (int)(d - DateTime.Today).TotalDays;
                            switch (day)
                            {
                                case 0:
                                    result = Localization.AppResources.TextToday+", "+ d.ToString("dddd");
                                    break;
                                case 1:
                                    result = Localization.AppResources.TextTomorrow + ", " + d.ToString("dddd");
                                    break;
                                default:
                                    result = d.ToString("dddd, dd. MMM");
                                    break;
                            }
                            if (hourly)
                            {
                                // Only the hour is shown, so a time of 10:30 appears as 10:00.
                                result += ", " + d.Hour.ToString("00") + ":00";
                            }
                        }
                        else
                        {
                            // A date string that can't be parsed is shown as it came from the XML.
                            result = datetime;
                        }
                        result += "\n";
                    }
                    // Null fields concatenate as empty text. Rain and condition are trimmed
                    // together, so a missing rain value leaves no leading space, and the wind part
                    // appears only when Parse set it.
                    return result + temp_low + "/" + temp_high + "°C, " + press + ", " + humidity + "\n" + (rain + " " + condition).Trim() + (string.IsNullOrEmpty(wind) ? "" : ", " + wind);
                }
            }

#pragma warning restore CA1034 // Nested types should not be visible

        }


        /// <summary>
        /// Only daily versus today changes the request; the my-location and map-cursor variants of
        /// each send the same URL for the same coordinate.
        /// </summary>
        public enum eMode { Today_at_my_location, Five_days_at_my_location, Today_at_mapcursor, Five_days_at_mapcorsor }

        public  class OpenWeathermapOrg
        {
            public static async Task<Weather> GetWeather(Coordinate location, eMode mode)
            {
                string url = "";

                // Both endpoints ask for 5 entries in metric units as XML, with the coordinate
                // formatted by Units.FormatDouble5US.
                if (mode == eMode.Five_days_at_mapcorsor || mode == eMode.Five_days_at_my_location)
                {
                     url = AppSettings.UrlOpenWeatherMap + "/data/2.5/forecast/daily?lat=" + Units.FormatDouble5US(location.Latitude) + "&" +
                            "lon=" + Units.FormatDouble5US(location.Longitude) + "&" +
                            "cnt=5&units=metric&mode=xml" + "&APPID=" + APPID;
                }
                else if (mode == eMode.Today_at_mapcursor  ||  mode == eMode.Today_at_my_location)  //today by hour
                {
                     url = AppSettings.UrlOpenWeatherMap + "/data/2.5/forecast?lat=" + Units.FormatDouble5US(location.Latitude) + "&" +
                            "lon=" + Units.FormatDouble5US(location.Longitude) + "&" +
                            "cnt=5&units=metric&mode=xml" + "&APPID=" + APPID;
                }
                else
                {
                    // Reached only by a value outside the four named modes, for example an int
                    // cast to eMode.
                    return new Weather { error = "unknown mode " + mode.ToString() };
                }

               // Language comes from AppResources.ResourceLanguage here, while Parse translates
               // wind text by HelperX.IsGerman, so the two can differ.
               if(Localization.AppResources.ResourceLanguage == "de")
                {
                    url += "&lang=de";
                }
                DownloadResult res = await HelperWeb.DownloadAsyncResult(   url, HelperWeb.eWhat.xml);
                
                // A failed download or a missing XML body returns a Weather with the download's
                // error message and ok left false.
                if (res.IsOk && res.ResultAsXml != null)
                {
                    var result = Parse(res.ResultAsXml);
                    result.location = location;
                    return result;
                }
                return new Weather { error = res.ErrorMessage };
            }

            private static Weather Parse(XElement allData)
            {
                var ns = allData.GetDefaultNamespace();
                Weather we = new Weather();
                // The query yields, for each element, its descendant time elements. Only the first
                // item is used, which is the root itself, so this collects every time element in
                // the document under the default namespace.
                var rt = from e in allData.DescendantsAndSelf() let q = new { Forecasts = e.Descendants(ns + "time") } select q;

                
                // The location name and country are joined with a space and trimmed, so a missing
                // part leaves no stray space.
                XElement location = allData.Element("location");
                if (location != null)
                {
                    we.place = (location.Element("name")?.Value + " " + location.Element("country")?.Value).Trim();
                }
         
                foreach (XElement forecast in rt.FirstOrDefault().Forecasts)
                {
                    Weather.Forecast f = new Weather.Forecast();

              
                    // Daily entries carry a "day" attribute. Otherwise "from" is used, and a
                    // non-empty "from" marks the entry as hourly, which ToString shows with an
                    // hour.
                    f.datetime = GetAttributeValue(forecast, "day");
                    if (string.IsNullOrEmpty(f.datetime))
                    {
                        f.datetime = GetAttributeValue(forecast, "from");
                        if (!string.IsNullOrEmpty(f.datetime))
                        {
                            f.hourly = true;
                        }
                    }
                    string windspeed = null;
                    string winddir = null;
                    // Children are matched by local name only, so their namespace does not matter;
                    // unknown elements and clouds are skipped.
                    foreach (XElement e in forecast.Elements())
                    {
                        switch (e.Name.LocalName)
                        {
                            case "symbol":
                                var iconname = GetAttributeValue(e, "var");
                                if (!string.IsNullOrEmpty(iconname))
                                {
                                    // The icon code is turned into an image URL on
                                    // openweathermap.org.
                                    f.iconname = @"http://openweathermap.org/img/w/" + iconname.Trim() + ".png";
                                }
                                f.condition = GetAttributeValue(e, "name");
                                break;
                            case "precipitation":
                                var rain = GetAttributeValue(e, "value");
                                if (!string.IsNullOrEmpty(rain))
                                {
                                    // Rain is set only when the attribute is present, so an entry
                                    // with no precipitation leaves rain null.
                                    f.rain = rain + "mm";
                                }
                                break;
                            case "windDirection":
                                winddir = GetAttributeValue(e, "code");
                                //hack
                                if (HelperX.IsGerman)
                                {
                                    // Every 'E' in the direction code is replaced, so "ENE"
                                    // becomes "ONO". winddir can't be null here because
                                    // GetAttributeValue returns an empty string when the attribute
                                    // is missing.
                                    winddir = winddir.Replace("E", "O");
                                }
                                    break;
                            case "windSpeed":
                                windspeed = GetAttributeValue(e, "name");
                                if (HelperX.IsGerman)
                                {
                                    // The English speed label is mapped through ToGerman, and
                                    // unknown labels stay in English.
                                    windspeed = ToGerman(windspeed);
                                }
                                break;
                            case "temperature":
                                f.temp_low = GetAttributeValue(e, "min");
                                f.temp_high = GetAttributeValue(e, "max");
                                break;
                            case "pressure":
                                f.press = GetAttributeValue(e, "value") + GetAttributeValue(e, "unit");
                                break;
                            case "humidity":
                                f.humidity = GetAttributeValue(e, "value") + GetAttributeValue(e, "unit");
                                break;
                                
                            case "clouds":
                                break;
                            default:                               
                                break;
                        }

                    }
                    // Wind text is set only when both speed and direction are non-empty.
                    if (!(string.IsNullOrEmpty(windspeed) | string.IsNullOrEmpty(winddir)))
                    {
                        f.wind = windspeed + " " + winddir;
                    }
                    we.forecasts.Add(f);
                }
                // ok is true even when the document held no time elements and the list is empty.
                we.ok = true;
                return we;
            }

            /// <summary>
            /// Always returns a string. result is set to "" before anything that can throw, so a
            /// missing attribute or an exception gives an empty string.
            /// </summary>
            private static string GetAttributeValue(XElement xe, string attribute)
            {
                string result = null;
                try
                {
                    result = "";
                    XAttribute xa = xe.Attribute(attribute);
                    if (xa != null)
                    {
                        string s = xa.Value;
                        // The value is cut at the first '.'. "12.7" gives "12" (truncated, not
                        // rounded), "-0.5" gives "-0", and "1013.25" gives "1013". A value that
                        // starts with '.' has p equal to 0 and is returned whole.
                        int p = s.IndexOf(".");
                        if (p > 0)
                        {
                            return s.Substring(0, p);
                        }
                        else
                        {
                            return s;
                        }
                    }

                }
                catch (Exception)
                {

                }
                return result;

            }

            /// <summary>
            /// The labels must match exactly, capitals included, and any other text is returned
            /// unchanged.
            /// </summary>
            private static string ToGerman(string w)
            {
                switch (w)
                {
                    case "Setting": return "Einstellung";
                    case "Calm": return "Windstille";
                    case "Light breeze": return "leichte Brise";
                    case "Gentle Breeze": return "schwache Brise";
                    case "Moderate breeze": return "mäßige Brise";
                    case "Fresh Breeze": return "frische Brise";
                    case "Strong breeze": return "Starke Brise";
                    case "High wind, near gale": return "starker Wind";
                    case "Gale": return "Sturm";
                    case "Severe Gale": return "schwerer Sturm";
                    case "Storm": return "Sturm";
                    case "Violent Storm": return "gewaltiger Sturm";
                    case "Hurricane": return "Hurrikan";
                    default:  return w;
                }
            }
        }
    }
}
