/*
 * Renders a map layer by splitting the map's pixel area into tiles no larger than the layer's
 * MaxTileSize, fetching each tile from the layer's WMS URL on its own thread, and drawing the
 * results into one bitmap at the layer's opacity. RenderImage works out padded geographic bounds
 * for each tile and hands each one to GetOneTileImage through a TileRequest2. It then waits on
 * their events against a shared deadline, classifies the tile errors and calls StitchPieces.
 * Worker threads report back only through the TileRequest2 fields they set before signalling Done.
 * Authentication tokens for layers with an AuthUrl are cached in a static dictionary that all
 * instances share, guarded by tokenLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Text;
using System.Globalization;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Repositories;

using Exception=System.Exception;
using Color=System.Drawing.Color;
using Bitmap=System.Drawing.Bitmap;
using Graphics=System.Drawing.Graphics;
using Image=System.Drawing.Image;
using ImageFormat=System.Drawing.Imaging.ImageFormat;
using DateTime=System.DateTime;
using Size=System.Drawing.Size;
using Rectangle=System.Drawing.Rectangle;
using Tile=Zennetia.SyraLor.GeoStream.Server.Tile;
using System.Diagnostics;

namespace Support
{
    /// <summary>
    /// Generates images for Wms Tile Server
    /// </summary>
	internal class WmsTileRenderer
	{
        /// <summary>
        /// Threshold in minutes that a layer's ExpiryMinutes must exceed before a render may bypass
        /// the server cache (see IsOlderThanExpiry).
        /// </summary>
        private const int AuthenticationDurationMins = 60;

		/// <summary>
		/// Key used to look up the layer definition in Tile.WmsLayers on every render.
		/// </summary>
		String cacheCategory;

        /// <summary>
        /// Static, so one lock and one token table serve every renderer instance and every worker
        /// thread; tokens are keyed by layer name.
        /// </summary>
        static object tokenLock = new Object();
        static Dictionary<string, Guid> tilingAuthTokens = new Dictionary<string, Guid>();

		internal WmsTileRenderer(Map map, string cacheCategory, bool coversWholeWorld)
        {
            this.Map = map;
            this.CoversWholeWorld = coversWholeWorld;
            this.cacheCategory = cacheCategory;
		}

        /// <summary>
        /// Fetches the token inside the lock, so concurrent authentications are serialized
        /// including the network call, and a new token overwrites any earlier one for that layer.
        /// </summary>
        internal static void AuthenticateLayer(string layerName, string authUrl)
        {
            lock (tokenLock)
            {
                Guid token = Tile.GetSatelliteAuthToken(authUrl);
                tilingAuthTokens[layerName] = token;
            }
        }

        internal Map Map { get; private set; }

        internal bool CoversWholeWorld { get; private set; }

        /// <summary>
        /// True only when ExpiryMinutes is strictly greater than 60; a layer with exactly 60
        /// returns false.
        /// </summary>
        static bool IsOlderThanExpiry(WmsLayer wmsLayerState)
        {
            return wmsLayerState.ExpiryMinutes > AuthenticationDurationMins;
        }

        /// <summary>
        /// Called with ignoreCache true, tiles ask the server to skip its cache only if the layer
        /// also passes IsOlderThanExpiry; otherwise the flag has no effect.
        /// </summary>
        internal Image RenderImage(bool ignoreCache)
        {
            WmsLayer layer;
            try
            {
                // Any failure of this lookup, such as a missing key, is turned into a
                // ConfigurationException naming the category.
                layer = Tile.WmsLayers[cacheCategory];
            }
            catch
            {
                throw new ConfigurationException(cacheCategory + " was not found in layers.config or was configured incorrectly.");
            }

            // A map that does not cover the whole world is inset on every side; for example,
            // DisplayScale 2 gives a 100-pixel margin that no tile covers.
            int leftBorder = CoversWholeWorld ? 0 : 50 * Map.DisplayScale;

            int minX = leftBorder;
            int minY = leftBorder;
            int maxX = Map.Size.Width - leftBorder;
            int maxY = Map.Size.Height - leftBorder;

            // Tile size is capped by the layer limit and by the area itself. For a 1000x800 map
            // with a 50-pixel border and MaxTileSize 512, the area is 900x700, giving tiles 512
            // and 388 wide by 512 and 188 high, so four tiles.
            int thisTileWidth = Math.Min(layer.MaxTileSize, maxX - minX);
            int thisTileHeight = Math.Min(layer.MaxTileSize, maxY - minY);
            var tiles = new List<TileBounds>();

            for (int y = minY; y < maxY; y += thisTileHeight)
            {
                for (int x = minX; x < maxX; x += thisTileWidth)
                {
                    // Clips the last column and row so they end exactly at maxX and maxY.
                    var tileWidth = Math.Min(thisTileWidth, maxX - x);
                    var tileHeight = Math.Min(thisTileHeight, maxY - y);

                    // The geographic box is widened by 2 pixels on every side: the minimum corner
                    // takes the smaller lat and lon of the tile's bottom-left pixel and a point 2
                    // pixels beyond it, and the maximum corner does the same at the top-right. The
                    // Min/Max calls keep the box ordered whatever direction XYtoLatLon maps
                    // pixels.
                    var topLeft = Map.XYtoLatLon(x, y + tileHeight);
                    var bottomRight = Map.XYtoLatLon(x - 2, y + tileHeight + 2);
                    var bottomRightPlus = Map.XYtoLatLon(x + tileWidth, y);
                    var topLeftPlus = Map.XYtoLatLon(x + tileWidth + 2, y - 2);

                    var topLeft2 = new LatLon(Math.Min(topLeft.Lat, bottomRight.Lat), Math.Min(topLeft.Lon, bottomRight.Lon));
                    var bottomRight2 = new LatLon(Math.Max(bottomRightPlus.Lat, topLeftPlus.Lat), Math.Max(bottomRightPlus.Lon, topLeftPlus.Lon));

                    // PaddedSize adds the 2-pixel margin on both sides to match the widened box,
                    // and ImageRect at (2,2) selects the unpadded centre that StitchPieces copies
                    // into MapRect.
                    tiles.Add(new TileBounds
                    {
                        MinLatLon = topLeft2,
                        MaxLatLon = bottomRight2,
                        PaddedSize = new Size(tileWidth + 4, tileHeight + 4),
                        MapRect = new Rectangle(x, y, tileWidth, tileHeight),
                        ImageRect = new Rectangle(2, 2, tileWidth, tileHeight)
                    });
                }
            }

            var workers = new List<TileRequest2>();
            var waitHandles = new ManualResetEvent[tiles.Count];

            for (int i = 0; i < tiles.Count; ++i)
            {
                // Each request captures the caller's repository so that the worker thread can
                // install it before doing any work.
                var w = new TileRequest2
                            {
                                Bounds = tiles[i],
                                Layer = layer,
                                Done = new ManualResetEvent(false),
                                SourceMap = Map,
                                Error = null,
                                TileImage = null,
                                CallerRepository = Repository.CurrentThreadRepository,
                                IgnoreCache = IsOlderThanExpiry(layer) && ignoreCache
                            };

                waitHandles[i] = w.Done;
                workers.Add(w);
                // One thread per tile, all started before any waiting begins.
                var workerRequestThread = GBThread.CreateThread(GetOneTileImage, null, "RequestWMSImage Thread", ThreadPriority.Normal);
                workerRequestThread.Start(w);
            }

            // Each handle is waited on in turn against one shared deadline. A timeout fails the
            // whole image, even if some tiles arrived.
            DateTime deadline = DateTime.UtcNow + TimeSpan.FromSeconds(layer.RequestTimeoutSeconds);
            bool completed = true;
            foreach (var handle in waitHandles)
            {
                TimeSpan remaining = deadline - DateTime.UtcNow;
                if (!handle.WaitOne(remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining))
                {
                    completed = false;
                    break;
                }
            }
            if (!completed)
            {
                throw new WmsFetchException("Timed out waiting for RequestWMSImage Threads to complete");
            }
            foreach (var handle in waitHandles)
                handle.Close();

            // Error handling below: a tile error whose inner message does not match the layer's
            // allowed-error list aborts the render. Allowed errors are tolerated as long as at
            // least one tile succeeded, and those tiles are simply left blank.
            string[] tilingFailures = layer.TilePortionAllowedErrorStringList;
            bool wmsExceptionsEncountered = true;
            Exception tilingException = null;
            // An exception thrown inside this delegate leaves ForEach and propagates out of
            // RenderImage.
            workers.ForEach(delegate(TileRequest2 tw)
            {
                if (tw.Error == null)
                {
                    wmsExceptionsEncountered = false;
                    return;
                }

                if (!IsWmsTileAllowedFailure(tw.Error, tilingFailures))
                    throw new WmsFetchException(tw.Error.Message, tw.Error);

                if (tilingException == null)
                    tilingException = tw.Error;
            });

            // Reached only when no tile came back without an error and every error was an allowed
            // one; the first allowed error is rethrown as the cause.
            if (wmsExceptionsEncountered)
                throw new WmsFetchException(tilingException.Message, tilingException);

            return StitchPieces(workers, layer.Opacity);
        }

        /// <summary>
        /// Only the inner exception's message is checked, so an error with no inner exception never
        /// counts as allowed. Empty entries in the list are skipped because every string contains
        /// the empty string.
        /// </summary>
        bool IsWmsTileAllowedFailure(Exception ex, string[] tilingFailures)
        {
            if (ex.InnerException != null)
            {
                string innerMessage = ex.InnerException.Message;
                foreach (string failure in tilingFailures)
                {
                    if (!string.IsNullOrEmpty(failure) && innerMessage.Contains(failure))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null text never matches; GetOneTileImage uses this on the raw body of a non-image
        /// response.
        /// </summary>
        bool IsWmsTileAllowedFailure(string exceptionText, string[] tilingFailures)
        {
            foreach (string failure in tilingFailures)
            {
                if (!string.IsNullOrEmpty(failure) && exceptionText != null && exceptionText.Contains(failure))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a full map-sized bitmap, so the border area and any tile without an image stay
        /// blank.
        /// </summary>
        Image StitchPieces(List<TileRequest2> workers, int opacity)
		{
            Image finalImage;
            {
                Size size = Map.Size;
                finalImage = BitmapFactory.CreateBitmap(size.Width, Map.Size.Height);
            }
			var gr = Graphics.FromImage(finalImage);

			// Set opacity of the layer
			var colorMatrix = new System.Drawing.Imaging.ColorMatrix();
			// Matrix33 scales the alpha channel: opacity 100 gives 1.0 and leaves tiles unchanged,
			// while 50 halves every pixel's alpha.
			colorMatrix.Matrix33 = opacity / 100.0f;

			var imageAttributes = new System.Drawing.Imaging.ImageAttributes();
			imageAttributes.SetColorMatrix(colorMatrix,
										   System.Drawing.Imaging.ColorMatrixFlag.Default,
										   System.Drawing.Imaging.ColorAdjustType.Bitmap);

            foreach (var worker in workers)
            {
                var img = worker.TileImage;
                // Failed or empty tiles have no image and are skipped, leaving a gap in the
                // result.
                if (img == null)
					continue;
                
                // Copies only the ImageRect part of the padded tile into its MapRect position,
                // which drops the 2-pixel margin.
                gr.DrawImage(img,
                             worker.Bounds.MapRect,
                             worker.Bounds.ImageRect.X,
                             worker.Bounds.ImageRect.Y,
                             worker.Bounds.ImageRect.Width,
                             worker.Bounds.ImageRect.Height,
                             GraphicsUnit.Pixel,
                             imageAttributes);
                // Each tile bitmap is disposed once drawn; the caller owns only the returned
                // image.
                img.Dispose();
            }
            gr.Dispose();
            imageAttributes.Dispose();
            return finalImage;
		}

        /// <summary>
        /// PaddedSize is the pixel size requested from the server, ImageRect the part of the
        /// returned image that is kept, MapRect its destination in the map, and MinLatLon/MaxLatLon
        /// the padded geographic box.
        /// </summary>
        private class TileBounds
        {
            public Size PaddedSize;
            public Rectangle ImageRect, MapRect;
            public LatLon MinLatLon, MaxLatLon;
        }

        /// <summary>
        /// Shared between RenderImage and one worker thread. The worker writes Error and TileImage
        /// before setting Done, and the caller reads them only after the wait.
        /// </summary>
        private class TileRequest2
        {
            public TileBounds Bounds;
            public WmsLayer Layer;
            public Map SourceMap;
            public ManualResetEvent Done;
            public Repository CallerRepository;
            public bool IgnoreCache;
            public Exception Error;
            public Image TileImage;
        }

        void GetOneTileImage(object data)
        {
            TileRequest2 tw = (TileRequest2)data;
            // Installs the caller's repository on this worker thread before anything else runs.
            Repository.CurrentThreadRepository = tw.CallerRepository;
            var tilingInfo = tw.Bounds;
            var layer = tw.Layer;

            StringBuilder requestString = new StringBuilder();
            // Parameters are appended with a leading '&', so the layer URL is expected to already
            // carry a query string, including SRS.
            requestString.Append(layer.Url.OriginalString);
            requestString.AppendFormat(CultureInfo.InvariantCulture, "&width={0}&height={1}", tilingInfo.PaddedSize.Width, tilingInfo.PaddedSize.Height);

            LatLon topLeft = tilingInfo.MinLatLon;
            LatLon bottomRight = tilingInfo.MaxLatLon;
            double minX, minY, maxX, maxY;

            // EPSG:4326 uses the LatLon x/y values directly, while the two Mercator systems are
            // converted to projected metres; any other SRS throws here, before the try block.
            if (layer.SRS == SRS.EPSG4326)
            {
                minX = topLeft.x;
                minY = topLeft.y;
                maxX = bottomRight.x;
                maxY = bottomRight.y;
            }
            else if (layer.SRS == SRS.EPSG3857)
            {
                MathUtil.LatLonToEPSG3857(topLeft, out minX, out minY);
                MathUtil.LatLonToEPSG3857(bottomRight, out maxX, out maxY);
            }
            else if (layer.SRS == SRS.EPSG3395)
            {
                MathUtil.LatLonToEPSG3395(topLeft, out minX, out minY);
                MathUtil.LatLonToEPSG3395(bottomRight, out maxX, out maxY);
            }
            else
            {
                string message = string.Format("SRS should have been specified in the layer URL (Name {0})", layer.Name);
                GeoStreamSettings.WMSLogger.Error(message);
                throw new SyraLorInternalException(message, InternalExceptions.InvalidWmsRequest);
            }

            // Invariant culture keeps the decimal separator a dot, so the four BBOX numbers stay
            // comma-separated regardless of server locale.
            requestString.AppendFormat(CultureInfo.InvariantCulture, "&BBOX={0},{1},{2},{3}", minX, minY, maxX, maxY);

            if (tw.IgnoreCache)
            {
                requestString.Append("&ignorecache=true");
            }
            var request = (HttpWebRequest)WebRequest.Create(requestString.ToString());
            Image img = null;
            HttpWebResponse resp = null;

            // Every return inside this try passes through finally, which stores the image and sets
            // Done so the waiting caller is released.
            try
            {
                if (!String.IsNullOrEmpty(layer.AuthUrl))
                {
                    Cookie tempCookie = null;
                    // The token cache is read under tokenLock. Two threads can both authenticate
                    // the same layer, and the later one's token wins.
                    bool hasToken;
                    lock (tokenLock)
                        hasToken = tilingAuthTokens.ContainsKey(layer.Name);
                    if (!hasToken)
                    {
                        try
                        {
                            AuthenticateLayer(layer.Name, layer.AuthUrl);
                        }
                        catch (Exception)
                        {
                            GeoStreamSettings.WMSLogger.Error("WMS Imagery layer {0} failure. Unable to authenticate with ImageryCache at url: {1}", layer.Name, layer.AuthUrl);
                            tw.Error = new WmsImageryCacheFetchException("Unable to authenticate with imagery cache for imagery layer " + layer.Name);
                            // Authentication failure fails only this tile; the token table is left
                            // unchanged, so a later request will try again.
                            return;
                        }
                    }

                    Guid token;
                    lock (tokenLock)
                        token = tilingAuthTokens[layer.Name];
                    // The token is sent as a cookie named "a", scoped to the request host and root
                    // path.
                    tempCookie = new Cookie("a", token.ToString(), "/", request.RequestUri.Host);

                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(tempCookie);
                }

                GeoStreamSettings.WMSLogger.Info("Requesting {0}", request.RequestUri);
                Log.Info("Requesting {0}", request.RequestUri);


                try
                {
                    resp = GetWebResponse(request, TimeSpan.FromSeconds(layer.RequestTimeoutSeconds));
                }
                catch (WebException wex)
                {
                    GeoStreamSettings.WMSLogger.LogException(wex, "Exception while fetching WMS Imagery");
                    if (wex.Status == WebExceptionStatus.Timeout)
                    {
                        tw.Error = new WmsFetchException("The request to the WMS Server timed out.", wex);
                        return;
                    }
                    if (wex.Response != null)
                    {
                        // An HTTP error status still carries a response, which is processed below
                        // so that its error headers or body can be examined.
                        resp = (HttpWebResponse)wex.Response;
                    }
                    else
                    {
                        tw.Error = new WebException("No response from Imagery Server.");
                        GeoStreamSettings.WMSLogger.Error("No WMS Response");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    tw.Error = ex;
                    GeoStreamSettings.WMSLogger.Error("Exception while fetching WMS Imagery", ex);
                    return;
                }

                // GetWebResponse returns null when it swallows an [ERR0952] failure; the tile then
                // ends with neither image nor error, and RenderImage treats it as a success with a
                // blank area.
                if (resp == null)
                    return;

                if (resp.Headers["X-ImageryCacheError"] != null)
                {
                    GeoStreamSettings.WMSLogger.Error("ImageryCache Error {0}", resp.Headers["X-ImageryCacheError"]);
                    // The response is closed in finally after this helper has read its headers.
                    ProcessImageryResponseError(resp, tw, layer.Name);
                    return;
                }

                // Check if this is an image or not.
                if (!resp.ContentType.ToLower().Contains("image"))
                {
                    using (var rdr = new StreamReader(resp.GetResponseStream()))
                    {
                        string errorResponse = null;
                        try
                        {
                            errorResponse = rdr.ReadToEnd();
                            GeoStreamSettings.WMSLogger.Error("WMS Fetch Error, the provider for layer {0} returned an error: {1}", layer.Name, errorResponse);
                        }
                        catch (Exception ex)
                        {
                            GeoStreamSettings.WMSLogger.LogException(ex, "WMS Fetch Error, the provider for layer {0} did not return an image", layer.Name);
                        }

                        string summary = string.Format("WMS Fetch Error, the WMS provider did not return any imagery for layer {0}.", layer.Name);
                        string[] tilingFailures = layer.TilePortionAllowedErrorStringList;
                        // An allowed match produces WmsDataUnavailableException with the body as
                        // its inner message, so RenderImage's check on InnerException matches it
                        // too; a WmsFetchException body matches nothing and aborts the render.
                        if (IsWmsTileAllowedFailure(errorResponse, tilingFailures))
                            tw.Error = new WmsDataUnavailableException(summary, string.IsNullOrEmpty(errorResponse) ? (Exception)null : new WmsDataUnavailableException(errorResponse));
                        else
                            tw.Error = new WmsFetchException(summary, string.IsNullOrEmpty(errorResponse) ? (Exception)null : new WmsFetchException(errorResponse));

                    } // End using
                    return;
                }

                // There are differing opinions on when returning null is good/bad
                // but anyway it is returned when something is wrong and then
                // stitchpieces will just not draw anything. 
                try
                {
                    // The decoded image is copied into a new Bitmap because the response stream is
                    // closed in finally, and a GDI+ image needs its source stream to stay open.
                    using (var streamImage = Image.FromStream(resp.GetResponseStream()))
                        img = new Bitmap(streamImage);
                    GeoStreamSettings.WMSLogger.Trace("Received response");
                }
                catch (Exception ex)
                {
                    tw.Error = ex;

                    GeoStreamSettings.WMSLogger.LogException(ex, "WMS Fetch Error");
                }

            } // End try
            finally
            {
                if (resp != null)
                    resp.Close();
                tw.TileImage = img;
                tw.Done.Set();
            }
        }

        /// <summary>
        /// On a ReAuthenticate header the layer token is refreshed, with any error ignored, but
        /// this tile still fails; only later requests use the new token.
        /// </summary>
        void ProcessImageryResponseError(HttpWebResponse resp, TileRequest2 tw, string layerName)
        {
            if (resp.Headers["ReAuthenticate"] != null)
            {
                try
                {
                    WmsLayer imageryDefn = Tile.WmsLayers[layerName];
                    AuthenticateLayer(layerName, imageryDefn.AuthUrl);
                }
                catch
                {
                }
                tw.Error = new WmsImageryCacheFetchException("Image Cache authentication failed.");
                return;
            }

            tw.Error = new WmsImageryCacheFetchException(resp.Headers["X-ImageryCacheError"]);
        }

        /// <summary>
        /// Matches text such as "[ERR0952]" and captures the digits as errcode.
        /// </summary>
        static Regex TimeoutErrorCodeRegex = new Regex(@"\[ERR(?<errcode>[0-9]+)\]", RegexOptions.Compiled);

        HttpWebResponse GetWebResponse(HttpWebRequest request, TimeSpan timeout)
        {
            HttpWebResponse resp = null;
            try
            {
                // Both the connect and the read/write timeout get the same value, for example 30
                // seconds becomes 30000 ms; a TimeSpan over about 24.8 days overflows the int.
                int timeoutInMilliseconds = (int)timeout.TotalMilliseconds;
                request.Timeout = timeoutInMilliseconds;
                request.ReadWriteTimeout = timeoutInMilliseconds;
                resp = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception exc)
            {
                var match = TimeoutErrorCodeRegex.Match(exc.Message);
                // Only errcode 0952 is swallowed, and null is returned; every other exception is
                // rethrown with throw, which keeps its stack trace.
                if (match.Success && match.Groups["errcode"].Value == "0952")
                {
                    // timeout, intentionally blank
                }
                else
                {
                    throw;
                }
            }

            return resp;
        }
	}
}
