/*
 * Holds one traffic source and, when it has a URL, downloads and rebuilds that source once its
 * expiry time passes. Fetch takes a single-entry gate, then either reads the response on the
 * calling thread with retries or starts an asynchronous request whose callback releases the gate.
 * Both paths end in the same parser. It buffers the body, passes it through the optional stream
 * transform, builds the source type from an XmlReader, moves the expiry forward and invokes the
 * caller's callback. A background fetch that is pending or has failed leaves the error flag set,
 * so later background calls skip downloading for a while.
 */
using System;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Traffic;
using System.Threading;
using System.Net;
using System.IO;
using System.Xml;
using System.Reflection;

namespace Support
{
    class TrafficSourceEntry
    {
        /// <summary>
        /// Counts retries after the first failed attempt, so a blocking fetch calls GetResponse at
        /// most four times. Attempts 0, 1 and 2 fail and retry, and the fourth failure is rethrown.
        /// </summary>
        const int maxTrafficErrorRetries = 3;

        internal string Url;

        internal Type SourceType;
        /// <summary>
        /// Stays null until the first successful download when the entry was built from a URL
        /// rather than a ready object.
        /// </summary>
        internal INativeTrafficSource Source;
        private readonly HandleDataDelegate zipFunction;

        /// <summary>
        /// Set when a background request starts and cleared only after a response parses, so it
        /// stays set after any background failure.
        /// </summary>
        private bool errorRefreshing;
        private DateTime errorRefreshingTimeout;

        /// <summary>
        /// Starts signaled so the first Fetch passes. It is set again by the blocking path's
        /// finally block, by the async callback, by a failed BeginGetResponse, or when no download
        /// is needed.
        /// </summary>
        private readonly AutoResetEvent fetchRequestLock = new AutoResetEvent(true);
        readonly ICredentials _credentials;
        internal readonly TimeSpan RefreshInterval = TimeSpan.Zero;
        /// <summary>
        /// Starts at the current UTC time, so a new entry counts as expired and its first Fetch
        /// downloads.
        /// </summary>
        internal DateTime ExpiresAt = DateTime.Now.ToUniversalTime();

        internal TrafficSourceEntry(string url, TimeSpan expiry, Type type, IGenericTrafficSource trafficObj, HandleDataDelegate zipFunction, ICredentials credentials, ILogger logger)
        {
            this.Url = url;
            this.SourceType = type;
			if(trafficObj != null)
                this.Source = TrafficSourceAdapterFactory.AsNativeTrafficSource(trafficObj);
            
            this.zipFunction = zipFunction;
            errorRefreshing = false;
            errorRefreshingTimeout = DateTime.MinValue;
            this.RefreshInterval = expiry;
            _credentials = credentials;
            Logger = logger;
            
        }

        static readonly TimeSpan errorRefreshingLimit = TimeSpan.FromSeconds(20);

        static readonly TimeSpan defaultExpiry = TimeSpan.FromDays(14);


        internal Stream HandleData(Stream stream)
        {
            if(zipFunction != null)
                return zipFunction(stream);
            return stream;
        }

        internal ILogger Logger { get; private set; }

        internal DateTime GetExpiresAt()
        {
            return ExpiresAt;
        }

        internal bool IsExpired
        {
            get { return DateTime.Now.ToUniversalTime() >= ExpiresAt; }
        }

        private bool HasUrlSet
        {
            get { return !string.IsNullOrEmpty(Url.Trim()); }
        }

        bool TooErrorsRefreshing
        {
            get { return DateTime.Now - errorRefreshingTimeout < errorRefreshingLimit; }
        }

        internal void Fetch(EventHandler trafficUpdatedEvent, bool waitForResponse)
        {
            // A background call returns without waiting on the gate while an earlier background
            // fetch is still pending or has failed, and started less than 20 seconds ago. A
            // blocking call always goes on.
            if(errorRefreshing && !waitForResponse && TooErrorsRefreshing)
                return;
            fetchRequestLock.WaitOne();
            // No call downloads within 20 seconds of a background fetch starting; once that
            // window passes, a source left in error is downloaded again.
            if (IsExpired && HasUrlSet && !TooErrorsRefreshing)
            {
                WebRequest request = WebRequest.Create(Url);
                request.Credentials = _credentials;

                var state = new FetchState
                {
                    Request = request, Callback = trafficUpdatedEvent
                };
                if(waitForResponse)
                {
                    try
                    {
                        WebResponse response = null;
                        int attempt = 0;
                        while(response == null)
                        {
                            try
                            {
                                response = request.GetResponse();
                            }catch{
                                if(attempt >= maxTrafficErrorRetries)
                                    throw;
                                attempt ++;
                            }
                        }
                        GetResponse(state, response);
                    }
                    finally
                    {
                        fetchRequestLock.Set();
                    }
                }else{
                    // Marks the start of this background attempt. The shared parser clears the
                    // flag only if the response parses.
                    errorRefreshingTimeout = DateTime.Now;
                    errorRefreshing = true;
                    try
                    {
                        request.BeginGetResponse(GetResponse, state);
                    }
                    catch
                    {
                        fetchRequestLock.Set();
                        throw;
                    }
                }
            }else
                fetchRequestLock.Set();
        }

        private void SetStandardExpiry()
        {
            // An interval of five minutes gives ExpiresAt = now (UTC) + 5 minutes, and a zero
            // interval gives 14 days.
            TimeSpan expiryDelay = this.RefreshInterval;
            if (this.RefreshInterval == TimeSpan.Zero)
                expiryDelay = defaultExpiry;
            ExpiresAt = DateTime.Now.ToUniversalTime() + expiryDelay;
        }

        private void GetResponse(IAsyncResult asyncResult)
        {
            try
            {
                var state = (FetchState)asyncResult.AsyncState;
                WebResponse response = state.Request.EndGetResponse(asyncResult);
                GetResponse(state, response);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Exception handling traffic response");
                // The exception is logged only, and the gate is released by the finally block.
            }finally
            {
                fetchRequestLock.Set();
            }
        }

        private void GetResponse(FetchState state, WebResponse response)
        {
            // The whole body is buffered in memory first, and the optional transform, such as
            // decompression, reads from that copy.
            using (Stream responseStream = response.GetResponseStream())
            using (Stream compressedStream = CopyStream(responseStream))
            using (XmlReader reader = XmlReader.Create(HandleData(compressedStream)))
            {
                // SourceType needs a public constructor taking an XmlReader. If building the
                // object throws, Source, the error flag and the expiry stay as they were, and the
                // entry remains expired.
                ConstructorInfo info = SourceType.GetConstructor(new Type[] { typeof(XmlReader) });
                IGenericTrafficSource trafficObj = (IGenericTrafficSource)info.Invoke(new object[] { reader });
                SetStandardExpiry();

                this.Source = TrafficSourceAdapterFactory.AsNativeTrafficSource(trafficObj);

                errorRefreshing = false;

                // The callback receives null for both sender and arguments.
                if (state.Callback != null)
                    state.Callback(null, null);
            }

            // Runs again after the streams are disposed, so the expiry is measured from the end of
            // reading.
            SetStandardExpiry();
        }

        static Stream CopyStream(Stream input)
        {
            MemoryStream ret = new MemoryStream();
            // Copies in 32768-byte chunks until Read returns zero, then rewinds so the reader
            // starts at the first byte.
            byte[] buffer = new byte[1 << 15];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    break;
                ret.Write(buffer, 0, read);
            }
            ret.Seek(0, SeekOrigin.Begin);
            return ret;
        }

        /// <summary>
        /// Carries the request and callback through BeginGetResponse's state argument to the
        /// asynchronous GetResponse.
        /// </summary>
        private class FetchState
        {
            public WebRequest Request;
            public EventHandler Callback;
        }
    }
}
