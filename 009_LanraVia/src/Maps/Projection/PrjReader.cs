/*
 * Reads a WKT-style .prj text stored beside a map image and, when it describes a supported
 * projection, switches the map's calibration to Proj4 mode with an equivalent proj4 parameter
 * string. GetValues flattens the text into a token list. ParsePrj then looks up keys in that list
 * through GetPrjValue, where each found key's value is the token right after it, and builds proj4
 * options with AddParms. The built string is accepted only if a Proj4 can be constructed from it.
 * Otherwise ApplyProjFromPrjFile leaves the map untouched, which also happens for unknown
 * projections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanraVia.Geo;

namespace LanraVia.Maps.Projection
{
    public class PrjReader
    {
        public static void Test()
        {
        }
        /// <summary>
        /// Looks for a file with the map's path and a .prj extension; a missing file or a failed
        /// parse leaves CalMode and ProjParams as they were.
        /// </summary>
        public static void ApplyProjFromPrjFile(Db.MapItem map)
        {
            string prjfile = Path.ChangeExtension(map.Url, ".prj");
            if (!File.Exists(prjfile)) return;
            string proj4params;
            if (ParsePrj(File.ReadAllText(prjfile), out proj4params))
            {
                map.Calibration.CalMode = CalMode.Proj4;
                map.Calibration.ProjParams = proj4params;
            }
        }

        /// <summary>
        /// Only Mercator and Lambert_Conformal_Conic are mapped; any other PROJECTION name, or
        /// none, returns false with projparams empty.
        /// </summary>
        private static bool ParsePrj(string prjcontent, out string projparams)
        {
            projparams = "";
            List<string> values = GetValues(prjcontent);

            string projection = GetPrjValue(values, "PROJECTION", 0, out int valueatindex);
            if (string.IsNullOrEmpty(projection)) return false;

            switch (projection)
            {
                case "Mercator":
                    projparams = "+proj=merc";
                    break;
                case "Lambert_Conformal_Conic":
                    projparams = "+proj=lcc";
                    // Parameter lookups start at the index where PROJECTION was found, so names
                    // appearing only before it are not matched.
                    AddParms("lat_0", "latitude_of_origin", values, valueatindex, ref projparams);
                    AddParms("lat_1", "standard_parallel_1", values, valueatindex, ref projparams);
                    AddParms("lat_2", "standard_parallel_2", values, valueatindex, ref projparams);
                    AddParms("lon_0", "central_meridian", values, valueatindex, ref projparams);
                    AddParms("k", "scale_factor", values, valueatindex, ref projparams);
                    break;
                default:
                    return false;
            }

            AddParms("x_0", "false_easting", values, valueatindex, ref projparams);
            AddParms("y_0", "false_northing", values, valueatindex, ref projparams);
            // UNIT yields the unit's name token, and the Replace below turns a name of Meter into
            // m, e.g. " +units=Meter" becomes " +units=m".
            AddParms("units", "UNIT", values, valueatindex, ref projparams);
            projparams = projparams.Replace("Meter", "m");

            bool hadellipsoid = false;
            // A missing SPHEROID gives null here, which is treated as an empty name.
            string spheroid = (GetPrjValue(values, "SPHEROID", 0, out valueatindex) ?? "").ToUpper();
            switch (spheroid)
            {
                case "BESSEL_1841":
                    projparams = projparams + " +ellps=bessel";
                    hadellipsoid = true;
                    break;
                case "WGS84":
                    projparams = projparams + " +ellps=WGS84";
                    hadellipsoid = true;
                    break;
            }

            // A datum is consulted only when the spheroid name is not one of the two recognised
            // ones, so +ellps and +datum are never both added.
            if (!hadellipsoid)
            {
                string datum = (GetPrjValue(values, "DATUM", 0, out valueatindex) ?? "").ToUpper();
                switch (datum)
                {
                    case "D_DEUTSCHES_HAUPTDREIECKSNETZ":
                        projparams = projparams + " +datum=potsdam";
                        break;
                    case "D_WGS84":
                        projparams = projparams + " +datum=wgs84";
                        break;
                }
            }

            projparams = projparams + " +no_defs";

            //test
            try
            {
                // Constructing a Proj4 is the acceptance test: any exception makes ParsePrj return
                // false, while projparams still holds the built string.
                new Projection.Proj4(projparams);
                return true;
            }
            catch (Exception) { }
            return false;
        }
        private static void AddParms(string proj4key, string prjkey, List<string> values, int startatindex, ref string projparams)
        {
            string val = GetPrjValue(values, prjkey, startatindex, out int valueatindex);
            if (!string.IsNullOrEmpty(val))
            {
                projparams = projparams + string.Format(" +{0}={1}", proj4key, val);
            }
        }

        /// <summary>
        /// Splits the text at '[', ']', ',' and '"', keeping each non-empty run between them as a
        /// token; spaces stay inside tokens. For example PARAMETER["false_easting",500000.0] gives
        /// PARAMETER, false_easting, 500000.0.
        /// </summary>
        private static List<string> GetValues(string prjcontnt)
        {
            List<string> values = new List<string>();
            string value = "";

            // Moves the pending run into the list and resets it; it is called at every separator,
            // so adjacent separators add nothing.
            Action fixvalue = new Action(() =>
            {
                if (!string.IsNullOrEmpty(value))
                {
                    values.Add(value);
                    value = "";
                }
            });

            int squarebracket = 0;
            foreach (var c in prjcontnt)
            {
                if (c == '[')
                {
                    squarebracket++;
                    fixvalue();
                }
                else if (c == ']')
                {
                    squarebracket--;
                    fixvalue();
                }
                else if (c == ',')
                {
                    fixvalue();
                }
                else if (c == '"')
                {
                    fixvalue();
                }
                else value = value + c;
            }
            return values;
        }

        /// <summary>
        /// Sets foundatindex to the first exact match of key at or after startatindex and returns
        /// the token after it; a match at index 0 or no match returns null.
        /// </summary>
        private static string GetPrjValue(List<string> values, string key, int startatindex, out int foundatindex)
        {
            foundatindex = values.IndexOf(key, startatindex);
            if (foundatindex > 0) return values[foundatindex + 1];
            return null;
        }



    }
}
