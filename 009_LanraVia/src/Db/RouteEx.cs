/*
 * Wraps a Route mark and its ordered list of route waypoints, loaded lazily from a ViewModel, and
 * handles editing, routing and saving. Editing methods take an undo snapshot, change RWPs and then
 * set NeedRecalc, which clears Mark.Summary; NeedRecalc is true whenever points exist and that
 * summary is empty. The Navi property builds a routing engine on first use from the Profile flags,
 * and changing Profile or QmrFile drops it so the next read builds a new one. CalculateAsync runs
 * that engine on a background task and, on success, restyles and renumbers the result and writes
 * the summary and statistics. Save then adopts the engine's directions as the waypoint list,
 * stores the track blob, saves the mark and, for a full save, rewrites all waypoints. IsBusyRecalc
 * blocks both a second recalculation and saving while one runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;

namespace LanraVia.Db
{
    /// <summary>
    /// PropertyChanged is raised only from the Hidden setter.
    /// </summary>
    public class RouteEx : IMarkWithPointsEx, INotifyPropertyChanged
    {
        /// <summary>
        /// Casts Mark, so every member that goes through CurrentRoute requires Mark to be a Route.
        /// </summary>
        Route CurrentRoute { get { return (Route)Mark; } }

        public override string ToString()
        {
            return "RouteEx: " + Mark?.Name;
        }

        public List<RouteWaypoint> RWPs
        {
            get
            {
                // Stays null until first read. An unsaved route (Id 0) or one without a viewmodel
                // starts with an empty list; otherwise the list is read once from the viewmodel
                // and cached until ReloadAfterChange clears it.
                if (_rwps == null)
                {
                    if (Mark?.Id == 0 ||  Viewmodel == null)
                        _rwps = new List<RouteWaypoint>();
                    else
                        _rwps = Viewmodel.GetRouteWaypoints(CurrentRoute).ToList();
                }
                return _rwps;
            }
            set
            {
                _rwps = value;
            }
        }

        public bool ContainsRwp(RouteWaypoint rwp)
        {
            // Matches either the same object or a point with the same Id and IdParent, so a
            // separately loaded copy of a stored waypoint also counts.
            return RWPs.Contains(rwp) || FindRwp(rwp) != null;            
        }

        public RouteWaypoint FindRwp(RouteWaypoint rwp)
        {
            // Returns the given object if it is in the list, else the first point with the same Id
            // and IdParent, else null. Unsaved points all have Id 0, so among those the first one
            // with the same IdParent is returned.
            return RWPs.Contains(rwp)? rwp : RWPs.Find((r) => r.Id == rwp.Id && r.IdParent == rwp.IdParent);
        }

        public IMark Mark { get; set; }
        /// <summary>
        /// Backing cache for Navi; set to null to force a new engine on the next read.
        /// </summary>
        Navi.INavi _navi;
        /// <summary>
        /// Mark this route was built to navigate to; only the navigation constructor sets it, and
        /// Save flags it with Route_HasRoute.
        /// </summary>
        IMark _navidestMark = null;
        ViewModel _navidestVm = null;
        /// <summary>
        /// First waypoint captured by GetRecalcRoute or GetBackRoute and kept across later
        /// recalculations.
        /// </summary>
        RouteWaypoint _startPoint = null;
        public string Destination;
        internal List<RouteWaypoint> _rwps = null;
        bool _hidden;
        /// <summary>
        /// Rebuilt on every read of Track.
        /// </summary>
        Segments _track;
        /// <summary>
        /// Created lazily by Undo; Save discards it, which clears the undo history.
        /// </summary>
        UndoEdit _undoEdit;

        [JsonIgnore]
        public ViewModel Viewmodel { get; set; }
        public bool IsReadOnly
        {
            get
            {
                // Without a viewmodel the route is editable.
                return Viewmodel == null ? false : Viewmodel.IsReadOnly;
            }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                return EnumsConsts.eDatatypes.Route;
            }
        }

        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                if (value != _hidden)
                {
                    _hidden = value;
                    NotifyPropertyChanged("Hidden");
                }
            }
        }
        [JsonIgnore]
        public String Name2 { get; set; }
        [JsonIgnore]   //action should be set after async naviStatus was obtained from any viewmodel
        public Action<NaviStatus> ResultAction2 { get; set; } = null;

        [JsonIgnore]
        public bool NeedFullsave { get; set; }

        public bool AutoCalcRoute
        {
            // True when the no-auto-recalc flag is clear, and always true for offroad profiles.
            get { return Mark.Flags.IsFlagNotSet((int)MarkOptionFlags.Route_NotAutoRecalcEveryTime) || Profile.IsOffroad; }
            set
            {
                // Offroad profiles ignore the setter, since the getter reports true for them
                // anyway. Example: onroad, set false, sets the Route_NotAutoRecalcEveryTime bit.
                if (Profile.IsOffroad == false)
                {
                    // Flags is copied to a local because a property cannot be passed by ref.
                    int flags = Mark.Flags;
                    HelperX.FlagSet(ref flags, (int)MarkOptionFlags.Route_NotAutoRecalcEveryTime, !value);
                    Mark.Flags = flags;
                }
            }
        }

        [JsonIgnore]
        public MouseHit MouseHit { get; set; }

        public string Summary
        {
            get
            {
                // Shows the empty text without waypoints. While a recalc is pending it shows the
                // recalc text plus the waypoint count. Otherwise it shows the route's stored
                // summary.
                return RWPs.Count == 0 ? AppResources.TextEmpty
                        : NeedRecalc ? (AppResources.RouteNeedRecalc + " - " + DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, RWPs.Count))
                        : Mark.Summary;
            }
        }

        #region IMarkPointEx

        /// <summary>
        /// Random temporary id given to routes whose Mark.Id is 0; Save resets it to 0 once the
        /// mark is stored.
        /// </summary>
        public long ID { get; set; }

        public Segments Track
        {
            get
            {                
                _track = new Segments() { Navi.ResultTrack };//Track always returns a new copy, don't want someone to start changing that                 
                if (RWPs.Count > 0)
                {
                    _ = _track.CountPoints;
                }

                return _track;
            }
            // Assignments are ignored; the track always comes from the Navi result.
            set { }
        }

        public Coordinate Startpoint
        {
            get
            {
                var points = RWPs.ToList();
                // Null when there are no waypoints.
                return points.Count > 0 ? points[0].Coordinate : null;
            }
        }

        /// <summary>
        /// Goes through Track, so each read builds a new Segments and may create the Navi engine.
        /// </summary>
        public LocationArea BoundingBox { get { return Track.BoundingBox; } }

        [JsonIgnore]
        public LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            // Leaves Vector unchanged when there are no waypoints.
            if (RWPs != null && RWPs.Count > 0)            
                Vector = new LocationVector(coo, RWPs[0].Coordinate);            
        }  
        #endregion

        public RouteEx()   //For serialize
        {
            // Used for deserialization; a random ID is assigned while the new Route still has Id
            // 0.
            Mark = new Route();
            if (Mark.Id == 0)
                ID = DbExtensions.NewRandomID;
        }     

        /// <summary>
        /// create route with existing one, mainly called from edit route page, time is too standard to use it as id
        /// </summary>
        public RouteEx(Route route, ViewModel viewmodel = null)
        {
            Viewmodel = viewmodel;
            Mark = route;
            // Destination keeps the route's real name, because PrepareNavi later renames the mark.
            Destination = route.Name;
            if (Mark.Id == 0)
                ID = DbExtensions.NewRandomID;
        }

        /// <summary>
        /// Builds a route to navigate to an existing mark, based on its data type: a route is
        /// cloned, a waypoint or POI becomes a one-station route, and a track becomes an offroad
        /// route that follows its points. For any other type Mark stays null.
        /// </summary>
        public RouteEx(IMark navi_dest, ViewModel dest_viewmodel, int navi_options, int moreoptions, string qmrfile) 
        {
            _navidestMark = navi_dest;
            _navidestVm = dest_viewmodel;

            EnumsConsts.eDatatypes type = DbHelper.Datatype(navi_dest);
            if (type == EnumsConsts.eDatatypes.Route)
            {
                Mark = navi_dest.Clone;
                // A cloned route keeps its own profile; the passed options apply only when it has
                // none.
                if (CurrentRoute.Profile == null)
                    CurrentRoute.Profile = new Profile((OptionFlags)navi_options, qmrfile) { MoreOptions = (MoreOptionFlags)moreoptions };
                // Waypoints are read using the original mark, not the clone.
                RWPs = dest_viewmodel.GetRouteWaypoints(navi_dest).ToList();
                return;                
            }

            if (type == EnumsConsts.eDatatypes.Waypoint || type == EnumsConsts.eDatatypes.Poi)
            {
                Mark = new Route()
                {
                    Name = navi_dest.Name,
                    Profile = new Navi.Profiles.Profile((OptionFlags)navi_options, qmrfile) { MoreOptions = (MoreOptionFlags)moreoptions }
                };
                RWPs = new List<RouteWaypoint>();               
                RwpAdd((((Waypoint)navi_dest).ToRwp));
                return;
            }

            if (type == EnumsConsts.eDatatypes.Track)
            {
                Mark = new Route()
                {
                    Name = navi_dest.Name,
                    Profile = new Navi.Profiles.Profile(OptionFlags.EngineOffroad| OptionFlags.VehicleShortest){MoreOptions = MoreOptionFlags.TempFollowTrack }
                };
                RWPs = new List<RouteWaypoint>();
                var trackpoints = dest_viewmodel.GetTrackPoints(navi_dest);
                // Only track points accepted by TracklogResolutionNewPosition with 60 become
                // waypoints, each flagged as intermediate.
                foreach (var tp in trackpoints)               
                    if (Calculations.TracklogResolutionNewPosition(tp.Coordinate, 60))
                        RwpAdd(new RouteWaypoint() { Coordinate = tp.Coordinate, Flags = (int)MarkOptionFlags.Routewp_Intermediate });                
                
                //make last wp visible
                RouteWaypoint routewp = RWPs.LastOrDefault(); 
                if (routewp != null)                
                {
                    // Clearing the intermediate flag makes the last point a visible station, named
                    // after the track.
                    routewp.Flags = 0;
                    routewp.Name = navi_dest.Name;
                }
            }
        }

        /// <summary>
        /// Turns this route into the active navigation route. It binds to the GPS viewmodel, keeps
        /// the real name in Destination before renaming the mark, applies a translucent blue style
        /// (ARGB alpha 60), moves the route into the active-routes category and puts the current
        /// position first.
        /// </summary>
        public void PrepareNavi(Waypoint start, ViewModel gpsonline_viewmodel, bool restart, bool hasinternet)
        {
            Viewmodel = gpsonline_viewmodel;
            Destination = Mark.Name;            

            IMarkStyle istyle = (IMarkStyle)Mark ;
            istyle.Color1 = HelperX.Argb2Color(60, 0, 0, 255);
            istyle.Color2 = 0;
            istyle.Size1 = 300;
            istyle.Flagstyle = 2;

            Mark.Name = "Active Route";
            Mark.Visible = true;
            Mark.IdCat = Viewmodel.ActiveRoutesCategorieId;
            Mark.Flags |= (int)MarkOptionFlags.Route_NotVisibleStart;

            RouteWaypoint rwpStart =  start.ToRwp;
            if (restart)
            {
                rwpStart.Name = "Restart";
                rwpStart.Size1 = 10;
                rwpStart.Flagstyle = 2;
            }

            // The start is inserted at index 0 without renumbering Pos; RenameStations does that
            // after the next successful calculation.
            RWPs.Insert(0, rwpStart);

            // after restart of a navi, recalc would change directions if using google/bing/here/zennetia and no internet
            if (Profile.NeedInternetForRecalc && hasinternet == false && !string.IsNullOrEmpty(Mark.Summary))
                if ((Navi.ResultDirectons?.Count > 2) && Navi.ResultTrack?.Count > 2)
                {
                    // Returning here skips NeedRecalc, so the previous directions and track are
                    // kept. This needs an engine that requires internet, no connection, a stored
                    // summary, and more than two directions and track points.
                    Mark.Summary += " (no internet, can't get start, just go...!)";
                    return;
                }           

            // Clears the summary and, because Viewmodel is set above, resets Navi.Status.ResultOk.
            NeedRecalc = true;
        }      

        public RouteEx CloneReverted()
        {
            // Clone deep-copies the waypoints, so reversing the copy leaves this route unchanged.
            RouteEx rtx = Clone as RouteEx;
            rtx.RevertPoints();
            return rtx;
        }

        #region Recalc an Route
        public RouteEx GetRecalcRoute()
        {
            // The new route has no viewmodel, so setting NeedRecalc on it does not touch any Navi
            // status.
            RouteEx rtx = new RouteEx((Route)Mark.Clone, null);
            rtx.RWPs = new List<RouteWaypoint>();
            // Index 0 is the current start and is skipped. Only relevant points whose Pos lies
            // beyond the last passed position are kept. Example: Pos 1..5 with LastRwpPosPassed 3
            // keeps the relevant points with Pos 4 and 5.
            for (int i = 1; i<PointsCount; i++)
            {
                if (RWPs[i].Pos > Navi.Status.LastRwpPosPassed && RWPs[i].IsRelevant)  //ist es ein Station mit Infos ?
                    rtx.RwpAdd(RWPs[i].Clone as RouteWaypoint);
            }
            // Remembered on the first call only, so later recalculations keep the original start,
            // not the latest position.
            if (_startPoint == null)
                _startPoint = RWPs.FirstOrDefault();            

            rtx._startPoint = _startPoint.Clone as RouteWaypoint;

            rtx.NeedRecalc = true;
            return rtx;
        }
        #endregion

        [Obsolete("only used qvm, use CloneReverted instead")]
        public RouteEx GetBackRoute(bool useall)
        {
            RouteEx rtx = new RouteEx((Route)Mark.Clone,null);
            rtx.RWPs = new List<RouteWaypoint>();

            // useall copies every waypoint; otherwise the route back holds just the remembered
            // start.
            if (useall)
            {
                for (int i = 0; i< PointsCount; i++)
                    rtx.RwpAdd(RWPs[i].Clone as RouteWaypoint);
            }
            else
            {
                if (_startPoint == null)
                    _startPoint = RWPs[0];

                rtx.RwpAdd(_startPoint.Clone as RouteWaypoint);
            }
            if (rtx.RWPs.Count > 0)
            {
                // The name comes from the first point before reversing, which is the original
                // start.
                rtx.Destination = string.Format(AppResources.NaviRouteBack, rtx.RWPs[0].Name);
                rtx.RWPs.Reverse();
            }
            return rtx;
        }

        public bool NeedRecalc
        {
            get
            {
                // Derived from state, not stored: points exist and the route summary is empty.
                return PointsCount > 0 && (string.IsNullOrEmpty(Mark.Summary));
            }
            set
            {
                // The summary is cleared for either value. With true and a viewmodel, ResultOk is
                // also reset, so Calculate does not reuse the old result.
                Mark.Summary = string.Empty;
                if (value && Viewmodel != null)
                    Navi.Status.ResultOk = false;
            }
        }

        public double LengthMeter
        {
            get
            {
                // TotalMeters of the last point is filled by the routing engine; 0 without points.
                return RWPs == null || PointsCount == 0 ? 0 
                    : RWPs[PointsCount - 1].TotalMeters; 
            }
        }

        public int PointsCount
        {
            get
            {
                return RWPs == null ? 0 : RWPs.Count;
            }
        }

        public int LengthQuickMeter
        {
            get
            {
                if (RWPs.Count < 2) return 0;

                // Straight-line distance from first to last point, ignoring every point between; a
                // loop that ends at its start gives 0.
                return (int)Calculations.CalcDistanceMeter(RWPs[0].Coordinate, RWPs[RWPs.Count - 1].Coordinate);
            }
        }

        public void AddRouteWp(RouteWaypoint new_rwp, bool undo = true)
        {
            if (undo)
                Undo.SaveState(this);

            // Default name is the next count in three digits: with 4 points the new one is named
            // "005".
            if (string.IsNullOrEmpty(new_rwp.Name))
                new_rwp.Name = (RWPs.Count + 1).ToString("000");
            
            // A Pos of 0 becomes the next position; the point is always appended at the end.
            if (new_rwp.Pos == 0)
                new_rwp.Pos = PointsCount + 1;

            RwpAdd(new_rwp);

            NeedRecalc = true;
        }

        public bool MoveRouteWp(RouteWaypoint rwp, Coordinate coo)
        {
            foreach (RouteWaypoint w in RWPs)
                if (w.Equals(rwp))
                {
                    // The undo snapshot is taken before the coordinate changes, so undo restores
                    // the old position.
                    Undo.SaveState(this);

                    w.Coordinate = coo;
                    // Stored points (Id not 0) are persisted immediately; unsaved ones only change
                    // in memory.
                    if (rwp.Id != 0)
                        Viewmodel.SavePoint(rwp);

                    NeedRecalc = true;
                    return true;
                }
            // False when the point is not in this route.
            return false;
        }


      



        /// <summary>
        /// update rwp[0] to show TextStart when new recalc occurs
        /// </summary>        
        public void SetStartInstruction()
        {
            // Needs a next point to compute the heading. The course from the first to the second
            // point is turned into a compass word and set into the walking or driving start text.
            if (RWPs.Count >= 2)
            {
                RouteWaypoint rwp0 = RWPs[0];
                double deg = Calculations.CalcCourse(rwp0.Coordinate, RWPs[1].Coordinate);
                string information = Profile.IsWalking ? AppResources.NaviStartWalking : AppResources.NaviStartDriving;
                rwp0.Info = string.Format(information, Units.ToStringCourseWindrose(deg));
                rwp0.Maneuver = (int)eManeuver.Start;
            }
        }

        public void RevertPoints()
        {
            // With fewer than two points the order and maneuvers stay unchanged.
            if (RWPs.Count < 2) return;
            RWPs.Reverse();
            RWPs.First().Maneuver = (int)eManeuver.Start;
            RWPs.Last().Maneuver = (int)eManeuver.Destination;
            NeedRecalc = true;
        }

        

        public async Task<bool> OptimizeStationOrder(ReportProgressDelegate progress)
        {
            // A temporary route uses the Graphhopper engine with the optimize option. It keeps
            // only the vehicle bits and the MoreOptions of the current profile.
            Route route = new Route()
            {
                Profile = new Navi.Profiles.Profile(OptionFlags.NoFlags, "")
                { MoreOptions = Profile.MoreOptions | MoreOptionFlags.OptionOptimize, Flags = (Profile.Flags & OptionFlags.VehicleMask) | OptionFlags.EngineGraphhopper }
            };
            RouteEx rtx1 = new RouteEx(route, null);
            // Only relevant stations are sent, so intermediate navigation points do not take part
            // in the reordering.
            rtx1.RWPs = RouteEx.JustStations(RWPs);
            if (rtx1.RWPs.Count<4)
            {
                progress("Need at least 4 station", eReportStatus.Done);
                return false;
            }
            NaviStatus status = await rtx1.CalculateAsync(progress, false);
            if (status.ResultOk)
            {
                // The engine's result order becomes the new station order. Intermediate points are
                // dropped, so the route must be recalculated with its own profile.
                RWPs = RouteEx.JustStations(rtx1.Navi.ResultDirectons);

                NeedRecalc = true;
                progress("", eReportStatus.Done);
                return true;
            }
            return false;
        }




        /// <summary>
        /// insertindex counts stations (relevant points), not list entries; -1 or a value past the
        /// end appends. deletesource tells the caller to delete the source mark. It stays true only
        /// when moving a point that does not come from this route.
        /// </summary>
        public bool InsertOrMove(IMark point, int insertindex, bool movepoint, out bool deletesource)
        {
            deletesource = movepoint;  // else also delete the calling point after insert            
            RouteWaypoint rwp_to_move = null;
            if (movepoint)
            {
                List<RouteWaypoint> stations = this.JustStations();
                RouteWaypoint rwp = point as RouteWaypoint;
                RouteWaypoint rwp_station = rwp == null ? null : stations.Find((r) => r.Id == rwp.Id && r.IdParent == rwp.IdParent);
                if (rwp_station != null)
                {
                    int sourceIdx = stations.IndexOf(rwp_station);
                    // Removing the source shifts later stations down by one, so a target after it
                    // is decremented. Example: stations A,B,C,D; moving A to 3 becomes 2 after
                    // removal and gives B,C,A,D.
                    if (sourceIdx < insertindex)
                        insertindex--;
                    // Dropping the point back at its own place changes nothing and reports false.
                    if (sourceIdx == insertindex)
                        return false;

                    RWPs.Remove(rwp_station);
                    rwp_to_move = rwp;
                    deletesource = false;
                }                
            }
            if (rwp_to_move == null)
            {
                rwp_to_move = point.ToRwp();
            }
            if (rwp_to_move != null)
            {                
                List<RouteWaypoint> stations = this.JustStations();
                // Past the last station (or with none), the point is appended with AddRouteWp;
                // otherwise it is inserted before the target station. Neither path takes an undo
                // snapshot here.
                if (stations.Count == 0 || insertindex == -1 || insertindex >= stations.Count)
                    AddRouteWp(rwp_to_move, false);
                else
                    InsertNewStation(rwp_to_move, insertindex, false);

                return true;
            }
            else
            {
                return false;
            }            
        }

        public RouteWaypoint InsertNewStation(RouteWaypoint rwp, int insert_at_station_idx, bool undo = true)
        {
            // Maps a station index to a list index and inserts before that station, so
            // intermediate points before it stay in place. The index must be below the station
            // count.
            RouteWaypoint line_return = JustStations()[insert_at_station_idx];
            int i = RWPs.IndexOf(line_return);

            return InsertRouteWp(rwp,  i, undo);
        }

        public RouteWaypoint InsertRouteWp(RouteWaypoint rwp,  int insert_at, bool undo = true)
        {
            if (undo)
                Undo.SaveState(this);

            // A clone is inserted and returned; the caller's object is not added.
            RouteWaypoint new_rwp = (RouteWaypoint)rwp.Clone;            
            if (insert_at >= PointsCount)
            {
                RwpAdd(new_rwp);
            }
            else
            {
                RWPs.Insert(insert_at, new_rwp);
            }
            // Saving and renumbering happen only with undo; InsertOrMove passes false and leaves
            // that to the caller.
            if (undo)
                SaveAndRenumberPoints();

            NeedRecalc = true;

            return new_rwp;
        }



        public void MovePosition(RouteWaypoint rwp, int delta_pos)
        {
            // Pos is 1-based and must match the list order, which SaveAndRenumberPoints restores.
            // Example: Pos 2 with delta -1 gives 1, so the point moves to index 0.
            int newpos =  rwp.Pos + delta_pos;
            if (ContainsRwp(rwp) && newpos > 0 && newpos <= RWPs.Count)
            {
                Undo.SaveState(this);
                RouteWaypoint held = FindRwp(rwp);
                RWPs.Remove(held);
                RWPs.Insert(newpos-1, held);
                NeedRecalc = true;

                SaveAndRenumberPoints(); //renumber others
            }
        }

        UndoEdit Undo
        {
            get
            {
                if (_undoEdit == null)
                    _undoEdit = new UndoEdit(this);
                return _undoEdit;
            }
        }     
        public bool CanUndo
        {
            get
            {
                return Undo.CanUndo;
            }
        }

        public void UndoLast()
        {
            // Only a successful undo triggers recalc and saving the restored list.
            if (Undo.UndoLast())
            {
                NeedRecalc = true;
                SaveAndRenumberPoints();
            }
        }

        public bool DeleteRouteWp(RouteWaypoint rwp)
        {
            // A snapshot is taken before removal so the deletion can be undone.
            if (ContainsRwp(rwp))
            {
                Undo.SaveState(this);
                RWPs.Remove(FindRwp(rwp));
                SaveAndRenumberPoints();
                NeedRecalc = true;
                return true;
            }
            return false;
        }

        public async Task<bool> DeletePoints(Selection selection)
        {
            // The count before and after shows whether anything matched. No undo snapshot is taken
            // here, and nothing is saved when nothing was removed.
            int oldCount = RWPs.Count;
            foreach (IMarkEx mrkrEx in selection)
            {
                RouteWaypoint rwp = FindRwp(mrkrEx.Mark as RouteWaypoint);
                if (rwp!=null)
                    RWPs.Remove(rwp);
            }
            if (oldCount>RWPs.Count)
            {
                SaveAndRenumberPoints();
                NeedRecalc = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set while an engine is calculating; Save and both calculate methods return early while
        /// it is true.
        /// </summary>
        public bool IsBusyRecalc { get; private set; }

        [Obsolete("Use CalculateAsync() in LANRAVIA, and QvmXF.Navi.NaviStarter.Calculate in QVM")]
        public void Calculate(Action<NaviStatus> resultaction, bool async)
        {
            if (IsBusyRecalc)
                return;

            // The callback first updates IsBusyRecalc from the status, so the Save inside it runs
            // once the status is no longer busy. Both the passed action and ResultAction2 receive
            // every status.
            Navi.StatusAction = (NaviStatus result) =>
            {
                IsBusyRecalc = result.IsBusy;

                if (result.ResultOk)
                {
                    CurrentRoute.Summary = result.ResultSummary;
                    result.CopyStatistics(CurrentRoute);
                    Save(true);
                }

                if (resultaction != null)
                    resultaction(result);

                if (ResultAction2 != null)
                    ResultAction2(result);
            };

            // An existing successful result is reported without recalculating.
            if (Navi.Status.ResultOk)
            {
                if (resultaction != null)
                    resultaction(Navi.Status);
                return;
            }

            IsBusyRecalc = true;
            this.Navi.CalcRoute(RWPs, Profile);            
        }

        public async Task<NaviStatus> CalculateAsync(ReportProgressDelegate progress, bool quickcalc = false)
        {
            // A call during a running calculation returns NaviStatus.Empty at once.
            if (IsBusyRecalc)
                return NaviStatus.Empty;

            NaviStatus result = null;

            IsBusyRecalc = true;
            // Removing the callback stops the obsolete Calculate handler from also saving this
            // result.
            Navi.StatusAction = null;

            await Task.Run(async () =>
            {
                try
                {
                    Profile p = Profile; //copy
                    p.QuickCalc = quickcalc;
                    result = await Navi.CalcRouteAsync(RWPs, p, progress);
                    if (result.ResultOk)
                    {
                        // On success the direction points are restyled and the waypoints
                        // renumbered. The route summary and statistics are updated and
                        // NeedFullsave is set so the next Save rewrites every point; nothing is
                        // saved here.
                        SymbolsFromManeuver();
                        RenameStations();
                        CurrentRoute.Summary = result.ResultSummary;
                        result.CopyStatistics(CurrentRoute);

                        NeedFullsave = true;
                        progress?.Invoke(result.ResultSummary, eReportStatus.AutoClose10);
                    }
                    else
                    {
                        string error = result.IsError ? result.Error.Message : "Could not recalc route " + result.ResultSummary;
                        progress?.Invoke(error, eReportStatus.AutoClose10);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are not rethrown; they are returned inside the status, and the
                    // busy flag is cleared afterwards.
                    result = new NaviStatus() { Error = ex };
                    progress?.Invoke("", eReportStatus.Error);
                }
            });

            IsBusyRecalc = false;
            return result;
        }

        public void ApplyAndCalcOffroadProfile()
        {
            Profile = Profile.CreateOffroadProfile;           
            // Assigning Profile drops the cached engine, so this calculation uses a new offroad
            // engine.
            CalculateAsync(ReportProgressHelper.DummyReportProgress);
        }
       
        #region symbols
        #region point symbols for every turn
        //online route-> get symbols from maneuvers
        void SymbolsFromManeuver()
        {            
            List<RouteWaypoint> results = this.Navi.ResultDirectons;
            // Only points whose style is empty or equals a default route style are restyled, so
            // styles set by the user are kept. Start and destination styles follow the first and
            // last point. Intermediate destinations and points with Flags 0 get the waypoint style
            // (the Garmin shape variant for intermediate points). Every other turn gets the
            // waypoint style plus its maneuver symbol.
            if (results.Count == 0)   //found no any onroad route
                return;

            results.First().Maneuver = (int)eManeuver.Start;
            results.Last().Maneuver = (int)eManeuver.Destination;
            
            IMarkStyle startstyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteStartWpStyle);
            IMarkStyle normalwpstyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyle);
            IMarkStyle normalwpstyle2 = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyleGarminShp);
            IMarkStyle deststyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteDestinationWpStyle);
            foreach (RouteWaypoint m in results.Where(e => e.IsEmpty() || e.IsSame(startstyle) || e.IsSame(normalwpstyle) || e.IsSame(deststyle) || e.IsSame(normalwpstyle2)))
            {
                if (m.Maneuver == (int)eManeuver.Start)
                    startstyle.CopyStyleToMark(m);
                else if (m.Maneuver == (int)eManeuver.Destination)
                    deststyle.CopyStyleToMark(m);
                else if (m.Maneuver ==(int)eManeuver.IntermidiateDest || m.Flags == 0)
                {
                    if (m.IsIntermediatePoint)
                        normalwpstyle2.CopyStyleToMark(m);
                    else
                        normalwpstyle.CopyStyleToMark(m);
                }
                else
                {
                    normalwpstyle.CopyStyleToMark(m);
                    m.Symbol = ManeuverSymbols.GetSymbol((eManeuver)m.Maneuver);
                }
            }
        }
        #endregion

        void RenameStations_new_not_so_good()
        {
            for (int i = 0; i < RWPs.Count; i++)
            {
                RouteWaypoint rwp = RWPs[i];
                rwp.Pos = i + 1;
                if (PlatformDependant.IsLanraVia)
                {
                    if (string.IsNullOrEmpty(rwp.Name))
                    {
                        string newname = "";
                        if (i == 0) newname = "001";
                        else if (i == RWPs.Count - 1) newname = rwp.Pos.ToString("000");
                        else newname = RWPs[i - 1].Name;
                        while (RWPs.FirstOrDefault((w) => w.Name == newname) != null)
                            newname = newname + "_1";
                        rwp.Name = newname;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(rwp.Name) || rwp.Name.EndsWith("000") || int.TryParse(rwp.Name, out int n))
                        rwp.Name = rwp.Pos.ToString("000");
                }
                rwp.IdParent = this.Mark.Id;
                rwp.Id = 0;
            }
        }

        void RenameStations()
        {
            // Pos becomes 1..n in list order. Empty, numeric, "000"-ending or map-title names are
            // replaced by the position, so a third point named "007" becomes "003" while "Harbor"
            // is kept. Id is reset to 0 and IdParent set to the route, so the points are stored as
            // new records.
            int pos = 0;
            foreach (RouteWaypoint rwp in RWPs)
            {
                rwp.Pos = ++pos;
                if (string.IsNullOrEmpty(rwp.Name) || rwp.Name.EndsWith("000") || int.TryParse(rwp.Name, out int n) || rwp.Name.StartsWith(AppResources.MapPageTitle + " "))
                    rwp.Name = rwp.Pos.ToString("000");

                rwp.IdParent = this.Mark.Id;
                rwp.Id = 0;
            }
        }
        #endregion
     
        public Profile Profile
        {
            get { return CurrentRoute.Profile; }
            set
            {              
                // Only a profile that differs per EqualsFull clears the summary and drops the
                // cached engine.
                if (!CurrentRoute.Profile.EqualsFull(value))
                {
                    CurrentRoute.Profile = value;
                    NeedRecalc = true;
                    this.Navi = null;
                }
            }
        }

        public string QmrFile
        {
            get { return CurrentRoute.Profile?.RouterDb; }
            set
            {
                // Ignored when the route has no profile or the router database is unchanged.
                if (CurrentRoute.Profile != null && CurrentRoute.Profile.RouterDb != value)
                {
                    Profile p = CurrentRoute.Profile;
                    p.RouterDb = value;
                    CurrentRoute.Profile = p;
                    NeedRecalc = true;
                    this.Navi = null;
                }
            }
        }

        [JsonIgnore]
        public INavi Navi
        {
            get
            {
                // Built on first read. NaviNone is the result when no engine flag matches. Offroad
                // is checked first, then the onroad engines in the order below, so the first
                // matching flag wins. Each engine receives the route and the current waypoint
                // list.
                if (_navi == null)
                {
                    _navi = new NaviNone();
                    try
                    {
                        if (Profile.IsOffroad)
                        {
                            _navi = new NaviOffroad((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOnroadGoogle))
                        {
                            _navi = new NaviGoogle((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineGraphhopper))
                        {
                            _navi = new NaviGraphhopper((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOnroadBing))
                        {
                            _navi = new NaviBing((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOSRM))
                        {
                            _navi = new NaviOsrm((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOnroadQMR))
                        {
                            _navi = PlatformDependant.CreateQmrNavi((Route)Mark, RWPs, QmrFile);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOnroadMicrosoft))
                        {
                            _navi = PlatformDependant.CreateHereNavi((Route)Mark, RWPs);
                        }
                        else if (Profile.HasFlag(OptionFlags.EngineOnroadZennetia))
                        {
                            _navi = PlatformDependant.CreateZennetiaNavi((Route)Mark, RWPs);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                return _navi;
            }
            set
            {
                _navi = value;
            }
        }

        #region Save and Load      
        public void Save(bool full_save)
        {
            // Skipped during recalculation, without a viewmodel, or while the route has no
            // category.
            if (IsBusyRecalc)
                return;

            if (Viewmodel == null || Mark.IdCat == 0)
                return; 

            if (NeedFullsave)
                full_save = true;

            if (_navi != null && _navi.GetType() != typeof(NaviNone))
            {
                // With a real engine result, the direction points replace the waypoints and the
                // track is stored as a blob. A changed point count forces a full save.
                if (Navi.ResultDirectons != null && Navi.ResultDirectons.Count > 0)
                {
                    if (!full_save && RWPs.Count != Navi.ResultDirectons.Count)
                        full_save = true;

                    RWPs = Navi.ResultDirectons;
                    (Mark as Route).Navitrack = Navi.ResultTrack.ToBlob();

                    // The mark navigated to is flagged as having a route and saved through its own
                    // viewmodel.
                    if (_navidestMark !=null && _navidestVm != null)
                    {
                        _navidestMark.Flags |= (int)MarkOptionFlags.Route_HasRoute;
                        _navidestMark.Modified = DateTime.Now.ToUniversalTime();
                        _navidestVm.SetDefaultCategorieIfNull(_navidestMark);
                        _navidestVm.SaveMark(_navidestMark);                        
                    }
                }
            }

            _undoEdit = null;
            // The viewmodel returns the stored Id; points are rewritten only on a full save once
            // that Id is set.
            this.Mark.Id = Viewmodel.SaveMark(Mark);            
            if (full_save && Mark.Id != 0)
                SaveAndRenumberPoints();

            // The temporary random ID is no longer needed once the mark has a stored Id.
            if (ID != 0)
                ID = 0;

            NeedFullsave = false;
        }

        void SaveAndRenumberPoints()
        {
            // Stored waypoints are deleted and then re-added after renumbering, so the stored
            // order matches the list. For an unsaved route (Id 0) only the in-memory renumbering
            // happens.
            if (Mark.Id != 0)
            {
                Viewmodel.DeleteRouteWaypoints(Mark.Id, DeleteMode.Delete);
            }
            RenameStations();
            if (Mark.Id != 0)
                Viewmodel.SavePointsAdd(RWPs);
        }
        #endregion 

        #region mapnavi compare route/list
        /// <summary>
        /// obsoleted
        /// get the station-no (avoid intermedoatepoint)
        /// </summary>
        public int GetStation_old_notused(int point_idx)
        {
            int station_no = this.Navi.ResultTrack[point_idx].Pos -1 ;
            
            if (Profile.IsOnroad)  //onroad mit streetnames kann man direktv einfach durchzaehlen, ist es offroad, dann muss das mit rwp->Directions zusammengehaengt werdfen
            {
                int max = station_no;
                station_no = 0;
                for (int i = 1; i < max; i++)
                {
                    if (Navi.ResultDirectons[i].Flags == 0)
                        station_no++;
                }
            }

            return station_no;
        }
        #endregion

        #region IMarkPointsEx
        [JsonIgnore]
        public object Tag { get; set; }

        public IMarkEx Clone
        {
            get
            {
                // Mark and waypoints are deep-copied; Viewmodel and TourPlanner are shared. A
                // clone with Id 0 gets a new random ID.
                RouteEx rtx = new RouteEx(Mark.Clone as Route, Viewmodel);
                rtx.RWPs = new List<RouteWaypoint>();
                rtx.TourPlanner = this.TourPlanner;
                foreach (var rwp in RWPs)
                    rtx.RwpAdd(rwp.Clone as RouteWaypoint);

                return rtx;
            }
        }

        internal void RwpAdd(RouteWaypoint rwp)
        {
            // Appends without naming, Pos, undo or NeedRecalc; the constructors and builders rely
            // on that.
            RWPs.Add(rwp);
        }

        /// <summary>
        /// list with all on-route points, exclude the navigation points
        /// </summary>
        public List<RouteWaypoint> JustStations()
        {
            return JustStations(RWPs);
        }

        /// <summary>
        /// list with all relevant on-route points, exclude the navigation points
        /// </summary>
        public static List<RouteWaypoint> JustStations(List<RouteWaypoint> rwps)
        {
            // Returns a new list holding the same waypoint objects, so changing a station here
            // changes the route.
            return rwps.Where((rwp) => rwp.IsRelevant).ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [JsonIgnore]
        public MoreData MoreData { get; set; }

        [JsonIgnore]
        public ITourPlanner TourPlanner { get; set; } 

        public bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue)
        {
            if (point != null)
                AddRouteWp(point.ToRwp(), false);
            return false;
        }

        public void RemovePoints(List<IMarkPoint> points)
        {
            throw new NotSupportedException();
        }

        public void ClearPoints()
        {
            // No undo snapshot is taken.
            RWPs.Clear();
            NeedRecalc = true;
        }

        public void ReloadAfterChange()
        {
            // Dropping the cache makes the next read reload from the viewmodel, or start empty for
            // an unsaved route.
            this._rwps = null;
            _ = RWPs.Count;  // force resync 
        }

        public int CountPoints()
        {
            if (RWPs != null)
                return RWPs.Count;

            return 0;
        }
    }//end public class RouteEx
}//end namespace
