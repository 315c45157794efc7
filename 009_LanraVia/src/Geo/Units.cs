/*
 * Holds the current display units in static fields and turns metric values (metres, km/h, km², UTC
 * times, byte counts) into display strings, and parses display strings back into metric values.
 * Init reads an eUnits flag mask and sets the unit texts, conversion factors and course decimals.
 * The distance, speed, altitude, area and course formatters and parsers read those shared fields.
 * Call Init before output in a non-default unit is wanted; calling it again switches units for all
 * later calls. The other helpers (compass rose, ages, durations, sizes, en-US number and date
 * handling, scale rounding) do not depend on Init and only lazily load the age phrase tables.
 */
using System;
using System.Globalization;

namespace LanraVia.Geo
{
  public class Units
  {
    /// <summary>
    /// Decimal places ToStringCourse rounds to; Init sets 0 for CourseRound0 and 1 for
    /// CourseRound1.
    /// </summary>
    private static Int32 course_decimals = 0;

    private static string area_capt;
    private static string dist_capt;
    private static string speed_capt;
    private static string alt_capt;
    private static string course_text;
    private static string course_capt;


    public static string Degree = "°";
    public static string LetterN = "N";
    public static string LetterS = "S";
    /// <summary>
    /// East takes the first letter of the localized east text, upper-cased, so the compass rose
    /// follows the app language while N, S and W stay fixed; this runs in the static initializer,
    /// so the resource is read when Units is first touched.
    /// </summary>
    public static string LetterO = Localization.AppResources.CoordinatesEast.Substring(0, 1).ToUpper();
    public static string LetterW = "W";

    /// <summary>
    /// Each constant multiplies the named unit into its metric counterpart, e.g. 3 mi × 1.609344 =
    /// 4.828 km.
    /// </summary>
    public const double MILE2KM = 1.609344;
    public const double MS2KMH = 3.6;
    public const double SEAMILE2KM = 1.852;
    public const double FEET2METER = 0.3048;       

    /// <summary>
    /// Each *_fact is how many km (km², km/h, m) one display unit holds; formatters divide by it
    /// and parsers multiply by it. Until Init runs the defaults give km, km/h, m and km².
    /// </summary>
    static double area_fact = 1f;
    static string area_text = "km^2";

    static double dist_fact = 1f;
    static string dist_text = "km";

    static double speed_fact = 1f;
    static string speed_text = "km/h";

    static double alt_fact = 1f;
    /// <summary>
    /// Init sets this to FEET2METER when altitude is in metres and to 1 when it is in feet; it is
    /// only exposed through AltFactor1.
    /// </summary>
    static double alt_fact_1 = 1f;
    static string alt_text = "m";

    /// <summary>
    /// Filled on first use by splitting '|'-separated resources; index 0 is the format with {0} for
    /// the count and {1} for the unit word.
    /// </summary>
    static string[] time_phrases;
    static string[] time_phrases_one;

    public enum eCoordinatesystem
    {
      DDDDD,
      DDMMM,
      DDMMSS,
      UTM,
      French,
      Metergrid,
      MGRS,
      CH1903,
      GaussLorradex3,
      AustriaM28,
      AustriaM31,
      AustriaM34,
      NZ
    }

    public enum eGridUnit
    {
      Meter,
      Degree,
      Minute,
      Second
    }
    /// <summary>
    /// One bit per unit choice; Metric, Nautical and English each combine one bit from every group,
    /// and Init reads each group separately.
    /// </summary>
    [Flags]
    public enum eUnits
    {
      DistKilometer = 0x2,
      DistMeter = 0x4,
      DistMiles = 0x8,
      DistNauticmiles = 0x10,
      DistMilliMeter = 0x400000,

      SpeedKilometerHour = 0x20,
      SpeedMeterSecond = 0x40,
      SpeedMilesHour = 0x80,
      SpeedKnots = 0x100,
      AltMeter = 0x200,
      AltFeet = 0x400,
      CourseGeo = 0x800,
      CourseMag = 0x1000,
      CourseRound0 = 0x2000,
      CourseRound1 = 0x4000,
      AreaSquareKilometer = 0x8000,
      AreaSquareMeter = 0x10000,
      AreaAr = 0x20000,
      AreaHectar = 0x40000,
      CoordinateWgs84 = 0x80000,
      CoordinatePixel = 0x200000,
      //Combinations
      Metric = DistKilometer | SpeedKilometerHour | 
               AltMeter | CourseGeo | CourseRound0 | AreaHectar,
      Nautical = DistNauticmiles | SpeedKnots | AltFeet | CourseGeo | CourseRound0 | AreaHectar,
      English = DistMiles | SpeedMilesHour | AltFeet | CourseGeo | CourseRound0 | AreaHectar,
        Degree = 0x100000,
    }

    public enum eSizeUnit { Auto, Bytes, Kilobytes, Megabytes, Gigabytes, MegaPixel }

    public enum eLatLon
    {
      eLat = 0, eLon = 1, eLatLon = 2, eRechts = 3, eHoch = 4
    }

    /// <summary>
    /// Within each group the checks run in order, so if a mask carries two bits of one group the
    /// later branch wins, e.g. DistKilometer|DistMiles gives miles. A group with no bit set keeps
    /// its previous text and factor, because nothing here resets these statics.
    /// </summary>
    public static void Init(eUnits current_units)
    {
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.DistKilometer))
      {
        dist_text = "km";
        dist_fact = 1;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.DistMeter))
      {
        dist_text = "m";
        // 0.001 km per display metre, so 1500 m ÷ 0.001 ÷ 1000 = 1500 in ToStringDist.
        dist_fact = 0.001f;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.DistMiles))
      {
        dist_text = "mi";
        dist_fact = MILE2KM;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.DistNauticmiles))
      {
        dist_text = "nm";
        dist_fact = SEAMILE2KM;
      }


      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.SpeedKilometerHour))
      {
        speed_text = "km/h";
        speed_fact = 1f;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.SpeedMeterSecond))
      {
        speed_text = "m/s";
        // 3.6 km/h per m/s: 36 km/h ÷ 3.6 shows as 10 m/s.
        speed_fact = (float)MS2KMH;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.SpeedMilesHour))
      {
        speed_text = "mp/h";
        speed_fact = MILE2KM;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.SpeedKnots))
      {
        speed_text = "kt";
        speed_fact = SEAMILE2KM;
      }

      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AltMeter))
      {
        alt_text = "m";
        alt_fact = 1f;
        alt_fact_1 = FEET2METER;
      }

      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AltFeet))
      {
        alt_text = "ft";
        // Metres per foot: 100 m ÷ 0.3048 = 328.08 ft.
        alt_fact = FEET2METER;
        alt_fact_1 = 1f;
      }

      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.CourseRound0))
      {
        course_decimals = 0;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.CourseRound1))
      {
        course_decimals = 1;
      }

      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AreaSquareKilometer))
      {
        area_text = "km^2";
        area_fact = 1f;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AreaSquareMeter))
      {
        area_text = "m^2";
        area_fact = 0.000001f;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AreaAr))
      {
        area_text = "ar";
        area_fact = 0.0001f;
      }
      if (HelperX.IsFlagSet((Int32)current_units, (Int32)eUnits.AreaHectar))
      {
        area_text = "ha";
        // 0.01 km² per hectare: 0.5 km² ÷ 0.01 = 50 ha.
        area_fact = 0.01f;
      }
    }
    public static string DistText { get { return dist_text; } }
    public static string SpeedText { get { return speed_text; } }
    public static string AltText { get { return alt_text; } }
    public static string AreaText { get { return area_text; } }


    public static double DistFactor { get { return dist_fact; } }
    public static double SpeedFactor { get { return speed_fact; } }
    public static double AltFactor { get { return alt_fact; } }
    public static double AltFactor1 { get { return alt_fact_1; } }
    public static double AreaFactor { get { return area_fact; } }

    /// <summary>
    /// Rounds to a coarser step the farther the distance, and does not use Init's units: tens below
    /// 100 m, fifties below 500 m, hundreds below 1 km, one decimal km below 10 km, then whole km.
    /// Convert.ToInt32 rounds to nearest with ties to even, e.g. 437 m → 8.74 → 9 → '450 meter',
    /// and 2500 m → '2.5 kilometer'.
    /// </summary>
    public static string ToStringDistSpeech(double s_meter, bool short_units = false)
    {
      string unit_m = short_units ? "m" : " meter";
      string unit_km = short_units ? "km" : " kilometer";
      double s_km = s_meter / 1000;

      // Exact zero returns a bare '0' without a unit.
      if (s_meter == 0)
        return "0";
      if (s_meter < 100)
        return (Convert.ToInt32(s_meter / 10) * 10).ToString() + unit_m;
      if (s_meter < 500)
        return (Convert.ToInt32(s_meter / 50) * 50).ToString() + unit_m;
      if (s_meter < 1000)
        return (Convert.ToInt32(s_meter / 100) * 100).ToString() + unit_m;
      if (s_meter < 10000)
        return s_km.ToString("0.0") + unit_km;
      return s_km.ToString("0") + unit_km;
    }

    public static string ToStringDatetime(DateTime date)
    {
      // Dates in or before the year 2000, including default(DateTime), count as unset and give an
      // empty string.
      if (date.Year > 2000)
        return date.ToString();
      else
        return string.Empty;
    }

    /// <summary>
    /// Converts metres to the display unit (s_single) and picks decimals by size: two below 10, one
    /// below 100, none from 100 up, e.g. 5000 m in miles → 3.107 → '3.11mi'. The meter_below_1km
    /// branch applies only when dist_fact is 1 (kilometres) and returns whole metres with 'm',
    /// ahead of the no_unit check.
    /// </summary>
    public static string ToStringDist(double s_meter, bool no_unit = false, bool meter_below_1km = false, bool empty_if_0 = false, bool dont_round_meter = false)
    {
      string s = null;
      double s_single = s_meter / dist_fact / 1000d;
      // Only exact zero is blanked; a small non-zero value still prints as '0.00'.
      if (s_single == 0 && empty_if_0)
        return "";
      if (s_single < 1)
      {
        if (meter_below_1km && dist_fact == 1)
        {
          // Without dont_round_meter the value is floored to 10 m steps below 100 m, 50 m steps
          // below 300 m and 100 m steps above, e.g. 273 m → floor(5.46) × 50 = 250 → '250m'; with
          // it the value is rounded to the nearest metre.
          if (dont_round_meter)
          {
            s_meter = Convert.ToInt32(s_meter);
          }
          else if (s_meter < 100)
            s_meter = Math.Floor(s_meter / 10) * 10;
          else if (s_meter < 300)
            s_meter = Math.Floor(s_meter / 50) * 50;
          else
            s_meter = Math.Floor(s_meter / 100) * 100;
          return s_meter.ToString() + "m";
        }
        s = s_single.ToString("0.00");
      }
      else if (s_single < 10)
        s = s_single.ToString("0.00");
      else if (s_single < 100)
        s = s_single.ToString("0.0");
      else
        s = s_single.ToString("0");
      if (!no_unit)
        s = s + dist_text;

      return s;
    }
    /// <summary>
    /// Same conversion as ToStringDist, but always two decimals and no unit.
    /// </summary>
    public static string ToStringDist00(double s_meter)
    {
      double s_single = s_meter / dist_fact / 1000d;
      return s_single.ToString("0.00");
    }
    /// <summary>
    /// Returns null when only_if_not_zero is set and the change is zero. The grade is floored
    /// before the absolute value is taken, so a drop rounds up in size: −13.5 m over 400 m → −3.375
    /// → −4 → '(4%)', while +13.5 m gives '(3%)'.
    /// </summary>
    public static string ToStringAltChange(double alt_change_m, double dist_m, bool only_if_not_zero)
    {
      string s = null;
      if (!only_if_not_zero || alt_change_m != 0)
      {
        s = ToStringAlt(alt_change_m, false);
        // A zero distance skips the grade so nothing is divided by zero.
        if (dist_m != 0)
        {
          double v = Math.Abs(Math.Floor(alt_change_m / dist_m * 100));
          s += " (" + v.ToString() + "%)";
        }
      }
      return s;
    }
    /// <summary>
    /// Integer division truncates to whole thousands, e.g. 25400 → 25000 → '1:25,000', with the
    /// group separator taken from the current culture; zero gives an empty string.
    /// </summary>
    public static string ToStringMapscale(int scale)
    {
      if (scale == 0)
        return "";
      scale = scale / 1000 * 1000;
      return scale.ToString("1:#,#");
    }

    /// <summary>
    /// Ground length covered by 10 cm of map: at 1:50000, 10 cm is 5 km, computed as 50000 / 10000
    /// → '10cm=5.0km'.
    /// </summary>
    public static string MapScaleLegend(int scale)
    {
      if (scale == 0)
        return "";
      return string.Format("10cm={0}km", (scale / 10000f).ToString("0.0"));
    }

    /// <summary>
    /// The result starts with a space so it can be appended directly; a suppressed zero gives an
    /// empty string.
    /// </summary>
    public static string ToStringInclination(Int32 inclination_percent, bool only_if_not_zero)
    {
      if (!only_if_not_zero || inclination_percent != 0)
        return " " + inclination_percent.ToString() + "%";
      return string.Empty;
    }

    public static string ToStringDistCourseRose(double s_meter, double course)
    {
      string s = ToStringDist(s_meter);
      return s + " " + ToStringCourseWindrose(course);
    }
    /// <summary>
    /// Passes dont_round_meter, so in kilometre mode with meter_below_1km a short distance shows
    /// the nearest metre rather than a stepped value.
    /// </summary>
    public static string ToStringDistCourse(double s_meter, double course, bool meter_below_1km = false)
    {
      string s = ToStringDist(s_meter, false, meter_below_1km, false, true);
      return s + " " + ToStringCourse(course) + ToStringCourseWindrose(course);
    }
    /// <summary>
    /// Same as ToStringDistCourse with default distance formatting, but the course goes on a second
    /// line.
    /// </summary>
    public static string ToStringDistCourse2(double s_meter, double course)
    {
      string s = ToStringDist(s_meter);
      return s + "\n" + ToStringCourse(course) + ToStringCourseWindrose(course);
    }
    /// <summary>
    /// Paces above 20 min/km, i.e. speeds below 3 km/h, show '-'; a zero or negative speed gives
    /// pace 0 and prints '0.0'.
    /// </summary>
    public static string ToStringPace(double s_kmh)
    {
      double p = SpeedToPace(s_kmh);
      if (p > 20)
        return "-";
      else
        return p.ToString("0.0");
    }
    /// <summary>
    /// Minutes per kilometre from km/h, whatever speed unit Init chose: 12 km/h → 1 / 12 × 60 = 5.
    /// </summary>
    public static double SpeedToPace(double speed_kmh)
    {
      if (speed_kmh <= 0)
        return 0;
      return 1 / speed_kmh * 60;
    }
    /// <summary>
    /// s_kmh holds km/h, or m/s when speed_is_metersecond is set; it is first brought to km/h and
    /// then divided by speed_fact, e.g. 5 m/s → 18 km/h → 9.72 → '9.7kt' in knots. Values of 10 or
    /// more display units print with group separators and no decimals.
    /// </summary>
    public static string ToStringSpeed(double s_kmh, bool no_unit = false, bool speed_is_metersecond = false)
    {
      if (double.IsNaN(s_kmh))
        s_kmh = 0;

      string s = null;
      double s_single;
      if (speed_is_metersecond)
        s_single = s_kmh * MS2KMH / speed_fact;
      else
        s_single = s_kmh / speed_fact;

      // The zero test uses the raw input, because '#,#' prints nothing for zero.
      if (s_kmh == 0)
        s = "0";
      else if (s_single < 10)
        s = s_single.ToString("0.0");
      else
        s = s_single.ToString("#,#");
      if (!no_unit)
        s = s + speed_text;

      return s;
    }

    /// <summary>
    /// Rounds to Init's decimals before HelperX.Fix360 is called, so with 0 decimals an input of
    /// 359.6 reaches Fix360 as 360.
    /// </summary>
    public static string ToStringCourse(double s_degree)
    {
      if (double.IsNaN(s_degree))
        s_degree = 0;
      s_degree = Math.Round(s_degree, course_decimals);

      HelperX.Fix360(ref s_degree);
      return s_degree.ToString() + Degree;
    }

    /// <summary>
    /// Splits the circle into 16 sectors of 22.5°, each centred on a compass point, so the
    /// boundaries sit 11.25° either side. For example, 100° falls in 78.75–101.25 and gives the
    /// east letter, and 45° gives N plus the east letter. Both ends of the circle (below 11.25 and
    /// from 348.75 up) give N.
    /// </summary>
    public static string ToStringCourseWindrose(double sp)
    {
      if (double.IsNaN(sp))
        return "";

      HelperX.Fix360(ref sp);
      if (sp < 11.25)
      {
        return LetterN;
      }
      else if (sp < 33.75)
      {
        return LetterN + LetterN + LetterO;
      }
      else if (sp < 56.25)
      {
        return LetterN + LetterO;
      }
      else if (sp < 78.75)
      {
        return LetterO + LetterN + LetterO;
      }
      else if (sp < 101.25)
      {
        return LetterO;
      }
      else if (sp < 123.75)
      {
        return LetterO + LetterS + LetterO;
      }
      else if (sp < 146.25)
      {
        return LetterS + LetterO;
      }
      else if (sp < 168.75)
      {
        return LetterS + LetterS + LetterO;
      }
      else if (sp < 191.25)
      {
        return LetterS;
      }
      else if (sp < 213.75)
      {
        return LetterS + LetterS + LetterW;
      }
      else if (sp < 236.25)
      {
        return LetterS + LetterW;
      }
      else if (sp < 258.75)
      {
        return LetterW + LetterS + LetterW;
      }
      else if (sp < 281.25)
      {
        return LetterW;
      }
      else if (sp < 303.75)
      {
        return LetterW + LetterN + LetterW;
      }
      else if (sp < 326.25)
      {
        return LetterN + LetterW;
      }
      else if (sp < 348.75)
      {
        return LetterN + LetterN + LetterW;
      }
      else if (sp >= 348.75)
      {
        return LetterN;
      }
      else
        return "";
    }
    /// <summary>
    /// Builds a one-line position text in the order name, UTC date, coordinate, altitude, speed,
    /// course, message; Trim drops the spaces left by an empty name or message. Without a valid fix
    /// it returns name, the no-position text and message instead.
    /// </summary>
    public static string ToStringCoordinateForSend(Coordinate coo, string name = "", string message = "")
    {
      if (!coo.IsOk)
        return (string.Format("{1} {0} {2}",Localization.AppResources.TextNoGpsPosition,name,message).Trim());

      DateTime date_utc = coo.Datetime;
      // A timestamp from an earlier year than now, such as an unset date, is replaced by the
      // current UTC time.
      if (date_utc.Year < DateTime.UtcNow.Year)
        date_utc = DateTime.UtcNow;
      return (string.Format("{5} {0} {1} {2} {3} {4} {6}", HelperX.DateToString(date_utc, false) + " utc",
      Units.ToStringCoo(coo), ToStringAlt(coo.Altitude,false), ToStringSpeed(coo.Speed), ToStringCourse(coo.Course),name,message).Trim());
    }
    /// <summary>
    /// Multi-line variant; accuracies pass meter_below_1km, so in kilometre mode they read in
    /// metres.
    /// </summary>
    public static string ToStringLocation(Coordinate coo)
    {
      if (!coo.IsOk)
        return Localization.AppResources.TextNoGpsPosition;

      return string.Format("{0}\n{1} {2}\n{3} {4}\nAccuracy h/v: {5}/{6}",
          coo.Datetime.ToString() , Units.ToStringCoo(coo), ToStringAlt(coo.Altitude,false), ToStringSpeed(coo.Speed), ToStringCourse(coo.Course),
          ToStringDist(coo.More.HorizontalAccuracy,false,true), ToStringDist(coo.More.VerticalAccuracy,false,true));

    }
    public static string ToStringCoordinateBing(Coordinate coo)
    {
      // en-US formatting keeps a period as the decimal separator, so a comma culture cannot split
      // the two query values.
      return (string.Format("http://maps.live.com/?where1={0},{1}", FormatDouble5US(coo.Latitude), FormatDouble5US(coo.Longitude)));
    }
    /// <summary>
    /// Whole-hour offsets with an explicit sign: −5 → '-5h', 2 → '+2h', 0 → empty; the '#' format
    /// rounds any fraction away.
    /// </summary>
    public static string ToStringTimeOffset(double offsethours)
    {
      if (offsethours == 0)
        return (string.Empty);
      else if (offsethours < 0)
        return offsethours.ToString("#h");
      else
        return offsethours.ToString("+#h");
    }

    /// <summary>
    /// Prefers the GMT offset and labels it 'gmt'; when that is zero it falls back to the
    /// current-zone offset labelled 'local', so a zero local offset gives just 'local'.
    /// </summary>
    public static string ToStringTimeOffset(Coordinate coo)
    {
      string s1 = (coo.More.GmtTimezomeOffset != 0) ? "gmt" : "local";
      float f = (coo.More.GmtTimezomeOffset != 0) ? coo.More.GmtTimezomeOffset : coo.More.CurrentTimezomeOffset;
      return s1 + ToStringTimeOffset(f);
    }

    /// <summary>
    /// Decimals are shown only when the metre input has a positive fractional part, even if the
    /// converted value has one: 100 m in feet is 328.08 but prints '328ft'. Zero is special-cased
    /// because '#,#' renders it as an empty string, and NaN returns '0' without a unit.
    /// </summary>
    public static string ToStringAlt(double s_meter, bool no_unit = false)
    {
      if (double.IsNaN(s_meter))
        return "0";

      string format = (s_meter - Math.Truncate(s_meter)) > 0 ? "#,#.##" : "#,#";
      double meter_round_0 = Math.Round(s_meter / alt_fact, 2);
      string s = (meter_round_0 == 0) ? "0" : meter_round_0.ToString(format);


      if (!no_unit)
        s = s + alt_text;

      return s;
    }
    /// <summary>
    /// Reads a value in the display altitude unit and converts it to metres by multiplying by
    /// alt_fact, e.g. '1000' in feet → 304.8; on failure it returns false and 0.
    /// </summary>
    public static Boolean ParseAlt(string alt_string, out double alt_meter)
    {
      double db;

      if (double.TryParse(HelperX.Filter_digitcomma(alt_string), out db))
      {
        alt_meter = db * alt_fact;
        return true;
      }
      else
      {
        alt_meter = 0;
        return false;
      }
    }
    /// <summary>
    /// Drops the success flag, so an unparsable string and '0' both yield 0.
    /// </summary>
    public static double ParseAlt(string alt_string)
    {
      double alt_meter = 0;
      ParseAlt(alt_string, out alt_meter);
      return alt_meter;
    }
    /// <summary>
    /// Input is in the display speed unit; multiplying by speed_fact gives km/h, e.g. 10 kt →
    /// 18.52. Unparsable input gives 0.
    /// </summary>
    public static double ParseSpeed(string speed_string)
    {
      double db;
      if (double.TryParse(HelperX.Filter_09(speed_string), out db))
        return db * speed_fact;
      else
        return 0;
    }
    /// <summary>
    /// Course needs no unit conversion, only filtering and parsing; failure gives 0.
    /// </summary>
    public static double ParseCourse(string course_string)
    {
      double db;
      if (double.TryParse(HelperX.Filter_09(course_string), out db))
        return db;
      else
        return 0;
    }

    /// <summary>
    /// Takes km² and divides by area_fact to get the display unit, e.g. 0.5 km² → 50 ha → '50.0ha'.
    /// Decimals shrink from three below 1 to none from 100 up. Zero or negative areas return an
    /// empty string, not '0'.
    /// </summary>
    public static string ToStringArea(double s_squarekilometer, bool no_unit = false)
    {
      string s = string.Empty;
      if (s_squarekilometer > 0)
      {
        double s_single = s_squarekilometer / area_fact;
        if (s_single < 1)
          s = s_single.ToString("0.000");
        else if (s_single < 10)
          s = s_single.ToString("0.00");
        else if (s_single < 100)
          s = s_single.ToString("0.0");
        else
          s = s_single.ToString("#,#");
        if (string.IsNullOrEmpty(s))
          s = "0";
        if (!no_unit)
          s = s + area_text;
      }
      return s;
    }

    public static string ToStringCoo(Coordinate coo)
    {
      return (Coordinatesystems.ToStringCoo(coo));
    }
    /// <summary>
    /// Picks the format by the largest non-zero part, unpadded, with the letters escaped as
    /// literals: 1 day 3 h 5 min → '1d-3h5m', and 125 s → '2m5s'.
    /// </summary>
    public static string ToStringDuration(TimeSpan t)
    {
      if (t.TotalDays >= 1)
        return (t.ToString(@"d\d\-h\hm\m"));
      if (t.TotalHours >= 1)
        return (t.ToString(@"h\hm\m"));
      if (t.TotalMinutes >= 1)
        return (t.ToString(@"m\ms\s"));
      else
        return (t.ToString(@"s\s"));
    }
    /// <summary>
    /// The cast truncates fractional seconds: 90.9 s → 90 s → '1m30s'.
    /// </summary>
    public static string ToStringDuration(double seconds)
    {
      return (ToStringDuration(new TimeSpan(0, 0, (Int32)(seconds))));
    }

    /// <summary>
    /// Compares only the day of the month and also requires less than 24 h, to show 'HH:mm' for
    /// today. Anything else under 48 h old reads as yesterday, under 31 days as 'dd.MM', and older
    /// dates get a two-digit year.
    /// </summary>
    public static string ToStringDateShort(DateTime date_localtime)
    {
      TimeSpan t = DateTime.Now - date_localtime;
      if (DateTime.Now.Day == date_localtime.Day && t.TotalDays < 1)
        return date_localtime.ToString("HH:mm");

      else if (t.TotalDays < 2.0)
        return Localization.AppResources.TextYesterday;

      if (t.TotalDays < 31)
        return date_localtime.ToString("dd.MM");

      return date_localtime.ToString("dd.MM.yy");
    }

    /// <summary>
    /// Loads the phrase tables once and writes the age in the largest fitting unit. On the same
    /// calendar day it shows minutes up to 2 h and hours beyond, with time_phrases[8] under one
    /// minute. Up to 2 days reads as yesterday, under 7 days as days, under 40 as weeks (days / 7),
    /// and beyond as months of 30.5 days. E.g. 10 days → 1.43 weeks → 1 → singular table.
    /// </summary>
    public static string ToStringAge(DateTime date_utc)
    {
      if (time_phrases == null)
      {
        time_phrases = Localization.AppResources.TimePhrases.Split('|');
        time_phrases_one = Localization.AppResources.TimePhrasesOne.Split('|');
      }

      // fp rounds the count (ties to even) and uses the singular table when the result is 1; index
      // picks the unit word in either table, so both tables must share the same layout.
      Func<double, int, string> fp = (days, index) =>
      {
        string s = "";
        int ii = (int)Math.Round(days, 0);
        if (ii == 1)
          s = string.Format(time_phrases_one[0], "1", time_phrases_one[index]);
        else
          s = string.Format(time_phrases[0], ii.ToString("0"), time_phrases[index]);
        return s;
      };

      DateTime utc_now = DateTime.Now.ToUniversalTime();
      double days_till_now = (utc_now - date_utc).TotalDays;

      // Only the day of the month is compared, so the minutes/hours branch needs both the same day
      // number and less than a day elapsed.
      if (utc_now.Day == date_utc.Day && days_till_now < 1.0)
      {
        double hours = days_till_now * 24;
        if (hours > 2)
        {
          return fp(hours, 3);
        }
        double minutes = hours * 60;
        if (minutes < 1)
          return time_phrases[8];

        return fp(minutes, 2);
      }

      if (days_till_now < 2)
        return Localization.AppResources.TextYesterday;

      if (days_till_now < 7)
        return fp(days_till_now, 4);

      if (days_till_now < 40)
        return fp(days_till_now / 7, 5);

      return fp(days_till_now / 30.5, 6);
    }

    /// <summary>
    /// Same thresholds as ToStringAge, but it always uses the plural table and lets the '0' format
    /// round the count, so one week still gets the plural phrase.
    /// </summary>
    public static string ToStringAge_old(DateTime date_utc)
    {
      if (time_phrases == null)
      {
        time_phrases = Localization.AppResources.TimePhrases.Split('|');
        time_phrases_one = Localization.AppResources.TimePhrasesOne.Split('|');
      }
      DateTime utc_now = DateTime.Now.ToUniversalTime();
      double days_till_now = (utc_now - date_utc).TotalDays;

      if (utc_now.Day == date_utc.Day && days_till_now < 1.0)
      {
        double hours = days_till_now * 24;
        if (hours > 2)
          return (string.Format(time_phrases[0], hours.ToString("0"), time_phrases[3]));
        double minutes = hours * 60;
        if (minutes < 1)
          return time_phrases[8];

        return (string.Format(time_phrases[0], minutes.ToString("0"), time_phrases[2]));
      }

      if (days_till_now < 2)
        return Localization.AppResources.TextYesterday;

      if (days_till_now < 7)
        return (string.Format(time_phrases[0], days_till_now.ToString("0"), time_phrases[4]));
      if (days_till_now < 40)
        return (string.Format(time_phrases[0], (days_till_now / 7).ToString("0"), time_phrases[5]));

      return (string.Format(time_phrases[0], (days_till_now / 30.5).ToString("0"), time_phrases[6]));
    }

    /// <summary>
    /// Auto picks the largest binary unit the size reaches: 1536 ≥ 1024 → Kilobytes → '1.5 KB'.
    /// MegaPixel is used only when requested and also divides by 2^20. The byte and pixel cases
    /// special-case zero because '#,#' prints nothing for it.
    /// </summary>
    public static string FormatSizeMem(Int64 size_in_bytes, eSizeUnit unit = eSizeUnit.Auto, bool empty_if_zero = false)
    {
      if (size_in_bytes == 0 && empty_if_zero)
        return string.Empty;

      if (unit == eSizeUnit.Auto)
      {
        if (size_in_bytes >= 1 << 30)
          unit = eSizeUnit.Gigabytes;
        else
          if (size_in_bytes >= 1 << 20)
          unit = eSizeUnit.Megabytes;
        else
            if (size_in_bytes >= 1 << 10)
          unit = eSizeUnit.Kilobytes;
        else
          unit = eSizeUnit.Bytes;
      }

      double f = size_in_bytes;
      switch (unit)
      {
        case eSizeUnit.Gigabytes:
          return ((double)f / (1 << 30)).ToString("0.0 GB");
        case eSizeUnit.Megabytes:
          return ((double)f / (1 << 20)).ToString("0.0 MB");
        case eSizeUnit.Kilobytes:
          return ((double)f / (1 << 10)).ToString("0.0 KB");
        case eSizeUnit.Bytes:
          if (f != 0)
            return f.ToString("#,# byte");
          else
            return "0 byte";
        case eSizeUnit.MegaPixel:
          if (f != 0)
            return ((double)f / (1 << 20)).ToString("0.0 MPixel");
          else
            return "empty";
      }
      // Reached only by a unit value not listed in the switch.
      return ("");
    }
    /// <summary>
    /// Zero is special-cased because '#,#' formats it as an empty string.
    /// </summary>
    public static string FormatInt1000(Int32 value)
    {
      if (value != 0)
        return value.ToString("#,#");
      else
        return "0";
    }
    /// <summary>
    /// Builds a standard 'D' format string with as many digits as count has: 250 → log10 2.398 + 1
    /// → 3 → 'D3', so numbers up to count format to equal width.
    /// </summary>
    public static string FormatLeadingZeros(Int32 count)
    {
      double d = count;
      double e = Math.Floor((Math.Log10(d) + 1));
      return ("D" + e.ToString());
    }

    /// <summary>
    /// The yyyyMMdd_HHmmss stamp is year-first, so such strings sort chronologically as text.
    /// </summary>
    public static string NowToString()
    {
      return (DateTime.Now.ToString("yyyyMMdd_HHmmss"));
    }
    public static string DateToString(DateTime _date)
    {
      return (_date.ToString("yyyyMMdd_HHmmss"));
    }
    /// <summary>
    /// F5 with en-US gives five decimals and a period separator whatever the current culture is.
    /// </summary>
    public static string FormatDouble5US(double d)
    {
      return d.ToString("F5", ci_us);
    }
    public static string FormatLatLon5US(Coordinate coo)
    {
      return FormatDouble5US(coo.Latitude) + "," + FormatDouble5US(coo.Longitude);
    }
    public static string FormatLatLon1US(Coordinate coo)
    {
      return FormatDouble1US(coo.Latitude) + "," + FormatDouble1US(coo.Longitude);
    }

    public static string FormatDoubleUS(double d)
    {
      return d.ToString(ci_us);
    }
    public static string FormatDouble7US(double d)
    {
      return d.ToString("F7", ci_us);
    }
    public static string FormatDouble1US(double d)
    {
      return d.ToString("F1", ci_us);
    }
    public static string FormatDouble2US(double d)
    {
      return d.ToString("F2", ci_us);
    }
    /// <summary>
    /// Uses the current culture, unlike the US variants.
    /// </summary>
    public static string FormatDouble5(double d)
    {
      return d.ToString("F5");
    }
    /// <summary>
    /// Shared en-US culture used by all the *US formatters and by the String* parsers.
    /// </summary>
    static System.Globalization.CultureInfo ci_us = new System.Globalization.CultureInfo("en-US");

    /// <summary>
    /// Failure returns default(DateTime), which ToStringDatetime renders as an empty string.
    /// </summary>
    public static DateTime StringToDateTime(string val)
    {
      DateTime date;
      if (DateTime.TryParse(val, ci_us, DateTimeStyles.None, out date))
        return date;
      return new DateTime();
    }
    /// <summary>
    /// Returns 0 for anything TryParse rejects; the catch swallows any exception raised while
    /// filtering or parsing.
    /// </summary>
    public static Int32 StringToInt(string val)
    {
      Int32 ret = 0;
      try
      {
        Int32.TryParse(HelperX.Filter_09(val),out ret);
      }
      catch (Exception)
      {
      }
      return ret;
    }
    /// <summary>
    /// Commas become periods before en-US parsing, so a comma decimal is read like a period;
    /// failure yields 0.
    /// </summary>
    public static double StringToDouble(string val)
    {
      double ret = 0;
      try
      {
        Double.TryParse(HelperX.Filter_digit(val.Replace(",", ".")),
        NumberStyles.Any, ci_us, out ret);
      }
      catch (Exception)
      {

      }
      return ret;
    }
    /// <summary>
    /// Single-precision counterpart of StringToDouble with the same comma handling and 0 on
    /// failure.
    /// </summary>
    public static float StringToSingle(string val)
    {
      float ret = 0;
      try
      {
        Single.TryParse(HelperX.Filter_digit(val.Replace(",", ".")), NumberStyles.Any
        , ci_us, out ret);
      }
      catch (Exception)
      {

      }
      return ret;
    }

    /// <summary>
    /// Scalevalues
    /// </summary>
    static Double[] _scaleValues = new double[]
    {
      0.01,0.025,0.05,0.075,0.1,0.25,0.5,0.75,1,2.5,5,7.5,10,25,50,75,100,
      250,500,750,1000,2500,5000,7500,10000,25000,50000,75000,100000,250000,500000,
      750000,1000000,2500000,5000000,7500000,10000000,25000000,50000000,75000000
    };
    /// <summary>
    /// Returns the first scale value that is greater than or equal to the specified value.
    /// </summary>
    /// <param name="scalevalue"></param>
    /// <returns></returns>
    public static Double RoundScaleValue(Double scalevalue)
    {
      // The linear scan relies on _scaleValues being ascending, so the first hit is the smallest
      // step not below the input: 30 → 50, 0.2 → 0.25. Inputs above 75,000,000 return 0.
      foreach (double item in _scaleValues)
      {
        if (item >= scalevalue)
          return item;
      }
      return 0;
    }

  }
}
