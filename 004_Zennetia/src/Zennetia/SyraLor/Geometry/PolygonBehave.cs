#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;
using System.Collections;
using Support;

#endregion

namespace Zennetia.SyraLor.Geometry
{
    /// <summary>
    /// Defines a geometry in WKT, and provides methods for interrogating the object to determine its relevance to other geometry constructs.
    /// </summary>
    public abstract class Geometry
    {
        /// <summary>
        /// Generates a string representation of this object in OGC compliant
        /// WKT format. http://en.wikipedia.org/wiki/Well_known_text
        /// </summary>
        /// <example>
        /// Point: Converts LatLon(-40.3343, 145.3432) to "POINT(145.3432
        /// -40.3343)".
        /// </example>
        /// <example>
        /// MultiPoint: Converts a MultiPoint with coords LatLon(-40.3343,
        /// 145.3432) and LatLon(-23.3542, 132.2353) to "MULTIPOINT(145.3432
        /// -40.3343, 132.235 -23.3542)".
        /// </example>
        public abstract string WKT { get; }

        /// <summary>
        /// Returns the bounding box of the Geometry.
        /// </summary>
        public abstract BoundingBox BoundingBox { get; }
    }
    #region Polygon Class

    /// <summary>
    /// Defines a polygon in WKT, and provides methods for interrogating the
    /// object to determine its relevance to other geometry constructs.
    /// </summary>
    /// <remarks>
    /// The OuterRing of a Polygon is counter-clockwise. Inner-rings of a
    /// polygon represent polygonal holes subtracted from the OuterRing, and
    /// are clockwise.  A polygon of infinite size (negative or positive
    /// latitude) is illegal.
    /// </remarks>
    [JSONSerializable]
    public class Polygon : Geometry
    {
        #region Public

        [JSONSerializable]
        public class Ring
        {
         
            internal Ring ()
            {
            }

            public Ring(LineString points)
            {
                Points = points;
            }

            public Ring(params LatLon[] points)
            {
                Points = new LineString(points);
            }
            /// <summary>
            /// Gets the coordinates in this ring.
            /// </summary>
            [Serialize]
            public LineString Points { get; internal set; }

            /// <summary>
            /// Gets the bounding box of this LineString.
            /// </summary>
            public BoundingBox BoundingBox
            {
                get { return Points.BoundingBox; }
            }


            /// <summary>
            /// Checks whether a vertex is within a polygon. Vertices on the edge of a polygon 
            /// may or may not be contained, depending on roundoff error.
            /// </summary>
            /// <param name="point"></param>
            /// <returns></returns>
            public bool Contains(LatLon point)
            {
                // Ray-casting test: counts edge crossings to the right of the point along its
                // latitude; an odd count means inside.
                int c = 0;
                // Assumes the ring is closed, with the last point repeating the first, since only
                // consecutive pairs are tested.
                for (int i = 0; i < Points.Length - 1; i++)
                {
                    // The half-open comparison counts a vertex lying exactly on the ray once, not
                    // twice for its two edges.
                    if ((Points[i]._y <= point._y && Points[i + 1]._y > point._y)
                        || (Points[i]._y > point._y && Points[i + 1]._y <= point._y))
                    {
                        // The crossing condition makes the y values of the two ends differ, so
                        // this division is never by zero.
                        double t = ((double)point._y - Points[i]._y) / ((double)Points[i + 1]._y - Points[i]._y);
                        double xCross = Points[i]._x + t * ((double)Points[i + 1]._x - Points[i]._x);
                        if (point._x <= xCross)
                            c++;
                    }
                }

                return !((c & 1) == 0);//c is odd
            }

            /// <summary>
            /// Determines if any of the consituent lines composing the MultiLine intersects
            /// with a bounding box.
            /// </summary>
            /// <param name="bbox">BoundingBox to test for intersection.</param>
            /// <returns></returns>
            public bool BoundaryIntersects(BoundingBox bbox)
            {
                var p = Points.Points; // Prevent lots of SafeArray checks.

                for (int i = 0; i + 1 < p.Length; i++)
                {
                    if (MathUtil.SegmentIntersectsBox(bbox, p[i], p[i + 1]))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Checks if any of the consituent lines composing the MultiLine intersect with the given line.
            /// </summary>
            /// <param name="line">The line to check against.</param>
            /// <returns></returns>
            public bool BoundaryIntersects(LatLon[] line)
            {
                return MathUtil.SegmentsIntersect(Points.Points, line);
            }
            #region Geometry Manipulations

            /// <summary>
            /// Shoelace sum over consecutive pairs: counter-clockwise rings give a positive area,
            /// clockwise rings negative. For (0 0, 1 0, 1 1, 0 1, 0 0) the sum is 2, giving 1.
            /// </summary>
            internal double QuickArea()
            {
                LatLon[] polyPoints = Points.Points;
                double area = 0;
                for (int pt = 0; pt + 1 < polyPoints.Length; pt++)
                {
                    area += polyPoints[pt].x * polyPoints[pt + 1].y;
                    area -= polyPoints[pt].y * polyPoints[pt + 1].x;
                }
                area /= 2.0;
                return area;
            }

            [Obsolete("Ring.PythagoreanDistanceTo() is obsolete. Please use Ring.QuickDistanceTo() instead.")]
            public double PythagoreanDistanceTo(LatLon loc, DistanceUnit units)
            {
                return QuickDistanceTo(loc, units);
            }

            /// <summary>
            /// This method returns the distance between the Polygon and a given LatLon
            /// point.  Units are chosen by the DistanceUnit enum.
            /// </summary>
            /// <param name="loc">The point to get the distance to.</param>
            /// <param name="units">This should be a DistanceUnit enum that applies to the
            /// given LatLon point.</param>
            /// <returns>Returns the distance between the LatLon and the Polygon in the
            /// units that were specified.  If the LatLon is inside the Polygon, zero is returned.</returns>
            public double QuickDistanceTo(LatLon loc, DistanceUnit units)
            {
                // A point inside the ring is at distance zero; otherwise it is the distance to the
                // nearest edge, measured in degrees and then converted.
                if (Contains(loc)) //inside the polygon
                {
                    return 0;
                }
                int iClosestIndex;
                var ptPythagoreanDistance = Points.QuickDistanceTo(loc, out iClosestIndex);
                
                return MathUtil.ConvertUnits(ptPythagoreanDistance, DistanceUnit.DEGREES, units);
            }

            /// <summary>
            /// This method returns the smallest distance between the Ring and a given LatLon point.
            /// Units are chosen by the DistanceUnit enum.
            /// </summary>
            /// <remarks>
            /// This was made specifically for the purposes if Polygon.DistanceTo().
            /// </remarks>
            /// <param name="loc">The point to get the distance to.</param>
            /// <param name="units">This should be a DistanceUnit enum that applies to the
            /// given LatLon point.</param>
            /// <returns>Returns the distance between the LatLon and the Polygon in the
            /// units that were specified.  If the LatLon is inside the Polygon, zero is returned.</returns>
            public double DistanceTo(LatLon loc, DistanceUnit units)
            {
                if (Contains(loc)) //inside the polygon
                {
                    return 0;
                }

                int closestP1;
                var ptPythagoreanDistance = Points.DistanceTo(loc, out closestP1);
                return MathUtil.ConvertUnits(ptPythagoreanDistance, DistanceUnit.DEGREES, units);
            }
            #endregion
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon"/> class.
        /// </summary>
        /// <param name="wkt">The WKT of the polygon.
        /// the exterior ring of a polygon in counter-clockwise order.</param>
        public Polygon(string wkt)
        {
            // Parses the text with the geometry reader and keeps only the rings of the first
            // geometry read; the text must describe a polygon or the cast fails.
            using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(wkt)))
            {
                var wktReader = new GeometryReader(new StreamSource(reader));
                wktReader.ReadGeometry();
                var p = (Polygon)wktReader.Geometries[0];
                OuterRing = p.OuterRing;
                InnerRings = p.InnerRings;
            }
        }

        internal Polygon()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon"/> class.
        /// </summary>
        /// <param name="rings"></param>
        public Polygon(params LineString[] rings)
        {
            // The first ring is the outer ring and the rest become holes. With no rings, OuterRing
            // and InnerRings stay null and most members then fail.
            if (rings.Length > 0)
            {
                OuterRing = new Ring(rings[0]);
                InnerRings = new Ring[rings.Length - 1];
                for (int i = 0; i < InnerRings.Length; i++)
                {
                    InnerRings[i] = new Ring(rings[i + 1]);
                }
            }
        }



        /// <summary>
        /// Gets the ring defining the outer perimeter of the Polygon. This
        /// ring is counter-clockwise.
        /// </summary>
        [Serialize]
        public Ring OuterRing { get; set; }

        /// <summary>
        /// Gets the inner rings defining holes in the Polygon. These rings are
        /// clockwise
        /// </summary>
        [Serialize]
        public Ring[] InnerRings { get; set; }

        /// <summary>
        /// Generates a string representation of this object in OGC compliant
        /// WKT format. http://en.wikipedia.org/wiki/Well_known_text
        /// </summary>
        /// <example>
        /// Point: Converts LatLon(-40.3343, 145.3432) to "POINT(145.3432
        /// -40.3343)".
        /// </example>
        /// <example>
        /// MultiPoint: Converts a MultiPoint with coords LatLon(-40.3343,
        /// 145.3432) and LatLon(-23.3542, 132.2353) to "MULTIPOINT(145.3432
        /// -40.3343, 132.235 -23.3542)".
        /// </example>
        public override string WKT
        {
            get
            {
                var sb = new StringBuilder(WktTypeName);
                GetBareWKT(sb);
                return sb.ToString();
            }
        }

        //polygon in bareWKT format : (0 0, 2 2, 3 3, 0 0), (5 5, 7 7, 8 3, 5 5), (8 8, 9 9 , 10 10, 8 8)
        internal void GetBareWKT(StringBuilder sb)
        {
            // Output shape is ((outer), (hole), ...), each ring's own text supplied by its point
            // list.
            sb.Append("(");
            OuterRing.Points.GetBareWKT(sb);
            foreach (var ring in InnerRings)
            {
                sb.Append(",");
                ring.Points.GetBareWKT(sb);
            }
            sb.Append(")");
        }

        public string WKTWithZ
        {
            get
            {
                var sb = new StringBuilder(WktTypeName);
                GetBareWKTWithZ(sb);
                return sb.ToString();
            }
        }

        internal void GetBareWKTWithZ(StringBuilder sb)
        {
            sb.Append("(");
            OuterRing.Points.GetBareWKTWithZ(sb);
            foreach (var ring in InnerRings)
            {
                sb.Append(",");
                ring.Points.GetBareWKTWithZ(sb);
            }
            sb.Append(")");
        }

        /// <summary>
        /// Gets the bounding box of the polygon's OuterRing.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get { return OuterRing.BoundingBox; }
        }


        #region Manipulation Functions

        /// <summary>
        /// Determines if any of the consituent rings of the polygon intersect
        /// with a bounding box.
        /// </summary>
        /// <param name="bbox">BoundingBox to test for intersection.</param>
        /// <returns></returns>
        public bool Intersects(BoundingBox bbox)
        {
            // Quick accept: the box centre lies in the polygon, or the first outer vertex lies in
            // the box, which covers a polygon wholly inside the box.
            if (Contains(bbox.Center) || bbox.Contains(OuterRing.Points.Points[0]))
                return true;
            // Any outer edge crossing the box means they overlap.
            if (OuterRing.BoundaryIntersects(bbox))
                return true;
            
            // With no edge crossings and the centre outside the outer ring, the box lies wholly
            // outside.
            if (!OuterRing.Contains(bbox.Center))
                return false;
            
            // The box is now inside the outer ring. A hole edge crossing the box means overlap;
            // otherwise each hole holding the centre flips the answer, so a box wholly inside one
            // hole gives false.
            var containsBbox = true;
            foreach (var ring in InnerRings)
            {
                if (ring.BoundaryIntersects(bbox))
                    return true;
                if (ring.Contains(bbox.Center))
                    containsBbox = !containsBbox;
            }

            return containsBbox;
        }



        /// <summary>
        /// Checks if any of the consituent rings of the polygon intersect with the given line.
        /// </summary>
        /// <param name="line">The line to check against.</param>
        /// <returns></returns>
        public bool Intersects(LatLon[] line)
        {
            // A line vertex inside the polygon is an intersection even when no edges cross, such
            // as a line wholly inside.
            foreach (var p in line)
                if (Contains(p))
                    return true;
            if (OuterRing.BoundaryIntersects(line))
                return true;

            foreach (var ring in InnerRings)
                if (ring.BoundaryIntersects(line))
                    return true;

            return false;
        }

        /// <summary>
        /// Checks whether a vertex is within a polygon. Vertices on the edge of a polygon 
        /// may or may not be contained, depending on roundoff error.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool Contains(LatLon point)
        {
            // Holes are only consulted for points inside the outer ring; each hole containing the
            // point flips the result, so overlapping holes cancel.
            if (!OuterRing.Contains(point))
                return false;

            var insideBounds = true;
            foreach (var ring in InnerRings)
            {
                if (ring.Contains(point))
                    insideBounds = !insideBounds;
            }

            return insideBounds;
        }
        [Obsolete("Polygon.PythagoreanDistanceTo() is obsolete. Please use Polygon.QuickDistanceTo() instead.")]
        public double PythagoreanDistanceTo(LatLon loc, DistanceUnit units)
        {
            return QuickDistanceTo(loc,units);
        }

        /// <summary>
        /// This method returns the distance between the Polygon and a given LatLon
        /// point.  Units are chosen by the DistanceUnit enum.This method uses
        /// simple pythagorean theorem euclidean distances.  Therefore it is less
        /// accurate at higher latitudes.
        /// </summary>
        /// <remarks>
        /// This was made specifically for the purposes if Polygon.DistanceTo().
        /// </remarks>
        /// <param name="loc">The point to get the distance to.</param>
        /// <param name="units">This should be a DistanceUnit enum that applies to the
        /// given LatLon point.</param>
        /// <returns>Returns the distance between the LatLon and the Polygon in the
        /// units that were specified.  If the LatLon is inside the Polygon, zero is returned.</returns>
        public double QuickDistanceTo(LatLon loc, DistanceUnit units)
        {
            // Outside points take the minimum over every ring, so a point in a hole measures to
            // the hole's edge.
            if (Contains(loc)) //inside the polygon
            {
                return 0;
            }
            // Starts at MaxValue so the first ring always sets the minimum.
            double distance = double.MaxValue;
            int closestP1;
            foreach (Ring ring in AllRings)
            {
                distance = Math.Min(distance, ring.Points.QuickDistanceTo(loc, out closestP1));
            }

            return MathUtil.ConvertUnits(distance, DistanceUnit.DEGREES, units);
        }

        /// <summary>
        /// This method returns the smallest distance between the Polygon and a given LatLon point.
        /// Units are chosen by the DistanceUnit enum.
        /// </summary>
        /// <param name="loc">The point to get the distance to.</param>
        /// <param name="units">This should be a DistanceUnit enum that applies to the
        /// given LatLon point.</param>
        /// <returns>Returns the distance between the LatLon and the Polygon in the
        /// units that were specified.  If the LatLon is inside the Polygon, zero is returned.</returns>
        public double DistanceTo(LatLon loc, DistanceUnit units)
        {
            if (Contains(loc)) //inside the polygon
            {
                return 0;
            }
            double distance = double.MaxValue;
            foreach (Ring ring in AllRings)
            {
                distance = Math.Min(distance, ring.Points.DistanceTo(loc));
            }

            return MathUtil.ConvertUnits(distance, DistanceUnit.DEGREES, units);
        }
        #endregion

        #region Geometry Manipulations

        /// <summary>
        /// Outer ring first, then holes in stored order; ToNative and the area sum rely on this
        /// set.
        /// </summary>
        internal IEnumerable<Ring> AllRings
        {
            get
            {
                yield return OuterRing;
                foreach (var ring in InnerRings)
                {
                    yield return ring;
                }
            }
        }

        [Obsolete("Polygon.GetPythagoreanArea() is obsolete. Please use Polygon.QuickArea() instead.")]
        public double GetPythagoreanArea()
        {
            return QuickArea();
        }

        /// <summary>
        /// Gets the Pythagorean Area of the polygon in Lat Lon squared. Units don't really make sense.
        /// </summary>
        public double QuickArea()
        {
            double area = 0;
            foreach (var ring in AllRings)
            {
                area += ring.QuickArea();
            }
            return area;
        }
        #endregion

        private const string WktTypeName = "POLYGON";

        #endregion

        #region Internal

        /// <summary>
        /// Gets a native structure for use by unmanaged code.
        /// </summary>
        /// <param name="alloc"></param>
        /// <returns></returns>
        internal unsafe GBMarshalHelper.NativePolygon* ToNative(IntPtr alloc)
        {
            // The structure and the ring list are allocated through alloc, which owns the memory;
            // the pointer is valid only as long as that allocation.
            var ret = (GBMarshalHelper.NativePolygon*)GBMarshalHelper.Alloc(alloc, sizeof(GBMarshalHelper.NativePolygon));
            ret->rings = GBMarshalHelper.ToNativeList<Ring>(alloc, AllRings, r => new IntPtr(r.Points.ToNative(alloc)));
            return ret;
        }

        #endregion
    }

    #endregion
}
