/*
 * Serves clusters of point features from a data source, computed separately for each map width in
 * pixels. A timer asks the data source for features across the whole world at its refresh rate.
 * Each successful load replaces the feature array, drops every cached cluster index and notifies
 * subscribers. Cluster requests wait for the first load, then build or reuse an R-tree index for
 * the requested width and search it by bounding box. One reader-writer lock guards the features,
 * the caches and the querying and disposed flags, and writes are made by upgrading a held reader
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using Support;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.DataSources;

namespace Zennetia.SyraLor.Clustering {
	public class LocalClusterLayer: IClusterLayer, IDisposable {
	    private readonly IClusteringAlgorithm _Algorithm;
	    private readonly IPointFeatureSource _Datasource;
	    private readonly IClusterVisualization _Visualization;
        private readonly ClusterSummaryDelegate _SummaryDel;
        /// <summary>
        /// Replaced as a whole array on each load and never changed in place, so a clustering run
        /// reads one consistent snapshot.
        /// </summary>
        private IPointFeature[] _Features;
        /// <summary>
        /// Cluster indexes keyed by world width in pixels, for example 256 and 512 each get their
        /// own index. Cleared on every successful load because they were built from the old
        /// features.
        /// </summary>
        private readonly Dictionary<int, ClusterIndex> _Caches;
        private Timer _Timer;
        private bool _IsQuerying;
        private bool _Disposed;
        /// <summary>
        /// Marks that the first data-source query has ended, whether it succeeded or failed;
        /// cluster requests and refreshes wait on it.
        /// </summary>
        private readonly Deferred _FirstQueryCompleted;
        private readonly ReaderWriterLock _Lock = new ReaderWriterLock();
        #region Events

        public event ClustersUpdatedDelegate OnClustersChanged;


        #endregion
        public LocalClusterLayer(IClusteringAlgorithm algorithm, IPointFeatureSource datasource, ClusterSummaryDelegate summaryDel, IClusterVisualization visualization)
        {
            if (algorithm == null)
                throw new ArgumentNullException("algorithm");

            if (datasource == null)
                throw new ArgumentNullException("datasource");

            if (visualization == null)
                throw new ArgumentNullException("visualization");

            SyraLorLicense.CheckCanCluster();

            _Algorithm = algorithm;
            _Datasource = datasource;
            _SummaryDel = summaryDel;
            _Visualization = visualization;
            _Features = new IPointFeature[0];
            _Caches = new Dictionary<int, ClusterIndex>();
            _FirstQueryCompleted = new Deferred();
            // A due time of zero starts the first query at once on a timer thread. Later queries
            // follow every RefreshRate.
            _Timer = new Timer(_ => StartQueryIfNotInProgress(), null, TimeSpan.Zero, datasource.RefreshRate);
        }

        ~LocalClusterLayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            using (new ReaderLockReleaser(_Lock))
            {
                // A second Dispose, or the finalizer after Dispose, finds the flag already set and
                // does nothing. The finalizer path leaves the timer alone because it may already
                // have been finalized.
                if (UpgradeLockHelper.TryUpgradeAndCheck(_Lock, () => !_Disposed))
                {
                    if (disposing && _Timer != null)
                    {
                        _Timer.Dispose();
                        _Timer = null;
                    }

                    _Disposed = true;
                }
            }
        }

        private void StartQueryIfNotInProgress()
        {
            using (new ReaderLockReleaser(_Lock))
            {
                // Only one data-source query runs at a time. Timer ticks and refreshes that arrive
                // while the flag is set are dropped. Only the end of a query, done or failed, clears
                // the flag.
                if (UpgradeLockHelper.TryUpgradeAndCheck(_Lock, () => !_Disposed && !_IsQuerying))
                    _IsQuerying = true;
                else
                    return;
            }

            // Always queries the world bounds, so every feature is loaded and requests for any box
            // can be answered from memory.
            _Datasource.BeginQuery(BoundingBox.WorldBounds, UpdateFeaturesAndNotifySubscribers, null);
        }

        private void UpdateFeaturesAndNotifySubscribers(IAsyncResult queryResult)
        {
            IEnumerable<IPointFeature> features;
            try
            {
                features = _Datasource.EndQuery(queryResult);
            }
            catch
            {
                // A failed query keeps the old features. It still clears the flag, so the next
                // tick queries again, and releases the requests waiting on the first load.
                using (new ReaderLockReleaser(_Lock))
                {
                    if (UpgradeLockHelper.TryUpgradeAndCheck(_Lock, () => !_Disposed))
                        _IsQuerying = false;
                }
                _FirstQueryCompleted.Set();
                throw;
            }
            // A null result from the data source becomes an empty feature set rather than an
            // error.
            var featureArray = new List<IPointFeature>(features ?? new IPointFeature[0]).ToArray();
            ClustersUpdatedDelegate subscribers = null;

            using (new ReaderLockReleaser(_Lock))
            {
                if (UpgradeLockHelper.TryUpgradeAndCheck(_Lock, () => !_Disposed))
                {
                    _Features = featureArray;
                    // Subscribers are read inside the lock but called after it is released, so a
                    // slow handler can't block other readers or writers.
                    subscribers = OnClustersChanged;
                    _Caches.Clear();
                    _IsQuerying = false;
                }
            }

            _FirstQueryCompleted.Set();

            if (subscribers != null)
                foreach (ClustersUpdatedDelegate handler in subscribers.GetInvocationList())
                    handler.BeginInvoke(r => handler.EndInvoke(r), this);
        }

        public IAsyncResult BeginGetClusters(int worldWidthPx, BoundingBox bbox, AsyncCallback callback, object state)
        {
            if (!bbox.IsValid)
                throw new ArgumentOutOfRangeException("bbox", "Not a valid bounding box");

            // A width of 0 or 1 is rejected because clustering needs at least two pixels across
            // the world.
            if (worldWidthPx <= 1)
                throw new ArgumentOutOfRangeException("worldWidthPx", "Must be greater than 1");

            return AsyncResult<ClusterSet>.Begin(callback, state, result =>
            {
                // Waits for the first load, so an early request sees loaded features rather than
                // the empty initial array.
                _FirstQueryCompleted.Defer(result.SetException, () => LoadOrCalculate(result, worldWidthPx, bbox));
            });
        }

        private void LoadOrCalculate(AsyncResult<ClusterSet> result, int worldWidthPx, BoundingBox bbox)
        {
            var cookie = default(LockCookie);
            ClusterIndex cache = null;

            using (new ReaderLockReleaser(_Lock))
            {
                // The check reads the cache while holding only the reader lock. When no index
                // exists for this width the lock is upgraded, and the cookie lets it be downgraded
                // again after registering.
                if (UpgradeLockHelper.TryUpgradeAndCheck(_Lock, () =>
                {
                    _Caches.TryGetValue(worldWidthPx, out cache);
                    return cache == null;
                }, ref cookie))
                {
                    // Registering the empty index before clustering lets concurrent requests for
                    // the same width find it and wait on it instead of clustering again.
                    _Caches[worldWidthPx] = cache = new ClusterIndex();
                    _Lock.DowngradeFromWriterLock(ref cookie);
                    try
                    {
                        // Runs while the reader lock is held, so a new load can't swap _Features
                        // or clear the caches mid-run.
                        BeginRun(result, cache, worldWidthPx, bbox);
                    }
                    catch
                    {
                        // A failed run unregisters its index, so the next request for this width
                        // clusters again instead of waiting on an index that is never loaded.
                        _Lock.UpgradeToWriterLock(Timeout.Infinite);
                        _Caches.Remove(worldWidthPx);
                        throw;
                    }
                }
                else
                {
                    // The index may still be loading. Its search waits until Load has run.
                    BeginQueryCacheThenEnd(result, cache, bbox);
                }
            }
        }

        private void BeginRun(AsyncResult<ClusterSet> result, ClusterIndex cache, int worldWidthPx, BoundingBox bbox)
        {
            // One square, unprojected map at world zoom, worldWidthPx pixels on each side, gives
            // the algorithm the pixel scale to cluster at.
            var map = new Map(new LatLon(0, 0), worldWidthPx, worldWidthPx, ZoomLevel.World) { Projected = false };

            using (map)
            {
                var results = _Algorithm.CalculateClusters(map, _Features, _Visualization);

                if (_SummaryDel != null)
                    foreach (var cluster in results)
                        cluster.Summary = _SummaryDel(cluster.Features);

                foreach (var cluster in results)
                    cluster.ImageId = _Visualization.GetImageId(cluster);

                // Load also releases any searches queued on this index.
                cache.Load(new List<Cluster>(results).ToArray());
            }

            BeginQueryCacheThenEnd(result, cache, bbox);
        }

        private void BeginQueryCacheThenEnd(AsyncResult<ClusterSet> result, ClusterIndex cache, BoundingBox bbox)
        {
            cache.BeginSearch(bbox, y =>
            {
                var clusters = cache.EndSearch(y);
                // ExpiresAfter tells the caller how long the clusters stay current, which is until
                // the next scheduled query.
                var data = new ClusterSet {Clusters = clusters, ExpiresAfter = _Datasource.RefreshRate};

                result.SetResult(data);
            }, null);
        }

        public ClusterSet EndGetClusters(IAsyncResult result)
        {
            return ((AsyncResult<ClusterSet>)result).Result;
        }

        public IAsyncResult BeginGetImage(string imageId, AsyncCallback callback, object state)
        {
            var image = this._Visualization.GetImage(imageId);
            // Images come straight from the visualization, so the result is already complete when
            // returned.
            return new SyncResult<Image>(callback, state, image);
        }

        public Image EndGetImage(IAsyncResult result)
        {
            return ((SyncResult<Image>)result).Result;
        }

        public IAsyncResult BeginRefresh(AsyncCallback callback, object state)
        {
            return AsyncResult<object>.Begin(callback, state, userResult =>
            {
                using (new ReaderLockReleaser(_Lock))
                {
                    _Lock.UpgradeToWriterLock(Timeout.Infinite);
                    // Reschedules the timer to fire at once. If a query is already running, that
                    // tick is dropped by the query flag.
                    _Timer.Change(TimeSpan.Zero, _Datasource.RefreshRate);
                    _FirstQueryCompleted.DeferAlways(userResult.SetException, () => userResult.SetResult(null));
                }
            });
        }

        public void EndRefresh(IAsyncResult result)
        {
            ((AsyncResult<object>)result).AsyncWaitHandle.WaitOne();
        }

        /// <summary>
        /// All look ups are zoomlevel specific.
        /// </summary>
        internal class ClusterIndex
        {
            readonly RTree _ClusterIndex;
            readonly Deferred _Defer;

            internal ClusterIndex()
            {
                _ClusterIndex = new RTree();
                _Defer = new Deferred();
            }

            internal void Load(Cluster[] clusters)
            {
                foreach (var cluster in clusters)
                    _ClusterIndex.Insert(new RTreeRect(cluster.BoundingBox), cluster);

                _Defer.Set();
            }

            internal IAsyncResult BeginSearch(BoundingBox bbox, AsyncCallback callback, object data)
            {
                return AsyncResult<Cluster[]>.Begin(callback, data, result =>
                    _Defer.Defer(result.SetException, () => result.SetResult(FindClusters(bbox))));
            }

            internal Cluster[] EndSearch(IAsyncResult result)
            {
                return ((AsyncResult<Cluster[]>)result).Result;
            }

            private Cluster[] FindClusters(BoundingBox bbox)
            {
                var clusters = new List<Cluster>();
                _ClusterIndex.Query(new RTreeRect(bbox), delegate(IRTreeItem item)
                {
                    var cluster = (Cluster) ((RTreeContainer) item).data;
                    clusters.Add(cluster);
                });

                return clusters.ToArray();
            }
        }
    }

}
