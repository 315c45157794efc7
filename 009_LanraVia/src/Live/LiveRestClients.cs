using LanraVia.Db;
using LanraVia.Geo;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace LanraVia.Live
{
    /// <summary>
    /// Live location over a JSON web service. A waypoint's Source names its feed; positions come
    /// as objects with name, lat, lon, alt, speed, course and time (UTC, ISO 8601).
    /// </summary>
    public abstract class LiveRestClient : ILiveLocation
    {
        /// <summary>The service's base url, without trailing slash.</summary>
        protected abstract string BaseUrl { get; }

        protected virtual string FeedUrl(string key, DateTime fromdate)
        {
            // A null key gives an empty path segment. The key is escaped, so '/' or '?' in it stay
            // inside the segment.
            var url = BaseUrl + "/positions/" + Uri.EscapeDataString(key ?? "");
            // default(DateTime) means "no start": the whole feed is asked for.
            if (fromdate != default(DateTime))
                url += "?from=" + Uri.EscapeDataString(fromdate.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            return url;
        }

        async Task<JArray> ReadPositions(string key, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            var res = await HelperWeb.DownloadAsyncResult(FeedUrl(key, fromdate), HelperWeb.eWhat.text);
            if (!res.IsOk)
            {
                reportprogress?.Invoke(res.ErrorMessage, eReportStatus.Error, 0);
                return null;
            }
            // Malformed or non-array JSON throws here. Nothing in this class catches it.
            return JArray.Parse(res.ResultAsString);
        }

        static void ApplyPosition(IMarkPoint point, JToken p)
        {
            // Only lat and lon have no fallback. Missing alt, speed and course become 0, and a
            // missing time becomes now.
            point.Lat = (double)p["lat"];
            point.Lon = (double)p["lon"];
            point.Alt = (double?)p["alt"] ?? 0;
            point.Speed = (double?)p["speed"] ?? 0;
            point.Course = (double?)p["course"] ?? 0;
            point.Datetime = ((DateTime?)p["time"] ?? DateTime.UtcNow).ToUniversalTime();
        }

        public async Task<bool> UpdateWaypoint(WaypointEx wp, ReportProgressDelegate reportprogress)
        {
            var w = wp.Mark as Waypoint;
            var list = await ReadPositions(w.Source, default(DateTime), reportprogress);
            if (list == null || list.Count == 0)
                return false;
            // The last array entry is taken as the current position.
            var last = list[list.Count - 1];
            var time = ((DateTime?)last["time"])?.ToUniversalTime();
            // An unchanged time means no new report: nothing is written and false is returned.
            if (time == w.Datetime)
                return false;
            ApplyPosition(w, last);
            return true;
        }

        public async Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress)
        {
            var wps = new List<Waypoint>();
            var list = await ReadPositions(key, default(DateTime), reportprogress);
            if (list != null && list.Count > 0)
            {
                var last = list[list.Count - 1];
                // Without a name in the feed, the key becomes the waypoint name.
                var wp = new Waypoint { Name = (string)last["name"] ?? key, Source = key };
                ApplyPosition(wp, last);
                wps.Add(wp);
            }
            return wps;
        }

        public async Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            var list = await ReadPositions((sourcewpex.Mark as Waypoint).Source, fromdate, reportprogress);
            // Only a failed download stops here. An empty list still adds an empty segment.
            if (list == null)
                return;
            var seg = new Segment();
            foreach (var p in list)
            {
                var trp = new Trackpoint();
                ApplyPosition(trp, p);
                seg.Add(trp);
            }
            desttrack.Track.Add(seg);
            // Statistics are refreshed only after the new segment is in the track.
            desttrack.UpdaeStatistik();
        }

        public string GetLabel(Waypoint wp)
        {
            return wp.Name + " " + Units.ToStringAge(wp.Datetime);
        }
    }
}

namespace LanraVia.Live.Azure
{
    /// <summary>The app's own live-location service.</summary>
    public class AzureRestClient : LiveRestClient
    {
        /// <summary>The service; a setting may point it elsewhere.</summary>
        public static string ServerUrl = "https://live.mapvendor.example/api";
        protected override string BaseUrl => ServerUrl;
    }
}

namespace LanraVia.Live.Spot
{
    /// <summary>Globalstar SPOT shared pages: the feed id is the key.</summary>
    public class GlobalstarSpot : LiveRestClient
    {
        /// <summary>The service; a setting may point it elsewhere.</summary>
        public static string ServerUrl = "https://api.findmespot.com/spot-main-web/consumer/rest-api/2.0/public/feed";
        protected override string BaseUrl => ServerUrl;

        protected override string FeedUrl(string key, DateTime fromdate)
        {
            var url = BaseUrl + "/" + Uri.EscapeDataString(key ?? "") + "/message.json";
            if (fromdate != default(DateTime))
                url += "?startDate=" + Uri.EscapeDataString(fromdate.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'-0000'", CultureInfo.InvariantCulture));
            return url;
        }
    }
}

namespace LanraVia.Live.QVTG
{
    /// <summary>A tracking gateway; one instance per source ("QV_TrackingGateway:host/feed").</summary>
    public class TrackingGateway : LiveRestClient
    {
        /// <summary>
        /// One instance per full source string, kept for the process lifetime. The lock guards
        /// concurrent callers.
        /// </summary>
        static readonly Dictionary<string, TrackingGateway> _instances = new Dictionary<string, TrackingGateway>();
        readonly string _baseUrl;

        TrackingGateway(string baseurl)
        {
            _baseUrl = baseurl;
        }

        protected override string BaseUrl => _baseUrl;

        /// <summary>The gateway for a source; the part after the first ':' is its base url.</summary>
        public static TrackingGateway GetInstance(string source)
        {
            source = source ?? "";
            lock (_instances)
            {
                if (!_instances.TryGetValue(source, out var gw))
                {
                    int i = source.IndexOf(':');
                    var url = i >= 0 ? source.Substring(i + 1) : source;
                    if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        url = "https://" + url;
                    // Trimmed so BaseUrl + "/positions/…" gets no double slash.
                    gw = new TrackingGateway(url.TrimEnd('/'));
                    _instances.Add(source, gw);
                }
                return gw;
            }
        }
    }
}
