/*
 * Collects GeoStream server counters and timing sums into one shared Statistics instance and, when
 * reporter plugins are configured, pushes metric values to them. The static constructor runs three
 * steps in order: it loads reporter plugins from configuration and wires up delivery, then
 * registers every record key, then registers the table columns. Several of those columns divide a
 * summed time record by its count record to show a mean. Server code calls the internal Record and
 * Increment methods, and each edits the current stat block through UpdateCurrentStatBlock.
 * Reporters get data two ways: a converted list of column values each time StatBlockUpdated fires,
 * and a thirty-second timer that sends rolling averages.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Timers;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Holds no instance state. Everything hangs off ServerStatistics and is set up once by the
    /// static constructor, so the first access to any member triggers plugin loading and
    /// registration.
    /// </summary>
    public static class GeoStreamStatistics
    {
        // cons
        private const String TilesServed = "TilesServed";
        /// <summary>
        /// Each constant's string value, not its identifier, is the key passed to
        /// RegisterStatisticRecord and used by the views and the update methods. The keys ending in
        /// TimeMs hold summed milliseconds, which MeanStatistic divides by the matching count key.
        /// </summary>
        private const String TileServeTimeMs = "TileServeTimeMs";
        private const String TilesServedInstantly = "TilesServedInstantly";
        private const String TileServeInstantlyTimeMs = "TileServeInstantlyTimeMs";
        private const String TilesServedFromWorkerPool = "TilesServedFromWorkerPool";
        private const String TileServeFromWorkerPoolTimeMs = "TileServeFromWorkerPoolTimeMs";
        private const String CachedTilesRetrieved = "CachedTilesRetrieved";
        /// <summary>
        /// The identifier and its key differ here (CachedTilesRetrieveTimeMs against
        /// "CachedTilesRetrievedTimeMs"). Every use in this class goes through the constant, so
        /// registration, the view and the update all see the same string.
        /// </summary>
        private const String CachedTilesRetrieveTimeMs = "CachedTilesRetrievedTimeMs";
        private const String PreGeneratedTilesRetrieved = "PreGeneratedTilesRetrieved";
        private const String PreGeneratedTilesRetrievedTimeMs = "PreGeneratedTilesRetrievedTimeMs";
        private const String TilesRetrievedSuperTilePreRendered = "TilesRetrievedSuperTilePreRendered";
        private const String TilesRetrievedSuperTilePreRenderedTimeMs = "TilesRetrievedSuperTilePreRenderedTimeMs";
        private const String TilesRetrievedSuperTileRendered = "TilesRetrievedSuperTileRendered";
        private const String TilesRetrievedSuperTileRenderedTimeMs = "TilesRetrievedSuperTileRenderedTimeMs";
        /// <summary>
        /// Rejected and failed tiles are plain counts with no TimeMs partner, so their columns show
        /// raw totals and have no mean column.
        /// </summary>
        private const String TilesRejected = "TilesRejected";
        private const String TilesFailed = "TilesFailed";
        private const String TilesGenerated = "TilesGenerated";
        private const String TileGenerateTimeMs = "TileGenerateTimeMs";
        private const String SuperTilesRendered = "SuperTilesRendered";
        private const String SuperTileRenderTimeMs = "SuperTileRenderTimeMs";
        private const String LocalMapSuperTilesRendered = "LocalMapSuperTilesRendered";
        private const String LocalMapSuperTileRenderTimeMs = "LocalMapSuperTileRenderTimeMs";
        private const String WmsSuperTilesRendered = "WmsSuperTilesRendered";
        private const String WmsSuperTileRenderTimeMs = "WmsSuperTileRenderTimeMs";
        /// <summary>
        /// The satellite and WMS served and generated keys are bumped one at a time by their own
        /// Increment methods rather than by a Record pair.
        /// </summary>
        private const String SatelliteTilesServed = "SatelliteTilesServed";
        private const String SatelliteTilesGenerated = "SatelliteTilesGenerated";
        private const String WmsTilesServed = "WmsTilesServed";
        private const String WmsTilesGenerated = "WmsTilesGenerated";
        private const String CulledRequests = "CulledRequests";
        private const String CachedSatelliteTiles = "CachedSatelliteTiles";
        private const String UpstreamSatelliteTiles = "UpstreamSatelliteTiles";
        /// <summary>
        /// Filled by RecordDataServed, which adds a length instead of one. It is shown through
        /// RegisterDataStatisticView rather than the ordinary view registration.
        /// </summary>
        private const String DataServed = "DataServed";
        private const String GeocodesPerformed = "GeocodesPerformed";
        private const String ReverseGeocodesPerformed = "ReverseGeocodesPerformed";
        private const String DirectionsServed = "DirectionsServed";
        private const String OptimizesPerformed = "OptimizesPerformed";
        private const String RouteHighlightsPerformed = "RouteHighlightsPerformed";
        private const String JsonRequestsServed = "JsonRequestsServed";
        private const String JsonRequestsFailed = "JsonRequestsFailed";
        private const String FallbackTilesUsed = "FallbackTilesUsed";
        /// <summary>
        /// An appSettings key whose value lists plugin names separated by semicolons. It is a
        /// configuration key, not a record, and it is never registered with ServerStatistics.
        /// </summary>
        private const String StatisticsPlugins = "StatisticsPlugins";
        /// <summary>
        /// Passed to TimeSpan.FromMinutes in the timer handler, so the rolling-average window sent
        /// to reporters is three minutes.
        /// </summary>
        private const int DefaultGraphsMaxDays = 3;
        /// <summary>
        /// Timer period in seconds. It is multiplied by 1000 because System.Timers.Timer takes
        /// milliseconds, giving 30000.
        /// </summary>
        private const int ReportIntervalSeconds = 30;

        /// <summary>
        /// The shared statistics store. It is built before the static constructor body runs,
        /// because static field initializers execute first. Every registration, column, event
        /// hookup and update in this class goes through it. It is internal, so other code in the
        /// assembly can reach it as well.
        /// </summary>
        internal static readonly Statistics ServerStatistics = new Statistics(GeoStreamSettings.StatsDirectory, GeoStreamSettings.GeoStreamLog, "GeoStream") {Title = "GeoStream Server Statistics"};

        /// <summary>
        /// DefineStatViews names records that DefineStats registers, so DefineStats runs first.
        /// Initialize can safely come before both: its StatBlockUpdated handler reads StatViews
        /// anew each time the event fires, rather than capturing the column list now.
        /// </summary>
        static GeoStreamStatistics()
        {
            Initialize();
            DefineStats();
            DefineStatViews();
        }

        /// <summary>
        /// Has an empty body. Calling it only touches the class, which makes the runtime run the
        /// static constructor if it has not run yet. Callers can therefore load plugins and
        /// register records at a moment they choose, instead of on first use.
        /// </summary>
        public static void ForceInitialize() { }

        private static void Initialize()
        {
            // A missing setting becomes an empty string, which splits into no names. No reporters
            // then load, and neither the event handler nor the timer is set up. RemoveEmptyEntries
            // drops blanks left by stray separators, so "Alpha;;Beta;" yields just Alpha and Beta.
            var statisticsPluginNames = (ConfigurationManager.AppSettings[StatisticsPlugins] ?? String.Empty).Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            // Filled only from inside the plugin callback below, so it holds just the reporters
            // for which TryLoadPlugin invoked that callback. Both delivery lambdas capture this
            // same list.
            List<IStatisticsReporter> reporters = new List<IStatisticsReporter>();

            // load statistics plugins, if any exist
            foreach (var pluginName in statisticsPluginNames)
            {
                // A name is joined to the bin directory with a forward slash and gets a .dll
                // suffix, so "Alpha" becomes BinDirectory/Alpha.dll. A name that already ends in
                // .dll would become Alpha.dll.dll.
                var absolutePluginPath = String.Format("{0}/{1}.dll", GeoStreamSettings.BinDirectory, pluginName);

                // The callback is the only way a reporter enters the list. It also subscribes the
                // reporter's OnError to the server log, so errors the reporter raises end up
                // logged.
                GeoStreamSettings.TryLoadPlugin<IStatisticsReporter>(absolutePluginPath, reporter =>
                {
                    reporters.Add(reporter);
                    reporter.OnError += GeoStreamSettings.GeoStreamLog.LogException;
                });
            }

            // if plugins have successfully loaded, attach an event trigger to the ServerStatistics StatBlockUpdated event that will notify listeners of newly generated statistics
            if (reporters.Count > 0)
            {
                // Each time StatBlockUpdated fires, every registered column is evaluated against
                // the new block and sent as one MetricDatum. The key removes every " (ms)" from
                // the header, and the unit depends on whether the header ends with " (ms)". So
                // "Mean Tile Serve Time (from cache) (ms)" gives key "Mean Tile Serve Time (from
                // cache)" with unit Milliseconds, while "Tiles Served" keeps its name with unit
                // Count.
                ServerStatistics.StatBlockUpdated += newStatBlock => Report(reporters, ServerStatistics.StatViews.ConvertAll(cv => new MetricDatum
                    {Key = cv.HeaderName.Replace(" (ms)", String.Empty), Value = cv.GetValue(newStatBlock), Unit = cv.HeaderName.EndsWith(" (ms)") ? "Milliseconds" : "Count"}));

                // publish periodic server status now and then
                var reportTimer = new Timer(ReportIntervalSeconds*1000) {AutoReset = true};

                // System.Timers.Timer raises Elapsed on a thread-pool thread, so this handler can
                // run at the same time as request threads that are updating statistics. The try
                // block logs any exception instead of letting it leave the handler.
                reportTimer.Elapsed += (sender, timedEvent) => 
                {
                    // Each entry in Stats.MetricsByName is sent with unit Milliseconds and with
                    // its rolling average over FromMinutes(DefaultGraphsMaxDays), that is three
                    // minutes. This path reads nothing from ServerStatistics.
                    try
                    {
                        // publish the average of each tracked metric
                        Report(reporters, ArrayUtils.ConvertAll<KeyValuePair<String, RollingAverage>, MetricDatum>(Stats.MetricsByName, pair => new MetricDatum
                            {
                                Key = pair.Key, Unit = "Milliseconds", Value = pair.Value.GetAverage(TimeSpan.FromMinutes(DefaultGraphsMaxDays))
                            }));
                    }
                    catch (Exception ex)
                    {
                        // A failed tick is logged and skipped. Because AutoReset is true, the
                        // timer keeps running and the next tick thirty seconds later tries again.
                        GeoStreamSettings.GeoStreamLog.LogException(ex);
                    }
                };
                // Started only inside this branch, so a server with no reporters has no timer. The
                // first periodic report goes out thirty seconds after initialization.
                reportTimer.Start();
            }
        }

        /// <summary>
        /// Used by both delivery paths. An empty metrics list sends nothing, so reporters never get
        /// an empty batch from here. Every reporter gets the same list instance inside its own try
        /// block, so an exception from one is logged and the reporters after it still get the
        /// batch.
        /// </summary>
        private static void Report(IEnumerable<IStatisticsReporter> reporters, IList<MetricDatum> metrics)
        {
            if (metrics.Count > 0)
                foreach (var reporter in reporters)
                {
                    try
                    {
                        // Reporters run one after another on the thread that called Report, so a
                        // slow reporter delays the ones after it.
                        reporter.ReportStatistics(metrics);
                    }
                    catch (Exception ex)
                    {
                        GeoStreamSettings.GeoStreamLog.LogException(ex);
                    }
                }
        }

        /// <summary>
        /// Registers all 40 record keys, each count next to its TimeMs partner. Every key that the
        /// update methods and columns use in this class appears here, because they refer to records
        /// only by these strings.
        /// </summary>
        private static void DefineStats()
        {
            ServerStatistics.RegisterStatisticRecord(TilesServed);
            ServerStatistics.RegisterStatisticRecord(TileServeTimeMs);
            ServerStatistics.RegisterStatisticRecord(TilesServedInstantly);
            ServerStatistics.RegisterStatisticRecord(TileServeInstantlyTimeMs);
            ServerStatistics.RegisterStatisticRecord(TilesServedFromWorkerPool);
            ServerStatistics.RegisterStatisticRecord(TileServeFromWorkerPoolTimeMs);
            ServerStatistics.RegisterStatisticRecord(CachedTilesRetrieved);
            ServerStatistics.RegisterStatisticRecord(CachedTilesRetrieveTimeMs);
            ServerStatistics.RegisterStatisticRecord(PreGeneratedTilesRetrieved);
            ServerStatistics.RegisterStatisticRecord(PreGeneratedTilesRetrievedTimeMs);
            ServerStatistics.RegisterStatisticRecord(TilesRetrievedSuperTilePreRendered);
            ServerStatistics.RegisterStatisticRecord(TilesRetrievedSuperTilePreRenderedTimeMs);
            ServerStatistics.RegisterStatisticRecord(TilesRetrievedSuperTileRendered);
            ServerStatistics.RegisterStatisticRecord(TilesRetrievedSuperTileRenderedTimeMs);
            ServerStatistics.RegisterStatisticRecord(TilesRejected);
            ServerStatistics.RegisterStatisticRecord(TilesFailed);
            ServerStatistics.RegisterStatisticRecord(TilesGenerated);
            ServerStatistics.RegisterStatisticRecord(TileGenerateTimeMs);
            ServerStatistics.RegisterStatisticRecord(SuperTilesRendered);
            ServerStatistics.RegisterStatisticRecord(SuperTileRenderTimeMs);
            ServerStatistics.RegisterStatisticRecord(LocalMapSuperTilesRendered);
            ServerStatistics.RegisterStatisticRecord(LocalMapSuperTileRenderTimeMs);
            ServerStatistics.RegisterStatisticRecord(WmsSuperTilesRendered);
            ServerStatistics.RegisterStatisticRecord(WmsSuperTileRenderTimeMs);
            ServerStatistics.RegisterStatisticRecord(SatelliteTilesServed);
            ServerStatistics.RegisterStatisticRecord(SatelliteTilesGenerated);
            ServerStatistics.RegisterStatisticRecord(WmsTilesServed);
            ServerStatistics.RegisterStatisticRecord(WmsTilesGenerated);
            ServerStatistics.RegisterStatisticRecord(CulledRequests);
            ServerStatistics.RegisterStatisticRecord(CachedSatelliteTiles);
            ServerStatistics.RegisterStatisticRecord(UpstreamSatelliteTiles);
            ServerStatistics.RegisterStatisticRecord(DataServed);
            ServerStatistics.RegisterStatisticRecord(GeocodesPerformed);
            ServerStatistics.RegisterStatisticRecord(ReverseGeocodesPerformed);
            ServerStatistics.RegisterStatisticRecord(DirectionsServed);
            ServerStatistics.RegisterStatisticRecord(OptimizesPerformed);
            ServerStatistics.RegisterStatisticRecord(RouteHighlightsPerformed);
            ServerStatistics.RegisterStatisticRecord(JsonRequestsServed);
            ServerStatistics.RegisterStatisticRecord(JsonRequestsFailed);
            ServerStatistics.RegisterStatisticRecord(FallbackTilesUsed);
        }

        /// <summary>
        /// Registers the columns of the statistics table, each with a header, a description and
        /// either one record key or a function of the stat block. Headers also serve as
        /// identifiers. AddDefaultGraph is passed the same header text, and the plugin path derives
        /// metric keys and units from the headers. Renaming a header, or its " (ms)" suffix,
        /// changes both the default graphs and what reporters receive.
        /// </summary>
        private static void DefineStatViews()
        {
            // Data served uses the separate data-view registration. It is the first of three
            // default graphs, next to Tiles Served and Sat Tiles Served.
            ServerStatistics.RegisterDataStatisticView("Data Served", "The amount of tile data served by this server", DataServed);
            ServerStatistics.AddDefaultGraph("Data Served");

            ServerStatistics.RegisterStatisticView("Tiles Served", "This column specifies the number of tiles (that is, individual PNG format images that comprise a segment of a map, or a complete map when rendered beside many other tiles on a canvas), served by the GeoStream server over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", TilesServed);
            ServerStatistics.AddDefaultGraph("Tiles Served");
            // Mean views pass a count record and its summed time record. The order is count first,
            // then time, to match MeanStatistic.
            ServerStatistics.RegisterStatisticView( "Mean Tile Serve Time (ms)", "This column indicates the mean time, in milliseconds, the GeoStream server took to serve tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, create a complete map) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). Lower values indicate faster average serving times.", MeanStatistic(TilesServed, TileServeTimeMs));
            // From here on, most counts that have a time partner are followed directly by their
            // mean column. That mean divides by the same count record.
            ServerStatistics.RegisterStatisticView("Tiles Served from Cache", "This column specifies the number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, create a complete map rendered on a canvas) that were served from the persistent cache instantaneously, without the need to be queued in the WorkerPool for asynchronous completion, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). The WorkerPool is used when server requests cannot be completed synchronously (for example, when requesting tiles that are not available in memory or in the cache) or if completing the request immediately would unnecessarily consume synchronous threads.", TilesServedInstantly);
            ServerStatistics.RegisterStatisticView("Mean Tile Serve Time (from cache) (ms)", "This column specifies the mean time, in milliseconds, required to instantaneously serve tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) of any type from the persistent cache, without the need for queuing in the WorkerPool for later asynchronous completion, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). The WorkerPool is used when server requests cannot be completed synchronously (for example, when requesting tiles that are not available in memory or in the cache) or if completing the request immediately would unnecessarily consume synchronous threads. Tile types include local (conventional map) tiles, satellite imagery tiles, WMS (Web Map Service or 'weather') tiles and traffic tiles, among others.", MeanStatistic(TilesServedInstantly, TileServeInstantlyTimeMs));
            ServerStatistics.RegisterStatisticView("Tiles Served from WorkerPool", "This column specifies the total number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) of any type served by the GeoStream server, after being queued in the WorkerPool for asynchronous completion, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). The WorkerPool is used when server requests cannot be completed synchronously (for example, when requesting tiles that are not available in memory or in the cache) or if completing the request immediately would unnecessarily consume synchronous threads. Tile types include local (conventional map) tiles, satellite imagery tiles, WMS (Web Map Service or 'weather') tiles and traffic tiles, among others.", TilesServedFromWorkerPool);
            ServerStatistics.RegisterStatisticView("Mean Tile Serve Time (from WorkerPool) (ms)", "This column specifies the mean time, in milliseconds, needed to serve tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) after being queued in the asynchronous WorkerPool over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). The WorkerPool is used when server requests cannot be completed synchronously (for example, when requesting tiles that are not available in memory or in the cache) or if completing the request immediately would unnecessarily consume synchronous threads. Tile types include local (conventional map) tiles, satellite imagery tiles, WMS (Web Map Service or 'weather') tiles and traffic tiles, among others.", MeanStatistic(TilesServedFromWorkerPool, TileServeFromWorkerPoolTimeMs));
            // Fed only by IncrementRejectedTiles. It has no time sum, so there is no mean column
            // after it.
            ServerStatistics.RegisterStatisticView("Tiles Rejected", "This column specifies the number of tile requests of any type that were rejected due to the asynchronous WorkerPool exceeding its maximum permitted queue size over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", TilesRejected);
            ServerStatistics.RegisterStatisticView("Tiles Failed", "This column indicates the number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) of any type that failed to be generated over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). These failures are typically the result of insufficient memory, but may also result from any other unexpected error or problem, such as traffic or WMS server connection failures, or the inability to locate a suitable GBFS map data source. Tile types include local (conventional map) tiles, satellite imagery tiles, WMS (Web Map Service or 'weather') tiles and traffic tiles, among others.", TilesFailed);
            ServerStatistics.RegisterStatisticView("Tiles Generated", "This column specifies the total number of local map tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas), as opposed to satellite imagery tiles, traffic tiles, or WMS (Web Map Service or 'weather') tiles, generated by the GeoStream server over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", TilesGenerated);
            // Reads only TilesGenerated and its time sum, which RecordTileGeneration alone updates
            // in this class.
            ServerStatistics.RegisterStatisticView("Mean Generation Time (ms)", "This column specifies the mean time taken, in milliseconds, to generate map tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) of any type (including local, satellite imagery, WMS and traffic tiles, among others) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(TilesGenerated, TileGenerateTimeMs));
            ServerStatistics.RegisterStatisticView("Tiles Retrieved from Cache", "This column specifies the number of previously-generated tiles (that is, individual PNG format images that compose a rendered map that had previously been generated, then cached, and therefore did not require fresh generation from SuperTiles) retrieved from the server cache over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", CachedTilesRetrieved);
            ServerStatistics.RegisterStatisticView("Mean Cached Tiles Retrieve Time (ms)", "This column specifies the mean time required, in milliseconds, to retrieve tiles (individual PNG format images, typically 300x300 pixels in size) from the GeoStream cache for the client over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(CachedTilesRetrieved, CachedTilesRetrieveTimeMs));
            ServerStatistics.RegisterStatisticView("Pre-Generated Tiles Retrieved", "This column specifies the number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) retrieved from memory over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). These tiles had already been generated on an existing SuperTile (a larger map image used to generate smaller individual tiles), but were not stored in the cache.", PreGeneratedTilesRetrieved);
            ServerStatistics.RegisterStatisticView("Mean Pre-generated Tiles Retrieve Time (ms)", "This column specifies the mean time required, in milliseconds, to retrieve map tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) stored in memory that had already been generated on an existing SuperTile (a larger image used to generate smaller individual map tiles) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(PreGeneratedTilesRetrieved, PreGeneratedTilesRetrievedTimeMs));
            // The "not pre-rendered" column reads TilesRetrievedSuperTileRendered, which
            // RecordRenderedTileRetrieve updates. The "pre-rendered" column two lines below reads
            // the PreRendered key, which RecordPreRenderedTileRetrieve updates.
            ServerStatistics.RegisterStatisticView("Tiles Retrieved (SuperTile not pre-rendered)", "This column specifies the total number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) retrieved by the GeoStream server that were generated from SuperTiles (larger map images used to generate smaller individual map tiles) that had not been rendered previously over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", TilesRetrievedSuperTileRendered);
            ServerStatistics.RegisterStatisticView("Mean Generated Tiles Retrieve Time (SuperTile not pre-rendered) (ms)", "This column specifies the mean time, in milliseconds, taken to retrieve tiles (individual PNG format images, typically 300x300 pixels in size) from SuperTiles (larger map images used to generate the smaller individual tiles) that had not yet been rendered over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(TilesRetrievedSuperTileRendered, TilesRetrievedSuperTileRenderedTimeMs));
            ServerStatistics.RegisterStatisticView("Tiles Retrieved (SuperTile pre-rendered)", "This column specifies the number of tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) that were retrieved from SuperTiles (larger map images used to generate the smaller individual tiles) that already existed (that is, from SuperTiles that had previously been rendered and therefore did not require fresh generation) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", TilesRetrievedSuperTilePreRendered);
            ServerStatistics.RegisterStatisticView("Mean Generated Tiles Retrieve Time (SuperTile pre-rendered) (ms)", "This column specifies the mean time, in milliseconds, taken to retrieve tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) from SuperTiles (larger map images used to generate the smaller individual tiles) that already existed (that is, from SuperTiles that had already been rendered and did not require creation) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(TilesRetrievedSuperTilePreRendered, TilesRetrievedSuperTilePreRenderedTimeMs));
            // This count and its mean include every local and WMS SuperTile render, because both
            // of those Record methods also call SuperTileGenerated. Two local renders of 100 ms
            // and one WMS render of 400 ms give a local mean of 100, a WMS mean of 400 and an
            // overall mean of 600/3 = 200.
            ServerStatistics.RegisterStatisticView("SuperTiles Rendered", "This column specifies the number of SuperTiles (larger map images used to generate the smaller individual tiles) that were rendered over the period covered by the row over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). SuperTiles are used to generate individual PNG format map tiles. These images are stored in the local cache and can be drawn on a canvas to represent a small segment of a geographical map.", SuperTilesRendered);
            ServerStatistics.RegisterStatisticView("Mean SuperTile Render Time (ms)", "This column specifies the mean time, in milliseconds, needed to render SuperTiles (larger map images used to generate the smaller individual tiles) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). SuperTiles are used to generate individual PNG format map tiles. These images are stored in the local cache and can be drawn on a canvas to represent a small segment of a geographical map.", MeanStatistic(SuperTilesRendered, SuperTileRenderTimeMs));
            ServerStatistics.RegisterStatisticView("Local SuperTiles Rendered", "This column specifies the total number of local (that is, conventional map as opposed to satellite, traffic or Web Map Service) SuperTiles (larger map images used to generate the smaller individual tiles) rendered over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", LocalMapSuperTilesRendered);
            ServerStatistics.RegisterStatisticView("Mean Local SuperTile Render Time (ms)", "This column specifies the mean time, in milliseconds, needed to render local map, as opposed to satellite, traffic or WMS (Web Map Service or 'weather') SuperTiles SuperTiles (larger map images used to generate the smaller individual tiles) over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(LocalMapSuperTilesRendered, LocalMapSuperTileRenderTimeMs));
            ServerStatistics.RegisterStatisticView("WMS SuperTiles Rendered", "This column specifies the total number of WMS (Web Map Service or 'weather') SuperTiles (larger map images used to generate the smaller individual tiles), as opposed to satellite imagery, traffic or local (conventional map) SuperTiles, rendered over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", WmsSuperTilesRendered);
            ServerStatistics.RegisterStatisticView("Mean WMS SuperTile Render Time (ms)", "This column specifies the mean time, in milliseconds, required to render WMS (Web Map Service or 'weather') SuperTiles (larger map images used to generate the smaller individual tiles), as opposed to satellite imagery, traffic or local (conventional map) SuperTiles, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", MeanStatistic(WmsSuperTilesRendered, WmsSuperTileRenderTimeMs));
            ServerStatistics.RegisterStatisticView("Sat Tiles Served", "This column specifies the total number of satellite imagery SuperTiles (larger map images used to generate the smaller individual tiles) served, as opposed to WMS (Web Map Service or 'weather'), traffic, local (conventional map) or other SuperTiles, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", SatelliteTilesServed);
            // The third default graph. Its argument is the same header text as the column
            // registered just above.
            ServerStatistics.AddDefaultGraph("Sat Tiles Served");
            ServerStatistics.RegisterStatisticView("Sat Tiles Generated", "This column specifies the total number of satellite imagery tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) generated by the GeoStream server, as opposed to local, WMS (Web Map Service or 'weather') traffic or other tiles, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", SatelliteTilesGenerated);
            ServerStatistics.RegisterStatisticView("WMS Tiles Served", "This column specifies the total number of WMS (Web Map Service or 'weather') tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) served, as opposed to satellite imagery, traffic or local (conventional map) tiles, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", WmsTilesServed);
            ServerStatistics.RegisterStatisticView("WMS Tiles Generated", "This column specifies the total number of WMS (Web Map Service or 'weather') and satellite imagery tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas), as opposed to local or traffic tiles, generated by the GeoStream server over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", WmsTilesGenerated);
            ServerStatistics.RegisterStatisticView("Culled Requests", "This column specifies the total number of GeoStream server requests that were aborted over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", CulledRequests);
            // Filled only by IncrementCachedSatelliteTiles. It is counted apart from
            // SatelliteTilesServed.
            ServerStatistics.RegisterStatisticView("Cached Sat Tiles", "This column specifies the total number of satellite imagery tiles (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) saved to local disk cache over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). This is not a cumulative value.", CachedSatelliteTiles);
            ServerStatistics.RegisterStatisticView("Upstream Sat Tiles", "This column specifies the total number of upstream satellite tile (that is, individual PNG format images, typically 300x300 pixels in size that, together, comprise a complete map rendered on a canvas) requests made over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page). These tiles are requested from an external source, not from the GeoStream server.", UpstreamSatelliteTiles);
            ServerStatistics.RegisterStatisticView("Geocodes", "This column specifies the total number of geocoding operations (searches for latitude and longitude coordinates using a physical street address, or partial street address) performed over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", GeocodesPerformed);
            ServerStatistics.RegisterStatisticView("Rev Geocodes", "This column specifies the total number of reverse geocoding operations (searches for physical street addresses that match supplied sets of latitude and longitude coordinates) performed over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", ReverseGeocodesPerformed);
            ServerStatistics.RegisterStatisticView("Directions", "This column specifies the total number of 'Directions' operations, such as 'GetDirection' or 'GetPoints', served to clients over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", DirectionsServed);
            ServerStatistics.RegisterStatisticView("Optimizes", "This column specifies the total number of route optimization operations, using an 'Optimize' RPC function, performed by the server over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", OptimizesPerformed);
            ServerStatistics.RegisterStatisticView("Route Highlights", "This column specifies the total number of route highlighting operations (that is, rendering a road-fitting trail above a map, representing the likely route taken between a series of stops using the 'GetRouteHighlight' RPC function) performed by the server over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", RouteHighlightsPerformed);
            ServerStatistics.RegisterStatisticView("JSON Requests Served", "This column specifies the total number of JSON data requests served to clients over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", JsonRequestsServed);
            ServerStatistics.RegisterStatisticView("JSON Requests Failed", "This column specifies the total number of JSON data requests that failed and were not served to clients over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", JsonRequestsFailed);
            // Last column. FallbackTilesUsed is written only by IncrementFallbackTiles.
            ServerStatistics.RegisterStatisticView("Fallback Tiles Served", "This column specifies the total number of fallback map tiles that were served when satellite imagery could not be loaded, over the period represented by the row (typically one hour, but adjustable using the 'Time interval (minutes)' field at the top of the page).", FallbackTilesUsed);
        }

        /// <summary>
        /// Builds a column function that divides the block's summed time record by its count
        /// record. It returns 0 for a block with no count instead of dividing by zero. A block with
        /// count 4 and time 200 gives 50; a block with count 0 gives 0. The function reads a fresh
        /// value from whatever block it is handed, so the same function serves every row.
        /// </summary>
        private static Function<double, StatBlock> MeanStatistic(String countStat, String valueStat) =>
            sb => sb.GetStatValue(countStat) == 0 ? 0 : sb.GetStatValue(valueStat)/sb.GetStatValue(countStat);

        // methods
        private static void TileServed(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                // Private aggregate shared by the two serve paths and called only from
                // RecordTileServeInstantly and RecordTileServeFromWorkerPool. Each of those calls
                // adds one here too.
                sb.Increment(TilesServed);
                // Passes TotalMilliseconds, a double that keeps the fraction, so a 0.4 ms serve
                // adds 0.4 to the sum rather than 0.
                sb.IncrementBy(TileServeTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Records one serve finished without queueing. It then calls TileServed, which makes a
        /// second UpdateCurrentStatBlock call from inside the first. A 12 ms serve therefore adds 1
        /// and 12 to the instant pair and also 1 and 12 to TilesServed and TileServeTimeMs.
        /// </summary>
        internal static void RecordTileServeInstantly(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(TilesServedInstantly);
                sb.IncrementBy(TileServeInstantlyTimeMs, elapsedTime.TotalMilliseconds);
                TileServed(elapsedTime);
            });

        /// <summary>
        /// Same pattern as the instant path, for serves that went through the WorkerPool. Both
        /// paths share TileServed, which is why the overall serve mean mixes them.
        /// </summary>
        internal static void RecordTileServeFromWorkerPool(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(TilesServedFromWorkerPool);
                sb.IncrementBy(TileServeFromWorkerPoolTimeMs, elapsedTime.TotalMilliseconds);
                TileServed(elapsedTime);
            });

        /// <summary>
        /// Updates one pair with no aggregate call. Cached retrievals do not touch TilesServed,
        /// which only the two serve methods update.
        /// </summary>
        internal static void RecordCachedTileRetrieve(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(CachedTilesRetrieved);
                sb.IncrementBy(CachedTilesRetrieveTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Feeds the pre-generated pair only. A caller that also wants the tile counted as served
        /// must call a serve method separately.
        /// </summary>
        internal static void RecordPreGeneratedTileRetrieve(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(PreGeneratedTilesRetrieved);
                sb.IncrementBy(PreGeneratedTilesRetrievedTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Feeds the pair behind the "SuperTile pre-rendered" column and its mean.
        /// </summary>
        internal static void RecordPreRenderedTileRetrieve(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(TilesRetrievedSuperTilePreRendered);
                sb.IncrementBy(TilesRetrievedSuperTilePreRenderedTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Feeds the pair behind the "SuperTile not pre-rendered" column, despite the word Rendered
        /// in its name.
        /// </summary>
        internal static void RecordRenderedTileRetrieve(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(TilesRetrievedSuperTileRendered);
                sb.IncrementBy(TilesRetrievedSuperTileRenderedTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Counts and times tile generation. Unlike the SuperTile render methods, it calls no
        /// aggregate helper, so nothing else changes.
        /// </summary>
        internal static void RecordTileGeneration(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(TilesGenerated);
                sb.IncrementBy(TileGenerateTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// Private aggregate for SuperTile renders, reached from the local and WMS render methods.
        /// It is the only code in this class that writes SuperTilesRendered and
        /// SuperTileRenderTimeMs.
        /// </summary>
        private static void SuperTileGenerated(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(SuperTilesRendered);
                sb.IncrementBy(SuperTileRenderTimeMs, elapsedTime.TotalMilliseconds);
            });

        /// <summary>
        /// A local render updates four records through two UpdateCurrentStatBlock calls, the second
        /// made from inside the first. A 250 ms render adds 1 and 250 to the local pair and to the
        /// overall SuperTile pair.
        /// </summary>
        internal static void RecordLocalSuperTileRender(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(LocalMapSuperTilesRendered);
                sb.IncrementBy(LocalMapSuperTileRenderTimeMs, elapsedTime.TotalMilliseconds);
                SuperTileGenerated(elapsedTime);
            });

        /// <summary>
        /// Same as the local render method, but for the WMS pair. Both feed SuperTileGenerated, so
        /// the overall SuperTile count is the sum of calls to the two.
        /// </summary>
        internal static void RecordWmsSuperTileRender(TimeSpan elapsedTime) => ServerStatistics.UpdateCurrentStatBlock(
            sb =>
            {
                sb.Increment(WmsSuperTilesRendered);
                sb.IncrementBy(WmsSuperTileRenderTimeMs, elapsedTime.TotalMilliseconds);
                SuperTileGenerated(elapsedTime);
            });

        /// <summary>
        /// The Increment methods from here on add one to a single record per call and carry no
        /// timing, so their columns show counts only.
        /// </summary>
        internal static void IncrementSatelliteTilesServed()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(SatelliteTilesServed));
        }

        internal static void IncrementSatelliteTilesGenerated()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(SatelliteTilesGenerated));
        }

        /// <summary>
        /// Counts WMS tiles served. It is separate from WmsTilesGenerated, and neither method
        /// updates the other's record.
        /// </summary>
        internal static void IncrementWmsTilesServed()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(WmsTilesServed));
        }

        internal static void IncrementWmsTilesGenerated()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(WmsTilesGenerated));
        }

        /// <summary>
        /// Counted apart from rejected and failed tiles; nothing in this class links a culled
        /// request to any tile record.
        /// </summary>
        internal static void IncrementCulledRequests()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(CulledRequests));
        }

        // for tile requests rejected because the WorkerPool queue is too big
        internal static void IncrementRejectedTiles()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(TilesRejected));
        }

        internal static void IncrementFailedTiles()
        {
            // Feeds the Tiles Failed column. It is not subtracted from any served or generated
            // count in this class.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(TilesFailed));
        }

        internal static void IncrementCachedSatelliteTiles()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(CachedSatelliteTiles));
        }

        /// <summary>
        /// Counts upstream satellite requests on their own. Nothing in this class keeps this count
        /// in step with the cached or served satellite counts.
        /// </summary>
        internal static void IncrementUpstreamSatelliteTiles()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(UpstreamSatelliteTiles));
        }

        /// <summary>
        /// Adds the given length instead of one, so the DataServed record is a running sum for the
        /// block. Passing 0 adds nothing.
        /// </summary>
        internal static void RecordDataServed(int dataLength)
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.IncrementBy(DataServed, dataLength));
        }

        internal static void IncrementGeocodes()
        {
            // Forward and reverse geocodes are kept in separate records, and this class keeps no
            // combined total.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(GeocodesPerformed));
        }

        internal static void IncrementReverseGeocodes()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(ReverseGeocodesPerformed));
        }

        internal static void IncrementDirections()
        {
            // Feeds the Directions column, one per call whatever operation the caller served.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(DirectionsServed));
        }

        internal static void IncrementOptimizes()
        {
            // Feeds the Optimizes column, one per call.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(OptimizesPerformed));
        }

        internal static void IncrementRouteHighlights()
        {
            // Feeds the Route Highlights column, one per call.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(RouteHighlightsPerformed));
        }

        internal static void IncrementJsonRequestsServed()
        {
            // Served and failed JSON requests are separate counters. This class neither includes
            // nor subtracts failures in the served count.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(JsonRequestsServed));
        }

        internal static void IncrementJsonRequestsFailed()
        {
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(JsonRequestsFailed));
        }

        internal static void IncrementFallbackTiles()
        {
            // Feeds the Fallback Tiles Served column, one per call. It does not touch the
            // satellite served count.
            ServerStatistics.UpdateCurrentStatBlock(sb => sb.Increment(FallbackTilesUsed));
        }
    }
}
