using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;
using Support;

namespace Zennetia.SyraLor.Geocoding
{
    public class AutocompleteGeocoder
    {
        internal const string AddressSeparator = ", ";
        internal const int MinimumQueryWords = 2;
        private const double StartFromHintDistance = 0.0;
        private const double MediumSearchDepthSquared = 0.3;
        private const double HighSearchDepthSquared = 2.0;

        public enum ResultType { None, Street, Region, PostCode, MileMarker }

        public enum SearchDepth { Low = 0, Medium = 10, High = 20 }

        [Flags]
        public enum ExcludedResults { StreetsWithoutNumberMatch = 1, Streets = 2, Regions = 4, PostCodes = 8 }

        private static readonly Regex multipleSpacesRegex = new Regex("\\s+", RegexOptions.Compiled);

        #region Public static methods
        /// <summary>
        /// Perform an autocomplete geocoding search against the query.
        /// </summary>
        /// <param name="query">The query to search with.</param>
        /// <param name="country">Country to search within.</param>
        /// <param name="locationHint">The location to use as a hint.</param>
        /// <param name="timeout">The amount of time to wait for results.</param>
        /// <returns>Results</returns>
        public static AutocompleteGeocoderResult Geocode(string query, Country country, LatLon locationHint, TimeSpan timeout)
        {
            return Geocode(new AutocompleteGeocoderArgs(query, country, locationHint, timeout));
        }

        /// <summary>
        /// Perform an autocomplete geocoding search against the query.
        /// </summary>
        /// <param name="query">The query to search with.</param>
        /// <param name="countriesZone">Zone in which countries sit that will be searched within.</param>
        /// <param name="locationHint">The location to use as a hint.</param>
        /// <param name="timeout">The amount of time to wait for results.</param>
        /// <returns>Results</returns>
        public static AutocompleteGeocoderResult Geocode(string query, BoundingBox countriesZone, LatLon locationHint, TimeSpan timeout)
        {
            return Geocode(new AutocompleteGeocoderArgs(query, countriesZone, locationHint, timeout));
        }

        /// <summary>
        /// Perform an autocomplete geocoding search against the query.
        /// </summary>
        /// <param name="query">The query to search with.</param>
        /// <param name="country">Country to search within.</param>
        /// <param name="locationHint">The location to use as a hint.</param>
        /// <param name="timeout">The amount of time to wait for results.</param>
        /// <param name="incrementalResultsCallback">Callback which will be called intermittently so results can be served to a user before all results are complete.</param>
        /// <param name="resultsHint">Provide results that the user may be looking for.</param>
        /// <returns>Results</returns>
        public static AutocompleteGeocoderResult Geocode(string query, Country country, LatLon locationHint, TimeSpan timeout, Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, AutocompleteGeocoderResultsHint resultsHint)
        {
            return Geocode(new AutocompleteGeocoderArgs(query, country, locationHint, timeout, incrementalResultsCallback, resultsHint));
        }

        /// <summary>
        /// Perform an autocomplete geocoding search against the query.
        /// </summary>
        /// <param name="query">The query to search with.</param>
        /// <param name="countriesZone">Zone in which countries sit that will be searched within.</param>
        /// <param name="locationHint">The location to use as a hint.</param>
        /// <param name="timeout">The amount of time to wait for results.</param>
        /// <param name="incrementalResultsCallback">Callback which will be called intermittently so results can be served to a user before all results are complete.</param>
        /// <param name="resultsHint">Provide results that the user may be looking for.</param>
        /// <returns>Results</returns>
        public static AutocompleteGeocoderResult Geocode(string query, BoundingBox countriesZone, LatLon locationHint, TimeSpan timeout, Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, AutocompleteGeocoderResultsHint resultsHint)
        {
            return Geocode(new AutocompleteGeocoderArgs(query, countriesZone, locationHint, timeout, incrementalResultsCallback, resultsHint));
        }

        /// <summary>
        /// Perform an autocomplete geocoding search against the query.
        /// </summary>
        /// <param name="args">Geocoding arguments</param>
        /// <returns>Results</returns>
        public static AutocompleteGeocoderResult Geocode(AutocompleteGeocoderArgs args)
        {
            // The arguments are cloned because the search changes them, for example by adding
            // excluded result types and setting CountriesZone. The caller's object is left as it
            // was.
            return RunSearch(args.Clone(), appState);
        }

        /// <summary>
        /// One context is shared by every call in the process. Cancel, or any timeout, therefore
        /// aborts all local searches in progress, not only one.
        /// </summary>
        private static GeocodeContext appState = new GeocodeContext();

        public static void Cancel()
        {
            // A remote search cannot be cancelled, so this throws rather than leaving the caller
            // believing the search was stopped.
            if (Repository.CurrentThreadIsRemote)
                throw new NotImplementedException("Cannot cancel a remote AutocompleteGeocoder search");
            appState.AbortRequested();
        }
        #endregion

        #region Geocoding main internal methods
        /// <summary>
        /// Performs the geocode based on which repository is current for this thread.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static AutocompleteGeocoderResult RunSearch(AutocompleteGeocoderArgs args, GeocodeContext context)
        {
            // The limit is used as a divisor basis and as a slice length further down, so zero or
            // a negative value is rejected up front.
            if (args.ResultsLimit <= 0)
                throw new ArgumentOutOfRangeException("Results limit must be greater than zero");
            if (args.Countries == null || args.Countries.Length == 0)
            {
                // When neither countries nor a zone is given, an empty zone is set here. Country
                // selection falls back to every repository country when the zone is not valid.
                if (args.CountriesZone == null) args.CountriesZone = new BoundingBox() { P1 = LatLon.Empty, P2 = LatLon.Empty };
            }

            if (Repository.CurrentThreadIsRemote)
                return GeocodeRemote(Repository.CurrentThreadRepository as GeoStreamRepository, args);

            LocalRepository repo = Repository.CurrentThreadRepository as LocalRepository;
            // With no countries loaded there is nothing to search, so the call completes at once
            // with an empty result rather than going into the search.
            if (repo.Countries.Length == 0)
            {
                return new AutocompleteGeocoderResult()
                       	{
                       		Status = SearchResult.SearchCompleted,
                       		Suggestions = new AutocompleteGeocoderSuggestion[] {}
                       	};
            }
            GeocodeContext.CancelFlag cancelFlag = context.CreateCancelFlag();
            // A zero Timeout means the search runs on the calling thread with no timer thread at
            // all, so it is bounded only by Cancel or by finishing.
            if (args.Timeout == TimeSpan.Zero)
            {
                return GeocodeWithTimeout(repo, args, cancelFlag);
            }
            else
            {
                var result = GeocodeWithCustomTimeout(repo, args, context, cancelFlag);
                return result;
            }
        }

        /// <summary>
        /// Performs the same function as Geocode where a repository has already been chosen, but this one requests the geocode from the geocoder api.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static AutocompleteGeocoderResult GeocodeRemote(GeoStreamRepository repo, AutocompleteGeocoderArgs args)
        {
            // The remote call returns one finished result, so incremental callbacks and previous
            // results cannot be passed through. They are refused rather than silently ignored.
            if (args.IncrementalResultsCallback != null)
                throw new NotImplementedException("Incremental results callback not supported when using a GeoStreamRepository");
            if (args.ResultsHint != null)
                throw new NotImplementedException("Results hint not supported when using a GeoStreamRepository");

            object[] remoteArgs;

            // Older services only accept the individual arguments
            Version remoteVersion = new Version(repo.ServerVersion);
            // Servers at or above the minimum version take the whole argument object. Older ones
            // take positional arguments, which carry only query, country or zone, hint and
            // timeout; the other settings are not sent to them.
            if (remoteVersion >= AutocompleteGeocoderArgs.MinSerializableVersion) remoteArgs = new object[] { args };
            else if (args.CountriesZone != null) remoteArgs = new object[] { args.Query, args.CountriesZone, args.LocationHint, args.Timeout };
            else remoteArgs = new object[] { args.Query, args.Country, args.LocationHint, args.Timeout };

            return (AutocompleteGeocoderResult)repo.Invoke("autocompletegeocoder.ashx", "Geocode", remoteArgs);
        }

        /// <summary>
        /// Performs the geocode where a timeout has been specified.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <param name="cancelFlag"></param>
        /// <returns></returns>
        private static AutocompleteGeocoderResult GeocodeWithCustomTimeout(LocalRepository repo, AutocompleteGeocoderArgs args, GeocodeContext context, GeocodeContext.CancelFlag cancelFlag)
        {
            bool hasReachedTimeout = false;
            AutocompleteGeocoderResult result;
            var thread = new Thread(delegate()
            {
                try
                {
                    // Sleeps on a separate background thread for the whole timeout. If the search
                    // ends first, the thread is aborted while asleep, and ResetAbort lets it exit
                    // quietly.
                    Thread.Sleep((int)args.Timeout.TotalMilliseconds);
                    // The flag is set before the abort request, so the caller sees it as soon as
                    // the search is halted by this timeout.
                    hasReachedTimeout = true;
                    // Setting the shared context's abort request stops every search using this
                    // context, not only the one this timer belongs to.
                    context.AbortRequested(); // Abort any geocoding in progress
                }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
            }) {Name = "AutocompleteGeocoder Timeout Thread", IsBackground = true, Priority = ThreadPriority.Normal};
            thread.Start();
            result = GeocodeWithTimeout(repo, args, cancelFlag);
            // Aborting and then joining makes sure the timer thread has finished before
            // hasReachedTimeout is read, so it cannot fire after the result has been returned.
            thread.Abort();
            thread.Join();
            // Timeout overrides whatever status the search itself reported, including a
            // cancellation caused by this timer's own abort request.
            if (hasReachedTimeout) result.Status = SearchResult.Timeout;
            // A cancelled search returns no suggestions at all, even partial ones. A search that
            // timed out keeps what it had found.
            if (result.Status == SearchResult.SearchCancelled)
                result.Suggestions = new AutocompleteGeocoderSuggestion[] { };
            return result;
        }

        /// <summary>
        /// Performs the geocoding operations on the calling thread.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="args"></param>
        /// <param name="cancelFlag"></param>
        /// <returns></returns>
        private static AutocompleteGeocoderResult GeocodeWithTimeout(LocalRepository repo, AutocompleteGeocoderArgs args, GeocodeContext.CancelFlag cancelFlag)
        {
            var parsedQuery = new AutocompleteQuery(args.Query);
            var countries = GetCountriesAsync(repo, parsedQuery, args, out var countryFromHint);

            // A query parsed as a street excludes regions and postcodes, and one parsed as a
            // region excludes streets and postcodes. These flags are added to the caller's
            // exclusions, never removed from them.
            if (parsedQuery.SuggestionType == ResultType.Street) args.ExcludedResultTypes |= (ExcludedResults.Regions | ExcludedResults.PostCodes);
            else if (parsedQuery.SuggestionType == ResultType.Region) args.ExcludedResultTypes |= (ExcludedResults.Streets | ExcludedResults.PostCodes);

            var outputResults = new List<AutocompleteGeocoderSuggestion>();
            var finalResult = GetLocationHintSuggestionsAsync(outputResults, args.ResultsHint, args.Query, repo, ref countries, args.LocationHint, args.IncrementalResultsCallback, args.ResultsLimit, args.ExcludedResultTypes);
            // A non-null result means the earlier suggestions already filled the limit or left no
            // countries to search, so no new search is run.
            if (finalResult != null) return finalResult;

            // Records how many results came from the earlier suggestions before any new searching
            // adds to the list; the street search is given this count.
            int hintResultCount = outputResults.Count;

            // Search for the text in each country narrowing down when we've found the matches needed
            var completeSearchResult = SearchForTextInAllCountriesAsync(repo, args, parsedQuery, ref countries, outputResults);

            // Split the remaining countries into searches per region
            var searchMoreQueue = GetSearchIterationsAsync(repo, args, cancelFlag, parsedQuery, outputResults, countries, countryFromHint);
            var finalQueryQueue = new List<RegionSuggestionHolder>();

            // Continue the search until we gather enough results
            bool stillKeepTrying = true;
            while (stillKeepTrying)
            {
                // Shares the results still missing evenly across the queued region searches,
                // rounding up. With a limit of 10, 3 results already found and 4 searches queued,
                // each search may add Math.Ceiling(7 / 4.0) = 2 results.
                int currentResultLimit = (int)Math.Ceiling((args.ResultsLimit - outputResults.Count) / (double)searchMoreQueue.Count);
                foreach (var searchMoreQuery in searchMoreQueue)
                {
                    // The country from the location hint may use all the remaining results
                    int allowedResults = searchMoreQuery.Country == countryFromHint ? args.ResultsLimit - outputResults.Count : currentResultLimit;
                    // Whatever share a search is given, it never exceeds the slots still free,
                    // because earlier searches in the same pass may already have filled part of
                    // the list.
                    allowedResults = Math.Min(allowedResults, args.ResultsLimit - outputResults.Count);

                    // Once the list is full, the rest of the queue in this pass is skipped. Any
                    // searches left unqueued are dropped, because only searches that returned
                    // TooManyResults are queued again.
                    if (allowedResults <= 0)
                    {
                        // Leaving the pass here does not drop the searches already queued for
                        // another pass.
                        break;
                    }

                    // Each search is given the number of slots still free at the moment it starts,
                    // not its even share, so it can see how much room is left overall.
                    searchMoreQuery.MaximumToSend = args.ResultsLimit - outputResults.Count;
                    var result = SearchIterationForCountry(searchMoreQuery, args, outputResults, allowedResults, hintResultCount);
                    // A search that found more matches than it was allowed to add is queued for
                    // another pass with a fresh share. Its status is not merged here; a leftover
                    // queue is merged as TooManyResults only when looping stops.
                    if (result == SearchResult.TooManyResults)
                        finalQueryQueue.Add(searchMoreQuery);
                    else
                    {
                        completeSearchResult = MergeResultStatus(completeSearchResult, result);
                        // Cancellation stops the pass at once. The loop condition below also
                        // checks for it, so no further pass starts.
                        if (completeSearchResult == SearchResult.SearchCancelled)
                            break;
                    }
                }
                // Only the searches that overflowed carry into the next pass, so each pass works
                // on a shorter queue and the loop ends when the queue is empty.
                searchMoreQueue = finalQueryQueue;
                finalQueryQueue = new List<RegionSuggestionHolder>();

                // Continue trying if more results are needed and the user hasn't cancelled
                stillKeepTrying = searchMoreQueue.Count > 0 && args.ResultsLimit > outputResults.Count && !(completeSearchResult == SearchResult.SearchCancelled);

                // Searches that were left over mean there were more results than returned
                if (!stillKeepTrying && searchMoreQueue.Count > 0)
                {
                    completeSearchResult = MergeResultStatus(completeSearchResult, SearchResult.TooManyResults);
                }
            }

            // Cap the results to the appropriate length
            if (outputResults.Count > args.ResultsLimit) outputResults = outputResults.GetRange(0, args.ResultsLimit);

            // Return result
            return new AutocompleteGeocoderResult()
                       {
                           Suggestions = outputResults.ToArray(),
                           Status = completeSearchResult,
                       };
        }

        #region GeocodeWithTimeout sub-methods
        /// <summary>
        /// Compares two search results, to return the result which was most significant.
        /// SearchCancelled and Timeout will override other results, otherwise TooManyResults will override TooGeneric and SearchCompleted.
        /// </summary>
        /// <param name="result1"></param>
        /// <param name="result2"></param>
        /// <returns></returns>
        internal static SearchResult MergeResultStatus(SearchResult result1, SearchResult result2)
        {
            // The order of this array sets precedence, from lowest to highest. Reordering it
            // changes which status wins a merge.
            SearchResult[] significance = new SearchResult[] { SearchResult.SearchCompleted, SearchResult.TooGeneric, SearchResult.TooManyResults, SearchResult.Timeout, SearchResult.SearchCancelled };
            // FindIndex returns -1 for any status not listed, such as Searching. That status
            // therefore never wins a merge against a listed one.
            int index1 = Array.FindIndex(significance, result => result == result1);
            int index2 = Array.FindIndex(significance, result => result == result2);
            // If both statuses are unlisted, the index is -1 and reading the array throws.
            return significance[Math.Max(index1, index2)];
        }

        /// <summary>
        /// Normalizes text, collapsing whitespace and the separators between address parts.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static string NormalizeQuery(string text)
        {
            // Trims, then normalizes, then collapses whitespace runs to one space, and only then
            // replaces the ", " separator with ",". If the order changed, a separator followed by
            // several spaces would no longer match.
            var normalizedText = StringUtil.Normalize(text.Trim());
            normalizedText = multipleSpacesRegex.Replace(normalizedText, " ");
            return normalizedText.Replace(AddressSeparator, ",");
        }

        /// <summary>
        /// The squared distance from a point to the closest point of a BoundingBox (or double.MaxValue if there is no point or box)
        /// </summary>
        /// <param name="bcrArea"></param>
        /// <param name="center"></param>
        /// <returns></returns>
        internal static double DistanceToBox(BoundingBox bcrArea, LatLon center)
        {
            // An empty hint point or a missing box returns double.MaxValue, so when regions are
            // sorted by distance such regions go to the end.
            if (center.Equals(LatLon.Empty) || bcrArea == null) return double.MaxValue;
            LatLon closestPoint = bcrArea.GetBottomLeftOrTopRightClosestPoint(center);
            return MathUtil.SquaredApproxDistance(center, closestPoint);
        }

        /// <summary>
        /// Determines whether the region part of a query candidate matches one of the postcodes of the street.
        /// </summary>
        /// <param name="queryFormMatch"></param>
        /// <param name="streetData"></param>
        /// <returns></returns>
        internal static bool MatchesPostcode(AutocompleteQuery.QueryCandidate queryFormMatch, StreetData streetData)
        {
            // An empty Label counts as a match, so candidates with no postcode part never filter
            // out a street.
            return String.IsNullOrEmpty(queryFormMatch.Label) || !String.IsNullOrEmpty(FindMatchingPostcode(queryFormMatch, streetData));
        }

        /// <summary>
        /// Gets the postcode caption of a street, either the one matching its query candidate or its only postcode.
        /// </summary>
        /// <param name="streetData"></param>
        /// <returns></returns>
        internal static string MatchQueryRegionAndPostCode(StreetData streetData)
        {
            string match = FindMatchingPostcode(streetData.ParentContext, streetData);
            string region = match;
            // A street with exactly one postcode still gets a caption even when nothing in the
            // query matched it. With several postcodes there is no caption unless one matched.
            if (region == null && streetData.Postcodes.Length == 1) 
            {
                region = PostcodeLookup.LookupFieldAt(streetData.FileId, streetData.Country, streetData.Postcodes[0], streetData.Index, streetData.Names);
            }
            return region;
        }

        /// <summary>
        /// Determines whether a query candidate matches the postcode of a street or the region of a region suggestion.
        /// </summary>
        /// <param name="queryForm"></param>
        /// <param name="suggestion"></param>
        /// <param name="repo"></param>
        /// <returns></returns>
        private static bool TrySubstringPartialMatch(AutocompleteQuery.QueryCandidate queryForm, AutocompleteGeocoderSuggestion suggestion, LocalRepository repo)
        {
            if (suggestion.StreetData != null)
            {
                return MatchesPostcode(queryForm, suggestion.StreetData);
            }

            // Suggestions that are neither streets nor regions, such as postcodes and mile
            // markers, always pass here.
            return suggestion.ResultType != ResultType.Region || MatchesRegion(queryForm, suggestion, repo, false);
        }

        /// <summary>
        /// Determines whether the single query word may still complete to another subregion of the street.
        /// </summary>
        /// <param name="words"></param>
        /// <param name="suggestion"></param>
        /// <returns></returns>
        private static bool HasAvailableSubquery(List<string> words, AutocompleteGeocoderSuggestion suggestion)
        {
            if (suggestion.ResultType == ResultType.Street && words.Count == 1
                && suggestion.StreetData != null && suggestion.StreetData.SubregionSets.Length > 0)
            {
                string prefix = words[0];
                string subregion = suggestion.Subregions.Length > 0 ? suggestion.Subregions[0] : null;

                // Only the first subregion set is checked. The subregion the suggestion already
                // shows is skipped, so true means the single word could still complete to a
                // different one.
                if (ArrayUtils.Any<string>(suggestion.StreetData.SubregionSets[0], x => x != subregion && NormalizeQuery(x).StartsWith(prefix)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether a suggestion matches the query within any of the given regions.
        /// </summary>
        /// <param name="suggestion"></param>
        /// <param name="query"></param>
        /// <param name="regions"></param>
        /// <returns></returns>
        private static bool PostCodeMatchesRegionCompletion(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, RegionLookup[] regions)
        {
            // Queries shorter than two characters never match.
            if (query.PrimaryQuery.Length < 2)
            {
                return false;
            }

            // A number is required when the suggestion has one or uses the street-number-last
            // convention. In that case a number that differs from the query's rules the suggestion
            // out.
            bool requiresStreetNumberMatch = (suggestion.StreetNumber != -1 || suggestion.AddressConvention == AddressConvention.StreetNumLast);
            if (suggestion.StreetNumber != query.StreetNumber && requiresStreetNumberMatch)
            {
                return false;
            }

            return ArrayUtils.Any<RegionLookup>(regions, region => FormMatchesCandidate(suggestion, query, region));
        }

        /// <summary>
        /// Determines whether an intersection suggestion has lost its region match with the current query candidate.
        /// </summary>
        /// <param name="suggestion"></param>
        /// <param name="queryFormMatch"></param>
        /// <param name="oldQueryMatchesRegions"></param>
        /// <returns></returns>
        private static bool ThisAddressMatchesIntersectionAndPostcode(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery.QueryCandidate queryFormMatch, bool oldQueryMatchesRegions)
        {
            if (suggestion.StreetNumber == -1 
                && suggestion.Subregions != null 
                && suggestion.Subregions.Length > 0)
            {
                bool containsRegions = ContainsAllTokens(queryFormMatch.Words, new string[0], suggestion.Regions, suggestion.Country);
                // True only when the old query's words were all covered by the regions and the
                // current candidate's words are not, meaning an intersection has lost its region
                // match.
                if (oldQueryMatchesRegions && !containsRegions)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether a suggestion matches the street or region names expanded from a query within a region.
        /// </summary>
        /// <param name="suggestion"></param>
        /// <param name="query"></param>
        /// <param name="region"></param>
        /// <returns></returns>
        private static bool FormMatchesCandidate(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query, RegionLookup region)
        {
            List<DrillDownIndex.DrillDownMatch> streetMatches;
            Set<DrillDownIndex.DrillDownMatch> nameMatches;
            region.ExpandStreetNames(query, out streetMatches, out nameMatches);
            string normalizedName = NormalizeQuery(suggestion.Name);

            if (suggestion.StreetData != null)
            {
                string[] searchNames = ArrayUtils.ConvertAll<DrillDownIndex.DrillDownMatch, string>(nameMatches, match => match.Text);
                // The street check takes whether any street match exists. The same search names
                // are set every time, so this is really a check for an empty list followed by
                // HasMatch.
                bool streetMatched = ArrayUtils.Any<DrillDownIndex.DrillDownMatch>(streetMatches, match =>
                {
                    // SetSearchNames changes the StreetData of the suggestion being tested, so
                    // this test has a side effect on that suggestion.
                    suggestion.StreetData.SetSearchNames(searchNames);
                    return suggestion.StreetData.HasMatch;
                });
                if (!streetMatched)
                {
                    return false;
                }
            }

            if (suggestion.ResultType == ResultType.PostCode)
            {
                // Postcodes are compared case-insensitively and must be equal in full. A query
                // with no postcode part never matches a postcode suggestion.
                return query.PrimaryQueryPostCode != null && suggestion.PostCode.ToLower() == query.PrimaryQueryPostCode.ToLower();
            }

            return ArrayUtils.Any<DrillDownIndex.DrillDownMatch>(nameMatches, match =>
            {
                // For a simple query, an exact name may match at the start of any word, so partial
                // typing still matches. Otherwise the name must match on whole-word boundaries.
                if (query.IsSimpleQuery && match.IsExact)
                {
                    return normalizedName.StartsWith(match.Text) || normalizedName.IndexOf(" " + match.Text) >= 0;
                }
                return normalizedName.Equals(match.Text)
                       || normalizedName.EndsWith(" " + match.Text)
                       || normalizedName.StartsWith(match.Text + " ")
                       || normalizedName.IndexOf(" " + match.Text + " ") >= 0;
            });
        }

        /// <summary>
        /// Builds the suggestions that still apply from a previous result, and narrows the countries still to be searched.
        /// </summary>
        /// <param name="hint"></param>
        /// <param name="query"></param>
        /// <param name="repo"></param>
        /// <param name="countries"></param>
        /// <param name="locationHint"></param>
        /// <returns></returns>
        private static List<AutocompleteGeocoderSuggestion> GetHintSuggestions(AutocompleteGeocoderResultsHint hint, string query, LocalRepository repo, ref List<Country> countries, LatLon locationHint)
        {
            var hintSuggestions = new List<AutocompleteGeocoderSuggestion>();
            var parsedQueries = new Dictionary<Country, AutocompleteQuery>();
            var queryChanged = new Dictionary<AddressConvention, bool>();
            bool hasSubregionCompletion = false;

            foreach (var suggestion in hint.Suggestions)
            {
                if (countries.Contains(suggestion.Country))
                {
                    // The old query is parsed again for every suggestion, because each parse
                    // depends on the suggestion's country.
                    var oldQuery = new AutocompleteQuery(hint.Query, repo, suggestion.Country);
                    if (!parsedQueries.ContainsKey(suggestion.Country))
                    {
                        var newQuery = new AutocompleteQuery(query, repo, suggestion.Country);
                        parsedQueries[suggestion.Country] = newQuery;
                        // The change flag is keyed by address convention but is only set for the
                        // first country seen. A later country with the same convention reuses that
                        // flag.
                        queryChanged[suggestion.AddressConvention] = !newQuery.PrimaryQuery.Equals(oldQuery.PrimaryQuery) || !(newQuery.IsSimpleQuery == oldQuery.IsSimpleQuery);
                        // If either query has a search radius, or the street number changed, the
                        // earlier suggestions are unreliable. Only what was gathered so far is
                        // returned, and countries are not trimmed.
                        if (newQuery.HasSearchRadius || oldQuery.HasSearchRadius || newQuery.StreetNumber != oldQuery.StreetNumber)
                        {
                            return hintSuggestions;
                        }
                    }

                    var fullQuery = new AutocompleteQuery(parsedQueries[suggestion.Country]);
                    var splitQuery = fullQuery;
                    // The split position is used only when the current query start is long enough
                    // to contain it. Otherwise the whole query is matched.
                    if (suggestion.PrimaryQuerySplitLocation >= 0 && fullQuery.QueryStart.Length > suggestion.PrimaryQuerySplitLocation)
                    {
                        splitQuery = fullQuery.SplitAt(suggestion.PrimaryQuerySplitLocation);
                    }

                    bool regionMatches = !queryChanged[suggestion.AddressConvention] || PostCodeMatchesRegionCompletion(suggestion, splitQuery, repo.GetAcceptableSubregions(suggestion.Country));

                    bool queryDiverged;
                    if (suggestion.StreetNumber == -1 && suggestion.Subregions != null && suggestion.Subregions.Length > 0)
                    {
                        // An intersection-type suggestion stays only while the word count has not
                        // grown and the new text still starts with the old text. Adding a word
                        // discards it.
                        int wordCount = query.Trim().Split(new char[] { ' ' }).Length;
                        if (wordCount <= hint.Query.Trim().Split(new char[] { ' ' }).Length)
                        {
                            queryDiverged = !query.StartsWith(hint.Query);
                        }
                        else
                        {
                            queryDiverged = true;
                        }
                    }
                    else
                    {
                        queryDiverged = false;
                    }

                    if (regionMatches && !queryDiverged)
                    {
                        bool oldQueryMatchesRegions = ArrayUtils.Any<AutocompleteQuery.QueryCandidate>(oldQuery.suggestions, candidate => ContainsAllTokens(candidate.Words, new string[0], suggestion.Regions, suggestion.Country));
                        foreach (var candidate in splitQuery.suggestions)
                        {
                            bool containsTokens = ContainsAllTokens(candidate.Words, suggestion.Subregions ?? new string[0], suggestion.Regions, suggestion.Country);
                            bool candidateMatches = TrySubstringPartialMatch(candidate, suggestion, repo);
                            if (containsTokens && candidateMatches && !ThisAddressMatchesIntersectionAndPostcode(suggestion, candidate, oldQueryMatchesRegions))
                            {
                                // The clone is changed, not the hint's own suggestion, so the
                                // caller's hint keeps its original data.
                                var match = suggestion.Clone();
                                match.QueryRegionForm = candidate;
                                if (match.StreetData != null)
                                {
                                    match.StreetData.ParentContext = candidate;
                                    match.PostCode = MatchQueryRegionAndPostCode(match.StreetData);
                                }
                                match.Suffix = BuildRegionName(match, splitQuery);
                                match.SearchedName = RegionSuggestionHolder.DetermineSearchedName(splitQuery, suggestion.StreetData);
                                // A split position at or past the end of the trimmed query start
                                // no longer splits anything, so it is cleared to -1.
                                if (fullQuery.QueryStart.Trim().Length <= match.PrimaryQuerySplitLocation)
                                {
                                    match.PrimaryQuerySplitLocation = -1;
                                }
                                SuggestionRanker.ScoreSuggestion(match, splitQuery, locationHint);
                                hintSuggestions.Add(match);
                                // Only the first matching candidate is used, so each earlier
                                // suggestion appears at most once.
                                break;
                            }

                            if (HasAvailableSubquery(candidate.Words, suggestion))
                            {
                                hasSubregionCompletion = true;
                            }
                        }
                    }
                }
            }

            if (!hasSubregionCompletion)
            {
                // Countries are only trimmed when no suggestion could still complete to another
                // subregion; otherwise every country would need searching again.
                countries = TrimOldCountriesThatAreTooGenericForRegionSearching(hint, query, repo, countries, parsedQueries);
            }
            return hintSuggestions;
        }

        /// <summary>
        /// Keeps only the countries where the previous suggestions no longer cover the current query.
        /// </summary>
        /// <param name="oldSuggestions"></param>
        /// <param name="query"></param>
        /// <param name="repo"></param>
        /// <param name="countries"></param>
        /// <param name="parsedQueries"></param>
        /// <returns></returns>
        private static List<Country> TrimOldCountriesThatAreTooGenericForRegionSearching(AutocompleteGeocoderResultsHint oldSuggestions, string query, LocalRepository repo, List<Country> countries, Dictionary<Country, AutocompleteQuery> parsedQueries)
        {
            // Keep every country unless the previous search completed and the query extends it
            if (oldSuggestions.Status != SearchResult.SearchCompleted || !query.StartsWith(oldSuggestions.Query))
            {
                // If the previous search did not complete, or the query no longer extends the old
                // one, the earlier results cannot show what a country holds, so every country is
                // kept.
                return countries;
            }

            var trimmedCountries = new List<Country>();

            foreach (var country in countries)
            {
                var parsedQuery = parsedQueries.ContainsKey(country) 
                    ? parsedQueries[country] 
                    : new AutocompleteQuery(query, repo, country);
                var oldParsedQuery = new AutocompleteQuery(oldSuggestions.Query, repo, country);

                // A query with a search radius always keeps the country, because radius queries
                // are not reused from earlier results.
                bool keepCountry = parsedQuery.HasSearchRadius;
                if (!keepCountry)
                {
                    bool streetNumberChanged = !(parsedQuery.StreetNumber == oldParsedQuery.StreetNumber);
                    bool textChanged = parsedQuery.PrimaryQueryPostCode != oldParsedQuery.PrimaryQueryPostCode || !HasSameQueryTexts(parsedQuery, oldParsedQuery);
                    bool regionTypeChanged = !(parsedQuery.SuggestionType == oldParsedQuery.SuggestionType);

                    bool wordsAdded;
                    // When the new primary text does not start with the old one, it counts as
                    // words added, which keeps the country.
                    if (parsedQuery.PrimaryQuery.StartsWith(oldParsedQuery.PrimaryQuery))
                    {
                        int wordCount = parsedQuery.PrimaryQuery.Trim().Split(new char[] { ' ' }).Length;
                        wordsAdded = wordCount > oldParsedQuery.PrimaryQuery.Trim().Split(new char[] { ' ' }).Length;
                    }
                    else
                    {
                        wordsAdded = true;
                    }

                    bool hasIntersection = ArrayUtils.Exists<AutocompleteGeocoderSuggestion>(oldSuggestions.Suggestions, x => x.Country == country && x.StreetNumber == -1 && x.Subregions != null && x.Subregions.Length > 0);
                    // A country is dropped only when nothing changed that would bring new matches,
                    // so its earlier suggestions stand in for a new search.
                    keepCountry = wordsAdded || streetNumberChanged || textChanged || regionTypeChanged || hasIntersection;
                }

                if (keepCountry)
                {
                    trimmedCountries.Add(country);
                }
            }

            return trimmedCountries;
        }

        /// <summary>
        /// Determines whether two queries contain the same texts after their first word.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private static bool HasSameQueryTexts(AutocompleteQuery first, AutocompleteQuery second)
        {
            // IndexOf returns -1 for a one-word query, so the split then uses -1; only the texts
            // after the first word are compared.
            first = first.SplitAt(first.PrimaryQuery.IndexOf(' '));
            second = second.SplitAt(second.PrimaryQuery.IndexOf(' '));
            Set<string> firstTexts = first.AllTexts;
            Set<string> secondTexts = second.AllTexts;
            // Equal counts plus a subset test means the two sets are equal.
            return firstTexts.Count == secondTexts.Count && firstTexts.HasSubset(secondTexts);
        }

        /// <summary>
        /// Builds the text that follows the name of a suggestion.
        /// </summary>
        /// <param name="suggestion"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        private static string BuildRegionName(AutocompleteGeocoderSuggestion suggestion, AutocompleteQuery query)
        {
            if (suggestion.ResultType == ResultType.Street)
            {
                return BuildStreetSuffix(query, suggestion.PostCode, suggestion.StreetData);
            }
            else if (suggestion.ResultType == ResultType.Region)
            {
                return BuildRegionSuffix(suggestion.Name, suggestion.Regions, suggestion.Country);
            }
            else if (suggestion.ResultType == ResultType.PostCode)
            {
                return JoinRegionWithPostcode(suggestion.Regions, suggestion.PostCode);
            }

            return String.Empty;
        }

        /// <summary>
        /// Determines whether the locality of a query candidate lies in the region of a suggestion.
        /// </summary>
        /// <param name="queryFormMatch"></param>
        /// <param name="suggestion"></param>
        /// <param name="repo"></param>
        /// <param name="allowAlternativeGeography"></param>
        /// <returns></returns>
        internal static bool MatchesRegion(AutocompleteQuery.QueryCandidate queryFormMatch, AutocompleteGeocoderSuggestion suggestion, LocalRepository repo, bool allowAlternativeGeography)
        {
            var matchedSubregion = ArrayUtils.Find<RegionLookup>(repo.GetAcceptableSubregions(suggestion.Country), r => r.DataSetId == suggestion.RegionSuggestion.DataSetId);
            return MatchesRegion(queryFormMatch, suggestion.RegionSuggestion, matchedSubregion, allowAlternativeGeography);
        }

        /// <summary>
        /// Determines whether the locality of a query candidate lies in the region of a suggestion.
        /// </summary>
        /// <param name="queryFormMatch"></param>
        /// <param name="suggestion"></param>
        /// <param name="matchedSubregion"></param>
        /// <param name="allowAlternativeGeography"></param>
        /// <returns></returns>
        internal static bool MatchesRegion(AutocompleteQuery.QueryCandidate queryFormMatch, RegionSuggestionHolder.RegionSuggestionItem suggestion, RegionLookup matchedSubregion, bool allowAlternativeGeography)
        {
            if (!String.IsNullOrEmpty(queryFormMatch.Locality))
            {
                if (matchedSubregion == null)
                {
                    return false;
                }

                Set<int> homeRegions = matchedSubregion.GetPostcodeRegions(queryFormMatch.Locality, true);
                // The alternative regions are looked up only when allowAlternativeGeography is
                // true; when it is false the set is left empty.
                Set<int> altRegions = allowAlternativeGeography ? matchedSubregion.GetPostcodeRegions(queryFormMatch.Locality, false) : new Set<int>();

                if (!homeRegions.Contains(suggestion.RegionId) && !altRegions.Contains(suggestion.RegionId))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Country determination

        /// <summary>
        /// Gets the countries to search, ordered by the location hint and the query.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="query"></param>
        /// <param name="args"></param>
        /// <param name="countryFromHint"></param>
        /// <returns></returns>
        private static List<Country> GetCountriesAsync(LocalRepository repo, AutocompleteQuery query, AutocompleteGeocoderArgs args, out Country countryFromHint)
        {
            var countries = new List<Country>();
            
            // A valid zone takes precedence over an explicit list of countries. The list keeps the
            // repository's order, not the caller's.
            if (args.CountriesZone != null && args.CountriesZone.IsValid) countries.AddRange(repo.GetCountriesIn(args.CountriesZone));
            else if (args.Countries != null && args.Countries.Length > 0) countries.AddRange(ArrayUtils.FindAll(repo.Countries, country => ArrayUtils.Contains(args.Countries, country)));
            else countries.AddRange(repo.Countries);
            
            SortCountries(ref countries, query, args, out countryFromHint);
            return countries;
        }

        /// <summary>
        /// Determines the country of the location hint and adjusts the order of the list of countries to search in based on what the user has already typed.
        /// </summary>
        /// <param name="countries"></param>
        /// <param name="query"></param>
        /// <param name="args"></param>
        /// <param name="countryFromHint"></param>
        private static void SortCountries(ref List<Country> countries, AutocompleteQuery query, AutocompleteGeocoderArgs args, out Country countryFromHint)
        {
            if (countries.Count == 0)
            {
                countryFromHint = Country.Unknown;
                return;
            }

            countryFromHint = Country.Unknown;
            var locationHint = args.LocationHint;

            // Try to get the country from the GeoCoder based on the location
            if (locationHint.IsValid)
            {
                Address result = GeoCoder.ReverseGeoCode(locationHint);

                // The hint's country is moved to the front only if it is among the allowed
                // countries.
                if (result != null && result.Country != Country.Unknown && countries.Contains(result.Country))
                {
                    countryFromHint = result.Country;
                    
                    // Put the country at the front of countries
                    countries.Remove(result.Country);
                    countries.Insert(0, result.Country);
                }
            }

            var normalizedHint = !query.HasSearchRadius && query.PrimarySuggestion.Words.Count > 0
                ? StringUtil.Normalize(query.PrimarySuggestion.Words[query.PrimarySuggestion.Words.Count - 1])
                : String.Empty;

            // If the last word of the query is a country name, only search that country
            if (normalizedHint.Length >= 2)
            {
                // An exact country name as the last word limits the search to that one country,
                // even if the hint's country was moved to the front.
                int exactMatch = countries.FindIndex(c => normalizedHint == StringUtil.Normalize(CountryToString.ToString(c)));
                if (exactMatch >= 0)
                {
                    countries = countries.GetRange(exactMatch, 1);
                    return;
                }
                
                // Countries whose names start with the last word are searched first
                var matchingCountries = countries.FindAll(c => StringUtil.Normalize(CountryToString.ToString(c)).StartsWith(normalizedHint));
                foreach (var country in matchingCountries)
                {
                    countries.Remove(country);
                }
                // Prefix matches go before the hint's country, keeping their repository order.
                countries.InsertRange(0, matchingCountries);
            }
        }
        #endregion
        #endregion
        
        #region Final result collation
        /// <summary>
        /// Searches a country for mile markers when the query gives a search radius.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="query"></param>
        /// <param name="country"></param>
        /// <param name="locationHint"></param>
        /// <param name="outputResults"></param>
        /// <param name="resultsLimitPerCountry"></param>
        /// <param name="incrementalResultsCallback"></param>
        /// <returns></returns>
        private static SearchResult SearchForTextInCountryForStreetNumberAndStreetName(LocalRepository repo, AutocompleteQuery query, Country country, LatLon locationHint, List<AutocompleteGeocoderSuggestion> outputResults, int resultsLimitPerCountry, Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback)
        {
            SearchResult result = SearchResult.Searching;

            if (country == Country.Unknown)
            {
                result = SearchResult.SearchCompleted;
            }
            else if (query.PrimaryQuery.Length < MinimumQueryWords)
            {
                result = SearchResult.TooGeneric;
            }
            else if (query.HasSearchRadius)
            {
                var mileMarkers = MileMarkerLocator.FindMileMarkers(repo, country, query.PrimaryQuery, query.SearchRadius);
                var suggestions = ArraySuggestions(mileMarkers, query.SearchRadius, query);
                // The taken results are the first ones returned by the locator and are only scored
                // and sorted afterwards. The cut-off is therefore not based on rank.
                IEnumerable<AutocompleteGeocoderSuggestion> results = ArrayUtils.Take(suggestions, resultsLimitPerCountry);
                SuggestionRanker.ScoreUnratedSuggestions(results, query, locationHint);
                results = SuggestionRanker.SortSuggestions(results);
                // Reported indices start at the current list size, so they line up with the
                // positions the results take in the list.
                IncrementalResultsLogAction(incrementalResultsCallback, results, query.OriginalQuery, outputResults.Count);
                outputResults.AddRange(results);
                // Mile-marker search ends this country's search. Only a result still marked
                // Searching sends the country on to the region searches.
                result = suggestions.Count > resultsLimitPerCountry ? SearchResult.TooManyResults : SearchResult.SearchCompleted;
            }
            return result;
        }

        /// <summary>
        /// Creates mile marker suggestions.
        /// </summary>
        /// <param name="mileMarkers"></param>
        /// <param name="searchRadius"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        private static List<AutocompleteGeocoderSuggestion> ArraySuggestions(List<MileMarkerLocator.MileMarkerEntry> mileMarkers, double searchRadius, AutocompleteQuery query)
        {
            var result = new List<AutocompleteGeocoderSuggestion>();
            foreach (var mileMarker in mileMarkers)
            {
                result.Add(new AutocompleteGeocoderSuggestion()
                               { 
                                   ResultType = ResultType.MileMarker, 
                                   MileMarkerDistance = (float)searchRadius,
                                   Name = mileMarker.StreetName, 
                                   Suffix = AddressSeparator + mileMarker.Region,
                                   Regions = new[] { mileMarker.Region },
                                   Country = mileMarker.Country,
                                   Location = mileMarker.SnappedPoint, 
                                   SearchedName = RegionSuggestionHolder.DetermineSearchedName(query, null),
                               }
                          );
            }
            return result;
        }

        /// <summary>
        /// Gets the regions of a country, sorted by distance from the location hint when requested.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="country"></param>
        /// <param name="locationHint"></param>
        /// <param name="sortByDistance"></param>
        /// <returns></returns>
        private static RegionLookup[] GetRegionsSortedByDistance(LocalRepository repo, Country country, LatLon locationHint, bool sortByDistance)
        {
            RegionLookup[] regions = repo.GetAcceptableSubregions(country);
            if (!locationHint.Equals(LatLon.Empty))
            {
                // Only the hint's country is sorted by distance. Other countries keep the
                // repository's region order.
                if (sortByDistance)
                {
                    Array.Sort<RegionLookup>(regions, (x, y) => DistanceToBox(x.GeocoderBoundingBox, locationHint).CompareTo(DistanceToBox(y.GeocoderBoundingBox, locationHint)));
                }
            }
            return regions;
        }
        #endregion

        #region Iterative searching for final results
        /// <summary>
        /// Creates a search for each region of each country still to be searched.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="args"></param>
        /// <param name="cancelFlag"></param>
        /// <param name="parsedQuery"></param>
        /// <param name="outputResults"></param>
        /// <param name="countries"></param>
        /// <param name="countryFromHint"></param>
        /// <returns></returns>
        private static List<RegionSuggestionHolder> GetSearchIterationsAsync(LocalRepository repo, AutocompleteGeocoderArgs args, GeocodeContext.CancelFlag cancelFlag, AutocompleteQuery parsedQuery, List<AutocompleteGeocoderSuggestion> outputResults, List<Country> countries, Country countryFromHint)
        {
            // Determine the amount of searching to do 
            double maxDistance = 
                args.SearchDepth == SearchDepth.Medium ? MediumSearchDepthSquared :
                args.SearchDepth == SearchDepth.High ? HighSearchDepthSquared :
                StartFromHintDistance;

            var queries = new List<RegionSuggestionHolder>();
            foreach (var country in countries)
            {
                var regions = GetRegionsSortedByDistance(repo, country, args.LocationHint, country == countryFromHint);
                foreach (var region in regions)
                {
                    // The query is set up again for each region before the holder is built, so
                    // each holder is built while the query is set for its own region.
                    parsedQuery.Initialize(repo, country, (int)region.DataSetId);
                    // The search depth is passed as a TimeSpan in seconds: 0.3 for Medium, 2.0 for
                    // High and 0 otherwise.
                    var holder = new RegionSuggestionHolder(region, parsedQuery, cancelFlag, country, args.LocationHint, args.IncrementalResultsCallback, args.ExcludedResultTypes, TimeSpan.FromSeconds(maxDistance), country == countryFromHint);
                    holder.ResultsOutputList = outputResults;
                    queries.Add(holder);
                }
            }

            return queries;
        }

        /// <summary>
        /// Searches each country for the query text.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="args"></param>
        /// <param name="parsedQuery"></param>
        /// <param name="geocodedCountries"></param>
        /// <param name="outputResults"></param>
        /// <returns></returns>
        private static SearchResult SearchForTextInAllCountriesAsync(LocalRepository repo, AutocompleteGeocoderArgs args, AutocompleteQuery parsedQuery, ref List<Country> geocodedCountries, List<AutocompleteGeocoderSuggestion> outputResults)
        {
            List<Country> countriesThatRequireExtraSearching = new List<Country>();

            var searchResult = SearchResult.SearchCompleted;
            for (int countryIndex = 0; countryIndex < geocodedCountries.Count; countryIndex++)
            {
                var country = geocodedCountries[countryIndex];
                // The limit is shared evenly among the countries still to search, rounding up.
                // With a limit of 10, 4 results found and 3 countries left, a country may add
                // Math.Ceiling(6 / 3.0) = 2 results.
                var resultsLimitPerCountry = (int)Math.Ceiling((args.ResultsLimit - outputResults.Count) /
                                                               (double)(geocodedCountries.Count - countryIndex));

                parsedQuery.Initialize(repo, country);

                SearchResult lastResult =
                    SearchForTextInCountryForStreetNumberAndStreetName(repo, parsedQuery, country, args.LocationHint, outputResults,
                                                                       resultsLimitPerCountry, args.IncrementalResultsCallback);

                if (lastResult == SearchResult.Searching)
                {
                    countriesThatRequireExtraSearching.Add(country);
                }
                else
                {
                    searchResult = MergeResultStatus(searchResult, lastResult);
                }
            }

            // Only countries still marked Searching go on to the region searches. This replaces
            // the caller's list.
            geocodedCountries = countriesThatRequireExtraSearching;

            return searchResult;
        }

        /// <summary>
        /// Runs the region and street searches of a single region.
        /// </summary>
        /// <param name="holder"></param>
        /// <param name="args"></param>
        /// <param name="outputResults"></param>
        /// <param name="resultsLimitPerCountry"></param>
        /// <param name="hintResultCount"></param>
        /// <returns></returns>
        private static SearchResult SearchIterationForCountry(RegionSuggestionHolder holder, AutocompleteGeocoderArgs args, List<AutocompleteGeocoderSuggestion> outputResults, int resultsLimitPerCountry, int hintResultCount)
        {
            var searchResult = SearchResult.SearchCompleted;
            // Region search runs only when the query has no street number and regions or postcodes
            // are still wanted.
            if (!holder.SkipRegionSearch && holder.Query.StreetNumber == -1)
            {
                if ((args.ExcludedResultTypes & ExcludedResults.Regions) == 0 || (args.ExcludedResultTypes & ExcludedResults.PostCodes) == 0)
                {
                    searchResult = holder.SearchRegions(ref resultsLimitPerCountry);
                }
            }
            // Street search is skipped when the region search overflowed or was cancelled. Its
            // result replaces the region status, which is not merged.
            if (!holder.SkipStreetSearch && searchResult != SearchResult.TooManyResults && searchResult != SearchResult.SearchCancelled && (args.ExcludedResultTypes & ExcludedResults.Streets) == 0)
            {
                searchResult = holder.SearchStreets(ref resultsLimitPerCountry, hintResultCount);
            }
            return searchResult;
        }
        #endregion
        
        #region Iterative search sub-methods
        /// <summary>
        /// The procedure that reports the change in results to the incrementalResultsCallback
        /// </summary>
        /// <param name="incrementalResultsCallback"></param>
        /// <param name="suggestions"></param>
        /// <param name="queryEntered"></param>
        /// <param name="arrayStartIndex"></param>
        private static void IncrementalResultsLogAction(Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, IEnumerable<AutocompleteGeocoderSuggestion> suggestions, string queryEntered, int arrayStartIndex)
        {
            if (incrementalResultsCallback != null)
            {
                var outputToAppend = new Dictionary<int, AutocompleteGeocoderSuggestion>();
                int incrementalResultsCallbackIndex = 0;
                foreach (var suggestion in suggestions)
                {
                    // Dictionary keys are absolute list positions, starting at arrayStartIndex.
                    outputToAppend.Add(incrementalResultsCallbackIndex + arrayStartIndex, suggestion);
                    incrementalResultsCallbackIndex++;
                }

                if (incrementalResultsCallbackIndex > 0)
                {
                    incrementalResultsCallback(new AutocompleteGeocoderPartialResult { Suggestions = outputToAppend, Query = queryEntered });
                }
            }
        }
        #endregion

        #region String sanitization utilities
        /// <summary>
        /// Finds the postcode caption of a street that matches the region part of a query candidate.
        /// </summary>
        /// <param name="regionForm"></param>
        /// <param name="streetData"></param>
        /// <returns></returns>
        internal static string FindMatchingPostcode(AutocompleteQuery.QueryCandidate regionForm, StreetData streetData)
        {
            if (!String.IsNullOrEmpty(regionForm.Label))
            {
                var postcodeLower = regionForm.Label.ToLower();
                foreach (var postcodeItem in streetData.Postcodes)
                {
                    var postcode = postcodeItem;
                    // The postcode matches if it starts with the typed text, or if the typed text
                    // is longer and starts with the whole postcode.
                    if (postcode.ToLower().StartsWith(postcodeLower) || postcodeLower.Length > postcode.Length && postcodeLower.StartsWith(postcode.ToLower()))
                    {
                        string stateSuggestion;
                        if (streetData.Index >= 0)
                        {
                            stateSuggestion = PostcodeLookup.LookupFieldAt(streetData.FileId, streetData.Country, postcodeItem,
                                                                           streetData.Index, streetData.Names);
                        }
                        else
                        {
                            // Typed text beyond the postcode is passed on so the lookup can narrow
                            // the caption.
                            var extend = postcodeLower.Length > postcodeItem.Length
                                             ? postcodeLower.Substring(postcodeItem.Length)
                                             : String.Empty;
                            stateSuggestion = PostcodeLookup.LookupField(streetData.FileId, streetData.Country,
                                                                         postcodeItem, extend, streetData.Names);
                        }

                        if (stateSuggestion.ToLower().StartsWith(postcodeLower) ||
                            stateSuggestion.ToLower() == regionForm.Text.ToLower())
                        {
                            return stateSuggestion;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Determines whether all query words are consumed by the subregions, regions and country name.
        /// </summary>
        /// <param name="words"></param>
        /// <param name="subregions"></param>
        /// <param name="regions"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        internal static bool ContainsAllTokens(List<string> words, string[] subregions, string[] regions, Country country)
        {
            // No words means everything is consumed, so any names match.
            if (words.Count == 0)
            {
                return true;
            }
            var names = new List<string>();
            names.AddRange(subregions);
            names.AddRange(regions);
            names.Add(CountryToString.ToString(country));
            return ContainsAllTokens(words, names, country, 0);
        }

        /// <summary>
        /// Determines whether all query words from the given word index are consumed by the names.
        /// </summary>
        /// <param name="words"></param>
        /// <param name="names"></param>
        /// <param name="country"></param>
        /// <param name="wordIndex"></param>
        /// <returns></returns>
        internal static bool ContainsAllTokens(List<string> words, IEnumerable<string> names, Country country, int wordIndex)
        {
            if (words.Count == 0)
            {
                return true;
            }
            int charIndex = 0;
            foreach (var name in names)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    MatchTokens(words, ref wordIndex, ref charIndex, name, country);
                }
            }
            return wordIndex >= words.Count;
        }

        /// <summary>
        /// Consumes the start of the remaining query words that match an item.
        /// </summary>
        /// <param name="postcodeLower"></param>
        /// <param name="terminalOffset"></param>
        /// <param name="start"></param>
        /// <param name="newItem"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        internal static bool MatchTokens(List<string> postcodeLower, ref int terminalOffset, ref int start, string newItem, Country country)
        {
            bool wholeItemMatch;
            return MatchTokens(postcodeLower, ref terminalOffset, ref start, newItem, country, out wholeItemMatch);
        }

        /// <summary>
        /// Consumes the start of the remaining query words that match an item.
        /// </summary>
        /// <param name="postcodeLower"></param>
        /// <param name="terminalOffset"></param>
        /// <param name="start"></param>
        /// <param name="newItem"></param>
        /// <param name="country"></param>
        /// <param name="wholeItemMatch"></param>
        /// <returns></returns>
        internal static bool MatchTokens(List<string> postcodeLower, ref int terminalOffset, ref int start, string newItem, Country country, out bool wholeItemMatch)
        {
            wholeItemMatch = false;
            if (postcodeLower.Count <= terminalOffset)
            {
                return false;
            }

            var candidate = AutocompleteGeocoder.NormalizeQuery(newItem);
            var oldItem = postcodeLower[terminalOffset].Substring(start);
            var oldItemTrimmed = oldItem.TrimStart();
            // start moves past the leading spaces it trimmed, so it keeps pointing into the
            // original word.
            start += oldItem.Length - oldItemTrimmed.Length;
            oldItem = oldItemTrimmed;

            bool lastTerm = postcodeLower.Count == terminalOffset + 1;

            while (oldItem.Length > 0)
            {
                var oldItemPartIndex = candidate.IndexOf(oldItem);
                string oldItemDot = oldItem;

                // Optionally put back on the part of the item that was typed before the current position
                var wordBrokenUp = oldItemPartIndex > 0 && 
                    start >= oldItemPartIndex && candidate.Substring(0, oldItemPartIndex) == postcodeLower[terminalOffset].Substring(start - oldItemPartIndex, oldItemPartIndex);
                if (wordBrokenUp)
                {
                    oldItemDot = candidate.Substring(0, oldItemPartIndex + oldItem.Length);
                    wholeItemMatch = true;
                }

                // Only the last word may match a prefix of the name; earlier words must match the
                // name in full, or in full once state names are lengthened.
                bool beginningOfSequence = lastTerm && candidate.StartsWith(oldItemDot);
                var newItemLengthened = StringUtil.Normalize(GeoCoderInt.LengthenState(oldItemDot, country));
                bool equalsIfLengthened = candidate.Equals(oldItemDot) || candidate.Equals(newItemLengthened);
                if (beginningOfSequence || equalsIfLengthened)
                {
                    start = postcodeLower[terminalOffset].Length - oldItemTrimmed.Length + oldItem.Length;
                    // A word that is used up moves matching on to the next word at character 0.
                    if (start == postcodeLower[terminalOffset].Length)
                    {
                        terminalOffset += 1;
                        start = 0;
                    }
                    return true;
                }

                // Reduce what the user has typed so far by one word
                int lastIndexOfSpace = oldItem.LastIndexOf(" ");
                if (lastIndexOfSpace > 0)
                {
                    oldItem = oldItem.Substring(0, lastIndexOfSpace).TrimEnd();
                }
                else
                {
                    oldItem = String.Empty;
                }
                lastTerm = false;
            }
            return false;
        }

        /// <summary>
        /// Joins the regions and the postcode.
        /// </summary>
        /// <param name="regions"></param>
        /// <param name="postCode"></param>
        /// <returns></returns>
        internal static string JoinRegionWithPostcode(string[] regions, string postCode)
        {
            var postCodeRegions = new List<string>(regions);
            postCodeRegions.Add(postCode);
            return String.Join(AddressSeparator, postCodeRegions.ToArray());
        }

        /// <summary>
        /// Builds the text that follows the name of a street.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="postCode"></param>
        /// <param name="streetData"></param>
        /// <returns></returns>
        internal static string BuildStreetSuffix(AutocompleteQuery query, string postCode, StreetData streetData)
        {
            var words = streetData.ParentContext.Words;
            var subregions = streetData.Subregions2;
            var areaMatcherCaptionNames = new[] { streetData.City, streetData.State };

            var regionNamesList = new List<KeyValuePair<string, bool>>();
            regionNamesList.AddRange(ArrayUtils.ConvertAll<string, KeyValuePair<string, bool>>(subregions, name => new KeyValuePair<string, bool>(name, true)));

            int i = 0;
            foreach (string part in streetData.Regions)
            {
                if (!String.IsNullOrEmpty(part))
                {
                    var isCapitalizedText = i < areaMatcherCaptionNames.Length && part.Equals(areaMatcherCaptionNames[i]);
                    regionNamesList.Add(new KeyValuePair<string, bool>(part, isCapitalizedText));
                    if (isCapitalizedText) i++;
                }
            }

            return BuildSuffixText(words, regionNamesList, postCode, streetData.Country);
        }

        /// <summary>
        /// Builds the text that follows the name of a region.
        /// </summary>
        /// <param name="regionFromQuery"></param>
        /// <param name="regions"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        internal static string BuildRegionSuffix(string regionFromQuery, string[] regions, Country country)
        {
            var unsortedNames = GetMatchedAndPostCodeRegions(regionFromQuery, regions);

            var names = new List<KeyValuePair<string, bool>>();
            names.AddRange(ArrayUtils.ConvertAll<string, KeyValuePair<string, bool>>(unsortedNames, name => new KeyValuePair<string, bool>(name, true)));
            return BuildSuffixText(new List<string>(), names, null, country);
        }

        /// <summary>
        /// Gets the regions without consecutive repeats, leaving out the name itself.
        /// </summary>
        /// <param name="regionFromQuery"></param>
        /// <param name="regions"></param>
        /// <returns></returns>
        private static string[] GetMatchedAndPostCodeRegions(string regionFromQuery, string[] regions)
        {
            var uniqueList = new List<string>();
            uniqueList.Add(regionFromQuery);
            uniqueList.AddRange(regions);
            var names = new List<string>();
            names.AddRange(StringUtil.ConsecutiveDistinct(uniqueList));
            // The first entry is the name itself, which is removed once repeats next to each other
            // have been dropped.
            names.RemoveAt(0);
            return names.ToArray(); 
        }

        /// <summary>
        /// Joins the names that are always shown or that match the query words.
        /// </summary>
        /// <param name="queryForm"></param>
        /// <param name="flatRegions"></param>
        /// <param name="postCode"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        internal static string BuildSuffixText(List<string> queryForm, List<KeyValuePair<string, bool>> flatRegions, string postCode, Country country)
        {
            // The postcode is added to the caller's list and always shown.
            if (!String.IsNullOrEmpty(postCode)) flatRegions.Add(new KeyValuePair<string, bool>(postCode, true));

            List<string> shownRegions = new List<string>();
            int localQueryIndex = 0;
            int localCharIndex = 0;

            foreach (var regionKVPair in flatRegions)
            {
                if (!String.IsNullOrEmpty(regionKVPair.Key))
                {
                    bool foundRegionInQuery = MatchTokens(queryForm, ref localQueryIndex, ref localCharIndex, regionKVPair.Key, country);
                    if (regionKVPair.Value || foundRegionInQuery)
                    {
                        shownRegions.Add(regionKVPair.Key);
                    }
                }
            }

            // Repeats next to each other are dropped; the same name further apart is kept.
            shownRegions = new List<string>(StringUtil.ConsecutiveDistinct(shownRegions));

            return shownRegions.Count > 0 ? AddressSeparator + String.Join(AddressSeparator, shownRegions.ToArray()) : String.Empty;
        }
        #endregion

        #region Results handling abstractions
        /// <summary>
        /// Adds the suggestions that still apply from a previous result, and returns a final result if no more searching is needed.
        /// </summary>
        /// <param name="outputResults"></param>
        /// <param name="hint"></param>
        /// <param name="query"></param>
        /// <param name="repo"></param>
        /// <param name="countries"></param>
        /// <param name="locationHint"></param>
        /// <param name="incrementalResultsCallback"></param>
        /// <param name="resultsLimit"></param>
        /// <param name="excludedResults"></param>
        /// <returns></returns>
        private static AutocompleteGeocoderResult GetLocationHintSuggestionsAsync(List<AutocompleteGeocoderSuggestion> outputResults, AutocompleteGeocoderResultsHint hint, string query, LocalRepository repo, ref List<Country> countries, LatLon locationHint, Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, int resultsLimit, ExcludedResults excludedResults)
        {
            if (hint != null)
            {
                var oldSuggestions = GetHintSuggestions(hint, query, repo, ref countries, locationHint);
                oldSuggestions = SuggestionRanker.SortSuggestions(oldSuggestions);
                
                outputResults.AddRange(oldSuggestions);
                IncrementalResultsLogAction(incrementalResultsCallback, oldSuggestions, query, 0);

                bool noCountriesLeft = countries.Count == 0;
                // With no countries left the hint results are complete. A full list instead
                // reports TooManyResults, since more may exist.
                if (noCountriesLeft || outputResults.Count >= resultsLimit)
                {
                    return new AutocompleteGeocoderResult()
                           {
                               Suggestions = outputResults.ToArray(), 
                               Status = noCountriesLeft ? SearchResult.SearchCompleted : SearchResult.TooManyResults,
                           };
                }
            }
            return null;
        }
        #endregion
    }
}
