/*
 * Stores one photo as a database row and presents it as a map mark through the IMark interfaces.
 * Location, style, geocoding and file fields map to columns, while properties marked [Ignore]
 * exist only in memory. Extended style and photo data are kept as XML strings. They are exposed
 * through typed properties that read into private cache fields and reserialize on assignment.
 * Name, Info and Coordinate raise PropertyChanged for bound views.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using SQLite;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class Photo : IMark, IMarkPoint, IMarkStyle, INotifyPropertyChanged
    {
        /// <summary>
        /// Every {0} is the same placeholder, so formatting this with one search text gives a
        /// substring match against all listed columns, each wrapped in % wildcards.
        /// </summary>
        public static string SqlExtraSearch {
            get {
                return "Continent LIKE '%{0}%' OR CountryCode LIKE '%{0}%' OR Country LIKE '%{0}%' OR City LIKE '%{0}%' OR Tags LIKE '%{0}%' OR Exif LIKE '%{0}%' OR Drive LIKE '%{0}%' OR Path LIKE '%{0}%' OR Filename LIKE '%{0}%' ";
            }
        }
        public static string SqlSelectAll
        {
            // [Ignore] properties such as Selected, Summary or Coordinate are absent from this
            // list, so a newly added stored property must also be added here for queries that
            // select through it.
            get { return "Id,IdCat,Lat,Lon,Alt,Datetime,Flags,Info,LinksXml,Name,Color1,Color2,Size1,Size2,Symbol,Flagstyle,Visible,Rating,Modified,Created,Continent,CountryCode,Country,City,Drive,Path,Filename,SizeBytes,Thumb512,Thumb128,Thumb32,Exif,Tags,Deleted,Layer,MarkStyleExXml,PhotoDataExXml"; }
        }

        public int Color1 { get; set; }
        public int Color2 { get; set; }
        public int Size1 { get; set; }
        public int Size2 { get; set; }
        public string Symbol { get; set; }
        public int Flagstyle { get; set; }
        [Ignore]
        public MarkStyleEx MarkStyleEx {
            get {
                // GetFromDbXml takes the cache field by ref and fills it from MarkStyleExXml. The
                // column changes only when an object is assigned through the setter, which
                // serializes it.
                DbHelper.GetFromDbXml<MarkStyleEx>(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }
        public string MarkStyleExXml { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }
        [Indexed]
        public bool Deleted { get; set; }
        [Indexed]
        public virtual string Name {
            get {
                return _name;
            }
            set {
                // Assigning an equal string raises no event, so bindings refresh only on a real
                // change.
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public virtual string Info
        {
            get
            {
                return _info;
            }
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }
        [Indexed]
        public bool Visible { get; set; }
        /// <summary>
        /// Volatile, i.e. for GUI only.
        /// </summary>
        [Ignore]
        public bool Selected { get; set; }
        [Ignore]
        public string Summary { get; set; }
        [Ignore]
        public string Source { get; set; }
        public int Flags { get; set; }
        public int Rating { get; set; }
        public int Layer { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public Links Links { get { return Links.Create(LinksXml); } set { LinksXml = value?.ToXml(); } }
        public string LinksXml { get; set; }

        [Ignore]
        public DateTime DatetimeLocal => Datetime.ToLocalTime();


        [Ignore, Newtonsoft.Json.JsonIgnore]
        public IMark Clone {
            get {
                // MemberwiseClone is a shallow copy, so thumbnail arrays, cached extension objects
                // and PropertyChanged subscribers are shared with the original. Id and IdCat are
                // reset to 0, leaving the copy with no database id and no category.
                var r = (IMark)this.MemberwiseClone();
                r.Id = 0;
                r.IdCat = 0;
                return r;
            }
        }

        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }
        public DateTime Datetime { get; set; }
        [Ignore]
        public int Pos { get; set; }
        [Ignore]
        public int IdParent { get; set; }
        [Ignore]
        public double Depth { get; set; }
        [Ignore]
        public double Course { get; set; }
        [Ignore]
        public double Speed { get; set; }
        [Ignore]
        public double TotalMeters { get; set; }
        [Ignore]
        public double TotalSeconds { get; set; }

        /// <summary>
        /// The getter builds a new Coordinate on each read. The setter ignores null and raises only
        /// the Coordinate notification, not one for Lat, Lon or Alt.
        /// </summary>
        [Ignore]
        public LanraVia.Geo.Coordinate Coordinate { get { return new Coordinate(Lat, Lon, Alt); } set { if (value == null) return; Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; NotifyPropertyChanged(nameof(Coordinate)); } }


        // Geocoding data
        [Indexed]
        public string Continent { get; set; }
        [Indexed]
        public string CountryCode { get; set; }
        [Indexed]
        public string Country { get; set; }
        [Indexed]
        public string City { get; set; }

        // File
        [Indexed]
        public string Drive { get; set; }
        [Indexed]
        public string Path { get; set; }
        [Indexed]
        public string Filename { get; set; }
        [Ignore]
        public object DeviceSource { get; set; }

        [Ignore]
        public string PathFile { get { return System.IO.Path.Combine(Path, Filename); } set { Path = System.IO.Path.GetDirectoryName(value); Filename = System.IO.Path.GetFileName(value); } }

        public long SizeBytes { get; set; }
        public byte[] Thumb512 { get; set; }
        public byte[] Thumb128 { get; set; }
        public byte[] Thumb32 { get; set; }

        // Tags
        public string Exif { get; set; }
        public string Tags { get; set; }

        /// <summary>
        /// Additional properties, stored as XML in PhotoDataExXml
        /// </summary>
        [Ignore]
        public PhotoDataExType PhotoDataEx { get { DbHelper.GetFromDbXml(PhotoDataExXml, ref _photodataex); return _photodataex; } set { _photodataex = value; PhotoDataExXml = DbHelper.WriteToDbXml(_photodataex); } }
        /// <summary>
        /// XML representation of PhotoDataEx
        /// </summary>
        public string PhotoDataExXml { get; set; }

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// These are cache fields behind Name, Info and the two XML-backed properties. As private
        /// fields they are not table columns.
        /// </summary>
        MarkStyleEx _markstyleex;
        string _name, _info;
        PhotoDataExType _photodataex;
    }

    public class PhotoDataExType
    {
        /// <summary>
        /// Rotation is persisted only inside PhotoDataExXml, not as a column of its own.
        /// </summary>
        public double Rotation { get; set; }
    }
}
