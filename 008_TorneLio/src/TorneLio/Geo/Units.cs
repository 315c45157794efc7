/*
 * Turns metric values into display text for distances, speeds, altitudes, areas, courses, compass
 * directions, durations, memory sizes and timestamps. Init reads an eUnits flag set into static
 * factors and unit labels, and the ToString methods divide by those factors. Init must therefore
 * run before them, and each call changes the output for the whole process. Inputs are meters,
 * km/h, square meters and degrees. Each factor is the metric amount of one chosen unit, such as km
 * per mile.
 */
using System;

using System.Globalization;
using TorneLio.Localization;

namespace TorneLio.Geo
{
    public class Units
    {
        #region Item public static

        public const double MILE2KM = 1.609344;
        public const double MS2KMH = 3.6;
        public const double SEAMILE2KM = 1.852;
        public const double FEET2METER = 0.3048;


        /// <summary>
        /// für ToString von Course (Richtungswinkel) wird:
        /// 0: Kein Zusatz, 270
        /// 1: eine Zahlen, 270.2
        /// </summary>
        private static int course_decimals;

        private static double area_fact;
        private static string area_text;
        private static string area_capt;

        private static double dist_fact;
        private static string dist_text;
        private static string dist_capt;

        private static double speed_fact;
        private static string speed_text;
        private static string speed_capt;

        private static double alt_fact;
        private static double alt_fact_1;
        private static string alt_text;
        private static string alt_capt;
        private static string course_text;
        private static string course_capt;

        public static string Degree = "°";
        public static string LetterN = "N";
        public static string LetterS = "S";
        /// <summary>
        /// The east letter is the first character of the localized east word, upper-cased.
        /// HemisLetter also uses it for non-negative longitudes.
        /// </summary>
        public static string LetterO = AppResources.CoordinatesEast.Substring(0, 1).ToUpper();
        public static string LetterW = "W";

        #endregion

        /// <summary>
        /// Within each group the flags are tested in order, so if several are set the last matching
        /// one wins. A group with no flag set keeps its earlier values, which are 0 or null before
        /// the first Init.
        /// </summary>
        public static void Init(eUnits current_units)
        {
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistKilometer))
            { dist_text = "km"; dist_fact = 1.0; }
            // dist_fact is kilometers per display unit. For meters that is 1/1000, so
            // ToStringDist's division gives meters back.
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistMeter))
            { dist_text = "m"; dist_fact = 1.0f / 1000.0f; }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistMiles))
            { dist_text = "mi"; dist_fact = MILE2KM; }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistNauticmiles))
            { dist_text = "nm"; dist_fact = SEAMILE2KM; }

            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedKilometerHour))
            { speed_text = "km/h"; speed_fact = 1.0; }
            // speed_fact is km/h per display unit: 36 km/h divided by 3.6 gives 10 m/s.
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedMeterSecond))
            { speed_text = "ms"; speed_fact = 3.6f; }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedMilesHour))
            { speed_text = "mp/h"; speed_fact = MILE2KM; }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedKnots))
            { speed_text = "kt"; speed_fact = SEAMILE2KM; }

            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AltMeter))
            {
                // alt_fact is meters per display unit. alt_fact_1 holds the other factor:
                // FEET2METER in meter mode and 1.0 in feet mode.
                alt_text = "m";
                alt_fact = 1.0;
                alt_fact_1 = FEET2METER;
            }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AltFeet))
            {
                alt_text = "ft";
                alt_fact = Units.FEET2METER;
                alt_fact_1 = 1.0;
            }

            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.CourseRound0))
                course_decimals = 0;

            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.CourseRound1))
                course_decimals = 1;

            // area_fact is square kilometers per display unit: hectare 1/100, are 1/10000, square
            // meter 1/1000000.
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareKilometer))
            {
                area_text = "km^2"; area_fact = 1.0;
            }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareMeter))
            {
                area_text = "m^2"; area_fact = 1.0 / 1000000.0;
            }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaAr))
            {
                area_text = "ar"; area_fact = 1.0 / 10000.0;
            }
            if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaHectar))
            {
                area_text = "ha"; area_fact = 1.0 / 100.0;
            }
        }

        public enum eCoordinatesystem { DDDDD, DDMMM, DDMMSS, UTM, French, Metergrid, MGRS };

        /// <summary>
        /// HemisLetter acts only on eLat and eLon.
        /// </summary>
        public enum eLatLon { eLat, eLon, eLatLon, eRechts, eHoch };

        public enum eSizeUnit { Auto, Bytes, Kilobytes, Megabytes, Gigabytes };

        #region double to String ##################################################################################

        public static string DistText
        {
            get { return dist_text; }
        }
        public static string SpeedText
        {
            get { return speed_text; }
        }
        public static string AltText
        {
            get { return alt_text; }
        }
        public static string AreaText
        {
            get { return area_text; }
        }
        public static double DistFactor
        {
            get { return dist_fact; }
        }
        public static double SpeedFactor
        {
            get { return speed_fact; }
        }
        public static double AltFactor
        {
            get { return alt_fact; }
        }
        public static double AltFactor1
        {
            get { return alt_fact_1; }
        }
        public static double AreaFactor
        {
            get { return area_fact; }
        }

        /// <summary>
        /// Converts meters to the chosen unit and picks a format from that value. In km mode, 1500
        /// m gives "1.50km"; in miles mode, 1609.344 m gives "1.00mi".
        /// </summary>
        public static string ToStringDist(double s_meter, bool no_unit = false, bool meter_below_1km = false,
            bool empty_if_0 = false, bool dont_round_meter = false)
        {
            string res = null;

            double s = s_meter / Units.dist_fact / 1000d;


            // A zero distance gives an empty string when empty_if_0 is set; otherwise "0" with the
            // unit text.
            if (s == 0)
            {
                if (empty_if_0)
                    return "";
                res = "0";
            }
            else if (s < 1)
            {
                // Below one display unit, meter_below_1km switches to whole meters. Rounding goes
                // down in steps of 10 below 100 m, 50 below 300 m and 100 above: 73 gives 70, 250
                // gives 250, 456 gives 400. This branch always appends "m", regardless of no_unit
                // and the chosen unit.
                if (meter_below_1km)
                {
                    if (dont_round_meter)
                        s_meter = Convert.ToInt32(s_meter);
                    else
                    {
                        if (s_meter < 100)
                            s_meter = Math.Floor(s_meter / 10.0) * 10.0;
                        else if (s_meter < 300)
                            s_meter = Math.Floor(s_meter / 50.0) * 50.0;
                        else
                            s_meter = Math.Floor(s_meter / 100.0) * 100.0;
                    }
                    return s_meter + "m";
                }
                else
                    res = s.ToString("0.000");
            }
            else if (s < 10)
                res = s.ToString("0.00");
            else if (s < 100)
                res = s.ToString("0.00");
            else
                res = s.ToString("0.00");

            if (!no_unit)
                res += Units.dist_text;

            return res;
        }

        /// <summary>
        /// Returns null when only_if_not_zero is set and the change is 0. The grade is the absolute
        /// floored percentage of the change over the distance: 50 m over 1000 m gives "(5%)".
        /// Because floor runs before abs, -5.5 becomes 6. A zero distance leaves the grade out.
        /// </summary>
        public static string ToStringAltChange(double alt_change_m, double dist_m, bool only_if_not_zero)
        {
            string res = null;

            if (!only_if_not_zero || alt_change_m != 0)
            {
                res = ToStringAlt(alt_change_m);
                if (dist_m != 0)
                {
                    double p = Math.Abs(Math.Floor(alt_change_m / dist_m * 100.0));
                    res += " ("+p + "%)";
                }
            }

            return res;
        }

        public static string ToStringDistCourse(double s_meter, double course)
        {
            return ToStringDist(s_meter) + " " + ToStringCourse(course) + ToStringCourseWindrose(course);
        }
        public static string ToStringDistCourse2(double s_meter, double course)
        {
            return ToStringDist(s_meter) + "\n" + ToStringCourse(course) + ToStringCourseWindrose(course);
        }

        /// <summary>
        /// The input is in km/h, or in m/s when speed_is_metersecond is set, which is first
        /// multiplied by 3.6. The precision thresholds test the raw input, not the converted value.
        /// In km/h mode, 5.5 gives "5.50km/h", 55.5 gives "55.5km/h" and 120 gives "120km/h".
        /// </summary>
        public static string ToStringSpeed(double s_kmh, bool no_unit = false, bool speed_is_metersecond = false)
        {
            string res = null;
            double s;

            if (speed_is_metersecond)
                s = s_kmh * Units.MS2KMH / Units.speed_fact;
            else
                s = (s_kmh / Units.speed_fact);


            if (s_kmh == 0)
            {
                res = "0";
            }
            else if (s_kmh < 1)
            {
                res = s.ToString("0.000");
            }
            else if (s_kmh < 10)
            {
                res = s.ToString("0.00");
            }
            else if (s_kmh < 100)
            {
                res = s.ToString("0.0");
            }
            else
            {
                res = s.ToString("#,#");
            }

            if (!no_unit)
                res += Units.speed_text;

            return res;
        }

        /// <summary>
        /// Rounds to the decimals chosen by Init before HelperX.Fix360. With one decimal, 270.24
        /// gives "270.2°". The number uses the current culture.
        /// </summary>
        public static string ToStringCourse(double s_degree)
        {
            s_degree = Math.Round(s_degree, course_decimals);
            HelperX.Fix360(ref s_degree);

            return s_degree.ToString() + Degree;
        }
        /// <summary>
        /// Sixteen sectors of 22.5°, each centered on its direction, so every boundary is offset by
        /// 11.25°. For example, 45 gives N plus the east letter, and 350 wraps back to N.
        /// </summary>
        public static string ToStringCourseWindrose(double sp)
        {
            HelperX.Fix360(ref sp);

            if (sp < 11.25)
                return LetterN;

            if (sp < 33.75)
                return LetterN + LetterN + LetterO;

            if (sp < 56.25)
                return LetterN + LetterO;

            if (sp < 78.75)
                return LetterO + LetterN + LetterO;

            if (sp < 101.25)
                return LetterO;

            if (sp < 123.75)
                return LetterO + LetterS + LetterO;

            if (sp < 146.25)
                return LetterS + LetterO;

            if (sp < 168.75)
                return LetterS + LetterS + LetterO;

            if (sp < 191.25)
                return LetterS;

            if (sp < 213.75)
                return LetterS + LetterS + LetterW;

            if (sp < 236.25)
                return LetterS + LetterW;

            if (sp < 258.75)
                return LetterW + LetterS + LetterW;

            if (sp < 281.25)
                return LetterW;

            if (sp < 303.75)
                return LetterW + LetterN + LetterW;

            if (sp < 326.25)
                return LetterN + LetterW;

            if (sp < 348.75)
                return LetterN + LetterN + LetterW;

            if (sp >= 348.75)
                return LetterN;

            return "";
        }

        /// <summary>
        /// Divides by the meters per display unit: 100 m in feet mode gives 328.08, shown as
        /// "328ft". "#,#" gives an empty string for values that round to 0, so "0" is put in
        /// instead.
        /// </summary>
        public static string ToStringAlt(double s_meter, bool no_unit = false)
        {
            string res = null;

            res = (s_meter / alt_fact).ToString("#,#");

            if (string.IsNullOrEmpty(res))
                res = "0";

            if (!no_unit)
                res += alt_text;

            return res;
        }

        /// <summary>
        /// A zero area returns an empty string, unlike ToStringAlt. The conversion goes through
        /// square kilometers: 30000 m² is 0.03 km², which divided by 1/100 gives "3ha". Areas that
        /// round to 0 show "0".
        /// </summary>
        public static string ToStringArea(double s_squaremeter, bool no_unit = false)
        {
            string res = null;

            if (s_squaremeter == 0)
                return "";

            res = (s_squaremeter / 1000000.0 / area_fact).ToString("#,#");


            if (string.IsNullOrEmpty(res))
                res = "0";

            if (!no_unit)
                res += Units.area_text;

            return res;
        }

        /// <summary>
        /// The largest whole unit sets the pattern, and the literal letters are escaped. One day
        /// two hours five minutes gives "1d-2h5m", and 90 seconds gives "1m30s". Hours and minutes
        /// are not zero-padded.
        /// </summary>
        public static string ToStringDuration(TimeSpan t)
        {
            if (t.TotalDays >= 1)
                return t.ToString(@"d\d\-h\hm\m");
            else if (t.TotalHours >= 1)
                return t.ToString(@"h\hm\m");
            else if (t.TotalMinutes >= 1)
                return t.ToString(@"m\ms\s");
            else
                return t.ToString(@"s\s");
        }


        /// <summary>
        /// Auto picks the largest binary unit that the size reaches: 1536 bytes gives "1.50 Kb".
        /// The byte case handles 0 on its own because "#,#" prints nothing for zero.
        /// </summary>
        public static string FormatSizeMem(Int64 size_in_bytes, eSizeUnit unit = eSizeUnit.Auto)
        {
            if (unit == eSizeUnit.Auto)
            {
                if (size_in_bytes >= 1024 * 1024 * 1024)
                    unit = eSizeUnit.Gigabytes;
                else if (size_in_bytes >= 1024 * 1024)
                    unit = eSizeUnit.Megabytes;
                else if (size_in_bytes >= 1024)
                    unit = eSizeUnit.Kilobytes;
                else
                    unit = eSizeUnit.Bytes;
            }

            double s = size_in_bytes;

            switch (unit)
            {
                case eSizeUnit.Gigabytes:
                    double d = s / (double)1024 / (double)1024 / (double)1024;
                    return d.ToString("0.00 Gb");
                case eSizeUnit.Megabytes:
                    double m = s / (double)1024 / (double)1024;
                    return m.ToString("0.00 Mb");
                case eSizeUnit.Kilobytes:
                    return (s / (double)1024).ToString("0.00 Kb");
                case eSizeUnit.Bytes:
                    if (s != 0)
                        return s.ToString("#,# byte");
                    else return "0 byte";
            }

            return "";
        }

        /// <summary>
        /// Compact year-to-second stamp whose text sorts in time order; it shares its pattern with
        /// DateToString.
        /// </summary>
        public static string NowToString()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
        #endregion
        /// <summary>
        /// Each member is a separate bit, so one value can hold one choice per group. The presets
        /// combine one distance, speed, altitude, course and area flag each.
        /// </summary>
        [Flags]
        public enum eUnits : int
        {
            DistKilometer = 1 << 1,
            DistMeter = 1 << 2,
            DistMiles = 1 << 3,
            DistNauticmiles = 1 << 4,
            SpeedKilometerHour = 1 << 5,
            SpeedMeterSecond = 1 << 6,
            SpeedMilesHour = 1 << 7,
            SpeedKnots = 1 << 8,
            AltMeter = 1 << 9,
            AltFeet = 1 << 10,
            CourseGeo = 1 << 11,
            CourseMag = 1 << 12,
            CourseRound0 = 1 << 13,
            CourseRound1 = 1 << 24,
            AreaSquareKilometer = 1 << 15,
            AreaSquareMeter = 1 << 16,
            AreaAr = 1 << 17,
            AreaHectar = 1 << 18,
            Metric = DistKilometer | SpeedKilometerHour | AltMeter | CourseGeo | CourseRound0 | AreaHectar,
            Nautical = DistNauticmiles | SpeedKnots | AltFeet | CourseGeo | CourseRound0 | AreaHectar,
            English = DistMiles | SpeedMilesHour | AltFeet | CourseGeo | CourseRound0 | AreaHectar,
        };

        public static string DateToString(DateTime _date)
        {
            return _date.ToString("yyyyMMdd_HHmmss");
        }
        #region Format / Stringconvert mit .
        /// <summary>
        /// speziell wichtig zur Dezimale Formatierung in html das muss mit "." statt "," geschehen
        /// </summary>
        public static string FormatDouble5US(double d)
        {
            return d.ToString("F5", ci_us);
        }
        public static string FormatDouble7US(double d)
        {
            return d.ToString("F7", ci_us);
        }
        /// <summary>
        /// Uses the current culture, so the decimal separator may be a comma, unlike the US
        /// variants.
        /// </summary>
        public static string FormatDouble5(double d)
        {
            return d.ToString("F5");
        }

        private static System.Globalization.CultureInfo ci_us = new System.Globalization.CultureInfo("en-US");
        #endregion



    }

}
