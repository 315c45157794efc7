/*
 * Map projections that convert latitude/longitude to map x/y and back, with the area where the
 * conversion is valid.
 */
using LanraVia.Geo;

namespace LanraVia.Maps.Projection
{
    public enum CalMode { SimpleLatLon, Proj4, GDAL }

    public interface IMapProjection
    {
        void LatLon2XY(double lat, double lon, out double x, out double y);
        Coordinate XY2LatLon(double x, double y);

        LocationArea ValidGeoArea { get; set; }
        string Id { get; set; }
    }
}
