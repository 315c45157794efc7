/*
 * Defines the SQLite-mapped point marks. Waypoint holds position, style, category and link data,
 * and raises PropertyChanged from a few setters. PoiMark extends it with a source id, a tile key,
 * a name derived from its Info text and a category split out of Source. Position is stored as
 * separate Lat, Lon, Alt, Speed, Course, Datetime and Depth columns, which the Coordinate property
 * assembles or spreads. Each class pairs a raw SQL string with an argument array in the same
 * column order, and the To… properties convert between waypoints, POIs, route waypoints and photos
 * by copying coordinate, flags and style.
 */
using System;
using System.Linq;
using LanraVia.Geo;
using SQLite;
using Newtonsoft.Json;
using LanraVia.Cyterix;
using LanraVia.Db.Style;

namespace LanraVia.Db
{
    public class PoiMark:Waypoint
    {
        /// <summary>
        /// This is a column list rather than a statement, and it names only position, Info, Name
        /// and Symbol. Any field not in it stays at its default on objects filled from such a
        /// query.
        /// </summary>
        public static string SqlSelectAllPoi
        {
            get
            {
                return "Lat,Lon,Alt,Info,Name,Symbol";
            }
        }

        public static string SqlInsertIntoPoi
        {
            get
            {
                // OR IGNORE makes SQLite skip a row that breaks a constraint, so a POI whose
                // OriginalId is already stored is dropped without an error. Null OriginalIds do
                // not collide. The nine placeholders line up with SqlInsertIntoArgsPoi.
                return "INSERT OR IGNORE INTO PoiMark (IdCat,OriginalId,TileKey,Lat,Lon,Alt,Info,Name,Symbol)   VALUES (?,?, ?,?,?,?,?,?,?)";
            }
        }

        /// <summary>
        /// Values must keep the exact order of the column list in SqlInsertIntoPoi; changing one
        /// side alone writes values into the wrong columns. Name is read through its getter, so the
        /// derived name or "-" is what gets stored.
        /// </summary>
        public object[] SqlInsertIntoArgsPoi
        {
            get
            {
                return
                    new object[] { IdCat, OriginalId, TileKey  ,Lat, Lon, Alt, Info, Name, Symbol };
            }
        }


        /// <summary>
        /// Unique across the table. A POI without a source id keeps null, which the unique index
        /// lets repeat.
        /// </summary>
        [Unique]
        public long? OriginalId { get; set; }

        [Indexed]
        public string TileKey { get; set; }

        /// <summary>
        /// Kept out of the table by [Ignore], so it does not survive a reload.
        /// </summary>
        [Ignore]
        public int StyleId { get; set; }

        /// <summary>
        /// Cache for the display name. Null means the name is not yet derived, and assigning null
        /// to Name resets it so the next read derives it from Info again.
        /// </summary>
        private string _name;
        [Indexed]
        public override string Name
        {
            get
            {
                // The name is derived once. When Info contains "name", CyterixHelper.GetLabelK
                // pulls the "name" label out of Info and Ellipse(40) shortens it; an empty result
                // becomes "-". Because the result is cached, later changes to Info do not alter
                // the name.
                if (_name == null)
                {
                    if (Info != null && Info.Contains("name"))
                        _name = CyterixHelper.GetLabelK(Info, "name").Ellipse(40);

                    if (string.IsNullOrEmpty(_name))
                        _name = "-";
                }
                return _name;
            }
            set
            {
                // A value containing "name" is taken as labelled text and reduced the same way as
                // Info; any other value is stored as given. This setter raises no PropertyChanged,
                // because the base class's notifier is private.
                if ((value != null) && value.Contains("name"))
                {
                    _name = CyterixHelper.GetLabelK(value, "name").Ellipse(40);
                    return;
                }
                _name = value;
            }
        }
        /// <summary>
        /// Shows the derived name, so a POI without one prints "-".
        /// </summary>
        public override string ToString() => Name;

        [Ignore]
        public string Tags { get; set; }

        [Ignore]
        public string PoiCategory
        {
            get
            {
                // Category is split from Source once and cached in _poicat. With a slash, the
                // second part is used when HelperX.IsGerman holds and the first part otherwise,
                // e.g. "A/B" gives "B" or "A"; without a slash, Source is used whole. A null
                // Source leaves the cache null and is retried on the next read. Once filled, the
                // cache ignores later Source changes.
                if (_poicat == null)
                {
                    if (!string.IsNullOrEmpty(Source) && Source.Contains("/"))
                    {
                        var l = Source.Split('/');
                        _poicat = HelperX.IsGerman ? l[1] : l[0];
                    }
                    else
                    {
                        _poicat = Source;
                    }
                }
                return _poicat;
            }
        }

        private string _poicat;

        [Ignore]
        public string LinksXml { get; set; }

        [Ignore]
        public byte[] Sketch { get; set; }

        public Waypoint ToWp
        {
            get
            {
                // Builds a plain Waypoint carrying Id, IdCat, the derived Name, Info, a cloned
                // coordinate, Flags, Source and the style fields. OriginalId and TileKey have no
                // counterpart and are left behind.
                var wp =  new Waypoint() { Id = Id, IdCat = IdCat, Name = Name, Info = Info, Coordinate = Coordinate.Clone(), Flags = Flags, Source = Source };
                // copy style from poi
                StyleExtensions.CopyStyleToStyle(this, wp);
                return wp;
            }
        }

        /// <summary>
        /// This hides Waypoint.Clone rather than overriding it. Called through a PoiMark reference,
        /// it returns a shallow copy that keeps Id and IdCat. A call through IMark or Waypoint
        /// reaches the base version, which zeroes both. The copy is still a PoiMark despite the
        /// cast.
        /// </summary>
        public IMark Clone
        {
            get
            {
                return MemberwiseClone() as Waypoint;
            }
        }
    }


    /// <summary>
    /// Row type of the Waypoint table and base of PoiMark. Only the Id, Name, Info, Visible,
    /// Selected and Coordinate setters raise PropertyChanged. The first five raise it only when the
    /// value actually changes, Coordinate on every non-null assignment, and all other properties
    /// change silently.
    /// </summary>
    public class Waypoint : IMark, IMarkPoint, IMarkStyle, System.ComponentModel.INotifyPropertyChanged
    {

        #region SQL
        /// <summary>
        /// Column list for selects; Deleted, Layer and Depth are not in it.
        /// </summary>
        public static string SqlSelectAll
        {
            get
            {
                return
                    "Id,IdCat,Lat,Lon,Alt,Datetime,Speed,Course,Flags,TotalMeters,TotalSeconds,Info,LinksXml,Name,Color1,Color2,Size1,Size2,Symbol,Flagstyle,Visible,Source,Rating,Modified,Created,Sketch,MarkStyleExXml";
            }
        }

        public static string SqlInsertInto
        {
            get
            {
                // Id is left out so SQLite's autoincrement assigns it, and Deleted, Layer and
                // Depth are not written either. It has 26 columns against 26 placeholders, matched
                // in order by SqlInsertIntoArgs.
                return
                    "INSERT INTO Waypoint (IdCat,Lat,Lon,Alt,Datetime,Speed,Course,Flags,TotalMeters,TotalSeconds,Info,LinksXml,Name,Color1,Color2,Size1,Size2,Symbol,Flagstyle,Visible,Source,Rating,Modified,Created,Sketch,MarkStyleExXml) VALUES (?,?,?,?,?, ?,?,?,?,?, ?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            }
        }

        /// <summary>
        /// Must mirror the column order of SqlInsertInto, one value per placeholder.
        /// </summary>
        public object[] SqlInsertIntoArgs
        {
            get
            {
                return
                    new object[] { IdCat, Lat, Lon, Alt, Datetime, Speed, Course, Flags, TotalMeters, TotalSeconds, Info, LinksXml, Name, Color1, Color2, Size1, Size2, Symbol, Flagstyle, Visible, Source, Rating, Modified, Created, Sketch, MarkStyleExXml };
            }
        }
        #endregion

        #region Mark Style

        public int Color1 { get; set; }

        public int Color2 { get; set; }

        public int Size1 { get; set; }

        public int Size2 { get; set; }

        private string _sym;
        public string Symbol
        {
            get
            {
                return _sym;
            }
            set
            {
                _sym = value;
            }
        }
        public int Flagstyle { get; set; }

        private MarkStyleEx _markstyleex;

        /// <summary>
        /// Each read hands the stored XML and the cached object by reference to
        /// DbHelper.GetFromDbXml. MarkStyleExXml is rewritten only by the setter, so edits to the
        /// returned object reach the stored column only once the object is assigned back. The
        /// property is hidden from JSON, and the XML string is serialized instead.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public MarkStyleEx MarkStyleEx
        {
            get
            {
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set
            {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }

        public string MarkStyleExXml
        {
            get;
            set;
        }

        #endregion

        #region DBColumns

        private int _id;
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

        private string _name;
        /// <summary>
        /// Virtual so that PoiMark can replace it with a name derived from Info.
        /// </summary>
        [Indexed]
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        private string _info;
        public virtual string Info
        {
            get { return _info; }
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }

        private bool _visible;
        [Indexed]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        private bool _selected;
        /// <summary>
        /// Selection state only, kept out of the table by [Ignore].
        /// </summary>
        [Ignore]
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }
        }
        [Ignore]
        public string Summary { get; set; }

        /// <summary>
        /// Read by IsSharedLocation, which requires it to be non-empty, and split at '/' by
        /// PoiMark.PoiCategory.
        /// </summary>
        public string Source { get; set; }


        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        public DateTime Modified { get; set; }

        public DateTime Created { get; set; }

        [Ignore]
        [JsonIgnore]
        public Links Links
        {
            // Each read parses LinksXml afresh through Links.Create, so changes to the returned
            // object persist only when it is assigned back, which stores its ToXml text. Assigning
            // null clears LinksXml.
            get
            {
                return Links.Create(LinksXml);
            }
            set
            {
                LinksXml = value?.ToXml();
            }
        }

        public string LinksXml
        {
            get;
            set;
        }
        #endregion

        #region more

        [Ignore]
        public DateTime DatetimeLocal
        {
            get
            {
                // DateTime.ToLocalTime treats an Unspecified kind as UTC and leaves a Local value
                // unchanged.
                return Datetime.ToLocalTime();
            }
        }
                 /// <summary>
                 /// Gis Clone Method 
                 /// Used for Waypoint and PoiMark
                 /// </summary>
        [Ignore]
        [JsonIgnore]
        public IMark Clone
        {
            get
            {
                // Shallow copy: Sketch, Tag, the cached style object, the extra coordinate values
                // and the PropertyChanged subscribers are shared with the original. Zeroing Id and
                // IdCat detaches the copy from its row and category. Because the handlers are
                // shared, setting Id raises PropertyChanged to the original's subscribers, with
                // the copy as sender, unless Id was already 0.
                var wp = (IMark)MemberwiseClone();
                wp.Id = 0;
                wp.IdCat = 0;
                return wp;
            }
        }

        public PoiMark ToPoiMark
        {
            get
            {
                // Keeps Id and IdCat, unlike ToPois. Name passes through the PoiMark setter, so a
                // name containing "name" is parsed as labelled text. OriginalId and TileKey stay
                // null.
                var poi = new PoiMark() { Id = Id, IdCat = IdCat, Name = Name, Info = Info, Coordinate = Coordinate.Clone(), Flags = Flags, Source = Source };
                StyleExtensions.CopyStyleToStyle(this, poi);
                return poi;
            }
        }

        #endregion

        #region Duplication with Track

        /// <summary>
        /// Pos and IdParent are not stored for waypoints; [Ignore] keeps them out of the table.
        /// </summary>
        [Ignore]
        public int Pos { get; set; }

        [Ignore]
        public int IdParent { get; set; }

        private double _lat;
        public double Lat
        {
            get
            {
                return _lat;
            }
            set
            {
                _lat = value;
            }
        }

        private double _lon;
        public double Lon
        {
            get
            {
                return _lon;
            }
            set
            {
                _lon = value;
            }
        }

        private double _Alt;
        public double Alt
        {
            get
            {
                return _Alt;
            }
            set
            {
                _Alt = value;
            }
        }

        public double Depth { get; set; }

        public double Course { get; set; }

        public double Speed { get; set; }

        private DateTime _datetime;
        public DateTime Datetime
        {
            get
            {
                return _datetime;
            }
            set
            {
                _datetime = value;
            }
        }

        public double TotalMeters { get; set; }

        public double TotalSeconds { get; set; }

        /// <summary>
        /// Holds the coordinate's extra values between a set and a later get. It has no column, so
        /// it does not survive a reload from the database.
        /// </summary>
        private Coordinate.MoreValues _more;
        [Ignore]
        public Coordinate Coordinate
        {
            get
            {
                // Builds a new Coordinate on each read, with 0 for the seventh and eighth
                // arguments. Changing the returned object does not change the waypoint until it is
                // assigned back.
                return new Coordinate(Lat, Lon, Alt, Course, Speed, Datetime, 0, 0, Depth)
                {
                    More = _more
                };
            }
            set
            {
                // A null assignment is ignored and keeps the previous position.
                if (value == null)
                    return;

                Lat = value.Latitude;
                Lon = value.Longitude;
                Alt = value.Altitude;
                Speed = value.Speed;
                Course = value.Course;
                Datetime = value.Datetime;
                Depth = value.Depth;
                _more = value.More;
                // Only this one notification is raised; the Lat, Lon and other position setters
                // raise none.
                NotifyPropertyChanged("Coordinate");
            }
        }

        [Ignore]
        public object Tag { get; set; } //für runtime spezifische dinge

        [Ignore]
        public bool MobSaveAutoIncrement { get; set; }


        public byte[] Sketch { get; set; }

        #endregion


        public bool IsSharedLocation
        {
            get
            {
                // Needs both the SharedLocation bit in Flags and a non-empty Source; either one
                // alone gives false.
                return HelperX.IsFlagSet(this.Flags, (int)EnumsConsts.eFlags.SharedLocation) && !string.IsNullOrEmpty(Source);
            }
        }
        public string SharedStatus
        {
            get
            {
                if (!IsSharedLocation)
                    return null;

                // Lines in order: the localized last-position text with local time and age, the
                // sender's Info, a blank line, the coordinate formatted for sending, a blank line,
                // then Source.
                return $"{string.Format(Localization.AppResources.TextLastPosition, DatetimeLocal, Geo.Units.ToStringAge(Datetime))}\n" +
                $"Message from sender: {Info}\n" +
                $"\n" +
                $"{Geo.Units.ToStringCoordinateForSend(Coordinate)}\n" +
                $"\n" +
                $"{Source}";
            }
        }

        [JsonIgnore]
        public RouteWaypoint ToRwp
        {
            get
            {
                // Carries name, info, coordinate, flags and style, but no Id, IdCat or Source.
                var wp = new RouteWaypoint() { Name = Name, Info = Info, Coordinate = Coordinate.Clone(), Flags = Flags, };
                // copy waypoint stylet o waypoint
                StyleExtensions.CopyStyleToStyle(this, wp);
                return wp;
            }
        }

        public Photo ToPhoto
        {
            get
            {
                // Copies Source but, unlike the other conversions, no style fields.
                return new Photo() { Name = Name, Info = Info, Coordinate = Coordinate.Clone(), Flags = Flags, Source = Source };
            }
        }

        [JsonIgnore]
        public PoiMark ToPois
        {
            get
            {
                // Unlike ToPoiMark, this leaves Id, IdCat and Source at their defaults.
                var p = new PoiMark() { Name = Name, Info = Info, Coordinate = Coordinate.Clone(), Flags = Flags };
                StyleExtensions.CopyStyleToStyle(this, p);
                return p;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private, so PoiMark cannot raise notifications from its own setters.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns Name as is, which can be null here; PoiMark's override falls back to "-".
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

}
