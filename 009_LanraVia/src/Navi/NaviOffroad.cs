using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
    /// <summary>
    /// Offroad routing: the route runs in straight lines (great circles) from station to station,
    /// with no network. Times come from a fixed speed per vehicle. Guidance uses DirectionsOffroad.
    /// </summary>
    public class NaviOffroad : INavi
    {
        private List<RouteWaypoint> _resultDirectons;
        private Segment _resultTrack;
        private IDirections _directions;
        private Profile _profile;
        private NaviStatus _status = new NaviStatus();

        public Action<NaviStatus> StatusAction { get; set; }
        public NaviStatus Status => _status;
        public OptionFlags Engine => OptionFlags.EngineOffroad;

        /// <summary>
        /// Without a stored navitrack, the status stays not-ok until a route is calculated.
        /// </summary>
        public NaviOffroad(Route route, List<RouteWaypoint> rwps)
        {
            // A stored route is taken as it is, as the online engines do.
            _profile = route?.Profile;
            if (route != null && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                _resultDirectons = rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }

        /// <summary>km/h used for the times: walking 4, hiking 3, bicycle 15, anything else 50.</summary>
        static double SpeedKmh(Profile profile)
        {
            // Order matters: hiking is checked before walking, so a profile with both flags gets 3
            // km/h.
            if (profile == null) return 50;
            if (profile.HasFlag(OptionFlags.VehicleHiking)) return 3;
            if (profile.HasFlag(OptionFlags.VehicleWalking)) return 4;
            // Mountain bike and race bike count as bicycle here.
            if (profile.HasFlag(OptionFlags.VehicleBicycle) || profile.HasFlag(OptionFlags.VehicleMoutainbike) || profile.HasFlag(OptionFlags.VehicleRacebike)) return 15;
            return 50;
        }

        /// <summary>
        /// Calculates the straight-line route through the stations of rwps: directions get one
        /// entry per station with the running totals, the track holds the great-circle points.
        /// </summary>
        public static void QuickCalc(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress, ref NaviStatus status, ref List<RouteWaypoint> directions, ref Segment track)
        {
            // Only stations count. Other waypoints in rwps add neither distance nor directions.
            var stations = rwps.JustStations();
            // The status, directions and track are replaced with new objects. Anyone holding the
            // old ones does not see this result.
            status = new NaviStatus() { ResultOk = false };
            directions = new List<RouteWaypoint>();
            track = new Segment();
            // No stations is a success with an empty route, not an error.
            if (stations.Count == 0)
            {
                status.ResultSummary = AppResources.TextEmpty;
                status.ResultOk = true;
                return;
            }

            // Dividing by MS2KMH gives m/s, so meters / speed_ms is seconds. For example, at 4
            // km/h, 1000 m take 900 s.
            double speed_ms = SpeedKmh(profile) / Units.MS2KMH;
            double meters = 0;
            for (int i = 0; i < stations.Count; i++)
            {
                var s = stations[i];
                // Distance accumulates along the great circles; the first station has 0.
                if (i > 0)
                    meters += Calculations.CalcDistanceMeter(stations[i - 1].Coordinate, s.Coordinate);
                track.AddOrthodrome(new Trackpoint { Coordinate = s.Coordinate.Clone(), TotalMeters = meters, TotalSeconds = meters / speed_ms });
                var d = new RouteWaypoint
                {
                    Coordinate = s.Coordinate.Clone(),
                    Name = s.Name,
                    TotalMeters = meters,
                    TotalSeconds = meters / speed_ms,
                    Maneuver = (int)(i == 0 ? eManeuver.Start : (i == stations.Count - 1 ? eManeuver.Destination : eManeuver.IntermidiateDest)),
                };
                // The last station has no next leg, so its course is left unset.
                if (i < stations.Count - 1)
                    d.Course = Calculations.CalcCourse(s.Coordinate, stations[i + 1].Coordinate);
                directions.Add(d);
            }

            status.ResultOk = true;
            status.LengthMeters = meters;
            status.TotalDistMeter = meters;
            status.DurationSeconds = meters / speed_ms;
            status.TotalSeconds = status.DurationSeconds;
            // Counts track points, which can be more than stations once the great circles are
            // filled in.
            status.CountPoints = track.Count;
            status.ResultSummary = AppResources.NaviLineofsight + ", " + Units.ToStringDist(meters) + ", " + Units.ToStringDuration(status.DurationSeconds);
            progress?.Invoke(status.ResultSummary, eReportStatus.Done, 0);
        }

        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            // Dropping the guidance object makes ProcessNewLocation build it anew from the new
            // result.
            _directions = null;
            _profile = profile;
            QuickCalc(rwps, profile, null, ref _status, ref _resultDirectons, ref _resultTrack);
            StatusAction?.Invoke(_status);
        }

        public Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            _directions = null;
            _profile = profile;
            QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
            // Completes synchronously. The result goes back through the task only; StatusAction is
            // not called here.
            return Task.FromResult(_status);
        }

        public List<RouteWaypoint> ResultDirectons
        {
            get { return _resultDirectons; }
            set { _resultDirectons = value; }
        }

        public Segment ResultTrack => _resultTrack;

        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // Guidance starts only after a successful calculation. It is built once per result, on
            // the first location.
            if (_status.ResultOk && _resultDirectons != null)
            {
                if (_directions == null)
                {
                    // The follow-track option is read when guidance starts, not when the route is
                    // calculated.
                    bool followtrack = _profile != null && _profile.HasOption(MoreOptionFlags.TempFollowTrack);
                    _directions = new DirectionsOffroad(_resultDirectons, followtrack, _status.TotalDistMeter, _status);
                }
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            locationaction.Invoke(ProcessNewLocation(newlocation));
        }

        public List<Profile> GetSupportedProfiles()
        {
            return new List<Profile>()
                                {
                                    new Profile(Engine | OptionFlags.VehicleShortest),
                                    new Profile(Engine | OptionFlags.VehicleWalking),
                                    new Profile(Engine | OptionFlags.VehicleBicycle),
                                };
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>() { MoreOptionFlags.TempFollowTrack };
        }

        public void Dispose()
        {
        }
    }
}
