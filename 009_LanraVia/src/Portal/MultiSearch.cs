/*
 * Collects search jobs against local databases, vector map files and online geocoding or
 * point-of-interest services, then runs them in order and merges their hits into one
 * SearchResults. The Add methods build SearchJob objects and append them to a shared job list, and
 * they also keep the last center and radius they were given. AsyncSearchAllJobs walks that list
 * and sends each job to AsyncSearchJob, which uses CreateServer to pick a portal from the job's
 * SearchWhere and calls its Search. Between jobs it reports progress, lets the callback cancel the
 * run, joins the results and points each hit's vector start at the stored center. A second class
 * queries an online tour service by bounding box, parses its XML into route marks, and later
 * completes a route from downloaded GPX data in FullDataDownloaded.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// Ability to search at same time in many sources.
    /// Offline maps, offline database, online databases.
    /// All features can be added to the search jobs-list.
    /// Then all will be searched one after another.
    /// When finished all jobs results will be united
    /// as one single result.
    /// </summary>
    public class MultiSearch
    {
        /// <summary>
        /// The data source may be left null unless AddVectormapSearch is called with a null map,
        /// because that path enumerates its databases and opens map files through it.
        /// </summary>
        public MultiSearch(LanraVia.Db.IAllDatatabases allmydata = null)
        {
            _jobs = new List<SearchJob>();
            _center = null;
            _allMyData = allmydata;
        }

        public int CountJobs => _jobs.Count;

        /// <summary>
        /// Radius jobs set no MaxResults and leave _radiusMeter unchanged. For GeoNamesOrg the
        /// radius is multiplied by ten, so 500 m becomes 5000.
        /// </summary>
        public void AddRadiusSearch(eSearchWhere where, string query, Coordinate center, int radius_meter, string categorie = null, string userid = null)
        {
            if (where == eSearchWhere.GeoNamesOrg)
                radius_meter *= 10;

            _center = center;
            SearchJob query_single = new SearchJob(where) { Key = categorie, Phrase = query, Center = _center, Radius_meter = radius_meter, UserId = userid };
            _jobs.Add(query_single);
        }

        /// <summary>
        /// With a null map, every database that has maps is scanned for map URLs ending in
        /// .cyterix. Each file is opened on a new SQLite connection, opened for reading, and passed
        /// back into this method, so one job is added per file. The method never awaits, so the job
        /// list is already filled when the call returns.
        /// </summary>
        public async void AddVectormapSearch(VectorMap vecmap, string query, Coordinate center, int radius_meter, string where, eSearchDbFieldsFlags flags)
        {
            if(vecmap == null) // search in all vectormaps
            {
                foreach (ViewModel viewmodel in _allMyData.AllDBs)
                {
                    if (viewmodel.HasMaps)
                    {
                        foreach (MapItem map in viewmodel.GetMaps(0, null, " url LIKE \"%.cyterix\"").ToList())
                        {
                            string mapfilename = _allMyData.FilenameInData(map.Url);
                            SQLite.SQLiteConnectionEx conn = _allMyData.OpenNewSqliteDb(mapfilename);
                            vecmap = new VectorMap(conn);
                            vecmap.OpenForRead();
                            AddVectormapSearch(vecmap, query, center, radius_meter, where, flags);
                        }
                    }
                }
                return;
            }
            // Each flag adds one column name, and the names are joined with commas into the job
            // Key. For example, Name plus Ways gives "pois_name,ways". With none of these flags
            // set, the Key stays "ways".
            string columns = "ways";
            List<string> strings = new List<string>();
            if (flags.HasFlag(eSearchDbFieldsFlags.Name))
                strings.Add("pois_name");
            if (flags.HasFlag(eSearchDbFieldsFlags.Info))
                strings.Add("pois_info");
            if (flags.HasFlag(eSearchDbFieldsFlags.Style))
                strings.Add("key_value");
            if(flags.HasFlag(eSearchDbFieldsFlags.Ways))
                strings.Add("ways");
            if (strings.Count > 0)
                columns = string.Join(",", strings);
            // Kept for PrepareStatus at the end of AsyncSearchAllJobs.
            _radiusMeter = radius_meter;
            _center = center;
            // The where text goes into the job's Where, apart from the phrase. Offline jobs take
            // _maxHitsOffline, which in practice means no cap.
            SearchJob sinlgequery = new SearchJob(eSearchWhere.Cyterix) { Key = columns, Phrase = query, Where = where, Center = _center, MaxResults = _maxHitsOffline, Radius_meter = radius_meter, Vectormap = vecmap };
            _jobs.Add(sinlgequery);
        }
        /// <summary>
        /// Cyterix jobs need a vector map and None names no source, so both are ignored here
        /// without adding a job. Online jobs are capped at _maxHitsOnline hits.
        /// </summary>
        public void AddPortalSearch(eSearchWhere where, string query, LanraVia.Geo.Coordinate center, int radius_meter, string categorie = null, string userid = null)
        {
            if (where == eSearchWhere.Cyterix || where == eSearchWhere.None)
                return;
            _radiusMeter = radius_meter;
            _center = center;
            SearchJob query_single = new SearchJob(where) { Key = categorie, Phrase = query, Center = _center, MaxResults = _maxHitsOnline, Radius_meter = radius_meter, UserId = userid };
            _jobs.Add(query_single);
        }
        /// <summary>
        /// Builds a phrase-only job with no center, radius or key, and leaves _center and
        /// _radiusMeter untouched.
        /// </summary>
        public void AddPortalSearch(eSearchWhere where, string query)
        {
            SearchJob query_single = new SearchJob(where) { Phrase = query, MaxResults = _maxHitsOnline };
            _jobs.Add(query_single);
        }

        /// <summary>
        /// Builds one SQL condition string from the search text, filters and area. It then adds one
        /// Database job per view model for each data type selected in whichdbs.
        /// </summary>
        public void AddDatabaseSearch
            (List<ViewModel> dbs
            , string find 
            , string andfilter
            , Coordinate center
            , eSearchInWhichDbs whichdbs
            , eSearchDbFieldsFlags flags
            , LocationArea area = null
            , int radius_meter = 0)
        {
            // A null list adds no job and leaves _center unchanged. An empty list still sets
            // _center but adds no job.
            if (dbs == null)
                return;

            _center = center;
            string phrase = "";
            List<string> whereconds = new List<string>();

            if (!string.IsNullOrWhiteSpace(find))
            {
                // Single quotes are doubled so the text fits inside a quoted SQL literal, e.g.
                // O'Neil becomes O''Neil.
                string findsql = find.Replace("'", "''");
                // With no flags at all, the name column is still searched, so None acts as a name
                // search.
                if (flags.HasFlag(eSearchDbFieldsFlags.Name) || flags == eSearchDbFieldsFlags.None)
                    whereconds.Add($" [name] LIKE '%{findsql}%' ");
                if (flags.HasFlag(eSearchDbFieldsFlags.Info))
                    whereconds.Add($" [info] LIKE '%{findsql}%' ");
                // This condition uses the find text as given, not the quote-doubled copy.
                if (flags.HasFlag(eSearchDbFieldsFlags.SqlWhere))
                    whereconds.Add(find);

                // Photo searches get one more condition, made by putting the escaped text into
                // Photo.SqlExtraSearch.
                if (whichdbs == eSearchInWhichDbs.Photos)
                    whereconds.Add(string.Format(Photo.SqlExtraSearch, findsql));

                // If search text is given but no flag selects a field (for example Style alone),
                // no job is added. Otherwise the conditions are ORed in brackets, e.g. "( [name]
                // LIKE '%x%' OR [info] LIKE '%x%' ) ".
                if (whereconds.Count == 0) // no fields to search found!
                    return;
                else
                    phrase = "(" + string.Join(" OR ", whereconds.ToArray()) + ") ";
            }
            // Only when maps are searched, URLs starting with http are excluded, which leaves map
            // entries with other URLs.
            if ((flags.HasFlag(eSearchDbFieldsFlags.NoOnlinemaps) && whichdbs.HasFlag(eSearchInWhichDbs.Maps)))
            {
                string cond = string.Format(" [url] NOT LIKE 'http%' ");
                HelperX.AddToString(ref phrase, " AND ", cond);
            }
            // The caller's extra filter is added through HelperX.AddToString with an AND
            // separator.
            if (!string.IsNullOrWhiteSpace(andfilter))
                HelperX.AddToString(ref phrase, " AND ", andfilter);

            // An area passed in takes priority. Otherwise a valid center with a positive radius is
            // turned into a box.
            if (area == null && radius_meter > 0 && Coordinate.IsCoordinateOk(center)) // ignore lat/lon and use center+radius 
                area = new LocationArea(center, radius_meter);

            if (area != null)
            {
                // string.Format follows the current culture, so a decimal comma such as 48,1 is
                // turned into 48.1. The format text has no commas of its own, so only number
                // separators are changed. If both Wps and Maps are set, only this point condition
                // is added, and it goes into every job's phrase.
                if (whichdbs.HasFlag(eSearchInWhichDbs.Wps))
                {
                    HelperX.AddToString(ref phrase, " AND ", string.Format("[Lat] BETWEEN {0} AND {1} AND [Lon] BETWEEN {2} AND {3}", area.South, area.North, area.West, area.East).Replace(",","."));
                }
                else if (whichdbs.HasFlag(eSearchInWhichDbs.Maps))
                {
                    // Overlap test: a map matches when its south edge is below the area's north
                    // edge, its north edge is above the area's south edge, and likewise for west
                    // and east. Values are written with five decimals in US format.
                    string cond = string.Format(" AreaSouth < {0} AND  AreaNorth > {1} AND  AreaWest  < {2} AND  AreaEast  > {3} ", Units.FormatDouble5US(area.North), Units.FormatDouble5US(area.South), Units.FormatDouble5US(area.East), Units.FormatDouble5US(area.West));
                    HelperX.AddToString(ref phrase, " AND ", cond);
                }
            }
            // The collation is appended once at the very end of the whole phrase whenever LIKE
            // appears anywhere in it, in any letter case.
            if (phrase.ContainsCaseInvariant("LIKE"))
                phrase += " COLLATE NOCASE";
            foreach (var viewmodel in dbs)
            {
                // Wps, Favourites and Destinations all lead to one Waypoint job per database, even
                // when several of them are set.
                if (whichdbs.HasFlag(eSearchInWhichDbs.Wps) || whichdbs.HasFlag(eSearchInWhichDbs.Favourites) || whichdbs.HasFlag(eSearchInWhichDbs.Destinations))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Waypoint , MaxResults = _maxHitsOffline, Radius_meter = radius_meter, Phrase = phrase};
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Photos))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Photo , MaxResults = _maxHitsOffline, Radius_meter = radius_meter, Phrase = phrase};
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Routes))
                {
                    // Routes, tracks, drawings and projects also carry the area as PointsInArea.
                    // The waypoint, photo and map jobs do not.
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Route , MaxResults = _maxHitsOffline, Radius_meter = radius_meter, PointsInArea=area, Phrase = phrase};
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Tracks))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Track, MaxResults = _maxHitsOffline, Radius_meter = radius_meter, PointsInArea=area, Phrase = phrase };
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Drawings))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Drawing, MaxResults = _maxHitsOffline, Radius_meter = radius_meter, PointsInArea=area, Phrase = phrase };
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Projects))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Project, MaxResults = _maxHitsOffline, Radius_meter = radius_meter, PointsInArea=area, Phrase = phrase };
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Maps))
                {
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Map, MaxResults = _maxHitsOffline, Radius_meter = radius_meter, Phrase = phrase };
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Categories))
                {
                    // Category jobs get no radius.
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Categorie, MaxResults = _maxHitsOffline, Phrase = phrase };
                    _jobs.Add(query_localdb);
                }
                if (whichdbs.HasFlag(eSearchInWhichDbs.Dbs))
                {
                    // Database jobs search with the raw find text rather than the built phrase.
                    SearchJob query_localdb = new SearchJob(eSearchWhere.Database) { Viewmodel = viewmodel, Datatype = EnumsConsts.eDatatypes.Database, MaxResults = _maxHitsOffline, Phrase = find };
                    _jobs.Add(query_localdb);
                }
            }
        }

        /// <summary>
        /// Search all jobs one after another.
        /// This might take a while.
        /// </summary>
        public async Task<SearchResults> AsyncSearchAllJobs(ReportProgressDelegate reportprogress = null)
        {
            SearchResults results = null;
            // The busy text shows the jobs not yet finished, counted before the counter rises.
            // With 5 jobs it reads 5, 4, 3, 2, 1.
            int allqueries = _jobs.Count;
            int querycounter = 0;
            // Holds the running hit count from earlier jobs, shown after the remaining count.
            string addon = "";

            foreach (SearchJob job in _jobs)
            {
                 var thisresult = await AsyncSearchJob(job, reportprogress);
                 // A false return from the callback ends the loop before the current job's result
                 // is joined, so that result is dropped.
                 if (reportprogress != null)
                        if (!reportprogress(AppResources.FindBusy + " " + (allqueries - querycounter) + addon, eReportStatus.Busy, 0))
                        break; // break/cancel button

                querycounter++;
                if (thisresult == null)
                    continue;
                // A job that returned as many hits as its cap, e.g. 20 of 20 online, may have more
                // that were not fetched.
                thisresult.MaybeMoreHits = thisresult.Marks != null && thisresult.Marks.Count >= job.MaxResults;

                // The first non-null result becomes the collector, and later ones are joined into
                // it.
                if (results == null)
                    results = thisresult;
                else
                    results.Join(thisresult);

                if (thisresult.HasResult)
                {
                    // Uses the center from the last Add call that set one, for every job.
                    if (_center != null)
                    {
                        foreach (var mark in thisresult.Marks)
                        {
                            mark.SetVectorStart(_center);
                        }
                    }
                    addon = $" - {results.Marks.Count} hit(s)";
                }
            }
            // When there are no jobs, or every job gave null, an empty result is returned instead
            // of null.
            if (results == null)
                results = new SearchResults();

            results.Done = true;
            // The radius is the last one stored by AddVectormapSearch or the full AddPortalSearch,
            // or 0 if neither was called.
            results.PrepareStatus(_radiusMeter);
            return results;
        }

        /// <summary>
        /// Reverse lookup of an address at a coordinate. An invalid coordinate returns null before
        /// any progress report. Otherwise Done is reported after the search, whatever its outcome.
        /// </summary>
        public static async Task<Address> SearchAddress(Coordinate coordinate, int zoomlevel, ReportProgressDelegate progress = null)
        {
            if (!Coordinate.IsCoordinateOk(coordinate))
                return null;
            progress?.Invoke(AppResources.TextAddress, eReportStatus.Busy, 0);

            var query = new SearchJob(eSearchWhere.NominatimReverse)
            {
                Center = coordinate,
                Phrase = null,
                ZoomLevel = zoomlevel
            };
            var result = await AsyncSearchJob(query);
            progress?.Invoke("", eReportStatus.Done, 0);
            if (result.HasResult)
            {
                return result.Address;
            }
            return null;
        }

        /// <summary>
        /// Asks the Overpass portal for the way within 150 m of the point, using the key
        /// "wayatpoiont" as given. The first hit's mark is returned.
        /// </summary>
        public static async Task<IMark> SearchHighway(Coordinate coordinate, int zoomlevel)
        {
            if (!Coordinate.IsCoordinateOk(coordinate))
                return null;

            var query = new SearchJob(eSearchWhere.OsmOverpass)
            {
                Center = coordinate,
                Radius_meter = 150,
                Key = "wayatpoiont",
                ZoomLevel = zoomlevel
            };

            var result = await AsyncSearchJob(query);
            if (result.HasResult)
            {
                return result.Marks.First().Mark;
            }
            return null;
        }

        /// <summary>
        /// Maps the job's SearchWhere to a portal instance. For Cyterix the job's own vector map
        /// acts as the portal, and HERE comes from a platform factory. Any value without a branch,
        /// such as None, gives null.
        /// </summary>
        public static IOnlinePortal CreateServer(SearchJob job)
        {
            IOnlinePortal server = null;
            if (job.SearchWhere == eSearchWhere.Nominatim)
                server = new Nominatim();
            else if (job.SearchWhere == eSearchWhere.NominatimReverse)
                server = new Nominatim(true);
            else if (job.SearchWhere == eSearchWhere.Database)
                server = new LocalDatabaseSearch();
            else if (job.SearchWhere == eSearchWhere.OsmOverpass)
                server = new OsmPoisOverpass();
            else if (job.SearchWhere == eSearchWhere.GPSies)
                server = new GPSies();
            else if (job.SearchWhere == eSearchWhere.easyROUTES)
                server = new EasyRoutes();
            else if (job.SearchWhere == eSearchWhere.TourenfahrerDB)
                server = new TourenfahrerDatabase();
            else if (job.SearchWhere == eSearchWhere.Wikidata)
                server = new Wikidata();
            else if (job.SearchWhere == eSearchWhere.GeoNamesOrg)
                server = new GeoNamesOrg();
            else if (job.SearchWhere == eSearchWhere.GoogleGeocode)
                server = new GoogleGeocode();
            else if (job.SearchWhere == eSearchWhere.GooglePlaces)
                server = new GooglePlaces();
            else if (job.SearchWhere == eSearchWhere.HERE)
                server = PlatformDependant.CreateHereGeocoder();
            else if (job.SearchWhere == eSearchWhere.Cyterix)
                server = job.Vectormap;
            else if (job.SearchWhere == eSearchWhere.What3WordsForward)
                server = new What3Words(false);
            else if (job.SearchWhere == eSearchWhere.What3WordsReverse)
                server = new What3Words(true);
            return server;
        }

        /// <summary>
        /// A job with no matching portal yields null, which AsyncSearchAllJobs skips.
        /// </summary>
        public static async Task<SearchResults> AsyncSearchJob(SearchJob job, ReportProgressDelegate reportprogress = null)
        {
            IOnlinePortal server = CreateServer(job);
            if (server != null)
            {
                return await server.Search(job);
            }
            return null;
        }

        /// <summary>
        /// Needed only when AddVectormapSearch must scan all databases for map files.
        /// </summary>
        IAllDatatabases _allMyData;
        List<SearchJob> _jobs;
        /// <summary>
        /// Last center given to an Add method; shared by all jobs when setting vector starts.
        /// </summary>
        Coordinate _center;
        int _radiusMeter;
        /// <summary>
        /// Online jobs return at most 20 hits, while int.MaxValue leaves offline jobs uncapped.
        /// </summary>
        int _maxHitsOnline = 20;
        int _maxHitsOffline = int.MaxValue;
    }

    /// <summary>
    /// Online tour portal: builds a bounding-box query URL from the job, downloads the reply as
    /// text and turns each listed tour into a route mark.
    /// </summary>
    public class EasyRoutes : IOnlinePortal
    {
        static string UrlApi => AppSettings.UrlTourenfahrer + @"/motorrad-reisen/tour-datenbank/api/?key=YOUR_API_KEY&action=header";

        public string Description => "Online den easyROUTES-Server nach Touren durchsuchen";

        /// <summary>
        /// A Key is sent as the job's category filter. A null Key sends no filter, and "2" is sent
        /// as an own-tours switch instead of a category. A new list is built on each access.
        /// </summary>
        public List<Category> Categories => new List<Category>
        {
            new Category() { Key = null,   Label = "Alle Touren" },
            new Category() { Key = "2",    Label = "Meine Touren" },
            new Category() { Key = "6",    Label = "Insidertouren" },
            new Category() { Key = "62",   Label = "Traumstraßen - Deutschland Nord" },
            new Category() { Key = "63",   Label = "             - Deutschland Süd" },
            new Category() { Key = "80",   Label = "TF-Spezial - Frankreich" },
            new Category() { Key = "81",   Label = "           - Italien" },
            new Category() { Key = "82",   Label = "           - Österreich" },
            new Category() { Key = "83",   Label = "           - Schweiz" },
            new Category() { Key = "84",   Label = "           - Skandinavien" },
            new Category() { Key = "85",   Label = "           - Frühlingstouren Deutschland" },
            new Category() { Key = "86",   Label = "           - Frühlingstouren Europa" },
            new Category() { Key = "87",   Label = "           - Küstenstraßen Europa" },
            new Category() { Key = "123",  Label = "TF-Reisereportagen" },
            new Category() { Key = "129",  Label = "Museumstouren" },
            new Category() { Key = "139",  Label = "easyROUTES - Franken" },
            new Category() { Key = "140",  Label = "           - Schwarzwald" },
            new Category() { Key = "141",  Label = "           - Odenwald" },
            new Category() { Key = "142",  Label = "           - Allgäu/Oberbayern/Tirol" },
            new Category() { Key = "143",  Label = "           - Eifel/Ardennen" },
            new Category() { Key = "144",  Label = "           - Vogesen/Elsass" },
            new Category() { Key = "145",  Label = "           - Pfälzer Wald / Saarland" },
            new Category() { Key = "146",  Label = "           - Westalpen" },
            new Category() { Key = "150",  Label = "Alpen - West" },
            new Category() { Key = "151",  Label = "      - Ost" },
            new Category() { Key = "152",  Label = "      - Mitte" },
        };

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // The box comes from the center and radius and is sent as west, south, east, north
            // with five decimals, followed by the job's MaxResults as the limit.
            LocationArea area = new LocationArea(thissearch.Center, thissearch.Radius_meter);
            string url = UrlApi + string.Format("&bbox={0},{1},{2},{3}&limit={4}", Units.FormatDouble5US(area.West), Units.FormatDouble5US(area.South), Units.FormatDouble5US(area.East), Units.FormatDouble5US(area.North), thissearch.MaxResults);
            if (!string.IsNullOrEmpty(thissearch.Phrase))
                url += "&searchText=" + System.Uri.EscapeDataString(thissearch.Phrase);
            if (!string.IsNullOrEmpty(thissearch.Key))
            {
                if (thissearch.Key == "2")
                    url += "&mytours=true";
                else
                    url += "&cat=" + thissearch.Key;
            }
            if (!string.IsNullOrEmpty(thissearch.UserId))
            { 
                // UserId must hold a name and password separated by one tab. Any other number of
                // parts sends no credentials.
                string[] aa = thissearch.UserId.Split('\t');
                if (aa.Length == 2)
                    url += "&username=" + System.Uri.EscapeDataString(aa[0]) + "&password=" + System.Uri.EscapeDataString(aa[1]);
            }
            // The final URL is kept on the job before downloading.
            thissearch.Url = url;
            var response = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);

            SearchResults resultnew;
            if (response.IsOk)
            {
                resultnew = ParseResult(response.ResultAsString, thissearch);
            }
            else
            {
                resultnew = new SearchResults() { ErrorMessage = response.ErrorMessage };
            }
            // The job's Tag is copied so callers can match the result to its job, on both success
            // and failure.
            resultnew.Tag = thissearch.Tag;
            return resultnew;
        }

        SearchResults ParseResult(string xml, SearchJob thissearch)
        {
            SearchResults result = new SearchResults();
            result.Marks = new List<IMarkEx>();
            try
            {
                // Every empty element gets the text 0, e.g. an empty duration becomes
                // "<duration>0</duration>", so numeric fields can parse it.
                xml = xml.Replace("></", ">0</");
                xml = xml.Replace("h1&gt", "h2&gt");
                // A deserialisation error is rethrown into the catch below, so it becomes the
                // ErrorMessage and no marks are added.
                var easy = HelperX.DeserialiseXmlString<Xml.easyroutes>(xml, out System.Exception error);
                if (error != null)
                    throw error;

                foreach (Xml.track tr in easy.tracks)
                {
                    Route route = new Route();
                    route.Name = tr.title;
                    string descr = "";
                    // The length text is used only when longer than two characters, so a "0" from
                    // the empty-element fix is left out.
                    HelperX.AddToString(ref descr, "<br>\n", !string.IsNullOrEmpty(tr.approxLength) && tr.approxLength.Length > 2 ? tr.approxLength : "");
                    HelperX.AddToString(ref descr, "<br>\n", tr.tourMessage);
                    HelperX.AddToString(ref descr, "<br>\n", tr.description);
                    string xx = @"<img src=""https://www.tourenfahrer.de/fileadmin/_templates/site/img/TF-Logo.svg"" width=100px />";

                    // The altitude block is left out when the difference is 0, and the duration
                    // block when it is empty.
                    string html = xx + "<br>\n" + descr + "<br>\n" +
                                (tr.altitudeDifferenceM == 0 ? "" : ("<b>Höhe min/max/diff:</b><br>" + tr.altitudeMinHeightM.ToString() + "m / " + tr.altitudeMaxHeightM.ToString() + "m / " + tr.altitudeDifferenceM.ToString() + "m<br>\n")) +
                                (string.IsNullOrEmpty(tr.duration) ? "" : ("<b>Dauer:</b><br>" + tr.duration + "<br>\n")) +
                                HelperX.HtmlLink(tr.fileId, "<br>Mehr Online-Infos zu dieser Tour");
                    // Free tours, and premium tours whose download link differs from fileId, get
                    // that link as Source and are flagged as GPX files. Package tours only get a
                    // link added to the HTML.
                    if (tr.tourStatus == "free")
                    {
                        route.Source = tr.downloadLink;
                        route.Flags = (int)EnumsConsts.eRouteFlags.IsGpxFile;
                    }
                    else if (tr.tourStatus == "premium" && tr.downloadLink != tr.fileId)
                    {
                        route.Source = tr.downloadLink;
                        route.Flags = (int)EnumsConsts.eRouteFlags.IsGpxFile;
                    }
                    else if (tr.tourStatus == "package")
                    {
                        html += "<br><br>" + HelperX.HtmlLink(tr.downloadLink, "Online-Infos zum Touren-Paket");
                    }
                    if (!string.IsNullOrEmpty(tr.image))
                    {
                        html += @"<br><br><img src=""" + tr.image + @""" width=100% /><br><br><br><br><br><br><br><br>";
                    }
                    route.Info = html.ToHtml();
                    RouteEx rwps = new RouteEx(route);
                    // Tours without a Source become plain routes with a single start waypoint at
                    // the tour's start coordinates. Tours with a Source get their points later
                    // through FullDataDownloaded.
                    if (route.Source == null) // if separately downloded, no start point!
                    {
                        route.Flags = (int)EnumsConsts.eRouteFlags.IsRoute;
                        RouteWaypoint rwp = new RouteWaypoint() { Lat = tr.startPointLat, Lon = tr.startPointLon, };
                        SetStartPoint(rwp);
                        rwps.RWPs.Add(rwp);
                    }
                    LanraVia.Db.Style.DefaultStyles.ApplyDefaultStyle(LanraVia.Db.Style.DefaultStyles.StyleTypes.ER_Route, route);
                    result.Marks.Add(rwps);
                }
            }catch(System.Exception ex)
            {
                // An exception ends the loop; routes already added stay in the result next to the
                // message.
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }
        /// <summary>
        /// Names the waypoint Start and applies the start-point default style.
        /// </summary>
        private static void SetStartPoint(RouteWaypoint rwp)
        {
            rwp.Name = "Start";
            LanraVia.Db.Style.DefaultStyles.ApplyDefaultStyle(LanraVia.Db.Style.DefaultStyles.StyleTypes.ER_RouteStartpoint, rwp);
        }
        /// <summary>
        /// Fills a listed route from downloaded GPX text. It returns null on success, or when the
        /// data is empty, and an error message otherwise. The GPX must give exactly two marks: the
        /// route's points replace the route's waypoints, and the first track becomes the Navitrack
        /// blob.
        /// </summary>
        internal static string FullDataDownloaded(RouteEx markex, string data)
        {
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    var gpxmanager = new LanraVia.Xml.GpxManager(data);
                    if(gpxmanager.Marks.Count != 2)
                        throw new System.Exception("Error reading gpx");

                    foreach (var mark in gpxmanager.Marks)
                    {
                        if (mark.Datatype == EnumsConsts.eDatatypes.Route)
                        {
                            markex.RWPs = (mark as RouteEx).RWPs;
                        }
                        else if (mark.Datatype == EnumsConsts.eDatatypes.Track)
                        {
                            (markex.Mark as Route).Navitrack = (mark as TrackEx).Track[0].ToBlob();
                        }
                    }
                    // The download hint is removed from summary and info, Source is cleared, and
                    // the route is marked for a full save and a recalculation with a fixed car
                    // profile.
                    markex.Mark.Summary = markex.Mark.Summary?.Replace(", Download möglich", "");
                    markex.Mark.Info = markex.Mark.Info?.Replace(", Download möglich", "");
                    markex.Mark.Source = null;
                    markex.NeedFullsave = true;
                    markex.Profile = new LanraVia.Navi.Profiles.Profile(LanraVia.Navi.Profiles.OptionFlags.EngineOnroadBing | LanraVia.Navi.Profiles.OptionFlags.VehicleCar | LanraVia.Navi.Profiles.OptionFlags.VehicleShortest);
                    markex.NeedRecalc = true;
                    // The first point becomes Start and the last becomes the destination. Among
                    // intermediate points every tenth is named by its index and the others are set
                    // as intermediate points, e.g. indexes 1–9 intermediate, 10 named "010", 11–19
                    // intermediate, 20 named "020". With one point only Start is set.
                    int max = markex.PointsCount - 1;
                    int counter = 0;
                    for (int ival = 0; ival <= max; ival++)
                    { 
                        if (ival == 0)
                        {
                            SetStartPoint(markex.RWPs[ival]);
                            markex.RWPs[ival].Name = "Start";
                            markex.RWPs[ival].Symbol = "images/ermicon64";
                        }
                        else if (ival == max)
                        {
                            markex.RWPs[ival].Name = LanraVia.Localization.AppResources.NaviTextDest;
                            markex.RWPs[ival].Symbol = "navisym/fahne_ziel";
                        }
                        else
                        {
                            counter++;
                            if (counter < 10)
                                DbHelper.SetIntermediatePoint(markex.RWPs[ival]);
                            else
                            {
                                markex.RWPs[ival].Name = ival.ToString("000");
                                counter = 0;
                            }
                            // Every intermediate point, named or not, gets flag value 2.
                            markex.RWPs[ival].Flags = 2;
                        }
                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                return HelperX.CreateExeptionMessage(ex, false);
            }
        }
    }

}
