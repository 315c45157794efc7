/*
 * Reads the LogConfig switches and, for each log that is enabled, passes the matching shared
 * EventLogger from GeoStreamSettings to an abstract hook that a subclass implements. Subclass
 * hooks can call HookUpLogHandlers to attach one or more ILogger sinks to that EventLogger. These
 * hooks run from the base constructor, before the body of any derived constructor. Enabling the
 * live stats log also starts one background writer thread for the whole process.
 */
using System;
using System.Threading;

using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream.Server;

namespace Zennetia.SyraLor.GeoStream
{
	public abstract class AbstractEventLoggerHandlers
	{
		/// <summary>
		/// 0 until the first live-stats instance wins the Interlocked.CompareExchange and sets it
		/// to 1, so instances constructed later, even on other threads, start no second writer.
		/// </summary>
		private static int liveStatsThreadStarted;

		/// <summary>
		/// Use this to hook up your eventloggers to whatever
		/// function you make in your class.
		/// </summary>
		protected abstract void HookUpGeoStreamLogHandler(EventLogger geoStreamEventLogger);
		protected abstract void HookUpFailedGeoCodeLogHandler(EventLogger failedGeoCodeEventLogger);
		protected abstract void HookUpRequestLogHandler(EventLogger requestEventLogger);
		protected abstract void HookUpWMSLogHandler(EventLogger wmsEventLogger);
		protected abstract void HookUpLiveStatsLogHandler(EventLogger liveStatsEventLogger);


		public AbstractEventLoggerHandlers()
		{
			if (LogConfig.UseGeoStreamLog)
				HookUpGeoStreamLogHandler(GeoStreamSettings.GeoStreamLog);

			if (LogConfig.UseFailedGeoCodeLog)
				HookUpFailedGeoCodeLogHandler(GeoStreamSettings.FailedGeoCodeLogger);
			
			if (LogConfig.UseRequestLog)
				HookUpRequestLogHandler(GeoStreamSettings.RequestLogger);
			
			if (LogConfig.UseWMSLog)
				HookUpWMSLogHandler(GeoStreamSettings.WMSLogger);


			if (LogConfig.UseLiveStatsLog)
			{
				HookUpLiveStatsLogHandler(GeoStreamSettings.LiveStatsLogger);

				// Starts one background thread per process that never exits; it
				// writes live stats every 5 seconds.
				if (Interlocked.CompareExchange(ref liveStatsThreadStarted, 1, 0) == 0)
				new Thread(delegate()
				{
					while (true)
					{
						// The sleep comes before the write, so the first live stats snapshot is
						// written 5 seconds after the thread starts.
						Thread.Sleep(TimeSpan.FromMilliseconds(5000));
						GeoStreamSettings.LiveStatsLogger.Info(LiveStats.GetContent());
					}
				}) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// Each logger's WriteEntry is added to LogEvent, so a logger passed twice writes each
		/// event twice.
		/// </summary>
		public void HookUpLogHandlers(EventLogger eventLogger, params ILogger[] loggers)
		{
			foreach (ILogger logger in loggers)
			{
				eventLogger.LogEvent += logger.WriteEntry;
			}
		}
	}
}
