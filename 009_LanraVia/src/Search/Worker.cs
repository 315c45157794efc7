/*
 * Runs one user search across several sources and reports its outcome through a progress control.
 * Worker keeps the map control, the status reporter, the database list and the current database or
 * table context given to its constructor. Run reads the What, Where and Filter flags of a
 * SearchParameter and adds jobs to one MultiSearch: local database, portal, What3Words and loaded
 * vector-map searches. A coordinate typed as plain text can end the search at once by moving the
 * map. Otherwise every job runs on a background task, the combined result goes to Results,
 * OnSearchFinished is raised and a status line and result code come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Portal;

namespace LanraVia.Search
{
    // All the server requests must be in a background task, to avoid freezing of the ui during request

    public class Worker
    {
        /// <summary>
        /// Gives the visible map area, the cursor location and the loaded maps to Run, and takes a
        /// new center and cursor when a coordinate is typed directly.
        /// </summary>
        private IMapControlQvm3 _mapControlQvm3;
        private ViewModel _currDb; // null if current internal sql-db or vectormap is the target
        private int _currCatid;  // is != 0 if current internal table is the target
        private string _currDbName;  // Name to show for user
        private string _currTableName;  // Name to show for user
        private Coordinate _myLocation;
        private IReportProgressControl _status;
        /// <summary>
        /// Handed unchanged to AddDatabaseSearch, but only when the parameter asks for local marks.
        /// </summary>
        private List<ViewModel> _searchInDbs;
        /// <summary>
        /// Gates only the portal searches; the What3Words lookup and the local and vector-map
        /// searches are still added when this is false.
        /// </summary>
        private bool _allowExtendedSearch;  // if FALSE => no internet search, only local db!

        /// <summary>
        /// The results of the search
        /// </summary>
        public SearchResults Results { get; set; }

        /// <summary>
        /// Called, if search finished
        /// </summary>
        public event SearchFinishedDelegate OnSearchFinished;

        /// <param name="currdb">Only for prefixes with postfix "Current"</param>
        /// <param name="currdbname">Only for prefixes with postfix "Current", user presentable name for database or video-map</param>
        /// <param name="currtablename">Only for prefixes with postfix "Current", user presentable name for table or qc-set in db</param>
        /// <param name="mylocation">If prefix with "MyLocation" is required, else NULL</param>
        /// <param name="allowextendedsearch">Makes only sense, if false. False if no internet search is allowed</param>
        public Worker(IMapControlQvm3 mapcontrolqvm3, IReportProgressControl status, List<ViewModel> searchindbs, ViewModel currdb, int currcatid, string currdbname, string currtablename, Coordinate mylocation, bool allowextendedsearch)
		    {
            // The constructor only stores its arguments, so null values fail later inside Run,
            // where they are caught and reported as a failed search.
            _mapControlQvm3 = mapcontrolqvm3;
			      _status = status;
            _searchInDbs = searchindbs;

            _currDb = currdb;
            _currCatid = currcatid;
            _currDbName = currdbname;
            _currTableName = currtablename;
            _myLocation = mylocation;
            _allowExtendedSearch = allowextendedsearch;
        }

        /// <summary>
        /// Start searching in background, searching is a "multi job"-operation using n search-tasks for each requested sub-database and/or server.
        /// </summary>
        public async Task<SearchParameter.eSearchResult> Run(SearchParameter parameter)
        {
            try
            {
                if (string.IsNullOrEmpty(parameter.TextToSearch))
                {
                    if (parameter.What == SearchParameter.eWhat.PlacesSmart || parameter.What == SearchParameter.eWhat.PlacesSmart) // cannot search without any text
                    {
                        _status.ReportProgress("Please enter a search text.", eReportStatus.Info, 0);
                        return SearchParameter.eSearchResult.InsufficentParameter;
                    }
                }

                MultiSearch multisearch = new MultiSearch(null);
                var category = parameter.Category != null ? parameter.Category.Key : string.Empty;
                // Text wrapped in double quotes counts as an exact search: "\"Main St\"" gives
                // searchtext Main St, and the direct coordinate parse below is skipped.
                var isexactsearch = parameter.TextToSearch.StartsWith("\"") && parameter.TextToSearch.EndsWith("\"");
                var searchtext = isexactsearch ? parameter.TextToSearch.Substring(1, parameter.TextToSearch.Length - 2) : parameter.TextToSearch;

                // The visible map area is enlarged by a factor of 1.2 before use, so hits just
                // outside the screen edge are also found.
                var searchextent = parameter.Filter.HasFlag(SearchParameter.eFilter.MapDetail) ? _mapControlQvm3.CurrentVisibleMapDetail.Scale(1.2, false) : null;

                // The center is chosen in the order MyLocation, then Cursor, then the center of
                // the map area; with none of these flags it stays null.
                var center = parameter.Filter.HasFlag(SearchParameter.eFilter.MyLocation) ? _myLocation : parameter.Filter.HasFlag(SearchParameter.eFilter.Cursor) ? _mapControlQvm3.CursorLocation : parameter.Filter.HasFlag(SearchParameter.eFilter.MapDetail) ? searchextent.Center : null;
                // MapDetail takes the radius from the enlarged area; Cursor with RadiusMeter 500
                // gives 500; with no center the radius is 0, which later also turns off ordering
                // by distance.
                var radiusmeter = parameter.Filter.HasFlag(SearchParameter.eFilter.MapDetail) ? (int)searchextent.RadiusInMeter : center != null ? parameter.RadiusMeter : 0; // distance in m

                // force any search to contain filter content
                if (!string.IsNullOrEmpty(parameter.TextToSearch) && !parameter.Filter.HasFlag(SearchParameter.eFilter.Name) && !parameter.Filter.HasFlag(SearchParameter.eFilter.Info)) 
                {
                    // Filter Cursor with text "bakery" becomes Cursor|Name, so the text is matched
                    // against names instead of being ignored.
                    parameter.Filter |= SearchParameter.eFilter.Name; // combine any other filter with the name-filter
                }

                // Turns the Name, Info and NoOnlineMaps filter flags into the field flags used by
                // the database and vector-map searches.
                var namesonly = (parameter.Filter.HasFlag(SearchParameter.eFilter.Name) ? eSearchDbFieldsFlags.Name : 0) | (parameter.Filter.HasFlag(SearchParameter.eFilter.Info) ? eSearchDbFieldsFlags.Info : 0) | (parameter.Filter.HasFlag(SearchParameter.eFilter.NoOnlineMaps) ? eSearchDbFieldsFlags.NoOnlinemaps : 0);


                if (parameter.What.HasFlag(SearchParameter.eWhat.Coordinates))
                {
                    Coordinate coodirect = null;
                    // search once: what3words, WGS, UTM, MGRS
                    if (searchtext.Contains(".") && What3Words.IsWhat3Word(searchtext))
                    {
                        // Text with a dot that passes the What3Words check is resolved by a portal
                        // job and is not parsed as a coordinate.
                        multisearch.AddPortalSearch(eSearchWhere.What3WordsForward, searchtext, center, radiusmeter);
                    }
                    else if (!isexactsearch && Coordinatesystems.TryParse(searchtext, ref coodirect)) // if a valid coordinate is given use it directly, the map is set to that coordinate
                    {
                        // A parsed coordinate moves both the map center and the cursor, and Run
                        // returns Ok without starting any job or raising OnSearchFinished.
                        _mapControlQvm3.Center = coodirect;
                        _mapControlQvm3.CursorLocation = coodirect;
                        _status.ReportProgress("Showing " + Geo.Units.ToStringCoo(coodirect), eReportStatus.Info, 0);
                        return SearchParameter.eSearchResult.Ok;
                    }
                    else if (!isexactsearch && parameter.What == SearchParameter.eWhat.Coordinates) 
                    {
                        // Only a search for coordinates alone stops here; mixed searches go on
                        // with the text as an ordinary search term.
                        _status.ReportProgress("Coordinate parsing error, don't understand input", eReportStatus.Info, 0);
                        return SearchParameter.eSearchResult.InsufficentParameter;
                    }
                }

                string currdbinfo = string.Empty;
                if (parameter.IsLocalMarks) // (in) local Db- search (project/table/Qvm)
                {
                    // The current table name is used when TableCurrent is set and a table id is
                    // known, else the current database name; the text is added to the status
                    // messages.
                    currdbinfo = parameter.Where.HasFlag(SearchParameter.eWhere.TableCurrent) && _currCatid != 0 ? " in " + _currTableName : parameter.Where.HasFlag(SearchParameter.eWhere.DbCurrent) && _currDb != null ? " in " + _currDbName : string.Empty;
                    var splist = _searchInDbs;
                    var types = (parameter.What.HasFlag(SearchParameter.eWhat.Maps) ? eSearchInWhichDbs.Maps : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Wps) ? eSearchInWhichDbs.Wps : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Tracks) ? eSearchInWhichDbs.Tracks : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Routes) ? eSearchInWhichDbs.Routes : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Tables) ? eSearchInWhichDbs.Tables : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Dbs) ? eSearchInWhichDbs.Dbs : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Drawings) ? eSearchInWhichDbs.Drawings : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Photos) ? eSearchInWhichDbs.Photos : 0) | (parameter.What.HasFlag(SearchParameter.eWhat.Projects) ? eSearchInWhichDbs.Projects : 0);
                    // DeletedObjects takes precedence over the table limit; with TableCurrent and
                    // _currCatid 7 the expression is "idcat=7", otherwise it stays empty.
                    var sqlexpr = parameter.Filter.HasFlag(SearchParameter.eFilter.DeletedObjects) ? "deleted=1" : parameter.Where.HasFlag(SearchParameter.eWhere.TableCurrent) && _currCatid != 0 ? "idcat=" + _currCatid : "";
                    multisearch.AddDatabaseSearch(splist, searchtext, sqlexpr, center, types, namesonly, searchextent, radiusmeter);
                }

                // filter searches lookup (qc, poi and tours eQvqs)
                if (parameter.What.HasFlag(SearchParameter.eWhat.PlaceOrAddress) || parameter.What.HasFlag(SearchParameter.eWhat.Tours) || parameter.What.HasFlag(SearchParameter.eWhat.Pois))
                {
                    if (_allowExtendedSearch)
                    {
                        var multiaddresslookup = parameter.Filter.HasFlag(SearchParameter.eFilter.MultiAddressCommaSep);
                        // With the comma-list filter, "Berlin,,Paris" gives two entries, and each
                        // selected portal gets one job per entry.
                        var multiaddress = multiaddresslookup ? searchtext.Split(new []{ ',' }, StringSplitOptions.RemoveEmptyEntries) : null;

                        // One or more jobs are added for every portal that the Where flags select.
                        foreach (var whichone in SearchParameter.GetSearchWhichPortal(parameter.Where))
                        {
                            var extraparam = String.Empty;
                            if (whichone == eSearchWhere.easyROUTES)
                            {
                                extraparam = "todo_get_easyroutes_user";
                            }

                            if (multiaddresslookup)
                            {
                                foreach (var value in multiaddress)
                                {
                                    multisearch.AddPortalSearch(whichone, value, center, radiusmeter, category, extraparam);
                                }
                            }
                            else
                            {
                                multisearch.AddPortalSearch(whichone, searchtext, center, radiusmeter, category, extraparam);
                            }
                        }
                    }
                }

                if (parameter.Where.HasFlag(SearchParameter.eWhere.CyterixCurrent)) // (in) current cyterix
                {
                    var loadedmaps = _mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Map);
                    foreach (MapEx vectormap in loadedmaps)
                    {
                        if (!vectormap.Hidden && vectormap.VectorMap != null)
                            multisearch.AddVectormapSearch(vectormap.VectorMap, searchtext, center, radiusmeter, null, namesonly);
                    }
                }

                // The progress control is reset before the busy message so the jobs report into a
                // fresh run.
                _status.Restart();
                _status.ReportProgress(AppResources.FindBusy + " " + currdbinfo, eReportStatus.Busy, 0);

                // The jobs run on a thread-pool task and report progress through the status
                // control; Results is set inside that task and is read only after the await.
                await Task.Run(async () =>
                {
                    var results = await multisearch.AsyncSearchAllJobs(_status.ReportProgress);
                    Results = results;
                });

                // Listeners get the results before OrderByDist is set and before the final status
                // message.
                OnSearchFinished?.Invoke(this, Results);

                if (Results.HasResult)
                {
                    // Ordering by distance is set only when a radius is in effect, so results
                    // without a center keep the order the jobs gave.
                    Results.OrderByDist = radiusmeter > 0; // sort at display time
                    _status.ReportProgress(Results.Status + " " + currdbinfo, eReportStatus.Done, 0);
                    return SearchParameter.eSearchResult.Ok;
                }

                // An empty result with no jobs means the flag combination produced no search at
                // all, so it is reported as too few parameters rather than as no hits.
                if (multisearch.CountJobs == 0)
                {
                    _status.ReportProgress("No jobs, this combination of search-options is not supported.", eReportStatus.Done, 0);
                    return SearchParameter.eSearchResult.InsufficentParameter;
                }

                // The optional suffix from the results goes on its own line after the status text.
                _status.ReportProgress(Results.Status + (string.IsNullOrEmpty(Results.Suffix) ? "" : "\n" + Results.Suffix.Trim()) + currdbinfo, eReportStatus.Done, 0);
                return SearchParameter.eSearchResult.NoResults;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a missing search text or a null field, ends
                // here with the message shown as a finished status.
                _status.ReportProgress("Search failed: " + ex.Message, eReportStatus.Done, 0);
            }
            // Reached only after an exception, so a failed search is returned as no results.
            return SearchParameter.eSearchResult.NoResults;
        }
    }
}
