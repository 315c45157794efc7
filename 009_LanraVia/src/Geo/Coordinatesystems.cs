/*
 * Formats and parses geographic coordinates as text in several notations: decimal degrees, degrees
 * with decimal minutes, degrees-minutes-seconds, UTM, and meter grids built on Proj4. Init picks
 * one notation as the static current format. ToStringCoo, ToStringLat and ToStringLon use that
 * format for output. The static TryParse tries the current format first and then falls back to
 * lazily created degree and UTM parsers. Every parser runs its input through ParseNumbers and
 * recognizes its own notation by how many numbers come out. The static short-form and
 * international flags are read by the degree formatters at the moment they format, so they must be
 * set before output.
 */
using LanraVia.Maps.Projection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanraVia.Geo
{
    /// <summary>
    /// a coordinate can be any (latitude, longitude) or x1,x2 Coordinate class only stores latitude and longitude
    /// the latitude is y and longitude x, so you may store any, including the meters too
    /// </summary>
    public class Coordinatesystems
    {
        /// <summary>
        /// Fixed en-US culture used when turning number fragments into doubles, so '.' is the
        /// decimal separator whatever the thread culture is. ParseNumbers has already rewritten
        /// commas to '.' by the time fragments get here.
        /// </summary>
        static System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");

       

        /// <summary>
        /// the possible units
        /// </summary>
        public enum eUnit { Degree, Meter, Gon }

        /// <summary>
        /// an interface for a capsulated coordinate format
        /// </summary>
        public interface ICoordinatesystem
        {
            /// <summary>
            /// the text formatted coordinate for screen printing (not inclile the unit)
            /// </summary>
            /// <param name="coo">a valid Coordinate</param>
            /// <param name="trenner">what has to be between (height, width)?</param>
            /// <returns>the formatted text</returns>
            string ToString1(Coordinate coo, string trenner);
            /// <summary>
            /// the text for the tool tip to help the user
            /// </summary>
            string ToolTipCoordinate { get; }
            /// <summary>
            /// all try to convert a text in a capsulated format
            /// </summary>
            /// <param name="value">all good</param>
            /// <param name="coo">for the output</param>
            /// <returns></returns>
            bool TryParse(string value, ref Coordinate coo);
            /// <summary>
            /// one of eUnits
            /// </summary>
            eUnit Unit { get; }
            /// <summary>
            /// a list of normal grid sizes to help the user
            /// </summary>
            List<double> GridSíze { get; }
            /// <summary>
            /// for conversion
            /// </summary>
            Proj4 Proj4 { get; }
        }



        /// <summary>
        /// because the settings parameter are not available here, store some parameter temporary
        /// which are still available as long as current is available
        /// </summary>
        internal static bool Parent_Settings_FormatInternational;
        /// <summary>
        /// Both static flags are read inside the degree formatters on every call. Short form wins
        /// over the international setting. International pads the degrees to two digits for
        /// latitude and three for longitude. A change affects the next formatted string, not
        /// strings already produced.
        /// </summary>
        internal static bool Parent_ShortForm;

        /// <summary>
        /// The format chosen by Init. While it is null, ToStringCoo returns an empty string and
        /// TryParse goes straight to the fallbacks.
        /// </summary>
        private static ICoordinatesystem _current;

        /// <summary>
        /// Fallback parsers for decimal degrees, degree-minutes, degree-minutes-seconds and UTM.
        /// TryParse creates each one on first use and reuses it afterwards.
        /// </summary>
        private static ICoordinatesystem cc1;
        private static ICoordinatesystem cc2;
        private static ICoordinatesystem cc3;
        private static ICoordinatesystem cc4;

        /// <summary>
        /// init the system dependant from Units (sorry for naming)
        /// </summary>
        public static void Init(Units.eCoordinatesystem current_coordinatesystem)
        {
            // Each case replaces the current format. French, Metergrid, MGRS and any value not
            // listed leave _current as it was, so an earlier choice, or null, stays in effect.
            switch (current_coordinatesystem)
            {
                case Units.eCoordinatesystem.DDDDD:
                    // The degree and UTM formats get a null parent here; their formatting reads
                    // the static flags.
                    _current = new DDDDD(null);
                    break;
                case Units.eCoordinatesystem.DDMMM:
                    _current = new DDMMM(null);
                    break;
                case Units.eCoordinatesystem.DDMMSS:
                    _current = new DDMMSS(null);
                    break;
                case Units.eCoordinatesystem.UTM:
                    _current = new UTM(null);
                    break;
                case Units.eCoordinatesystem.CH1903:
                    _current = new CH1903();
                    break;
                case Units.eCoordinatesystem.GaussLorradex3:
                    _current = new GaussLorradex();
                    break;
                case Units.eCoordinatesystem.AustriaM28:
                    _current = new AustriaM28();
                    break;
                case Units.eCoordinatesystem.AustriaM31:
                    _current = new AustriaM31();
                    break;
                case Units.eCoordinatesystem.AustriaM34:
                    _current = new AustriaM34();
                    break;

                case Units.eCoordinatesystem.NZ:
                    // New Zealand is built straight from MeterProj4. It is given its Proj4
                    // parameter, the input prefix "NZ", a tooltip and a display name, the same way
                    // the named subclasses below are.
                    _current = new MeterProj4("EPSG:2193", "NZ", "New Zealand TM200r", "New Zealand TM200");
                    break;
                case Units.eCoordinatesystem.French:
                case Units.eCoordinatesystem.Metergrid:
                case Units.eCoordinatesystem.MGRS:
                    break;
            }
        }

        /// <summary>
        /// a tricky way do create a address string which can read by geocoding service
        /// </summary>
        public static string ToStringCoo(Coordinate coo)
        {
            // Invalid coordinates print as "-" before any format is consulted.
            if (!Coordinate.IsCoordinateOk(coo)) { return "-"; };
            // Pixel coordinates bypass the current format. Longitude is written as x and latitude
            // as y, each rounded to a whole number, so longitude 12.6 and latitude 3.2 give "x=13
            // y=3".
            if (coo.Unit == Units.eUnits.CoordinatePixel)
            {
                return string.Format("x={0} y={1}", coo.Longitude.ToString("0"), coo.Latitude.ToString("0"));
            }

            // A single space goes between the two halves.
            if (_current != null)
                return _current.ToString1(coo, " ");

            return "";
        }

        /// <summary>
        /// Formats a latitude alone: a coordinate whose other value is zero is formatted with a tab
        /// between the halves, and the text before the first tab is kept. This relies on the
        /// current format putting the separator only between latitude and longitude, as the degree
        /// formats do, and on Init having set a current format.
        /// </summary>
        public static string ToStringLat(double lat)
        {
            char trenner = '\t';
            Coordinate c = new Coordinate(lat, 0);
            string[] parts = _current.ToString1(c, trenner.ToString()).Split(trenner);
            return (parts.FirstOrDefault());
        }

        /// <summary>
        /// Mirror of ToStringLat: the longitude is the text after the last tab, which for the
        /// degree formats is the longitude half.
        /// </summary>
        public static string ToStringLon(double lon)
        {
            char trenner = '\t';
            Coordinate c = new Coordinate(0, lon);
            string[] parts = _current.ToString1(c, trenner.ToString()).Split(trenner);
            return parts.LastOrDefault();
        }

        public static ICoordinatesystem Current { get => _current; }


        /// <summary>
        /// helper zu encode N/S/O/W in fromatting text
        /// </summary>
        /// <param name="latlon"></param>
        /// <returns></returns>
        static private string HemisLetter(double value, Units.eLatLon latorlon)
        {
            // Zero and positive values get the north or east letter; only strictly negative values
            // get south or west. Any other kind of value gets an empty string.
            if (latorlon == Units.eLatLon.eLat) return (value < 0) ? Units.LetterS : Units.LetterN;
            if (latorlon == Units.eLatLon.eLon) return (value < 0) ? Units.LetterW : Units.LetterO;
            return "";
        }

        /// <summary>
        /// helper to analyse the input string and parse all numbers in a list
        /// decimal point must be written as "," or "." only
        /// so "42.345,33" would be converted to "42","345","33"
        /// 
        /// signs before or after number are transfered to the nearest number in the list 
        /// so "23.2-12.1" will be converted to "23.2", "-12.1"
        /// </summary>
        /// <param name="value">any text</param>
        /// <returns></returns>
        public static List<double> ParseNumbers(string value)
        {
            List<double> retval = new List<double>();
            if (!string.IsNullOrEmpty(value))
            {
                string part = "";
                int plusminus = 1; //default
                int punktpos = value.IndexOf("."); // ","   "42.55, 12.33"  ","="
                int kommapos = value.IndexOf(","); // "." 
                // Applies when the text contains both a '.' and a ',', neither at position 0.
                // Commas then only separate numbers, so "42.55, 12.33" becomes "42.55  12.33" and
                // yields 42.55 and 12.33. With commas only, each comma later becomes a decimal
                // point, so "42,55 12,33" yields the same two numbers.
                if (punktpos > 0 & kommapos > 0)
                {
                    value = value.Replace(",", " "); //kein tausender punkt
                }
                // Lower-casing lets letters such as N, S or E act as plain separators in the
                // default branch.
                string s = value.ToLower();
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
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
                            part += c;
                            break;
                        case ',':
                        case '.':
                            // A separator becomes a decimal point only after at least one digit.
                            // So ".5" is read as 5, and a comma left between numbers is ignored.
                            if (!string.IsNullOrEmpty(part)) part += ".";
                            break;
                        // A minus ends the current fragment with its old sign and makes the next
                        // number negative. Trace "23.2-12.1": 23.2 is added at the '-', the sign
                        // flips, and 12.1 is added at the end as -12.1. A minus after the last
                        // number has nothing to apply to and is dropped.
                        case '-':
                            if (!string.IsNullOrEmpty(part))
                            {
                                ParseAdd(part, plusminus, ref retval);
                                part = "";
                            }
                            plusminus = -1;
                            break;
                        // Any other character ends a fragment and resets the sign, but only when a
                        // fragment was open. In "- 5" the space comes before any digit, so the
                        // sign survives and the result is -5. In "-5 6" the space after 5 resets
                        // it, so 6 stays positive.
                        default:
                            if (!string.IsNullOrEmpty(part))
                            {
                                ParseAdd(part, plusminus, ref retval);
                                plusminus = 1;
                                part = "";
                            }
                            break;
                    }
                }
                // Adds a number that runs to the end of the text.
                if (!string.IsNullOrEmpty(part)) ParseAdd(part, plusminus, ref retval);
            }
            return retval;
        }

        /// <summary>
        /// Empty input counts as success with 0. Otherwise exactly one number must be found: "12
        /// 13" or "abc" return false and leave number unchanged.
        /// </summary>
        public static bool ParseSingleNumbers(string value,ref double number)
        {
            if (string.IsNullOrEmpty(value))
            {
                number = 0;
                return true;
            }
            List<double> numbers = ParseNumbers(value);
            if(numbers.Count==1)
            {
                number = numbers[0];
                return true;
            }
            return false;
        }

        private static void ParseAdd(string s, int plusminus, ref List<double> ParseNumbers)
        {
            double d = 0;
            // Fragments hold only digits and '.'. The result of TryParse is not checked, so a
            // fragment that does not parse is added as 0.
            double.TryParse(s, NumberStyles.Any, ci, out d);
            d *= plusminus;
            // A negative zero compares equal to 0 and would lose its sign, so it is stored as
            // -0.00000000001 instead. The degree parsers test parsed[0] < 0, so "-0 30 10 0" still
            // gives a latitude of about -0.5.
            if ((d == 0) && (plusminus < 0)) d = -0.00000000001;
            ParseNumbers.Add(d);
        }

        /// <summary>
        /// Attempts run in this order: the current format, then decimal degrees (two numbers),
        /// degree-minutes (four), degree-minutes-seconds (six) and UTM (three). The current format
        /// decides ambiguous input. With a meter grid current, "45.12 12.3" loses its points,
        /// becomes 4512 and 123, and is taken as grid meters. Any exception from a parser or
        /// projection ends the attempt with false.
        /// </summary>
        public static bool TryParse(string value, ref Coordinate coo)
        {
            try
            {
                coo = Coordinate.Empty;
                if (string.IsNullOrEmpty(value)) return false;
                if (_current != null)
                {
                    if (_current.TryParse(value, ref coo)) return true;
                }

                if (cc1 == null) cc1 = new DDDDD(null);
                if (cc1.TryParse(value, ref coo)) return true;

                if (cc2 == null) cc2 = new DDMMM(null);
                if (cc2.TryParse(value, ref coo)) return true;

                if (cc3 == null) cc3 = new DDMMSS(null);
                if (cc3.TryParse(value, ref coo)) return true;

                if (cc4 == null) cc4 = new UTM(null);
                if (cc4.TryParse(value, ref coo)) return true;
            }
            catch (Exception)
            { 
            }
            return false;
        }



        /// <summary>
        /// capsulate for degree/grad/decimal Format
        /// </summary>
        internal class DDDDD : ICoordinatesystem
        {
            Units Parent;
            public Proj4 Proj4 { get; private set; }
            public override string ToString()
            {
                return "DDDDD";
            }

            /// <summary>
            /// Candidate grid spacings in degrees, from a thousandth of a degree up to 45.
            /// </summary>
            public List<double> GridSíze { get; } = new List<double>() { 0.001, 0.002, 0.005, 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 45 };

            internal DDDDD(Units _parent)
            {
                Parent = _parent;
            }

            /// <summary>
            /// The value passes through HelperX.Fix180 first; both the hemisphere letter and the
            /// magnitude use the result. With neither flag, latitude -12.3456789 gives the letter
            /// S, a space, "12.34568" and Units.Degree. With the international flag, 5.5 prints as
            /// "05.50000" for a latitude and "005.50000" for a longitude. Short form uses the
            /// general format, e.g. "5.5".
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                HelperX.Fix180(ref value);

                double valueABS = Math.Abs(value);

                string formatter = null;
                if (Parent_ShortForm) formatter = "";
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLat)) formatter = "00.00000";
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLon)) formatter = "000.00000";
                else formatter = "0.00000";

                return string.Format("{0} {1}{2}", HemisLetter(value, IsLatOrLon), valueABS.ToString(formatter), Units.Degree);
            }


            /// <summary>
            /// Needs exactly two numbers. Trace "S12.55 E12.4": 12.55 and 12.4 are found, the 's'
            /// makes latitude -12.55, and longitude stays 12.4. Latitude and longitude are written
            /// into coo before the range check, even when it then returns false.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                //DDDDD DDDDD
                //DDDDD DDDDD
                //DDDDD DDDDD
                //-DDDDD -DDDDD
                //X -DDDDD 
                //X DDDDD 
                //X DDDDD
                List<double> parsed = ParseNumbers(value);
                if (parsed.Count == 2) //ddddd
                {
                    coo.Latitude = Math.Abs(parsed[0]);
                    coo.Longitude = Math.Abs(parsed[1]);
                    // A hemisphere letter anywhere in the text counts, alongside a minus sign on
                    // the number itself.
                    if ((parsed[0] < 0) || (value.ContainsCaseInvariant("s"))) coo.Latitude = -coo.Latitude;
                    if ((parsed[1] < 0) || (value.ContainsCaseInvariant("w"))) coo.Longitude = -coo.Longitude;
                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                return false;
            }


            public string ToString1(Coordinate coo, string trenner)
            {
                // A null coordinate gives empty text.
                if (coo == null) return string.Empty;

                return FormatDegree(coo.Latitude, Units.eLatLon.eLat) + trenner +
                    FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }

            public eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get
                {
                    return "DD.DDDDDD, sample: 45.12 12.3 or -45.4 12.4 or S12.55 E12.4°";
                }
            }
        }

        /// <summary>
        /// capsulate for degree min.min/gad min.min/decimal degree
        /// </summary>
        internal class DDMMM : ICoordinatesystem
        {
            Units Parent;
            public Proj4 Proj4 { get; private set; }
            public override string ToString()
            {
                return "DDMMM";
            }

            public List<double> GridSíze { get; } = new List<double>() { 0, 0, 0.005, 0, 0, 0.05, 0, 0, 0.5, 1, 2, 5, 10, 20, 45 };

            internal DDMMM(Units _parent)
            {
                Parent = _parent;
            }

            /// <summary>
            /// Minutes are the fractional degrees times 60, rounded to three decimals; if rounding
            /// reaches 60, a degree is carried. 45.12 gives 45 and 7.200 minutes: Units.Degree
            /// follows the degrees and an apostrophe follows the minutes. 12.9999999 gives
            /// 59.999994 minutes, which rounds to 60, so it prints 13 degrees and 0 minutes.
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                //https://de.wikipedia.org/wiki/Geografisches_Koordinatensystem := °geo.°decimal'decimal''decimal
                string retval = null;
                double valueABS = Math.Abs(value);
                double minutes = 0;
                string formatter0 = null;
                string formatter1 = null;

                minutes = Math.Round((valueABS - Math.Floor(valueABS)) * 60, 3);
                if (minutes >= 60)
                {
                    minutes = 0; valueABS++;
                }

                // Short form writes minutes in the general format and drops them when zero.
                // International pads the degrees to two or three digits and the minutes to
                // "00.000".
                if (Parent_ShortForm) { formatter0 = "0"; formatter1 = ""; }
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLat)) { formatter0 = "00"; formatter1 = "00.000"; }
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLon)) { formatter0 = "000"; formatter1 = "00.000"; }
                else { formatter0 = "0"; formatter1 = "0.000"; }

                retval = string.Format("{0} {1}{2}", HemisLetter(value, IsLatOrLon), Math.Floor(valueABS).ToString(formatter0), Units.Degree);

                if ((minutes > 0 || !Parent_ShortForm)) retval += string.Format(" {0}'", minutes.ToString(formatter1));
                return retval;
            }

            /// <summary>
            /// Needs four numbers: degrees and decimal minutes for each axis. Only the degree
            /// numbers are checked for a minus. Trace "S12 4.55 E12 4.4": 12, 4.55, 12 and 4.4 are
            /// found. Latitude 12 + 4.55/60 = 12.07583 is negated by the S, and longitude is
            /// 12.07333.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                List<double> parsed = ParseNumbers(value);
                if (parsed.Count == 4) //DDDD MLMLMLML DDDD MLMLMLML
                {
                    coo.Latitude = Math.Abs(parsed[0]) + parsed[1] / 60;
                    coo.Longitude = Math.Abs(parsed[2]) + parsed[3] / 60;
                    if ((parsed[0] < 0) || (value.ContainsCaseInvariant("s"))) coo.Latitude = -coo.Latitude;
                    if ((parsed[2] < 0) || (value.ContainsCaseInvariant("w"))) coo.Longitude = -coo.Longitude;
                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                return false;
            }


            public string ToString1(Coordinate coo, string trenner)
            {
                return
                    FormatDegree(coo.Latitude, Units.eLatLon.eLat) + trenner +
                    FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }

            public eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get
                {
                    return "DD MM.MMM, sample: 45 1.12 12 2.3 or -45 2.4 12 4.4' or S12 4.55 E12° 4.4";
                }
            }
        }

        /// <summary>
        /// degtree min sec  s.s
        /// </summary>
        internal class DDMMSS : ICoordinatesystem
        {
            Units Parent;
            public Proj4 Proj4 { get; private set; }

            public List<double> GridSíze { get; } = new List<double>() { 0, 0, 0, 0, 0, 0, 0, 0, 0.05, 0, 0, 0.5, 1, 2, 5, 10, 20, 45 };

            internal DDMMSS(Units _parent)
            {
                Parent = _parent;
            }
            public override string ToString()
            {
                return "DDMMSS";
            }
            /// <summary>
            /// Minutes stay unrounded; only the seconds are rounded to one decimal, so carries run
            /// from seconds to minutes to degrees. Trace 10.9999999: minutes are 59.999994 and
            /// seconds 59.99964, which round to 60.0. The seconds become 0, the minutes pass 60 and
            /// are reset to 0, and the degrees become 11, printing 11, 0 and 0.0. For 45.5125 the
            /// parts are 45, 30 and 45.0.
            /// </summary>
            string FormatDegree(double value, Units.eLatLon IsLatOrLon)
            {
                //https://de.wikipedia.org/wiki/Geografisches_Koordinatensystem := °geo.°decimal'decimal''decimal
                string retval = null;
                double valueABS = Math.Abs(value);
                double minutes = 0;
                double seconds = 0;
                string formatter0 = null;
                string formatter1 = null;
                string formatter2 = null;

                minutes = (valueABS - Math.Floor(valueABS)) * 60;
                if (minutes >= 60)
                {
                    minutes = 0;
                    valueABS++;
                }

                seconds = Math.Round((minutes - Math.Floor(minutes)) * 60, 1);
                if (seconds >= 60)
                {
                    seconds = 0;
                    minutes++;
                }

                if (minutes >= 60)
                {
                    minutes = 0;
                    valueABS++;
                }

                // Short form uses the general format for seconds. International pads the degrees
                // to two or three digits, minutes to two, and seconds to "00.0".
                if (Parent_ShortForm) { formatter0 = "0"; formatter1 = "0"; formatter2 = ""; }
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLat)) { formatter0 = "00"; formatter1 = "00"; formatter2 = "00.0"; }
                else if (Parent_Settings_FormatInternational && (IsLatOrLon == Units.eLatLon.eLon)) { formatter0 = "000"; formatter1 = "00"; formatter2 = "00.0"; }
                else { formatter0 = "0"; formatter1 = "0"; formatter2 = "0.0"; }

                retval = string.Format("{0} {1}{2}", HemisLetter(value, IsLatOrLon), Math.Floor(valueABS).ToString(formatter0), Units.Degree);

                // In short form, minutes appear only when nonzero, and seconds only when nonzero
                // and only inside the minutes part.
                if ((minutes > 0 || !Parent_ShortForm))
                {
                    retval += string.Format(" {0}'", Math.Floor(minutes).ToString(formatter1));
                    if (seconds > 0 || !Parent_ShortForm)
                        retval += string.Format(" {0}\"", seconds.ToString(formatter2));
                }
                return retval;
            }

            /// <summary>
            /// Needs six numbers. "45 30 45 12 0 0" gives 45 + 30/60 + 45/3600 = 45.5125 and 12.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
                List<double> parsed = ParseNumbers(value);
                if (parsed.Count == 6) //DDDD MM SS.SS DDDD MM SS.SS
                {
                    coo.Latitude = Math.Abs(parsed[0]) + parsed[1] / 60 + parsed[2] / 3600;
                    coo.Longitude = Math.Abs(parsed[3]) + parsed[4] / 60 + parsed[5] / 3600;
                    if ((parsed[0] < 0) || (value.ContainsCaseInvariant("s"))) coo.Latitude = -coo.Latitude;
                    if ((parsed[3] < 0) || (value.ContainsCaseInvariant("w"))) coo.Longitude = -coo.Longitude;
                    return HelperX.IsBetween(coo.Latitude, -90, 90) && HelperX.IsBetween(coo.Longitude, -180, 180);
                }
                return false;
            }


            public string ToString1(Coordinate coo, string trenner)
            {
                return
                    FormatDegree(coo.Latitude, Units.eLatLon.eLat) + trenner +
                    FormatDegree(coo.Longitude, Units.eLatLon.eLon);
            }

            public eUnit Unit
            {
                get { return eUnit.Degree; }
            }

            public string ToolTipCoordinate
            {
                get
                {
                    return "DD MM SS.S, sample: 45 3 1 12 4 2.3 or -45 4 2.4 12 10 4.4' or S12 10 4.55, E12°12'4.4\"";
                }
            }
        }

        /// <summary>
        /// Converts between UTM text and latitude/longitude through a Proj4 projection built per
        /// zone. Zone, Southern, Easting, Northing and Proj4 hold the result of the latest parse or
        /// format and are overwritten on every call.
        /// </summary>
        internal class UTM : ICoordinatesystem
        {
            Units _parent;
            public Proj4 Proj4 { get; private set; }
            public double Northing { get; set; }
            public double Easting { get; set; }
            public int Zone { get; set; }
            public bool Southern { get; set; }

            /// <summary>
            /// Candidate grid spacings in meters.
            /// </summary>
            public List<double> GridSíze { get; } = new List<double>() { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000 };

            public UTM(Units parent)
            {
                _parent = parent;
            }

            public override string ToString()
            {
                return "UTM";
            }


            //462626 / 5325986 / 15U / N 
            //Swisstopo 
            //606782 / 128114 + 2000000 bzw. + 1000000 
            public bool TryParse(string value, ref Coordinate coo)
            {
                // Points and commas are removed as thousands separators, so "300.000" becomes
                // 300000.
                value = value.Replace(".", "");
                value = value.Replace(",", "");
                List<double> parsed = ParseNumbers(value);
                // Expected order is zone 1 to 60, then easting up to 1,000,000, then northing up
                // to 10,000,000. The tooltip sample "32 N 300000 5000000" yields 32, 300000 and
                // 5000000; the N only acts as a separator.
                if (parsed.Count == 3 && HelperX.IsBetween(parsed[2],0,10000000) && HelperX.IsBetween(parsed[1],0,1000000) && HelperX.IsBetween(parsed[0],1,60)) //32 20033210 412345
                {
                    Northing = parsed[2];
                    Easting = parsed[1];
                    Zone = (int)parsed[0];
                    // Southern only for an s with a space on both sides. "32 S 300000 5000000" is
                    // southern, but "32S 300000 5000000" is read as northern.
                    Southern = value.ToLower().Contains(" s ");
                    coo = UTM2Latlon();
                    return true;
                }
                return false;
            }

            private Coordinate UTM2Latlon()
            {
                // Builds a WGS84 UTM projection string for the zone, adding +southern for the
                // southern hemisphere, and keeps the projection in Proj4.
                string sb = string.Format("+proj=utm +ellps=WGS84 +zone={0} {1}", Zone.ToString(), (Southern ? "+southern" : ""));
                Proj4 = Proj4.CreateProj4(sb);
                return Proj4.XY2LatLon(Easting, Northing);
            }

            internal void LatLon2UTM(Coordinate wgs84coo)
            {
                //-180 /180
                if (wgs84coo.Longitude < -180) wgs84coo.Longitude += 360;
                if (wgs84coo.Longitude > 180) wgs84coo.Longitude -= 360;
                // Zones are 6-degree bands counted from -180. Longitude 9.5 gives floor(189.5 / 6)
                // + 1 = 32. Before this, one shift of 360 moves the longitude into -180..180.
                Zone = (int)(Math.Floor((wgs84coo.Longitude + 180) / 6) + 1);
                Southern = wgs84coo.Latitude < 0;
                string sb = string.Format("+proj=utm +ellps=WGS84 +zone={0} {1}", Zone.ToString(), (Southern ? "+southern" : ""));
                Proj4 = Proj4.CreateProj4(sb);
                double x, y;
                Proj4.LatLon2XY(wgs84coo.Latitude, wgs84coo.Longitude, out x, out y);
                Easting = x;
                Northing = y;
            }

            /// <summary>
            /// Fills the zone fields from the coordinate. It then joins, with the separator, the
            /// two-digit zone, N or S, the easting, an empty field and the northing. "0,0" rounds
            /// to whole meters and groups thousands with the current culture's separator: zone 5 in
            /// the north with easting 500000 prints "05", "N" and "500,000" under en-US.
            /// </summary>
            public string ToString1(Coordinate coo, string trenner)
            {
                //UTM Zone N/S Easting / Northing
                LatLon2UTM(coo);

                return
                    Zone.ToString("00") + trenner + (Southern ? "S" : "N") + trenner +
                    Easting.ToString("0,0") + trenner + trenner +
                    Northing.ToString("0,0");
            }

            internal void UTM2LatLon(ref Coordinate coo)
            {
            }

            public eUnit Unit
            {
                get { return eUnit.Meter; }
            }

            public string ToolTipCoordinate
            {
                get
                {
                    return "UTM, Zone N/S Easting Northing, sample:32 N 300000 5000000";
                }
            }
        }

        /// <summary>
        /// capsulate for meters Northing/Easting
        /// </summary>
        /// 
        public class GaussLorradex : MeterProj4
        {
            /// <summary>
            /// Each subclass only passes a Proj4 EPSG parameter, the input prefix, the tooltip text
            /// and the display name to MeterProj4.
            /// </summary>
            public GaussLorradex() : base("EPSG:31467", "GK3", "GK3, rechts hoch in meter", "Gauss Kruger 3 Deutschland") { }
        }
        internal class AustriaM28 : MeterProj4
        {
            public AustriaM28() : base("EPSG:31257", "M28", "M28, rechts hoch in meter", "BMN Austria M28") { }
        }
        internal class AustriaM31 : MeterProj4
        {
            public AustriaM31() : base("EPSG:31258", "M31", "M31, rechts hoch in meter", "BMN Austria M31") { }
        }
        internal class AustriaM34 : MeterProj4
        {
            public AustriaM34() : base("EPSG:31259", "M34", "M34, rechts hoch in meter", "BMN Austria M34") { }
        }
        internal class CH1903 : MeterProj4
        {
            public CH1903() : base("EPSG:21781", "CH", "Swissgrid ch1903, rechts hoch in meter", "CH1903/LV03") { }
        }

        /// <summary>
        /// Meter grid defined by a Proj4 parameter string. Output projects latitude/longitude to x
        /// and y. Input strips separators and the prefix, then projects back.
        /// </summary>
        public class MeterProj4 : ICoordinatesystem
        {

            private string _prefix;
            private string _name;
            public Proj4 Proj4 { get; private set; }

            public List<double> GridSíze { get; } = new List<double>() { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000 };

            /// <summary>
            /// see gis.stackoverflow for more examples
            /// </summary>
            /// <param name="proj4params"></param>
            /// <param name="prefix">every input should start with prefix, otherwise not parsed</param>
            public MeterProj4(string proj4params, string prefix, string tooltip, string name)
            {
                // The projection is created once per instance and reused in both directions.
                Proj4 = Proj4.CreateProj4(proj4params);
                _prefix = prefix;
                _name = name;
                ToolTipCoordinate = tooltip;
            }

            public string ToolTipCoordinate { get; private set; }

            public eUnit Unit => eUnit.Meter;

            public override string ToString()
            {
                return _name;
            }

            /// <summary>
            /// The text is always the prefix, x and y separated by spaces, with "#,#" grouping in
            /// the current culture and no decimals. Prefix "CH" with x 600000 and y 200000 gives
            /// "CH 600,000 200,000" under en-US.
            /// </summary>
            public string ToString1(Coordinate coo, string trenner)
            {
                Proj4.LatLon2XY(coo.Latitude, coo.Longitude, out double x, out double y);
                //https://stackoverflow.com/questions/16636723/how-to-convert-longitude-and-latitude-to-projected-coordinates-without-a-library
                return string.Format("{0} {1} {2}", _prefix, x.ToString("#,#"), y.ToString("#,#")).Trim();
            }
            /// <summary>
            /// Points and commas are dropped, then the prefix, matched case-sensitively. "GK3
            /// 3.500.000 5.400.000" becomes x 3500000 and y 5400000. With "gk3" the prefix stays,
            /// its 3 becomes a third number, and parsing fails. Input without a prefix is accepted
            /// too, and any two numbers are projected without a range check.
            /// </summary>
            public bool TryParse(string value, ref Coordinate coo)
            {
 
                value = value.Replace(".", "");
                value = value.Replace(",", "");
                value = value.Replace(_prefix, "");
                value = value.Trim();
                List<double> parsed = ParseNumbers(value);
                if (parsed.Count == 2) // " 234.434.434 "
                {
                    Coordinate x = Proj4.XY2LatLon(parsed[0], parsed[1]);
                    coo.Latitude = x.Latitude;
                    coo.Longitude = x.Longitude;
                    return true;
                }
                return false;
            }
        }
    }
}
