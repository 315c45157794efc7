/*
 * Keeps a local copy of the clusters that a remote HTTP endpoint reports for the last requested
 * map region, along with their images, and answers callers from that copy. A timer runs
 * updateClusters, which reads the region under rwlock, fetches without holding the lock, downloads
 * missing images in parallel, then swaps the results in under the writer lock and sets
 * updateHandler. BeginGetClusters widens the stored region and fires the timer when a request no
 * longer fits, and registers its reply on updateHandler so the reply is filled from the cache. The
 * busy flag keeps two updates from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Support;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Serialization;
using Timer = System.Threading.Timer;
using System.Threading;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Zennetia.SyraLor.Clustering
{
    public class RemoteClusterLayer : IClusterLayer, IDisposable
    {
        private readonly Uri baseUri;
        private Timer expiryTimer;
        private bool fetchImages;
        private int lastWorldWidthPx;
        /// <summary>
        /// Region the cache covers, already widened by updateBorderAmount; while it is null, timer
        /// ticks do nothing.
        /// </summary>
        private BoundingBox lastBBox;
        private bool disposed;
        private bool busy;
        private ReaderWriterLock rwlock = new ReaderWriterLock();
        private int updateCount;

        /// <summary>
        /// Moment the cached clusters go stale; BeginGetClusters reports the time left until it,
        /// but never less than MIN_EXPIRY.
        /// </summary>
        private DateTime expiryTime;
        private Cluster[] clustersCache;
        private JSONObject userObject;

        // Images are kept in two tables, seeing as some clusters can remain static between updates.
        private Dictionary<string, Image> currentImageCache;
        /// <summary>
        /// Each update moves the current table here and drops the older one, so an image missing
        /// from the newest cluster set can still be served for one more update.
        /// </summary>
        private Dictionary<string, Image> previousImageCache;

        /// <summary>
        /// Timer period once the first due time has passed, so without a new expiry the layer polls
        /// again at this interval.
        /// </summary>
        readonly TimeSpan INITIAL_UPDATE = TimeSpan.FromSeconds(60);
        readonly TimeSpan MIN_EXPIRY = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The stored region is widened by the larger factor, and a new fetch starts only when the
        /// request widened by the smaller factor no longer fits inside it, so small pans reuse the
        /// cache.
        /// </summary>
        private readonly double fetchBorderAmount = 1.2;
        private readonly double updateBorderAmount = 1.8;

        /// <summary>
        /// Set after each successful update; replies waiting for fresh clusters are registered on
        /// it.
        /// </summary>
        private Deferred updateHandler;

        public RemoteClusterLayer(Uri uri)
        {
            baseUri = uri;
            fetchImages = true;
            updateHandler = new Deferred();
            currentImageCache = new Dictionary<string, Image>();
            previousImageCache = new Dictionary<string, Image>();

            // Fires at once, but updateClusters returns early until BeginGetClusters has stored a
            // region and world width.
            expiryTimer = new Timer(timerCallback, null, TimeSpan.Zero, INITIAL_UPDATE);
        }

        public event ClustersUpdatedDelegate OnClustersChanged;

        ~RemoteClusterLayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The check on disposed makes repeat calls do nothing; the timer is disposed only on the
        /// explicit path, not from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            using (new ReaderLockReleaser(rwlock))
            {
                if (UpgradeLockHelper.TryUpgradeAndCheck(rwlock, () => !disposed))
                {
                    if (disposing)
                    {
                        if (expiryTimer != null)
                        {
                            expiryTimer.Dispose();
                            expiryTimer = null;
                        }
                    }
                    disposed = true;
                }
            }
        }

        public bool FetchImages
        {
            get
            {
                using (new ReaderLockReleaser(rwlock)) {
                    rwlock.AcquireReaderLock(-1);
                    return fetchImages;
                }
            }

            set
            {
                using (new ReaderLockReleaser(rwlock))
                {
                    rwlock.AcquireWriterLock(-1);
                    fetchImages = value;
                }
            }
        }

        private void timerCallback(object o)
        {
            updateClusters();
        }

        private void updateClusters()
        {
            using (new ReaderLockReleaser(rwlock))
            {
                var startTime = DateTime.Now;
                var cookie = new LockCookie();
                // If another update is still running, this tick is skipped rather than queued.
                if (!UpgradeLockHelper.TryUpgradeAndCheck(rwlock, () => !busy, ref cookie))
                    return;
                if (disposed || lastBBox == null || lastWorldWidthPx == 0)
                    return;
                busy = true;

                // Keeps read access while the inputs are copied into locals, then releases it so
                // the slow HTTP fetch blocks no other caller.
                rwlock.DowngradeFromWriterLock(ref cookie);

                var baseUri = this.baseUri;
                var bbox = lastBBox;
                var wpx = lastWorldWidthPx;
                var doImages = fetchImages;

                rwlock.ReleaseLock();

                ClusterSet clusterSet;
                try
                {
                    clusterSet = fetchClustersForRegion(baseUri, bbox, wpx);
                }
                catch (Exception)
                {
                    // A failed fetch clears the flag, and the next timer tick tries again.
                    rwlock.AcquireWriterLock(-1);
                    busy = false;
                    rwlock.ReleaseLock();
                    return;
                }

                var newImageCache = new Dictionary<string, Image>();

                if (doImages)
                {
                    var waiters = new List<WaitHandle>();

                    rwlock.AcquireReaderLock(-1);
                    foreach (var cluster in clusterSet.Clusters)
                    {
                        Image existing = null;

                        // An image found in either table is reused, and only unknown ids are
                        // downloaded.
                        if (!(currentImageCache.TryGetValue(cluster.ImageId, out existing) || 
                              previousImageCache.TryGetValue(cluster.ImageId, out existing)))
                        {
                            waiters.Add(fetchImage(baseUri, cluster, newImageCache));
                        }

                        if (existing != null)
                            lock (newImageCache)
                                newImageCache[cluster.ImageId] = existing;

                    }
                    rwlock.ReleaseLock();

                    // All downloads finish before the swap, so the new table never goes live while
                    // still being filled.
                    foreach (var w in waiters)
                        w.WaitOne();
                }


                rwlock.AcquireWriterLock(-1);
                if (disposed)
                    return;


                // Time spent fetching, added to the expiry so that a slow update does not shorten
                // the advertised lifetime.
                var period = DateTime.Now - startTime;

                clustersCache = clusterSet.Clusters;
                userObject = clusterSet.UserObject;

                // Rotates the generations: the last table becomes the fallback and the one before
                // it is dropped.
                previousImageCache = currentImageCache;
                currentImageCache = newImageCache;

                // With ExpiresAfter of 30 s and a 2 s fetch, expiryTime falls 37 s from now, while
                // the timer is due in just 30 s.
                expiryTime = DateTime.Now + clusterSet.ExpiresAfter + period + MIN_EXPIRY;
                expiryTimer.Change(clusterSet.ExpiresAfter, INITIAL_UPDATE);
                updateCount++;
                busy = false;

                // The handler is read under the lock but invoked after release, so handlers run
                // without holding rwlock.
                var changed = OnClustersChanged;
                
                rwlock.ReleaseLock();

                updateHandler.Set();

                if (changed != null)
                    changed();
            }
        }

        private static ClusterSet fetchClustersForRegion(Uri uri, BoundingBox bbox, int worldWidthPx)
        {
            // Keeps the base URI's path and existing query, overwriting only the keys set here.
            var parameters = HttpUtility.ParseQueryString(uri.Query);
            parameters["r"] = "clusters";
            parameters["p1"] = bbox.P1.ToString();
            parameters["p2"] = bbox.P2.ToString();
            parameters["worldpx"] = worldWidthPx.ToString();
            uri = new Uri(uri.GetLeftPart(UriPartial.Path) + "?" + parameters);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            using (var resp = (HttpWebResponse)request.GetResponse())
            {
                var respStream = resp.GetResponseStream();
                var formatter = new InternalJSONFormatter();
                var result = (JSONResponse)formatter.Deserialize(respStream);
                // A server-side error becomes GeoStreamRPCException, which updateClusters catches
                // to clear busy.
                if (result.errorInfo != null)
                    throw new GeoStreamRPCException("An exception was thrown by the RPC method",
                        result.errorInfo.GetRPCException());

                return (ClusterSet)result.result;
            }
        }

        private WaitHandle fetchImage(Uri uri, Cluster cluster, Dictionary<string, Image> imageCache)
        {
            // Set in the finally block, so the waiter in updateClusters also wakes on a failed
            // download.
            var completeEvent = new ManualResetEvent(false);
            var parameters = HttpUtility.ParseQueryString(uri.Query);
            parameters["r"] = "image";
            parameters["imageid"] = cluster.ImageId;
            uri = new Uri(uri.GetLeftPart(UriPartial.Path) + "?" + parameters);
            var request = (HttpWebRequest)WebRequest.Create(uri);

            request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var data = new MemoryStream();
                        using (var resp = (HttpWebResponse)request.EndGetResponse(ar))
                        using (var stream = resp.GetResponseStream())
                            stream.CopyTo(data);
                        // The image is decoded from an in-memory copy, because the response stream
                        // is closed by this point.
                        data.Position = 0;
                        var image = Image.FromStream(data);
                        // Download callbacks run on other threads, so writes to the shared table
                        // are locked.
                        lock (imageCache) imageCache[cluster.ImageId] = image;
                    }
                    catch (Exception)
                    {
                        // A failed download leaves the image out of the table.
                    }
                    finally
                    {
                        completeEvent.Set();
                    }
                }, null);

            return completeEvent;
        }

        public IAsyncResult BeginGetClusters(int worldWidthPx, BoundingBox bbox, AsyncCallback callback, object state)
        {
            return AsyncResult<ClusterSet>.Begin(callback, state, c =>
                {
                    var extendedRegion = bbox.Clone();
                    extendedRegion.InflateBy(fetchBorderAmount);

                    var extendedUpdateArea = bbox.Clone();
                    extendedUpdateArea.InflateBy(updateBorderAmount);

                    // The region and width are replaced only when the width changed or the request
                    // widened by fetchBorderAmount leaves the stored area; the timer is then fired
                    // at once.
                    var cookie = new LockCookie();
                    using (new ReaderLockReleaser(rwlock))
                    if (UpgradeLockHelper.TryUpgradeAndCheck(rwlock, () => !disposed && (worldWidthPx != lastWorldWidthPx || !lastBBox.Contains(extendedRegion)),
                        ref cookie))
                    {
                        lastBBox = extendedUpdateArea;
                        lastWorldWidthPx = worldWidthPx;
                        expiryTimer.Change(TimeSpan.Zero, INITIAL_UPDATE);
                        rwlock.DowngradeFromWriterLock(ref cookie);
                    }
                    updateHandler.Defer(c.SetException, () =>
                        {
                            using (new ReaderLockReleaser(rwlock))
                            {
                                rwlock.AcquireReaderLock(-1);
                                // Reports the time left on the cache, raised to at least 5 s, so 3
                                // s left reads as 5 s and 20 s stays 20 s.
                                var expiresAfter = this.expiryTime - DateTime.Now;
                                var minExpire = TimeSpan.FromSeconds(
                                    Math.Max(expiresAfter.TotalSeconds, MIN_EXPIRY.TotalSeconds));
                                c.SetResult(new ClusterSet()
                                {
                                    Clusters = clustersCache,
                                    ExpiresAfter = minExpire,
                                    UserObject = userObject
                                });
                            }
                        });
                });
        }

        public ClusterSet EndGetClusters(IAsyncResult result)
        {
            return ((AsyncResult<ClusterSet>)result).Result;
        }

        public IAsyncResult BeginGetImage(string imageId, AsyncCallback callback, object state)
        {
            using (new ReaderLockReleaser(rwlock))
            {
                rwlock.AcquireReaderLock(-1);

                Image image;
                // An unknown id yields a blank 1x1 ARGB bitmap, and the result completes
                // synchronously.
                if (!(currentImageCache.TryGetValue(imageId, out image) || previousImageCache.TryGetValue(imageId, out image)))
                    image = new Bitmap(1, 1, PixelFormat.Format32bppArgb);

                return new SyncResult<Image>(callback, state, image);
            }
        }

        public Image EndGetImage(IAsyncResult result)
        {
            return ((SyncResult<Image>)result).Result;
        }

        public IAsyncResult BeginRefresh(AsyncCallback callback, object state)
        {
            return AsyncResult<object>.Begin(callback, state, c =>
                {
                    using (new ReaderLockReleaser(rwlock))
                    {
                        rwlock.AcquireWriterLock(-1);

                        // Registered while the writer lock is held, before the timer is fired, so
                        // the refresh reply is in place when the update signals.
                        updateHandler.DeferAlways(c.SetException, () => c.SetResult(null));

                        expiryTimer.Change(TimeSpan.Zero, INITIAL_UPDATE);
                    }
                });
        }

        public void EndRefresh(IAsyncResult result)
        {
            ((AsyncResult<object>)result).AsyncWaitHandle.WaitOne();
        }
    }
}
