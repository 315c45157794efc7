using System;
using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor.Geocoding
{
    /// <summary>
    /// A free-format location search: the query is handed to every search source that applies
    /// to it (geocoder, autocomplete geocoder, POIs, POI categories, relative POIs, coordinates),
    /// in order of the sources' priority, and their suggestions are merged into one list.
    /// </summary>
    public class LocationSearch
    {
        [Flags]
        public enum ResultType
        {
            None = 0,
            Street = 1,
            Region = 2,
            PostCode = 4,
            Vertex = 8,
            IndividualPointOfInterest = 16,
            IndividualLocalPointOfInterest = 32,
            PointOfInterestCategory = 64,
            LocalPointOfInterestCategory = 128,
            RelativePointOfInterest = 256,
            RelativeLocalPointOfInterest = 512,
            ReverseGeocode = 1024,
            Unknown = 2048,
            AllAddresses = Street | Region | PostCode | Vertex,
            All = AllAddresses | IndividualPointOfInterest | IndividualLocalPointOfInterest | PointOfInterestCategory
                | LocalPointOfInterestCategory | RelativePointOfInterest | RelativeLocalPointOfInterest | ReverseGeocode,
        }

        /// <summary>
        /// How the query is to be read: as typed so far (Prefix), as a normal query, or as a full
        /// address for the geocoder.
        /// </summary>
        public enum QueryForm
        {
            Normal,
            Prefix,
            Full
        }

        /// <summary>
        /// How much work the search may do, from cached results only up to a full search.
        /// </summary>
        public enum SearchDepth
        {
            Cached,
            Low,
            Medium,
            High
        }

        private static readonly LocationSearchSource[] Sources =
        {
            new GeocoderSearchSource(),
            new AcgcLocationSearchSource(),
            new LocalPoiSearchSource(),
            new LocalPoiCategorySearchSource(),
            new LocalRelativePoiSource(),
            new ReverseGeocodeSearchSource(),
        };

        private readonly LocationSearchArgs args;

        public LocationSearch(LocationSearchArgs args)
        {
            this.args = args;
        }

        /// <summary>
        /// Runs the applicable sources, highest priority first. A source's ignored types are
        /// taken out of what the later sources are asked for; the merged suggestions are sorted
        /// by confidence and cut to the results limit. The status is that of the first source
        /// that did not complete, else SearchCompleted.
        /// </summary>
        public LocationSearchResult Search()
        {
            var wanted = args.ResultTypes;
            var applicable = new List<LocationSearchSource>();
            foreach (var source in Sources)
            {
                if ((source.HandledResultTypes & wanted) == 0)
                    continue;
                if (source.IsApplicableToSearch(args))
                    applicable.Add(source);
            }
            // Stable order: by descending priority, then by registration order.
            var ordered = ArrayUtils.StableSort(applicable, (a, b) => b.PriorityForSearch(args).CompareTo(a.PriorityForSearch(args)));

            foreach (var source in ordered)
                wanted &= ~source.GetIgnoredTypesForApplicableSearches(args);

            var merged = new List<LocationSearchSuggestion>();
            var errors = new List<string>();
            var status = SearchResult.SearchCompleted;
            foreach (var source in ordered)
            {
                if ((source.HandledResultTypes & wanted) == 0)
                    continue;
                var operation = source.CreateSearchOperation(args);
                var result = operation.FindResults();
                var found = new List<LocationSearchSuggestion>();
                if (result.Suggestions != null)
                    foreach (var suggestion in result.Suggestions)
                        if ((suggestion.ResultType & wanted) != 0 || suggestion.ResultType == ResultType.Unknown)
                            found.Add(suggestion);
                operation.PreprocessResultsBeforeMerge(merged, found);
                merged.AddRange(found);
                if (result.Errors != null)
                    errors.AddRange(result.Errors);
                if (status == SearchResult.SearchCompleted && result.Status != SearchResult.SearchCompleted)
                    status = result.Status;
                if (found.Count > 0)
                    wanted &= ~source.GetIgnoredTypesForMatchingSearches(args);
            }

            var suggestions = merged.ToArray();
            Array.Sort(suggestions, CompareSuggestions);
            if (args.ResultsLimit > 0 && suggestions.Length > args.ResultsLimit)
                suggestions = ArrayUtils.SubArray(suggestions, 0, args.ResultsLimit);
            return new LocationSearchResult { Suggestions = suggestions, Errors = errors.ToArray(), Status = status };
        }

        /// <summary>
        /// Orders suggestions by descending confidence, then by display text.
        /// </summary>
        public static int CompareSuggestions(LocationSearchSuggestion first, LocationSearchSuggestion second)
        {
            int c = second.Confidence.CompareTo(first.Confidence);
            if (c != 0)
                return c;
            return string.Compare(first.DisplayText ?? first.Name, second.DisplayText ?? second.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// The custom arguments that any of the sources accepts.
        /// </summary>
        public static CustomArg[] GetCustomSearchArgs()
        {
            var result = new List<CustomArg>();
            foreach (var source in Sources)
                result.AddRange(source.GetCustomSearchArgs());
            return result.ToArray();
        }
    }
}
