/*
 * Loads map lines and points of interest from a vector map database for the area around the
 * current view, styles them through a render theme, and builds a Scene2D that the renderer reads
 * through Get. ViewChanged decides whether the view has moved or zoomed far enough to need a
 * rebuild; if so, it stores the padded area, the clip area, the zoom, the degrees-per-pixel
 * tolerances and a size factor, then calls RecreateScene. RecreateScene clears the scene and
 * counters, adds every line, then the selected item, then the points of interest, and writes
 * timing and count figures into MapStatus. Rebuilds and reads both lock the scene, and
 * ViewChangedCancel stops a rebuild between items through a shared flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OsmSharp.Collections.Tags;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.UI;
using OsmSharp.UI.Map;
using OsmSharp.UI.Renderer;
using OsmSharp.UI.Renderer.Scene;
using LanraVia;
using LanraVia.Cyterix;
using OsmSharp.UI.Renderer.Primitives;
using LanraVia.Db;
using LanraVia.Geo;
using OsmSharp.Logging;

namespace OsmSharp.UI.Map.Layers
{
    /// <summary>
    /// Layer backed by a VectorMap; all scene content comes from RecreateScene and AddSelected, and
    /// Close disposes the VectorMap.
    /// </summary>
    public class LayerCyterix : Layer
    {
        // define the projection used to project lat/lon coordinates to pixels.
        private IProjection _projection;
        // define the scene.
        private Scene2D _scene;

        // bounding box of scene
        private GeoCoordinateBox _currentBox;
        // convert to smaller lines outside that box
        private GeoCoordinateBox _clipBox;
        // current zoom
        private float _currentZoom;

        /// <summary>
        /// Called at the start of each rebuild with the map name and at its end with the status
        /// text.
        /// </summary>
        ReportProgressDelegate _reportProgress;

        VectorMap _vecMap;


        /// <summary>
        /// _l1 and _p1 count lines and points as read from the database; _l2 and _p2 count those
        /// that reach the scene after clipping and reduction.
        /// </summary>
        int _l1, _l2;
        int _p1, _p2;
        /// <summary>
        /// Incremented for every point of interest passed to AddToScene, including ones then
        /// skipped for lack of a style.
        /// </summary>
        int _pois;
        /// <summary>
        /// Lines dropped because reduction left fewer than 2 points, or because they were tiny
        /// areas at low zoom.
        /// </summary>
        int _tooSmall;

        int _colWhite = SimpleColor.FromKnownColor(KnownColor.White).Value;
        int _colBlack = SimpleColor.FromKnownColor(KnownColor.Black).Value;

        /// <summary>
        /// Set by ViewChangedCancel and checked after each item in RecreateScene; RecreateScene
        /// resets it at its own start, so a cancel that arrives before a rebuild begins has no
        /// effect on it.
        /// </summary>
        bool _cancel;
        /// <summary>
        /// Degrees per screen pixel, scaled by LineFactor and display density; used as the
        /// point-reduction tolerance and as the tiny-area threshold.
        /// </summary>
        double _latPerPixel;
        double _lonPerPixel;
        /// <summary>
        /// Zoom-dependent multiplier for line widths, set in ViewChanged.
        /// </summary>
        float _sizeFactor;



        RenderThemeEx _renderTheme;
        MapItem _map;
        VecmapSettings _vmapsettings;
        float _displayDensity;



        /// <summary>
        /// Per-style counts of lines seen during the current rebuild, keyed by "w " plus the style
        /// tags; StyleCounts reports them.
        /// </summary>
        Dictionary<string, int> _currentStyleCounts;
        Dictionary<string, int> _renderStyleCounts;

        bool _isOverlay;


        public VectorMap Vectormap
        {
            get { return _vecMap; }
        }

        /// <summary>
        /// The projection and scene are created first because RecreateScene and AddToScene rely on
        /// them; the theme is built from all styles in the map, then narrowed to the one named in
        /// the map settings.
        /// </summary>
        public LayerCyterix(VectorMap vecmap, ReportProgressDelegate reportProgress, float displaydensity)
        {
            _projection = new WebMercator();
            _scene = new Scene2D(_projection, 16);

            this._vecMap = vecmap;
            _map = _vecMap.Map;
            _vmapsettings = _map.Vecmapsettings;
            _displayDensity = displaydensity;

            _reportProgress = reportProgress;

            var styles = _vecMap.GetAllStyles();
            _renderTheme = new RenderThemeEx(styles);

            SetRenderThemeByName(_vmapsettings.RenderTheme);                      
        }
    
        public override void Close()
        {
            base.Close();
            _scene.Clear();
            _vecMap.Dispose();
        }

        /// <summary>
        /// Besides switching the theme, this resets the style count dictionaries and sets
        /// MaxElementesPerStyle back to 1000, so a custom limit is lost on every theme change.
        /// </summary>
        public void SetRenderThemeByName(string renderthemenmame)
        {
            var rt = this._vecMap.GetRenderTheme(renderthemenmame, true);
            _renderTheme.SetRenderTheme(rt);      

            _currentStyleCounts = new Dictionary<string, int>();
            _renderStyleCounts = new Dictionary<string, int>();

            MaxElementesPerStyle = 1000;
        }

        public override int? BackColor {
            // Returns null when CheckIfOverlay found a qmograph layer below this one, so that
            // layer stays visible; otherwise the theme colour, or white when the theme has none.
            get {                
                if (_isOverlay)
                    return null;
                if (_renderTheme.BackColor != null)
                    return _renderTheme.BackColor;
                return _colWhite; }
            set {
                _renderTheme.BackColor = value;
            }
        }


        /// <summary>
        /// The next ViewChanged then sees a zoom different from the stored one and rebuilds, unless
        /// the view itself sits at zoom 0.
        /// </summary>
        public void NeedRefresh()
        {
            _currentZoom = 0;           
        }

        public bool DontLoadFromDb { get; set; }
        public bool DontRender { get; set; }

        public int MaxElementesPerStyle { get; set; }

        public string MapStatus { get; private set; }

        public bool RenderUnknown { get; set; }

        /// <summary>
        /// Lists counts from the last rebuild, highest first, as one "count&lt;TAB&gt;key" line
        /// each; for example counts {a:3, b:7} give "7\tb" then "3\ta".
        /// </summary>
        public string StyleCounts
        {
            get
            {
                var counts = new List<Tuple<int, string>>();
                foreach (var kv in _currentStyleCounts)
                {
                    counts.Add(Tuple.Create(kv.Value, kv.Key));
                }

                var cc = counts.OrderByDescending(x => x.Item1).ToList();

                string ss = "";
                foreach (var t in cc)
                {
                    ss += string.Format("{0}\t{1}" + Environment.NewLine, t.Item1.ToString(), t.Item2);
                }
                return ss;
            }
        }

        /// <summary>
        /// Scans the map's layers from index 0 up to this layer; a layer before it whose Tag is an
        /// IMarkEx of type qmograph makes this layer an overlay.
        /// </summary>
        private void CheckIfOverlay(OsmSharp.UI.Map.Map map)
        {
            _isOverlay = false;
            for(int n=0; n<map.LayerCount; n++)
            {
                if (map[n].Equals(this))
                    break;

                IMarkEx me = map[n].Tag as IMarkEx;
                if(me != null && me.Datatype == EnumsConsts.eDatatypes.qmograph)
                {
                    _isOverlay = true;
                    return;
                }
            }
        }

        protected override void ViewChanged(OsmSharp.UI.Map.Map map, float zoomFactor, GeoCoordinate center,
            View2D view, View2D extraView)
        {

            if (DontLoadFromDb)
                return;

            if (!IsVisible)
                return;

            // Converts the map's zoom factor to a zoom level; outside the map's own min and max
            // levels nothing is loaded and the old scene stays.
            float zoomlimited = (float)map.Projection.ToZoomLevel(zoomFactor);

            if (zoomlimited < _map.MinZoomLevel || zoomlimited > _map.MaxZoomLevel)
                return;

            CheckIfOverlay(map);

            _vmapsettings = _map.Vecmapsettings;

            var f = view.OuterBox;

            GeoCoordinateBox box = new GeoCoordinateBox(map.Projection.ToGeoCoordinates(f.Min[0], f.Min[1]), map.Projection.ToGeoCoordinates(f.Max[0], f.Max[1]));

            // No rebuild while the visible box still fits inside the padded box of the last
            // rebuild at the same zoom, so small pans reuse the scene.
            if (_currentBox != null && _currentBox.Contains(box) && zoomlimited == _currentZoom)
                return;

            // The box is padded by 10% so slight moves stay inside it; the clip box is five times
            // larger and bounds where line points are kept.
            _currentBox = box.Scale(1.10);
            _clipBox = _currentBox.Scale(5);
            _currentZoom = zoomlimited;

            var wdt = view.Width * zoomFactor;
            var hgt = view.Height * zoomFactor;

            // Example: a padded box 0.11 degrees tall over hgt 1000, LineFactor 1 and density 2
            // gives 0.11/1000*1*2 = 0.00022 degrees per pixel.
            _latPerPixel = ((_currentBox.MaxLat - _currentBox.MinLat) / hgt) * _vmapsettings.LineFactor * _displayDensity;
            _lonPerPixel = ((_currentBox.MaxLon - _currentBox.MinLon) / wdt) * _vmapsettings.LineFactor * _displayDensity;

            float factor = 1;

            // Zoom bands pick the width multiplier; for example zoom 12.5 falls into "< 13" and
            // gives 0.7, while zoom 18 or more gives 5.0.
            if (_currentZoom < 7)
                _sizeFactor = factor * 0.3F;
            else if (_currentZoom < 10)
                _sizeFactor = factor * 0.4F;
            else if (_currentZoom < 11)
                _sizeFactor = factor * 0.5F;
            else if (_currentZoom < 12)
                _sizeFactor = factor * 0.6F;
            else if (_currentZoom < 13)
                _sizeFactor = factor * 0.7F;
            else if (_currentZoom < 14)
                _sizeFactor = factor * 0.8F;
            else if (_currentZoom < 15)
                _sizeFactor = factor * 0.9F;
            else if (_currentZoom < 16)
                _sizeFactor = factor * 1.2F;
            else if (_currentZoom < 17)
                _sizeFactor = factor * 1.6F;
            else if (_currentZoom < 18)
                _sizeFactor = factor * 2.6F;
            else
                _sizeFactor = factor * 5.0F;


            RecreateScene();
        }



        private void RecreateScene()
        {
            // The lock keeps Get from reading a half-built scene; the whole rebuild runs inside
            // it.
            lock (_scene)
            {
                long t0 = DateTime.Now.Ticks;
                long t1 = 0;
                long t2 = 0;

                // create new scene:
                _reportProgress(_map.Name, eReportStatus.Active, 0);
                _l1 = 0;
                _l2 = 0;
                _p1 = 0;
                _p2 = 0;
                _pois = 0;
                _tooSmall = 0;

                _currentStyleCounts.Clear();

                _scene.Clear();

                _cancel = false;
                if (!_cancel)
                {
                    IEnumerable<Line> lines = null;
                    // Lines are queried with the zoom shifted by ZoomOffset, the same shifted zoom
                    // the style ranges are tested against later.
                    lines = _vecMap.GetLinesInArea(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, _currentZoom + _vmapsettings.ZoomOffset, false);
                    t1 = DateTime.Now.Ticks;
                    if (lines != null)
                    {
                        // ToList forces the query to run, so t1-t0 is reported as "querydb" and
                        // t2-t1 as "readdb" in MapStatus.
                        var linelist = lines.ToList();
                        t2 = DateTime.Now.Ticks;

                        foreach (var line in linelist)
                        {
                            AddToScene(line, true);
                            if (_cancel)
                                break;
                        }

                        // The selected line is added after all other lines, under the same lock.
                        AddSelected();
                    }

                    _renderStyleCounts = new Dictionary<string, int>(_currentStyleCounts);
                }

                if (!_cancel)
                {
                    // A PoiGroupsVisible of -1 turns points of interest off entirely.
                    if (_vmapsettings.PoiGroupsVisible != -1)
                    {
                        var filter = Pois.GetStylePoiFilter((LanraVia.Cyterix.PoiGroup)_vmapsettings.PoiGroupsVisible, _vecMap, new LanraVia.Pois.CyterixPoiSource(_map, _vecMap.Connection.DatabasePath));
                        float lod = _currentZoom + _vmapsettings.ZoomOffset;
                        int nb = _vecMap.GetPoisInAreaCount(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, lod, filter);

                        // Counted before being fetched: if the count reaches MaxElementesPerStyle
                        // (1000 by default) no points of interest are shown at all, rather than a
                        // partial set.
                        if (nb > 0 && nb < MaxElementesPerStyle)
                        {
                            var pois = _vecMap.GetPoisInArea(_currentBox.MaxLat, _currentBox.MinLat, _currentBox.MaxLon, _currentBox.MinLon, lod, filter);

                            foreach (LanraVia.Cyterix.Poi poi in pois)
                            {
                                AddToScene(poi);
                                if (_cancel)
                                    break;
                            }
                        }
                    }
                }

                long t3 = DateTime.Now.Ticks;

                // Times are differences of DateTime ticks; lines and points from the database come
                // from _l1/_p1, rendered ones from _l2/_p2.
                MapStatus = string.Format("querydb {0}, readdb {1}, render {2}, total {3}" + Environment.NewLine
                    + "lines/points from db  {4}, {5} " + Environment.NewLine
                    + "lines/points/pois rendered {6}, {7}, {8}, too small {9} ",
                    Milliseconds(t1 - t0), Milliseconds(t2 - t1), Milliseconds(t3 - t2), Milliseconds(t3 - t0), _l1, _p1, _l2, _p2, _pois, _tooSmall);

                OsmSharp.Logging.Log.TraceEvent("LayerVecQmz.RecreateScene", TraceEventType.Warning, MapStatus);

            }
            // Reported after the lock is released.
            _reportProgress(MapStatus, eReportStatus.Progress100, 0);
        }

        /// <summary>
        /// Ticks are 100-nanosecond units, so 25,000,000 ticks give "2500 ms".
        /// </summary>
        private string Milliseconds(long ticks)
        {
            var ts = new TimeSpan(ticks);

            return ts.TotalMilliseconds.ToString("0 ms");
        }

        /// <summary>
        /// The point is placed in the scene before the zoom test, so a point whose styles all fall
        /// outside the zoom still gets a scene point with no icon or text.
        /// </summary>
        private void AddToScene(LanraVia.Cyterix.Poi poi)
        {
            _pois++;

            LanraVia.Cyterix.Style style = _renderTheme.GetStyleRender(poi);
            if (!style.HasNodeStyles)
                return;
            if (style.Unknown && !RenderUnknown)
                return;

            var p = _projection.ToPixel(poi.Lat, poi.Lon);

            var idx = _scene.AddPoint(p[0], p[1]);

            foreach (var sg in style.Styles)
            {
                // A style only draws when the shifted zoom lies within its MinZoom..MaxZoom range.
                if (HelperX.IsBetween(_currentZoom + _vmapsettings.ZoomOffset, sg.MinZoom, sg.MaxZoom))
                {
                    if (sg.IsPoi)
                    {
                        ushort iidx = _scene.AddImage(sg.Image);
                        _scene.AddIcon(idx, (uint)sg.Draworder, float.MinValue, float.MaxValue, iidx, _vmapsettings.IconFactor);
                    }
                    else if (sg.IsLabel)
                    {
                        string lab = GetLabel(poi.Label, sg.K);
                        if (!string.IsNullOrEmpty(lab))
                        {
                            _scene.AddText(idx, (uint)sg.Draworder, float.MinValue, float.MaxValue, sg.Size * _vmapsettings.FontFactor, lab,
                                sg.Color, sg.Color2, sg.Size2, "Arial", sg.Bold, sg.Dy, sg.Image);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A label holding "key=value" lines is reduced to the values whose line starts with k,
        /// joined by " / " with repeats dropped. Example: "name=Main St\nname:en=Main St\nref=B1"
        /// with k "name" gives "Main St", since "name:en" also starts with "name" but repeats the
        /// value. No match gives "".
        /// </summary>
        private string GetLabel(string line_label, string k)
        {
            // Labels without '=' or calls without a key return the label unchanged.
            if (string.IsNullOrEmpty(line_label))
                return null;
            if (!line_label.Contains("="))
                return line_label;

            if (string.IsNullOrEmpty(k))
                return line_label;

            string[] llabels = line_label.Split(new char[] {'\n'});

            string rslt = "";
            foreach (var lb in llabels)
            {
                if (lb.StartsWith(k))
                {
                    // Takes everything after the first '=', so "ref=A=1" yields "A=1".
                    int p = lb.IndexOf("=") + 1;
                    string ss = lb.Substring(p);

                    // Contains is a substring test, so a value already inside an earlier value is
                    // also skipped.
                    if (rslt.Contains(ss))
                        continue;
                    if (!string.IsNullOrEmpty(rslt))
                        rslt += " / ";
                    rslt += ss;
                }
            }

            return rslt;
        }

        /// <summary>
        /// Filters by style and zoom, simplifies the points in place, projects them to pixels and
        /// adds line, area, text and icon primitives for each style active at the current zoom.
        /// </summary>
        private void AddToScene(LanraVia.Cyterix.Line line, bool reduce_points)
        {
            var style = _renderTheme.GetStyleRender(line);
            if (!style.HasWayStyles)
                return;

            if (style.Unknown && !this.RenderUnknown)
                return;

            // Counted before the zoom test, so StyleCounts includes lines later dropped as out of
            // zoom or too small.
            if (!_currentStyleCounts.ContainsKey("w " + style.Tags.Tags))
                _currentStyleCounts.Add("w " + style.Tags.Tags, 0);
            _currentStyleCounts["w " + style.Tags.Tags]++;

            bool anywithStyle = false;
            bool anywithStyleArea = false;
            // anywithStyle looks only at styles active at this zoom, while anywithStyleArea is set
            // by any filled-area style regardless of zoom.
            foreach (var sg in style.Styles)
            {
                if (!anywithStyle && HelperX.IsBetween(_currentZoom + _vmapsettings.ZoomOffset, sg.MinZoom, sg.MaxZoom))
                    anywithStyle = true;
                if (sg.IsFilledArea)
                    anywithStyleArea = true;
            }
            if (!anywithStyle)
                return;

            int lb = line.LatLons.Count;
            _l1++;
            _p1 += lb;

            // Clip and Reduce change line.LatLons itself; areas are not clipped so their outline
            // stays whole.
            if (reduce_points)
            {
                if(!anywithStyleArea)
                    line.LatLons.Clip(_clipBox.MaxLat, _clipBox.MinLat, _clipBox.MaxLon, _clipBox.MinLon);
                line.LatLons.Reduce(_latPerPixel, _lonPerPixel, out _);
            }

            var lc = line.LatLons.Count;

            if (lc < 2)
            {
                _tooSmall++;
                return;
            }


            // Polygon must end and start with same point
            if (anywithStyleArea)
                line.LatLons.CloseIfOpen();

            // Very small areas
            if (lc <= 100 && _currentZoom < 9 && line.LatLons.Boundingbox.Size < _latPerPixel + _lonPerPixel)
            {
                _tooSmall++;
                return;
            }


            _l2++;
            _p2 += lc;

            double[] pixelX = new double[lc];
            double[] pixelY = new double[lc];
            for (int ln = 0;ln < lc; ln++)
            {
                var pixel = _projection.ToPixel(line.LatLons[ln].Lat, line.LatLons[ln].Lon);
                pixelX[ln] = pixel[0];
                pixelY[ln] = pixel[1];
            }

            // add points to scene.
            var idx = _scene.AddPointsQvm(pixelX, pixelY);
            // Primitives are only added when the scene returned an id for the points.
            if (idx != null)
            {
                foreach(var sg in style.Styles)
                {
                    if (HelperX.IsBetween(_currentZoom + _vmapsettings.ZoomOffset,sg.MinZoom, sg.MaxZoom))
                    {
                        if (sg.IsLine)
                        {
                            // Linie
                            _scene.AddStyleLine(idx.Value, (uint)sg.Draworder + 1, float.MinValue, float.MaxValue, sg.Color,
                                sg.Size * _vmapsettings.LineFactor * _sizeFactor + 1 , OsmSharp.UI.Renderer.Primitives.LineJoin.Bevel, sg.Dashes, sg.Image, null);
                        }
                        else if (sg.IsFilledArea)
                        {
                            // area
                            _scene.AddStylePolygon(idx.Value, (uint)sg.Draworder, float.MinValue, float.MaxValue, 
                                HelperX.ApplyAlpha2Color(sg.Color,_vmapsettings.AreaTransparency), sg.Size, true, sg.Image, null); 
                        }
                        else if (sg.IsPolylineText)
                        {
                            // labels along point vertex
                            var label = GetLabel(line.Label, sg.K);
                            if (!string.IsNullOrEmpty(label))
                            {
                                _scene.AddStyleLineText(idx.Value, (uint)sg.Draworder, float.MinValue, float.MaxValue, sg.Color, 
                                    sg.Size * _vmapsettings.FontFactor, label, "Arial", sg.Color2, sg.Size2);
                            }
                        }
                        else if (sg.IsLabel)
                        {
                            var label = GetLabel(line.Label, sg.K);
                            uint labeIdx;
                            // DoDrawLabel decides where the text goes and whether a name or ref
                            // label is long enough to show.
                            if (DoDrawLabel(line.LatLons, label, sg.K, pixelX.Length, anywithStyleArea, out labeIdx))
                            {
                                _scene.AddText(labeIdx, (uint)sg.Draworder, float.MinValue, float.MaxValue, sg.Size * _vmapsettings.FontFactor, label,
                                    sg.Color, sg.Color2, sg.Size2, "Arial", sg.Bold, sg.Dy, sg.Image);
                            }
                        }

                        uint poiIdx;
                        // Tested apart from the else-if chain, so one style can add both its text
                        // and an icon; "dummy" only gets past the empty-label check.
                        if (sg.IsPoi && DoDrawLabel(line.LatLons, "dummy", "", pixelX.Length, anywithStyleArea, out poiIdx))
                        {
                            ushort iidx = _scene.AddImage(sg.Image);
                            _scene.AddIcon(poiIdx, (uint)sg.Draworder, float.MinValue, float.MaxValue, iidx, _vmapsettings.IconFactor);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adds an anchor point and returns its index in idx: the centre of an area, or the middle
        /// point of a line (index 3 for 7 points). The point is added even when false is returned.
        /// </summary>
        private bool DoDrawLabel(ListLatLon latlons, string label, string k, int count, bool isarea, out uint idx)
        {
            idx = 0;
            if (string.IsNullOrEmpty(label) || count < 2)
                return false;

            if (isarea)
            {
                var l0 = latlons.Center;
                var p = this._projection.ToPixel(l0.Lat, l0.Lon);
                idx = _scene.AddPoint(p[0], p[1]);
                return true;
            }

            // polyline
            var p1 = _projection.ToPixel(latlons[count / 2].Lat, latlons[count / 2].Lon);
            idx = _scene.AddPoint(p1[0], p1[1]);

            // Labels keyed exactly "name" or containing "ref" only show when the line's bounding
            // box spans over 90 pixel units; other keys always show.
            return (!k.Equals("name" , StringComparison.InvariantCulture) 
                && !k.ContainsCaseInvariant("ref"))
                || latlons.Boundingbox.Size / (_latPerPixel + _lonPerPixel) > 90;
        }

        /// <summary>
        /// Spherical Mercator on a 32768-unit square: longitude 0 gives x = 180/360*32768 = 16384,
        /// and latitude 0 gives y = 16384.
        /// </summary>
        private double[] ToPixel(double lat, double lon)
        {
            double mapSize = 32768;
            double latRad = lat * System.Math.PI / 180.0;
            double xx = (lon + 180.0) / 360.0 * mapSize;
            double yy = (1.0 - System.Math.Log(System.Math.Tan(latRad) + (1 / System.Math.Cos(latRad))) / System.Math.PI)
                / 2.0 * mapSize;

            return new double[] { xx, yy };
        }
        


        protected override IEnumerable<Primitive2D> Get(float zoomFactor, OsmSharp.UI.Renderer.View2D view)
        {
            // With DontRender set the layer shows nothing but keeps its scene.
            if (DontRender)
                return new List<Primitive2D>();

            lock (_scene)
            {
                // Locked so a rebuild on another thread is never read halfway.
                return _scene.Get(view, zoomFactor);
            }
        }

        IVectorMapItem _selectedItem;
        /// <summary>
        /// Setting this rebuilds the whole scene on the calling thread before raising LayerChanged.
        /// </summary>
        public IVectorMapItem SelectedIten
        {
            get { return _selectedItem; }
            set
            {
                // Cleared first so the rebuild leaves out the old selection; the new one is then
                // drawn on top, under the same lock as Get.
                _selectedItem = null;
                RecreateScene();
                lock (_scene)
                {
                    _selectedItem = value;
                    AddSelected();
                }
                RaiseLayerChanged();
            }
        }

        public LanraVia.Cyterix.Style SelectedItemStyle
        {
            get
            {
                if (_selectedItem == null)
                    return null;
                // Null when nothing is selected; otherwise the theme's style for the item.
                return _renderTheme.GetStyleRender(_selectedItem);
            }
        }

        private void AddSelected()
        {
            if(_selectedItem != null)
            {
                // Only lines get a highlight; other selected item types add nothing.
                Line l = _selectedItem as Line;
                if(l != null)
                {
                    var tmp = _selectedItem.StyleId;
                    // STYLEID_SELECTED is set for the duration of the call, then restored, so only
                    // the highlight uses it. The line is not reduced, so it keeps full detail.
                    _selectedItem.StyleId = LanraVia.Cyterix.Style.STYLEID_SELECTED;
                    AddToScene(l, false);
                    _selectedItem.StyleId = tmp;
                }
            }
        }

        public override GeoCoordinateBox Envelope 
        { 
            get 
            {
                // The padded box from the last rebuild; null until ViewChanged has built one.
                return _currentBox;
            } 
        }

        protected override void ViewChangedCancel()
        {
            _cancel = true;
        }
    }
}
