/*
 * Describes one search request: data kinds as eWhat flags, sources as eWhere flags, eFilter flags,
 * text, radius and a centre held in Lat/Lon. Json.NET writes only the members without JsonIgnore,
 * so picker lists, visibility, hints and SecondTry are not saved. The static presets set the
 * private UI members through object initializers, and SecondTry chains a wider fallback request.
 * Static helpers map a single eWhat to allowed sources and filters, a datatype to an eWhat, and a
 * source to a portal object or to eSearchWhere values. IsLocalMarks is true once any local data
 * bit is set, so PlacesSmart counts through its Wps bit.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Portal;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Search
{
    /// <summary>
    /// Parameters for search mask
    /// PlacesSmart: If the search string is a valid coordinate, you get the exact location.
    /// If not, enter an address or name of a place of interest and up to 50 maps (max 4 per DB) are listed sorted by distance.        /// </summary>
    public class SearchParameter
    {
        public enum eSearchResult
        {
            Ok, NoResults, InsufficentParameter
        }

        /// <summary>
        /// Each member is a single bit so they can be combined, for example Name | Info = 3072; no
        /// member is zero.
        /// </summary>
        [System.Flags]
        public enum eFilter
        {
            MapDetail = 2,                  //.. search only topo- and tourmaps if searched in what?.maps
            MyLocation = 4,                 // depends on searching within or outside MapSet
            Cursor = 8,                     //. around center of window
            Name = 1024,                    //. search string refers to name/cachecode
            Info = 2048,                    //. search string refers to the info field
            DeletedObjects = 4096,          //. who deleted an object (trashbin not jet implemented)
            MultiAddressCommaSep = 8192,    //. limited search of multiple geocoordinates (csv)
            NoOnlineMaps = 16384
        }

        [System.Flags]
        public enum eWhat
        {
            Dbs = 8,                        //. sqlite files
            Tables = 16,
            Maps = 32,
            Wps = 64,
            Tracks = 128,
            Routes = 256,
            Projects = 512,
            Pois = 1024,                    //. discrete points of interests
            PlaceOrAddress = 2048,          //. named place
            Drawings = 4096,                //. polygons, lines and points
            Photos = 8192,
            Coordinates = 32768,            //. geocoordinates entered, synonym of latlon
            Tours = 1048576,                //  return portaldatalist
            Packages = 1048576 * 32,        //. of connected web services

            /// <summary>
            /// Sums to 64 + 1024 + 2048 + 32768 = 35904.
            /// </summary>
            PlacesSmart = Wps | Pois | PlaceOrAddress | Coordinates,

            MyDataSmart = Dbs | Tables | Maps | Wps | Tracks | Routes,

            /// <summary>
            /// Sums to 13296 and leaves out Dbs, Pois, PlaceOrAddress, Coordinates, Tours and
            /// Packages.
            /// </summary>
            All = Tables | Maps | Wps | Tracks | Routes | Projects | Drawings | Photos,
        }

        [System.Flags]
        public enum eWhere
        {
            None = 0,
            DbCurrent = 2,
            DbsCurrentConnection = 4,
            DbsAllConnections = 8,
            TableCurrent = 16,
            CurrentFolder = 32,

            CyterixCurrent = 1024,
            CyterixAll = 2048,

            QvDownloadPortal = 1048576 * 8,

            OsmNominatim = 1048576,
            easyROUTES = 1048576 * 4,
            OsmOverpass = 1048576 * 2,
            GPSies = 1048576 * 16,
            GeoNamesOrg = 1048576 * 32,
            GoogleGeocoding = 1048576 * 64,
            MicrosoftMaps = 1048576 * 128,
            GooglePlaces = 1048576 * 256,
            Wikidata = 1048576 * 512
        }

        public enum eResultColumns
        {
            IconName = 0,
            IconNameStatus,
            MapScale,
            DbSource,
            Location,
            Distance,
            DateDeleted
        }

        #region lanravia.core
        /// <summary>
        /// Where has no initializer, so a new instance starts at eWhere.None (0).
        /// </summary>
        public eWhat What { get; set; } = eWhat.PlacesSmart;
        public eWhere Where { get; set; }
        public eFilter Filter { get; set; } = eFilter.Name | eFilter.Info;

        public string TextToSearch { get; set; } = "";
        public int RadiusMeter { get; set; } = 1000;

        /// <summary>
        /// Default column order for results; presets replace the whole list rather than editing it.
        /// </summary>
        [JsonIgnore]
        public List<eResultColumns> ResultColumns { get; private set; } = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.Distance, eResultColumns.Location, eResultColumns.DbSource };

        [JsonIgnore]
        public int FillColumn { get; private set; } = -1;

        /// <summary>
        /// Default What choices: twelve entries, without All, Tours, Packages, Projects or
        /// Drawings.
        /// </summary>
        [JsonIgnore]
        public List<eWhat> WhatPickerOptions { get; private set; } = new List<eWhat> { eWhat.PlacesSmart, eWhat.MyDataSmart, eWhat.PlaceOrAddress, eWhat.Pois, eWhat.Coordinates, eWhat.Maps, eWhat.Wps, eWhat.Photos, eWhat.Routes, eWhat.Tracks, eWhat.Tables, eWhat.Dbs };

        /// <summary>
        /// Holds every eWhere value in ascending numeric order, None included.
        /// </summary>
        [JsonIgnore]
        public List<eWhere> WherePickerOptions { get; private set; } = ((eWhere[])System.Enum.GetValues(typeof(eWhere))).ToList();

        /// <summary>
        /// Holds all eFilter values in bit order, from MapDetail up to NoOnlineMaps.
        /// </summary>
        [JsonIgnore]
        public List<eFilter> FilterPickerOptions { get; private set; } = ((eFilter[])System.Enum.GetValues(typeof(eFilter))).ToList();

        [JsonIgnore]
        public bool WhatPickerOptionsVisible { get; private set; } = true;

        [JsonIgnore]
        public bool WherePickerOptionsVisible { get; private set; } = true;

        [JsonIgnore]
        public bool FilterPickerOptionsVisible { get; private set; } = true;

        [JsonIgnore]
        public bool TextToSearchVisible { get; private set; } = true;
        #endregion
        public Category Category { get; set; }

        public double Lat { get; set; }
        public double Lon { get; set; }

        #region lanravia.qvdb
        [JsonIgnore]
        public SearchParameter SecondTry { get; private set; }

        [JsonIgnore]
        public bool AutoRun { get; private set; }

        [JsonIgnore]
        public string Hint { get; private set; }
        #endregion

        #region lanravia.google
        /// <summary>
        /// Each get builds a new Coordinate from Lat/Lon, and set copies back into them. Changing
        /// the returned object does not change this request, and the centre is serialized through
        /// Lat/Lon.
        /// </summary>
        [JsonIgnore]
        public LanraVia.Geo.Coordinate Center { get { return new LanraVia.Geo.Coordinate(Lat, Lon); } set { Lat = value.Latitude; Lon = value.Longitude; } }
        #endregion
        [JsonIgnore]
        public IMarkEx SelectInResults { get; set; }

        #region lanravia.api

        /// <summary>
        /// Local mapset database, not online
        /// </summary>
        [JsonIgnore]
        public bool IsLocalMarks { get { return What.HasFlag(eWhat.Maps) || What.HasFlag(eWhat.Wps) || What.HasFlag(eWhat.Tracks) || What.HasFlag(eWhat.Routes) || What.HasFlag(eWhat.Projects) || What.HasFlag(eWhat.Tables) || What.HasFlag(eWhat.Dbs) || What.HasFlag(eWhat.Drawings) || What.HasFlag(eWhat.Photos); } }

        /// <summary>
        /// Exact equality, so Pois combined with any other bit, as in PlacesSmart, gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsCyterixPois => What == eWhat.Pois;
        #endregion

        #region lanravia.misc
        /// <summary>
        /// Pick something from all DBs
        /// </summary>
        ///
        public static SearchParameter AllOfOneDatatype => new SearchParameter
        {
            ResultColumns = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.DbSource },
            What = eWhat.All,
            Where = eWhere.DbsAllConnections
        };

        /// <summary>
        /// Restore deleted items
        /// </summary>
        ///
        public static SearchParameter DeletedItems => new SearchParameter
        {
            AutoRun = true,
            Hint = AppResources.TextTrashbin,
            ResultColumns = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.DbSource, eResultColumns.DateDeleted },
            What = eWhat.All,
            WhatPickerOptions = new List<eWhat> { eWhat.All, eWhat.Wps, eWhat.Tracks, eWhat.Routes, eWhat.Maps, eWhat.Projects, eWhat.Tables, eWhat.Drawings, eWhat.Photos },
            WhatPickerOptionsVisible = true,
            Where = eWhere.DbsAllConnections,
            WherePickerOptions = new List<eWhere> { eWhere.DbsAllConnections },
            WherePickerOptionsVisible = false,
            Filter = eFilter.DeletedObjects,
            FilterPickerOptions = new List<eFilter> { eFilter.DeletedObjects },
            FilterPickerOptionsVisible = false
        };

        /// <summary>
        /// Similar to PlacingSearch, autorun on some mapset db's
        /// </summary>
        ///
        public static SearchParameter AutoMap => new SearchParameter
        {
            AutoRun = true,
            Hint = AppResources.FindOtherMapsHint,
            ResultColumns = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.MapScale, eResultColumns.DbSource },
            What = eWhat.Maps,
            WhatPickerOptions = new List<eWhat> { eWhat.Maps },
            WhatPickerOptionsVisible = false,
            Where = eWhere.DbsCurrentConnection,
            WherePickerOptions = new List<eWhere> { eWhere.TableCurrent, eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections },
            WherePickerOptionsVisible = true,
            Filter = eFilter.MapDetail | eFilter.Name,
            FilterPickerOptions = new List<eFilter> { eFilter.MapDetail, eFilter.Name, eFilter.NoOnlineMaps },
            FilterPickerOptionsVisible = false
        };

        /// <summary>
        /// From my.route - download route packages
        /// </summary>
        ///
        public static SearchParameter Tours => new SearchParameter
        {
            AutoRun = true,
            Hint = AppResources.FindOtherMapsHint,
            ResultColumns = new List<eResultColumns> { eResultColumns.IconNameStatus },
            FillColumn = 0,
            What = eWhat.Tours,
            WhatPickerOptions = new List<eWhat> { eWhat.Tours },
            WhatPickerOptionsVisible = false,
            Where = eWhere.easyROUTES,
            WherePickerOptions = new List<eWhere> { eWhere.easyROUTES },
            WherePickerOptionsVisible = true,
            Filter = eFilter.MapDetail | eFilter.Name,
            FilterPickerOptions = new List<eFilter> { eFilter.MapDetail, eFilter.Name },
            FilterPickerOptionsVisible = true
        };

        /// <summary>
        /// Like the presets above, this one is an expression-bodied property that builds a new
        /// instance on each access, so callers can change the result freely. Its empty picker
        /// lists, together with the hidden pickers, leave the What, Where and filter choices fixed.
        /// </summary>
        public static SearchParameter FindTables => new SearchParameter
        {
            AutoRun = true,
            Hint = "Find table",
            ResultColumns = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.DbSource },
            What = eWhat.Maps,
            WhatPickerOptions = new List<eWhat> { },
            WhatPickerOptionsVisible = false,
            Where = eWhere.DbsAllConnections,
            WherePickerOptions = new List<eWhere> { },
            WherePickerOptionsVisible = false,
            Filter = eFilter.Name,
            FilterPickerOptions = new List<eFilter> { },
            FilterPickerOptionsVisible = false,
        };

        /// <summary>
        /// The first pass searches the current connection, CyterixCurrent and GoogleGeocoding by
        /// name. SecondTry widens to all connections, adds OsmNominatim and the Info filter, and
        /// drops Coordinates from What. SecondTry has no SecondTry of its own, so the chain stops
        /// there.
        /// </summary>
        public static SearchParameter PlacesSmartSearch => new SearchParameter
        {
            What = eWhat.PlacesSmart,
            Where = eWhere.DbsCurrentConnection | eWhere.CyterixCurrent | eWhere.GoogleGeocoding,
            Filter = eFilter.Name,
            SecondTry = new SearchParameter
            {
                What = eWhat.Wps | eWhat.Pois | eWhat.PlaceOrAddress,
                Where = eWhere.DbsAllConnections | eWhere.CyterixCurrent | eWhere.OsmNominatim | eWhere.GoogleGeocoding,
                Filter = eFilter.Name | eFilter.Info
            }
        };

        /// <summary>
        /// The same kinds and filters are searched twice, first on the current connection, then, as
        /// SecondTry, on all connections.
        /// </summary>
        public static SearchParameter MyDataSmartSearch => new SearchParameter
        {
            What = eWhat.MyDataSmart,
            Where = eWhere.DbsCurrentConnection,
            Filter = eFilter.Name | eFilter.Info,
            SecondTry = new SearchParameter
            {
                What = eWhat.MyDataSmart,
                Where = eWhere.DbsAllConnections,
                Filter = eFilter.Name | eFilter.Info
            }
        };
        #endregion

        public SearchParameter()
        {
        }

        #region where csv ?
        /// <summary>
        /// The switch matches exact values only. A combination such as Wps | Tracks, or All, falls
        /// to default and gets every eWhere, None included.
        /// </summary>
        public static List<eWhere> GetWhere(eWhat what)
        {
            switch (what)
            {
                case eWhat.MyDataSmart:
                // The smart modes pick their sources themselves, so no choice is offered.
                case eWhat.PlacesSmart:
                    return new List<eWhere> { };
                case eWhat.Maps:
                case eWhat.Wps:
                case eWhat.Tracks:
                case eWhat.Routes:
                case eWhat.Projects:
                case eWhat.Drawings:
                case eWhat.Photos:
                    return new List<eWhere> { eWhere.TableCurrent, eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };
                case eWhat.Pois:
                    return new List<eWhere> { eWhere.CyterixCurrent, eWhere.OsmOverpass, eWhere.GeoNamesOrg, eWhere.GooglePlaces, eWhere.Wikidata };
                case eWhat.PlaceOrAddress:
                    return new List<eWhere> { eWhere.OsmNominatim, eWhere.GoogleGeocoding };
                case eWhat.Tables:
                    return new List<eWhere> { eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };
                case eWhat.Dbs:
                    return new List<eWhere> { eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };
                case eWhat.Tours:
                    return new List<eWhere> { eWhere.easyROUTES }; // GPSies not functional qmx206
                case eWhat.Packages:
                    return new List<eWhere> { eWhere.QvDownloadPortal, eWhere.easyROUTES };
                case eWhat.Coordinates:
                    return new List<eWhere> { };
                default:
                    return ((eWhere[])System.Enum.GetValues(typeof(eWhere))).ToList();
            }
        }

        /// <summary>
        /// Like GetWhere, this matches exact values. Smart modes and Coordinates offer no filters,
        /// Maps adds NoOnlineMaps, and everything else, including combinations, gets the five
        /// common filters.
        /// </summary>
        public static List<eFilter> GetFilter(eWhat what)
        {
            switch (what)
            {
                case eWhat.MyDataSmart:
                case eWhat.Coordinates:
                case eWhat.PlacesSmart:
                    return new List<eFilter> { };
                case eWhat.PlaceOrAddress:
                    return new List<eFilter> { eFilter.MapDetail, eFilter.MultiAddressCommaSep, eFilter.Cursor, eFilter.MyLocation };
                case eWhat.Maps:
                    return new List<eFilter> { eFilter.MapDetail, eFilter.Name, eFilter.Info, eFilter.Cursor, eFilter.MyLocation, eFilter.NoOnlineMaps };
                case eWhat.Wps:
                case eWhat.Tracks:
                case eWhat.Routes:
                case eWhat.Pois:
                case eWhat.Tours:
                case eWhat.Packages:
                default:
                    return new List<eFilter> { eFilter.MapDetail, eFilter.Name, eFilter.Info, eFilter.Cursor, eFilter.MyLocation };
            }
        }

        /// <summary>
        /// Problem: what i.e. search these datatypes only aviable in ClubMarks-Database. qmd: compatible?
        /// </summary>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public static eWhat GetWhat(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Route:
                    return eWhat.Routes;
                case EnumsConsts.eDatatypes.Track:
                    return eWhat.Tracks;
                case EnumsConsts.eDatatypes.Waypoint:
                    return eWhat.Wps;
                case EnumsConsts.eDatatypes.Map:
                    return eWhat.Maps;
                // Other datatypes give 0, which matches no named eWhat and has no bits set.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns a new portal object on each call for five sources. A combined flag value or any
        /// other source gives null, so callers must check for it.
        /// </summary>
        public static IOnlinePortal GetIOnlinePortal(eWhere where)
        {
            switch (where)
            {
                case eWhere.OsmOverpass: return new OsmPoisOverpass();
                case eWhere.GPSies: return new GPSies();
                case eWhere.easyROUTES: return new EasyRoutes();
                case eWhere.GeoNamesOrg: return new GeoNamesOrg();
                case eWhere.GooglePlaces: return new GooglePlaces();
                default: return null;
            }
        }

        /// <summary>
        /// The else-if chain adds at most one entry: the first flag set, in the order written here.
        /// Where from PlacesSmartSearch yields only GoogleGeocode, and its SecondTry, which also
        /// has OsmNominatim, yields only Nominatim.
        /// </summary>
        public static List<eSearchWhere> GetSearchWhichPortal(eWhere where)
        {
            var whichPortal = new List<eSearchWhere>();

            if (where.HasFlag(eWhere.OsmNominatim))
            {
                whichPortal.Add(eSearchWhere.Nominatim);
            }
            else if (where.HasFlag(eWhere.OsmOverpass))
            {
                whichPortal.Add(eSearchWhere.OsmOverpass);
            }
            else if (where.HasFlag(eWhere.GPSies))
            {
                whichPortal.Add(eSearchWhere.GPSies);
            }
            else if (where.HasFlag(eWhere.easyROUTES))
            {
                whichPortal.Add(eSearchWhere.easyROUTES);
            }
            else if (where.HasFlag(eWhere.GeoNamesOrg))
            {
                whichPortal.Add(eSearchWhere.GeoNamesOrg);
            }
            else if (where.HasFlag(eWhere.GoogleGeocoding))
            {
                whichPortal.Add(eSearchWhere.GoogleGeocode);
            }
            else if (where.HasFlag(eWhere.Wikidata))
            {
                whichPortal.Add(eSearchWhere.Wikidata);
            }
            else if (where.HasFlag(eWhere.GooglePlaces))
            {
                whichPortal.Add(eSearchWhere.GooglePlaces);
            }
            else if (where.HasFlag(eWhere.MicrosoftMaps))
            {
                whichPortal.Add(eSearchWhere.HERE);
            }

            // Empty when no online flag is set, for example for None or only database and folder
            // sources.
            return whichPortal;
        }
        #endregion
    }
}
