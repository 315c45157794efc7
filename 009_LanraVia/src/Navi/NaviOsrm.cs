using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
    /// <summary>
    /// Base of the onroad engines that ask a web routing service: the stations go out, the track
    /// (encoded polyline) and one direction per step come back. Guidance uses DirectionsOnroad.
    /// </summary>
    public abstract class NaviWebRouter : INavi
    {
        protected List<RouteWaypoint> _stations;
        List<RouteWaypoint> _resultDirectons;
        Segment _resultTrack;
        IDirections _directions;
        protected NaviStatus _status = new NaviStatus();
        /// <summary>
        /// Requests with more stations are refused before any request goes out.
        /// </summary>
        const int MAXSTATIONS = 25;

        protected NaviWebRouter(Route route, List<RouteWaypoint> rwps)
        {
            if (route != null && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                _resultDirectons = rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }

        public abstract OptionFlags Engine { get; }
        protected abstract string EngineName { get; }
        protected abstract string BuildUrl(List<RouteWaypoint> stations, Profile profile);
        /// <summary>Fills track and directions from the answer; returns the error text or null.</summary>
        protected abstract string Parse(string answer, Segment track, List<RouteWaypoint> directions);

        public Action<NaviStatus> StatusAction { get; set; }
        public NaviStatus Status => _status;
        public Segment ResultTrack => _resultTrack;
        public List<RouteWaypoint> ResultDirectons { get => _resultDirectons; set => _resultDirectons = value; }

        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            // Blocks the calling thread until the request finishes. An exception arrives wrapped
            // in an AggregateException.
            CalcRouteAsync(rwps, profile, null).Wait();
        }

        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Old results are cleared first, so a failed run leaves no stale track for guidance.
            _directions = null;
            _resultDirectons = null;
            _resultTrack = null;
            _status = new NaviStatus() { ResultOk = false };
            _stations = rwps.JustStations();
            // One station or none is a success without a route. The summary just counts the
            // stations.
            if (_stations.Count < 2)
            {
                _status.ResultSummary = _stations.Count == 0 ? AppResources.TextEmpty : DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
                _status.ResultOk = true;
            }
            else if (_stations.Count > MAXSTATIONS)
            {
                _status.ResultSummary = string.Format(AppResources.RtTooMuchStations, MAXSTATIONS);
            }
            else if (profile.QuickCalc)
            {
                // QuickCalc picks the stations out of rwps itself and reports its own progress.
                NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
            }
            else
            {
                progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), EngineName), eReportStatus.Busy, 0);
                var res = await HelperWeb.DownloadAsyncResult(BuildUrl(_stations, profile), HelperWeb.eWhat.text);
                if (!res.IsOk)
                    _status.ResultSummary = res.ErrorMessage;
                else
                {
                    var track = new Segment();
                    var directions = new List<RouteWaypoint>();
                    string error;
                    // Parse errors such as missing fields or bad JSON become the summary text
                    // instead of leaving the method.
                    try { error = Parse(res.ResultAsString, track, directions); }
                    catch (Exception ex) { error = ex.Message; }
                    if (error != null)
                        _status.ResultSummary = error;
                    else
                    {
                        // Results are taken only on success. Lists filled by a failed Parse are
                        // dropped.
                        _resultTrack = track;
                        _resultDirectons = directions;
                        // Each direction holds the totals up to its own point, so the final arrive
                        // step carries the full length and time. With no directions, both totals
                        // are 0.
                        var last = directions.LastOrDefault();
                        _status.ResultOk = true;
                        _status.LengthMeters = _status.TotalDistMeter = last?.TotalMeters ?? 0;
                        _status.DurationSeconds = _status.TotalSeconds = last?.TotalSeconds ?? 0;
                        _status.CountPoints = track.Count;
                        _status.ResultSummary = EngineName + ", " + Units.ToStringDist(_status.LengthMeters) + ", " + Units.ToStringDuration(_status.DurationSeconds);
                    }
                }
                // Progress is reported only on the web path; the early branches stay silent.
                progress?.Invoke(_status.ResultSummary, _status.ResultOk ? eReportStatus.Done : eReportStatus.Error, 0);
            }
            // Reached on every branch, including the early ones.
            StatusAction?.Invoke(_status);
            return _status;
        }

        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // Onroad guidance needs the track as well as the directions.
            if (_status.ResultOk && _resultTrack != null && _resultDirectons != null)
            {
                if (_directions == null)
                    _directions = new DirectionsOnroad(_resultTrack, _resultDirectons, _status);
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            locationaction.Invoke(ProcessNewLocation(newlocation));
        }

        public virtual List<Profile> GetSupportedProfiles()
        {
            return new List<Profile>()
            {
                new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest),
                new Profile(Engine | OptionFlags.VehicleWalking),
                new Profile(Engine | OptionFlags.VehicleBicycle),
            };
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>();
        }

        /// <summary>
        /// Uses the invariant culture so the decimal point is always '.'. Up to 6 decimals,
        /// trailing zeros dropped: 47.1234567 gives "47.123457" and 8.5 gives "8.5".
        /// </summary>
        protected static string F(double d) => d.ToString("0.######", CultureInfo.InvariantCulture);

        /// <summary>
        /// Unknown or null modifiers fall to Straight. A U-turn always maps to the left variant.
        /// </summary>
        protected static eManeuver ToManeuver(string modifier)
        {
            switch (modifier)
            {
                case "left": return eManeuver.Left;
                case "sharp left": return eManeuver.SharpLeft;
                case "slight left": return eManeuver.HalfLeft;
                case "right": return eManeuver.Right;
                case "sharp right": return eManeuver.SharpRight;
                case "slight right": return eManeuver.HalfRight;
                case "uturn": return eManeuver.UTurnLeft;
                default: return eManeuver.Straight;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>OSRM (Open Source Routing Machine) route service.</summary>
    public class NaviOsrm : NaviWebRouter
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string ServerUrl = "https://router.project-osrm.org";

        public NaviOsrm(Route route, List<RouteWaypoint> rwps) : base(route, rwps) { }

        public override OptionFlags Engine => OptionFlags.EngineOSRM;
        protected override string EngineName => "OSRM";

        protected override string BuildUrl(List<RouteWaypoint> stations, Profile profile)
        {
            // Only VehicleBicycle selects "bike"; every profile without the walking, hiking or
            // bicycle flags goes as "driving".
            string mode = profile.HasFlag(OptionFlags.VehicleWalking) || profile.HasFlag(OptionFlags.VehicleHiking) ? "foot"
                : profile.HasFlag(OptionFlags.VehicleBicycle) ? "bike" : "driving";
            // OSRM expects lon,lat pairs, with stations separated by ';'.
            var coords = string.Join(";", stations.Select(s => F(s.Lon) + "," + F(s.Lat)));
            // overview=full returns the whole geometry; polyline is the 1e-5 format GooglePoly
            // decodes; steps=true is needed for the directions.
            return $"{ServerUrl}/route/v1/{mode}/{coords}?overview=full&geometries=polyline&steps=true";
        }

        protected override string Parse(string answer, Segment track, List<RouteWaypoint> directions)
        {
            var o = JObject.Parse(answer);
            // Any code but "Ok" is an error. Its text is the message, or the code when there is no
            // message.
            if ((string)o["code"] != "Ok")
                return (string)o["message"] ?? (string)o["code"];
            // Only the first route is used.
            var route = o["routes"][0];
            foreach (var p in GooglePoly.DecodePolyline((string)route["geometry"]))
                track.Add(p);
            double meters = 0, seconds = 0;
            foreach (var leg in route["legs"])
                foreach (var step in leg["steps"])
                {
                    var m = step["maneuver"];
                    string type = (string)m["type"];
                    // Depart, arrive and roundabouts are named by type. All other steps are named
                    // by their modifier.
                    var maneuver = type == "depart" ? eManeuver.Start : type == "arrive" ? eManeuver.Destination
                        : type == "roundabout" || type == "rotary" ? eManeuver.RoundAbout : ToManeuver((string)m["modifier"]);
                    directions.Add(new RouteWaypoint
                    {
                        Name = (type + " " + (string)m["modifier"] + " " + (string)step["name"]).Trim(),
                        Lon = (double)m["location"][0],
                        Lat = (double)m["location"][1],
                        Maneuver = (int)maneuver,
                        TotalMeters = meters,
                        TotalSeconds = seconds,
                    });
                    // Added after the entry, so each direction holds the distance and time before
                    // its own step.
                    meters += (double)step["distance"];
                    seconds += (double)step["duration"];
                }
            return null;
        }
    }

    /// <summary>Bing Maps routes service.</summary>
    public class NaviBing : NaviWebRouter
    {
        /// <summary>The server; a setting may point it elsewhere.</summary>
        public static string ServerUrl = "https://dev.virtualearth.net/REST/v1/Routes";
        const string BingMapsKey = "YOUR_BING_MAPS_KEY";

        public NaviBing(Route route, List<RouteWaypoint> rwps) : base(route, rwps) { }

        public override OptionFlags Engine => OptionFlags.EngineOnroadBing;
        protected override string EngineName => "Bing";

        protected override string BuildUrl(List<RouteWaypoint> stations, Profile profile)
        {
            // Bing gets only Walking or Driving, so bicycle profiles are sent as Driving.
            string mode = profile.HasFlag(OptionFlags.VehicleWalking) || profile.HasFlag(OptionFlags.VehicleHiking) ? "Walking" : "Driving";
            // Numbered wp.0, wp.1, … with lat,lon order, the reverse of OSRM.
            var wps = string.Join("&", stations.Select((s, i) => $"wp.{i}={F(s.Lat)},{F(s.Lon)}"));
            string optimize = profile.HasFlag(OptionFlags.VehicleShortest) ? "distance" : "time";
            // distanceUnit=km makes travelDistance kilometres, hence the factor 1000 below.
            return $"{ServerUrl}/{mode}?{wps}&optimize={optimize}&routePathOutput=Points&distanceUnit=km&key={BingMapsKey}";
        }

        protected override string Parse(string answer, Segment track, List<RouteWaypoint> directions)
        {
            var o = JObject.Parse(answer);
            // Any missing level of the chain leads to the error text instead of an exception.
            var resource = o["resourceSets"]?[0]?["resources"]?[0];
            if (resource == null)
                return string.Join(", ", o["errorDetails"] ?? new JArray("no route"));
            foreach (var c in resource["routePath"]["line"]["coordinates"])
                track.Add(new Trackpoint { Lat = (double)c[0], Lon = (double)c[1] });
            double meters = 0, seconds = 0;
            foreach (var leg in resource["routeLegs"])
                foreach (var item in leg["itineraryItems"])
                {
                    var p = item["maneuverPoint"]["coordinates"];
                    string type = (string)item["maneuverType"] ?? "";
                    // Matched by substring, so types such as BearLeft or KeepLeft all become Left.
                    // Left is tested before Right.
                    var maneuver = type.StartsWith("Depart") ? eManeuver.Start : type.StartsWith("Arrive") ? eManeuver.Destination
                        : type.Contains("Left") ? eManeuver.Left : type.Contains("Right") ? eManeuver.Right : eManeuver.Straight;
                    directions.Add(new RouteWaypoint
                    {
                        Name = (string)item["instruction"]["text"],
                        Lat = (double)p[0],
                        Lon = (double)p[1],
                        Maneuver = (int)maneuver,
                        TotalMeters = meters,
                        TotalSeconds = seconds,
                    });
                    // Kilometres to metres, as requested in the URL.
                    meters += (double)item["travelDistance"] * 1000;
                    seconds += (double)item["travelDuration"];
                }
            return null;
        }
    }
}
