// Stand-in for the online routing engines LanraVia calls (Google directions XML, Graphhopper,
// OSRM and Bing routes JSON). A route runs in straight lines from station to station; distance, time (from a
// speed per vehicle), heights (from the data's places) and turn instructions are computed from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using static OnlineServices.Geo;

namespace OnlineServices
{
    public static class Routing
    {
        /// <summary>km/h per Graphhopper vehicle.</summary>
        static readonly Dictionary<string, double> Vehicles = new Dictionary<string, double>
        {
            ["car"] = 60, ["small_truck"] = 50, ["truck"] = 45, ["scooter"] = 40, ["motorcycle.kurviger.de"] = 55,
            ["foot"] = 5, ["hike"] = 4, ["bike"] = 15, ["mtb"] = 12, ["racingbike"] = 22,
        };

        /// <summary>km/h per Google travel mode.</summary>
        static readonly Dictionary<string, double> Modes = new Dictionary<string, double> { ["driving"] = 60, ["walking"] = 5, ["bicycling"] = 15 };

        /// <summary>Turn from the heading in to the heading out: Graphhopper sign and Google maneuver.</summary>
        static (int sign, string maneuver, string text) Turn(double inBearing, double outBearing)
        {
            double a = ((outBearing - inBearing) % 360 + 540) % 360 - 180;
            string side = a < 0 ? "left" : "right";
            int s = a < 0 ? -1 : 1;
            double abs = Math.Abs(a);
            if (abs < 15) return (0, "straight", "Continue");
            if (abs < 45) return (s, "turn-slight-" + side, "Turn slight " + side);
            if (abs < 135) return (2 * s, "turn-" + side, "Turn " + side);
            return (3 * s, "turn-sharp-" + side, "Turn sharp " + side);
        }

        static string Duration(double seconds) => seconds < 3600 ? $"{Math.Round(seconds / 60)} mins" : $"{(int)(seconds / 3600)} hours {Math.Round(seconds % 3600 / 60)} mins";
        static string Dist(double m) => m < 1000 ? $"{Math.Round(m)} m" : $"{m / 1000:0.0} km".Replace(',', '.');

        /// <summary>Google polyline encoding (1e-5 degrees, zig-zag, 5-bit chunks + 63).</summary>
        public static string EncodePolyline(IEnumerable<double[]> points)
        {
            var sb = new StringBuilder();
            long plat = 0, plon = 0;
            foreach (var p in points)
            {
                long lat = (long)Math.Round(p[0] * 1e5), lon = (long)Math.Round(p[1] * 1e5);
                foreach (long delta in new[] { lat - plat, lon - plon })
                {
                    long v = delta < 0 ? ~(delta << 1) : delta << 1;
                    while (v >= 0x20) { sb.Append((char)((0x20 | (v & 0x1f)) + 63)); v >>= 5; }
                    sb.Append((char)(v + 63));
                }
                plat = lat; plon = lon;
            }
            return sb.ToString();
        }

        /// <summary>"lat,lon", else the first place whose text holds the words.</summary>
        static double[] Station(string s, Data d)
        {
            var ll = LatLon(s);
            if (ll != null) return ll;
            var p = d.Match(s ?? "").FirstOrDefault();
            return string.IsNullOrWhiteSpace(s) || p == null ? null : new[] { p.Lat, p.Lon };
        }

        /// <summary>/maps/api/directions/xml?origin=&amp;destination=[&amp;waypoints=a|b][&amp;mode=]: one leg per pair
        /// of stations, one step per leg, its line as an encoded polyline.</summary>
        public static Reply GoogleDirections(Req r, Data d)
        {
            XElement Status(string s) => new XElement("DirectionsResponse", new XElement("status", s));
            if (string.IsNullOrWhiteSpace(r["origin"]) || string.IsNullOrWhiteSpace(r["destination"]))
                return Reply.Xml(Status("INVALID_REQUEST"));
            var names = new List<string> { r["origin"] };
            // Google Directions reorders the waypoints when "optimize:true" leads the list and
            // reports the new order as waypoint_order. This stub only drops that token and keeps
            // the given order.
            if (!string.IsNullOrEmpty(r["waypoints"])) names.AddRange(r["waypoints"].Split('|').Where(w => !w.StartsWith("optimize:")));
            names.Add(r["destination"]);
            var stations = names.Select(n => Station(n, d)).ToList();
            if (stations.Any(s => s == null))
                return Reply.Xml(Status("NOT_FOUND"));
            string mode = r["mode"] ?? "driving";
            double mps = (Modes.TryGetValue(mode, out double kmh) ? kmh : 60) / 3.6;

            XElement Loc(string name, double[] p) => new XElement(name, new XElement("lat", F(p[0])), new XElement("lng", F(p[1])));
            XElement Value(string name, double v, string text) => new XElement(name, new XElement("value", (int)Math.Round(v)), new XElement("text", text));
            string Address(double[] p) => d.Nearest(p[0], p[1])?.Address ?? F(p[0]) + "," + F(p[1]);

            var legs = new List<XElement>();
            double prevBearing = double.NaN;
            for (int i = 0; i + 1 < stations.Count; i++)
            {
                double[] a = stations[i], b = stations[i + 1];
                double m = Distance(a[0], a[1], b[0], b[1]), s = m / mps, bearing = Bearing(a[0], a[1], b[0], b[1]);
                var turn = double.IsNaN(prevBearing) ? (0, null, null) : Turn(prevBearing, bearing);
                string html = (turn.Item3 == null || turn.Item3 == "Continue" ? "Head" : turn.Item3 + " and head")
                    + $" <b>{Compass(bearing)}</b> toward <b>{Address(b)}</b>";
                prevBearing = bearing;
                var step = new XElement("step",
                    new XElement("travel_mode", mode.ToUpperInvariant()), Loc("start_location", a), Loc("end_location", b),
                    new XElement("polyline", new XElement("points", EncodePolyline(Line(a, b)))),
                    Value("duration", s, Duration(s)), new XElement("html_instructions", html),
                    turn.Item2 != null && turn.Item2 != "straight" ? new XElement("maneuver", turn.Item2) : null,
                    Value("distance", m, Dist(m)));
                legs.Add(new XElement("leg", step, Value("duration", s, Duration(s)), Value("distance", m, Dist(m)),
                    Loc("start_location", a), Loc("end_location", b),
                    new XElement("start_address", Address(a)), new XElement("end_address", Address(b))));
            }
            return Reply.Xml(new XElement("DirectionsResponse", new XElement("status", "OK"),
                new XElement("route", new XElement("summary", "straight line"), legs, new XElement("copyrights", "OnlineServices stand-in"))));
        }

        /// <summary>/api/1/route?point=lat,lon&amp;point=..&amp;vehicle=[&amp;elevation=][&amp;locale=]
        /// [&amp;algorithm=round_trip&amp;round_trip.distance=m&amp;heading=]: the straight-line route with
        /// [lon,lat(,ele)] points and one instruction per corner.</summary>
        public static Reply Graphhopper(Req r, Data d)
        {
            Reply Error(string message, string details) => Reply.Json(new JObject
            {
                ["message"] = message,
                ["hints"] = new JArray(new JObject { ["message"] = message, ["details"] = details }),
            }, 400);

            var stations = r.All("point").Select(LatLon).ToList();
            if (stations.Any(s => s == null))
                return Error("Cannot parse point", "point must be lat,lon");
            string vehicle = r["vehicle"] ?? "car";
            if (!Vehicles.TryGetValue(vehicle, out double kmh))
                return Error("Vehicle not supported: " + vehicle, "java.lang.IllegalArgumentException");
            bool de = (r["locale"] ?? "en").StartsWith("de");

            // corners: the stations, or for a round trip a triangle of the wanted length
            var corners = stations.Select(s => (p: s, station: true)).ToList();
            if (r["algorithm"] == "round_trip" && stations.Count == 1)
            {
                double side = r.Num("round_trip.distance", 10000) / 3, h = r.Num("heading", 0);
                var p1 = Destination(stations[0][0], stations[0][1], h, side);
                var p2 = Destination(p1[0], p1[1], h + 120, side);
                corners = new List<(double[], bool)> { (stations[0], true), (p1, false), (p2, false), (stations[0], true) };
            }
            else if (stations.Count < 2)
                return Error("At least 2 points have to be specified, but was:" + stations.Count, "java.lang.IllegalArgumentException");

            // Graphhopper adds heights only when elevation=true is asked for. This stub adds them
            // unless elevation=false.
            bool ele = r["elevation"] != "false";
            var points = new List<double[]>();
            var instructions = new JArray();
            double mps = kmh / 3.6, total = 0, ascend = 0, descend = 0;
            int via = 0;
            for (int i = 0; i + 1 < corners.Count; i++)
            {
                double[] a = corners[i].p, b = corners[i + 1].p;
                var line = Line(a, b);
                int start = points.Count == 0 ? 0 : points.Count - 1;
                points.AddRange(points.Count == 0 ? line : line.Skip(1));
                double m = Distance(a[0], a[1], b[0], b[1]), bearing = Bearing(a[0], a[1], b[0], b[1]);
                total += m;
                var turn = (sign: 0, maneuver: "", text: "Continue");
                if (i > 0)
                {
                    double[] z = corners[i - 1].p;
                    turn = Turn(Bearing(z[0], z[1], a[0], a[1]), bearing);
                    if (corners[i].station)
                        instructions.Add(Instruction(5, (de ? "Wegpunkt " : "Waypoint ") + ++via, start, start, 0, 0, bearing));
                }
                string text = de ? (turn.sign == 0 ? "Geradeaus" : (turn.sign < 0 ? "Links" : "Rechts") + " abbiegen") : turn.text;
                instructions.Add(Instruction(turn.sign, text + (de ? " Richtung " : " heading ") + Compass(bearing, 8, de), start, points.Count - 1, m, m / mps, bearing));
            }
            instructions.Add(Instruction(4, de ? "Ziel erreicht" : "Arrive at destination", points.Count - 1, points.Count - 1, 0, 0, 0));
            var coords = points.Select(p =>
            {
                double h = Math.Round(d.Elevation(p[0], p[1]), 1);
                return ele ? new JArray(Math.Round(p[1], 6), Math.Round(p[0], 6), h) : new JArray(Math.Round(p[1], 6), Math.Round(p[0], 6));
            }).ToList();
            for (int i = 1; ele && i < coords.Count; i++)
            {
                double dh = (double)coords[i][2] - (double)coords[i - 1][2];
                if (dh > 0) ascend += dh; else descend -= dh;
            }
            // points_encoded is always false here, whatever the request asks. Graphhopper encodes
            // the points by default.
            return Reply.Json(new JObject
            {
                ["hints"] = new JObject { ["visited_nodes.sum"] = points.Count, ["visited_nodes.average"] = points.Count },
                ["info"] = new JObject { ["copyrights"] = new JArray("OnlineServices stand-in"), ["took"] = 0 },
                ["paths"] = new JArray(new JObject
                {
                    ["distance"] = Math.Round(total, 3), ["time"] = (long)(total / mps * 1000), ["weight"] = Math.Round(total / mps, 3),
                    ["ascend"] = Math.Round(ascend, 1), ["descend"] = Math.Round(descend, 1), ["transfers"] = 0,
                    ["bbox"] = new JArray(points.Min(p => p[1]), points.Min(p => p[0]), points.Max(p => p[1]), points.Max(p => p[0])),
                    ["points_encoded"] = false,
                    ["points"] = new JObject { ["type"] = "LineString", ["coordinates"] = new JArray(coords) },
                    ["instructions"] = instructions,
                    ["snapped_waypoints"] = new JObject { ["type"] = "LineString", ["coordinates"] = new JArray(corners.Where(c => c.station).Select(c => new JArray(c.p[1], c.p[0]))) },
                    ["legs"] = new JArray(),
                    ["details"] = new JObject(),
                }),
            });
        }

        class Leg
        {
            public double[] A, B;
            public List<double[]> Line;
            public double Meters, Seconds, Bearing;
            /// <summary>Graphhopper sign of the turn onto this leg (0 for the first).</summary>
            public int Sign;
            public string Side => Sign < 0 ? "left" : "right";
        }

        static List<Leg> Legs(List<double[]> stations, double mps)
        {
            var legs = new List<Leg>();
            for (int i = 0; i + 1 < stations.Count; i++)
            {
                double[] a = stations[i], b = stations[i + 1];
                double m = Distance(a[0], a[1], b[0], b[1]);
                var leg = new Leg { A = a, B = b, Line = Line(a, b), Meters = m, Seconds = m / mps, Bearing = Bearing(a[0], a[1], b[0], b[1]) };
                if (i > 0) leg.Sign = Turn(legs[i - 1].Bearing, leg.Bearing).sign;
                legs.Add(leg);
            }
            return legs;
        }

        /// <summary>/route/v1/{driving|foot|bike}/{lon,lat;lon,lat;..}?overview=full&amp;geometries=polyline&amp;steps=true
        /// (OSRM): one leg per pair of stations, each a depart step and an arrive step.</summary>
        public static Reply Osrm(Req r, Data d, string rest)
        {
            // The overview, geometries and steps parameters are ignored, so every reply has full
            // polyline geometry and steps. By default OSRM gives a simplified overview and no
            // steps.
            var parts = rest.Split('/');
            var modes = new Dictionary<string, double> { ["driving"] = 60, ["car"] = 60, ["foot"] = 5, ["walking"] = 5, ["bike"] = 15, ["cycling"] = 15 };
            if (parts.Length != 2 || !modes.TryGetValue(parts[0], out double kmh))
                return Reply.Json(new JObject { ["code"] = "InvalidUrl", ["message"] = "URL string malformed: /route/v1/{profile}/{coordinates}" }, 400);
            var stations = parts[1].Split(';').Select(c => c.Split(',')).Select(a => a.Length == 2 && TryNum(a[0], out double lo) && TryNum(a[1], out double la)
                && Math.Abs(la) <= 90 && Math.Abs(lo) <= 180 ? new[] { la, lo } : null).ToList();
            if (stations.Count < 2 || stations.Any(s => s == null))
                return Reply.Json(new JObject { ["code"] = "InvalidQuery", ["message"] = "Query string malformed: at least two lon,lat coordinates" }, 400);
            var legs = Legs(stations, kmh / 3.6);
            JObject Step(string type, string modifier, double[] at, double meters, double seconds, List<double[]> line) => new JObject
            {
                ["maneuver"] = new JObject { ["type"] = type, ["modifier"] = modifier, ["location"] = new JArray(at[1], at[0]) },
                ["name"] = d.Nearest(at[0], at[1])?.Road ?? "", ["distance"] = Math.Round(meters, 1), ["duration"] = Math.Round(seconds, 1),
                ["geometry"] = EncodePolyline(line), ["mode"] = parts[0],
            };
            // The first leg's depart step gets a compass name such as "north" as its modifier
            // instead. That is not one of OSRM's modifier values (uturn, straight, left, right,
            // and slight or sharp left or right).
            string Modifier(Leg l) => l.Sign == 0 ? "straight" : (Math.Abs(l.Sign) == 1 ? "slight " : Math.Abs(l.Sign) == 3 ? "sharp " : "") + l.Side;
            var all = legs.SelectMany((l, i) => i == 0 ? l.Line : l.Line.Skip(1)).ToList();
            return Reply.Json(new JObject
            {
                ["code"] = "Ok",
                ["routes"] = new JArray(new JObject
                {
                    ["geometry"] = EncodePolyline(all), ["distance"] = Math.Round(legs.Sum(l => l.Meters), 1), ["duration"] = Math.Round(legs.Sum(l => l.Seconds), 1),
                    ["legs"] = new JArray(legs.Select((l, i) => new JObject
                    {
                        ["distance"] = Math.Round(l.Meters, 1), ["duration"] = Math.Round(l.Seconds, 1), ["summary"] = "",
                        ["steps"] = new JArray(Step("depart", i == 0 ? Compass(l.Bearing) : Modifier(l), l.A, l.Meters, l.Seconds, l.Line),
                                               Step("arrive", null, l.B, 0, 0, new List<double[]> { l.B, l.B })),
                    })),
                }),
                ["waypoints"] = new JArray(stations.Select(s => new JObject { ["location"] = new JArray(s[1], s[0]), ["name"] = d.Nearest(s[0], s[1])?.Road ?? "" })),
            });
        }

        /// <summary>/REST/v1/Routes/{Driving|Walking}?wp.0=lat,lon&amp;wp.1=..[&amp;distanceUnit=km|mi] (Bing):
        /// the route path as [lat,lon] points and one itinerary item per station.</summary>
        public static Reply BingRoutes(Req r, Data d, string mode)
        {
            var wps = Enumerable.Range(0, 26).Select(i => r["wp." + i]).TakeWhile(w => w != null).Select(LatLon).ToList();
            Reply Error(string text) => Reply.Json(new JObject { ["statusCode"] = 400, ["statusDescription"] = "Bad Request", ["errorDetails"] = new JArray(text), ["resourceSets"] = new JArray() }, 400);
            double kmh = mode.Equals("Walking", StringComparison.OrdinalIgnoreCase) ? 5 : mode.Equals("Driving", StringComparison.OrdinalIgnoreCase) ? 60 : 0;
            if (kmh == 0) return Error("The travel mode is not supported: " + mode);
            if (wps.Count < 2 || wps.Any(w => w == null)) return Error("At least two waypoints wp.0, wp.1 (lat,lon) are required.");
            double unit = r["distanceUnit"] == "mi" ? 1609.344 : 1000;
            var legs = Legs(wps, kmh / 3.6);
            JObject Item(string type, string text, double[] at, double meters, double seconds) => new JObject
            {
                ["maneuverType"] = type, ["instruction"] = new JObject { ["maneuverType"] = type, ["text"] = text },
                ["maneuverPoint"] = new JObject { ["type"] = "Point", ["coordinates"] = new JArray(at[0], at[1]) },
                ["travelDistance"] = Math.Round(meters / unit, 3), ["travelDuration"] = Math.Round(seconds),
            };
            string Type(Leg l) => l.Sign == 0 ? "KeepStraight" : (Math.Abs(l.Sign) == 1 ? "Bear" : Math.Abs(l.Sign) == 3 ? "TurnSharp" : "Turn") + (l.Sign < 0 ? "Left" : "Right");
            // The routePath is always sent here. Bing includes it only when routeAttributes asks
            // for it.
            var all = legs.SelectMany((l, i) => i == 0 ? l.Line : l.Line.Skip(1)).ToList();
            return Reply.Json(new JObject
            {
                ["statusCode"] = 200, ["statusDescription"] = "OK", ["copyright"] = "OnlineServices stand-in",
                ["resourceSets"] = new JArray(new JObject
                {
                    ["estimatedTotal"] = 1,
                    ["resources"] = new JArray(new JObject
                    {
                        ["__type"] = "Route", ["distanceUnit"] = unit == 1000 ? "Kilometer" : "Mile", ["durationUnit"] = "Second",
                        ["travelDistance"] = Math.Round(legs.Sum(l => l.Meters) / unit, 3), ["travelDuration"] = Math.Round(legs.Sum(l => l.Seconds)),
                        ["routePath"] = new JObject { ["line"] = new JObject { ["type"] = "LineString", ["coordinates"] = new JArray(all.Select(p => new JArray(p[0], p[1]))) } },
                        ["routeLegs"] = new JArray(legs.Select((l, i) =>
                        {
                            var items = new JArray(Item(i == 0 ? "DepartStart" : Type(l), (i == 0 ? "Depart" : Type(l)) + " heading " + Compass(l.Bearing), l.A, l.Meters, l.Seconds));
                            if (i == legs.Count - 1) items.Add(Item("ArriveFinish", "Arrive at the destination", l.B, 0, 0));
                            return new JObject { ["travelDistance"] = Math.Round(l.Meters / unit, 3), ["travelDuration"] = Math.Round(l.Seconds), ["itineraryItems"] = items };
                        })),
                    }),
                }),
            });
        }

        static JObject Instruction(int sign, string text, int from, int to, double meters, double seconds, double heading) => new JObject
        {
            ["distance"] = Math.Round(meters, 3), ["heading"] = Math.Round(heading, 2), ["sign"] = sign,
            ["interval"] = new JArray(from, to), ["text"] = text, ["time"] = (long)(seconds * 1000), ["street_name"] = "",
        };
    }
}
