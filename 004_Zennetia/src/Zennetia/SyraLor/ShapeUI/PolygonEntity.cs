using System;
using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.ShapeUI.State;

namespace Zennetia.SyraLor.ShapeUI
{
    /// <summary>
    /// A polygon shape: a closed ring of vertices that can be moved, inserted and deleted while
    /// editing, drawn with the shape's outline and fill.
    /// </summary>
    public class PolygonEntity : ShapeEntity
    {
        private readonly List<LatLon> points = new List<LatLon>();

        public PolygonEntity(ShapeLayer layer, IEnumerable<LatLon> vertices) : base(layer)
        {
            points.AddRange(vertices);
            UpdateBounds();
        }

        /// <summary>A copy of the vertices, in order.</summary>
        public List<LatLon> GetPoints()
        {
            return new List<LatLon>(points);
        }

        public void MoveVertex(int index, LatLon location)
        {
            points[index] = location;
            UpdateBounds();
        }

        /// <summary>Inserts a vertex before index (at the end when index is the count) and returns where it went.</summary>
        public int InsertVertex(int index, LatLon location)
        {
            index = Math.Max(0, Math.Min(index, points.Count));
            points.Insert(index, location);
            UpdateBounds();
            return index;
        }

        public void DeleteVertex(int index)
        {
            points.RemoveAt(index);
            UpdateBounds();
        }

        private void UpdateBounds()
        {
            BoundingBox = points.Count > 0 ? new RTreeRect(new Zennetia.SyraLor.BoundingBox(points)) : null;
        }

        /// <summary>A polygon needs at least three vertices that are not all the same.</summary>
        public override bool ValidateShape()
        {
            if (points.Count < 3) return false;
            return points.Exists(p => p.Lat != points[0].Lat || p.Lon != points[0].Lon);
        }

        private Point[] Project(RenderContext rc)
        {
            return points.ConvertAll(p => { int x, y; rc.Map.LatLontoXY(out x, out y, p); return new Point(x, y); }).ToArray();
        }

        public override void Render(Graphics graphics, RenderContext rc)
        {
            if (points.Count < 2) return;
            Point[] pts = Project(rc);
            if (Fill != null && pts.Length > 2) graphics.FillPolygon(Fill, pts);
            if (Outline != null) graphics.DrawPolygon(Outline, pts);
        }

        /// <summary>Draws the edge from vertex index to the next one highlighted.</summary>
        public void RenderEdge(Graphics graphics, RenderContext rc, int index)
        {
            if (points.Count < 2 || index < 0) return;
            Point[] pts = Project(rc);
            using (var pen = new Pen(Color.Orange, 3))
            {
                graphics.DrawLine(pen, pts[index % pts.Length], pts[(index + 1) % pts.Length]);
            }
        }

        /// <summary>Draws vertex index as a handle.</summary>
        public void RenderVertex(Graphics graphics, RenderContext rc, int index)
        {
            if (index < 0 || index >= points.Count) return;
            Point p = Project(rc)[index];
            int r = BaseState.POINT_RADIUS / 2;
            graphics.FillEllipse(Brushes.White, p.X - r, p.Y - r, 2 * r, 2 * r);
            graphics.DrawEllipse(Pens.Black, p.X - r, p.Y - r, 2 * r, 2 * r);
        }

        /// <summary>The area in square miles (plane approximation at the polygon's latitude).</summary>
        public override double GetArea()
        {
            if (points.Count < 3) return 0;
            double meanLat = 0;
            points.ForEach(p => meanLat += p.Lat);
            meanLat /= points.Count;
            const double milesPerDegree = 69.172;
            double lonScale = milesPerDegree * Math.Cos(meanLat * Math.PI / 180);
            double sum = 0;
            for (int i = 0; i < points.Count; i++)
            {
                LatLon a = points[i], b = points[(i + 1) % points.Count];
                sum += a.Lon * lonScale * b.Lat * milesPerDegree - b.Lon * lonScale * a.Lat * milesPerDegree;
            }
            return Math.Abs(sum) / 2;
        }

        public override IState BeginEditing()
        {
            return new PolygonEditState(m_layer, this);
        }

        /// <summary>Whether the location is inside the polygon (even-odd rule).</summary>
        public override bool HitTest(LatLon loc)
        {
            bool inside = false;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                LatLon a = points[i], b = points[j];
                if ((a.Lat > loc.Lat) != (b.Lat > loc.Lat)
                    && loc.Lon < (b.Lon - a.Lon) * (loc.Lat - a.Lat) / (b.Lat - a.Lat) + a.Lon)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
