/*
 * Represents a geographic position with optional altitude, depth, motion, accuracy and time
 * values. A position exactly at latitude 0 and longitude 0 counts as missing. The static helpers
 * treat null the same way. The closeness tests and the formatter all go through IsCoordinateOk
 * first, so a missing position is never close to anything and prints as a dash.
 */
using System;

namespace TorneLio.Geo
{
    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Depth { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public DateTime Datetime { get; set; }
        public Coordinate()
        {
            Latitude = 0;
            Longitude = 0;
            Altitude = 0;
        }
        public Coordinate(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = 0;
        }
        /// <summary>
        /// Callers may pass only the leading values. datetime defaults to new DateTime(), which is
        /// DateTime.MinValue, because optional parameters need a compile-time constant.
        /// </summary>
        public Coordinate(double lat, double lon, double alt, double course=0, double speed=0, DateTime datetime=new DateTime() , double horizontalaccuracy=0 ,double verticalaccuracy=0 , double depth=0)
        {
            Latitude  = lat;
            Longitude = lon;
            Altitude  = alt; 
            Depth     = depth; 
            Course    = course;
            Speed     = speed;
            Datetime  = datetime;
            HorizontalAccuracy = horizontalaccuracy;
            VerticalAccuracy   = verticalaccuracy;
        }

        /// <summary>
        /// Any nonzero component is enough, so 0,5 is ok but 0,0 is not.
        /// </summary>
        public bool IsOk { get { return Latitude != 0 || Longitude != 0; } }

        /// <summary>
        /// The copy takes position, altitude, speed, course and both accuracies. Depth and Datetime
        /// are not copied, so the clone has Depth 0 and the default Datetime.
        /// </summary>
        public Coordinate Clone()
        {
            Coordinate coo = new Coordinate(Latitude, Longitude, Altitude);
            coo.Speed = Speed;
            coo.Course = Course;
            coo.HorizontalAccuracy = HorizontalAccuracy;
            coo.VerticalAccuracy = VerticalAccuracy;
            return coo;
        }
        public static Coordinate Empty()
        {
            return new Coordinate();
        }

        /// <summary>
        /// Latitude and longitude are compared separately against dist_degree, which gives a box
        /// rather than a true distance. With the default 0.0001, 48.00000,11.00000 and
        /// 48.00005,11.00009 are close. A difference of exactly 0.0001 is not, because the test is
        /// strict.
        /// </summary>
        public static bool IsCoordinatesClose(Coordinate coo1, Coordinate coo2, double dist_degree=0.0001)
        {
            return IsCoordinateOk(coo1) && IsCoordinateOk(coo2) && Math.Abs(coo1.Latitude - coo2.Latitude) < dist_degree && Math.Abs(coo1.Longitude - coo2.Longitude) < dist_degree;
        }
        public static bool IsCoordinatesClose(Coordinate coo1, double lat, double lon, double dist_degree=0.0001)
        {
            return IsCoordinateOk(coo1)  && Math.Abs(coo1.Latitude - lat) < dist_degree && Math.Abs(coo1.Longitude - lon) < dist_degree;
        }

        public static bool IsCoordinateOk(Coordinate coo)
        {
            return coo!=null && coo.IsOk;
        }
        /// <summary>
        /// Uses five decimals in the current culture, so 48.12345, 11.5 becomes "48.12345 11.50000"
        /// where the decimal separator is a dot.
        /// </summary>
        public static string ToStringCoordinateEx(Coordinate coo)
        {
            return IsCoordinateOk(coo) ? coo.Latitude.ToString("F5") + " " + coo.Longitude.ToString("F5") : "-";
        }


    }
}
