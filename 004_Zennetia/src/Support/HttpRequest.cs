/*
 * Runs a pool of background threads that take URLs from a shared queue, fetch each through an
 * IWebDownloader and pass the resulting FetchCompletedEventArgs to that request's callback.
 * Enqueue ignores a URL already in the pending map, puts new requests at the front of the queue,
 * and signals _dataReady to wake the workers. Each worker waits on that event and resets it when
 * it finds the queue empty. A WebException sends the request to the back of the queue until it is
 * more than 500 seconds old, after which the error response is delivered. Lowering ThreadCount or
 * disposing wakes the workers so surplus ones exit.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Net;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Exceptions;
using System.Threading;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.GeoStream;

namespace Support
{
	internal class FetchCompletedEventArgs : EventArgs
	{
		internal FetchCompletedEventArgs(string uri, ProgressEventHandler callback, object obj, string blame)
		{
			Url = uri;
			State = obj;
			Completed = callback;
            Created = DateTime.Now;
		    Category = blame;
		}

		internal ProgressEventHandler Completed;
		internal DateTime Created;
        public WebResponse Response;
	    internal string Category;

		public string Url;
		public object State;

		internal void SetResponse(WebResponse resp)
		{
			Response = resp;
		}
	}

	internal class AsyncWebFetcher : IDisposable
	{
		public AsyncWebFetcher(IWebDownloader proxy, int maxConcurrentConnections) : this(proxy, maxConcurrentConnections, 0)
        {
        }

        public AsyncWebFetcher(IWebDownloader proxy, int maxConcurrentConnections, int retries)
        {
            ThreadCount = maxConcurrentConnections;
            _retries = retries;
            _proxy = proxy;
        }

        private int _maxConcurrentConnections = 0;
	    public int ThreadCount
		{
			get { return _maxConcurrentConnections; }
			set
			{
                // Growing from 0 to 3 gives delta 3 and starts three workers; shrinking from 4 to
                // 2 starts none and sets the event so that two woken workers see _fetchers > 2 and
                // exit.
                var delta = value - _maxConcurrentConnections;
                _maxConcurrentConnections = value;

				if (delta > 0)
				{
					for (int i = 0; i < delta; i++)
					{
                        var newThread = GBThread.CreateThread(WebFetcher, Repository.CurrentThreadRepository, "Async Web Fetcher Thread", ThreadPriority.BelowNormal);
						newThread.Start();
					}
				}
				else
				{
                    _dataReady.Set();
				}
			}
		}

		private int _retries;

        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }


		// Represents a map of all the requests that we want to get.
		// Which is basically just a very fast way of checking if we
        // already have a running request.
        private readonly object _requestData = new object();
		private readonly Dictionary<string, FetchCompletedEventArgs> _requests = new Dictionary<string, FetchCompletedEventArgs>();
		private readonly LinkedList<FetchCompletedEventArgs> _requestQueue = new LinkedList<FetchCompletedEventArgs>();

		public void Enqueue(string uri, ProgressEventHandler callback, object obj, string blame)
		{
			lock (_requestData)
			{
				if (!_requests.ContainsKey(uri))
				{
					{
						var r = new FetchCompletedEventArgs(uri, callback, obj, blame);
						_requests[uri] = r;
						// AddFirst means the most recently enqueued URL is fetched first.
						_requestQueue.AddFirst(r);
                        _dataReady.Set();
					}
				}
			}
		}

		private void WebFetcher()
		{
		    // Counted under the lock so the exit check below compares against every running
		    // worker.
		    lock (_requestData) _fetchers ++;

			while (true)
			{
				_dataReady.WaitOne();

				FetchCompletedEventArgs r;
				lock (_requestData)
				{
                    if (_fetchers > _maxConcurrentConnections)
                    {
                        _fetchers --;
                        return;
                    }
                    if (_requestQueue.Count == 0)
                    {
                        // Reset happens under the same lock Enqueue takes before calling Set, so a
                        // request added at this moment still leaves the event signalled.
                        _dataReady.Reset();
                        continue;
                    }
                    r = _requestQueue.First.Value;
                    _requestQueue.RemoveFirst();
				}

                try
                {
                    var response = _proxy.GetWebResponse(r.Url);
                    lock (_requestData)
                    {
                        r.SetResponse(response);
                    }
                }
                catch (WebException wex)
                {
                    lock (_requestData)
                    {
                        var now = DateTime.Now;
                        // Requests younger than 500 seconds are retried; older ones complete with
                        // whatever response the WebException carried, which may be null.
                        if ((now - r.Created).TotalSeconds > 500)
                        {
                            r.SetResponse(wex.Response);
                        }
                        else
                        {
                            _requestQueue.AddLast(r);
                            _dataReady.Set();
                            continue;
                        }
                    }
                }

				try
                {
                    lock (_requestData)
                    {
                        // The URL leaves the map before the callback runs, so the callback can
                        // enqueue the same URL again.
                        _requests.Remove(r.Url);
                    }

                    // Exceptions thrown by the callback are swallowed so the worker keeps looping.
                    r.Completed(this, r);
				}
				catch (Exception)
                {
				}
			}
		}


		public void Dispose()
		{
			ReleaseResources(true);
			GC.SuppressFinalize(this);
		}


		protected virtual void ReleaseResources(bool disposing)
		{
			if (_disposed) return;

            if (disposing)
            {
                lock (_requestData)
                {
                    _requestQueue.Clear();
    				// Zero connections makes every woken worker exit.
    				_maxConcurrentConnections = 0;
                    _dataReady.Set();
                }
            }
			_disposed = true;
		}


        private ManualResetEvent _dataReady = new ManualResetEvent(false);
        private ManualResetEvent _abort = new ManualResetEvent(false);

        private int _fetchers = 0;
        private bool _disposed = false;
        private readonly IWebDownloader _proxy;
    }
}
