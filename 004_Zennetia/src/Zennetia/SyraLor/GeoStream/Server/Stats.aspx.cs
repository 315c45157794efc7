/*
 * A web page that charts one statistic over time. Page_Load reads the date range, interval, server
 * and statistic type from the request and fetches bucketed stats. It then builds matching time and
 * value arrays and hands them to the subclass's MakeGraph.
 */
using System;
namespace Zennetia.SyraLor.GeoStream.Server
{
	public abstract class StatsGraph : System.Web.UI.Page
	{
		protected abstract void MakeGraph(DateTime[] xdata, double[] ydata, string title, string yAxisLabel, string labelFormat, bool showDates, StatView.Unit unit);
		
		protected void Page_Load(object sender, EventArgs e)
		{
			DateTime fromDate = DateTime.Today;
			DateTime todate = DateTime.Today;
			int interval = 12;
			if(Request["fromdate"] != null)
			{
				fromDate = DateTime.Parse(Request["fromdate"]);
			}
			if(Request["todate"] != null)
			{
				todate = DateTime.Parse(Request["todate"]);
			}
			if(Request["interval"] != null)
			{
				interval = int.Parse(Request["interval"]);
			}
			string server = Request["server"];
			if(String.IsNullOrEmpty(server))
			{
				server = null;
			}
			var stats = Zennetia.SyraLor.GeoStream.Server.Stats.Statistics.GetStats(fromDate, todate, interval, server);
			DateTime[] xvals = new DateTime[stats.Count];
			double[] yvals = new double[stats.Count];

			for(int i = 0; i < stats.Count; i++)
			{
				// The interval is counted in five-minute steps, so the default of 12 places points
				// one hour apart.
				xvals[i] = fromDate.AddMinutes(i * interval * 5);
			}
			var statType = Zennetia.SyraLor.GeoStream.Server.Stats.Statistics.GetView(Request["type"]);
			if(statType == null)
			{
				throw new Exception("Unrecognised statistic type");
			}
			for(int i = 0; i < stats.Count; i++)
			{
				yvals[i] = statType.GetValue(stats[i]);
			}
			
			MakeGraph(xvals, yvals, StatsGraphTitle(statType.HeaderName, fromDate, todate, interval),
			          statType.HeaderName, "{0:N0}", (todate - fromDate).Days > 1, statType.Units);
		}

		/// <summary>
		/// Starts from default(T), so the result is never below that value; for a double array that
		/// is empty or all negative it returns 0.
		/// </summary>
		protected T Max<T>(T[] xs) where T : IComparable
		{
			var t = default(T);
			for(int i = 0; i < xs.Length; i++)
			{
				if(xs[i].CompareTo(t) > 0)
				{
					t = xs[i];
				}
			}
			return t;
		}
		
		string StatsGraphTitle(string graphType, DateTime fromDate, DateTime toDate, int interval) {
			return graphType + " per " + PeriodName(interval) + " " + fromDate.ToShortDateString() + "-" + toDate.ToShortDateString();
		}
		
		string PeriodName(int interval) {
			// Converts five-minute steps to minutes: 288 gives "day", 12 gives "hour", 24 gives
			// "2h", 15 gives "1h15m" and 6 gives "30m".
			interval *= 5;
			
			if (interval == 24*60)
				return "day";
			
			if (interval == 60)
				return "hour";
			
			if ((interval % 60) == 0)
				return (interval / 60) + "h";
			
			if (interval > 60)
				return (interval / 60) + "h" + (interval % 60) + "m";
			
			return interval + "m";
		}
	}
}
