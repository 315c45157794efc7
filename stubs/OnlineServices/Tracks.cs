// Stand-in for the track portals (GPSies search and download, tourenfahrer easyROUTES tour
// search, info page and GPX download) and the Garmin inReach MapShare KML feed LanraVia calls.
// Answers are the data file's tracks and devices, filtered by the request's area, text, type,
// credentials and dates, with lengths, heights and times computed from their points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static OnlineServices.Geo;

namespace OnlineServices
{
    public static class Tracks
    {
        static bool Has(string text, string words) =>
            Words(words).All(w => (text ?? "").IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);

        static string Country(Data d, double[] p) => d.Nearest(p[0], p[1], x => x.CountryCode != null)?.CountryCode?.ToUpper() ?? "";

        static XElement Meta(Req r, double lat, double lon, double perimeterKm, double n, double w, double s, double e, int limit, int size) =>
            new XElement("meta",
                new XElement("requestUrl", r.BaseUrl + r.Path), new XElement("downloadBaseUrl", r.BaseUrl),
                new XElement("lat", F(lat)), new XElement("lon", F(lon)), new XElement("perimeter", F(perimeterKm)),
                new XElement("trackType", r["trackTypes"] ?? r["cat"] ?? ""), new XElement("resultPage", 1), new XElement("limit", limit),
                new XElement("resultSize", size), new XElement("northWestLat", F(n)), new XElement("northWestLon", F(w)),
                new XElement("southEastLat", F(s)), new XElement("southEastLon", F(e)));

        /// <summary>The fields of one track hit, in the order of the client's track class.</summary>
        static XElement Track(Data d, TrackData t, string fileId, string downloadLink, string status = null, string message = null)
        {
            double len = t.Length, min = t.Points.Min(p => p[2]), max = t.Points.Max(p => p[2]);
            double hours = len / 1000 / (t.Portal == "easyroutes" ? 60 : 15);
            return new XElement("track",
                new XElement("title", t.Title), new XElement("fileId", fileId), new XElement("downloadLink", downloadLink),
                new XElement("description", t.Description), new XElement("approxLength", $"ca. {Math.Round(len / 1000)} km"),
                new XElement("countTrackpoints", t.Points.Count), new XElement("altitudeMinHeightM", (int)min), new XElement("altitudeMaxHeightM", (int)max),
                new XElement("altitudeDifferenceM", (int)(max - min)), new XElement("externalLink"),
                new XElement("startPointLat", F(t.Points[0][0])), new XElement("startPointLon", F(t.Points[0][1])),
                new XElement("endPointLat", F(t.Points.Last()[0])), new XElement("endPointLon", F(t.Points.Last()[1])),
                new XElement("startPointCountry", Country(d, t.Points[0])), new XElement("endPointCountry", Country(d, t.Points.Last())),
                new XElement("trackLengthM", F(len, "0.0")), new XElement("totalAscentM", (int)t.Ascent), new XElement("totalDescentM", (int)t.Descent),
                status == null ? null : new[]
                {
                    new XElement("duration", $"{(int)hours}:{(int)(hours % 1 * 60):00} h"), new XElement("tourStatus", status), new XElement("tourMessage", message),
                });
        }

        /// <summary>/api.do?key=&amp;lat=&amp;lon=&amp;perimeter=km&amp;limit=[&amp;trackTypes=][&amp;searchText=]:
        /// GPSies tracks passing within the perimeter.</summary>
        public static Reply GpsiesSearch(Req r, Data d)
        {
            double lat = r.Num("lat", double.NaN), lon = r.Num("lon", double.NaN), km = r.Num("perimeter", 10);
            if (double.IsNaN(lat) || double.IsNaN(lon))
                return Reply.Text(400, "lat and lon are required");
            int limit = (int)r.Num("limit", 100);
            var found = d.Tracks.Where(t => t.Portal == "gpsies")
                .Where(t => DistanceToLine(lat, lon, t.Points) <= km * 1000)
                .Where(t => string.IsNullOrEmpty(r["trackTypes"]) || r["trackTypes"].Split(',').Any(k => string.Equals(k, t.Type, StringComparison.OrdinalIgnoreCase)))
                .Where(t => Has(t.Title + " " + t.Description, r["searchText"]))
                .Take(limit).ToList();
            var nw = Destination(lat, lon, 315, km * 1000 * Math.Sqrt(2));
            var se = Destination(lat, lon, 135, km * 1000 * Math.Sqrt(2));
            return Reply.Xml(new XElement("gpsies", Meta(r, lat, lon, km, nw[0], nw[1], se[0], se[1], limit, found.Count),
                new XElement("tracks", found.Select(t => Track(d, t, t.Id, r.BaseUrl + "/gpsies.com/download/" + t.Id)))));
        }

        /// <summary>/gpsies.com/download/{id}: "lat,lon,alt" lines (the path names the host, so the
        /// client picks its GPSies handler for the link).</summary>
        public static Reply GpsiesDownload(Req r, Data d, string id)
        {
            var t = d.Tracks.FirstOrDefault(x => x.Portal == "gpsies" && x.Id == id);
            return t == null ? Reply.Text(404, "no track " + id)
                : Reply.Text(200, string.Join("\n", t.Points.Select(p => $"{F(p[0])},{F(p[1])},{F(p[2], "0.#")}")) + "\n");
        }

        static bool LoggedIn(Data d, Req r) =>
            r["username"] != null && d.Users.Any(u => u.Name == r["username"] && u.Password == r["password"]);

        /// <summary>/motorrad-reisen/tour-datenbank/api/?key=&amp;action=header&amp;bbox=w,s,e,n&amp;limit=
        /// [&amp;searchText=][&amp;cat=|&amp;mytours=true][&amp;username=&amp;password=]: easyROUTES tours in the box.
        /// Free tours link their GPX; premium tours only for a known user; mytours needs one.</summary>
        public static Reply EasyRoutesSearch(Req r, Data d)
        {
            var b = (r["bbox"] ?? "").Split(',').Select(s => TryNum(s, out double v) ? v : double.NaN).ToArray();
            if (b.Length != 4 || b.Any(double.IsNaN))
                return Reply.Text(400, "bbox=west,south,east,north is required");
            bool user = LoggedIn(d, r);
            if (r["mytours"] == "true" && !user)
                return Reply.Text(401, "mytours: username or password wrong");
            int limit = (int)r.Num("limit", 100);
            var found = d.Tracks.Where(t => t.Portal == "easyroutes")
                .Where(t => t.Points.Any(p => p[0] >= b[1] && p[0] <= b[3] && p[1] >= b[0] && p[1] <= b[2]))
                .Where(t => r["mytours"] != "true" || t.Owner == r["username"])
                .Where(t => string.IsNullOrEmpty(r["cat"]) || t.Category == r["cat"])
                .Where(t => Has(t.Title + " " + t.Description, r["searchText"]))
                .Take(limit).ToList();
            double lat = (b[1] + b[3]) / 2, lon = (b[0] + b[2]) / 2;
            return Reply.Xml(new XElement("easyroutes",
                Meta(r, lat, lon, Distance(lat, lon, b[3], b[2]) / 1000, b[3], b[0], b[1], b[2], limit, found.Count),
                new XElement("tracks", found.Select(t =>
                {
                    string info = r.BaseUrl + "/tourenfahrer.de/tour/" + t.Id, gpx = r.BaseUrl + "/tourenfahrer.de/download/" + t.Id + ".gpx";
                    bool canDownload = t.Status == "free" || t.Status == "premium" && user;
                    string message = t.Status == "premium" && !user ? "Premium-Tour: Download nach Anmeldung" : t.Status == "free" ? "Download möglich" : "";
                    return Track(d, t, info, t.Status == "package" ? info + "/package" : canDownload ? gpx : info, t.Status, message);
                }))));
        }

        /// <summary>/tourenfahrer.de/download/{id}.gpx: the tour as one GPX route (start, a point
        /// every quarter, end) and one track; /tourenfahrer.de/tour/{id}: its info page.</summary>
        public static Reply EasyRoutesDownload(Req r, Data d, string file)
        {
            var t = d.Tracks.FirstOrDefault(x => x.Portal == "easyroutes" && x.Id == System.IO.Path.GetFileNameWithoutExtension(file));
            if (t == null) return Reply.Text(404, "no tour " + file);
            XNamespace ns = "http://www.topografix.com/GPX/1/1";
            XElement Pt(string name, double[] p, string label = null) => new XElement(ns + name, new XAttribute("lat", F(p[0])), new XAttribute("lon", F(p[1])),
                new XElement(ns + "ele", F(p[2], "0.#")), label == null ? null : new XElement(ns + "name", label));
            int n = t.Points.Count - 1;
            var via = new[] { 0, n / 4, n / 2, 3 * n / 4, n }.Distinct().ToList();
            return Reply.Xml(new XElement(ns + "gpx", new XAttribute("version", "1.1"), new XAttribute("creator", "OnlineServices stand-in"),
                new XElement(ns + "metadata", new XElement(ns + "name", t.Title)),
                new XElement(ns + "rte", new XElement(ns + "name", t.Title), via.Select((i, k) => Pt("rtept", t.Points[i], k == 0 ? "Start" : k == via.Count - 1 ? "Ziel" : "Via " + k))),
                new XElement(ns + "trk", new XElement(ns + "name", t.Title), new XElement(ns + "trkseg", t.Points.Select(p => Pt("trkpt", p))))));
        }

        public static Reply EasyRoutesInfo(Req r, Data d, string id)
        {
            var t = d.Tracks.FirstOrDefault(x => x.Portal == "easyroutes" && x.Id == id.Split('/')[0]);
            return t == null ? Reply.Text(404, "no tour " + id)
                : Reply.Text(200, $"<html><body><h1>{System.Net.WebUtility.HtmlEncode(t.Title)}</h1><p>{System.Net.WebUtility.HtmlEncode(t.Description)}</p>" +
                                  $"<p>{t.Length / 1000:0} km, {t.Ascent:0} m up</p></body></html>", "text/html; charset=utf-8");
        }

        /// <summary>/feed/Share/{mapshareId}[?d1=yyyy-MM-ddTHH:mm:ssZ][&amp;d2=]: the device's reports as
        /// KML placemarks with ExtendedData, plus the line through them. The newest report is at the
        /// server's start, the others one interval apart; velocity and course come from the points.
        /// A device with a password wants it as basic-auth password.</summary>
        public static Reply InReachFeed(Req r, Data d, string id)
        {
            var dev = d.Devices.FirstOrDefault(x => string.Equals(x.MapshareId, id, StringComparison.OrdinalIgnoreCase));
            if (dev == null) return Reply.Text(404, "no MapShare " + id);
            if (!string.IsNullOrEmpty(dev.Password) && r.Password != dev.Password) return Reply.Text(401, "Unauthorized");
            DateTime newest = new DateTime(d.Started.Ticks / TimeSpan.TicksPerMinute * TimeSpan.TicksPerMinute, DateTimeKind.Utc);
            DateTime Parse(string s, DateTime dflt) => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime t) ? t : dflt;
            DateTime from = Parse(r["d1"], DateTime.MinValue), to = Parse(r["d2"], DateTime.MaxValue);
            int n = dev.Points.Count;
            var reports = Enumerable.Range(0, n).Select(i => new { i, p = dev.Points[i], t = newest.AddMinutes(-(n - 1 - i) * dev.IntervalMinutes) })
                .Where(x => x.t >= from && x.t <= to).ToList();
            if (r["d1"] == null && reports.Count > 0) reports = reports.Skip(reports.Count - 1).ToList();   // without d1 the feed gives the last report only

            XNamespace k = "http://www.opengis.net/kml/2.2";
            XElement Data(string name, string value) => new XElement(k + "Data", new XAttribute("name", name), new XElement(k + "value", value));
            var marks = reports.Select(x =>
            {
                var prev = x.i > 0 ? dev.Points[x.i - 1] : x.p;
                double meters = Distance(prev[0], prev[1], x.p[0], x.p[1]);
                double kmh = x.i > 0 ? meters / 1000 / (dev.IntervalMinutes / 60.0) : 0;
                double course = x.i > 0 ? Bearing(prev[0], prev[1], x.p[0], x.p[1]) : 0;
                string text = dev.Messages.Count > x.i ? dev.Messages[x.i] : "";
                return new XElement(k + "Placemark",
                    new XElement(k + "name", dev.Name), new XElement(k + "visibility", 1),
                    new XElement(k + "TimeStamp", new XElement(k + "when", x.t.ToString("yyyy-MM-ddTHH:mm:ssZ"))),
                    new XElement(k + "ExtendedData",
                        Data("Id", (x.i + 1).ToString()), Data("Time UTC", x.t.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture)),
                        Data("Name", dev.Name), Data("Map Display Name", dev.DisplayName ?? ""), Data("Device Type", "inReach"), Data("IMEI", dev.Imei ?? ""),
                        Data("Latitude", F(x.p[0], "0.000000")), Data("Longitude", F(x.p[1], "0.000000")),
                        Data("Elevation", F(x.p[2], "0.00") + " m from MSL"), Data("Velocity", F(kmh, "0.0") + " km/h"), Data("Course", F(course, "0.00") + " ° True"),
                        Data("Valid GPS Fix", "True"), Data("In Emergency", "False"), Data("Text", text),
                        Data("Event", string.IsNullOrEmpty(text) ? "Tracking message received." : "Text message received.")),
                    new XElement(k + "Point", new XElement(k + "coordinates", $"{F(x.p[1])},{F(x.p[0])},{F(x.p[2], "0.#")}")));
            }).ToList();
            if (reports.Count > 1)
                marks.Add(new XElement(k + "Placemark", new XElement(k + "name", dev.Name),
                    new XElement(k + "LineString", new XElement(k + "coordinates", string.Join(" ", reports.Select(x => $"{F(x.p[1])},{F(x.p[0])},{F(x.p[2], "0.#")}"))))));
            return Reply.Xml(new XElement(k + "kml", new XElement(k + "Document", new XElement(k + "name", "KML Export " + dev.Name),
                new XElement(k + "Folder", new XElement(k + "name", dev.Name), marks))));
        }
    }
}
