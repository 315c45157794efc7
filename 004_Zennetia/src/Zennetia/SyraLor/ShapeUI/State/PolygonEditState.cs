/*
 * Drives interactive editing of one polygon on a shape layer. Moving the mouse with no button held
 * hit-tests the projected vertices and edges to choose a hover mode and index. A left press starts
 * dragging a vertex, first inserting a new one when no vertex is hovered, and later left-button
 * moves carry that vertex. A right click deletes the hovered vertex; anywhere else it calls Apply.
 * Render reads the shared mode and index to highlight the target. Begin saves the map control's
 * UiEnable flag and End restores it, so Begin must run first.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.ShapeUI.State
{
    public class PolygonEditState : BaseState, IEditState
    {
        private enum EditMode {
            None = 0,
            Vertex = 1,
            Edge = 2,
            Dragging = 3,
        }
        
        private EditMode m_editState;
        private PolygonEntity m_polygon;
        /// <summary>
        /// In Vertex and Dragging modes this is a vertex index; in Edge mode it is the index of the
        /// edge's first vertex. It starts at -1, so a left press with no earlier hover inserts at
        /// index 0.
        /// </summary>
        private int m_edgeIndex = -1;
        private bool m_mapEnabled;
        
        public static System.Drawing.Brush HighlightFill = System.Drawing.Brushes.DarkRed;
        public static System.Drawing.Pen HighlightOutline = new System.Drawing.Pen(System.Drawing.Color.Red, 3) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round };
        
        public PolygonEditState(ShapeLayer layer, PolygonEntity entity)
            :base (layer)
        {
            m_polygon = entity;
            m_editState = EditMode.None;
        }

        public ShapeEntity Selection
        {
            get { return m_polygon; }
        }

        public override void Render(Graphics graphics, RenderContext rc)
        {
            // The polygon and its highlight are drawn after the other shapes, and only when the
            // returned set contains it.
            var rendered = RenderShapesExcept(graphics, rc, s => s == m_polygon);
            
            if (rendered.Contains(m_polygon)){
                m_polygon.Render(graphics, rc);
                if      (m_editState == EditMode.Edge)       m_polygon.RenderEdge(graphics, rc, m_edgeIndex);
                else if (m_editState == EditMode.Vertex)     m_polygon.RenderVertex(graphics, rc, m_edgeIndex);
                else if (m_editState == EditMode.Dragging)   m_polygon.RenderVertex(graphics, rc, m_edgeIndex);
            }
        }
        
        public override void Begin() {
            if (m_layer.Map is MapCtrl) {
                var map = m_layer.Map as MapCtrl;
                // Saves the current flag before disabling map UI so that End can put it back.
                this.m_mapEnabled = map.UiEnable;
                map.UiEnable = false;
            }
        }
        
        public override void End(){
            if (m_layer.Map is MapCtrl) {
                var map = m_layer.Map as MapCtrl;
                map.UiEnable = m_mapEnabled;
            }

            // A polygon that fails validation is recorded on the layer as its invalid shape.
            if (!m_polygon.ValidateShape())
                m_layer.InvalidShape = m_polygon;
        }
        
        public override bool OnMouseMove(object sender, MouseEventArgs e){
            if (e.Button == MouseButtons.None) ProcessHitTest(sender, e);
            else if (e.Button == MouseButtons.Left){
                // Left-button moves change the shape only while dragging. A press on a hovered
                // vertex, or one that inserted a vertex, sets that mode.
                if (m_editState == EditMode.Dragging) {
                    m_polygon.MoveVertex(m_edgeIndex, Unproject(e.Location));
                    m_layer.Invalidate();                    
                }
            }
            return true;
        }
        
        public override bool OnMouseUp(object sender, MouseEventArgs e){
            if (e.Button == MouseButtons.None) ProcessHitTest(sender, e);
            return true;
        }
        
        public override bool OnMouseDown(object sender, MouseEventArgs e){
            if (e.Button == MouseButtons.Left){
                // On a hovered vertex the press only starts the drag. Otherwise a vertex is
                // inserted after m_edgeIndex and dragged; for example, hovering edge 2, which runs
                // from vertex 2 to 3, inserts at index 3.
                if (m_editState == EditMode.Vertex)     {  m_editState = EditMode.Dragging; }
                else if (m_editState == EditMode.Edge || m_editState == EditMode.None){
                    int index = m_polygon.InsertVertex(m_edgeIndex + 1, Unproject(e.Location));
                    SetState(EditMode.Dragging, index);
                }
            }
            return true;
        }
        
        public override bool OnMouseClick(object sender, MouseEventArgs e){
            if (e.Button == MouseButtons.Right){            
                if (m_editState == EditMode.Vertex){
                    m_polygon.DeleteVertex(m_edgeIndex);
                    // The decrement makes a later insert at m_edgeIndex + 1 land where the deleted
                    // vertex was, unless the hit-test that follows picks a new index.
                    m_edgeIndex--;
                    ProcessHitTest(sender, e);
                }
                else Apply();
            }
            return true;
        }

        private void SetState(EditMode editState, int edgeIndex) {
            // The layer is invalidated only on a real change, so plain hover moves over the same
            // target do not redraw.
            if (m_editState != editState || m_edgeIndex != edgeIndex ) {
                m_editState = editState;
                m_edgeIndex = edgeIndex;
                m_layer.Invalidate();
            }
        }

        private void ProcessHitTest(object sender, MouseEventArgs e) {
            
            // Distances are measured between projected Points, so the 10 and 5 thresholds below
            // are in that projected space.
            var pts = m_polygon.GetPoints().ConvertAll<Point>(pt => Project(pt));

            if (pts.Count > 0) {
                var distances = new List<int>();

                for (int i = 0; i < pts.Count; i++) distances.Add(i);

                // Try the vertex
                var result = distances.Select(index => System.Tuple.Create(MathUtil.DistanceBetween(pts[index], e.Location), index)).OrderBy(t => t.Item1).First();
                // Vertices are tested first. A cursor within 10 of a vertex picks Vertex even when
                // it is also within 5 of an edge.
                if (result.Item1 <= 10) {
                    SetState(EditMode.Vertex, result.Item2);
                    return;
                }

                // Edge i joins point i to point (i + 1) % Count, so with 4 points edge 3 closes
                // the ring from point 3 back to 0.
                result = distances.Select(index => System.Tuple.Create(MathUtil.DistanceToSegment(e.Location, pts[index], pts[(index + 1) % pts.Count]), index)).OrderBy(t => t.Item1).First();
                if (result.Item1 <= 5) {
                    SetState(EditMode.Edge, result.Item2);
                    return;
                }
            }
            
            // The last index is kept so that a later left press inserts after the most recently
            // hovered edge or vertex.
            SetState(EditMode.None, m_edgeIndex);
        }
        
        public override void Apply(){            
            m_layer.Select(m_polygon);
        }
        
    }
}
