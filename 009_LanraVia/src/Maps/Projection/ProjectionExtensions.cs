/*
 * Extension helpers on IMapProjection: an identity test and two ways to project a geographic
 * rectangle into projected coordinates.
 */
using LanraVia.Geo;
using System;

namespace LanraVia.Maps.Projection
{
    public static class ProjectionExtensions
    {
        /// <summary>
        /// Equals is checked first; otherwise Id equality decides, so two projections with equal
        /// Id, both null included, count as the same.
        /// </summary>
        public static bool IsSame(this IMapProjection source, IMapProjection other_projection)
        {
            if (other_projection == null) return false;
            if (source.Equals(other_projection)) return true;
            if (source.Id != other_projection.Id) return false;
            return true;
        }

        /// <summary>
        /// Projects only the north-west and south-east corners and writes each result straight into
        /// the matching edge fields of the new area.
        /// </summary>
        public static LocationArea ProjectedArea(this IMapProjection source, LocationArea geoarea)
        {
            LocationArea r = new LocationArea();
            source.LatLon2XY(geoarea.North, geoarea.West, out r.West, out r.North);
            source.LatLon2XY(geoarea.South, geoarea.East, out r.East, out r.South);
            return r;
        }


        /// <summary>
        /// Projects the four corners and the four edge midpoints and joins each into the area, so
        /// edges that bulge between corners still widen the result; Join takes y before x.
        /// </summary>
        public static LocationArea ProjectedArea8(this IMapProjection source, LocationArea geoarea)
        {
            var r = new LocationArea();
            var c = geoarea.Center;

            source.LatLon2XY(geoarea.North, geoarea.West, out double x2, out double y2);
            r.Join(y2, x2);
            source.LatLon2XY(geoarea.North, c.Longitude, out double x3, out double y3);
            r.Join(y3, x3);
            source.LatLon2XY(geoarea.North, geoarea.East, out double x4, out double y4);
            r.Join(y4, x4);
            source.LatLon2XY(c.Latitude, geoarea.West, out double x5, out double y5);
            r.Join(y5, x5);
            source.LatLon2XY(c.Latitude, geoarea.East, out double x6, out double y6);
            r.Join(y6, x6);
            source.LatLon2XY(geoarea.South, geoarea.West, out double x7, out double y7);
            r.Join(y7, x7);
            source.LatLon2XY(geoarea.South, c.Longitude, out double x8, out double y8);
            r.Join(y8, x8);
            source.LatLon2XY(geoarea.South, geoarea.East, out double x9, out double y9);
            r.Join(y9, x9);

            var e = Math.Abs(source.ProjectedArea(geoarea).WidthInMeter - r.WidthInMeter);
            return r;
        }
    }
}
