/*
 * Turns an OpenWeatherMap daily forecast in XML into a Weather object and renders it as display
 * text. GetWeather builds the query URL for a coordinate (five days, metric units, XML mode). It
 * also builds a completion handler that parses a download result's XML, attaches the coordinate
 * and passes the Weather on, or passes null when no XML arrived. Parse walks every time element
 * and fills one Forecast per element from its children, using GetAttributeValue, which cuts values
 * at the first dot. Wind text is translated when HelperX.IsGerman is true. Forecast.ToString
 * formats each day, and Weather.ToString joins the days line by line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLio.Geo;
using System.Text;
using System.Xml.Linq;

namespace TorneLio
{
    public class WeatherOnline
    {
        public class Weather
        {
            public class Forecast
            {
                public string condition;
                public string humidity;
                public byte[] icon;
                public string iconname;
                public string wind;
                public string dayofweek;
                public string temp_low;
                public string temp_high;
                public string press;
                public string rain;

                public override string ToString()
                {
                    // Without a day value the forecast is a single line that starts with the low
                    // temperature and leaves out the high temperature and the pressure.
                    if (String.IsNullOrEmpty(dayofweek)) return temp_low + "°C, " + rain + " " + condition + ", " + humidity + "%, Wind " + wind;

                    DateTime dt = new DateTime();
                    string datepart = null;
					// A day value that does not parse as a date is shown verbatim in the else
					// branch below.
					if (DateTime.TryParse(dayofweek, out dt))
                    {
                        int days = 0;
						// Days are counted from midnight today, and the int cast truncates toward
						// zero, so 0.75 days becomes 0 (today) and 1.5 becomes 1 (tomorrow).
						days = (int)(dt - DateTime.Today).TotalDays;

                        switch (days)
                        {
                            case 0:
                                {
                                    datepart = Localization.AppResources.TextToday + ", " + dt.ToString("dddd");
                                    break;
                                }
                            case 1:
                                {
                                    datepart = Localization.AppResources.TextTomorrow + ", " + dt.ToString("dddd");
                                    break;
                                }
                            default:
                                {
                                    // Any other day count, including negative ones, shows the
                                    // weekday, day and abbreviated month, formatted by the current
                                    // culture.
                                    datepart = dt.ToString("dddd, dd. MMM");
                                    break;
                                }
                        }
                    }
                    else
                    {
                        datepart = dayofweek;
                    }
					// Builds three lines: the date heading; low/high temperature, pressure and
					// humidity; then rain and condition. Trim removes the joining space when
					// either rain or condition is empty. The comma and wind part are added only
					// when wind is non-empty.
					return datepart + "\n" + temp_low + "/" + temp_high + "°C, " + press + ", " + humidity + "\n" + (rain + " " + condition).Trim() + (String.IsNullOrEmpty(wind) ? "" : ", " + wind);
                }
            }

            public bool ok = false;
            public string place;
            public string datum;
            public Coordinate location;
            /// <summary>
            /// Parse adds one entry per time element, in document order.
            /// </summary>
            public List<Forecast> forecasts = new List<Forecast>();

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                // Each forecast ends with a line break; an empty list yields an empty string.
                foreach (Forecast forecast in forecasts)
                {
                    sb.AppendLine(forecast.ToString());
                }
                return sb.ToString();
            }
        }

        public class OpenWeathermapOrg
        {
            public static void GetWeather(Coordinate location, Action<Weather> resultWeather)
            {
                // Coordinates go through Units.FormatDouble5US. cnt=5 requests five days,
                // units=metric matches the °C labels used in ToString, and mode=xml gives the
                // format Parse reads.
                String url =
                    String.Format("http://api.openweathermap.org/data/2.5/forecast/daily?lat={0}&lon={1}&cnt=5&units=metric&mode=xml",
                     Units.FormatDouble5US(location.Latitude), Units.FormatDouble5US(location.Longitude)
                    );
                Action<HelperWeb.DownloadResult> afterDownload;
                // The handler looks only at ResultAsXml and ignores ErrorMessage, so any result
                // without XML reaches the caller as null.
                afterDownload =
                    (response) =>
                    {
                        if (response.ResultAsXml != null)
                        {
                            Weather weather = Parse(response.ResultAsXml);
                            weather.location = location;
                            resultWeather(weather);
                        }
                        else
                            resultWeather(null);
                    };
            }

            private static Weather Parse(XElement allData)
            {
                Weather weather = new Weather();

                // Names are matched in the root's default namespace, so time elements are found
                // even when the document declares one.
                var xn = allData.GetDefaultNamespace();

                // The first item of DescendantsAndSelf is allData itself, so query.First() is the
                // set of all time descendants of the whole document. First cannot throw here, and
                // a document without time elements yields a Weather with no forecasts.
                var query = from e in allData.DescendantsAndSelf() let z = e.Descendants(xn + "time") select z;

                foreach (var fd in query.First())
                {
                    Weather.Forecast f = new Weather.Forecast();
                    // The day attribute is kept as text; Forecast.ToString later tries to parse it
                    // as a date.
                    f.dayofweek = GetAttributeValue(fd, "day");

                    string wind = null;
                    string winddir = null;

                    foreach (var xe in fd.Elements())
                    {
                        switch (xe.Name.LocalName)
                        {
                            case "symbol":
                                {
                                    string i = GetAttributeValue(xe, "var");
                                    // The icon URL is built from the symbol code; without a code,
                                    // iconname stays null.
                                    if (!String.IsNullOrEmpty(i))
                                        f.iconname = "http://openweathermap.org/img/w/" + i.Trim() + ".png";
                                    f.condition = GetAttributeValue(xe, "name");
                                    break;
                                }
                            case "precipitation":
                                {
                                    string v = GetAttributeValue(xe, "value");
                                    // Because GetAttributeValue drops everything from the first
                                    // dot, "0.25" becomes "0mm". A missing precipitation element
                                    // leaves rain null.
                                    if (!String.IsNullOrEmpty(v)) f.rain = v + "mm";
                                    break;
                                }
                            case "windDirection":
                                {
                                    winddir = GetAttributeValue(xe, "code");
                                    // Converts compass letters for German text, for example "ENE"
                                    // becomes "ONO". GetAttributeValue never returns null, so
                                    // Replace is always callable.
                                    if (HelperX.IsGerman)
                                        winddir = winddir.Replace("E","O");
                                    break;
                                }
                            case "windSpeed":
                                {
                                    // Wind is the descriptive speed name, not the numeric value.
                                    wind = GetAttributeValue(xe, "name");
                                    if (HelperX.IsGerman)
                                        wind = ToGerman(wind);
                                    break;
                                }
                            case "temperature":
                                {
                                    // Temperatures are truncated, not rounded: "12.7" becomes
                                    // "12".
                                    f.temp_low = GetAttributeValue(xe, "min");
                                    f.temp_high = GetAttributeValue(xe, "max");
                                    break;
                                }
                            case "pressure":
                                {
                                    // Value and unit are joined without a space, after the value
                                    // has been truncated.
                                    f.press = GetAttributeValue(xe, "value") + GetAttributeValue(xe, "unit");
                                    break;
                                }
                            case "humidity":
                                {
                                    f.humidity = GetAttributeValue(xe, "value") + GetAttributeValue(xe, "unit");
                                    break;
                                }
                            default: break;
                        }
                    }
                    // process wind info
                    if (!String.IsNullOrEmpty(wind) && !String.IsNullOrEmpty(winddir))
                        f.wind = wind + " " + winddir;

                    // store forecast
                    weather.forecasts.Add(f);
                }
                return weather;
            }

            /// <summary>
            /// Returns "" when the attribute is missing or reading it throws. Otherwise it returns
            /// the text before the first dot, but only if the dot is past index 0: "1013.25" gives
            /// "1013", while ".5" comes back whole.
            /// </summary>
            private static string GetAttributeValue(XElement xe, string attribute)
            {
                string r = null;
                try
                {
                    r = "";
                    var xa = xe.Attribute(attribute);
                    if (xa != null)
                    {
                        string s = xa.Value;
                        int k = s.IndexOf(".");
                        if (k>0)
                            return s.Substring(0, k);
                        return s;
                    }
                }
                catch (Exception)
                {
                }
                return r;
            }

            /// <summary>
            /// Matching is exact and case-sensitive, and unknown names come back unchanged. "Gale"
            /// and "Storm" both map to "Sturm".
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
                }
                return w;
            }
        }
    }
}
