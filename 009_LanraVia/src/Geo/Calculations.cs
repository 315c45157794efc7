using System;

namespace LanraVia.Geo
{
    /// <summary>
    /// Great-circle maths on WGS84 coordinates (spherical earth, mean radius). Courses are in
    /// degrees 0..360 clockwise from north, distances in meters unless the name says degree.
    /// </summary>
    public static class Calculations
    {
        public const double EarthRadiusMeter = 6371000.0;
        public const double MeterPerDegree = EarthRadiusMeter * Math.PI / 180.0;
        const double D2R = Math.PI / 180.0;
        const double R2D = 180.0 / Math.PI;

        static Coordinate _lastTracklogPosition;

        public static double CalcDistanceMeter(double lat1, double lon1, double lat2, double lon2)
        {
            return CalcDistanceDegree(lat1, lon1, lat2, lon2) * MeterPerDegree;
        }

        public static double CalcDistanceMeter(Coordinate c1, Coordinate c2)
        {
            if (c1 == null || c2 == null) return 0;
            return CalcDistanceMeter(c1.Latitude, c1.Longitude, c2.Latitude, c2.Longitude);
        }

        /// <summary>The great-circle distance as an angle in degrees (haversine).</summary>
        public static double CalcDistanceDegree(double lat1, double lon1, double lat2, double lon2)
        {
            double dlat = (lat2 - lat1) * D2R;
            double dlon = (lon2 - lon1) * D2R;
            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) +
                       Math.Cos(lat1 * D2R) * Math.Cos(lat2 * D2R) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
            return 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(Math.Max(0, 1 - a))) * R2D;
        }

        public static double CalcDistanceDegree(Coordinate c1, Coordinate c2)
        {
            if (c1 == null || c2 == null) return 0;
            return CalcDistanceDegree(c1.Latitude, c1.Longitude, c2.Latitude, c2.Longitude);
        }

        /// <summary>A flat approximation in degrees: the longitude difference is scaled by cos(lat).</summary>
        public static double CalcDistDegreeQuick(double lat1, double lon1, double lat2, double lon2)
        {
            double dlat = lat2 - lat1;
            double dlon = (lon2 - lon1) * Math.Cos((lat1 + lat2) / 2 * D2R);
            return Math.Sqrt(dlat * dlat + dlon * dlon);
        }

        public static double CalcDistDegreeQuick(Coordinate c1, Coordinate c2)
        {
            if (c1 == null || c2 == null) return 0;
            return CalcDistDegreeQuick(c1.Latitude, c1.Longitude, c2.Latitude, c2.Longitude);
        }

        public static double MeterToDegree(double meter)
        {
            return meter / MeterPerDegree;
        }

        /// <summary>The initial course from c1 to c2.</summary>
        public static double CalcCourse(Coordinate c1, Coordinate c2)
        {
            double lat1 = c1.Latitude * D2R, lat2 = c2.Latitude * D2R;
            double dlon = (c2.Longitude - c1.Longitude) * D2R;
            double y = Math.Sin(dlon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dlon);
            return (Math.Atan2(y, x) * R2D + 360) % 360;
        }

        /// <summary>The point reached from start after distance_meter on the given course.</summary>
        public static Coordinate CalcPointDistCourse(Coordinate start, double distance_meter, double course)
        {
            double d = distance_meter / EarthRadiusMeter;
            double brg = course * D2R;
            double lat1 = start.Latitude * D2R, lon1 = start.Longitude * D2R;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(brg));
            double lon2 = lon1 + Math.Atan2(Math.Sin(brg) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            return new Coordinate(lat2 * R2D, LonClip180(lon2 * R2D)) { Course = course };
        }

        /// <summary>The smaller angle between two courses, 0..180.</summary>
        public static double CalcAngleBetween(double course1, double course2)
        {
            double d = Math.Abs(course1 - course2) % 360;
            return d > 180 ? 360 - d : d;
        }

        public static double LonClip180(double lon)
        {
            while (lon > 180) lon -= 360;
            while (lon < -180) lon += 360;
            return lon;
        }

        /// <summary>The middle of c1 and c2, carrying the course from c1 to c2.</summary>
        public static Coordinate CalcMiddleVector(Coordinate c1, Coordinate c2)
        {
            var m = Coordinate.Interpolate(c1, c2, 0.5);
            m.Course = CalcCourse(c1, c2);
            return m;
        }

        /// <summary>Speed in m/s between two timed points; default_speed when no time passed.</summary>
        public static double CalSpeedMeterSec(Coordinate c1, Coordinate c2, double default_speed)
        {
            double seconds = (c2.Datetime - c1.Datetime).TotalSeconds;
            if (seconds <= 0) return default_speed;
            return CalcDistanceMeter(c1, c2) / seconds;
        }

        /// <summary>
        /// True when point is at least resolution_meter away from the last point that passed here
        /// (the first point always passes). A resolution of 0 or less lets every point pass.
        /// </summary>
        public static bool TracklogResolutionNewPosition(Coordinate point, int resolution_meter)
        {
            if (point == null) return false;
            if (_lastTracklogPosition == null || resolution_meter <= 0 || CalcDistanceMeter(_lastTracklogPosition, point) >= resolution_meter)
            {
                _lastTracklogPosition = point.Clone();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A straight map line and the great circle differ visibly only over long distances: true
        /// from 50 km on. dist_meter gets the distance.
        /// </summary>
        public static bool CalcGreatCircleNessesary(Coordinate c1, Coordinate c2, ref double dist_meter)
        {
            dist_meter = CalcDistanceMeter(c1, c2);
            return dist_meter > 50000;
        }

        /// <summary>The latitude at longitude lon of the great circle through (lat1,lon1) and (lat2,lon2).</summary>
        public static double CalcGreatCircleLatFromLon(double lon, double lat1, double lon1, double lat2, double lon2)
        {
            double la1 = lat1 * D2R, la2 = lat2 * D2R, lo = lon * D2R, lo1 = lon1 * D2R, lo2 = lon2 * D2R;
            double den = Math.Cos(la1) * Math.Cos(la2) * Math.Sin(lo1 - lo2);
            if (Math.Abs(den) < 1e-12) return lat1;
            return Math.Atan((Math.Sin(la1) * Math.Cos(la2) * Math.Sin(lo - lo2) - Math.Sin(la2) * Math.Cos(la1) * Math.Sin(lo - lo1)) / den) * R2D;
        }

        /// <summary>
        /// Distance in degrees from (plat,plon) to the segment (lat1,lon1)-(lat2,lon2), flat with
        /// cos(lat) scaling; beyond the ends the distance to the nearer end is taken.
        /// </summary>
        public static double DistToLineInside(double lat1, double lon1, double lat2, double lon2, double plat, double plon)
        {
            Project(lat1, lon1, lat2, lon2, plat, plon, out double t, out double flat, out double flon);
            if (t < 0) { flat = lat1; flon = lon1; }
            else if (t > 1) { flat = lat2; flon = lon2; }
            return CalcDistDegreeQuick(flat, flon, plat, plon);
        }

        /// <summary>
        /// Distance in meters from the point to the line (lat1,lon1)-(lat2,lon2), measured to the
        /// foot of the perpendicular. side is 0 when the foot lies on the segment, -1 before its
        /// start and 1 after its end; proj_lat/proj_lon get the foot.
        /// </summary>
        public static double CalcDistancePointLine(double lat1, double lon1, double lat2, double lon2, double plat, double plon, ref int side, ref double proj_lat, ref double proj_lon)
        {
            Project(lat1, lon1, lat2, lon2, plat, plon, out double t, out proj_lat, out proj_lon);
            side = t < 0 ? -1 : (t > 1 ? 1 : 0);
            return CalcDistanceMeter(proj_lat, proj_lon, plat, plon);
        }

        public static double CalcDistancePointLine(Coordinate c1, Coordinate c2, Coordinate p, ref int side, ref Coordinate foot)
        {
            double flat = 0, flon = 0;
            double d = CalcDistancePointLine(c1.Latitude, c1.Longitude, c2.Latitude, c2.Longitude, p.Latitude, p.Longitude, ref side, ref flat, ref flon);
            foot = new Coordinate(flat, flon);
            return d;
        }

        static void Project(double lat1, double lon1, double lat2, double lon2, double plat, double plon, out double t, out double flat, out double flon)
        {
            double k = Math.Cos((lat1 + lat2) / 2 * D2R);
            double dx = (lon2 - lon1) * k, dy = lat2 - lat1;
            double px = (plon - lon1) * k, py = plat - lat1;
            double len2 = dx * dx + dy * dy;
            t = len2 == 0 ? 0 : (px * dx + py * dy) / len2;
            flat = lat1 + t * dy;
            flon = lon1 + t * (lon2 - lon1);
        }

        /// <summary>The index and the coordinate of the point of points nearest to coo.</summary>
        public static Coordinate FindClosestPoint(this Coordinate coo, out int index, Coordinate[] points)
        {
            index = -1;
            double best = double.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                double d = CalcDistDegreeQuick(coo, points[i]);
                if (d < best) { best = d; index = i; }
            }
            return index >= 0 ? points[index] : null;
        }
    }
}
