// Stand-in for the old OsmSharp math types (OsmSharp.Math.Geo, .Projections, .Primitives, OsmSharp.Units.Angle)
// that 007 CyterixViewer calls: geo coordinates and boxes, 2D points and boxes, the web mercator projection.
using System;

namespace OsmSharp.Math.Geo
{
    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"{Latitude:0.000000} {Longitude:0.000000}";
    }

    public class GeoCoordinateBox
    {
        public GeoCoordinateBox(GeoCoordinate a, GeoCoordinate b)
        {
            MinLat = System.Math.Min(a.Latitude, b.Latitude);
            MaxLat = System.Math.Max(a.Latitude, b.Latitude);
            MinLon = System.Math.Min(a.Longitude, b.Longitude);
            MaxLon = System.Math.Max(a.Longitude, b.Longitude);
        }

        public double MinLat { get; }
        public double MaxLat { get; }
        public double MinLon { get; }
        public double MaxLon { get; }

        public GeoCoordinate Center => new GeoCoordinate((MinLat + MaxLat) / 2, (MinLon + MaxLon) / 2);

        public bool Contains(GeoCoordinateBox box)
        {
            return box.MinLat >= MinLat && box.MaxLat <= MaxLat && box.MinLon >= MinLon && box.MaxLon <= MaxLon;
        }

        /// <summary>
        /// A box with the same center, each side multiplied by factor.
        /// </summary>
        public GeoCoordinateBox Scale(double factor)
        {
            double hlat = (MaxLat - MinLat) / 2 * factor;
            double hlon = (MaxLon - MinLon) / 2 * factor;
            var c = Center;
            return new GeoCoordinateBox(new GeoCoordinate(c.Latitude - hlat, c.Longitude - hlon),
                                        new GeoCoordinate(c.Latitude + hlat, c.Longitude + hlon));
        }
    }
}

namespace OsmSharp.Math.Primitives
{
    public class PointF2D
    {
        readonly double[] _v;
        public PointF2D(double x, double y) { _v = new[] { x, y }; }
        public double this[int i] => _v[i];
    }

    public class BoxF2D
    {
        public BoxF2D(double x1, double y1, double x2, double y2)
        {
            Min = new[] { System.Math.Min(x1, x2), System.Math.Min(y1, y2) };
            Max = new[] { System.Math.Max(x1, x2), System.Math.Max(y1, y2) };
        }

        public double[] Min { get; }
        public double[] Max { get; }

        public bool Overlaps(double minx, double miny, double maxx, double maxy)
        {
            return !(maxx < Min[0] || minx > Max[0] || maxy < Min[1] || miny > Max[1]);
        }
    }
}

namespace OsmSharp.Math.Geo.Projections
{
    /// <summary>
    /// Projects lat/lon into scene coordinates; a zoom factor is the number of screen pixels per scene unit.
    /// </summary>
    public interface IProjection
    {
        double[] ToPixel(double lat, double lon);
        GeoCoordinate ToGeoCoordinates(double x, double y);
        double ToZoomFactor(double zoomLevel);
        double ToZoomLevel(double zoomFactor);
        double XToLongitude(double x);
        double YToLatitude(double y);
        double LongitudeToX(double lon);
        double LatitudeToY(double lat);
    }

    /// <summary>
    /// Spherical web mercator (EPSG:3857): the world is a square of 256 scene units, x east, y south,
    /// and zoom level z shows it 2^z times larger (256 px tiles).
    /// </summary>
    public class WebMercator : IProjection
    {
        public const double Size = 256;
        const double MaxLat = 85.0511287798;

        public double LongitudeToX(double lon) => (lon + 180.0) / 360.0 * Size;

        public double LatitudeToY(double lat)
        {
            lat = System.Math.Max(-MaxLat, System.Math.Min(MaxLat, lat));
            double r = lat * System.Math.PI / 180.0;
            return (1 - System.Math.Log(System.Math.Tan(r) + 1 / System.Math.Cos(r)) / System.Math.PI) / 2 * Size;
        }

        public double XToLongitude(double x) => x / Size * 360.0 - 180.0;

        public double YToLatitude(double y)
        {
            double n = System.Math.PI - 2.0 * System.Math.PI * y / Size;
            return 180.0 / System.Math.PI * System.Math.Atan(System.Math.Sinh(n));
        }

        public double[] ToPixel(double lat, double lon) => new[] { LongitudeToX(lon), LatitudeToY(lat) };

        public GeoCoordinate ToGeoCoordinates(double x, double y) => new GeoCoordinate(YToLatitude(y), XToLongitude(x));

        public double ToZoomFactor(double zoomLevel) => System.Math.Pow(2, zoomLevel);

        public double ToZoomLevel(double zoomFactor) => System.Math.Log(zoomFactor, 2);
    }
}

namespace OsmSharp.Units.Angle
{
    public class Degree
    {
        public Degree(double value) { Value = value; }
        public double Value { get; }
        public static implicit operator Degree(double value) => new Degree(value);
    }
}
