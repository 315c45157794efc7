/*
 * Takes a client report and, when its type is "tiles", walks the "data" object as groups of named
 * timing arrays. Each group and timing name becomes a sanitized stat name, and every value is
 * queued as a statsd timing before a single Send.
 */
using System;
using System.Text.RegularExpressions;
using Support;
using Zennetia.SyraLor.GeoStream.Server.Statsd;
using Zennetia.SyraLor.IO;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Receives statistics reported by clients and forwards tile timings to statsd.
	/// </summary>
	public class JSONClientStats : JSONHandler
	{
		private static readonly Regex NonWordCharacters = new Regex("\\W", RegexOptions.Compiled);
		private static readonly Regex RepeatedDashes = new Regex("-{2,}", RegexOptions.Compiled);

		[JsonRpcMethod("ReportClientStats", false)]
		public void ReportClientStats(JSONObject data)
		{
			// Any exception, such as a missing group or a non-integer timing, is discarded, so the
			// caller gets no error and Send is not reached for that report.
			try
			{
				if (data.Get<string>("type", string.Empty) == "tiles")
				{
					ReportTileStats(data);
				}
			}
			catch (Exception)
			{
			}
		}

		private static void ReportTileStats(JSONObject report)
		{
			JSONObject groups = report.Get<JSONObject>("data", new JSONObject());
			IStatsdClient client = StatsdPluginLoader.StatsdClient;
			foreach (string groupName in groups.Keys)
			{
				ReportStatsGroup(groups, client, groupName);
			}
			client.Send();
		}

		private static void ReportStatsGroup(JSONObject groups, IStatsdClient client, string groupName)
		{
			JSONObject group = groups.Get<JSONObject>(groupName, null);
			string prefix = SanitizeName(groupName) + ".";
			foreach (string timingName in group.Keys)
			{
				ReportTimings(client, group, prefix, timingName);
			}
		}

		private static string SanitizeName(string name)
		{
			// Each non-word character becomes a dash, runs of dashes collapse and dashes at the
			// ends are trimmed: "tile load/ms!" becomes "tile-load-ms-", then "tile-load-ms".
			string sanitized = NonWordCharacters.Replace(name, "-");
			sanitized = RepeatedDashes.Replace(sanitized, "-");
			sanitized = sanitized.Trim(new char[] { '-' });
			return sanitized;
		}

		private static void ReportTimings(IStatsdClient client, JSONObject group, string prefix, string timingName)
		{
			JSONArray timings = group.Get<JSONArray>(timingName, null);
			string statName = prefix + SanitizeName(timingName);
			// Each element is read as an int number of milliseconds and recorded under a name like
			// "group.timing".
			foreach (int milliseconds in timings)
			{
				client.AddTiming(statName, TimeSpan.FromMilliseconds(milliseconds));
			}
		}
	}
}
