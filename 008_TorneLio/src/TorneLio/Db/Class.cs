/*
 * Defines the records kept in a SQLite store of categories, waypoints, routes, route points,
 * tracks, track points, map sources and map tiles, plus in-memory lists that group points into
 * segments. The SQLite attributes pick the primary key, the indexed columns and the properties
 * left out of each table. Route and track points link to their parent through IdParent and keep
 * their order through Pos. Clone properties copy a record with Id and IdCat cleared, and
 * Coordinate properties convert between the separate position columns and a Geo.Coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TorneLio.Db
{
  public class EnumsConsts
  {
    /// <summary>
    /// All combines Waypoint, Route, Track and Map (2+4+16+64 = 86), so RouteWP, Trackpoint,
    /// Database and MapTile are not included in it.
    /// </summary>
    [Flags]
    public enum eDatatypes { None = 0, Waypoint = 2, Route = 4, RouteWP = 8, Track = 16, Trackpoint = 32, Map = 64, Database = 128, MapTile = 256, All = Waypoint | Route | Track | Map, }
    /// <summary>
    /// Bit values for the Flags columns: most records hold them as a plain int, Trackpoint holds
    /// the enum type itself, and MapItem tests the Map bits through HelperX.
    /// </summary>
    [Flags]
    public enum eFlags {
      None = 0,
      SharedLocation = 0x2, SaveTracklog = 0x4,
      NaviOffroad = 0x10, NaviOnroad = 0x20, NaviWalking = 0x40, NaviDriving = 0x80, NaviFastest = 0x100, NaviShortest = 0x200, NaviFollowTrack = 0x20000,
      Destination = 0x800,
      HideName = 0x1000,
      RouteWPDontShow = 0x40000,
      MapNeedsRegularyRefresh = 0x1000, MapDontUseCache = 0x2000, MapDontUseServer = 0x4000,
      AstroInfos = 0x8000,
      OnlineDataSource = 0x10000,
    }
  }

  #region public class Categorie : IMark {}
  /// <summary>
  /// Only Id, Name, Flags and Datatype are stored; every other IMark member is marked Ignore and
  /// exists only to satisfy the interface.
  /// </summary>
  public class Categorie : IMark {
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    [SQLite.Indexed]
    public int Flags { get; set; }

    [SQLite.Ignore]
    public string Info { get; set; }
    [SQLite.Ignore]
    public int IdCat { get; set; }
    [SQLite.Ignore]
    public string Source { get; set; }
    [SQLite.Ignore]
    public string Summary { get; set; }
    [SQLite.Ignore]
    public bool Visible { get; set; }
    [SQLite.Ignore]
    public int Rating { get; set; }
    [SQLite.Ignore]
    public int Layer { get; set; }
    [SQLite.Ignore]
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return default(DateTime); } }
    [SQLite.Ignore]
    public IMark Clone { get { return null; } }

    /// <summary>
    /// Carries no Ignore attribute, so sqlite-net keeps it as a column next to Name and Flags.
    /// </summary>
    public EnumsConsts.eDatatypes Datatype { get; set; }
  }
  #endregion
  #region public class Waypoint : IMark, IMarkPoint, IMarkStyle {}
  /// <summary>
  /// A standalone point mark with its style, category and full position stored in one row.
  /// </summary>
  public class Waypoint : IMark, IMarkPoint, IMarkStyle {
    public int Color1 { get; set; }
    public int Color2 { get; set; }
    public int Size1 { get; set; }
    public int Size2 { get; set; }
    public string Symbol { get; set; }
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int IdCat { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    public string Info { get; set; }
    [SQLite.Ignore]
    public string Summary { get; set; }
    public string Source { get; set; }
    [SQLite.Indexed]
    public bool Visible { get; set; }
    public int Flags { get; set; }
    public int Rating { get; set; }
    public int Layer { get; set; }
    /// <summary>
    /// DateTime.ToLocalTime treats a value of Unspecified kind as UTC, so a Datetime read back
    /// without a kind is shifted as if it were UTC.
    /// </summary>
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return Datetime.ToLocalTime(); } }
    /// <summary>
    /// MemberwiseClone makes a shallow copy, and clearing Id and IdCat means the copy holds neither
    /// the source's key nor its category when it is saved.
    /// </summary>
    [SQLite.Ignore]
    public IMark Clone { get { IMark c = (IMark)this.MemberwiseClone(); c.Id = c.IdCat = 0; return c; } }


    /// <summary>
    /// Kept out of the table for waypoints, unlike on RouteWaypoint and Trackpoint, where the pair
    /// places a point inside a parent.
    /// </summary>
    [SQLite.Ignore]
    public int Pos { get; set; }
    [SQLite.Ignore]
    public int IdParent { get; set; }
    public double Lat { get; set; }
    public double Lon { get; set; }
    public double Alt { get; set; }
    public double Depth { get; set; }
    public double Course { get; set; }
    public double Speed { get; set; }
    public DateTime Datetime { get; set; }
    /// <summary>
    /// The getter passes 0 for two Coordinate constructor arguments, and the setter reads neither
    /// of them back, so only the seven stored fields survive a round trip.
    /// </summary>
    [SQLite.Ignore]
    public Geo.Coordinate Coordinate {
      get { return new Geo.Coordinate(Lat, Lon, Alt, Course, Speed, Datetime, 0, 0, Depth); }
      set { Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; Speed = value.Speed; Course = value.Course; Datetime = value.Datetime; Depth = value.Depth; }
    }
  }
  #endregion

  #region public class RouteWaypoint : IMark, IMarkPoint, IMarkStyle {}
  /// <summary>
  /// Same members as Waypoint, but IdCat is not stored, while Pos, IdParent, Lat and Lon are
  /// indexed, so points are found by their parent route and their order.
  /// </summary>
  public class RouteWaypoint : IMark, IMarkPoint, IMarkStyle {
    public int Color1 { get; set; }
    public int Color2 { get; set; }
    public int Size1 { get; set; }
    public int Size2 { get; set; }
    public string Symbol { get; set; }
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Ignore]
    public int IdCat { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    public string Info { get; set; }
    [SQLite.Ignore]
    public string Summary { get; set; }
    public string Source { get; set; }
    public bool Visible { get; set; }
    public int Flags { get; set; }
    public int Rating { get; set; }
    public int Layer { get; set; }
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return Datetime.ToLocalTime(); } }
    [SQLite.Ignore]
    public IMark Clone { get { IMark c = (IMark)this.MemberwiseClone(); c.Id = 0; c.IdCat = 0; return c; } }

    /// <summary>
    /// Ordering key within the parent given by IdParent.
    /// </summary>
    [SQLite.Indexed]
    public int Pos { get; set; }
    [SQLite.Indexed]
    public int IdParent { get; set; }
    [SQLite.Indexed]
    public double Lat { get; set; }
    [SQLite.Indexed]
    public double Lon { get; set; }
    public double Alt { get; set; }
    public double Depth { get; set; }
    public double Course { get; set; }
    public double Speed { get; set; }
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public Geo.Coordinate Coordinate {
      get { return new Geo.Coordinate(Lat, Lon, Alt, Course, Speed, Datetime, 0, 0, Depth); }
      set { Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; Speed = value.Speed; Course = value.Course; Datetime = value.Datetime; Depth = value.Depth; }
    }
  }
  #endregion

  #region public class Trackpoint : IMarkPoint {}
  /// <summary>
  /// A recorded track position with sensor readings; it has no name, category or style, so it
  /// implements only IMarkPoint.
  /// </summary>
  public class Trackpoint : IMarkPoint {
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int Pos { get; set; }
    [SQLite.Indexed]
    public int IdParent { get; set; }
    [SQLite.Indexed]
    public double Lat { get; set; }
    [SQLite.Indexed]
    public double Lon { get; set; }
    public double Alt { get; set; }
    public double Depth { get; set; }
    public double Course { get; set; }
    public double Speed { get; set; }
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public Geo.Coordinate Coordinate {
      get { return new Geo.Coordinate(Lat, Lon, Alt, Course, Speed, Datetime, 0, 0, Depth); }
      set { Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; Speed = value.Speed; Course = value.Course; Datetime = value.Datetime; Depth = value.Depth; }
    }
    public string Info { get; set; }
    /// <summary>
    /// Typed as the enum here, whereas the IMark records keep Flags as an int.
    /// </summary>
    public EnumsConsts.eFlags Flags { get; set; }
    public bool Fp { get; set; }
    public ushort HeartBeatsPerMinute { get; set; }
    public ushort StepsPerMinute { get; set; }
    public float Temperature { get; set; }
    public float Pressure { get; set; }
  }
  #endregion

  #region public class Route : IMark, IMarkStyle {}
  /// <summary>
  /// Unlike Waypoint, Summary has no Ignore attribute here and is stored as a column.
  /// </summary>
  public class Route : IMark, IMarkStyle {
    public int Color1 { get; set; }
    public int Color2 { get; set; }
    public int Size1 { get; set; }
    public int Size2 { get; set; }
    public string Symbol { get; set; }
    [SQLite.AutoIncrement, SQLite.PrimaryKey]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int IdCat { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    public string Info { get; set; }
    public string Summary { get; set; }
    public string Source { get; set; }
    [SQLite.Indexed]
    public bool Visible { get; set; }
    public int Flags { get; set; }
    public int Rating { get; set; }
    public int Layer { get; set; }
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return default(DateTime); } }
    [SQLite.Ignore]
    public IMark Clone { get { IMark c = (IMark)this.MemberwiseClone(); c.Id = 0; c.IdCat = 0; return c; } }
  }
  #endregion
  #region public class Track : IMark, IMarkStyle {}
  public class Track : IMark, IMarkStyle {
    public int Color1 { get; set; }
    public int Color2 { get; set; }
    public int Size1 { get; set; }
    public int Size2 { get; set; }
    public string Symbol { get; set; }
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int IdCat { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    public string Info { get; set; }
    public string Summary { get; set; }
    public string Source { get; set; }
    [SQLite.Indexed]
    public bool Visible { get; set; }
    public int Flags { get; set; }
    public int Rating { get; set; }
    public int Layer { get; set; }
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return default(DateTime); } }
    [SQLite.Ignore]
    public IMark Clone { get { IMark c = (IMark)this.MemberwiseClone(); c.Id = 0; c.IdCat = 0; return c; } }
  }
  #endregion

  /// <summary>
  /// A route or track split into lists of points.
  /// </summary>
  public class Segments : List<Segment> {
    /// <summary>
    /// Looks only at the first segment: an empty list gives false, and a first segment with a
    /// RouteWP gives true.
    /// </summary>
    public bool IsRoute { get { return Count > 0 && this[0].RouteWP != null; } }
  }
  /// <summary>
  /// One run of points; for route data RouteWP names the route point the run belongs to.
  /// </summary>
  public class Segment : List<IMarkPoint> {
    /// <summary>
    /// Left null for track data, which is what Segments.IsRoute relies on.
    /// </summary>
    public RouteWaypoint RouteWP;
    private string summary;
    /// <summary>
    /// Computed from the points on first read and then cached, so points added or removed later do
    /// not change the returned text.
    /// </summary>
    public string Summary { get { if (summary == null) summary = new Geo.PointsStatistic(this).Statistic(); return summary; } }
  }

  #region public class MapTile {}
  /// <summary>
  /// One cached tile image addressed by zoom Z and tile column X and row Y, each indexed on its
  /// own.
  /// </summary>
  public class MapTile {
    [SQLite.AutoIncrement, SQLite.PrimaryKey]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int Z { get; set; }
    [SQLite.Indexed]
    public int X { get; set; }
    [SQLite.Indexed]
    public int Y { get; set; }
    /// <summary>
    /// Raw image bytes as loaded, stored as a blob.
    /// </summary>
    public byte[] Tile { get; set; }
  }
  #endregion

  #region public class MapItem : IMark {}
  /// <summary>
  /// A map source: its Url and Params, a zoom range and a bounding box, with the Map bits of Flags
  /// controlling server and cache use.
  /// </summary>
  public class MapItem : IMark {

    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    [SQLite.Indexed]
    public int IdCat { get; set; }
    [SQLite.Indexed]
    public string Name { get; set; }
    public string Info { get; set; }
    [SQLite.Ignore]
    public string Summary { get; set; }
    public string Source { get; set; }
    [SQLite.Indexed]
    public bool Visible { get; set; }
    public int Flags { get; set; }
    public int Rating { get; set; }
    public int Layer { get; set; }
    public DateTime Datetime { get; set; }
    [SQLite.Ignore]
    public DateTime DatetimeLocal { get { return default(DateTime); } }
    [SQLite.Ignore]
    public IMark Clone { get { IMark c = (IMark)this.MemberwiseClone(); c.Id = 0; c.IdCat = 0; return c; } }
    //--- Angepasste Eigenschaften ---
    public string Url { get; set; }
    public string Params { get; set; }
    /// <summary>
    /// Cachefile and ImageExt are not stored and are filled in at run time.
    /// </summary>
    [SQLite.Ignore]
    public string Cachefile { get; set; }
    [SQLite.Ignore]
    public string ImageExt { get; set; }
    public int MinZoomLevel { get; set; }
    public int MaxZoomLevel { get; set; }
    public double AreaNorth { get; set; }
    public double AreaSouth { get; set; }
    public double AreaWest { get; set; }
    public double AreaEast { get; set; }
    /// <summary>
    /// Widens the box on each side by expand_percent of its own height or width; the constructor
    /// gets north, west, south, east in that order.
    /// </summary>
    [SQLite.Ignore]
    public Geo.LocationArea Area(double expand_percent = 0) {
      // Example: North 50, South 40, West 10, East 20 with 10 percent gives 1 degree each way, so
      // the area becomes 51, 9, 39, 21.
      double exp_size_lat = (AreaNorth - AreaSouth) * expand_percent / 100, exp_size_lon = (AreaEast - AreaWest) * expand_percent / 100;
      Geo.LocationArea area = new Geo.LocationArea(AreaNorth + exp_size_lat, AreaWest - exp_size_lon, AreaSouth - exp_size_lat, AreaEast + exp_size_lon);
      return area;
    }
    /// <summary>
    /// A source with zoom range and box all zero counts as covering the whole world at every zoom.
    /// </summary>
    public bool IsGlobal { get { return MinZoomLevel == 0 && MaxZoomLevel == 0 && AreaNorth == 0 && AreaEast == 0 && AreaSouth == 0 && AreaWest == 0; } }
    /// <summary>
    /// Any Url not starting with "http" in any letter case, which also covers https, is treated as
    /// offline; a null Url gives false.
    /// </summary>
    public bool IsOfflineMap { get { return Url != null && !Url.ToLower().StartsWith("http"); } }
    /// <summary>
    /// True when the MapNeedsRegularyRefresh bit is set in Flags.
    /// </summary>
    public bool UseServerAuto { get { return HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.MapNeedsRegularyRefresh); } }
    /// <summary>
    /// UseServer and UseCache are on by default and are switched off only by MapDontUseServer or
    /// MapDontUseCache.
    /// </summary>
    public bool UseServer { get { return HelperX.IsFlagNotSet(Flags, (int)EnumsConsts.eFlags.MapDontUseServer); } }
    public bool UseCache { get { return HelperX.IsFlagNotSet(Flags, (int)EnumsConsts.eFlags.MapDontUseCache); } }

    public override string ToString() {
      return this.Name;
    }
  }
  #endregion
}
