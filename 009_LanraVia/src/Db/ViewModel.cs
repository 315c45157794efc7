/*
 * Wraps one SQLite connection, through a DataModel, as the per-database access object the rest of
 * the program works with. The full constructor checks the schema version and builds the
 * Whichtables flag set, which records the kinds of records the database holds. It creates tables
 * for a new database, and CreateTable(Categorie) adds more later as needed. Most save, get, count
 * and delete methods pick a generic DataModel call from the record's runtime Type or eDatatypes
 * value. Tracks, routes, projects and drawings own child point rows, so a hard delete removes
 * those children first. The class also keeps per-datatype selection ids and a cached online track,
 * and raises PropertyChanged for its display properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using LanraVia.Db.Statistic;
using LanraVia.Geo;

namespace LanraVia.Db
{
	public class ViewModel : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Stays null when the full constructor returns early on a bad version, and becomes null
		/// again after Dispose. IsDisposed and IsReadOnly test it. Members that dereference it with
		/// the null-forgiving operator throw a NullReferenceException in those states.
		/// </summary>
		private DataModel? Datamodel;
		public DefaultDbs.DbType DbType { get; set; }
		public bool IsTemp { get; set; }
		public bool IsStandardDb { get; set; }

		/// <summary>
		/// NotNullWhen(true) tells callers that the argument is non-null whenever this returns
		/// true, so they need no separate null check. The result depends only on the suffix of
		/// Path.
		/// </summary>
		public static bool IsCyterix([NotNullWhen(true)] ViewModel? viemodel)
		{
			return viemodel != null && viemodel.Path.EndsWithCaseInvariant(".cyterix");
		}
		/// <summary>
		/// Set by the full constructor when the version check fails. In that case Name, Path and
		/// Datamodel are left unset. Of the category readers, only GetCategories(bool) checks this
		/// flag.
		/// </summary>
		public bool CantUse { get; set; }
		public string? CantUseReason { get; set; }
		/// <summary>
		/// A bit set of eDatatypes values. The Has* properties each test one bit. For example,
		/// Waypoint|Track makes HasWps and HasTracks true and HasRoutes false, so GetRoutes returns
		/// an empty sequence without querying. CreateTable(Categorie) ORs in the datatype of each
		/// category it creates.
		/// </summary>
		private EnumsConsts.eDatatypes Whichtables;
		public string Name { get; set; }
		public string Path { get; set; }
		public string? Info { get; set; }

		/// <summary>
		/// Both dictionaries are built only by InitSelected, which only the full constructor calls.
		/// After the connection-only constructor they stay null, and the selection getters and
		/// setters then throw.
		/// </summary>
		private Dictionary<EnumsConsts.eDatatypes, int>? SelectedCategorieId;
		private Dictionary<EnumsConsts.eDatatypes, int>? SelectedMarkId;

		private string? _displayName;

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// PropertyChanged fires only when the new string differs from the stored one, so assigning
		/// the same value twice raises the event once.
		/// </summary>
		public string? DisplayName
		{
			get { return this._displayName; }
			set
			{
				if (value != this._displayName)
				{
					this._displayName = value;
					NotifyPropertyChanged("DisplayName");
				}
			}
		}

		private string? _displayInfo;

		public string? DisplayInfo
		{
			get { return this._displayInfo; }
			set
			{
				if (value != this._displayInfo)
				{
					this._displayInfo = value;
					NotifyPropertyChanged("DisplayInfo");
				}
			}
		}

		/// <summary>
		///  Open connection to database at path.
		/// </summary>
		/// <param name="path">path to database</param>
		/// <param name="name">only relevant for displaying purpose</param>
		/// <param name="whichtables">for prenumerated dbs, default set this parameters to eDatatypes.Undef (=0) and the needed tables will be inserted once the user enters the first poi/track/route etc. (lazy table creation)</param>
		public ViewModel(SQLite.SQLiteConnectionEx conn,  string path, string name, EnumsConsts.eDatatypes whichtables)
		{
			bool newdb;
			string reason;
			// Besides the verdict, this reports whether the database is still empty (newdb) and,
			// on failure, a reason text for CantUseReason.
			bool goodversion = QvmdbVersion.CheckVersion(conn, out newdb, out reason);

			if (!goodversion)
			{
				// Returning here leaves Datamodel null, so IsDisposed and IsReadOnly both report
				// true for an unusable database.
				CantUse = true;
				CantUseReason = reason;
				return;
			}
			Name = name;
			Path = path;
			Datamodel = new DataModel(conn);

			// The version stamp and the Categorie table are written first because the Undef branch
			// below reads categories. CreateTables, called further down, also reads and adds
			// categories.
			if (newdb)
			{
				QvmdbVersion.WriteVersion(Datamodel._conn);
				Datamodel.CreateTable<Categorie>();
			}

			Whichtables = whichtables; //The caller determines which tables will be created

			// With Undef, the flags are rebuilt from the stored categories. For example, one
			// Waypoint category and one Map category give Waypoint|Map. On a brand-new database no
			// categories exist yet, so the value stays Undef.
			if (Whichtables == EnumsConsts.eDatatypes.Undef) //if not set, the tables depend on the existing categories
			{
				foreach (Categorie cat in this.GetCategories(false))
				{
					Whichtables |= cat.Datatype;
				}
			}
			this.InitSelected();
			// Only a new database gets its tables here. An existing one relies on tables already
			// present, plus the lazy CreateTable(Categorie) path when a category of a new datatype
			// appears.
			if (newdb)
			{
				CreateTables();
			}
			// When DataModel's AutoClose is set, the connection is closed as soon as setup is
			// done.
			if (Datamodel.AutoClose)
			{
				Close();
			}
		}
		
		/// <summary>
		/// Lightweight constructor: it skips the version check, leaves Name unset, and builds
		/// neither the selection dictionaries nor the Whichtables flags. Whichtables keeps its
		/// default value, and the type-gated getters rely on it.
		/// </summary>
		public ViewModel(SQLite.SQLiteConnectionEx conn)
		{
			Datamodel = new DataModel(conn);
			Path = conn.DatabasePath;
		}



		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Swaps in a new connection for the given file. Whichtables and the selection ids keep
		/// their previous values. Name becomes the file name without its extension, so "trip.db"
		/// gives "trip". The earlier DataModel is not closed here.
		/// </summary>
		public void ReOpen(string path, bool open_readonly)
		{
			Name = System.IO.Path.GetFileNameWithoutExtension(path);
			Path = path;
			var conn = new SQLite.SQLiteConnectionEx(path, open_readonly);
			Datamodel = new DataModel(conn);
			if (Datamodel.AutoClose)
			{
				Close();
			}
		}

		

		public SQLite.SQLiteConnectionEx? GetConenction()
		{
			return Datamodel?._conn;
		}
		/// <summary>
		/// Equality is decided by Name alone, so two view models over different files with the same
		/// Name compare equal.
		/// </summary>
		public override bool Equals(object? obj)
		{
			return this.Name == (obj as ViewModel)?.Name;
		}

		public bool IsSameViewmodel
		{
			get { return Datamodel.IsReadOnly; }
		}
		

		public bool IsReadOnly
		{
			// True when disposed or unusable, and also when the connection itself is read-only.
			// NeedRecalcSummary and GetSummary use it to skip writes.
			get { return Datamodel == null || Datamodel.IsReadOnly; }
		}

		public void Close()
		{
			Datamodel?.Close();
		}

		/// <summary>
		/// Close uses a null-conditional call, so calling Dispose a second time does nothing more.
		/// Afterwards IsDisposed is true.
		/// </summary>
		public void Dispose()
		{
			Close();
			Datamodel = null;
		}

		public bool IsDisposed
		{
			get { return Datamodel == null; }
		}

		public int Vacuum()
		{
			return Datamodel!.Vacuum();
		}

		/// <summary>
		/// For each flag that is set, this ensures the table or tables exist. When the flags were
		/// preset by the caller, it also ensures a default category exists. When Whichtables was
		/// Undef, the flags are rebuilt from the stored categories and no default categories are
		/// created. A Poi flag gets a category named "Pois" whatever the flags held before.
		/// </summary>
		private void CreateTables()
		{
			bool didnt_exist_before = true;
			if (Whichtables == EnumsConsts.eDatatypes.Undef)
			{
				foreach (Categorie cat in GetCategories(false))
				{
					Whichtables |= cat.Datatype;
				}
				didnt_exist_before = false;
			}
			if (HasWps)
			{
				if (didnt_exist_before)
				{
					// GetOrCreateCategorieId goes through CreateTable(Categorie), which also
					// creates this datatype's table and sets its flag before the explicit
					// CreateTable call below.
					this.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Waypoint);
				}
				Datamodel!.CreateTable<Waypoint>();
				// Test data is seeded only into the database whose Name equals the localized
				// DbMyData resource string.
				if (Name == Localization.AppResources.DbMyData)
				{
					Datamodel.DebugFillSomeTestData(EnumsConsts.eDatatypes.Waypoint);
				}
			}

			if (HasTracks)
			{
				if (didnt_exist_before)
				{
					this.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Track);
				}
				Datamodel!.CreateTable<Track>();
				Datamodel.CreateTable<Trackpoint>();
				if (Name == Localization.AppResources.DbMyData)
				{
					Datamodel.DebugFillSomeTestData(EnumsConsts.eDatatypes.Track);
				}
			}

			if (HasRoutes)
			{
				if (didnt_exist_before)
				{
					this.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Route);
				}
				Datamodel!.CreateTable<Route>();
				Datamodel.CreateTable<RouteWaypoint>();
				if (Name == Localization.AppResources.DbMyData)
				{
					Datamodel.DebugFillSomeTestData(EnumsConsts.eDatatypes.Route);
				}
			}

			if (HasMaps)
			{
				if (didnt_exist_before)
				{
					this.GetOrCreateCategorieId(null, EnumsConsts.eDatatypes.Map);
				}
				Datamodel!.CreateTable<MapItem>();
				// Sample maps are added only when PlatformDependant.IsLanraVia is false.
				if (!PlatformDependant.IsLanraVia)
				{
					SampleMaps.AddSampleMaps(this);
				}
			}

			if (HasMapTiles)
			{
				Datamodel!.CreateTable<MapTile>();
			}
			if (Has(EnumsConsts.eDatatypes.Poi))
			{
				// GetOrCreateCategorieId turns Poi into Waypoint, so "Pois" ends up as a Waypoint
				// category. The PoiMark table is created separately.
				this.GetOrCreateCategorieId("Pois", EnumsConsts.eDatatypes.Poi);
				Datamodel!.CreateTable<PoiMark>();
			}
		}


		public bool HasWps
		{
			get { return ((int)Whichtables).IsFlagSet((int)EnumsConsts.eDatatypes.Waypoint); }
		}

		public bool HasMaps
		{
			get { return ((int)Whichtables).IsFlagSet((int)EnumsConsts.eDatatypes.Map); }
		}
		public bool HasMapTiles
		{
			get { return ((int)Whichtables).IsFlagSet((int)EnumsConsts.eDatatypes.MapTile); }
		}

		public bool HasTracks
		{
			get { return ((int)Whichtables).IsFlagSet((int)EnumsConsts.eDatatypes.Track); }
		}

		public bool HasRoutes
		{
			get { return ((int)Whichtables).IsFlagSet((int)EnumsConsts.eDatatypes.Route); }
		}

		public bool Has(EnumsConsts.eDatatypes datatype)
		{
			return ((int)Whichtables).IsFlagSet((int)datatype);
		}
		public FileObject GetDbFileobject()
		{
			return new FileObject() { Name = this.Name, Path = this.Path };
		}


		public int SaveMapTile(int z, int x, int y, byte[] image)
		{
			var mtile = new MapTile() { Z = z, X = x, Y = y, Tile = image };
			return Datamodel!.SaveMapTile(mtile);
		}

		/// <summary>
		/// Pixel-unit areas use West and North as tile x and y directly. WGS84 areas are scaled by
		/// 100000 and truncated toward zero: West 8.123456 gives x 812345, and North 47.5 gives y
		/// 4750000. GetMapTile(LocationArea) uses the same conversion, so the keys match.
		/// </summary>
		public int SaveMapTile(LocationArea area, byte[] image)
		{
			MapTile? mtile = null;
			if (area.Unit == LanraVia.Geo.Units.eUnits.CoordinatePixel)
			{
				mtile = new MapTile() { Z = area.Level, X = (int)area.West, Y = (int)area.North, Tile = image };
			}
			else
			if (area.Unit == LanraVia.Geo.Units.eUnits.CoordinateWgs84)
			{
				mtile = new MapTile() { Z = area.Level, X = (int)(area.West * 100000), Y = (int)(area.North * 100000), Tile = image };
			}
			return Datamodel!.SaveMapTile(mtile);
		}

		public int SaveMapTile(MapTile tile)
		{
			return Datamodel!.SaveMapTile(tile);
		}

		/// <summary>
		/// Einfügen oder existierenden updaten
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int SaveWaypoint(Waypoint item)
		{
			return Datamodel!.SaveItem<Waypoint>(item);
		}

		public int SaveProject(Project item)
		{
			return Datamodel!.SaveItem<Project>(item);
		}

		public int SaveTrack(Track item)
		{
			return Datamodel!.SaveItem<Track>(item);
		}

		public int SaveRoute(Route item)
		{
			return Datamodel!.SaveItem<Route>(item);
		}
		public int SaveDrawing(Drawing item)
		{
			return Datamodel!.SaveItem<Drawing>(item);
		}

		public int SaveMap(MapItem item)
		{
			return Datamodel!.SaveItem<MapItem>(item);
		}

		public int SaveCategorie(Categorie item)
		{
			return Datamodel!.SaveItem<Categorie>(item);
		}

		public int SaveProjParams(ProjParams item)
		{
			return Datamodel!.SaveItem<ProjParams>(item);
		}
		   
		/// <summary>
		/// types of Marks: Waypoint, Map, Track, Route, RouteWaypoint, Trackpoint, Categorie
		/// </summary>
		/// <param name="mark"></param>
		public int SaveMark(IMark mark)
		{
			if (mark is Trackpoint || mark is RouteWaypoint)
			{
				return this.SavePoint((RouteWaypoint)mark);
			}
			//Poi als normalen Wp speichern, damit auf bekannte Orte TP und OSD zeigt
			if (mark is PoiMark)
			{
				// The POI is converted with ToWp and written as an ordinary Waypoint row, not into
				// the PoiMark table. The result of that waypoint save is returned.
				return SaveWaypoint((mark as PoiMark)!.ToWp); 
			}
			if (mark is Waypoint)
			{
				return SaveWaypoint((Waypoint)mark);
			}
			if (mark is Route)
			{
				return SaveRoute((Route)mark);
			}
			if (mark is Track)
			{
				return SaveTrack((Track)mark);
			}
			if (mark is MapItem)
			{
				return SaveMap((MapItem)mark);
			}
			if (mark is Categorie)
			{
				return SaveCategorie((Categorie)mark);
			}
			if (mark is Project)
			{
				return SaveProject((Project)mark);
			}
			if (mark is Drawing)
			{
				return SaveDrawing((Drawing)mark);
			}
			if (mark is Photo)
			{
				return Datamodel!.SaveItem<Photo>((Photo)mark);
			}
			return 0;
		}


		//----------------------------------------------------------------------------
		//POIs
		//----------------------------------------------------------------------------
		public IEnumerable<PoiMark> GetPoiMarks(string tilekey)
		{
			// Returns the POI rows whose TileKey column equals the bound parameter, with category
			// id 0 and an empty sort string.
			return Datamodel!.GetItems<PoiMark>(0, "", "TileKey=?", new object[] { tilekey });
		}

		/// <summary>
		/// einfügen oder existierende updaten
		/// </summary>
		/// <param name="pois"></param>
		/// <returns></returns>
		public int SavePoiMarks(IEnumerable<PoiMark> pois)
		{
			// The input is copied to a list once before DataModel saves the batch.
			return Datamodel!.SaveItems<Db.PoiMark>(pois.ToList());
		}


		//----------------------------------------------------------------------------
		//Tiles
		//----------------------------------------------------------------------------
		public MapTile? GetMapTile(int z, int x, int y)
		{
			return Datamodel!.GetMapTile(z, x, y);
		}

		public MapTile? GetMapTile(LocationArea area)
		{
			// Uses the same unit conversion as SaveMapTile(LocationArea). An area in any other
			// unit returns null without a lookup.
			if (area.Unit == LanraVia.Geo.Units.eUnits.CoordinatePixel)
			{
				return GetMapTile(area.Level, (int)area.West, (int)area.North);
			}
			else
			if (area.Unit == LanraVia.Geo.Units.eUnits.CoordinateWgs84)
			{
				int x = (int)(area.West * 100000);
				int y = (int)(area.North * 100000);
				return GetMapTile(area.Level, x, y);
			}
			return null;
		}

		//----------------------------------------------------------------------------
		//Marks
		//----------------------------------------------------------------------------
		public LocationArea? GetArea(IMark mark)
		{
			// The match is on the exact runtime type, so a subclass of one of these types falls
			// through to null. A waypoint gives an area joined from its single coordinate. Tracks
			// and routes get their bounds from their child points, looked up by the parent Id.
			Type type = mark.GetType();
			if (type == typeof(Waypoint))
			{
				var area = new LocationArea();
				area.Join(((Waypoint)mark).Coordinate);
				return area;
			}
			if (type == typeof(MapItem))
			{
				return ((MapItem)mark).Area(0);
			}
			if (type == typeof(Track))
			{
				return Datamodel!.GetArea<Trackpoint>(mark.Id);
			}
			if (type == typeof(Route))
			{
				return Datamodel!.GetArea<RouteWaypoint>(mark.Id);
			}
			return null;
		}
		/// <summary>
		/// Den ersten mit dem angegebenen Namen in dem angegebenen Datatype finden
		/// </summary>
		/// <param name="name"></param>
		/// <param name="datatype"></param>
		/// <param name="idcat"></param>
		/// <returns></returns>
		public IMark? FindFirstMark(string name, EnumsConsts.eDatatypes datatype, int idcat = 0)
		{
			// An idcat of 0 means any category; otherwise both name and category must match.
			// Tracks, routes, waypoints and maps are queried only when their flag is set.
			// Categories, projects, drawings and photos use the name-only lookup and ignore idcat.
			// Any exception is swallowed and gives null.
			try
			{
				object[] param;
				string where;
				if (idcat == 0)
				{
					param = new object[] { name };
					where = " [name]=? ";
				}
				else
				{
					param = new object[] { name, idcat };
					where = " [name]=? and [idcat]=? ";
				}
				if (datatype == EnumsConsts.eDatatypes.Track)
				{
					if (HasTracks)
					{
						var trk = Datamodel!.GetItems<Track>(0, null, where, param).FirstOrDefault();
						if (trk != null)
						{
							return trk;
						}
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Route)
				{
					if (HasRoutes)
					{
						var trk = Datamodel!.GetItems<Route>(0, null, where, param).FirstOrDefault();
						if (trk != null)
						{
							return trk;
						}
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Waypoint)
				{
					if (HasWps)
					{
						var trk = Datamodel!.GetItems<Waypoint>(0, null, where, param).FirstOrDefault();
						if (trk != null)
						{
							return trk;
						}
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Map)
				{
					if (HasMaps)
					{
						var map = Datamodel!.GetItems<MapItem>(0, null, where, param).FirstOrDefault();
						if (map != null)
						{
							return map;
						}
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Categorie)
				{
					// idcat and the prepared where clause are not used in this branch, so only the
					// name filter applies.
					var categorie = Datamodel!.GetItems<Categorie>(name).FirstOrDefault();
					if (categorie != null)
					{
						return categorie;
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Project)
				{
					var project = Datamodel!.GetItems<Project>(name).FirstOrDefault();
					if (project != null)
					{
						return project;
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Drawing)
				{
					var draw = Datamodel!.GetItems<Drawing>(name).FirstOrDefault();
					if (draw != null)
					{
						return draw;
					}
				}
				else
				if (datatype == EnumsConsts.eDatatypes.Photo)
				{
					var photo = Datamodel!.GetItems<Photo>(name).FirstOrDefault();
					if (photo != null)
					{
						return photo;
					}
				}
			}
			catch (Exception)
			{
				//suppress exception is something wrong with db - fdb file among others
			}
			return null;
		}

		/// <summary>
		/// Returns all entries of the Meta table.
		/// </summary>
		/// <returns></returns>
		public List<Meta> GetAllMetas()
		{
			// Reads every row of the Meta table with a raw select, bypassing the category and type
			// dispatch.
			return Datamodel!._conn.QuerySimple<Meta>("select * from Meta").ToList();
		}

		public SQLite.TableQuery<T> Table<T>() where T : new()
		{
			return Datamodel!.Table<T>();
		}

		/// <summary>
		/// When the table flag is not set, this returns an empty sequence without touching the
		/// database, so a missing table does not raise an error. The same pattern holds for the
		/// getters down to Overlays.
		/// </summary>
		public IEnumerable<Waypoint> GetWaypoints(int catid, string? sort = null, string? where = null)
		{
			return HasWps ? Datamodel!.GetItems<Waypoint>(catid, sort, where) : Enumerable.Empty<Waypoint>();
		}

		public IEnumerable<Track> GetTracks(int catid, string? sort = null, string? where = null)
		{
			return HasTracks ? Datamodel!.GetItems<Track>(catid, sort, where) : Enumerable.Empty<Track>();
		}

		public IEnumerable<Route> GetRoutes(int catid, string? sort = null, string? where = null)
		{
			return HasRoutes ? Datamodel!.GetItems<Route>(catid, sort, where) : Enumerable.Empty<Route>();
		}

		public IEnumerable<MapItem> GetMaps(int catid, string? sort = null, string? where = null)
		{
			return HasMaps ? Datamodel!.GetItems<MapItem>(catid, sort, where) : Enumerable.Empty<MapItem>();
		}

		public IEnumerable<Categorie> GetCategories(int catid, string? sort = null, string? where = null)
		{
			return GetMarks<Categorie>(catid, sort, where);
		}


		/// <summary>
		/// Not gated by Whichtables. Any exception raised by the GetItems call is turned into an
		/// empty sequence.
		/// </summary>
		public IEnumerable<T> GetMarks<T>(int catid, string? sort = null, string? where = null) where T : IMark, new()
		{
			try
			{
				return Datamodel!.GetItems<T>(catid, sort, where); ;
			}
			catch (Exception)
			{
				return Enumerable.Empty<T>();
			}
		}


		public IEnumerable<T> GetPointsInArea<T>(LocationArea area) where T : IMarkPoint, new()
		{
			try
			{
				return Datamodel!.GetPointsInArea<T>(area);
			}
			catch (Exception)
			{
				return Enumerable.Empty<T>();
			}
		}

		/// <summary>
		/// Returns all "Track" or "Route" objects that have points in the specified area.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="area"></param>
		/// <returns>ID parent packed into sql considition.</returns>
		public string? GetParentsIdInArea<T>(LocationArea area) where T : IMarkPoint, new()
		{
			// Checks to see if the objects exist before retrieving any data.
			if (typeof(T) == typeof(RouteWaypoint) && !HasRoutes) return null;
			if (typeof(T) == typeof(Trackpoint) && !HasTracks) return null;

			try
			{
				// Collects the distinct parent ids of the points inside the area. For example,
				// points with parents 4, 4 and 9 give "(+Id IN (4,9))". Null means no matching
				// parents or a failed query.
				var list = Datamodel!.GetPointsInArea<T>(area).Select((p) => p.IdParent).Distinct().ToList();
				if (list.Count > 0)
				{
					return "(+Id IN (" + string.Join(",", list) + "))";
				}
			}
			catch (Exception)
			{
			}
			return null;	//empty
		}

		public IEnumerable<Waypoint> SharedWaypoints()
		{
			// Returns waypoints whose flags include SharedLocation, and only when the waypoint
			// table flag is set.
			return HasWps ? Datamodel!.GetItemsFlag<Waypoint>((int)EnumsConsts.eFlags.SharedLocation) : Enumerable.Empty<Waypoint>();
		}

		public IEnumerable<Waypoint> VisibleWaypoints()
		{
			return HasWps ? Datamodel!.GetVisibleItems<Waypoint>() : Enumerable.Empty<Waypoint>();
		}
		public IEnumerable<Track> VisibleTracks()
		{
			return HasTracks ? Datamodel!.GetVisibleItems<Track>() : Enumerable.Empty<Track>();
		}
		public IEnumerable<Route> VisibleRoutes()
		{
			return HasRoutes ? Datamodel!.GetVisibleItems<Route>() : Enumerable.Empty<Route>();
		}
		public IEnumerable<MapItem> VisibleMaps()
		{
			return HasMaps ? Datamodel!.GetVisibleItems<MapItem>() : Enumerable.Empty<MapItem>();
		}
		public IEnumerable<MapItem> MainMaps()
		{
			//map with layer "0" are main maps
			return HasMaps ? Datamodel!.GetItemsOnLayer<MapItem>(0) : Enumerable.Empty<MapItem>();
		}
		public IEnumerable<MapItem> Overlays()
		{
			//map with layer different from "0" are overlays
			return HasMaps ? Datamodel!.GetItemsNotOnLayer<MapItem>(0) : Enumerable.Empty<MapItem>();
		}

		
		
		//Standard
		public Waypoint GetWaypoint(int id)
		{
			// These single-id getters are not gated by Whichtables. What they return for a missing
			// id is decided by DataModel.GetItem.
			return Datamodel!.GetItem<Waypoint>(id);
		}
		public RouteWaypoint GetRouteWaypoint(int id)
		{
			return Datamodel!.GetItem<RouteWaypoint>(id);
		}

		public Track GetTrack(int id)
		{
			return Datamodel!.GetItem<Track>(id);
		}

		public Route GetRoute(int id)
		{
			return Datamodel!.GetItem<Route>(id);
		}

		public MapItem GetMap(int id)
		{
			return Datamodel!.GetItem<MapItem>(id);
		}

		public Categorie GetCategorie(int id)
		{
			return Datamodel!.GetItem<Categorie>(id);
		}
		/// <summary>
		/// for internal "fenster" consistency only! Avoid calling in a master detail view if following the internal link
		/// </summary>
		/// <param name="id"></param>
		/// <param name="datatype"></param>
		/// <returns></returns>
		public IMark? GetMark(int id, EnumsConsts.eDatatypes datatype)
		{
			// DbHelper maps the enum value to a Type, and the Type overload below then does the
			// dispatch.
			Type tp = DbHelper.DatatypesToType(datatype);
			return GetMark(id, tp);
		}
		public IMark? GetMark(int id, Type tp)
		{
			// Matches the exact Type. Trackpoint goes through GetPoint rather than GetItem. An
			// unmatched type returns null.
			if (tp == typeof(Waypoint))
			{
				return GetWaypoint(id);
			}
			if (tp == typeof(Route))
			{
				return GetRoute(id);
			}

			if (tp == typeof(RouteWaypoint))
			{
				return GetRouteWaypoint(id);
			}
			if (tp == typeof(Trackpoint))
			{
				return  Datamodel!.GetPoint<Trackpoint>(id);	//not really a "mark" so not supported by GetMarks, only by GetTrackPoints
			}
		
			if (tp == typeof(Track))
			{
				return GetTrack(id);
			}
			if (tp == typeof(MapItem))
			{
				return GetMap(id);
			}
			if (tp == typeof(Categorie))
			{
				return GetCategorie(id);
			}
			if (tp == typeof(Project))
			{
				return Datamodel!.GetItem<Project>(id);
			}
			if (tp == typeof(Drawing))
			{
				return Datamodel!.GetItem<Drawing>(id);
			}
			if (tp == typeof(DrawingEntity))
			{
				return Datamodel!.GetItem<DrawingEntity>(id);
			}
			if (tp == typeof(Photo))
			{
				return Datamodel!.GetItem<Photo>(id);
			}
			return null;
		}

		/// <summary>
		/// These counts are not gated by the table flags and are read from the database on each
		/// access.
		/// </summary>
		public int CountMaps
		{
			get { return Datamodel!.ItemCount<MapItem>(); }
		}

		public int CountWaypoints
		{
			get { return Datamodel!.ItemCount<Waypoint>(); }
		}

		public int CountPois
		{
			get { return Datamodel!.ItemCount<Db.PoiMark>(); }
		}

		public int CountTracks
		{
			get { return Datamodel!.ItemCount<Track>(); }
		}

		public int CountRoutes
		{
			get { return Datamodel!.ItemCount<Route>(); }
		}

		public int CountProjects
		{
			get { return Datamodel!.ItemCount<Project>(); }
		}

		public int CountTiles
		{
			get { return Datamodel!.TileCount(); }
		}

		/// <summary>
		/// Alle Maps sichtbar machen oder Sichtbarkeit aufheben
		/// </summary>
		/// <param name="visible"></param>
		public void SetAllMapsVisible(bool visible)
		{
			Datamodel!.SetAllVisible<MapItem>(visible);
		}

		/// <summary>
		/// alle Marks sichtbar machen oder Sichtbarkeit aufheben
		/// </summary>
		/// <param name="visible"></param>
		public void SetAllMarksVisible(bool visible)
		{
			// Changes visibility for waypoints, tracks and routes only; maps are handled by
			// SetAllMapsVisible.
			Datamodel!.SetAllVisible<Waypoint>(visible);
			Datamodel!.SetAllVisible<Track>(visible);
			Datamodel!.SetAllVisible<Route>(visible);
		}

		/// <summary>
		/// helper deletion methods
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tp"></param>
		/// <param name="deletemode"></param>
		/// <returns></returns>
		internal int DeleteItem(int id, Type tp, DeleteMode deletemode)
		{
			// Categorie is not handled in this dispatch and returns 0 like any other unmatched
			// type. DeleteItemKeepId routes categories to DeleteCategorie instead.
			if (tp == typeof(Waypoint))
			{
				return DeleteWaypoint(id, deletemode);
			}
			if (tp == typeof(Route))
			{
				return DeleteRoute(id, deletemode);
			}
			if (tp == typeof(Track))
			{
				return DeleteTrack(id, deletemode);
			}
			if (tp == typeof(MapItem))
			{
				return DeleteMap(id, deletemode);
			}
			//points can't be deleted by CatScan!!! because they are deleted on parent deletion
			if (tp == typeof(Trackpoint))
			{
				return DeleteTrackpoint(id, deletemode);
			}
			if (tp == typeof(RouteWaypoint))
			{
				return DeleteRouteWaypoint(id, deletemode);
			}
			if (tp == typeof(Project))
			{
				return DeleteProject(id, deletemode);
			}
			if (tp == typeof(ProjectItem))
			{
				return DeleteProjectItem(id, deletemode);
			}
			if (tp == typeof(Drawing))
			{
				return DeleteDrawing(id, deletemode);
			}
			if (tp == typeof(Photo))
			{
				return DeletePhoto(id, deletemode);
			}
			return 0;
		}

		

		public int DeleteAllTiles()
		{
			return Datamodel!.DeleteAllTiles();
		}
		/// <summary>
		/// Einen Datensatz löschen (wahlweise eRecyclemode)
		/// Graphische Controls, die eingebunden sind, mache keine Datensätze verfügbar,
		/// also gehe nicht davon aus, dass einfach in den RecyclingBin click gemacht wird und alles okay ist.
		/// Die Controls reagieren erst, wenn X Datensätze geändert wurden.
		/// </summary>
		/// <param name="mark"></param>
		public int DeleteItem(IMark mark, DeleteMode deletemode)
		{
			// Id is reset only when the delete reports a nonzero count. GetSummary then treats the
			// object as unsaved.
			int ok = DeleteItem(mark.Id, mark.GetType(), deletemode);
			if (ok != 0)
			{
				mark.Id = 0;	//nur er selbst wird aus der DB gelöscht
			}
			return ok;
		}

		public int DeleteItemKeepId(IMark mark, DeleteMode deletemode)
		{
			// A category goes to DeleteCategorie, which in Delete mode also removes the records it
			// holds. Other marks keep their Id after deletion.
			if (mark is Categorie)
			{
				return DeleteCategorie((mark as Categorie)!, deletemode);
			}
			return DeleteItem(mark.Id, mark.GetType(), deletemode);
		}

		/// <summary>
		/// The enum counterpart of the Type dispatch above. Unmatched values, such as Categorie,
		/// return 0.
		/// </summary>
		public int DeleteItem(int id, EnumsConsts.eDatatypes datatype, DeleteMode deletemode)
		{
			if (datatype == EnumsConsts.eDatatypes.Waypoint)
			{
				return DeleteWaypoint(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Map)
			{
				return DeleteMap(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Track)
			{
				return DeleteTrack(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Trackpoint)
			{
				return DeleteTrackpoint(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Route)
			{
				return DeleteRoute(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.RouteWP)
			{
				return DeleteRouteWaypoint(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Project)
			{
				return DeleteProject(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Drawing)
			{
				return DeleteDrawing(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.ProjectItem)
			{
				return DeleteProjectItem(id, deletemode);
			}
			if (datatype == EnumsConsts.eDatatypes.Photo)
			{
				return DeletePhoto(id, deletemode);
			}
			return 0;
		}

		public int DeleteRouteWaypoint(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoint<RouteWaypoint>(id, deletemode);
		}

		public int DeleteRouteWaypoints(int idparent, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoints<RouteWaypoint>(idparent, deletemode);
		}

		public int DeleteProjectItem(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoint<ProjectItem>(id, deletemode);
		}

		public int DeleteProjectItems(int idparent, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoints<ProjectItem>(idparent, deletemode);
		}

		public int DeleteTrackpoint(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoint<Trackpoint>(id, deletemode);
		}

		public int DeleteTrackpoints(int idparent, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoints<Trackpoint>(idparent, deletemode);
		}

		public int DeleteWaypoint(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeleteItem<Waypoint>(id, deletemode);
		}

		public int DeleteDrawing(int id, DeleteMode deletemode)
		{
			// Only DeleteMode.Delete removes the child entities first; other modes act on the
			// drawing row alone. The result is the sum of both counts, so 3 entities plus 1
			// drawing gives 4.
			int ok = 0;
			int subitemsdeleted = 0;
			if (deletemode == DeleteMode.Delete)
			{
				subitemsdeleted = DeleteDrawingEntities(id, deletemode);
			}
			ok = Datamodel!.DeleteItem<Drawing>(id, deletemode);

			return subitemsdeleted + ok;
		}

		public int DeleteDrawingEntities(int idparent, DeleteMode deletemode)
		{
			return Datamodel!.DeletePoints<DrawingEntity>(idparent, deletemode);
		}

		/// <summary>
		/// Same pattern as DeleteDrawing: project items are removed only in Delete mode, before the
		/// project row, and the counts are added together.
		/// </summary>
		public int DeleteProject(int id, DeleteMode deletemode)
		{
			int ok = 0;
			int subitemsdeleted = 0;
			if (deletemode == DeleteMode.Delete)
			{
				subitemsdeleted = DeleteProjectItems(id, deletemode);
			}
			ok = Datamodel!.DeleteItem<Project>(id, deletemode);

			return subitemsdeleted + ok;
		}

		public int DeleteRoute(int id, DeleteMode deletemode)
		{
			int ok = 0;
			int subitemsdeleted = 0;
			if (deletemode == DeleteMode.Delete)
			{
				//RouteWP löschen
				subitemsdeleted = DeleteRouteWaypoints(id, deletemode);
			}
			ok = Datamodel!.DeleteItem<Route>(id, deletemode);

			return subitemsdeleted + ok;
		}

		/// <summary>
		/// Löscht einen Track entsprechend des Löschmodus mit allen Trackpoints
		/// </summary>
		/// <param name="id"></param>
		/// <param name="deletemode"></param>
		/// <returns></returns>
		public int DeleteTrack(int id, DeleteMode deletemode)
		{
			// In Delete mode the trackpoints go first, so no point row is left pointing at a
			// removed track. For example, 120 points plus the track gives 121.
			int ok = 0;
			int subitemsdeleted = 0;
			if (deletemode == DeleteMode.Delete)
			{
				//Löscht alle Trackpoints, die zur Track-ID gehören
				subitemsdeleted = Datamodel!.DeletePoints<Trackpoint>(id, deletemode);
			}
			ok = Datamodel!.DeleteItem<Track>(id, deletemode);

			return subitemsdeleted + ok;
		}

		public int DeleteMap(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeleteItem<MapItem>(id, deletemode);
		}

		public int DeletePhoto(int id, DeleteMode deletemode)
		{
			return Datamodel!.DeleteItem<Photo>(id, deletemode);
		}
		/// <summary>
		/// an alle enthaltene Records geht man nur, wenn Datensätze gelöscht werden sollen
		/// </summary>
		/// <param name="cat"></param>
		/// <param name="deletemode"></param>
		/// <returns></returns>
		public int DeleteCategorie(Categorie cat, DeleteMode deletemode)
		{
			// In Delete mode, map and waypoint records are removed in one table-wide delete by
			// category id. Other datatypes are deleted record by record through DeleteItem, so
			// their child points go too. The category row is deleted last in every mode.
			if (deletemode == DeleteMode.Delete)
			{
				if (cat.Datatype == EnumsConsts.eDatatypes.Map)
				{
					Datamodel!.DeleteAllFromTable<MapItem>(cat.Id, deletemode);
				}
				else
				if (cat.Datatype == EnumsConsts.eDatatypes.Waypoint)
				{
					Datamodel!.DeleteAllFromTable<Waypoint>(cat.Id, deletemode);
				}
				else
				{
					// For a Track category, each record goes through DeleteTrack, which also
					// removes that track's trackpoints.
					foreach (IMark mark in GetCategorieRecords(cat.Datatype, cat.Id, null))
					{
						DeleteItem(mark.Id, cat.Datatype, deletemode);
					}
				}
			}
			return Datamodel!.DeleteItem<Categorie>(cat.Id, deletemode);
		}

		public int RestoreItem(IMark mark)
		{
			// The table name comes from the CLR type name, so a Track is restored from the table
			// named "Track". This only works when table names equal class names.
			string tablename = mark.GetType().Name;
			return Datamodel!.RestoreItem(mark.Id, tablename);
		}
		//----------------------------------------------------------------------------
		//Points
		//----------------------------------------------------------------------------
		public IMarkPoint? GetPoint(int id, Type tp)
		{
			// Only the four point types are handled; any other Type gives null.
			if (tp == typeof(Trackpoint))
			{
				return Datamodel!.GetPoint<Trackpoint>(id);
			}
			if (tp == typeof(RouteWaypoint))
			{
				return Datamodel!.GetPoint<RouteWaypoint>(id);
			}
			if (tp == typeof(ProjectItem))
			{
				return Datamodel!.GetPoint<ProjectItem>(id);
			}
			if (tp == typeof(DrawingEntity))
			{
				return Datamodel!.GetPoint<DrawingEntity>(id);
			}
			return null;
		}

		public int SavePoint(IMarkPoint mark)
		{
			// A point without a parent id is rejected with 0 before any write.
			if (mark.IdParent == 0)
			{
				return 0;
			}

			Type type = mark.GetType();
			if (type == typeof(Trackpoint))
			{
				return Datamodel!.SavePointItem<Trackpoint>((Trackpoint)mark);
			}
			if (type == typeof(RouteWaypoint))
			{
				return Datamodel!.SavePointItem<RouteWaypoint>((RouteWaypoint)mark);
			}
			if (type == typeof(ProjectItem))
			{
				return Datamodel!.SavePointItem<ProjectItem>((ProjectItem)mark);
			}
			if (type == typeof(DrawingEntity))
			{
				return Datamodel!.SavePointItem<DrawingEntity>((DrawingEntity)mark);
			}
			return 0;
		}

		public int SavePointsAdd<T>(List<T> points) 
		{
			return Datamodel!.SavePoints(points);
		}

		/// <summary>
		/// Asks DataModel for the next position in the parent's point list, so a new point is
		/// appended at the end. Types other than Track and Route give 0.
		/// </summary>
		public int GetNewPos(IMark parent)
		{
			Type type = parent.GetType();
			if (type == typeof(Track))
			{
				return Datamodel!.GetNewPos<Trackpoint>(parent.Id);
			}
			if (type == typeof(Route))
			{
				return Datamodel!.GetNewPos<RouteWaypoint>(parent.Id);
			}
			return 0;
		}

		/// <summary>
		/// Forwards to DataModel for tracks and routes. Any other parent type does nothing, apart
		/// from breaking into an attached debugger.
		/// </summary>
		public void InsertAtPos(IMark parent, int pos, int count)
		{
			Type type = parent.GetType();
			if (type == typeof(Track))
			{
				 Datamodel!.InsertAtPos<Trackpoint>(parent.Id, pos, count);
				 return;
			}
			if (type == typeof(Route))
			{
				Datamodel!.InsertAtPos<RouteWaypoint>(parent.Id, pos, count);
				return;
			}
			if (System.Diagnostics.Debugger.IsAttached)
			{
				System.Diagnostics.Debugger.Break();
			} 
		}


		/// <summary>
		/// setting needrecalc of already persisted records
		/// </summary>
		/// <param name="mark"></param>
		public void NeedRecalcSummary(IMark mark)
		{
			// An empty Summary marks it as stale, and GetSummary recomputes when it finds one
			// empty. Only persisted marks (Id not 0) are written back, and nothing happens on a
			// read-only database.
			if (!IsReadOnly)
			{
				mark.Summary = String.Empty;
				if (mark.Id != 0)
				{
					Datamodel!.SaveItem<IMark>(mark);
				} 
			}
		}

		/// <summary>
		/// Builds a StatsManager over the given segments, then writes its summary text and
		/// statistics onto the mark. Per the existing note, the points must already be sorted.
		/// </summary>
		public void UpdateTrackStatistic(IMark mark, Segments? points)
		{
			//recalc does not really fit here but Recalc needs mandatory sorting of the parameter points!
			var stats = new StatsManager(points);

			//calc nonpersistent values ("true" methods from IStatistic are for Track and Route)

			mark.Summary = stats!.Summary!;
			stats.CopyStatistics(mark as IStatistic);
		}


		/// <summary>
		/// True when GetSummary produced a different text. For example, an empty summary before and
		/// a recomputed track summary after gives true. GetSummary may save the mark along the way.
		/// </summary>
		public bool UpdateSummary(IMark mark)
		{
			string? before = mark.Summary;
			string? after = GetSummary(mark);
			return before != after;	//result changed Summary in the datamodel
		}

		/// <summary>
		/// Unsaved marks and read-only databases get their stored value back. An empty summary is
		/// filled by kind: a track is recomputed from its points and saved; a route gets the fixed
		/// text "need recalc" without storing it; any other mark gets its Info shortened by Ellipse
		/// with length 40.
		/// </summary>
		public string? GetSummary(IMark mark)
		{
			if (mark.Id == 0 || IsReadOnly)
			{
				return mark.Summary;
			}
			//recalc neccessary ??
			if (String.IsNullOrEmpty(mark.Summary))
			{
				if (mark is Track track)
				{
					//recalc and save (slow but necessary, once);
					Segments? segs = GetSegments(mark);
					UpdateTrackStatistic(mark, segs);

					Datamodel!.SaveItem<IMark>(mark);
				}
				else if (mark is Route)
				{
					//no summary available
					return "need recalc";
				}
				else
				{
					// This value is set only on the in-memory object; it is not saved here.
					mark.Summary = mark.Info.Ellipse(40, true, true);
				}
			}
			return mark.Summary;
		}

		public int GetPointsCount(IMark mark)
		{
			Type type = mark.GetType();
			if (type == typeof(Track))
			{
				return Datamodel!.GetPointsCount<Trackpoint>(mark.Id);
			}
			if (type == typeof(Route))
			{
				return Datamodel!.GetPointsCount<RouteWaypoint>(mark.Id);
			}
			return 0;
		}

		public IEnumerable<Trackpoint> GetTrackPoints(IMark mark, string? sort = null, string? where = null)
		{
			return Datamodel!.GetPoints<Trackpoint>(mark.Id, sort, where);
		}

		public IEnumerable<RouteWaypoint> GetRouteWaypoints(IMark mark, string? sort = null, string? where = null)
		{
			return Datamodel!.GetPoints<RouteWaypoint>(mark.Id, sort, where);
		}

		public IEnumerable<ProjectItem> GetProjectItems(IMark mark, string? sort = null, string? where = null)
		{
			return Datamodel!.GetPoints<ProjectItem>(mark.Id, sort, where);
		}

		public IEnumerable<DrawingEntity> GetDrawingEntities(IMark mark, string? sort = null, string? where = null)
		{
			return Datamodel!.GetPoints<DrawingEntity>(mark.Id, sort, where);
		}

		/// <summary>
		/// A track becomes Segments built from its trackpoints. A route becomes one single-item
		/// Segment per route waypoint, in the order GetRouteWaypoints returns them. Anything else
		/// gives an empty Segments.
		/// </summary>
		public Segments? GetSegments(IMark mark)
		{
			if (mark is Track track)
			{
				return new Segments(GetTrackPoints(mark));
			}
			if (mark is Route route)
			{
				var segs = new Segments();
				foreach (RouteWaypoint item in GetRouteWaypoints(mark))
				{
					//create pseudo segments consisting of exactly one RouteWP item per segment
					var seg = new Segment() {RouteWP = item};
					segs.Add(seg);
				}
				return segs;
			}
			return new Segments();	//empty
		}

		


		//----------------------------------------------------------------------------
		//Misc
		//----------------------------------------------------------------------------

		private void InitSelected()
		{
			// Only Waypoint, Track, Route and Map get entries, all starting at 0. The Dictionary
			// indexer in the selection getters throws KeyNotFoundException for any other datatype
			// unless it was set first.
			this.SelectedCategorieId = new Dictionary<EnumsConsts.eDatatypes, int>();
			this.SelectedMarkId = new Dictionary<EnumsConsts.eDatatypes, int>();

			this.SelectedCategorieId.Add(EnumsConsts.eDatatypes.Waypoint, 0);
			this.SelectedCategorieId.Add(EnumsConsts.eDatatypes.Track, 0);
			this.SelectedCategorieId.Add(EnumsConsts.eDatatypes.Route, 0);
			this.SelectedCategorieId.Add(EnumsConsts.eDatatypes.Map, 0);
			this.SelectedMarkId.Add(EnumsConsts.eDatatypes.Waypoint, 0);
			this.SelectedMarkId.Add(EnumsConsts.eDatatypes.Track, 0);
			this.SelectedMarkId.Add(EnumsConsts.eDatatypes.Route, 0);
			this.SelectedMarkId.Add(EnumsConsts.eDatatypes.Map, 0);
		}

		public void SetSelectedCategorieId(EnumsConsts.eDatatypes datatype, int id)
		{
			// Remove followed by Add works as an upsert, so any datatype can be set, including
			// ones InitSelected did not add.
			this.SelectedCategorieId!.Remove(datatype);
			this.SelectedCategorieId.Add(datatype, id);
		}

		public void SetSelectedMarkId(EnumsConsts.eDatatypes datatype, int id)
		{
			this.SelectedMarkId!.Remove(datatype);
			this.SelectedMarkId.Add(datatype, id);
		}

		public int GetSelectedMarkId(EnumsConsts.eDatatypes datatype)
		{
			return this.SelectedMarkId![datatype];
		}

		public int GetSelectedCategorieId(EnumsConsts.eDatatypes datatype)
		{
			return this.SelectedCategorieId![datatype];
		}

		/// <summary>
		/// Wenn die cat neu ist, wird davon ausgegangen, dass der korrespondierende Tabellentyp auch erstellt wird.
		/// Wenn die cat schon existiert, wird abgefragt, ob es eine ist, der der gleiche Tabellentyp ist, andernfalls
		/// wird es nicht akzeptiert. Beispiel: cat ist ein Waypoint und wird existing angefragt, aber nicht Waypoint 
		/// sondern Map wird angefragt.
		/// </summary>
		/// <param name="cat"></param>
		/// <returns></returns>
		public int CreateTable(Categorie cat)
		{
			// Table work happens only when no category with cat.Id is stored yet. The table or
			// tables for its datatype are created, with Poi sharing the Waypoint table, and the
			// flag is added before the category is saved. An already-stored category returns 0 and
			// nothing is created.
			Categorie fromdb = Datamodel!.GetItem<Categorie>(cat.Id);
			if (fromdb == null)
			{
				switch (cat.Datatype)
				{
					case EnumsConsts.eDatatypes.Waypoint:
					case EnumsConsts.eDatatypes.Poi:
					Datamodel!.CreateTable<Waypoint>();
					break;
					case EnumsConsts.eDatatypes.ProjParams:
					Datamodel!.CreateTable<ProjParams>();
					break;
					case EnumsConsts.eDatatypes.Track:
					Datamodel!.CreateTable<Track>();
					Datamodel.CreateTable<Trackpoint>();
					break;
					case EnumsConsts.eDatatypes.Route:
					Datamodel!.CreateTable<Route>();
					Datamodel.CreateTable<RouteWaypoint>();
					break;
					case EnumsConsts.eDatatypes.Map:
					Datamodel!.CreateTable<MapItem>();
					break;
					case EnumsConsts.eDatatypes.Project:
					Datamodel!.CreateTable<Project>();
					Datamodel.CreateTable<ProjectItem>();
					break;
					case EnumsConsts.eDatatypes.Drawing:
					Datamodel!.CreateTable<Drawing>();
					Datamodel.CreateTable<DrawingEntity>();
					break;
					case EnumsConsts.eDatatypes.Photo:
					Datamodel!.CreateTable<Photo>();
					break;
				}
				Whichtables |= cat.Datatype;	//after dtatype wrote to DB, updatded Whichtables
				return this.SaveCategorie(cat);
			}
			return 0;
		}

		public void CreateTable<T>() 
		{
			Datamodel!.CreateTable<T>();
		}

		public int NewItemCategorieId(EnumsConsts.eDatatypes datatype)
		{
			// Returns the id of the first category of this datatype. When none exists, it creates
			// the default-named one through GetOrCreateCategorie and returns its id.
			var first = Datamodel!.GetCategories(datatype).FirstOrDefault();
			if (first != null)
			{
					return first.Id;
			}
			else
			{
				first = this.GetOrCreateCategorie(datatype);
				return first.Id;
			}
		}

		/// <summary>
		/// Für einen mark, der eingefügt werden soll, wird die cat auf einen sinnvowllen Wert eingestellt, wenn er 0
		/// ist. Außerdem wird wenn nötig die cat erstellt
		/// </summary>
		/// <param name="mark"></param>
		public void SetDefaultCategorieIfNull(IMark mark)
		{
			// Only marks with IdCat 0 are changed; an existing category assignment is kept.
			if (mark.IdCat == 0)
			{
				EnumsConsts.eDatatypes datatype = DbHelper.Datatype(mark);
				mark.IdCat = this.NewItemCategorieId(datatype);
			}
		}

		/// <summary>
		/// only for catscan purpose
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Categorie> GetCategories()
		{
			// Returns every category of every datatype, without counts and without checking
			// CantUse.
			return Datamodel!.GetItems<Categorie>();
		}


		/// <summary>
		/// Category of given "Datatype"
		/// If no category is found, a "Default-Named" category will be generated.
		/// </summary>
		/// <param name="datatype"></param>
		/// <returns></returns>
		public List<Categorie> GetCategories(EnumsConsts.eDatatypes datatype)
		{
			//Filter for all categories of unwanted datatype
            if (((int)Whichtables).IsFlagNotSet((int)datatype))
			{
				// No flag means no table, so an empty list is returned without querying or
				// creating anything.
				return new List<Categorie>();	//no table there => no categories available
			}

			var cats = Datamodel!.GetCategories(datatype).ToList();

			// When no category exists, a default-named one is inserted directly, since the flag
			// being set implies its table exists. The method then calls itself to read it back,
			// and that call normally finds the new row.
			if (cats == null || cats.Count == 0)
			{
				Datamodel!.SaveItem<Categorie>(new Categorie() { Name = DbHelper.CategorieDefaultName(datatype), Datatype = datatype });
				return this.GetCategories(datatype);
			}
			foreach (Categorie cat in cats)
			{
				// Each category's Summary becomes DbHelper's text for its record count.
				cat.Summary = DbHelper.CountRecords(datatype, this.GetCategorieRecordsCount(datatype, cat.Id));
			}
			return cats;
		}

		public List<string> GetCategoriesNames(EnumsConsts.eDatatypes datatype)
		{
			var names = new List<string>();
			foreach (Categorie cat in this.GetCategories(datatype))
			{

				// Names are lowercased so callers can compare them without regard to case.
				names.Add(cat.Name.ToLower());
			}
			return names;
		}


       

		/// <summary>
		/// Gets all categories regardless of their datatype ;  count of records within them
		/// </summary>
		/// <param name="computecounts"></param>
		public IEnumerable<Categorie> GetCategories(bool computecounts)
		{
			// An unusable database gives an empty list. Counts are computed only on request. The
			// list is built first so the counts stay on the same objects that are returned.
			if (CantUse)
			{
				return new List<Categorie>();
			}
			IEnumerable<Categorie> cats = Datamodel!.GetItems<Categorie>();
			if (computecounts)
			{
				cats = cats.ToList();
				foreach (Categorie cat in cats)
				{
					cat.CountRecords = this.GetCategorieRecordsCount(cat.Datatype, cat.Id);
				}
			}
			return cats;
		}

		/// <summary>
		/// all records of the given category
		/// </summary>
		/// <param name="datatype"></param>
		/// <param name="idcat"></param>
		/// <returns></returns>
		public IEnumerable<IMark> GetCategorieRecords(EnumsConsts.eDatatypes datatype, int idcat, string? sort = null)
		{
			// Not gated by Whichtables. The sort order is passed through. Datatypes outside this
			// switch give an empty sequence.
			switch (datatype)
			{
				case EnumsConsts.eDatatypes.Waypoint:
					return Datamodel!.GetItems<Waypoint>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Track:
					return Datamodel!.GetItems<Track>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Route:
					return Datamodel!.GetItems<Route>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Map:
					return Datamodel!.GetItems<MapItem>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Project:
					return Datamodel!.GetItems<Project>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Drawing:
					return Datamodel!.GetItems<Drawing>(idcat, sort, null);
				case EnumsConsts.eDatatypes.Photo:
					return Datamodel!.GetItems<Photo>(idcat, sort, null);
			}
			return Enumerable.Empty<IMark>();
		}
       
		/// <summary>
		/// Number of records that would be returned by GetCategorieRecords
		/// </summary>
		/// <param name="datatype"></param>
		/// <param name="idcat"></param>
		/// <returns></returns>
		public int GetCategorieRecordsCount(EnumsConsts.eDatatypes datatype, int idcat)
		{
			// Datatypes outside the switch, and any exception such as a missing table, give 0.
			try
			{
				switch (datatype)
				{
					case EnumsConsts.eDatatypes.Waypoint:
						return Datamodel!.ItemCount<Waypoint>(idcat);
					case EnumsConsts.eDatatypes.Track:
						return Datamodel!.ItemCount<Track>(idcat);
					case EnumsConsts.eDatatypes.Route:
						return Datamodel!.ItemCount<Route>(idcat);
					case EnumsConsts.eDatatypes.Map:
						return Datamodel!.ItemCount<MapItem>(idcat);
					case EnumsConsts.eDatatypes.Project:
						return Datamodel!.ItemCount<Project>(idcat);
					case EnumsConsts.eDatatypes.Drawing:
						return Datamodel!.ItemCount<Drawing>(idcat);
					case EnumsConsts.eDatatypes.Photo:
						return Datamodel!.ItemCount<Photo>(idcat);
				}
			}
			catch (Exception)
			{
			}
			return 0;

		}
		/// <summary>
		/// Get the first category of the given datatype or create a new one with the defaultname if no one was found
		/// </summary>
		/// <param name="datatype"></param>
		/// <returns></returns>
		public Categorie GetOrCreateCategorie(EnumsConsts.eDatatypes datatype)
		{
			return this.GetOrCreateCategorie(null, datatype, out _);
		}

		public Categorie GetOrCreateCategorie(string? name, EnumsConsts.eDatatypes datatype, out bool didnt_exist_before)
		{
			// Poi is stored under Waypoint, and a null or empty name becomes the datatype's
			// default name. The out flag tells the caller whether the category had to be created.
			if (datatype == EnumsConsts.eDatatypes.Poi)
			{
				datatype = EnumsConsts.eDatatypes.Waypoint;
			}

			if (String.IsNullOrEmpty(name))
			{
				name = DbHelper.CategorieDefaultName(datatype);
			}
			Categorie? cat = Datamodel!.GetCategorie(name!, datatype);
			if (cat != null)
			{
				didnt_exist_before = false;
				return cat;
			}
			didnt_exist_before = true;
			var newCat = new Categorie() { Name = name, Datatype = datatype };
			this.CreateTable(newCat);
			this.SaveCategorie(newCat);
			return newCat;
		}

		/// <summary>
		/// Get the first category of the given datatype or create a new one with the defaultname if no one was found
		/// </summary>
		/// <param name="datatype"></param>
		/// <returns></returns>
		public int GetOrCreateCategorieId(string? name, EnumsConsts.eDatatypes datatype)
		{
			// Unlike the overload above, only a null name is replaced. An empty string is looked
			// up and created as given.
			if (datatype == EnumsConsts.eDatatypes.Poi)
			{
				datatype = EnumsConsts.eDatatypes.Waypoint;
			}
			if (name == null)
			{
				name = DbHelper.CategorieDefaultName(datatype);
			}
			Categorie? cat = Datamodel!.GetCategorie(name, datatype);
			if (cat != null)
			{
				return cat.Id;
			}
			var newCat = new Categorie() { Name = name, Datatype = datatype };
			this.CreateTable(newCat);
			return this.SaveCategorie(newCat);

		}

		/// <summary>
		/// Für Tracks, die vom Programm während eines GPS-Empfangs in einen existierenden Track hinein geschrieben
		/// werden solen, ist es leichter, den letzten Track gleichen Namens wiederzufinden.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="create_ifnot_exist"></param>
		/// <param name="color1"></param>
		/// <param name="color2"></param>
		/// <returns></returns>
		public Track? GetOrCreateTrack(string name, bool create_ifnot_exist, int color1 = 0, int color2 = 0)
		{
			// Finds the first track with this name. When none exists and creation is requested, a
			// visible track is created in the "Tracklogs" category and saved, with the current UTC
			// time. Colour arguments of 0 leave the Track defaults in place. Without creation, a
			// missing track gives null.
			Track? trk = Datamodel!.GetItems<Track>(name).FirstOrDefault();

			if ((trk == null) & create_ifnot_exist)
			{
				trk = new Track()
				{
					IdCat = GetOrCreateCategorieId("Tracklogs", EnumsConsts.eDatatypes.Track),
					Name = name,
					Visible = true,
					Size1 = 75,  //kürzer als für Waypoints angesetzt
					Datetime = DateTime.UtcNow
				};
				if (color1 != 0)
				{
					trk.Color1 = color1; 
				}

				if (color2 != 0)
				{
					trk.Color2 = color2; 
				}

				SaveTrack(trk);

			}
			return trk;
		}

		/// <summary>
		/// The track that online recording writes to. It is reused across calls until it is cleared
		/// or marked Deleted.
		/// </summary>
		Track? _currentonlinetrack;

		public Track? GetOnlineTrack(string? _name = null, bool create_ifnot_exist = false)
		{
			// A lookup happens only when nothing usable is cached and a name is given. The name
			// gets "_" and today's date string appended, so each name maps to one track per day.
			// Setting Visible changes the in-memory object only.
			if (_currentonlinetrack == null || _currentonlinetrack.Deleted)
			{
				if (_name != null)
				{
					var trackname = _name + "_" + HelperX.TodayToString();
					_currentonlinetrack = this.GetOrCreateTrack(trackname, create_ifnot_exist);

					//nicht im GetOrCreateTrack, um verschachtelte Rekursion zu vermeiden.
					Style.DefaultStyles.ApplyDefaultStyle(Style.DefaultStyles.StyleTypes.TracklogStyle, _currentonlinetrack);

					//Sichtbar machen
					if (this._currentonlinetrack != null && this._currentonlinetrack.Visible == false)
					{
						this._currentonlinetrack.Visible = true;
					}
				}

			}
			return _currentonlinetrack;

		}

		public bool NeedNewOnlineTrack(bool newtrackeachday)
		{
			// With no cached track, the answer is true. With daily tracks enabled, the
			// day-of-month of the track's local time is compared with today's. For example, a
			// track from the 31st checked on the 1st differs, so the cache is cleared and true is
			// returned.
			if (_currentonlinetrack == null)
			{
				return true;
			}
			if (newtrackeachday)
			{
				if (_currentonlinetrack.DatetimeLocal.Day != DateTime.Now.Day)
				{
					_currentonlinetrack = null;
					return true;
				}
			}
			return false;
		}

		public TrackEx OnlineTrackEx
		{
			// A new TrackEx is built on each read around the cached track, which may be null.
			get { return new TrackEx(_currentonlinetrack, this); }
		}

		/// <summary>
		/// Before using this method, make sure, you check wether _currentonlinetrack is null !!!
		/// you too can only delete if was allready persisted (not new)
		/// </summary>
		/// <returns></returns>
		public int DeleteOnlineTrack()
		{
			// A hard delete that removes the track together with its points. The cache is cleared
			// only when something was deleted.
			int ok = 0;
			if (_currentonlinetrack != null)
			{
				ok = DeleteTrack(_currentonlinetrack.Id, DeleteMode.Delete);
				if (ok > 0)
				{
					_currentonlinetrack = null;
				}
			}
			return ok;
		}

		public Trackpoint AddTrackPoint(Track track, Coordinate coo, bool firstpoint, bool setneedrecalc = true)
		{
			// The point's position is the next free one for the track, so it is appended, and it
			// is saved at once. Unless told otherwise, the track's summary is cleared so the next
			// GetSummary recomputes it.
			var tp = new Trackpoint()
			{
				Coordinate = coo,
				Fp = firstpoint,
				IdParent = track.Id,
				Pos = Datamodel!.GetNewPos<Trackpoint>(track.Id)
			};
			Datamodel.SavePointItem<Trackpoint>(tp);
			if (setneedrecalc)
			{
				this.NeedRecalcSummary(track);
			}
			return tp;
		}

		public int ActiveRoutesCategorieId
		{
			// Each read looks up the route category named "Active", creating it and the route
			// tables if it is missing.
			get { return this.GetOrCreateCategorieId("Active", EnumsConsts.eDatatypes.Route); }
		}

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
