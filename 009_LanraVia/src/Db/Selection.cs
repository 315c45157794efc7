/*
 * Holds a set of selected items (IMarkEx wrappers, each with a Mark and usually a Viewmodel) and
 * answers questions about them: their common datatype, their kind, whether they can be written,
 * linked, navigated or exported. Many answers come from the first item, so list order matters. The
 * shared Datatype property is the pivot for most single-type checks: it is the first item's type
 * only when all items agree, otherwise None. Further members derive new selections, and Delete,
 * Restore, Reload and Save pass work to each item's viewmodel. Save groups items by viewmodel into
 * transactions and then reloads the parents of any point items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Maps;
using LanraVia.Files;

namespace LanraVia.Db
{
    /// <summary>
    /// The selection is itself the list, so callers add and remove items directly. Properties such
    /// as Parent, DestViewmodel, UidFirstItem and Datatype read this[0], so reordering items
    /// changes their answers.
    /// </summary>
    public class Selection : List<IMarkEx>
    {
        public CurrentMouseKeysStatus DropPointInMap { get; set; }

        /// <summary>
        /// Empty builds a new instance on every read, so a caller that adds to it never changes
        /// what another caller gets.
        /// </summary>
        public static Selection Empty { get { return new Selection(); } }
        /// <summary>
        /// Also treats a list holding only null entries as empty. For example, [null, null] gives
        /// true here while IsEmpty gives false because Count is 2.
        /// </summary>
        public static bool IsNullOrEmpty(Selection selection)
        {
            return selection == null || selection.Count == 0 || selection.TrueForAll(m => m == null);
        }

        public Selection()
        {
        }
        /// <summary>
        /// A null argument leaves the selection empty rather than holding a null entry.
        /// </summary>
        public Selection(IMarkEx markex)
        {
            if (markex != null)
                Add(markex);
        }

        public Selection(IEnumerable<IMarkEx> markex)
        {
            if (markex != null)
                AddRange(markex);
        }

        /// <summary>
        /// Wraps each plain IMark through DbHelper.NewMarkEx with the other three arguments null.
        /// AddRange enumerates the deferred Select immediately, so all wrappers are created in this
        /// constructor.
        /// </summary>
        public Selection(IEnumerable<IMark> marks)
        {
            if (marks != null)
            {
                IEnumerable<IMarkEx> markex = marks.Select(m => DbHelper.NewMarkEx(m, null, null, null));
                AddRange(markex);
            }
        }

        /// <summary>
        /// A shallow copy: the new list holds the same IMarkEx objects, so changes to an item show
        /// in both selections.
        /// </summary>
        public Selection Clone { get { return new Selection(this); } }

        /// <summary>
        /// Only the first item's parent is considered. An empty selection, or a first item without
        /// a parent, yields an empty selection, never null.
        /// </summary>
        public Selection Parent
        {
            get
            {
                if (IsEmpty) 
                    return Empty;
                IMarkEx item = DbHelper.GetParent(this[0]);
                if (item == null) 
                    return Empty;
                return new Selection(item);
            }
        }

        /// <summary>
        /// A single selected category is returned as itself. Any other non-empty selection gets a
        /// new Categorie built from the first item's IdCat and the selection's Datatype, which is
        /// None for mixed types. Only an empty selection gives null.
        /// </summary>
        public Categorie Categorie
        {
            get
            {
                if (IsSingleCategorie) 
                    return this[0].Mark as Categorie;
                if (!IsEmpty) 
                    return new Categorie{ Id = this[0].Mark.IdCat, Datatype = Datatype };
                return null;
            }
        }

        /// <summary>
        /// Makes one Selection per distinct datatype, in order of first appearance. For example,
        /// [Track, Waypoint, Track] gives two selections, [Track, Track] and [Waypoint].
        /// </summary>
        public List<Selection> GroupByDatatype()
        {
            List<Selection> list = new List<Selection>();
            foreach (EnumsConsts.eDatatypes dt in this.Select(m => m.Datatype).Distinct())
                list.Add(new Selection(this.Where(m => m.Datatype == dt)));
            return list;
        }

        // ---------------------------------------------
        // talking with DbTreemodel
        // ---------------------------------------------

        public SelectionCreator Creator { get; set; }
        public bool SentOk { get; set; }

        /// <summary>
        /// The checks run in order: empty, single category, single non-trackpoint item, then a
        /// count text. A single trackpoint therefore falls through to the count text. Any exception
        /// is swallowed and the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                if (IsEmpty)
                    return "nothing selected";

                if (IsSingleCategorie)
                    return DbHelper.GetDatabaseName(this[0], false);

                // The null-conditional makes a null first item return null instead of throwing.
                if (Count == 1 && Datatype != EnumsConsts.eDatatypes.Trackpoint)
                    return this[0]?.Mark.Name;

                return DbHelper.CountRecords(Datatype, Count);
            }
            catch (Exception)
            {
            }
            return "";
        }

        // ------------------------------------------------------------------------
        // destination for an operation like export_file, save_to_database
        // ------------------------------------------------------------------------

        public Categorie DestCategorie
        {
            // A single category is its own destination. Otherwise only basic database marks
            // resolve, by looking up the first item's IdCat in the first item's viewmodel. Mixed
            // datatypes fail IsBasicDatabaseMark and give null.
            get
            {
                if (IsSingleCategorie)
                    return (Categorie) this[0].Mark;

                if (!IsBasicDatabaseMark) 
                    return null;

                if (DestViewmodel == null) 
                    return null;

                return DestViewmodel.GetCategorie(this[0].Mark.IdCat);
            }
        }

        public ViewModel DestViewmodel
        {
            get
            {
                // Count can never be negative, so this test is the same as IsEmpty.
                if (Count <= 0) 
                    return null;

                return this[0].Viewmodel;
            }
        }

        public UID UidFirstItem
        {
            // An empty selection maps to UID.Empty, so callers get no null here.
            get { return IsEmpty ? UID.Empty : UID.Create(this[0]); }
        }
        public IMarkEx MarkExFirstItem
        {
            get { return IsEmpty ? null : this[0]; }
        }
        public IMark MarkFirstItem
        {
            get { return IsEmpty ? null : this[0].Mark; }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            // An empty selection or mixed types give None. For example, [Track, Route] gives None,
            // so every IsSingleX and CanX test that compares Datatype fails for mixed selections.
            get { return !IsAllSameDatatype ? EnumsConsts.eDatatypes.None : this[0].Datatype; }
        }

        public bool HasProperViewmodel 
        { 
            get 
            { 
                // Every item needs a viewmodel, and none of those viewmodels may be temporary.
                return !IsEmpty && TrueForAll(m => m.Viewmodel != null && !m.Viewmodel.IsTemp);
            } 
        }

        public bool HasJpgLinks 
        { 
            get 
            { 
                // True when at least one item has a jpg among its links.
                return !IsEmpty && this.Any(m => m.Mark.Links.HasJpg());
            } 
        }

        public bool IsStandardDb
        {
            get { return !IsEmpty && TrueForAll(m => m.Mark.IsStandardDb()); }
        }

        public bool IsEmpty 
        {
            get { return Count == 0; }
        }

        public bool IsSingle
        {
            get { return Count == 1; }
        }

        /// <summary>
        /// The getter is private, so only IsWritable can read it. Setting it overrides the per-item
        /// checks but not the platform switch.
        /// </summary>
        public bool ForceWritable { private get; set; }

        public bool IsWritable
        {
            get
            {
                // When the platform disallows writable databases, nothing is writable, even with
                // ForceWritable set.
                if (!PlatformDependant.WriteableDbs)
                    return false;

                if (ForceWritable) 
                    return true;

                // Items are scanned in list order and the first decisive item ends the scan. A
                // read-only item gives false. A file, folder or connection item gives true at
                // once, so later items are not checked. Any other item needs a viewmodel that is
                // not read-only. An empty selection reaches the final true.
                foreach (IMarkEx markex in this)
                {
                    if (markex.IsReadOnly) return false;
                    if (markex is FileEx) return true;
                    if (markex is FolderEx) return true;
                    if (markex is ConnectionEx) return true;
                    if (markex.Viewmodel == null) return false;
                    if (markex.Viewmodel.IsReadOnly) return false;
                }
                return true;
            }
        }

        public bool IsReadOnly { get { return !IsWritable; }}
        /// <summary>
        /// Deleting is allowed exactly when the selection is writable.
        /// </summary>
        public bool CanDelete { get { return IsWritable; }}

        public bool IsAllSameDatatype 
        { 
            // Every item is compared with the first item. An empty selection gives false, which in
            // turn makes Datatype None.
            get { return !IsEmpty && this.TrueForAll(m => m.Datatype == this[0].Datatype); } 
        }

        public bool IsSingleCategorie 
        { 
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Categorie; } 
        }

        public bool IsSingleProject 
        { 
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Project; } 
        }

        public bool IsSingleMap 
        { 
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Map; } 
        }

        public bool IsSingleDrawing 
        { 
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Drawing; } 
        }

        public bool IsSharedLocation
        {
            // True when at least one item is a shared location.
            get { return this.FirstOrDefault(m => m.IsSharedLocation()) != null; }
        }

        public bool IsActiveNavi
        {
            // True when any item has the ActiveNavi flag set.
            get { return this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, (int) EnumsConsts.eDbFlags.ActiveNavi)); }
        }

        public bool IsTracks
        {
            // TrueForAll on an empty list returns true. So IsTracks, IsPois, IsPhotos, IsRoutes,
            // IsWaypoints, IsProjects and IsIMarkPoints are true for an empty selection, while
            // IsMarkpoints, IsDrawingEntities, IsCategories, IsFolders and IsDbs test !IsEmpty
            // first and give false.
            get { return this.TrueForAll(m => m is TrackEx); }
        }

        public bool IsPois
        {
            get { return this.TrueForAll(m => m.Mark is PoiMark); }
        }

        public bool IsPhotos
        {
            get { return this.TrueForAll(m => m.Mark is Photo); }
        }

        public bool IsRoutes
        {
            get { return this.TrueForAll(m => m is RouteEx); }
        }

        public bool HasTracksOrRoutesOrWps
        {
            // True when at least one item is a route, track, waypoint or drawing, even if the
            // other items are of other kinds.
            get { return this.Any(m => m is RouteEx || m is TrackEx || m is WaypointEx || m is DrawingEx); }
        }

        public bool IsSingleRoute
        {
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Route; }
        }

        public bool IsSingleWp
        {
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Waypoint; }
        }

        public bool IsTourPlanning
        {
            // Looks only at the first item. The null-conditional gives false when the selection is
            // empty or the first item has no points.
            get { return (MarkExFirstItem as IMarkWithPointsEx)?.TourPlanner != null; }
        }

        public bool IsSingleTrack
        {
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Track; }
        }

        public bool IsMarkpoints
        {
            get { return !IsEmpty && this.TrueForAll(m => m.Mark is IMarkPoint); }
        }

        public bool IsDrawingEntities
        {
            get { return !IsEmpty && this.TrueForAll(m => m.Mark is DrawingEntity); }
        }

        public bool IsCategories
        {
            get { return !IsEmpty && this.TrueForAll(m => m.Mark is Categorie); }
        }

        public bool IsCalpoint
        {
            get { return IsSingle && this[0] is CalpointEx; }
        }

        public bool IsTrackpointOrRouteWp
        {
            // Requires a common datatype, so a mix of trackpoints and route waypoints gives false.
            get { return (Datatype == EnumsConsts.eDatatypes.Trackpoint || Datatype == EnumsConsts.eDatatypes.RouteWP); }
        }

        public bool IsWaypoints
        {
            get { return this.TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Waypoint); }
        }

        public bool IsProjects
        {
            get { return this.TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Project); }
        }

        public bool IsIMarkPoints
        {
            get { return this.TrueForAll(m => m.Mark is IMarkPoint); }
        }

        public bool IsBasicDatabaseMarkNew
        {
            // Both this and IsBasicDatabaseMarkExisting need every item on the same side. A
            // selection with some new and some stored marks is neither.
            get { return IsBasicDatabaseMark && this.TrueForAll(m => m.Mark.IsNewMark()); }
        }
        public bool IsBasicDatabaseMarkExisting
        {
            get { return IsBasicDatabaseMark && this.TrueForAll(m => !m.Mark.IsNewMark()); }
        }

        public bool IsBasicDatabaseMark
        {
            get
            {
                // Eight datatypes count as basic database marks. Categories, trackpoints, route
                // waypoints, drawing entities and devices do not.
                return !IsEmpty && (
                    Datatype == EnumsConsts.eDatatypes.Track ||
                    Datatype == EnumsConsts.eDatatypes.Route ||
                    Datatype == EnumsConsts.eDatatypes.Waypoint ||
                    Datatype == EnumsConsts.eDatatypes.Poi ||
                    Datatype == EnumsConsts.eDatatypes.Map ||
                    Datatype == EnumsConsts.eDatatypes.Photo ||
                    Datatype == EnumsConsts.eDatatypes.Drawing ||
                    Datatype == EnumsConsts.eDatatypes.Project);
            }
        }

        public bool IsNewMark
        {
            get { return this.Any(m => m.Mark.IsNewMark()); }
        }

        public bool IsPointsFromNewParent
        {
            // True when any point item's parent mark has Id 0.
            get { return this.Any(m => m is IMarkPointEx && (m as IMarkPointEx).Parent.Mark.Id == 0); }
        }

        /// <summary>
        /// Every value of eDetailsFlags is tested as a flag against every item, and the first hit
        /// returns true.
        /// </summary>
        public bool HasAnyDetailsFlag()
        {
            // this returns true if at least one of the items has one of the details flags set
            foreach (EnumsConsts.eDetailsFlags f in Enum.GetValues(typeof (EnumsConsts.eDetailsFlags)))
            {
                if (this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, (int) f)))
                    return true;
            }
            return false;
        }

        public bool HasFlag(int flag)
        {
            // this returns true if at least one of the items has the supplied flag set
            return this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, flag));
        }


        public bool CanHaveLinks
        {
            get
            {
                // Needs a common datatype from the listed set, so mixed selections can never have
                // links.
                return !IsEmpty &&  (
                    Datatype == EnumsConsts.eDatatypes.Track ||
                    Datatype == EnumsConsts.eDatatypes.Route ||
                    Datatype == EnumsConsts.eDatatypes.Drawing ||
                    Datatype == EnumsConsts.eDatatypes.RouteWP ||
                    Datatype == EnumsConsts.eDatatypes.Trackpoint ||
                    Datatype == EnumsConsts.eDatatypes.Waypoint ||
                    Datatype == EnumsConsts.eDatatypes.Map ||
                    Datatype == EnumsConsts.eDatatypes.Categorie ||
                    Datatype == EnumsConsts.eDatatypes.Drawing ||
                    Datatype == EnumsConsts.eDatatypes.DrawingEntity ||
                    Datatype == EnumsConsts.eDatatypes.Photo ||
                    Datatype == EnumsConsts.eDatatypes.Project);
            }
        }

        /// <summary>
        /// Uses the datatype stored inside the single selected category, not the selection's
        /// Datatype, which here is always Categorie. For example, a category holding Tracks gives
        /// true, and a category holding Trackpoints gives false.
        /// </summary>
        public bool IsBasicDatabaseMarkCategories
        {
            get
            {
                if (IsSingleCategorie)
                {
                    EnumsConsts.eDatatypes dt = (MarkFirstItem as Categorie).Datatype;
                    return (
                        dt == EnumsConsts.eDatatypes.Track ||
                        dt == EnumsConsts.eDatatypes.Route ||
                        dt == EnumsConsts.eDatatypes.Waypoint ||
                        dt == EnumsConsts.eDatatypes.Drawing ||
                        dt == EnumsConsts.eDatatypes.Photo ||
                        dt == EnumsConsts.eDatatypes.Poi ||
                        dt == EnumsConsts.eDatatypes.Map ||
                        dt == EnumsConsts.eDatatypes.Project);
                }
                return false;
            }
        }

        public bool IsExifSync
        {
            get
            {
                // True when any item has the ExifSync flag set.
                return this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, (int) EnumsConsts.eDbFlags.ExifSync));
            }
        }

        public bool CanExportSend
        {
            // An empty or mixed selection has Datatype None and so gives false.
            get { return Datatype == EnumsConsts.eDatatypes.Track || Datatype == EnumsConsts.eDatatypes.Route ||
                         Datatype == EnumsConsts.eDatatypes.Waypoint || Datatype == EnumsConsts.eDatatypes.Poi; }
        }

        public bool CanNavigate
        {
            get
            {
                // Needs exactly one item whose Visible flag is not set and whose type is track,
                // route, waypoint or poi.
                return IsSingle && HelperX.IsFlagNotSet(MarkFirstItem.Flags, (int) EnumsConsts.eDbFlags.Visible) &&
                    (Datatype == EnumsConsts.eDatatypes.Track || Datatype == EnumsConsts.eDatatypes.Route ||
                     Datatype == EnumsConsts.eDatatypes.Waypoint || Datatype == EnumsConsts.eDatatypes.Poi);
            }
        }

        public bool IsInternalLayer
        {
            // List.Find returns null when nothing matches, so this is true when any item is an
            // internal layer.
            get { return Find(m => m.Mark.IsInternalLayer()) != null; }
        }

        public bool IsGpsDeviceList
        {
            get { return IsSingle && this[0] is GpsDeviceListEx; }
        }

        public bool IsGpsDevice
        {
            get { return Datatype == EnumsConsts.eDatatypes.GpsDevice; }
        }

        public bool CanDownload
        {
            // Every item must have an external data provider, but only the first item's provider
            // is asked whether it can download.
            get { return IsCloudOrFtpOrFile && DataProviderHelper.CanDownload(MarkExFirstItem.ExternalDataProvider()); }
        }

        public bool IsSingleFolder
        {
            get { return IsSingle && this[0] is FolderEx; }
        }

        public bool IsSingleDatabase
        {
            get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Database; }
        }

        public bool IsFolders
        {
            get { return !IsEmpty && TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Folder); }
        }

        public bool IsDbs
        {
            get { return !IsEmpty && TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Database); }
        }

        public bool IsConnection
        {
            // A connection is recognised only for a single item; IsCloudOrFtp builds on this
            // check.
            get { return IsSingle && this[0].Connection() != null; }
        }

        public bool IsCloudOrFtp
        {
            get { return IsConnection && this[0].Connection().IsCloudOrFtp; }
        }

        public bool IsCloudOrFtpOrFile
        {
            get { return !IsEmpty && TrueForAll(m => m.ExternalDataProvider() != null); }
        }

        public bool IsQVMA
        {
            get { return IsSingle && this[0].IsQvma(); }
        }

        public bool IsToursNeedFullDownload
        {
            get { return Find(m => m.IsTourNeedFullDownload()) != null; }
        }

        public bool HasUndoPoint { get; set; }

        // ------------------------------------------------------------------------
        // these methods return new selections
        // ------------------------------------------------------------------------

        public Selection ToOriginalIfProject()
        {
            // When there are no project items, the same instance is returned, not a copy.
            // Otherwise a new selection swaps each project item for its original item and keeps
            // the list order.
            if (this.FirstOrDefault(m => m is ProjectItemEx) == null)
                return this;

            Selection sel = new Selection();
            foreach (IMarkEx markex in this)
            {
                if (markex is ProjectItemEx)
                    sel.Add((markex as ProjectItemEx).GetOriginalItem());
                else
                    sel.Add(markex);
            }
            return sel;
        }

        public Selection ToWaypointsIfPois()
        {
            // When there are no POIs, the same instance is returned. Otherwise each POI becomes a
            // WaypointEx built from its ToWp and sharing the item's viewmodel, in the original
            // order.
            if (!this.Any(m => m.Mark is PoiMark))
                return this;

            Selection sel = new Selection();
            foreach (IMarkEx markex in this)
            {
                if (markex.Mark is PoiMark)
                    sel.Add(new WaypointEx((markex.Mark as PoiMark).ToWp, markex.Viewmodel));
                else
                    sel.Add(markex);
            }
            return sel;
        }

        /// <summary>
        /// Compares every pair of items with IsSame. An empty selection on either side gives false.
        /// </summary>
        public bool Intersects(Selection otherselection)
        {
            foreach (IMarkEx mex in this)
                foreach (IMarkEx other in otherselection)
                    if (other.IsSame(mex))
                        return true;

            return false;
        }

        public bool RouteContainsPoints(Selection sel)
        {
            // The first item must be a route. Every item in sel must then be a route waypoint that
            // this route contains, so an empty sel gives true.
            RouteEx route = MarkExFirstItem as RouteEx;
            if (route == null) 
                return false;
            foreach (IMarkEx markex in sel)
            {
                if (!(markex.Mark is RouteWaypoint) || !route.ContainsRwp(markex.Mark as RouteWaypoint)) 
                    return false;
            }
            return true;
        }

        public string[] Filenames
        {
            get
            {
                // Only file items contribute, using the mark name. Other items are skipped, so the
                // array can be shorter than Count.
                List<string> filenames = new List<string>();
                foreach (IMarkEx markex in this)
                {
                    if (markex is FileEx)
                        filenames.Add(markex.Mark.Name);
                }
                return filenames.ToArray();
            }
        }

        public bool IsParentOf(Selection sel)
        {
            // The first item must own points, and every item in sel must be a point whose parent
            // is that item. An empty sel gives true.
            if (!(MarkExFirstItem is IMarkWithPointsEx))
                return false;
            foreach (IMarkEx markex in sel)
            {
                if (!(markex is IMarkPointEx)) 
                    return false;
                IMarkPointEx markpoint = markex as IMarkPointEx;
                if (!markpoint.Parent.IsSame(MarkExFirstItem))
                    return false;
            }
            return true;
        }

        public bool IsSameViewmodel(Selection otherselection)
        {
            // Every viewmodel in this selection is compared with every viewmodel in the other. One
            // differing pair gives false, and an empty side gives true.
            foreach (IMarkEx mex in this)
                foreach (IMarkEx other in otherselection)
                    if (!mex.Viewmodel.IsSame(other.Viewmodel))
                        return false;

            return true;
        }

        public EnumsConsts.eDatatypes CategorieDatatype
        {
            // Non-None only when all items are categories; the value then comes from the first
            // category.
            get { return Datatype == EnumsConsts.eDatatypes.Categorie ? (this[0].Mark as Categorie).Datatype : EnumsConsts.eDatatypes.None; }
        }

        public bool CategorieMatch(EnumsConsts.eDatatypes datatype)
        {
            // A Poi request is redirected to Waypoint. For example, CategorieMatch(Poi) is true
            // for a waypoint category.
            if (datatype == EnumsConsts.eDatatypes.Poi)
                return CategorieMatch(EnumsConsts.eDatatypes.Waypoint);

            return CategorieDatatype == datatype;
        }
        public LocationArea BoundingBox
        {
            get
            {
                // Starts from a new LocationArea and joins each item's box into it, so an empty
                // selection returns that untouched new area.
                LocationArea box = new LocationArea();
                foreach (IMarkEx markex in this)
                    box.Join(markex.BoundingBox);
                return box;
            }
        }

        public Coordinate Startpoint
        {
            get
            {
                // Returns the first non-null start point in list order, so items without one are
                // skipped. The result is null only when no item has one.
                foreach (IMarkEx markex in this)
                {
                    Coordinate coo = markex.Startpoint;
                    if (coo != null)
                        return coo;
                }
                return null;
            }
        }

        public bool ApplyCoordinateIfEmpty(Coordinate coo)
        {
            bool applied = false;
            // Only point items whose current coordinate is not IsOk receive the coordinate, and
            // each is saved on its own with Save(false). The result tells whether at least one
            // point changed.
            foreach (IMarkEx markex in this)
            {
                IMarkPoint mp = markex.Mark as IMarkPoint;
                if (mp != null && !mp.Coordinate.IsOk)
                {
                    mp.Lat = coo.Latitude;
                    mp.Lon = coo.Longitude;
                    markex.Save(false);
                    applied = true;
                }
            }
            return applied;
        }

        public bool IsDeleted { get; private set; }

        public List<ViewModel> DistinctViewmodels
        {
            // Items without a viewmodel are left out, and Distinct uses the viewmodels' default
            // equality.
            get { return this.Where(m1 => m1.Viewmodel != null).Select(m2 => m2.Viewmodel).Distinct().ToList(); }
        }

        public bool Delete(DeleteMode deletemode, IFileOperations fileoperations = null)
        {
            try
            {
                // Reset first so the result reflects only this call.
                IsDeleted = false;

                // first: delete the raw data
                foreach (ViewModel viewmodel in DistinctViewmodels)
                {
                    // The outer loop goes over viewmodels and the inner loop picks that
                    // viewmodel's items by Equals, so each item is handled once under its own
                    // viewmodel. Items with no viewmodel are never deleted.
                    foreach (IMarkEx markex in this)
                    {
                        if (markex.Viewmodel != null && markex.Viewmodel.Equals(viewmodel))
                        {
                            // DeleteItemKeepId keeps the mark object, which is then flagged
                            // Deleted so it can later be given to Restore.
                            markex.Viewmodel.DeleteItemKeepId(markex.Mark, deletemode);

                            // Removing a route waypoint changes its route, so the parent is
                            // flagged to recalculate.
                            if (markex is RouteWaypointEx)
                                (markex as IMarkPointEx).Parent.NeedRecalc = true;

                            IsDeleted = true;
                            markex.Mark.Deleted = true;
                        }
                    }
                }
                return IsDeleted;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives each item back to its viewmodel; items without a viewmodel are skipped. Route
        /// waypoint parents are flagged to recalculate, as in Delete.
        /// </summary>
        public void Restore()
        {
            foreach (IMarkEx markex in this)
            {
                if (markex.Viewmodel != null)
                {
                    markex.Viewmodel.RestoreItem(markex.Mark);
                    if (markex is RouteWaypointEx)
                        (markex as IMarkPointEx).Parent.NeedRecalc = true;
                }
            }
        }

        public void Reload()
        {
            // Skipped when all items are new basic database marks, because nothing is stored to
            // reload.
            if (IsBasicDatabaseMarkNew) 
                return;

            foreach (IMarkEx markex in this)
            {
                // Marks with Id 0 keep their in-memory mark. The others are fetched again from
                // their viewmodel by Id and datatype.
                if (markex.Mark.Id != 0)
                    markex.Mark = markex.Viewmodel.GetMark(markex.Mark.Id, markex.Datatype);

                // Cached track points and route waypoints are set to null after the mark is
                // replaced.
                if (markex is TrackEx)
                    (markex as TrackEx).Track = null;
                if (markex is RouteEx)
                    (markex as RouteEx).RWPs = null;
            }
        }

        // ------------------------------------------------------------------------
        // if some records where altered, all selections make a attempt to save
        // before the selection gets lost (closing the databases).
        // however it might be to late to complain if the save didn´t work.
        // ------------------------------------------------------------------------

        public bool Dirty { get; set; }

        public void Save(bool full_save)
        {
            // Passes no duplicates handler, so this overload skips the duplicate check.
            Save(full_save, null);
        }

        public void Save(bool full_save, HandleDuplicateDelegate duplicateshandler)
        {
            try
            {
                if (IsDbs || IsFolders || IsConnection)
                {
                    // enumerate all selected databases and make them saving something,
                    // because not all possible changes are tracked.
                    // (for example: setting a poi as default navi-startpoint).
                    // we do this one by one, because when saving multiple DB´s in one
                    // transaction and one of them fails, then it remains uncommitted
                    // for future save tries and danger arises to mix up datasets...
                    foreach (IMarkEx markex in this)
                        markex.Save(full_save);

                    // Databases, folders and connections return here without the duplicate check
                    // or any transaction.
                    Dirty = false;
                    return;
                }

                // here is a good spot for a duplicates-check
                // if there are duplicates, informs the user about them and let him decide if to continue anyway or cancel
                string warningMessageOrEmpty;
                // Runs only when a handler is supplied. If Solve returns false, the exception
                // stops the save before any item is written, and its text includes the warning.
                if (duplicateshandler != null && !DuplicateConflicts.Solve(this, duplicateshandler, out warningMessageOrEmpty))
                    throw new Exception("Saving selection was cancelled. " + warningMessageOrEmpty);

                // Save all Items in a transaction
                foreach (ViewModel viewmodel in this.Select(m => m.Viewmodel).Distinct().ToList())
                {
                    // One transaction per distinct viewmodel. The null-conditionals skip the
                    // transaction when the viewmodel or its connection is null.
                    viewmodel?.GetConenction()?.RunInTransaction(() =>
                    {
                        foreach (IMarkEx markex in this)
                        {
                            // Throwing here leaves the lambda and then Save, so Dirty stays set.
                            if (markex.IsTourNeedFullDownload())
                                throw new Exception("Can't save " + markex.Mark.Name + ", because IsTourNeedFullDownload.");
                            markex.Save(full_save);
                        }
                    });
                }

                // Each distinct parent of point items reloads once. For example, three trackpoints
                // of one track trigger a single ReloadAfterChange.
                foreach (IMarkWithPointsEx parent in this.Where(m => m is IMarkPointEx).Select(m => (m as IMarkPointEx).Parent).Distinct().ToList())
                {
                    parent.ReloadAfterChange();
                }
                // Cleared only when all steps above finished without an exception.
                Dirty = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void MakeSureExif()
        {
            // this is needed to keep exif data from getting empty everytime photos get edited
            foreach (IMarkEx markex in this)
            {
                // Every item is used as a Photo. Exif is filled only when empty: it takes Info
                // when Info contains "exif" in any letter case, and placeholder text otherwise.
                Photo photo = markex.Mark as Photo;
                if (String.IsNullOrEmpty(photo.Exif))
                {
                    if (photo.Info.ContainsCaseInvariant("exif"))
                        photo.Exif = photo.Info;
                    else
                        photo.Exif = "no exif data found in photo";
                    // Only photos whose Exif was filled are saved.
                    markex.Save(false);
                }
            }
        }

        public void PrepareSerializing()
        {
            foreach (IMarkEx markex in this)
            {
                // Loads each file item's contents into memory so they are present when the
                // selection is serialized.
                if (markex is FileEx)
                    (markex as FileEx).ReadFileAsBytes();
            }
        }
    }
}
