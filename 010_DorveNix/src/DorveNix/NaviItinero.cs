using Itinero;
using Itinero.Navigation.Language;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DorveNix
{
    /// <summary>
    /// Offline onroad navigation over a .qmr routing file (an Itinero RouterDb). The stations of a
    /// route are snapped to the road graph and joined by the shortest path of the chosen profile;
    /// a direction point is added wherever the street name changes.
    /// </summary>
    public class NaviItinero : INavi
    {
        private readonly string _qmrFile;
        private RouterDb _routerDb;
        private Router _router;
        private Itinero.Routes.Route _itineroRoute;
        private List<RouteWaypoint> _stations;
        private List<RouteWaypoint> _resultDirectons;
        private Segment _resultTrack;
        private IDirections _directions;
        private NaviStatus _status = new NaviStatus();
        // search radius in meters: near first, then wider
        private static readonly float[] RADIUS = new float[] { 60f, 5000f };

        public Action<NaviStatus> StatusAction { get; set; }
        public NaviStatus Status => _status;
        public OptionFlags Engine => OptionFlags.EngineOnroadQMR;

        public NaviItinero(string qmrfile)
        {
            _qmrFile = qmrfile;
            // The whole routing file is deserialized into memory and the stream is closed. A bad
            // file throws from the constructor.
            using (FileStream fs = File.OpenRead(qmrfile))
            {
                _routerDb = RouterDb.Deserialize(fs);
            }
            _router = new Router(_routerDb);
        }

        /// <summary>
        /// A stored route is shown as it is, without calculating; the routing file is loaded for
        /// later recalculation.
        /// </summary>
        public NaviItinero(string qmrfile, Route route, List<RouteWaypoint> rwps) : this(qmrfile)
        {
            // A stored route gets ResultOk without an Itinero route, so the track and directions
            // come from the stored data, not from the lazy getters.
            if (route != null && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                ResultDirectons = rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }

        /// <summary>
        /// The LanraVia profile of each vehicle profile in the file, its contracted ones marked.
        /// </summary>
        public List<Profile> GetSupportedProfiles()
        {
            var res = new List<Profile>();
            // Several file profiles can map to the same flags (car and car_overland). Only the
            // first is kept, and its contraction state is the one reported.
            foreach (Itinero.Profiles.Profile p in _routerDb.GetSupportedProfiles())
            {
                OptionFlags flags = GetFlags(p.FullName);
                // Profiles this app cannot express are skipped.
                if (flags == 0)
                    continue;
                var profile = new Profile(Engine | flags, _qmrFile) { QmrContracted = _routerDb.HasContractedFor(p) };
                if (!res.Any(r => r.Flags == profile.Flags))
                    res.Add(profile);
            }
            return res;
        }

        private static OptionFlags GetFlags(string itineroprofile)
        {
            switch (itineroprofile)
            {
                case "car":
                case "car_overland":
                    return OptionFlags.VehicleCar | OptionFlags.VehicleFastest;
                case "car.shortest":
                case "car_overland.shortest":
                    return OptionFlags.VehicleCar | OptionFlags.VehicleShortest;
                case "pedestrian":
                    return OptionFlags.VehicleWalking;
                case "bicycle":
                    return OptionFlags.VehicleBicycle;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The vehicle profile of the file for a LanraVia profile; a contracted one is preferred.
        /// </summary>
        private Itinero.Profiles.Profile GetItineroProfile(Profile profile)
        {
            // A contracted profile is taken first, any matching one otherwise. No match throws,
            // and the caller reports that as the result.
            var candidates = _routerDb.GetSupportedProfiles().Where(p => GetFlags(p.FullName) != 0 && profile.HasFlag(GetFlags(p.FullName))).ToList();
            var found = candidates.FirstOrDefault(p => _routerDb.HasContractedFor(p)) ?? candidates.FirstOrDefault();
            if (found == null)
                throw new Exception(string.Format("Profile {0} not found in current local routing file", profile));
            return found;
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>();
        }

        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            // Runs in the background; the result comes through StatusAction.
            Task.Run(async () =>
            {
                await CalcRouteAsync(rwps, profile, null);
                StatusAction?.Invoke(_status);
            });
        }

        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Cached results are cleared so that the lazy getters and directions are rebuilt from
            // the new route.
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _itineroRoute = null;
            _status = new NaviStatus() { ResultOk = false };
            // A null list counts as success with nothing to route.
            if (rwps == null)
            {
                _status.ResultOk = true;
                return _status;
            }
            _stations = RouteEx.JustStations(rwps);
            if (_stations.Count == 0)
            {
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
                return _status;
            }
            // A single station needs no routing; the track and directions then consist of that
            // station alone.
            if (_stations.Count == 1)
            {
                _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
                _status.CountPoints = 1;
                _status.ResultOk = true;
                return _status;
            }
            _status.IsBusy = true;
            progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Itinero"), eReportStatus.Busy, 0);
            try
            {
                await Task.Run(() =>
                {
                    Itinero.Profiles.Profile itineroProfile = GetItineroProfile(profile);
                    RouterPoint[] points = new RouterPoint[_stations.Count];
                    for (int i = 0; i < _stations.Count; i++)
                    {
                        Result<RouterPoint> resolved = null;
                        foreach (float radius in RADIUS)
                        {
                            // The router takes float coordinates, so about 7 significant digits
                            // remain.
                            resolved = _router.TryResolve(itineroProfile, (float)_stations[i].Lat, (float)_stations[i].Lon, radius);
                            if (!resolved.IsError)
                                break;
                        }
                        // resolved is never null here because RADIUS is not empty.
                        if (resolved.IsError)
                            throw new Exception("Can't resolve point " + i.ToString() + ": " + resolved.ErrorMessage);
                        points[i] = resolved.Value;
                    }
                    _itineroRoute = _router.Calculate(itineroProfile, points);
                });
                _status.ResultOk = true;
                _status.CountPoints = _stations.Count;
                _status.LengthMeters = _itineroRoute.TotalDistance;
                _status.DurationSeconds = _itineroRoute.TotalTime;
                // ResultDirectons.Count builds the direction list here, once, right after
                // calculating.
                _status.ResultSummary = string.Format(AppResources.TextRouteSummary,
                    Units.ToStringDist(_itineroRoute.TotalDistance),
                    Units.ToStringDuration(new TimeSpan(0, 0, (int)_itineroRoute.TotalTime)),
                    ResultDirectons.Count);
            }
            catch (Exception ex)
            {
                // ResultOk stays false; the message doubles as the summary.
                _status.Error = ex;
                _status.ResultSummary = ex.Message;
            }
            finally
            {
                // Busy is cleared on success and on failure.
                _status.IsBusy = false;
            }
            return _status;
        }

        /// <summary>
        /// The calculated path as track points with running meters and seconds.
        /// </summary>
        public Segment ResultTrack
        {
            get
            {
                if (_resultTrack == null)
                {
                    _resultTrack = new Segment();
                    if (_itineroRoute != null)
                    {
                        // The first shape point, then one point per meta entry with running
                        // totals. Shape points between meta entries are not copied.
                        _resultTrack.Add(new Trackpoint { Lat = _itineroRoute.Shape[0].Latitude, Lon = _itineroRoute.Shape[0].Longitude });
                        foreach (var m in _itineroRoute.ShapeMeta)
                        {
                            var c = _itineroRoute.Shape[m.Shape];
                            _resultTrack.Add(new Trackpoint { Lat = c.Latitude, Lon = c.Longitude, TotalMeters = m.Distance, TotalSeconds = m.Time });
                        }
                    }
                    else if (_stations?.Count == 1)
                    {
                        _resultTrack.Add(_stations[0]);
                    }
                }
                return _resultTrack;
            }
        }

        /// <summary>
        /// Start, every street-name change (with its turn), the intermediate stations and the
        /// destination; texts in German when the app runs in German.
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get
            {
                if (_resultDirectons == null)
                {
                    _resultDirectons = new List<RouteWaypoint>();
                    if (_itineroRoute != null)
                    {
                        ILanguageReference language = HelperX.IsGerman ? (ILanguageReference)new GermanLanguageReference() : new DefaultLanguageReference();
                        var shape = _itineroRoute.Shape;
                        var meta = _itineroRoute.ShapeMeta;
                        int station = 0;
                        string lastName = null;
                        // The station objects themselves get their totals and maneuvers written.
                        var start = _stations[0];
                        start.TotalMeters = 0;
                        start.TotalSeconds = 0;
                        start.Maneuver = (int)eManeuver.Start;
                        _resultDirectons.Add(start);
                        for (int i = 0; i < meta.Length; i++)
                        {
                            var m = meta[i];
                            m.Attributes.TryGetValue("name", out string name);
                            int stop = Array.IndexOf(_itineroRoute.Stops, m.Shape, 1);
                            if (stop > 0)
                            {
                                station = stop;
                                var s = _stations[station];
                                s.TotalMeters = m.Distance;
                                s.TotalSeconds = m.Time;
                                // Only the last station is the destination; every other stop
                                // becomes an intermediate destination.
                                s.Maneuver = (int)(station == _stations.Count - 1 ? eManeuver.Destination : eManeuver.IntermidiateDest);
                                if (station == _stations.Count - 1)
                                    s.Info = language["arrived at destination."];
                                _resultDirectons.Add(s);
                                // The street at a station becomes the last name, so going on along
                                // the same street after a via point adds no instruction.
                                lastName = name;
                                continue;
                            }
                            // A direction needs a previous edge (i > 0) and a new, non-empty
                            // street name.
                            if (i > 0 && !string.IsNullOrEmpty(name) && name != lastName)
                            {
                                // the turn is where the previous edge ends
                                var before = meta[i - 1];
                                var at = shape[before.Shape];
                                eManeuver turn = GetTurn(shape[before.Shape - 1], at, shape[m.Shape]);
                                // These are lookup keys for the language reference, not display
                                // text.
                                string direction = turn == eManeuver.Left ? "left" : turn == eManeuver.Right ? "right" : turn == eManeuver.HalfLeft ? "slightlyleft" : turn == eManeuver.HalfRight ? "slightlyright" : "straighton";
                                string text = turn == eManeuver.Straight
                                    ? string.Format(language["go {0} on {1}."], language[direction], name)
                                    : string.Format(language["turn {0} on {1}."], language[direction], name);
                                // "rwp_" plus the meta index keeps names unique within the route.
                                // The totals are those at the turn point, where the previous edge
                                // ends.
                                _resultDirectons.Add(new RouteWaypoint { Name = "rwp_" + i.ToString(), Lat = at.Latitude, Lon = at.Longitude, Flags = (int)EnumsConsts.eFlags.RouteWPDontShow, TotalMeters = before.Distance, TotalSeconds = before.Time, Maneuver = (int)turn, Info = text });
                            }
                            // Unnamed edges leave the last name unchanged, so a named street that
                            // resumes after an unnamed stretch gives no instruction.
                            if (!string.IsNullOrEmpty(name))
                                lastName = name;
                        }
                    }
                    else if (_stations?.Count == 1)
                    {
                        _resultDirectons.Add(_stations[0]);
                    }
                }
                return _resultDirectons;
            }
            set
            {
                _resultDirectons = value;
            }
        }

        /// <summary>
        /// Turn at b coming from a going to c: within 20 degrees straight, up to 60 half, else a
        /// full turn.
        /// </summary>
        private static eManeuver GetTurn(Itinero.LocalGeo.Coordinate a, Itinero.LocalGeo.Coordinate b, Itinero.LocalGeo.Coordinate c)
        {
            // The longitude difference is scaled by cos(latitude) to match latitude units.
            // Headings come from atan2(east, north), so they run clockwise from north.
            double cos = Math.Cos(b.Latitude * Math.PI / 180.0);
            double h1 = Math.Atan2((b.Longitude - a.Longitude) * cos, b.Latitude - a.Latitude);
            double h2 = Math.Atan2((c.Longitude - b.Longitude) * cos, c.Latitude - b.Latitude);
            // Going north, then east: h1 = 0 and h2 = 90, giving +90, a right turn. Positive
            // angles are right turns.
            double angle = (h2 - h1) * 180.0 / Math.PI;
            while (angle > 180) angle -= 360;
            while (angle < -180) angle += 360;
            if (Math.Abs(angle) <= 20)
                return eManeuver.Straight;
            if (angle > 0)
                return angle <= 60 ? eManeuver.HalfRight : eManeuver.Right;
            return angle >= -60 ? eManeuver.HalfLeft : eManeuver.Left;
        }

        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            if (_status.ResultOk)
            {
                // Directions are built on the first location after a result and dropped again by
                // each new calculation.
                if (_directions == null)
                    _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            locationaction.Invoke(ProcessNewLocation(newlocation));
        }

        public void Dispose()
        {
            // Only the references are released; nothing here closes a file.
            _router = null;
            _routerDb = null;
        }
    }
}
