#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Reflection;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Diagnostics;
using Support;


using EventHandler = System.EventHandler;
#endregion

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// The TrafficFetcher class polls the network until a fresh traffic feed is available and then
    /// returns it.  Traffic refresh only occurs when GetLatestTraffic is called and only when cache
    /// has expired since the last fetch occured.
    /// </summary>
    public class TrafficFetcher
    {
        internal List<TrafficSourceEntry> Sources;
        private EventHandler trafficUpdated;

        public TrafficFetcher()
        {
            Sources = new List<TrafficSourceEntry>();
        }

        /// <summary>
        /// Event which is triggered whenever a traffic source refreshes its traffic data
        /// </summary>
        public event EventHandler TrafficUpdated
        {
            add { trafficUpdated += value; }
            remove { trafficUpdated -= value; }
        }
        /// <summary>
        /// Return the latest traffic for all polled sources.  This method acquires traffic for all sources
        /// seqentially, so can be quite slow.  GetLatestTrafficAsync is recommended over this method.
        /// </summary>
        /// <returns>Polled network traffic</returns>
        public Traffic GetLatestTraffic()
        {
            // A timeout of -1 ms is Timeout.InfiniteTimeSpan, so the lock wait and the wait for
            // all sources never time out.
            return GetLatestTraffic(TimeSpan.FromMilliseconds(-1));
        }
        /// <summary>
        /// OBSOLETE. Retained for compatibility. Use the overload which has no arguments
        /// </summary>
        /// <param name="RoutingTime"> This is ignored</param>
        /// <returns>Polled network traffic</returns>
        [Obsolete("RoutingTime is not used, please use GetLatestTraffic()")]
        public Traffic GetLatestTraffic(DateTime RoutingTime)
        {
            return GetLatestTraffic();
        }

        /// <summary>
        /// Return the latest traffic for all polled sources.  This method acquires traffic for all sources
        /// asynchronously. TrafficUpdated event is fired when the the underlying traffic is changed
        /// </summary>
        /// <returns>Polled network traffic</returns>
        public Traffic GetLatestTrafficAsync()
        {
            // Only sources that already hold data are included, so a URL source that has never
            // loaded is left out of the snapshot returned here.
            var sources = Sources.ConvertAll(tfsi => tfsi.Source)
                .FindAll(gts => gts != null).ConvertAll(item => (IGenericTrafficSource) item).ToArray();

            // The expiry is read before any fetch starts, so it reflects cache state from before
            // this call's fetches.
            var traffic = new Traffic(sources, GetExpiry());

            // Fetches run without waiting; a source whose previous background fetch failed within
            // the last 20 seconds is skipped, and the snapshot is returned before any new data
            // arrives.
            foreach (var gts in Sources)
                gts.Fetch(trafficUpdated, false);

            return traffic;
        }

        /// <summary>
        /// OBSOLETE. Retained for compatibility. Use the overload which has no arguments
        /// </summary>
        /// <param name="RoutingTime"></param>
        /// <returns></returns>
        [Obsolete("RoutingTime is not used, please use GetLatestTrafficAsync()")]
        public Traffic GetLatestTrafficAsync(DateTime RoutingTime)
        {
            return GetLatestTrafficAsync();
        }

        public Traffic GetLatestTraffic(TimeSpan timeout)
        {
            DateTime time = DateTime.Now;

            // The fetcher instance itself is the lock, so concurrent callers are serialized and
            // only one refresh round runs at a time.
            if (!Monitor.TryEnter(this, timeout))
                throw new TimeoutException("Timed out waiting for lock");
            try
            {
                if (Sources.Count == 0)
                    return new Traffic(new IGenericTrafficSource[] {}, GetExpiry());

                // A zero timeout means "do not wait", and it falls through to the background fetch
                // instead of the parallel wait.
                if (timeout.Ticks == 0)
                    return GetLatestTrafficAsync();

                // Time spent waiting for the lock is taken off the budget. The remainder is
                // clamped to at least 1 ms so it never turns negative or into zero (no wait). For
                // example, 5000 ms with 4800 ms spent on the lock leaves 200 ms, and 5000 ms with
                // 5100 ms spent becomes 1 ms. Negative (infinite) timeouts pass through unchanged.
                if (timeout.TotalMilliseconds > 0)
                {
                    TimeSpan elapsed = DateTime.Now - time;
                    timeout -= elapsed;
                    if (timeout.TotalMilliseconds < 1)
                        timeout = new TimeSpan(TimeSpan.TicksPerMillisecond);
                }

                return GetLatestTrafficSync(timeout);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// OBSOLETE. Retained for compatibility. Use the overload with just a TimeSpan
        /// </summary>
        /// <param name="RoutingTime"> Ignored</param>
        /// <param name="timeout"></param>
        /// <returns>polled traffic</returns>
        [Obsolete("RoutingTime is not used, please use GetLatestTraffic(TimeSpan timeout)")]
        public Traffic GetLatestTraffic(DateTime RoutingTime, TimeSpan timeout)
        {
            return GetLatestTraffic(timeout);
        }

        /// <summary>
        /// Starts one fetch per source on the thread pool and waits until all complete. Results
        /// keeps source order, and a null slot marks a source that has not finished or has no data.
        /// </summary>
        private Traffic GetLatestTrafficSync(TimeSpan timeout)
        {
            int tfCount = Sources.Count;
            var Results = new INativeTrafficSource[tfCount];
            // Decremented once per completed fetch; the event is set only when the last one
            // reaches zero.
            int PendingCount = tfCount;
            var Errors = new List<Exception>();
            var completedEvent = new ManualResetEvent(false);

            for (int i = 0; i < tfCount; i++)
            {
                // Copies the loop variable so each delegate captures its own index rather than the
                // shared counter.
                var SourceIndex = i;
                MethodInvoker Invoker = delegate
                {
                    try
                    {
                        // Waits for the response, retrying the request up to three extra times
                        // before the error reaches this catch.
                        Sources[SourceIndex].Fetch(trafficUpdated, true);
                    }catch(Exception e){
                        // Errors is shared by all worker threads. The first collected exception
                        // becomes the inner exception of the thrown TrafficException.
                        lock (Errors)
                            Errors.Add(e);
                        Sources[SourceIndex].Logger.LogException(e, "Exception fetching traffic");
                    }
                };

                Invoker.BeginInvoke(delegate(IAsyncResult ar)
                {
                    Invoker.EndInvoke(ar);
                    // The slot is filled even after a failed fetch, taking whatever data the
                    // source held before.
                    Results[SourceIndex] = Sources[SourceIndex].Source;
                    if (Interlocked.Decrement(ref PendingCount) == 0)
                        completedEvent.Set();
                }, null);
            }

            // On timeout, fetches still running keep going in the background and can still update
            // their sources and raise TrafficUpdated.
            if (!completedEvent.WaitOne(timeout, false))
            {
                throw new TimeoutException(string.Format("Timed out after {0:0.00} seconds\n{1}", timeout.TotalSeconds, GetSourceFetchProblemsErrorMessage(Results)));
            }
            if(Errors.Count > 0)
                throw new TrafficException(string.Format("Error fetching traffic\n{0}",GetSourceFetchProblemsErrorMessage(Results)),Errors[0]);
            // Null slots are dropped, so sources that have no data are left out of the returned
            // snapshot.
            return new Traffic(ArrayUtils.FindAll(Results, item => item != null), GetExpiry());
        }

        /// <summary>
        /// Lists every source whose slot is null, meaning it has not finished or has no data. It
        /// relies on the slots lining up one-to-one with Sources by index.
        /// </summary>
        private string GetSourceFetchProblemsErrorMessage(IList<INativeTrafficSource> sources)
        {
            lock(sources)
            {
                StringBuilder stringBuilder = new StringBuilder();

                for (int i = 0; i < Sources.Count; i++)
                {
                    if(sources[i] == null)
                    {
                        TrafficSourceEntry source = Sources[i];
                        stringBuilder.AppendFormat("Failed to update {0}", source.SourceType.FullName);
                        if (!string.IsNullOrEmpty(source.Url))
                            stringBuilder.AppendFormat(" from {0}", source.Url);
                        stringBuilder.AppendLine();
                    }
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Adds a new traffic source, polled data is populated onto these sources
        /// </summary>
        /// <param name="trafficSource">Traffic source</param>
        public void AddSource(IGenericTrafficSource trafficSource)
        {
            // A zero expiry makes the source fall back to the 14-day default once it is refreshed.
            AddSource(trafficSource, TimeSpan.Zero);
        }

        /// <summary>
        /// Adds a new traffic source, polled data is populated onto these sources
        /// </summary>
        /// <param name="trafficSource">Traffic source</param>
        /// <param name="expiry"> Expiry time of this traffic source, live traffic sources should return TimeSpan.Zero </param>
        public void AddSource(IGenericTrafficSource trafficSource, TimeSpan expiry)
        {
            // An empty URL means this source is never downloaded; it keeps the object it was
            // given.
            Sources.Add(new TrafficSourceEntry("", expiry, null, trafficSource, null, null, Log.Logger));
        }

        /// <summary>
        /// Adds a traffic source which will poll at a URL periodically and refresh the connection
        /// when the expiry time is up
        /// </summary>
        /// <param name="url">The URL to retrieve the data</param>
        /// <param name="type">The type of the NativeTrafficSource</param>
        /// <param name="zipFunction">Any function (such as GZip decompression) needed to process
        /// the traffic response stream</param>
        public void AddSource(string url, Type type, TimeSpan expiry, HandleDataDelegate zipFunction)
        {
            AddSource(url, type, expiry, zipFunction, null);
        }

        /// <summary>
        /// Adds a traffic source which will poll at a URL periodically and refresh the connection
        /// when the expiry time is up
        /// </summary>
        /// <param name="url">The URL to retrieve the data</param>
        /// <param name="type">The type of the NativeTrafficSource</param>
        /// <param name="zipFunction">Any function (such as GZip decompression) needed to process
        /// the traffic response stream</param>
        /// <param name="credentials">Credentials for the remote server</param>
        public void AddSource(string url, Type type, TimeSpan expiry,
                              HandleDataDelegate zipFunction, ICredentials credentials)
        {
            AddUrlSource(url, type, expiry, zipFunction, credentials, Log.Logger);
        }

        internal void AddUrlSource(string url, Type type, TimeSpan expiry,
                              HandleDataDelegate zipFunction, ICredentials credentials, ILogger logger)
        {
            Sources.Add(new TrafficSourceEntry(url, expiry, type, null, zipFunction, credentials, logger));
        }

        public void InsertSource(ITrafficSource source, int pos)
        {
            TrafficSourceEntry tf = new TrafficSourceEntry("", TimeSpan.Zero, null, source, null, null, Log.Logger);
            // Position matters: the synchronous result order and the error report both follow the
            // order of Sources.
            Sources.Insert(pos, tf);
        }

        /// <summary>
        /// Get a trafficsource by URL, needed for if some kind of collision needs to be resolved,
        /// returns null if not found
        /// </summary>
        /// <returns></returns>
        public ITrafficSource GetSourceByURL(string url)
        {
            ITrafficSource s = null ;
            // If several entries share the URL, the last one wins.
            foreach(TrafficSourceEntry ts in Sources)
            {
                if(ts.Url == url)
                    s = (ITrafficSource)ts.Source ;
            }

            return s ;
        }
        /// <summary>
        /// Get all traffic sources of a certain type
        /// </summary>
        /// <param name="type">the type to get</param>
        /// <returns>List of traffic sources</returns>
        public List<ITrafficSource> GetSourcesByType(Type type)
        {
            List<ITrafficSource> ret = new List<ITrafficSource>();

            foreach (TrafficSourceEntry ts in Sources)
            {
                // Matches the exact type only; subclasses and directly added sources, whose
                // SourceType is null, are not returned.
                if (ts.SourceType == type)
                    ret.Add((ITrafficSource)ts.Source);
            }
            return ret;
        }

        /// <summary>
        /// Get the earliest expiry of all sources
        /// </summary>
        /// <returns></returns>
        public DateTime GetExpiry()
        {
            // With no sources the result is DateTime.MaxValue. Source expiries are UTC, but
            // MaxValue is returned unchanged.
            DateTime ret = DateTime.MaxValue;

            foreach (TrafficSourceEntry ts in Sources)
            {
                DateTime expiry = ts.GetExpiresAt();
                if (expiry < ret)
                    ret = expiry;
            }
            return ret;
        }
    }
}
