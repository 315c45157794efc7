/*
 * Represents one slippy-map tile by zoom Z and indices X, Y, and turns it into geographic bounds
 * in degrees or spherical Mercator meters. A tile is built from numbers or parsed from a relative
 * z/x/y file path, and Equals compares all three indices. The bound properties hold values only
 * after RecalcBounds, while GeoCornersDegree, GeoCornersMeter and ToArea compute fresh on each
 * call.
 */
using System;
using System.IO;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Tiles
{
    public class WebTile
    {
        public int X;
        public int Y;
        public int Z;

        public WebTile(int z, int x, int y) { Z = z; X = x; Y = y; }

        /// <summary>
        /// Expects exactly three path segments, zoom/x/y.ext: "12/2200/1343.png" gives Z 12, X
        /// 2200, Y 1343. Any other segment count, or a part that fails to parse, leaves that value
        /// at 0.
        /// </summary>
        public WebTile(string file)
        {
            var c = Path.DirectorySeparatorChar;
            var s = file.Split(new char[] { c }, StringSplitOptions.RemoveEmptyEntries);
            if (s.Length == 3)
            {
                var file_wo_extension = Path.GetFileNameWithoutExtension(s[2]);
                int.TryParse(s[0], out Z);
                int.TryParse(s[1], out X);
                int.TryParse(file_wo_extension, out Y);
            }
        }

        public string GetKey()
        {
            return $"{X}_{Y}_{Z}";
        }

        /// <summary>
        /// Every tile returns the same hash code, so hashed collections rely on Equals alone to
        /// tell tiles apart.
        /// </summary>
        public override int GetHashCode()
        {
            return -1;
        }
        public override bool Equals(object obj)
        {
            return obj is WebTile && ((obj as WebTile).Z == Z && (obj as WebTile).X == X && (obj as WebTile).Y == Y);
        }

        public override string ToString()
        {
            return $"x{X} y{Y} z{Z}";
        }

        /// <summary>
        /// True when X and Y are non-negative and, for Z above 0, below 2^Z: at Z 3, X 7 passes and
        /// X 8 fails.
        /// </summary>
        public bool Valid
        {
            get
            {
                var valid = X >= 0 && Y >= 0;
                if (valid && Z > 0)
                {
                    double max = Math.Pow(2, Z);
                    valid = (X < max && Y < max);
                }
                return valid;
            }
        }

        private double _north;
        private double _south;
        private double _east;
        private double _west;

        public double East { get { return _east; } }
        public double West { get { return _west; } }
        public double North { get { return _north; } }
        public double South { get { return _south; } }

        public double WidthInDegrees { get { return East - West; } }
        public double HeightInDegrees { get { return North - South; } }

        public void RecalcBounds()
        {
            GeoCornersDegree(out _north, out _south, out _west, out _east);
        }

        /// <summary>
        /// Inverse Web Mercator for the tile's edges: X and X+1 give west and east, Y and Y+1 give
        /// north and south. At Z 1, X 0, Y 0 this yields west -180, east 0, north about 85.0511 and
        /// south 0.
        /// </summary>
        public void GeoCornersDegree(out double north, out double south, out double west, out double east)
        {
            double tempy = Math.PI - 2.0 * Math.PI * Y / Math.Pow(2, Z);
            west = X / Math.Pow(2, Z) * 360.0 - 180; ;
            north = (180.0 / Math.PI * Math.Atan(Math.Sinh(tempy)));
            tempy = Math.PI - 2.0 * Math.PI * (Y + 1) / Math.Pow(2, Z);
            east = (X + 1) / Math.Pow(2, Z) * 360.0 - 180;
            south = (180.0 / Math.PI * Math.Atan(Math.Sinh(tempy)));
        }

        public LocationArea ToArea()
        {
            GeoCornersDegree(out double n, out double s, out double w, out double e);
            return new LocationArea(n, w, s, e);
        }

        public void GeoCornersMeter(out double north, out double south, out double west, out double east)
        {
            GeoCornersDegree(out north, out south, out west, out east);
            north = MercatorY(north);
            south = MercatorY(south);
            west = MercatorX(west);
            east = MercatorX(east);
        }


        /// <summary>
        /// Spherical Mercator with radius 6378137 m; longitude 180 maps to about 20037508 m.
        /// </summary>
        private double MercatorX(double lon)
        {
            return (6378137.0 * Math.PI / 180.0) * lon;
        }

        private double MercatorY(double lat)
        {
            return 6378137.0 * Math.Log(Math.Tan(((45.0 + (lat / 2.0)) * (Math.PI / 180.0))));
        }
    }
}
