using System;
using System.Drawing;

namespace Zennetia.SyraLor.Mapping
{
    /// <summary>How the arrows along a line are drawn: colour, arrow length and width, and the gap between arrows, in pixels.</summary>
    public class ArrowProperties
    {
        public Color Color { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Spacing { get; set; }
    }

    /// <summary>
    /// Walks a polyline and reports, for each point, the segment that joins it to the line (a
    /// negative value for a point that repeats the one before it), with the distance along the
    /// line at each point, in miles.
    /// </summary>
    internal static class PolylineResampler
    {
        const double EarthRadiusMiles = 3958.8;

        internal static void Resample(LatLon[] points, out int[] connectedSegments, ref double[] distances, double step)
        {
            connectedSegments = new int[points.Length];
            if (distances == null || distances.Length != points.Length) distances = new double[points.Length];
            double along = 0;
            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0)
                {
                    connectedSegments[i] = 0;
                    distances[i] = 0;
                    continue;
                }
                double d = Distance(points[i - 1], points[i]);
                connectedSegments[i] = d > 0 ? i - 1 : -1;
                along += d;
                distances[i] = along;
            }
        }

        static double Distance(LatLon a, LatLon b)
        {
            double lat1 = a.Lat * Math.PI / 180, lat2 = b.Lat * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (b.Lon - a.Lon) * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMiles * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
