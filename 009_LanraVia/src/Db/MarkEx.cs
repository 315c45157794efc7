/*
 * Wraps stored marks in editing objects tied to a ViewModel. RouteWaypointEx and TrackpointEx
 * stand for single points and forward NeedRecalc to a parent, TrackEx keeps a lazily loaded
 * segment list, and WaypointEx adds shared-location tracking. A track reads its points from the
 * view model on first access to Track. Edits change that list and clear Mark.Summary, whose
 * emptiness marks the statistics as stale. Save writes the mark through the view model, and a full
 * track save rewrites its trackpoints. Unsaved tracks and waypoints get a random ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanraVia.Geo;
using LanraVia.Live;
using SQLite;

using Newtonsoft.Json;
using LanraVia.Exif;
using LanraVia.Maps;
using LanraVia.Cyterix;
using LanraVia.Db.Statistic;
using LanraVia.Db.Style;
using System.Linq;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// Wraps one RouteWaypoint that has no points of its own. NeedRecalc and Viewmodel come from
    /// the parent route, and Track always returns a new empty Segments.
    /// </summary>
    public class RouteWaypointEx : IMarkEx, IMarkPointEx
    {
        public IMark Mark { get; set; }

        public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.RouteWP; } }
        public Segments Track { get => new Segments(); set {; } }
        public LocationArea BoundingBox { get => new LocationArea(Mark.Coordinate()); }
        public Coordinate Startpoint { get => Mark.Coordinate(); }
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get => Parent.NeedRecalc; set => Parent.NeedRecalc = value; }
        public Int64 ID { get; set; }

        public IMarkWithPointsEx Parent { get; set; }

        public RouteWaypointEx(RouteWaypoint rwp, ViewModel viewmodel)
        {
            Mark = rwp;
            // Without a known route, a fresh RouteEx around a new Route becomes the parent. Parent
            // is therefore not null after construction, and the forwarding members work.
            Parent = new RouteEx(new Db.Route(), viewmodel);
        }

        public RouteWaypointEx(RouteWaypoint rwp, RouteEx parent_route)
        {
            Mark = rwp;
            Parent = parent_route;
        }

        public ViewModel Viewmodel { get { return Parent.Viewmodel; } set { } }
        public bool IsReadOnly { get { return Viewmodel != null && Viewmodel.IsReadOnly; } }

        public void Save(bool full_save)
        {
            // IdParent 0 means the waypoint belongs to no stored route, so nothing is written; the
            // same holds when there is no view model.
            if (Viewmodel == null || (Mark as IMarkPoint).IdParent == 0)
                return;
            Viewmodel.SaveMark(Mark);
            // After the database save, the coordinate is also written through ExifFile when
            // ExifFile.NeedSave asks for it.
            if (ExifFile.NeedSave(Mark))
                ExifFile.TrySaveCoordinate(Mark);
        }

        public LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            Vector = new LocationVector(coo, Mark.Coordinate());
        }

        /// <summary>
        /// The clone goes through the view-model constructor, so it gets a new empty parent route
        /// rather than this one.
        /// </summary>
        public IMarkEx Clone { get => new RouteWaypointEx(Mark.Clone as RouteWaypoint, Viewmodel); }
        public MouseHit MouseHit { get; set; }
    }

    // ****************************************************************************************
    public class TrackEx : IMarkWithPointsEx, IMarkEx
    {
        private Segments _track;

        public IMark Mark { get; set; }

        [JsonIgnore]
        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly { get { return Viewmodel != null && Viewmodel.IsReadOnly; } }
        public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.Track; } }
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public Int64 ID { get; set; }
        [JsonIgnore]
        public MouseHit MouseHit { get; set; }

        public override string ToString()
        {
            return "TrackEx: " + Mark?.Name;
        }

        public TrackEx(Track track, ViewModel viewmodel = null)
        {
            Viewmodel = viewmodel;
            Mark = track;
            // Only an unsaved track (Id 0) gets a random ID. With a null track, Mark?.Id is null,
            // the test is false and ID stays 0.
            if (Mark?.Id == 0)
                ID = DbExtensions.NewRandomID;
        }

        public LocationArea BoundingBox { get => Track.BoundingBox; }
        public Coordinate Startpoint { get => Track.FirstPoint; }

        [JsonIgnore]
        public bool NeedRecalc
        {
            get
            {
                // Statistics count as stale only when points are loaded, at least one exists and
                // Summary is empty. An unloaded track never reports NeedRecalc.
                return _track != null && _track.Count > 0 && string.IsNullOrEmpty(Mark.Summary);
            }
            set
            {
                // Assigning any value clears Summary and marks the loaded segments dirty; when
                // nothing is loaded, only Summary changes.
                Mark.Summary = null;
                _track?.SetDirty();
            }
        }


        public void Save(bool full_save)
        {
            // Without a view model or a category, the track is not stored.
            if (Viewmodel == null || Mark.IdCat == 0)
                return;
            // SaveMark returns the row id, which gives a new track its Id before its points are
            // written.
            Mark.Id = Viewmodel.SaveMark(Mark);
            if (full_save && Mark.Id != 0)
                SaveAndRenumberPoints();
            if (this.ID != 0)
                this.ID = 0;
        }

        private void SaveAndRenumberPoints()
        {
            if (Mark.Id == 0)
                return;
            // All stored points of the track are deleted before the renumbered copies are added,
            // so old and new rows do not pile up for this track.
            Viewmodel.DeleteTrackpoints(Mark.Id, DeleteMode.Delete);
            var renum = Track.GetRenumberedList(Mark.Id);
            Viewmodel.SavePointsAdd<Trackpoint>(renum);
        }

        public string Summary { get => Viewmodel.GetSummary(Mark); }
        /// <summary>
        /// Reads only the cached list, so it returns 0 for a track whose points are not loaded yet,
        /// unlike CountPoints.
        /// </summary>
        public int PointsCount { get { return (_track != null) ? _track.CountPoints : 0; } }

        /// <summary>
        /// Exposes Track to JSON, since Track itself is JsonIgnore. The setter casts, so the
        /// assigned list must be a Segments.
        /// </summary>
        public List<LanraVia.Geo.Segment> _trackOnlyForJson { get => Track; set => Track = (Segments)value; }

        [JsonIgnore]
        public Segments Track
        {
            get
            {
                // Loading happens once. A stored track (Id above 0) with a view model reads its
                // segments from it, and anything else starts empty. Assigning null makes the next
                // get load again.
                if (_track == null)
                {
                    if (Viewmodel != null && Mark?.Id > 0)
                        _track = Viewmodel.GetSegments(Mark);
                    else
                        _track = new Segments();
                }
                return _track;
            }
            set
            {
                _track = value;
            }
        }

        public void UpdaeStatistik()
        {
            StatsManager.UpdateTrackStatistic(Mark, Track);
        }

        public TrackpointEx AppendPoint(Coordinate point, bool fp, int tracklogresolution, bool recalcstatistic = false, Trackpoint copyinfolinksfrom = null)
        {
            // TracklogResolutionNewPosition decides whether the point is kept under the given
            // resolution. When it is not, nothing changes and null is returned.
            if (Calculations.TracklogResolutionNewPosition(point, tracklogresolution))
            {
                // With a view model, AddTrackPoint creates the point and gets !recalcstatistic as
                // its last argument; without one, only an in-memory Trackpoint is made.
                var newpoint = (Viewmodel != null) ? Viewmodel.AddTrackPoint(Mark as Track, point, fp, !recalcstatistic)
                    : new Trackpoint() { Coordinate = point, Fp = fp };
                if (copyinfolinksfrom != null)
                {
                    newpoint.Info = copyinfolinksfrom.Info;
                    newpoint.Links = copyinfolinksfrom.Links;
                    newpoint.Flags = copyinfolinksfrom.Flags;
                }

                Track.AddPoint(newpoint);

                // Recalculating adds the point to the statistics incrementally and saves the mark.
                // Otherwise a computed Summary is cleared and the mark is saved, so in a run of
                // appends only the first one after a recalculation writes the mark.
                if (recalcstatistic)
                {
                    StatsManager.UpdateTrackStatisticAddNewPoint(this);
                    Save(false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(Mark.Summary))
                    {
                        Mark.Summary = null;
                        Save(false);
                    }
                }
                return new TrackpointEx(newpoint, this);
            }
            return null;
        }

        public TrackpointEx InsertPoint(Trackpoint trp, int insert_at)
        {
            // The point is cloned, so the caller's object keeps its own IdParent. The insert
            // happens in memory only and flags the statistics as stale.
            Trackpoint t = trp.Clone as Trackpoint;
            t.IdParent = this.Mark.Id;
            this.Track.InsertPoint(t, insert_at);
            NeedRecalc = true;
            return new TrackpointEx(t, this);
        }

        public Geo.LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            if (Viewmodel == null) return;
            Vector = new LocationVector(coo, Track.FirstPoint);
        }

        /// <summary>
        /// The copy gets cloned segments but shares the TourPlanner object with this track.
        /// </summary>
        public IMarkEx Clone { get => new TrackEx(Mark.Clone as Track, Viewmodel) { Track = Track.Clone, TourPlanner = TourPlanner }; }
        [JsonIgnore]
        public MoreData MoreData { get; set; }
        [JsonIgnore]
        public ITourPlanner TourPlanner { get; set; }

        public void AddPoint(IMarkPoint point)
        {
            AddPoint(point, Int32.MaxValue);
        }

        public bool AddPoint(IMarkPoint point, int insert_at)
        {
            if (point != null)
            {
                var t = DbExtensions.ToTrp(point);
                // An index inside the current list inserts. Past the end, a non-trackpoint is
                // appended through AppendPoint with resolution 0, keeping its info, links and
                // flags, while a trackpoint goes straight into the in-memory list. With 10 points,
                // insert_at 3 inserts and Int32.MaxValue appends.
                if (insert_at < this.Track.CountPoints)
                    InsertPoint(t, insert_at);
                else if (!(point is Trackpoint))
                    AppendPoint(point.Coordinate, false, 0, false, t);
                else
                    this.Track.AddPoint(t);
                return true;
            }
            // This returns false only when no point is given.
            return false;
        }

        public void RemovePoints(List<IMarkPoint> points)
        {
            if (points == null || points.Count == 0)
                return;

            // sqlite, remove from db
            var ids = points.Select(p => p.Id);
            var s = string.Join(",", ids);
            String sql = String.Format("DELETE FROM Trackpoint WHERE [Id] IN({0})", s);
            // If the delete removed no row, the in-memory list is left as it is.
            if (Viewmodel.GetConenction().Execute(sql) == 0)
                return;

            var pos = points.Min(p => p.Pos);
            // For rows of this track at or after the lowest removed position, pos becomes 1 plus
            // the count of rows with a smaller id. For example, with ids 5, 6, 7 and 8 at pos 1 to
            // 4, removing 6 gives id 7 pos 2 and id 8 pos 3.
            sql = String.Format("UPDATE Trackpoint SET pos= (( SELECT COUNT(*) FROM Trackpoint AS Previous WHERE idparent={0} AND Previous.id < Trackpoint.id )+1) WHERE idparent={1} AND pos>={2}",
                this.Mark.Id, this.Mark.Id, pos);
            Viewmodel.GetConenction().Execute(sql);
            // now for memory list
            Track.RemovePoints(points);
            // The in-memory list follows the same removal and is renumbered as well.
            Track.RenumberPos();
        }

        public void ClearPoints()
        {
            // Clears only the loaded list; stored points are untouched.
            Track.Clear();
        }

        public void ReloadAfterChange()
        {
        }

        public int CountPoints()
        {
            // Reading Track here loads the points when they are not loaded yet.
            if (this.Track != null)
                return this.Track.CountPoints;
            else
                return 0;
        }

    }

    // ****************************************************************************************
    public class TrackpointEx : IMarkEx, IMarkPointEx
    {
        [Obsolete("Use this from now on: TrackpointEx(Trackpoint point, TrackEx parenttrack)")]
        public TrackpointEx(Trackpoint point, ViewModel viewmodel)
        {
            Mark = point;
            Viewmodel = viewmodel;
        }

        public TrackpointEx(Trackpoint point, TrackEx parenttrack)
        {
            Mark = point;
            Parent = parenttrack;
            Viewmodel = parenttrack.Viewmodel;
        }

        public ViewModel Viewmodel { get; set; }
        public IMark Mark { get; set; }
        public Int64 ID { get; set; }
        public IMarkWithPointsEx Parent { get; set; }
        public bool NeedRecalc
        {
            get => Parent.NeedRecalc;
            set => Parent.NeedRecalc = value;
        }
        public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.Trackpoint; } }
        public bool IsReadOnly { get { return Viewmodel != null && Viewmodel.IsReadOnly; } }
        public LocationArea BoundingBox { get => new LocationArea(Mark.Coordinate()); }
        public Coordinate Startpoint { get => Mark.Coordinate(); }

        public void Save(bool full_save)
        {
            if (full_save && Parent != null)
                Parent.Track = null; // reload all points
            // Needs Viewmodel; the point itself is written by SavePoint whether or not the save is
            // full.
            Viewmodel.SavePoint(Mark as IMarkPoint);
        }

        public string PointDistInfo(IMarkEx otherpoint)
        {
            Trackpoint tp = Mark as Trackpoint;
            string ret = tp.ToString();
            if (otherpoint is TrackpointEx && this.Parent == (otherpoint as IMarkPointEx).Parent) // wichtig, only if same parent
            {
                Trackpoint p2 = otherpoint.Mark as Trackpoint;
                if (tp.Pos != p2.Pos)
                {
                    // The gap is the absolute difference of the two points' TotalMeters and
                    // TotalSeconds. For example, 1200 at #3 and 2000 at #7 give 800 m in either
                    // order.
                    double dist = Math.Abs(p2.TotalMeters - tp.TotalMeters);
                    double dura = Math.Abs(p2.TotalSeconds - tp.TotalSeconds);
                    // Both differences being zero is treated as missing data rather than as
                    // identical points.
                    if (dist > 0 || dura > 0)
                    {

                        string line = string.Format("#{0} <-> #{1}: {2}, {3}", tp.Pos, p2.Pos, Units.ToStringDist(dist, false), Units.ToStringDuration(dura));
                        HelperX.AddLine(ref ret, line);
                    }
                    else
                    {
                        string line = "Time and dist not available, pls recalc track";
                        HelperX.AddLine(ref ret, line);
                    }
                }
            }
            return ret;
        }

        // dummy
        public Segments Track { get; set; }
        /// <summary>
        /// Hidden, Name2, Vector and SetVectorStart throw NotSupportedException for a single
        /// trackpoint.
        /// </summary>
        public bool Hidden { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string Name2 { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public LocationVector Vector { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public IMarkEx Clone => new TrackpointEx(Mark.Clone as Trackpoint, Parent as TrackEx);

        public MouseHit MouseHit { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            throw new NotSupportedException();
        }
    }

    // ****************************************************************************************
    public class WaypointEx : IMarkWithPointsEx, IMarkEx, INotifyPropertyChanged
    {
        private bool _hidden;
        public IMark Mark { get; set; }
        [JsonIgnore]
        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly { get { return Viewmodel != null && Viewmodel.IsReadOnly; } }
        public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.Waypoint; } }
        [JsonIgnore]
        public Segments Track { get => new Segments(); set {; } } // dummy
        public LocationArea BoundingBox { get => new LocationArea(Mark.Coordinate()); } // dummy
        public Coordinate Startpoint { get => Mark.Coordinate(); } // dummy
        public bool Hidden
        {
            get
            {
                return _hidden;
            }
            set
            {
                if (value != _hidden)
                {
                    _hidden = value;
                    NotifyPropertyChanged("Hidden");
                }
            }
        }
        public string LegendFile { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public Int64 ID { get; set; }

        public WaypointEx()
        {
        }

        public WaypointEx(IMark wp, ViewModel viewmodel = null)
        {
            Viewmodel = viewmodel;
            Mark = wp;
            // Mark must not be null here; an unsaved waypoint (Id 0) gets a random ID.
            if (Mark.Id == 0)
                ID = DbExtensions.NewRandomID;
        }

        public WaypointEx(IMark wp, ViewModel viewmodel, Int64 id)
        {
            Viewmodel = viewmodel;
            Mark = wp;
            ID = id;
        }

        public void Save(bool full_save)
        {
            if (Viewmodel == null || Mark.IdCat == 0)
                return;

            // int.MinValue is the sign bit of Flags. When it is set, a new waypoint with this
            // coordinate and name is saved into the same category instead of this mark, and the
            // shared track and EXIF steps are skipped.
            if (Mark.Flags.IsFlagSet(int.MinValue))
            {
                var wpnew = (this.Mark as IMarkPoint).Coordinate.ToWp(this.Mark.Name);
                wpnew.IdCat = Mark.IdCat;
                Viewmodel.SaveMark(wpnew);
                return;
            }
            Viewmodel.SaveMark(Mark);

            // Only a full save of a shared location extends its tracklog.
            if (full_save && IsSharedLocation)
                SaveSharedLocationTrack();

            if (ExifFile.NeedSave(Mark))
                ExifFile.TrySaveCoordinate(Mark);
        }

        /// <summary>
        /// The Poi's Id becomes ID. With no view model, Save writes nothing until one is assigned.
        /// </summary>
        public static IMarkEx FromSerializedPoi(Poi poi)
        {
            var wp = CyterixHelper.ToWP(poi) as IMark;
            return new WaypointEx(wp, null, poi.Id);
        }

        public Poi ToPoi()
        {
            return CyterixHelper.ToPoi(Mark as Waypoint, ID);
        }

        public bool IsSharedLocation { get => (Mark as Waypoint).IsSharedLocation; }

        [JsonIgnore]
        public TrackEx SharedLocationTrackEx { get; private set; }
        [JsonIgnore]
        public Track SharedLocationTrack { get; private set; }
        [JsonIgnore]
        public Coordinate SharedLocationDest { get; set; }

        private void SaveSharedLocationTrack()
        {
            // While the SharedTrack flag is set, the first call fetches or creates a track named
            // from the mark and today's date, with red and white colors and the shared-tracklog
            // style. Each call then appends the current coordinate with statistics recalculated,
            // which also saves that track.
            if ((this.Mark.Flags.IsFlagSet((int)eMarkFlags.SharedTrack)))
            {
                if (SharedLocationTrack == null)
                {
                    SharedLocationTrack = Viewmodel.GetOrCreateTrack(Mark.Name + "_" + HelperX.TodayToString(), true,
                                                                    HelperX.Argb2Color(255, 255, 0, 0), HelperX.Argb2Color(255, 255, 255, 255));
                    SharedLocationTrackEx = new TrackEx(SharedLocationTrack, Viewmodel);
                    DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.SharedTracklogStyle, SharedLocationTrack);
                }

                if (SharedLocationTrackEx != null)
                {
                    SharedLocationTrackEx.AppendPoint(Mark.Coordinate(), false, 0, true);
                }
            }
            else
            {
                // Clearing the flag drops the cached track, so setting the flag again starts a new
                // lookup.
                SharedLocationTrack = null;
                SharedLocationTrackEx = null;
            }
        }

        [JsonIgnore]
        public object SharedDestRouteLayer { get; set; }

        public RouteEx SharedDestRoute
        {
            get
            {
                // A new two-point RouteEx from the current position to the destination is built on
                // every read; without a destination the result is null.
                if (SharedLocationDest != null)
                {
                    var waypointDest = new Waypoint() { Coordinate = SharedLocationDest };
                    var rteDest = new RouteEx()
                    {
                        Mark = { Flags = (int)eMarkFlags.TemporaryDrawLocationDest + (int)eMarkFlags.Hidden + (int)eMarkFlags.Visible, Visible = true, Name = "Dest " + Mark.Name },
                        RWPs = new List<RouteWaypoint>() { (Mark as Waypoint).ToRwp, waypointDest.ToRwp }
                    };
                    return rteDest;
                }
                return null;
            }
        }

        public string GetSharedLabel(ILiveLocation server = null)
        {
            var wp = Mark as Waypoint;
            if (server == null)
                server = LiveLocation.GetServer(wp.Source);
            var label = server.GetLabel(wp);

            if (wp.Flags.IsFlagSet((int)eMarkFlags.HasSpeedVal) && wp.Speed > 1) // 1 m/s
                label += " " + Units.ToStringSpeed(wp.Speed, false);

            // The distance to the destination is appended when one is set, and the finished label
            // is also kept in SharedLabel.
            if (SharedLocationDest != null)
            {
                var dist = Calculations.CalcDistanceMeter(wp.Coordinate, SharedLocationDest);
                label += ", " + Units.ToStringDist(dist, false);
            }
            SharedLabel = label;
            return label;
        }

        [JsonIgnore]
        public string SharedLabel { get; set; }

        [JsonIgnore]
        public LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            Vector = new LocationVector(coo, Mark.Coordinate());
        }

        public IMarkEx Clone => new WaypointEx(Mark.Clone as Waypoint, Viewmodel);
        [JsonIgnore]
        public MouseHit MouseHit { get; set; }

        // observe
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [JsonIgnore]
        public MoreData MoreData { get; set; }
        [JsonIgnore]
        public ITourPlanner TourPlanner { get; set; }

        /// <summary>
        /// A waypoint holds exactly one point. Adding reports success without changing anything,
        /// and removal, clearing and reload do nothing.
        /// </summary>
        public bool AddPoint(IMarkPoint point, int insert_at = Int32.MaxValue) { return true; }
        public void RemovePoints(List<IMarkPoint> points) { }
        public void ClearPoints() { }
        public void ReloadAfterChange() { }
        public int CountPoints() { return 1; }
    }
}
