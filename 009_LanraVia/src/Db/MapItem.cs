/*
 * Describes one map or overlay layer as a SQLite row. Its kind is derived from Url and Flags, and
 * the eFlagsMap bits in Flags also choose between server, cache or both for tiles. Calibration and
 * vector settings are stored as XML strings and parsed lazily on first read, then cached in
 * fields. The module id is stored encrypted with a key hashed from Url's file name. Static SQL
 * strings with SqlInsertArgs write rows into existing databases that have a LastUsed column.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using LanraVia.Crypt.Blowfish;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Cyterix;

namespace LanraVia.Db
{
    /// <summary>
    /// Only Name, Info, Visible and Selected raise PropertyChanged; Flags, Layer and all other
    /// properties change silently.
    /// </summary>
    public class MapItem : IMark, INotifyPropertyChanged
    {
        #region Implementation of IMark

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

        /// <summary>
        /// Summary is not persisted, unlike Info.
        /// </summary>
        [SQLite.Ignore]
        public string Summary { get; set; }
        public string Source { get; set; }

        // Meta / Ext 
        public int Flags { get; set; }
        public int Rating { get; set; }

        private int _layer;
        /// <summary>
        /// A plain field with no change notification.
        /// </summary>
        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public DateTime Datetime { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        [SQLite.Ignore]
        public DateTime DatetimeLocal { get; }

        [SQLite.Ignore]
        public IMark Clone
        {
            // The shallow copy shares the cached calibration and settings objects and the
            // PropertyChanged subscribers. Resetting Id and IdCat lets it be inserted as a new,
            // uncategorised row.
            get
            {
                var clone = (IMark)MemberwiseClone();
                clone.Id = 0;
                clone.IdCat = 0;
                return clone;
            }
        }

        [SQLite.Ignore]
        public Links Links
        {
            // Rebuilt from LinksXml on each get, so edits to the returned object are kept only
            // when it is assigned back.
            get => Db.Links.Create(LinksXml);
            set => LinksXml = value?.ToXml();
        }
        public string LinksXml { get; set; }


        #endregion


        #region Flags

        [SQLite.Ignore]
        public bool Crypted_1
        {
            get => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.Crypted_1);
            // Flags is copied to a local because a property cannot be passed by ref. Only the
            // Crypted_1 bit is changed and the other bits are written back as they were.
            set
            {
                var tmpFlags = Flags;
                HelperX.FlagSet(ref tmpFlags, (int)EnumsConsts.eFlagsMap.Crypted_1, value);
                Flags = tmpFlags;
            }
        }

        [SQLite.Ignore]
        public bool NeedOnlineActivation
        {
            get => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.NeedOnlineActivation);
            set
            {
                var tmpFlags = Flags;
                HelperX.FlagSet(ref tmpFlags, (int)EnumsConsts.eFlagsMap.NeedOnlineActivation, value);
                Flags = tmpFlags;
            }
        }

        public byte[] ModuleId { get; set; }

        /// <summary>
        /// Decrypts ModuleId with the key derived from Url. A result shaped like 01-ABC-DEFG-0 is
        /// shortened to characters 4–5 plus 7–10, giving BCDEFG; any other result is returned as
        /// decrypted.
        /// </summary>
        public string GetModuleId()
        {
            string s = BlowfishECB.DecryptQuickToString(ModuleIdPassword, ModuleId);
            if (s.Like("01-???-????-0"))
            {
                var p2 = s.Substring(2 + 2, 2);
                var p3 = s.Substring(2 + 2 + 3, 4);
                s = p2 + p3;
            }
            return s;
        }

        public void SetModuleId(string moduleid_uncrypted)
        {
            // An empty id clears both the stored blob and NeedOnlineActivation, which leaves the
            // map with no activation requirement.
            if (string.IsNullOrEmpty(moduleid_uncrypted))
            {
                NeedOnlineActivation = false;
                ModuleId = null;
                return;
            }

            // Url must already be set, because the key is hashed from its file name; changing Url
            // afterwards changes the key that GetModuleId uses.
            ModuleId = BlowfishECB.EncryptQuick(ModuleIdPassword, moduleid_uncrypted);

            NeedOnlineActivation = true;
        }

        /// <summary>
        /// The file name is lowercased before hashing, so only letter case may differ. An empty Url
        /// gives an empty key.
        /// </summary>
        [SQLite.Ignore]
        private string ModuleIdPassword => string.IsNullOrEmpty(Url) ? string.Empty : HelperX.GetHash8(Path.GetFileName(Url).ToLower()); // Blowfish-Key. Wenn der Name nicht genau so auf dem Gerät ist, so MUSS die ModuleID falsch sein!!

        #endregion


        /// <summary>
        /// Only offline maps get a suffix on their tile cache name; online maps use the name as it
        /// is.
        /// </summary>
        public string CacheFileVersionSuffix => IsOfflineMap ? "_v4" : ""; // suffix for accessing the local tilescache

        /// <summary>
        /// The defaults span the whole world, but IsGlobal needs all four bounds to be 0, so a new
        /// item is not treated as global and Area returns these bounds as stored.
        /// </summary>
        public double AreaNorth { get; set; } = 90;
        public double AreaSouth { get; set; } = -90;
        public double AreaWest { get; set; } = -180;
        public double AreaEast { get; set; } = 180;

        public static MapItem NewMapNotCalibrated(string path)
        {
            // Url is set before Calibration = null, so the Calibration setter's refresh sees that
            // Url. A local file path ends up with a fresh CalibrationInfo serialised into
            // CalibrationInfoXml, while online or layer URLs get the "don't need" calibration
            // instead.
            return new MapItem
                   {
                       Url = path,
                       Calibration = null,
                       Name = Path.GetFileNameWithoutExtension(path)
                   };
        }

        /// <summary>
        ///  quellenoffene original map content
        ///  oder für Online-Tiles und OSM/Mapsforge-Zoomlevels
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Code- oder Produktkey oder Key = Value,... (Für OSM Overpass ist Params die Overpass URL eine Overpass QL Statements)
        /// </summary>
        public string Params { get; set; }

        // Map Zooming
        public int MinZoomLevel { get; set; }
        /// <summary>
        /// Upper zoom limit defaults to 32 and the lower limit to 0.
        /// </summary>
        public int MaxZoomLevel { get; set; } = 32;
        public int Scale { get; set; }

        // deprecated via CalibrationInfoXml
        public LocationArea Area(double expand_percent = 0d)
        {
            // An uncalibrated map with known pixel size gets an area in pixel units: north =
            // PixelHeight, west = 0, south = 0, east = PixelWidth. Reading Calibration here may
            // build it lazily.
            if (!Calibration.IsCalibrated && Calibration.PixelHeight > 0 && Calibration.PixelWidth > 0)
                return new LocationArea(Calibration.PixelHeight, 0, 0, Calibration.PixelWidth);

            // Global maps return bounds just inside ±90/±180 and ignore expand_percent.
            if (IsGlobal)
                return new LocationArea(89.9999, -179.9999, -89.9999, 179.9999);

            // The padding is a percentage of each span, added on both sides. With North 50, South
            // 40, West 10, East 20 and 10 percent, both pads are 1, giving north 51, west 9, south
            // 39, east 21.
            var percen_x = (AreaNorth - AreaSouth) * expand_percent / 100;
            var percen_y = (AreaEast - AreaWest) * expand_percent / 100;

            return new LocationArea(AreaNorth + percen_x, AreaWest - percen_y, AreaSouth - percen_x, AreaEast + percen_y);
        }

        /// <summary>
        /// Copies the four bounds as given; setting all of them to 0 makes IsGlobal true.
        /// </summary>
        public void SetArea(LocationArea area)
        {
            AreaNorth = area.North;
            AreaSouth = area.South;
            AreaWest = area.West;
            AreaEast = area.East;
        }

        
        public bool IsDem => Url.MatchContent(Subtype.Dem);
        public bool IsOnlinePoiLayer => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.OnlinePois); // OSM, GC, ..
        public bool IsOfflinePoiLayer => Url.MatchContent(Subtype.Poi);
        public bool IsPoiLayer => IsOfflinePoiLayer || IsOnlinePoiLayer;

        public bool IsVectormap => Url.MatchContent(Subtype.Vectormap);

        public bool IsUrlFolder => Flags.IsFlagSet((int) EnumsConsts.eFlagsMap.UrlIsFolder); // used with online layers
        public bool IsCyterix => Url.EndsWithCaseInvariant(".cyterix"); // offline vector map
        public bool IsQmz => Url.EndsWithCaseInvariant(".qmz"); // verschluesselte Vektorkarte

        public bool IsMapsforgeMap => Url.EndsWithCaseInvariant(".map");
        public bool IsMapsforgePoi => Url.EndsWithCaseInvariant(".poi");


        public bool IsZennetia => Url.EndsWithCaseInvariant(".qgbfs"); // zennetia url und kalibrierung


        /// <summary>
        /// Decrypts ModuleId on each access to compare it with a fixed id.
        /// </summary>
        public bool IsBradevio => GetModuleId() == "V13003"; // bradevio v13003 vektormap

        public bool IsMicrosoft => Source?.StartsWith("microsoftmap_style_") == true;

        /// <summary>
        /// Global is signalled by all four bounds being exactly 0, not by the world-wide defaults.
        /// </summary>
        public bool IsGlobal => AreaNorth == 0 && AreaEast == 0 && AreaSouth == 0 && AreaWest == 0;

        /// <summary>
        /// Any non-empty Url that does not start with http counts as offline.
        /// </summary>
        public bool IsOfflineMap => !IsOnlineMap && !string.IsNullOrEmpty(Url); // allows no-url maps (like mapnik0 or osmpoi0) but no offline vectormaps
        /// <summary>
        /// Internal is int.MinValue, the sign bit, so this tests that bit of Flags.
        /// </summary>
        public bool IsInternalMap => Flags.IsFlagSet((int) EnumsConsts.InternalLayer.Internal); // no cachekey, eg Offline-Overlays
        /// <summary>
        /// The lowercased prefix check also accepts https and any casing of http.
        /// </summary>
        public bool IsOnlineMap => Url != null && Url.ToLower().StartsWith("http"); // or not implemented online maps

        /// <summary>
        /// Netzwerk verfügbar ? Dürte gecached werden ?
        /// <para/>
        /// Flags sind exclusiv (nur eins davon wird übernommen)
        /// </summary>

        public bool UseServerAuto => IsOnlineMap && Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh); // Navcor/Opensea, download everyday
        /// <summary>
        /// The server is used unless MapDontUseServer is set, so this is true by default for
        /// offline maps as well.
        /// </summary>
        public bool UseServer => Flags.IsFlagNotSet((int)EnumsConsts.eFlagsMap.MapDontUseServer); // local cache only, do not use server, do not show hint offline error (only local availible) 
        /// <summary>
        /// Caching is on when CacheRasterTiles is set, or for an online map that has neither
        /// MapDontUseCache nor MapNeedsRegularyRefresh. An offline map without CacheRasterTiles
        /// therefore has UseCache false.
        /// </summary>
        public bool UseCache => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.CacheRasterTiles)  // always-local-cache (no network nessesary) for a explicite reason, allowed to override the auto-mode
                               // auto-mode or "use cache for terraserver etc"
                               || (IsOnlineMap && Flags.IsFlagNotSet((int)EnumsConsts.eFlagsMap.MapDontUseCache) && Flags.IsFlagNotSet((int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh));

        /// <summary>
        /// volle calſchlüssel * cachekey
        /// </summary>
        [SQLite.Ignore]
        public string Cachefile { get; set; }

        [SQLite.Ignore]
        public string ImageExt { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Marks offline maps whose extension is in the fixed list, or a gmap projection with no
        /// Url, as unusable. Online maps are never marked.
        /// </summary>
        public bool Qv7CantUse
        {
            get
            {
                if (IsOnlineMap)
                    return false;
                // Reads the _cali field, not Calibration, so it expects _cali to be assigned
                // already, as it is when the Calibration getter calls it.
                if (_cali.Qv7ProjMode == "gmap" && string.IsNullOrEmpty(Url))
                    return true;
                var ext = Url.Extension();
                if (ext == ".qv5db" || ext == ".sid" || ext == ".tdb" ||
                    ext == ".img" || ext == ".pny" || ext == ".mph" ||
                    ext == ".bsb" || ext == ".kap")
                    return true;

                return false;
            }
        }


        public string CalibrationInfoXml { get; set; }

        #region Deprecated
        private CalibrationInfo _cali = null;
        [SQLite.Ignore]
        public CalibrationInfo Calibration
        {
            get
            {
                // Built once and then cached. Stored XML wins; without XML, online, vector, DEM,
                // POI and folder layers get a calibration that is not needed. Anything else, or
                // XML that fails to parse, gets an empty CalibrationInfo.
                if (_cali == null)
                {
                    if (!string.IsNullOrEmpty(CalibrationInfoXml))
                        _cali = HelperX.DeserialiseXmlString<CalibrationInfo>(CalibrationInfoXml, out _);
                    else
                    if (IsOnlineMap || IsVectormap || IsDem || IsPoiLayer || IsUrlFolder)
                        _cali = CalibrationInfo.CreateDontNeedThis();
                    // Only a calibration that came from XML or from the "don't need" factory is
                    // checked with Qv7CantUse and replaced by the useless one when the map cannot
                    // be used.
                    if (_cali == null)
                        _cali = new CalibrationInfo();
                    else if (Qv7CantUse)
                        _cali = CalibrationInfo.CreateUseless();
                }
                return _cali;
            }
            set
            {
                // The XML is refreshed right after the field, so the stored column matches the new
                // object.
                _cali = value;
                RefrehCaliXml();
            }
        }

        public void RefrehCaliXml()
        {
            // Serialises through the getter. After Calibration = null, the getter rebuilds from
            // the old CalibrationInfoXml, so assigning null reloads the stored calibration instead
            // of erasing it.
            CalibrationInfoXml = HelperX.SerialiseXmlString(Calibration, out _);
        }

        #endregion

        public string SettingsXml { get; set; }

        private VecmapSettings _vecmapsettings;

        /// <summary>
        /// e.g. needed on ios for draw the user defined layer infos gui stuff
        /// </summary>
        [SQLite.Ignore]
        public VecmapSettings Vecmapsettings
        {
            get
            {
                // Parsed from SettingsXml once and cached. Missing or unparsable XML yields
                // default settings, so the getter never returns null.
                if (_vecmapsettings != null)
                    return _vecmapsettings;

                if (!string.IsNullOrEmpty(SettingsXml))
                    _vecmapsettings = HelperX.DeserialiseXmlString<VecmapSettings>(SettingsXml, out _);
                if (_vecmapsettings == null)
                    _vecmapsettings = new VecmapSettings();
                return _vecmapsettings;
            }
            set
            {
                _vecmapsettings = value;
                SettingsXml = HelperX.SerialiseXmlString(value, out _);

                // A .qmz map without the Crypted_1 flag has its Params cleared whenever settings
                // are assigned.
                if (IsQmz && !Crypted_1)
                    Params = string.Empty; // keine Parametr zulässig
            }
        }

        /// <summary>
        /// Converts transparency to opacity: 0 gives 255, 0.25 gives 191 after truncation, and 1
        /// gives 0.
        /// </summary>
        [SQLite.Ignore]
        public byte OverlayAlpha => (byte)((1f - Vecmapsettings.AreaTransparency) * 255f);

        /// <summary>
        /// Simpler Wrapper for Android UI representation
        /// <para />
        /// Flags are exclusive
        /// </summary>

        [SQLite.Ignore]
        public int CacheModeOptionPicker
        {
            get
            {
                // The checks run in order, so a map that needs regular refresh reports 1 before
                // the server and cache checks are made. 0 means neither server nor cache.
                if (UseServerAuto)
                    return 1;
                if (UseServer && !UseCache)
                    return 2; // network=1, cache=0
                if (UseServer && UseCache)
                    return 3;
                if (!UseServer && UseCache)
                    return 4;

                return 0;
            }
            set
            {
                // All three mode flags are cleared before at most one is set. Option 3 and unknown
                // values leave all three clear, and CacheRasterTiles is not touched. The getter
                // may then report a different option: option 3 on an offline map has UseCache
                // false and reads back as 2.
                var tmpFlags = Flags;
                HelperX.FlagClear(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh);
                HelperX.FlagClear(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapDontUseCache);
                HelperX.FlagClear(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapDontUseServer);

                if (value == 1)
                    HelperX.FlagSet(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh);
                else if (value == 2)
                    HelperX.FlagSet(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapDontUseCache);
                else if (value == 3)
                { }
                else if (value == 4)
                    HelperX.FlagSet(ref tmpFlags, (int)EnumsConsts.eFlagsMap.MapDontUseServer);

                Flags = tmpFlags;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.  
        // The CallerMemberName attribute that is applied to the optional propertyName  
        // parameter causes the property name of the caller to be substituted as an argument.  
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Null-conditional invoke skips the call when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region Zugriff auf bstehenden Datenbanken: Create-SQL-Insert-String der Tabelle

        /// <summary>
        /// Zugriff auf bestehende Datenbanken
        /// </summary>
        public static string SqlCreateTableCmd => _sqlCreateTable;

        /// <summary>
        /// Zugriff auf bestehende Datenbanken
        /// </summary>
        public static string SqlInsertCmd => _sqlInsert;

        /// <summary>
        /// Zugriff auf bestehende Datenbanken
        /// </summary>
        public object[] SqlInsertArgs => new object[] 
        { 
        IdCat , 
        Name  , 
        Info  , 
        Visible , 
        Source  , 
        Flags   , 
        Rating  , 
        Layer  , 
        Datetime , 
        Modified , 
        Url       , 
        Params    , 
        SettingsXml , 
        CalibrationInfoXml , 
        MinZoomLevel , 
        MaxZoomLevel , 
        AreaNorth    , 
        AreaSouth    , 
        AreaWest     , 
        AreaEast     , 
        ModuleId     
        };
        /// <summary>
        /// The 21 placeholders line up with SqlInsertArgs in order, and Modified is written into
        /// the LastUsed column. Id is left out so the table assigns it; {0} is the slot for the
        /// table name.
        /// </summary>
        private static string _sqlInsert = "INSERT INTO {0} (IdCat, Name, Info, Visible, Source, Flags, Rating, Layer, Datetime, LastUsed, Url, Params, SettingsXml, CalibrationInfoXml, MinZoomLevel, MaxZoomLevel, AreaNorth, AreaSouth, AreaWest, AreaEast, ModuleId) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

        /// <summary>
        /// The column layout matches the insert statement, with the Id autoincrement key and
        /// ModuleId as a blob.
        /// </summary>
        private static string _sqlCreateTable = "CREATE TABLE {0}  (Id           integer PRIMARY KEY AUTOINCREMENT NOT NULL , " +
                                                "IdCat        integer , " +
                                                "Name         varchar , " +
                                                "Info         string , " +
                                                "Visible      bool , " +
                                                "Source       varchar , " +
                                                "Flags        integer , " +
                                                "Rating       integer , " +
                                                "Layer        integer , " +
                                                "Datetime     datetime , " +
                                                "LastUsed     datetime , " +
                                                "Url          varchar , " +
                                                "Params       varchar , " +
                                                "SettingsXml  varchar , " +
                                                "CalibrationInfoXml  varchar , " +
                                                "MinZoomLevel integer , " +
                                                "MaxZoomLevel integer , " +
                                                "AreaNorth    float , " +
                                                "AreaSouth    float , " +
                                                "AreaWest     float , " +
                                                "AreaEast     float , " +
                                                "ModuleId     blob )";
        #endregion
    }
}
