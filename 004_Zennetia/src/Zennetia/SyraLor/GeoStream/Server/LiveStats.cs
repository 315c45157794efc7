/*
 * Serves a diagnostic HTML page showing a live snapshot of the server. GetContent writes the
 * following inside a pre block: uptime, the count of threads waiting on a lock, per-pool task
 * listings and outstanding synchronous JSON requests. It then appends averaged pool statistics as
 * nested lists. Unless the request carries "fullstats", GetMeta emits a tag that makes the browser
 * refresh every second. Shared objects are locked while they are read: the JSON request list and
 * each task in turn.
 */
using System.Threading;
using System.Web.UI;
using System.Collections.Generic;
using System;
using System.Text;
using System.Diagnostics;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class LiveStats : Page
	{
		public string GetMeta()
		{
			if(Request["fullstats"] != null)
				return string.Empty;
			else
				return @"<meta http-equiv=""refresh"" content=""1"" >";
		}
		
		public static string GetContent()
		{
			var sb = new StringBuilder("<pre>");
			// Process StartTime is local time, so local DateTime.Now is used here even though the
			// header shows UTC.
			var upTime = DateTime.Now - Process.GetCurrentProcess().StartTime;
			sb.AppendFormat("Live Stats At: {0}\n", DateTime.UtcNow.ToString("s"));
			// For example, an uptime of 1.5 days plus 3 seconds prints "1 days 12:00:03".
			sb.AppendFormat("Server uptime: {0} days {1:00}:{2:00}:{3:00}\n", (int)upTime.TotalDays, upTime.Hours, upTime.Minutes, upTime.Seconds);
			sb.AppendFormat("Native threads waiting on a lock: {0}\n", Settings.GlobalNumOfWaitingThreads);
			sb.AppendLine();

			PrintTasksForeachWorkerPool(sb);

			// Locking the shared list keeps the count consistent with the entries listed and stops
			// enumeration from failing if another thread changes the list.
			lock (JSONHandler.OutstandingRequestList)
			{
				sb.AppendFormat("Synchronous JSON Requests: {0}\n", JSONHandler.OutstandingRequestList.Count);
				foreach (var req in JSONHandler.OutstandingRequestList)
				{
					sb.AppendFormat("    {0}\n", req.ToString());
				}
			}
			sb.AppendLine("</pre>");
			sb.AppendLine(GetWorkerPoolInfo());
			return sb.ToString();
		}

		public static void PrintTasksForeachWorkerPool(StringBuilder sb)
		{
			foreach(var pool in WorkerPool.AllPools)
			{
				sb.AppendFormat("{0}\n", pool.Name);

				// A limit of 0 is passed, so background tasks print as a bare count.
				PrintTaskTypeStats(
					sb, 
					pool.GetQueuedBackgroundTasks(),
					0,
					"Queued Background Tasks",
					t => t.QueuedTime
					);
				PrintTaskTypeStats(
					sb, 
					pool.GetQueuedTasks(),
					pool.MaxQueueSize,
					"Queued Tasks", 
					t => t.QueuedTime
					);
				PrintTaskTypeStats(
					sb, 
					pool.GetActiveTasks(),
					pool.MaxActiveTasks,
					"Active Tasks", 
					t => t.ServiceTime);

				sb.Append("\n");
			}
		}

		/// <summary>
		/// getRunningTime picks the start instant (queued or service time), and the time shown is
		/// now minus that instant. A maxPoolSize of 0 omits the limit, while 3 active tasks against
		/// a limit of 8 print "3/8".
		/// </summary>
		static void PrintTaskTypeStats(StringBuilder sb, IWorkerPoolTask[] tasks, int maxPoolSize, string taskTypeString, Function<DateTime, IWorkerPoolTask> getRunningTime)
		{
			if(maxPoolSize == 0)
				sb.AppendFormat("\t      {0} : {1}\n", taskTypeString, tasks.Length);
			else
				sb.AppendFormat("\t      {0} : {1}/{2}\n", taskTypeString, tasks.Length, maxPoolSize);

			foreach(var task in tasks)
			{
				// The task's monitor is held while its key, status and start time are read, so
				// they come from one consistent moment.
				Monitor.Enter(task);
				try
				{
					sb.AppendFormat("        Key: {0} Status: {1} RunningTime: {2}\n",
						task.RequestKey, task.Status.ToString(), 
						DateTime.Now - getRunningTime(task));
				}
				finally
				{
					Monitor.Exit(task);
				}
			}
		}

		void PrintTaskStats<TClass>(StringBuilder sb, ICollection<TClass> coll, string key)
		{
			sb.AppendLine(key + ": " + coll.Count);
			foreach (var item in coll)
			{
				sb.AppendLine(item.ToString());
			}
			sb.AppendLine();
		}

		static string GetWorkerPoolInfo()
		{
			var builder = new StringBuilder();
			// The heading reports the averaging window from WorkerPool.LongWindow in minutes.
			builder.AppendFormat(@"<hr><p>Worker pool statistics (averaged over {0} minutes):</p>", WorkerPool.LongWindow.TotalMinutes);
			builder.Append(@"<ul>");

			foreach (var pool in WorkerPool.AllPools)
			{
				builder.AppendFormat("<li>{0}<ul>", pool.Name);
				// The callback runs once per statistic key reported by the pool and appends one
				// list item with its average to two decimals.
				pool.ReportStatistics((key, stats) =>
				{
					builder.AppendLine("<li>");
					builder.AppendFormat("{0}: {1:0.00}", key, stats.GetAverage(null));
					builder.AppendLine("</li>");
				});
				builder.AppendLine("</ul></li>");
			}

			builder.AppendLine("</ul>");
			return builder.ToString();
		}
	}
}
