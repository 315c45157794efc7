using System;

namespace LanraVia.Geo.Astro
{
    /// <summary>
    /// Low-precision positions of sun and moon (Astronomical Almanac formulas, about 0.01° for the
    /// sun and 0.3° for the moon). Angles are in degrees, times in UTC.
    /// </summary>
    public static class CelestialCoordinates
    {
        public class Result4
        {
            public double Declination { get; set; }
            /// <summary>Right ascension, 0..360.</summary>
            public double Rectacension { get; set; }
        }

        const double D2R = Math.PI / 180;

        /// <summary>Days since J2000.0 (2000-01-01 12:00 UT).</summary>
        static double DaysJ2000(DateTime utc) => (utc.ToUniversalTime() - new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)).TotalDays;

        /// <summary>Supports "Sun"; lat and lon of the observer do not change ascension and declination.</summary>
        public static Result4 CalculateHorizontalCoordinatesPlanets(DateTime datetime, double lat, double lon, string planet)
        {
            if (planet != "Sun")
                throw new NotSupportedException(planet);
            double n = DaysJ2000(datetime);
            double L = 280.460 + 0.9856474 * n;
            double g = (357.528 + 0.9856003 * n) * D2R;
            double lambda = (L + 1.915 * Math.Sin(g) + 0.020 * Math.Sin(2 * g)) * D2R;
            return FromEcliptic(lambda, 0, n);
        }

        public static Result4 CalculateHorizontalCoordinatesMoon(DateTime datetime, double lat, double lon)
        {
            double n = DaysJ2000(datetime);
            double T = n / 36525;
            Func<double, double> s = deg => Math.Sin(deg * D2R);
            double lambda = 218.32 + 481267.881 * T
                + 6.29 * s(135.0 + 477198.87 * T) - 1.27 * s(259.3 - 413335.36 * T)
                + 0.66 * s(235.7 + 890534.22 * T) + 0.21 * s(269.9 + 954397.74 * T)
                - 0.19 * s(357.5 + 35999.05 * T) - 0.11 * s(186.5 + 966404.03 * T);
            double beta = 5.13 * s(93.3 + 483202.02 * T) + 0.28 * s(228.2 + 960400.89 * T)
                - 0.28 * s(318.3 + 6003.15 * T) - 0.17 * s(217.6 - 407332.21 * T);
            return FromEcliptic(lambda * D2R, beta * D2R, n);
        }

        static Result4 FromEcliptic(double lambda, double beta, double n)
        {
            double eps = (23.439 - 0.0000004 * n) * D2R;
            double ra = Math.Atan2(Math.Sin(lambda) * Math.Cos(eps) - Math.Tan(beta) * Math.Sin(eps), Math.Cos(lambda));
            double dec = Math.Asin(Math.Sin(beta) * Math.Cos(eps) + Math.Cos(beta) * Math.Sin(eps) * Math.Sin(lambda));
            return new Result4 { Declination = dec / D2R, Rectacension = (ra / D2R + 360) % 360 };
        }
    }

    public static class SunMonnRiseSet
    {
        const double SynodicMonth = 29.530588853;

        /// <summary>The moon's age in days (0 = new moon) at noon UT of the given date.</summary>
        public static double moon_age(int year, int month, int day)
        {
            double days = (new DateTime(year, month, day, 12, 0, 0, DateTimeKind.Utc) - new DateTime(2000, 1, 6, 18, 14, 0, DateTimeKind.Utc)).TotalDays;
            double age = days % SynodicMonth;
            return age < 0 ? age + SynodicMonth : age;
        }
    }
}
