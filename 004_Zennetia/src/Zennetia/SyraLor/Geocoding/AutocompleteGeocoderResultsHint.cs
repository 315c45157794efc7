namespace Zennetia.SyraLor.Geocoding
{
    /// <summary>Part of the "autocomplete" geocoder response, keeping track of the current query that prompted the suggestions. Is initialized with an AutocompleteGeocoderResult, with extra fields for query and partial results.</summary>
    [Zennetia.SyraLor.Internal.JSONSerializable]
    public class AutocompleteGeocoderResultsHint
	{
		/// <summary>Create an AutocompleteGeocoderResultsHint.</summary>
		public AutocompleteGeocoderResultsHint(AutocompleteGeocoderResult result, string query)
		{
			// Copies the suggestion array reference, so the hint and the result share one array.
			Suggestions = result.Suggestions;
			Status = result.Status;
			Query = query;
		}

		/// <summary>Create an AutocompleteGeocoderResultsHint for the case where we have a partial results response (e.g. 10000 POIs and can't finish).</summary>
        public AutocompleteGeocoderResultsHint(AutocompleteGeocoderSuggestion[] partialSuggestions, string query)
		{
			Suggestions = partialSuggestions;
			// Partial results are always marked TooManyResults, whatever the search reached.
			Status = SearchResult.TooManyResults;
			Query = query;
		}

		/// <summary>Set of suggestions for this request.</summary>
		[Zennetia.SyraLor.Internal.Serialize]public AutocompleteGeocoderSuggestion[] Suggestions { get; set; }

		/// <summary>Status of this request.</summary>
		[Zennetia.SyraLor.Internal.Serialize]public SearchResult Status { get; set; }

		/// <summary>Query leading to these suggestions.</summary>
		[Zennetia.SyraLor.Internal.Serialize]public string Query { get; set; }
    }
}
