/*
 * Runs a POI search on a background thread, widening the searched area ring by ring outward from
 * the center of the requested box and delivering hits in batches. StartQuery records the criteria
 * and starts RunQuery, which passes each batch to AddResults. AddResults appends the batch under
 * resultsLock, updates isCompleted, signals the AutoResetEvent and invokes the callback.
 * TakeResults blocks on that event and drains what has accumulated, while Stop clears running so
 * later batches are dropped and the search loop ends. StartQuery must run before TakeResults or
 * Stop, since it creates the lock and the thread.
 */
namespace Zennetia.SyraLor
{
    using System;
    using System.Threading;

    using Support;

    using Zennetia.SyraLor.Repositories;

    /// <summary>
    /// Provides information about an asynchronous Poi query.
    /// </summary>
    public class PoiAsyncResult : System.IAsyncResult
    {
        private readonly System.AsyncCallback callback;

        private readonly object asyncState;

        /// <summary>
        /// Set after each batch and by Stop; being auto-reset, each Set releases a single waiting
        /// TakeResults.
        /// </summary>
        private readonly System.Threading.AutoResetEvent waitHandle;

        private System.Boolean isCompleted;

        private BoundingBox searchBox;

        private PoiType[] poiTypes;

        private System.String name;

        /// <summary>
        /// Cleared by Stop; while false, QueryBox and AddResults discard work and the search loop
        /// exits.
        /// </summary>
        private System.Boolean running;

        private System.Threading.Thread queryThread;

        private Repository repository;

        /// <summary>
        /// Batches gathered since the last TakeResults; null until the first batch after a take
        /// arrives.
        /// </summary>
        private Poi[] results;

        private object resultsLock;


        internal PoiAsyncResult(System.AsyncCallback callback,
            System.Object state)
        {
            this.callback = callback;
            asyncState = state;
            waitHandle = new AutoResetEvent(false);
        }

        /// <summary>
        /// Gets a <see cref="T:System.Object"/> that represents the caller-defined object associated with this <see cref="T:System.IAsyncResult"/>.
        /// </summary>
        public System.Object AsyncState
        {
            get { return this.asyncState; }
        }

        /// <summary>
        /// Gets the <see cref="T:System.Threading.WaitHandle"/>.
        /// </summary>
        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get { return this.waitHandle; }
        }

        /// <summary>
        /// Gets a value indicating if the query completed synchronously.
        /// </summary>
        public System.Boolean CompletedSynchronously
        {
            // Always false, because results are only produced on the worker thread.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating if the query is completed.
        /// </summary>
        public System.Boolean IsCompleted
        {
            get { return this.isCompleted; }
        }

        internal void StartQuery(BoundingBox box,
            PoiType[] types, System.String poiName)
        {
            this.searchBox = box;
            this.poiTypes = types;
            this.name = poiName;
            this.running = true;

            this.results = null;
            this.resultsLock = new object();

            // The caller's current repository is captured here, and RunQuery installs it as the
            // worker thread's repository before querying.
            this.repository = Repository.CurrentThreadRepository;
            this.queryThread = GBThread.CreateThread(this.RunQuery,
                Repository.ThreadRepositoryValue, "AsyncPoiQueryThread", System.Threading.ThreadPriority.BelowNormal);
            this.queryThread.Start();
        }

        private void RunQuery()
        {
            Repository.CurrentThreadRepository = this.repository;
            // Starts from a box around the center of searchBox, grown by 1.5 km converted to
            // degrees; if its sides reach searchBox in all directions, this first batch already
            // completes the query.
            var a = new BoundingBox();
            a.Add(this.searchBox.Center);
            a.Inflate(MathUtil.ConvertUnits(1.5, DistanceUnit.KILOMETERS, DistanceUnit.DEGREES));
            const UInt32 expandStep = 107200;
            var bp = a.SidesReached(this.searchBox);
            var pois = DataQuery.QueryPoi(a, this.poiTypes, this.name);
            this.AddResults(pois, bp == RouteFlags.All);
            var pingPong = a;

            // Each round queries four boxes that tile a ring expandStep wide around pingPong
            // without overlapping, so no area is queried twice. bbC lies past the high-y edge and
            // extends past high x, bbE lies past the high-x edge and extends past low y, bbA lies
            // past the low-y edge and extends past low x, and bbB lies past the low-x edge and
            // extends past high y.
            while (this.running && !this.IsCompleted)
            {
                var bbC = new BoundingBox(new[]
                                              {
                                                  LatLon.FromXY(pingPong.P1._x, pingPong.P2._y + 1),
                                                  LatLon.FromXY(pingPong.P2._x + expandStep, pingPong.P2._y + expandStep)
                                              });
                var bbE = new BoundingBox(new[]
                                              {
                                                  LatLon.FromXY(pingPong.P2._x + 1, pingPong.P1._y - expandStep),
                                                  LatLon.FromXY(pingPong.P2._x + expandStep, pingPong.P2._y)
                                              });
                var bbA = new BoundingBox(new[]
                                              {
                                                  LatLon.FromXY(pingPong.P1._x - expandStep, pingPong.P1._y - expandStep),
                                                  LatLon.FromXY(pingPong.P2._x, pingPong.P1._y - 1)
                                              });
                var bbB = new BoundingBox(new[]
                                              {
                                                  LatLon.FromXY(pingPong.P1._x - expandStep, pingPong.P1._y),
                                                  LatLon.FromXY(pingPong.P1._x - 1, pingPong.P2._y + expandStep)
                                              });

                // Only when the flags of all four boxes combine to RouteFlags.All does the ring
                // cover searchBox, which makes this the last round.
                bp = RouteFlags.None;
                bp |= bbC.SidesReached(this.searchBox);
                bp |= bbE.SidesReached(this.searchBox);
                bp |= bbA.SidesReached(this.searchBox);
                bp |= bbB.SidesReached(this.searchBox);

                var hasPoiOfType = bp == RouteFlags.All;
                System.Int32 idx = 0;

                // The boxes are listed in the reverse of the query order C, E, A, B, so the first
                // non-empty box found here is the last one QueryBox actually queries. Giving that
                // box completed = true means no later AddResults in the round resets isCompleted
                // to false. Example: if bbB and bbA are empty, idx stops at bbE, and the two calls
                // after bbE's are skipped by QueryBox's size check.
                var bbs = new[] { bbB, bbA, bbE, bbC };
                if (hasPoiOfType)
                {
                    for (idx = 0; idx < bbs.Length; idx++)
                    {
                        if (!this.IsEmpty(bbs[idx]))
                        {
                            break;
                        }
                    }
                }

                // In a final round where every box is empty, an empty batch still completes the
                // query and wakes any waiter.
                if (hasPoiOfType && idx == bbs.Length)
                {
                    this.AddResults(new Poi[0], true);
                    break;
                }

                this.QueryBox(bbC, hasPoiOfType && bbs[idx] == bbC);
                this.QueryBox(bbE, hasPoiOfType && bbs[idx] == bbE);
                this.QueryBox(bbA, hasPoiOfType && bbs[idx] == bbA);
                this.QueryBox(bbB, hasPoiOfType && bbs[idx] == bbB);

                // The next ring surrounds this one: the new box runs from bbA's low corner to
                // bbC's high corner, expandStep larger on each side.
                pingPong = new BoundingBox(new[] { bbA.P1, bbC.P2 });
            }
        }

        /// <summary>
        /// This is the same size test QueryBox uses to skip a box, so the completion choice in
        /// RunQuery matches the boxes that are actually queried.
        /// </summary>
        private System.Boolean IsEmpty(BoundingBox box)
        {
            return box.Width <= 0 || box.Height <= 0;
        }

        private void QueryBox(BoundingBox box, bool completed)
        {
            if (!this.running)
            {
                return;
            }

            if (box.Height > 0 && box.Width > 0)
            {
                var pois = DataQuery.QueryPoi(box, this.poiTypes, this.name);
                this.AddResults(pois, completed);
            }
        }

        /// <summary>
        /// The first batch after a take is stored as is. Later batches are appended by copying both
        /// arrays into a new one, and empty ones add nothing. isCompleted and the event are still
        /// updated for empty batches, and the callback runs on the worker thread, outside the lock,
        /// after every accepted batch.
        /// </summary>
        private void AddResults(Poi[] pois, System.Boolean completed)
        {
            if (!this.running)
            {
                return;
            }

            lock (this.resultsLock)
            {
                if (this.results == null)
                {
                    this.results = pois;
                }
                else
                {
                    if (pois.Length > 0)
                    {
                        var resultx = new Poi[this.results.Length + pois.Length];
                        this.results.CopyTo(resultx, 0);
                        pois.CopyTo(resultx, this.results.Length);
                        this.results = resultx;
                    }
                }

                this.isCompleted = completed;
                this.waitHandle.Set();
            }

            if (this.callback != null)
            {
                this.callback(this);
            }
        }

        /// <summary>
        /// Blocks until a batch or Stop signals, then hands over and clears everything gathered so
        /// far; the result is null when nothing arrived since the last take. Once the query is
        /// stopped or complete, the event is set again, so every further call returns at once
        /// instead of blocking.
        /// </summary>
        internal Poi[] TakeResults(out System.Boolean completed)
        {
            this.waitHandle.WaitOne();
            lock (this.resultsLock)
            {
                var result = this.results;
                this.results = null;
                completed = this.IsCompleted;
                if (!this.running || completed)
                {
                    this.waitHandle.Set();
                }

                return result;
            }
        }

        /// <summary>
        /// The Set wakes a blocked TakeResults, which then keeps the event signaled. When wait is
        /// true, the caller blocks until RunQuery returns; the loop stops at its next check of
        /// running, after the DataQuery call in progress.
        /// </summary>
        internal void Stop(System.Boolean wait)
        {
            this.running = false;
            lock (this.resultsLock)
            {
                this.isCompleted = true;
                this.waitHandle.Set();
            }

            if (wait)
            {
                this.queryThread.Join();
            }
        }
    }
}
