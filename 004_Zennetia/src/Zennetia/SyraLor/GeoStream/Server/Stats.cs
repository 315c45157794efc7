/*
 * An ASP.NET page that renders a server statistics dashboard, or returns one rolling-average
 * metric as plain text when asked with a "lookup" query parameter. The static constructor
 * registers worker-pool metrics under lowercase names and binds the shared Statistics object. For
 * a normal request, GetDefaultView parses the date range, interval and server choice, fetches stat
 * blocks, then appends the page sections in a fixed order. The result is wrapped in the Html
 * template. UpdateQueryString must run before WriteGraphSelector, because it fills the
 * per-instance SelectedViews list that the selector uses to decide which checkboxes start checked.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System;
using Support;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class Stats : Page
    {
        /// <summary>
        /// Keys are the lowercased pool name plus a metric suffix, such as
        /// "&lt;pool&gt;_queue_used_slots"; ProcessLookup lowercases its query to match.
        /// </summary>
        internal static readonly Dictionary<string, RollingAverage> MetricsByName =
            new Dictionary<string, RollingAverage>();

        public const string c_fromdate = "fromdate";
        public const string c_todate = "todate";
        public const string c_interval = "interval";

        /// <summary>
        /// Static and shared by every page instance and request.
        /// </summary>
        public static Statistics Statistics;

        private const int DefaultNumberOfColumns = 4;

        static Stats()
        {
            Statistics = GeoStreamStatistics.ServerStatistics;

            foreach (WorkerPool wp in WorkerPool.AllPools)
            {
                // Two pools whose names lowercase to the same text share keys, and the pool
                // enumerated later overwrites the earlier entries.
                var wpName = wp.Name.ToString().ToLower();

                MetricsByName[wpName + "_background_queue_max_time"] = wp.MaxBackgroundQueueTime;
                MetricsByName[wpName + "_active_max_time"] = wp.MaxActiveTaskTime;
                MetricsByName[wpName + "_queue_max_time"] = wp.MaxQueueTime;

                MetricsByName[wpName + "_background_queue_total_time"] = wp.TotalBackgroundQueueTime;
                MetricsByName[wpName + "_active_total_time"] = wp.TotalActiveTaskTime;
                MetricsByName[wpName + "_queue_total_time"] = wp.TotalQueueTime;
                MetricsByName[wpName + "_time_to_start"] = wp.TimeToStartNewTask;

                MetricsByName[wpName + "_active_utilization"] = wp.ActiveUtilization;
                MetricsByName[wpName + "_queue_utilization"] = wp.QueueUtilization;

                MetricsByName[wpName + "_active_average_time"] = wp.AverageActiveTaskTime;
                MetricsByName[wpName + "_queue_average_time"] = wp.AverageQueueTime;

                MetricsByName[wpName + "_active_free_slots"] = wp.ActiveAvailableSlots;
                MetricsByName[wpName + "_queue_free_slots"] = wp.QueueAvailableSlots;

                MetricsByName[wpName + "_active_used_slots"] = wp.ActiveTaskCount;
                MetricsByName[wpName + "_queue_used_slots"] = wp.QueuedTaskCount;
            }
        }

        /// <summary>
        /// Answers a "lookup" query with a single number as text, or with an error string rather
        /// than an exception. An optional "period" parameter is read as whole seconds, so
        /// period=300 asks the metric for its average over a 300-second window.
        /// </summary>
        private string ProcessLookup(string s)
        {
            RollingAverage average;
            if (MetricsByName.TryGetValue(s.ToLower(), out average))
            {
                var period = Request.QueryString["period"];
                if (period != null)
                {
                    int i;
                    // The rejected input is HTML-encoded before being echoed back into the
                    // response.
                    if (!int.TryParse(period, out i)) return string.Format("Error: Could not parse {0} as int", HttpUtility.HtmlEncode(period));
                    var result = average.GetAverage(TimeSpan.FromSeconds(i));
                    return result.ToString();
                }
                else
                {
                    var result = average.GetAverage(null);
                    return result.ToString();
                }
            }
            else
            {
                return "Error: Could not find value for query";
            }
        }

        public string GetContent()
        {
            // The static constructor joins Statistics to the server's (GeoStreamStatistics); a host
            // that sets it to null makes every request fail here.
            if (Statistics == null)
            {
                throw new Exception(
                    "Must set a Zennetia.SyraLor.GeoStream.Server.Statistics object before displaying stats view page");
            }

            // Statistics.CurrentRequest is set before the lookup branch and before any stats are
            // gathered, so both paths see it.
            Zennetia.SyraLor.GeoStream.Server.Statistics.CurrentRequest = System.Web.HttpContext.Current.Request;

            var lookup = Request.QueryString["lookup"];
            if (lookup != null)
            {
                return ProcessLookup(lookup);
            }

            // Html's {0} receives the title and {1} the generated body.
            return string.Format(Html, Statistics.Title, GetDefaultView());
        }

        public string GetDefaultView()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<h1>" + Statistics.Title + "</h1>");

            // default query parameters
            string fromDateStr = DateTime.UtcNow.Date.ToShortDateString(),
                   toDateStr = DateTime.UtcNow.Date.ToShortDateString();
            // The interval is measured in minutes. Both dates default to today's UTC date,
            // formatted in the current culture, so the same culture parses them back below.
            int intervalMins = 60;

            if (Request[c_fromdate] != null) fromDateStr = Request[c_fromdate];
            if (Request[c_todate] != null) toDateStr = Request[c_todate];

            if (Request[c_interval] != null)
            {
                // Example: interval=7 is clamped to 7 and floored to 5. interval=3 becomes 5, and
                // interval=2000 becomes 1440.
                var intervalMinsRaw = int.Parse(Request[c_interval]);
                // Bound, and linearize to 5 minute intervals
                var cbiMins = Math.Min(24*60, Math.Max(5, intervalMinsRaw));
                intervalMins = cbiMins/5*5;
            }

            var formatProvider = System.Globalization.CultureInfo.CurrentCulture;
            DateTimeStyles dateStyles = DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite |
                                        DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal;
            // AssumeUniversal makes text without a zone count as UTC, and ToUniversalTime then
            // yields UTC values.
            var fromDate = DateTime.Parse(fromDateStr, formatProvider, dateStyles).ToUniversalTime();
            var toDate = DateTime.Parse(toDateStr, formatProvider, dateStyles).ToUniversalTime();

            // A reversed range collapses to the single from-day instead of being passed on.
            if (toDate < fromDate) toDate = fromDate;

            // One frame is five minutes, so a 60-minute interval gives 12 frames; GetStats and the
            // graph URLs receive frames, not minutes.
            var intervalFrames = intervalMins/5;

            var serverChoice = GetServerChoice(Request["server"]);
            var statBlocks = Statistics.GetStats(fromDate, toDate, intervalFrames, serverChoice);

            // Output
            UpdateQueryString();
            WriteJs(sb);
            WriteQueryBox(sb, fromDateStr, toDateStr, intervalMins);
            WriteGraphSelector(sb);
            WriteServerSelector(sb, fromDate, toDate);
            WriteGoButton(sb);
            WriteStatsOptions(sb);
            WriteLastUpdated(sb);
            WriteGraphs(sb, fromDate, toDate, intervalFrames);
            WriteIcons(sb, fromDate, toDate, statBlocks);

            return sb.ToString();
        }

        /// <summary>
        /// Filled per request by UpdateQueryString and read by WriteGraphSelector.
        /// </summary>
        private readonly List<StatView> SelectedViews = new List<StatView>();

        /// <summary>
        /// With no query string, the configured default graphs are selected. Otherwise, each query
        /// key equal to a view's HeaderName selects that view, which matches the checkbox names
        /// that WriteGraphSelector emits.
        /// </summary>
        private void UpdateQueryString()
        {
            if (Request.QueryString.Count == 0)
            {
                foreach (StatView view in Statistics.DefaultGraphs)
                {
                    SelectedViews.Add(view);
                }
            }
            else
            {
                foreach (var key in Request.QueryString.Keys)
                {
                    var selection = Statistics.StatViews.Find((c) => c.HeaderName == (string) key);
                    if (selection != null)
                    {
                        SelectedViews.Add(selection);
                    }
                }
            }
        }

        // Helper to create a sorted copy of the supplied views
        private static List<StatView> CreateSortedCopy(List<StatView> views)
        {
            var dupViews = new List<StatView>(views);
            // The copy is sorted by ordinal comparison, so ordering is culture-independent and
            // upper-case letters sort before lower-case ones.
            dupViews.Sort((lhs, rhs) => String.Compare(lhs.HeaderName, rhs.HeaderName, StringComparison.Ordinal));
            return dupViews;
        }

        /// <summary>
        /// An empty choice means "Aggregated" when the data source is distributed and null when it
        /// is not. "this" also maps to null. Any other value is passed through as a server key.
        /// </summary>
        private string GetServerChoice(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                return Statistics.DataSource.Distributed ? "Aggregated" : null;
            }

            if (server.Equals("this")) return null;

            return server;
        }

        #region Write methods

        private void WriteJs(StringBuilder sb)
        {
            // The function's parameter names are the query constants, so the preset buttons from
            // WritePreset can fill and submit queryform's fields of the same names.
            sb.AppendFormat(@"
                <script language=""JavaScript"">
                function submitform({0}, {1}, {2})
                {{
                    document.queryform.{0}.value = {0};
                    document.queryform.{1}.value = {1};
                    document.queryform.{2}.value = {2};
                    document.queryform.submit();
                }}
                </script> 
                </div>",
                            c_fromdate, c_todate, c_interval);
        }

        private void WriteQueryBox(StringBuilder sb, string fromDate, string toDate, int interval)
        {
            // The form is left open here; the graph selector, server selector and WriteGoButton
            // add to it and close it.
            sb.AppendFormat(@"
				<div class=""querybox"">
				<h3>Custom Query:</h3>
				<form name=""queryform"" action=""stats.aspx"" method=""get"">
				From: <input type=""text"" name=""fromdate"" value=""{0}"" />
				To:  <input type=""text"" name=""todate"" value=""{1}"" />
				Time interval (minutes): <input type=""text"" name=""interval"" value=""{2}"" /><br/><br/>
				<h3>Graph:</h3>", HttpUtility.HtmlAttributeEncode(fromDate), HttpUtility.HtmlAttributeEncode(toDate), interval);
        }

        private void WriteGraphSelector(StringBuilder sb)
        {
            int numberColumns = 0;
            int currentCheckboxId = 0;

            sb.Append(@"<table class=""graphGrid""><tr>");
            // Each checkbox is named after its view's HeaderName, so a checked box submits that
            // name as a query key.
            foreach (StatView view in CreateSortedCopy(Statistics.StatViews))
            {
                string checkboxId = "checkbox" + currentCheckboxId;
                currentCheckboxId++;
                var headerName = view.HeaderName;
                var selected = SelectedViews.Exists(c => c.HeaderName == headerName) ? "checked" : string.Empty;

                sb.AppendFormat(
                    @"<td><input type=""checkbox"" name=""{0}"" id=""{2}"" value=""1"" {1}/><label for=""{2}"">{0}</label></td>",
                    headerName, selected, checkboxId);

                // After every fourth cell, the row is closed and a new one opened.
                if (++numberColumns >= DefaultNumberOfColumns)
                {
                    numberColumns = 0;
                    sb.Append(@"</tr><tr>");
                }
            }
            sb.Append(@"</tr></table>");
        }

        private void WriteServerSelector(StringBuilder sb, DateTime fromDate, DateTime toDate)
        {
            var servers = Statistics.GetServers(fromDate, toDate);
            // With no servers in the range, the whole selector is omitted and the form submits no
            // "server" value.
            if (servers.Count > 0)
            {
                var cur = Request["server"] ?? string.Empty;

                sb.AppendFormat(@"<br /><br />Server:
				<select name=""server"">
					<option value=""Aggregated""{0}>Aggregated (all servers in region)</option>
					<option value=""this""{1}>This server</option>
					<option value="""" disabled=""disabled"">----</option>",
                    (cur.Equals("Aggregated") || cur.Length == 0) ? " selected=\"selected\"" : string.Empty,
                    cur.Equals("this") ? " selected=\"selected\"" : string.Empty);

                // Keys become option values and dictionary values become the visible labels; the
                // key equal to the current choice is preselected.
                foreach (string key in servers.Keys)
                {
                    var selected = key.Equals(cur);
                    sb.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", key,
                                    selected ? " selected=\"selected\"" : string.Empty, servers[key]);
                }

                sb.Append("</select>");
            }
        }

        private void WriteGoButton(StringBuilder sb)
        {
            sb.AppendFormat(@"<br /><input type=""submit"" value=""Go"" /></form>");
        }

        private void WriteGraphs(StringBuilder sb, DateTime fromDate, DateTime toDate, int intervalFrames)
        {
            // This mirrors UpdateQueryString's rule, with defaults when there is no query and
            // matching keys otherwise, so the images shown agree with the checked boxes.
            if (Request.QueryString.Count == 0)
            {
                foreach (StatView view in Statistics.DefaultGraphs)
                {
                    sb.AppendFormat(
                        "<img src=\"statsgraph.aspx?{0}={1}&{2}={3}&{4}={5}&type={6}&server={7}\" />",
                        c_fromdate, fromDate.ToShortDateString(), c_todate, toDate.ToShortDateString(), c_interval,
                        intervalFrames, view.HeaderName, HttpUtility.UrlEncode(GetServerChoice(Request["server"])));
                }
            }
            else
            {
                foreach (var key in Request.QueryString.Keys)
                {
                    var str = (string) key;
                    if (Statistics.StatViews.Exists(c => c.HeaderName == str))
                    {
                        sb.AppendFormat(
                            "<img src=\"statsgraph.aspx?{0}={1}&{2}={3}&{4}={5}&type={6}&server={7}\" />",
                            c_fromdate, fromDate.ToShortDateString(), c_todate, toDate.ToShortDateString(), c_interval,
                            intervalFrames, HttpUtility.UrlEncode(str), HttpUtility.UrlEncode(GetServerChoice(Request["server"])));
                    }
                }
            }
        }

        private void WriteIcons(StringBuilder sb, DateTime fromDate, DateTime toDate, List<StatBlock> stats)
        {
            var t = new StatsTable(Statistics, stats);
            sb.Append(t.Render());
        }

        private void WriteStatsOptions(StringBuilder sb)
        {
            var when = DateTime.UtcNow.Date;

            sb.Append("<form><h3>Presets:</h3>");
            WritePreset(sb, "Today", when, when, 60);
            // DayOfWeek counts from Sunday as 0, so weeks start on Sunday. If today is Wednesday,
            // "This week" spans today-3 to today, and "Last week" spans today-10 to today-4, the
            // previous Sunday to Saturday.
            WritePreset(sb, "This week", when.AddDays(-(int) when.DayOfWeek), when, 120);
            WritePreset(sb, "Last week", when.AddDays(-(int) when.DayOfWeek - 7),
                                 when.AddDays(-(int) when.DayOfWeek - 1), 120);
            WritePreset(sb, "Past 7 days", when.AddDays(-7), when, 120);
            WritePreset(sb, "Past 14 days", when.AddDays(-14), when, 120);
            WritePreset(sb, "This month", when.AddDays(-when.Day + 1), when, 60*24);
            // On March 15, the start is Mar 1 moved back one month, which is Feb 1, and the end is
            // today minus 15 days, the last day of February.
            WritePreset(sb, "Last month", when.AddDays(-when.Day + 1).AddMonths(-1),
                                 when.AddDays(-when.Day), 60*24);
            WritePreset(sb, "This year", when.AddDays(-when.DayOfYear + 1), when, 60*24);
            sb.Append("</form>");
        }

        private void WritePreset(StringBuilder sb, string name, DateTime from, DateTime to, int interval)
        {
            // Dates use the current culture's short format, matching how GetDefaultView parses the
            // submitted values.
            sb.AppendFormat(
                "<input type=\"button\" value=\"{0}\" onclick=\"submitform('{1}','{2}','{3}')\" />", name,
                from.ToShortDateString(), to.ToShortDateString(), interval);
        }

        private void WriteLastUpdated(StringBuilder sb)
        {
            // The time is written in the current culture's general format.
            sb.AppendLine("<p>Generated at " + DateTime.UtcNow.ToString("G") +
                          " (UTC). There may be a delay of up to 10 minutes before new statistics appear.</p>");
        }

        #endregion

        /// <summary>
        /// The two script tags come after the generated content in the body.
        /// </summary>
        const string Html =
            @"<html>
	<head>
		<link rel=""stylesheet"" type=""text/css"" href=""statstyle.css""> 
		<title>{0}</title>
	</head>
	<body runat=""server"">
		{1}
		<script type=""text/javascript"" src=""resources/scripts/thirdparty/jquery/jquery-min.js""></script>
		<script src=""resources/scripts/StatsTable.js""></script>
	</body>
</html>";
    }
}
