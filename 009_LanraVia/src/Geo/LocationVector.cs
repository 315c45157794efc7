/*
 * Holds a start and an end coordinate and computes the distance in meters and the course between
 * them through Calculations on first read. Each result is cached in a field where 0 means not yet
 * computed.
 */
using LanraVia.Localization;

namespace LanraVia.Geo
{
    public class LocationVector
    {
        private double _dist = 0;
        private double _course = 0;

        public Coordinate Start { get; set; }
        public Coordinate End { get; set; }
        public LocationVector(Coordinate start, Coordinate end)
        {
            Start = start;
            End = end;
            _course = 0;
            _dist = 0;
        }
        /// <summary>
        /// A true distance of 0 is never cached, so identical points are recomputed on every read;
        /// a null endpoint gives 0.
        /// </summary>
        public double Distance
        {
            get
            {
                if (_dist == 0 && Start != null && End != null)
                    _dist = Calculations.CalcDistanceMeter(Start, End);
                return _dist;
            }
        }

        public double Course
        {
            get
            {
                if (_course == 0 && Start != null && End != null)
                    _course = Calculations.CalcCourse(Start, End);
                return _course;
            }
        }

        /// <summary>
        /// Returns empty text unless the distance is positive; otherwise distance and course are
        /// formatted by Units.ToStringDistCourseRose.
        /// </summary>
        public override string ToString()
        {
            if (Distance > 0)
                return Units.ToStringDistCourseRose(Distance, Course);
            return "";
        }

        /// <summary>
        /// The setter discards any value it is given.
        /// </summary>
        public string Info { get { return ToString(); } set { } }
    }
}
