namespace Zennetia.SyraLor.Geocoding
{
    using Zennetia.SyraLor.Internal;

    /// <summary>
    /// Location search results returned by SearchOperation.CreateResult
    /// </summary>
    [JSONSerializable]
    public class LocationSearchResult
    {
        public LocationSearchResult()
        {
            // A fresh result reports a completed search with no errors and no suggestions.
            Status = SearchResult.SearchCompleted;
            // Empty arrays rather than null, so callers and serialization can read them without
            // null checks.
            Errors = new string[0];
            Suggestions = new LocationSearchSuggestion[0];
        }

        /// <summary>
        /// Gets or sets the suggestions contained in this result.
        /// </summary>
        [Serialize]
        public LocationSearchSuggestion[] Suggestions { get; set; }

        /// <summary>
        /// Gets or sets the status of this search result.
        /// </summary>
        [Serialize]
        public SearchResult Status { get; set; }

        /// <summary>
        /// Gets or sets the errors reported in this result.
        /// </summary>
        [Serialize]
        public string[] Errors { get; set; }
    }
}
