using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A WinForms control showing a Map: it draws the map at the control's size when painted and,
    /// while UiEnable is on, pans by dragging with the left button and zooms with the wheel.
    /// </summary>
    public class MapCtrl : UserControl, IMap
    {
        private readonly Map map;
        private Point? dragStart;

        public MapCtrl()
        {
            // Width and Height can be zero while the control is being built, so the map gets at
            // least 1×1 until OnResize sets the real size.
            map = new Map(new LatLon(40, -99), Math.Max(1, Width), Math.Max(1, Height), 1000);
            UiEnable = true;
            // Painting happens only in OnPaint, into a double buffer, which avoids a separate
            // background erase and flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>Whether the mouse pans and zooms the map.</summary>
        public bool UiEnable { get; set; }

        /// <summary>How long the last drawing of the map took.</summary>
        public TimeSpan LastMapTime { get; private set; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            map.Size = new Size(Math.Max(1, Width), Math.Max(1, Height));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var watch = Stopwatch.StartNew();
            // The map is redrawn in full on every paint, and the image is disposed straight after
            // it is copied to the screen.
            using (Image image = map.GetMap())
            {
                e.Graphics.DrawImageUnscaled(image, 0, 0);
            }
            // The time includes copying the image to the screen as well as building the map.
            LastMapTime = watch.Elapsed;
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (UiEnable && e.Button == MouseButtons.Left) dragStart = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release with no left-button press before it does nothing.
            if (dragStart.HasValue && UiEnable)
            {
                // The point under the press moves to where the button was released.
                LatLon grabbed = map.XYtoLatLon(dragStart.Value.X, dragStart.Value.Y);
                LatLon released = map.XYtoLatLon(e.X, e.Y);
                // Example: grabbing a point 1 degree east of where the button is released moves
                // the centre 1 degree east, bringing the grabbed point under the cursor.
                map.Center = new LatLon(map.Center.Lat + grabbed.Lat - released.Lat, map.Center.Lon + grabbed.Lon - released.Lon);
                Invalidate();
            }
            // Always cleared, so turning UiEnable off in the middle of a drag drops that drag.
            dragStart = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!UiEnable) return;
            // Each wheel event halves or doubles the zoom whatever the size of Delta. The Zoom
            // setter keeps the result within MinZoom and MaxZoom.
            map.Zoom = e.Delta > 0 ? map.Zoom / 2 : map.Zoom * 2;
            Invalidate();
        }

        #region IMap

        public MapPerspective Perspective { get { return map.Perspective; } set { map.Perspective = value; Invalidate(); } }
        public Image GetMap() { return map.GetMap(); }
        public Image GetMap(bool isAsync, MapProgress progressDelegate, out bool done) { return map.GetMap(isAsync, progressDelegate, out done); }
        public bool Busy { get { return map.Busy; } }
        public void CancelAsync() { map.CancelAsync(); }
        public void LatLontoXY(out int x, out int y, LatLon loc) { map.LatLontoXY(out x, out y, loc); }
        public LatLon XYtoLatLon(int x, int y) { return map.XYtoLatLon(x, y); }
        public BoundingBox XYtoBoundingBox(int x1, int y1, int x2, int y2) { return map.XYtoBoundingBox(x1, y1, x2, y2); }
        public BoundingBox GetBoundingBox() { return map.GetBoundingBox(); }
        public double Heading { get { return map.Heading; } set { map.Heading = value; Invalidate(); } }
        public bool RenderLabels { get { return map.RenderLabels; } set { map.RenderLabels = value; Invalidate(); } }
        public LatLon Center { get { return map.Center; } set { map.Center = value; Invalidate(); } }
        /// <summary>
        /// Setting this resizes the control; OnResize then passes the new size on to the map.
        /// </summary>
        Size IMap.Size { get { return map.Size; } set { Size = value; } }
        public bool Projected { get { return map.Projected; } set { map.Projected = value; Invalidate(); } }
        public bool Contains(LatLon aPoint) { return map.Contains(aPoint); }
        public void ZoomToBoundingBox(BoundingBox abox, int buffer) { map.ZoomToBoundingBox(abox, buffer); Invalidate(); }
        public double Zoom { get { return map.Zoom; } set { map.Zoom = value; Invalidate(); } }
        public double PixelSizeMiles { get { return map.PixelSizeMiles; } }
        public double PixelSizeMeters { get { return map.PixelSizeMeters; } }
        /// <summary>
        /// DisplayScale can only be read through the control.
        /// </summary>
        public int DisplayScale { get { return map.DisplayScale; } }
        public double MapScale { get { return map.MapScale; } }
        public bool SetProperty(string name, object prop_value) { return map.SetProperty(name, prop_value); }
        public IMapRenderer Renderer { get { return map.Renderer; } set { map.Renderer = value; Invalidate(); } }
        public bool Satellite { get { return map.Satellite; } set { map.Satellite = value; Invalidate(); } }
        /// <summary>
        /// Setters without Invalidate take effect at the next paint rather than at once.
        /// </summary>
        public string SatelliteLayerName { get { return map.SatelliteLayerName; } set { map.SatelliteLayerName = value; } }
        public MapQuality MapQuality { get { return map.MapQuality; } set { map.MapQuality = value; } }
        public MapStyle Style { get { return map.Style; } set { map.Style = value; Invalidate(); } }
        public string StyleName { get { return map.StyleName; } set { map.StyleName = value; } }
        public double MinZoom { get { return map.MinZoom; } set { map.MinZoom = value; } }
        public double MaxZoom { get { return map.MaxZoom; } set { map.MaxZoom = value; } }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The control owns its Map and disposes it together with itself.
            if (disposing) map.Dispose();
            base.Dispose(disposing);
        }
    }
}
