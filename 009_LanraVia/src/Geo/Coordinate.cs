/*
 * Holds a position with altitude, depth, speed, course and time, with rarely used extras in a
 * lazily created MoreValues object. It provides arithmetic, interpolation, validity checks,
 * normalization, formatting and proximity tests on that position. Unit defaults to WGS84, and
 * IsOk, and through it Normalize and IsCoordinateOk, uses Unit to decide whether range checks
 * apply. CoordinateList adds a static step that densifies a path by inserting interpolated points
 * between distant neighbours.
 */
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using LanraVia.Geo;

namespace LanraVia.Geo
{
    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Depth { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public DateTime Datetime { get; set; }
        public Units.eUnits Unit { get; set; } = Units.eUnits.CoordinateWgs84;

        public class MoreValues
        {
            public double HorizontalAccuracy { get; set; }
            public double VerticalAccuracy { get; set; }
            public float CurrentTimezomeOffset { get; set; }
            public float GmtTimezomeOffset { get; set; }
            public Address Address { get; set; }
            public int Inclination { get; set; }
            public Tuple<double, double> Pixel { get; set; }
            public LanraVia.Gps.Fix Fix { get; set; }
            public string GpsName { get; set; }
            public int Pos { get; set; }
        }
        MoreValues _more;
        /// <summary>
        /// Creates MoreValues on first read, so callers can set fields through More without a null
        /// check. Assigning null only makes the next read create a fresh instance.
        /// </summary>
        public MoreValues More
        {
            get {
                if (_more == null)
                    _more = new MoreValues();
                return _more;
            }
            set { _more = value; }
        }



        /// <summary>
        /// Only latitude and longitude change. Every other value comes from c1, and the shallow
        /// MemberwiseClone shares c1's More object.
        /// </summary>
        public static Coordinate operator -(Coordinate c1, Coordinate c2)
        {
            Coordinate clone = c1.Clone();
            clone.Latitude -= c2.Latitude;
            clone.Longitude -= c2.Longitude;
            return clone;
        }

        public static Coordinate operator +(Coordinate c1, Coordinate c2)
        {
            Coordinate clone = c1.Clone();
            clone.Latitude += c2.Latitude;
            clone.Longitude += c2.Longitude;
            return clone;
        }

        /// <summary>
        /// Blends each field linearly, so ratio 0 gives c1's values and ratio 1 gives c2's. For
        /// example, latitudes 10 and 20 at ratio 0.25 give 12.5. Depth and More are not set, and
        /// Unit keeps its default.
        /// </summary>
        public static Coordinate Interpolate(Coordinate c1, Coordinate c2, double ratio)
        {
            return new Coordinate()
            {
                Latitude = c1.Latitude + (c2.Latitude - c1.Latitude) * ratio,
                Longitude = c1.Longitude + (c2.Longitude - c1.Longitude) * ratio,
                Altitude = c1.Altitude + (c2.Altitude - c1.Altitude) * ratio,
                Speed = c1.Speed + (c2.Speed - c1.Speed) * ratio,
                Course = c1.Course + (c2.Course - c1.Course) * ratio,
                Datetime = c1.Datetime.AddHours((c2.Datetime - c1.Datetime).TotalHours * ratio)
            };
        }

        public Coordinate()
        {
            Latitude = 0;
            Longitude = 0;
            Altitude = 0;
        }

        /// <summary>
        /// Expects at least three values in the order latitude, longitude, altitude.
        /// </summary>
        public Coordinate(double[] values)
            : this(values[0], values[1], values[2], 0, 0, new DateTime(), 0, 0, 0)
        {

        }

        public Coordinate(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = 0;
            Unit = Units.eUnits.CoordinateWgs84;
        }

        public Coordinate(double lat, double lon, Units.eUnits unit)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = 0;
            Unit = unit;
        }

        /// <summary>
        /// Unit is not assigned here, so it keeps the WGS84 default from the property initializer.
        /// </summary>
        public Coordinate(LatLon latlon)
        {
            Latitude = latlon.Lat;
            Longitude = latlon.Lon;
            Altitude = latlon.Alt;
        }

        public Coordinate(double lat, double lon, double alt, double course = 0, double speed = 0, DateTime datetime = new DateTime(),
            double horizontalaccuracy = 0, double verticalaccuracy = 0, double depth = 0)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = alt;
            Depth = depth;

            Course = course;
            Speed = speed;
            Datetime = datetime;
            // Writing through More creates the MoreValues instance, so this constructor always
            // allocates it.
            More.HorizontalAccuracy = horizontalaccuracy;
            More.VerticalAccuracy = verticalaccuracy;
        }

        public void Normalize()
        {
            // Only runs when IsOk is false. A latitude past a pole is mirrored back with the
            // longitude moved by 180, and longitude is wrapped by 360, so the position is kept.
            if (!IsOk)
            {
                while (Latitude < -90.0) Latitude += 360.0;
                while (Latitude > 270.0) Latitude -= 360.0;
                // For example, latitude 100 with longitude 10 becomes latitude 80 with longitude
                // 190, which the wrap below turns into -170.
                if (Latitude > 90.0) { Latitude = 180.0 - Latitude; Longitude += 180.0; }
                while (Longitude < -180.0) Longitude += 360.0;
                while (Longitude > 180.0) Longitude -= 360.0;
            }
        }

        /// <summary>
        /// For WGS84, the exact point 0,0 is invalid, and latitude is checked against -90 and 90
        /// and longitude against -360 and 380 using HelperX.IsBetween. Other units only reject 0,0.
        /// </summary>
        public bool IsOk
        {
            get {
                if (Unit == Units.eUnits.CoordinateWgs84)
                {
                    return (Latitude != 0 || Longitude != 0) && HelperX.IsBetween(Latitude, -90, 90) && HelperX.IsBetween(Longitude, -360, 380);
                }
                else
                    return Latitude != 0 || Longitude != 0;
            }
        }

        public long GetHashLong()
        {
            // Latitude is scaled by 1e10, raw longitude is added, and the sum is truncated toward
            // zero: 48.5 and 11.25 give 485000000011.
            return (long)(Latitude * 10000000000.0 + Longitude);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public Coordinate Clone()
        {
            return MemberwiseClone() as Coordinate;
        }

        /// <summary>
        /// True when both values match exactly or each differs by less than 1e-6 degree. ll must
        /// not be null.
        /// </summary>
        public bool Equals(Coordinate ll)
        {
            if (ll.Latitude == Latitude && ll.Longitude == Longitude)
                return true;
            var f = 0.000001;
            return Math.Abs(ll.Latitude - Latitude) < f && Math.Abs(ll.Longitude - Longitude) < f;
        }

        public override string ToString()
        {
            return String.Format("{0}°\t{1}°\t{2}m", Latitude.ToString(), Longitude.ToString(), Altitude.ToString());
        }
        public string ToString5()
        {
            // Five decimals, with the time converted to local time.
            return Latitude.ToString("F5") + " " + Longitude.ToString("F5") + " " + Datetime.ToLocalTime().ToString("HH:mm:ss");
        }
        public string ToString5s()
        {
            return Latitude.ToString("F5") + " " + Longitude.ToString("F5") + ", " + Units.ToStringDateShort(Datetime.ToLocalTime());
        }
        public string ToString4ll()
        {
            return Latitude.ToString("F4") + " " + Longitude.ToString("F4");
        }


        public double[] ToArray
        {
            get {
                return new double[] { Latitude, Longitude, Altitude };
            }
        }

        /// <summary>
        /// Works on the absolute value and returns degrees, minutes, seconds and the sign. For
        /// example, -12.5 gives 45000 seconds, which becomes 12 degrees with 1800 left, then 30
        /// minutes, 0 seconds and sign -1.
        /// </summary>
        public static float[] ToDms(double degree)
        {
            double d = Math.Abs(degree) * 3600; // seconds
            int degrees = (int)d / 3600;
            d = d % 3600;
            int minutes = (int)(d / 60);
            d = d % 60;
            return new float[] { degrees, minutes, (float)d, Math.Sign(degree) };
        }

        /// <summary>
        /// The name is the prefix plus four-decimal coordinates. The stored Address, if any, is
        /// applied before the default waypoint style.
        /// </summary>
        public Db.Waypoint ToWp(string nameprefix)
        {
            Db.Waypoint wp = new Db.Waypoint();
            wp.Name = nameprefix + " " + ToString4ll();
            wp.Coordinate = this;
            More.Address?.ApplyToMark(wp);
            DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.WaypointStyle, wp);
            return wp;
        }

        /// <summary>
        /// Returns a new instance at 0,0 on each call, so callers may change it freely. For WGS84
        /// it fails IsOk.
        /// </summary>
        static public Coordinate Empty
        {
            get {
                return new Coordinate();
            }
        }
        /// <summary>
        /// Latitude and longitude must each differ by strictly less than min_dist_degree.
        /// </summary>
        static public bool IsCoordinatesClose(Coordinate coo1, Coordinate coo2, double min_dist_degree = 1e-6, double min_delta_seconds = 1.0)
        {
            var d1 = Math.Abs(coo1.Latitude - coo2.Latitude);
            var d2 = Math.Abs(coo1.Longitude - coo2.Longitude);
            return d1 < min_dist_degree && d2 < min_dist_degree;
        }
        /// <summary>
        /// Uses a wider default of 1e-4 degree, and altitude must also differ by less than
        /// min_delta_alt.
        /// </summary>
        static public bool IsLatLonAltClose(Coordinate coo1, Coordinate coo2, double min_dist_degree = 1e-4, float min_delta_alt = 1f)
        {
            var d1 = Math.Abs(coo1.Latitude - coo2.Latitude);
            var d2 = Math.Abs(coo1.Longitude - coo2.Longitude);
            var d3 = Math.Abs(coo1.Altitude - coo2.Altitude);
            return d1 < min_dist_degree && d2 < min_dist_degree && d3 < min_delta_alt;
        }
        static public bool IsCoordinateOk(Coordinate coo)
        {
            return (coo != null && coo.IsOk);
        }
    }









    public class CoordinateList : List<Coordinate>
    {
        /// <summary>
        /// Copies the points in order. Wherever neighbours are more than maxdist_meter apart, it
        /// inserts points spaced evenly in degrees between them. The original objects are reused,
        /// and an empty input returns an empty list.
        /// </summary>
        static public List<Coordinate> CreateListMaxdist(List<Coordinate> points, double maxdist_meter)
        {
            List<Coordinate> coos = new List<Coordinate>(); 
            for (int i = 0; i < points.Count; i++)
            {
                if (i == 0)
                {
                    coos.Add(points[0]);
                }
                else
                {
                    var dist = Calculations.CalcDistanceMeter(points[i - 1], points[i]);
                    if (dist > maxdist_meter)
                    {
                        // Number of inserted points, which cut the gap into count + 1 equal steps.
                        // For example, 250 m with a maximum of 100 gives 2 points and three steps
                        // of about 83 m.
                        var count = (int)Math.Floor(dist / maxdist_meter);
                        var dlat = (points[i].Latitude - points[i - 1].Latitude) / (count + 1);
                        var dlon = (points[i].Longitude - points[i - 1].Longitude) / (count + 1);
                        for (int k = 1; k <= count; k++)
                        {
                            // Inserted points carry only latitude and longitude. Altitude, time
                            // and More stay at their defaults.
                            coos.Add(new Coordinate() { Latitude = points[i - 1].Latitude + k * dlat, Longitude = points[i - 1].Longitude + k * dlon });
                        }
                    }
                    coos.Add(points[i]);
                }
            }
            return coos;
        }
    }


}
