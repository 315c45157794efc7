/*
 * Formats geographic coordinates as text and parses text back into coordinates, in decimal
 * degrees, degrees with decimal minutes, degrees-minutes-seconds or UTM. Init picks one notation
 * as the active one, and ToStringCoo formats with it. The static TryParse tries the active
 * notation first and then each of the four in a fixed order. Each notation accepts a different
 * count of numbers from the shared ParseNumbers tokenizer: 2, 4, 6 or 3. The degree formatters all
 * read the two static Parent_ flags. UTM conversion goes through ProjNet transforms between WGS84
 * geographic coordinates and the UTM zone projection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace TorneLio.Geo
{
    public class Coordinatesystems
    {
        internal const string TRENNER = " ";

        /// <summary>
        /// Active notation. It stays null until Init is called with a supported value; while null,
        /// ToStringCoo returns an empty string.
        /// </summary>
        private static ICoordinatesystem coord_system;

        /// <summary>
        /// Read by every degree FormatDegree. ShortForm is checked first and wins.
        /// FormatInternational pads whole degrees to two digits for latitude and three for
        /// longitude.
        /// </summary>
        internal static bool Parent_Settings_FormatInternational;
        internal static bool Parent_ShortForm;

        /// <summary>
        /// Any value not listed, such as French, Metergrid or MGRS, returns early and keeps
        /// whatever notation was selected before. The instances get a null parent.
        /// </summary>
        public static void Init(Units.eCoordinatesystem current_coordinatesystem)
        {
            switch (current_coordinatesystem)
            {
                default:
                    return;
                case Units.eCoordinatesystem.DDDDD:
                    coord_system = new csDDDDD(null);
                    break;
                case Units.eCoordinatesystem.DDMMM:
                    coord_system = new csDDMMM(null);
                    break;
                case Units.eCoordinatesystem.DDMMSS:
                    coord_system = new csDDMMSS(null);
                    break;
                case Units.eCoordinatesystem.UTM:
                    coord_system = new csUTM(null);
                    break;
            }
        }

        public static string ToStringCoo(Coordinate coo)
        {
            if (coord_system != null)
                return coord_system.ToString1(ref coo);

            return "";
        }


        /// <summary>
        /// en-US culture used by ParseAdd, so a token is always read with "." as the decimal point,
        /// whatever the current culture. ParseNumbers has already turned a decimal comma into ".".
        /// </summary>
        static System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");

        public enum eUnit { Degree, Meter, Gon };

        /// <summary>
        /// TryParse writes coo and returns whether the text matched this notation and the result
        /// lies within ±90 latitude and ±180 longitude. ToString1 renders latitude and longitude
        /// separated by a space.
        /// </summary>
        public interface ICoordinatesystem
        {
            string ToString1(ref Coordinate coo);
            bool TryParse(string value, ref Coordinate coo);
            Coordinatesystems.eUnit Unit { get; }
            string ToolTipCoordinate { get; }
        }

        internal class csDDDDD : ICoordinatesystem
        {
            Units Parent;

            public override string ToString()
            {
                return Units.eCoordinatesystem.DDDDD.ToString();
            }

            internal csDDDDD(Units _parent)
            {
                Parent = _parent;
            }

            /// <summary>
            /// Passes the value through HelperX.Fix180 first, then takes the hemisphere letter from
            /// the sign and prints the absolute value. For example, latitude -45.123456 in
            /// international mode gives "S 45.12346°". In short form the empty format string falls
            /// back to general formatting, so 45.5 gives "N 45.5°". The number uses the current
            /// culture.
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                HelperX.Fix180(ref value);
                double v = Math.Abs(value);
                string format = null;

                if (Coordinatesystems.Parent_ShortForm)
                    format = "";
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLat)
                    format = "00.00000";
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLon)
                    format = "000.00000";
                else
                    format = "0.00000";

                return HemisLetter(value, IsLatOrLon) + " " + v.ToString(format) + Units.Degree;
            }

            /// <summary>
            /// Needs exactly two numbers. The sign comes from ParseNumbers, so "S12.55 E12.4" gives
            /// -12.55 and 12.4. coo is written before the range check, so it keeps the values even
            /// when false is returned.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                List<double> ParseNumbers = Coordinatesystems.ParseNumbers(value);

                if (ParseNumbers.Count == 2)
                {
                    coo.Latitude = ParseNumbers[0];
                    coo.Longitude = ParseNumbers[1];

                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                else
                    return false;

            }

            public string ToString1(ref Coordinate coo)
            {
                return FormatDegree(coo.Latitude, Units.eLatLon.eLat) + " " + FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }

            public Coordinatesystems.eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get { return "DD.DDDDDD, sample: 45.12 12.3 or -45.4 12.4 or S12.55 E12.4°"; }
            }
        }


        internal class csDDMMM : ICoordinatesystem
        {
            Units Parent;

            public override string ToString()
            {
                return Units.eCoordinatesystem.DDMMM.ToString();
            }

            internal csDDMMM(Units _parent)
            {
                Parent = _parent;
            }

            /// <summary>
            /// Minutes are rounded to three decimals. If rounding reaches 60 they carry into the
            /// degree. For 12.9999999, the minutes come to 59.999994, which rounds to 60.000, so
            /// the result becomes 13° and 0 minutes.
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                string res = null;
                double v = Math.Abs(value);
                double minute = 0;
                string format1 = null;
                string format2 = null;

                minute = Math.Round((v - Math.Floor(v)) * 60, 3);
                if (minute >= 60)
                {
                    minute = 0;
                    v += 1;
                }

                if (Coordinatesystems.Parent_ShortForm)
                {
                    format1 = "0";
                    format2 = "";
                }
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLat)
                {
                    format1 = "00";
                    format2 = "00.000";
                }
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLon)
                {
                    format1 = "000";
                    format2 = "00.000";
                }
                else
                {
                    format1 = "0";
                    format2 = "0.000";
                }

                res = HemisLetter(value, IsLatOrLon) + " " + Math.Floor(v).ToString(format1) + Units.Degree;
                // In short form a zero minute part is left out, so 12.0 prints only "N 12°".
                if (minute > 0 || !Coordinatesystems.Parent_ShortForm)
                    res += " " + minute.ToString(format2) + "'";

                return res;
            }

            /// <summary>
            /// Needs four numbers: degrees and minutes for latitude, then for longitude. The
            /// minutes are added to the absolute degrees and the degree sign is applied afterwards.
            /// "-45 30 12 15" gives -45.5 and 12.25.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                List<double> ParseNumbers = Coordinatesystems.ParseNumbers(value);

                if (ParseNumbers.Count == 4)
                {
                    coo.Latitude = Math.Abs(ParseNumbers[0]) + ParseNumbers[1] / 60.0;
                    coo.Longitude = Math.Abs(ParseNumbers[2]) + ParseNumbers[3] / 60.0;
                    if (ParseNumbers[0] < 0)
                        coo.Latitude = -coo.Latitude;
                    if (ParseNumbers[2] < 0)
                        coo.Longitude = -coo.Longitude;
                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                else return false;

            }

            public string ToString1(ref Coordinate coo)
            {
                return FormatDegree(coo.Latitude, Units.eLatLon.eLat) + " " + FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }
            public Coordinatesystems.eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get { return "DD MM.MMM, sample: 45 1.12 12 2.3 or -45 2.4 12 4.4' or S12 4.55 E12° 4.4"; }
            }

        }


        internal class csDDMMSS : ICoordinatesystem
        {
            Units Parent;

            internal csDDMMSS(Units _parent)
            {
                Parent = _parent;
            }

            public override string ToString()
            {
                return Units.eCoordinatesystem.DDMMSS.ToString();
            }

            /// <summary>
            /// Unlike the DDMMM formatter, minutes are not rounded; only the seconds are, to one
            /// decimal. A rounded 60 seconds carries into the minutes, and that can push the
            /// minutes to 60 and carry into the degree. For 10.999999, the seconds come to 59.9964,
            /// which rounds to 60.0, so the result becomes "N 11° 0' 0.0"" in the default format.
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                string res = null;
                double deg = Math.Abs(value);
                double minute = 0;
                double sec = 0;
                string format1 = null;
                string format2 = null;
                string format3 = null;


                minute = (deg - Math.Floor(deg)) * 60;
                if (minute >= 60)
                {
                    minute = 0;
                    deg += 1;
                }

                sec = Math.Round((minute - Math.Floor(minute)) * 60, 1);
                if (sec >= 60)
                {
                    sec = 0;
                    minute += 1;
                }
                if (minute >= 60)
                {
                    minute = 0;
                    deg += 1;
                }

                if (Coordinatesystems.Parent_ShortForm)
                {
                    format1 = "0";
                    format2 = "0";
                    format3 = "";
                }
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLat)
                {
                    format1 = "00";
                    format2 = "00";
                    format3 = "00.0";
                }
                else if (Coordinatesystems.Parent_Settings_FormatInternational && IsLatOrLon == Units.eLatLon.eLon)
                {
                    format1 = "000";
                    format2 = "00";
                    format3 = "00.0";
                }
                else
                {
                    format1 = "0";
                    format2 = "0";
                    format3 = "0.0";
                }

                res = HemisLetter(value, IsLatOrLon) + " " + Math.Floor(deg).ToString(format1) + Units.Degree;

                // In short form the seconds are printed only inside the minutes branch, so they
                // appear only when the minutes are non-zero.
                if (minute > 0 || !Coordinatesystems.Parent_ShortForm)
                {
                    res += " " + Math.Floor(minute).ToString(format2) + "'";

                    if (sec > 0 || !Coordinatesystems.Parent_ShortForm)
                        res += " " + sec.ToString(format3) + "\"";
                }

                return res;
            }

            /// <summary>
            /// Needs six numbers: degrees, minutes and seconds for latitude and for longitude. The
            /// sign is taken only from each degree number.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                List<double> ParseNumbers = Coordinatesystems.ParseNumbers(value);

                if (ParseNumbers.Count == 6)
                {
                    coo.Latitude = Math.Abs(ParseNumbers[0]) + ParseNumbers[1] / 60.0 + ParseNumbers[2] / 3600.0;
                    coo.Longitude = Math.Abs(ParseNumbers[3]) + ParseNumbers[4] / 60.0 + ParseNumbers[5] / 3600.0;
                    if (ParseNumbers[0] < 0)
                        coo.Latitude = -coo.Latitude;
                    if (ParseNumbers[3] < 0)
                        coo.Longitude = -coo.Longitude;
                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                else
                    return false;

            }

            public string ToString1(ref Coordinate coo)
            {
                return FormatDegree(coo.Latitude, Units.eLatLon.eLat) + " " + FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }
            public Coordinatesystems.eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get { return "DD MM SS.S, sample: 45 3 1 12 4 2.3 or -45 4 2.4 12 10 4.4' or S12 10 4.55, E12°12'4.4\""; }
            }
        }

        /// <summary>
        /// Northing, Easting, Zone and Southern hold the result of the last parse or format call on
        /// this instance. Every call overwrites them, including calls on the shared instance kept
        /// by the static TryParse.
        /// </summary>
        public class csUTM : ICoordinatesystem
        {
            Units Parent;

            public double Northing { get; set; }
            public double Easting { get; set; }
            public Int32 Zone { get; set; }
            public Boolean Southern { get; set; }

            public override string ToString()
            {
                return Units.eCoordinatesystem.UTM.ToString();
            }

            private CoordinateTransformationFactory ctfac = new CoordinateTransformationFactory();
            private ICoordinateSystem wgs84geo = GeographicCoordinateSystem.WGS84;

            public csUTM(Units _parent)
            {
                Parent = _parent;
            }


            /// <summary>
            /// "." and "," are removed first, so grouped numbers such as "4.000.000" read as
            /// 4000000; any decimal fraction is merged into the digits too. A lone " s " is
            /// replaced by a space before tokenizing, because ParseNumbers would read 's' as a
            /// minus sign; 'n' already acts as a plain separator. "33 S 500000 4000000" gives zone
            /// 33, Southern true. "33S ..." is not recognized as southern, because the 's' then
            /// negates the following easting and the range check fails.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                value = value.Replace(".", "");
                value = value.Replace(",", "");

                List<double> ParseNumbers = Coordinatesystems.ParseNumbers(value.ToLower().Replace(" s ", " "));

                if (ParseNumbers.Count == 3)
                {
                    if (HelperX.IsBetween(ParseNumbers[2], 0, 10 * 1000 * 1000) &&
                        HelperX.IsBetween(ParseNumbers[1], 0, 1 * 1000 * 1000) && HelperX.IsBetween(ParseNumbers[0], 1, 60))
                    {
                        Northing = ParseNumbers[2];
                        Easting = ParseNumbers[1];
                        Zone = (int)ParseNumbers[0];
                        // Tested on the text with the separators removed but before the " s "
                        // replacement, so only an S with a space on each side marks the southern
                        // hemisphere.
                        Southern = value.ToLower().Contains(" s ");

                        coo = UTM2Latlon();

                        return true;
                    }
                    else
                        return false;
                }
                else return false;
            }

            /// <summary>
            /// Builds the transform from WGS84 geographic coordinates to the UTM zone (the second
            /// argument is true for the northern hemisphere) and inverts it, turning easting and
            /// northing into longitude and latitude. The result is ordered longitude first, so
            /// latlon[1], the latitude, is passed first.
            /// </summary>
            public Coordinate UTM2Latlon()
            {
                double[] latlon = new double[2];
                double[] coords = new double[] { Easting, Northing };
                ICoordinateSystem cs = ProjectedCoordinateSystem.WGS84_UTM(Zone, !Southern);
                ICoordinateTransformation trans = ctfac.CreateFromCoordinateSystems(wgs84geo, cs);
                IMathTransform invers = trans.MathTransform.Inverse();
                latlon = invers.Transform(coords);

                return new Coordinate(latlon[1], latlon[0]);
            }

            /// <summary>
            /// Brings the longitude back by one full turn if it is outside ±180. The zone comes
            /// from 6° bands starting at -180: longitude 9.2 gives floor(189.2 / 6) + 1 = 32. The
            /// hemisphere is southern for negative latitudes only.
            /// </summary>
            internal void LatLon2UTM(Coordinate wgs84coo)
            {
                if (wgs84coo.Longitude < -180)
                    wgs84coo.Longitude += 360;
                if (wgs84coo.Longitude > 180)
                    wgs84coo.Longitude -= 360;

                Zone = (int)(Math.Floor((wgs84coo.Longitude + 180) / 6) + 1);
                Southern = wgs84coo.Latitude < 0;

                double[] latlon = new double[2];
                double[] coords = new double[] { wgs84coo.Longitude, wgs84coo.Latitude };
                ICoordinateSystem cs = ProjectedCoordinateSystem.WGS84_UTM(Zone, !Southern);
                ICoordinateTransformation trans = ctfac.CreateFromCoordinateSystems(wgs84geo, cs);
                latlon = trans.MathTransform.Transform(coords);

                Easting = latlon[0];
                Northing = latlon[1];
            }

            /// <summary>
            /// Recomputes the UTM fields from coo, then prints the zone with two digits and easting
            /// and northing grouped in the current culture, with two spaces between them. For
            /// example, zone 5 prints as "05 N 500,000  5,000,000".
            /// </summary>
            public string ToString1(ref Coordinate coo)
            {
                LatLon2UTM(coo);
                return (Zone.ToString("00") + " " + (Southern ? "S" : "N") + " " + Easting.ToString("0,0") + "  " + Northing.ToString("0,0"));
            }

            internal void UTM2LatLon(ref Coordinate coo)
            {

            }
            public Coordinatesystems.eUnit Unit
            {
                get { return eUnit.Meter; }
            }

            public string ToolTipCoordinate
            {
                get { return "UTM, Zone N/S Easting Northing, sample:32 N 300000 5000000"; }
            }
        }

        /// <summary>
        /// Zero counts as north or east. For any eLatLon value other than eLat or eLon, the result
        /// is an empty string.
        /// </summary>
        private static string HemisLetter(double value, Units.eLatLon latorlon)
        {
            if (latorlon == Units.eLatLon.eLat)
            {
                if (value < 0)
                    return Units.LetterS;
                else
                    return Units.LetterN;
            }
            else if (latorlon == Units.eLatLon.eLon)
            {
                if (value < 0)
                    return Units.LetterW;
                else
                    return Units.LetterO;
            }
            else return "";
        }

        /// <summary>
        /// Splits free text into signed numbers. If the text has both '.' and ',' (not at the
        /// start), commas become separators; otherwise ',' is read as a decimal point, so "45,5
        /// 12,3" gives 45.5 and 12.3. Digits build up a token. A decimal mark is kept only after a
        /// digit. Any other character ends the token.
        /// </summary>
        private static List<double> ParseNumbers(string value)
        {
            List<double> ParseNumbers = new List<double>();

            if (!string.IsNullOrEmpty(value))
            {
                string s = "";
                int plus = 1;
                int posp = value.IndexOf(".");
                int posk = value.IndexOf(",");

                if (posp > 0 & posk > 0)
                    value = value.Replace(",", " ");


                foreach (char c in value.ToLower())
                {
                    switch (c)
                    {
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            s += c;
                            break;
                        case ',':
                        case '.':
                            if (!string.IsNullOrEmpty(s))
                                s += ".";
                            break;
                        // '-', 's' and 'w' end the current token with its current sign, then make
                        // the next number negative. A hemisphere letter therefore has to come
                        // before its number: "12.5S" keeps 12.5 positive. "S12 4.55 E12 4.4" gives
                        // -12, 4.55, 12, 4.4.
                        case '-':
                        case 's':
                        case 'w':
                            if (!string.IsNullOrEmpty(s))
                            {
                                ParseAdd(s, plus, ref ParseNumbers); s = "";
                            }
                            plus = -1;
                            break;
                        case '/':
                        case ' ':
                        case '°':
                        case '\'':
                        case '\"':
                        default:

                            if (!string.IsNullOrEmpty(s))
                            {
                                ParseAdd(s, plus, ref ParseNumbers);
                                // The sign resets to positive only after a number has been stored,
                                // so a sign letter followed by separators still applies to the
                                // next number.
                                plus = 1;
                                s = "";
                            }
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(s))
                {
                    ParseAdd(s, plus, ref ParseNumbers);
                }
            }

            return ParseNumbers;
        }

        /// <summary>
        /// Null or empty text counts as success with 0. Otherwise the text must hold exactly one
        /// number.
        /// </summary>
        public static bool ParseSingleNumbers(string value, ref double number)
        {
            if (string.IsNullOrEmpty(value))
            {
                number = 0;
                return true;
            }

            List<double> ParseNumbers = Coordinatesystems.ParseNumbers(value);

            if (ParseNumbers.Count == 1)
            {
                number = ParseNumbers[0];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The result of double.TryParse is ignored, so a token it cannot read, such as "1.2.3", is
        /// stored as 0. A zero that carries a minus sign is stored as -1e-11 instead, so that the
        /// "&lt; 0" sign tests in the degree parsers still see it: "S0 30 E12 0" then gives
        /// latitude -0.5.
        /// </summary>
        private static void ParseAdd(string s, int plusminus, ref List<double> ParseNumbers)
        {
            double dbl = 0;

            double.TryParse(s, System.Globalization.NumberStyles.Any, ci, out dbl);

            dbl = dbl * plusminus;
            if (dbl == 0)
                if (plusminus < 0)
                    dbl = -1e-11;

            ParseNumbers.Add(dbl);
        }

        /// <summary>
        /// The first parser that accepts the text wins, starting with the active notation. Because
        /// each parser needs a different count of numbers, at most one of the four can match a
        /// given text. Any exception turns into false; for example, null text makes the UTM
        /// parser's Replace call throw. On false, coo holds whatever the last parser that matched
        /// the count wrote, not necessarily the empty coordinate.
        /// </summary>
        public static bool TryParse(string value, ref Coordinate coo)
        {
            try
            {
                coo = Coordinate.Empty();

                if (coord_system != null && coord_system.TryParse(value, ref coo)) return true;
                if (cc1 == null) cc1 = new csDDDDD(null);
                if (cc1.TryParse(value, ref coo)) return true;
                if (cc2 == null) cc2 = new csDDMMM(null);
                if (cc2.TryParse(value, ref coo)) return true;
                if (cc3 == null) cc3 = new csDDMMSS(null);
                if (cc3.TryParse(value, ref coo)) return true;
                if (cc4 == null) cc4 = new csUTM(null);
                if (cc4.TryParse(value, ref coo)) return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Parsers created on first use and reused across calls. cc4's UTM fields change with every
        /// parse.
        /// </summary>
        private static ICoordinatesystem cc1;
        private static ICoordinatesystem cc2;
        private static ICoordinatesystem cc3;
        private static ICoordinatesystem cc4;
    }
}
