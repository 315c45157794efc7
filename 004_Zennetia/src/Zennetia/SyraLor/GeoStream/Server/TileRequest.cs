/*
 * An abstract worker-pool task that produces one map tile image for a page by slicing it out of a
 * larger super tile. DoJob runs ExecutePooledJob under a timeout runner, which sets the thread's
 * repository and then calls GenerateTileImage. GenerateTileImage tries the in-memory super tile
 * cache, then the local cache, then builds a super tile through the subclass's GetSuperTile and
 * caches it. The image or an error message lands in TileResult, whose Result is signalled Done so
 * the waiting page can continue, and response cache headers follow ResponseMaxAge. Memory-heavy
 * steps retry after discarding cached super tiles, and failures can fall back to an image supplied
 * by FallbackImageFactory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public abstract class TileRequest : WorkerPoolTask
    {
        /// <summary>
        /// Passed to the base task as its timeout.
        /// </summary>
        private const int TILE_REQUEST_TIMEOUT_IN_SECONDS = 60;
        internal int tileIndex;
        internal bool TileGenerated;
        internal LocalRepository Repository;
        internal ITile Page;
        internal TileParams Parameters;
        protected MapStyle _style;
        protected string _basePath;
        private string requestKey;
        private SuperTileParams superTileParams;
        private int subTileStartX;
        private int subTileStartY;
        private BasemapLayer basemapLayer;
        private bool wasCachedInMemory;
        private bool wasCachedEmpty;
        private bool wasCachedOnDisk;
        private bool cachingComplete;
        private SuperTile superTile;
        public bool IsFallback;
        /// <summary>
        /// Default max-age for publicly cacheable responses; failures and fallbacks drop
        /// ResponseMaxAge to zero instead.
        /// </summary>
        private static readonly TimeSpan LOCAL_CACHE_DURATION = TimeSpan.FromDays(200);
        private TimeSpan responseMaxAge;

        public abstract TileRequestType TileRequestType { get; }

        public abstract string WorkerPoolId { get; }

        protected abstract SuperTile GetSuperTile();

        protected abstract MapType MapType { get; }

        /// <summary>
        /// TileBitmap carries a produced image and CacheKey carries an error message; Result is
        /// what the page waits on.
        /// </summary>
        internal TileRequestState TileResult = new TileRequestState();

        protected TileRequest(ITile requestPage, TileParams tileParams, ILogger logger, MapStyle style)
            : base(WorkerPoolType.WorkIntensive, logger, TimeSpan.FromSeconds(TILE_REQUEST_TIMEOUT_IN_SECONDS))
        {
            this.Page = requestPage;
            this.Parameters = tileParams;
            _style = style;
            superTileParams = new SuperTileParams(this.Parameters);
            // Offset of this tile inside its super tile, in tiles: with X = 13, XTile = 3 and
            // TilesPerSuperTile = 4, the start is 13 - 12 = 1.
            subTileStartX = this.Parameters.X - superTileParams.XTile * this.Parameters.TilesPerSuperTile;
            subTileStartY = this.Parameters.Y - superTileParams.YTile * this.Parameters.TilesPerSuperTile;
            basemapLayer = this.Parameters.BasemapLayer;
            ResponseMaxAge = LOCAL_CACHE_DURATION;
        }

        protected TimeSpan ResponseMaxAge
        {
            get { return responseMaxAge; }
            set { responseMaxAge = value; } 
        }

        /// <summary>
        /// Reads CurrentThreadRepository, so it depends on the calling thread having a repository
        /// set, as ExecutePooledJob does before generating.
        /// </summary>
        protected string DatasetHash
        {
            get { return global::Zennetia.SyraLor.Repositories.Repository.CurrentThreadRepository.GetDatasetHash(superTileParams.TileBounds); }
        }

        internal string BasePath
        {
            get { return _basePath; }
        }

        /// <summary>Ends the page's wait if this request already has its tile or its error.</summary>
        internal void TryComplete()
        {
            // Either field being set means the request already has an outcome, because Fail and
            // the fallback path store messages in CacheKey.
            if (TileResult.TileBitmap != null || TileResult.CacheKey != null)
            {
                TileResult.Result.Done();
            }
        }

        internal bool TryServeFromCache()
        {
            Image tileImage;
            if (TryGetImageFromLocalCache(out tileImage))
            {
                // Headers are set before Done so the response is ready when the waiting page
                // resumes.
                CommonHeaders();
                TileResult.TileBitmap = (Bitmap) tileImage;
                TileResult.Result.Done();
                TileGenerated = true;
                return true;
            }
            return false;
        }

        private bool TryGetImageFromLocalCache(out Image image)
        {
            Image tileImage = null;
            var imageFound = false;

            DoAndRetryOnOutOfMemory(new Action(()=>
            {
                // Assigns captured locals because out parameters cannot be used inside a lambda.
                imageFound = Tile.TryGetCachedTile(RequestKey, subTileStartX, subTileStartY, basemapLayer, out tileImage);
            }), "Ran out of memory while trying load tile from cache");

            image = tileImage;
            return imageFound;
        }

        internal Image GenerateTileImage()
        {
            try
            {
                // Lookup order: in-memory super tile, then local cache, then generation; the flags
                // set here choose the statistics bucket in LogCacheStats.
                wasCachedInMemory = TryGetTileFromMemory(out var tileImage);
                if (!wasCachedInMemory)
                {
                    // Traffic tiles and requests with IgnoreCache never read the local cache.
                    var allowPersistance = !Parameters.IgnoreCache && TileRequestType != TileRequestType.Traffic;
                    if (allowPersistance && TryGetImageFromLocalCache(out tileImage))
                    {
                        wasCachedOnDisk = true;
                    }
                    else
                    {
                        // GenerateSuperTile stores its result in the superTile field; a null
                        // result yields a blank tile.
                        DoAndRetryOnOutOfMemory(GenerateSuperTile, "Ran out of memory while trying to generate SuperTile");
                        
                        SuperTile getSuperTile = null;
                        if (superTile == null)
                        {
                            tileImage = GenerateBlankTile();
                        }
                        else if (Tile.superTileCache.TryGetSuperTile(superTile.Key, out getSuperTile))
                        {
                            superTile = getSuperTile;
                            tileImage = GetSuperTileTileImage(superTile);
                            wasCachedOnDisk = true;
                        }
                        else
                        {
                            DoAndRetryOnOutOfMemory(() => tileImage = GetSuperTileTileImage(superTile), "Ran out of memory while trying to slice tile image from SuperTile");
                            // Adding the new super tile lets later requests for other tiles inside
                            // it succeed in TryGetTileFromMemory.
                            Tile.superTileCache.Add(superTile);
                        }
                    }
                }

                return tileImage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // A zero max-age makes CommonHeaders send no-cache, so an error or fallback
                // response is not kept by clients.
                ResponseMaxAge = TimeSpan.Zero;
                var fallback = FallbackImageFactory;
                // With no factory the exception reaches DoJob's handler unchanged.
                if (fallback == null) throw;
                var tileImage = GetAndCacheFallbackImage();
                // Storing the message in CacheKey makes TryComplete treat the request as finished.
                TileResult.CacheKey = ex.Message;
                return tileImage;
            }
        }

        private bool TryGetTileFromMemory(out Image tileImage)
        {
            // Looks up by RequestKey and leaves the found super tile in the field on a hit.
            if (Tile.superTileCache.TryGetSuperTile(RequestKey, out superTile))
            {
                tileImage = GetSuperTileTileImage(superTile);
                return true;
            }
            tileImage = null;
            return false;
        }

        private Image GetSuperTileTileImage(SuperTile getSuperTile)
        {
            // GetTile also reports whether the tile was empty, which LogCacheStats uses to
            // separate pre-rendered from pre-generated hits.
            return getSuperTile.GetTile(subTileStartX, subTileStartY, basemapLayer, out wasCachedEmpty);
        }

        private Image GetAndCacheFallbackImage()
        {
            Logger.Info(
                "Failed to generate tile of type {0} at {1},{2} zoom {3} layer {4}. " +
                "Falling back to default tile.", TileRequestType, Parameters.X, 
                Parameters.Y, Parameters.Zoom, basemapLayer.Index);

            // Marks the current worker task's status as getting a fallback tile.
            WorkerPool.DoForCurrentTask(MarkAsFallbackJob);
            IsFallback = true;
            GeoStreamStatistics.IncrementFallbackTiles();
            return FallbackImageFactory.Invoke();
        }

        internal virtual Func<Image> FallbackImageFactory{ get { return null; } }

        private Image GenerateBlankTile()
        {
            Image blankTile = null;
            DoAndRetryOnOutOfMemory(() => blankTile = TileBase.GenerateBlankTile(Parameters),
                "Ran out of memory while trying to generate blank tile");
            return blankTile;
        }

        private void DoAndRetryOnOutOfMemory(Action runMemoryIntensive, string outOfMemoryMessage)
        {
            // Up to 20 attempts; each OutOfMemoryException discards one cached super tile before
            // retrying, and the exception is rethrown on the last attempt or when nothing can be
            // discarded. A first failure logs "Attempts left: 19".
            for (var retry = 1; retry <= 20; retry++)
            {
                try
                {
                    runMemoryIntensive();
                    break;
                }
                catch (OutOfMemoryException)
                {
                    if (retry == 20 || !Tile.superTileCache.DiscardOneSuperTile())
                    {
                        throw;
                    }

                    Logger.Info("{0}, discarded existing SuperTile and retrying. Attempts left: {1}",
                        outOfMemoryMessage, 20 - retry);
                }
            }
        }

        protected override void Cull()
        {
            base.Cull();
            GeoStreamStatistics.IncrementCulledRequests();
        }

        protected SuperTile GetSuperTile(TileCacheSettings cacheSettings, params SuperTile[] superTiles)
        {
            return Page.GenerateSuperTile(_style, cacheSettings, superTiles);
        }

        protected SuperTile GetSuperTile(Dictionary<string, float> parameters, string wmsLayer,
            IMapRenderer renderer, TileCacheSettings cacheSettings)
        {
            return Page.GenerateSuperTile(
                Parameters, _style, parameters, TileRequestType, wmsLayer, MapType, renderer, cacheSettings);
        }

        public Country[] GetTileCountries()
        {
            var getter = new LocalMapSuperTile(superTileParams, new TileCacheSettings());
            return getter.GetCountries();
        }

        public override void Fail(string message)
        {
            base.Fail(message);
            // Storing the message and signalling Done unblocks the page even though no image
            // exists.
            TileResult.CacheKey = message;
            TileResult.Result.Done();
        }

        protected Dictionary<string, float> GetRequestParameters()
        {
            var paramPrefix = "param_";
            var parameters = new Dictionary<string, float>();
            // Collects numeric request parameters prefixed "param_": "param_opacity=0.5" becomes
            // key "opacity" with value 0.5; float.Parse throws on a non-numeric value.
            foreach (var key in Page.Request.Params.Keys)
            {
                var stringKey = key as string;
                if (stringKey != null && stringKey.StartsWith(paramPrefix))
                {
                    var subKey = stringKey.Substring(paramPrefix.Length);
                    parameters[subKey] = float.Parse(Page.Request[stringKey]);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Wms Layers may require parameters 
        /// </summary>
        protected string GetParameterString(Dictionary<string, float> parameters)
        {
            var paramString = new StringBuilder();
            foreach(var parameter in parameters)
            {
                // Each entry becomes "_key_value" with four decimals, so opacity 0.5 appends
                // "_opacity_0.5000".
                paramString.AppendFormat("_{0}_{1:0.0000}",parameter.Key, parameter.Value);
            }
            return paramString.ToString();
        }

        #region TileRequest implementation

        public override string RequestKey
        {
            get
            {
                // Computed from _basePath on first use and then reused, so _basePath must be set
                // before the first read; an empty key is recomputed on every read.
                return !string.IsNullOrEmpty(requestKey) ? requestKey : (requestKey = GetKey(_basePath));
            }
        }

        public override void DoJob()
        {
            try
            {
                // LogCacheStats is handed to the runner along with the job and receives the load
                // duration.
                JobTimeoutRunner.Run(ExecutePooledJob, LogCacheStats);
            }
            catch (Exception ex)
            {
                // Data-unavailable errors arrive wrapped as the inner exception and get no-content
                // handling; any other error is handled as a request error.
                if (ex.InnerException is WmsDataUnavailableException)
                    Tile.HandleNoContentError(this, ex);
                else
                    Tile.HandleRequestError(this, ex);
                cachingComplete = true;   
            }
            finally
            {
                // Runs for every outcome: headers are set, the waiter is released, and the result
                // is propagated to duplicate requests.
                CommonHeaders();
                TileResult.Result.Done();
                Tile.PropagateToDuplicates(this);
            }
        }

        #endregion TileRequest implementation

        protected string GetKey(string basePath)
        {
            // With base path "roads", 4 tiles per super tile and size 256 the key starts
            // "roads-4-256"; a DisplayScale of 2 appends "-2".
            var key = string.Format("{0}-{1}-{2}", 
                basePath, Parameters.TilesPerSuperTile, Parameters.TileSize);

            if (Parameters.DisplayScale != 1)
                key += string.Format("-{0}", Parameters.DisplayScale);

            return RequestKeyBuilder.AddDatasetHashToBaseTileRequestKey(key, superTileParams);
        }

        private void CommonHeaders()
        {
            if (ResponseMaxAge == TimeSpan.Zero)
                Page.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            else
            {
                Page.Response.Cache.SetMaxAge(ResponseMaxAge);
                Page.Response.Cache.SetCacheability(HttpCacheability.Public);
            }
        }
        
        private void GenerateSuperTile()
        {
            superTile = GetSuperTile();
        }

        private static void MarkAsFallbackJob(IWorkerPoolTask task)
        {
            task.Status = RequestStatus.GettingFallbackTile;
        }

        private static void MarkAsProcessing(IWorkerPoolTask task)
        {
            task.Status = RequestStatus.Processing;
        }

        private void ExecutePooledJob()
        {
            Image tileImage = null;
            // Must come first, since DatasetHash and other repository reads use the thread's
            // current repository.
            global::Zennetia.SyraLor.Repositories.Repository.CurrentThreadRepository = Repository;
            
            WorkerPool.DoForCurrentTask(MarkAsProcessing);

            // Fallback requests skip generation entirely and throw when no fallback image can be
            // produced.
            if (IsFallback){
                ResponseMaxAge = TimeSpan.Zero;
                if(FallbackImageFactory != null) tileImage = GetAndCacheFallbackImage();
                if (tileImage == null) throw new Exception("Failed to generate fallback image.");
            } else {
                tileImage = GenerateTileImage();
            }
            TileResult.TileBitmap = (Bitmap) tileImage;
        }

        /// <summary>
        /// Puts stats in the correct stats queue when we get/fail to get a tile from our cache
        /// </summary>
        private void LogCacheStats(TimeSpan cacheLoadDuration)
        {
            // A local-cache hit wins; otherwise a memory hit splits on whether the sliced tile was
            // empty, and everything else counts as freshly rendered.
            if (wasCachedOnDisk)
                GeoStreamStatistics.RecordCachedTileRetrieve(cacheLoadDuration);
            else if (wasCachedInMemory)
            {
                if (wasCachedEmpty)
                    GeoStreamStatistics.RecordPreRenderedTileRetrieve(cacheLoadDuration);
                else
                    GeoStreamStatistics.RecordPreGeneratedTileRetrieve(cacheLoadDuration);
            }
            else
                GeoStreamStatistics.RecordRenderedTileRetrieve(cacheLoadDuration);
        }
    }
}
