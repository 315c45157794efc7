using System;
using System.Collections.Generic;
using System.Text;

using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream.Server;

using IDataStore = Zennetia.SyraLor.GeoStream.Server.IDataStore<string>;

namespace Support
{
    /// <summary>
    /// <b>INTERNAL USE ONLY</b>
    /// 
    /// This class will receive statistic pushes from the servers within the pool and keep a cache of the information.  
    /// This class will keep the highest resolution statistics it can, and optionally collate as time passes.
    /// 
    /// As statistics are submitted and stored, they are usually aggregated on the fly.  For example when a request with statistics
    /// in it is submitted, it is removed from the submission and instead is added to the total aggregate before adding the
    /// individual server aggregate.
    /// 
    /// This fast aggregation doesn't account for requests that are currently covered by equal and higher collation levels.  For
    /// example: A request was received 10 minutes ago, and its statistics are included in that two hour period and that day period.
    /// A new request statistic is submitted.  This new submission will be added immediately to the days–server aggregate and to the
    /// days-total aggregate.  And it will be aggregated with a new two hour aggregate.  When all statistics are reaggregated later, this
    /// day-total aggregate will be recalculated, and the request that was in the day-total aggregate will have more requests than it should.
    /// 
    /// This class is setup in this manner as it allows for the quickest and most efficient way of transferring statistic information from the server
    /// into a storage location that can easily be visited by any dynamic server to collate the results for the user.  Typically there will be more
    /// submissions of statistics by servers than requests for statistics from a dynamic server/user.  Thus this framework is designed to make the
    /// most of the expensive part of the load, and keep to a minimum the actual time the user takes to process the request.
    /// </summary>
    internal class ServerStatisticsCache : StatisticsStore
    {
        private class CachedContent
        {
            public CachedContent(string content, System.DateTime modificationDate)
            {
                Content = content;
                ModificationDate = modificationDate;
            }
            public string Content { get; set; }
            public DateTime ModificationDate { get; private set; }
        }

        private const string ServersFolder = "Servers";
        private const string FinalHeader = "Final";
        private const string NonFinalHeader = "Non-final";
        private const string HeaderSeparator = "\r\n";
        private const string ServersSuffix = "servers";

        private StatisticsStore localStore;
        private IDataStore dataStore;

        private Zennetia.SyraLor.GeoStream.Server.IServer serverInstance = Zennetia.SyraLor.GeoStream.Server.Server.Instance;
        private Dictionary<string, CachedContent> serverContentCache = new Dictionary<string, CachedContent>();
        private readonly TimeSpan serverContentLifetime = TimeSpan.FromDays(1);
        private ILogger logger;
        private string serverIdentifier;
        private string baseUrl;

        public ServerStatisticsCache(ILogger logger, string statisticsType, StatisticsStore localStore, IDataStore dataStore):
            base(statisticsType)
        {
            Distributed = true;
            this.logger = logger;
            this.localStore = localStore;
            this.localStore.Distributed = true;
            this.dataStore = dataStore;
            (new System.Threading.Thread(MarkAsRunningLoop) { Name = "MarkAsRunning", Priority = System.Threading.ThreadPriority.BelowNormal, IsBackground = true }).Start();
        }

        public override void Delete(StatsBucket bucket)
        {
            localStore.Delete(ToLocalBucket(bucket));

            string path = GetPath(bucket);
            dataStore.Delete(path);
        }

        public override void DeleteAll(List<StatsBucket> buckets)
        {
            foreach (StatsBucket date in buckets)
            {
                localStore.Delete(ToLocalBucket(date));
            }

            var paths = new List<string>();
            foreach (StatsBucket bucket in buckets)
            {
                paths.Add(GetPath(bucket));
            }
            dataStore.Delete(paths);
        }

        public override bool Exists(StatsBucket bucket)
        {
            if (localStore.Exists(ToLocalBucket(bucket)))
            {
                return true;
            }

            string content = Load(bucket);
            if (content == null)
            {
                return false;
            }

            // The current period is still changing, so only closed periods are copied into the
            // local store.
            if (!bucket.IsCurrentBucket())
            {
                localStore.Write(ToLocalBucket(bucket), content);
            }

            return true;
        }

        public override string Read(StatsBucket bucket)
        {
            // Read caches closed periods locally, while Load never caches; Collate uses Load so it
            // always sees fresh shared content.
            return Read(bucket, (readBucket, content) => !readBucket.IsCurrentBucket());
        }

        public override string Load(StatsBucket bucket)
        {
            return Read(bucket, (readBucket, content) => false);
        }

        private string Read(StatsBucket bucket, Func<StatsBucket, string, bool> shouldCacheLocally)
        {
            string content = localStore.Read(ToLocalBucket(bucket));
            if (content == null)
            {
                string path = GetPath(bucket);
                if (!dataStore.TryGet(path, out content))
                {
                    content = null;
                }

                if (shouldCacheLocally(bucket, content))
                {
                    // A missing shared object is cached as an empty string, so later local reads
                    // return empty and skip the shared lookup.
                    localStore.Write(ToLocalBucket(bucket), content ?? String.Empty);
                }
            }
            return content;
        }

        public override void Write(StatsBucket bucket, string content)
        {
            localStore.Write(ToLocalBucket(bucket), content);

            Store(bucket, content);
        }

        public override void Save(StatsBucket bucket, string content)
        {
            localStore.Write(ToLocalBucket(bucket), content);
        }

        public override void Prepare(StatsBucket bucket)
        {
            // Pushes only content already held locally; nothing is written when the local store
            // has no entry.
            string content = localStore.Read(ToLocalBucket(bucket));
            if (content != null)
            {
                Store(bucket, content);
            }
        }

        private void Store(StatsBucket bucket, string content)
        {
            PutContent(bucket, content);

            // AND SAVE DAY LEVEL Statistics.
            if (bucket.CollationLevel == Statistics.Collation.TwoHourCollation)
            {
                // Aggregated buckets and suffixed buckets, such as server lists, never flag their
                // day for collation; only plain per-server two-hour data does.
                if (bucket.Server == null || !bucket.Server.Equals(AggregatedType))
                {
                    if (bucket.Suffix == null)
                    {
                        var dayBucket = new StatsBucket(bucket.Date, Statistics.Collation.DayCollation);

                        dayBucket.Server = bucket.Server;

                        // Marks the server's day bucket as stale instead of recomputing it;
                        // Collate later spots this marker and builds the day from scratch.
                        PutContent(dayBucket, NeedsCollationType);
                    }
                }
            }
        }

        private StatsBucket ToLocalBucket(StatsBucket bucket)
        {
            StatsBucket localBucket = new StatsBucket(bucket);
            // The local store keeps this server's own buckets under a null server, so both forms
            // resolve to one local entry.
            if (localBucket.Server != null && localBucket.Server.Equals(GetServerIdentifier()))
            {
                localBucket.Server = null;
            }
            return localBucket;
        }

        public override string Fetch(StatsBucket bucket)
        {
            bucket = new StatsBucket(bucket);
            bucket.Server = AggregatedType;

            string content = null;

            // If its already collated, test its age before examining it..
            bool needToCollateFresh = !Exists(bucket);
            if (!needToCollateFresh)
            {
                // Exists has just returned true, but a cached empty string still yields null
                // content, so empty is used and handled as having no header.
                content = Read(bucket) ?? String.Empty;

                // Test the header of the request.
                string header = GetHeader(content);

                try
                {
                    // Content without a separator has no header and is collated again.
                    if (header.Length == 0)
                    {
                        needToCollateFresh = true;
                    }
                    else if (header.StartsWith(NonFinalHeader))
                    {
                        // The header is "Non-final " plus UtcNow ticks, as written in Collate;
                        // skipping the name and its trailing space leaves only the tick count.
                        long ticks = long.Parse(header.Substring(NonFinalHeader.Length + 1));

                        TimeSpan time = UtcNow.Subtract(new DateTime(ticks));
                        // A current-period aggregate older than five minutes is rebuilt, so pool
                        // totals for an open period lag by at most about five minutes between
                        // collations.
                        if (time.TotalMinutes > 5)
                        {
                            needToCollateFresh = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.LogException(e, "Failed to read aggregated statistics header \"{0}\". Are there other ImageryCaches using incompatible headers?", header);
                }
            }

            if (needToCollateFresh)
            {
                content = Collate(bucket);
            }

            // Returns an empty string when the content holds no separator.
            return GetBody(content);
        }

        private string GetHeader(string text)
        {
            int separatorIndex = text.IndexOf(HeaderSeparator);
            if (separatorIndex < 0)
            {
                return String.Empty;
            }

            return text.Substring(0, separatorIndex);
        }

        private string GetBody(string text)
        {
            int separatorIndex = text.IndexOf(HeaderSeparator);
            if (separatorIndex < 0)
            {
                // Empty text, or text with no header, yields an empty body.
                return String.Empty;
            }

            return text.Substring(separatorIndex + HeaderSeparator.Length);
        }

        private string Collate(StatsBucket bucket)
        {
            List<string> servers = GetServers();

            // Aggregate all servers data for the collation, while building an array of the servers that contain it.
            StringBuilder serversWithStatistics = new StringBuilder();
            StatisticsAggregator statisticsAggregator = new StatisticsAggregator(logger);
            foreach (string serverId in servers)
            {
                // The same bucket object is reused for each server and then reset to the aggregate
                // type before saving.
                bucket.Server = serverId;
                string serverContent = Load(bucket) ?? String.Empty;

                // A per-server day bucket holding the needs-collation marker was only flagged by
                // Store after a two-hour write, so its real content must be built now.
                if (serverContent.Equals(NeedsCollationType))
                {
                    // Load from cache builds it on demand.
                    serverContent = Zennetia.SyraLor.GeoStream.Server.Stats.Statistics.CollateDay(bucket.Date, bucket.Server) ?? String.Empty;
                }

                // Servers with no data are left out of both the totals and the server list.
                if (serverContent.Length > 0)
                {
                    serversWithStatistics.AppendLine(serverId);
                    statisticsAggregator.AddStatistics(serverContent);
                }
            }

            // Put header and stats together.
            string content = statisticsAggregator.AggregatedContent();
            // Only the current period gets a timestamped non-final header; a past period is marked
            // final and Fetch never recollates it while it can be read back.
            content = (bucket.IsCurrentBucket() ? ("Non-final " + UtcNow.Ticks) : FinalHeader) + HeaderSeparator + content;

            // Save the content.
            bucket.Server = AggregatedType;
            // Write stores the aggregate locally and in the shared store, so any server in the
            // pool can read it without collating again.
            Write(bucket, content);

            // Save the list of servers with statistics.
            Write(GetServerListBucket(bucket), serversWithStatistics.ToString());

            if (bucket.CollationLevel == Statistics.Collation.DayCollation)
            {
                // Once a day aggregate exists, its two-hour aggregates and their server lists are
                // deleted, since the day total already covers that data.
                DeleteTwoHourCollations(bucket);
            }

            return content;
        }

        private void DeleteTwoHourCollations(StatsBucket bucket)
        {
            // The last tick of the day, so the range covers the whole day and no part of the next
            // one.
            DateTime endOfDay = bucket.Date.Date.AddDays(1).AddTicks(-1);
            List<StatsBucket> collations = Zennetia.SyraLor.GeoStream.Server.Stats.Statistics.GetCollations(bucket.Date.Date, endOfDay, Statistics.Collation.TwoHourCollation, AggregatedType);

            var server = new List<StatsBucket>();
            foreach (StatsBucket collation in collations)
            {
                StatsBucket serverListBucket = GetServerListBucket(collation);
                server.Add(serverListBucket);
            }
            collations.AddRange(server);

            DeleteAll(collations);
        }

        public override List<string> GetNames()
        {
            var prefix = GetServersPrefix();
            // Lists with a ten-minute window, unlike GetServers, which lists every registered
            // server.
            var objectNames = dataStore.ListObjects(prefix, TimeSpan.FromMinutes(10));

            var serverContents = new List<string>();
            objectNames.ForEach(objectName =>
            {
                // Object names begin with the listing prefix, so removing it leaves the server
                // identifier.
                string serverId = objectName.Substring(prefix.Length);
                string serverContent = GetServerContent(serverId);
                if (serverContent != null)
                {
                    serverContents.Add(serverContent);
                }
            });

            return serverContents;
        }

        private List<string> GetServers()
        {
            string prefix = GetServersPrefix();
            List<string> objectNames = dataStore.ListObjects(prefix, TimeSpan.MaxValue);

            List<string> servers = new List<string>();
            foreach (string objectName in objectNames)
            {
                servers.Add(objectName.Substring(prefix.Length));
            }
            return servers;
        }

        private string GetServersPrefix()
        {
            return StatisticsType + "/Servers/";
        }

        public override Dictionary<string, string> GetProperties(StatsBucket bucket)
        {
            StatsBucket server = GetServerListBucket(bucket);

            string serverList = Read(server) ?? String.Empty;

            // The list was built with AppendLine; splitting on both newline characters and
            // removing empty entries handles the CR LF pair.
            char[] separator = Environment.NewLine.ToCharArray();
            string[] serverIds = serverList.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            var result = new Dictionary<string, string>();
            foreach (string serverId in serverIds)
            {
                result[serverId] = GetServerContent(serverId);
            }

            return result;
        }

        private string GetServerContent(string serverId)
        {
            var bucket = new StatsBucket(default(DateTime), Statistics.Collation.DayCollation);
            bucket.Suffix = serverId;
            bucket.Server = ServersFolder;

            string path = GetPath(bucket);

            // Return in memory copy
            lock (serverContentCache)
            {
                if (serverContentCache.ContainsKey(path))
                {
                    // Each in-memory entry lasts one day, after which it is loaded again from storage.
                    if (UtcNow.Subtract(serverContentCache[path].ModificationDate) < serverContentLifetime)
                    {
                        return serverContentCache[path].Content;
                    }
                }
            }

            string content = Load(bucket);
            // Null results aren't cached, so a server with no entry is looked up again on every
            // call.
            if (content != null)
            {
                lock (serverContentCache)
                {
                    serverContentCache[path] = new CachedContent(content, UtcNow);
                }
            }
            return content;
        }

        private StatsBucket GetServerListBucket(StatsBucket bucket)
        {
            return new StatsBucket(bucket) { Server = AggregatedType, Suffix = ServersSuffix };
        }

        private string GetPath(StatsBucket bucket)
        {
            // A null server means this server, so local and shared paths agree for the same
            // bucket.
            string server = bucket.Server ?? GetServerIdentifier();

            // Dated buckets are laid out by year and month; the undated entries under the Servers
            // folder use a flat key.
            if (bucket.Date != default(DateTime))
            {
                return String.Format("{0}/{1}/{2}/{3}/{4}.txt", StatisticsType, server, bucket.Year, bucket.Month, bucket.Key);
            }

            return String.Format("{0}/{1}/{2}", StatisticsType, server, bucket.Key);
        }

        #region Mark As Running

        private void MarkAsRunningLoop()
        {
            bool logException = true;

            // Runs for the life of the process; the thread is a background thread, so it won't
            // keep the process alive.
            while (true)
            {
                try
                {
                    MarkAsRunning();
                }
                catch (Exception e)
                {
                    // Only the first failure is logged, so a failure that keeps recurring doesn't
                    // flood the log every cycle.
                    if (logException)
                    {
                        logger.LogException(e, "Exception thrown while marking server as running. Further exceptions will be suppressed.");
                        logException = false;
                    }
                }

                // Sleeps just under ten minutes, so each mark is renewed before GetNames'
                // ten-minute listing window ends.
                System.Threading.Thread.Sleep(new TimeSpan(0, 9, 55));
            }
        }

        protected void MarkAsRunning()
        {
            string serverId = GetServerIdentifier();
            string url = GetBaseUrl();
            string path = String.Format("{0}/{1}/{2}", StatisticsType, ServersFolder, serverId);

            // The mark's content is this server's base address, which GetServerContent later
            // returns for the server.
            dataStore.Put(path, DateTime.MaxValue, url);
        }

        protected virtual string GetBaseUrl()
        {
            // Both cached values lock on the shared server instance, so concurrent first calls
            // compute the value only once.
            lock (serverInstance)
            {
                if (baseUrl == null)
                {
                    // The value is computed once and then reused, so a request present at the
                    // first call fixes the application path.
                    string applicationPath = Statistics.CurrentRequest != null ? Statistics.CurrentRequest.ApplicationPath : System.Web.Hosting.HostingEnvironment.ApplicationVirtualPath;
                    string hostname = serverInstance.Hostname;

                    if (hostname == null)
                    {
                        if (Statistics.CurrentRequest != null && Statistics.CurrentRequest.Url != null)
                        {
                            Uri url = Statistics.CurrentRequest.Url;
                            hostname = url.Scheme + Uri.SchemeDelimiter + url.Host;

                            // The port is omitted only when it is 80; a URL on 443 or any other
                            // port keeps its explicit port.
                            if (url.Port != 80)
                            {
                                hostname += ":" + url.Port;
                            }
                        }
                        else
                        {
                            hostname = "http://localhost";
                        }
                    }
                    else
                    {
                        // A configured hostname is assumed to have no scheme and gets http.
                        hostname = "http://" + hostname;
                    }

                    baseUrl = hostname + applicationPath;
                }
            }

            return baseUrl;
        }

        protected virtual string GetServerIdentifier()
        {
            lock (serverInstance)
            {
                if (serverIdentifier == null)
                {
                    string uniqueIdentifier = serverInstance.UniqueIdentifier ?? "unknown";
                    // Adding the application folder key keeps two applications on the same machine
                    // from sharing an identifier.
                    serverIdentifier = uniqueIdentifier + '-' + GetApplicationFolderKey();
                }
            }

            return serverIdentifier;
        }

        private string GetApplicationFolderKey()
        {
            string folderKey = ToAlphanumericLower(AppDomain.CurrentDomain.BaseDirectory);

            // Keeps the key at most 100 characters; for example, a 130-character key becomes ".."
            // plus its last 98 characters.
            if (folderKey.Length > 100)
            {
                folderKey = ".." + folderKey.Substring(folderKey.Length - 100 + 2);
            }

            return folderKey;
        }

        private string ToAlphanumericLower(string value)
        {
            string result = String.Empty;

            for (int i = 0; i < value.Length; ++i)
            {
                if (Char.IsLetterOrDigit(value[i]))
                {
                    // Only letters and digits are kept, so path separators, drive colons and dots
                    // are all dropped.
                    result += Char.ToLower(value[i]);
                }
            }

            return result;
        }

        #endregion Mark As Running

        private void PutContent(StatsBucket bucket, string content)
        {
            string path = GetPath(bucket);
            try
            {
                // Entries are written with no expiry; staleness is judged by headers and
                // timestamps instead.
                dataStore.Put(path, DateTime.MaxValue, content);
            }
            catch
            {
                /* Cache is corrupted somehow: usually because there is already a file with the given name as a folder name */
            }
        }

        // Testable.
        internal virtual DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
            // The setter does nothing here; tests override this property to control the time.
            set { /* Should only be used in testing! */ }
        }
    }
}
