// Stand-in for the old OsmSharp MapCSS styling and OSM streams (OsmSharp.UI.Map.Styles.MapCSS, .Styles.Streams,
// OsmSharp.Osm.PBF.Streams, OsmSharp.Osm.Streams.Filters) that 007 CyterixViewer calls for a .pbf with a
// default.mapcss: reading the OSM data is handed on to OsmSharp 7; a small MapCSS reader (selectors node, way,
// line, area, canvas, *; tag tests [k], [!k], [k=v], [k!=v]; zoom |zN-M; colors, widths, fills, casings,
// dashes, z-index, texts and icons) turns the elements into Scene2D styles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.UI.Renderer.Scene;

namespace OsmSharp.Osm.PBF.Streams
{
    public class PBFOsmStreamSource : OsmSharp.Streams.PBFOsmStreamSource
    {
        public PBFOsmStreamSource(Stream stream) : base(stream) { }
    }
}

namespace OsmSharp.Osm.Streams.Filters
{
    public class OsmStreamFilterProgress : OsmSharp.Streams.Filters.OsmStreamFilterProgress
    {
    }
}

namespace OsmSharp.UI.Map.Styles
{
}

namespace OsmSharp.UI.Map.Styles.MapCSS
{
    /// <summary>
    /// Images for icon-image, by file name.
    /// </summary>
    public class MapCSSDictionaryImageSource
    {
        readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public void Add(string name, byte[] image) => _images[name] = image;

        public bool TryGet(string name, out byte[] image) => _images.TryGetValue(name ?? "", out image);
    }

    public class MapCSSRule
    {
        public List<MapCSSSelector> Selectors { get; } = new List<MapCSSSelector>();
        public Dictionary<string, string> Declarations { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public class MapCSSSelector
    {
        public string Type { get; set; }
        public float MinZoom { get; set; } = float.MinValue;
        public float MaxZoom { get; set; } = float.MaxValue;
        /// <summary>key, operator ("", "!", "=", "!="), value</summary>
        public List<Tuple<string, string, string>> Conditions { get; } = new List<Tuple<string, string, string>>();

        public bool Matches(string type, IDictionary<string, string> tags)
        {
            if (Type != "*" && Type != type && !(Type == "way" && (type == "line" || type == "area")))
                return false;
            foreach (var c in Conditions)
            {
                string v;
                bool has = tags.TryGetValue(c.Item1, out v);
                switch (c.Item2)
                {
                    case "": if (!has || v == "no") return false; break;
                    case "!": if (has && v != "no") return false; break;
                    case "=": if (!has || v != c.Item3) return false; break;
                    case "!=": if (has && v == c.Item3) return false; break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads a MapCSS style sheet and tells which rules apply to an element.
    /// </summary>
    public class MapCSSInterpreter
    {
        static readonly Regex RuleRegex = new Regex(@"([^{}]+)\{([^{}]*)\}", RegexOptions.Singleline);
        static readonly Regex SelectorRegex = new Regex(@"^(node|way|line|area|canvas|relation|\*)((?:\[[^\]]*\])*)(?:\|z(\d*)(?:(-)(\d*))?)?((?:\[[^\]]*\])*)$");
        static readonly Regex ConditionRegex = new Regex(@"\[\s*(!?)\s*""?([^\]=!""]+?)""?\s*(?:(!?=)\s*""?([^\]""]*)""?)?\s*\]");

        public MapCSSInterpreter(Stream stream, MapCSSDictionaryImageSource imageSource)
        {
            ImageSource = imageSource;
            string css;
            using (var reader = new StreamReader(stream))
                css = reader.ReadToEnd();
            css = Regex.Replace(css, @"/\*.*?\*/", "", RegexOptions.Singleline);
            css = Regex.Replace(css, @"^\s*//.*$", "", RegexOptions.Multiline);
            foreach (Match m in RuleRegex.Matches(css))
            {
                var rule = new MapCSSRule();
                foreach (var sel in m.Groups[1].Value.Split(','))
                {
                    var s = Parse(Regex.Replace(sel.Trim(), @"\s+", ""));
                    if (s != null)
                        rule.Selectors.Add(s);
                }
                foreach (var decl in m.Groups[2].Value.Split(';'))
                {
                    int colon = decl.IndexOf(':');
                    if (colon > 0)
                        rule.Declarations[decl.Substring(0, colon).Trim()] = decl.Substring(colon + 1).Trim().Trim('"', '\'');
                }
                if (rule.Selectors.Count > 0)
                    Rules.Add(rule);
            }
        }

        static MapCSSSelector Parse(string text)
        {
            var m = SelectorRegex.Match(text);
            if (!m.Success)
                return null;
            var s = new MapCSSSelector { Type = m.Groups[1].Value };
            if (m.Groups[3].Success && m.Groups[3].Value != "")
            {
                s.MinZoom = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                if (!m.Groups[4].Success)
                    s.MaxZoom = s.MinZoom + 1;
            }
            if (m.Groups[5].Success && m.Groups[5].Value != "")
                s.MaxZoom = float.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture) + 1;
            foreach (Match c in ConditionRegex.Matches(m.Groups[2].Value + m.Groups[6].Value))
            {
                string op = c.Groups[1].Value == "!" ? "!" : c.Groups[3].Success ? c.Groups[3].Value : "";
                s.Conditions.Add(Tuple.Create(c.Groups[2].Value.Trim(), op, c.Groups[4].Value.Trim()));
            }
            return s;
        }

        public List<MapCSSRule> Rules { get; } = new List<MapCSSRule>();

        public MapCSSDictionaryImageSource ImageSource { get; }

        /// <summary>
        /// The rules with a selector matching the element, each with that selector's zoom range.
        /// </summary>
        public IEnumerable<Tuple<MapCSSRule, MapCSSSelector>> Get(string type, IDictionary<string, string> tags)
        {
            foreach (var rule in Rules)
            {
                var sel = rule.Selectors.FirstOrDefault(s => s.Matches(type, tags));
                if (sel != null)
                    yield return Tuple.Create(rule, sel);
            }
        }

        public static int? ParseColor(string value, double opacity)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            value = value.Trim();
            System.Drawing.Color c;
            if (value.StartsWith("#"))
            {
                string h = value.Substring(1);
                if (h.Length == 3)
                    h = new string(new[] { h[0], h[0], h[1], h[1], h[2], h[2] });
                int rgb;
                if (h.Length != 6 || !int.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                    return null;
                c = System.Drawing.Color.FromArgb(rgb);
            }
            else
            {
                c = System.Drawing.Color.FromName(value);
                if (!c.IsKnownColor)
                    return null;
            }
            int alpha = (int)System.Math.Round(255 * System.Math.Max(0, System.Math.Min(1, opacity)));
            return System.Drawing.Color.FromArgb(alpha, c.R, c.G, c.B).ToArgb();
        }
    }
}

namespace OsmSharp.UI.Map.Styles.Streams
{
    using OsmSharp.UI.Map.Styles.MapCSS;

    /// <summary>
    /// Receives the OSM elements of a stream and adds what the MapCSS rules style to a scene.
    /// </summary>
    public class StyleOsmStreamSceneTarget : OsmSharp.Streams.OsmStreamTarget
    {
        readonly MapCSSInterpreter _interpreter;
        readonly Scene2D _scene;
        readonly IProjection _projection;
        readonly Dictionary<long, double[]> _nodes = new Dictionary<long, double[]>();

        public StyleOsmStreamSceneTarget(MapCSSInterpreter interpreter, Scene2D scene, IProjection projection)
        {
            _interpreter = interpreter;
            _scene = scene;
            _projection = projection;
        }

        public override void Initialize()
        {
            _nodes.Clear();
        }

        static Dictionary<string, string> Tags(OsmGeo geo)
        {
            var d = new Dictionary<string, string>();
            if (geo.Tags != null)
                foreach (var t in geo.Tags)
                    d[t.Key] = t.Value;
            return d;
        }

        public override void AddNode(Node node)
        {
            if (!node.Id.HasValue || !node.Latitude.HasValue || !node.Longitude.HasValue)
                return;
            var p = _projection.ToPixel(node.Latitude.Value, node.Longitude.Value);
            _nodes[node.Id.Value] = p;
            var tags = Tags(node);
            if (tags.Count == 0)
                return;
            uint? id = null;
            foreach (var r in _interpreter.Get("node", tags))
            {
                if (id == null)
                    id = _scene.AddPoint(p[0], p[1]);
                var d = r.Item1.Declarations;
                uint layer = Layer(d, 0);
                string icon;
                byte[] image;
                if (d.TryGetValue("icon-image", out icon) && _interpreter.ImageSource != null && _interpreter.ImageSource.TryGet(icon, out image))
                    _scene.AddIcon(id.Value, layer, r.Item2.MinZoom, r.Item2.MaxZoom, _scene.AddImage(image), 1);
                AddText(id.Value, layer, r.Item2, d, tags, false);
            }
        }

        public override void AddWay(Way way)
        {
            if (way.Nodes == null || way.Nodes.Length < 2)
                return;
            var pts = way.Nodes.Where(n => _nodes.ContainsKey(n)).Select(n => _nodes[n]).ToList();
            if (pts.Count < 2)
                return;
            var tags = Tags(way);
            bool closed = way.Nodes[0] == way.Nodes[way.Nodes.Length - 1] && pts.Count > 2;
            uint? id = null;
            foreach (var type in closed ? new[] { "area", "line" } : new[] { "line" })
            {
                foreach (var r in _interpreter.Get(type, tags))
                {
                    if (id == null)
                        id = _scene.AddPoints(pts.Select(p => p[0]).ToArray(), pts.Select(p => p[1]).ToArray());
                    if (id == null)
                        return;
                    var d = r.Item1.Declarations;
                    float min = r.Item2.MinZoom, max = r.Item2.MaxZoom;
                    uint layer = Layer(d, 0);
                    var fill = MapCSSInterpreter.ParseColor(Get(d, "fill-color"), Number(d, "fill-opacity", 1));
                    if (fill.HasValue && type == "area")
                        _scene.AddStylePolygon(id.Value, layer, min, max, fill.Value, 1, true, null, null);
                    float width = (float)Number(d, "width", 1);
                    var color = MapCSSInterpreter.ParseColor(Get(d, "color"), Number(d, "opacity", 1));
                    var casing = MapCSSInterpreter.ParseColor(Get(d, "casing-color"), 1);
                    if (casing.HasValue && color.HasValue)
                        _scene.AddStyleLine(id.Value, layer, min, max, casing.Value, width + 2 * (float)Number(d, "casing-width", 1), LineJoin.Round, null, null, null);
                    if (color.HasValue)
                        _scene.AddStyleLine(id.Value, layer + 1, min, max, color.Value, width, LineJoin.Round, Dashes(Get(d, "dashes")), null, null);
                    AddText(id.Value, layer + 2, r.Item2, d, tags, !closed);
                }
                if (id != null)
                    break;
            }
        }

        public override void AddRelation(Relation relation)
        {
            // multipolygons are not styled
        }

        void AddText(uint id, uint layer, MapCSSSelector sel, Dictionary<string, string> d, Dictionary<string, string> tags, bool alongLine)
        {
            string key, text;
            if (!d.TryGetValue("text", out key) || !tags.TryGetValue(key, out text) || string.IsNullOrEmpty(text))
                return;
            int color = MapCSSInterpreter.ParseColor(Get(d, "text-color"), 1) ?? System.Drawing.Color.Black.ToArgb();
            int? halo = MapCSSInterpreter.ParseColor(Get(d, "text-halo-color"), 1);
            float? haloRadius = d.ContainsKey("text-halo-radius") ? (float?)Number(d, "text-halo-radius", 0) : null;
            float size = (float)Number(d, "font-size", 12);
            string font = Get(d, "font-family") ?? "Arial";
            if (alongLine)
            {
                _scene.AddStyleLineText(id, layer, sel.MinZoom, sel.MaxZoom, color, size, text, font, halo, haloRadius);
            }
            else
            {
                var p = _scene.GetPoints(id);
                uint at = p.X.Length == 1 ? id : _scene.AddPoint(p.X.Average(), p.Y.Average());
                _scene.AddText(at, layer, sel.MinZoom, sel.MaxZoom, size, text, color, halo, haloRadius, font, false, 0, null);
            }
        }

        static string Get(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) ? v : null;
        }

        static double Number(Dictionary<string, string> d, string key, double fallback)
        {
            double v;
            string s = Get(d, key);
            return s != null && double.TryParse(s.Replace("px", "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }

        static uint Layer(Dictionary<string, string> d, double fallback)
        {
            // z-index -100..100 in steps of 0.1, kept positive; each rule uses three layers (casing, line, text)
            double z = System.Math.Max(-100, System.Math.Min(100, Number(d, "z-index", fallback)));
            return (uint)System.Math.Round((z + 100) * 30);
        }

        static int[] Dashes(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            var parts = value.Split(',').Select(s => s.Trim()).ToArray();
            var result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                double v;
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return null;
                result[i] = (int)System.Math.Round(v);
            }
            return result;
        }
    }
}
