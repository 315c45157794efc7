using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor
{
    public class MathUtil
    {
        #region Constructor
        public MathUtil() { }
        #endregion

        #region Constants
        public const double NM_PER_DEGREES      = 60.097177135427984;
        public const int    METERS_PER_NM       = 1852;
        public const double MILES_PER_NM        = 1.1507794480235425;

        internal const int NoIndex = -1;

        private const double PrecisionFalloff = 0.25;

        /// <summary>
        /// Bit masks that split a SpeedUnit value into its DistanceUnit part (low 16 bits) and its
        /// TimeUnit part (bits 16 to 30). They are used only in the speed ConvertUnits.
        /// </summary>
        private static int DistanceMask = 65535;
        private static int TimeMask = 2147418112;
        #endregion

        #region Bit and range helpers

        internal static bool IsWithin(int min, int max, int value)
        {
            return value >= min && value <= max;
        }

        internal static void ForEachBit(Action<bool> action, uint bits)
        {
            // Visits bits from least significant upward and stops after the highest set bit, so
            // leading zeros produce no calls.
            for (; bits != 0u; bits >>= 1)
                action((bits & 1u) != 0u);
        }

        #endregion

        #region Projections

        public static void LatLonToEPSG3857(LatLon pt, out double x, out double y)
        {
            x = 111319.49079327358 * pt.Lon;
            // Spherical Web Mercator: the result grows without bound toward the poles and is
            // infinite at ±90.
            y = 6378137d * Math.Log(Math.Tan(ToRadians(45d + pt.Lat / 2d)));
        }

        public static void LatLonToEPSG3395(LatLon pt, out double x, out double y)
        {
            var eccentricity = 0.0818191908426;
            var quarterPi = 0.7853981633974483;
            var tangent = Math.Tan(quarterPi + ToRadians(pt.Lat) / 2d);
            // The ellipsoid correction for World Mercator. eccentricity belongs to the WGS84
            // ellipsoid.
            var correction = Math.Pow(Math.Tan(quarterPi + Math.Asin(eccentricity * Math.Sin(ToRadians(pt.Lat))) / 2d), eccentricity);
            x = pt.Lon * 111319.49079327358;
            y = 6378137d * Math.Log(tangent / correction);
        }

        public static bool IsDaytime(LatLon ll, DateTime dt)
        {
            var zenithCos = Math.Cos(1.5853349194640092);
            var utc = dt.ToUniversalTime();

            // This approximates the fraction of the year from month and day using 30.44-day
            // months, scaled to radians. It uses the local dt fields, not utc.
            var yearAngle = (30.44 * (dt.Month - 1) + dt.Day) / 365.25 * 2d * Math.PI;
            var equationOfTime = EquationOfTime(yearAngle);
            var declination = -0.41 * Math.Cos(yearAngle + 0.17);
            var latRadians = ll.Lat * Math.PI / 180d;

            // The cosine of the sunrise hour angle for a zenith of about 90.83 degrees. A value of
            // 1 or more means the sun never rises on that day (polar night), and -1 or less means
            // it never sets.
            var hourCos = zenithCos / (Math.Cos(latRadians) * Math.Cos(declination));
            hourCos -= Math.Tan(latRadians) * Math.Tan(declination);

            if (hourCos >= 1d)
                return false;
            if (hourCos <= -1d)
                return true;

            var hourAngle = Math.Acos(hourCos);
            var lonRadians = -ll.Lon * Math.PI / 180d;

            // 229.18 is 1440/(2*PI), which converts radians of hour angle to minutes of the day.
            // 720 is solar noon in minutes. Because the longitude is negated, east of Greenwich
            // gives an earlier UTC time.
            var sunrise = 720d + 229.1831180523293 * (lonRadians - hourAngle) - equationOfTime;
            // Wraps the time into [0, 1440) minutes, since the formula can give a time on the
            // previous or next UTC day.
            while (sunrise < 0d)
                sunrise += 1440d;
            while (sunrise >= 1440d)
                sunrise -= 1440d;

            var sunset = 720d + 229.1831180523293 * (lonRadians + hourAngle) - equationOfTime;
            while (sunset < 0d)
                sunset += 1440d;
            while (sunset >= 1440d)
                sunset -= 1440d;

            var now = utc.Hour * 60d + utc.Minute;

            // If sunset wraps past midnight UTC before sunrise, daytime is the span outside the
            // interval from sunset to sunrise.
            if (sunrise < sunset)
                return now > sunrise && now < sunset;

            return now > sunrise || now < sunset;
        }

        /// <summary>
        /// A piecewise-linear approximation in minutes over the year angle in [0, 2*PI]. The
        /// breakpoints must stay in ascending order.
        /// </summary>
        private static double EquationOfTime(double yearAngle)
        {
            if (yearAngle < 0.75)
                return -18d * (yearAngle + 0.1);
            if (yearAngle < 2.35)
                return 12.5 * (yearAngle - 1.95);
            if (yearAngle < 3.6)
                return -10.4 * yearAngle + 29.44;
            if (yearAngle < 5.25)
                return 15.76 * yearAngle - 64.73;
            return -19.36 * yearAngle + 119.67;
        }

        public static LatLon MoveAhead(LatLon start, double bearing, double distance, DistanceUnit units)
        {
            if (!start.IsValid || distance == 0d)
                return start;

            bearing = bearing * Math.PI / 180d;
            // Flat-earth step: the distance is converted to an angle in degrees, and the longitude
            // offset is widened by 1/cos(lat). This is undefined at the poles, where cos is 0.
            var radians = ConvertUnits(distance, units, DistanceUnit.RADIANS);
            var latDelta = radians * 180d / Math.PI;
            var lonDelta = latDelta / Math.Cos(start.Lat * Math.PI / 180d);
            return new LatLon(start.Lat + latDelta * Math.Cos(bearing), start.Lon + lonDelta * Math.Sin(bearing));
        }

        #endregion

        #region Project Support
        [Unobfuscated]
        internal static int DeltaBits
        {
            get
            {
                return 4;
            }
        }

        public static LatLon ClosestPoint(LatLon query, LatLon A, LatLon B) { return ClosestPointOnLine(query, A, B); }

        public static LatLon ClosestPointInPointCloud(LatLon query, params LatLon[] pointCloud)
        {
            var closestPoint = LatLon.Empty;
            var minimumDistance = double.PositiveInfinity;
            double distance = 0;

            // Returns LatLon.Empty for an empty cloud. On ties, the first point found is kept.
            foreach (LatLon point in pointCloud)
                if ((distance = query.DistanceTo(point, DistanceUnit.METERS)) < minimumDistance)
                {
                    minimumDistance = distance;
                    closestPoint = point;
                }

            return closestPoint;
        }

        public static double UnitsToRadians(double dist, DistanceUnit unit)
        {
            double tna = 0;
            switch (unit)
            {
                case DistanceUnit.RADIANS:
                    return dist;
                case DistanceUnit.NAUTICAL_MILES:
                    tna = dist;
                    break;
                case DistanceUnit.FEET:
                    tna = dist / MILES_PER_NM / 1760d / 3d;
                    break;
                case DistanceUnit.YARDS:
                    tna = dist / MILES_PER_NM / 1760d;
                    break;
                case DistanceUnit.MILES:
                    tna = dist / MILES_PER_NM;
                    break;
                case DistanceUnit.METERS:
                    tna = dist / 1852d;
                    break;
                case DistanceUnit.KILOMETERS:
                    tna = dist * 1000d / 1852d;
                    break;
                case DistanceUnit.DEGREES:
                    tna = dist * NM_PER_DEGREES;
                    break;
                case DistanceUnit.DECAMETERS:
                    tna = dist * 10d / 1852d;
                    break;
                case DistanceUnit.CENTIMETERS:
                    tna = dist / 1852d / 100d;
                    break;
                case DistanceUnit.INCHES:
                    tna = dist / MILES_PER_NM / 1760d / 3d / 12d;
                    break;
                default:
                    throw new SystemException("Unknown unit");
            }
            // Everything is reduced to nautical miles first, and then through degrees of arc to
            // radians. DistToUnits runs this chain in reverse, so the two must stay matched.
            return ToRadians(tna / NM_PER_DEGREES);
        }

        public static double ConvertUnits(double input, DistanceUnit input_type, DistanceUnit output_type)
        {
            if (input_type == output_type) return input;
            // work in radians to convert into output type
            return DistToUnits(UnitsToRadians(input, input_type), output_type);
        }

        public static double SpeedToUnits(double speed, SpeedUnit units)
        {
            switch (units)
            {
                case SpeedUnit.KilometersPerHour:
                    // The radians-per-second input is converted to the distance unit, then
                    // multiplied by 3600 to make it per hour.
                    return DistToUnits(speed, DistanceUnit.KILOMETERS) * 3600;
                case SpeedUnit.Knots:
                    return DistToUnits(speed, DistanceUnit.NAUTICAL_MILES) * 3600;
                case SpeedUnit.MetersPerSecond:
                    return DistToUnits(speed, DistanceUnit.METERS);
                case SpeedUnit.MilesPerHour:
                    return DistToUnits(speed, DistanceUnit.MILES) * 3600;
                case SpeedUnit.CentimetersPerSecond:
                    return DistToUnits(speed, DistanceUnit.CENTIMETERS);
                case SpeedUnit.RadiansPerSecond:
                    return speed;
                default:
                    throw new UnexpectedArgumentException("Unrecognized SpeedUnit");
            }
        }

        public static double UnitsToRadians(double speed, SpeedUnit input_type)
        {
            switch (input_type)
            {
                case SpeedUnit.KilometersPerHour:
                    return UnitsToRadians(speed, DistanceUnit.KILOMETERS) / 3600;
                case SpeedUnit.Knots:
                    return UnitsToRadians(speed, DistanceUnit.NAUTICAL_MILES) / 3600;
                case SpeedUnit.MetersPerSecond:
                    return UnitsToRadians(speed, DistanceUnit.METERS);
                case SpeedUnit.MilesPerHour:
                    return UnitsToRadians(speed, DistanceUnit.MILES) / 3600;
                case SpeedUnit.CentimetersPerSecond:
                    return UnitsToRadians(speed, DistanceUnit.CENTIMETERS);
                case SpeedUnit.RadiansPerSecond:
                    return speed;
                default:
                    throw new UnexpectedArgumentException("Unrecognized SpeedUnit");
            }
        }

        public static double UnitsToSeconds(double time, TimeUnit input_type)
        {
            switch (input_type)
            {
                case TimeUnit.SECOND:
                    return time;
                case TimeUnit.MINUTE:
                    return time * 60;
                case TimeUnit.HOUR:
                    return time * 3600;
                default:
                    throw new UnexpectedArgumentException("Unrecognized TimeUnit");
            }
        }

        public static double TimeToUnits(double seconds, TimeUnit output_type)
        {
            switch (output_type)
            {
                case TimeUnit.SECOND:
                    return seconds;
                case TimeUnit.MINUTE:
                    return seconds / 60;
                case TimeUnit.HOUR:
                    return seconds / 3600;
                default:
                    throw new UnexpectedArgumentException("Unrecognized TimeUnit");
            }
        }

        public static double ConvertUnits(double input, SpeedUnit input_type, SpeedUnit output_type)
        {
            if (input_type == output_type) return input;
            // work in meters and seconds to convert into output type
            return ConvertUnits(
                ConvertUnits(input,
                             (DistanceUnit) (DistanceMask & (int) input_type),
                             (DistanceUnit) (DistanceMask & (int) output_type)),
                             (TimeUnit) (TimeMask & (int) output_type),
                             (TimeUnit) (TimeMask & (int) input_type));
        }

        public static double ConvertUnits(double input, TimeUnit input_type, TimeUnit output_type)
        {
            if (input_type == output_type) return input;
            // work in seconds
            return TimeToUnits(UnitsToSeconds(input, input_type), output_type);
        }

        /// <summary>
        /// Converts through radians even when the units are equal, so a same-unit call can still
        /// pick up rounding drift before Math.Round.
        /// </summary>
        public static int ConvertUnitsInt(double input, DistanceUnit input_type, DistanceUnit output_type)
        {
            return (int)Math.Round(DistToUnits(UnitsToRadians(input, input_type), output_type));
        }
        #endregion

        #region Routing Support

        /// <summary>
        /// Computes heading of the displacement vector from the origin to the destination.
        /// If the origin and destination have the same value, return NaN.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static double GetHeading(LatLon origin, LatLon destination)
        {
            if (destination.EqualsNoZ(origin))
                return Double.NaN;

            var slope   = destination.y - origin.y;
            // Longitude difference is scaled by cos(origin latitude), so east-west and north-south
            // spans are comparable. Atan2(run, slope) measures the angle clockwise from north.
            var run     = (destination.x - origin.x) * Math.Cos(ConvertUnits(origin.y, DistanceUnit.DEGREES, DistanceUnit.RADIANS));
            var heading = ConvertUnits(Math.Atan2(run, slope), DistanceUnit.RADIANS, DistanceUnit.DEGREES);
            heading = NormalizeDegrees(heading);
            return heading;
        }

        internal static double NormalizeDegrees(double deg)
        {
            // IEEERemainder returns values in [-180,180], so negatives are shifted to give
            // [0,360).
            deg = Math.IEEERemainder(deg, 360);
            if (deg < 0)
                deg += 360;
            return deg;
        }

        /// <summary>
        /// Calculates the difference between two headings, x and y, and returns the result with range (-180, 180].
        /// </summary>
        /// <param name="head1">Heading, in degrees, from range [1, 360] </param>
        /// <param name="head2">Heading, in degrees, from range [1, 360] </param>
        /// <returns>A value in the range (-180, 180] which represents the smallest angle between two headings (i.e. incline vs decline).</returns>
        public static double HeadingDiff(double head1, double head2)
        {
            // A single wrap is correct only when both headings lie within one turn of each other.
            // For example, 350 to 10 gives -340, then +360, which is 20.
            double result = (head2 - head1);

            if (result <= -180)
                return result + 360;

            if (result > 180)
                return result - 360;

            return result;
        }

        /// <summary>
        /// Builds every ordering of 0..level-1 by placing each successive value into a free slot.
        /// There are level! arrays in all, so this grows fast.
        /// </summary>
        internal static List<Int32[]> Permutations(int level)
        {
            var result = new List<Int32[]>();
            var arr = new Int32[level];

            for (var i = 0; i < level; i++)
                arr[i] = -1;

            Generate(result, arr, level, 0);

            return result;

        }

        static void Generate(List<Int32[]> result, Int32[] arr, int targetLevel, int arrInd)
        {
            for (var i = 0; i < targetLevel; i++)
            {
                if (arr[i] == -1)
                    Generate1(result, arr, targetLevel, i, arrInd);

            }
        }

        static void Generate1(List<Int32[]> result, Int32[] arr, int targetLevel, int num, int arrInd)
        {
            arr[num] = arrInd;

            if (arrInd == targetLevel - 1)
            {
                // arr is reused across the recursion, so each finished permutation is stored as a
                // copy.
                var l = new Int32[targetLevel];
                Array.Copy(arr, l, targetLevel);
                result.Add(l);
            }
            else
                Generate(result, arr, targetLevel, arrInd + 1);

            // Frees the slot on the way back so later branches can reuse it.
            arr[num] = -1;
        }

        #endregion

        #region MinMax

        public static double Clamp(double x, double minValue, double maxValue)
        {
            if (x < minValue)
                return minValue;

            if (x > maxValue)
                return maxValue;

            return x;
        }

        public static int Clamp(int x, int minValue, int maxValue)
        {
            if (x < minValue)
                return minValue;

            if (x > maxValue)
                return maxValue;

            return x;
        }

        public static T Clamp<T>(T value, T min, T max)
            where T : IComparable<T>
        {
            T result = value;

            // Tests max first and then min, so when min is greater than max the result is min.
            if (value.CompareTo(max) > 0)
                result = max;

            if (value.CompareTo(min) < 0)
                result = min;

            return result;
        }

        public static T Max<T>(params T[] values)
            where T : IComparable<T>
        {
            // Throws when values is empty.
            T max = values[0];
            for (int index = 1; index < values.Length; index++)
            {
                if (max.CompareTo(values[index]) < 0)
                {
                    max = values[index];
                }
            }
            return max;
        }

        public static T Min<T>(params T[] values)
            where T : IComparable<T>
        {
            T min = values[0];
            for (int index = 1; index < values.Length; index++)
            {
                if (min.CompareTo(values[index]) > 0)
                {
                    min = values[index];
                }
            }
            return min;
        }

        #endregion

        #region General purpose math

        /// <summary>
        /// Rounds the number to a certain number of significant figures.
        /// </summary>
        /// <param name="value">Numeric value to round</param>
        /// <param name="significantFigures">Number of significant figures to round to</param>
        /// <returns>Rounded value</returns>
        public static Double RoundToSignificantFigures(Double value, Int32 significantFigures)
        {
            // exponent is the power of ten just above |value|. For example, 1234 with 2 figures
            // gives an exponent of 10^4, 0.1234 rounds to 0.12, and the result is 1200. A value of
            // 0 gives Log10 = -infinity and a NaN result.
            var exponent = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);
            var order = Math.Pow(10, significantFigures);
            return Truncate(order * exponent * Math.Round(value / exponent, significantFigures)) / order;
        }

        /// <summary>
        /// Truncates the specified floating point value.
        /// </summary>
        /// <param name="value">Value.</param>
        public static Double Truncate(Double value)
        {
            if (value < 0)
                return Math.Ceiling(value);
            
            return Math.Floor(value);
        }

        public static Double RoundToIncrement(Double value, Int32 increment)
        {
            return Math.Round(value / increment) * increment;
        }

        public static bool NearlyEqual(float valueA, float valueB, float epsilon)
        {
            var absA = Math.Abs(valueA);
            var absB = Math.Abs(valueB);
            var diff = Math.Abs(valueA - valueB);
            // The tolerance grows with magnitude above 1 but never falls below epsilon, so values
            // near zero are compared absolutely.
            var scaledEpsilon = epsilon * Math.Max(1, Math.Max(absA, absB));

            return diff <= scaledEpsilon;
        }

        public static double AcosSafe(double x)
        {
            // Clamps the input into [-1,1] so rounding error in a dot product cannot produce NaN.
            return Math.Acos(Math.Max(-1d, Math.Min(x, 1d)));
        }

        public static double GreatCircle(double lat1, double lon1, double lat2, double lon2)
        {
            // The spherical law of cosines. The inputs are in radians and the result is the
            // central angle in radians.
            return AcosSafe(Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2));
        }

        internal static double PrecisionForDistance(LatLon first, LatLon second)
        {
            if (first == LatLon.Empty || second == LatLon.Empty)
                return 1d;

            // Precision drops by 0.25 per decade of kilometers: 0 km gives 1, 9 km gives 0.75, and
            // 9999 km gives 0. It never goes below 0.
            var meters = Math.Sqrt(SquaredApproxDistance(first, second));
            var kilometers = ConvertUnits(meters, DistanceUnit.METERS, DistanceUnit.KILOMETERS) + 1d;
            var magnitude = Math.Log10(kilometers);
            return Math.Max(0d, 1d - magnitude * PrecisionFalloff);
        }

        #endregion

        #region Angle conversions

        public static double ToRadians(double deg)
        {
            return Math.PI / 180d * deg;
        }

        public static double ToDegrees(double rad)
        {
            return 180d / Math.PI * rad;
        }

        #endregion

        #region Great circle dist

        public static double DistToUnits(double radians_distance, DistanceUnit units)
        {
            if (units == DistanceUnit.RADIANS)
                return radians_distance;

            // The variable holds nautical miles, not statute miles. Each case scales from nautical
            // miles.
            double miles = ToDegrees(radians_distance) * NM_PER_DEGREES;
            switch (units)
            {
                case DistanceUnit.NAUTICAL_MILES: return miles;
                case DistanceUnit.FEET: return miles * MILES_PER_NM * 1760 * 3;
                case DistanceUnit.YARDS: return miles * MILES_PER_NM * 1760;
                case DistanceUnit.MILES: return miles * MILES_PER_NM;
                case DistanceUnit.METERS: return miles * METERS_PER_NM;
                case DistanceUnit.KILOMETERS: return miles * METERS_PER_NM / 1000;
                case DistanceUnit.DEGREES: return miles / NM_PER_DEGREES;
                case DistanceUnit.DECAMETERS: return miles * METERS_PER_NM / 10;
                case DistanceUnit.CENTIMETERS: return miles * METERS_PER_NM * 100;
                case DistanceUnit.INCHES: return miles * MILES_PER_NM * 1760 * 3 * 12;
                default: throw new SystemException("Unknown unit");
            }
        }
        #endregion

        #region Edit distance

        /// <summary>
        /// Levenshtein distance
        /// http://en.wikipedia.org/wiki/Levenshtein_distance
        /// </summary>
        public static int EditDistance(string stringA, string stringB)
        {
            return EditDistance(stringA, stringB, EditDistanceOptions.None);
        }

        /// <summary>
        /// Levenshtein distance
        /// http://en.wikipedia.org/wiki/Levenshtein_distance
        /// </summary>
        public static int EditDistance(string stringA, string stringB, EditDistanceOptions options)
        {
            if ((options & EditDistanceOptions.IgnorePunctuation) != 0)
            {
                stringA = new string(ArrayUtils.FindAll(stringA.ToCharArray(), ch => !Char.IsPunctuation(ch)));
                stringB = new string(ArrayUtils.FindAll(stringB.ToCharArray(), ch => !Char.IsPunctuation(ch)));
            }

            // Null is checked only after the punctuation filter, so IgnorePunctuation with a null
            // string throws before reaching this point.
            var n = stringA == null ? 0 : stringA.Length;
            var m = stringB == null ? 0 : stringB.Length;

            // Returns -1 when either string is empty or null, not the length of the other string,
            // so callers must treat -1 as a separate case.
            if (n == 0 || m == 0)
                return -1;
            // A flat matrix with n+1 columns per row. Cell (i,j) is at j*n + i once n and m have
            // been incremented below.
            int[] d = new int[(m + 1) * (n + 1)]; // matrix
            int cost;                             // cost

            m++;
            n++;
            //Step 2
            for (var i = 0; i < n; i++)
                d[i] = i;

            for (var i = 0; i < m; i++)
                d[i * n] = i;

            for (var i = 1; i < n; i++)
            {
                //Step 5
                for (var j = 1; j < m; j++)
                {
                    //Step 6
                    if (stringA[i - 1] == stringB[j - 1])
                        cost = 0;
                    else
                        cost = 1;
                    //Step 7
                    d[j * n + i] =
                        Math.Min(d[(j - 1) * n + i] + 1, //Above         
                            Math.Min(d[j * n + i - 1] + 1,//Left            
                                d[(j - 1) * n + i - 1] + cost));//Above and to the left            
                }
            }
            //Step 7
            var distance = d[n * m - 1];

            return distance;
        }

        [Flags]
        public enum EditDistanceOptions
        {
            None = 0,
            IgnorePunctuation = 1,
        }

        #endregion

        #region Editable Lingstring Helpers
        internal static double DistanceBetween(Point p1, Point p2)
        {
            double x_delta = p1.X - p2.X, y_delta = p1.Y - p2.Y;
            return Math.Sqrt(x_delta * x_delta + y_delta * y_delta);
        }

        internal static double DistanceBetween(PlanarPoint p1, PlanarPoint p2)
        {
            var x_delta = p1.X - p2.X;
            var y_delta = p1.Y - p2.Y;
            return Math.Sqrt(x_delta * x_delta + y_delta * y_delta);
        }

        internal static double DistanceBetween(PointF p1, PointF p2)
        {
            float x_delta = p1.X - p2.X, y_delta = p1.Y - p2.Y;
            return Math.Sqrt(x_delta * x_delta + y_delta * y_delta);
        }

        internal static double PixelBearing(Point p1, Point p2)
        {
            return ToDegrees(Math.Atan2(p2.Y - p1.Y, p2.X - p1.X));
        }

        /// <summary>
        /// Returns the unit vector from p2 to p1.
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        internal static PlanarPoint UnitDirection(Point p1, Point p2)
        {
            return UnitDirection(new PlanarPoint(p1), new PlanarPoint(p2));
        }

        /// <summary>
        /// Returns the unit vector from p2 to p1.
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        internal static PlanarPoint UnitDirection(PlanarPoint p1, PlanarPoint p2)
        {
            var x_delta = p1.X - p2.X;
            var y_delta = p1.Y - p2.Y;

            var d = Math.Sqrt(x_delta*x_delta + y_delta*y_delta);

            // Coincident points give a zero vector instead of a division by zero.
            if (d == 0)
                d = 1;

            return new PlanarPoint(x_delta/d, y_delta/d);
        }

        internal static double DistanceToSegment(Point p, Point ModelStart,
            Point ModelEnd)
        {
            double t;
            Point dump;
            return DistanceToSegment(p, ModelStart, ModelEnd, out t, out dump);
        }

        internal static double DistanceToSegment(Point p, Point ModelStart,
          Point ModelEnd, out double t, out Point closest_point)
        {
            int x_delta = ModelEnd.X - ModelStart.X, y_delta = ModelEnd.Y - ModelStart.Y;
            int length_squared = x_delta * x_delta + y_delta * y_delta;
            if (length_squared == 0)
            {
                // if start and end are the same, return distance from p to that epoint
                t = 0;
                closest_point = ModelStart;
            }
            else
            {
                // The projection parameter of p onto the segment, clamped to [0,1] so the closest
                // point stays between the endpoints. The integer products can overflow for very
                // large pixel coordinates.
                t = (double)((p.X - ModelStart.X) * x_delta + (p.Y - ModelStart.Y) * y_delta) / length_squared;
                t = Clamp(t, 0d, 1d);
                closest_point = new Point(ModelStart.X + (int)Math.Round(x_delta * t),
                                           ModelStart.Y + (int)Math.Round(y_delta * t));
            }
            return DistanceBetween(closest_point, p);
        }

        internal static bool IntersectCircleLine(PlanarPoint ModelStart, PlanarPoint ModelEnd,
            PlanarPoint center, double radius, out List<PlanarPoint> closest_point)
        {
            closest_point = new List<PlanarPoint>();
            var dx = ModelEnd.X - ModelStart.X;
            var dy = ModelEnd.Y - ModelStart.Y;
            var fx = ModelStart.X - center.X;
            var fy = ModelStart.Y - center.Y;

            var a = dx * dx + dy * dy;
            var b = 2 * (fx * dx + fy * dy);
            var c = fx * fx + fy * fy - radius * radius;
            // The discriminant of |start + t*dir - center|^2 = r^2. Only roots with t in [0,1] are
            // on the segment, so zero, one or two points can be returned. A tangent adds the same
            // point twice.
            var d = b*b - 4 * a * c;

            if (d >= 0)
            {
                d = Math.Sqrt(d);
                // If start equals end, a is 0 and the roots are infinite or NaN, so no points are
                // added.
                var t1 = (-b + d) / (2 * a);
                var t2 = (-b - d) / (2 * a);
                if (t1 >= 0 && t1 <= 1)
                    closest_point.Add(new PlanarPoint { X = ModelStart.X + dx * t1, Y = ModelStart.Y + dy * t1 });
                if (t2 >= 0 && t2 <= 1)
                    closest_point.Add(new PlanarPoint { X = ModelStart.X + dx * t2, Y = ModelStart.Y + dy * t2 });

            }

            return closest_point.Count > 0;
        }

        public static LatLon Interpolate(LatLon from, LatLon to, double factor)
        {
            return new LatLon(from.Lat * (1 - factor) + to.Lat * factor, from.Lon * (1 - factor) + to.Lon * factor);
        }

        public static double Distance(IList<LatLon> points, out int segment, LatLon p)
        {
            return Distance(points, 0, points.Count - 1, out segment, p);
        }

        public static double Distance(IList<LatLon> points, int first, int last, out int segment, LatLon p)
        {
            // A single point is measured directly. An empty list would give last = -1 and skip the
            // loop.
            if (points.Count == 1)
            {
                segment = 0;
                return points[0].DistanceTo(p, DistanceUnit.RADIANS);
            }

            const double    max_dist    = 9.99999999999e10;
            double          min_dist    = max_dist;
            double          t           = 0;

            LatLon start;
            LatLon end;

            start = points[Math.Max(0, first)];
            segment = 0;

            // Scans the segments between indices first and last, clamped to the list bounds. The
            // first segment always seeds min_dist, so segment stays 0 if the range holds no
            // segment.
            for (var i = Math.Max(1, first + 1); i <= Math.Min(points.Count - 1, last); i++)
            {
                end = points[i];

                var dist = QuickDistanceFromPointToLine(p, start, end, DistanceUnit.DEGREES, out t);

                if ((i == Math.Max(1, first + 1)) || (min_dist > dist))
                {
                    segment = i - 1;
                    min_dist = dist;
                }

                start = end;
            }
            // The distances were measured in degrees, so they are converted to radians to match
            // the single-point branch.
            return min_dist * Math.PI / 180;
        }

        #endregion

        #region Calculate closest point on a line

        /// <summary>
        /// Calculates the shortest distance from a point to a line, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <param name="units"></param>
        /// <returns></returns>
        public static double DistanceFromPointToLine(LatLon point, LatLon lineStart, LatLon lineEnd, DistanceUnit units)
        {
            return point.DistanceTo(ClosestPointOnLine(point, lineStart, lineEnd), units);
        }

        internal static bool IsPointOnSide(LatLon p1, LatLon lineStart, LatLon lineEnd)
        {
            double m;
            bool below = true;

            // If the line is perpendicular and left of the line start...
            if (lineStart.x - lineEnd.x == 0)
            {
                if (lineStart.y < lineEnd.y)
                {
                    below = p1.x < lineStart.x;
                }
                else
                {
                    below = p1.x > lineStart.x;
                }
            }
            else if (lineStart.y - lineEnd.y == 0)
            {
                if (lineStart.x < lineEnd.x)
                {
                    below = p1.y > lineStart.y;
                }
                else
                {
                    below = p1.y < lineStart.y;
                }
            }
            else
            {
                // Calculate the line's slope m and the y intercept b.
                m = (lineEnd.y - lineStart.y) / (lineEnd.x - lineStart.x);
                // Comparing m with its value over |dx| tells whether the line runs right-to-left.
                // That reverses which side counts as below.
                var absM = (lineEnd.y - lineStart.y) / Math.Abs(lineEnd.x - lineStart.x);
                // Evaluates the line's y at the point's x, to be compared with p1.y.
                var b = m * p1.x + lineStart.y - m * lineStart.x;

                if (m == absM)
                    below = p1.y > b;
                else
                    below = p1.y < b;
            }

            return below;
        }


        /// <summary>
        /// Calculates the shortest distance from a point to a line, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <param name="units"></param>
        /// <returns></returns>
        [Obsolete("MathUtil.PythagoreanDistanceFromPointToLine() is obsolete. Please use MathUtil.QuickDistanceFromPointToLine() instead.")]
        public static double PythagoreanDistanceFromPointToLine(LatLon point, LatLon lineStart, LatLon lineEnd, DistanceUnit units, out double interpolationConstant)
        {
            return QuickDistanceFromPointToLine(point, lineStart, lineEnd, units, out interpolationConstant);
        }

        /// <summary>
        /// Calculates the shortest distance from a point to a line, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <param name="units"></param>
        /// <returns></returns>
        public static double QuickDistanceFromPointToLine(LatLon point, LatLon lineStart, LatLon lineEnd, DistanceUnit units, out double interpolationConstant)
        {
            return QuickClosestPointOnLine(point, lineStart, lineEnd, out interpolationConstant).QuickDistanceTo(point, units);
        }

        /// <summary>
        /// Calculates the closest point on a line to a given point, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns>A type containing the latitude and longitude pair that is the point on the line closest to the given point.</returns>
        /// <remarks>
        /// Pythagorean implies a flat coordinate space, most calculations done in this class do not take into account
        /// the fact that a Lat/Lon coordinate system is not flat,
        /// though it doesn't affect the accuracy of results.
        /// </remarks>
        [Obsolete("MathUtil.PythagoreanClosestPointOnLine() is obsolete. Please use MathUtil.QuickClosestPointOnLine() instead.")]
        public static LatLon PythagoreanClosestPointOnLine(LatLon point, LatLon lineStart, LatLon lineEnd)
        {
            return QuickClosestPointOnLine(point, lineStart, lineEnd);
        }
        
        /// <summary>
        /// Calculates the closest point on a line to a given point, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns>A type containing the latitude and longitude pair that is the point on the line closest to the given point.</returns>
        /// <remarks>
        /// Pythagorean implies a flat coordinate space, most calculations done in this class do not take into account
        /// the fact that a Lat/Lon coordinate system is not flat,
        /// though it doesn't affect the accuracy of results.
        /// </remarks>
        public static LatLon QuickClosestPointOnLine(LatLon point, LatLon lineStart, LatLon lineEnd)
        {
            double interpolationConstant;

            return QuickClosestPointOnLine(point, lineStart, lineEnd, out interpolationConstant);
        }

        /// <summary>
        /// Calculates the closest point on a line to a given point, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns>
        /// A type containing the latitude and longitude pair that is the point on the line closest to the given point.
        /// Also returns the interpolation constant c that satisfies the equation closest = lineStart + c * (lineEnd - lineStart)
        /// </returns>
        /// <remarks>
        /// Pythagorean implies a flat coordinate space, most calculations done in this class do not take into account
        /// the fact that a Lat/Lon coordinate system is not flat,
        /// though it doesn't affect the accuracy of results.
        /// </remarks>
        [Obsolete("MathUtil.PythagoreanClosestPointOnLine() is obsolete. Please use MathUtil.QuickClosestPointOnLine() instead.")]
        public static LatLon PythagoreanClosestPointOnLine(LatLon point, LatLon lineStart, LatLon lineEnd, out double interpolationConstant)
        {
            return QuickClosestPointOnLine(point, lineStart, lineEnd, out interpolationConstant);
        }

        /// <summary>
        /// Calculates the closest point on a line to a given point, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns>
        /// A type containing the latitude and longitude pair that is the point on the line closest to the given point.
        /// Also returns the interpolation constant c that satisfies the equation closest = lineStart + c * (lineEnd - lineStart)
        /// </returns>
        /// <remarks>
        /// Pythagorean implies a flat coordinate space, most calculations done in this class do not take into account
        /// the fact that a Lat/Lon coordinate system is not flat,
        /// though it doesn't affect the accuracy of results.
        /// </remarks>
        public static LatLon QuickClosestPointOnLine(LatLon point, LatLon lineStart, LatLon lineEnd, out double interpolationConstant)
        {
            // A degenerate line would make the division below 0/0, so lineStart is returned
            // directly with constant 0.
            if (lineStart == lineEnd)
            {
                interpolationConstant = 0;
                return lineStart;
            }

            // The largest absolute latitude of the three points gives the smallest cosine, so
            // longitude spans are shrunk by the most-poleward point. For example, a max latitude
            // of 60 gives a scale of 0.5.
            var maxLat = Math.Max(Math.Max(Math.Abs(lineStart.Lat), Math.Abs(lineEnd.Lat)), Math.Abs(point.Lat));
            var longitudeScale = Math.Cos(MathUtil.ToRadians(maxLat));

            // Positions on a horizontal line are indistinguishable at latitudes closer to
            // the poles than the equator. This scale factor corrects for that.
            var lineDX = longitudeScale * (lineEnd.x - lineStart.x);
            var pointDX = longitudeScale * (point.x - lineStart.x);

            var lineDY = lineEnd.y - lineStart.y;
            var pointDY = point.y - lineStart.y;

            /*
              http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment/1501725#1501725
              Continuing the project above, the coordinates of the closest point on the line to the query point is:
             
              closest-pointX = lineDX * t + x-of-the-line-start
              closest-pointY = lineDY * t + y-of-the-line-start
             
              Where lX, and lY are the coordinates from the line point above.
             
              If u < 0, the closest point is the first vertex of the polyline
              If u > 1, the closest point is the second vertex of the polyline
              Otherwise, the closest point is closest-pointXY.
            */

            interpolationConstant = (pointDX * lineDX + pointDY * lineDY) / (lineDX * lineDX + lineDY * lineDY);

            // NaN compares false here and in the next test, so a zero-length scaled line falls
            // through to Interpolate with a NaN factor.
            if (interpolationConstant <= 0) // If DX and DY are 0, u is NaN and this evaluates to false.
                return lineStart;
            if (interpolationConstant >= 1)
                return lineEnd;

            return MathUtil.Interpolate(lineStart, lineEnd, interpolationConstant);
        }

        /// <summary>
        /// Calculates the closest point on a line to a given point, where the line is defined by a start and end vertex.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <returns>A type containing the latitude and longitude pair that is the point on the line closest to the given point.</returns>
        private static LatLon ClosestPointOnLine(LatLon query, LatLon A, LatLon B)
        {
            var AA = ToUnitVector(A);
            var BB = ToUnitVector(B);
            var P = ToUnitVector(query);

            // The unit vectors are computed before this check, but when A equals B the cross
            // product would be zero, so A is returned directly.
            if (A == B) return A;

            // cAom is the normal of the great circle through A and B. Crossing it with the query
            // point and then with the normal again gives the projection of the query onto that
            // circle. That projection and its antipode are the two candidates.
            var cAom = AA.Cross(BB);
            var cQuery = cAom.Cross(P);
            var cP = cAom.Cross(cQuery);

            // Normalize fails when the query is a pole of the A-B circle. Every point on the
            // circle is then equally near, and A is returned.
            if (!cP.Normalize())
                return A;

            var cLatLon = cP.ToLatLon();

            cP.Negate();
            var cLatLon1 = cP.ToLatLon();

            var unit = DistanceUnit.DEGREES;
            var d_c_A = cLatLon.DistanceTo(A, unit);
            var d_c_B = cLatLon.DistanceTo(B, unit);
            var d_c1_A = cLatLon1.DistanceTo(A, unit);
            var d_c1_B = cLatLon1.DistanceTo(B, unit);

            var d_AB = A.DistanceTo(B, unit);
            // The candidate nearer an endpoint is kept only if it lies between A and B, which
            // means neither endpoint distance exceeds the A-B length. Otherwise the nearer
            // endpoint is returned.
            if (Math.Min(d_c_A, d_c_B) < Math.Min(d_c1_A, d_c1_B))
            {
                if (Math.Max(d_c_A, d_c_B) <= d_AB)
                    return cLatLon;
            }
            else if (Math.Max(d_c1_A, d_c1_B) <= d_AB)
            {
                return cLatLon1;
            }

            return A.DistanceTo(query, unit) < B.DistanceTo(query, unit) ? A : B;
        }

        internal static UnitVector3 ToUnitVector(LatLon ll)
        {
            var theta = ToRadians(90 - ll.Lat);
            // Longitude is shifted by 180 degrees before conversion. ToLatLon subtracts 180 again,
            // so the two must change together.
            var phi = ToRadians(ll.Lon + 180);

            return new UnitVector3 { X = Math.Sin(theta) * Math.Cos(phi), Y = Math.Sin(theta) * Math.Sin(phi), Z = Math.Cos(theta) };
        }

        #endregion

        #region Distances

        internal static double SegmentDistanceSquared(LatLon point, LatLon start, LatLon end)
        {
            var metersPerDegreeLat = 111120.00000883645;
            // A local equirectangular projection using the cosine of the mean latitude. It is
            // accurate only for short segments.
            var metersPerDegreeLon = metersPerDegreeLat * Math.Cos((start.Lat + end.Lat) / 2d / 180d * Math.PI);

            var segmentX = (end.Lon - start.Lon) * metersPerDegreeLon;
            var segmentY = (end.Lat - start.Lat) * metersPerDegreeLat;
            var pointX = (point.Lon - start.Lon) * metersPerDegreeLon;
            var pointY = (point.Lat - start.Lat) * metersPerDegreeLat;

            var lengthSquared = segmentX * segmentX + segmentY * segmentY;
            if (lengthSquared == 0d)
                return pointX * pointX + pointY * pointY;

            // Beyond either end, the distance to the nearer endpoint is returned, so the result is
            // always the squared distance to the segment itself.
            var t = (pointX * segmentX + pointY * segmentY) / lengthSquared;
            if (t < 0d)
                return pointX * pointX + pointY * pointY;

            if (t > 1d)
            {
                var endX = (point.Lon - end.Lon) * metersPerDegreeLon;
                var endY = (point.Lat - end.Lat) * metersPerDegreeLat;
                return endX * endX + endY * endY;
            }

            var offsetX = t * segmentX - pointX;
            var offsetY = t * segmentY - pointY;
            return offsetX * offsetX + offsetY * offsetY;
        }

        internal static double SquaredApproxDistance(LatLon first, LatLon second)
        {
            var metersPerDegreeLat = 111120.00000883645;
            var metersPerDegreeLon = metersPerDegreeLat * Math.Cos(ToRadians((first.Lat + second.Lat) / 2d));
            // Takes the shorter way around the antimeridian. For example, longitudes 179 and -179
            // differ by 2 degrees, not 358.
            var lonDelta = Math.Min(Math.Abs(second.Lon - first.Lon), 360d - Math.Abs(second.Lon - first.Lon));
            var x = lonDelta * metersPerDegreeLon;
            var y = (second.Lat - first.Lat) * metersPerDegreeLat;
            return x * x + y * y;
        }

        #endregion

        #region Line intersection

        internal static bool PointOnSegment(LatLon point, LatLon ModelStart, LatLon ModelEnd)
        {
            double t;
            if (TryProjectOntoLine(point, ModelStart, ModelEnd, out t) && t >= 0 && t <= 1)
                return point.DistanceTo(Interpolate(ModelStart, ModelEnd, t), DistanceUnit.DEGREES) <= 7.543713304025728e-06;

            return point == ModelStart;
        }

        internal static bool SegmentsIntersect(LatLon one, LatLon two, LatLon ModelStart, LatLon ModelEnd)
        {
            double t1, t2;
            if (TrySolveIntersection(one, two, ModelStart, ModelEnd, out t1, out t2))
                return t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1;

            // When the lines are parallel or collinear, no single crossing exists, so overlap is
            // detected by testing each endpoint against the other segment.
            return PointOnSegment(one, ModelStart, ModelEnd) ||
                   PointOnSegment(two, ModelStart, ModelEnd) ||
                   PointOnSegment(ModelStart, one, two) ||
                   PointOnSegment(ModelEnd, one, two);
        }

        internal static bool SegmentsIntersect(LatLon[] vertices1, LatLon[] vertices2)
        {
            // Each polyline is first narrowed to the segments touching the other polyline's
            // bounding box, so only those pairs are tested exactly.
            var segments1 = FindIntersectingSegments(new BoundingBox(vertices2), vertices1);
            var segments2 = FindIntersectingSegments(new BoundingBox(vertices1), vertices2);
            foreach (var s1 in segments1)
                foreach (var s2 in segments2)
                    if (SegmentsIntersect(vertices1[s1], vertices1[s1 + 1], vertices2[s2], vertices2[s2 + 1]))
                        return true;

            return false;
        }

        internal static List<Int32> FindIntersectingSegments(BoundingBox rect, LatLon[] line)
        {
            var segments = new List<Int32>();

            for (var i = 0; i + 1 < line.Length; i++)
                if (SegmentIntersectsBox(rect, line[i], line[i + 1]))
                    segments.Add(i);

            return segments;
        }

        internal static bool SegmentIntersectsBox(BoundingBox rect, LatLon one, LatLon two)
        {
            // Either endpoint inside the box is enough. Otherwise, a segment whose own box misses
            // the box is rejected before the four edge tests.
            if (rect.Contains(one) || rect.Contains(two))
                return true;

            if (!rect.Intersects(new BoundingBox(new LatLon[] { one, two })))
                return false;

            return SegmentsIntersect(one, two, rect.TopLeft, rect.TopRight) ||
                   SegmentsIntersect(one, two, rect.BottomLeft, rect.BottomRight) ||
                   SegmentsIntersect(one, two, rect.TopLeft, rect.BottomLeft) ||
                   SegmentsIntersect(one, two, rect.TopRight, rect.BottomRight);
        }

        internal static bool TryProjectOntoLine(LatLon point, LatLon ModelStart, LatLon ModelEnd, out double t)
        {
            var b1x = ModelEnd.x - ModelStart.x;
            var b1y = ModelEnd.y - ModelStart.y;
            var length_squared = b1x * b1x + b1y * b1y;

            if (length_squared == 0)
            {
                t = Double.NaN;
                return false;
            }

            t = (b1x * (point.x - ModelStart.x) + b1y * (point.y - ModelStart.y)) / length_squared;
            return true;
        }

        internal static bool TrySolveIntersection(LatLon one, LatLon two,
          LatLon ModelStart, LatLon ModelEnd, out double t1, out double t2)
        {
            var b1x = two.x - one.x;
            var b2x = ModelEnd.x - ModelStart.x;
            var ox = one.x - ModelStart.x;
            var b1y = two.y - one.y;
            var b2y = ModelEnd.y - ModelStart.y;
            var oy = one.y - ModelStart.y;

            // The 2D cross product of the two directions. Zero means the segments are parallel or
            // one of them has zero length.
            var bot = b2y * b1x - b2x * b1y;

            if (bot == 0)
            {
                t1 = Double.NaN;
                t2 = Double.NaN;
                return false;
            }

            // t1 is the position along one-two and t2 the position along ModelStart-ModelEnd. Both
            // must lie in [0,1] for the segments to cross.
            t1 = (b2x * oy - b2y * ox) / bot;
            t2 = (b1x * oy - b1y * ox) / bot;
            return true;
        }

        #endregion

        internal class UnitVector3
        {
            public double X;
            public double Y;
            public double Z;

            public UnitVector3 Cross(UnitVector3 other)
            {
                return new UnitVector3
                {
                    X = Y * other.Z - Z * other.Y,
                    Y = Z * other.X - X * other.Z,
                    Z = X * other.Y - Y * other.X
                };
            }

            public bool Normalize()
            {
                var length = Math.Sqrt(X * X + Y * Y + Z * Z);
                if (length == 0)
                    return false;

                X /= length;
                Y /= length;
                Z /= length;
                return true;
            }

            public LatLon ToLatLon()
            {
                var result = default(LatLon);
                var planar = Math.Sqrt(X * X + Y * Y);
                var theta = Math.Acos(Z);
                // Recovers longitude from the X/Y components: Asin covers the X >= 0 half, and PI
                // - Asin covers the X < 0 half. Dividing by planar is NaN at the poles, where
                // planar is 0.
                var phi = X >= 0 ? Math.Asin(Y / planar) : Math.PI - Math.Asin(Y / planar);
                if (phi < 0)
                    phi += 2 * Math.PI;
                // Inverts ToUnitVector: theta is the colatitude, so theta*180/PI - 90 is minus the
                // latitude, and the next line flips the sign. The -180 undoes the +180 longitude
                // offset.
                result.Lat = theta / Math.PI * 180 - 90;
                result.Lat *= -1;
                result.Lon = phi / Math.PI * 180 - 180;
                return result;
            }

            public void Negate()
            {
                X *= -1;
                Y *= -1;
                Z *= -1;
            }
        }
    }
}
