/*
 * Keeps server statistics for the current UTC day in 288 in-memory five-minute slots, writes them
 * to a statistics store and reads them back as time series. Callers register record names and
 * views, then add to the current slot through UpdateCurrentStatBlock. A background dumper thread
 * calls WriteStatsChanges every 30 seconds; it appends or merges lines of the form "index,json"
 * into the current two-hour bucket and clears each written slot, so memory holds only increments
 * not yet stored. When the UTC day changes, CollateDay joins that day's two-hour buckets into one
 * day bucket, filling gaps with empty lines, and deletes the two-hour buckets. GetStats reads day
 * buckets for past days, and two-hour buckets plus unsaved in-memory increments for today, then
 * groups consecutive slots intervalsPerResult at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using System.Text;
using Zennetia.SyraLor.Serialization;
using Zennetia.SyraLor.Util;
using Support;
using Zennetia.SyraLor.Repositories;
using System.Configuration;

namespace Zennetia.SyraLor.GeoStream.Server
{

    public class Statistics
    {
        /// <summary>
        /// App setting names read by InitializeDataSource; a plugin store is tried only when both
        /// settings have values.
        /// </summary>
        private const string DataSourcePluginKey = "StatisticsDataSourcePlugin";
        private const string DataSourcePluginStorageKey = "StatisticsDataSourcePluginStorageKey";

        /// <summary>
        /// Number of minutes during a day
        /// </summary>
        public const int MinutesPerDay = 1440;

        /// <summary>
        /// Length of one slot in minutes. GetIndexForDateTime and GetCollationIndex divide by it,
        /// so a two-hour bucket spans 120 / 5 = 24 slots and a day spans 1440 / 5 = 288.
        /// </summary>
        public const int IntervalSizeMinutes = 5;

        /// <summary>
        /// Stores the stat for this interval
        /// </summary>
        private StatBlock[] intervalDiagnostics = new StatBlock[24 * 60 / IntervalSizeMinutes];

        private readonly ILogger logger;

        /// <summary>
        /// Record names handed to every StatBlock this class creates; RegisterStatisticRecord
        /// rejects duplicates.
        /// </summary>
        private List<string> registeredStatistics;

        /// <summary>
        /// The bucket and slot last written by WriteStatsToPath; when either moves on, the old
        /// bucket is passed to DataSource.Prepare. An index of -1 means nothing has been written
        /// yet.
        /// </summary>
        private StatsBucket collationToken;
        private int collationTokenIndex = -1;

        /// <summary>
        /// Guards CollateDay, which is reached both from GetStats and from the dumper; the other
        /// entry points lock on the instance itself.
        /// </summary>
        private readonly object SyncRoot;


        /// <summary>
        /// Bucket lengths in minutes. The values also serve as loop steps when walking buckets and,
        /// divided by IntervalSizeMinutes, as slots per bucket.
        /// </summary>
        public enum Collation
        {
            TwoHourCollation = 2 * 60,
            DayCollation = Statistics.MinutesPerDay
        }

        /// <summary>
        /// Builds the file store, wrapped by a plugin store when one loads, then registers this
        /// instance globally if no global instance exists yet.
        /// </summary>
        public Statistics(string directory, ILogger logger, string statsType)
        {
            // An empty handler is attached so that raising StatBlockUpdated in WriteStatsChanges
            // never meets a null delegate.
            StatBlockUpdated = Logger_LogMessage;
            SyncRoot = new object();
            this.logger = logger;
            InitializeDataSource(directory, statsType);
            Initialize();
        }

        /// <summary>
        /// Takes a ready-made store instead of building one; otherwise the same as the public
        /// constructor.
        /// </summary>
        internal Statistics(StatisticsStore underlyingDataSource, ILogger logger)
        { 
            StatBlockUpdated = Logger_LogMessage;
            SyncRoot = new object();
            this.logger = logger;
            DataSource = underlyingDataSource;
            Initialize();
        }

        /// <summary>
        /// Resets registrations and views. The first instance created becomes Stats.Statistics and
        /// is the one that starts the dumper thread; later instances start none.
        /// </summary>
        private void Initialize()
        {
            registeredStatistics = new List<string>();
            StatViews = new List<StatView>();
            DefaultGraphs = new List<StatView>();
            Title = "Server Statistics";
            // Create a global statistic variable
            if (Stats.Statistics == null)
            {
                Stats.Statistics = this;
                CreateDumperThread();
            }
        }

        public string Title { get; set; }

        internal List<StatView> StatViews { get; private set; }
        internal List<StatView> DefaultGraphs { get; private set; }
        internal event Action<StatBlock> StatBlockUpdated;
        internal StatisticsStore DataSource { get; private set; }

        /// <summary>
        /// The other servers that write to a shared (distributed) statistics store, by the names
        /// their statistics are kept under; a local store has none.
        /// </summary>
        internal List<string> GetLocationsOfLocalHosts()
        {
            return DataSource.Distributed ? DataSource.GetNames() : new List<string>();
        }

        public static HttpRequest CurrentRequest { get; set; }

        /// <summary>
        /// Starts a thread named Dumper that runs DumpThread; because the method is virtual, a
        /// derived class can replace it.
        /// </summary>
        protected internal virtual void CreateDumperThread()
        {
            GBThread.CreateThread(
                DumpThread,
                Repository.Default,
                "Dumper",
                ThreadPriority.Normal)
                .Start();
        }

        internal List<string> GetRecordNames()
        {
            return DataSource.GetNames();
        }

        /// <summary>
        /// Always starts with a FileStatisticsStore. When the skip setting is off and both app
        /// settings are non-empty, it tries to load the plugin DLL from BinDirectory, passing the
        /// logger and the storage setting. If TryLoadPlugin calls back with a store, the file store
        /// is wrapped together with it in a ServerStatisticsCache; otherwise DataSource stays the
        /// file store.
        /// </summary>
        private void InitializeDataSource(string directory, string dataSourceType)
        {
            DataSource = new FileStatisticsStore(directory, logger, dataSourceType);
            if (!GeoStreamSettings.SkipStatisticsDataSourcePluginCheck)
            {
                var dataSourcePluginName =
                    ConfigurationManager.AppSettings[DataSourcePluginKey];
                var plugInConfig = ConfigurationManager.AppSettings[DataSourcePluginStorageKey];
                if (!String.IsNullOrEmpty(dataSourcePluginName) && !String.IsNullOrEmpty(plugInConfig))
                {
                    GeoStreamSettings.GeoStreamLog.Info("StatisticsDataSourcePlugin key found: {0}", dataSourcePluginName);
                    var assemblyQualifiedPath = String.Format(
                        "{0}/{1}.dll",
                        GeoStreamSettings.BinDirectory,
                        dataSourcePluginName);
                    var parameters = new object[] { logger, plugInConfig };
                    GeoStreamSettings.TryLoadPlugin<IDataStore<string>>(
                        assemblyQualifiedPath,
                        (dataStore) =>
                            DataSource = new ServerStatisticsCache(logger, dataSourceType, DataSource, dataStore),
                        parameters);
                }
                else
                {
                    GeoStreamSettings.GeoStreamLog.Info(
                        "No {0} or {1} key set in web.config, local statistics data source initialized instead.",
                        DataSourcePluginKey,
                        DataSourcePluginStorageKey);
                }
            }
        }

        /// <summary>
        /// Names must be unique; registering the same name a second time throws.
        /// </summary>
        public void RegisterStatisticRecord(string name)
        {
            if (registeredStatistics.Contains(name))
            {
                throw new Exception(String.Format("Statistic record {0} had already been registered", name));
            }
            registeredStatistics.Add(name);
        }

        /// <summary>
        /// Register the way a statistic block should write a column
        /// </summary>
        /// <param name="headerName"></param>
        /// <param name="headerDescription"></param>
        /// <param name="statRecord"></param>
        public void RegisterStatisticView(string headerName, string headerDescription, string statRecord)
        {
            // Header names are unique across all view kinds; CanRegisterStatView throws on a
            // repeat before anything is added.
            CanRegisterStatView(headerName);
            StatViews.Add(new StatView(headerName, headerDescription, statRecord));
        }

        public void RegisterDataStatisticView(string headerName, string headerDescription, string statRecord)
        {
            CanRegisterStatView(headerName);
            // Same as RegisterStatisticView, but marks the view's values as bytes.
            StatViews.Add(new StatView(headerName, headerDescription, statRecord) { Units = StatView.Unit.Byte });
        }

        public void RegisterStatisticView(string headerName, string headerDescription, Function<double, StatBlock> statValueFunc)
        {
            CanRegisterStatView(headerName);
            StatViews.Add(new StatView(headerName, headerDescription, statValueFunc));
        }

        /// <summary>
        /// Only a view already registered under this header can become a default graph; otherwise
        /// this throws. Adding the same view twice stores it twice.
        /// </summary>
        public void AddDefaultGraph(string headerName)
        {
            var view = GetView(headerName);
            if (view == null)
            {
                throw new Exception("Tried to add a default graph for non-registered statistic view");
            }
            DefaultGraphs.Add(view);
        }

        public StatView GetView(string headerName)
        {
            // Returns the first view whose header matches exactly, or null.
            return StatViews.Find(c => c.HeaderName == headerName);
        }

        /// <summary>
        /// Does nothing; both constructors attach it to StatBlockUpdated.
        /// </summary>
        static void Logger_LogMessage(StatBlock obj)
        {

        }

        private void CanRegisterStatView(string headerName)
        {
            if (GetView(headerName) != null)
            {
                throw new Exception(String.Format("Statistic view {0} had already been registered", headerName));
            }
        }

        /// <summary>
        /// Perform updates on current interval
        /// Must be used so that a new interval can be selected exactly when it is updated between updates
        /// </summary>
        /// <param name="updateAction"></param>
		public void UpdateCurrentStatBlock(Action<StatBlock> updateAction)
        {
            // Holds the instance lock around both slot selection and the update, so the dumper
            // cannot write and clear the slot between the two. GetCurrentStatBlock takes the same
            // lock again, which the reentrant monitor allows.
            lock (this)
            {
                updateAction(GetCurrentStatBlock());
            }
        }

        /// <summary>
        /// Returns current stat interval
        /// </summary>
        /// <returns></returns>
		public StatBlock GetCurrentStatBlock()
        {
            StatBlock ret;
            lock (this)
            {
                var intervalIndex = GetCurrentStatIndex();
                // Creates the slot's block on first use. The returned block is the one stored in
                // the array, so changes made to it are picked up by the next write.
                ret = intervalDiagnostics[intervalIndex] ?? (intervalDiagnostics[intervalIndex] = new StatBlock(registeredStatistics));
            }
            return ret;
        }

        /// <summary>
        /// Collects the property maps of all buckets from start through the end of end's day,
        /// capped at Now, into one dictionary; a key seen in a later bucket overwrites the earlier
        /// value.
        /// </summary>
        public Dictionary<string, string> GetServers(DateTime start, DateTime end)
        {
            var s = start;
            var servers = new Dictionary<string, string>();
            // Compensate for Day Collated files
            end = end.AddDays(1).AddTicks(-1);
            if (end > Now)
            {
                end = Now;
            }

            while (s <= end)
            {
                // Past days are read as day buckets and today as two-hour buckets, and the step
                // follows the bucket size. For example, from two days ago at midnight with Now at
                // 05:10, the loop visits two day buckets and then today's buckets at 00:00, 02:00
                // and 04:00.
                var collation = s < Now.Date
                    ? Collation.DayCollation
                    : Collation.TwoHourCollation;

                var token = new StatsBucket(s, collation);
                var files = DataSource.GetProperties(token);
                foreach (var key in files.Keys)
                {
                    servers[key] = files[key];
                }
                s = s.AddMinutes((int)collation);
            }
            return servers;
        }

        /// <summary>
        /// Returns a List of StatBlocks between a given start and end date collated to intervalsPerResult.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="intervalsPerResult"></param>
        /// <returns></returns>
        public List<StatBlock> GetStats(DateTime start, DateTime end, int intervalsPerResult)
        {
            // Uses the server name Aggregated, which reads buckets through DataSource.Fetch and
            // skips collation.
            return GetStats(start, end, intervalsPerResult, "Aggregated");
        }


        /// <summary>
        /// Returns a List of StatBlocks between a given start and end date collated to intervalsPerResult.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="intervalsPerResult"></param>
        /// <returns></returns>
        public List<StatBlock> GetStats(DateTime start, DateTime end, int intervalsPerResult, string server)
        {
            var result = new List<StatBlock>();
            lock (this)
            {
                // Steps one day at a time from start while date <= end; date keeps start's time of
                // day in every step.
                var date = start;
                // Only the exact string Aggregated selects aggregated reading. A null server means
                // local data, and it is the only case where unsaved in-memory increments are added
                // for today.
                bool isAggregated = server != null && server.Equals("Aggregated");

                while (date <= end)
                {
                    // A past day without a day bucket is collated on demand, except for aggregated
                    // data, which is never collated here.
                    if (date < Now.Date && !isAggregated && !IsTwoHourFileRecorded(date, server))
                    {
                        CollateDay(date, server);
                    }

                    List<StatBlock> intervalBuilder;

                    // Today, or a past day still without a day bucket (aggregated data, or a
                    // collation that produced nothing), is read from the two-hour buckets;
                    // otherwise the day bucket is used.
                    if (date >= Now.Date || !IsTwoHourFileRecorded(date, server))
                    {
                        intervalBuilder = GetIntervalBuilderFrom5MinuteFiles(date, intervalsPerResult, server);
                    }
                    else
                    {
                        intervalBuilder = GetIntervalBuilderFrom2HourFile(date, intervalsPerResult, server);
                    }

                    // A past day with no data at all becomes a full day of empty groups; an empty
                    // result for today is kept as it is.
                    if (intervalBuilder.Count == 0)
                    {
                        if (date < Now.Date)
                        {
                            intervalBuilder = NullStatBlocksInRange(date, intervalsPerResult);
                        }
                    }

                    result.AddRange(intervalBuilder);

                    date = date.AddDays(1);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads two-hour buckets from midnight up to the end of the day or Now, whichever is
        /// earlier. With Now at 05:10, GetCollations yields the buckets starting at 00:00, 02:00
        /// and 04:00. For the local server (null id), today's in-memory slots are then merged in.
        /// </summary>
        private List<StatBlock> GetIntervalBuilderFrom5MinuteFiles(DateTime date, int intervalsPerResult, string serverId)
        {
            List<StatBlock> intervalBuilder = new List<StatBlock>();
            var date2 = date.Date;
            DateTime endDate = date.Date.AddDays(1).AddTicks(-1);
            if (endDate > Now)
            {
                endDate = Now;
            }
            List<StatsBucket> tokens = GetCollations(date2, endDate, Collation.TwoHourCollation, serverId);
            int index = DataSource_VectorSt(tokens, date, intervalsPerResult, intervalBuilder);
            if (serverId == null)
            {
                DataSource_VectorEnd(date, index, intervalsPerResult, intervalBuilder);
            }
            return intervalBuilder;
        }

        /// <summary>
        /// Turns the lines of the given buckets into groups of intervalsPerResult slots. Each line
        /// starts with its slot index, and missing slots before it are filled with empty blocks, so
        /// position follows slot index. For example, with intervalsPerResult 3, lines for slots 2
        /// and 3 give: empty blocks for slots 0 and 1 opening the group at minute 0, slot 2 merged
        /// into that group, and slot 3 opening a group at minute 15. Returns the last slot index
        /// placed, or -1 when there were no lines.
        /// </summary>
        private int DataSource_VectorSt(List<StatsBucket> tokens, DateTime date, int intervalsPerResult, List<StatBlock> builder)
        {
            int intervalIndex = 0;
            int intervalDuration = intervalsPerResult * IntervalSizeMinutes;
            foreach (StatsBucket token in tokens)
            {
                // A missing bucket reads as empty and adds nothing.
                string allData = ReadAllDataOfToken(token) ?? String.Empty;

                using (var reader = new StringReader(allData))
                {
                    String line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int statIndex = GetStatIndex(line);
                        // Only gaps ahead are filled; a line whose index is not above the slots
                        // already placed is simply put at the next position.
                        while (intervalIndex < statIndex)
                        {
                            var statBlock = NullStatBlock(date.Date.AddMinutes(intervalDuration * builder.Count));
                            SetStatBlock(statBlock, builder, intervalIndex, intervalsPerResult);
                            intervalIndex++;
                        }
                        // The time given is where the next group would start; it becomes a group's
                        // start time only when this slot opens a new group.
                        var block = NewStatBlock(date.Date.AddMinutes(intervalDuration * builder.Count), line);
                        SetStatBlock(block, builder, intervalIndex, intervalsPerResult);
                        intervalIndex++;
                    }
                }
            }
            return intervalIndex - 1;
        }

        /// <summary>
        /// Adds today's in-memory increments, from the last slot read from storage through the
        /// current slot, onto the groups built from storage. The slot equal to origIndex is already
        /// in the last group, so its unsaved increment is merged there instead of opening a new
        /// group. When nothing was read, origIndex is -1 and slot 0 opens the first group, so the
        /// list is never indexed while empty.
        /// </summary>
        private void DataSource_VectorEnd(DateTime date, int intervalIndex, int intervalsPerResult, List<StatBlock> builder)
        {
            int origIndex = intervalIndex;
            intervalIndex = Math.Max(intervalIndex, 0);
            int intervalDuration = intervalsPerResult * IntervalSizeMinutes;
            if (date >= Now.Date)
            {
                int currentElement = GetCurrentStatIndex();
                for (; intervalIndex <= currentElement; intervalIndex++)
                {
                    // Don't load previous stat blocks again.
                    if (intervalDiagnostics[intervalIndex] == null)
                    {
                        intervalDiagnostics[intervalIndex] = NullStatBlock();
                    }
                    if (intervalIndex % intervalsPerResult == 0 && intervalIndex > origIndex)
                    {
                        // Sets the in-memory block's own Time to the group's start, then adds a
                        // new StatBlock built from it to the result.
                        intervalDiagnostics[intervalIndex].Time = date.Date
                            .AddMinutes(builder.Count * intervalDuration);
                        builder.Add(new StatBlock(intervalDiagnostics[intervalIndex]));
                    }
                    else
                    {
                        builder[builder.Count - 1] += intervalDiagnostics[intervalIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Reads a day bucket. Slots are counted by line position, not by the index stored in each
        /// line; CollateDay fills the gaps before and between buckets when it builds the day
        /// bucket. The rest of the day after the last line is padded with empty groups.
        /// </summary>
        private List<StatBlock> GetIntervalBuilderFrom2HourFile(DateTime date, int intervalsPerResult, string serverId)
        {
            List<StatBlock> intervalBuilder = new List<StatBlock>();
            StatsBucket token = GetToken(date, Collation.DayCollation, serverId);
            string allData = ReadAllDataOfToken(token) ?? String.Empty;
            int intervalIndex = 0;
            int intervalDuration = intervalsPerResult * IntervalSizeMinutes;
            using (var reader = new StringReader(allData))
            {
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    var block = NewStatBlock(date.Date.AddMinutes(intervalBuilder.Count * intervalDuration), line);
                    SetStatBlock(block, intervalBuilder, intervalIndex, intervalsPerResult);
                    intervalIndex++;
                }
            }

            NullStatBlocksInRange(intervalBuilder, date, intervalsPerResult);

            return intervalBuilder;
        }

        /// <summary>
        /// A slot whose index is a multiple of intervalsPerResult opens a new group, and any other
        /// slot is added into the last group, so the first slot passed must open one. With
        /// intervalsPerResult 12, slots 0 to 11 form the first hour and slot 12 opens the second.
        /// </summary>
        private void SetStatBlock(StatBlock block, List<StatBlock> builder, int intervalIndex, int intervalsPerResult)
        {
            if (intervalIndex % intervalsPerResult == 0)
            {
                builder.Add(block);
            }
            else
            {
                builder[builder.Count - 1] += block;
            }
        }

        private List<StatBlock> NullStatBlocksInRange(DateTime date, int intervalsPerResult)
        {
            var result = new List<StatBlock>();
            NullStatBlocksInRange(result, date, intervalsPerResult);
            return result;
        }

        /// <summary>
        /// Applies only to days before today. It appends empty groups from the end of what the
        /// builder already covers up to the end of the day. With intervalsPerResult 12 (60 minutes)
        /// and 5 groups present, groups at minutes 300 through 1380 are added, 19 in all.
        /// </summary>
        private void NullStatBlocksInRange(List<StatBlock> builder, DateTime date, int intervalsPerResult)
        {
            if (date < Now.Date)
            {
                int intervalDuration = intervalsPerResult * IntervalSizeMinutes;
                int intervalSize = builder.Count * intervalDuration;
                while (intervalSize < MinutesPerDay)
                {
                    builder.Add(NullStatBlock(date.Date.AddMinutes(intervalSize)));
                    intervalSize += intervalDuration;
                }
            }
        }

        private StatBlock NullStatBlock(DateTime interval)
        {
            StatBlock block = NullStatBlock();
            block.Time = interval;
            return block;
        }

        /// <summary>
        /// Returns an empty block over the registered record names.
        /// </summary>
        private StatBlock NullStatBlock()
        {
            return new StatBlock(registeredStatistics);
        }

        /// <summary>
        /// Returns whether the collated day file for the given date has been recorded.
        /// </summary>
        /// <returns></returns>
        private bool IsTwoHourFileRecorded(DateTime date, string serverId)
        {
            var token = GetToken(date, Collation.DayCollation, serverId);
            // Goes through DataSource.Load rather than Read; a day bucket that is null, empty or
            // holds the marker text Needs Collation counts as not recorded.
            var data = DataSource.Load(token);
            return !String.IsNullOrEmpty(data) && !data.Equals("Needs Collation");
        }

        /// <summary>
        /// Collates the two hour files of a day into a single day file.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        internal string CollateDay(DateTime date, string serverId)
        {
            var token = GetToken(date, Collation.DayCollation, serverId);

            string result;
            // SyncRoot keeps two callers from collating at once. The recorded check runs again
            // inside the lock, so a caller that waited reads the finished day bucket instead of
            // collating again.
            lock (SyncRoot)
            {
                if (!IsTwoHourFileRecorded(date, serverId))
                {
                    DateTime dateStart = date.Date;
                    DateTime dateEnd = date.Date.AddDays(1).AddTicks(-1);
                    // Gets the day's twelve two-hour buckets, 00:00 through 22:00; GetCollations
                    // stops before the last tick of the day.
                    List<StatsBucket> ts = GetCollations(dateStart, dateEnd, Collation.TwoHourCollation, serverId);
                    var sources = new List<StatsBucket>();
                    StringBuilder newData = new StringBuilder();
                    string lastStatBlock = string.Empty;
                    // Holds the slot index where a gap may begin, or -1 while no gap is pending.
                    // After every bucket it is set to one past the last slot seen so far, and
                    // before any data it becomes 0, so leading empty slots are filled as well.
                    // Example: slots 0 to 23 from the first bucket set it to 24, and a missing
                    // second bucket leaves it at 24. A third bucket starting at slot 48 then gets
                    // empty lines for slots 24 to 47 written before its own data.
                    int emptyStartIndex = -1;
                    foreach (StatsBucket token2 in ts)
                    {
                        // Reads with ignoreCache set, which uses Load, or Fetch for aggregated
                        // data. Every bucket that exists, even an empty one, goes into sources and
                        // is deleted after the day bucket is written.
                        string data = ReadAllDataOfToken(token2, true);
                        if (data != null)
                        {
                            sources.Add(token2);
                            if (data.Length > 0)
                            {
                                if (emptyStartIndex >= 0)
                                {
                                    int endStatIndex = GetStartStatIndex(data) - 1;
                                    if (emptyStartIndex <= endStatIndex)
                                    {
                                        FillEmptyData(newData, emptyStartIndex, endStatIndex, date);
                                    }
                                    emptyStartIndex = -1;
                                }
                                // Lines written by WriteStatsToPath and FillEmptyData end with a
                                // line break, so appended data keeps one record per line.
                                newData.Append(data);
                                lastStatBlock = data;
                            }
                        }

                        if (emptyStartIndex < 0)
                        {
                            // Start at next stat block
                            emptyStartIndex = GetEndStatIndex(lastStatBlock) + 1;
                        }
                    }

                    result = newData.ToString();
                    // The day bucket is written before the two-hour buckets are deleted; if Write
                    // throws, DeleteAll is never reached and the sources remain.
                    DataSource.Write(token, result);
                    DataSource.DeleteAll(sources);
                }
                else
                {
                    result = DataSource.Read(token);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one empty record line per slot from startIndex through endIndex, each timed at
        /// its slot; for example, slot 30 is timed at 02:30.
        /// </summary>
        private void FillEmptyData(StringBuilder builder, int startIndex, int endIndex, DateTime date)
        {
            if (startIndex >= 0)
            {
                for (int x = startIndex; x <= endIndex; x++)
                {
                    var b = NullStatBlock(date.Date.AddMinutes(x * IntervalSizeMinutes));
                    builder.AppendLine(FormatStatBlockString(x, b));
                }
            }
        }

        /// <summary>
        /// Returns the buckets between start and end, one per collation period.
        /// </summary>
        /// <returns></returns>
        internal List<StatsBucket> GetCollations(DateTime start, DateTime end, Collation collation, string serverId)
        {
            // Treats the range as half-open: a bucket starts at each step from start while the
            // step is before end, so end itself never starts a bucket.
            var result = new List<StatsBucket>();
            for (DateTime date = start; date < end; date = date.AddMinutes((int)collation))
            {
                StatsBucket token = GetToken(date, collation, serverId);
                result.Add(token);
            }
            return result;
        }

        /// <summary>
        /// Parses a line of the form index,json, dropping the index and replacing the block's Time
        /// with interval. A line without a comma, or with JSON rejected by either caught exception,
        /// is logged and replaced by an empty block, so one bad line does not stop a read. Other
        /// exceptions propagate.
        /// </summary>
        private StatBlock NewStatBlock(DateTime interval, string rawData)
        {
            int commaIndex = rawData.IndexOf(',');
            if (commaIndex < 0)
            {
                logger.Error("Input line is invalid, replacing with an empty placeholder. Invalid line: {0}", rawData);
                return NullStatBlock(interval);
            }
            string data = rawData.Substring(commaIndex + 1);
            StatBlock result;
            try
            {
                result = JSONFormatter.Deserialize<StatBlock>(data);
                result.Time = interval;
            }
            catch (JSONFormatException e)
            {
                logger.LogException(e, "Input JSON string is invalid, replacing with an empty placeholder. Invalid JSON: {0}", rawData);
                result = NullStatBlock(interval);
            }
            catch (UnknownJSONTypeException e)
            {
                logger.LogException(e, "Type in the input JSON string was not recognized, replacing with an empty placeholder. JSON string: {0}", rawData);
                result = NullStatBlock(interval);
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the current StatBlock
        /// </summary>
        /// <returns></returns>
        protected int GetCurrentStatIndex()
        {
            return GetIndexForDateTime(Now);
        }

        /// <summary>
        /// Gives the slot for a time of day: 12 slots per hour plus the completed 5-minute steps, 0
        /// through 287; the date is ignored. For 13:47, 13 * 12 + 9 = 165.
        /// </summary>
        private int GetIndexForDateTime(DateTime dt)
        {
            return dt.Hour * 60 / IntervalSizeMinutes + dt.Minute / IntervalSizeMinutes;
        }

        ///<summary>
        ///Sits in a separate thread and writes changes to the server statistics to the data source
        /// </summary>
        private void DumpThread()
        {
            int previousIndex = GetCurrentStatIndex();
            var previousDay = Now.Date;
            // Never returns. It wakes every 30 seconds, previousIndex and previousDay carry over
            // between rounds through the ref parameters, and any exception is logged so that the
            // loop keeps running.
            while (true)
            {
                Thread.Sleep(new TimeSpan(0, 0, 30));
                try
                {
                    WriteStatsChanges(ref previousIndex, ref previousDay);
                }
                catch (Exception e)
                {
                    logger.LogException(e, "Exception thrown while writing stats to storage.");
                }
            }
        }

        /// <summary>
        /// Writes a change to the server statistics to the data source
        /// </summary>
        /// <param name="previousIndex"></param>
        /// <param name="previousDay"></param>
        protected internal void WriteStatsChanges(ref int previousIndex, ref DateTime previousDay)
        {
            lock (this)
            {
                int currentIndex = GetCurrentStatIndex();
                // When the clock has moved into another slot, StatBlockUpdated is raised with the
                // slot just left.
                if (previousIndex != currentIndex)
                {
                    StatBlockUpdated(intervalDiagnostics[previousIndex]);
                    previousIndex = currentIndex;
                }

                var current = Now.Date;
                // On the first round after UTC midnight, the previous day's local buckets are
                // collated into a day bucket.
                if (current > previousDay)
                {
                    CollateDay(previousDay, null);
                    previousDay = current;
                }

                DateTime now = Now;
                StatsBucket t = GetToken(now, Collation.TwoHourCollation);
                // Finds the first slot of the current two-hour bucket; for example, at 05:10 it is
                // slot 48 (62 / 24 * 24).
                int collationIndex = GetCollationIndex(now, Collation.TwoHourCollation);
                WriteStatsToPath(t, collationIndex, currentIndex);
            }
        }

        /// <summary>
        /// Merges in-memory increments into the current two-hour bucket and saves it. Stored lines
        /// hold the running totals per slot, and memory holds only the part not yet stored, so each
        /// written slot is reset to an empty block. lastIndex is the later of the bucket's last
        /// stored slot and the slot just before the bucket starts, so a new, empty bucket is
        /// written from its own first slot: at 02:10 with nothing stored, slots 24, 25 and 26 are
        /// appended. If the stored data is already past currentIndex, it is saved unchanged.
        /// </summary>
        private void WriteStatsToPath(StatsBucket token, int memoryTokenIndex, int currentIndex)
        {
            try
            {
                // Prepare is called on the previously written bucket whenever the bucket or the
                // slot has changed since the last round.
                if (collationToken != null)
                {
                    if (!collationToken.HasSameKey(token) || collationTokenIndex != currentIndex)
                    {
                        DataSource.Prepare(collationToken);
                    }

                }
                collationToken = token;
                collationTokenIndex = currentIndex;
                var rawData = ReadAllDataOfToken(token) ?? String.Empty;

                // Finds where the last stored line starts, which holds the slot written last, or
                // -1 when the data is too short to hold a line.
                int currentFileIndex = GetLastLineIndex(rawData);
                string newData = String.Empty;

                if (currentFileIndex >= 0)
                {
                    newData = rawData.Substring(currentFileIndex);
                }

                int lastIndex = Math.Max(GetStatIndex(newData), memoryTokenIndex - 1);


                if (lastIndex < currentIndex)
                {
                    // Every slot after the last stored one through the current slot gets a line,
                    // empty slots included, so there are no gaps from the point where writing
                    // began.
                    var builder = new StringBuilder(rawData);
                    // Write out the rest of the active tokens in intervalDiagnostics atomically, until from and including where we need to continue writing our current diag
                    for (int x = lastIndex + 1; x <= currentIndex; x++)
                    {
                        if (intervalDiagnostics[x] == null)
                        {
                            intervalDiagnostics[x] = NullStatBlock();
                        }

                        builder.AppendLine(FormatStatBlockString(x, intervalDiagnostics[x]));
                        // Clear it as we are done with it (its transient)
                        intervalDiagnostics[x] = NullStatBlock();
                    }
                    rawData = builder.ToString();
                }
                else if (lastIndex == currentIndex)
                {
                    // Add the diag that we recently got back from disk, to the current diag.
                    StatBlock recentBlock = NewStatBlock(Now, newData);
                    // The stored line for the current slot is cut off and written again with the
                    // unsaved increment added, so repeated rounds within one slot keep a single
                    // line for it.
                    rawData = rawData.Substring(0, currentFileIndex);

                    if (intervalDiagnostics[currentIndex] == null)
                    {
                        intervalDiagnostics[currentIndex] = NullStatBlock();
                    }
                    string appendData = FormatStatBlockString(currentIndex, recentBlock + intervalDiagnostics[currentIndex]) + "\r\n";
                    rawData += appendData;
                    // Clear, it will get loaded later.
                    intervalDiagnostics[currentIndex] = NullStatBlock();
                }

                // Saves on every round, even when nothing changed. Only IOException is caught
                // here; anything else reaches DumpThread.
                DataSource.Save(token, rawData);
            }
            catch (IOException e)
            {
                logger.LogException(e, "There was an IOException writing to the statistics data source.");
            }
        }

        private int GetStartStatIndex(string data)
        {
            return GetStatIndex(data);
        }

        /// <summary>
        /// Returns the slot index of the last line, or -1 for data too short to hold one.
        /// </summary>
        private int GetEndStatIndex(string data)
        {
            int lastLineIndex = GetLastLineIndex(data);
            if (lastLineIndex >= 0)
            {
                string lastLine = data.Substring(lastLineIndex);
                return GetStatIndex(lastLine);
            }
            return -1;
        }

        /// <summary>
        /// Parses the digits before the first comma. An empty string gives -1, while a line without
        /// a comma or with a non-numeric prefix throws.
        /// </summary>
        private int GetStatIndex(string line)
        {
            int index = -1;
            if (!line.Equals(string.Empty))
            {
                index = int.Parse(line.Substring(0, line.IndexOf(',')));
            }
            return index;
        }

        private int GetLastLineIndex(string data)
        {
            int index = -1;
            if (data.Length > 4)
            {
                index = data.LastIndexOf("\n", data.Length - 4);
                if (index == -1)
                {
                    index = 0;
                }
                else
                {
                    index++;
                }
            }
            return index;
        }

        /// <summary>
        /// Builds a record line: the slot index, a comma, then the block's string form, which
        /// NewStatBlock parses back as JSON and GetStatIndex reads the index from.
        /// </summary>
        private string FormatStatBlockString(int index, StatBlock b)
        {
            return string.Format("{0},{1}", index, b);
        }

        /// <summary>
        ///  Get the start index that is divisible with IntervalSizeMinutes.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="collation"></param>
        /// <returns></returns>
        private int GetCollationIndex(DateTime date, Collation collation)
        {
            int collationIndex = (int)collation / Statistics.IntervalSizeMinutes;
            int index = GetIndexForDateTime(date);
            // Rounds the slot down to a multiple of the bucket's slot count: 120 / 5 = 24 for two
            // hours, so slot 62 gives 48.
            return index / collationIndex * collationIndex;
        }

        private string ReadAllDataOfToken(StatsBucket token)
        {
            return ReadAllDataOfToken(token, false);
        }

        /// <summary>
        /// Aggregated buckets come from Fetch whatever ignoreCache says; otherwise ignoreCache
        /// chooses Load over Read.
        /// </summary>
        private string ReadAllDataOfToken(StatsBucket token, bool ignoreCache)
        {
            if (token.Server != null && token.Server.Equals("Aggregated"))
            {
                return DataSource.Fetch(token);
            }
            else if (ignoreCache)
            {
                return DataSource.Load(token);
            }
            else
            {
                return DataSource.Read(token);
            }
        }

        private StatsBucket GetToken(DateTime date, Collation collation)
        {
            return GetToken(date, collation, null);
        }

        private StatsBucket GetToken(DateTime date, Collation collation, string serverId)
        {
            return new StatsBucket(date, collation) { Server = serverId };
        }

        /// <summary>
        /// Builds a label for a bucket: the day and the starting even hour for two-hour buckets, so
        /// 14:35 on the 9th gives 9-14.00, and just the day for day buckets.
        /// </summary>
        private String StatFilePath(DateTime date, Collation collation)
        {
            if (collation == Collation.TwoHourCollation)
            {
                const int hours = (int)Collation.TwoHourCollation / 60;
                int startHour = (date.Hour / hours) * hours;
                return String.Format("{0}-{1}.00", date.Day, startHour);
            }
            return String.Format("{0}", date.Day);
        }

        /// <summary>
        /// Supplies the UTC clock behind every slot and day calculation; because it is virtual, a
        /// derived class can supply another time. Setting it throws NotSupportedException.
        /// </summary>
        internal virtual DateTime Now
        {
            get
            {
                return DateTime.UtcNow;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
