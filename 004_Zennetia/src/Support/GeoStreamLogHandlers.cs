/*
 * Routes each GeoStream event stream to a set of log sinks: the base class passes an event logger
 * to each HookUp override, and the override attaches it to a fixed mix of the logger fields below
 * through HookUpLogHandlers. Each sink is held in a DeferredValue built from a factory that makes
 * a file logger under GeoStreamSettings.LogsDirectory, or a NullLogger when a LogConfig switch is
 * off. The exception sink is shared by the GeoStream, failed-geocode, request and WMS streams, so
 * one file collects errors from all four.
 */
namespace Support
{
    using System.IO;

    using Zennetia.SyraLor.Diagnostics;
    using Zennetia.SyraLor.GeoStream;
    using Zennetia.SyraLor.Util;
    using Zennetia.SyraLor;

    internal class GeoStreamLogHandlers : AbstractEventLoggerHandlers
    {
        public GeoStreamLogHandlers()
        {
            // Points the native search path at the same directory the file loggers below write
            // into.
            NativeBindings.SetSearchPath(GeoStreamSettings.LogsDirectory);
        }

        protected override void HookUpGeoStreamLogHandler(EventLogger geoStreamEventLogger)
        {
            this.HookUpLogHandlers(geoStreamEventLogger, this.geoStreamLogger.Value, this.geoStreamExceptionLogger.Value);
        }

        protected override void HookUpFailedGeoCodeLogHandler(EventLogger failedGeoCodeEventLogger)
        {
            // Failed geocodes also reach the general GeoStream log and the exception log, not only
            // failedGeocodes.log.
            this.HookUpLogHandlers(
                failedGeoCodeEventLogger,
                this.geoStreamLogger.Value,
                this.geoStreamExceptionLogger.Value,
                this.failedGeocodeLogger.Value);
        }

        protected override void HookUpRequestLogHandler(EventLogger requestEventLogger)
        {
            // Each request event goes to the all-requests file unfiltered, and to
            // geostreamRequests.log only through the request-format filter.
            this.HookUpLogHandlers(
                requestEventLogger, this.geoStreamExceptionLogger.Value, this.allRequestsLogger.Value, this.requestLogger.Value);
        }

        protected override void HookUpWMSLogHandler(EventLogger wmsEventLogger)
        {
            this.HookUpLogHandlers(wmsEventLogger, this.geoStreamExceptionLogger.Value, this.wmsLogger.Value);
        }

        protected override void HookUpLiveStatsLogHandler(EventLogger liveStatsEventLogger)
        {
            // Live stats go only to their own file, with no exception logger attached.
            this.HookUpLogHandlers(liveStatsEventLogger, this.liveStatsLogger.Value);
        }

        #region Loggers

        private DeferredValue<ILogger> geoStreamLogger = new DeferredValue<ILogger>(
            () =>
            {
                // When GeoStreamLogging is off, the factory yields a NullLogger, so the hooks
                // still get a non-null sink.
                if (LogConfig.GeoStreamLogging)
                {
                    return CreateFileLogger("geoStream.log");
                }

                return new NullLogger();
            });

        private DeferredValue<ILogger> geoStreamExceptionLogger = new DeferredValue<ILogger>(
            () => 
            {
                if (LogConfig.ExceptionLogging)
                {
                    // Only LogType.Error entries pass the filter into geoStreamExceptions.log.
                    return new LogTypeFilterLogger(LogType.Error, CreateFileLogger("geoStreamExceptions.log"));
                }

                return new NullLogger();
            });

        /// <summary>
        /// This logger and the later file loggers have no LogConfig switch, so their factories
        /// always build a FileLogger.
        /// </summary>
        private DeferredValue<ILogger> failedGeocodeLogger = new DeferredValue<ILogger>(
            () => CreateFileLogger("failedGeocodes.log"));

        /// <summary>
        /// All requests of all types.
        /// </summary>
        private DeferredValue<ILogger> allRequestsLogger = new DeferredValue<ILogger>(
            () => CreateFileLogger("geoStreamAllRequests.log"));

        private DeferredValue<ILogger> requestLogger = new DeferredValue<ILogger>(
                () => new RequestStringFilterLogger(
                                        LogConfig.LogRequestFormat,
                                        CreateFileLogger("geostreamRequests.log")));

        private DeferredValue<ILogger> wmsLogger = new DeferredValue<ILogger>(
            () => CreateFileLogger("wms.log"));

        private DeferredValue<ILogger> liveStatsLogger = new DeferredValue<ILogger>(
            () => CreateFileLogger("liveStats.log"));
        #endregion

        #region Helpers

        /// <summary>
        /// Create a <see cref="FileLogger"/> that logs to the path specified. 
        /// </summary>
        /// <param name="filename">The name of the file to log to.  The file will
        /// be created in the <see cref="GeoStreamSettings.LogsDirectory"/>.</param>
        private static ILogger CreateFileLogger(string filename)
        {
            float fileSizeLimitMB = LogConfig.FileSizeLimitMB;
            float checkSizeFrequencySeconds = LogConfig.CheckSizeFrequencySeconds;
            bool deleteOldLogsOnFull = LogConfig.DeleteOldLogsOnFull;

            // Both values must be positive to get the size-checked FileLogger. With
            // FileSizeLimitMB 10 and CheckSizeFrequencySeconds 0, the second constructor is used
            // and the 10 MB limit is dropped, though deleteOldLogsOnFull is still passed.
            if (fileSizeLimitMB > 0 && checkSizeFrequencySeconds > 0)
            {
                return new FileLogger(Path.Combine(GeoStreamSettings.LogsDirectory, filename),
                    fileSizeLimitMB, checkSizeFrequencySeconds, deleteOldLogsOnFull);
            }

            return new FileLogger(Path.Combine(GeoStreamSettings.LogsDirectory, filename), deleteOldLogsOnFull);
        }
        #endregion
    }
}
