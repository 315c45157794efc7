using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
    /// <summary>
    /// A search of the form "outer near/in inner" ("cafe near Main St"): the inner part is
    /// located with a location search for addresses, then the subclass finds outer results
    /// around each inner suggestion, scored against the inner suggestion's area.
    /// </summary>
    internal abstract class RelativeSearchOperation : LocationSearchOperation
    {
        /// <summary>How many inner suggestions are searched around.</summary>
        private const int MaxInnerSuggestions = 3;

        private volatile bool cancelled;
        private LocationSearch innerSearch;

        protected RelativeSearchOperation(LocationSearchArgs searchArgs)
        {
            SearchArgs = searchArgs;
        }

        protected LocationSearchArgs SearchArgs { get; private set; }

        /// <summary>
        /// Gets ready for the outer query; false when there is nothing to search for.
        /// </summary>
        protected abstract bool PrepareForQuery(string outerQuery);

        protected abstract LocationSearchSuggestion[] SearchNearInnerSuggestion(string outerQuery, LocationSearchSuggestion innerSuggestion, RelativeSource.RelativeQueryType relativeType);

        protected abstract double GetOuterConfidence(LocationSearchSuggestion outerSuggestion, BoundingBox innerSuggestionLocation);

        protected static PoiType[] PoiTypesForOuterQuery(string outerQuery)
        {
            return PoiSearchHelper.FindPoiTypes(outerQuery, null, false);
        }

        /// <summary>
        /// The suggestion's location, or the middle of its box when it has none.
        /// </summary>
        protected static LatLon LocationOrMidPoint(LocationSearchSuggestion suggestion)
        {
            if (suggestion.Location != LatLon.Empty || suggestion.BoundingBox == null)
                return suggestion.Location;
            return suggestion.BoundingBox.Center;
        }

        public override LocationSearchResult FindResults()
        {
            string outerQuery, innerQuery;
            RelativeSource.RelativeQueryType relativeType;
            if (!RelativeSource.TryParseRelativeQuery(SearchArgs.Query, out outerQuery, out innerQuery, out relativeType)
                || !PrepareForQuery(outerQuery))
            {
                return new LocationSearchResult { Suggestions = new LocationSearchSuggestion[0], Errors = new string[0], Status = SearchResult.NothingToSearchFor };
            }

            var innerArgs = new LocationSearchArgs
            {
                Query = innerQuery,
                QueryForm = SearchArgs.QueryForm,
                SearchDepth = SearchArgs.SearchDepth,
                ResultTypes = LocationSearch.ResultType.AllAddresses,
                Countries = SearchArgs.Countries,
                LocationHint = SearchArgs.LocationHint,
                Timeout = SearchArgs.Timeout,
                ResultsLimit = MaxInnerSuggestions,
                PoiTypes = new PoiType[0],
                CustomArgs = SearchArgs.CustomArgs,
            };
            innerSearch = new LocationSearch(innerArgs);
            var inner = innerSearch.Search();

            var results = new List<LocationSearchSuggestion>();
            foreach (var innerSuggestion in inner.Suggestions)
            {
                if (cancelled)
                    break;
                var area = innerSuggestion.BoundingBox ?? new BoundingBox(LocationOrMidPoint(innerSuggestion));
                foreach (var outer in SearchNearInnerSuggestion(outerQuery, innerSuggestion, relativeType))
                {
                    // The outer result counts only as much as the inner match it was found by.
                    outer.Confidence = GetOuterConfidence(outer, area) * innerSuggestion.Confidence;
                    results.Add(outer);
                }
            }

            var suggestions = results.ToArray();
            Array.Sort(suggestions, LocationSearch.CompareSuggestions);
            if (SearchArgs.ResultsLimit > 0 && suggestions.Length > SearchArgs.ResultsLimit)
                suggestions = ArrayUtils.SubArray(suggestions, 0, SearchArgs.ResultsLimit);
            return new LocationSearchResult
            {
                Suggestions = suggestions,
                Errors = inner.Errors ?? new string[0],
                Status = cancelled ? SearchResult.SearchCancelled : inner.Status
            };
        }

        public override bool TryCancel()
        {
            cancelled = true;
            return true;
        }
    }
}
