/*
 * Wraps Proj4CSharp projections so map code can turn WGS84 latitude/longitude in degrees into
 * projected x/y and back. Every transform runs through a shared WGS84 geographic projection. When
 * a Proj4 is built from calibration parameters not recognised as WGS84, a second geographic
 * projection holding only the datum and ellipsoid settings sits in between, so points go from
 * WGS84 to that datum and then to the target. Static helpers normalise parameter strings by giving
 * tokens a leading '+' and adding a default WGS84 datum, and CreateProj4 caches instances per
 * exact parameter string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanraVia.Geo;

namespace LanraVia.Maps.Projection
{
    /// <summary>
    /// transform latitude/longitude into x/y originally px-values and vice versa
    /// </summary>
    public class Proj4 : IMapProjection
    {

        public LocationArea ValidGeoArea { get; set; } = LocationArea.World;

        public string Id { get; set; }


        /// <summary>
        /// Throws when ProjParams is empty; IsWgs decides whether the extra datum step is built,
        /// and Id is taken from the created projection's InitParameter.
        /// </summary>
        public Proj4(CalibrationInfo calibrationinfo)
        {
            try
            {
                if (string.IsNullOrEmpty(calibrationinfo.ProjParams))
                    throw new Exception("No proj-parameters set.");

                string projparams = calibrationinfo.ProjParams;

                if (!IsWgs(projparams))
                {
                    var datumparams = ExtractDatumParams(projparams);
                    _datumConvert = Proj4CSharp.Proj4CSharp.ProjectionFactory(datumparams);
                }

                _proj = Proj4CSharp.Proj4CSharp.ProjectionFactory(projparams);
                this.Id = _proj.InitParameter;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Shares the underlying projection of the coordinate system's Proj4 and builds no datum
        /// step, so transforms go straight between WGS84 and it.
        /// </summary>
        public Proj4(Geo.Coordinatesystems.ICoordinatesystem coordinatesystem)
        {
            _proj = coordinatesystem.Proj4._proj;
        }

        /// <param name="projparams">example: +datum=WGS84 or EPSG:32632</param>
        public Proj4(string projparams)
        {
            // Strings starting with EPSG: are resolved by name; others get a '+' added to each
            // token first. No datum step is built here and Id stays unset.
            try
            {
                if (projparams.StartsWith("EPSG:"))
                {
                    _proj = Proj4CSharp.Proj4CSharp.ProjectionFactoryFromName(projparams);
                }
                else
                {
                    var fixedparams = ProjParamsFixPlus(projparams);
                    _proj = Proj4CSharp.Proj4CSharp.ProjectionFactory(fixedparams);
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Inputs are clipped to ValidGeoArea and converted to radians; the library transforms the
        /// one-element arrays in place, longitude as x, and the arrays are read back as the result.
        /// </summary>
        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            HelperX.Clip(ref lat, this.ValidGeoArea.South, this.ValidGeoArea.North);
            HelperX.Clip(ref lon, this.ValidGeoArea.West, this.ValidGeoArea.East);

            double[] lata = new double[] { lat* Proj4CSharp.Proj4CSharp.DEG_TO_RAD };
            double[] lona = new double[] { lon* Proj4CSharp.Proj4CSharp.DEG_TO_RAD };

            try
            {
                double[] dstH = new double[1];

                // With a datum step the point is first moved onto the map's datum and then
                // projected, e.g. WGS84 to a Bessel latlong and then to the target grid.
                if (_datumConvert != null)
                {
                    _wgs84.Transform(_datumConvert, 1, 0, lona, lata, dstH);
                    _datumConvert.Transform(_proj, 1, 0, lona, lata, dstH);
                }
                else
                {
                    _wgs84.Transform(_proj, 1, 0, lona, lata, dstH);
                }
            }
            catch (Exception)
            { }

            x = lona[0];
            y = lata[0];
        }

        private Proj4CSharp.IProjection _wgs84 = Geo.GeoDatum.CreateProj(Geo.GeoDatum.WGS84.ParameterForProj4);
        /// <summary>
        /// Runs the LatLon2XY path backwards and converts the radian result to degrees, with
        /// latitude taken from the y array and longitude from the x array.
        /// </summary>
        public Geo.Coordinate XY2LatLon(double x, double y)
        {
            double[] ly = new double[] { y };
            double[] lx = new double[] { x };
            double lo;

            try
            {
                double[] dstH = new double[1];
                if (_datumConvert != null)
                {
                    _proj.Transform(_datumConvert, 1, 0, lx, ly, dstH);
                    _datumConvert.Transform(_wgs84, 1, 0, lx, ly, dstH);
                }
                else
                {
                    _proj.Transform(_wgs84, 1, 0, lx, ly, dstH);
                }
            }
            catch (Exception) { }
            lo = lx[0] * Proj4CSharp.Proj4CSharp.RAD_TO_DEG;
            return new Geo.Coordinate(ly[0] * Proj4CSharp.Proj4CSharp.RAD_TO_DEG, lo);
        }

        /// <summary>
        /// Leaves the string alone if it contains any '+'; otherwise every space-separated token
        /// gets a prefix, so "proj=merc ellps=WGS84" becomes "+proj=merc +ellps=WGS84".
        /// </summary>
        public static string ProjParamsFixPlus(string projparams)
        {
            if (projparams.Contains("+")) return projparams;

            bool changed = false;
            string[] projs = projparams.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < projs.Length; i++)
            {
                if (!projs[i].StartsWith("+"))
                {
                    changed = true;
                    projs[i] = "+" + projs[i];
                }
            }

            if (changed) return string.Join(" ", projs);
            else return projparams;
        }

        /// <summary>
        /// The first check strips every "towgs84" before searching for "wgs84", so "+towgs84=..."
        /// alone does not mark a WGS datum while "+datum=WGS84" does. WEBMERCATOR passes through
        /// the a=6378137 and b=6378137 check.
        /// </summary>
        public static bool IsWgs(string parameter)
        {
            if (Regex.Replace(parameter, "towgs84", "", RegexOptions.IgnoreCase).ContainsCaseInvariant("wgs84")) return true;
            if ((parameter.ContainsCaseInvariant("a=6378137") && parameter.ContainsCaseInvariant("b=6378137"))) return true;
            if ((parameter.ContainsCaseInvariant("a=6378137") && parameter.ContainsCaseInvariant("rf=298.2572"))) return true;
            if (parameter.ContainsCaseInvariant("towgs=0,0,0")) return true;
            if (parameter.ContainsCaseInvariant("potsdam")) return false;
            return false;
        }

        /// <summary>
        /// Appends +datum=WGS84 only when no datum, ellipsoid, towgs84 or axis key is present; it
        /// looks for keys written with '+', which is why FixProjParams adds the plus signs first.
        /// </summary>
        public static string ProjParamsFixDatum(string projparams)
        {
            if (projparams.Contains("+datum=") || projparams.Contains("+ellps=") || projparams.Contains("+towgs84=") || projparams.Contains("+a=") || projparams.Contains("+b=") || projparams.Contains("+rf=")) return projparams;
            return projparams + " +datum=WGS84";
        }

        public static void FixProjParams(ref string projparams)
        {
            projparams = ProjParamsFixPlus(projparams);
            projparams = ProjParamsFixDatum(projparams);
        }


        /// <summary>
        /// Builds a geographic latlong definition from just the datum-related tokens, e.g.
        /// "+proj=tmerc +ellps=bessel +towgs84=1,2,3 +units=m" gives "+proj=latlong +ellps=bessel
        /// +towgs84=1,2,3".
        /// </summary>
        private static string ExtractDatumParams(string projparams)
        {
            List<string> toremove = new List<string>() { "+proj=latlong" };
            string[] projs = projparams.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var p in projs)
            {
                if (p.StartsWithCaseInvariant("+towgs84=") ||
                    p.StartsWithCaseInvariant("+a=") ||
                    p.StartsWithCaseInvariant("+b=") ||
                    p.StartsWithCaseInvariant("+ellps=") ||
                    p.StartsWithCaseInvariant("+datum=") ||
                    p.StartsWithCaseInvariant("+rf=")
                    ) toremove.Add(p);
            }


            return string.Join(" ", toremove);

        }

        /// <summary>
        /// Keys are the exact strings passed in, so equivalent strings with different spacing get
        /// separate instances; a constructor exception propagates and nothing is stored.
        /// </summary>
        public static Proj4 CreateProj4(string projparams)
        {
            if (!_proj4_static.TryGetValue(projparams, out Proj4 proj4))
            {
                proj4 = new Proj4(projparams);
                _proj4_static.Add(projparams, proj4);
            }
            return proj4;
        }

        private static Dictionary<string, Proj4> _proj4_static = new Dictionary<string, Proj4>();

        public const string WEBMERCATOR = "+proj=merc +a=6378137 +b=6378137";

        /// <summary>
        /// _proj is the target projection; _datumConvert stays null unless the calibration
        /// constructor built a datum step, and that null selects the direct transform path.
        /// </summary>
        private Proj4CSharp.IProjection _proj;
        private Proj4CSharp.IProjection _datumConvert;






    }
}
