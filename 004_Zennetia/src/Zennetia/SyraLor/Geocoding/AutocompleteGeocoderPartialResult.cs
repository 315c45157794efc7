using System.Collections.Generic;

namespace Zennetia.SyraLor.Geocoding
{
	//! Whilst this is a result for the web service it's not a result from a geocoder in itself.
	// A set of these would have to be merged together and a new AutocompleteGeocoderResult result
	// made only when the result is recognized as being the final one.
	/*!
	 * This class is similar to AutocompleteGeocoderResult, however some properties are missing
	 * and the suggestions are stored in a dictionary to help combine partial results together.
	 * 
	 * \sa AutocompleteGeocoderResult
	 * 
	 * \ingroup Clientside
	 * \ingroup Geocoding
	*/
	public class AutocompleteGeocoderPartialResult
	{
		/// <summary>
		/// Suggestions are keyed by an int so that parts arriving separately can be merged by key
		/// rather than appended.
		/// </summary>
		private Dictionary<int, AutocompleteGeocoderSuggestion> suggestions;
		private string query;

		public AutocompleteGeocoderPartialResult()
		{}

		public Dictionary<int, AutocompleteGeocoderSuggestion> Suggestions
		{
			set { suggestions = value; }
			get { return suggestions; }
		}

		/// <summary>
		/// The query is kept with the suggestions so that parts can be matched to the request they
		/// answer.
		/// </summary>
		public string Query
		{
			set { query = value; }
			get { return query; }
		}
	}
}
