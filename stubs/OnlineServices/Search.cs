// Stand-in for the search and geocoding portals LanraVia calls: Google geocoding and nearby
// places, Nominatim search and reverse, the Overpass interpreter, the Wikidata SPARQL endpoint,
// GeoNames search and the TOURENFAHRER POI database.
// Every answer is the data file's places filtered by the request's text, area and tags.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using static OnlineServices.Geo;

namespace OnlineServices
{
    public static class Search
    {
        /// <summary>Google's types for a place, from its OSM tags.</summary>
        static string[] GoogleTypes(Place p)
        {
            var t = p.MainTag;
            string main =
                t.Key == "place" ? "locality" :
                t.Key == "tourism" && new[] { "hotel", "guest_house", "hostel", "motel", "chalet" }.Contains(t.Value) ? "lodging" :
                t.Key == "tourism" && new[] { "camp_site", "caravan_site" }.Contains(t.Value) ? "campground" :
                t.Key == "amenity" && t.Value == "fuel" ? "gas_station" :
                t.Value ?? "establishment";
            return t.Key == "place" ? new[] { main, "political" } : new[] { main, "point_of_interest", "establishment" };
        }

        static JObject GooglePlace(Place p, bool nearby, string baseUrl)
        {
            var types = GoogleTypes(p);
            var o = new JObject
            {
                ["name"] = p.Name,
                ["place_id"] = "stand-in-" + p.Id,
                ["types"] = new JArray(types),
                ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = p.Lat, ["lng"] = p.Lon }, ["location_type"] = p.IsPoi ? "ROOFTOP" : "APPROXIMATE" },
            };
            if (nearby)
            {
                o["vicinity"] = string.Join(", ", new[] { (p.Road + " " + p.HouseNumber).Trim(), p.City }.Where(s => !string.IsNullOrWhiteSpace(s)));
                o["icon"] = baseUrl + "/icons/" + types[0] + ".png";
                if (p.Rating > 0) o["rating"] = p.Rating;
            }
            else
            {
                o["formatted_address"] = p.Address;
                o["address_components"] = new JArray(new[]
                {
                    new[] { p.HouseNumber, "street_number" }, new[] { p.Road, "route" }, new[] { p.City, "locality" },
                    new[] { p.State, "administrative_area_level_1" }, new[] { p.Country, "country" }, new[] { p.Postcode, "postal_code" },
                }.Where(c => !string.IsNullOrEmpty(c[0])).Select(c => new JObject
                {
                    ["long_name"] = c[0], ["short_name"] = c[1] == "country" ? p.CountryCode?.ToUpper() : c[0], ["types"] = new JArray(c[1]),
                }));
            }
            return o;
        }

        static Reply GoogleResults(List<Place> found, Func<Place, JObject> toJson, string error = null) =>
            Reply.Json(error != null
                ? new JObject { ["status"] = "INVALID_REQUEST", ["error_message"] = error, ["results"] = new JArray() }
                : new JObject { ["status"] = found.Count == 0 ? "ZERO_RESULTS" : "OK", ["results"] = new JArray(found.Select(toJson)) });

        /// <summary>/maps/api/geocode/json?address=..[&amp;bounds=s|w|n|e]: places whose text holds
        /// every word; places inside the bounds come first.</summary>
        public static Reply GoogleGeocode(Req r, Data d)
        {
            string address = r["address"];
            if (string.IsNullOrWhiteSpace(address))
                return GoogleResults(null, null, "address is empty");
            // Google sends bounds as "lat,lng|lat,lng". This stub splits on '|' alone and wants
            // the four numbers s|w|n|e, so a value in Google's form gives two parts, and then no
            // place is ranked first for being inside.
            var b = (r["bounds"] ?? "").Split('|').Select(s => TryNum(s, out double v) ? v : double.NaN).ToArray();
            Func<Place, bool> inside = p => b.Length == 4 && p.Lat >= b[0] && p.Lat <= b[2] && p.Lon >= b[1] && p.Lon <= b[3];
            var found = d.Match(address).OrderByDescending(inside).ThenBy(p => p.IsPoi).ThenBy(p => p.Name).ToList();
            return GoogleResults(found, p => GooglePlace(p, false, r.BaseUrl));
        }

        /// <summary>/maps/api/place/nearbysearch/json?location=lat,lon&amp;radius=m[&amp;type=][&amp;keyword=]:
        /// places within the radius, of that type, holding the keyword, nearest first (20 at most).</summary>
        public static Reply GooglePlaces(Req r, Data d)
        {
            var c = LatLon(r["location"]);
            double radius = r.Num("radius", 0);
            if (c == null || radius <= 0)
                return GoogleResults(null, null, "location and radius are required");
            string type = r["type"], keyword = r["keyword"];
            // Google ranks nearby results by prominence unless rankby=distance is given, caps the
            // radius at 50000 m and pages longer lists with next_page_token. This stub always
            // sorts by distance, takes any radius, and stops at 20 with no token.
            var found = d.Places
                .Where(p => Distance(c[0], c[1], p.Lat, p.Lon) <= radius)
                .Where(p => string.IsNullOrEmpty(type) || GoogleTypes(p).Contains(type))
                .Where(p => string.IsNullOrEmpty(keyword) || Words(keyword).All(w => p.SearchText.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(p => Distance(c[0], c[1], p.Lat, p.Lon)).Take(20).ToList();
            return GoogleResults(found, p => GooglePlace(p, true, r.BaseUrl));
        }

        static IEnumerable<KeyValuePair<string, string>> AddressParts(Place p, bool withRoad)
        {
            var list = new List<KeyValuePair<string, string>>();
            void Add(string k, string v) { if (!string.IsNullOrEmpty(v)) list.Add(new KeyValuePair<string, string>(k, v)); }
            if (p.IsPoi) Add(p.MainTag.Key ?? "poi", p.Name);
            if (withRoad) { Add("house_number", p.HouseNumber); Add("road", p.Road); }
            Add(p.Kind == "village" ? "village" : p.Kind == "town" ? "town" : "city", p.City);
            Add("state", p.State);
            Add("postcode", p.Postcode);
            Add("country", p.Country);
            Add("country_code", p.CountryCode);
            return list;
        }

        static string[] BoundingBox(Place p)
        {
            double half = p.IsPoi ? 0.0005 : 0.05;
            return new[] { F(p.Lat - half), F(p.Lat + half), F(p.Lon - half), F(p.Lon + half) };
        }

        /// <summary>/search?q=..&amp;format=xml|json|jsonv2[&amp;limit=][&amp;viewbox=lon1,lat1,lon2,lat2&amp;bounded=1]
        /// [&amp;addressdetails=1]: places holding every word of q, those in the viewbox first.</summary>
        public static Reply NominatimSearch(Req r, Data d)
        {
            string q = r["q"] ?? string.Join(" ", new[] { r["street"], r["city"], r["postalcode"], r["country"] }.Where(s => s != null));
            int limit = (int)r.Num("limit", 10);
            bool details = r["addressdetails"] == "1";
            var vb = (r["viewbox"] ?? "").Split(',').Select(s => TryNum(s, out double v) ? v : double.NaN).ToArray();
            Func<Place, bool> inView = p => vb.Length == 4 &&
                p.Lon >= Math.Min(vb[0], vb[2]) && p.Lon <= Math.Max(vb[0], vb[2]) && p.Lat >= Math.Min(vb[1], vb[3]) && p.Lat <= Math.Max(vb[1], vb[3]);
            var found = d.Match(q).Where(p => r["bounded"] != "1" || inView(p))
                .OrderByDescending(inView).ThenBy(p => p.IsPoi).ThenBy(p => p.Name).Take(limit).ToList();
            if (string.IsNullOrWhiteSpace(q)) found.Clear();
            if ((r["format"] ?? "xml").StartsWith("json"))
                return Reply.Json(new JArray(found.Select(p =>
                {
                    // In this stub osm_type is always "node" and place_id equals osm_id. Nominatim
                    // also returns ways and relations, and its place_id is its own number, not the
                    // OSM id.
                    var o = new JObject
                    {
                        ["place_id"] = p.Id, ["osm_type"] = "node", ["osm_id"] = p.Id, ["lat"] = F(p.Lat), ["lon"] = F(p.Lon),
                        ["display_name"] = p.DisplayName(), ["class"] = p.MainTag.Key, ["type"] = p.MainTag.Value,
                        ["importance"] = p.IsPoi ? 0.3 : 0.6, ["boundingbox"] = new JArray(BoundingBox(p)),
                    };
                    if (details) o["address"] = new JObject(AddressParts(p, true).Select(a => new JProperty(a.Key, a.Value)));
                    return o;
                })));
            return Reply.Xml(new XElement("searchresults", new XAttribute("querystring", q), found.Select(p =>
                new XElement("place", new XAttribute("place_id", p.Id), new XAttribute("osm_type", "node"), new XAttribute("osm_id", p.Id),
                    new XAttribute("boundingbox", string.Join(",", BoundingBox(p))), new XAttribute("lat", F(p.Lat)), new XAttribute("lon", F(p.Lon)),
                    new XAttribute("display_name", p.DisplayName()), new XAttribute("class", p.MainTag.Key ?? ""), new XAttribute("type", p.MainTag.Value ?? ""),
                    details ? AddressParts(p, true).Select(a => new XElement(a.Key, a.Value)) : null))));
        }

        /// <summary>/reverse?lat=&amp;lon=&amp;format=xml|json[&amp;zoom=]: the address of the nearest place
        /// (below zoom 16 only towns count and the road is left out); nothing within 50 km is an error.</summary>
        public static Reply NominatimReverse(Req r, Data d)
        {
            double lat = r.Num("lat", double.NaN), lon = r.Num("lon", double.NaN), zoom = r.Num("zoom", 18);
            bool json = (r["format"] ?? "xml").StartsWith("json");
            var p = double.IsNaN(lat) || double.IsNaN(lon) ? null : d.Nearest(lat, lon, x => zoom >= 16 || !x.IsPoi);
            if (p == null || Distance(lat, lon, p.Lat, p.Lon) > 50000)
                return json ? Reply.Json(new JObject { ["error"] = "Unable to geocode" })
                            : Reply.Xml(new XElement("reversegeocode", new XElement("error", "Unable to geocode")));
            bool road = zoom >= 16;
            var parts = AddressParts(p, road).ToList();
            if (json)
                return Reply.Json(new JObject
                {
                    ["place_id"] = p.Id, ["osm_type"] = "node", ["osm_id"] = p.Id, ["lat"] = F(p.Lat), ["lon"] = F(p.Lon),
                    ["display_name"] = p.DisplayName(road), ["address"] = new JObject(parts.Select(a => new JProperty(a.Key, a.Value))),
                    ["boundingbox"] = new JArray(BoundingBox(p)),
                });
            return Reply.Xml(new XElement("reversegeocode", new XAttribute("querystring", $"lat={F(lat)}&lon={F(lon)}"),
                new XElement("result", new XAttribute("place_id", p.Id), new XAttribute("osm_type", "node"), new XAttribute("osm_id", p.Id),
                    new XAttribute("ref", p.Name), new XAttribute("lat", F(p.Lat)), new XAttribute("lon", F(p.Lon)), p.DisplayName(road)),
                new XElement("addressparts", parts.Select(a => new XElement(a.Key, a.Value)))));
        }

        class OsmElement
        {
            public string Type;
            public long Id;
            public double Lat, Lon;
            public List<double[]> Geometry;
            public IEnumerable<KeyValuePair<string, string>> Tags;
        }

        /// <summary>/interpreter?data=.. (also /api/ and /cgi/; GET or POST): runs the statements
        /// node|way|relation|nwr with [k], [!k], [k=v], [k!=v], [k~regex] filters and an (around:r,lat,lon)
        /// or (s,w,n,e) area, and is_in(lat,lon); their union is written with out [center|geom] [limit],
        /// as XML or [out:json].</summary>
        public static Reply Overpass(Req r, Data d)
        {
            string ql = r["data"];
            if (string.IsNullOrWhiteSpace(ql))
                return Reply.Text(400, "Error: no query in parameter 'data'");
            var result = new List<OsmElement>();
            var stmt = new Regex(@"\b(node|way|relation|rel|nwr)((?:\s*(?:\[[^\]]*\]|\([^)]*\)))*)");
            foreach (Match m in stmt.Matches(ql))
            {
                string type = m.Groups[1].Value;
                var filters = Regex.Matches(m.Groups[2].Value, @"\[([^\]]*)\]|\(([^)]*)\)").Cast<Match>().ToList();
                if (filters.Count == 0) continue;
                var candidates = new List<OsmElement>();
                // Only nodes and ways are built as candidates, so relation, rel and the relation
                // part of nwr match nothing in this stub. Overpass returns relations for them.
                if (type == "node" || type == "nwr")
                    candidates.AddRange(d.Places.Select(p => new OsmElement { Type = "node", Id = p.Id, Lat = p.Lat, Lon = p.Lon, Tags = p.AllTags }));
                if (type == "way" || type == "nwr")
                    candidates.AddRange(d.Roads.Select(w => new OsmElement
                    {
                        Type = "way", Id = w.Id, Geometry = w.Points, Tags = w.AllTags,
                        Lat = w.Points.Average(x => x[0]), Lon = w.Points.Average(x => x[1]),
                    }));
                foreach (var e in candidates.Where(e => filters.All(f => OverpassFilter(f, e))))
                    if (!result.Any(x => x.Type == e.Type && x.Id == e.Id)) result.Add(e);
            }
            foreach (Match m in Regex.Matches(ql, @"is_in\(\s*([-\d.]+)\s*,\s*([-\d.]+)\s*\)"))
            {
                var p = d.Nearest(double.Parse(m.Groups[1].Value, US), double.Parse(m.Groups[2].Value, US), x => !x.IsPoi);
                if (p == null) continue;
                var levels = new[] { new { n = p.City, l = 8 }, new { n = p.State, l = 4 }, new { n = p.Country, l = 2 } };
                result.AddRange(levels.Where(a => !string.IsNullOrEmpty(a.n)).Select(a => new OsmElement
                {
                    Type = "area", Id = 3600000000 + p.Id * 10 + a.l,
                    Tags = new Dictionary<string, string> { ["name"] = a.n, ["admin_level"] = a.l.ToString(), ["boundary"] = "administrative" },
                }));
            }
            var outm = Regex.Match(ql, @"(?<![\[:])\bout\b(?!:)([^;]*)");
            string mods = outm.Success ? outm.Groups[1].Value : "";
            var lim = Regex.Match(mods, @"\d+");
            if (lim.Success) result = result.Take(int.Parse(lim.Value)).ToList();
            bool center = mods.Contains("center"), geom = mods.Contains("geom");

            if (ql.Contains("[out:json]"))
                return Reply.Json(new JObject
                {
                    ["version"] = 0.6, ["generator"] = "OnlineServices stand-in",
                    ["elements"] = new JArray(result.Select(e =>
                    {
                        var o = new JObject { ["type"] = e.Type, ["id"] = e.Id };
                        if (e.Type == "node") { o["lat"] = e.Lat; o["lon"] = e.Lon; }
                        if (e.Type == "way" && center) o["center"] = new JObject { ["lat"] = e.Lat, ["lon"] = e.Lon };
                        if (e.Type == "way" && geom) o["geometry"] = new JArray(e.Geometry.Select(g => new JObject { ["lat"] = g[0], ["lon"] = g[1] }));
                        o["tags"] = new JObject(e.Tags.Select(t => new JProperty(t.Key, t.Value)));
                        return o;
                    })),
                });
            return Reply.Xml(new XElement("osm", new XAttribute("version", "0.6"), new XAttribute("generator", "OnlineServices stand-in"),
                result.Select(e => new XElement(e.Type, new XAttribute("id", e.Id),
                    e.Type == "node" ? new[] { new XAttribute("lat", F(e.Lat)), new XAttribute("lon", F(e.Lon)) } : null,
                    e.Type == "way" && center ? new XElement("center", new XAttribute("lat", F(e.Lat)), new XAttribute("lon", F(e.Lon))) : null,
                    e.Type == "way" && geom ? e.Geometry.Select(g => new XElement("nd", new XAttribute("lat", F(g[0])), new XAttribute("lon", F(g[1])))) : null,
                    e.Tags.Select(t => new XElement("tag", new XAttribute("k", t.Key), new XAttribute("v", t.Value)))))));
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && (s[0] == '\'' || s[0] == '"') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s;
        }

        static bool OverpassFilter(Match f, OsmElement e)
        {
            if (f.Groups[2].Success)
            {
                string area = f.Groups[2].Value.Trim();
                var nums = area.Substring(area.IndexOf(':') + 1).Split(',').Select(s => TryNum(s, out double v) ? v : double.NaN).ToArray();
                if (area.StartsWith("around:") && nums.Length == 3)
                    return e.Geometry == null ? Distance(nums[1], nums[2], e.Lat, e.Lon) <= nums[0] : DistanceToLine(nums[1], nums[2], e.Geometry) <= nums[0];
                if (nums.Length == 4)
                {
                    var pts = e.Geometry ?? new List<double[]> { new[] { e.Lat, e.Lon } };
                    return pts.Any(p => p[0] >= nums[0] && p[0] <= nums[2] && p[1] >= nums[1] && p[1] <= nums[3]);
                }
                return true;
            }
            string c = f.Groups[1].Value;
            var tags = e.Tags.ToDictionary(t => t.Key, t => t.Value);
            var m = Regex.Match(c, @"^\s*(!?)\s*(""[^""]*""|'[^']*'|[^!=~\s]+)\s*(?:(!=|=|!~|~)\s*(.*?))?\s*$");
            if (!m.Success) return false;
            string key = Unquote(m.Groups[2].Value), op = m.Groups[3].Value, val = m.Groups[4].Success ? m.Groups[4].Value : "";
            bool caseless = Regex.IsMatch(val, @",\s*i$");
            if (caseless) val = Regex.Replace(val, @",\s*i$", "");
            val = Unquote(val);
            if (m.Groups[1].Value == "!") return !tags.ContainsKey(key);
            if (op == "") return tags.ContainsKey(key);
            tags.TryGetValue(key, out string have);
            switch (op)
            {
                case "=": return have == val;
                case "!=": return have != val;
                case "~": return have != null && Regex.IsMatch(have, val, caseless ? RegexOptions.IgnoreCase : RegexOptions.None);
                default: return have == null || !Regex.IsMatch(have, val, caseless ? RegexOptions.IgnoreCase : RegexOptions.None);
            }
        }

        /// <summary>/sparql?format=json&amp;query=..: the SELECT LanraVia sends; reads the box corners
        /// (cornerWest/cornerEast Point(lon lat)), FILTER CONTAINS(lcase(?placeLabel), '..') and LIMIT,
        /// and answers the places that have a Wikidata item in that box.</summary>
        public static Reply Wikidata(Req r, Data d)
        {
            string q = r["query"] ?? "";
            var west = Regex.Match(q, @"cornerWest\s+'Point\(\s*([-\d.]+)\s+([-\d.]+)\s*\)'");
            var east = Regex.Match(q, @"cornerEast\s+'Point\(\s*([-\d.]+)\s+([-\d.]+)\s*\)'");
            if (!west.Success || !east.Success)
                return Reply.Text(400, "MalformedQueryException: the stand-in answers the wikibase:box query only");
            double w = double.Parse(west.Groups[1].Value, US), s = double.Parse(west.Groups[2].Value, US);
            double e = double.Parse(east.Groups[1].Value, US), n = double.Parse(east.Groups[2].Value, US);
            var contains = Regex.Match(q, @"CONTAINS\(lcase\(\?placeLabel\),\s*'((?:\\.|[^'])*)'\)");
            string phrase = contains.Success ? Regex.Replace(contains.Groups[1].Value, @"\\(.)", "$1") : null;
            var limit = Regex.Match(q, @"LIMIT\s+(\d+)");
            var rows = d.Places.Where(p => p.Wikidata != null && p.Lat >= s && p.Lat <= n && p.Lon >= w && p.Lon <= e)
                .Where(p => phrase == null || p.Name.ToLowerInvariant().Contains(phrase))
                .Take(limit.Success ? int.Parse(limit.Groups[1].Value) : int.MaxValue);
            var vars = new[] { "place", "placeLabel", "placeDescription", "location", "article" };
            return Reply.Json(new JObject
            {
                ["head"] = new JObject { ["vars"] = new JArray(vars) },
                ["results"] = new JObject
                {
                    ["bindings"] = new JArray(rows.Select(p => new JObject
                    {
                        ["place"] = new JObject { ["type"] = "uri", ["value"] = "http://www.wikidata.org/entity/" + p.Wikidata },
                        ["placeLabel"] = new JObject { ["xml:lang"] = p.ArticleLang ?? "en", ["type"] = "literal", ["value"] = p.Name },
                        ["placeDescription"] = new JObject { ["xml:lang"] = "en", ["type"] = "literal", ["value"] = p.Description ?? "" },
                        ["location"] = new JObject { ["datatype"] = "http://www.opengis.net/ont/geosparql#wktLiteral", ["type"] = "literal", ["value"] = $"Point({F(p.Lon)} {F(p.Lat)})" },
                        ["article"] = new JObject { ["type"] = "uri", ["value"] = $"https://{p.ArticleLang ?? "en"}.wikipedia.org/wiki/" + Uri.EscapeDataString(p.Name.Replace(' ', '_')) },
                    })),
                },
            });
        }

        /// <summary>GeoNames /searchJSON?name_startsWith=..&amp;lat=..&amp;lng=..&amp;radius=km&amp;maxRows=n&amp;username=..:
        /// places whose name starts with the text within the radius, nearest first; no username is refused.</summary>
        public static Reply GeoNamesSearch(Req r, Data d)
        {
            if (string.IsNullOrEmpty(r["username"]))
                return Reply.Json(new JObject { ["status"] = new JObject { ["message"] = "user account not enabled to use the free webservice.", ["value"] = 10 } });
            string start = r["name_startsWith"] ?? "";
            double lat = r.Num("lat", 0), lon = r.Num("lng", 0), km = r.Num("radius", 0);
            var found = d.Places
                .Where(p => p.Name.StartsWith(start, StringComparison.OrdinalIgnoreCase))
                .Where(p => km <= 0 || Distance(lat, lon, p.Lat, p.Lon) <= km * 1000)
                .OrderBy(p => Distance(lat, lon, p.Lat, p.Lon)).Take((int)r.Num("maxRows", 100)).ToList();
            // Here totalResultsCount is the number of rows left after maxRows. GeoNames reports
            // the full number of matches.
            return Reply.Json(new JObject
            {
                ["totalResultsCount"] = found.Count,
                ["geonames"] = new JArray(found.Select(p => new JObject
                {
                    ["geonameId"] = p.Id, ["name"] = p.Name, ["lat"] = F(p.Lat), ["lng"] = F(p.Lon), ["countryName"] = p.Country,
                    ["fcodeName"] = p.IsPoi ? (p.MainTag.Value ?? "spot").Replace('_', ' ') : p.Kind == "city" ? "seat of a second-order administrative division" : "populated place",
                })),
            });
        }

        /// <summary>The TOURENFAHRER POI categories as OSM tag values.</summary>
        static readonly Dictionary<string, string[]> TourenfahrerCategories = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Hotel", new[] { "hotel", "guest_house", "hostel", "motel", "chalet" } }, { "Restaurant", new[] { "restaurant", "cafe", "fast_food", "pub" } },
            { "Tankstelle", new[] { "fuel" } }, { "Werkstatt", new[] { "motorcycle", "car_repair" } }, { "Biker-Treff", new[] { "biker" } },
            { "Sehenswuerdigkeit", new[] { "attraction", "viewpoint", "place_of_worship", "peak", "castle" } },
        };

        /// <summary>TOURENFAHRER /api/pois?lat=..&amp;lon=..&amp;radius=m&amp;category=..&amp;q=..&amp;limit=n: POIs of the
        /// category within the radius holding the text, nearest first.</summary>
        public static Reply TourenfahrerPois(Req r, Data d)
        {
            double lat = r.Num("lat", 0), lon = r.Num("lon", 0), radius = r.Num("radius", 0);
            string cat = r["category"], q = r["q"];
            TourenfahrerCategories.TryGetValue(cat ?? "", out string[] values);
            var found = d.Match(q).Where(p => p.IsPoi)
                .Where(p => radius <= 0 || Distance(lat, lon, p.Lat, p.Lon) <= radius)
                .Where(p => string.IsNullOrEmpty(cat) || (values != null && p.Tags.Values.Any(values.Contains)))
                .OrderBy(p => Distance(lat, lon, p.Lat, p.Lon)).Take((int)r.Num("limit", 100));
            return Reply.Json(new JArray(found.Select(p => new JObject
            {
                ["id"] = p.Id, ["name"] = p.Name, ["lat"] = p.Lat, ["lon"] = p.Lon, ["description"] = (p.Description ?? p.FormattedAddress),
            })));
        }
    }
}
