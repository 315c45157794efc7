// Stand-in for the old OsmSharp UI map model (OsmSharp.UI, OsmSharp.UI.Map, OsmSharp.UI.Map.Layers,
// OsmSharp.UI.Renderer, OsmSharp.Geo features) that 007 CyterixViewer calls: colors, the map with its
// layers, the layer base class, primitive and scene layers, and the 2D view.
using System;
using System.Collections.Generic;
using OsmSharp.Geo.Features;
using OsmSharp.Geo.Geometries;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.Math.Primitives;
using OsmSharp.UI.Map.Layers;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.UI.Renderer.Scene;

namespace OsmSharp.UI
{
    /// <summary>
    /// Named colors, converted through System.Drawing.
    /// </summary>
    public enum KnownColor { Transparent, Black, White, Red, Green, Blue, Yellow, Gray, LightGray, DarkGray, Orange }

    /// <summary>
    /// A color held as one ARGB integer (the value GDI+ uses).
    /// </summary>
    public struct SimpleColor
    {
        public int Value { get; set; }

        public static SimpleColor FromKnownColor(KnownColor color)
        {
            var known = (System.Drawing.KnownColor)Enum.Parse(typeof(System.Drawing.KnownColor), color.ToString());
            return new SimpleColor { Value = System.Drawing.Color.FromKnownColor(known).ToArgb() };
        }

        public static SimpleColor FromArgb(int a, int r, int g, int b)
        {
            return new SimpleColor { Value = System.Drawing.Color.FromArgb(a, r, g, b).ToArgb() };
        }
    }

    /// <summary>
    /// A view on a map: its center, zoom and tilt.
    /// </summary>
    public interface IMapView
    {
        GeoCoordinate MapCenter { get; set; }
        float MapZoom { get; set; }
    }
}

namespace OsmSharp.UI.Map
{
    /// <summary>
    /// An ordered list of layers drawn bottom to top, with the projection of their scenes.
    /// </summary>
    public class Map
    {
        readonly List<Layer> _layers = new List<Layer>();

        public Map() : this(new WebMercator()) { }

        public Map(IProjection projection)
        {
            Projection = projection;
        }

        public IProjection Projection { get; }

        public int LayerCount => _layers.Count;

        public Layer this[int idx] => _layers[idx];

        /// <summary>
        /// Raised when a layer reports new content.
        /// </summary>
        public event Action MapChanged;

        public void AddLayer(Layer layer)
        {
            _layers.Add(layer);
            layer.LayerChanged += OnLayerChanged;
            MapChanged?.Invoke();
        }

        void OnLayerChanged(Layer layer) => MapChanged?.Invoke();

        /// <summary>
        /// Tells every layer about the new view, bottom layer first.
        /// </summary>
        public void ViewChanged(float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
            foreach (var layer in _layers.ToArray())
            {
                layer.NotifyViewChanged(this, zoomFactor, center, view, extraView);
            }
        }
    }
}

namespace OsmSharp.UI.Map.Layers
{
    /// <summary>
    /// Base of all layers: it is told about view changes and hands back the primitives to draw.
    /// </summary>
    public abstract class Layer
    {
        public bool IsVisible { get; set; } = true;

        public object Tag { get; set; }

        public virtual int? BackColor { get; set; }

        public abstract GeoCoordinateBox Envelope { get; }

        public event Action<Layer> LayerChanged;

        protected abstract void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView);

        protected abstract IEnumerable<Primitive2D> Get(float zoomFactor, View2D view);

        protected virtual void ViewChangedCancel() { }

        public virtual void Close() { }

        protected void RaiseLayerChanged() => LayerChanged?.Invoke(this);

        internal void NotifyViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
            ViewChanged(map, zoomFactor, center, view, extraView);
        }

        internal IEnumerable<Primitive2D> GetPrimitives(float zoomFactor, View2D view) => Get(zoomFactor, view);
    }

    /// <summary>
    /// A layer showing the primitives of a scene built elsewhere.
    /// </summary>
    public class LayerScene : Layer
    {
        readonly Scene2D _scene;

        public LayerScene(Scene2D scene)
        {
            _scene = scene;
        }

        public override GeoCoordinateBox Envelope => _scene.Envelope;

        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView) { }

        protected override IEnumerable<Primitive2D> Get(float zoomFactor, View2D view)
        {
            lock (_scene)
            {
                return _scene.Get(view, zoomFactor);
            }
        }
    }

    /// <summary>
    /// A layer holding its own scene, filled with geo features (e.g. a calculated route).
    /// </summary>
    public class LayerPrimitives : Layer
    {
        readonly IProjection _projection;
        readonly Scene2D _scene;

        public LayerPrimitives(IProjection projection)
        {
            _projection = projection;
            _scene = new Scene2D(projection, 16);
        }

        public override GeoCoordinateBox Envelope => _scene.Envelope;

        /// <summary>
        /// Adds the line strings (and points) of the features in one color and width; fill fills closed lines.
        /// </summary>
        public void AddFeatures(FeatureCollection features, int color, float width, bool fill)
        {
            lock (_scene)
            {
                foreach (var feature in features)
                {
                    if (feature.Geometry is LineString line && line.Coordinates.Count > 1)
                    {
                        var x = new double[line.Coordinates.Count];
                        var y = new double[line.Coordinates.Count];
                        for (int i = 0; i < x.Length; i++)
                        {
                            var p = _projection.ToPixel(line.Coordinates[i].Latitude, line.Coordinates[i].Longitude);
                            x[i] = p[0];
                            y[i] = p[1];
                        }
                        uint? id = _scene.AddPoints(x, y);
                        if (id == null)
                            continue;
                        if (fill && line.IsClosed)
                            _scene.AddStylePolygon(id.Value, 0, float.MinValue, float.MaxValue, color, width, true, null, null);
                        else
                            _scene.AddStyleLine(id.Value, 0, float.MinValue, float.MaxValue, color, width, LineJoin.Round, null, null, null);
                    }
                    else if (feature.Geometry is Point point)
                    {
                        var p = _projection.ToPixel(point.Coordinate.Latitude, point.Coordinate.Longitude);
                        _scene.AddStylePoint(_scene.AddPoint(p[0], p[1]), 0, float.MinValue, float.MaxValue, color, width);
                    }
                }
            }
            RaiseLayerChanged();
        }

        public void Clear()
        {
            lock (_scene)
            {
                _scene.Clear();
            }
            RaiseLayerChanged();
        }

        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView) { }

        protected override IEnumerable<Primitive2D> Get(float zoomFactor, View2D view)
        {
            lock (_scene)
            {
                return _scene.Get(view, zoomFactor);
            }
        }
    }
}

namespace OsmSharp.UI.Renderer
{
    /// <summary>
    /// The visible part of a scene: a rectangle in scene units (x east, y south) around a center.
    /// </summary>
    public class View2D
    {
        View2D(double centerX, double centerY, double width, double height)
        {
            CenterX = centerX;
            CenterY = centerY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The view of a control of pixelWidth x pixelHeight pixels around (centerX, centerY) at the given
        /// zoom factor (pixels per scene unit).
        /// </summary>
        public static View2D CreateFrom(double centerX, double centerY, double pixelWidth, double pixelHeight, double zoomFactor)
        {
            return new View2D(centerX, centerY, pixelWidth / zoomFactor, pixelHeight / zoomFactor);
        }

        public double CenterX { get; }
        public double CenterY { get; }
        public double Width { get; }
        public double Height { get; }

        public double Left => CenterX - Width / 2;
        public double Top => CenterY - Height / 2;
        public double Right => CenterX + Width / 2;
        public double Bottom => CenterY + Height / 2;

        public BoxF2D OuterBox => new BoxF2D(Left, Top, Right, Bottom);

        public PointF2D LeftTop => new PointF2D(Left, Top);

        public PointF2D RightBottom => new PointF2D(Right, Bottom);

        /// <summary>
        /// Scene coordinates to pixel coordinates of a control of the given size.
        /// </summary>
        public double[] ToViewPort(double pixelWidth, double pixelHeight, double x, double y)
        {
            return new[] { (x - Left) / Width * pixelWidth, (y - Top) / Height * pixelHeight };
        }

        /// <summary>
        /// Pixel coordinates of a control of the given size to scene coordinates.
        /// </summary>
        public double[] FromViewPort(double pixelWidth, double pixelHeight, double px, double py)
        {
            return new[] { Left + px / pixelWidth * Width, Top + py / pixelHeight * Height };
        }
    }
}

namespace OsmSharp.Geo.Geometries
{
    public abstract class Geometry { }

    public class Point : Geometry
    {
        public Point(GeoCoordinate coordinate) { Coordinate = coordinate; }
        public GeoCoordinate Coordinate { get; }
    }

    public class LineString : Geometry
    {
        public LineString(IEnumerable<GeoCoordinate> coordinates) { Coordinates = new List<GeoCoordinate>(coordinates); }
        public List<GeoCoordinate> Coordinates { get; }

        public bool IsClosed => Coordinates.Count > 2
            && Coordinates[0].Latitude == Coordinates[Coordinates.Count - 1].Latitude
            && Coordinates[0].Longitude == Coordinates[Coordinates.Count - 1].Longitude;
    }
}

namespace OsmSharp.Geo.Features
{
    public class Feature
    {
        public Feature(Geometry geometry, IDictionary<string, object> attributes = null)
        {
            Geometry = geometry;
            Attributes = attributes ?? new Dictionary<string, object>();
        }
        public Geometry Geometry { get; }
        public IDictionary<string, object> Attributes { get; }
    }

    public class FeatureCollection : List<Feature> { }
}
