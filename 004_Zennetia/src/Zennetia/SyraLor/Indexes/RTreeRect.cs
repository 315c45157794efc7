using System;
using System.IO;

namespace Zennetia.SyraLor.Indexes
{
    /// <summary>
    /// A box of an R-tree in map units: an X (longitude) and a Y (latitude) dimension.
    /// </summary>
    public class RTreeRect
    {
        public RTreeDimension X;
        public RTreeDimension Y;

        /// <summary>
        /// Corners may come in any order; each dimension is ordered so LowerBound &lt;= UpperBound,
        /// which Area, Intersects and Contains rely on.
        /// </summary>
        public RTreeRect(uint x1, uint y1, uint x2, uint y2)
        {
            X.LowerBound = Math.Min(x1, x2);
            X.UpperBound = Math.Max(x1, x2);
            Y.LowerBound = Math.Min(y1, y2);
            Y.UpperBound = Math.Max(y1, y2);
        }

        public RTreeRect(Rectangle rect)
            : this(rect.x1, rect.y1, rect.x2, rect.y2)
        {
        }

        public RTreeRect(BoundingBox box)
            : this(box.Rectangle)
        {
        }

        public long Area
        {
            // Widened to long before multiplying, since two uint extents can overflow uint, e.g.
            // 70000 * 70000 = 4900000000.
            get { return (long)(X.UpperBound - X.LowerBound) * (Y.UpperBound - Y.LowerBound); }
        }

        public RTreeRect Copy()
        {
            return new RTreeRect(X.LowerBound, Y.LowerBound, X.UpperBound, Y.UpperBound);
        }

        /// <summary>Grows this box to cover other.</summary>
        public void AddBox(RTreeRect other)
        {
            X.LowerBound = Math.Min(X.LowerBound, other.X.LowerBound);
            X.UpperBound = Math.Max(X.UpperBound, other.X.UpperBound);
            Y.LowerBound = Math.Min(Y.LowerBound, other.Y.LowerBound);
            Y.UpperBound = Math.Max(Y.UpperBound, other.Y.UpperBound);
        }

        /// <summary>The area of the smallest box covering both.</summary>
        public long AreaOfUnion(RTreeRect other)
        {
            // Works on a copy so this box is left unchanged.
            RTreeRect union = Copy();
            union.AddBox(other);
            return union.Area;
        }

        /// <summary>How much the area grows when other is added.</summary>
        public long AreaIncrease(RTreeRect other)
        {
            // Never negative, as the union covers this box; zero when other already lies inside
            // it.
            return AreaOfUnion(other) - Area;
        }

        public bool Intersects(RTreeRect other)
        {
            // Inclusive comparisons, so boxes that only share an edge or corner intersect.
            return X.LowerBound <= other.X.UpperBound && other.X.LowerBound <= X.UpperBound
                && Y.LowerBound <= other.Y.UpperBound && other.Y.LowerBound <= Y.UpperBound;
        }

        public bool Contains(RTreeRect other)
        {
            return X.LowerBound <= other.X.LowerBound && other.X.UpperBound <= X.UpperBound
                && Y.LowerBound <= other.Y.LowerBound && other.Y.UpperBound <= Y.UpperBound;
        }

        public void WriteWKT(StreamWriter writer)
        {
            LatLon a = LatLon.FromXY(X.LowerBound, Y.LowerBound), b = LatLon.FromXY(X.UpperBound, Y.UpperBound);
            // The ring repeats its first corner to close, and invariant culture keeps '.' as the
            // decimal separator.
            writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "POLYGON(({0} {1},{2} {1},{2} {3},{0} {3},{0} {1}))", a.Lon, a.Lat, b.Lon, b.Lat));
        }

        public override bool Equals(object obj)
        {
            var other = obj as RTreeRect;
            return other != null && X.LowerBound == other.X.LowerBound && X.UpperBound == other.X.UpperBound
                && Y.LowerBound == other.Y.LowerBound && Y.UpperBound == other.Y.UpperBound;
        }

        public override int GetHashCode()
        {
            // Equal boxes hash alike, as this uses the same four bounds Equals compares.
            return (int)(X.LowerBound ^ (X.UpperBound << 7) ^ (Y.LowerBound << 13) ^ (Y.UpperBound << 19));
        }
    }
}
