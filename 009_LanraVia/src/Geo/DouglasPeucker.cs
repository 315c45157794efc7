using System;
using System.Collections.Generic;
using LanraVia.Cyterix;
using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>
    /// Douglas-Peucker line reduction in degrees (flat, without cos(lat) scaling): points closer
    /// than tolerance to the line through their kept neighbours are dropped. First and last point
    /// always stay. maxdistance gets the largest distance of any point to the full line.
    /// </summary>
    static class DouglasPeucker
    {
        internal static List<int> KeepIndexes(int count, Func<int, double> lat, Func<int, double> lon, double tolerance, out double maxdistance)
        {
            maxdistance = 0;
            var keep = new bool[count];
            keep[0] = keep[count - 1] = true;
            var stack = new Stack<Tuple<int, int>>();
            stack.Push(Tuple.Create(0, count - 1));
            bool first = true;
            while (stack.Count > 0)
            {
                var range = stack.Pop();
                int a = range.Item1, b = range.Item2;
                double dmax = 0;
                int idx = -1;
                for (int i = a + 1; i < b; i++)
                {
                    double d = Distance(lat(i), lon(i), lat(a), lon(a), lat(b), lon(b));
                    if (d > dmax) { dmax = d; idx = i; }
                }
                if (first) { maxdistance = dmax; first = false; }
                if (idx >= 0 && dmax > tolerance)
                {
                    keep[idx] = true;
                    stack.Push(Tuple.Create(a, idx));
                    stack.Push(Tuple.Create(idx, b));
                }
            }
            var r = new List<int>();
            for (int i = 0; i < count; i++)
                if (keep[i]) r.Add(i);
            return r;
        }

        static double Distance(double py, double px, double ay, double ax, double by, double bx)
        {
            double dx = bx - ax, dy = by - ay;
            double len2 = dx * dx + dy * dy;
            if (len2 == 0)
                return Math.Sqrt((px - ax) * (px - ax) + (py - ay) * (py - ay));
            double t = Math.Max(0, Math.Min(1, ((px - ax) * dx + (py - ay) * dy) / len2));
            double qx = ax + t * dx, qy = ay + t * dy;
            return Math.Sqrt((px - qx) * (px - qx) + (py - qy) * (py - qy));
        }
    }

    /// <summary>Douglas-Peucker for the LatLon lists of vector-map lines.</summary>
    public static class DouglasPeuckerLLL
    {
        /// <summary>The reduced list, or null when there are fewer than three points.</summary>
        public static List<LatLon> Reduce(List<LatLon> points, double tolerance, out double maxdistance)
        {
            maxdistance = 0;
            if (points == null || points.Count < 3)
                return null;
            var idx = DouglasPeucker.KeepIndexes(points.Count, i => points[i].Lat, i => points[i].Lon, tolerance, out maxdistance);
            var r = new List<LatLon>(idx.Count);
            foreach (var i in idx)
                r.Add(points[i]);
            return r;
        }
    }

    /// <summary>Douglas-Peucker for track and route segments.</summary>
    public static class DouglasPeuckerSegment
    {
        /// <summary>A new segment holding the kept points (the same point objects).</summary>
        public static Segment Reduce(Segment points, double tolerance, out double maxdistance)
        {
            maxdistance = 0;
            var r = new Segment { RouteWP = points.RouteWP };
            if (points.Count < 3)
            {
                foreach (var p in points)
                    r.Add(p);
                return r;
            }
            var idx = DouglasPeucker.KeepIndexes(points.Count, i => points[i].Lat, i => points[i].Lon, tolerance, out maxdistance);
            foreach (var i in idx)
                r.Add(points[i]);
            return r;
        }
    }
}
