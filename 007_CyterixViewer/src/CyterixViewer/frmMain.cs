/*
 * Lets a user open map files, view them in an OsmSharp MapControl and, when a .qmr file is loaded,
 * draw routes between clicked points. A chosen map path goes from btnFile2_Click through LoadMaps
 * to AddMap, which picks a layer from the path: http addresses and .qmz files become tile layers,
 * .pbf files are styled into a Scene2D, and each .cyterix file is merged into the one shared
 * _layerMultiCyterix. Routing state lives in _naviOsmSharp, _rwps and _routeLayer; clicks in route
 * mode add waypoints, and results come back through OnNaviStatus. The test controls change
 * settings on every map in _layerMultiCyterix.AllQmvs, then call NeedRefresh and
 * NotifyMapViewChanged so the map is redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.Osm.PBF.Streams;
using OsmSharp.Osm.Streams.Filters;
using OsmSharp.Routing;
using OsmSharp.UI;
using OsmSharp.UI.Map.Layers;
using OsmSharp.UI.Map.Styles.MapCSS;
using OsmSharp.UI.Map.Styles.Streams;
using OsmSharp.UI.Renderer.Scene;
using OsmSharp.WinForms.UI;
using LanraVia;
using LanraVia.Db;
using SQLite;
using LanraVia.Geo;
using static LanraVia.HelperWeb;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using OsmSharp.UI.Map.Styles;

namespace CyterixViewer
{
    /// <summary>
    /// This is the main window. All .cyterix maps share one LayerMultiCyterix, and other formats get their
    /// own layer. Routing is optional and needs a .qmr file.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// Built in CreateMap rather than in InitializeComponent, so every handler that touches it
        /// relies on the constructor having called CreateMap.
        /// </summary>
        private MapControl mapControl1;

        /// <summary>
        /// Starting folder for both file dialogs; empty until a map file is picked, then set to
        /// that file's folder.
        /// </summary>
        private String _filesRoot = "";
        /// <summary>
        /// InitializeComponent must run before CreateMap, because CreateMap adds the map control to
        /// panelMap and positions lblCenter.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            txtInputFile1.Text = "";
            txtInputFile2.Text = "";

            CreateMap();
            // eventhandler for links in messagebox
            richTextBox1.LinkClicked += richTextBox1_LinkClicked;

            // The combo lists the PoiGroup enum names so that cmbPois_SelectedIndexChanged can
            // parse the chosen text back with Enum.TryParse.
            cmbPois.Items.AddRange(Enum.GetNames(typeof(PoiGroup)));
            cmbPois.SelectedIndexChanged += cmbPois_SelectedIndexChanged;
            cmbRoutingProfile.SelectedIndexChanged += CmbRoutingProfile_SelectedIndexChanged;
        }

        /// <summary>
        /// Loads a routing file picked by the user; unlike the map dialog it leaves _filesRoot
        /// unchanged.
        /// </summary>
        private void btnFile1_Click(object sender, EventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog
            {
                InitialDirectory = _filesRoot,
                Filter = "QV-Routing (*.qmr)|*.qmr",
                FilterIndex = 1,
                RestoreDirectory = true
            };
            if (op.ShowDialog() == DialogResult.OK)
            {
                txtInputFile1.Text = op.FileName;
                LoadRouting(txtInputFile1.Text);
            }
        }

        void CmbRoutingProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            CalcRoute();
        }

        /// <summary>
        /// A route needs at least two waypoints, so the first click in route mode only stores a
        /// point and the second starts a calculation. The result arrives through OnNaviStatus, set
        /// as StatusAction in LoadRouting.
        /// </summary>
        private void CalcRoute()
        {
            if (_rwps != null && _rwps.Count > 1)
            {
                _naviOsmSharp.CalcRoute(_rwps, (LanraVia.Navi.Profiles.Profile)cmbRoutingProfile.SelectedItem);
            }
        }

        /// <summary>
        /// Replaces any earlier router, refills the profile combo from the new router and starts
        /// with an empty waypoint list.
        /// </summary>
        private void LoadRouting(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            _naviOsmSharp = new LanraVia.Navi.NaviOsmSharp(fs);
            
            cmbRoutingProfile.Items.Clear();
            foreach (var p in _naviOsmSharp.GetSupportedProfiles())
            {
                cmbRoutingProfile.Items.Add(p);
            }
            // Setting the index raises CmbRoutingProfile_SelectedIndexChanged and so CalcRoute; on
            // the first load _rwps is still null at this point, so nothing is calculated.
            cmbRoutingProfile.SelectedIndex = 0;
            _naviOsmSharp.StatusAction = OnNaviStatus;
            _rwps = new List<RouteWaypoint>();
        }

        /// <summary>
        /// Null until a .qmr file is loaded; mapControl1_MapMouseClick checks it before adding
        /// waypoints.
        /// </summary>
        LanraVia.Navi.INavi _naviOsmSharp;
        /// <summary>
        /// Clicked route points in click order; replaced by an empty list when routing is loaded or
        /// route mode is toggled.
        /// </summary>
        List<RouteWaypoint> _rwps;
        /// <summary>
        /// Created on the first successful route and then kept on the map; later routes clear and
        /// refill it.
        /// </summary>
        LayerPrimitives _routeLayer;
        /// <summary>
        /// Called by the router with each status change. While it is busy the old route is cleared;
        /// on success the new route is drawn and the turn directions are appended to the text box,
        /// below the summary just written by ReportProgress.
        /// </summary>
        void OnNaviStatus(LanraVia.Navi.NaviStatus result)
        {
            ReportProgress(result.ResultSummary, eReportStatus.Normal); // Report some status

            if (result.IsBusy)
            {
                if (_routeLayer != null)
                {
                    _routeLayer.Clear();
                }
                return;
            }
            if (result.ResultOk)
            {
                // ResultingRoute is read through a cast to NaviOsmSharp, which is the type
                // LoadRouting creates.
                var route = (_naviOsmSharp as LanraVia.Navi.NaviOsmSharp).ResultingRoute;
                if (route != null)
                {
                    if (_routeLayer == null)
                    {
                        _routeLayer = new LayerPrimitives(new WebMercator());
                        mapControl1.Map.AddLayer(_routeLayer);
                    }
                    // Draws the route in a half-transparent light blue (alpha 128 of 255) at width
                    // 10.
                    _routeLayer.AddFeatures(route.ToFeatureCollection(), SimpleColor.FromArgb(128, 112, 200, 255).Value, 10, false);
                    string dirs = ""; //Routing
                    foreach (var drp in _naviOsmSharp.ResultDirectons)
                    {
                        HelperX.AddToString(ref dirs, Environment.NewLine, drp.ToString());
                    }
                    richTextBox1.Text += Environment.NewLine + dirs;
                }
            }
        }
        #region Load Maps

        /// <summary>
        /// Runs on both checking and unchecking, so each toggle drops the collected waypoints and
        /// starts a new route.
        /// </summary>
        private void chkRoute_CheckedChanged(object sender, EventArgs e)
        {
            _rwps = new List<RouteWaypoint>(); // empty
            if (_routeLayer != null)
            {
                _routeLayer.Clear();
                mapControl1.NotifyMapViewChanged();
                richTextBox1.Text = "route mode off";
            }
        }
        /// <summary>
        /// Loads a map and, for a .cyterix file, also loads a routing file of the same name if one
        /// exists beside it.
        /// </summary>
        private void btnFile2_Click(object sender, EventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog
            {
                InitialDirectory = _filesRoot,
                Filter = "QV-Vector Map (*.cyterix)|*.cyterix|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };
            if (op.ShowDialog() == DialogResult.OK)
            {
                txtInputFile2.Text = op.FileName;
                // Remembered so the next dialog of either kind opens in this folder.
                _filesRoot = Path.GetDirectoryName(op.FileName);
                LoadMaps();
                if (txtInputFile2.Text.ToLower().EndsWith(".cyterix"))
                {
                    // The whole path is lowercased, and every ".cyterix" in it is replaced. For
                    // example, C:\Maps\Alps.cyterix becomes c:\maps\alps.qmr.
                    string mayRoutefile = txtInputFile2.Text.ToLower().Replace(".cyterix", ".qmr");
                    if (File.Exists(mayRoutefile))
                    {
                        txtInputFile1.Text = mayRoutefile;
                        LoadRouting(mayRoutefile);
                    }
                }
            }
        }

        private void LoadMaps()
        {
            // AddMap returns a layer only for the first .cyterix file and for other map types. Later
            // .cyterix files are merged into _layerMultiCyterix and return null, so they only need a
            // refresh.
            Layer layer = AddMap(txtInputFile2.Text);
            if (layer != null)
            {
                mapControl1.Map.AddLayer(layer);
            }
            else if (_layerMultiCyterix != null)
            {
                _layerMultiCyterix.NeedRefresh();
            }
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
        }
        #endregion

        /// <summary>
        /// Builds the map control once; the null check makes a second call do nothing.
        /// </summary>
        void CreateMap()
        {
            if (mapControl1 == null)
            {
                mapControl1 = new MapControl
                {
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    Map = new OsmSharp.UI.Map.Map(),
                    MapAllowPan = true,
                    MapAllowTilt = false,
                    MapAllowZoom = true,
                    MapBoundingBox = null,
                    MapCenter = new GeoCoordinate(0, 0),
                    MapMaxZoomLevel = 0,
                    MapMinZoomLevel = 19,
                    MapTilt = null,
                    MapZoom = 12F,
                    Name = "mapControl1",
                    Size = new System.Drawing.Size(336, 224),
                    TabIndex = 5
                };
                // Added after lblCenter, lblZoom and the zoom buttons, so in WinForms z-order it
                // lies behind them and they stay visible over the map.
                panelMap.Controls.Add(mapControl1);

                mapControl1.MapMouseClick += mapControl1_MapMouseClick;
                mapControl1.MapMouseMove += mapControl1_MapMouseMove;
                mapControl1.MapMove += mapControl1_MapMove;
                mapControl1.Resize += MapControl1_Resize;
                // Called once by hand so lblCenter is centred before the first resize event.
                MapControl1_Resize(null, null); // init
                Native.Initialize();
            }
        }

        /// <summary>
        /// Keeps the small red lblCenter box at the map's centre. With a 689-pixel map and a
        /// 7-pixel label, Left is 689/2 - 7/2 = 344 - 3 = 341 in integer division.
        /// </summary>
        private void MapControl1_Resize(object sender, EventArgs e)
        {
            lblCenter.Left = mapControl1.Width / 2 - lblCenter.Width / 2;
            lblCenter.Top = mapControl1.Height / 2 - lblCenter.Height / 2;
        }

        /// <summary>
        /// Chooses a layer type from the path and returns it, or null for an empty path, for
        /// unsupported files and for every .cyterix file after the first. The checks run in order,
        /// so an http address is treated as a web tile source whatever its ending.
        /// </summary>
        Layer AddMap(String file)
        {
            if (string.IsNullOrEmpty(file))
                return null;
            ReportProgress("Loading....", eReportStatus.Busy);
            Layer layer = null;
            MapItem mi = new MapItem
            {
                Url = file,
                Name = Path.GetFileNameWithoutExtension(file)
            };
            if (file.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
            {
                // The network check passed to the tile layer always reports true.
                var nok = new NetworkOk(() => { return true; });
                layer = new LayerTileQweb(mi, null, nok, ReportProgress);
            }
            else if (mi.Url.Contains(".pbf"))
            {
                // The MapCSS style is read from default.mapcss in the same folder as the .pbf
                // file, so that file must exist there.
                var mapCssInterpreter = new MapCSSInterpreter(
                    new FileStream(Path.Combine(Path.GetDirectoryName(mi.Url), "default.mapcss"), FileMode.Open, FileAccess.Read), // The symbols
                        new MapCSSDictionaryImageSource()); // Dictionary holding symbols
                Stream stream = new FileStream(mi.Url, FileMode.Open, FileAccess.Read);
                // The scene is built in Web Mercator and given the zoom levels 16, 14, 12 and 10.
                var scene = new Scene2D(new WebMercator(), new List<float>(new float[] { 16, 14, 12, 10 }));
                var sceneTarget = new StyleOsmStreamSceneTarget(
                    mapCssInterpreter, // The stylerules
                    scene,
                    new WebMercator());
                var source = new PBFOsmStreamSource(stream);

                // The source feeds the progress filter, which feeds the style target, so Pull
                // reads the whole PBF file into the scene before the layer is made.
                var progress = new OsmStreamFilterProgress();
                progress.RegisterSource(source);
                sceneTarget.RegisterSource(progress);

                sceneTarget.Pull();
                layer = new LayerScene(scene);
            }
            else if (mi.Url.EndsWith(".cyterix"))
            {
                VectorMap vecMap = new VectorMap(new SQLiteConnectionEx(mi.Url));
                vecMap.OpenForRead(null);

                // All .cyterix files share one LayerMultiCyterix. For the second and later files, layer
                // stays null when passed to AddCyterix.
                if (_layerMultiCyterix == null)
                {
                    _layerMultiCyterix = new LayerMultiCyterix(ReportProgress, 1f);
                    layer = _layerMultiCyterix;
                }
                _layerMultiCyterix.AddCyterix(vecMap, layer);
                // The handler is detached while the theme list is rebound, so setting DataSource
                // and SelectedIndex does not call ReloadTheme during loading; it is attached again
                // afterwards.
                cmbThemes.SelectedIndexChanged -= CmbThemes_SelectedIndexChanged;
                cmbThemes.DataSource = null;
                cmbThemes.DataSource = _layerMultiCyterix.GetAllRenderThemeNamesDistinct();
                cmbThemes.SelectedIndex = 0;
                cmbThemes.SelectedIndexChanged += CmbThemes_SelectedIndexChanged;
                // A centre latitude of 0 is taken to mean the map has not been positioned yet, so
                // only then does the view jump to the centre of the loaded map at zoom 4.
                if (mapControl1.MapCenter.Latitude == 0)
                {
                    var area1 = vecMap.Map.Area(); // big area
                    Coordinate c = area1.Center;
                    mapControl1.MapCenter = new GeoCoordinate(c.Latitude, c.Longitude);
                    mapControl1.MapZoom = 4;
                }
                // These controls use _layerMultiCyterix without a null check, so they stay
                // disabled until the first .cyterix file has set it.
                btnEditXml.Enabled = true;
                btnStyle.Enabled = true;
                groupBoxTest.Enabled = true;
            }
            else if (mi.Url.EndsWith(".qmz", StringComparison.CurrentCultureIgnoreCase))
            {
                var qmz = new QmzManager(new FileStream(mi.Url, FileMode.Open, FileAccess.Read), mi, null, ReportProgress);
                layer = new LayerTileQmz(mi, qmz);
            }
            else
            {
                ReportProgress("map not supported: " + mi.Url, eReportStatus.Ready);
            }
            mapControl1.Invalidate();
            ReportProgress("Loaded!", eReportStatus.Ready);
            return layer;
        }

        void CmbThemes_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReloadTheme();
        }

        /// <summary>
        /// Applies the theme named in cmbThemes to all loaded .cyterix maps and redraws. It is
        /// called on theme changes and after ReloadXml imports an edited file.
        /// </summary>
        private void ReloadTheme()
        {
            string theme = cmbThemes.SelectedItem.ToString();
            ReportProgress("Loading rendertheme " + theme, eReportStatus.Busy);
            _layerMultiCyterix.SetRenderThemeByName(theme, string.Empty);
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
            ReportProgress("Rendertheme \"" + theme + "\" loaded " + DateTime.Now, eReportStatus.Ready);
        }

        LayerMultiCyterix _layerMultiCyterix;

        #region GUI

        private void mapControl1_MapMove(OsmSharp.UI.IMapView mapView, float newZoom, OsmSharp.Units.Angle.Degree newTilt, GeoCoordinate newCenter)
        {
            CurrentMapZoomCenter();
        }

        private void mapControl1_MapMouseMove(MapControlEventArgs e)
        {
            CurrentMapZoomCenter();
        }

        /// <summary>
        /// In route mode with routing loaded, a click adds a waypoint named rwp_0, rwp_1 and so on.
        /// Otherwise it searches each loaded .cyterix map in turn for the nearest POI, then the
        /// nearest line, selects the first hit and stops. A map without a hit writes MapStatus
        /// before the next map is searched.
        /// </summary>
        async void mapControl1_MapMouseClick(MapControlEventArgs e)
        {
            if (chkRoute.Checked && _naviOsmSharp != null)
            {
                _rwps.Add(new RouteWaypoint { Name = "rwp_" + _rwps.Count, Lat = e.Position.Latitude, Lon = e.Position.Longitude });
                CalcRoute();
            }
            else if (_layerMultiCyterix != null)
            {
                var lArea = CurrentVisibleMapDetail;
                // Search tolerance is ten pixels in degrees: a view 0.5 degrees wide over 500
                // pixels gives 0.5 / 500 * 10 = 0.01.
                double res = lArea.WidthInDegree / mapControl1.Width * 10;
                foreach (var cyterix in _layerMultiCyterix.AllQmvs)
                {
                    // The search zoom is the current map zoom plus the zoom offset from the test
                    // panel.
                    IVectorMapItem item = await cyterix._vecMap.GetClosestPoiAsync(e.Position.Latitude, e.Position.Longitude, mapControl1.MapZoom + (int)nudZoomOffset.Value, res);
                    if (item != null)
                    {
                        _layerMultiCyterix.SelectedItem = item;
                        _layerMultiCyterix.SelectedItemVectorMap = cyterix._vecMap;
                        ReportProgress(SelectedElementInfo);
                        return;
                    }

                    item = await cyterix._vecMap.GetClosestLineAsync(e.Position.Latitude, e.Position.Longitude, mapControl1.MapZoom + (int)nudZoomOffset.Value, res);
                    if (item != null)
                    {
                        _layerMultiCyterix.SelectedItem = item;
                        _layerMultiCyterix.SelectedItemVectorMap = cyterix._vecMap;
                        ReportProgress(SelectedElementInfo);
                        return;
                    }
                    ReportProgress(_layerMultiCyterix.MapStatus);
                }
            }
        }

        /// <summary>
        /// Used as the progress callback for layers and loaders as well as for the form's own
        /// messages. It ignores status and percent and replaces the whole text box, so each message
        /// overwrites the one before.
        /// </summary>
        private bool ReportProgress(string message, eReportStatus status = eReportStatus.Normal, int percent = 0)
        {
            richTextBox1.Text = message;
            return true;
        }

        /// <summary>
        /// Text for the selected item: its URL from its map, the label if there is one, the style
        /// id, the style tags and a note when the style is unknown. It is empty when nothing is
        /// selected.
        /// </summary>
        String SelectedElementInfo
        {
            get
            {
                string msg = "";
                if (_layerMultiCyterix != null && _layerMultiCyterix.SelectedItem != null)
                {
                    Style style = _layerMultiCyterix.SelectedItemStyle;
                    msg = _layerMultiCyterix.SelectedItemVectorMap.GetUrlItem(_layerMultiCyterix.SelectedItem)
                              + (string.IsNullOrEmpty(_layerMultiCyterix.SelectedItem.Label)
                                  ? ""
                                  : " Label=" + _layerMultiCyterix.SelectedItem.Label)
                              + " Styleid=" + _layerMultiCyterix.SelectedItem.StyleId
                              + " " + style.Tags.Tags
                              + (style.Unknown ? " (style unknown)" : "");
                }
                return msg;
            }
        }

        void CurrentMapZoomCenter()
        {
            if (mapControl1 == null)
            {
                lblZoom.Text = "";
                return;
            }

            // Shows zoom with two decimals and the centre with five, for example "Zoom 12.00
            // Center Lat 47.12345  Center Lon 11.54321".
            lblZoom.Text = $"Zoom {mapControl1.MapZoom:0.00}  Center Lat {mapControl1.MapCenter.Latitude:0.00000}  Center Lon {mapControl1.MapCenter.Longitude:0.00000}";
        }

        void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Process.Start opens the link text with the program the system has registered for it.
            System.Diagnostics.Process.Start(e.LinkText);
            mapControl1.Focus();
        }

        /// <summary>
        /// Current size of a pixel in meter.
        /// </summary>
        public double ResolutionMeterPixel
        {
            get
            {
                // The check on CurrentWidth keeps the division from running on a zero width; 2000
                // m shown across 500 pixels gives 4 m per pixel.
                if (mapControl1.CurrentWidth != 0)
                {
                    return CurrentVisibleMapDetail.WidthInMeter / mapControl1.CurrentWidth;
                }
                return 0;
            }
        }

        /// <summary>
        /// Converts the projected corners of the current view back to degrees through the map's
        /// projection. Before the control has a height or a view it returns a new LocationArea
        /// instead.
        /// </summary>
        public LocationArea CurrentVisibleMapDetail
        {
            get
            {
                if (mapControl1.CurrentHeight == 0 || mapControl1.CurrentView == null)
                {
                    return new LocationArea();
                }
                else
                {
                    var view = mapControl1.CurrentView;
                    OsmSharp.Math.Primitives.PointF2D upperLeft = view.LeftTop;
                    OsmSharp.Math.Primitives.PointF2D bottomRight = view.RightBottom;

                    return new LocationArea
                    {
                        West = mapControl1.Map.Projection.XToLongitude(upperLeft[0]),
                        South = mapControl1.Map.Projection.YToLatitude(upperLeft[1]),
                        East = mapControl1.Map.Projection.XToLongitude(bottomRight[0]),
                        North = mapControl1.Map.Projection.YToLatitude(bottomRight[1])
                    };
                }
            }
        }

        #endregion
        #region Controls
        /// <summary>
        /// Searches every loaded .cyterix map with the method chosen by cmbFind: index 0 is Line
        /// Label, 1 is Poi Label and 2 is Poi Info, the order of the combo's items.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            // A search needs text, at least one loaded .cyterix file and a chosen search type.
            if (string.IsNullOrEmpty(txtFind.Text) || _layerMultiCyterix == null || cmbFind.SelectedItem == null)
                return;
            ReportProgress("searching..", eReportStatus.Busy);
            int count = 0;
            StringBuilder sb = new StringBuilder();
            foreach (var q in _layerMultiCyterix.AllQmvs)
            {
                if (cmbFind.SelectedIndex == 0)
                {
                    foreach (Line l in q._vecMap.GetLinesByLabel(txtFind.Text))
                    {
                        count++;
                        sb.AppendLine(l.Label);
                    }
                }
                else if (cmbFind.SelectedIndex == 1)
                {
                    foreach (Poi p in q._vecMap.GetPoisByLabel(txtFind.Text))
                    {
                        count++;
                        sb.AppendLine(p.Label);
                    }
                }
                else if (cmbFind.SelectedIndex == 2)
                {
                    foreach (Poi p in q._vecMap.GetPoisByInfo(txtFind.Text))
                    {
                        count++;
                        sb.AppendLine(p.Info);
                    }
                }
            }
            // The total goes first, so three hits show "Total hits: 3" followed by three result
            // lines.
            sb.Insert(0, "Total hits: " + count + Environment.NewLine);
            ReportProgress(sb.ToString());
        }

        /// <summary>
        /// Turning the flag on only stores it; turning it off forces a reload so the map fills in
        /// again.
        /// </summary>
        private void chkDontLoadfromDb_CheckedChanged(object sender, EventArgs e)
        {
            _layerMultiCyterix.DontLoadFromDb = chkDontLoadfromDb.Checked;
            if (!_layerMultiCyterix.DontLoadFromDb)
            {
                _layerMultiCyterix.NeedRefresh();
                mapControl1.NotifyMapViewChanged();
            }
            mapControl1.Focus();
        }

        private void chkDontRender_CheckedChanged(object sender, EventArgs e)
        {
            _layerMultiCyterix.DontRender = chkDontRender.Checked;
            if (!_layerMultiCyterix.DontRender)
            {
                _layerMultiCyterix.NeedRefresh();
                mapControl1.NotifyMapViewChanged();
            }
            mapControl1.Focus();
        }

        private void chkHideNoStyle_CheckedChanged(object sender, EventArgs e)
        {
            _layerMultiCyterix.RenderUnknown = chkRenderUnknown.Checked;
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
        }

        /// <summary>
        /// Each map's settings are read, changed and assigned back. The range is -5 to 5, as set on
        /// the control, and the same offset is added to the zoom used by click searches.
        /// </summary>
        private void nudZoomOffset_ValueChanged(object sender, EventArgs e)
        {
            foreach (SingleCyterix cyterix in _layerMultiCyterix.AllQmvs)
            {
                var settings = cyterix._map.Vecmapsettings;
                settings.ZoomOffset = (int)nudZoomOffset.Value;
                cyterix._map.Vecmapsettings = settings;
            }
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
        }

        /// <summary>
        /// The enum value parsed from the chosen name is stored as an int in every map's
        /// PoiGroupsVisible setting.
        /// </summary>
        private void cmbPois_SelectedIndexChanged(object sender, EventArgs e)
        {
            PoiGroup poiGroup;
            if (Enum.TryParse(cmbPois.SelectedItem.ToString(), out poiGroup))
            {
                foreach (SingleCyterix cyterix in _layerMultiCyterix.AllQmvs)
                {
                    var settings = cyterix._map.Vecmapsettings;
                    settings.PoiGroupsVisible = (int)poiGroup;
                    cyterix._map.Vecmapsettings = settings;
                }
                _layerMultiCyterix.NeedRefresh();
                mapControl1.NotifyMapViewChanged();
            }
        }

        /// <summary>
        /// Applies the line-width factor, between 0.1 and 10 in steps of 0.1, to every loaded
        /// .cyterix map.
        /// </summary>
        private void nudLinewitdhFactor_ValueChanged(object sender, EventArgs e)
        {
            foreach (SingleCyterix cyterix in _layerMultiCyterix.AllQmvs)
            {
                var settings = cyterix._map.Vecmapsettings;
                settings.LineFactor = (float)nudLinewitdhFactor.Value;
                cyterix._map.Vecmapsettings = settings;
            }
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
        }

        private void nudMaxElementsStyle_ValueChanged(object sender, EventArgs e)
        {
            _layerMultiCyterix.MaxElementesPerStyle = (int)nudMaxElementsStyle.Value;
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            mapControl1.Focus();
        }

        /// <summary>
        /// Steps to the next whole zoom level: 12.4 becomes 13 and 12.0 becomes 13. The new level
        /// is used only when HelperX.IsBetween accepts it against 0 and 20.
        /// </summary>
        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            var newzoom = (float)(Math.Floor(mapControl1.MapZoom) + 1);
            if (HelperX.IsBetween(newzoom, 0, 20))
            {
                mapControl1.MapZoom = newzoom;
                CurrentMapZoomCenter();
                mapControl1.NotifyMapViewChanged();
                mapControl1.Focus();
            }
        }

        /// <summary>
        /// Steps down to a whole level: 12.4 becomes 12 and 12.0 becomes 11, subject to the same 0
        /// to 20 check as zooming in.
        /// </summary>
        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            var newzoom = (float)(Math.Ceiling(mapControl1.MapZoom) - 1);
            if (HelperX.IsBetween(newzoom, 0, 20))
            {
                mapControl1.MapZoom = newzoom;
                CurrentMapZoomCenter();
                mapControl1.NotifyMapViewChanged();
                mapControl1.Focus();
            }
        }

        /// <summary>
        /// Writes the chosen theme of the first loaded map to a file for editing; FileMode.Create
        /// replaces any earlier copy. Errors are shown in the text box instead of being thrown.
        /// </summary>
        private void btnEditXml_Click(object sender, EventArgs e)
        {
            try
            {
                string filename = _layerMultiCyterix.AllQmvs[0]._vecMap.GetFilenameForEditingRenderTheme(cmbThemes.Text);
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    _layerMultiCyterix.AllQmvs[0]._vecMap.ExportRenderTheme(fs, cmbThemes.Text);
                }
                ReportProgress("Rendertheme-XML extracted to" + Environment.NewLine + filename + Environment.NewLine + "Edit this file in an editor of your choice, save it and click Reload.");
            }
            catch (Exception ex)
            {
                ReportProgress(ex.Message, eReportStatus.Error);
            }
        }

        private void btnStyle_Click(object sender, EventArgs e)
        {
            ReloadXml();
        }

        /// <summary>
        /// Reads the edited theme file back into every loaded map and then applies it with
        /// ReloadTheme. The file name comes from the first map, so all maps get the same content.
        /// </summary>
        private void ReloadXml()
        {
            try
            {
                string filename = _layerMultiCyterix.AllQmvs[0]._vecMap.GetFilenameForEditingRenderTheme(cmbThemes.Text);
                if (File.Exists(filename))
                {
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        foreach (SingleCyterix cyterix in _layerMultiCyterix.AllQmvs)
                        {
                            // Each import starts from the beginning of the same stream, because
                            // the previous import may have moved the position.
                            fs.Position = 0;
                            cyterix._vecMap.ImportRenderTheme(fs, cmbThemes.Text);
                        }
                    }
                    ReloadTheme();
                }
                else
                {
                    ReportProgress("Rendertheme-file not found: " + filename, eReportStatus.Error);
                }
            }
            catch (Exception ex)
            {
                ReportProgress(ex.Message, eReportStatus.Error);
            }
        }

        /// <summary>
        /// The counts are read before the refresh and appended below the current status text.
        /// </summary>
        private void btnCounts_Click(object sender, EventArgs e)
        {
            string counts = _layerMultiCyterix.StyleCounts;
            _layerMultiCyterix.NeedRefresh();
            mapControl1.NotifyMapViewChanged();
            richTextBox1.Text += Environment.NewLine + counts;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://docs.example/doku.php?id=de:vecqmz#der_viewer");
        }

        #endregion Controls

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container and then the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls. groupBoxTest, btnStyle and btnEditXml start disabled until a
        /// .cyterix map is loaded. nudZoomOffset covers -5 to 5, nudLinewitdhFactor 0.1 to 10
        /// starting at 1, and nudMaxElementsStyle 0 to 100000 in steps of 200 starting at 1000.
        /// Each numeric value is set before its ValueChanged handler is attached, so those
        /// handlers, which use _layerMultiCyterix, do not run here while it is null.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnFind = new System.Windows.Forms.Button();
            this.txtInputFile1 = new System.Windows.Forms.TextBox();
            this.btnFile1 = new System.Windows.Forms.Button();
            this.panelMap = new System.Windows.Forms.Panel();
            this.lblZoom = new System.Windows.Forms.Label();
            this.btnZoomOut = new System.Windows.Forms.Button();
            this.btnZoomIn = new System.Windows.Forms.Button();
            this.txtInputFile2 = new System.Windows.Forms.TextBox();
            this.btnFile2 = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.chkDontLoadfromDb = new System.Windows.Forms.CheckBox();
            this.nudZoomOffset = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.btnStyle = new System.Windows.Forms.Button();
            this.chkDontRender = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.nudLinewitdhFactor = new System.Windows.Forms.NumericUpDown();
            this.cmbThemes = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.cmbFind = new System.Windows.Forms.ComboBox();
            this.btnCounts = new System.Windows.Forms.Button();
            this.groupBoxTest = new System.Windows.Forms.GroupBox();
            this.chkRenderUnknown = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbPois = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.nudMaxElementsStyle = new System.Windows.Forms.NumericUpDown();
            this.chkRoute = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cmbRoutingProfile = new System.Windows.Forms.ComboBox();
            this.btnEditXml = new System.Windows.Forms.Button();
            this.lblCenter = new System.Windows.Forms.Label();
            this.panelMap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudZoomOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLinewitdhFactor)).BeginInit();
            this.groupBoxTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxElementsStyle)).BeginInit();
            this.SuspendLayout();
            // 
            // btnFind
            // 
            this.btnFind.Location = new System.Drawing.Point(349, 64);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(61, 24);
            this.btnFind.TabIndex = 0;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // txtInputFile1
            // 
            this.txtInputFile1.Location = new System.Drawing.Point(59, 92);
            this.txtInputFile1.Name = "txtInputFile1";
            this.txtInputFile1.Size = new System.Drawing.Size(351, 20);
            this.txtInputFile1.TabIndex = 1;
            // 
            // btnFile1
            // 
            this.btnFile1.Location = new System.Drawing.Point(416, 89);
            this.btnFile1.Name = "btnFile1";
            this.btnFile1.Size = new System.Drawing.Size(39, 24);
            this.btnFile1.TabIndex = 3;
            this.btnFile1.Text = "...";
            this.btnFile1.UseVisualStyleBackColor = true;
            this.btnFile1.Click += new System.EventHandler(this.btnFile1_Click);
            // 
            // panelMap
            // 
            this.panelMap.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMap.Controls.Add(this.lblCenter);
            this.panelMap.Controls.Add(this.lblZoom);
            this.panelMap.Controls.Add(this.btnZoomOut);
            this.panelMap.Controls.Add(this.btnZoomIn);
            this.panelMap.Location = new System.Drawing.Point(12, 311);
            this.panelMap.Name = "panelMap";
            this.panelMap.Size = new System.Drawing.Size(689, 406);
            this.panelMap.TabIndex = 6;
            // 
            // lblZoom
            // 
            this.lblZoom.AutoSize = true;
            this.lblZoom.BackColor = System.Drawing.Color.Transparent;
            this.lblZoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblZoom.Location = new System.Drawing.Point(91, 9);
            this.lblZoom.Name = "lblZoom";
            this.lblZoom.Size = new System.Drawing.Size(10, 13);
            this.lblZoom.TabIndex = 21;
            this.lblZoom.Text = "-";
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Location = new System.Drawing.Point(47, 3);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(38, 24);
            this.btnZoomOut.TabIndex = 20;
            this.btnZoomOut.Text = "Z -";
            this.btnZoomOut.UseVisualStyleBackColor = true;
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.Location = new System.Drawing.Point(3, 3);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(38, 24);
            this.btnZoomIn.TabIndex = 19;
            this.btnZoomIn.Text = "Z +";
            this.btnZoomIn.UseVisualStyleBackColor = true;
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // txtInputFile2
            // 
            this.txtInputFile2.Location = new System.Drawing.Point(59, 14);
            this.txtInputFile2.Name = "txtInputFile2";
            this.txtInputFile2.Size = new System.Drawing.Size(351, 20);
            this.txtInputFile2.TabIndex = 7;
            // 
            // btnFile2
            // 
            this.btnFile2.Location = new System.Drawing.Point(416, 11);
            this.btnFile2.Name = "btnFile2";
            this.btnFile2.Size = new System.Drawing.Size(38, 24);
            this.btnFile2.TabIndex = 8;
            this.btnFile2.Text = "...";
            this.btnFile2.UseVisualStyleBackColor = true;
            this.btnFile2.Click += new System.EventHandler(this.btnFile2_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(12, 134);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(371, 162);
            this.richTextBox1.TabIndex = 9;
            this.richTextBox1.Text = "status";
            // 
            // chkDontLoadfromDb
            // 
            this.chkDontLoadfromDb.AutoSize = true;
            this.chkDontLoadfromDb.Location = new System.Drawing.Point(11, 115);
            this.chkDontLoadfromDb.Name = "chkDontLoadfromDb";
            this.chkDontLoadfromDb.Size = new System.Drawing.Size(107, 17);
            this.chkDontLoadfromDb.TabIndex = 10;
            this.chkDontLoadfromDb.Text = "DontLoadfromDb";
            this.chkDontLoadfromDb.UseVisualStyleBackColor = true;
            this.chkDontLoadfromDb.CheckedChanged += new System.EventHandler(this.chkDontLoadfromDb_CheckedChanged);
            // 
            // nudZoomOffset
            // 
            this.nudZoomOffset.Location = new System.Drawing.Point(109, 21);
            this.nudZoomOffset.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudZoomOffset.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            -2147483648});
            this.nudZoomOffset.Name = "nudZoomOffset";
            this.nudZoomOffset.Size = new System.Drawing.Size(58, 20);
            this.nudZoomOffset.TabIndex = 11;
            this.nudZoomOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudZoomOffset.ValueChanged += new System.EventHandler(this.nudZoomOffset_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Zoom offset";
            // 
            // btnStyle
            // 
            this.btnStyle.Enabled = false;
            this.btnStyle.Location = new System.Drawing.Point(331, 37);
            this.btnStyle.Name = "btnStyle";
            this.btnStyle.Size = new System.Drawing.Size(61, 24);
            this.btnStyle.TabIndex = 13;
            this.btnStyle.Text = "Reload";
            this.btnStyle.UseVisualStyleBackColor = true;
            this.btnStyle.Click += new System.EventHandler(this.btnStyle_Click);
            // 
            // chkDontRender
            // 
            this.chkDontRender.AutoSize = true;
            this.chkDontRender.Location = new System.Drawing.Point(11, 132);
            this.chkDontRender.Name = "chkDontRender";
            this.chkDontRender.Size = new System.Drawing.Size(84, 17);
            this.chkDontRender.TabIndex = 14;
            this.chkDontRender.Text = "DontRender";
            this.chkDontRender.UseVisualStyleBackColor = true;
            this.chkDontRender.CheckedChanged += new System.EventHandler(this.chkDontRender_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Theme";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Linewidth factor";
            // 
            // nudLinewitdhFactor
            // 
            this.nudLinewitdhFactor.DecimalPlaces = 1;
            this.nudLinewitdhFactor.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudLinewitdhFactor.Location = new System.Drawing.Point(109, 44);
            this.nudLinewitdhFactor.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudLinewitdhFactor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudLinewitdhFactor.Name = "nudLinewitdhFactor";
            this.nudLinewitdhFactor.Size = new System.Drawing.Size(58, 20);
            this.nudLinewitdhFactor.TabIndex = 17;
            this.nudLinewitdhFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudLinewitdhFactor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudLinewitdhFactor.ValueChanged += new System.EventHandler(this.nudLinewitdhFactor_ValueChanged);
            // 
            // cmbThemes
            // 
            this.cmbThemes.FormattingEnabled = true;
            this.cmbThemes.Location = new System.Drawing.Point(59, 40);
            this.cmbThemes.Name = "cmbThemes";
            this.cmbThemes.Size = new System.Drawing.Size(181, 21);
            this.cmbThemes.TabIndex = 19;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(28, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Map";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 69);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(27, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Find";
            // 
            // txtFind
            // 
            this.txtFind.Location = new System.Drawing.Point(59, 66);
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(181, 20);
            this.txtFind.TabIndex = 22;
            // 
            // cmbFind
            // 
            this.cmbFind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFind.FormattingEnabled = true;
            this.cmbFind.Items.AddRange(new object[] {
            "Line Label",
            "Poi Label",
            "Poi Info"});
            this.cmbFind.Location = new System.Drawing.Point(246, 66);
            this.cmbFind.Name = "cmbFind";
            this.cmbFind.Size = new System.Drawing.Size(97, 21);
            this.cmbFind.TabIndex = 23;
            // 
            // btnCounts
            // 
            this.btnCounts.Location = new System.Drawing.Point(254, 17);
            this.btnCounts.Name = "btnCounts";
            this.btnCounts.Size = new System.Drawing.Size(52, 24);
            this.btnCounts.TabIndex = 24;
            this.btnCounts.Text = "Counts";
            this.btnCounts.UseVisualStyleBackColor = true;
            this.btnCounts.Click += new System.EventHandler(this.btnCounts_Click);
            // 
            // groupBoxTest
            // 
            this.groupBoxTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxTest.Controls.Add(this.chkRenderUnknown);
            this.groupBoxTest.Controls.Add(this.label7);
            this.groupBoxTest.Controls.Add(this.cmbPois);
            this.groupBoxTest.Controls.Add(this.label6);
            this.groupBoxTest.Controls.Add(this.nudMaxElementsStyle);
            this.groupBoxTest.Controls.Add(this.chkDontLoadfromDb);
            this.groupBoxTest.Controls.Add(this.btnCounts);
            this.groupBoxTest.Controls.Add(this.nudZoomOffset);
            this.groupBoxTest.Controls.Add(this.label1);
            this.groupBoxTest.Controls.Add(this.chkDontRender);
            this.groupBoxTest.Controls.Add(this.nudLinewitdhFactor);
            this.groupBoxTest.Controls.Add(this.label3);
            this.groupBoxTest.Enabled = false;
            this.groupBoxTest.Location = new System.Drawing.Point(389, 134);
            this.groupBoxTest.Name = "groupBoxTest";
            this.groupBoxTest.Size = new System.Drawing.Size(312, 162);
            this.groupBoxTest.TabIndex = 25;
            this.groupBoxTest.TabStop = false;
            this.groupBoxTest.Text = "Test";
            // 
            // chkRenderUnknown
            // 
            this.chkRenderUnknown.AutoSize = true;
            this.chkRenderUnknown.Location = new System.Drawing.Point(135, 115);
            this.chkRenderUnknown.Name = "chkRenderUnknown";
            this.chkRenderUnknown.Size = new System.Drawing.Size(150, 17);
            this.chkRenderUnknown.TabIndex = 29;
            this.chkRenderUnknown.Text = "RenderUnknownElements";
            this.chkRenderUnknown.UseVisualStyleBackColor = true;
            this.chkRenderUnknown.CheckedChanged += new System.EventHandler(this.chkHideNoStyle_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 91);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(27, 13);
            this.label7.TabIndex = 28;
            this.label7.Text = "Pois";
            // 
            // cmbPois
            // 
            this.cmbPois.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPois.FormattingEnabled = true;
            this.cmbPois.Location = new System.Drawing.Point(109, 88);
            this.cmbPois.Name = "cmbPois";
            this.cmbPois.Size = new System.Drawing.Size(97, 21);
            this.cmbPois.TabIndex = 27;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 68);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(98, 13);
            this.label6.TabIndex = 26;
            this.label6.Text = "Max elements/style";
            // 
            // nudMaxElementsStyle
            // 
            this.nudMaxElementsStyle.Increment = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.nudMaxElementsStyle.Location = new System.Drawing.Point(109, 66);
            this.nudMaxElementsStyle.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nudMaxElementsStyle.Name = "nudMaxElementsStyle";
            this.nudMaxElementsStyle.Size = new System.Drawing.Size(58, 20);
            this.nudMaxElementsStyle.TabIndex = 25;
            this.nudMaxElementsStyle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudMaxElementsStyle.ThousandsSeparator = true;
            this.nudMaxElementsStyle.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudMaxElementsStyle.ValueChanged += new System.EventHandler(this.nudMaxElementsStyle_ValueChanged);
            // 
            // chkRoute
            // 
            this.chkRoute.AutoSize = true;
            this.chkRoute.Location = new System.Drawing.Point(595, 94);
            this.chkRoute.Name = "chkRoute";
            this.chkRoute.Size = new System.Drawing.Size(84, 17);
            this.chkRoute.TabIndex = 29;
            this.chkRoute.Text = "Route mode";
            this.chkRoute.UseVisualStyleBackColor = true;
            this.chkRoute.CheckedChanged += new System.EventHandler(this.chkRoute_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 95);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(44, 13);
            this.label8.TabIndex = 26;
            this.label8.Text = "Routing";
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(663, 12);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(38, 24);
            this.btnHelp.TabIndex = 31;
            this.btnHelp.Text = "?";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // cmbRoutingProfile
            // 
            this.cmbRoutingProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoutingProfile.FormattingEnabled = true;
            this.cmbRoutingProfile.Location = new System.Drawing.Point(462, 92);
            this.cmbRoutingProfile.Name = "cmbRoutingProfile";
            this.cmbRoutingProfile.Size = new System.Drawing.Size(127, 21);
            this.cmbRoutingProfile.TabIndex = 32;
            // 
            // btnEditXml
            // 
            this.btnEditXml.Enabled = false;
            this.btnEditXml.Location = new System.Drawing.Point(246, 37);
            this.btnEditXml.Name = "btnEditXml";
            this.btnEditXml.Size = new System.Drawing.Size(79, 24);
            this.btnEditXml.TabIndex = 33;
            this.btnEditXml.Text = "Edit Xml";
            this.btnEditXml.UseVisualStyleBackColor = true;
            this.btnEditXml.Click += new System.EventHandler(this.btnEditXml_Click);
            // 
            // lblCenter
            // 
            this.lblCenter.BackColor = System.Drawing.Color.Red;
            this.lblCenter.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCenter.Location = new System.Drawing.Point(321, 188);
            this.lblCenter.Name = "lblCenter";
            this.lblCenter.Size = new System.Drawing.Size(7, 7);
            this.lblCenter.TabIndex = 23;
            this.lblCenter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(713, 729);
            this.Controls.Add(this.btnEditXml);
            this.Controls.Add(this.cmbRoutingProfile);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.chkRoute);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.groupBoxTest);
            this.Controls.Add(this.cmbFind);
            this.Controls.Add(this.txtFind);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnStyle);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.btnFile2);
            this.Controls.Add(this.cmbThemes);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtInputFile2);
            this.Controls.Add(this.panelMap);
            this.Controls.Add(this.btnFile1);
            this.Controls.Add(this.txtInputFile1);
            this.Controls.Add(this.btnFind);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.Text = "CyterixVierer";
            this.panelMap.ResumeLayout(false);
            this.panelMap.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudZoomOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLinewitdhFactor)).EndInit();
            this.groupBoxTest.ResumeLayout(false);
            this.groupBoxTest.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxElementsStyle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnFind;
        /// <summary>
        /// Holds the path of the loaded routing file.
        /// </summary>
        private System.Windows.Forms.TextBox txtInputFile1;
        private System.Windows.Forms.Button btnFile1;
        private System.Windows.Forms.Panel panelMap;
        /// <summary>
        /// Holds the path or address of the most recently chosen map, which LoadMaps reads.
        /// </summary>
        private System.Windows.Forms.TextBox txtInputFile2;
        private System.Windows.Forms.Button btnFile2;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.CheckBox chkDontLoadfromDb;
        private System.Windows.Forms.NumericUpDown nudZoomOffset;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnStyle;
        private System.Windows.Forms.CheckBox chkDontRender;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nudLinewitdhFactor;
        private System.Windows.Forms.Button btnZoomOut;
        private System.Windows.Forms.Button btnZoomIn;
        private System.Windows.Forms.Label lblZoom;
        private System.Windows.Forms.ComboBox cmbThemes;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtFind;
        private System.Windows.Forms.ComboBox cmbFind;
        private System.Windows.Forms.Button btnCounts;
        /// <summary>
        /// Its contents use _layerMultiCyterix directly, which is why it stays disabled until
        /// AddMap loads a .cyterix map.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxTest;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown nudMaxElementsStyle;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbPois;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox chkRoute;
        private System.Windows.Forms.CheckBox chkRenderUnknown;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.ComboBox cmbRoutingProfile;
        private System.Windows.Forms.Button btnEditXml;
        /// <summary>
        /// Small red box that LoadMaps and resizing keep at the centre of the map control.
        /// </summary>
        private System.Windows.Forms.Label lblCenter;

        #endregion
    }
}
