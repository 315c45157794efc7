// Stand-in for the OpenWeatherMap forecast API (mode=xml) LanraVia calls. The forecast is that of
// the data's place nearest to lat/lon: its days, from today on; the 3-hour steps put the
// temperature on a daily curve between the day's min (05:00) and max (15:00). The condition is
// worked out from rain, temperature and clouds, the wind name from the Beaufort scale.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static OnlineServices.Geo;

namespace OnlineServices
{
    public static class Weather
    {
        static readonly string[] Beaufort = { "Calm", "Setting", "Light breeze", "Gentle Breeze", "Moderate breeze", "Fresh Breeze", "Strong breeze", "High wind, near gale", "Gale", "Severe Gale", "Storm", "Violent Storm", "Hurricane" };
        static readonly double[] BeaufortLimits = { 0.3, 1.6, 3.4, 5.5, 8.0, 10.8, 13.9, 17.2, 20.8, 24.5, 28.5, 32.7 };

        /// <summary>OpenWeatherMap condition id, name (en, de) and icon.</summary>
        static (int id, string en, string de, string icon) Condition(WeatherDay w, double rain, double temp)
        {
            if (rain > 0 && temp <= 0) return (600, "light snow", "leichter Schneefall", "13d");
            if (rain >= 2.5) return (501, "moderate rain", "mäßiger Regen", "10d");
            if (rain > 0) return (500, "light rain", "leichter Regen", "10d");
            if (w.Clouds < 11) return (800, "clear sky", "klarer Himmel", "01d");
            if (w.Clouds < 25) return (801, "few clouds", "ein paar Wolken", "02d");
            if (w.Clouds < 50) return (802, "scattered clouds", "Mäßig bewölkt", "03d");
            if (w.Clouds < 85) return (803, "broken clouds", "Überwiegend bewölkt", "04d");
            return (804, "overcast clouds", "Bedeckt", "04d");
        }

        /// <summary>/data/2.5/forecast/daily and /data/2.5/forecast ?lat=&amp;lon=&amp;cnt=&amp;units=metric&amp;mode=xml[&amp;lang=de]</summary>
        public static Reply Forecast(Req r, Data d, bool daily)
        {
            double lat = r.Num("lat", double.NaN), lon = r.Num("lon", double.NaN);
            if (double.IsNaN(lat) || double.IsNaN(lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                return Reply.Xml(new XElement("ClientError", new XElement("cod", 400), new XElement("message", "wrong latitude or longitude")), 400);
            var place = d.Nearest(lat, lon, p => p.Weather != null && p.Weather.Count > 0);
            if (place == null)
                return Reply.Xml(new XElement("ClientError", new XElement("cod", 404), new XElement("message", "city not found")), 404);
            int cnt = (int)r.Num("cnt", daily ? 7 : 40);
            // Only lang=de gives German condition names in this stub, and any other lang gives
            // English, while OpenWeatherMap translates them into many more languages.
            bool de = r["lang"] == "de";
            bool kelvin = r["units"] == null, imperial = r["units"] == "imperial";
            string unit = imperial ? "fahrenheit" : kelvin ? "kelvin" : "celsius";
            Func<double, string> T = c => F(imperial ? c * 9 / 5 + 32 : kelvin ? c + 273.15 : c, "0.00");
            DateTime today = DateTime.UtcNow.Date;

            var times = new List<XElement>();
            if (daily)
            {
                for (int i = 0; i < Math.Min(cnt, place.Weather.Count); i++)
                {
                    var w = place.Weather[i];
                    times.Add(Time(new XAttribute("day", today.AddDays(i).ToString("yyyy-MM-dd")), w, (w.Min + w.Max) / 2,
                        new XElement("temperature", new XAttribute("day", T((w.Min + w.Max) / 2)), new XAttribute("min", T(w.Min)), new XAttribute("max", T(w.Max)),
                            new XAttribute("night", T(w.Min)), new XAttribute("eve", T(w.Max - (w.Max - w.Min) / 4)), new XAttribute("morn", T(w.Min + (w.Max - w.Min) / 4))), de, unit));
                }
            }
            else
            {
                DateTime t = today.AddHours(DateTime.UtcNow.Hour / 3 * 3);
                for (int i = 0; i < cnt && (t.Date - today).TotalDays < place.Weather.Count; i++, t = t.AddHours(3))
                {
                    var w = place.Weather[(int)(t.Date - today).TotalDays];
                    double h = t.Hour + 1.5;
                    double temp = h >= 5 && h <= 15
                        ? w.Min + (w.Max - w.Min) * (1 - Math.Cos((h - 5) / 10 * Math.PI)) / 2
                        : w.Max - (w.Max - w.Min) * ((h - 15 + 24) % 24) / 14;
                    times.Add(Time(new[] { new XAttribute("from", t.ToString("yyyy-MM-ddTHH:mm:ss")), new XAttribute("to", t.AddHours(3).ToString("yyyy-MM-ddTHH:mm:ss")) },
                        w, temp, new XElement("temperature", new XAttribute("unit", unit), new XAttribute("value", T(temp)), new XAttribute("min", T(temp)), new XAttribute("max", T(temp))), de, unit, 8));
                }
            }
            return Reply.Xml(new XElement("weatherdata",
                new XElement("location",
                    new XElement("name", place.City ?? place.Name), new XElement("type"), new XElement("country", place.CountryCode?.ToUpper()),
                    new XElement("location", new XAttribute("altitude", F(place.Ele, "0")), new XAttribute("latitude", F(place.Lat, "0.####")), new XAttribute("longitude", F(place.Lon, "0.####")))),
                new XElement("credit"),
                new XElement("meta", new XElement("lastupdate"), new XElement("calctime", 0), new XElement("nextupdate")),
                new XElement("forecast", times)));
        }

        /// <summary>One time element; rain per day is spread evenly over the 8 steps of a day.</summary>
        static XElement Time(object when, WeatherDay w, double temp, XElement temperature, bool de, string unit, int stepsPerDay = 1)
        {
            double rain = w.Rain / stepsPerDay;
            var c = Condition(w, rain, temp);
            int bf = BeaufortLimits.Count(l => w.Wind >= l);
            return new XElement("time", when,
                new XElement("symbol", new XAttribute("number", c.id), new XAttribute("name", de ? c.de : c.en), new XAttribute("var", c.icon)),
                rain > 0 ? new XElement("precipitation", new XAttribute("value", F(rain, "0.##")), new XAttribute("type", temp <= 0 ? "snow" : "rain"))
                           : new XElement("precipitation"),
                new XElement("windDirection", new XAttribute("deg", F(w.WindDeg, "0")), new XAttribute("code", Compass(w.WindDeg, 16)), new XAttribute("name", Compass(w.WindDeg, 16))),
                new XElement("windSpeed", new XAttribute("mps", F(w.Wind, "0.0")), new XAttribute("unit", "m/s"), new XAttribute("name", Beaufort[bf])),
                temperature,
                new XElement("pressure", new XAttribute("unit", "hPa"), new XAttribute("value", F(w.Pressure, "0"))),
                new XElement("humidity", new XAttribute("value", F(w.Humidity, "0")), new XAttribute("unit", "%")),
                new XElement("clouds", new XAttribute("value", c.en), new XAttribute("all", F(w.Clouds, "0")), new XAttribute("unit", "%")));
        }
    }
}
