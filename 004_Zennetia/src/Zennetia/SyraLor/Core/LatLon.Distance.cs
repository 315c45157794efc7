using System;

namespace Zennetia.SyraLor
{
    /// <summary>Distances between positions, in any DistanceUnit.</summary>
    public partial struct LatLon
    {
        /// <summary>Great-circle distance (haversine) in the given unit.</summary>
        public double DistanceTo(LatLon other, DistanceUnit unit)
        {
            double lat1 = Lat * Math.PI / 180d, lat2 = other.Lat * Math.PI / 180d;
            double dLat = lat2 - lat1;
            double dLon = (other.Lon - Lon) * Math.PI / 180d;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Rounding can push a slightly above 1 for near-antipodal points. The clamp stops Sqrt
            // from returning NaN.
            double radians = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(Math.Max(0d, 1 - a)));
            return MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, unit);
        }

        /// <summary>Flat-earth (equirectangular) distance, good for short spans.</summary>
        public double QuickDistanceTo(LatLon other, DistanceUnit unit)
        {
            double meanLat = (Lat + other.Lat) / 2d * Math.PI / 180d;
            // A degree of longitude shrinks with the cosine of latitude. At a mean latitude of
            // 60°, a 1° longitude step counts as 0.5°.
            double dx = (other.Lon - Lon) * Math.Cos(meanLat);
            double dy = other.Lat - Lat;
            double radians = Math.Sqrt(dx * dx + dy * dy) * Math.PI / 180d;
            return MathUtil.ConvertUnits(radians, DistanceUnit.RADIANS, unit);
        }
    }
}
