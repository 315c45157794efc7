/*
 * Represents one user-drawn map shape (polygon, polyline, placemark and other area types) as a
 * SQLite row whose geometry lives in the in-memory Segment. The geometry is persisted through the
 * Points blob. Extended style and links are stored as XML strings and rebuilt from them when read.
 * Display properties raise PropertyChanged only when their value really changes. GetStyles and
 * SingleStyle turn Color1/Size1 and Color2/Size2 into render styles, and CreatePrintPage builds a
 * closed grey rectangle polygon from a LocationArea.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using LanraVia.Db.Style;
using LanraVia.Geo;



namespace LanraVia.Db
{
    public class DrawingEntity : IMark, IMarkPoint, IMarkStyle, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached object behind MarkStyleEx; the persisted form is MarkStyleExXml, which the getter
        /// reads back into this field on every access.
        /// </summary>
        private MarkStyleEx _markstyleex;


        #region Implementation of IMarkStyle

        public int Color1 { get; set; }
        public int Color2 { get; set; }
        public int Size1 { get; set; }
        public int Size2 { get; set; }
        public string Symbol { get; set; }
        public int Flagstyle { get; set; }

        #endregion

        #region Implementation of IMarkEx

        [SQLite.Ignore]
        public MarkStyleEx MarkStyleEx
        {
            get
            {
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            // Assigning rewrites MarkStyleExXml at once, so the string column that SQLite stores
            // follows each assignment.
            set
            {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }

        public string MarkStyleExXml { get; set; }

        #endregion

        #region Implementation of IMark


        /// <summary>
        /// Autoincrement key; Clone sets it back to 0 so that inserting a copy gets a fresh key.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }

        [SQLite.Indexed]
        public int IdCat { get; set; }

        [SQLite.Indexed]
        public bool Deleted { get; set; }

        // Display
        private string _name;
        [SQLite.Indexed]
        public string Name
        {
            get => _name;
            set
            {
                // Raising the event only on a real change keeps bound views from refreshing when
                // the same value is assigned again; the other notifying setters follow the same
                // pattern.
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private string _info;
        public string Info
        {
            get => _info;
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _visible;
        [SQLite.Indexed]
        public bool Visible
        {
            get => _visible;
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _selected;
        /// <summary>
        /// Selection is UI state only and is not stored in the table.
        /// </summary>
        [SQLite.Ignore]
        public bool Selected
        {
            get => _selected;
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private string _summary;
        public string Summary
        {
            get => _summary;
            set
            {
                if (value != _summary)
                {
                    _summary = value;
                    NotifyPropertyChanged();
                }
            }
        }


        public string Source { get; set; }

        // Meta / Ext 
        public int Flags { get; set; }
        public int Rating { get; set; }

        public int Layer { get; set; }

        public DateTime Datetime { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        [SQLite.Ignore]
        public DateTime DatetimeLocal { get; }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same Segment object and keeps the
        /// same WaysId. Only Id and IdCat are cleared, which makes the copy insertable as a new row
        /// without a category.
        /// </summary>
        [SQLite.Ignore]
        public IMark Clone
        {
            get
            {
                var clone = (IMark)MemberwiseClone();
                clone.Id = 0;
                clone.IdCat = 0;
                return clone;
            }
        }

        /// <summary>
        /// Each get builds a new Links from LinksXml, so changes to a returned object are kept only
        /// when it is assigned back. Assigning null stores a null LinksXml.
        /// </summary>
        [SQLite.Ignore]
        public Links Links
        {
            get => Db.Links.Create(LinksXml);
            set => LinksXml = value?.ToXml();
        }
        public string LinksXml { get; set; }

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

        // gemittelter Wert aus den zusammengefassten Trackpoints
        public double Speed { get; set; }
        private double _totalMeters;
        public double TotalMeters
        {
            get => _totalMeters;
            set
            {
                // Changes of 0.1 or less are ignored. After 100.0, setting 100.05 keeps 100.0 and
                // raises no event, while 100.2 is stored and notified.
                if (Math.Abs(value - _totalMeters) > 0.1)
                {
                    _totalMeters = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public double TotalSeconds { get; set; }



        /// <summary>
        /// The coordinate is the first point of Segment, or null when there is no Segment or it is
        /// empty.
        /// </summary>
        [SQLite.Ignore]
        public Geo.Coordinate Coordinate
        {
            get => Segment?.FirstOrDefault()?.Coordinate;
            // Setting moves the whole shape rather than one point. With the old first point at
            // (50, 8) and a new value of (51, 8.5), a delta of (1, 0.5) is passed to Segment.Move.
            // Without a first point the value is dropped.
            set
            {
                var old = Segment?.FirstOrDefault()?.Coordinate;
                if (old == null)
                    return;

                var deltaLat = value.Latitude - old.Latitude;
                var deltaLon = value.Longitude - old.Longitude;
                Segment.Move(deltaLat, deltaLon);
            }
        }
        #endregion Implementation of IMark




        #region NotifyPropertyChanged


        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.  
        // The CallerMemberName attribute that is applied to the optional propertyName  
        // parameter causes the property name of the caller to be substituted as an argument.  
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null check skips building event args when nobody is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region Misc-Static

        /// <summary>
        /// The ring goes NW, SW, SE, NE and back to NW, giving five points, so the polygon is
        /// already closed and SegmentFullGeometrie adds nothing to it.
        /// </summary>
        public static DrawingEntity CreatePrintPage(LocationArea area, string name)
        {
            DrawingEntity e = new DrawingEntity();
            e.Name = name;
            e.EntityType = DrawingEntityType.Polygon;
            e.Segment = new Segment(new[] { area.Northwest, area.Southwest, area.Southeast, area.Northeast, area.Northwest });
            e.Color1 = HelperX.Rgb2Color(90, 90, 90);
            e.Size1 = 40;
            return e;
        }
        #endregion



        #region MiscExt

        /// <summary>
        /// Each new instance draws its own random id at construction; a Clone copies it instead of
        /// drawing a new one.
        /// </summary>
        private long _waysId = DbExtensions.NewRandomID;
        public long WaysId => _waysId;
        

        public DrawingEntity()
        {
        }

        /// <summary>
        /// Geometry travels to and from the database as a blob. A null blob leaves the current
        /// Segment unchanged, and a missing Segment reads back as null.
        /// </summary>
        public byte[] Points
        {
            get => Segment?.ToBlob();
            set
            {
                if (value != null)
                    Segment = new Segment(value);
            }
        }


        public DrawingEntityType EntityType { get; set; }

        /// <summary>
        /// For Polygon, this appends the first point to the stored Segment itself whenever the ring
        /// is open, so Points and later calls also see the closed ring. Polyline, and every type
        /// the switch does not list, returns Segment unchanged.
        /// </summary>
        public Segment SegmentFullGeometrie()
        {
            // A null Segment also returns here, as it is.
            if (Segment == null || Segment.Count < 2)
                return Segment;

            switch (EntityType)
            {
                case DrawingEntityType.Polygon:
                    var s = Segment;
                    if (!s.First().Coordinate.Equals(s.Last().Coordinate)) // für KML Polygon müssen Anfangs- und Endpunkt gleich sein
                        s.Add(s.First());
                    return s;
                case DrawingEntityType.Polyline:
                    return Segment;
            }
            return Segment; // Placemark
        }
        
        /// <summary>
        /// Not a column itself; Points is the persisted form.
        /// </summary>
        [SQLite.Ignore]
        public Geo.Segment Segment { get; set; }
                
        /// <summary>
        /// The single style never carries style flags, unlike the style1 that GetStyles builds.
        /// </summary>
        [SQLite.Ignore]
        public Cyterix.SingleStyle SingleStyle => new Cyterix.SingleStyle { Color = Color1, Size = Size1.StyleSizeToLinePixel(), Flagstyle = (int)EnumsConsts.eFlagsStyle.None };

        private bool IsAreaType => EntityType == DrawingEntityType.Polygon || EntityType == DrawingEntityType.Rectangle || EntityType == DrawingEntityType.Circle || EntityType == DrawingEntityType.Ellipse || EntityType == DrawingEntityType.Corridor;
        public void GetStyles(out Cyterix.SingleStyle style1, out Cyterix.SingleStyle style2)
        {
            // For area types the primary style gets UseBitmapColors, HideName and PlainPoints (1 |
            // 2 | 8 = 11); other types get 0.
            style1 = new Cyterix.SingleStyle { Color = Color1, Size = Size1.StyleSizeToLinePixel(), Flagstyle = IsAreaType ? (int)EnumsConsts.eFlagsStyle.UseBitmapColors | (int)EnumsConsts.eFlagsStyle.HideName | (int)EnumsConsts.eFlagsStyle.PlainPoints : 0 };

            // A second style exists only when Color2 is non-zero, so a polygon with Color2 = 0
            // yields style2 = null.
            if (Color2 != 0)
                style2 = new Cyterix.SingleStyle { Color = Color2, Size = Size2.StyleSizeToLinePixel(), Flagstyle = IsAreaType ? (int)EnumsConsts.eFlagsStyle.UseBitmapColors : 0 };
            else
                style2 = null;
        }

        #endregion
    }
}
