using System;
using System.Collections.Generic;
using System.Threading;
using LanraVia;
using LanraVia.Db;
using LanraVia.Tiles;
using OsmSharp.Math.Geo;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Images;
using OsmSharp.UI.Renderer.Primitives;

namespace OsmSharp.UI.Map.Layers
{
    /// <summary>
    /// Raster tiles (256 px, web mercator, x/y/zoom) covering the view at the whole zoom level nearest
    /// to the view, inside the map's zoom range. Decoded tiles are kept until more than 256 are held.
    /// </summary>
    public abstract class LayerTileBase : Layer
    {
        protected readonly MapItem _mapItem;
        readonly NativeImageCacheBase _images = NativeImageCacheFactory.Create();
        readonly Dictionary<string, Image2D> _cache = new Dictionary<string, Image2D>();
        List<Primitive2D> _tiles = new List<Primitive2D>();
        const int CacheMax = 256;

        protected LayerTileBase(MapItem mapItem)
        {
            _mapItem = mapItem;
        }

        /// <summary>
        /// The image bytes of one tile, null when there is none.
        /// </summary>
        protected abstract byte[] LoadTile(int x, int y, int zoom);

        public override GeoCoordinateBox Envelope => null;

        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
            int zoom = (int)System.Math.Round(map.Projection.ToZoomLevel(zoomFactor));
            if (_mapItem != null && (_mapItem.MinZoomLevel != 0 || _mapItem.MaxZoomLevel != 0))
                zoom = System.Math.Max(_mapItem.MinZoomLevel, System.Math.Min(_mapItem.MaxZoomLevel, zoom));
            zoom = System.Math.Max(0, System.Math.Min(22, zoom));
            int count = 1 << zoom;
            double size = 256.0 / count; // scene units per tile
            int x1 = Clamp((int)System.Math.Floor(view.Left / size), count);
            int x2 = Clamp((int)System.Math.Floor(view.Right / size), count);
            int y1 = Clamp((int)System.Math.Floor(view.Top / size), count);
            int y2 = Clamp((int)System.Math.Floor(view.Bottom / size), count);
            if (_cache.Count > CacheMax)
            {
                foreach (var i in _cache.Values)
                    i.Dispose();
                _cache.Clear();
            }
            var tiles = new List<Primitive2D>();
            for (int x = x1; x <= x2; x++)
            {
                for (int y = y1; y <= y2; y++)
                {
                    string key = zoom + "/" + x + "/" + y;
                    Image2D image;
                    if (!_cache.TryGetValue(key, out image))
                    {
                        image = null;
                        byte[] data = null;
                        try { data = LoadTile(x, y, zoom); }
                        catch (Exception) { data = null; }
                        if (data != null && data.Length > 0)
                        {
                            try { image = new Image2D(x * size, y * size, (y + 1) * size, (x + 1) * size, _images.Obtain(data)); }
                            catch (Exception) { image = null; }
                        }
                        _cache[key] = image;
                    }
                    if (image != null)
                        tiles.Add(image);
                }
            }
            _tiles = tiles;
            RaiseLayerChanged();
        }

        static int Clamp(int v, int count) => System.Math.Max(0, System.Math.Min(count - 1, v));

        protected override IEnumerable<Primitive2D> Get(float zoomFactor, View2D view) => _tiles;

        public override void Close()
        {
            base.Close();
            foreach (var i in _cache.Values)
                i?.Dispose();
            _cache.Clear();
            _tiles = new List<Primitive2D>();
        }
    }

    /// <summary>
    /// Tiles read from a .qmz tile archive.
    /// </summary>
    public class LayerTileQmz : LayerTileBase
    {
        readonly QmzManager _qmz;

        public LayerTileQmz(MapItem mapItem, QmzManager qmz) : base(mapItem)
        {
            _qmz = qmz;
        }

        protected override byte[] LoadTile(int x, int y, int zoom) => _qmz.GetTile(x, y, zoom);

        public override void Close()
        {
            base.Close();
            _qmz.Dispose();
        }
    }

    /// <summary>
    /// Tiles loaded from the web tile server of the map item (its Url with {0} zoom, {1} x, {2} y).
    /// </summary>
    public class LayerTileQweb : LayerTileBase
    {
        readonly WebTileManager _web;

        public LayerTileQweb(MapItem mapItem, ViewModel sqlitecache, HelperWeb.NetworkOk networkOk, ReportProgressDelegate reportProgress) : base(mapItem)
        {
            // the tile loader asks HelperWeb whether there is a network
            HelperWeb.InitNetStuff(networkOk);
            _web = new WebTileManager(mapItem, sqlitecache, reportProgress);
        }

        protected override byte[] LoadTile(int x, int y, int zoom)
        {
            // Run off the UI thread, so the awaits inside do not wait for the busy UI thread.
            return System.Threading.Tasks.Task.Run(() => _web.GetTile(x, y, zoom, CancellationToken.None)).GetAwaiter().GetResult();
        }

        public override void Close()
        {
            base.Close();
            _web.Dispose();
        }
    }
}
