// Stands in for the Proj4CSharp projection library (not served): the members LanraVia calls,
// handed on to ProjNET. A proj4 parameter string (or an EPSG name from the short list below) is
// turned into a ProjNET coordinate system; Transform works like proj4's pj_transform, with
// geographic coordinates in radians and datum shifts from +towgs84. somerc (the Swiss oblique
// Mercator) is ProjNET's Hotine oblique Mercator with azimuth 90. Projections ProjNET lacks throw
// NotSupportedException.
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Proj4CSharp
{
    public interface IProjection
    {
        /// <summary>The parameter string the projection was made from.</summary>
        string InitParameter { get; }

        /// <summary>
        /// Transforms point_count points from offset point_offset in place from this system into
        /// dst. Geographic coordinates are in radians, projected ones in metres; z is kept.
        /// </summary>
        void Transform(IProjection dst, long point_count, int point_offset, double[] x, double[] y, double[] z);
    }

    public static class Proj4CSharp
    {
        public const double DEG_TO_RAD = Math.PI / 180.0;
        public const double RAD_TO_DEG = 180.0 / Math.PI;

        static readonly Dictionary<string, string> _epsg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "EPSG:4326", "+proj=longlat +datum=WGS84" },
            { "EPSG:3857", "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1" },
            { "EPSG:900913", "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1" },
            { "EPSG:2193", "+proj=tmerc +lat_0=0 +lon_0=173 +k=0.9996 +x_0=1600000 +y_0=10000000 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0" },
            { "EPSG:31467", "+proj=tmerc +lat_0=0 +lon_0=9 +k=1 +x_0=3500000 +y_0=0 +ellps=bessel +towgs84=598.1,73.7,418.2,0.202,0.045,-2.455,6.7" },
            { "EPSG:31257", "+proj=tmerc +lat_0=0 +lon_0=10.33333333333333 +k=1 +x_0=150000 +y_0=-5000000 +ellps=bessel +towgs84=577.326,90.129,463.919,5.137,1.474,5.297,2.4232" },
            { "EPSG:31258", "+proj=tmerc +lat_0=0 +lon_0=13.33333333333333 +k=1 +x_0=450000 +y_0=-5000000 +ellps=bessel +towgs84=577.326,90.129,463.919,5.137,1.474,5.297,2.4232" },
            { "EPSG:31259", "+proj=tmerc +lat_0=0 +lon_0=16.33333333333333 +k=1 +x_0=750000 +y_0=-5000000 +ellps=bessel +towgs84=577.326,90.129,463.919,5.137,1.474,5.297,2.4232" },
            { "EPSG:21781", "+proj=somerc +lat_0=46.95240555555556 +lon_0=7.439583333333333 +k_0=1 +x_0=600000 +y_0=200000 +ellps=bessel +towgs84=674.374,15.056,405.346,0,0,0,0" },
        };

        public static IProjection ProjectionFactory(string proj4params)
        {
            return new Projection(proj4params, Proj4ToWkt(proj4params));
        }

        /// <summary>EPSG:4326, 3857/900913, UTM (326zz/327zz) and the national grids LanraVia lists.</summary>
        public static IProjection ProjectionFactoryFromName(string name)
        {
            if (_epsg.TryGetValue(name.Trim(), out var p))
                return new Projection(name, Proj4ToWkt(p));
            if (name.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(5), out int code)
                && ((code > 32600 && code <= 32660) || (code > 32700 && code <= 32760)))
                return new Projection(name, Proj4ToWkt($"+proj=utm +zone={code % 100} {(code > 32700 ? "+south" : "")} +datum=WGS84"));
            throw new NotSupportedException("Unknown projection name: " + name);
        }

        static Dictionary<string, string> Parse(string proj4)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var token in proj4.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var t = token.TrimStart('+');
                int i = t.IndexOf('=');
                if (i < 0) d[t] = "";
                else d[t.Substring(0, i)] = t.Substring(i + 1);
            }
            return d;
        }

        static double Num(Dictionary<string, string> p, string key, double def)
        {
            return p.TryGetValue(key, out var v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : def;
        }

        static string N(double d) => d.ToString("R", CultureInfo.InvariantCulture);

        static string GeogcsWkt(Dictionary<string, string> p)
        {
            double a = 6378137, rf = 298.257223563;
            string towgs84 = null;
            string ellps = p.TryGetValue("ellps", out var e) ? e.ToLowerInvariant() : null;
            if (p.TryGetValue("datum", out var datum))
            {
                switch (datum.ToLowerInvariant())
                {
                    case "wgs84": ellps = "wgs84"; towgs84 = "0,0,0,0,0,0,0"; break;
                    case "potsdam": ellps = "bessel"; towgs84 = "598.1,73.7,418.2,0.202,0.045,-2.455,6.7"; break;
                    default: throw new NotSupportedException("datum " + datum);
                }
            }
            switch (ellps)
            {
                case null:
                case "wgs84": a = 6378137; rf = 298.257223563; break;
                case "grs80": a = 6378137; rf = 298.257222101; break;
                case "bessel": a = 6377397.155; rf = 299.1528128; break;
                case "intl": a = 6378388; rf = 297; break;
                case "clrk66": a = 6378206.4; rf = 294.9786982; break;
                case "krass": a = 6378245; rf = 298.3; break;
                default: throw new NotSupportedException("ellipsoid " + ellps);
            }
            if (p.ContainsKey("a"))
            {
                a = Num(p, "a", a);
                if (p.ContainsKey("rf")) rf = Num(p, "rf", rf);
                else if (p.ContainsKey("b")) { double b = Num(p, "b", a); rf = b == a ? 0 : a / (a - b); }
            }
            if (p.TryGetValue("towgs84", out var tw))
                towgs84 = tw;
            if (towgs84 == null && ellps == null && !p.ContainsKey("a"))
                towgs84 = "0,0,0,0,0,0,0";
            string shift = "";
            if (towgs84 != null)
            {
                var parts = new List<string>(towgs84.Split(','));
                while (parts.Count < 7) parts.Add("0");
                shift = ",TOWGS84[" + string.Join(",", parts) + "]";
            }
            return $"GEOGCS[\"geog\",DATUM[\"datum\",SPHEROID[\"ellipsoid\",{N(a)},{N(rf)}]{shift}],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        }

        static string Proj4ToWkt(string proj4)
        {
            var p = Parse(proj4);
            string proj = p.TryGetValue("proj", out var pr) ? pr.ToLowerInvariant() : "longlat";
            string geogcs = GeogcsWkt(p);
            string Param(string name, double value) => $",PARAMETER[\"{name}\",{N(value)}]";
            string projection, parameters;
            switch (proj)
            {
                case "longlat":
                case "latlong":
                case "latlon":
                case "lonlat":
                    return geogcs;
                case "utm":
                    int zone = (int)Num(p, "zone", 1);
                    bool south = p.ContainsKey("south") || p.ContainsKey("southern");
                    projection = "Transverse_Mercator";
                    parameters = Param("latitude_of_origin", 0) + Param("central_meridian", zone * 6 - 183) + Param("scale_factor", 0.9996)
                        + Param("false_easting", 500000) + Param("false_northing", south ? 10000000 : 0);
                    break;
                case "tmerc":
                    projection = "Transverse_Mercator";
                    parameters = Param("latitude_of_origin", Num(p, "lat_0", 0)) + Param("central_meridian", Num(p, "lon_0", 0))
                        + Param("scale_factor", Num(p, "k", Num(p, "k_0", 1))) + Param("false_easting", Num(p, "x_0", 0)) + Param("false_northing", Num(p, "y_0", 0));
                    break;
                case "merc":
                    projection = "Mercator_1SP";
                    parameters = Param("latitude_of_origin", 0) + Param("central_meridian", Num(p, "lon_0", 0))
                        + Param("scale_factor", Num(p, "k", Num(p, "k_0", 1))) + Param("false_easting", Num(p, "x_0", 0)) + Param("false_northing", Num(p, "y_0", 0));
                    break;
                case "lcc":
                    projection = "Lambert_Conformal_Conic_2SP";
                    parameters = Param("standard_parallel_1", Num(p, "lat_1", 0)) + Param("standard_parallel_2", Num(p, "lat_2", Num(p, "lat_1", 0)))
                        + Param("latitude_of_origin", Num(p, "lat_0", 0)) + Param("central_meridian", Num(p, "lon_0", 0))
                        + Param("false_easting", Num(p, "x_0", 0)) + Param("false_northing", Num(p, "y_0", 0));
                    break;
                case "somerc":
                    projection = "Hotine_Oblique_Mercator";
                    parameters = Param("latitude_of_center", Num(p, "lat_0", 0)) + Param("longitude_of_center", Num(p, "lon_0", 0)) + Param("azimuth", 90)
                        + Param("rectified_grid_angle", 90) + Param("scale_factor", Num(p, "k_0", 1)) + Param("false_easting", Num(p, "x_0", 0)) + Param("false_northing", Num(p, "y_0", 0));
                    break;
                default:
                    throw new NotSupportedException("projection " + proj);
            }
            return $"PROJCS[\"proj\",{geogcs},PROJECTION[\"{projection}\"]{parameters},UNIT[\"metre\",1]]";
        }

        sealed class Projection : IProjection
        {
            readonly CoordinateSystem _cs;

            public Projection(string init, string wkt)
            {
                InitParameter = init;
                _cs = new CoordinateSystemFactory().CreateFromWkt(wkt);
            }

            public string InitParameter { get; }

            GeographicCoordinateSystem Geographic => _cs as GeographicCoordinateSystem ?? ((ProjectedCoordinateSystem)_cs).GeographicCoordinateSystem;

            bool HasDatumShift => Geographic.HorizontalDatum.Wgs84Parameters != null;

            /// <summary>
            /// As pj_transform: inverse projection to this system's lon/lat, a datum shift only when
            /// both systems give +towgs84, then the forward projection of dst.
            /// </summary>
            public void Transform(IProjection dst, long point_count, int point_offset, double[] x, double[] y, double[] z)
            {
                var target = (Projection)dst;
                var ctf = new CoordinateTransformationFactory();
                var inverse = _cs is ProjectedCoordinateSystem ? ctf.CreateFromCoordinateSystems(_cs, Geographic).MathTransform : null;
                var shift = HasDatumShift && target.HasDatumShift ? ctf.CreateFromCoordinateSystems(Geographic, target.Geographic).MathTransform : null;
                var forward = target._cs is ProjectedCoordinateSystem ? ctf.CreateFromCoordinateSystems(target.Geographic, target._cs).MathTransform : null;
                // z is never read or written here, even when a datum shift runs, unlike
                // pj_transform, which carries heights through its geocentric step. Points holding
                // HUGE_VAL are also transformed here, where pj_transform skips them.
                for (long i = point_offset; i < point_offset + point_count; i++)
                {
                    double px = x[i], py = y[i];
                    if (inverse != null) { var r = inverse.Transform(px, py); px = r.x; py = r.y; }
                    else { px *= RAD_TO_DEG; py *= RAD_TO_DEG; }
                    if (shift != null) { var r = shift.Transform(px, py); px = r.x; py = r.y; }
                    if (forward != null) { var r = forward.Transform(px, py); px = r.x; py = r.y; }
                    else { px *= DEG_TO_RAD; py *= DEG_TO_RAD; }
                    x[i] = px;
                    y[i] = py;
                }
            }
        }
    }
}
