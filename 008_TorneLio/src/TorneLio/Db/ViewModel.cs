/*
 * Wraps one SQLite database file behind a DataModel and exposes typed save, read, count, copy and
 * delete operations for waypoints, tracks, routes, maps, map tiles and categories. The Whichtables
 * flags decide which entity tables the constructor creates and which list queries actually hit the
 * database. Calls given an IMark or a Type are routed by exact runtime type or by eDatatypes to
 * generic DataModel methods. Tracks and routes own child point rows linked by parent id, so their
 * deletes, copies, summaries and segments go through those point tables. Summaries are cached on
 * the marks, and an online track is cached in a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLio.Db.SQLiteBase;
using TorneLio.GcApi;
using TorneLio.Helper;
using TorneLio.Localization;
using TorneLio.Geo;

namespace TorneLio.Db
{
    /// <summary>
    /// One instance serves one database: its DataModel, its table flags, and its per-datatype
    /// selection state all live for the lifetime of the object.
    /// </summary>
    public class ViewModel
    {
        // má odkaz na datamodel, který drží odkaz na SQLiteConnection

        private DataModel Datamodel;
        /// <summary>
        /// Bit flags of eDatatypes that gate the Has properties and the list queries; when passed
        /// as None, CheckNewTables widens it from the stored categories.
        /// </summary>
        private EnumsConsts.eDatatypes Whichtables;

        /// <summary>
        /// Selected category id per datatype; InitSelected seeds Waypoint, Track, Route and Map
        /// with 0, and only those keys exist until a setter adds another.
        /// </summary>
        private Dictionary<EnumsConsts.eDatatypes, int> SelectedCategorieId;
        /// <summary>
        /// Selected mark id per datatype, seeded and keyed the same way as SelectedCategorieId.
        /// </summary>
        private Dictionary<EnumsConsts.eDatatypes, int> SelectedMarkId;

        public string Name { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// Whichtables and Name must be assigned before CheckNewTables, because it reads both to
        /// choose which tables to create and whether to add sample data.
        /// </summary>
        public ViewModel(SQLiteConnection conn, string path, string name, EnumsConsts.eDatatypes whichtables)
        {
            Name = name;
            Path = path;
            Whichtables = whichtables;

            Datamodel = new DataModel(conn);

            // The selection dictionaries are built first, so they already exist by the time the
            // constructor returns.
            InitSelected();
            CheckNewTables();
        }

        /// <summary>
        /// Delegates to the DataModel, which holds the SQLite connection.
        /// </summary>
        public void Close(){
            Datamodel.Close();
        }

        private void CheckNewTables()
        {
            // The Categorie table is created in both branches, because GetCategories and
            // GetOrCreateCategorieId below read it.
            Datamodel.CreateTable<Categorie>();
            // None means discover: the Datatype of every stored category is ORed in, so categories
            // of type Waypoint and Track give Waypoint|Track; this branch creates no tables.
            if (Whichtables == EnumsConsts.eDatatypes.None)
            {
                foreach (var cat in GetCategories())
                {
                    Whichtables = Whichtables | cat.Datatype;
                }
            }
            else
            {
                // For each requested type, a default category is ensured, then the tables are
                // created; only the database named AppResources.DbMyData receives test data.
                if (HasWps)
                {
                    GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Waypoint);
                    Datamodel.CreateTable<Waypoint>();
                    if (Name == AppResources.DbMyData)
                    { 
                        Datamodel.FillSomeTestData(EnumsConsts.eDatatypes.Waypoint);
                    }
                }

                if (HasTracks)
                {
                    // Tracks need two tables, the Track rows and their Trackpoint child rows.
                    GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Track);
                    Datamodel.CreateTable<Track>();
                    Datamodel.CreateTable<Trackpoint>();
                    if ((Name == AppResources.DbMyData))
                    {
                        Datamodel.FillSomeTestData(EnumsConsts.eDatatypes.Track);
                    }
                }

                if (HasRoutes)
                {
                    GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Route);
                    Datamodel.CreateTable<Route>();
                    Datamodel.CreateTable<RouteWaypoint>();
                    if ((Name == AppResources.DbMyData))
                    {
                        Datamodel.FillSomeTestData(EnumsConsts.eDatatypes.Route);
                    }
                }

                if (HasMaps)
                {
                    GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Map);
                    Datamodel.CreateTable<MapItem>();
                    if ((Name == AppResources.DbMyData))
                    {
                        // The sample maps are saved through this view model, after the MapItem
                        // table has been created above.
                        SampleMaps.AddSampleMaps(this);
                    }
                }

                // Map tiles get a default category and a table but no sample data.
                if (HasMapTiles)
                {
                    GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.MapTile);
                    Datamodel.CreateTable<MapTile>();
                }
            }
        }

        /// <summary>
        /// Each Has property tests one bit of Whichtables, so several can be true at once.
        /// </summary>
        public bool HasWps
        {
            get { return HelperX.IsFlagSet((int)Whichtables, (int)EnumsConsts.eDatatypes.Waypoint); }
        }
        public bool HasMaps
        {
            get { return HelperX.IsFlagSet((int)Whichtables, (int)EnumsConsts.eDatatypes.Map); }
        }

        public bool HasMapTiles
        {
            get { return HelperX.IsFlagSet((int)Whichtables, (int)EnumsConsts.eDatatypes.MapTile); }
        }
        public bool HasTracks
        {
            get { return HelperX.IsFlagSet((int)Whichtables, (int)EnumsConsts.eDatatypes.Track); }
        }
        public bool HasRoutes
        {
            get { return HelperX.IsFlagSet((int)Whichtables, (int)EnumsConsts.eDatatypes.Route); }
        }

        /// <summary>
        /// Same flag test for a datatype supplied by the caller.
        /// </summary>
        public bool Has(EnumsConsts.eDatatypes datatype)
        {
            return HelperX.IsFlagSet((int)Whichtables, (int)datatype);
        }

        public FileObject GetDbFileobject()
        { 
            // A new FileObject is built on each call from the current Name and Path.
            return new FileObject(){Name = Name, Path = Path};
        }

        public int SaveMapTile(Int32 z, Int32 x, Int32 y, Byte[] image  )
        {
            // The tile is keyed by zoom and x/y tile indices with the raw image bytes; the result
            // is whatever DataModel.SaveMapTile returns.
            var tile = new MapTile {Z = z, X = x, Y = y, Tile = image};
            return Datamodel.SaveMapTile(tile);
        }
        public int SaveMapTile(MapTile tile )
        {
            return Datamodel.SaveMapTile(tile);
        }

        /// <summary>
        /// The typed Save methods pass DataModel.SaveItem's return value through unchanged.
        /// </summary>
        public int SaveWaypoint(Waypoint item)
        {
            return Datamodel.SaveItem(item);
        }
        public int SaveTrack(Track item)
        {
            return Datamodel.SaveItem(item);
        }
        public int SaveRoute(Route item)
        {
            return Datamodel.SaveItem(item);
        }
        public int SaveMap(MapItem item)
        {
            return Datamodel.SaveItem(item);
        }
        public int SaveCategorie(Categorie item)
        {
            return Datamodel.SaveItem(item);
        }
        public int SaveMark(IMark mark)
        {
            // The match uses exact runtime type, so a subclass of these types falls through, and
            // so do point types such as RouteWaypoint, giving 0.
            var tp = mark.GetType();
            if (tp == typeof (Waypoint))
                return SaveWaypoint((Waypoint) mark);
            if (tp == typeof (Route))
                return SaveRoute((Route) mark);
            if (tp == typeof (Track))
                return SaveTrack((Track) mark);
            if (tp == typeof (MapItem))
                return SaveMap((MapItem) mark);
            if (tp == typeof (Categorie))
                return SaveCategorie((Categorie) mark);

            return 0;
        }

        public MapTile GetMapTile(int z, int x, int y)
        {
            return Datamodel.GetMapTile(z, x, y);
        }

        public LocationArea GetArea(IMark mark)
        {
            // Waypoints and maps get their area from their own data, while tracks and routes get
            // it from their point rows by parent id; any other type yields null.
            var tp = mark.GetType();
            if (tp == typeof (Waypoint))
            {
                // An area joined with a single coordinate covers just the waypoint position.
                var area = new LocationArea();
                area.Join(((Waypoint) mark).Coordinate);
                return area;
            }
            if (tp == typeof (MapItem))
            {
                return ((MapItem) mark).Area(0d);
            }
            if (tp == typeof (Track))
            {
                return Datamodel.GetArea<Trackpoint>(mark.Id);
            }
            if (tp == typeof (Route))
            {
                return Datamodel.GetArea<RouteWaypoint>(mark.Id);
            }
            return null;
        }

        /// <summary>
        /// List methods return an empty sequence when the table flag is not set, so no query is run
        /// against a table that may not exist; catid, sort and where go to the DataModel unchanged.
        /// </summary>
        public IEnumerable<Waypoint> GetWaypoints(int catid, string sort = null, string where = null)
        {
            if (HasWps)
                return Datamodel.GetItems<Waypoint>(catid, sort, where);

            return Enumerable.Empty<Waypoint>();
        }
        public IEnumerable<Track> GetTracks(int catid, string sort = null, string where = null)
        {
            if (HasTracks)
                return Datamodel.GetItems<Track>(catid, sort, where);

            return Enumerable.Empty<Track>();
        }
        public IEnumerable<Route> GetRoutes(int catid, string sort = null, string where = null)
        {
            if (HasRoutes)
                return Datamodel.GetItems<Route>(catid, sort, where);

            return Enumerable.Empty<Route>();
        }
        public IEnumerable<MapItem> GetMaps(int catid, string sort = null, string where = null)
        {
            if (HasMaps)
                return Datamodel.GetItems<MapItem>(catid, sort, where);

            return Enumerable.Empty<MapItem>();
        }

        /// <summary>
        /// Same flag gate as the list methods, returning only the items the DataModel treats as
        /// visible.
        /// </summary>
        public IEnumerable<Waypoint> VisibleWaypoints()
        {
            if (HasWps )
                return Datamodel.GetVisibleItems<Waypoint>();

            return Enumerable.Empty<Waypoint>();
        }
        public IEnumerable<Track> VisibleTracks()
        {
            if (HasTracks)
                return Datamodel.GetVisibleItems<Track>();

            return Enumerable.Empty<Track>();
        }
        public IEnumerable<Route> VisibleRoutes()
        {
            if (HasRoutes)
                return Datamodel.GetVisibleItems<Route>();

            return Enumerable.Empty<Route>();
        }
        public IEnumerable<MapItem> VisibleMaps()
        {
            if (HasMaps)
                return Datamodel.GetVisibleItems<MapItem>();

            return Enumerable.Empty<MapItem>();
        }
        /// <summary>
        /// Maps on layer 0, under the same Map flag gate.
        /// </summary>
        public IEnumerable<MapItem> MainMaps()
        {
            if (HasMaps)
                return Datamodel.GetItemsOnLayer<MapItem>(0);

            return Enumerable.Empty<MapItem>();
        }

        /// <summary>
        /// Single-item getters, unlike the list methods, do not check the table flags.
        /// </summary>
        public Waypoint GetWaypoint(int id)
        {
            return Datamodel.GetItem<Waypoint>(id);
        }
        public RouteWaypoint GetRouteWaypoint(int id)
        {
            return Datamodel.GetItem<RouteWaypoint>(id);
        }
        public Track GetTrack(int id)
        {
            return Datamodel.GetItem<Track>(id);
        }
        public Route GetRoute(int id)
        {
            return Datamodel.GetItem<Route>(id);
        }
        public MapItem GetMap(int id)
        {
            return Datamodel.GetItem<MapItem>(id);
        }
        public Categorie GetCategorie(int id)
        {
            return Datamodel.GetItem<Categorie>(id);
        }
        /// <summary>
        /// This overload accepts RouteWP but has no Categorie case; the Type overload below handles
        /// Categorie but has no RouteWP enum input; unmatched values return null.
        /// </summary>
        public IMark GetMark(int id, EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                    case EnumsConsts.eDatatypes.Waypoint:
                        return GetWaypoint(id);
                    case EnumsConsts.eDatatypes.RouteWP:
                        return GetRouteWaypoint(id);
                    case EnumsConsts.eDatatypes.Route:
                        return GetRoute(id);
                    case EnumsConsts.eDatatypes.Track:
                        return GetTrack(id);
                    case EnumsConsts.eDatatypes.Map:
                        return GetMap(id);
            }
            return null;
        }
        public IMark GetMark(int id, Type tp)
        {
            if (tp == typeof(Waypoint))                                
                return GetWaypoint(id);
            
            if (tp == typeof(Route))                
                return GetRoute(id);

            if (tp == typeof(RouteWaypoint)) 
                return GetRouteWaypoint(id);

            if (tp == typeof(Track))                
                return GetTrack(id);

            if (tp == typeof(MapItem))                
                return GetMap(id);

            if (tp == typeof(Categorie))                
                return GetCategorie(id);

            return null;
    }


        /// <summary>
        /// Counts go straight to the DataModel without checking the table flags.
        /// </summary>
        public int CountMaps
        {
            get { return Datamodel.ItemCount<MapItem>(); }
        }
        public int CountWaypoints
        {
            get { return Datamodel.ItemCount<Waypoint>(); }
        }
        public int CountTracks
        {
            get { return Datamodel.ItemCount<Track>(); }
        }
        public int CountRoutes
        {
            get { return Datamodel.ItemCount<Route>(); }
        }
        public int CountTiles
        {
            get { return Datamodel.TileCount(); }
        }

        /// <summary>
        /// True only when CopyMark returned non-null for every element; an empty list gives 0 == 0,
        /// so true.
        /// </summary>
        public bool CopyMarks(List<IMark> source, ViewModel dest,int dest_catid = 0, bool delete_source = false)
        { 
            int cntok = 0;
            foreach (var mark in source)
            {
                if (CopyMark(mark, dest, dest_catid, delete_source) != null)
                    cntok++;
            }
            return cntok == source.Count;
        }
        /// <summary>
        /// Copies one mark from this database into dest: it clones the mark, assigns a category in
        /// dest, saves it hidden, copies the child points for tracks and routes, and optionally
        /// deletes the original here.
        /// </summary>
        public IMark CopyMark(IMark source, ViewModel dest,int dest_catid = 0, bool delete_source = false)
        {
            // Stays None for types not listed below, for example Categorie, and None then flows
            // into NewItemCategorieId and DeleteItem.
            EnumsConsts.eDatatypes dt = EnumsConsts.eDatatypes.None;
            var tp = source.GetType();
            if (tp == typeof(Waypoint))
            {
                dt = EnumsConsts.eDatatypes.Waypoint;
            }
            else if (tp == typeof(Route))
            {
                dt = EnumsConsts.eDatatypes.Route;
            }
            else if (tp == typeof(Track))
            {
                dt = EnumsConsts.eDatatypes.Track;
            }
            else if (tp == typeof(MapItem))
            {
                dt = EnumsConsts.eDatatypes.Map;
            }

            // Visible is forced false, so a copied mark is not shown in dest until it is switched
            // on.
            var m = source.Clone;
            // A dest_catid of 0 means use the first category of that type in dest, creating the
            // default category if there is none.
            m.IdCat = dest_catid == 0 ? dest.NewItemCategorieId(dt) : dest_catid;
            m.Visible = false;

            // A positive id gates both the child point copy and the optional delete of the source.
            var newid = dest.SaveMark(m);
            //  filling track or route
            if (newid > 0)
            {
                if (dt == EnumsConsts.eDatatypes.Track)
                {
                    var tpoints = new List<Trackpoint>();
                    // Points are read from this database and re-parented to the new id;
                    // AddTrackPoints gets a null track, so no summary reset happens in dest.
                    var trackpoints = GetTrackPoints(source);
                    foreach (var p in trackpoints)
                    {
                        p.IdParent = newid;
                        tpoints.Add(p);
                    }
                    dest.AddTrackPoints(null, tpoints);
                }
                else if (dt == EnumsConsts.eDatatypes.Route)
                {
                    // Each route waypoint is appended through dest.AddRouteWp, which sets its
                    // parent from the clone's Id and gives it the next position in dest.
                    var rwpoints = GetRouteWaypoints(source);
                    foreach (var p in rwpoints)
                    {
                        dest.AddRouteWp((Route)m, p);
                    }
                }
                //  when move mark then delete the original of it
                if (delete_source)
                {
                    // The delete runs against this view model, so for tracks and routes the
                    // source's point rows are removed as well.
                    DeleteItem(source.Id, dt);
                    source = null;
                }
            }
            return m;
        }

        /// <summary>
        /// Dispatch by exact type, covering the point types as well; unmatched types delete nothing
        /// and return 0.
        /// </summary>
        public int DeleteItem(int id, Type tp)
        {
            if (tp == typeof(Waypoint))
                return DeleteWaypoint(id);

            if (tp == typeof(Route))
                return DeleteRoute(id);

            if (tp == typeof(Track))
                return DeleteTrack(id);

            if (tp == typeof(MapItem))
                return DeleteMap(id);

            if (tp == typeof(Categorie))
                return DeleteCategorie(id);

            if (tp == typeof(Trackpoint))
                return DeleteTrackpoint(id);

            if (tp == typeof (RouteWaypoint))
                return DeleteRouteWaypoint(id);

            return 0;
        }
        public int DeleteAllTiles()
        {
            return Datamodel.DeleteAllTiles();
        }

        /// <summary>
        /// Routes by the mark's runtime type through the Type overload.
        /// </summary>
        public int DeleteItem(IMark mark)
        {
            return DeleteItem(mark.Id, mark.GetType());
        }
        /// <summary>
        /// Like the Type overload, but there is no Categorie case here; unmatched datatypes return
        /// 0.
        /// </summary>
        public int DeleteItem(int id, EnumsConsts.eDatatypes datatype)
        {
            if (datatype == EnumsConsts.eDatatypes.Waypoint)
                return DeleteWaypoint(id);

            if (datatype == EnumsConsts.eDatatypes.Route)
                return DeleteRoute(id);

            if (datatype == EnumsConsts.eDatatypes.Track)
                return DeleteTrack(id);

            if (datatype == EnumsConsts.eDatatypes.Map)
                return DeleteMap(id);

            if (datatype == EnumsConsts.eDatatypes.Trackpoint)
                return DeleteTrackpoint(id);

            if (datatype == EnumsConsts.eDatatypes.RouteWP)
                return DeleteRouteWaypoint(id);

            return 0;
        }
        public int DeleteRouteWaypoint(int id)
        {
            // Removes a single point row by its own id, whereas DeletePoints in DeleteRoute
            // removes all points of a parent.
            return Datamodel.DeletePoint<RouteWaypoint>(id);
        }
        public int DeleteTrackpoint(int id)
        {
            return Datamodel.DeletePoint<Trackpoint>(id);
        }
        public int DeleteWaypoint(int id)
        {
            return Datamodel.DeleteItem<Waypoint>(id);
        }
        public int DeleteRoute(int id)
        {
            // Child waypoints are removed by parent id before the route row; the result sums both
            // counts, so 5 points plus 1 route gives 6.
            var points = Datamodel.DeletePoints<RouteWaypoint>(id);
            var marks = Datamodel.DeleteItem<Route>(id);
            return points + marks;
        }
        public int DeleteTrack(int id)
        {
            // Same two-step delete as DeleteRoute, applied to the Trackpoint rows.
            var points = Datamodel.DeletePoints<Trackpoint>(id);
            var marks = Datamodel.DeleteItem<Track>(id);
            return points + marks;
        }
        public int DeleteMap(int id)
        {
            return Datamodel.DeleteItem<MapItem>(id);
        }

        public int DeleteCategorie(int id)
        {
            // Maps and waypoints are deleted in bulk by category id. Other types go item by item
            // through DeleteItem, so tracks and routes also lose their point rows. The return
            // value counts only the category row.
            var cat = GetCategorie(id);
            if (cat.Datatype == EnumsConsts.eDatatypes.Map)
            {
                Datamodel.DeleteMarks<MapItem>(cat.Id);
            }
            else if (cat.Datatype == EnumsConsts.eDatatypes.Waypoint)
            {
                Datamodel.DeleteMarks<Waypoint>(cat.Id);
            }
            else
            {
                foreach (var item in GetCategorieRecords(cat.Datatype, cat.Id))
                {
                    DeleteItem(item.Id, cat.Datatype);
                }
            }
            return Datamodel.DeleteItem<Categorie>(id);
        }

        //  trackpoints, routewaypoints
        public IMarkPoint GetPoint(int id, Type tp)
        {
            // Only the two point types are read; any other type returns null.
            if (tp == typeof(Trackpoint))
                return Datamodel.GetPoint<Trackpoint>(id);

            if (tp == typeof(RouteWaypoint))
                return Datamodel.GetPoint<RouteWaypoint>(id);

            return null;
        }

        public int SavePoint(IMarkPoint mark)
        {
            var tp = mark.GetType();
            // Saves a Trackpoint or RouteWaypoint through SavePointItem; other types return 0.
            if (tp == typeof(Trackpoint))
                return Datamodel.SavePointItem((Trackpoint)mark);

            if (tp == typeof(RouteWaypoint))
                return Datamodel.SavePointItem((RouteWaypoint)mark);

            return 0;
        }

        public int GetNewPos(IMark parent)
        {
            // Next free position among the parent's points, taken from the matching point table;
            // returns 0 for non-track, non-route parents.
            var tp = parent.GetType();
            if (tp == typeof (Track))
                return Datamodel.GetNewPos<Trackpoint>(parent.Id);

            if (tp == typeof (Route))
                return Datamodel.GetNewPos<RouteWaypoint>(parent.Id);

            return 0;
        }
        public void InsertAtPos(IMark parent, int pos, int count)
        {
            var tp = parent.GetType();
            // Forwards to the point table that matches the parent type; for any other parent type
            // nothing happens.
            if (tp == typeof(Track))
                Datamodel.InsertAtPos<Trackpoint>(parent.Id, pos, count);

            if (tp == typeof(Route))
                Datamodel.InsertAtPos<RouteWaypoint>(parent.Id, pos, count);
        }

        public void AddTrackPoint(Track track, Coordinate coo, bool firstpoint)
        {
            // Fp marks the first point of a segment, which GetSegments uses to split the track;
            // Pos is read before saving, so the point goes at the end.
            var p = new Trackpoint{
                Coordinate = coo,
                Fp = firstpoint,
                IdParent = track.Id,
                Pos = Datamodel.GetNewPos<Trackpoint>(track.Id)
                };
            Datamodel.SavePointItem(p);
            // The cached summary is cleared because the track's points changed.
            NeedRecalcSummary(track);
        }
        public int AddTrackPoints(Track track, List<Trackpoint> trackpoints)
        {
            // Callers must already have set IdParent and Pos on each point; passing a null track
            // skips the summary reset.
            var cnt = Datamodel.SavePoints(trackpoints);
            if (track != null)
            {
                NeedRecalcSummary(track);
            }
            return cnt;
        }
        public void AddRouteWp(Route route, RouteWaypoint rwp)
        {
            // The passed object is modified in place, getting the route's Id as parent and the
            // next position.
            rwp.IdParent = route.Id;
            rwp.Pos = Datamodel.GetNewPos<RouteWaypoint>(route.Id);
            Datamodel.SavePointItem(rwp);
            NeedRecalcSummary(route);
        }
        private void NeedRecalcSummary(IMark mark)
        {
            // Clears the cached summary so that GetSummary recomputes it; unsaved marks (Id 0) and
            // already empty summaries are left alone, which avoids a needless write.
            if (mark.Id != 0 && !String.IsNullOrEmpty(mark.Summary))
            {
                mark.Summary = "";
                Datamodel.SaveItem(mark);
            }
        }
        public string GetSummary(IMark mark)
        {
            // The summary is rebuilt only for saved marks whose summary is empty; otherwise the
            // stored value is returned as is.
            if (mark.Id != 0 && String.IsNullOrEmpty(mark.Summary))
            {
                var tp = mark.GetType();
                if (tp == typeof (Track))
                {
                    var points = GetTrackPoints(mark);
                    // Track and route statistics come from all their points and are saved to the
                    // database, so later calls reuse them until NeedRecalcSummary clears them.
                    mark.Summary = new PointsStatistic(points).Statistic();
                    Datamodel.SaveItem(mark);
                }
                else if (tp == typeof (Route))
                {
                    var points = GetRouteWaypoints(mark);
                    mark.Summary = new PointsStatistic(points).Statistic();
                    Datamodel.SaveItem(mark);
                }
                else
                { 
                    // Other types use Info shortened by Ellipse(40), set only in memory and not
                    // saved.
                    mark.Summary = mark.Info.Ellipse(40);
                }
            }
            return mark.Summary;
        }
        public int GetPointsCount(IMark mark)
        {
            var tp = mark.GetType();
            // Counts the rows in the matching point table for this parent; 0 for other types.
            if (tp == typeof (Track))
                return Datamodel.GetPointsCount<Trackpoint>(mark.Id);

            if (tp == typeof (Route))
                return Datamodel.GetPointsCount<RouteWaypoint>(mark.Id);

            return 0;
        }
        public IEnumerable<Trackpoint> GetTrackPoints(IMark mark, string sort = null, string where = null)
        {
            // No type check is done: the mark's Id is used as the Trackpoint parent id whatever
            // the mark is.
            return Datamodel.GetPoints<Trackpoint>(mark.Id, sort, where);
        }
        public  IEnumerable<RouteWaypoint> GetRouteWaypoints(IMark mark, string sort = null, string where = null)
        {
            return Datamodel.GetPoints<RouteWaypoint>(mark.Id, sort, where);
        }

        public Segments GetSegments(IMark mark, bool full)
        { 
            // Tracks are split into runs of points that start at Fp; routes give one segment per
            // waypoint; any other mark gives one empty segment.
            var segments = new Segments();
            Segment segment = null;
            var tp = mark.GetType();
            if (tp == typeof (Track))
            {
                // When full is false, the reduced point set from GetPointsReduced is used instead
                // of every point.
                var tps = full 
                    ? GetTrackPoints(mark) 
                    : Datamodel.GetPointsReduced<Trackpoint>(mark.Id);
                foreach (var p in tps)
                {
                    // A new segment starts at the first point and at every point with Fp set, so
                    // the Fp sequence T,F,F,T,F gives segments of 3 and 2 points.
                    if (p.Fp || segment == null)
                    {
                        if (segment != null)
                        {
                            segments.Add(segment);
                        }
                        segment = new Segment();
                    }
                    segment.Add(p);
                }
                // The last open segment is added after the loop; with no points, segments stays
                // empty.
                if (segment != null)
                {
                    segments.Add(segment);
                }
            }
            else if (tp == typeof(Route))
            {
                foreach (var p in GetRouteWaypoints(mark))
                {
                    // Each route waypoint becomes its own segment, holding it as RouteWP.
                    segment = new Segment {RouteWP = p};
                    segments.Add(segment);
                }
            }
            else
            {
                segments.Add(new Segment());
            }
            return segments;
        }

        private void InitSelected()
        {
            // Only Waypoint, Track, Route and Map are seeded, so the getters throw
            // KeyNotFoundException for other datatypes unless a setter added them first.
            SelectedCategorieId = new Dictionary<EnumsConsts.eDatatypes, int>();
            SelectedMarkId = new Dictionary<EnumsConsts.eDatatypes, int>();

            SelectedCategorieId.Add(EnumsConsts.eDatatypes.Waypoint, 0);
            SelectedCategorieId.Add(EnumsConsts.eDatatypes.Track, 0);
            SelectedCategorieId.Add(EnumsConsts.eDatatypes.Route, 0);
            SelectedCategorieId.Add(EnumsConsts.eDatatypes.Map, 0);

            SelectedMarkId.Add(EnumsConsts.eDatatypes.Waypoint, 0);
            SelectedMarkId.Add(EnumsConsts.eDatatypes.Track, 0);
            SelectedMarkId.Add(EnumsConsts.eDatatypes.Route, 0);
            SelectedMarkId.Add(EnumsConsts.eDatatypes.Map, 0);
        }
        public void SetSelectedCategorieId(EnumsConsts.eDatatypes datatype, int id)
        {
            // Remove then Add works as an overwrite, and it also adds keys that were never seeded.
            SelectedCategorieId.Remove(datatype);
            SelectedCategorieId.Add(datatype, id);
        }
        public void SetSelectedMarkId(EnumsConsts.eDatatypes datatype, int id)
        {
            SelectedMarkId.Remove(datatype);
            SelectedMarkId.Add(datatype, id);
        }

        public int GetSelectedMarkId(EnumsConsts.eDatatypes datatype)
        {
            // The indexer throws for any datatype that has no entry.
            return SelectedMarkId[datatype];
        }
        public int GetSelectedCategorieId(EnumsConsts.eDatatypes datatype)
        {
            return SelectedCategorieId[datatype];
        }

        public int CreateTable(Categorie cat)
        {
            // Tables are created and the category saved only when no category with cat.Id exists
            // yet; otherwise 0 is returned. Whichtables is not changed here.
            if (Datamodel.GetItem<Categorie>(cat.Id) == null)
            {
                switch (cat.Datatype)
                {
                    case EnumsConsts.eDatatypes.Waypoint:
                        Datamodel.CreateTable<Waypoint>();
                        break;
                    case EnumsConsts.eDatatypes.Track:
                        Datamodel.CreateTable<Track>();
                        Datamodel.CreateTable<Trackpoint>();
                        break;
                    case EnumsConsts.eDatatypes.Route:
                        Datamodel.CreateTable<Route>();
                        Datamodel.CreateTable<RouteWaypoint>();
                        break;
                    case EnumsConsts.eDatatypes.Map:
                        Datamodel.CreateTable<MapItem>();
                        break;
                }

                return SaveCategorie(cat);
            }
            return 0;
        }

        public int NewItemCategorieId(EnumsConsts.eDatatypes datatype)
        {
            // Takes the first category of the type that the DataModel returns, without a flag
            // check; with none, the default-named category is looked up or created.
            var newcat = Datamodel.GetCategories(datatype).FirstOrDefault();
            return newcat != null ? newcat.Id : GetOrCreateCategorieId(null, datatype);
        }

        public List<Categorie> GetCategories(EnumsConsts.eDatatypes datatype)
        {
            // An empty list is returned when the type's table flag is not set.
            if (HelperX.IsFlagNotSet((int)Whichtables, (int)datatype))
            {
                return new List<Categorie>();
            }

            var cats = Datamodel.GetCategories(datatype).ToList();
            if (cats == null || cats.Count == 0)
            {
                // With no category yet, a default-named one is saved and the method calls itself
                // to reread the list, which now holds that category.
                Datamodel.SaveItem(new Categorie { Name = DbHelper.CategorieDefaultName(datatype), Datatype = datatype });
                return GetCategories(datatype);
            }
            foreach (var cat in cats)
            {
                // Summary is filled with the record count text for each category and is not saved
                // here.
                cat.Summary = DbHelper.CountRecords(datatype, GetCategorieRecordsCount(datatype, cat.Id));
            }
            return cats;
        }

        public List<String> GetCategoriesNames(EnumsConsts.eDatatypes datatype)
        {
            var ret = new List<string>();
            foreach (var cat in GetCategories(datatype))
            {
                // Names are lowercased with the current culture.
                ret.Add(cat.Name.ToLower());
            }
            return ret;
        }

        public IEnumerable<Categorie> GetCategories()
        {
            // Returns every category of every type, with no flag filter and no Summary filling.
            return Datamodel.GetItems<Categorie>();
        }

        public IEnumerable<IMark> GetCategorieRecords(EnumsConsts.eDatatypes datatype, int idcat)
        {
            // Records of one category for the four mark types; other datatypes give an empty
            // sequence.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return Datamodel.GetItems<Waypoint>(idcat);
                case EnumsConsts.eDatatypes.Track:
                    return Datamodel.GetItems<Track>(idcat);
                case EnumsConsts.eDatatypes.Route:
                    return Datamodel.GetItems<Route>(idcat);
                case EnumsConsts.eDatatypes.Map:
                    return Datamodel.GetItems<MapItem>(idcat);
            }

            return Enumerable.Empty<IMark>();
        }
        public int GetCategorieRecordsCount(EnumsConsts.eDatatypes datatype, int idcat)
        {
            // Counts matching GetCategorieRecords; other datatypes give 0.
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint:
                    return Datamodel.ItemCount<Waypoint>(idcat);
                case EnumsConsts.eDatatypes.Track:
                    return Datamodel.ItemCount<Track>(idcat);
                case EnumsConsts.eDatatypes.Route:
                    return Datamodel.ItemCount<Route>(idcat);
                case EnumsConsts.eDatatypes.Map:
                    return Datamodel.ItemCount<MapItem>(idcat);
            }

            return 0;
        }

        public int GetOrCreateCategorieId(string name, EnumsConsts.eDatatypes datatype)
        {
            // A null name means the datatype's default category name.
            if (name == null)
            {
                name = DbHelper.CategorieDefaultName(datatype);
            }
            var cat = Datamodel.GetCategorie(name, datatype);
            if (cat != null)
                return cat.Id;

            // With no match by name and type, a new category is saved and SaveCategorie's result
            // is returned.
            return SaveCategorie(new Categorie { Name = name, Datatype = datatype });            
        }

        /// <summary>
        /// Cached online track, set by GetOnlineTrack and cleared by DeleteOnlineTrack.
        /// </summary>
        private Track _currentonlinetrack;
        public Track GetOnlineTrack(string _name = null, bool create_ifnot_exist = false)
        {
            // Once a track is cached, later calls return it whatever name is passed; with no cache
            // and a null name, the result is null.
            if (_currentonlinetrack == null && _name != null)
            {
                // The track name is the given name, an underscore and HelperX.TodayToString, so a
                // new day gives a different name.
                var tlname = _name + "_" + HelperX.TodayToString();
                _currentonlinetrack = Datamodel.GetItems<Track>(tlname).FirstOrDefault();
                if (_currentonlinetrack == null)
                {
                    if (create_ifnot_exist)
                    {
                        // New tracks go into the Tracklogs category, start visible and are stamped
                        // with the current UTC time.
                        _currentonlinetrack = new Track
                        {
                            IdCat = GetOrCreateCategorieId("Tracklogs", EnumsConsts.eDatatypes.Track),
                            Name = tlname,
                            Visible = true,
                            Datetime = DateTime.UtcNow
                        };
                        SaveTrack(_currentonlinetrack);

                    }
                }
            }
            return _currentonlinetrack;
        }

        public int DeleteOnlineTrack()
        {
            // Returns 0 when nothing is cached. The cache is cleared only when DeleteTrack reports
            // a positive count, which includes the point rows.
            int retval = 0;
            if (_currentonlinetrack != null)
            {
                retval = DeleteTrack(_currentonlinetrack.Id);
                if (retval > 0)
                {
                    _currentonlinetrack = null;
                }
            }
            return retval;
        }
    }
}
