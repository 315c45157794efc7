// Stand-in for the old OsmSharp WinForms map control (OsmSharp.WinForms.UI) that 007 CyterixViewer calls:
// a plain Control that asks the map's layers for their primitives and draws them with GDI+ on each paint,
// pans with the mouse, zooms with the wheel and reports clicks and moves in lat/lon.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using OsmSharp.Math.Geo;
using OsmSharp.UI;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Images;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.Units.Angle;
using OsmMap = OsmSharp.UI.Map.Map;

namespace OsmSharp.WinForms.UI
{
    public delegate void MapControlEventDelegate(MapControlEventArgs e);

    public delegate void MapMoveDelegate(IMapView mapView, float newZoom, Degree newTilt, GeoCoordinate newCenter);

    public class MapControlEventArgs : EventArgs
    {
        public MapControlEventArgs(MouseEventArgs mouse, GeoCoordinate position)
        {
            Mouse = mouse;
            Position = position;
        }

        public MouseEventArgs Mouse { get; }
        public GeoCoordinate Position { get; }
    }

    /// <summary>
    /// Registers the GDI+ renderer's native images with the renderer core.
    /// </summary>
    public static class Native
    {
        public static void Initialize()
        {
            NativeImageCacheFactory.SetDelegate(() => new GdiNativeImageCache());
        }
    }

    /// <summary>
    /// A System.Drawing image used as native image.
    /// </summary>
    public class GdiNativeImage : INativeImage
    {
        public GdiNativeImage(Image image) { Image = image; }
        public Image Image { get; private set; }

        public void Dispose()
        {
            Image?.Dispose();
            Image = null;
        }
    }

    public class GdiNativeImageCache : NativeImageCacheBase
    {
        public override INativeImage Obtain(byte[] data)
        {
            return new GdiNativeImage(Image.FromStream(new MemoryStream(data)));
        }
    }

    public class MapControl : Control, IMapView
    {
        OsmMap _map;
        GeoCoordinate _center = new GeoCoordinate(0, 0);
        float _zoom = 1;
        Point? _dragStart;
        GeoCoordinate _dragCenter;
        bool _dragged;
        List<Primitive2D> _scene = new List<Primitive2D>();
        readonly Dictionary<byte[], Image> _icons = new Dictionary<byte[], Image>(new ReferenceComparer());

        public MapControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public event MapControlEventDelegate MapMouseClick;
        public event MapControlEventDelegate MapMouseMove;
        public event MapMoveDelegate MapMove;

        public OsmMap Map
        {
            get { return _map; }
            set
            {
                if (_map != null)
                    _map.MapChanged -= Invalidate;
                _map = value;
                if (_map != null)
                    _map.MapChanged += Invalidate;
                Invalidate();
            }
        }

        public bool MapAllowPan { get; set; }
        public bool MapAllowTilt { get; set; }
        public bool MapAllowZoom { get; set; }
        public GeoCoordinateBox MapBoundingBox { get; set; }
        public float MapMaxZoomLevel { get; set; }
        public float MapMinZoomLevel { get; set; }
        public Degree MapTilt { get; set; }

        public GeoCoordinate MapCenter
        {
            get { return _center; }
            set { _center = value; Invalidate(); }
        }

        public float MapZoom
        {
            get { return _zoom; }
            set { _zoom = value; Invalidate(); }
        }

        public int CurrentWidth => Width;
        public int CurrentHeight => Height;

        /// <summary>
        /// The view of the control's size around MapCenter at MapZoom; null without map or size.
        /// </summary>
        public View2D CurrentView
        {
            get
            {
                if (_map == null || Width <= 0 || Height <= 0 || _center == null)
                    return null;
                var c = _map.Projection.ToPixel(_center.Latitude, _center.Longitude);
                return View2D.CreateFrom(c[0], c[1], Width, Height, _map.Projection.ToZoomFactor(_zoom));
            }
        }

        /// <summary>
        /// The primitives of all visible layers in the current view, bottom layer first, as last collected.
        /// </summary>
        public IList<Primitive2D> Scene => _scene;

        /// <summary>
        /// Tells the layers about the current view, collects their primitives and redraws.
        /// </summary>
        public void NotifyMapViewChanged()
        {
            var view = CurrentView;
            if (view == null)
                return;
            float zoomFactor = (float)_map.Projection.ToZoomFactor(_zoom);
            _map.ViewChanged(zoomFactor, _center, view, view);
            Collect(view, zoomFactor);
            Invalidate();
        }

        void Collect(View2D view, float zoomFactor)
        {
            var scene = new List<Primitive2D>();
            for (int i = 0; i < _map.LayerCount; i++)
            {
                var layer = _map[i];
                if (!layer.IsVisible)
                    continue;
                var prims = layer.GetPrimitives(zoomFactor, view);
                if (prims != null)
                    scene.AddRange(prims);
            }
            _scene = scene;
        }

        int? Background()
        {
            for (int i = 0; _map != null && i < _map.LayerCount; i++)
            {
                if (_map[i].IsVisible && _map[i].BackColor.HasValue)
                    return _map[i].BackColor;
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var view = CurrentView;
            if (view == null)
            {
                g.Clear(Color.White);
                return;
            }
            int? back = null;
            try { back = Background(); } catch (Exception) { }
            g.Clear(back.HasValue ? Color.FromArgb(back.Value) : Color.White);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            Collect(view, (float)_map.Projection.ToZoomFactor(_zoom));
            foreach (var p in _scene)
            {
                try { Draw(g, view, p); } catch (Exception) { }
            }
        }

        PointF ToScreen(View2D view, double x, double y)
        {
            var p = view.ToViewPort(Width, Height, x, y);
            return new PointF((float)p[0], (float)p[1]);
        }

        PointF[] ToScreen(View2D view, double[] x, double[] y, int from, int to)
        {
            var pts = new PointF[to - from];
            for (int i = from; i < to; i++)
                pts[i - from] = ToScreen(view, x[i], y[i]);
            return pts;
        }

        static IEnumerable<Tuple<int, int>> Rings(int count, int[] starts)
        {
            if (starts == null || starts.Length < 2)
            {
                yield return Tuple.Create(0, count);
                yield break;
            }
            for (int r = 0; r < starts.Length - 1; r++)
            {
                int from = System.Math.Max(0, starts[r]), to = System.Math.Min(count, starts[r + 1]);
                if (to - from > 1)
                    yield return Tuple.Create(from, to);
            }
        }

        static System.Drawing.Drawing2D.LineJoin ToGdi(OsmSharp.UI.Renderer.Primitives.LineJoin join)
        {
            switch (join)
            {
                case OsmSharp.UI.Renderer.Primitives.LineJoin.Round: return System.Drawing.Drawing2D.LineJoin.Round;
                case OsmSharp.UI.Renderer.Primitives.LineJoin.Bevel: return System.Drawing.Drawing2D.LineJoin.Bevel;
                default: return System.Drawing.Drawing2D.LineJoin.Miter;
            }
        }

        void Draw(Graphics g, View2D view, Primitive2D primitive)
        {
            switch (primitive)
            {
                case Line2D line:
                    using (var pen = new Pen(Color.FromArgb(line.Color), System.Math.Max(1f, line.Width)) { LineJoin = ToGdi(line.LineJoin) })
                    {
                        if (line.Dashes != null && line.Dashes.Length > 1 && line.Dashes.All(d => d > 0))
                            pen.DashPattern = line.Dashes.Select(d => System.Math.Max(0.1f, d / pen.Width)).ToArray();
                        foreach (var ring in Rings(line.X.Length, null))
                            g.DrawLines(pen, ToScreen(view, line.X, line.Y, ring.Item1, ring.Item2));
                    }
                    break;
                case Polygon2D polygon:
                    using (var path = new GraphicsPath(FillMode.Alternate))
                    {
                        foreach (var ring in Rings(polygon.X.Length, polygon.RingStarts))
                            path.AddPolygon(ToScreen(view, polygon.X, polygon.Y, ring.Item1, ring.Item2));
                        if (polygon.Fill)
                        {
                            using (var brush = new SolidBrush(Color.FromArgb(polygon.Color)))
                                g.FillPath(brush, path);
                        }
                        else
                        {
                            using (var pen = new Pen(Color.FromArgb(polygon.Color), System.Math.Max(1f, polygon.Width)))
                                g.DrawPath(pen, path);
                        }
                    }
                    break;
                case Point2D point:
                    {
                        var c = ToScreen(view, point.X, point.Y);
                        float r = System.Math.Max(1f, point.Size / 2);
                        using (var brush = new SolidBrush(Color.FromArgb(point.Color)))
                            g.FillEllipse(brush, c.X - r, c.Y - r, 2 * r, 2 * r);
                    }
                    break;
                case Text2D text:
                    {
                        var c = ToScreen(view, text.X, text.Y);
                        DrawText(g, text.Text, text.Font, text.Size, text.Bold, text.Color, text.HaloColor, text.HaloRadius, c.X, c.Y + text.Dy, 0);
                    }
                    break;
                case LineText2D lineText:
                    {
                        int mid = System.Math.Max(0, lineText.X.Length / 2 - 1);
                        var a = ToScreen(view, lineText.X[mid], lineText.Y[mid]);
                        var b = ToScreen(view, lineText.X[mid + 1], lineText.Y[mid + 1]);
                        float angle = (float)(System.Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / System.Math.PI);
                        if (angle > 90) angle -= 180;
                        if (angle < -90) angle += 180;
                        DrawText(g, lineText.Text, lineText.Font, lineText.Size, false, lineText.Color, lineText.HaloColor, lineText.HaloRadius, (a.X + b.X) / 2, (a.Y + b.Y) / 2, angle);
                    }
                    break;
                case Icon2D icon:
                    {
                        var c = ToScreen(view, icon.X, icon.Y);
                        var img = Icon(icon.Image);
                        if (img != null)
                        {
                            float scale = icon.Scale > 0 ? icon.Scale : 1;
                            float w = img.Width * scale, h = img.Height * scale;
                            g.DrawImage(img, c.X - w / 2, c.Y - h / 2, w, h);
                        }
                        else
                        {
                            g.FillEllipse(Brushes.DarkSlateGray, c.X - 3, c.Y - 3, 6, 6);
                        }
                    }
                    break;
                case Image2D image:
                    if (image.NativeImage is GdiNativeImage gdi && gdi.Image != null)
                    {
                        var lt = ToScreen(view, image.Left, image.Top);
                        var rb = ToScreen(view, image.Right, image.Bottom);
                        g.DrawImage(gdi.Image, RectangleF.FromLTRB(System.Math.Min(lt.X, rb.X), System.Math.Min(lt.Y, rb.Y), System.Math.Max(lt.X, rb.X), System.Math.Max(lt.Y, rb.Y)));
                    }
                    break;
            }
        }

        void DrawText(Graphics g, string text, string fontName, float size, bool bold, int color, int? haloColor, float? haloRadius, float x, float y, float angle)
        {
            if (string.IsNullOrEmpty(text))
                return;
            using (var font = new Font(string.IsNullOrEmpty(fontName) ? "Arial" : fontName, size > 0 ? size : 10, bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
            {
                var state = g.Save();
                g.TranslateTransform(x, y);
                if (angle != 0)
                    g.RotateTransform(angle);
                var sz = g.MeasureString(text, font);
                float left = -sz.Width / 2, top = -sz.Height / 2;
                if (haloColor.HasValue && haloRadius.GetValueOrDefault() > 0)
                {
                    float r = haloRadius.Value;
                    using (var halo = new SolidBrush(Color.FromArgb(haloColor.Value)))
                    {
                        for (int dx = -1; dx <= 1; dx++)
                            for (int dy = -1; dy <= 1; dy++)
                                if (dx != 0 || dy != 0)
                                    g.DrawString(text, font, halo, left + dx * r, top + dy * r);
                    }
                }
                using (var brush = new SolidBrush(Color.FromArgb(color)))
                    g.DrawString(text, font, brush, left, top);
                g.Restore(state);
            }
        }

        Image Icon(byte[] data)
        {
            if (data == null)
                return null;
            Image img;
            if (!_icons.TryGetValue(data, out img))
            {
                try { img = Image.FromStream(new MemoryStream(data)); }
                catch (Exception) { img = null; }
                _icons[data] = img;
            }
            return img;
        }

        GeoCoordinate ToGeo(int px, int py)
        {
            var view = CurrentView;
            if (view == null)
                return _center;
            var s = view.FromViewPort(Width, Height, px, py);
            return _map.Projection.ToGeoCoordinates(s[0], s[1]);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                _dragStart = e.Location;
                _dragCenter = _center;
                _dragged = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart.HasValue && MapAllowPan && _map != null)
            {
                int dx = e.X - _dragStart.Value.X, dy = e.Y - _dragStart.Value.Y;
                if (_dragged || System.Math.Abs(dx) + System.Math.Abs(dy) > 3)
                {
                    _dragged = true;
                    double f = _map.Projection.ToZoomFactor(_zoom);
                    var c = _map.Projection.ToPixel(_dragCenter.Latitude, _dragCenter.Longitude);
                    _center = _map.Projection.ToGeoCoordinates(c[0] - dx / f, c[1] - dy / f);
                    Invalidate();
                }
            }
            MapMouseMove?.Invoke(new MapControlEventArgs(e, ToGeo(e.X, e.Y)));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_dragStart.HasValue)
                return;
            _dragStart = null;
            if (_dragged)
            {
                _dragged = false;
                NotifyMapViewChanged();
                MapMove?.Invoke(this, _zoom, MapTilt, _center);
            }
            else
            {
                MapMouseClick?.Invoke(new MapControlEventArgs(e, ToGeo(e.X, e.Y)));
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!MapAllowZoom || e.Delta == 0)
                return;
            float lowest = System.Math.Min(MapMinZoomLevel, MapMaxZoomLevel);
            float highest = System.Math.Max(MapMinZoomLevel, MapMaxZoomLevel);
            float zoom = _zoom + (e.Delta > 0 ? 1 : -1);
            if (highest > lowest)
                zoom = System.Math.Max(lowest, System.Math.Min(highest, zoom));
            _zoom = zoom;
            NotifyMapViewChanged();
            MapMove?.Invoke(this, _zoom, MapTilt, _center);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            NotifyMapViewChanged();
        }

        class ReferenceComparer : IEqualityComparer<byte[]>
        {
            public bool Equals(byte[] a, byte[] b) => ReferenceEquals(a, b);
            public int GetHashCode(byte[] o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
