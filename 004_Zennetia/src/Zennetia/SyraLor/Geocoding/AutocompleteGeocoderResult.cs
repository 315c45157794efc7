namespace Zennetia.SyraLor.Geocoding
{
    using Zennetia.SyraLor.Internal;

    /// <summary>
    /// The result of a call to the AutocompleteGeocoder.
    /// </summary>
    [JSONSerializable]
    public class AutocompleteGeocoderResult
    {
        /// <summary>
        /// Initializes a new instance of the AutocompleteGeocoderResult class.
        /// </summary>
        public AutocompleteGeocoderResult()
        {
        }

        /// <summary>
        /// Gets or sets a suggestion based on the search arguments.
        /// </summary>
        [Serialize]
        public AutocompleteGeocoderSuggestion[] Suggestions { get; set; }

        /// <summary>
        /// Gets or sets status of the search.
        /// </summary>
        [Serialize]
        public SearchResult Status { get; set; }
    }
}
