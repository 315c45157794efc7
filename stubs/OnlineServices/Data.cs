// Stand-in data for the online services LanraVia calls: the places, roads, tracks, users and
// tracking devices of data.json, and the plain geo maths every answer is computed with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace OnlineServices
{
    public class Data
    {
        public List<Place> Places = new List<Place>();
        public List<Road> Roads = new List<Road>();
        public List<TrackData> Tracks = new List<TrackData>();
        public List<User> Users = new List<User>();
        public List<Device> Devices = new List<Device>();
        [JsonIgnore] public DateTime Started = DateTime.UtcNow;

        public static Data Load(string file) => JsonConvert.DeserializeObject<Data>(File.ReadAllText(file));

        public Place Nearest(double lat, double lon, Func<Place, bool> where = null) =>
            Places.Where(p => where == null || where(p)).OrderBy(p => Geo.Distance(lat, lon, p.Lat, p.Lon)).FirstOrDefault();

        /// <summary>Inverse-distance-weighted height from the four nearest places.</summary>
        public double Elevation(double lat, double lon)
        {
            var near = Places.Select(p => new { p, d = Geo.Distance(lat, lon, p.Lat, p.Lon) }).OrderBy(x => x.d).Take(4).ToList();
            if (near.Count == 0) return 0;
            if (near[0].d < 1) return near[0].p.Ele;
            double w = near.Sum(x => 1 / (x.d * x.d));
            return near.Sum(x => x.p.Ele / (x.d * x.d)) / w;
        }

        /// <summary>All words of the query (split at blanks and commas) appear in the place's text.</summary>
        public IEnumerable<Place> Match(string query) =>
            Places.Where(p => Geo.Words(query).All(w => p.SearchText.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
    }

    public class Place
    {
        public long Id;
        public string Name, Kind = "poi", Road, HouseNumber, Postcode, City, State, Country, CountryCode, Description, Wikidata, ArticleLang;
        public double Lat, Lon, Ele, Rating;
        public Dictionary<string, string> Tags = new Dictionary<string, string>();
        public List<WeatherDay> Weather;

        public bool IsPoi => Kind == "poi";
        public string SearchText => string.Join(" ", new[] { Name, Road, Postcode, City, State, Country, Description }.Concat(Tags.Values));

        /// <summary>Name first (when a POI or a road address), then road, city, state, postcode, country.</summary>
        public string DisplayName(bool withRoad = true) =>
            string.Join(", ", new[] { Name == City ? null : Name, withRoad ? (Road + " " + HouseNumber).Trim() : null, City, State, Postcode, Country }
                .Where(s => !string.IsNullOrWhiteSpace(s)));

        /// <summary>The formatted address, led by the name for a POI.</summary>
        public string Address => IsPoi ? Name + ", " + FormattedAddress : FormattedAddress;

        public string FormattedAddress =>
            string.Join(", ", new[] { (Road + " " + HouseNumber).Trim(), (Postcode + " " + City).Trim(), Country }.Where(s => !string.IsNullOrWhiteSpace(s)));

        /// <summary>The OSM key/value the place is filed under: its place=, amenity=, tourism=, ... tag.</summary>
        public KeyValuePair<string, string> MainTag =>
            Tags.FirstOrDefault(t => new[] { "place", "amenity", "tourism", "shop", "historic", "natural", "leisure" }.Contains(t.Key));

        public IEnumerable<KeyValuePair<string, string>> AllTags => new[] { new KeyValuePair<string, string>("name", Name) }.Concat(Tags);
    }

    public class WeatherDay
    {
        public double Min, Max, Pressure, Humidity, Wind, WindDeg, Clouds, Rain;
    }

    public class Road
    {
        public long Id;
        public string Name;
        public Dictionary<string, string> Tags = new Dictionary<string, string>();
        public List<double[]> Points = new List<double[]>();
        public IEnumerable<KeyValuePair<string, string>> AllTags => new[] { new KeyValuePair<string, string>("name", Name) }.Concat(Tags);
    }

    public class TrackData
    {
        public string Id, Portal, Title, Type, Description, Category, Status, Owner;
        /// <summary>lat, lon, elevation</summary>
        public List<double[]> Points = new List<double[]>();

        public double Length => Enumerable.Range(1, Math.Max(0, Points.Count - 1)).Sum(i => Geo.Distance(Points[i - 1][0], Points[i - 1][1], Points[i][0], Points[i][1]));
        public double Ascent => Enumerable.Range(1, Math.Max(0, Points.Count - 1)).Sum(i => Math.Max(0, Points[i][2] - Points[i - 1][2]));
        public double Descent => Enumerable.Range(1, Math.Max(0, Points.Count - 1)).Sum(i => Math.Max(0, Points[i - 1][2] - Points[i][2]));
    }

    public class User
    {
        public string Name, Password;
    }

    public class Device
    {
        public string MapshareId, Password, Name, DisplayName, Imei;
        public int IntervalMinutes = 10;
        /// <summary>lat, lon, elevation; the last one is the newest report.</summary>
        public List<double[]> Points = new List<double[]>();
        public List<string> Messages = new List<string>();
    }

    public static class Geo
    {
        public const double EarthRadius = 6371000;
        public static readonly CultureInfo US = CultureInfo.InvariantCulture;

        static double Rad(double d) => d * Math.PI / 180;
        static double Deg(double r) => r * 180 / Math.PI;

        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double dlat = Rad(lat2 - lat1), dlon = Rad(lon2 - lon1);
            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        public static double Bearing(double lat1, double lon1, double lat2, double lon2)
        {
            double y = Math.Sin(Rad(lon2 - lon1)) * Math.Cos(Rad(lat2));
            double x = Math.Cos(Rad(lat1)) * Math.Sin(Rad(lat2)) - Math.Sin(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Cos(Rad(lon2 - lon1));
            return (Deg(Math.Atan2(y, x)) + 360) % 360;
        }

        public static double[] Destination(double lat, double lon, double bearing, double meters)
        {
            double d = meters / EarthRadius, b = Rad(bearing), la = Rad(lat), lo = Rad(lon);
            double la2 = Math.Asin(Math.Sin(la) * Math.Cos(d) + Math.Cos(la) * Math.Sin(d) * Math.Cos(b));
            double lo2 = lo + Math.Atan2(Math.Sin(b) * Math.Sin(d) * Math.Cos(la), Math.Cos(d) - Math.Sin(la) * Math.Sin(la2));
            return new[] { Deg(la2), (Deg(lo2) + 540) % 360 - 180 };
        }

        /// <summary>Points from a to b, about one per kilometre (at least the two ends, at most 51).</summary>
        public static List<double[]> Line(double[] a, double[] b)
        {
            double dist = Distance(a[0], a[1], b[0], b[1]);
            int n = Math.Max(1, Math.Min(50, (int)Math.Ceiling(dist / 1000)));
            return Enumerable.Range(0, n + 1).Select(i => new[] { a[0] + (b[0] - a[0]) * i / n, a[1] + (b[1] - a[1]) * i / n }).ToList();
        }

        /// <summary>Metres from p to the nearest point of the polyline.</summary>
        public static double DistanceToLine(double lat, double lon, List<double[]> line)
        {
            double best = double.MaxValue;
            for (int i = 0; i + 1 < line.Count; i++)
                foreach (var q in Line(line[i], line[i + 1]))
                    best = Math.Min(best, Distance(lat, lon, q[0], q[1]));
            return line.Count == 1 ? Distance(lat, lon, line[0][0], line[0][1]) : best;
        }

        public static string Compass(double bearing, int points = 8, bool german = false)
        {
            string[] names = german ? new[] { "Norden", "Nordosten", "Osten", "Südosten", "Süden", "Südwesten", "Westen", "Nordwesten" }
                : points == 16
                ? new[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" }
                : new[] { "north", "northeast", "east", "southeast", "south", "southwest", "west", "northwest" };
            return names[(int)Math.Round(bearing / (360.0 / names.Length)) % names.Length];
        }

        public static IEnumerable<string> Words(string s) =>
            (s ?? "").Split(new[] { ' ', ',', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        public static bool TryNum(string s, out double d) =>
            double.TryParse((s ?? "").Trim(), NumberStyles.Float, US, out d);

        /// <summary>"lat,lon" as the clients write it.</summary>
        public static double[] LatLon(string s)
        {
            var parts = (s ?? "").Split(',');
            return parts.Length == 2 && TryNum(parts[0], out double la) && TryNum(parts[1], out double lo) && Math.Abs(la) <= 90 && Math.Abs(lo) <= 180
                ? new[] { la, lo } : null;
        }

        public static string F(double d, string fmt = "0.#######") => d.ToString(fmt, US);
    }
}
