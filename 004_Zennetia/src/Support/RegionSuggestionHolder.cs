/*
 * Collects autocomplete suggestions for one query within one country. Postcode, region and street
 * matches are turned into suggestions, checked for duplicates and held in ResultsBeforeSending
 * under sharedLock. The caller calls GetRegions and then GetStreets, passing a running count of
 * results it still wants. Both stages pick up where they stopped on the next call, walking region
 * splits and then street split locations and street names. A one-shot System.Threading.Timer, and
 * the cap step at the end of each stage, both call onTimerDone, which ranks the buffer, trims the
 * surplus, moves suggestions into ResultsOutputList and reports their positions through
 * onResultsChanged.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;


namespace Support
{
    internal partial class RegionSuggestionHolder
    {
        /// <summary>
        /// When SearchAddressRegions returns more region locations than this and a string B-tree
        /// exists, SortResults skips distance sorting and falls back to the search-center regions
        /// plus -1.
        /// </summary>
        private const int MAXRESULTSFORSORTTEST = 1000;
        /// <summary>
        /// Due time in milliseconds for the output timer created in addResultsToList; the period is
        /// Infinite, so it fires once.
        /// </summary>
        private const int CLIENTINFOINTERVAL = 100;
        /// <summary>
        /// Compared squared against MathUtil.SquaredApproxDistance in checkLocation, so a
        /// suggestion is near only when its approximate distance from searchCenter is below this
        /// value.
        /// </summary>
        private const double FILTERINGRADIUS = 50000.0;
        /// <summary>
        /// nextStreetSearchPrimarySplitLocation jumps to the end of the split locations once
        /// redoCount reaches this value.
        /// </summary>
        private const int maximumRedoSteps = 3;
        /// <summary>
        /// Split location used for the first street pass (index -1), both for SplitAt and for the
        /// suggestions' PrimaryQuerySplitLocation.
        /// </summary>
        private const int unusedPrimarySplitLocation = -1;

        private RegionLookup regionLookup;

        /// <summary>
        /// Set once in the constructor. Postcode lookup, street splitting, ranking and
        /// AmbiguousQuery read this form, while region matching uses previousQueryRegionForm.
        /// </summary>
        private AutocompleteQuery currentQueryRegionForm;
        /// <summary>
        /// Passed by ref to FindRegionMatches, so it can end up different from
        /// currentQueryRegionForm; region candidates, convention and searched name come from it.
        /// </summary>
        private AutocompleteQuery previousQueryRegionForm;
        /// <summary>
        /// Result of SplitAt for the current street split location. streetDataCanBeIncomplete and
        /// convertStreetDataToSuggestion read its StreetNumber, so they rely on the street search
        /// having started.
        /// </summary>
        private AutocompleteQuery queryState;
        private GeocodeContext.CancelFlag searchProgress;
        private Country country;
        /// <summary>
        /// Used for ranking, FindRegionsAt and checkLocation whatever filterOutsideRadius was.
        /// </summary>
        private LatLon searchCenter;
        private Action<AutocompleteGeocoderPartialResult> onResultsChanged;
        private AutocompleteGeocoder.ExcludedResults excludedResults;
        /// <summary>
        /// LatLon.Empty unless filterOutsideRadius was set; only this value goes to
        /// FindRegionMatches and the distance sort in SortResults.
        /// </summary>
        private LatLon searchCenterForResponses;
        /// <summary>
        /// Upper bound on tensOfSecondsRemaining in onTimerDone; any excess is cut from the end of
        /// the ranked buffer.
        /// </summary>
        private int maximumToSend;
        /// <summary>
        /// Created when the first result is buffered and onResultsChanged is set. cap stops it with
        /// Change(Infinite). It is never set back to null here, so at most one timer is made per
        /// holder.
        /// </summary>
        private System.Threading.Timer outputTimer;
        /// <summary>
        /// Passed to SearchStreets; its ResultsRemaining and Cancelled are read by the street
        /// callback in tryGetStreets. Later calls replace it with a zero-interval timeout.
        /// </summary>
        private RegionLookup.SearchTimeout clientInfoTimer;
        /// <summary>
        /// Number of results onTimerDone leaves in ResultsBeforeSending instead of moving them out;
        /// a value above zero also means more results are being gathered.
        /// </summary>
        private int tensOfSecondsRemaining;
        private bool regionSearchStarted;
        /// <summary>
        /// Region matches found on the first GetRegions call; currentSplit is the index of the next
        /// one, so a later call resumes there.
        /// </summary>
        private List<RegionLookup.RegionMatch> possibleQuerySplits;
        private int currentSplit;
        /// <summary>
        /// True once every region split has been handled, or at once when regions are excluded.
        /// </summary>
        private bool searchComplete;
        private bool streetSearchStarted;
        /// <summary>
        /// Region codes from SortResults, rebuilt at every split location and reset after each
        /// street name in tryGetStreets.
        /// </summary>
        private StringBTreeSearcher.SearchCallbackMode searchCallbackMode;
        /// <summary>
        /// Built by CreateStreetData at the first split location; later locations only update its
        /// names and Index.
        /// </summary>
        private StreetData searchStreetData;
        /// <summary>
        /// Index of the next entry of streetNameMatches to search; it is left in place when a
        /// search stops early, so that name is searched again next time.
        /// </summary>
        private int currentStreetSplit;
        private List<int> streetSearchPrimarySplitPriorities;
        /// <summary>
        /// Index into streetSearchPrimarySplitPriorities. It starts at -2, so the first advance
        /// gives -1 (the pass with unusedPrimarySplitLocation); any value at or past Count means no
        /// locations are left.
        /// </summary>
        private int currentStreetSearchPrimarySplitLocation;
        /// <summary>
        /// Set by GetStreets when a call ends without stopping early; StreetsComplete returns it.
        /// </summary>
        private bool redoingStreetSearch;
        /// <summary>
        /// Counts advances at which fewer results were left than at the advance before.
        /// </summary>
        private int redoCount;
        /// <summary>
        /// numberOfResultsRemaining as recorded at the last split location advance; the next
        /// advance compares against it.
        /// </summary>
        private int currentTensOfSecondsRemaining;
        /// <summary>
        /// Results gathered but not yet moved into ResultsOutputList. Timer callbacks run on a
        /// thread pool thread, so every access here goes through sharedLock.
        /// </summary>
        private List<AutocompleteGeocoderSuggestion> ResultsBeforeSending = new List<AutocompleteGeocoderSuggestion>();
        private readonly object sharedLock = new object();
        /// <summary>
        /// Street data whose requested house number can't be placed. It is held back and only
        /// turned into suggestions when cap flushes it.
        /// </summary>
        private List<StreetData> filteredStreetDataResults = new List<StreetData>();
        /// <summary>
        /// Street name matches and their sorted set, both replaced by ExpandStreetNames at each
        /// split location.
        /// </summary>
        private List<DrillDownIndex.DrillDownMatch> streetNameMatches = new List<DrillDownIndex.DrillDownMatch>();
        private Set<DrillDownIndex.DrillDownMatch> sortedStreetDataSet = new Set<DrillDownIndex.DrillDownMatch>();

        /// <summary>
        /// filterOutsideRadius only decides whether searchCenterForResponses gets the center;
        /// clientInfoInterval applies only until GetStreets swaps in zero-interval timeouts.
        /// </summary>
        public RegionSuggestionHolder(RegionLookup regionLookup, AutocompleteQuery queryRegionForm,
            GeocodeContext.CancelFlag searchProgress, Country country, LatLon searchCenter, Action<AutocompleteGeocoderPartialResult> onResultsChanged,
            AutocompleteGeocoder.ExcludedResults excludedResults, TimeSpan clientInfoInterval, bool filterOutsideRadius)
        {
            this.regionLookup = regionLookup;
            this.currentQueryRegionForm = new AutocompleteQuery(queryRegionForm);
            this.searchProgress = searchProgress;
            this.country = country;
            this.searchCenter = searchCenter;
            this.onResultsChanged = onResultsChanged;
            this.excludedResults = excludedResults;
            this.clientInfoTimer = new RegionLookup.SearchTimeout(clientInfoInterval);
            this.searchCenterForResponses = filterOutsideRadius ? this.searchCenter : LatLon.Empty;
            
            this.ResultsOutputList = new List<AutocompleteGeocoderSuggestion>();
        }

        /// <summary>
        /// Suggestions already handed out, kept in the order SuggestionRanker.FindInsertIndex
        /// gives. resultIsDuplicate also checks new results against it.
        /// </summary>
        public List<AutocompleteGeocoderSuggestion> ResultsOutputList { get; set; }

        public AutocompleteQuery QueryRegionForm
        {
            get
            {
                return this.currentQueryRegionForm;
            }
        }

        public Country Country
        {
            get
            {
                return this.country;
            }
        }

        /// <summary>
        /// Write-only; read only by the trimming step in onTimerDone.
        /// </summary>
        public int MaximumToSend
        {
            set
            {
                this.maximumToSend = value;
            }
        }

        internal bool RegionsComplete
        {
            get
            {
                return this.searchComplete;
            }
        }

        /// <summary>
        /// Runs the postcode and region stage and can be called again to continue. The count drops
        /// for each result added. When it reaches zero, TooManyResults is returned and currentSplit
        /// keeps the place. cap then settles the count as described there.
        /// </summary>
        internal SearchResult GetRegions(ref int numberOfResultsRemaining)
        {
            // The postcode suggestion is tried only before the first region pass, so later calls
            // don't add it again.
            if (!this.regionSearchStarted && (this.excludedResults & AutocompleteGeocoder.ExcludedResults.PostCodes) == 0)
            {
                this.getPostCode(ref numberOfResultsRemaining);
            }
            SearchResult result = SearchResult.SearchCompleted;
            if ((this.excludedResults & AutocompleteGeocoder.ExcludedResults.Regions) == 0)
            {
                if (!this.regionSearchStarted)
                {
                    // Have to do it the first time

                    this.previousQueryRegionForm = this.currentQueryRegionForm;
                    // Region matches are computed only on the first call; later calls keep walking
                    // the same list.
                    this.possibleQuerySplits = this.regionLookup.FindRegionMatches(ref this.previousQueryRegionForm, this.searchCenterForResponses);
                    this.currentSplit = 0;
                    this.regionSearchStarted = true;
                }

                // Surplus is the buffered count minus the results still wanted, floored at zero.
                // For example, 5 buffered with 3 wanted gives 2, and 2 buffered with 3 wanted
                // gives 0.
                this.tensOfSecondsRemaining = Math.Max(this.ResultsBeforeSending.Count - numberOfResultsRemaining, 0);
                while (this.currentSplit < this.possibleQuerySplits.Count)
                {
                    // Checked before each split, so a count at or below zero leaves currentSplit
                    // unchanged for the next call.
                    if (numberOfResultsRemaining <= 0)
                    {
                        result = SearchResult.TooManyResults;
                        break;
                    }
  
                    RegionLookup.RegionMatch queryDescription = this.possibleQuerySplits[this.currentSplit];
                    this.getRegionResults(queryDescription, ref numberOfResultsRemaining);
                    this.currentSplit++;
                }
                this.searchComplete = this.currentSplit >= this.possibleQuerySplits.Count;
            }
            else
            {
                this.searchComplete = true;
            }
            // cap flushes parked street data and buffered results, then adjusts the count even
            // when regions are excluded.
            return this.cap(result, ref numberOfResultsRemaining);
        }

        /// <summary>
        /// Needs a positive count, a non-empty postcode and a centroid other than LatLon.Empty. It
        /// adds at most one suggestion and lowers the count by the number actually added, which is
        /// 0 if it was a duplicate.
        /// </summary>
        private void getPostCode(ref int numberOfResultsRemaining)
        {
            if (numberOfResultsRemaining > 0 &&
                !String.IsNullOrEmpty(this.currentQueryRegionForm.PrimaryQueryPostCode) &&
                this.currentQueryRegionForm.PrimaryQueryPostCodeCentroid != LatLon.Empty)
            {
                var sdal = new List<AutocompleteGeocoderSuggestion>();
                sdal.Add(this.getPostCodeSuggestion(this.currentQueryRegionForm.PrimaryQueryPostCode, this.currentQueryRegionForm.PrimaryQueryPostCodeCentroid));
                numberOfResultsRemaining = numberOfResultsRemaining - this.addResultsToList(sdal, numberOfResultsRemaining);
            }
        }

        /// <summary>
        /// Builds a RegionSuggestionItem from one match and adds it as a single region suggestion.
        /// It drops the region when no query candidate fits it.
        /// </summary>
        private void getRegionResults(RegionLookup.RegionMatch queryDescription, ref int numberOfResultsRemaining)
        {
            string regionName;
            string parentRegionName;
            BoundingBox box;
            LatLon cityLocation;

            RegionSuggestionItem regionItem = new RegionSuggestionItem()
            {
                Name = queryDescription.RegionName,
                Bounds = queryDescription.Bounds,
                Location = LatLon.Empty,
                Level = queryDescription.Level,
                Country = this.country,
                RegionId = queryDescription.RegionId,
                DataSetId = this.regionLookup.DataSetId,
                Rank = queryDescription.Rank
            };
            regionItem.ParentNames = this.regionLookup.GetParentNames(queryDescription);
            // Candidate becomes the first query suggestion whose words and region fit this item.
            // Without one, the region adds nothing and the count is unchanged.
            regionItem.Candidate = ArrayUtils.Find<AutocompleteQuery.QueryCandidate>(this.previousQueryRegionForm.suggestions,
                (AutocompleteQuery.QueryCandidate candidate) => this.candidateMatchesRegion(candidate, regionItem));
            if (regionItem.Candidate == null)
            {
                return;
            }

            // Levels at or below zero are cities (0) and suburbs (negative), as
            // convertGeocodeRankToSuggestion marks them. For these, a point is looked up using the
            // name and the last parent name.
            if (queryDescription.Level <= 0 && regionItem.ParentNames.Length > 0)
            {
                regionName = regionItem.Name;
                parentRegionName = regionItem.ParentNames[regionItem.ParentNames.Length - 1];
                StringUtil.NormalizeInPlace(ref regionName);
                StringUtil.NormalizeInPlace(ref parentRegionName);
                box = regionItem.Bounds;
                cityLocation = this.regionLookup.GetCityLocation(regionName, parentRegionName, box);
                // The looked-up point is kept only if it lies inside the region's bounds.
                // Otherwise Location stays Empty, and checkLocation later falls back to the
                // bounding box center.
                if (cityLocation.IsWithin(box.BottomLeft, box.TopRight))
                {
                    regionItem.Location = cityLocation;
                }
            }

            // getSpecificResults passes a limit of 1, and the count drops by what
            // addStreetDataToProperStructure reports.
            numberOfResultsRemaining = numberOfResultsRemaining - this.getSpecificResults(regionItem);
        }

        /// <summary>
        /// No subregions are given to ContainsAllTokens, so candidate words must be covered by the
        /// parent names and country, and MatchesRegion must also accept the pairing.
        /// </summary>
        private bool candidateMatchesRegion(AutocompleteQuery.QueryCandidate candidate, RegionSuggestionItem regionItem)
        {
            return AutocompleteGeocoder.ContainsAllTokens(candidate.Words, new string[0], regionItem.ParentNames, regionItem.Country)
                && AutocompleteGeocoder.MatchesRegion(candidate, regionItem, this.regionLookup, false);
        }

        internal bool StreetsComplete
        {
            get
            {
                return this.redoingStreetSearch;
            }
        }

        /// <summary>
        /// Runs the street stage across split locations and street names and resumes on later
        /// calls. extraResultsToGet is added to what the search is asked for, but it is not taken
        /// off numberOfResultsRemaining.
        /// </summary>
        internal SearchResult GetStreets(ref int numberOfResultsRemaining, int extraResultsToGet)
        {
            if (numberOfResultsRemaining <= 0)
            {
                return SearchResult.TooManyResults;
            }
            if (!this.streetSearchStarted)
            {  // Have to do it the first time
                // On the first call the split positions are fetched and the index moves from -2 to
                // -1. At that advance the recorded count equals the current count, so no redo is
                // counted.
                this.streetSearchPrimarySplitPriorities = this.regionLookup.GetStreetNumberPositions(this.currentQueryRegionForm);
                this.currentStreetSearchPrimarySplitLocation = -2;
                this.currentTensOfSecondsRemaining = numberOfResultsRemaining;
                this.nextStreetSearchPrimarySplitLocation(numberOfResultsRemaining);
                this.streetSearchStarted = true;
            }
            else
            {
                // Later calls take the buffered results off the count and park buffered street
                // suggestions whose number can't be placed. The surplus is then recomputed. For
                // example, 2 wanted with 5 buffered gives -3, and with nothing parked the surplus
                // becomes 3.
                this.clientInfoTimer = new RegionLookup.SearchTimeout(TimeSpan.Zero);
                numberOfResultsRemaining = numberOfResultsRemaining - this.ResultsBeforeSending.Count;
                this.sendOutstandingResults();
                this.tensOfSecondsRemaining = Math.Max(-numberOfResultsRemaining - this.filteredStreetDataResults.Count, 0);
            }
            // This value is also stored as the timeout's ResultsRemaining, which the street
            // callback consumes as it adds results.
            int numToGetWithExtra = numberOfResultsRemaining + extraResultsToGet;
            this.clientInfoTimer.ResultsRemaining = numToGetWithExtra;
            SearchResult result = SearchResult.SearchCompleted;
            bool stillGettingResults = false;
            bool entered = false;

            if (numToGetWithExtra > 0)
            {
                // Each pass either skips an unrestricted split location that can't be searched, or
                // searches its street names and stops if that search ends early.
                while (this.currentStreetSearchPrimarySplitLocation < this.streetSearchPrimarySplitPriorities.Count)
                {
                    entered = true;

                    if (this.searchProgress.SearchCancelled)
                    {
                        return SearchResult.SearchCancelled;
                    }
                    // When the codes are just -1, the search has no region restriction.
                    // Without a string B-tree that search is reported as TooGeneric and the split
                    // is skipped instead of searched.
                    if (this.searchCallbackMode.Codes.Length == 1 && this.searchCallbackMode.Codes[0] == -1 && !this.regionLookup.HasStringBTree())
                    {
                        result = AutocompleteGeocoder.MergeResultStatus(result, SearchResult.TooGeneric);        
                        this.nextStreetSearchPrimarySplitLocation(numberOfResultsRemaining);
                    }
                    else
                    {
                        // tryGetStreets returns false when it broke out mid-location. The loop
                        // then leaves without advancing, and the next call resumes at the same
                        // street name.
                        bool stoppedEarly = !this.tryGetStreets(ref numberOfResultsRemaining, numToGetWithExtra, ref result);
                        result = this.cap(result, ref numberOfResultsRemaining);
                        if (stoppedEarly || result == SearchResult.TooManyResults)
                        {
                            stillGettingResults = true;
                            break;
                        }
                        this.nextStreetSearchPrimarySplitLocation(numberOfResultsRemaining);
                    }
                }
            }
            // If the loop never ran (nothing more wanted, or no locations left), cap still has to
            // run to flush results and settle the count.
            if (!entered)
            {
                result = this.cap(result, ref numberOfResultsRemaining);
            }
            // Only a run that didn't stop early marks the street stage finished.
            if (!stillGettingResults)
            {
                this.redoingStreetSearch = true;
            }
            return result;
        }

        /// <summary>
        /// Moves to the next split location and prepares its query, names and region codes. It
        /// compares the count now with the count at the last advance. For example, 10 before and 7
        /// now gives resultsGetBelow 3, so redoCount goes up.
        /// </summary>
        private void nextStreetSearchPrimarySplitLocation(int numberOfResultsRemaining)
        {
            this.currentStreetSearchPrimarySplitLocation++;
            if (this.currentStreetSearchPrimarySplitLocation < this.streetSearchPrimarySplitPriorities.Count)
            {
                int resultsGetBelow = this.currentTensOfSecondsRemaining - numberOfResultsRemaining;
                if (resultsGetBelow > 0)
                {
                    this.redoCount++;
                    // When a location gave results and the next index is 0, the priority list is
                    // reversed in place before it is read.
                    if (this.currentStreetSearchPrimarySplitLocation == 0)
                    {
                        streetSearchPrimarySplitPriorities.Reverse();
                    }
                }
                // Stops when a location gave nothing after an earlier one did, or when the redo
                // limit is hit. Setting the index to Count ends the GetStreets loop.
                if ((resultsGetBelow == 0 && this.redoCount > 0) || this.redoCount >= maximumRedoSteps)
                {
                    // Cannot get results below any more, so stop redoing.
                    this.currentStreetSearchPrimarySplitLocation = streetSearchPrimarySplitPriorities.Count;
                    return;

                }

                this.currentTensOfSecondsRemaining = numberOfResultsRemaining;
                this.currentStreetSplit = 0;
                // Index -1 uses unusedPrimarySplitLocation; others read the priority list, which
                // may have been reversed just above.
                int queryLocation = this.currentStreetSearchPrimarySplitLocation >= 0 ? this.streetSearchPrimarySplitPriorities[this.currentStreetSearchPrimarySplitLocation] : unusedPrimarySplitLocation;

                queryState = this.currentQueryRegionForm.SplitAt(queryLocation);
                // Real split locations get a zero-interval timeout but keep the number of results
                // still wanted.
                if (this.currentStreetSearchPrimarySplitLocation >= 0)
                {
                    int oldNumberOfResultsRemaining = this.clientInfoTimer.ResultsRemaining;
                    this.clientInfoTimer = new RegionLookup.SearchTimeout(TimeSpan.Zero);
                    this.clientInfoTimer.ResultsRemaining = oldNumberOfResultsRemaining;
                }

                this.regionLookup.ExpandStreetNames(this.queryState, out this.streetNameMatches, out this.sortedStreetDataSet);
                // SortResults reads queryState, so it must follow SplitAt above.
                this.searchCallbackMode = new StringBTreeSearcher.SearchCallbackMode(SortResults());
                if (this.searchStreetData == null)
                {
                    this.searchStreetData = this.regionLookup.CreateStreetData(
                        ArrayUtils.ConvertAll<DrillDownIndex.DrillDownMatch, string>(this.sortedStreetDataSet, (DrillDownIndex.DrillDownMatch match) => match.Text),
                        this.queryState);
                }
                else
                {
                    this.searchStreetData.SetSearchNames(
                        ArrayUtils.ConvertAll<DrillDownIndex.DrillDownMatch, string>(this.sortedStreetDataSet, (DrillDownIndex.DrillDownMatch match) => match.Text));
                    this.searchStreetData.Index = this.queryState.StreetNumber;
                }

                this.currentStreetSplit = 0;
            }
        }

        /// <summary>
        /// Searches each street name from currentStreetSplit onward and adds the street data
        /// returned in batches. It returns false when it broke out early. Names shorter than 2
        /// characters are skipped; on the -1 pass they also mark the result TooGeneric.
        /// </summary>
        private bool tryGetStreets(ref int numberOfResultsRemaining, int numToGetWithExtra, ref SearchResult result)
        {
            bool tooShort = false;
            bool stoppedEarly = false;
            while (this.currentStreetSplit < this.streetNameMatches.Count)
            {
                DrillDownIndex.DrillDownMatch queryDescription = this.streetNameMatches[this.currentStreetSplit];
                if (queryDescription.Text.Length >= 2)
                {
                    // Lambdas can't capture ref parameters, so the callback counts down this
                    // local, which is copied back after the search.
                    int remaining = numberOfResultsRemaining;
                    SearchResult streetResult = this.regionLookup.SearchStreets(queryDescription.Text, queryDescription.IsExact,
                        this.queryState, this.searchCallbackMode, this.searchProgress,
                        this.clientInfoTimer, this.excludedResults, this.searchStreetData, numToGetWithExtra,
                        (StreetData streetData) => streetMatchesQuery(this.queryState, streetData),
                        (List<StreetData> matchingStreetData) =>
                        {
                            if (matchingStreetData.Count > 0)
                            {
                                // Each batch is limited by what is still wanted, taken off the
                                // timeout's count and cleared. Returning false when the timeout is
                                // cancelled tells the search to stop.
                                int numAdded = addStreetResults(matchingStreetData.ToArray(), remaining);
                                this.clientInfoTimer.ConsumeResults(numAdded);
                                remaining -= numAdded;
                                matchingStreetData.Clear();
                            }
                            return !this.clientInfoTimer.Cancelled;
                        });
                    result = AutocompleteGeocoder.MergeResultStatus(result, streetResult);
                    numberOfResultsRemaining = remaining;
                    // Stops on an exhausted count, cancellation or TooManyResults, before
                    // ResetQuery and the index step, so the same name is searched again next time.
                    if (numberOfResultsRemaining <= 0 || result == SearchResult.SearchCancelled || result == SearchResult.TooManyResults)
                    {
                        stoppedEarly = true;
                        break; // No more results to find.
                    }
                }
                else
                {
                    tooShort = true;
                }
                this.searchCallbackMode.ResetQuery();
                this.currentStreetSplit++;
            }
            if (tooShort && this.currentStreetSearchPrimarySplitLocation < 0)
            {
                result = AutocompleteGeocoder.MergeResultStatus(result, SearchResult.TooGeneric);
            }
            return !stoppedEarly;
        }

        /// <summary>
        /// Builds the ordered set of region codes to search at this split location. If the
        /// candidate checks pass, it returns the search-center regions plus -1 for no restriction.
        /// Otherwise it returns the address region codes, sorted by distance when a filtering
        /// center exists.
        /// </summary>
        private Set<int> SortResults()
        {
            var queryLocations = new Set<int>();
            bool objectInSet = this.regionLookup.HasStringBTree();
            List<AutocompleteQuery.QueryCandidate> queryDescriptions = this.queryState.suggestions;
            
            Predicate<AutocompleteQuery.QueryCandidate> checker;

            checker = noWordsInSearch;
            bool anyEmptyList = ArrayUtils.Any(queryDescriptions, checker);


            // eachQueryDescHasWords returns true for a candidate with zero words, so this is true
            // when every candidate has no words.
            checker = eachQueryDescHasWords;
            bool noQueryDescEmpty = ArrayUtils.All(queryDescriptions, checker);

            // True when some candidate is a single word that begins the normalized country name.
            bool someQueryDescHasWords = ArrayUtils.Any(this.queryState.suggestions, isCountryName);

            if (noQueryDescEmpty || (objectInSet && (someQueryDescHasWords || anyEmptyList)))
            {
                AddLocationsWithoutSorting(queryLocations);
                return queryLocations;
            }
            List<Pair<int, int>> searchRegionLocations = this.regionLookup.SearchAddressRegions(this.queryState, this.searchProgress);
            // With a string B-tree and more than MAXRESULTSFORSORTTEST locations, the per-location
            // bounds lookup below is skipped.
            if (searchRegionLocations.Count > MAXRESULTSFORSORTTEST && objectInSet != false)
            {
                AddLocationsWithoutSorting(queryLocations);
                return queryLocations;
            }
            // Codes are ordered by ascending DistanceToBox from the filtering center. Without one,
            // they keep the order SearchAddressRegions gave.
            if (!this.searchCenterForResponses.Equals(LatLon.Empty))
            {
                var priorityNumbers = new List<Pair<int, double>>();
                foreach (Pair<int, int> locations in searchRegionLocations)
                {
                    BoundingBox boundingBox = this.regionLookup.GetRegionBounds(locations.second);
                    priorityNumbers.Add(new Pair<int, double>(locations.first, AutocompleteGeocoder.DistanceToBox(boundingBox, this.searchCenterForResponses)));
                }
                priorityNumbers.Sort((Pair<int, double> pair1, Pair<int, double> pair2) => pair1.second.CompareTo(pair2.second));
                queryLocations.AddRange(priorityNumbers.ConvertAll((Pair<int, double> pair) => pair.first));
            }
            else
            {
                queryLocations.AddRange(searchRegionLocations.ConvertAll((Pair<int, int> pair) => pair.first));
            }
            return queryLocations;
        }

        /// <summary>
        /// Regions at searchCenter come first, then -1, which SearchStreets takes as no region
        /// restriction. If the set holds only -1, GetStreets may skip the location.
        /// </summary>
        private void AddLocationsWithoutSorting(Set<int> queryLocations)
        {
            if (this.searchCenter != LatLon.Empty)
            {
                queryLocations.AddRange((this.regionLookup.FindRegionsAt(searchCenter, searchProgress).
                    ConvertAll((Pair<int, int> pair) => pair.first)));
            }
            queryLocations.Add(-1);
        }

        /// <summary>
        /// Returns true for a candidate with zero words, the same test as noWordsInSearch.
        /// </summary>
        private static bool eachQueryDescHasWords(AutocompleteQuery.QueryCandidate searchQueryDesc)
        {
            return searchQueryDesc.Words.Count == 0;
        }

        private static bool noWordsInSearch(AutocompleteQuery.QueryCandidate searchQueryDesc)
        {
            return searchQueryDesc.Words.Count == 0;
        }

        /// <summary>
        /// Both the word and the country name are normalized before the prefix test.
        /// </summary>
        private bool isCountryName(AutocompleteQuery.QueryCandidate searchQueryDesc)
        {
            return searchQueryDesc.Words.Count == 1
                && StringUtil.Normalize(CountryToString.ToString(this.country)).StartsWith(StringUtil.Normalize(searchQueryDesc.Words[0]));
        }

        /// <summary>
        /// Sets ParentContext to each candidate it tries. After a match it holds the first matching
        /// candidate, which becomes the suggestion's QueryRegionForm; after no match it holds the
        /// last one tried.
        /// </summary>
        private static bool streetMatchesQuery(AutocompleteQuery query, StreetData streetData)
        {
            foreach (AutocompleteQuery.QueryCandidate candidate in query.suggestions)
            {
                streetData.ParentContext = candidate;
                if (AutocompleteGeocoder.MatchesPostcode(candidate, streetData)
                    && AutocompleteGeocoder.ContainsAllTokens(candidate.Words, streetData.Subregions2, streetData.Regions, streetData.Country))
                {
                    return true;
                }
            }
            return false;
        }

        private int addStreetResults(StreetData[] matchingStreetDatas, int resultCountUpperLimit)
        {
            return addStreetDataToProperStructure(matchingStreetDatas, new RegionSuggestionItem[0], resultCountUpperLimit, false);
        }

        /// <summary>
        /// Adds one region suggestion with a limit of 1 and returns 0 or 1.
        /// </summary>
        private int getSpecificResults(RegionSuggestionItem regionItem)
        {
            return addStreetDataToProperStructure(new StreetData[0], new RegionSuggestionItem[] { regionItem }, 1, false);
        }

        // Returns the number added.
        private int addStreetDataToProperStructure(IEnumerable<StreetData> matchingStreetDatas, IEnumerable<RegionSuggestionItem> regionItems,
            int resultCountUpperLimit, bool includeFilteredStreetData)
        {
            // The parked count is taken first so that growth of the parked list counts as added.
            // For example, 2 parked rising to 4 plus 1 suggestion added returns 3.
            int length = filteredStreetDataResults.Count;
            IEnumerable<StreetData> incompleteStreetDatas;
            if (!includeFilteredStreetData)
            {
                // Normal path: street data that can be parked is taken out, and the rest becomes
                // suggestions now.
                incompleteStreetDatas = removeCompleteStreetData(matchingStreetDatas);
            }
            else
            {
                // Flush path: parked items are cleared and converted with the new ones. The return
                // value then subtracts the old parked count, so items counted when parked aren't
                // counted twice.
                List<StreetData> allStreetDatas = new List<StreetData>(filteredStreetDataResults);
                filteredStreetDataResults.Clear();
                allStreetDatas.AddRange(matchingStreetDatas);
                incompleteStreetDatas = allStreetDatas;
            }
            List<AutocompleteGeocoderSuggestion> suggestionsToAdd = convertStreetDatasToSuggestions(incompleteStreetDatas, regionItems);
            return addResultsToList(suggestionsToAdd, resultCountUpperLimit + length) + (filteredStreetDataResults.Count - length);
        }

        /// <summary>
        /// Under sharedLock, appends each suggestion unless it is a duplicate or was merged into a
        /// buffered region. Additions past the limit raise the surplus. For example, limit 2 and 5
        /// added gives +3; limit -1 and 2 added gives +2.
        /// </summary>
        private int addResultsToList(List<AutocompleteGeocoderSuggestion> resultsToAdd, int resultCountUpperLimit)
        {
            int numberAdded = 0;

            lock (this.sharedLock)
            {
                foreach (AutocompleteGeocoderSuggestion suggestion in resultsToAdd)
                {
                    if (!resultIsDuplicate(suggestion) && !tryOverwriteResult(suggestion))
                    {
                        this.ResultsBeforeSending.Add(suggestion);  
                        numberAdded++;
                    }
                }
                if (numberAdded >= resultCountUpperLimit)
                {
                    this.tensOfSecondsRemaining += numberAdded - Math.Max(resultCountUpperLimit, 0);
                }

                // The first buffered result starts the one-shot output timer when a listener
                // exists; onTimerDone runs on it with userData false.
                if (this.onResultsChanged != null && this.outputTimer == null)
                {
                    this.outputTimer = new System.Threading.Timer(onTimerDone, false, CLIENTINFOINTERVAL,
                        System.Threading.Timeout.Infinite);
                }
            }
            return numberAdded;
        }



        /// <summary>
        /// Despite its name, this returns the street data that can't be parked. Those that can be
        /// parked go into filteredStreetDataResults, unless their suggestion already exists, in
        /// which case they are dropped.
        /// </summary>
        private IEnumerable<StreetData> removeCompleteStreetData(IEnumerable<StreetData> matchingStreetDatas)
        {
            List<StreetData> incompleteStreets = new List<StreetData>();
            foreach (StreetData streetData in matchingStreetDatas)
            {
                if (streetDataCanBeIncomplete(streetData))
                {
                    AutocompleteGeocoderSuggestion candidateSuggestion = convertStreetDataToSuggestion(streetData);
                    lock (this.sharedLock)
                    {
                        if (!resultIsDuplicate(candidateSuggestion))
                        {
                            filteredStreetDataResults.Add(streetData);
                        }
                    }
                }
                else
                {
                    incompleteStreets.Add(streetData);
                }
            }
            return incompleteStreets;
        }

        /// <summary>
        /// Moves buffered street suggestions that can be parked back into
        /// filteredStreetDataResults, keeping everything else buffered.
        /// </summary>
        private void sendOutstandingResults()
        {
            lock (this.sharedLock)
            {
                List<AutocompleteGeocoderSuggestion> remainingResultsBeforeSending = new List<AutocompleteGeocoderSuggestion>();
                foreach (AutocompleteGeocoderSuggestion suggestion in ResultsBeforeSending)
                {
                    if (suggestion.StreetData != null && streetDataCanBeIncomplete(suggestion.StreetData))
                    {
                        filteredStreetDataResults.Add(suggestion.StreetData);
                    }
                    else
                    {
                        remainingResultsBeforeSending.Add(suggestion);
                    }
                }
                ResultsBeforeSending = remainingResultsBeforeSending;
            }
        }

        /// <summary>
        /// True when no street number was asked for (-1), or when the street has no valid point for
        /// that number. So without a number every street result is parked until cap.
        /// </summary>
        private bool streetDataCanBeIncomplete(StreetData streetData)
        {
            if (queryState.StreetNumber != -1)
            {
                return !streetData.GetPointForNumber(queryState.StreetNumber).IsValid;
            }
            return true;
        }

        /// <summary>
        /// A suggestion is a duplicate if it equals, or is an overlapping same-text region of,
        /// something in ResultsOutputList, or if it equals something still buffered.
        /// </summary>
        private bool resultIsDuplicate(AutocompleteGeocoderSuggestion suggestion)
        {
            return ResultsOutputList.Exists((scood) => (suggestion.Equals(scood) || calculateShouldOverwriteResult(suggestion, scood))) || ResultsBeforeSending.Exists((scos) => suggestion.Equals(scos));
        }

        /// <summary>
        /// When a buffered region overlaps and reads the same, the new one takes its place only if
        /// it is more specific. Either way true is returned, so it isn't appended.
        /// </summary>
        private bool tryOverwriteResult(AutocompleteGeocoderSuggestion suggestion)
        {
            for (int i = 0; i < ResultsBeforeSending.Count; i++)
            {
                if (calculateShouldOverwriteResult(suggestion, ResultsBeforeSending[i]))
                {
                    // For example, level 0 replaces level 2 or -1. A negative new level never
                    // replaces.
                    bool isMoreSpecific = suggestion.RegionLevel >= 0 &&
                        (suggestion.RegionLevel < ResultsBeforeSending[i].RegionLevel || ResultsBeforeSending[i].RegionLevel < 0);
                    if (isMoreSpecific)
                    {
                        ResultsBeforeSending[i] = suggestion;

                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both must be Region results with bounding boxes that intersect and the same ToString
        /// text.
        /// </summary>
        private bool calculateShouldOverwriteResult(AutocompleteGeocoderSuggestion regionSuggestion, AutocompleteGeocoderSuggestion existingSuggestion)
        {

            return regionSuggestion.ResultType == AutocompleteGeocoder.ResultType.Region
                && existingSuggestion.ResultType == AutocompleteGeocoder.ResultType.Region
                && regionSuggestion.BoundingBox != null && existingSuggestion.BoundingBox != null
                && regionSuggestion.BoundingBox.Intersects(existingSuggestion.BoundingBox)
                && regionSuggestion.ToString() == existingSuggestion.ToString();
        }

        /// <summary>
        /// Stops the timer, flushes parked street data and forces onTimerDone(true) to move out all
        /// but the surplus. A negative count marks TooManyResults, and cancellation overrides the
        /// result.
        /// </summary>
        private SearchResult cap(SearchResult searchResult, ref int numberOfResultsRemaining)
        {

            if (outputTimer != null)
            {
                outputTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }
            numberOfResultsRemaining = capResultsObtainedCount(numberOfResultsRemaining);

            // Make it give us all of its timer stuff now.
            onTimerDone(true);

            if (numberOfResultsRemaining < 0)
            {
                searchResult = AutocompleteGeocoder.MergeResultStatus(searchResult, SearchResult.TooManyResults);
            }
            // Results still buffered haven't been handed out, so they go back on the count. For
            // example, -2 with 3 still buffered becomes 1.
            numberOfResultsRemaining += ResultsBeforeSending.Count;
            
            return this.searchProgress.SearchCancelled ? SearchResult.SearchCancelled : searchResult;
        }

        private int capResultsObtainedCount(int numberOfResultsRemaining)
        {
            if (filteredStreetDataResults.Count > 0)
            {
                numberOfResultsRemaining -= this.addStreetDataToProperStructure(filteredStreetDataResults, new RegionSuggestionItem[0], numberOfResultsRemaining, true);
            }
            return numberOfResultsRemaining;
        }

        /// <summary>
        /// userData is false from the output timer and true from cap. Only the forced call
        /// considers every buffered result for moving.
        /// </summary>
        private void onTimerDone(object userData)
        {
            lock (this.sharedLock)
            {
                if (ResultsBeforeSending.Count == 0 || this.searchProgress.SearchCancelled)
                {
                    return;
                }

                // Start out by sorting the bunch together.


                SuggestionRanker.ScoreUnratedSuggestions(ResultsBeforeSending, currentQueryRegionForm, searchCenter);
                // The buffer is ranked before trimming and moving, so the trim below removes the
                // lowest-ranked entries.
                ResultsBeforeSending = SuggestionRanker.SortSuggestions(ResultsBeforeSending);

                bool gettingMoreResults = tensOfSecondsRemaining > 0;
                // For example, a surplus of 5 with maximumToSend 2 removes 3 entries from the end
                // and leaves a surplus of 2.
                if (tensOfSecondsRemaining > maximumToSend)
                {
                    int numberToRemove = tensOfSecondsRemaining - maximumToSend;
                    ResultsBeforeSending.RemoveRange(ResultsBeforeSending.Count - numberToRemove, numberToRemove);
                    tensOfSecondsRemaining = tensOfSecondsRemaining - numberToRemove;
                }

                List<AutocompleteGeocoderSuggestion> resultsToSetSeparately;
                if (!((bool)userData))
                {
                    // On the timer path only ambiguous suggestions move early, and only when a
                    // listener exists.
                    resultsToSetSeparately = ResultsBeforeSending.FindAll((suggestion) => AmbiguousQuery(suggestion) && onResultsChanged != null);
                }
                else
                {
                    resultsToSetSeparately = new List<AutocompleteGeocoderSuggestion>(ResultsBeforeSending);
                }

                Dictionary<int, AutocompleteGeocoderSuggestion> positionsToInsert = new Dictionary<int, AutocompleteGeocoderSuggestion>();
                foreach (AutocompleteGeocoderSuggestion point in resultsToSetSeparately)
                {
                    // Stops once only the surplus remains. For example, 6 buffered with a surplus
                    // of 2 moves at most 4.
                    if (ResultsBeforeSending.Count <= tensOfSecondsRemaining)
                    {
                        break;
                    }
                    // Each moved suggestion is inserted at its ranked position, and that index is
                    // recorded for the partial result.
                    int toMove = SuggestionRanker.FindInsertIndex(point, ResultsOutputList);
                    ResultsOutputList.Insert(toMove, point);
                    positionsToInsert[toMove] = point;
                    ResultsBeforeSending.Remove(point);
                }

                // An emptied buffer while more results were expected cancels the street timeout,
                // so the search callback returns false.
                if (ResultsBeforeSending.Count == 0)
                {
                    if (gettingMoreResults)
                    {
                        clientInfoTimer.Cancelled = true;
                    }
                }

                // The listener gets a partial result even when nothing moved, as long as the
                // buffer wasn't empty.
                AutocompleteGeocoderPartialResult partialResult = new AutocompleteGeocoderPartialResult()
                {
                    Suggestions = positionsToInsert,
                    Query = currentQueryRegionForm.OriginalQuery
                };
                if (onResultsChanged != null)
                {
                    onResultsChanged(partialResult);
                }
            }
        }

        /// <summary>
        /// A suggestion counts as ambiguous when its lowercased name equals the searched text, or
        /// starts with it for a simple query. It must not be a street without a number, and either
        /// its first query word is longer than 2 characters or checkLocation accepts it.
        /// </summary>
        private bool AmbiguousQuery(AutocompleteGeocoderSuggestion suggestion)
        {
            string lowerCaseName = suggestion.Name.ToLower();
            string lowerCaseSearch = (suggestion.SearchedName ?? currentQueryRegionForm.PrimaryQuery).ToLower();
            bool startsWithSearch = lowerCaseName.Equals(lowerCaseSearch) ||
                                    currentQueryRegionForm.IsSimpleQuery && lowerCaseName.StartsWith(lowerCaseSearch);
            bool correctLevel = suggestion.ResultType != AutocompleteGeocoder.ResultType.Street ||
                                suggestion.StreetNumber != -1;
            if (!startsWithSearch || !correctLevel)
            {
                return false;
            }
            bool hasLongFirstWord = suggestion.QueryRegionForm.Words.Count > 0 &&
                                    suggestion.QueryRegionForm.Words[0].Length > 2;
            return hasLongFirstWord || checkLocation(suggestion);
        }

        /// <summary>
        /// True when there is no search center. Otherwise the suggestion's location, or its box
        /// center when the location is Empty, must exist and lie inside FILTERINGRADIUS.
        /// </summary>
        private bool checkLocation(AutocompleteGeocoderSuggestion suggestion)
        {
            LatLon location = suggestion.Location;
            if (location == LatLon.Empty && suggestion.BoundingBox != null)
            {
                location = suggestion.BoundingBox.Center;
            }
            return searchCenter == LatLon.Empty || (
                location != LatLon.Empty && MathUtil.SquaredApproxDistance(searchCenter, location) < FILTERINGRADIUS * FILTERINGRADIUS
                );
        }

        /// <summary>
        /// Region items come first. Each street data is split by connectivity, giving one
        /// suggestion per piece.
        /// </summary>
        private List<AutocompleteGeocoderSuggestion> convertStreetDatasToSuggestions(IEnumerable<StreetData> resultsFromRegions, IEnumerable<RegionSuggestionItem> regionItems)
        {
            List<AutocompleteGeocoderSuggestion> dequeue = new List<AutocompleteGeocoderSuggestion>();
            foreach (RegionSuggestionItem regionItem in regionItems)
            {
                dequeue.Add(convertGeocodeRankToSuggestion(regionItem));
            }

            foreach (StreetData streetData in resultsFromRegions)
            {
                foreach (StreetData subStreetData in streetData.SplitByConnectivity())
                {
                    dequeue.Add(convertStreetDataToSuggestion(subStreetData));
                }
            }

            return dequeue;
        }

        private AutocompleteGeocoderSuggestion convertStreetDataToSuggestion(StreetData streetData)
        {
            LatLon location = LatLon.Empty;
            // Starts from the query's street number; ObtainLocationOfStreet may reset it to -1 and
            // use the whole street's location.
            int locationLevel = queryState.StreetNumber;
            ObtainLocationOfStreet(streetData, ref location, ref locationLevel);
            string postCode = AutocompleteGeocoder.MatchQueryRegionAndPostCode(streetData);
            // Records the split location used by the current pass, with -1 standing for
            // unusedPrimarySplitLocation.
            int numberGivenQuery = currentStreetSearchPrimarySplitLocation >= 0 ? streetSearchPrimarySplitPriorities[currentStreetSearchPrimarySplitLocation] : unusedPrimarySplitLocation; 
            AutocompleteGeocoderSuggestion suggestion = new AutocompleteGeocoderSuggestion()
            {
                ResultType = AutocompleteGeocoder.ResultType.Street,
                Name = streetData.CollatedName,
                StreetNumber = locationLevel,
                IsStreetNameOnly = false,
                Country = this.country,
                AddressConvention = this.queryState.Convention,
                Location = location,
                BoundingBox = null,
                Regions = streetData.Regions,
                Subregions = streetData.Subregions2,
                Suffix = AutocompleteGeocoder.BuildStreetSuffix(this.queryState, postCode, streetData),
                SearchedName = getSearchedString(queryState, streetData),
                PostCode = postCode,
                StreetData = streetData,
                QueryRegionForm = streetData.ParentContext,
                PrimaryQuerySplitLocation = numberGivenQuery
            };
            return suggestion;
        }

        /// <summary>
        /// A number whose point is valid keeps that point. Otherwise the level becomes -1 and the
        /// street's overall location is used, as it is when no number was given.
        /// </summary>
        private static void ObtainLocationOfStreet(StreetData streetData, ref LatLon location, ref int locationLevel)
        {
            if (locationLevel != -1)
            {
                location = streetData.GetPointForNumber(locationLevel);
                if (!location.IsValid)
                {
                    locationLevel = -1;
                }
            }
            if (locationLevel == -1)
            {
                location = streetData.GetLocation();
            }

        }

        /// <summary>
        /// Level 0 is flagged as a city and negative levels as suburbs. The match's Rank is stored
        /// as PrimaryQuerySplitLocation.
        /// </summary>
        private AutocompleteGeocoderSuggestion convertGeocodeRankToSuggestion(RegionSuggestionItem geoCodeRank)
        {
            string locationString = AutocompleteGeocoder.BuildRegionSuffix(geoCodeRank.Name, geoCodeRank.ParentNames, country);
            var result = new AutocompleteGeocoderSuggestion()
            {
                ResultType = AutocompleteGeocoder.ResultType.Region,
                IsCity = geoCodeRank.Level == 0,
                IsSuburb = geoCodeRank.Level < 0,
                Name = geoCodeRank.Name,
                StreetNumber = -1,
                IsStreetNameOnly = false,
                Suffix = locationString,
                Country = this.country,
                AddressConvention = previousQueryRegionForm.Convention,
                Location = geoCodeRank.Location,
                BoundingBox = geoCodeRank.Bounds,
                Regions = geoCodeRank.ParentNames,
                RegionLevel = geoCodeRank.Level,
                SearchedName = getSearchedString(previousQueryRegionForm, null),
                QueryRegionForm = geoCodeRank.Candidate,
                RegionSuggestion = geoCodeRank,
                PrimaryQuerySplitLocation = geoCodeRank.Rank
            };
            return result;
        }

        /// <summary>
        /// Region and postcode suggestions pass null and get the query's primary text; street
        /// suggestions get the street's SearchText.
        /// </summary>
        internal static string getSearchedString(AutocompleteQuery queryRegionForm, StreetData streetData)
        {
            if (streetData == null)
            {
                return queryRegionForm.PrimaryQuery;
            }
            else
            {
                return streetData.SearchText;
            }
        }

        /// <summary>
        /// Reverse geocodes the centroid. If the address's postcode matches the query
        /// case-insensitively, its spelling is used; otherwise the query postcode is uppercased.
        /// </summary>
        private AutocompleteGeocoderSuggestion getPostCodeSuggestion(string postCode, LatLon location)
        {
            Address streetAddress = GeoCoder.ReverseGeoCode(location);
            postCode = streetAddress.PostalCode.ToLower() == postCode.ToLower() ? streetAddress.PostalCode : postCode.ToUpper();
            var suffix = AutocompleteGeocoder.JoinRegionWithPostcode(
                streetAddress.Regions, postCode);
            var suggestion = new AutocompleteGeocoderSuggestion()
            {
                ResultType = AutocompleteGeocoder.ResultType.PostCode,
                StreetNumber = -1,
                Name = postCode,
                PostCode = postCode,
                Country = this.country,
                AddressConvention = this.currentQueryRegionForm.Convention,
                Location = location,
                SearchedName = getSearchedString(currentQueryRegionForm, null),
                Regions = streetAddress.Regions,
                Subregions = streetAddress.SubRegions,
                Suffix = suffix
            };
            return suggestion;
        }

        /// <summary>
        /// Region data built in getRegionResults and carried into the suggestion as
        /// RegionSuggestion. ParentNames starts as an empty array, so Length checks don't hit null
        /// by default.
        /// </summary>
        internal class RegionSuggestionItem
        {
            public string Name;
            public BoundingBox Bounds;
            public LatLon Location;
            public int Level;
            public Country Country;
            public AutocompleteQuery.QueryCandidate Candidate;
            public int RegionId;
            public uint DataSetId;
            public int Rank;
            public string[] ParentNames = new string[0];
        }
    }
}
