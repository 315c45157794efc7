/*
 * Combines one or more vector maps into a single map layer and rebuilds a shared Scene2D from
 * them. A rebuild happens when the view leaves the cached area, the zoom changes, maps are added
 * or hidden, or the overlay status flips. ViewChanged decides whether a rebuild is needed and sets
 * the per-pixel tolerances and size factor. RecreateScene then walks each visible map and feeds
 * its raster tiles, lines and POIs into the AddToScene overloads. Lines are cached across rebuilds
 * in reduced form, and tiles are cached as ready images. Get returns the scene's primitives under
 * the same lock that RecreateScene holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.UI.Renderer.Primitives;
using OsmSharp.UI.Renderer.Scene;
using OsmSharp.UI.Renderer.Styles;
using CyterixViewer;
using System.Drawing;
using OsmSharp.UI.Map.Layers;
using LanraVia;
using OsmSharp.UI;
using LanraVia.Cyterix;
using OsmSharp.UI.Renderer;
using OsmSharp.Osm;
using OsmSharp.UI.Renderer.Images;
using OsmSharp.Math.Primitives;
namespace OsmSharp.UI.Map.Layers
{
    public class LayerMultiCyterix : Layer
    {
        #region properties

        /// <summary>
        /// One wrapper per added map, in the order added; index 0 also supplies the background
        /// color, the selection style and the theme used to draw the selected line.
        /// </summary>
        public List<SingleCyterix> AllQmvs { get; set; }


        IProjection _projection;
        Scene2D _scene;
        /// <summary>
        /// The view box scaled by 1.2 at the last rebuild; it is null until the first rebuild, and
        /// a later view that stays inside it does not trigger one.
        /// </summary>
        GeoCoordinateBox _currentBox;
        /// <summary>
        /// Zoom level of the last rebuild; comparing against it decides whether the line cache is
        /// emptied.
        /// </summary>
        float _currentZoom;
        /// <summary>
        /// _l1 counts every line request, _p1 the points of lines freshly loaded from the database,
        /// and _l2 and _p2 the lines and points actually placed in the scene; all are reset per
        /// rebuild and reported in MapStatus.
        /// </summary>
        int _l1;
        int _l2;
        int _p1;
        int _p2;
        int _pois;
        int _tiles;
        int _tooSmall;
        /// <summary>
        /// Set by ViewChangedCancel and cleared at the start of each rebuild.
        /// </summary>
        bool _cancel;
  
        /// <summary>
        /// True when a raster tile layer lies below this layer in the map; filled areas may then be
        /// skipped, and BackColor returns null.
        /// </summary>
        bool _isOverlay;
        bool _overlayRenderAreas;
        /// <summary>
        /// Degrees per screen pixel at the last rebuild, scaled by display density; used as the
        /// reduction tolerance for newly cached lines and in the label size test.
        /// </summary>
        double _latPerPixel;
        double _lonPerPixel;
        /// <summary>
        /// Multiplier on line widths, chosen from the zoom level in ViewChanged.
        /// </summary>
        float _sizeFactor;
        float _displayDensity;
        /// <summary>
        /// StyleId recorded from a line whose style tags contain land-polygons; in overlay mode,
        /// lines with this id get no styles.
        /// </summary>
        int _idLandPolygons;

        ReportProgressDelegate _reportProgress;
        /// <summary>
        /// Tile images for the current scene, returned ahead of the vector primitives by Get.
        /// </summary>
        List<Primitive2D> _rasterTiles;
        /// <summary>
        /// Map count at the last rebuild; a different count forces a rebuild.
        /// </summary>
        int _cyterixCountPrevious;

        /// <summary>
        /// Reduced lines keyed by line id, kept across rebuilds at the same zoom.
        /// </summary>
        Dictionary<long, Line> _lineCache;
        int _cacheHits;
        int _cacheAdds;
        #endregion

        #region ctor/dtor
        /// <summary>
        /// Lines, POIs and tiles are all converted to pixels with the Web Mercator projection; the
        /// display density later widens the per-pixel tolerances.
        /// </summary>
        public LayerMultiCyterix(ReportProgressDelegate reportProgress, float displaydensity)
        {

            _projection = new WebMercator();
            _displayDensity = displaydensity;
            _reportProgress = reportProgress;
            _scene = new Scene2D(_projection, 16);
            AllQmvs = new List<SingleCyterix>();
            _rasterTiles = new List<Primitive2D>();
            InitTileCache();
        }

        /// <summary>
        /// Wraps the map with its layer and a theme built from all of the map's styles, then
        /// applies the render theme named in the map's settings by passing the map's own name.
        /// </summary>
        public void AddCyterix(VectorMap vecmap, Layer child)
        {
            SingleCyterix singleCyterix = new SingleCyterix();
            singleCyterix._vecMap = vecmap;
            singleCyterix._map = vecmap.Map;
            singleCyterix._vmapsettings = vecmap.Map.Vecmapsettings;
            singleCyterix._layer = child;

            IEnumerable<StyleTags> styles = vecmap.GetAllStyles();
            singleCyterix._renderTheme = new RenderThemeEx(styles);

            AllQmvs.Add(singleCyterix);
            _cyterixCountPrevious = 0;  // force recreatescene next time
            SetRenderThemeByName(singleCyterix._vmapsettings.RenderTheme, singleCyterix._map.Name);
        }

        #region themes

        /// <summary>
        /// Looks up the named theme in the first map whose name matches, or in the first map when
        /// mapname is empty, and stops there, so only one map changes. Each call also resets the
        /// style counters and sets MaxElementesPerStyle to 1000.
        /// </summary>
        public void SetRenderThemeByName(string renderthemenmame, string mapname)
        {
            foreach (SingleCyterix sqmv in AllQmvs)
            {
                if (sqmv._map.Name == mapname || string.IsNullOrEmpty(mapname))
                {
                    RenderTheme rendertheme = sqmv._vecMap.GetRenderTheme(renderthemenmame, true);
                    sqmv._renderTheme.SetRenderTheme(rendertheme);
                    break;
                }
            }

            // RecreateScene clears this dictionary, so a theme must be set (AddCyterix does it) before
            // the first scene build.
            _currentStyleCounts = new Dictionary<string, int>();
            MaxElementesPerStyle = 1000;
        }

        /// <summary>
        /// Concatenates the theme names of all maps and drops duplicates, keeping the order of
        /// first occurrence.
        /// </summary>
        public List<string> GetAllRenderThemeNamesDistinct()
        {
            List<string> allstyles = new List<string>();
            foreach (SingleCyterix sqmv in AllQmvs)
            {
                allstyles.AddRange(sqmv._vecMap.GetAllRenderThemeNames());
            }

            return allstyles.Distinct().ToList();
        }
        #endregion

        /// <summary>
        /// Clears the scene, disposes each map wrapper and every cached tile image, and resets the
        /// previous map count.
        /// </summary>
        public override void Close()
        {
            base.Close();
            _scene.Clear();
            foreach (SingleCyterix sq in AllQmvs)
            {
                sq.Dispose();
            }
            AllQmvs = null; // null ensures that the following calls will crash
            _cyterixCountPrevious = 0;

            ClearTileCache();
        }

        /// <summary>
        /// Returns null in overlay mode; otherwise it returns the first map's theme color, or white
        /// when that theme has none. Both getter and setter read AllQmvs[0], so at least one map
        /// must have been added.
        /// </summary>
        public override int? BackColor
        {
            get
            {
                if (_isOverlay)
                    return null;

                int? c = AllQmvs[0]._renderTheme.BackColor;
                if (c.HasValue)
                    return AllQmvs[0]._renderTheme.BackColor;

                return _colWhite;
            }
            set
            {
                AllQmvs[0]._renderTheme.BackColor = value;
            }
        }
        #endregion


        /// <summary>
        /// Zeroing the stored zoom makes the next ViewChanged see a zoom change unless the zoom is
        /// exactly 0, which forces a rebuild and empties the line cache.
        /// </summary>
        public void NeedRefresh()
        {
            _currentZoom = 0;
        }
        /// <summary>
        /// Used for OsmDriod Performance test only 
        /// </summary>
        public bool DontLoadFromDb { get; set; }

        public bool DontRender { get; set; }
        /// <summary>
        /// Maximum number of items per style, only used for testing purposes
        /// </summary>
        public int MaxElementesPerStyle { get; set; }

        public string MapStatus { get; private set; }

        #region render pois and lines for testing purposes

        public bool RenderUnknown { get; set; }

        /// <summary>
        /// Per-style usage counts for lines during the current rebuild, keyed by "w " plus the
        /// style tags; cleared at the start of each rebuild.
        /// </summary>
        Dictionary<string, int> _currentStyleCounts;

        /// <summary>
        /// This method retrieves a list with occurences of styles used to render 
        /// lines and pois 
        /// 
        /// For testing purposes only.
        /// </summary>
        /// <returns></returns>
        public string StyleCounts
        {
            // Lists each count and key separated by a tab, one per line, highest count first; an
            // empty dictionary gives an empty string.
            get
            {
                List<Tuple<int, string>> l = new List<Tuple<int, string>>();
                foreach (var kv in _currentStyleCounts)
                {
                    l.Add(Tuple.Create<int, string>(kv.Value, kv.Key));
                }
                List<Tuple<int, string>> a = l.OrderByDescending(x => x.Item1).ToList(); ;

                string s = "";
                foreach (var t in a)
                {
                    s += string.Format("{0}\t{1}" + Environment.NewLine, t.Item1.ToString(), t.Item2);
                }
                return s;
            }
        }
        #endregion

        /// <summary>
        /// Overlays add: one overlay for each cyterix, but the very first map must be cyterix
        /// Overlays not addded: first map is an offline cyterix
        /// </summary>
        /// <returns></returns>
        private bool CheckIfOverlayChanged(Map map)
        {
            // Walks the map's layers from index 0 up to this layer. Child layers of this layer are
            // passed over, and the first LayerTileQmz or LayerTileQweb found before it marks this
            // layer as an overlay. Other layer types neither end the scan nor set the flag.
            // Returns whether the flag changed since the last call.
            bool isOverlayPrevious = _isOverlay;

            // determine wether the cyterix is an overlay by testing the mapsource of the layer before
            bool isOlay = false;
            for (int n = 0; n < map.LayerCount; n++)
            {
                Type t = map[n].GetType();
                if (map[n].Equals(this))
                    break;

                if (t == typeof(LayerMultiCyterixChild))
                    continue;

                if (t == typeof(LayerTileQmz) || t == typeof(LayerTileQweb))
                {
                    isOlay = true;
                    break;
                }
            }
            _isOverlay = isOlay;

            return _isOverlay != isOverlayPrevious;
        }

        /// <summary>
        /// Fallback background color when the first map's theme has none.
        /// </summary>
        int _colWhite = SimpleColor.FromKnownColor(KnownColor.White).Value;
        int _colBlack = SimpleColor.FromKnownColor(KnownColor.Black).Value;
  
      
        /// <summary>
        /// Compares the new view with the cached state and returns early when nothing relevant
        /// changed. Otherwise it refreshes settings, the line cache, tolerances and size factor,
        /// then rebuilds the scene. With DontLoadFromDb set or the layer hidden, nothing is
        /// updated.
        /// </summary>
        protected override void ViewChanged(Map map, float zoomFactor, GeoCoordinate center, View2D view, View2D extraView)
        {
            if (DontLoadFromDb)
                return;
            if (!IsVisible) // don't update scene, if layer is not visible, otherwise clear cache, updates will follow if layer is visible again
                return;

            // Get the current zoom level and check if the view has changed.
            float zoom = (float)map.Projection.ToZoomLevel(zoomFactor);

            // Convert the view box back to lat/lon
            BoxF2D b = view.OuterBox;
            // The view's outer box in projected coordinates is converted corner by corner back to
            // latitude and longitude.
            GeoCoordinateBox box = new GeoCoordinateBox(map.Projection.ToGeoCoordinates(b.Min[0], b.Min[1]), map.Projection.ToGeoCoordinates(b.Max[0], b.Max[1]));

            // Any one of these forces a rebuild: no box yet, a view reaching outside the enlarged
            // box, a new zoom, a changed map count, a map whose Hidden flag changed, or an overlay
            // change.
            bool needupdate = _currentBox == null || // initial ?
                              !_currentBox.Contains(box) ||
                              zoom != _currentZoom;

            if (_cyterixCountPrevious != AllQmvs.Count)
            {
                _cyterixCountPrevious = AllQmvs.Count;
                needupdate = true;
            }

            foreach (SingleCyterix cyterix in AllQmvs)
            {
                // Every map's previous flag is updated, not just the first changed one, so the
                // same change is not seen again next time.
                if (cyterix.HiddenPrevious != cyterix.Hidden)
                {
                    cyterix.HiddenPrevious = cyterix.Hidden;
                    needupdate = true;
                }
            }

            // Called even when a rebuild is already due, so _isOverlay is updated on every pass
            // that gets this far.
            if (CheckIfOverlayChanged(map))
            {
                needupdate = true;
            }

            if (!needupdate)
            {
                return;
            }

            foreach (SingleCyterix q in AllQmvs)
            {
                // Settings are re-read from each map so changes made since the last rebuild take
                // effect.
                q._vmapsettings = q._map.Vecmapsettings;
            }

            // Storing a box 1.2 times the view lets small pans stay inside it and skip rebuilding.
            _currentBox = box.Scale(1.2); // 10% more on each side, better while testing

            // Cached lines were reduced with the old zoom's per-pixel tolerance, so a zoom change
            // empties the cache; at the same zoom it is emptied only above 5000 entries.
            if (_currentZoom != zoom)
            {
                _currentZoom = zoom;
                InitLineCache(0);
            }
            else
            {
                InitLineCache(5000);
            }

            // rendering options
            double width = view.Width * zoomFactor;
            double height = view.Height * zoomFactor;
            // For example, a box 0.12 degrees tall over a height of 600 after multiplying by
            // zoomFactor gives 0.0002 degrees per pixel at density 1, and density 2 doubles it.
            _latPerPixel = (_currentBox.MaxLat - _currentBox.MinLat) / height * _displayDensity;
            _lonPerPixel = (_currentBox.MaxLon - _currentBox.MinLon) / width * _displayDensity;

            const float factor = 1.0f;
            // Steps the line width factor with zoom: zoom 12.5 falls into the below-13 branch and
            // gives 0.7, while zoom 18 and above gives 5.
            if (_currentZoom < 7)
            {
                _sizeFactor = factor * 0.3f;
            }
            else if (_currentZoom < 10)
            {
                _sizeFactor = factor * 0.4f;
            }
            else if (_currentZoom < 11)
            {
                _sizeFactor = factor * 0.5f;
            }
            else if (_currentZoom < 12)
            {
                _sizeFactor = factor * 0.6f;
            }
            else if (_currentZoom < 13)
            {
                _sizeFactor = factor * 0.7f;
            }
            else if (_currentZoom < 14)
            {
                _sizeFactor = factor * 0.8f;
            }
            else if (_currentZoom < 15)
            {
                _sizeFactor = factor * 0.9f;
            }
            else if (_currentZoom < 16)
            {
                _sizeFactor = factor * 1.2f;
            }
            else if (_currentZoom < 17)
            {
                _sizeFactor = factor * 1.6f;
            }
            else if (_currentZoom < 18)
            {
                _sizeFactor = factor * 2.6f;
            }
            else
            {
                _sizeFactor = factor * 5f;
            }
            RecreateScene();
        }

        /// <summary>
        /// the linecache will only be emptied, if zoom level changes or
        /// if number of lines is extrenmly high (e.g. only shortly reached
        /// with very high zoom levels)
        /// 
        /// this saves lots of recalculations as lines slightly out of the
        /// screen area are reused without recalculation.
        /// 
        /// problem: this caching would need to be done for samll adjacent
        /// qmvs as well
        /// </summary>
        /// <param name="max"></param>
        void InitLineCache(int max)
        {
            // The first call only creates the dictionary and ignores max. Later calls clear the
            // cache and its counters when it holds more than max entries, so max 0 clears any
            // non-empty cache.
            if (_lineCache == null)
            {
                _lineCache = new Dictionary<long, Line>();
                _cacheHits = 0;
                _cacheAdds = 0;
                return;
            }

            if (_lineCache.Count > max)
            {
                _lineCache.Clear();
                _cacheHits = 0;
                _cacheAdds = 0;
            }
        }

        /// <summary>
        /// caching of raster tiles from qmzs
        /// because tiles are raster, they don't need to be
        /// recalculated for each zoom level, and only need
        /// to be removed from the cache when the map is closed.
        /// </summary>
        private void InitTileCache()
        {
           // Tiles are keyed by tile id; RecreateScene disposes and clears them once more than
           // _tileCacheMax images are held.
           _nativeImageCache = NativeImageCacheFactory.Create();
            _tileCache = new Dictionary<long, Image2D>();
        }
        private void ClearTileCache()
        {
            foreach (Image2D image in _tileCache.Values)
            {
                image.Dispose();
            }
            _tileCache.Clear();
        }

        /// <summary>
        /// this scene is shared by all layers that need rendering
        /// </summary>
        void RecreateScene()
        {
            // Holds the scene lock for the whole rebuild, and Get takes the same lock, so
            // primitives are never read from a half-built scene.
            lock (_scene)
            {
                long tick1 = DateTime.Now.Ticks;

                // Counters, scene and raster tile list are reset so each rebuild starts empty,
                // while cached lines and tiles carry over.
                _l1 = 0;
                _l2 = 0;
                _p1 = 0;
                _p2 = 0;
                _pois = 0;
                _tiles = 0;
                _tooSmall = 0;

                _currentStyleCounts.Clear(); // yet another Counter...

                _cancel = false;
                _scene.Clear();
                _rasterTiles.Clear();

                if (_tileCache.Count > _tileCacheMax)
                    ClearTileCache();

                // POI ids already placed by earlier maps; POIs of later maps with the same id are
                // skipped.
                List<long> containsId = new List<long>();

                for (int i = 0; i < AllQmvs.Count; i++)
                {
                    if (AllQmvs[i].Hidden) // overlay is hidden seldom/never used
                        continue;

                    // Each map may shift the zoom by its ZoomOffset. For example, view zoom 12
                    // with offset -2 gives 10, and the map is skipped unless 10 lies within its
                    // MinZoomLevel and MaxZoomLevel.
                    float visibleZoom = _currentZoom + AllQmvs[i]._vmapsettings.ZoomOffset;

                    if (visibleZoom < AllQmvs[i]._map.MinZoomLevel)
                        continue;
                    if (visibleZoom > AllQmvs[i]._map.MaxZoomLevel)
                        continue;

                    _reportProgress(AllQmvs[i]._map.Name, eReportStatus.Info, 0);
                    if (AllQmvs[i]._vecMap.HasTiles)
                    {
                        IEnumerable<Tile> tiles = AllQmvs[i]._vecMap.GetTilesIntersectingArea(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, visibleZoom);
                        foreach (Tile tile in tiles)
                        {
                            AddToScene(tile, AllQmvs[i]);
                            // _cancel stays set for the rest of the rebuild, so each later loop
                            // stops after its first item.
                            if (_cancel)
                                break;
                        }
                    }
                    // Only line ids are used here; AddToScene fetches each line by id or takes it
                    // from the line cache.
                    IEnumerable<Line> cyterixLines = AllQmvs[i]._vecMap.GetLinesInArea(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, visibleZoom, false, null, true);
                    foreach (Line cyterixLine in cyterixLines)
                    {
                        AddToScene(cyterixLine.Id, AllQmvs[i]);
                        if (_cancel)
                            break;
                    }

                    // now pois, but only render those with load them with styles in rendertheme
                    if (AllQmvs[i]._vmapsettings.PoiGroupsVisible != -1)
                    {
                        HashSet<int> poifilter = Pois.GetStylePoiFilter((PoiGroup)AllQmvs[i]._vmapsettings.PoiGroupsVisible, AllQmvs[i]._vecMap, new LanraVia.Pois.CyterixPoiSource(AllQmvs[i]._map, AllQmvs[i]._vecMap.Connection.DatabasePath));
                        IEnumerable<Poi> pois = AllQmvs[i]._vecMap.GetPoisInArea(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, visibleZoom, poifilter);

                        foreach (Poi poi in pois)
                        {
                            //Need to filter, because Overlay qmz could contain also poi from the replaced primary qmz (part of the same overlay)
                            if (i == 0 || !containsId.Contains(poi.Id))
                            {
                                if (AllQmvs.Count > 0)
                                {
                                    containsId.Add(poi.Id);
                                }

                                AddToScene(poi, AllQmvs[i]);
                                if (_cancel)
                                    break;
                            }
                        }
                    }
                }
                // The selected line is added after all maps so the scene also holds its
                // selection-styled copy.
                AddSelected();
                long tick2 = DateTime.Now.Ticks;
                // Summarizes cache adds and hits, build time, lines and points loaded from the
                // database, and rendered counts.
                MapStatus =
                    string.Format("cache count {0} hits {1}{2} time {3}" + Environment.NewLine +
                                  "lines/points from db  {4}, {5} " + Environment.NewLine +
                                  "lines/points/pois/tiles rendered {6}, {7}, {8}, {9}, too small {10} ",
                                  _cacheAdds,
                                  _cacheHits,
                                  "",
                                  Milliseconds(tick2 - tick1),
                                  _l1, _p1,
                                  _l2, _p2,
                                  _pois, _tiles,
                                  _tooSmall);

                // Rendering time and statistics
                _reportProgress(MapStatus, eReportStatus.Statistic, 0);
            }
        }

        string Milliseconds(long ticks)
        {
            // Ticks are 100-nanosecond units, so 1,500,000 ticks format as "150 ms".
            return new TimeSpan(ticks).TotalMilliseconds.ToString("0 ms");
        }

        IDictionary<long, Image2D> _tileCache;
        NativeImageCacheBase _nativeImageCache;
        /// <summary>
        /// Holding more than this many tile images clears the whole tile cache at the next rebuild.
        /// </summary>
        int _tileCacheMax = 20;
        #region scene adders
        /// <summary>
        /// Tiles are stored separately, because they don't need to be recreated for every zoom level
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="vmap"></param>
        void AddToScene(Tile tile, SingleCyterix vmap)
        {
            _tiles++;
            // A tile is used only if a tile style has the projection tag EPSG:3857, the Web
            // Mercator projection that _projection uses; other tiles are ignored.
            Style style = vmap._renderTheme.GetStyleRender((IVectorMapItem)tile);

            if (!style.HasTileStyles)
                return;

            // weil wir evtl. mehr als einen Style für den selben Typ haben, müssen wir mit einer Schlaufe drüberlaufen
            if (style.Tags.GetValue("projection") != "EPSG:3857")
                return; // Projektion muss EPSG:3857 sein

            float visibleZoom = _currentZoom + vmap._vmapsettings.ZoomOffset;

            foreach (SingleStyle styleTile in style.Styles)
            {
                // For each tile style active at the map's visible zoom, the tile image is built
                // once and cached by tile id; a tile matching two styles is added to the raster
                // list twice.
                if (!HelperX.IsBetween(visibleZoom, styleTile.MinZoom, styleTile.MaxZoom))
                    continue;

                if (!styleTile.IsTile)
                    continue;

                if (!_tileCache.ContainsKey(tile.Id))
                {
                    // Top-left and bottom-right corners are projected to pixels; the image gets
                    // the left x, top y, bottom y and right x.
                    double[] lt = _projection.ToPixel(tile.Top, tile.Left);
                    double[] rb = _projection.ToPixel(tile.Bottom, tile.Right);

                    double tx1 = lt[0];
                    double tx2 = rb[0];
                    double ty1 = rb[1];
                    double ty2 = lt[1];

                    INativeImage nativeImage = _nativeImageCache.Obtain(tile.Bitmap);

                    Image2D image = new Image2D(tx1, ty2, ty1, tx2, nativeImage);
                    _tileCache.Add(tile.Id, image);
                }

                Image2D image2d = _tileCache[tile.Id];

                _rasterTiles.Add(image2d);
            }
        }
        void AddToScene(Poi poi, SingleCyterix vmap)
        {
            _pois++;
            // check the layer rule for the current zoom and pois
            Style style = vmap._renderTheme.GetStyleRender(poi);

            // POIs need node styles; unknown styles are placed only when RenderUnknown is set.
            if (!style.HasNodeStyles)
                return;

            if (style.Unknown
            && !RenderUnknown)
                return;

            // The POI is projected once, and a single scene point anchors all its icons and
            // labels.
            double[] c = _projection.ToPixel(poi.Lat, poi.Lon);

            // add point and linestyles
            uint idx = _scene.AddPoint(c[0], c[1]);

            foreach (SingleStyle styleNode in style.Styles)
            {

                // Styles outside the visible zoom are passed over. Icons are scaled by IconFactor.
                // Labels are scaled by FontFactor and are added only when the style's key yields a
                // non-empty label.
                if (!HelperX.IsBetween(_currentZoom + vmap._vmapsettings.ZoomOffset, styleNode.MinZoom, styleNode.MaxZoom))
                    continue;

                if (styleNode.IsPoi)
                {
                    ushort idxi = _scene.AddImage(styleNode.Image);
                    _scene.AddIcon(idx, (uint)styleNode.Draworder, float.MinValue, float.MaxValue, idxi, vmap._vmapsettings.IconFactor);
                }
                else if (styleNode.IsLabel)
                {
                    string label = CyterixHelper.GetLabelK(poi, styleNode.K);
                    if (!string.IsNullOrEmpty(label))
                    {
                        _scene.AddText(idx, (uint)styleNode.Draworder, float.MinValue, float.MaxValue, styleNode.Size * vmap._vmapsettings.FontFactor, label, styleNode.Color, styleNode.Color2, styleNode.Size2, "Arial", styleNode.Bold, styleNode.Dy, styleNode.Image);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the line by id unless it is cached, and reduces its points once with the current
        /// per-pixel tolerance before caching, so later rebuilds at this zoom reuse the reduced
        /// points. An id the database does not return is dropped without further counting.
        /// </summary>
        void AddToScene(long id, SingleCyterix vmap)
        {
            _l1++;
            Line cyterixLine = null;

            if (!_lineCache.ContainsKey(id))
            {
                cyterixLine = vmap._vecMap.GetLineById(id);
                if (cyterixLine == null)
                {
                    return;
                }
                _p1 += cyterixLine.LatLons.Count;
                cyterixLine.LatLons.Reduce(_latPerPixel, _lonPerPixel, out _);
                _lineCache.Add(id, cyterixLine);
                _cacheAdds++;
            }
            else
            {
                cyterixLine = _lineCache[id];
                _cacheHits++;
            }

            int count = cyterixLine.LatLons.Count;
            if (count < 2) //the reduction will remove short lines with same coordinates. do not add to scene
            {
                _tooSmall++;
                return;
            }
            // check the layer rule for the current zoom and pois
            Style style = vmap._renderTheme.GetStyleRender(cyterixLine);

            // Lines need way styles; unknown styles are placed only when RenderUnknown is set.
            if (!style.HasWayStyles)
                return;

            if (style.Unknown
            && !RenderUnknown)
                return;

            // Counts this style's use under a key of "w " plus its tags, for StyleCounts.
            if (!_currentStyleCounts.ContainsKey("w " + style.Tags.Tags))
            {
                _currentStyleCounts.Add("w " + style.Tags.Tags, 0);
            }
            _currentStyleCounts["w " + style.Tags.Tags]++;


            // A line counts as an area when any of its styles fills it; its labels and icons are
            // then anchored at the polygon center instead of the middle point.
            bool isarea = false;
            foreach (SingleStyle styleLines in style.Styles)
            {
                if (styleLines.IsFilledArea)
                {
                    isarea = true;
                    break;
                }
            }

            // add points for the way
            _p2 += count;
            _l2++;
            double[] pixelX = new double[count];
            double[] pixelY = new double[count];

            // All points are projected once and shared by every style of the line through the
            // scene id that AddPointsQvm returns; a null id leaves the line without styles.
            for (int p = 0; p < count; p++)
            {
                double[] pt = _projection.ToPixel(cyterixLine.LatLons[p].Lat, cyterixLine.LatLons[p].Lon);
                pixelX[p] = pt[0];
                pixelY[p] = pt[1];
            }
            uint? lineId = _scene.AddPointsQvm(pixelX, pixelY);
            if (lineId != null)
            {
                foreach (SingleStyle styleLines in style.Styles)
                {
                    if (!HelperX.IsBetween(_currentZoom + vmap._vmapsettings.ZoomOffset, styleLines.MinZoom, styleLines.MaxZoom))
                        continue;

                    // In overlay mode, filled areas are skipped unless the theme allows them. A
                    // line with a land-polygons style records its StyleId, so later lines with
                    // that id are dropped by the first test.
                    if (_isOverlay)
                    {
                        // do not draw polygons if in overlay mode (except when overlay is default)
                        if ((styleLines.IsFilledArea && !vmap._renderTheme.OverlayRenderAreas) 
                        || cyterixLine.StyleId == _idLandPolygons)
                            continue;

                        if (style.Tags.Contains("land-polygons"))
                        {
                            _idLandPolygons = cyterixLine.StyleId;
                            continue;
                        }
                    }

                    if (styleLines.IsLine)
                    {
                        // Line styles sort one draw order above polygons with the same Draworder.
                        // Width is size times LineFactor times _sizeFactor plus 1, so size 2 with
                        // factors 1 and 0.7 gives 2.4.
                        _scene.AddStyleLine(lineId.Value, (uint)(styleLines.Draworder + 1), float.MinValue, float.MaxValue, styleLines.Color,
                                            styleLines.Size * vmap._vmapsettings.LineFactor * _sizeFactor + 1,
                                            OsmSharp.UI.Renderer.Primitives.LineJoin.Bevel,
                                            styleLines.Dashes,
                                       styleLines.Image,
                                       cyterixLine.LatLons.OuterInnerIdx);
                    }
                    else if (styleLines.IsFilledArea)
                    {
                        // Filled and outlined areas differ only in the fill flag; both apply the
                        // map's area transparency to the color and pass the line's outer and inner
                        // ring indices.
                        _scene.AddStylePolygon(lineId.Value, (uint)styleLines.Draworder, float.MinValue, float.MaxValue,
                                               HelperX.ApplyAlpha2Color(styleLines.Color, vmap._vmapsettings.AreaTransparency),
                                               styleLines.Size, true, styleLines.Image, cyterixLine.LatLons.OuterInnerIdx);
                    }
                    else if (styleLines.IsOutlinedArea)
                    {
                        _scene.AddStylePolygon(lineId.Value, (uint)styleLines.Draworder, float.MinValue, float.MaxValue,
                                               HelperX.ApplyAlpha2Color(styleLines.Color, vmap._vmapsettings.AreaTransparency),
                                               styleLines.Size, false, styleLines.Image, cyterixLine.LatLons.OuterInnerIdx);
                    }
                    else if (styleLines.IsPolylineText)
                    {
                        // Text along the line is added only when the style's key gives a non-empty
                        // label.
                        string label = CyterixHelper.GetLabelK(cyterixLine, styleLines.K);
                        if (!string.IsNullOrEmpty(label))
                        {
                            _scene.AddStyleLineText(lineId.Value, (uint)styleLines.Draworder, float.MinValue, float.MaxValue,
                                              styleLines.Color, styleLines.Size * vmap._vmapsettings.FontFactor, label,
                                              "Arial", styleLines.Color2, styleLines.Size2);
                        }
                    }
                    else if (styleLines.IsLabel)
                    {
                        string label = CyterixHelper.GetLabelK(cyterixLine, styleLines.K);
                        uint idx;
                        // DoDrawLabel adds the anchor point and decides whether the label is
                        // shown.
                        if (DoDrawLabel(cyterixLine.LatLons, label, styleLines.K, pixelX.Length, isarea, out idx))
                        {
                            _scene.AddText(idx, (uint)styleLines.Draworder, float.MinValue, float.MaxValue,
                                           styleLines.Size * vmap._vmapsettings.FontFactor,
                                           label,
                                           styleLines.Color,
                                           styleLines.Color2,
                                           styleLines.Size2, "Arial", styleLines.Bold, styleLines.Dy, styleLines.Image);
                        }
                    }

                    // pois along the line
                    if (styleLines.IsPoi)
                    {
                        uint idx;

                        // The non-empty placeholder passes DoDrawLabel's empty-label check, and
                        // the empty key skips the name and ref size test, so line icons are placed
                        // whenever the line has two or more points.
                        if (DoDrawLabel(cyterixLine.LatLons, "dummy", "", pixelX.Length, isarea, out idx))
                        {
                            ushort image = _scene.AddImage(styleLines.Image);
                            _scene.AddIcon(idx, (uint)styleLines.Draworder, float.MinValue, float.MaxValue, image, vmap._vmapsettings.IconFactor);
                        }
                    }
                }
            }
        } 

        /// <summary>
        /// test wether label block is suitable for rendering label
        /// </summary>
        /// <param name="latlons"></param>
        /// <param name="label"></param>
        /// <param name="k"></param>
        /// <param name="count"></param>
        /// <param name="isarea"></param>
        /// <param name="idx"></param>
        /// <returns>true if suitable</returns>
        bool DoDrawLabel(ListLatLon latlons, string label, string k, int count, bool isarea, out uint idx)
        {
            // Returns false without adding a point for an empty label or fewer than two points.
            // Areas anchor at the polygon center and always return true. Lines anchor at the
            // middle point, for example index 3 of 7.
            idx = 0;
            if (string.IsNullOrEmpty(label) || count < 2)
                return false;


            double[] point;
            if (isarea) // center of polygon
            {
                LatLon center = latlons.Center;
                point = _projection.ToPixel(center.Lat, center.Lon);
                idx = _scene.AddPoint(point[0], point[1]);
                return true;
            }

            // mid of the line
            double[] pt = _projection.ToPixel(latlons[count / 2].Lat, latlons[count / 2].Lon);
            // This point is added before the checks below, so it stays in the scene even when
            // false is returned. For keys equal to name or containing ref, the bounding box size
            // divided by the summed per-pixel steps must exceed 90; with 0.0002 and 0.0003, the
            // size must exceed 0.045.
            idx = _scene.AddPoint(pt[0], pt[1]);


            // Not all roads are labelled, restrict labelling to major roads
            if (!(k.Equals("name", StringComparison.InvariantCulture) || k.ContainsCaseInvariant("ref")))
                return true;

            // Only show small size at a certain zoom step
            return latlons.Boundingbox.Size / (_latPerPixel + _lonPerPixel) > 90;
        } 
        #endregion
        #region helper functions

        private double[] ToPixel(double lat, double lon)
        {
            const double halfcircumference = 32768;

            double rlat = lat * (System.Math.PI / 180.0);
            double x = ((lon + 180) / 360.0) * halfcircumference;
            double y = (1 - (System.Math.Log(System.Math.Tan(rlat) + (1 / System.Math.Cos(rlat))) / System.Math.PI)) / 2 * halfcircumference;
            return new[] { x, y };
        }
        #endregion 
 
        /// <summary>
        /// Returns nothing while DontRender is set. Raster tiles come first, followed by the
        /// scene's primitives for the view; when tiles exist, the result is copied to a list inside
        /// the lock.
        /// </summary>
        protected override IEnumerable<Primitive2D> Get(float zoomFactor, View2D view)
        {
            if (DontRender)
                return new List<Primitive2D>();

            lock (_scene)
            {
                IEnumerable<Primitive2D> sceneprimitives = _scene.Get(view, zoomFactor);

                if (_rasterTiles.Count == 0)
                    return sceneprimitives;

                return _rasterTiles.Concat(sceneprimitives).ToList();
            }
        }

        #region selected item
        /// <summary>
        /// What is currently selected
        /// </summary>
        IVectorMapItem _selectedItem;

        public IVectorMapItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The selection is cleared before rebuilding because RecreateScene ends with
                // AddSelected. The new item is then set and added exactly once, after the rebuild,
                // under the same lock as Get.
                _selectedItem = null;

                RecreateScene();

                lock (_scene)
                {
                    _selectedItem = value;
                    AddSelected();
                }
                // Listeners are notified only after the scene holds the new selection.
                base.RaiseLayerChanged();
            }
        }

        public VectorMap SelectedItemVectorMap
        {
            get;
            set; // need for markers
        }

        public Style SelectedItemStyle
        {
            // Resolved with the first map's theme; any exception from the lookup yields null.
            get
            {
                if (_selectedItem == null)
                    return null;

                try
                {
                    return AllQmvs[0]._renderTheme.GetStyleRender(_selectedItem);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only a selected line still in the line cache is drawn again. The cached line's StyleId
        /// is switched to STYLEID_SELECTED for one AddToScene call with the first map, then
        /// restored from the selected item's StyleId. This extra call also adds to the rebuild
        /// counters and style counts.
        /// </summary>
        void AddSelected()
        {
            if (_selectedItem != null && _selectedItem is Line)
            {
                if (_lineCache.ContainsKey(_selectedItem.Id))
                {
                    int styleid = _selectedItem.StyleId;
                    _lineCache[_selectedItem.Id].StyleId = Style.STYLEID_SELECTED;
                    AddToScene(_selectedItem.Id, AllQmvs[0]);
                    _lineCache[_selectedItem.Id].StyleId = styleid;
                }
            }
        }

        #endregion 

        #region required props for layer.cs

        /// <summary>
        /// The enlarged box of the last rebuild, or null before the first.
        /// </summary>
        public override GeoCoordinateBox Envelope
        {
            get
            {
                return _currentBox;
            }
        }
        protected override void ViewChangedCancel()
        {
            // RecreateScene resets this flag when it starts.
            _cancel = true; // In many cases view changes while rendering occurs at same zoom only to fill up missing tiles.
        }
        #endregion

    }
}
