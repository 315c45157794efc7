/*
 * Extension methods over the mark model. They move points, convert marks into route or track
 * points and find the first or last point of a route or track. They also compare marks, selections
 * and view models, clone marks with or without their ids and child points, and summarize selected
 * tracks or routes. Most methods branch on the runtime type of the mark or its wrapper (IMarkEx),
 * and many return null or false when the type does not fit. Two static fields hold state for the
 * whole process: a shared random generator and a counter for sequential ids.
 */
using System;
using System.Linq;
using LanraVia.Db.Statistic;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public static class DbExtensions 
    {
        /// <summary>
        /// Latitude and longitude are always copied. Altitude is copied only when it is non-zero,
        /// so a target with altitude 0 keeps the point's existing altitude.
        /// </summary>
        public static void Move(this IMarkPoint markpoint, Coordinate newlocation)
        {
            markpoint.Lat = newlocation.Latitude;
            markpoint.Lon = newlocation.Longitude;
            if (newlocation.Altitude != 0)
            { markpoint.Alt = newlocation.Altitude; }
        }

        public static bool IsFromDeletedTable(this IMarkEx markex)
        {
            // A mark without a view model, or with IdCat 0 (no category), never counts as deleted.
            if (markex.Viewmodel == null || markex.Mark.IdCat == 0) { return false; }

            Categorie cat = markex.Viewmodel.GetCategorie(markex.Mark.IdCat);
            // A category id that the view model cannot resolve is treated the same as a category
            // flagged Deleted.
            return (cat == null || cat.Deleted); 
        }


        //
        // Conversions
        //

        public static RouteWaypoint ToRwp(this IMarkPoint markpoint)
        {
            // The cast selects the IMark overload; a point that is not an IMark arrives there as
            // null and yields null.
            return ToRwp(markpoint as IMark);
        }

        public static RouteWaypoint ToRwp(this IMark mark)
        {
            // An existing route waypoint comes back as a clone, so the caller can change the
            // result without touching the source instance.
            if (mark is RouteWaypoint)
            { return ((RouteWaypoint)(mark.Clone)); }
            if (mark is Waypoint)
            { return ((Waypoint)mark).ToRwp; }
            // Any other mark needs a coordinate; marks that are not points give null.
            var markpoint = mark as IMarkPoint;
            if (markpoint == null) { return null; }
            RouteWaypoint rwp = new RouteWaypoint
            {
                Coordinate = markpoint.Coordinate,
                Info = mark.Info,
                Links = mark.Links,
                Flags = mark.Flags
            };
            // Style is copied only when the source mark carries one.
            IMarkStyle markstyle = mark as IMarkStyle;
            if (markstyle != null) { markstyle.CopyStyleToStyle(rwp); }
            return rwp;
        }

        public static Trackpoint ToTrp(this IMarkPoint markpoint)
        {
            return ToTrp(markpoint as IMark);
        }

        /// <summary>
        /// Unlike ToRwp, waypoints get no special case here and no style is copied.
        /// </summary>
        public static Trackpoint ToTrp(this IMark mark)
        {
            if (mark is Trackpoint)
            { return ((Trackpoint)(mark.Clone)); }
            var markpoint = mark as IMarkPoint;
            if (markpoint == null) { return null; }
            return new Trackpoint
            {
                Coordinate = markpoint.Coordinate,
                Info = mark.Info,
                Links = mark.Links,
                Flags = mark.Flags
            };
        }


        //
        // Object helper
        //

        public static Coordinate Coordinate(this IMark mark)
        {
            // Gives null for marks that are not points.
            return (mark as IMarkPoint)?.Coordinate;
        }

        public static Coordinate Coordinate(this IMarkEx markex)
        {
            return (markex.Mark as IMarkPoint)?.Coordinate;
        }

        public static string UidString(this IMarkEx markex)
        {
            return UID.Create(markex).ToString();
        }

        public static IMarkEx Parent(this IMarkEx markex)
        {
            // Only point wrappers have a parent; every other wrapper yields null.
            return (markex as IMarkPointEx)?.Parent;
        }

        private static System.Random _random = new System.Random();
        private static int _nextid = 0;

        /// <summary>
        /// Random.Next returns a non-negative int, and repeats are possible.
        /// </summary>
        public static int NewRandomID => _random.Next();

        /// <summary>
        /// The counter starts at 0 for each process, so the first read gives 1, the next 2, and so
        /// on.
        /// </summary>
        public static int NewNextID
        {
            get { _nextid++; return _nextid; }
        }

        public static string GetCatName2(this IMarkEx markex)
        {
            // Trim removes the joining space when one side is empty, e.g. an empty Name2 with
            // datatype text "Track" gives "Track".
            return (markex.Name2 + " " + markex.Datatype.DatatypesToString()).Trim();
        }

        /// <summary>
        /// A route gives its first waypoint wrapped with the route as parent. A track gives a new
        /// Trackpoint that holds only its first coordinate. A waypoint gives itself. An empty route
        /// or track, and any other type, gives null.
        /// </summary>
        public static IMarkEx FirstPoint(this IMarkEx markex)
        {
            if (markex is RouteEx)
            {
                var rwp = (markex as RouteEx).RWPs.FirstOrDefault();
                if (rwp != null) { return new RouteWaypointEx(rwp, markex as RouteEx); }
                return null;
            }
            else if (markex is TrackEx)
            {
                var coord = markex.Track.FirstPoint;
                if (coord != null) { return new TrackpointEx(new Trackpoint { Coordinate = coord }, markex as TrackEx); }
                return null;
            }
            else if (markex is WaypointEx)
            {
                return markex;
            }
            return null;
        }

        /// <summary>
        /// Mirrors FirstPoint, using the last waypoint or the last track coordinate.
        /// </summary>
        public static IMarkEx LastPoint(this IMarkEx markex)
        {
            if (markex is RouteEx)
            {
                var rwp = (markex as RouteEx).RWPs.LastOrDefault();
                if (rwp != null) { return new RouteWaypointEx(rwp, markex as RouteEx); }
                return null;
            }
            else if (markex is TrackEx)
            {
                var coord = markex.Track.LastPoint;
                if (coord != null) { return new TrackpointEx(new Trackpoint { Coordinate = coord }, markex as TrackEx); }
                return null;
            }
            else if (markex is WaypointEx)
            {
                return markex;
            }
            return null;
        }

        public static bool IsPoiSource(this IMarkEx markex)
        {
            return ((markex as MapEx)?.PoiSource != null);
        }

        public static bool IsMapCalibrated(this IMarkEx markex)
        {
            // Reads the calibration state of the underlying MapItem.
            return (markex.Mark as MapItem).Calibration.IsCalibrated;
        }

        public static bool IsChildOf(this IMarkEx childmarkex, IMarkEx parentmarkex)
        {
            // Marks from different view models are never related.
            if (childmarkex.Viewmodel != parentmarkex.Viewmodel) { return false; }

            // A file wrapper counts as parent of every mark in the same view model; a category is
            // parent only of marks whose IdCat equals its Id.
            if (parentmarkex is FileEx) { return true; }
            if (parentmarkex is CatEx)
            {
                return (childmarkex.Mark.IdCat == parentmarkex.Mark.Id);
            }

            return false;
        }

        public static bool IsStandardDb(this IMark mark)
        {
            return (mark is FileItem && (mark as FileItem).IsStandardDb);
        }

        public static bool IsEditable(this IMarkEx markex)
        {
            // Drawing entities are always editable; anything else must be writable and have a
            // positive Id.
            if (markex is DrawingEntityEx) { return true; }
            return (!markex.IsReadOnly && markex.Mark.Id > 0) ; 
        }

        /// <summary>
        /// Checks run in order: reference equality, then datatype, then a positive Mark.Id on
        /// either side, then a positive wrapper ID, then a non-empty name and finally a non-empty
        /// source. For example, two unsaved marks with both ids 0 and the name "A" on each are the
        /// same.
        /// </summary>
        public static bool IsSame(this IMarkEx markex, IMarkEx othermarkex)
        {
            if (markex?.Mark == null || othermarkex?.Mark == null) { return false; }
            if (markex.Equals(othermarkex)) { return true; } 
            if (markex.Datatype != othermarkex.Datatype) { return false; }
            if (markex.Mark.Id > 0 || othermarkex.Mark.Id > 0)
            {
                if (markex.Mark.Id == othermarkex.Mark.Id &&
                    markex.Mark.IdCat == othermarkex.Mark.IdCat)
                {
                    // Equal Id and IdCat are not enough; the view model names must also match.
                    return (markex.Viewmodel?.Name == othermarkex.Viewmodel?.Name);
                }
                return false;
            }
            if (markex.ID > 0 || othermarkex.ID > 0)
            {
                return (markex.ID == othermarkex.ID); 
            }

            if (!(string.IsNullOrEmpty(markex.Mark.Name))  &&
                markex.Mark.Name == othermarkex.Mark.Name)
            { return true; }

            if (!(string.IsNullOrEmpty(markex.Mark.Source)) &&
                markex.Mark.Source == othermarkex.Mark.Source)
            { return true; }

            return false;
        }

        public static bool IsSame(this IMark mark, IMark othermark)
        {
            if (mark == null || othermark == null) { return false; }
            // Once either mark has a positive Id, the Id, Name and IdCat must all match.
            if (mark.Id > 0 || othermark.Id > 0)
            {
                return (mark.Id == othermark.Id &&
                        mark.Name == othermark.Name &&
                        mark.IdCat == othermark.IdCat);
            }
            // Unsaved files match by Source. Any other unsaved mark gives false, even when it is
            // compared with itself.
            if (mark is FileItem)
            {
                return (mark.Source == othermark.Source);
            }
            return false;
        }

        public static string JoinedSummary(this Selection selection)
        {
            // Each track gets its own StatsManager, and these are joined into one running total.
            if (selection.IsTracks)
            {
                StatsManager statsman = new StatsManager();
                foreach (var track in selection)
                { statsman.Join(new StatsManager(track.Track)); }
                return DbHelper.CountRecords(EnumsConsts.eDatatypes.Track, selection.Count)
                       + ": " + statsman.Summary;
            }
            else if (selection.IsRoutes)
            {
                // A new Route is used only as an accumulator through its IStatistic interface.
                IStatistic stats = new Route();
                int countpoints = 0;
                foreach (var route in selection)
                {
                    var routestats = route.Mark as IStatistic;
                    stats.LengthMeters += routestats.LengthMeters;
                    stats.DurationSeconds += routestats.DurationSeconds;
                    countpoints += (route as RouteEx).CountPoints();
                }
                return (DbHelper.CountRecords(EnumsConsts.eDatatypes.Route, selection.Count)
                       + ": "
                       + string.Format(AppResources.TextRouteSummary,
                                       Units.ToStringDist(stats.LengthMeters),
                                       Units.ToStringDuration(new TimeSpan(0, 0, (int)stats.DurationSeconds)),
                                       countpoints));
            }
            // A selection that is neither tracks nor routes gives an empty summary.
            return string.Empty;
        }

        public static bool IsSame(this Selection selection, Selection otherselection)
        {
            if (selection == null || otherselection == null) { return false; }
            if (selection.Count != otherselection.Count) { return false; }
            // Order matters: the same marks in a different order do not match.
            for (int i = 0; i < selection.Count; i++)
            {
                if (!selection[i].IsSame(otherselection[i])) { return false; }
            }
            return true;
        }

        public static bool IsSame(this ViewModel viewmodel, ViewModel otherviewmodel)
        {
            if (viewmodel == null || otherviewmodel == null) { return false; }
            // View models match by file path under EqualCaseInvariant.
            return viewmodel.Path.EqualCaseInvariant(otherviewmodel.Path);
        }


        //
        // Clones 
        //

        public static IMarkEx FullClone(this IMarkEx markex)
        {
            // The wrapper ID, a full clone of the mark and the view model are set explicitly on
            // the clone. Because the mark's ids are kept, the copy is treated by IsSame as the
            // original.
            var newmarkex = markex.Clone;
            newmarkex.ID = markex.ID;
            newmarkex.Mark = markex.Mark.FullClone();
            newmarkex.Viewmodel = markex.Viewmodel;
            return newmarkex;
        }

        public static IMark FullClone(this IMark mark)
        {
            // Id and IdCat are carried over, and IdParent too for point marks, so the clone keeps
            // its place in the database hierarchy.
            var newmark = mark.Clone;
            newmark.Id = mark.Id;
            newmark.IdCat = mark.IdCat;
            if (newmark is IMarkPoint)
            {
                (newmark as IMarkPoint).IdParent = (mark as IMarkPoint).IdParent;
            }
            return newmark;
        }

        public static IMarkEx FullCloneFromDb(this IMarkEx markex)
        {
            // The mark is read again from the view model by Id and datatype instead of copied from
            // memory. For point wrappers, the parent is kept.
            return DbHelper.NewMarkEx(markex.Viewmodel.GetMark(markex.Mark.Id, markex.Datatype),
                                      markex.Viewmodel, null,
                                      (markex as IMarkPointEx)?.Parent);
        }

        public static IMarkEx FullCloneWithPoints(this IMarkEx markex)
        {
            var newmarkex = markex.FullClone();
            if (newmarkex is RouteEx)
            {
                (newmarkex as RouteEx).RWPs = (markex as RouteEx).RWPs.Select(r => (r.FullClone()) as RouteWaypoint).ToList();
                (newmarkex.Mark as Route).Navitrack = markex.Track.FirstOrDefault()?.ToBlob();
            }
            else if (newmarkex is TrackEx)
            {
                // For tracks, the point list is cloned through Track.Clone.
                newmarkex.Track = markex.Track.Clone;
            }
            return newmarkex;
        }


        public static bool IsSharedLocation(this IMarkEx markex)
        {
            return ((markex is WaypointEx) && (markex.Mark as Waypoint).IsSharedLocation);
        }

        public static bool IsTourNeedFullDownload(this IMarkEx markex)
        {
            if (markex is TrackEx || markex is RouteEx) 
            {
                // Flags must equal 65536 exactly, so a mark with other flag bits set as well does
                // not qualify.
                if ((markex.Mark.Flags == 65536) &&
                    !string.IsNullOrEmpty(markex.Mark.Source))
                {
                    return true;
                }
            }
            return false;
        }

        public static Connection Connection(this IMarkEx markex)
        {
            // A connection mark returns itself, and a folder returns the connection it holds.
            if (markex.Mark is Connection) return (markex.Mark as Connection);
            if (markex.Mark is FolderItem) return (markex.Mark as FolderItem).Connection;
            return null;
        }

        public static bool IsQvma(this IMarkEx markex)
        {
            var device = markex.Mark as GpsDevice;
            // The capabilities must be exactly download plus upload databases; a provider with any
            // further flag does not match.
            return (device?.ExternalDataProvider?.Capabilities ==
                    (Capabilities.DownloadDatabases | Capabilities.UploadDatabases));
        }

        public static IExternalDataProvider ExternalDataProvider(this IMarkEx markex)
        {
            // Files and GPS devices are detected by their mark type, and connections by their
            // wrapper type.
            if (markex.Mark is FileItem) { return (markex.Mark as FileItem).ExternalDataProvider; }
            else if (markex is ConnectionEx) { return (markex as ConnectionEx).ExternalDataProvider; }
            else if (markex.Mark is GpsDevice) { return (markex.Mark as GpsDevice).ExternalDataProvider; }
            return null;
        }

        #region statistics 

        public static void CopyStatistics(this IStatistic source, IStatistic dest)
        {
            dest.CountPoints = source.CountPoints;
            dest.StartTime = source.StartTime;
            dest.LengthMeters = source.LengthMeters;
            dest.DurationSeconds = source.DurationSeconds;
            // When both sides have Statistics, the source's object first takes the destination's
            // calories and sport. That object is then assigned to the destination, so the
            // destination keeps its own calories and sport while taking the rest. Reversing the
            // order would lose the destination's values, and the source object is changed as well.
            if (source.Statistics != null && dest.Statistics != null)
            {
                source.Statistics.TotalCalories = dest.Statistics.TotalCalories;
                source.Statistics.Sport = dest.Statistics.Sport; 
            }
            dest.Statistics = source.Statistics;
        }

        #endregion statistics

    }





}
