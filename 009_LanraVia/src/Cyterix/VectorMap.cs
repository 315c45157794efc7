using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Portal;
using LanraVia.Cyterix.Xml.MapsForge;
using LanraVia.User;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static LanraVia.Geo.Calculations;

namespace LanraVia.Cyterix
{
	public partial class VectorMap: IDisposable,IOnlinePortal
	{
		/// <summary>
		/// Owned by this object: Dispose disposes it and sets it to null, so every query after
		/// Dispose fails on the null field.
		/// </summary>
		SQLiteConnectionEx _connection;
		/// <summary>
		/// Set by OpenForRead or CreateNew and null until then; GetUrlItem, IsBRADEVIO, the
		/// activation checks and Search all read it.
		/// </summary>
		MapItem _map;
		/// <summary>
		/// Items whose Flags equal this value are written to their data table but not to the
		/// R-tree, so the area queries joining "_bb" tables never return them.
		/// </summary>
		public const int TEMP_FLAG = -999;
		/// <summary>
		/// Written as user_version on new maps; CheckVersion accepts this value or any lower one,
		/// turning on HasTiles from 10001 and HasPoiRTree from 10002.
		/// </summary>
		const int CYTERIX_CURRENT_VERSION = 10004;
	

		public VectorMap(SQLiteConnectionEx connection)
		{
			_connection = connection;
		}

		public void Dispose()
		{
			if (_connection != null)
			{
				_connection.Dispose();
				_connection = null;
			}

		}

		public SQLiteConnectionEx Connection
		{
			get { return _connection; }
		}

		public MapItem Map
		{
			get { return _map; }
		}

		


		/// <summary>
		/// Runs CheckVersion first, so the feature flags are set before any query picks its SQL.
		/// With an override item, the caller's item becomes _map but keeps the Source of the stored
		/// MapInfo row. MapInfo is expected to hold a row, because its Source is read whenever an
		/// override is given.
		/// </summary>
		public void OpenForRead(MapItem mapitem_overide_from_db=null,ReportProgressDelegate reportprogress=null)
		{
			try
			{
				CheckVersion(reportprogress);
				SetReadonlyPragmas();
				string sql = "SELECT * FROM MapInfo";
				var m = _connection.QueryVec<MapItem>(sql).FirstOrDefault();
				if (mapitem_overide_from_db != null)
				{
					_map = mapitem_overide_from_db;
					_map.Source = m.Source;
				}
				else
				{
					_map = m;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		void SetReadonlyPragmas()
		{
			_connection.Execute("PRAGMA synchronous = OFF");
			_connection.Execute("PRAGMA cache_size = 10000");
			_connection.Execute("PRAGMA temp_store = MEMORY");
			_connection.ExecuteScalar<int>("PRAGMA threads=8");
		}


		/// <summary>
		/// Builds a web link for a line or POI from the map's Source and the item Id, and returns
		/// an empty string when Source is null or no branch matches. For example, a Source
		/// containing the public map site's domain and a Poi with Id 42 gives Source + "/node/42".
		/// The Type comparisons are exact, so subclasses of Poi or Line fall through to the empty
		/// result.
		/// </summary>
		public String GetUrlItem(IVectorMapItem item)
		{
			string ret = string.Empty;
			if (_map.Source == null)
			{
				return ret;
			}

			// The first branch tests the map Name and the second tests Source through IsBRADEVIO;
			// both produce links only for Poi items, with a "w" prefix before the Id.
			if (_map.Name.ToLower().Contains("tracks4africa"))
			{
				if (item.GetType() == typeof(Poi))
				{
					ret = "https://tracks4africa.co.za/listings/item/w" + item.Id;
				}
			}
			else if (IsBRADEVIO())
			{
				if (item.GetType() == typeof(Poi))
				{
					ret = _map.Source + "/w" + item.Id;
				}
			}
			else if (_map.Source.ToLower().Contains("openstreetmap.org"))
			{
				if (item.GetType() == typeof(Line))
				{
					// Lines from Simplify carry style ids from STYLEID_SIMPLIFIED_FIRST upward and
					// newly numbered Ids, so they get no link.
					if (item.StyleId < Style.STYLEID_SIMPLIFIED_FIRST)
					{
						ret = _map.Source + "/way/" + item.Id;
					}

				}
				else if (item.GetType() == typeof(Poi))
				{
					ret = _map.Source + "/node/" + item.Id;
				}
			}
			else if (_map.Source.ToLower().Contains("geonames.org"))
			{
				ret = _map.Source + "/" + item.Id;
			}
			return ret;
		}

		public bool IsBRADEVIO()
		{
			return _map.Source.ContainsCaseInvariant("tracks4africa");
		}

		/// <summary>
		/// Turns the website= and email= entries of the info text into HTML links, appends a blank
		/// line and a "More:" link to source, and converts the result to HTML.
		/// </summary>
		public string MakeInfoBRADEVIO(string info, string source)
		{
			string newinfo = info;
			HelperX.ReplaceLinkHtml(ref newinfo, "website=");
			HelperX.ReplaceLinkHtml(ref newinfo, "email=");
			newinfo = newinfo + Environment.NewLine + Environment.NewLine + "More: " + HelperX.HtmlLink(source);
			return newinfo.ToHtml();
		}

		/// <summary>
		/// Doubles each double quote so the text fits inside the double-quoted LIKE literals built
		/// below, for example a"b becomes a""b. Null stays null, and % and _ in the text keep their
		/// LIKE wildcard meaning.
		/// </summary>
		static string EscapeSqlText(string text)
		{
			return text?.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Matches the label as a substring. Without an area the whole Lines table is scanned. With
		/// an area, the condition is appended as extra_where to the R-tree intersect query at level
		/// 32, so only lines whose zoom range reaches 32 are found.
		/// </summary>
		public IEnumerable<Line> GetLinesByLabel(string label, LocationArea area = null)
		{
			string sql;
			if (area == null)
			{
				sql = $"SELECT * FROM Lines WHERE Label LIKE \"%{EscapeSqlText(label)}%\"";
				return _connection.QueryVecLines(sql);
			}
			else
			{
				string label_like = $" AND Label LIKE \"%{EscapeSqlText(label)}%\"";
				return GetLinesInArea(area.North, area.South, area.East, area.West, 32, false, label_like);


			}
		}
		/// <summary>
		/// Runs the synchronous query on the thread pool and calls ToList inside that task, so the
		/// SQL runs off the caller's thread rather than during later enumeration. The other Async
		/// wrappers below follow the same pattern.
		/// </summary>
		public async Task<List<Line>> GetLinesByLabelAsync(string label, LocationArea area = null)
		{
			List<Line> lines = null;
			await Task.Run(() => lines = GetLinesByLabel(label, area).ToList());
			return lines;
		}

		/// <summary>
		/// Joins the ids into an IN list, for example [3,8] gives "Id IN (3,8)".
		/// </summary>
		public IEnumerable<Line> GetLinesByIds(List<long> ids)
		{
			var ids_str = string.Join(",", ids);
			string sql = "SELECT * FROM Lines WHERE (Id IN (" + ids_str + "))";
			return _connection.QueryVecLines(sql);
		}

		/// <summary>
		/// Returns null when no line has this Id.
		/// </summary>
		public Line GetLineById(long id)
		{
			string sql = "SELECT * FROM Lines WHERE Id=" + id;
			return _connection.QueryVecLines(sql).FirstOrDefault();
		}

		/// <summary>
		/// Same as GetLinesByLabel, but with an area it goes through GetPoisInArea with no style
		/// filter, so the R-tree or the Lat/Lon form of the query is chosen by HasPoiRTree.
		/// </summary>
		public IEnumerable<Poi> GetPoisByLabel(string label, LocationArea area = null)
		{
			string sql;
			if (area == null)
			{
				sql = $"SELECT * FROM Pois WHERE Label LIKE \"%{EscapeSqlText(label)}%\"";
				return _connection.QueryVecPois(sql);
			}
			else
			{
				string label_like = $" AND Label LIKE \"%{EscapeSqlText(label)}%\"";

				return GetPoisInArea(area.North, area.South, area.East, area.West, 32, null, label_like);
			}
		}
		public async Task<List<Poi>> GetPoisByLabelAsync(string label, LocationArea area = null)
		{
			List<Poi> pois = null;
			await Task.Run(() => pois = GetPoisByLabel(label, area).ToList());
			return pois;
		}


		/// <summary>
		/// Like GetPoisByLabel, but it matches the Info text instead of the Label.
		/// </summary>
		public IEnumerable<Poi> GetPoisByInfo(string info, LocationArea area = null)
		{
			string sql;
			if (area == null)
			{
				sql = $"SELECT * FROM Pois WHERE Info LIKE \"%{EscapeSqlText(info)}%\"";
				return _connection.QueryVecPois(sql);
			}
			else
			{
				string info_like = $" AND Info LIKE \"%{EscapeSqlText(info)}%\"";
				return GetPoisInArea(area.North, area.South, area.East, area.West, 32, null, info_like);
			}
		}
		public async Task<List<Poi>> GetPoisByInfoAsync(string label, LocationArea area = null)
		{
			List<Poi> pois = null;
			await Task.Run(() => pois = GetPoisByInfo(label, area).ToList());
			return pois;
		}

		
		

		/// <summary>
		/// The style ids become the POI filter: negative ids turn it into an exclusion list, and an
		/// empty set returns nothing. Without an area, the whole world box from 90/-90 latitude and
		/// 180/-180 longitude is searched at level 32.
		/// </summary>
		public IEnumerable<Poi> GetPoisByStyleId(HashSet<int> styleids, string label, LocationArea area = null)
		{
			string extra_where = "";
			if (!string.IsNullOrEmpty(label))
			{
				extra_where = $" AND Label LIKE \"%{EscapeSqlText(label)}%\"";

			}

			

			if (area == null)
			{
				return GetPoisInArea(90, -90, 180, -180, 32, styleids, extra_where);

			}

			return GetPoisInArea(area.North, area.South, area.East, area.West, 32, styleids, extra_where);
		}


		public async Task<IVectorMapItem> GetClosestLineAsync(double lat, double lon, double level, double max_distance_degree = 0.0001,string extra_where=null)
		{
			IVectorMapItem closest = null;
			await Task.Run(() => closest = GetClosestLine(lat, lon, level, max_distance_degree,extra_where));
			return closest;

		}
		/// <summary>
		/// Takes candidate lines whose R-tree boxes intersect a square of ±max_distance_degree
		/// around the point, then measures each with GetClosestPointDistance. A line is kept only
		/// if it is strictly closer than the best so far, starting from max_distance_degree. For
		/// example, distances 0.00005 and 0.00003 with the default maximum give the second line; a
		/// line exactly at the maximum is never returned, and a distance of 0 ends the scan early.
		/// </summary>
		public IVectorMapItem GetClosestLine(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
		{
			// return one closest!
			IVectorMapItem closest = null;

			IEnumerable<Line> lines = GetLinesInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level, false,extra_where);

			if (lines != null)
			{
				int count = 0;
				double closestdistance = max_distance_degree;
				foreach (var line in lines)
				{
					count++;
					int index;
					double dist = line.LatLons.GetClosestPointDistance(lat, lon, out index);

					if (dist < closestdistance)
					{
						closestdistance = dist;
						closest = line;
						if (dist == 0)
						{
							break;
						}
					}
				}
				count++;
			}
			return closest;

		}

		public async Task<List<IVectorMapItem>> GetCloseLinesAsync(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
		{
			List<IVectorMapItem> close = null;
			await Task.Run(() => close = GetCloseLines(lat, lon, level, max_distance_degree, extra_where));
			return close;
		}
		/// <summary>
		/// Uses the same candidate square and distance test as GetClosestLine but keeps every line
		/// strictly within max_distance_degree, sorted by ascending distance. It returns an empty
		/// list rather than null when none qualify.
		/// </summary>
		List<IVectorMapItem> GetCloseLines(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
		{
			List<IVectorMapItem> close = new List<IVectorMapItem>();
		
			IEnumerable<Line> lines = GetLinesInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level, false, extra_where);

			if (lines != null)
			{
				List <SortableLine > li = new List<SortableLine>();
				foreach (var line in lines)
				{
					int index;
					double dist = line.LatLons.GetClosestPointDistance(lat, lon, out index);
					if (dist < max_distance_degree)
					{
						li.Add(new SortableLine() { Line = line, Distance = dist });
					}
				}
				close = li.OrderBy(c => c.Distance).Select(c=>c.Line).ToList();
			}
			return close;

		}

		/// <summary>
		/// Compares POIs in the square by CalcDistDegreeQuick and keeps the strictly nearest one
		/// below max_distance_degree, or null if none is that close.
		/// </summary>
		public async Task<IVectorMapItem> GetClosestPoiAsync(double lat, double lon, double level, double max_distance_degree = 0.0001)
		{
			Poi closest = null;

			await Task.Run(() => 
			{
				var pois = GetPoisInArea(lat + max_distance_degree, lat - max_distance_degree,
					lon + max_distance_degree, lon - max_distance_degree, level, null, null);
				if (pois!= null)
				{
					double shortestdist = max_distance_degree;
					foreach (var poi in pois)
					{
						double dist = CalcDistDegreeQuick(poi.Lat, poi.Lon, lat, lon);
						if (dist < shortestdist)
						{
							shortestdist = dist;
							closest = poi;
						}
					}
				}
			});
				

				
			return closest;

		}

		public async Task<List<Poi>> GetClosestPoisAsync(double lat, double lon, double level, double max_distance_degree = 0.0001, HashSet<int> poifilter=null)
		{
			List<Poi> pois = null;
			await Task.Run(() => pois = GetClosestPois(lat, lon, level, max_distance_degree,poifilter));
			return pois;
		}

		/// <summary>
		/// Returns every POI in the ±max_distance_degree square at this level, unsorted and without
		/// a distance test, so POIs in the square's corners are included.
		/// </summary>
		public List<Poi> GetClosestPois(double lat, double lon, double level, double max_distance_degree = 0.0001, HashSet<int> poifilter=null)
		{
			return GetPoisInArea(lat + max_distance_degree, lat - max_distance_degree,
				lon + max_distance_degree, lon - max_distance_degree, level, poifilter, null).ToList();
		}

		/// <summary>
		/// The intersect mode needs y0&lt;north, y1&gt;south, x0&lt;east and x1&gt;west; the
		/// fully_inside mode needs the whole box strictly within those bounds. Both modes also
		/// require level to lie within z0..z1. CROSS JOIN makes SQLite keep the written join order,
		/// so the R-tree is searched first. extra_where is pasted in raw and must begin with "
		/// AND". qargs follow the placeholder order.
		/// </summary>
		public IEnumerable<Line> GetLinesInArea(double north, double south, double east, double west, double level, bool fully_inside, string extra_where=null, bool just_ids=false)
		{
			string sql;
			var qargs = new object[] { north, south, east, west, level };
			if (fully_inside)
			{
				sql = "SELECT Lines.* FROM Lines_bb CROSS JOIN Lines WHERE " +
				" y1 < ? AND " +
				" y0 > ? AND " +
				" x1 < ? AND " +
				" x0 > ? AND " +
				" ? BETWEEN z0 AND z1 AND" +
				" Lines_bb.Id = Lines.Id " + extra_where+";";
			}
			else
			{
				sql = "SELECT Lines.* FROM Lines_bb CROSS JOIN Lines WHERE " +
				" y0 < ? AND " +
				" y1 > ? AND " +
				" x0 < ? AND " +
				" x1 > ? AND " +
				" ? BETWEEN z0 AND z1 AND" + 
				" Lines_bb.Id = Lines.Id " + extra_where+";";
			}
			// Changes the select list only, so callers get Line objects with just Id filled.
			if (just_ids)
			{
				sql = sql.Replace("Lines.*", "Lines.Id");
			}
			return _connection.QueryVecLines(sql, qargs);

			

		}

		/// <summary>
		/// Counts rows of Lines_bb alone, so extra_where here can refer only to R-tree columns (Id,
		/// x0..z1).
		/// </summary>
		public int GetLinesInAreaCount(double north, double south, double east, double west, double level, bool fully_inside, string extra_where = null)
		{
			string sql;
			var qargs = new object[] { north, south, east, west, level };
			if (fully_inside)
			{
				sql = "SELECT Count(*) FROM Lines_bb WHERE " +
				" y1 < ? AND " +
				" y0 > ? AND " +
				" x1 < ? AND " +
				" x0 > ? AND " +
				" ? BETWEEN z0 AND z1  " + extra_where + ";";
			}
			else
			{
				sql = "SELECT Count(*) FROM Lines_bb WHERE " +
				" y0 < ? AND " +
				" y1 > ? AND " +
				" x0 < ? AND " +
				" x1 > ? AND " +
				" ? BETWEEN z0 AND z1  " + extra_where + ";";
			}

			return _connection.ExecuteScalar<int>( sql, qargs);



		}

		/// <summary>
		/// Uses the same intersect test as GetLinesInArea over Tiles_bb. An exception caught here
		/// yields an empty list; for example, maps below version 10001 have no tile tables.
		/// </summary>
		public IEnumerable<Tile> GetTilesIntersectingArea(double north, double south, double east, double west, double level)
		{
			string sql;
			var qargs = new object[] { north, south, east, west, level };
		
			sql = "SELECT Tiles.* FROM Tiles_bb CROSS JOIN Tiles WHERE " +
			" y0 < ? AND " +
			" y1 > ? AND " +
			" x0 < ? AND " +
			" x1 > ? AND " +
			" ? BETWEEN z0 AND z1 AND" +
			" Tiles_bb.Id = Tiles.Id ;";

			try
			{
				return _connection.QueryVec<Tile>(sql, qargs);

			}
			catch (Exception)
			{
				return new List<Tile>();
			}

			


		}

		/// <summary>
		/// Turns a style-id set into an SQL fragment placed before extra_where. A null set returns
		/// extra_where unchanged. If any id is negative, all ids are made positive and excluded:
		/// {-5,-7} gives " AND (+StyleId NOT IN (5,7)) ", and a mixed set {5,-7} also gives NOT IN
		/// (5,7). The unary + keeps SQLite from using the StyleId index for this term.
		/// </summary>
		public string PoiQuery(HashSet<int> poifilter,string extra_where)
		{
			if (poifilter == null)
			{
				return extra_where;
			}
			else
			{
				bool is_exclude = poifilter.Any(p => p < 0);
				IEnumerable<int> poifilter_list;
				if (!is_exclude)
				{
					poifilter_list = poifilter;
				}
				else
				{ 
					poifilter_list = poifilter.Select(i => Math.Abs(i));
				}
				var poistyle = string.Join(",", poifilter_list);
				
				
				return 
					(is_exclude ? string.Format(" AND (+StyleId NOT IN ({0})) ", poistyle) : string.Format(" AND (+StyleId  IN ({0})) ", poistyle))
					+ extra_where;

			}
			
		}
		/// <summary>
		/// A non-null but empty filter allows no style at all, so an empty list is returned without
		/// a query.
		/// </summary>
		public IEnumerable<Poi> GetPoisInArea(double north, double south, double east, double west, double level, HashSet<int> poifilter=null, string extra_where=null)
		{
			if (poifilter!=null && poifilter.Count==0)
			{
				return new List<Poi>();
			}

			object[] qargs;
			string sql = PoisInAreaQuery("Pois.*", north, south, east, west, level, poifilter, extra_where, out qargs);
			return _connection.QueryVecPois(sql, qargs);
		}

		/// <summary>The query of the POIs in the area (through the R-tree where the map has one), selecting columns, with its arguments.</summary>
		string PoisInAreaQuery(string columns, double north, double south, double east, double west, double level, HashSet<int> poifilter, string extra_where, out object[] qargs)
		{
			// With an R-tree, each POI is stored as a point box (Lon..Lon, Lat..Lat) with zoom
			// range Z..32, and the bounds are strict. The fallback uses inclusive BETWEEN on Z
			// (from 0 up to level), Lat and Lon, so its qargs are ordered level, south, north,
			// west, east to match its placeholders.
			if (HasPoiRTree)
			{
				qargs = new object[] { north, south, east, west, level };
				string sql = "SELECT " + columns + " FROM Pois_bb CROSS JOIN Pois WHERE " +
					"   y0 < ? AND " +
					" y1 > ? AND " +
					" x0 < ? AND " +
					" x1 > ? AND " +
					" ? BETWEEN z0 AND z1 AND" +
					" Pois_bb.Id = Pois.Id ";

				sql += PoiQuery(poifilter, extra_where);
				return sql;
			}
			else
			{
				qargs = new object[] { level, south, north, west, east };
				string sql = "SELECT " + columns + " FROM Pois WHERE " +
				"(Z BETWEEN 0 AND ?) AND (Lat BETWEEN ? and ?) AND (Lon BETWEEN ? and ?)";
				sql += PoiQuery(poifilter, extra_where);

				return sql;
			}
		}

		/// <summary>
		/// Returns the smallest non-negative Z among POIs that pass the filter; the filter fragment
		/// is appended to "WHERE z&gt;=0".
		/// </summary>
		public int GetPoisMinLayer(HashSet<int> poifilter, string extra_where = null)
		{
			string sql = "SELECT MIN(Z) FROM Pois WHERE z>=0  ";
			sql += PoiQuery(poifilter, extra_where);
			
			return (int)_connection.ExecuteScalar<long>(sql);
		}

		public IEnumerable<StyleTags> GetAllStyles()
		{
			string sql = "SELECT * FROM Styles";
			return _connection.QueryVec<StyleTags>(sql);
		}

		/// <summary>
		/// Returns null when no style row has this id.
		/// </summary>
		public StyleTags GetStyle(int styleid)
		{
			string sql = "SELECT * FROM Styles WHERE Id=" + styleid;
			return _connection.QueryVec<StyleTags>(sql).ToList().FirstOrDefault();
		}
		/// <summary>
		/// ORs one LIKE substring test per tag, for example {"a=b","c"} gives WHERE (Tags LIKE
		/// "%a=b%" OR Tags LIKE "%c%"). notin negates that group. Tags in tagsmustnotcontain are
		/// added as AND NOT (...) with the same LIKE form.
		/// </summary>
		public IEnumerable<StyleTags> GetStylesContainingTags(string[] tags, string[] tagsmustnotcontain, bool notin = false)
		{
			List<string> tagsql = new List<string>();
			foreach (string tag in tags)
			{
				tagsql.Add(string.Format("Tags LIKE \"%{0}%\"", EscapeSqlText(tag)));
			}

			string sql = notin ? $"SELECT * FROM Styles WHERE NOT ({string.Join(" OR ", tagsql)}) "
				: $"SELECT * FROM Styles WHERE ({string.Join(" OR ", tagsql)}) ";

			if (tagsmustnotcontain!=null && tagsmustnotcontain.Length> 0)
			{
				List<string> tagsql2 = new List<string>();
				foreach (string tag in tagsmustnotcontain)
				{
					tagsql2.Add(string.Format("Tags LIKE \"%{0}%\"", EscapeSqlText(tag)));
				}


				sql += $" AND NOT ({string.Join(" OR ", tagsql2)}) ";
			}
			return _connection.QueryVec<StyleTags>(sql);
		}

		/// <summary>
		/// Fills the localized lock message with the name of the page where the user manages maps,
		/// which depends on the platform.
		/// </summary>
		string QvShopLockedImportError
		{
			get { return string.Format(Localization.AppResources.QvShopLockedImportError,
				PlatformDependant.IsQv7 ? Localization.AppResources.QvShopMyMaps : Localization.AppResources.MainSettingsPageTitle
				); }
		}

		/// <summary>
		/// Returns null when the import may go ahead, otherwise an error message. The module id is
		/// split at a tab: part 0 identifies the purchase, and part 1, if present, is the owning
		/// username. If an owner is already set, only that same user is accepted. Otherwise the
		/// purchase is checked online, and on success "\t" plus the username is appended and
		/// stored.
		/// </summary>
		public async Task<string> ImportSetUser(Authentification user)
		{
			if (!user.IsOk)
			{
				return QvShopLockedImportError +
				$"{Environment.NewLine}- invalid user";
			}		
			
			OpenForRead();
			string moduleid = _map.GetModuleId();
			var a = moduleid.Split('\t');

			if (a.Length>1)
			{
				//lock is set
				if (a[1] == user.Username)
				{
					//someone who payed is trying to import. accepting
					return null;
				}

				//lock exists but is not users - can't open
				return $"{QvShopLockedImportError}" +
				$"{System.Environment.NewLine}- map belongs to {a[1]}" ;

			}				
			
			//lock is not set - set it
			if (!await Packages.QvShopCommercialMaps.OnlineCheckMap(a[0], user))
			{
				return QvShopLockedImportError +
					$"{Environment.NewLine}- no purchase from {user.Username}";
			}

			//online check was ok. its save to import
			string newmoduleid = moduleid + "\t" + user.Username;

			_map.SetModuleId(newmoduleid);
			// ModuleId and Flags are both written back from _map for the MapInfo row with _map.Id.
			_connection.Execute("UPDATE MapInfo SET ModuleId=?, Flags=? WHERE Id=?",_map.ModuleId,_map.Flags,_map.Id);
			return null;
		}

		/// <summary>
		/// Returns null when the user may open the map, otherwise an error message; _map must
		/// already be loaded. It re-reads MapInfo from the database instead of using _map, so the
		/// owner written by ImportSetUser is seen. The module id must split into exactly two parts,
		/// and the second must equal the username. The online purchase check runs only when
		/// do_online_check is true.
		/// </summary>
		public async Task<string> CheckUserIfCanOpen(Authentification user, bool do_online_check)
		{
			if (!_map.NeedOnlineActivation)
			{
				return null;
			}


			if (!user.IsOk)
			{
				return QvShopLockedImportError +
				$"{Environment.NewLine}- invalid user";
			}
			string sql = "SELECT * FROM MapInfo";
			var map = _connection.QueryVec<MapItem>(sql).FirstOrDefault();
			string[] mapimportid = map.GetModuleId().Split('\t');


			if (mapimportid.Length!=2)
			{
				return "Can't open map." +
				$"{Environment.NewLine}- was not imported {mapimportid.Length}";
			}

			if (mapimportid[1] != user.Username)
			{
				//trying to open imported map from other user
				return $"{QvShopLockedImportError}" +
				$"{System.Environment.NewLine}- map belongs to {mapimportid[1]}";
			}


			//online_check
			if (do_online_check)
			{
				if (!await Packages.QvShopCommercialMaps.OnlineCheckMap(mapimportid[0], user))
				{
					return QvShopLockedImportError +
						$"{Environment.NewLine}- no purchase from {user.Username}";
				}
			}

			return null;
		}







		/// <summary>
		/// Set by CheckVersion from user_version; CreateNew sets only HasPoiRTree.
		/// </summary>
		public bool HasTiles { get; private set; } = false;

		public bool HasPoiRTree { get; private set; } = false;

		public bool HasRowid { get; private set; } = false;

		void WriteCurrentVersion()
		{
			
			_connection.Execute("PRAGMA user_version=" + CYTERIX_CURRENT_VERSION);
		}
		int ReadVersion()
		{
			return _connection.ExecuteScalar<int>("PRAGMA user_version");
		}


		/// <summary>
		/// A newer version than this code supports throws; an older one is accepted with its
		/// features switched off. For example, version 10002 sets HasTiles and HasPoiRTree, leaves
		/// HasRowid false and returns without an error.
		/// </summary>
		void CheckVersion(ReportProgressDelegate reportprogress)
		{
			try
			{
				int version = ReadVersion();
				HasTiles = version >= 10001;
				HasPoiRTree = version >= 10002;
				HasRowid = version >= CYTERIX_CURRENT_VERSION;
				if (version == CYTERIX_CURRENT_VERSION)
				{
					return;
				}
				else if (version > CYTERIX_CURRENT_VERSION)
				{
					throw new Exception($"The internal version of {Path.GetFileName(_connection.DatabasePath)} is {version} and incompatible with this app-version. Please update your app to the latest version.");
				}

				
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Expects an empty database, because the tables are created without IF NOT EXISTS. The
		/// page size is set first because SQLite applies a new page size only before the database
		/// has content. HasPoiRTree is set before CreateTablePois, so Pois_bb is created and AddPoi
		/// fills it.
		/// </summary>
		public void CreateNew(MapItem map)
		{
			_map = map;

			_connection.SetPageSize(64*1024);

			HasPoiRTree = true;
			WriteCurrentVersion();

			CreateTableLines("Lines");
			{
				CreateTableTiles("Tiles");
				
			}
			CreateTablePois("Pois");
			CreateTableStyles();
			CreateTableRenderThemes();
		}

		/// <summary>
		/// reportprogress is called directly and must not be null; the progress steps are 10, 20,
		/// 30 and 40. The bounding box comes first because it reads the already added items and
		/// writes MapInfo. The Z/Lat/Lon indices are built only for maps without a POI R-tree,
		/// since those use the Lat/Lon BETWEEN query.
		/// </summary>
		public void FinalizeNewMap(List<StyleTags> styletags, ReportProgressDelegate reportprogress)
		{
			int progress = 10;
			reportprogress("creating bounding box for map", eReportStatus.Progress, progress);
			CreateMapInfoBoundingBox();

			progress += 10;
			reportprogress("creating indices on Label", eReportStatus.Progress, progress);
			CreateIndex("Lines", "Label", "COLLATE NOCASE");

			progress += 10;

			reportprogress("creating indices on Pois", eReportStatus.Progress, progress);
			if (!HasPoiRTree)
			{
				CreateMultiIndex("Pois", new string[] { "Z", "Lat", "Lon" });
				CreateMultiIndex("Pois", new string[] { "Z", "Lat", "Lon", "StyleId" });

			}
			CreateIndex("Pois", "Label", "COLLATE NOCASE");
			CreateIndex("Pois", "StyleId", "");
			CreateIndex("Pois", "Info", "COLLATE NOCASE");
			if (styletags != null)
			{
				progress += 10;
				reportprogress("saving styles", eReportStatus.Progress, progress);
				SaveStyles(styletags);
			}
		}

		/// <summary>
		/// Runs Simplify once per rule, in list order; each run takes the next value of
		/// new_styleid.
		/// </summary>
		public void SimplifyMap(SimplifacionIDs simple,  List<SimplificationRule> simplificationrules, ReportProgressDelegate reportprogress)
		{
			if (simplificationrules != null && simplificationrules.Count > 0)
			{
				int i = 0;
				foreach (var rule in simplificationrules)
				{
					string progressmessage = $"{(++i).ToString()}/{simplificationrules.Count.ToString()} simplifying geometry ";
					Simplify(simple,rule, reportprogress, progressmessage);
				}
			}
		}
		/// <summary>
		/// Next style id for simplified lines; it increases across rules, so each rule gets its own
		/// style starting at STYLEID_SIMPLIFIED_FIRST.
		/// </summary>
		int new_styleid = Style.STYLEID_SIMPLIFIED_FIRST;
		string cmd1 = "CREATE TABLE templines (Id  INT PRIMARY KEY, Z   INT, )";
		/// <summary>
		/// Chains lines that share end nodes into longer polylines, reduces their points and stores
		/// each chain as a new line. Each new line gets a fresh Id above the current maximum, the
		/// rule's new style and a zoom range from MinZoomSimple up to just below MinZoomFull. Every
		/// source line used is updated to Flags=0. The whole run is one transaction, committed at
		/// the end.
		/// </summary>
		private void Simplify(SimplifacionIDs simple, SimplificationRule rule, ReportProgressDelegate reportprogress, string progressmessage)
		{
			int count = 0;
			int joincount = 0;

			// Lets updates and lookups by Flags use an index.
			string sql = "CREATE INDEX IF NOT EXISTS Lines_flags ON Lines(Flags)";
			_connection.Execute(sql);

			string sqlw = "UPDATE Lines SET Flags=0 WHERE Id={0}";

			// New lines are numbered from the current largest Id, so they never collide with
			// existing lines.
			long newlineid = _connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Lines");
			StyleTags styletag_new = new StyleTags() { Id = new_styleid++, Tags = rule.Tag };

			_connection.Execute("BEGIN TRANSACTION");
			bool updateroworid = false;

			Line line = null;
			Line line2 = null;
			int index;
			{
				long join_with_start;
				long join_with_end;
				int idx;
				simple.Prepare(rule.Flag, _connection);
				line = simple.GetNextLine(out join_with_start, out join_with_end, out idx);
				Action<Line, Line> appendtoline = (Line l1, Line l2) => { l1.LatLons.AddRange(l2.LatLons); };


				while (line != null)
				{
					// Reports progress about 20 times per run: with Count 1000, every 51st idx, at
					// percent idx/Count*100+1.
					if (idx % (simple.Count / 20 +1) == 0)
					{
						reportprogress(progressmessage + rule.Tag, eReportStatus.Progress, (int)((float)idx / simple.Count * 100 + 1));
					}

					long update_from_node_start = 0;
					long update_from_node_end = 0;

					// Joins at the start node: a neighbour whose start matches is reversed and
					// prepended, and one whose end matches is prepended as is. Joins at the end
					// node: a neighbour whose start matches is appended, and one whose end matches
					// is reversed and appended. An index of 0 counts as no match.
					index = simple.LineIdxNodeMatchStart(idx, join_with_start);
					if (index > 0 && getline(simple, index, ref line2))
					{
						line2.LatLons.Reverse();
						line.LatLons.InsertRange(0, line2.LatLons);
						_connection.Execute(string.Format(sqlw, line2.Id));
						updateroworid = true;
						update_from_node_start = simple.NodeEnd(index);
					}
					else
					{
						index = simple.LineIdxNodeMatchEnd(idx, join_with_start);
						if (index > 0 && getline(simple, index, ref line2))
						{
							line.LatLons.InsertRange(0, line2.LatLons);
							_connection.Execute(string.Format(sqlw, line2.Id));
							updateroworid = true;
							update_from_node_start = simple.NodeStart(index);
						}
					}

					index = simple.LineIdxNodeMatchStart(idx, join_with_end);
					if (index > 0 && getline(simple, index, ref line2))
					{
						appendtoline(line, line2);
						_connection.Execute(string.Format(sqlw, line2.Id));
						updateroworid = true;
						update_from_node_end = simple.NodeEnd(index);
					}
					else
					{
						index = simple.LineIdxNodeMatchEnd(idx, join_with_end);
						if (index > 0 && getline(simple, index, ref line2))
						{
							line2.LatLons.Reverse();
							appendtoline(line, line2);
							_connection.Execute(string.Format(sqlw, line2.Id));
							updateroworid = true;
							update_from_node_end = simple.NodeStart(index);
						}
					}

					// After a join, the joined neighbour's far node becomes the new chain end, and
					// the same line is tried again. For example, with A (1→2) and B (2→3), B is
					// appended and join_with_end becomes 3. The line is finished only after a pass
					// with no join.
					if (updateroworid)
					{
						updateroworid = false;
						joincount++;
						if (update_from_node_end > 0)
						{
							join_with_end = update_from_node_end;
						}
						if (update_from_node_start > 0)
						{
							join_with_start = update_from_node_start;
						}
					}
					else
					{
						// done one line
						_connection.Execute(string.Format(sqlw, line.Id));
						// Both resolution arguments take the rule's Resolution.
						line.LatLons.Reduce(rule.Resolution, rule.Resolution, out _);
						line.StyleId = styletag_new.Id;
						line.Id = ++newlineid;
						line.Flags = 0;
						line.LatLons.Boundingbox.Z0 = rule.MinZoomSimple;
						// Subtracting 0.001 keeps the simplified line out of the full zoom level:
						// with MinZoomSimple 5 and MinZoomFull 12, it covers levels 5 to 11.999.
						line.LatLons.Boundingbox.Z1 = rule.MinZoomFull - 0.001F;
						AddLine(line);
						count++;

						line = simple.GetNextLine(out join_with_start, out join_with_end, out idx);
					}

				}
			}


			// The new style is stored only if at least one line was produced; SaveStyle also skips
			// styles with a Count of 0.
			if (count > 0)
			{
				styletag_new.Count = count;
				SaveStyle(styletag_new);
			}
			_connection.Execute("COMMIT TRANSACTION");
		

		}

		
		/// <summary>
		/// Puts the line at this index into l2 and reports whether one was found.
		/// </summary>
		bool getline(SimplifacionIDs simple, int midx, ref Line l2)
		{
			l2 = simple.GetLine(midx);
			if (l2 != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Wraps all inserts in one transaction.
		/// </summary>
		void SaveStyles(List<LanraVia.Cyterix.StyleTags> styletags)
		{
			_connection.Execute("BEGIN TRANSACTION");
			foreach (var item in styletags)
			{
				SaveStyle(item);
			}
			_connection.Execute("END TRANSACTION");
		}

		/// <summary>
		/// Styles with a Count of 0 are not stored. A duplicate Id (a constraint error) is ignored
		/// and keeps the existing row; any other error is rethrown.
		/// </summary>
		void SaveStyle(LanraVia.Cyterix.StyleTags styletag)
		{
			string sql = "INSERT INTO Styles VALUES (?,?,?)";
			if (styletag.Count > 0)
			{
				try
				{
					_connection.Execute(sql, styletag.Id, styletag.Count, styletag.Tags);
				}
				catch (Exception ex)
				{
					if (!(ex is SQLiteException sqlex && sqlex.Result == SQLite3.Result.Constraint))
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Takes the extent from the first non-empty source in this order: line R-tree, then POIs,
		/// then tile R-tree. Z0 is always 1, and Z1 is 32 for POIs. All three tables are counted
		/// first, so Tiles_bb must exist. An empty map throws.
		/// </summary>
		public BoundingBox GetBoundingBox()
		{
			BoundingBox bb = new BoundingBox();
			int countlines= _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Lines_bb");
			int countpois = _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Pois");
			int counttitles = _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Tiles_bb");
			// calc boundingbox
			if (countlines > 0)
			{
				bb.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(x0) FROM Lines_bb");
				bb.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(x1) FROM Lines_bb");
				bb.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(y0) FROM Lines_bb");
				bb.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(y1) FROM Lines_bb");
				bb.Z0 = 1;
				bb.Z1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(z1) FROM Lines_bb");
			}
			else if (countpois > 0)
			{
				bb.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(Lon) FROM Pois");
				bb.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(Lon) FROM Pois");
				bb.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(Lat) FROM Pois");
				bb.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(Lat) FROM Pois");
				bb.Z0 = 1;
				bb.Z1 = 32;
			}
			else if (counttitles > 0)
			{
				bb.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(x0) FROM Tiles_bb");
				bb.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(x1) FROM Tiles_bb");
				bb.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(y0) FROM Tiles_bb");
				bb.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(y1) FROM Tiles_bb");
				bb.Z0 = 1;
				bb.Z1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(z1) FROM Tiles_bb");
			}
			else
			{
				throw new Exception("No lines or pois or tiles found to calc boundingbox.");
			}

			return bb;
		}
		
		
		/// <summary>
		/// Adds a closed five-point rectangle line with Id 1 and the bounding-box style, labelled
		/// with the map name; its Alt values carry the zoom limits. The MapInfo table is then
		/// created and _map is stored with this area and zoom range. An existing line with Id 1
		/// makes AddLine skip the rectangle.
		/// </summary>
		void CreateMapInfoBoundingBox()
		{
			BoundingBox bb = GetBoundingBox();

			ListLatLon ll = new ListLatLon();
			ll.Add(new LatLon() { Lat = bb.Y0, Lon = bb.X0, Alt = bb.Z0 });
			ll.Add(new LatLon() { Lat = bb.Y0, Lon = bb.X1, Alt = bb.Z0 });
			ll.Add(new LatLon() { Lat = bb.Y1, Lon = bb.X1, Alt = bb.Z1 });
			ll.Add(new LatLon() { Lat = bb.Y1, Lon = bb.X0, Alt = bb.Z1 });
			ll.Add(new LatLon() { Lat = bb.Y0, Lon = bb.X0, Alt = bb.Z1 });
			Line rect = new Line() { Id = 1, Label = _map.Name, StyleId = Style.STYLEID_BOUNDINGBOX };
			rect.LatLons = ll;
			AddLine(rect);
			
		

			int result;
			result = _connection.Execute(string.Format(MapItem.SqlCreateTableCmd, "MapInfo"));


			_map.AreaWest = bb.X0;
			_map.AreaEast = bb.X1;
			_map.AreaSouth = bb.Y0;
			_map.AreaNorth = bb.Y1;
			// The int casts truncate, so a float zoom of 13.9 becomes 13.
			_map.MinZoomLevel = (int)bb.Z0;
			_map.MaxZoomLevel = (int)bb.Z1;
			result = _connection.Execute(string.Format(MapItem.SqlInsertCmd, "MapInfo"), _map.SqlInsertArgs);
		}

		void CreateTableStyles()
		{
			string sql = "CREATE TABLE Styles  (Id     INT PRIMARY KEY, Count  INT,Tags   TEXT )";
			_connection.Execute(sql);
		}

		/// <summary>
		/// The rtree table shares the Id with the data table; each row holds the line's X0..X1,
		/// Y0..Y1 and Z0..Z1 range, which the area queries test.
		/// </summary>
		internal void CreateTableLines(string tablename = "Lines")
		{
			string sql = "CREATE TABLE " + tablename +
				"(Id      INT PRIMARY KEY," +
				" Label   TEXT," +
				" Coords  BLOB,"+
				" Flags   INT," +
				" StyleId INT)";
			_connection.Execute(sql);
			string sqlb = "CREATE VIRTUAL TABLE " + tablename+"_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
			_connection.Execute(sqlb);
		}

		void CreateTableTiles(string tablename)
		{
			string sql = "CREATE TABLE " + tablename +
				"(Id      INT PRIMARY KEY," +
				" Top FLOAT," +
				" Left FLOAT," +
				" Bottom FLOAT," +
				" Right FLOAT," +
				" Bitmap  BLOB," +
				" Flags   INT," +
				" StyleId INT)";
			_connection.Execute(sql);
			string sqlb = "CREATE VIRTUAL TABLE " + tablename + "_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
			_connection.Execute(sqlb);
		}


		void CreateTableRenderThemes()
		{
			string sql = "CREATE TABLE RenderThemes (Name  TEXT PRIMARY KEY, Icons BLOB, Xml   TEXT)";
			_connection.Execute(sql);
		}


		/// <summary>
		/// Writes the row and, unless Flags is TEMP_FLAG, the R-tree box taken from
		/// LatLons.Boundingbox. A constraint error such as a duplicate Id is ignored and any other
		/// error is rethrown.
		/// </summary>
		public void AddLine(Line line)
		{	
			try
			{
				_connection.Execute("INSERT INTO Lines VALUES (?,?,?,?,?)", 
					line.Id, line.Label, line.LatLons.ToBytesArray(),line.Flags,line.StyleId);
				if (line.Flags != TEMP_FLAG)
				{
					_connection.Execute("INSERT INTO Lines_bb VALUES (?,?,?,?,?,?,?)", 
						line.Id,	line.LatLons.Boundingbox.X0,	line.LatLons.Boundingbox.X1, line.LatLons.Boundingbox.Y0, 
						line.LatLons.Boundingbox.Y1, line.LatLons.Boundingbox.Z0, line.LatLons.Boundingbox.Z1);
				}


			}
			catch (Exception ex)
			{
				if (!(ex is SQLiteException sqlex && sqlex.Result == SQLite3.Result.Constraint))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Same pattern as AddLine, with the box taken from the tile's Boundingbox.
		/// </summary>
		public void AddTile(Tile tile)
		{
			try
			{
				_connection.Execute("INSERT INTO Tiles VALUES (?,?,?,?,?,?,?,?)",
					tile.Id, tile.Top, tile.Left, tile.Bottom, tile.Right, tile.Bitmap, tile.Flags, tile.StyleId);
				if (tile.Flags != TEMP_FLAG)
				{
					_connection.Execute("INSERT INTO Tiles_bb VALUES (?,?,?,?,?,?,?)",
						tile.Id, tile.Boundingbox.X0, tile.Boundingbox.X1, tile.Boundingbox.Y0,
						tile.Boundingbox.Y1, tile.Boundingbox.Z0, tile.Boundingbox.Z1);
				}


			}
			catch (Exception ex)
			{
				if (!(ex is SQLiteException sqlex && sqlex.Result == SQLite3.Result.Constraint))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Pois_bb is created only when HasPoiRTree is already true.
		/// </summary>
		void CreateTablePois(string tablename)
		{
			string sql = "CREATE TABLE " + tablename +
				"(Id      INT PRIMARY KEY," +
				 " Label   TEXT," +
				 " Info    TEXT," +
				 " Lat     FLOAT," +
				 " Lon     FLOAT," +
				 " Z       FLOAT," +
				 " Flags   INT," +
				 " StyleId INT)";
		
			_connection.Execute(sql);
			if (HasPoiRTree)
			{
				string sqlb = "CREATE VIRTUAL TABLE " + tablename +"_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
				_connection.Execute(sqlb);

			}
		}


		/// <summary>
		/// The R-tree entry is a point box, with zoom from the POI's Z up to 32, so a POI matches
		/// every level at or above its Z. A duplicate Id is ignored as in AddLine.
		/// </summary>
		public void AddPoi(Poi poi)
		{
			try
			{
				_connection.Execute("INSERT INTO Pois VALUES (?,?,?,?,?,?,?,?)", poi.Id, poi.Label, poi.Info, poi.Lat, poi.Lon, poi.Z,poi.Flags,poi.StyleId);
				if (HasPoiRTree && poi.Flags!=TEMP_FLAG)
				{
					_connection.Execute("INSERT INTO Pois_bb VALUES (?,?,?,?,?,?,?)", poi.Id, poi.Lon, poi.Lon, poi.Lat, poi.Lat, poi.Z, 32);

				}
			}
			catch (Exception ex)
			{
				if (!(ex is SQLiteException sqlex && sqlex.Result == SQLite3.Result.Constraint))
				{
					throw;
				}
			}

		}


		/// <summary>
		/// Names the index table_field and adds the collation after the column; IF NOT EXISTS lets
		/// it run again without error.
		/// </summary>
		void CreateIndex(string tablename, string fieldname, string collate)
		{
			string sqlidx = "CREATE INDEX IF NOT EXISTS " + tablename + "_" + fieldname
				+ " ON " + tablename + "(" + fieldname + " " + collate + ") ";

			_connection.Execute(sqlidx);
		}

		void CreateMultiIndex(string tablename, string[] fields)
		{
			string fieldnames = string.Join("_", fields);
			string fieldnames2 = string.Join(",", fields);
			string sqlidx = "CREATE INDEX IF NOT EXISTS " + tablename + "_" + fieldnames + " ON " + tablename + "(" + fieldnames2 + ")";

			_connection.Execute(sqlidx);
		}


		/// <summary>
		/// State for the Markex build path, set by CreateNewWithMarkex. _id numbers lines and POIs
		/// together and _styleId numbers styles, both starting at 100, so the first item gets 101.
		/// </summary>
		long _id;
		int _styleId;
		List<StyleTags> _styleTags;
		List<renderthemeRule> _rules;
		RenderTheme _renderTheme;
		Dictionary<string, byte[]> _icons;

		public void CreateNewWithMarkex(MapItem map)
		{
			CreateNew(map);
			_id = 100;
			_styleId = 100;
			_styleTags = new List<StyleTags>();
			_rules = new List<renderthemeRule>();
			_renderTheme = new RenderTheme { Name = map.Name };
			_icons = new Dictionary<string, byte[]>();
		}

		/// <summary>
		/// Serialises the collected rules into one render theme with a white background, stores the
		/// icons as JSON, saves the theme under the map name and then runs FinalizeNewMap with the
		/// collected styles.
		/// </summary>
		public void FinalizeNewMapWithMarkex(ReportProgressDelegate reportprogress)
		{
			rendertheme r = new rendertheme
			{
				rule = _rules.ToArray(),
				version = 1,
				mapbackground = "#FFFFFF"
			};
			_renderTheme.Xml = HelperX.SerialiseXmlString<rendertheme>(r, out _);
			_renderTheme.Icons = HelperX.SerialiseJsonBinary(_icons);
			AddRenderTheme(_renderTheme);
			FinalizeNewMap(_styleTags, reportprogress);
		}

		
		/// <summary>
		/// Only tracks are handled. Each call creates one new rule and style. Each non-empty
		/// segment becomes a line visible from zoom 1 to 32 and adds 1 to the style's Count.
		/// </summary>
		public void AddMarkex(IMarkEx markex)
		{
			
			if (markex.Datatype == EnumsConsts.eDatatypes.Track)
			{

				var styletag = CreateRuleLine(markex.Mark);
		
				foreach (Segment seg in markex.Track)
				{
					ListLatLon ll = new ListLatLon();
					foreach (var seg2 in seg)
					{
						ll.Add(new LatLon { Lat = (float)seg2.Lat, Lon = (float)seg2.Lon, Alt = (float)seg2.Alt });
					}

					if (ll.Count > 0) 
					{
						Line line = new Line() { Label = markex.Mark.Name,
							Id = ++_id,
							StyleId = styletag.Id ,
							Flags = 0, 
							LatLons = ll, 
							
						};
						styletag.Count++;
						line.LatLons.Boundingbox.Z0 = 1;
						line.LatLons.Boundingbox.Z1 = 32;
						
						AddLine(line);
					}

				}
			}

		}

		/// <summary>
		/// The POI reuses an existing style when the mark's style string matches. Its Z is not set
		/// here.
		/// </summary>
		public void AddWaypoint(Waypoint mark, byte[] icon)
		{
			var styletag = CreateRulePoi(mark,icon);							
			Coordinate coord = mark.Coordinate();
			Poi poi = new Poi()
			{
				Label = mark.Name,
				Info = mark.Info,
				Id = ++_id,
				StyleId = styletag.Id,
				Flags = 0,
				Lat = (float)coord.Latitude,
				Lon = (float)coord.Longitude
			};
			styletag.Count++;
			AddPoi(poi);
		}

		/// <summary>
		/// Formats the unsigned value as hex with at least six digits, for example 0xFF0000 gives
		/// "#FF0000" and -16777216 gives "#FF000000".
		/// </summary>
		string ColorToXml(int col)
		{
			HelperX.Color2Argb(col);
			return "#" + ((UInt32)col).ToString("X6");
		}


		/// <summary>
		/// The style tag is "qvwp=" plus the mark's style string. If a tag like that exists, it is
		/// returned without a new rule or icon, which also keeps _icons.Add from seeing the same
		/// key twice.
		/// </summary>
		StyleTags CreateRulePoi(IMark mark, byte[] icon)
		{
			var style = mark as IMarkStyle;
			string src = style.GetStyleToString();

			renderthemeRule r = new renderthemeRule
			{
				e = "node",
				k = "qvwp",
				v = src,
				caption = new renderthemeRuleCaption[] {

					new renderthemeRuleCaption {
					k="name",
					fontsize = 10,
					stroke = ColorToXml(style.Color2),
					strokewidth = 1,
					fill = ColorToXml(style.Color1),
					dy = 20,
					src=src }
				}
			};

			foreach (var item in _styleTags)
			{
				if (item.Tags == r.k + "=" + r.v)
				{
					return item;
				}
			}
			_rules.Add(r);
			StyleTags styletag = new StyleTags { Id = ++_styleId, Tags = r.k + "=" + r.v };
			_styleTags.Add(styletag);

			_icons.Add(src, icon);
			return styletag;
		}

		/// <summary>
		/// Adds a new rule and style on every call, even for a repeated name. Line widths are the
		/// sizes divided by 100, so 250 becomes 2.5. The Size2 line is added before the Size1 line,
		/// and a name label is added unless HideName is set.
		/// </summary>
		StyleTags CreateRuleLine(IMark mark)
		{
			var style = mark as IMarkStyle;
			List<renderthemeRuleLine> rl = new List<renderthemeRuleLine>();
			renderthemeRulePathText rlt = null;

			if (style.Size2 > 0)
			{
				var rule2 = new renderthemeRuleLine //stroke/outline bg for normal ways
				{
					stroke = ColorToXml(style.Color2),
					strokewidth = style.Size2 / 100m,
				};
				rl.Add(rule2);
			}
			if (style.Size1 > 0)
			{

				
				var rule1 = new renderthemeRuleLine //stroke/outline fg for normal ways
				{
					stroke = ColorToXml(style.Color1),
					strokewidth = style.Size1 / 100m,
				};
				rl.Add(rule1);
			}
			if (HelperX.IsFlagNotSet(style.Flagstyle, (int)EnumsConsts.eFlagsStyle.HideName))
			{
				rlt = new renderthemeRulePathText  
				{ 
					k="name",
					fontsize = 14,
					fill = "#070707",
					stroke = "#FFFFFF",
					strokewidth = 2
				};
			}

			renderthemeRule r = new renderthemeRule
			{
				e = "way",
				k = "qvtrack",
				v = mark.Name,
				line = rl.Count > 0 ? rl.ToArray() : null,
				pathText = rlt
			};
			_rules.Add(r);
			
			StyleTags styletag = new StyleTags { Id = ++_styleId, Tags = r.k + "=" + r.v };
			_styleTags.Add(styletag);

			return styletag;
		}
		/// <summary>
		/// Updates the theme with this name or inserts it. The existence check goes through
		/// GetAllRenderThemes, so it only sees rows whose Xml passes IsValidRendertheme.
		/// </summary>
		public void AddRenderTheme(RenderTheme theme)
		{

			string sql = "";
			object[] vals;
			if (GetRenderTheme(theme.Name, false) == null)
			{
				sql = "INSERT INTO RenderThemes VALUES (?,?,?)";
				vals = new object[] { theme.Name, theme.Icons, theme.Xml };

			}
			else
			{
				sql = "UPDATE RenderThemes SET Icons=?, Xml=? WHERE Name=?";
				vals = new object[] { theme.Icons, theme.Xml, theme.Name };
			}
			_connection.Execute(sql, vals);
		}

		/// <summary>
		/// Inserts a tag mapping as a RenderThemes row with no icons. Any error, such as an
		/// existing name, is ignored.
		/// </summary>
		public void AddTagmapping(string xml,string name)
		{
			

			try
			{
				string sql = "INSERT INTO RenderThemes VALUES (?,?,?)";
				object[] vals = new object[] { name, null, xml };
				_connection.Execute(sql, vals);

			}
			catch (Exception )
			{
			}
		}



		/// <summary>
		/// Swaps the database file's extension for "__" plus the theme name and ".xml", for example
		/// a.qmv with "day" gives a__day.xml.
		/// </summary>
		public string GetFilenameForEditingRenderTheme(string renderthemenmame)
		{
			string ext = Path.GetExtension(_connection.DatabasePath);
			return _connection.DatabasePath.Replace(ext, "__"+renderthemenmame + ".xml");
		}
		/// <summary>
		/// Writes nothing when no theme has this name.
		/// </summary>
		public void ExportRenderTheme(Stream writestream, string renderthemenmame)
		{
			var theme = GetRenderTheme(renderthemenmame, false);
			if (theme != null)
			{
				HelperX.CopyStringStream(theme.Xml, writestream);

			}
		}
		/// <summary>
		/// Only replaces the XML of an existing theme; an unknown name is ignored.
		/// </summary>
		public void ImportRenderTheme(Stream readstream, string renderthemenmame)
		{
			var theme = GetRenderTheme(renderthemenmame, false);
			if (theme != null)
			{
				theme.Xml = HelperX.CopyStringStream(readstream);
				AddRenderTheme(theme);

			}
		}

		/// <summary>
		/// Drops rows whose Xml is not a valid render theme. If more than one theme remains and
		/// exactly one has Icons longer than 10 bytes, all of them are given that icon set.
		/// </summary>
		public List<RenderTheme> GetAllRenderThemes()
		{

			var rts = _connection.QueryVec<RenderTheme>("SELECT * FROM  RenderThemes").Where(rt => RenderThemeEx.IsValidRendertheme(rt.Xml)).ToList();
			if (rts.Count > 1)
			{
				var iconrts = rts.Where(r => r.Icons.Length > 10).ToList();
				if (iconrts.Count==1)
				{
					foreach (RenderTheme rt in rts)
					{
						rt.Icons = iconrts.FirstOrDefault().Icons;
					}
				}
			}
			return rts;
		}
		public List<string> GetAllRenderThemeNames()
		{
			return GetAllRenderThemes().Select(rt => rt.Name).ToList();
		}


		/// <summary>
		/// An empty name returns the first theme. An unknown name returns null, or the first theme
		/// when default_if_null is true.
		/// </summary>
		public RenderTheme GetRenderTheme(string renderthemenmame, bool default_if_null)
		{
			var rts = GetAllRenderThemes();

			if (string.IsNullOrEmpty(renderthemenmame))
			{
				return rts.FirstOrDefault();
			}
			else
			{
				foreach (RenderTheme rt in rts)
				{
					if (rt.Name == renderthemenmame)
					{
						return rt;
					}
				}
				if (!default_if_null)
				{
					return null;
				}
				return rts.FirstOrDefault();
			}
		}
		RenderThemeEx GetRenderThemeEx()
		{
			return new RenderThemeEx(this.GetAllStyles());
		}

		/// <summary>
		/// Built once, on first use, from all styles and the first render theme, and not rebuilt
		/// afterwards.
		/// </summary>
		RenderThemeEx _rt;
		RenderThemeEx RenderThemeForPois
		{
			get
			{
				if (_rt == null)
				{
					_rt = GetRenderThemeEx();

					var rt = this.GetAllRenderThemes().FirstOrDefault();
					_rt.SetRenderTheme(rt,null);
				}

				return _rt;
				
			}
		}


		/// <summary>
		/// Each search kind runs when its word appears in Key, so several can combine; results come
		/// in the order name, info, ways, key_value. A circular area is used only when a center and
		/// a positive radius are given. The POI searches after the first skip Ids already listed.
		/// Each loop stops once MaxResults is reached.
		/// </summary>
		public async Task<SearchResults> Search(SearchJob search)
		{
			SearchResults results = new SearchResults();
			
			LocationArea area = null;
			if (search.Center != null && search.Radius_meter > 0)
			{
				area = new LocationArea(search.Center, search.Radius_meter);
			}

			

			if (search.Key.Contains("pois_name"))
			{
				var pois = await GetPoisByLabelAsync(search.Phrase, area);
				
				var rtp = RenderThemeForPois;
				foreach (var poi in pois)
				{
					Waypoint mark = poi.ToWP(GetUrlItem(poi), rtp);
					results.Marks.Add(new WaypointEx(mark, null) { ID = poi.Id });
					if (results.Marks.Count >= search.MaxResults) break;
				}
			}

			if (search.Key.Contains("pois_info"))
			{
				var pois = await GetPoisByInfoAsync(search.Phrase, area);
				
				var rtp = RenderThemeForPois;
				foreach (var poi in pois)
				{
					var already = results.Marks.Find(m => m.ID == poi.Id);
					if (already==null)
					{
						Waypoint mark = poi.ToWP(GetUrlItem(poi), rtp);
						results.Marks.Add(new WaypointEx(mark, null) { ID = poi.Id });
						if (results.Marks.Count >= search.MaxResults) break;
					}
				}
			}



			if (search.Key.Contains("ways"))
			{
				var lines = await GetLinesByLabelAsync(search.Phrase, area);
				foreach (var line in lines)
				{
					Waypoint mark = line.ToWP(GetStyle(line.StyleId).Tags, GetUrlItem(line));
					results.Marks.Add(new WaypointEx(mark, null) { ID = line.Id });
					if (results.Marks.Count >= search.MaxResults) break;
				}
			}


			if (search.Key.Contains("key_value"))
			{
				// Turns the phrase into a POI style filter and uses search.Where as the label
				// substring.
				var poistyleids = Pois.GetStylePoiFilter(search.Phrase, this,false);
				var pois = GetPoisByStyleId(poistyleids, search.Where,area);
				foreach (var poi in pois)
				{
					var already = results.Marks.Find(m => m.ID == poi.Id);
					if (already == null)
					{
						Waypoint mark = poi.ToWP(GetUrlItem(poi), RenderThemeForPois);
						results.Marks.Add(new WaypointEx(mark, null) { ID = poi.Id });
						if (results.Marks.Count >= search.MaxResults) break;
					}
				}
			}


			// Marks every result with the map name, prefixed by "@", as its source.
			foreach (var mark in results.Marks)
			{
				mark.Mark.Source = "@" + this.Map.Name;
			}
			results.Tag = search.Tag;
			return results;
		}

		public List<Category> Categories
		{

			get
			{
				// Returns a new empty list on every call.
				return new List<Category>();
			}
		}

		public string Description { get { return "Search offline in my qmvs"; } }

		public Pois.CurrentlyVisiblePois CurrentPoiFilter {get;set;}
	
	}

	
}
