/*
 * Two projections that keep degrees as they are: SimpleLatLon negates latitude so y grows
 * southward like image rows, and Trivial passes both values through unchanged.
 */
using LanraVia.Geo;

namespace LanraVia.Maps.Projection
{
    /// <summary>
    /// a simple projection, result in degrees
    /// </summary>
    public class SimpleLatLon : IMapProjection
    {
        public string Id { get; set; } = "SimpleLatLon";

        public LocationArea ValidGeoArea { get; set; } = LocationArea.World;

        private const double _factor = 1;

        /// <summary>
        /// With factor 1, lat 48 and lon 11 give x 11 and y -48; XY2LatLon reverses the sign.
        /// </summary>
        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            x = lon * _factor;
            y = -lat * _factor;
        }

        public Geo.Coordinate XY2LatLon(double x, double y)
        {
            return new Geo.Coordinate(-y / _factor, x / _factor);
        }
    }


    public class Trivial : IMapProjection
    {
        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            x = lon;
            y = lat;
        }

        public Geo.Coordinate XY2LatLon(double x, double y)
        {
            // Marks the result as pixel units, since Trivial values are not geographic.
            return new Geo.Coordinate(y, x) { Unit = Geo.Units.eUnits.CoordinatePixel };
        }

        public LocationArea ValidGeoArea { get; set; } = LocationArea.Universe;

        public string Id { get; set; } = "Trivial";
    }
}
