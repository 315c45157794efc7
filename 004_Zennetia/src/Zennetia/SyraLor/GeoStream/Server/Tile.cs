/*
 * Turns an HTTP tile request into an image response, using a set of server layers loaded once per
 * process from a layers config file. The static constructor checks fonts, picks the tile cache (a
 * plugin or the local file cache) and builds the WMS and renderer layer tables. After that,
 * DoRequest builds a typed TileRequest and registers BeginRequest and EndRequest as page async
 * handlers. BeginRequest either serves the tile from the cache or hands it to the worker pool. A
 * request whose task cannot be queued is parked in a shared list, and PropagateToDuplicates later
 * finishes it with the result of a request with the same RequestKey.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.Services;
using Support;
using Microsoft.Win32;
using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Authentication;
using Path = System.IO.Path;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Serves up a simple image tile for a particular tileset and tile coordinates.
    /// </summary>
    public class Tile : NoUserTileBase
    {
        #region Static Fields

        private const string TileCachePluginConfigKey = "TileCachePlugin";
        private const string TileCachePluginStorageKey = "TileCachePluginStorageKey";
        /// <summary>
        /// WMS layers keyed by name, filled once by InitLayers from the static constructor and only
        /// read afterwards in the shown code.
        /// </summary>
        private static Dictionary<string, WmsLayer> m_Layers;
        private static Dictionary<string, GeoStreamRenderer> m_Renderers;
        /// <summary>
        /// Every renderer layer that InitLayers built a renderer for; ServerLayers lists these
        /// after the WMS layers.
        /// </summary>
        private static IList<RendererLayer> m_RendererLayers;
        /// <summary>
        /// Requests the worker pool would not take, waiting for a finished request with the same
        /// RequestKey; every read and write locks the list itself.
        /// </summary>
        private static List<TileRequest> m_CollapsedRequests;
        private static Dictionary<string, Image> m_OtherTiles;
        /// <summary>
        /// Holds the plugin cache if one loaded, otherwise a FileTileCache; it is set by
        /// CheckCachePlugin before any request can use it.
        /// </summary>
        internal static ITileCache<Image> tileCache;
        internal static ISuperTileCache superTileCache;
        private static string _wmsSatelliteLayerName;

        #endregion

        #region Constructor

        /// <summary>
        /// Setup runs in a fixed order: the collections are created first because InitLayers
        /// appends to m_RendererLayers, and the cache is chosen before any layer exists. An
        /// exception here, such as a missing font, fails type initialisation, so every later use of
        /// Tile fails as well.
        /// </summary>
        static Tile()
        {
            m_RendererLayers = new List<RendererLayer>();
            m_CollapsedRequests = new List<TileRequest>();
            m_OtherTiles = new Dictionary<string, Image>();
            superTileCache = new Support.SuperTileCache();
            _wmsSatelliteLayerName = null;

            if (GeoStreamSettings.EnforceFontsInstalled)
            {
                CheckForFonts();
            }
            CheckCachePlugin();

            // A config file that fails to load is only logged; layersConfig stays null and
            // InitLayers then yields two empty tables.
            LayersConfig layersConfig = null;
            string layerConfigFile = Support.RepositoryRegistry.LayersConfigPath;
            try
            {
                layersConfig = LayersConfig.Load(layerConfigFile);
            }
            catch(Exception ex)
            {
                GeoStreamSettings.GeoStreamLog.LogException(ex, "Error loading layers config file {0}", layerConfigFile);
            }

            InitLayers(layersConfig, out m_Layers, out m_Renderers);
        }

        #endregion

        #region Properties

        internal static Dictionary<string, WmsLayer> WmsLayers { get { return m_Layers; } }
        internal static Dictionary<string, GeoStreamRenderer> Renderers { get { return m_Renderers; } }
        /// <summary>
        /// Get Summaries of all ServerLayers on this server.
        /// Only available over GeoStream
        /// </summary>
        public static List<IServerLayer> ServerLayers
        {
            // A remote repository asks its server through Settings.ashx. A local one needs the
            // layers config file on disk and otherwise throws InvalidOperationException.
            get
            {
                if (Repository.CurrentThreadIsRemote)
                {
                    return new List<IServerLayer>(
                        ArrayUtils.Cast<IServerLayer>((object[])((GeoStreamRepository)Repository.CurrentThreadRepository)
                                      .Invoke("Settings.ashx", "GetServerLayers"))
                        );
                }
                if (File.Exists(Support.RepositoryRegistry.LayersConfigPath))
                {
                    // The capacity is set to the exact total. For example, 3 WMS layers and 2
                    // renderer layers give a list of 5, with the WMS layers first.
                    var retVal = new List<IServerLayer>(WmsLayers.Count + m_RendererLayers.Count);
                    retVal.AddRange(ArrayUtils.Cast<IServerLayer>(WmsLayers.Values));
                    retVal.AddRange(ArrayUtils.Cast<IServerLayer>(m_RendererLayers));
                    return retVal;
                }
                else
                {
                    throw new InvalidOperationException("layers.config not found, ServerLayers are only available over GeoStream.");
                }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Collects every missing style before throwing, so one error names both Open Sans variants
        /// when neither is installed.
        /// </summary>
        private static void CheckForFonts()
        {
            List<string> badfonts = new List<string>();
            CheckFont(badfonts, "Open Sans", FontStyle.Regular);
            CheckFont(badfonts, "Open Sans", FontStyle.Bold);
            if(badfonts.Count > 0)
            {
                string error = string.Format("The following font(s) must be installed on this machine: {0}",
                                             string.Join(", ", badfonts.ToArray()));
                GeoStreamSettings.GeoStreamLog.Error(error);
                throw new Exception(error);
            }
        }

        private static void CheckFont(List<string> badfonts, string fontname, FontStyle fontStyle)
        {
            if(FontIsNot(fontname, fontStyle))
            {
                badfonts.Add(string.Format("{0}-{1}", fontname, fontStyle));
            }
        }

        /// <summary>
        /// System.Drawing substitutes a fallback family when the requested one is not installed. A
        /// Font whose Name differs from the requested name therefore means the font is missing. The
        /// size of 1 does not matter here.
        /// </summary>
        private static bool FontIsNot(string fontname, FontStyle fontStyle)
        {
            using(var source = new Font(fontname, 1, fontStyle))
            {
                return source.Name != fontname;
            }
        }

        /// <summary>
        /// The SkipTileCachePluginCheck setting bypasses the plugin lookup. The plugin DLL is
        /// looked for in the bin directory under the name given by the TileCachePlugin app setting,
        /// e.g. "MyCache" gives "&lt;bin&gt;/MyCache.dll".
        /// </summary>
        private static void CheckCachePlugin()
        {
            // Check for plugin - Cache
            string pluginConfigKey;
            if(!GeoStreamSettings.SkipTileCachePluginCheck)
            {
                pluginConfigKey = ConfigurationManager.AppSettings[TileCachePluginConfigKey];
                if(!string.IsNullOrEmpty(pluginConfigKey))
                {
                    GeoStreamSettings.GeoStreamLog.Info("TileCachePlugin key found: {0}", pluginConfigKey);
                    TryLoadTileCachePlugin(string.Format("{0}/{1}.dll", GeoStreamSettings.BinDirectory, pluginConfigKey));
                }
                else
                {
                    GeoStreamSettings.GeoStreamLog.Info("No {0} key set in web.config", TileCachePluginConfigKey);
                }
            }

            // tileCache is still null here when no plugin was configured or the plugin did not
            // load, so the local file cache is the fallback.
            if(tileCache == null)
            {
                tileCache = new Support.FileTileCache();
                GeoStreamSettings.GeoStreamLog.Info("Local tile cache initialized.");
            }
            // The PNG formatter is set whichever cache was chosen, so plugin and file caches get
            // the same streaming parameters.
            var tileformatparams = new Dictionary<string, object>();
            tileformatparams["ImageFormatter"] = new PngImageFormatter();
            tileCache.StreamingParameters = tileformatparams;
        }

        /// <summary>
        /// The TileCachePluginStorageKey setting is passed on as the assembly name. The callback
        /// assigns tileCache only if the plugin loads.
        /// </summary>
        private static void TryLoadTileCachePlugin(string path)
        {
            string assemblyName = ConfigurationManager.AppSettings[TileCachePluginStorageKey];

            GeoStreamSettings.TryLoadPlugin<ITileCache<Image>>(path,
                                                               plugin => { tileCache = plugin; },
                                                               GeoStreamSettings.GeoStreamLog, assemblyName);
        }

        /// <summary>
        /// Read from config on first use and then kept. A missing setting gives "WMSSatellite", and
        /// GetRequestType uses this name to look the layer up in WmsLayers.
        /// </summary>
        public static string WMSSatelliteLayerName
        {
            get
            {
                if(_wmsSatelliteLayerName == null)
                {
                    var configuredLayerName = ConfigurationManager.AppSettings["WMSSatelliteLayer"];
                    _wmsSatelliteLayerName = configuredLayerName ?? "WMSSatellite";
                }
                return _wmsSatelliteLayerName;
            }
        }

        /// <summary>
        /// Fills two new tables, but appends renderer layers to the shared m_RendererLayers list,
        /// so each call adds to it. A null config returns both tables empty.
        /// </summary>
        [Unobfuscated]
        internal static void InitLayers(ILayersConfig layersConfig, out Dictionary<string, WmsLayer> wmsLayers,
                                        out Dictionary<string, GeoStreamRenderer> renderers)
        {
            wmsLayers = new Dictionary<string, WmsLayer>();
            renderers = new Dictionary<string, GeoStreamRenderer>();
            if(layersConfig == null)
            {
                return;
            }
            // Each renderer layer has its own try block, so one bad entry is logged and skipped
            // while the others still load.
            foreach(var rendererLayer in layersConfig.RendererLayers)
            {
                try
                {
                    // The type name is matched case-insensitively against every assembly loaded in
                    // the AppDomain, and the first match wins. The renderer's assembly must
                    // already be loaded when this runs.
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    Type t = null;
                    foreach(var assembly in assemblies)
                    {
                        t = assembly.GetType(rendererLayer.Renderer, false, true);
                        if(t != null)
                        {
                            break;
                        }
                    }
                    if(t == null)
                    {
                        throw new ArgumentException(string.Format("GeoStreamRenderer {0} not found in assembly.",
                                                                  rendererLayer.Renderer));
                    }
                    if(!typeof(GeoStreamRenderer).IsAssignableFrom(t))
                    {
                        throw new ArgumentException(string.Format("Renderer {0} does not extend GeoStreamRenderer.",
                                                                  rendererLayer.Renderer));
                    }
                    // Only a public constructor taking exactly one RendererLayer qualifies, and it
                    // receives the config entry itself.
                    var ctor = t.GetConstructor(new[] {typeof(RendererLayer)});
                    if(ctor == null)
                    {
                        throw new ArgumentException(
                            string.Format(
                                "GeoStreamRenderer {0} lacks a constructor which takes a LayersConfig object.",
                                rendererLayer.Renderer));
                    }
                    var renderer = (GeoStreamRenderer)ctor.Invoke(new object[] {rendererLayer});
                    renderers[rendererLayer.Name] = renderer;
                    // Math.Min caps the expiry before the cast, so a very long ExpiresAfter (for
                    // example TimeSpan.MaxValue) becomes int.MaxValue instead of overflowing.
                    rendererLayer.ExpiryMinutes = (int)Math.Min(int.MaxValue, renderer.ExpiresAfter.TotalMinutes);
                    m_RendererLayers.Add(rendererLayer);
                }
                catch(Exception ex)
                {
                    GeoStreamSettings.GeoStreamLog.LogException(ex, "layers.config");
                }
            }
            // Legacy layers are cast to WmsLayer and validated the same way as WMS layers. A layer
            // is added only after passing every check, and a later layer with the same name
            // replaces an earlier one.
            foreach(WmsLayer wmsLayer in ArrayUtils.Concat(layersConfig.WmsLayers, ArrayUtils.Cast<WmsLayer>(layersConfig.LegacyLayers)))
            {
                try
                {
                    // An invalid URL throws UriFormatException, which drops this layer through the
                    // catch below.
                    wmsLayer.Url = new Uri(wmsLayer.m_UrlString);
                    if(string.IsNullOrEmpty(wmsLayer.Name))
                    {
                        throw new ArgumentException("Layer name missing");
                    }
                    // An empty render mode defaults to "overlay". Any other value must be
                    // "overlay" or "underlay", compared case-insensitively.
                    if(string.IsNullOrEmpty(wmsLayer.RenderMode))
                    {
                        wmsLayer.RenderMode = "overlay";
                    }
                    else if(!("overlay".Equals(wmsLayer.RenderMode, StringComparison.InvariantCultureIgnoreCase) ||
                              "underlay".Equals(wmsLayer.RenderMode, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        throw new ArgumentException("Invalid RenderMode " + wmsLayer.RenderMode);
                    }
                    if(!string.IsNullOrEmpty(wmsLayer.m_LegendUrlString))
                    {
                        wmsLayer.LegendUrl = new Uri(wmsLayer.m_LegendUrlString);
                    }
                    // A layer without an explicit SRS takes it from the SRS parameter of its URL
                    // query. For example, "...?SRS=EPSG:4326" gives EPSG4326, while a missing or
                    // unknown value gives EPSG3857.
                    if(wmsLayer.SRS == SRS.Other)
                    {
                        var query = HttpUtility.ParseQueryString(wmsLayer.Url.Query);
                        var query_srs = query.Get("SRS");
                        switch(query_srs)
                        {
                            case "EPSG:3857":
                                wmsLayer.SRS = SRS.EPSG3857;
                                break;
                            case "EPSG:4326":
                                wmsLayer.SRS = SRS.EPSG4326;
                                break;
                            case "EPSG:3395":
                                wmsLayer.SRS = SRS.EPSG3395;
                                break;
                            default:
                                wmsLayer.SRS = SRS.EPSG3857;
                                break;
                        }
                    }
                    // Opacity may range from 0 to 100 inclusive. ExpiryMinutes and MaxTileSize may
                    // be zero, although the messages say they must be greater than zero.
                    if(wmsLayer.Opacity < 0 || wmsLayer.Opacity > 100)
                    {
                        throw new ArgumentException("Layer: " + wmsLayer.Name + " Opacity must be between 0 and 100");
                    }
                    if(wmsLayer.ExpiryMinutes < 0)
                    {
                        throw new ArgumentException("Layer: " + wmsLayer.Name + " ExpiryMinutes must be greater than zero");
                    }
                    if (wmsLayer.MaxTileSize < 0)
                    {
                        throw new ArgumentException("Layer: " + wmsLayer.Name + " MaxTileSize must be greater than zero");
                    }
                    // Authentication errors are logged but do not drop the layer, so it is still
                    // added to the table below.
                    if(!string.IsNullOrEmpty(wmsLayer.AuthUrl))
                    {
                        try
                        {
                            Support.WmsTileRenderer.AuthenticateLayer(wmsLayer.Name, wmsLayer.AuthUrl);
                        }
                        catch(GeoStream.Authentication.UnauthorizedException)
                        {
                            GeoStreamSettings.WMSLogger.Error(
                                "WMS Imagery layer {0} failure. Unable to authenticate with ImageryCache at url: {1}",
                                wmsLayer.Name, wmsLayer.AuthUrl);
                        }
                        catch(Exception e)
                        {
                            GeoStreamSettings.WMSLogger.Error(
                                "WMS Imagery layer {0} failure when authenticating, exception message: {1}",
                                wmsLayer.Name, e.Message);
                        }
                        // We're fetching a lot of images concurrently, so we need the CLR to not limit the number of simultaneous connections to this host.
                        var servicePoint = System.Net.ServicePointManager.FindServicePoint(new Uri(wmsLayer.UrlString));
                        servicePoint.Expect100Continue = false;
                        // The connection limit matches the queue size of the WaitIntensive worker
                        // pool, so each queued task can hold a connection to this host.
                        servicePoint.ConnectionLimit = WorkerPool.GetQueueSize(WorkerPoolType.WaitIntensive);
                    }
                    wmsLayers[wmsLayer.Name] = wmsLayer;
                }
                catch(Exception e)
                {
                    GeoStreamSettings.GeoStreamLog.LogException(e, "layers.config");
                }
            }

        }

        /// <summary>
        /// Get a SatelliteAuthToken using config values from web.config
        /// </summary>
        public static Guid GetSatelliteAuthToken(string satelliteHostUrl)
        {
            // The SatelliteAuthKey setting wins when it parses to a non-empty Guid; a value that
            // is not a Guid makes the constructor throw FormatException. Otherwise a token is
            // requested with the SatelliteUser and SatellitePass credentials.
            string statelliteTokenString = ConfigurationManager.AppSettings["SatelliteAuthKey"];

            Guid saleliteAuthToken = Guid.Empty;

            if(!string.IsNullOrEmpty(statelliteTokenString))
            {
                saleliteAuthToken = new Guid(statelliteTokenString);
            }

            if(saleliteAuthToken == Guid.Empty)
            {
                var satelliteUser = ConfigurationManager.AppSettings["SatelliteUser"];
                var satellitePass = ConfigurationManager.AppSettings["SatellitePass"];

                // Guid.Empty means no token is available: any missing credential or host URL
                // returns it without a network call.
                if(string.IsNullOrEmpty(satelliteUser) ||
                    string.IsNullOrEmpty(satellitePass) ||
                    string.IsNullOrEmpty(satelliteHostUrl))
                {
                    return Guid.Empty;
                }

                // The token requested here expires after 30 days.
                var expiryInterval = TimeSpan.FromDays(30);
                var ipMask = new IPAddress(new byte[] { 0xff, 0xff, 0xff, 0xfe });

                try
                {
                    saleliteAuthToken = Zennetia.SyraLor.Authentication.Authenticator.GetAuthToken(satelliteHostUrl,
                                                                  satelliteUser,
                                                                      satellitePass, ipMask,
                                                                  16, expiryInterval);

                }
                catch(WebException res)
                {
                    if(res.Response != null)
                    {
                        var statusCode = ((HttpWebResponse)res.Response).StatusCode;
                    }
                }
            }
            return saleliteAuthToken;
        }

        protected override void DoRequest(AuthenticatedUser user, TileParams tileParams, bool debug)
        {
            var request = CreateTileRequest(tileParams);
            QueueTileRequest(request);
        }

        /// <summary>
        /// The repository is captured on the request thread, because the work may finish on a
        /// worker pool thread. The "as" cast leaves it null for a repository that is not local.
        /// </summary>
        private void QueueTileRequest(TileRequest request)
        {
            request.Repository = Repository.CurrentThreadRepository as LocalRepository;
            AddOnPreRenderCompleteAsync(BeginRequest, EndRequest, request);
        }

        /// <summary>
        /// Runs as the page's async begin handler. The returned ThreadResult wraps the page
        /// callback, so EndRequest runs once that result completes.
        /// </summary>
        internal static IAsyncResult BeginRequest(object sender, EventArgs _, AsyncCallback cb, object extraData)
        {
            var request = (TileRequest)extraData;
            request.TileResult.Result = new ThreadResult(cb, request);
            try
            {
                if(TestCache(request))
                {
                    request.TryComplete();
                }
                else
                {
                    AttemptWorkerPoolProcess(request);
                }
            }
            catch(Exception ex)
            {
                // After an exception the error is recorded and the result is marked done here, so
                // the page still reaches EndRequest and returns the error.
                HandleRequestError(request, ex);
                request.TileResult.Result.Done();
            }
            return request.TileResult.Result;
        }

        /// <summary>
        /// Traffic tiles and requests with IgnoreCache set never read the cache and always go on to
        /// the worker pool.
        /// </summary>
        private static bool TestCache(TileRequest request)
        {
            var testCache = !request.Parameters.IgnoreCache && request.TileRequestType != TileRequestType.Traffic;
            return testCache && request.TryServeFromCache();
        }

        /// <summary>
        /// Only the first error message is kept, so an earlier error and its status are not
        /// replaced. Unlike HandleRequestError, this method does not log the exception.
        /// </summary>
        internal static void HandleNoContentError(TileRequest request, Exception ex)
        {
            if(string.IsNullOrEmpty(request.TileResult.ErrorMessage))
            {
                request.TileResult.ErrorMessage = StringUtil.DescribeException(ex);
                request.TileResult.Status = HttpStatusCode.NoContent;
            }
            GeoStreamStatistics.IncrementFailedTiles();
        }

        /// <summary>
        /// Logs every exception but keeps the first message. Its status is InternalServerError
        /// unless an earlier error already set one.
        /// </summary>
        internal static void HandleRequestError(TileRequest request, Exception ex)
        {
            request.Logger.LogException(ex);
            if(string.IsNullOrEmpty(request.TileResult.ErrorMessage))
            {
                request.TileResult.ErrorMessage = StringUtil.DescribeException(ex);
                request.TileResult.Status = HttpStatusCode.InternalServerError;
            }
            GeoStreamStatistics.IncrementFailedTiles();
        }

        /// <summary>
        /// When the pool refuses the task, the request is parked in m_CollapsedRequests, where
        /// GetMergedJobs finds it by RequestKey once a matching request finishes.
        /// </summary>
        private static void AttemptWorkerPoolProcess(TileRequest request)
        {
            try
            {
                if(!WorkerPool.TryAddTask(request))
                {
                    lock(m_CollapsedRequests)
                    {
                        m_CollapsedRequests.Add(request);
                    }
                    request.TryComplete();
                }
            }
            catch(GeoStreamServerBusyException)
            {
                RejectRequest(request);
                request.Logger.Error("Request rejected due to large WorkerPool request queue.");
            }
        }

        private static void RejectRequest(TileRequest request)
        {
            request.TileResult.Status = HttpStatusCode.ServiceUnavailable;
            request.TileResult.ErrorMessage = "Server busy. Please try again later.";
            request.TileResult.Result.Done();
            GeoStreamStatistics.IncrementRejectedTiles();
        }

        /// <summary>
        /// The error message is written first. An image, such as an error tile, is still written
        /// after it, and having neither with status 200 throws.
        /// </summary>
        internal static void EndRequest(IAsyncResult asyncResult)
        {
            var request = (TileRequest)asyncResult.AsyncState;
            var bitmap = request.TileResult.CreatedTile;
            if(request.TileResult.ErrorMessage != null)
            {
                request.Page.RespondErrorMessage(request.TileResult.ErrorMessage, request.TileResult.Status);
            }
            if(bitmap != null)
            {
                int imageSizeBytes;
                // A System.Drawing image may not be used from two threads at once, so writing
                // locks the image instance while it is encoded to the response.
                lock(bitmap) request.Page.WritePNGToResponse(bitmap, out imageSizeBytes);
                ServedTile(request, imageSizeBytes);
            }
            else if(request.Page.Response.StatusCode == 200)
            {
                throw new SyraLorInternalException("Expected to return either the requested tile or an error tile, neither were found.", InternalExceptions.TileRequestError);
            }

        }

        /// <summary>
        /// Copies the finished request's fallback flag, error and status to each parked duplicate,
        /// then finishes that duplicate.
        /// </summary>
        internal static void PropagateToDuplicates(TileRequest finishedRequest)
        {
            var jobs = GetMergedJobs(finishedRequest);
            foreach(var job in jobs)
            {
                job.IsFallback = finishedRequest.IsFallback;
                job.TileResult.ErrorMessage = finishedRequest.TileResult.ErrorMessage;
                job.TileResult.Status = finishedRequest.TileResult.Status;
                // tileIndex counts hand-offs. For example, a finished index of 98 gives 99 and the
                // duplicate runs inline with DoJob, while 99 gives 100, which resets to 0 and
                // sends the duplicate back through the worker pool.
                job.tileIndex = finishedRequest.tileIndex + 1;
                if(job.tileIndex >= 100)
                {
                    job.tileIndex = 0;
                    AttemptWorkerPoolProcess(job);
                }
                else
                {
                    job.DoJob();
                }
            }
        }

        /// <summary>
        /// Finds and removes the matches under the same lock, so each parked request is returned to
        /// one caller at most.
        /// </summary>
        private static List<TileRequest> GetMergedJobs(TileRequest request)
        {
            Predicate<TileRequest> IsMergeWithMatch = r => r.RequestKey == request.RequestKey;
            lock(m_CollapsedRequests)
            {
                var results = m_CollapsedRequests.FindAll(IsMergeWithMatch);
                m_CollapsedRequests.RemoveAll(IsMergeWithMatch);
                return results;
            }
        }

        /// <summary>
        /// The style comes from the "s" query value: empty uses the default style, and an unknown
        /// key is checked in RequestableStyles before the request fails with HTTP 400.
        /// </summary>
        private TileRequest CreateTileRequest(TileParams tileParams)
        {
            string styleKey = Request["s"];
            MapStyle style;
            if(String.IsNullOrEmpty(styleKey))
            {
                style = Support.MapStyleRegistry.GetDefaultStyle();
            }
            else
            {
                style = Support.MapStyleRegistry.FindStyle(styleKey);
                if(style == null && !TileBase.RequestableStyles.TryGetValue(styleKey, out style))
                {
                    throw new HttpException(400, String.Format("Invalid style: {0}", styleKey));
                }
            }
            string layer;
            bool hasCacheLayer;
            GeoStreamRenderer renderer;
            var requestType = GetRequestType(Request, tileParams, styleKey, out layer, out hasCacheLayer, out renderer);
            TileRequest request = null;
            // Traffic and WMS requests pass a license check before the request object is built. A
            // styled WMS request is used only when a satellite layer was added.
            switch(requestType)
            {
                case TileRequestType.Traffic:
                    SyraLorLicense.CheckCanUseTraffic();
                    request = new Support.TrafficTileRequest(this, tileParams, Logger);
                    break;
                case TileRequestType.Wms:
                    EnsureWmsRequestAuthorized(Request);
                    if(hasCacheLayer)
                    {
                        request = new Support.WmsStyledTileRequest(this, tileParams, Logger, layer, style);
                    }
                    else
                    {
                        request = new Support.WmsTileRequest(this, tileParams, Logger, layer);
                    }
                    break;
                case TileRequestType.GSRenderer:
                    request = new Support.GeoStreamRendererTileRequest(this, renderer, tileParams, Logger);
                    break;
                case TileRequestType.GBMap:
                    request = new Support.GBMapTileRequest(this, tileParams, Logger, style);
                    break;
                case TileRequestType.ImageUnderlay:
                    request = new Support.ImageUnderlayTileRequest(this, tileParams, Logger, style, styleKey);
                    break;
                default:
                    throw new TileRequestException(500, "An Internal error occured");
            }
            return request;
        }

        /// <summary>
        /// WMS requests for the WMS satellite need the satellite imagery license. Every other WMS
        /// request needs the tile layers license.
        /// </summary>
        private static void EnsureWmsRequestAuthorized(HttpRequest request)
        {
            var satelliteType = Support.SatelliteTypes.SatelliteType(request["satellite"]);

            if(satelliteType == Support.SatelliteTypes.SatelliteKind.WMSSatellite)
            {
                SyraLorLicense.CheckCanUseSatelliteImagery();
            }
            else
            {
                SyraLorLicense.CheckCanUseTileLayers();
            }
        }

        /// <summary>
        /// The flags are resolved first and then checked in a fixed order: traffic, renderer, WMS,
        /// image underlay, and finally the base map. Setting more than one of the first three flags
        /// fails with HTTP 400.
        /// </summary>
        private TileRequestType GetRequestType(HttpRequest request, TileParams param, string styleKey,
                                               out string layer, out bool hasCacheLayer,
                                               out GeoStreamRenderer rendererLayer)
        {
            bool isWMSSatelliteLayerPresent = WmsLayers.ContainsKey(WMSSatelliteLayerName);

            layer = request["layer"] ?? "";
            hasCacheLayer = false;
            // A page that is itself a GeoStreamRenderer always counts as a renderer request;
            // otherwise the layer name is looked up in Renderers.
            rendererLayer = this as GeoStreamRenderer;
            var isRendererLayer = rendererLayer != null || Renderers.TryGetValue(layer, out rendererLayer);
            bool isTraffic = request.Url.LocalPath.EndsWith("/trafficoverlay.aspx");
            // A non-empty layer counts as WMS when it is a known WMS layer or is not a renderer.
            // So an unknown name such as "foo" is still treated as WMS, and "" is never WMS.
            bool isWmsLayer = !string.IsNullOrEmpty(layer) &&
                              (WmsLayers.ContainsKey(layer) || !isRendererLayer);
            var satelliteType = Support.SatelliteTypes.SatelliteType(request["satellite"]);
            // Both satellite kinds force a WMS request and add the satellite layer to the list.
            // For example, layer "roads" with the WMS satellite becomes "WMSSatellite,roads".
            switch(satelliteType)
            {
                case Support.SatelliteTypes.SatelliteKind.WMSSatellite:
                    if(!isWMSSatelliteLayerPresent)
                    {
                        throw new TileRequestException(400, "Satellite imagery is not supported with WMS layers on this server.");
                    }
                    isWmsLayer = true;
                    hasCacheLayer = true;
                    layer = AppendLayer(layer, WMSSatelliteLayerName);
                    break;
                case Support.SatelliteTypes.SatelliteKind.ImageryCache:
                    isWmsLayer = true;
                    hasCacheLayer = true;
                    layer = AppendLayer(layer, request["satellite"]);
                    break;
                default:
                    hasCacheLayer = false;
                    break;
            }
            if(ArrayUtils.Count(new[] { isTraffic, isWmsLayer, isRendererLayer }, b => b) > 1)
            {
                throw new TileRequestException(400,
                                               "Traffic tiles, Layer tiles, and GeoStreamRenderer tiles must be requested separately.");
            }
            if(isTraffic)
            {
                return TileRequestType.Traffic;
            }
            if(isRendererLayer)
            {
                return TileRequestType.GSRenderer;
            }
            if(isWmsLayer)
            {
                return TileRequestType.Wms;
            }
            if(Support.ImageUnderlayRules.IsImageTile(param.WorldSize, param.DisplayScale, styleKey))
            {
                return TileRequestType.ImageUnderlay;
            }
            return TileRequestType.GBMap;
        }

        /// <summary>
        /// Prepends the satellite name unless it is already in the comma-separated list. For
        /// example, "roads,WMSSatellite" stays as it is, "roads" becomes "WMSSatellite,roads", and
        /// an empty list becomes the satellite name alone.
        /// </summary>
        private static string AppendLayer(string layer, string requestedSatellite)
        {
            string result;
            if(string.IsNullOrEmpty(layer))
            {
                result = requestedSatellite;
            }
            else
            {
                // The name is escaped so regex characters in it match literally. Spaces are
                // allowed before the name inside the list, but not after it.
                var isInListRegex = new Regex(string.Format("(^|,) *{0}(,|$)", Regex.Escape(requestedSatellite)));
                if(isInListRegex.IsMatch(layer))
                {
                    result = layer;
                }
                else
                {
                    result = string.Format("{0},{1}", requestedSatellite, layer);
                }
            }
            return result;
        }

        /// <summary>
        /// The time is measured from QueuedTime. TileGenerated chooses which time statistic is
        /// recorded, and styled WMS requests also count as satellite tiles.
        /// </summary>
        public static void ServedTile(TileRequest request, int imageSizeBytes)
        {
            TimeSpan time = DateTime.Now - request.QueuedTime;
            if(request.TileGenerated)
            {
                GeoStreamStatistics.RecordTileServeInstantly(time);
            }
            else
            {
                GeoStreamStatistics.RecordTileServeFromWorkerPool(time);
            }
            if(request.TileRequestType == TileRequestType.Wms)
            {
                GeoStreamStatistics.IncrementWmsTilesServed();
                if(request is Support.WmsStyledTileRequest)
                {
                    GeoStreamStatistics.IncrementSatelliteTilesServed();
                }
            }
            GeoStreamStatistics.RecordDataServed(imageSizeBytes);
        }

        #region TileCache 

        /// <summary>
        /// Cache errors are logged and swallowed, so a failed write never fails the tile request.
        /// </summary>
        internal static void AddTileToCache(string path, int x, int y, BasemapLayer basemapLayer, DateTime timestamp, Image image)
        {
            var cacheKey = GetCacheKey(path, x, y, basemapLayer);
            try
            {
                tileCache.Put(cacheKey, timestamp, image);
            }
            catch(Exception e)
            {
                GeoStreamSettings.GeoStreamLog.LogException(e, "Exception adding tile to cache");
            }
        }

        /// <summary>
        /// Any cache exception is reported as a miss with a null image, so the caller can still
        /// render the tile.
        /// </summary>
        internal static bool TryGetCachedTile(string path, int x, int y, BasemapLayer basemapLayer, out Image image)
        {
            var cacheKey = GetCacheKey(path, x, y, basemapLayer);
            try
            {
                return tileCache.TryGet(cacheKey, out image);
            }
            catch(Exception e)
            {
                GeoStreamSettings.GeoStreamLog.LogException(e, "Exception retrieving tile from cache");
                image = null;
                return false;
            }
        }

        /// <summary>
        /// The key joins path, x, y and a layer suffix, then adds a second suffix chosen by two
        /// Settings flags, with the later check overriding the earlier one. For example, path
        /// "t/12", x 5, y 7, a flat layer and neither flag adding a suffix give
        /// "t/12/5.7_flat.png".
        /// </summary>
        private static string GetCacheKey(string path, int x, int y, BasemapLayer basemapLayer)
        {
            var suffix = basemapLayer.IsAuxiliaryLayer ? string.Format("_{0}", basemapLayer.AuxiliaryLayer) : "_flat";
            var debugSuffix = Settings.IsRelease ? string.Empty : "_URV";
            if (!Settings.enforceUnobfuscated)
	        {
                debugSuffix="_UNOB";
            }
            var cacheKey = string.Format("{0}/{1}.{2}{3}{4}.png", path, x, y, suffix, debugSuffix);
            return cacheKey;
        }

        #endregion
        #endregion
    }
}
