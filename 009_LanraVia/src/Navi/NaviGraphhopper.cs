/*
 * Computes routes through the Graphhopper web routing API and turns the JSON answer into a track
 * and a list of direction waypoints for on-road guidance. CalcRoute or CalcRouteAsync clears the
 * cached results and reduces the input to stations. The zero-, one- and too-many-station cases are
 * answered locally; otherwise DoCalcRoute builds the request URL from the profile, downloads the
 * response and deserialises it into _routingResult. ResultTrack and ResultDirectons are built from
 * that result on first read and then cached. ProcessNewLocation and NewLocation feed positions to
 * a DirectionsOnroad built from them. One NaviStatus per calculation carries the result, error and
 * busy state and is pushed to StatusAction.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
    public class NaviGraphhopper : INavi
    {
        /// <summary>
        /// Sent as app.type, and only in the curvy-motorcycle request.
        /// </summary>
        private static string APPNAME = "LANRAVIA";
        /// <summary>
        /// Deserialised response of the last successful download, reset by each calculation, so the
        /// lazy ResultTrack and ResultDirectons getters rebuild from the newest result.
        /// </summary>
        private GraphhopperRoutingResult _routingResult;
        /// <summary>
        /// Stations of the current request; ResultDirectons maps stop instructions back onto these
        /// same objects and writes into them.
        /// </summary>
        private List<RouteWaypoint> _stations;
        private List<RouteWaypoint> _resultDirectons;
        private Segment _resultTrack;
        private IDirections _directions;
        public Action<NaviStatus> StatusAction { get; set; }
        private NaviStatus _status = new NaviStatus();
        public NaviStatus Status => _status;
        /// <summary>
        /// Upper bound on stations; larger inputs are refused without sending a request.
        /// </summary>
        private static int MAXSTATIONS = 150;
        /// <summary>
        /// Station count of the last request, shown in Summary.
        /// </summary>
        private int _rwpCount;
        public OptionFlags Engine => OptionFlags.EngineGraphhopper;

        /// <summary>
        /// Restores a stored route without calling the service. Status, directions and track are
        /// filled only when the route carries a Navitrack, so ProcessNewLocation can guide along
        /// it; otherwise _status stays not-ok and location updates do nothing.
        /// </summary>
        public NaviGraphhopper(Route route, List<RouteWaypoint> rwps)
        {
            if (route != null && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                // Goes through the setter, so the getter's lazy rebuild, which needs
                // _routingResult, is never attempted.
                ResultDirectons = rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }

        /// <summary>
        /// Picks one of two service keys depending on PlatformDependant.IsLanraVia; it becomes the
        /// key parameter of the request.
        /// </summary>
        private string APIKEY => PlatformDependant.IsLanraVia ? "GRAPHHOPPER_API_KEY_MAIN" : "GRAPHHOPPER_API_KEY_OTHER";

        /// <summary>
        /// Only car profiles and the curvy motorcycle profile offer avoid options. The latter adds
        /// narrow roads and same-road-twice, which DoCalcRoute translates only for that profile.
        /// Any other profile gets an empty list.
        /// </summary>
        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            if (profile.HasFlag(OptionFlags.VehicleCar) || profile.HasFlag(OptionFlags.VehicleCarTomTom))
            {
                return new List<MoreOptionFlags>()
                                {
                                    MoreOptionFlags.OptionAvoidFerries,
                                    MoreOptionFlags.OptionAvoidToll,
                                    MoreOptionFlags.OptionAvoidHighway,
                                    MoreOptionFlags.OptionAvoidUTurns,
                                };
            }
            else if (profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy))
            {
                return new List<MoreOptionFlags>()
                                {
                                    MoreOptionFlags.OptionAvoidFerries,
                                    MoreOptionFlags.OptionAvoidToll,
                                    MoreOptionFlags.OptionAvoidHighway,
                                    MoreOptionFlags.OptionAvoidUTurns,
                                    MoreOptionFlags.OptionAvoidNarrowRoads,
                                    MoreOptionFlags.OptionAvoidSameRoadTwice,
                                };
            }
            return new List<MoreOptionFlags>();
        }

        /// <summary>
        /// Every profile carries this engine's flag; car is the only vehicle offered as both
        /// fastest and shortest.
        /// </summary>
        public List<Profile> GetSupportedProfiles()
        {
            return new List<Profile>()
                                {
                                    new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest),
                                    new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleShortest),
                                    new Profile(Engine |OptionFlags.VehicleMotorcycleCurvy),
                                    new Profile(Engine |  OptionFlags.VehicleWalking),
                                    new Profile(Engine |  OptionFlags.VehicleHiking),
                                    new Profile(Engine | OptionFlags.VehicleBicycle),
                                    new Profile(Engine | OptionFlags.VehicleMoutainbike),
                                    new Profile(Engine | OptionFlags.VehicleRacebike),
                                    new Profile(Engine | OptionFlags.VehicleScooter),
                                    new Profile(Engine | OptionFlags.VehicleTruck),
                                    new Profile(Engine | OptionFlags.VehicleSmallTruck),
                                };
        }


        /// <summary>
        /// Guidance starts lazily on the first position after a successful result: reading
        /// ResultTrack and ResultDirectons here builds them from the response if they are not yet
        /// cached. The DirectionsOnroad receives the same _status instance that is returned, and it
        /// is dropped whenever a new calculation starts.
        /// </summary>
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            if (_status.ResultOk)
            {
                if (_directions == null)
                {
                    _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
                }
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        /// <summary>
        /// Same as ProcessNewLocation, but reports through the callback, which is invoked even when
        /// there is no result.
        /// </summary>
        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            if (_status.ResultOk)
            {
                if (_directions == null)
                {
                    _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
                }
                _directions.NewLocation(newlocation);
            }
            locationaction.Invoke(_status);
        }

        /// <summary>
        /// Clearing the cached fields first matters: the lazy getters rebuild only when their field
        /// is null, so a stale track or stale directions would otherwise survive. StatusAction is
        /// invoked without a null check on every path here, so it must be set before calling.
        /// </summary>
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _routingResult = null;
            _status = new NaviStatus() { ResultOk = false };
            _stations = rwps.JustStations();
            // A single station flagged as round-trip start is routed as a loop; any other single
            // station needs no routing.
            bool roundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
            if (_stations.Count == 0)
            {
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
                StatusAction.Invoke(_status);
                return;
            }
            if (_stations.Count == 1 && !roundtrip)
            {
                // With one station no request is made; the summary is a record count and the point
                // count is 1.
                _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
                _status.CountPoints = 1;
                _status.ResultOk = true;
                StatusAction.Invoke(_status);
                return;
            }
            if (_stations.Count <= MAXSTATIONS)
            {
                _status.IsBusy = true;
                _status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Graphhopper");
                StatusAction.Invoke(_status);
                // Not awaited: the call returns once the download starts, and the finished result
                // arrives later through StatusAction in DoCalcRoute's finally block.
                DoCalcRoute(_stations, profile);
            }
            else
            {
                _status.ResultSummary = string.Format("not more then {0} stations.", MAXSTATIONS);
                StatusAction.Invoke(_status);
            }
        }

        /// <summary>
        /// Same case analysis as CalcRoute, but the early paths return the status instead of
        /// invoking StatusAction, and progress goes through the optional delegate. Because
        /// DoCalcRoute is awaited, the returned status already holds the result or error, and
        /// DoCalcRoute still invokes StatusAction if it is set.
        /// </summary>
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _routingResult = null;
            _status = new NaviStatus() { ResultOk = false };
            _stations = rwps.JustStations();
            bool roundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
            if (_stations.Count == 0)
            {
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
            }
            else if (_stations.Count == 1 && !roundtrip)
            {
                _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
                _status.CountPoints = 1;
                _status.ResultOk = true;
            }
            else if (_stations.Count <= MAXSTATIONS)
            {
                _status.IsBusy = true;
                progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Graphhopper"), eReportStatus.Busy, 0);
                if (profile.QuickCalc)
                {
                    // QuickCalc skips the service and lets NaviOffroad fill the status, directions
                    // and track directly through the ref fields; it receives the full rwps list,
                    // not only the stations.
                    NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
                }
                else
                {
                    await DoCalcRoute(_stations, profile);
                }
            }
            else
            {
                _status.ResultSummary = string.Format(AppResources.RtTooMuchStations, MAXSTATIONS);
            }
            return _status;
        }

        /// <summary>
        /// Builds the request URL, downloads the answer and parses it. It finishes by clearing
        /// IsBusy and notifying StatusAction whether the request succeeded, failed or threw.
        /// </summary>
        private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            try
            {
                _rwpCount = rwps.Count;
                // Placeholders are {0} points, {1} vehicle with extra parameters, {2} locale, {3}
                // elevation, {4} option parameters and {5} key. points_encoded=false makes the
                // points arrive as a plain coordinate array, which ResultTrack reads.
                string url = AppSettings.UrlGraphhopper + "/api/1/route?{0}&vehicle={1}&locale={2}&points_encoded=false&elevation={3}{4}&key={5}";
                // Coordinates are formatted with five decimals in US format, so the separator is a
                // dot; after joining with & below, two stations give
                // point=48.12345,11.54321&point=...
                var form = rwps.Select(r => string.Format("point={0},{1}", Units.FormatDouble5US(r.Lat), Units.FormatDouble5US(r.Lon)));
                bool isKurviger = profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy);
                bool isHere = profile.HasFlag(OptionFlags.VehicleCarTomTom);
                // Only the first station is checked; CalcRoute reaches here with a round trip only
                // when it is the single station.
                bool isRoundTrip = rwps[0].IsStartpointRoundtrip;
                // The flags are checked in order, so the curvy motorcycle and VehicleCarTomTom
                // take precedence over the plain car flag; unmatched profiles fall back to car.
                string v = isKurviger ? $"motorcycle.kurviger.de&app.type={APPNAME}&weighting=curvature" :
                              isHere ? "car&network_data_provider=tomtom" :
                              profile.HasFlag(OptionFlags.VehicleCar) ? "car" :
                              profile.HasFlag(OptionFlags.VehicleSmallTruck) ? "small_truck" :
                              profile.HasFlag(OptionFlags.VehicleTruck) ? "truck" :
                              profile.HasFlag(OptionFlags.VehicleWalking) ? "foot" :
                              profile.HasFlag(OptionFlags.VehicleHiking) ? "hike" :
                              profile.HasFlag(OptionFlags.VehicleBicycle) ? "bike" :
                              profile.HasFlag(OptionFlags.VehicleMoutainbike) ? "mtb" :
                              profile.HasFlag(OptionFlags.VehicleScooter) ? "scooter" :
                              profile.HasFlag(OptionFlags.VehicleRacebike) ? "racingbike" :

                              "car";

                bool CHdisable = false;
                // Turn costs are requested for the fastest weighting and for the truck, small
                // truck, scooter and curvy motorcycle profiles.
                bool turncosts = profile.HasFlag(OptionFlags.VehicleFastest) || profile.HasFlag(OptionFlags.VehicleSmallTruck) || profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy) || profile.HasFlag(OptionFlags.VehicleTruck) || profile.HasFlag(OptionFlags.VehicleScooter);
                // Every option that changes the weighting per request (shortest, avoid list,
                // same-road avoidance, heading, round trip) sets CHdisable, which becomes
                // ch.disable=true below.
                if (profile.HasFlag(OptionFlags.VehicleShortest))
                {
                    v += "&weighting=shortest";
                    CHdisable = true;
                }
                if (profile.HasOption(MoreOptionFlags.OptionOptimize))
                {
                    v += "&optimize=true";
                }
                string avoid = "";
                // The curvy motorcycle request takes separate boolean avoid parameters and asks
                // for unpaved details; the other branch takes one avoid list and asks for surface
                // details.
                if (isKurviger)
                {
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))
                    {
                        avoid += "&avoid_ferries=true";
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))
                    {
                        avoid += "&avoid_toll_roads=true";
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))
                    {
                        avoid += "&avoid_motorways=true";
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidNarrowRoads))
                    {
                        avoid += "&avoid_small_roads=true";
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidSameRoadTwice))
                    {
                        avoid += "&additional_weighting=avoid_edges";
                        CHdisable = true;
                    }
                    avoid += "&details=unpaved";
                }
                else
                {
                    // Collected into one ';'-separated value, so toll and motorway give
                    // &avoid=toll;motorway.
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))
                    {
                        HelperX.AddToString(ref avoid, ";", "toll");
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))
                    {
                        HelperX.AddToString(ref avoid, ";", "ferry");
                    }
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))
                    {
                        HelperX.AddToString(ref avoid, ";", "motorway");
                    }
                    if (avoid != "")
                    {
                        avoid = "&avoid=" + avoid;
                        CHdisable = true;
                    }
                    // Surface details are not requested with VehicleCarTomTom or for non-motorised
                    // profiles; ResultTrack copies them onto track points when present.
                    if (!isHere && !profile.IsNotMotorized) { avoid += "&details=surface"; }
                }

                if (profile.HasOption(MoreOptionFlags.OptionAvoidUTurns))
                {
                    CHdisable = true;
                    // Current course rounded to whole degrees, so the route starts in the
                    // direction of travel.
                    avoid += string.Format("&heading={0}", profile.CurrentCourse.ToString("0"));
                }

                if (isRoundTrip)
                {
                    CHdisable = true;
                    avoid += "&algorithm=round_trip";
                    // Loop length comes from the start waypoint's TotalMeters, e.g. 25000.4
                    // becomes round_trip.distance=25000; a positive course also fixes the start
                    // heading.
                    avoid += string.Format("&round_trip.distance={0}", rwps[0].TotalMeters.ToString("0"));
                    if (rwps[0].Course > 0)
                    {
                        avoid += string.Format("&heading={0}", rwps[0].Course.ToString("0"));
                    }
                }

                if (CHdisable)
                {
                    avoid += "&ch.disable=true";
                }
                if (turncosts)
                {
                    avoid += "&turn_costs=true";
                }

                // Elevation is requested except for VehicleCarTomTom; the response is read as text
                // and parsed below.
                HelperWeb.DownloadResult ret = await HelperWeb.DownloadAsyncResult(string.Format(url, string.Join("&", form), v, AppResources.ResourceLanguage, profile.HasFlag(OptionFlags.VehicleCarTomTom) ? "false" : "true", avoid, APIKEY), HelperWeb.eWhat.text);
                if (ret.IsOk)
                {
                    _routingResult = HelperX.DeserialiseJsonString<GraphhopperRoutingResult>(ret.ResultAsString);
                    // A response without paths counts as a failure with a fixed message, and
                    // ResultOk stays false.
                    if (_routingResult.paths?.Count() > 0)
                    {
                        _status.ResultOk = true;
                        // Reading Summary also fills LengthMeters, DurationSeconds and CountPoints
                        // on _status.
                        _status.ResultSummary = Summary;
                    }
                    else
                    {
                        _status.ResultSummary = "no route found";
                    }
                }
                else
                {
                    // On a failed download the body is parsed as the service's error object and
                    // appended to the transport message.
                    var error = HelperX.DeserialiseJsonString<GraphhopperError>(ret.ResultAsString);
                    string s = (error?.ToString());
                    _status.ResultSummary = (ret.ErrorMessage + ", " + s).Trim();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are stored on the status instead of propagating, so CalcRouteAsync
                // still returns it.
                _status.Error = ex;
            }
            finally
            {
                _status.IsBusy = false;
                StatusAction?.Invoke(_status);
            }
        }


        /// <summary>
        /// Uses only the first path. A distance of 12345.6 and a time of 3600000 ms give
        /// LengthMeters 12345 and DurationSeconds 3600; 10 instructions give CountPoints 11. The
        /// resource text gets distance, duration and station count, and the point count is appended
        /// in parentheses.
        /// </summary>
        private string Summary
        {
            get
            {
                var hin = _routingResult.paths[0];
                _status.LengthMeters = (int)hin.distance;
                _status.DurationSeconds = hin.time / 1000;
                _status.CountPoints = hin.instructions.Length + 1;
                return string.Format(AppResources.TextRouteSummary + " ({3})", Units.ToStringDist(_status.LengthMeters), Units.ToStringDuration(TimeSpan.FromSeconds(_status.DurationSeconds)), _rwpCount, _status.CountPoints);
            }
        }

        /// <summary>
        /// Built once from the first path, where each coordinate is [lon, lat] or [lon, lat, alt]
        /// and a missing altitude becomes 0. Without a result it returns a fresh empty Segment that
        /// is not cached, so a later result can still fill it.
        /// </summary>
        public Segment ResultTrack
        {
            get
            {
                if (_resultTrack == null && _routingResult?.paths?.Length > 0)
                {
                    _resultTrack = new Segment();

                    foreach (float[] item in _routingResult.paths[0].points.coordinates)
                    {
                        Trackpoint t = new Trackpoint { Lon = item[0], Lat = item[1], Alt = item.Length == 3 ? item[2] : 0 };
                        _resultTrack.Add(t);
                    }

                    if (_routingResult.paths[0].details?.surface != null)
                    {
                        // Each detail entry is [from, to, value] with inclusive point indexes, so
                        // [0, 5, "asphalt"] marks points 0 through 5. The indexes address the
                        // track just built from the same path.
                        foreach (object[] item in _routingResult.paths[0].details?.surface)
                        {
                            for (int r = Convert.ToInt32(item[0]); r <= Convert.ToInt32(item[1]); r++)
                            {
                                (_resultTrack[r] as Trackpoint).Surface = (string)item[2];
                            }
                        }
                    }
                    if (_routingResult.paths[0].details?.unpaved != null)
                    {
                        // Runs after surface, so where both are present the paved or unpaved label
                        // wins.
                        foreach (object[] item in _routingResult.paths[0].details?.unpaved)
                        {
                            for (int r = Convert.ToInt32(item[0]); r <= Convert.ToInt32(item[1]); r++)
                            {
                                (_resultTrack[r] as Trackpoint).Surface = (bool)item[2] ? "unpaved" : "paved";
                            }
                        }
                    }
                }
                return _resultTrack ?? new Segment();
            }
            set
            {
                _resultTrack = value;
            }
        }

        /// <summary>
        /// Built once from the first path's instructions into waypoints with cumulative distance
        /// and time. The first instruction becomes the start station, and sign 5 (intermediate) and
        /// sign 4 (destination) are mapped back to stations. Every other instruction becomes a
        /// hidden waypoint at its first point. Without a result a single station is returned on its
        /// own; otherwise the list stays empty.
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get
            {
                if (_resultDirectons == null)
                {
                    double TotalMeters = 0;
                    int TotalSeconds = 0;
                    _resultDirectons = new List<RouteWaypoint>();
                    RouteWaypoint r = null;
                    if (_routingResult?.paths?.Length > 0)
                    {
                        int currentstation = 0;
                        int ri = 0;
                        // With one station, as in a round trip, a new waypoint is made at the
                        // instruction's point, so the start station is not reused for the finish.
                        // With several stations the one nearest that point is returned, so the
                        // matching does not depend on request order.
                        Func<int, Instruction, RouteWaypoint> get = (z, instruction) =>
                        {
                            if (_stations.Count == 1)
                            {
                                return new RouteWaypoint { Name = instruction.text, Lat = _routingResult.paths[0].points.coordinates[instruction.interval[0]][1], Lon = _routingResult.paths[0].points.coordinates[instruction.interval[0]][0] };
                            }
                            else
                            {
                                _ = new Coordinate(_routingResult.paths[0].points.coordinates[instruction.interval[0]][1], _routingResult.paths[0].points.coordinates[instruction.interval[0]][0]).FindClosestPoint(out int pointindex, _stations.Select(s => s.Coordinate).ToArray());
                                return _stations[pointindex];
                            }
                        };

                        foreach (Instruction item in _routingResult.paths[0].instructions)
                        {
                            eManeuver maneuversymbol = GetManeuverSymbol(item.sign, item.text);
                            ri++;
                            // The first instruction always maps to the first station, whatever its
                            // sign.
                            if (_resultDirectons.Count == 0)
                            {
                                // This is the caller's own station object, so Info, Maneuver and
                                // the totals below are written onto it.
                                r = _stations[0];
                                maneuversymbol = eManeuver.Start;
                            }
                            else if (item.sign == 5)
                            {
                                currentstation++;
                                r = get.Invoke(currentstation, item);
                                maneuversymbol = eManeuver.IntermidiateDest;
                            }
                            else if (item.sign == 4)
                            {
                                currentstation = _stations.Count - 1;
                                r = get.Invoke(currentstation, item);
                                maneuversymbol = eManeuver.Destination;
                            }
                            else
                            {
                                r = new RouteWaypoint { Name = "rwp_" +ri.ToString(), Lat = _routingResult.paths[0].points.coordinates[item.interval[0]][1], Lon = _routingResult.paths[0].points.coordinates[item.interval[0]][0], Flags = (int)EnumsConsts.eFlags.RouteWPDontShow };
                            }
                            // Totals are set before this instruction's own distance is added, so
                            // each waypoint holds the distance from the start to where it begins:
                            // distances 100, 250 and 80 give totals 0, 100 and 350.
                            r.TotalMeters = TotalMeters;
                            r.TotalSeconds = TotalSeconds;
                            r.Info = item.text;
                            if (item.text.StartsWith("Waypoint "))
                            {
                                r.Info = item.text.Replace("Waypoint ", "Point ");
                            }

                            r.Maneuver = (int)maneuversymbol;
                            _resultDirectons.Add(r);
                            TotalMeters += item.distance;
                            // Time arrives in milliseconds, and integer division drops the
                            // remainder per instruction, so 1999 ms adds 1 second.
                            TotalSeconds += item.time / 1000;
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
        /// Strips HTML tags by copying only the characters outside angle brackets; IsTag is true
        /// while outside a tag. A ', ' is first inserted before each '&lt;div ', so 'Turn
        /// &lt;b&gt;left&lt;/b&gt;&lt;div class=n&gt;x&lt;/div&gt;' yields 'Turn left, x'.
        /// </summary>
        private string GetInstruction(string html_instruction)
        {
            if (html_instruction.Contains("<div "))
            {
                html_instruction = html_instruction.Replace("<div ", ", <div ");
            }
            string theOutput = "";
            bool IsTag = true;
            foreach (char Char in html_instruction)
            {
                if (Char == '<')
                {
                    IsTag = false;
                }
                else if (Char == '>')
                {
                    IsTag = true;
                }
                else if (IsTag)
                {
                    theOutput += Char.ToString();
                }
            }
            return theOutput;
        }

        /// <summary>
        /// Maps the service's instruction sign to a maneuver symbol; -99 and unknown signs fall
        /// back to Straight. For roundabouts (sign 6) the instruction text is searched for exit
        /// numbers 1 to 3, and anything else gives the generic roundabout symbol.
        /// </summary>
        private eManeuver GetManeuverSymbol(int maneuver, string instruction)
        {
            if (maneuver == -99)
            {
                return eManeuver.Straight;
            }
            else if (maneuver == -98 || maneuver == -8)
            {
                return eManeuver.UTurnLeft;
            }
            else if (maneuver == -7)
            {
                return eManeuver.KeepLeft;
            }
            else if ( maneuver == 1 )
            {
                return eManeuver.HalfRight;
            }
            else if ( maneuver == -1 )
            {
                return eManeuver.HalfLeft;
            }
            else if ( maneuver == 6)
            {
                if (instruction.Contains("usfahrt 1") ||  instruction.Contains("exit 1"))
                {
                    return eManeuver.RoundAboutRight1;
                }
                else if (instruction.Contains("usfahrt 2") || instruction.Contains("exit 2"))
                {
                    return eManeuver.RoundAboutRight2;
                }
                else if (instruction.Contains("usfahrt 3") || instruction.Contains("exit 3"))
                {
                    return eManeuver.RoundAboutRight3;
                }
                else
                {
                    return eManeuver.RoundAbout;
                }
            }
            else if ( maneuver == 7)
            {
                return eManeuver.KeepRight;
            }
            else if ( maneuver == 4)
            {
                return eManeuver.Destination;
            }
            else if ( maneuver == 5)
            {
                return eManeuver.IntermidiateDest;
            }
            else if ( maneuver == -3)
            {
                return eManeuver.SharpLeft;
            }
            else if ( maneuver == -2)
            {
                return eManeuver.Left;
            }
            else if ( maneuver == 3)
            {
                return eManeuver.SharpRight;
            }
            else if( maneuver == 2)
            {
                return eManeuver.Right;
            }
            else
            {
                return eManeuver.Straight;
            }
        }


        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #region Classes

        /// <summary>
        /// Shapes of the service's JSON response for Newtonsoft deserialisation; the property names
        /// match the JSON keys.
        /// </summary>
        public class GraphhopperRoutingResult
        {
            public Hints hints { get; set; }
            public Path[] paths { get; set; }
            public Info info { get; set; }
        }

        public class Hints
        {
            public string visited_nodesaverage { get; set; }
            public string visited_nodessum { get; set; }
        }

        public class Info
        {
            public int took { get; set; }
            public string[] copyrights { get; set; }
        }

        public class Path
        {
            public Instruction[] instructions { get; set; }
            public float descend { get; set; }
            public float ascend { get; set; }
            public float distance { get; set; }
            public float[] bbox { get; set; }
            public float weight { get; set; }
            public bool points_encoded { get; set; }
            public Points points { get; set; }
            public int transfers { get; set; }
            public object[] legs { get; set; }
            public Details details { get; set; }
            public long time { get; set; }
            public Snapped_Waypoints snapped_waypoints { get; set; }
        }

        public class Points
        {
            public float[][] coordinates { get; set; }
            public string type { get; set; }
        }

        /// <summary>
        /// Each entry is a [from, to, value] triple; ResultTrack reads the values as strings for
        /// surface and as booleans for unpaved.
        /// </summary>
        public class Details
        {
            public object[][] surface { get; set; }
            public object[][] road_class { get; set; }
            public object[][] unpaved { get; set; }
        }

        public class Snapped_Waypoints
        {
            public float[][] coordinates { get; set; }
            public string type { get; set; }
        }

        /// <summary>
        /// interval holds the first and last point index of the instruction, and time is in
        /// milliseconds.
        /// </summary>
        public class Instruction
        {
            public float distance { get; set; }
            public float heading { get; set; }
            public int sign { get; set; }
            public int[] interval { get; set; }
            public string text { get; set; }
            public int time { get; set; }
            public string street_name { get; set; }
            public int exit_number { get; set; }
            public bool exited { get; set; }
            public float turn_angle { get; set; }
            public float last_heading { get; set; }
        }

        public class GraphhopperError
        {
            /// <summary>
            /// Appends each hint as its message and details, all separated by commas, after the
            /// main message.
            /// </summary>
            public override string ToString()
            {
                string s = message;
                if (hints != null)
                    HelperX.AddToString(ref s, ", ", string.Join(", ", hints.Select(h => h.message + " " + h.details)));
                return s;
            }

            public string message { get; set; }
            public Hint[] hints { get; set; }
        }

        public class Hint
        {
            public string message { get; set; }
            public string details { get; set; }
        }

        #endregion
    }
}
