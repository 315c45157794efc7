using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Support;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Mapping {
    using Color = System.Drawing.Color;

    /// <summary>
    /// IMapRenderer used for rendering an arrow between points
    /// </summary>
    public class ArrowRenderer : IMapRenderer {
        LatLon[] m_latlons;
        Color m_linecolor;
        int m_linewidth;
        ArrowProperties m_arrowProperties;

        /// <summary>
        /// Creates an ArrowRenderer with default line and arrow properties, call ArrowRenderer(Color lineColor, int lineWidth, ArrowProperties arrowProperties) and specify line and arrow properties
        /// </summary>
        public ArrowRenderer() {
            LineColor = Color.Blue;
            LineWidth = 3;
            ArrowProperties = new ArrowProperties { Color = Color.Blue, Length = 10, Width = 30, Spacing = 40 };
        }

        /// <summary>
        /// Creates an ArrowRenderer with the specified properties
        /// </summary>
        public ArrowRenderer(Color lineColor, int lineWidth, ArrowProperties arrowProperties) {
            m_linecolor = lineColor;
            m_linewidth = lineWidth;
            m_arrowProperties = arrowProperties;
        }

        /// <summary>
        /// The latlons from which to calculate the arrow path
        /// </summary>
        public LatLon[] LatLons {
            get { return m_latlons; }
            set { m_latlons = value; }
        }

        /// <summary>
        /// The properties for the arrow
        /// </summary>
        public ArrowProperties ArrowProperties {
            get { return m_arrowProperties; }
            set { m_arrowProperties = value; }
        }

        /// <summary>
        /// The color of the line between points
        /// </summary>
        public Color LineColor {
            get { return m_linecolor; }
            set { m_linecolor = value; }
        }

        /// <summary>
        /// The width of the linesegments
        /// </summary>
        public int LineWidth {
            get { return m_linewidth; }
            set { m_linewidth = value; }
        }

        /// <summary>
        /// Renders the markers
        /// </summary>
        public void Render(Graphics graphics, RenderContext rc) {
            List<Point> xypoints = new List<Point>();
            int x, y;
            // grab the coordinates for each point
            foreach (LatLon latlon in LatLons) {
                // One pixel point is produced per lat/lon, so points and LatLons keep the same
                // indexes for the resampler.
                rc.Map.LatLontoXY(out x, out y, latlon);
                xypoints.Add(new Point(x, y));
            }

            using (Pen linepen = new Pen(m_linecolor, m_linewidth)) {
                Point[] points = xypoints.ToArray();
                // only draw the lines if they have a width, otherwise a nasty artifact is drawn instead
                if (m_linewidth > 0) graphics.DrawLines(linepen, points);
                if (m_arrowProperties.Length > 0) RenderArrows(graphics, linepen, LatLons, points, ArrowProperties);
            }
        }
        /// <summary>
        /// The render modes this renderer requires
        /// </summary>
        public RenderMode RequiredRendermodes { get { return RenderMode.PostLabelling; } }

        /// <summary>
        /// Resamples the lat/lons only to learn which pixel points are connected; the resampled
        /// distances are discarded. Arrows are placed along the filtered pixel points, not along
        /// the resampled geometry.
        /// </summary>
        private void RenderArrows(Graphics graphics, Pen linePen, LatLon[] latlons, Point[] points, ArrowProperties arrowProperties) {
            int[] connectedSegments;
            double[] linearDistances = new double[1];
            PolylineResampler.Resample(latlons, out connectedSegments, ref linearDistances, 0.5);
            // Filtering must come after projection, because duplicates are detected by equal pixel
            // coordinates, so two distinct lat/lons that round to the same pixel count as one
            // point.
            points = FilterPoints(points, connectedSegments);

            var arrowPoints = CalculateArrowPoints(points, arrowProperties);

            using (Pen arrowPen = new Pen(arrowProperties.Color, 0f))
            using (CustomLineCap arrowCap = new AdjustableArrowCap((float)(arrowProperties.Width / 2), (float)(arrowProperties.Length / 2))) {
                arrowPen.CustomEndCap = arrowCap;
                arrowPoints.ForEach(a => DrawArrow(a, arrowPen, graphics));
            }
        }
        void DrawArrow(ArrowSegment arrowPointGroup, Pen arrowPen, Graphics graphics) {
            Point lineStartPoint = new Point((int)arrowPointGroup.Start.X, (int)arrowPointGroup.Start.Y);
            Point lineEndPoint = new Point((int)arrowPointGroup.End.X, (int)arrowPointGroup.End.Y);
            graphics.DrawLine(arrowPen, lineStartPoint, lineEndPoint);
        }

        /// <summary>
        /// Removes the points that land on the same pixel as the previously kept point, and the points whose
        /// segment index is negative. The segment indexes are moved along with the kept points.
        /// </summary>
        Point[] FilterPoints(Point[] points, int[] connectedSegments) {
            int startPointIndex = 1;
            // Only indexes below both lengths are scanned, so with a null segment array just the
            // first point survives and no arrows are drawn.
            int segmentCount = Math.Min(points.Length, connectedSegments != null ? connectedSegments.Length : 0);
            // loop through points array, skipping first element because it is always kept
            for (int currentPoint = 1; currentPoint < segmentCount; currentPoint++) {
                // Compares against the last kept point, not the previous input point, so a run of
                // points on one pixel collapses to the first of them.
                if (points[currentPoint].X == points[startPointIndex - 1].X && points[currentPoint].Y == points[startPointIndex - 1].Y) continue;
                if (connectedSegments[currentPoint] < 0) continue;

                // Point was not connected to previous point after rounding to pixels
                points[startPointIndex] = points[currentPoint];
                // Segment indexes are compacted in step with the points so the two arrays stay
                // aligned for the kept prefix.
                connectedSegments[startPointIndex] = connectedSegments[currentPoint];
                startPointIndex = startPointIndex + 1;
            }
            // The count is the number of kept points; the first point is always kept, so a
            // non-empty input never yields an empty result.
            segmentCount = Math.Min(startPointIndex, points.Length);
            var points2 = new Point[segmentCount];
            for (int i = 0; i < segmentCount; i++) points2[i] = points[i];
            return points2;
        }

        /// <summary>
        /// Calculates the points needed to render the arrows, this returns a list of ArrowSegment;
        /// the number of arrows depends on the arrow length and spacing.
        /// </summary>
        /// <param name="points">The pixel points of the line</param>
        /// <param name="arrowProperties">The arrow properties</param>
        /// <returns></returns>
        List<ArrowSegment> CalculateArrowPoints(Point[] points, ArrowProperties arrowProperties) {
            // arrowSpacing carries over between segments. After a segment ends it holds the
            // distance still owed before the next arrow, so spacing is measured along the whole
            // polyline rather than restarting at every vertex.
            double arrowSpacing = arrowProperties.Spacing;
            var arrowLines = new List<ArrowSegment>();
            for (int i = 1; i < points.Length; i++) {
                var lineStart = new PlanarPoint(points[i - 1].X, points[i - 1].Y);
                var lineEnd = new PlanarPoint(points[i].X, points[i].Y);

                double distanceFromStartToEnd = MathUtil.DistanceBetween(lineEnd, lineStart);
                // while the next arrow fits inside this line continue trying to fit arrows in the line
                // also ensure that a zero length line is not processed in error.
                while (distanceFromStartToEnd > arrowSpacing && distanceFromStartToEnd > 0) {
                    lineEnd = new PlanarPoint(points[i].X, points[i].Y);
                    PlanarPoint uv = MathUtil.UnitDirection(lineEnd, lineStart);
                    PlanarPoint nextAvaialableSpacingPoint = new PlanarPoint(lineStart.X + arrowSpacing * uv.X, lineStart.Y + arrowSpacing * uv.Y);
                    PlanarPoint lineArrowEndPoint = new PlanarPoint();

                    int index;
                    PlanarPoint returnedVector;
                    // When the arrow would run past this segment's end, its tip is found on a
                    // later segment at distance Length from the arrow start, and the outer loop
                    // jumps to that segment.
                    if (distanceFromStartToEnd < arrowSpacing + arrowProperties.Length) {
                        // line is shorter than the next spacing point + arrow length
                        if (FirstSegmentToSpace(i, points, nextAvaialableSpacingPoint, arrowProperties.Length, out returnedVector, out index)) {
                            lineArrowEndPoint = returnedVector;
                            i = index;
                        } else {
                            // no later segment reaches the arrow length
                            return arrowLines;
                        }
                    } else {
                        lineArrowEndPoint = new PlanarPoint(nextAvaialableSpacingPoint.X + arrowProperties.Length * uv.X, nextAvaialableSpacingPoint.Y + arrowProperties.Length * uv.Y);
                    }

                    arrowLines.Add(new ArrowSegment {  Start = nextAvaialableSpacingPoint, 
                        End = lineArrowEndPoint});

                    lineEnd = new PlanarPoint(points[i].X, points[i].Y);
                    // The next spacing is measured from the arrow tip, so arrows sit Length plus
                    // Spacing apart. With Spacing 40 and Length 10, arrows start at 40, 90, 140
                    // pixels along a straight line.
                    lineStart = new PlanarPoint(lineArrowEndPoint.X, lineArrowEndPoint.Y);
                    distanceFromStartToEnd = MathUtil.DistanceBetween(lineEnd, lineStart);
                    arrowSpacing = arrowProperties.Spacing;
                }
                // Example: if 40 was owed and this segment had 15 left after the last arrow, 25 is
                // carried into the next segment. It is clamped so it never goes negative.
                arrowSpacing -= distanceFromStartToEnd;
                arrowSpacing = Math.Max(0, arrowSpacing);
            }
            return arrowLines;
        }

        /// <summary>
        /// Searches segments after startIndex for a point at distance fraction from origin, using
        /// the first intersection the helper returns. On failure the index is left at startIndex.
        /// </summary>
        bool FirstSegmentToSpace(int startIndex, Point[] points, PlanarPoint origin, double fraction, out PlanarPoint returnedVectpor, out int returnedIndex) {
            for (int i = startIndex + 1; i < points.Length; i++) {
                List<PlanarPoint> returnedVectors;
                if (MathUtil.IntersectCircleLine(new PlanarPoint(points[i - 1].X, points[i - 1].Y), new PlanarPoint(points[i].X, points[i].Y), new PlanarPoint(origin.X, origin.Y), fraction, out returnedVectors)) {
                    returnedIndex = i;
                    returnedVectpor = new PlanarPoint(returnedVectors[0].X, returnedVectors[0].Y);
                    return true;
                }
            }
            returnedVectpor = new PlanarPoint();
            returnedIndex = startIndex;
            return false;
        }

        private class ArrowSegment {
            public PlanarPoint Start; // Start and end of the line
            public PlanarPoint End;
        }
    }
}
