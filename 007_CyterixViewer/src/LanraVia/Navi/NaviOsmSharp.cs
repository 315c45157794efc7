/*
 * Routes between the stations of a route with an OsmSharp router loaded from a routing-file
 * stream, and turns the result into a summary, a trackpoint track and direction waypoints for
 * on-road guidance. CalcRoute clears all cached results, settles zero or one station at once and
 * otherwise starts DoCalcRoute, which resolves stations to router points on a background task,
 * calculates the route and reports through StatusAction. ResultTrack and ResultDirectons are built
 * lazily from that route and kept until the next CalcRoute. NewLocation and ProcessNewLocation
 * feed GPS fixes to a DirectionsOnroad built from both results and the shared _status. An instance
 * built from a stored route has no router.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using OsmSharp.Routing;
using OsmSharp.Routing.Profiles;
using OsmSharp.Routing.Navigation;
using OsmSharp.Routing.Navigation.Osm;
using LanraVia.Helper;
using Itinero.Navigation.Language;
using OsmSharp.Routing.Exceptions;

namespace LanraVia.Navi
{
    public class NaviOsmSharp : INavi
    {
        private OsmSharp.Routing.Route _osmsharpResult = null;
        private Router _router;
        // 
        private RouterPoint[] _routerPoints; // arrangegment to request order
        /// <summary>
        /// Static, so every instance shares it: resolved router points keyed by latitude and
        /// longitude, each formatted to five decimals. Each stream constructor replaces it with an
        /// empty dictionary, which drops points resolved against an earlier routing file, and
        /// Dispose sets it to null.
        /// </summary>
        private static Dictionary<string, RouterPoint> _routerpointCache=null;
        //
        private bool _hasProfileCarFastest = false;
        private bool _hasProfileCarOverlandFastest = false;
        private bool _hasProfileCarShortest = false;
        private bool _hasProfileBicycle = false;
        private bool _hasProfilePedestrian = false;
        private string _routingFile;
        
        /// <summary>
        /// Holds only the stations taken from the waypoints passed to CalcRoute. It stays null on
        /// an instance built from a stored route until CalcRoute runs.
        /// </summary>
        private List<RouteWaypoint> _stations; // owned
        /// <summary>
        /// These are lazy caches. CalcRoute sets all of them to null so that the next read rebuilds
        /// them from the new route.
        /// </summary>
        private List<RouteWaypoint> _resultDirectons = null;
        private Segment _resultTrack = null;
        private IDirections _directions = null;
        /// <summary>
        /// CalcRoute and DoCalcRoute invoke this without a null check, so it must be assigned
        /// before a calculation starts.
        /// </summary>
        public Action<NaviStatus> StatusAction { get; set; } // who to inform about result of calc

        /// <summary>
        /// This engine flag is OR'd into every profile that GetSupportedProfiles returns.
        /// </summary>
        public Profiles.OptionFlags Engine => Profiles.OptionFlags.EngineOnroadQMR;

        public NaviStatus Status    // status of calculations, always ok if calabilti cerated from route
        {
            get { return _status; }
        }

        /// <summary>
        /// Create navi from existing navidata
        /// </summary>
        public static NaviOsmSharp CreateOsmSharpNavi(LanraVia.Db.Route route, List<RouteWaypoint> rwps)
        {
            return new NaviOsmSharp(route, rwps);
        }

        /// <summary>
        /// Each CalcRoute replaces this with a new object, so a caller holding the old reference
        /// does not see later results. The current object is the one passed to StatusAction and to
        /// the DirectionsOnroad built after it.
        /// </summary>
        private NaviStatus _status = new NaviStatus();// status of calculations, always ok if calabilti cerated from route

        /// <summary>
        /// Create a navi for routefile  with given profiles
        /// </summary>
        public NaviOsmSharp(System.IO.Stream stream)
        {

            // Reads the whole routing database from the stream. The stream itself is not stored by
            // this class.
            var routerDb = RouterDb.Deserialize(stream, RouterDbProfile.NoCache);
            _routerpointCache = new Dictionary<string, RouterPoint>();
            _router = new Router(routerDb);
            // Records which vehicle profiles have contracted data. This fixes what
            // GetSupportedProfiles offers for the life of the instance.
            CheckProfiles(routerDb);
       }

        /// <summary>
        /// Result of calculating a route, Osmsharp Object, null if folder changer or no result
        /// </summary>
        public OsmSharp.Routing.Route ResultingRoute
        {
            get { return _osmsharpResult; }
        }

        /// <summary>
        /// Create navi from existing navidate, used for editing an direction it takes the trackupoints form route
        /// </summary>
        public NaviOsmSharp(LanraVia.Db.Route route, List<RouteWaypoint> rwps )
        {
            // Taken only when the route has both a summary and a navitrack. Otherwise nothing is
            // set here, so ResultOk is not made true and NewLocation gives no guidance.
            if (route != null && route.Summary != null && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                // Assigned through the setter, so the lazy builder never runs. There is no
                // OsmSharp result on this path for it to build from anyway.
                ResultDirectons= rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }


        /// <summary>
        /// A new gps location arraived
        /// </summary>
        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            // Guidance runs only once a route is available. The DirectionsOnroad is created on the
            // first fix after each CalcRoute, because CalcRoute resets _directions to null.
            if (_status.ResultOk)
            {
                if(_directions==null)
                _directions = new DirectionsOnroad(this.ResultTrack,ResultDirectons,_status);
                _directions.NewLocation(newlocation);
             }
            // The callback gets the status even when no route exists.
            locationaction(_status);
         }

        /// <summary>
        /// Does the same work as NewLocation but returns the status instead of calling back.
        /// </summary>
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            if (_status.ResultOk)
            {
                if (_directions == null)
                    _directions = new DirectionsOnroad(this.ResultTrack, ResultDirectons, _status);
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        /// <summary>
        /// The routing file offers no extra options.
        /// </summary>
        public List<Profiles.MoreOptionFlags> GetSupportedOptions(Profiles.Profile profile)
        {
            return new List<Profiles.MoreOptionFlags>();
        }

        /// <summary>
        /// Runs CalcRoute and completes with the first status that is no longer busy.
        /// </summary>
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profiles.Profile profile, ReportProgressDelegate progress)
        {
            var done = new TaskCompletionSource<NaviStatus>();
            var previous = StatusAction;
            // Wraps the current callback: every report still reaches the previous handler, and the
            // first report with IsBusy false completes the task. The busy report that CalcRoute
            // sends before the background work is passed on but ignored here. The zero- and
            // one-station paths do not set IsBusy and report before CalcRoute returns.
            StatusAction = s => { previous?.Invoke(s); if (!s.IsBusy) done.TrySetResult(s); };
            try
            {
                CalcRoute(rwps, profile);
                // DoCalcRoute always reports in its finally block with IsBusy false, so after a
                // multi-station calculation this await ends whether the calculation succeeded or
                // failed.
                return await done.Task;
            }
            finally
            {
                // Restores the caller's callback after completion, and also when CalcRoute throws
                // synchronously.
                StatusAction = previous;
            }
        }

        public void Dispose()
        {
            // _routerpointCache is static, so this clears it for every instance. Only the stream
            // constructor creates it again.
            _router = null;
            _routerpointCache = null;
        }

        private void CheckRouter()
        {
 
        }
        
        
        /// <summary>
        /// Supported eFlags of this navi, no list means no stations allowed
        /// </summary>
        public List<Profiles.Profile> GetSupportedProfiles()
        {
            List<Profiles.Profile> ret = new List<Profiles.Profile>();
            
            // Each entry is Engine plus vehicle flags. A car-fastest entry is offered when either
            // the car or the overland-car fastest profile exists, which matches the fallback in
            // GetProfile.
            if (_hasProfileCarFastest  || _hasProfileCarOverlandFastest)
                ret.Add(new Profiles.Profile(Engine | Profiles.OptionFlags.VehicleCar | Profiles.OptionFlags.VehicleFastest));
            
            if (_hasProfileCarShortest)
                ret.Add(new Profiles.Profile(Engine | Profiles.OptionFlags.VehicleCar | Profiles.OptionFlags.VehicleShortest));

            if (_hasProfilePedestrian)
                ret.Add(new Profiles.Profile(Engine | Profiles.OptionFlags.VehicleWalking));

            if (_hasProfileBicycle)
                ret.Add(new Profiles.Profile(Engine | Profiles.OptionFlags.VehicleBicycle));
            return ret;
        }

        private void CheckProfiles(RouterDb routerdb)
        {
            _hasProfileCarFastest = routerdb.HasContractedFor(OsmSharp.Routing.Osm.Vehicles.Vehicle.Car.Fastest());
            _hasProfileCarShortest = routerdb.HasContractedFor(OsmSharp.Routing.Osm.Vehicles.Vehicle.Car.Shortest());
            _hasProfileCarOverlandFastest = routerdb.HasContractedFor(OsmSharp.Routing.Osm.Vehicles.Vehicle.CarOverland.Fastest());
            _hasProfileBicycle = routerdb.HasContractedFor(new OsmSharp.Routing.Osm.Vehicles.Bicycle().Balanced());
            _hasProfilePedestrian = routerdb.HasContractedFor(OsmSharp.Routing.Osm.Vehicles.Vehicle.Pedestrian.Fastest());
       }


        /// <summary>
        /// Start Threaded calculation of route between all station of route
        /// deleted all previous result
        /// </summary>
        public void CalcRoute(List<RouteWaypoint> rwps, Profiles.Profile navioptions)
        {
           // Clears every cached result first, so the lazy getters rebuild from the new
           // calculation instead of returning the previous route.
           _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _osmsharpResult = null;
            _status = new NaviStatus() { ResultOk = false };
            // Only the waypoints that JustStations keeps count as stations. Router points,
            // directions and the summary all index into this list.
            _stations = RouteEx.JustStations(rwps);
            // With zero stations, the summary is the empty text and ResultOk is true, reported at
            // once with no routing.
            if (_stations.Count == 0)             // no stations no route
            {
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
                StatusAction(_status);
                return;
            }

            // With one station, the summary is a record count for one route waypoint, and
            // ResultTrack later returns that single station.
            if (_stations.Count == 1)             // just 1 staion
            {
                _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count); //staion name
                _status.ResultOk = true;
                StatusAction(_status);
                return ;
            }
            // With two or more stations, a busy report showing the station count is sent before
            // the work starts.
            _status.IsBusy = true;
            _status.ResultSummary =string.Format(LanraVia.Localization.AppResources.NaviCalculating,_stations.Count.ToString(),"");
            StatusAction(_status);
            // DoCalcRoute is async void, so this call returns at its first await and the outcome
            // arrives only through StatusAction.
            DoCalcRoute(_stations, navioptions);
        }

        /// <summary>
        /// get the routing profile
        /// </summary>
        /// <param name="navioptions"></param>
        /// <returns></returns>
        private Profile GetProfile(Profiles.Profile navioptions)
        {
            Profile profile = null;
            string errorString = String.Empty;
            string notAvailable = "Profile {0} not found in current local routing file";

            // Each flag is read on its own, so when several are set the checks below decide:
            // walking wins over bicycle, bicycle over car, and within car Shortest wins over
            // Fastest.
            var isNaviFoot=navioptions.HasFlag(Profiles.OptionFlags.VehicleWalking);
            var isNaviBicycle = navioptions.HasFlag(Profiles.OptionFlags.VehicleBicycle);
            var isNaviCar = navioptions.HasFlag(Profiles.OptionFlags.VehicleCar);
            var isNaviCarFast = navioptions.HasFlag(Profiles.OptionFlags.VehicleFastest);
            var isNaviCarShort = navioptions.HasFlag(Profiles.OptionFlags.VehicleShortest);

            if (isNaviFoot)
            {
                if (_hasProfilePedestrian)
                    profile = OsmSharp.Routing.Osm.Vehicles.Vehicle.Pedestrian.Fastest();
                else
                    errorString = string.Format(notAvailable, "Pedestrian");
            }
            else if (isNaviBicycle)
            {
                if (_hasProfileBicycle)
                    profile = new OsmSharp.Routing.Osm.Vehicles.Bicycle().Balanced();
                else
                    errorString = string.Format(notAvailable, "Bicycle");
            }
            else if (isNaviCar || isNaviCarFast)
            {
                if(isNaviCarShort)
                {
                    if (_hasProfileCarShortest)
                        profile = OsmSharp.Routing.Osm.Vehicles.Vehicle.Car.Shortest();
                    else
                        errorString = string.Format(notAvailable, "Car.Shortest");
                }
                else if(isNaviCarFast)
                {
                    // Fastest falls back to the overland-car profile when the plain car profile
                    // has no data.
                    if (_hasProfileCarFastest)
                        profile = OsmSharp.Routing.Osm.Vehicles.Vehicle.Car.Fastest();
                    else if (_hasProfileCarOverlandFastest)
                        profile = OsmSharp.Routing.Osm.Vehicles.Vehicle.CarOverland.Fastest();
                    else
                        errorString = string.Format(notAvailable, "Car.Fastest");
                }
            }



            // A missing profile throws. Inside DoCalcRoute this lands in the general catch, and
            // errorString becomes the reported summary.
            if (profile == null)
                throw new Exception(errorString);

            return profile;
        }

        /// <summary>
        /// Just the calculting, we need a stream to the navidata file (at the moment just one)
        /// Calc is carried out as a task
        /// </summary>
        /// <param name="rwps"></param>
        private async void DoCalcRoute(List<RouteWaypoint> rwps, Profiles.Profile navioptions)
        {
            try
            {

                CheckRouter();

                // Resolution and calculation run off the calling thread, so _status and the result
                // fields are written from this task.
                await Task.Run(() =>      // do it in the background
                {
                    Profile profile = GetProfile(navioptions);        // get profile


                    // resolve station
                    float[] radiusToSearch = new float[] { 60f, 5000f };
                   _routerPoints = new RouterPoint[rwps.Count];        // new mapping of request order to calc order
                    for (int i = 0; i < rwps.Count; i++)
                    {
                        // The cache key is latitude and longitude with five decimals in the
                        // current culture, so points within roughly a metre share one router
                        // point. For example, 48.137154 and 11.576124 give "48.13715 11.57612".
                        var key = rwps[i].Lat.ToString("F5") + " " + rwps[i].Lon.ToString("F5");

                        if (!_routerpointCache.ContainsKey(key))
                        {

                            Result<RouterPoint> resolved = null;

                            for (int j = 0; j < radiusToSearch.Length; j++)
                            {
                                LanraVia.Helper.MeasureElapsedTime sw = new MeasureElapsedTime();
                                // The coordinates are narrowed to float for the router.
                                resolved = _router.TryResolve(profile,(float)rwps[i].Lat,(float)rwps[i].Lon, radiusToSearch[j]);
                                sw.PrintElapsed("Resolve time " +key+ "  "+(!resolved.IsError).ToString()+"  "+radiusToSearch[j].ToString());
                                if (!resolved.IsError)
                                {
                                    // Only successful resolutions are cached, so a point that
                                    // fails is tried again on the next calculation.
                                    _routerpointCache.Add(key, resolved.Value);
                                    break;
                                }

                            }
                            // Both radii failed. This return leaves only the lambda, so no route
                            // is calculated, ResultOk stays false and the finally block reports
                            // this summary.
                            if (resolved.IsError)
                            {
                                _status.ResultSummary = "Can't resolve point " + i.ToString() + " (" + key + ")";
                                return;
                            }

                        }
                        _routerPoints[i] = _routerpointCache[key];
                    }

                    LanraVia.Helper.MeasureElapsedTime sw1 = new MeasureElapsedTime();
                    // Calculates one route through all router points in station order.
                    _osmsharpResult =_router.Calculate(profile, _routerPoints);
                    sw1.PrintElapsed("Calculate route");

                    _status.IsBusy = false;
                    _status.ResultOk = true;
                    // Reading Summary also builds ResultDirectons on this background task.
                    _status.ResultSummary = this.Summary;
                });

            }
            catch (RouteNotFoundException rnfe)
            {
                _status.Error = rnfe;
                _status.ResultSummary = "No route found, try other points";
            }
            catch (Exception e)
            {
                _status.Error = e;
                _status.ResultSummary= e.Message;
            }
            finally
            {
                // Reached on every path, including the early return for an unresolved point, so
                // listeners always get a final report that is not busy.
                _status.IsBusy = false;
                StatusAction(_status);
           }
        }



        /// <summary>
        /// Builds the summary text from the OsmSharp result. Reading it first builds the direction
        /// list as a side effect.
        /// </summary>
        private string Summary
        {
            get
            {
                if (_osmsharpResult != null)
                {
                    var dirs = ResultDirectons;  // Build directions
                    var dist = _osmsharpResult.TotalDistance;
                    var secs = _osmsharpResult.TotalTime;
                    // A zero total falls back to the last segment's values, which are treated as
                    // cumulative totals. For example, Distance 12000 and Time 900 give a duration
                    // of 15 minutes.
                    if (dist==0)                // in case of no step instructions (total is the result os a merge)
                    {
                        var lastidx=_osmsharpResult.Segments.Count - 1;
                        dist = _osmsharpResult.Segments[lastidx].Distance;
                        secs = _osmsharpResult.Segments[lastidx].Time;
                    }
                    // The placeholders are the formatted distance, the duration with seconds
                    // truncated to int, and the number of route segments.
                    return String.Format(AppResources.TextRouteSummary + "\n",
                        Units.ToStringDist(dist, false, true, false, false),
                        Units.ToStringDuration(new TimeSpan(0, 0, (int)secs)),
                        _osmsharpResult.Segments.Count);
                }
                else
                    return "no route";
            }
         
        }

        /// <summary>
        /// Track with trackpoints (raw gps data)
        /// </summary>
        public Segment ResultTrack
        {
            get
            {
                // Built once per route and kept until CalcRoute clears it or the setter replaces
                // it.
                if (_resultTrack == null)
                {
                    _resultTrack = new Segment();

                        if (_osmsharpResult != null)
                        {
                            foreach (var rs in _osmsharpResult.Segments)
                            {
                            // Adds one trackpoint per route segment, carrying the segment's
                            // distance and time as TotalMeters and TotalSeconds.
                            _resultTrack.Add(new Trackpoint() { Lat = rs.Latitude, Lon = rs.Longitude, TotalMeters = rs.Distance, TotalSeconds = rs.Time });
                             }
                        }
                        else
                        if (_stations.Count == 1)       // just one stations
                        _resultTrack.Add(_stations[0]);
                   }
                return _resultTrack;
             }
            set { _resultTrack = value; }
        }



        /// <summary>
        /// A route given as directions waypoints, empty if not availbe
        /// with time and distance from route point ot route point
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get 
            {
                // Built once per route. Even after the catch below, a non-null list remains, so a
                // failure is not retried until CalcRoute clears the cache.
                if (_resultDirectons == null)
                {
                    _resultDirectons = new List<RouteWaypoint>();                                // building my directions list
                    try
                    {
                        if (_osmsharpResult != null)
                        {
                            ILanguageReference language;
                            // Instruction texts come out in German or in the default language, and
                            // GetManeuver matches words from both.
                            if (HelperX.IsGerman)
                                language = new GermanLanguageReference();
                             else
                                language = new DefaultLanguageReference();

                          
                            // Build instructions
                            // Get instructions.
                            var generator = new InstructionCarGenerator(
                                _osmsharpResult, // the route to be navigated.
                                language); // the language to format instructions.

                        generator.Run(); // -> run instructions generation.


                        var instructions = generator.Instructions; // -> contains all the instructions.
                            // add stations to instruction list
 
            // scan trouterpoints
                            int lastsegment = 1;
                            // Only the intermediate router points are scanned. The first and last
                            // stations are handled by the start and stop cases below.
                            for (int i = 1; i < _routerPoints.Length -1; i++ )
                            {
                                var routerPoint=_routerPoints[i];
                                var dist = double.MaxValue;
                                var nextsegment = 0;
                                // The search starts at the segment matched for the previous stop
                                // and skips the last segment, so stops are matched in route order.
                                // The nearest segment by straight-line distance wins.
                                for (var s = lastsegment;s< _osmsharpResult.Segments.Count-1 ; s++) 
                                {
                                    RouteSegment rs = _osmsharpResult.Segments[s];                         
                                    double cd = Calculations.CalcDistanceMeter(routerPoint.Latitude, routerPoint.Longitude, rs.Latitude, rs.Longitude);
                                    if (cd < dist)
                                    {
                                        dist = cd;
                                        nextsegment = s;
                                    }
                                }
                                // This stays 0 when the search range was empty, and then no stop
                                // is inserted.
                                if (nextsegment > 0)
                                {

                                    // The stop is inserted before the first instruction, from
                                    // index 1 on, whose segment is at or beyond the matched one.
                                    // Example: instructions at segments 0, 25, 52 and 80 plus a
                                    // stop matched to segment 40 give 0, 25, 40, 52, 80.
                                    for (int j = 1; j < instructions.Count; j++)
                                    {
                                        if (instructions[j].Segment >= nextsegment)
                                        {
                                            var newinstr = new Instruction()
                                            {
                                                Segment = nextsegment,
                                                Text = _stations[i].Name,
                                                Type = "intermediatestop"
                                            };
                                            instructions.Insert(j, newinstr);
                                            break; //forget other stops (already visited later in route)
                                        }

                                    }
                                    lastsegment = nextsegment;
                                }
                            }
                        // insert waypoints
                        int stationnr = 0;
                        // Each instruction becomes one waypoint. Stations are used for start and
                        // stop instructions, and each intermediate stop advances to the next
                        // station.
                        foreach (var instr in instructions) 
                        {
                            var rs = _osmsharpResult.Segments[instr.Segment];
                            RouteWaypoint rwp;

                                    switch (instr.Type)
                                    {
                                        case "start":
                                            stationnr = 0;
                                            rwp = _stations[stationnr];
                                            break;
                                        case "intermediatestop":
                                            stationnr++;
                                            rwp = _stations[stationnr];
                                            break;
                                        case "stop":
                                            stationnr = _stations.Count - 1;
                                            rwp = _stations[stationnr];
                                            break;
                                        default:
                                            // Other instructions get a new hidden waypoint whose
                                            // IdParent is the segment index.
                                            rwp = new RouteWaypoint() { Lat = rs.Latitude, Lon = rs.Longitude, Flags = 0, IdParent = instr.Segment };
                                            rwp.Flags = (int)EnumsConsts.eFlags.RouteWPDontShow;
                                           
                                            break;
                                    }   
 
                                rwp.TotalMeters = rs.Distance; // Kumulierte Dist
                                rwp.TotalSeconds = rs.Time;  // Kumulierte Zeit
                                rwp.Maneuver = (int)GetManeuver(instr);
                                rwp.Info = instr.Text;
                                _resultDirectons.Add(rwp); // Directon-WP
                            }
                        }
                    else
                        {
                            if (_stations.Count == 1)
                            {
                                _resultDirectons.Add(_stations[0]);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return _resultDirectons; 
            }
            set { _resultDirectons = value; }
        }

        /// <summary>
        /// Maneuver of an instruction, turns are taken from the instruction text
        /// </summary>
        private eManeuver GetManeuver(Instruction instr)
        {
            // Types other than the four listed and turn map to Straight. A turn falls through to
            // the text checks below.
            switch (instr.Type)
            {
                case "start":
                    return eManeuver.Start;
                case "intermediatestop":
                    return eManeuver.IntermidiateDest;
                case "stop":
                    return eManeuver.Destination;
                case "roundabout":
                    return eManeuver.RoundAbout;
                case "turn":
                    break;
                default:
                    return eManeuver.Straight;
            }

            // The half-turn checks must come first, because a text containing "halb links" also
            // contains "links" and would otherwise become Left.
            if (Extensions.ContainsCaseInvariant(instr.Text, "slightlyleft") || Extensions.ContainsCaseInvariant(instr.Text, "halb links"))
                return eManeuver.HalfLeft;

            if (Extensions.ContainsCaseInvariant(instr.Text, "slightlyright") || Extensions.ContainsCaseInvariant(instr.Text, "halb rechts"))
                return eManeuver.HalfRight;

            if (Extensions.ContainsCaseInvariant(instr.Text, "left") || Extensions.ContainsCaseInvariant(instr.Text, "links"))
                return eManeuver.Left;

            if (Extensions.ContainsCaseInvariant(instr.Text, "right") || Extensions.ContainsCaseInvariant(instr.Text, "rechts"))
                return eManeuver.Right;

            return eManeuver.Straight;
        }
    }
}
