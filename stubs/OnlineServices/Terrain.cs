// Stand-in for the web tile servers (z/x/y, quadkey and WMS forms), the weather and place icons,
// and the Bing elevation API LanraVia calls. A tile is a blank PNG (or JPEG) with its tile numbers
// or box written on it; heights are interpolated from the data's places.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using static OnlineServices.Geo;

namespace OnlineServices
{
    public static class Terrain
    {
        static Reply Image(int width, int height, string[] lines, bool jpeg)
        {
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(6, Math.Min(width, height) / 14f), GraphicsUnit.Pixel))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(242, 239, 233));
                g.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);
                var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                g.DrawString(string.Join("\n", lines.Where(l => !string.IsNullOrEmpty(l))), font, Brushes.DimGray, new RectangleF(0, 0, width, height), fmt);
                bmp.Save(ms, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                return new Reply { ContentType = jpeg ? "image/jpeg" : "image/png", Body = ms.ToArray() };
            }
        }

        /// <summary>Bing quadkey to z/x/y.</summary>
        public static int[] FromQuadKey(string qk)
        {
            int x = 0, y = 0;
            foreach (char c in qk)
            {
                int digit = c - '0';
                x = x << 1 | digit & 1;
                y = y << 1 | digit >> 1 & 1;
            }
            return new[] { qk.Length, x, y };
        }

        /// <summary>Any other path: a WMS GetMap (SERVICE=WMS, BBOX, WIDTH, HEIGHT); a quadkey
        /// (/tiles/quadkey/{qk}, Bing's /comp/ch/{qk} or ?a={qk}); x=, y=, z= in the query or in the
        /// last path segment (Google's vt/lyrs=..&amp;z=&amp;x=&amp;y=); or a path ending in three numbers, read as /{z}/{x}/{y}, e.g. /tiles/{z}/{x}/{y}.png
        /// or /map/{layer}/{z}/{x}/{y}.png. The text before the numbers labels the tile.</summary>
        public static Reply Tile(Req r)
        {
            string ext = Path.GetExtension(r.Path).ToLowerInvariant();
            bool jpeg = ext == ".jpg" || ext == ".jpeg" || (r["format"] ?? "").Contains("jpeg");
            if (string.Equals(r["service"], "WMS", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.Equals(r["request"], "GetMap", StringComparison.OrdinalIgnoreCase) || r["bbox"] == null)
                    return Reply.Text(400, "ServiceException: only GetMap with BBOX");
                var b = r["bbox"].Split(',');
                return Image((int)r.Num("width", 256), (int)r.Num("height", 256), new[] { r["layers"], "W " + b[0] + " S " + b.ElementAtOrDefault(1), "E " + b.ElementAtOrDefault(2) + " N " + b.ElementAtOrDefault(3), r["srs"] ?? r["crs"] }, jpeg);
            }
            var segs = r.Path.Trim('/').Split('/').Select(s => Path.GetFileNameWithoutExtension(s)).ToList();
            string qk = r.Path.StartsWith("/tiles/quadkey/") || r.Path.StartsWith("/comp/ch/") ? segs.Last() : r["a"];
            if (qk != null && Regex.IsMatch(qk, "^[0-3]+$"))
            {
                var t = FromQuadKey(qk);
                return Image(256, 256, new[] { "quadkey " + qk, $"{t[0]}/{t[1]}/{t[2]}" }, jpeg);
            }
            // Google's template has no '?': /vt/lyrs=m&z=5&x=16&y=11 carries its values in the path
            var vt = r.Path.Substring(r.Path.LastIndexOf('/') + 1).Split('&').Select(kv => kv.Split('=')).Where(kv => kv.Length == 2)
                .GroupBy(kv => kv[0].ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First()[1]);
            string V(string k) => r[k] ?? (vt.TryGetValue(k, out string v) ? v : null);
            if (V("x") != null && V("y") != null && V("z") != null)
                return Image(256, 256, new[] { V("lyrs"), $"{V("z")}/{V("x")}/{V("y")}" }, jpeg);
            int n = segs.Count;
            if (n >= 3 && segs.Skip(n - 3).All(s => int.TryParse(s, out _)))
            {
                int z = int.Parse(segs[n - 3]), x = int.Parse(segs[n - 2]), y = int.Parse(segs[n - 1]);
                if (z < 0 || z > 24 || x < 0 || y < 0 || x >= 1 << z || y >= 1 << z)
                    return Reply.Text(404, $"no tile {z}/{x}/{y}");
                string label = string.Join(" ", segs.Take(n - 3).Where(s => s != "tiles"));
                return Image(256, 256, new[] { label, $"{z}/{x}/{y}" }, jpeg);
            }
            return null;
        }

        /// <summary>/img/w/{icon}.png (weather) and /icons/{type}.png (places): a 32 px icon with its name.</summary>
        public static Reply Icon(Req r, string name) => Image(32, 32, new[] { name }, false);

        /// <summary>/REST/v1/Elevation/List?points=lat,lon,lat,lon,.. (GET, or POST with the points
        /// in the body): one height per point, interpolated from the data's places.</summary>
        public static Reply BingElevation(Req r, Data d)
        {
            var nums = (r["points"] ?? "").Split(',').Select(s => TryNum(s, out double v) ? v : double.NaN).ToArray();
            if (nums.Length < 2 || nums.Length % 2 != 0 || nums.Any(double.IsNaN))
                return Reply.Json(new JObject { ["statusCode"] = 400, ["statusDescription"] = "Bad Request", ["errorDetails"] = new JArray("points must be lat,lon pairs") }, 400);
            var heights = Enumerable.Range(0, nums.Length / 2).Select(i => (int)Math.Round(d.Elevation(nums[2 * i], nums[2 * i + 1])));
            return Reply.Json(new JObject
            {
                ["authenticationResultCode"] = "ValidCredentials", ["copyright"] = "OnlineServices stand-in", ["statusCode"] = 200, ["statusDescription"] = "OK",
                ["resourceSets"] = new JArray(new JObject
                {
                    ["estimatedTotal"] = 1,
                    ["resources"] = new JArray(new JObject { ["__type"] = "ElevationData", ["elevations"] = new JArray(heights), ["zoomLevel"] = 14 }),
                }),
            });
        }
    }
}
