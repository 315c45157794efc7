// Stand-in for the old OsmSharp 2D scene and its primitives (OsmSharp.UI.Renderer.Scene, .Primitives, .Images)
// as the customised fork called by 007 CyterixViewer: point arrays, line/polygon/text/icon styles on them,
// images, and the query of what lies in a view at a zoom.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using OsmSharp.Collections.Tags;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.UI.Renderer.Images;
using OsmSharp.UI.Renderer.Primitives;

namespace OsmSharp.UI.Renderer.Images
{
    /// <summary>
    /// An image decoded by the platform renderer.
    /// </summary>
    public interface INativeImage : IDisposable
    {
    }

    /// <summary>
    /// Decodes image bytes into native images, once per byte array.
    /// </summary>
    public abstract class NativeImageCacheBase
    {
        public abstract INativeImage Obtain(byte[] data);
    }

    /// <summary>
    /// Creates the native image cache of the platform renderer that registered itself (Native.Initialize).
    /// </summary>
    public static class NativeImageCacheFactory
    {
        static Func<NativeImageCacheBase> _create;

        public static void SetDelegate(Func<NativeImageCacheBase> create) => _create = create;

        public static NativeImageCacheBase Create()
        {
            if (_create == null)
                throw new InvalidOperationException("No native image cache registered: call Native.Initialize() first.");
            return _create();
        }
    }
}

namespace OsmSharp.UI.Renderer.Primitives
{
    public enum LineJoin { None, Round, Miter, Bevel }

    /// <summary>
    /// Something to draw, in scene coordinates; Layer orders drawing (low first).
    /// </summary>
    public abstract class Primitive2D
    {
        public uint Layer { get; set; }
    }

    public class Point2D : Primitive2D
    {
        public Point2D(double x, double y, int color, float size) { X = x; Y = y; Color = color; Size = size; }
        public double X { get; }
        public double Y { get; }
        public int Color { get; }
        public float Size { get; }
    }

    public class Line2D : Primitive2D
    {
        public Line2D(double[] x, double[] y, int color, float width, LineJoin lineJoin, int[] dashes)
        {
            X = x; Y = y; Color = color; Width = width; LineJoin = lineJoin; Dashes = dashes;
        }
        public double[] X { get; }
        public double[] Y { get; }
        public int Color { get; }
        public float Width { get; }
        public LineJoin LineJoin { get; }
        public int[] Dashes { get; }
    }

    public class Polygon2D : Primitive2D
    {
        public Polygon2D(double[] x, double[] y, int color, float width, bool fill, int[] ringStarts)
        {
            X = x; Y = y; Color = color; Width = width; Fill = fill; RingStarts = ringStarts;
        }
        public double[] X { get; }
        public double[] Y { get; }
        public int Color { get; }
        public float Width { get; }
        public bool Fill { get; }
        /// <summary>Point index of each ring start plus a final end index, or null for one ring.</summary>
        public int[] RingStarts { get; }
    }

    public class Text2D : Primitive2D
    {
        public Text2D(double x, double y, string text, int color, float size, int? haloColor, float? haloRadius, string font, bool bold, int dy)
        {
            X = x; Y = y; Text = text; Color = color; Size = size; HaloColor = haloColor; HaloRadius = haloRadius; Font = font; Bold = bold; Dy = dy;
        }
        public double X { get; }
        public double Y { get; }
        public string Text { get; }
        public int Color { get; }
        public float Size { get; }
        public int? HaloColor { get; }
        public float? HaloRadius { get; }
        public string Font { get; }
        public bool Bold { get; }
        public int Dy { get; }
    }

    public class LineText2D : Primitive2D
    {
        public LineText2D(double[] x, double[] y, int color, float size, string text, string font, int? haloColor, float? haloRadius)
        {
            X = x; Y = y; Color = color; Size = size; Text = text; Font = font; HaloColor = haloColor; HaloRadius = haloRadius;
        }
        public double[] X { get; }
        public double[] Y { get; }
        public int Color { get; }
        public float Size { get; }
        public string Text { get; }
        public string Font { get; }
        public int? HaloColor { get; }
        public float? HaloRadius { get; }
    }

    public class Icon2D : Primitive2D
    {
        public Icon2D(double x, double y, byte[] image, float scale) { X = x; Y = y; Image = image; Scale = scale; }
        public double X { get; }
        public double Y { get; }
        public byte[] Image { get; }
        public float Scale { get; }
    }

    /// <summary>
    /// A raster image stretched over a scene rectangle.
    /// </summary>
    public class Image2D : Primitive2D, IDisposable
    {
        public Image2D(double left, double top, double bottom, double right, INativeImage nativeImage)
        {
            Left = left; Top = top; Bottom = bottom; Right = right; NativeImage = nativeImage;
        }
        public double Left { get; }
        public double Top { get; }
        public double Bottom { get; }
        public double Right { get; }
        public INativeImage NativeImage { get; private set; }

        public void Dispose()
        {
            NativeImage?.Dispose();
            NativeImage = null;
        }
    }
}

namespace OsmSharp.UI.Renderer.Styles
{
    /// <summary>
    /// Kinds of style a scene attaches to its points.
    /// </summary>
    public enum SceneStyleKind { Point, Line, Polygon, Text, LineText, Icon }
}

namespace OsmSharp.UI.Renderer.Scene
{
    using OsmSharp.UI.Renderer.Styles;

    /// <summary>
    /// The coordinates behind one point id of a scene.
    /// </summary>
    public class ScenePoints
    {
        public double[] X { get; set; }
        public double[] Y { get; set; }
    }

    /// <summary>
    /// Points stored once by id, styles referring to them, and the images the styles use. Get returns the
    /// styled primitives that meet a view at a zoom, lowest layer first.
    /// </summary>
    public class Scene2D
    {
        class Style
        {
            public SceneStyleKind Kind;
            public uint PointsId;
            public uint Layer;
            public float MinZoom, MaxZoom;
            public int Color;
            public float Width;
            public LineJoin LineJoin;
            public int[] Dashes;
            public int[] RingStarts;
            public bool Fill;
            public string Text, Font;
            public int? HaloColor;
            public float? HaloRadius;
            public bool Bold;
            public int Dy;
            public ushort ImageId;
            public long Order;
        }

        readonly IProjection _projection;
        readonly List<float> _zoomLevels;
        readonly Dictionary<uint, ScenePoints> _points = new Dictionary<uint, ScenePoints>();
        readonly List<Style> _styles = new List<Style>();
        readonly List<byte[]> _images = new List<byte[]>();
        readonly Dictionary<byte[], ushort> _imageIds = new Dictionary<byte[], ushort>(new ReferenceComparer());
        uint _nextId;
        long _order;

        public Scene2D(IProjection projection, float zoomLevel) : this(projection, new List<float> { zoomLevel }) { }

        public Scene2D(IProjection projection, List<float> zoomLevels)
        {
            _projection = projection;
            _zoomLevels = zoomLevels;
        }

        public void Clear()
        {
            _points.Clear();
            _styles.Clear();
            _images.Clear();
            _imageIds.Clear();
            _nextId = 0;
            _order = 0;
        }

        public uint AddPoint(double x, double y)
        {
            uint id = _nextId++;
            _points[id] = new ScenePoints { X = new[] { x }, Y = new[] { y } };
            return id;
        }

        /// <summary>
        /// Stores a point array; null when it has fewer than two points.
        /// </summary>
        public uint? AddPoints(double[] x, double[] y)
        {
            if (x == null || y == null || x.Length < 2 || y.Length < x.Length)
                return null;
            uint id = _nextId++;
            _points[id] = new ScenePoints { X = x, Y = y };
            return id;
        }

        /// <summary>
        /// As AddPoints, for the already projected and reduced points of a vector map line.
        /// </summary>
        public uint? AddPointsQvm(double[] x, double[] y) => AddPoints(x, y);

        public ScenePoints GetPoints(uint id)
        {
            ScenePoints p;
            return _points.TryGetValue(id, out p) ? p : null;
        }

        public ushort AddImage(byte[] image)
        {
            ushort id;
            if (image != null && _imageIds.TryGetValue(image, out id))
                return id;
            id = (ushort)_images.Count;
            _images.Add(image);
            if (image != null)
                _imageIds[image] = id;
            return id;
        }

        Style Add(SceneStyleKind kind, uint pointsId, uint layer, float minZoom, float maxZoom)
        {
            var s = new Style { Kind = kind, PointsId = pointsId, Layer = layer, MinZoom = minZoom, MaxZoom = maxZoom, Order = _order++ };
            _styles.Add(s);
            return s;
        }

        public void AddStylePoint(uint pointId, uint layer, float minZoom, float maxZoom, int color, float size)
        {
            var s = Add(SceneStyleKind.Point, pointId, layer, minZoom, maxZoom);
            s.Color = color;
            s.Width = size;
        }

        public void AddStyleLine(uint pointsId, uint layer, float minZoom, float maxZoom, int color, float width,
            LineJoin lineJoin, int[] dashes, byte[] image, int[] outerInnerIdx)
        {
            var s = Add(SceneStyleKind.Line, pointsId, layer, minZoom, maxZoom);
            s.Color = color;
            s.Width = width;
            s.LineJoin = lineJoin;
            s.Dashes = dashes;
            s.RingStarts = outerInnerIdx;
        }

        public void AddStylePolygon(uint pointsId, uint layer, float minZoom, float maxZoom, int color, float width,
            bool fill, byte[] image, int[] outerInnerIdx)
        {
            var s = Add(SceneStyleKind.Polygon, pointsId, layer, minZoom, maxZoom);
            s.Color = color;
            s.Width = width;
            s.Fill = fill;
            s.RingStarts = outerInnerIdx;
        }

        public void AddStyleLineText(uint pointsId, uint layer, float minZoom, float maxZoom, int color, float size,
            string text, string font, int? haloColor, float? haloRadius)
        {
            var s = Add(SceneStyleKind.LineText, pointsId, layer, minZoom, maxZoom);
            s.Color = color;
            s.Width = size;
            s.Text = text;
            s.Font = font;
            s.HaloColor = haloColor;
            s.HaloRadius = haloRadius;
        }

        public void AddText(uint pointId, uint layer, float minZoom, float maxZoom, float size, string text, int color,
            int? haloColor, float? haloRadius, string font, bool bold, int dy, byte[] image)
        {
            var s = Add(SceneStyleKind.Text, pointId, layer, minZoom, maxZoom);
            s.Width = size;
            s.Text = text;
            s.Color = color;
            s.HaloColor = haloColor;
            s.HaloRadius = haloRadius;
            s.Font = font;
            s.Bold = bold;
            s.Dy = dy;
        }

        public void AddIcon(uint pointId, uint layer, float minZoom, float maxZoom, ushort imageId, float scale)
        {
            var s = Add(SceneStyleKind.Icon, pointId, layer, minZoom, maxZoom);
            s.ImageId = imageId;
            s.Width = scale;
        }

        /// <summary>
        /// Lat/lon box around all points of the scene, null when empty.
        /// </summary>
        public GeoCoordinateBox Envelope
        {
            get
            {
                if (_points.Count == 0)
                    return null;
                double minx = double.MaxValue, miny = double.MaxValue, maxx = double.MinValue, maxy = double.MinValue;
                foreach (var p in _points.Values)
                {
                    minx = System.Math.Min(minx, p.X.Min());
                    maxx = System.Math.Max(maxx, p.X.Max());
                    miny = System.Math.Min(miny, p.Y.Min());
                    maxy = System.Math.Max(maxy, p.Y.Max());
                }
                return new GeoCoordinateBox(_projection.ToGeoCoordinates(minx, miny), _projection.ToGeoCoordinates(maxx, maxy));
            }
        }

        /// <summary>
        /// The primitives whose points meet the view and whose zoom range holds the zoom of zoomFactor,
        /// ordered by layer, then by the order they were added.
        /// </summary>
        public IEnumerable<Primitive2D> Get(View2D view, float zoomFactor)
        {
            double zoom = _projection.ToZoomLevel(zoomFactor);
            var box = view.OuterBox;
            var result = new List<Primitive2D>();
            foreach (var s in _styles.OrderBy(st => st.Layer).ThenBy(st => st.Order))
            {
                if (zoom < s.MinZoom || zoom > s.MaxZoom)
                    continue;
                ScenePoints p;
                if (!_points.TryGetValue(s.PointsId, out p))
                    continue;
                if (!box.Overlaps(p.X.Min(), p.Y.Min(), p.X.Max(), p.Y.Max()))
                    continue;
                Primitive2D prim = null;
                switch (s.Kind)
                {
                    case SceneStyleKind.Point:
                        prim = new Point2D(p.X[0], p.Y[0], s.Color, s.Width);
                        break;
                    case SceneStyleKind.Line:
                        prim = new Line2D(p.X, p.Y, s.Color, s.Width, s.LineJoin, s.Dashes);
                        break;
                    case SceneStyleKind.Polygon:
                        prim = new Polygon2D(p.X, p.Y, s.Color, s.Width, s.Fill, s.RingStarts);
                        break;
                    case SceneStyleKind.Text:
                        prim = new Text2D(p.X[0], p.Y[0], s.Text, s.Color, s.Width, s.HaloColor, s.HaloRadius, s.Font, s.Bold, s.Dy);
                        break;
                    case SceneStyleKind.LineText:
                        prim = new LineText2D(p.X, p.Y, s.Color, s.Width, s.Text, s.Font, s.HaloColor, s.HaloRadius);
                        break;
                    case SceneStyleKind.Icon:
                        prim = new Icon2D(p.X[0], p.Y[0], s.ImageId < _images.Count ? _images[s.ImageId] : null, s.Width);
                        break;
                }
                prim.Layer = s.Layer;
                result.Add(prim);
            }
            return result;
        }

        /// <summary>
        /// Writes the meta tags, points, styles and images, gzip-compressed when compress is set.
        /// </summary>
        public void Serialize(Stream stream, bool compress, TagsCollectionBase meta)
        {
            Stream target = compress ? new GZipStream(stream, CompressionMode.Compress, true) : stream;
            using (var w = new BinaryWriter(target, System.Text.Encoding.UTF8, true))
            {
                w.Write("Scene2D");
                var tags = meta == null ? new List<Tag>() : meta.ToList();
                w.Write(tags.Count);
                foreach (var t in tags)
                {
                    w.Write(t.Key ?? "");
                    w.Write(t.Value ?? "");
                }
                w.Write(_points.Count);
                foreach (var kv in _points)
                {
                    w.Write(kv.Key);
                    w.Write(kv.Value.X.Length);
                    for (int i = 0; i < kv.Value.X.Length; i++)
                    {
                        w.Write(kv.Value.X[i]);
                        w.Write(kv.Value.Y[i]);
                    }
                }
                w.Write(_styles.Count);
                foreach (var s in _styles)
                {
                    w.Write((int)s.Kind);
                    w.Write(s.PointsId);
                    w.Write(s.Layer);
                    w.Write(s.MinZoom);
                    w.Write(s.MaxZoom);
                    w.Write(s.Color);
                    w.Write(s.Width);
                    w.Write((int)s.LineJoin);
                    w.Write(s.Fill);
                    w.Write(s.Text ?? "");
                    w.Write(s.ImageId);
                }
                w.Write(_images.Count);
                foreach (var img in _images)
                {
                    w.Write(img == null ? 0 : img.Length);
                    if (img != null)
                        w.Write(img);
                }
            }
            if (compress)
                target.Dispose();
        }

        class ReferenceComparer : IEqualityComparer<byte[]>
        {
            public bool Equals(byte[] a, byte[] b) => ReferenceEquals(a, b);
            public int GetHashCode(byte[] o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
