using System;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Measures the length of a path built point by point: each added point extends the path by
    /// the great-circle distance from the point before it. The length is kept in radians.
    /// </summary>
    public class DistanceMeter
    {
        private LatLon last;
        private bool hasPoint;
        private double radians;

        /// <summary>Extends the path to the given point.</summary>
        public void Add(LatLon point)
        {
            if (hasPoint)
            {
                radians += last.DistanceTo(point, DistanceUnit.RADIANS);
            }
            last = point;
            hasPoint = true;
        }

        /// <summary>Extends the path through the given points in order.</summary>
        public void AddPoints(LatLon[] points)
        {
            foreach (LatLon point in points)
            {
                Add(point);
            }
        }

        /// <summary>The length of the path so far.</summary>
        public double Distance(DistanceUnit unit)
        {
            return MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, unit);
        }

        /// <summary>Forgets the path and its last point.</summary>
        public void ClearFull()
        {
            radians = 0;
            hasPoint = false;
            last = default(LatLon);
        }
    }
}
