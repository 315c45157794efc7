/*
 * Spherical Web Mercator scaled so x and y run from 0 to _radius, with x growing eastward from
 * longitude -180 and y growing southward from the top edge.
 */
using System;
using LanraVia.Geo;

namespace LanraVia.Maps.Projection
{
    public class WebMercator : IMapProjection
    {
        public string Id { get; set; } = "WebMercator";

        public LocationArea ValidGeoArea { get; set; } = World;

        public const double MAXLAT = 85.05112878;
        public static LocationArea World { get { return new LocationArea(MAXLAT, -180, -85.05112878, 180); } }

        private double _radius;
        //maps open street map
        public WebMercator(double zoomlevel)
        {
            // A radius of 2^zoom gives tile units, e.g. zoom 1 maps lat 0, lon 0 to x 1, y 1.
            this._radius = Math.Pow(2, zoomlevel);
        }

        public WebMercator()
        {
            this._radius = 6378137;
        }

        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            // Latitude is clipped to ±MAXLAT, where y reaches 0 and _radius, which keeps the
            // tangent and logarithm finite.
            HelperX.Clip(ref lat, this.ValidGeoArea.South, this.ValidGeoArea.North);
            HelperX.Clip(ref lon, this.ValidGeoArea.West, this.ValidGeoArea.East);

            double latrad = lat * Math.PI / 180;
            x = (lon + 180) / 360 * _radius;
            y = (1 - Math.Log(Math.Tan(latrad) + 1 / Math.Cos(latrad)) / Math.PI) / 2 * _radius;
        }

        public Geo.Coordinate XY2LatLon(double x, double y)
        {
            // Inverts the mapping: my is the Mercator value, and atan(sinh) turns it back into
            // latitude.
            var my = Math.PI - 2 * Math.PI * y / _radius;
            var mx = (x / _radius * 360) - 180;
            return new Geo.Coordinate(Math.Atan(Math.Sinh(my)) * 180 / Math.PI, mx);
        }
    }
}
