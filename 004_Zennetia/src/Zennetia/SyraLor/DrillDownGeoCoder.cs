using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Support;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A hierarchical geocoder capable of matching regions with increasing level of precision.
    /// 
    /// For more documentation on this class please see the help documentation;"Searching:Matching regions and streets with the drill-down geocoder"
    /// </summary>
    public class DrillDownGeoCoder : IDisposable, IRegionSearcher
    {
        /// <summary>
        /// Cap passed to the street search of both the postcode and region paths. Street searches
        /// take no caller-supplied limit.
        /// </summary>
        internal const int MaxStreetResults = 220;
        internal const int DefaultMaxResults = 100;
        /// <summary>
        /// Used as "no cap". Cast to uint it stays 2147483647, so the truncation in
        /// SearchForRegions never fires for internal searches.
        /// </summary>
        internal const int NoResultLimit = int.MaxValue;
        internal readonly List<DrillDownGeoCoder2> dataSets;
        private RegionData region;
        private bool[] setRegionLevels;
        private int numRegionLevels = 0;
        internal bool isDisposed = false;
        private readonly DrillDownSearchWorker<StreetData> addressAsyncSearcher;
        private readonly DrillDownSearchWorker<RegionData> regionAsyncSearcher;
        private static char[] splitChars = null;
        private string postcode;
        private DrillDownGeoCoder2 searchPostcodeData;
        internal bool isRunning = true;
        private readonly DeferredValue<DDGCStreetSearcher> streetSearcherLazy = new DeferredValue<DDGCStreetSearcher>();
        private readonly DeferredValue<DDGCRegionSearcher> regionSearcherLazy = new DeferredValue<DDGCRegionSearcher>();

        /// <summary>
        /// Create a new DrillDownGeoCoder.
        /// </summary>
        /// <param name="country">Country to initialize the geocoder for.</param>
        public DrillDownGeoCoder(Country country)
        {
            // GeoStream repositories are rejected before the licence check and before any dataset
            // is loaded, so nothing needs disposing on this path.
            if (Repository.IsGeoStream)
            {
                throw new NotSupportedException("Cannot use a drill-down geocoder with a GeoStream repository");
            }

            SyraLorLicense.CheckCanGeocode();
            this.Country = country;
            numRegionLevels = 0;
            dataSets = new List<DrillDownGeoCoder2>();
            // The cast assumes the current thread's repository is local. This holds because
            // GeoStream was excluded above.
            var loader = (LocalRepository)Repository.CurrentThreadRepository;
            loader.GetActiveDatasetsInCountry(dataSets, country);
            // This keeps the largest level count over all datasets. NumRegionLevels and
            // AdditionalLevels still read only dataSets[0], and setRegionLevels is sized from
            // those.
            foreach (DrillDownGeoCoder2 d in dataSets)
            {
                if (d.NumRegionLevels > numRegionLevels)
                {
                    numRegionLevels = d.NumRegionLevels;
                }
            }
            // This check comes after the loop, but dataSets[0] is not touched before it. An empty
            // list therefore throws here rather than failing later in NumRegionLevels.
            if (dataSets.Count == 0)
            {
                throw new CountryUnavailableException(string.Format("Data is not installed for {0}", Country));
            }
            // The searcher handles are built only on first request, so geocoders that only search
            // synchronously never create them.
            streetSearcherLazy = new DeferredValue<DDGCStreetSearcher>(() => new DDGCStreetSearcher(new StreetSearchAdapter(this)));
            regionSearcherLazy = new DeferredValue<DDGCRegionSearcher>(() => new DDGCRegionSearcher(this));

            // The street worker ignores the level argument. Street scope comes from the current
            // postcode or region, which are read when the search runs, not when it is queued.
            addressAsyncSearcher = new DrillDownSearchWorker<StreetData>(this, (searchstring, results, level) => StreetSearchMethod(searchstring, results));
            regionAsyncSearcher = new DrillDownSearchWorker<RegionData>(this, (searchstring, results, level) => RegionSearchMethod(searchstring, results, level));
            // Both worker threads start here and live until Dispose signals them. Dispose must run
            // or the threads keep waiting.
            addressAsyncSearcher.Start();
            regionAsyncSearcher.Start();
            // One flag per level, including the additional levels. SetRegion and Reset(int) index
            // into this array.
            setRegionLevels = new bool[NumRegionLevels + AdditionalLevels];
        }
        [Unobfuscated]
        internal static char[] SplitChars
        {
            get
            {
                // Filled once from native memory on first use and cached for the rest of the
                // process.
                if (splitChars == null)
                {
                    var s2PtrArray = NativeBindings.CreateContext();
                    string split = NativeMemory.ReadAnsiString(s2PtrArray);
                    splitChars = split.ToCharArray();
                }
                return splitChars;
            }
        }
        /// <summary>
        /// Get a handle for asynchronous street searches.
        /// </summary>
        /// <returns></returns>
        public DDGCStreetSearcher GetStreetSearcher()
        {
            return streetSearcherLazy.Value;
        }
        /// <summary>
        /// Get a handle for asynchronous region searches.
        /// </summary>
        /// <returns></returns>
        public DDGCRegionSearcher GetRegionSearcher()
        {
            return regionSearcherLazy.Value;
        }

        /// <summary>
        /// Can the drill-down geocoder be used for the given country.
        /// </summary>
        /// <param name="country">Country to check.</param>
        /// <returns>True if the drill-down geocoder can be used for the country.</returns>
        public static bool HasDrillDownGeoCoder(Country country)
        {
            if (Repository.IsGeoStream)
            {
                return false;
            }
            return ((LocalRepository)Repository.CurrentThreadRepository).HasLocalDataInCountry(country);
        }

        /// <summary>
        /// Gets/Sets whether regions in neighbouring frames are also searched when 
        /// searching for regions.
        /// </summary>
        public bool SearchNeighbouringRegions
        {
            get
            {
                return searchNeighbours;
            }
            set
            {
                searchNeighbours = value;
                // The flag is copied into every dataset, so it must be set through this property.
                // Setting the field alone would not reach the datasets.
                foreach (DrillDownGeoCoder2 ds in dataSets)
                {
                    ds.SearchNeighbours = value;
                }
            }
        }

        private bool searchNeighbours = true;
        /// <summary>
        /// Gets/Sets the country the geocoder is initialized for.
        /// </summary>
        public Country Country { get; private set; }

        /// <summary>
        /// Public levels count from the top, while the region name arrays count from the bottom.
        /// With 4 region levels, level 0 maps to index 3 and level 3 maps to index 0.
        /// </summary>
        private int LevelToRegionNameArrayIndex(int level)
        {
            return NumRegionLevels - level - 1;
        }
        /// <summary>
        /// The number of levels that can be set with region data.
        /// </summary>
        public int NumRegionLevels
        {
            get
            {
                return dataSets[0].NumRegionLevels;
            }
        }

        internal int AdditionalLevels
        {
            get
            {
                return dataSets[0].AdditionalLevels;
            }
        }

        /// <summary>
        /// If the geocoder can currently find street addresses.
        /// </summary>
        /// <returns>True if street matching is currently possible, false otherwise.</returns>
        public bool CanGetStreet()
        {
            // A postcode alone is enough for street search, even when no region is set.
            return (region != null || postcode != null);
        }

        /// <summary>
        /// Get the equivalent of maxLevel in the drilldown geocoder.
        /// </summary>
        /// <returns>The equivilent of maxLevel in the drilldown geocoder.</returns>
        public int GetLargestUnsetLevel()
        {
            // With nothing set, level 0 (the top) is the first level still open.
            if (region == null)
            {
                return 0;
            }
            else
            {
                // This converts the current region's category back to a public level and adds one,
                // giving the next level below it.
                return LevelToRegionNameArrayIndex(region.Category) + 1;
            }
        }

        /// <summary>
        /// Returns the given child regions of the current region.
        /// </summary>
        /// <param name="level">The level for which to return regions for.</param>
        /// <param name="searchTerm">The search term to search within.</param>
        /// <returns>Regions that match the given criteria.</returns>
        internal RegionSearchResult SearchRegions(int level, string searchTerm)
        {
            // Internal searches have no cap and use Step.Second whether or not a term is given.
            return SearchForRegions(level, searchTerm, NoResultLimit, Step.Second);
        }

        /// <summary>
        /// Returns the given child regions of the current region.
        /// </summary>
        /// <param name="level">The level for which to return regions for.</param>
        /// <param name="searchTerm">The search term to search within.</param>
        /// <returns>Regions that match the given criteria.</returns>
        public RegionSearchResult GetRegions(int level, string searchTerm)
        {
            return GetRegions(level, searchTerm, DefaultMaxResults);
        }

        /// <summary>
        /// Returns the given child regions of the current region.
        /// </summary>
        /// <param name="level">The level for which to return regions for.</param>
        /// <param name="searchTerm">The search term to search within.</param>
        /// <param name="maxResults">Max results to return.</param>
        /// <returns>Regions that match the given criteria.</returns>
        public RegionSearchResult GetRegions(int level, string searchTerm, int maxResults)
        {
            // An empty term lists every region at the level (Step.Third). A non-empty term matches
            // by name (Step.First).
            return SearchForRegions(level, searchTerm, (uint)maxResults, string.IsNullOrEmpty(searchTerm) ? Step.Third : Step.First);
        }

        /// <summary>
        /// Returns the given child regions of the current region.
        /// </summary>
        /// <param name="level">The level for which to return regions for.</param>
        /// <returns>Regions that match the given criteria.</returns>
        public RegionSearchResult GetRegions(int level)
        {
            return GetRegions(level, DefaultMaxResults);
        }

        /// <summary>
        /// Returns the given child regions of the current region.
        /// </summary>
        /// <param name="maxResults">Max results to return.</param>
        /// <param name="level">The level for which to return regions for.</param>
        /// <returns>Regions that match the given criteria.</returns>
        public RegionSearchResult GetRegions(int level, int maxResults)
        {
            return SearchForRegions(level, string.Empty, (uint)maxResults, Step.Third);
        }


        private RegionSearchResult SearchForRegions(int level, string searchTerm, uint maxRecords, Step searchFlags)
        {
            // The worker's cancel flag is used even for direct calls, so BeginGetRegions or
            // AbortGetRegions on this geocoder can cut a synchronous search short.
            var regionActSearch = regionAsyncSearcher.state.GetCancelFlag();
            if (!string.IsNullOrEmpty(searchTerm))
            {
                // uppercase/ ignore leading and trailing whitespace / remove all nonalphabetical characters.
                StringUtil.NormalizeInPlace(ref searchTerm);
                // Trim and ToUpper run after normalisation, so the term reaches the datasets in
                // one canonical form. A null or empty term is passed through unchanged.
                searchTerm = searchTerm.Trim();
                searchTerm = searchTerm.ToUpper();
            }
            var foundData = new List<RegionData>();
            var foundDataItems = new RegionSearchResult();
            var searchResult = SearchResult.SearchCompleted; //Optimistic start

            var levelIndex = LevelToRegionNameArrayIndex(level);
            // With no region set, a level below the top is searched across each whole dataset with
            // no parent region.
            if (region == null && level != 0)
            {
                // just search country
                foreach (DrillDownGeoCoder2 dataSet in dataSets)
                {
                    // Each dataset overwrites searchResult, so after the loop it holds the status
                    // of the last dataset searched.
                    foundData.AddRange(dataSet.SearchRegions(levelIndex, null, searchTerm, searchFlags, maxRecords, out searchResult, regionActSearch));
                }
            }
            else if (level == 0)
            {
                foreach (DrillDownGeoCoder2 dataSet in dataSets)
                {
                    foundData.AddRange(dataSet.SearchCountry(searchTerm, maxRecords, searchFlags, regionActSearch));
                }
            }
            else
            {
                // When a region is set, every underlying Region2 of every dataset that makes up
                // the selection is searched as a parent.
                foreach (KeyValuePair<DrillDownGeoCoder2, List<Region2>> datasetRegions in region.entriesByKey)
                {
                    foreach (var regionToSearch in datasetRegions.Value)
                    {
                        // search within all current regions.
                        foundData.AddRange(datasetRegions.Key.SearchRegions(levelIndex, regionToSearch, searchTerm,
                            searchFlags, maxRecords, out searchResult, regionActSearch));
                    }
                }
            }

            // The sort comes before merging and truncation, so the capped list keeps the
            // alphabetically first names.
            foundData.Sort((a, b) => a.Name.CompareTo(b.Name));

            foundDataItems.Results = foundData.ToArray();
            // Same-named regions from different datasets or parents are combined here. The cap
            // below therefore counts merged entries, not raw hits.
            foundDataItems.Results = RegionData.MergeRegions(foundDataItems.Results);
            // Cancellation overrides whatever status the datasets reported.
            foundDataItems.Status = regionActSearch.IsAborting ? SearchResult.SearchCancelled : searchResult;

            // For example, with maxRecords 100 and 130 merged results, the first 100 are kept and
            // the status becomes TooManyResults even if the search completed. A cap of 0 disables
            // this step.
            if (maxRecords > 0 && foundDataItems.Results.Length > maxRecords)
            {
                foundDataItems.Status = SearchResult.TooManyResults;
                var entries = new RegionData[maxRecords];
                Array.Copy(foundDataItems.Results, entries, (int)maxRecords);
                foundDataItems.Results = entries;
            }
            return foundDataItems;
        }

        /// <summary>
        /// Begin a search for regions matching the given searchstring.
        /// </summary>
        /// <param name="asyncCallback">The callback to invoke when results are found.</param>
        /// <param name="asyncstate">Optional state object to be passed back with the results.</param>
        /// <param name="searchstring">The string to search regions for.</param>
        /// <returns>An IAsyncResult that can be passed to EndGetRegions to collect the results.</returns>
        public IAsyncResult BeginGetRegions(int level, string searchstring, AsyncCallback asyncCallback, object asyncstate)
        {
            // The running search is cancelled first, and the method then blocks until the worker
            // is idle. This way a new request never shares the worker with an old one.
            regionAsyncSearcher.state.Cancel();
            // This yields the time slice so a busy worker can notice the cancel before the wait
            // below.
            if (regionAsyncSearcher.currentSearch != regionAsyncSearcher.NoSearch) { Thread.Sleep(0); }
            regionAsyncSearcher.idleSignal.WaitOne();
            // The search object, string and level are swapped under the lock the worker reads them
            // with. The worker is signalled only after all three are in place.
            IAsyncResult search;
            lock (regionAsyncSearcher.syncLock)
            {
                regionAsyncSearcher.currentSearch = new AsyncSearch<RegionData>
                {
                    AsyncCallback = asyncCallback,
                    AsyncState = asyncstate
                };
                regionAsyncSearcher.searchString = searchstring;
                regionAsyncSearcher.MaxLevel = level;
                search = regionAsyncSearcher.currentSearch;
            }
            regionAsyncSearcher.searchSignal.Set();
            // This returns the object created above, even if the worker has already finished and
            // reset currentSearch.
            return search;
        }

        /// <summary>
        /// Collect the results from an asynchronous search.
        /// </summary>
        /// <param name="result">The IAsyncResult obtained from a previous call to BeginSearch.</param>
        /// <returns>An enumeration of all regions found in the callback.</returns>
        public RegionSearchResult EndGetRegions(IAsyncResult result)
        {
            lock (regionAsyncSearcher.syncLock)
            {
                // An unfinished result that is no longer the current search will never be
                // completed. It gets an empty cancelled result instead of waiting forever.
                if (!result.IsCompleted)
                {
                    if (regionAsyncSearcher.currentSearch == regionAsyncSearcher.NoSearch || result != regionAsyncSearcher.currentSearch)
                    {
                        return new RegionSearchResult() { Results = new RegionData[] { }, Status = SearchResult.SearchCancelled };
                    }
                }
                // This waits while holding syncLock. The worker has to complete the handle without
                // needing this lock.
                result.AsyncWaitHandle.WaitOne();
                return new RegionSearchResult()
                {
                    Results = ((AsyncSearch<RegionData>)result).ResultsFound.ToArray(),
                    Status = ((AsyncSearch<RegionData>)result).Result
                };
            }
        }

        /// <summary>
        /// Abort an asynchronous search.
        /// </summary>
        /// <param name="asyncresult">An IAsyncResult obtained from a previous call to BeginSearch.</param>
        /// <returns>True if a search was aborted, false if the search had already completed or <paramref name="asyncresult"/> was invalid.</returns>
        public bool AbortGetRegions(IAsyncResult asyncresult)
        {
            regionAsyncSearcher.state.Cancel();
            // The abort is reported only when a search is actually in flight. The IAsyncResult
            // argument is not used, so whatever search is current gets aborted.
            if (regionAsyncSearcher.currentSearch != regionAsyncSearcher.pendingSearch && regionAsyncSearcher.currentSearch.IsCompleted == false)
            {
                if (regionAsyncSearcher.currentSearch == regionAsyncSearcher.pendingSearch) { return false; }
                ((ManualResetEvent)regionAsyncSearcher.currentSearch.AsyncWaitHandle).Set();
                lock (regionAsyncSearcher.syncLock)
                {
                    regionAsyncSearcher.currentSearch = regionAsyncSearcher.pendingSearch;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Begin a search for addresses matching the given searchstring.
        /// </summary>
        /// <param name="asyncCallback">The callback to invoke when results are found.</param>
        /// <param name="asyncstate">Optional state object to be passed back with the results.</param>
        /// <param name="searchstring">The string to search addresses for.</param>
        /// <returns>An IAsyncResult that can be passed to EndGetStreets to collect the results.</returns>
        public IAsyncResult BeginGetStreets(string searchstring, AsyncCallback asyncCallback, object asyncstate)
        {
            addressAsyncSearcher.state.Cancel();
            if (addressAsyncSearcher.currentSearch != addressAsyncSearcher.NoSearch) { Thread.Sleep(0); }
            addressAsyncSearcher.idleSignal.WaitOne();
            IAsyncResult search;
            lock (addressAsyncSearcher.syncLock)
            {
                addressAsyncSearcher.currentSearch = new AsyncSearch<StreetData>
                                                          {
                                                              AsyncCallback = asyncCallback,
                                                              AsyncState = asyncstate
                                                          };
                addressAsyncSearcher.searchString = searchstring;
                search = addressAsyncSearcher.currentSearch;
            }
            addressAsyncSearcher.searchSignal.Set();
            return search;
        }

        /// <summary>
        /// Collect the results from an asynchronous search.
        /// </summary>
        /// <param name="result">The IAsyncResult obtained from a previous call to BeginSearch.</param>
        /// <returns>An enumeration of all addresses found in the callback.</returns>
        public StreetSearchResult EndGetStreets(IAsyncResult result)
        {
            lock (addressAsyncSearcher.syncLock)
            {
                if (!result.IsCompleted)
                {
                    if (addressAsyncSearcher.currentSearch == addressAsyncSearcher.NoSearch || result != addressAsyncSearcher.currentSearch)
                    {
                        return new StreetSearchResult() { Results = new StreetData[] { }, Status = SearchResult.SearchCancelled };
                    }
                }
                result.AsyncWaitHandle.WaitOne();
                return new StreetSearchResult()
                {
                    Results = ((AsyncSearch<StreetData>)result).ResultsFound.ToArray(),
                    Status = ((AsyncSearch<StreetData>)result).Result
                };
            }
        }

        /// <summary>
        /// Abort an asynchronous search.
        /// </summary>
        /// <param name="asyncresult">An IAsyncResult obtained from a previous call to BeginSearch.</param>
        /// <returns>True if a search was aborted, false if the search had already completed or <paramref name="asyncresult"/> was invalid.</returns>
        public bool AbortGetStreets(IAsyncResult asyncresult)
        {
            addressAsyncSearcher.state.Cancel();
            // The argument is ignored here as well, and the current street search is the one
            // aborted.
            if (addressAsyncSearcher.currentSearch != addressAsyncSearcher.NoSearch && addressAsyncSearcher.currentSearch.IsCompleted == false)
            {
                // The search is marked completed before its handle is signalled, so a waiter
                // released by the handle sees IsCompleted true.
                addressAsyncSearcher.MarkCompleted();
                // The worker may have cleared the search in the meantime. In that case there is
                // nothing left to abort.
                if (addressAsyncSearcher.currentSearch == addressAsyncSearcher.NoSearch) { return false; }
                ((ManualResetEvent)addressAsyncSearcher.currentSearch.AsyncWaitHandle).Set();
                lock (addressAsyncSearcher.syncLock)
                {
                    addressAsyncSearcher.currentSearch = addressAsyncSearcher.NoSearch;
                }
                return true;
            }
            return false;
        }

        private SearchResult RegionSearchMethod(string searchstring, List<RegionData> results, int levelToStopAt)
        {
            // This goes through the public overload, so background region searches are capped at
            // DefaultMaxResults and follow its step choice.
            RegionSearchResult a = GetRegions(levelToStopAt, searchstring);
            results.AddRange(a.Results);
            return a.Status;
        }

        private SearchResult StreetSearchMethod(String searchstring, List<StreetData> streetRecords)
        {
            // A postcode takes priority. When one is set, the region selection only fills the raw
            // address data and does not limit the search.
            if (postcode != null)
            {
                bool havecity;
                var streetSearchBehaviours = searchPostcodeData.FindPostcodeIds(postcode, out havecity);

                // The behaviour values are reinterpreted as uint for the dataset call, without any
                // range check.
                var streetTypes = ArrayUtils.ConvertAll<int, uint>(streetSearchBehaviours, i => (uint)i);

                SearchResult rtn = searchPostcodeData.SearchForStreetsInPostCode(searchstring, streetRecords,
                    true, streetTypes, MaxStreetResults,
                    addressAsyncSearcher.state.GetCancelFlag(),
                    String.Empty, havecity, postcode);
                // This runs after the search so that each street found gets the structured address
                // built from the current selection.
                UpdatePostcodeRawData(streetRecords, searchstring, searchPostcodeData);
                return rtn;
            }
            if (region != null)
            {
                return region.SearchStreets(searchstring, MaxStreetResults, addressAsyncSearcher.state.GetCancelFlag(), streetRecords);
            }
            return SearchResult.NothingToSearchFor;
        }

        private void UpdatePostcodeRawData(List<StreetData> streetData, string streetName, DrillDownGeoCoder2 id)
        {
            // retrieve the parent ls from the current level we're drilled to
            var parentregionHier = new List<string>();
            List<Region2> regionsToSearchList;
            if (region != null && region.entriesByKey.TryGetValue(id, out regionsToSearchList) && regionsToSearchList.Count > 0)
            {
                // Only the first Region2 for this dataset supplies the hierarchy, and the list
                // runs from lowest to highest level.
                parentregionHier = region.entriesByKey[id][0].GetNameHierarchy();
            }
            // Names are taken from the top end. For a hierarchy [a, b, city, county, state],
            // state, county and city come from the last three entries, and [a, b] become the
            // subregions. Any missing entries become empty strings.
            string state = parentregionHier.Count > 0 ? parentregionHier[parentregionHier.Count - 1] : String.Empty;
            string county = parentregionHier.Count > 1 ? parentregionHier[parentregionHier.Count - 2] : String.Empty;
            string city = parentregionHier.Count > 2 ? parentregionHier[parentregionHier.Count - 3] : String.Empty;
            var subregions = new string[] { };
            if (parentregionHier.Count > 3)
            {
                parentregionHier.RemoveRange(parentregionHier.Count - 3, 3);
                subregions = parentregionHier.ToArray();
            }
            foreach (StreetData sd in streetData)
            {
                sd.RawAddress = new StructuredAddressData
                {
                    StreetNames = new[] { streetName },
                    County = county,
                    State = state,
                    City = city,
                    Subregions = subregions,
                    PostCode = postcode,
                    Country = Country
                };
            }
        }

        /// <summary>
        /// Find streets that match the given street name within the currently set regions.
        /// </summary>
        /// <param name="streetName">The street name to search for.</param>
        /// <returns>An already completed AsyncResult object that contains the streets found.</returns>
        public StreetSearchResult GetStreets(string streetName)
        {
            // A timeout of -1 makes the watchdog wait indefinitely, so the search is never
            // cancelled by time.
            return GetStreets(streetName, -1);
        }

        /// <summary>
        /// Find streets that match the given street name within the currently set regions.
        /// </summary>
        /// <param name="streetName">The street name to search for.</param>
        /// <param name="timeOut">Number of milliseconds to timeout the search.</param>
        /// <returns>An already completed AsyncResult object that contains the streets found.</returns>
        public StreetSearchResult GetStreets(string streetName, int timeOut)
        {
            var watchDog = new ManualResetEvent(false);
            // The watchdog cancels the shared street worker's flag if the search is still running
            // when the timeout expires. A background search running at that moment would be
            // cancelled too.
            var t = GBThread.CreateThread(() =>
            {
                if (!watchDog.WaitOne(timeOut, false))
                {
                    addressAsyncSearcher.state.Cancel();
                }
            }, Repository.CurrentThreadRepository, "DDGC GetStreets Timeout Thread", ThreadPriority.Normal);

            t.Start();

            var rtn = new List<StreetData>();

            SearchResult result = StreetSearchMethod(streetName, rtn);
            // Setting the event lets the watchdog wake without cancelling. The Join makes sure the
            // watchdog cannot cancel a later search after this method returns.
            watchDog.Set();
            t.Join();
            return new StreetSearchResult { Results = rtn.ToArray(), Status = result };
        }

        /// <summary>
        /// True if a region at the given level has been set or is available.
        /// </summary>
        /// <param name="level">The level to test.</param>
        /// <returns>True if the level is available at given level, false otherwise.</returns>
        public bool IsSet(int level)
        {
            // Category is converted to a public level before comparing. Levels at or above the
            // current region's level count as set.
            return region != null && LevelToRegionNameArrayIndex(region.Category) >= level;
        }

        /// <summary>
        /// Gets/Sets whether the DrillDownGeoCoder will treat 
        /// suburbs and cities as the same level, when this option
        /// is true the DDGC will try to find the right level 
        /// to attach a street to after the street search is conducted.
        /// </summary>
        public bool MixSuburbsAndCities
        {
            get
            {
                // Only the first dataset is read. The setter keeps all datasets equal, so the
                // value is the same everywhere.
                return dataSets[0].MixSuburbsAndCities;
            }
            set
            {
                foreach (DrillDownGeoCoder2 d in dataSets)
                {
                    d.MixSuburbsAndCities = value;
                }
            }
        }

        /// <summary>
        /// Returns an array of regions that have been set in the drilldown geocoder.
        /// </summary>
        /// <returns>Get all the regions currently set in the drilldown geocoder.</returns>
        public RegionData[] ListSetRegions()
        {
            // Must maintain maxLevel/(Level is at same index) semantics
            var setRegions = new RegionData[0];
            if (region != null)
            {
                // The array is sized Level + 1 so that each region sits at the index of its level.
                // Slots not filled by the hierarchy stay null.
                setRegions = new RegionData[region.Level + 1];
                RegionData[] ancestors = region.GetHierarchy();
                Array.Copy(ancestors, setRegions, ancestors.Length);
            }

            return setRegions;
        }

        /// <summary>
        /// Resets the drilldown geocoder to be as it was before any regions were set.
        /// </summary>
        public void Reset()
        {
            region = null;
            // The postcode is not cleared here. Street search remains possible if a postcode is
            // still set.
            setRegionLevels = new bool[NumRegionLevels + AdditionalLevels];
        }
        /// <summary>
        /// Sets the drilldown geocoder to be at a certain region level.
        /// </summary>
        /// <param name="rd">The region to set the drilldown geocoder to be at.</param>
        public void SetRegion(RegionData rd)
        {
            if (rd == null)
            {
                throw new NullRegionException();
            }
            region = rd;
            // The flag is recorded by array index, not by public level, so Reset(int) must read it
            // in the same terms.
            setRegionLevels[LevelToRegionNameArrayIndex(rd.Category)] = true;
        }

        /// <summary>
        /// Resets the drilldown geocoder back to the specified level.
        /// </summary>
        /// <param name="level">The region level to reset back to.</param>
        public void Reset(int level)
        {
            // The valid range runs from 0 to NumRegionLevels + AdditionalLevels - 1, which matches
            // the size of setRegionLevels.
            if (level < 0 || level > NumRegionLevels + AdditionalLevels - 1)
                throw new InvalidLevelNumberException();
            if (region == null || LevelToRegionNameArrayIndex(region.Category) < level)
            {
                return;
            }
            setRegionLevels[level] = false;
            // The method walks upward for the nearest level still marked set and drills back to
            // that ancestor. If no level is still set, it does a full Reset.
            for (var i = level - 1; i >= 0; i--)
            {
                if (setRegionLevels[i])
                {
                    RegionData[] parents = region.GetHierarchy();
                    region = parents[i];
                    return;
                }
            }
            Reset();
        }

        /// <summary>
        /// Sets the drilldown geocoder at a particular postcode.
        /// </summary>
        /// <param name="postcode">The postcode to set at.</param>
        public void SetPostcode(string postcode)
        {
            // Both fields are cleared first, so an empty postcode or one no dataset contains
            // leaves no postcode set.
            searchPostcodeData = null;
            this.postcode = null;

            if (postcode == null || postcode.Trim().Length == 0)
            {
                return;
            }
            foreach (DrillDownGeoCoder2 d in dataSets)
            {
                // The first dataset containing the postcode is used, and later datasets are not
                // checked.
                if (d.ContainsPostcode(postcode))
                {
                    searchPostcodeData = d;
                    this.postcode = postcode;
                    break;
                }
            }
        }

        /// <summary>
        /// The current postcode the drill-down object is set to.
        /// </summary>
        /// <returns>The current postcode.</returns>
        public string GetCurrentPostcode()
        {
            return postcode;
        }
        /// <summary>
        /// Get the LatLon at the center of the current postcode border
        /// </summary>
        /// <returns>latlon at center of current postcode border</returns>
        public LatLon GetPostCodeLocation()
        {
            if (postcode == null)
            {
                // LatLon.Empty is the answer when no postcode is set or the last SetPostcode found
                // none.
                return LatLon.Empty;
            }
            return searchPostcodeData.GetPostcodeLocation(postcode);
        }

        /// <summary>
        /// Search for regions that match the given search term by their island/mainland index.
        /// </summary>
        /// <param name="searchTerm">The name of the region to search for.</param>
        /// <param name="islandIndex">The IIndex to search for</param>
        /// <param name="levelToSearchAt">the level of the region</param>
        /// <returns></returns>
        internal RegionData[] SearchForRegionsByIIndex(String searchTerm, uint islandIndex, int levelToSearchAt)
        {
            var rtn = new List<RegionData>();
            foreach (DrillDownGeoCoder2 ds in dataSets)
            {
                SearchResult results;
                // This overload takes no cancel flag, so it cannot be aborted. The island index is
                // passed in the slot where other calls pass a record limit.
                rtn.AddRange(ds.SearchRegions(levelToSearchAt, null, searchTerm, Step.First, islandIndex, out results));
            }
            return rtn.ToArray();
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both flags are set before the workers are woken. A woken worker then sees it
                // should exit instead of searching.
                isRunning = false;
                isDisposed = true;

                addressAsyncSearcher.searchSignal.Set();
                regionAsyncSearcher.searchSignal.Set();
                // Each worker gets up to 10 seconds. Datasets are disposed afterwards even if a
                // worker has not yet stopped.
                addressAsyncSearcher.Join(TimeSpan.FromSeconds(10));
                regionAsyncSearcher.Join(TimeSpan.FromSeconds(10));
                foreach (DrillDownGeoCoder2 d in dataSets)
                {
                    d.Dispose();
                }
            }
        }
        ~DrillDownGeoCoder()
        {
            // The finalizer does nothing, because threads and datasets are released only through
            // Dispose().
            Dispose(false);
        }


        #region IDisposable Members

        /// <summary>
        /// Clean up any resources and stop the background search threads.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }
}
