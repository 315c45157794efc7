/*
 * Holds the settings for one autocomplete geocoding search: query text, a country filter or zone,
 * a location hint, a timeout, a result limit, excluded result types and search depth. Most
 * properties carry serialization attributes, but the incremental callback and the results hint do
 * not and come back null after deserialization. Country is a single-value view over the Countries
 * array, and every other constructor chains to the parameterless one, so any property it does not
 * set keeps that default.
 */
using System;

using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{
	[JSONSerializable]
	public class AutocompleteGeocoderArgs : ISearchArgs
	{
		const int DefaultResultsLimit = 20;
		const AutocompleteGeocoder.ExcludedResults DefaultExcludedResultsTypes = 0;
		const AutocompleteGeocoder.SearchDepth DefaultResultQuality = AutocompleteGeocoder.SearchDepth.Medium;
		
		internal static readonly Version MinSerializableVersion = new Version("4.4");

		/// <summary>
		/// Defaults are an empty query, no countries, no zone, an empty location hint, a zero
		/// timeout, a limit of 20 results, no excluded types and Medium search depth.
		/// </summary>
		public AutocompleteGeocoderArgs()
		{
			Query = string.Empty;
			Countries = new Country[0];
			CountriesZone = null;
			LocationHint = LatLon.Empty;
			Timeout = TimeSpan.Zero;
			IncrementalResultsCallback = null;
			ResultsHint = null;
			ResultsLimit = DefaultResultsLimit;
			ExcludedResultTypes = DefaultExcludedResultsTypes;
			SearchDepth = DefaultResultQuality;
		}

		public AutocompleteGeocoderArgs(string query, Country country, LatLon locationHint, TimeSpan timeout,
			Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, AutocompleteGeocoderResultsHint resultsHint)
			: this()
		{
			Query = query;
			Country = country;
			LocationHint = locationHint;
			Timeout = timeout;
			IncrementalResultsCallback = incrementalResultsCallback;
			ResultsHint = resultsHint;
		}

		public AutocompleteGeocoderArgs(string query, BoundingBox countriesZone, LatLon locationHint, TimeSpan timeout,
			Action<AutocompleteGeocoderPartialResult> incrementalResultsCallback, AutocompleteGeocoderResultsHint resultsHint)
			: this()
		{
			Query = query;
			CountriesZone = countriesZone;
			LocationHint = locationHint;
			Timeout = timeout;
			IncrementalResultsCallback = incrementalResultsCallback;
			ResultsHint = resultsHint;
		}

		public AutocompleteGeocoderArgs(string query, Country country, LatLon locationHint, TimeSpan timeout)
			: this()
		{
			Query = query;
			Country = country;
			LocationHint = locationHint;
			Timeout = timeout;
		}

		public AutocompleteGeocoderArgs(string query, BoundingBox countriesZone, LatLon locationHint, TimeSpan timeout)
			: this()
		{
			Query = query;
			CountriesZone = countriesZone;
			LocationHint = locationHint;
			Timeout = timeout;
		}

		#region Serializable fields

		// Must be settable, used for deserialization
		[Serialize]
		public String Query { get; set; }

		[OptionalMember]
		[Serialize]
		public Country Country
		{
			// Reading Country gives the first entry of Countries, or Country.Unknown when the
			// array is null or empty.
			get { return Countries == null || Countries.Length <= 0 ? Country.Unknown : Countries[0]; }
			set
			{
				// A list of more than one country is never replaced through this setter. For
				// example, with Countries set to {A, B}, assigning Country = C leaves {A, B}
				// unchanged.
				if (Countries != null && Countries.Length > 1) return;
				// Unknown is stored as an empty array, so the getter reads it back as Unknown.
				Countries = value == Country.Unknown ? new Country[0] : new [] { value };
			}
		}

		[OptionalMember]
		[Serialize(StartAtVersion = "4.5.0.0")]
		public Country[] Countries { get; set; }

		[Serialize]
		[OptionalMember]
		public BoundingBox CountriesZone { get; set; }

		[Serialize]
		[OptionalMember]
		public LatLon LocationHint { get; set; }

		[Serialize]
		[OptionalMember]
		public TimeSpan Timeout { get; set; }

		[OptionalMember]
		[Serialize]
		public int ResultsLimit { get; set; }

		[OptionalMember]
		[Serialize]
		public AutocompleteGeocoder.ExcludedResults ExcludedResultTypes { get; set; }

		[OptionalMember]
		[Serialize]
		public AutocompleteGeocoder.SearchDepth SearchDepth { get; set; }
		#endregion Serializable fields

		#region Unserializable fields

		// These fields don't need a slot in the serialized struct,
		//   we're fine with them being null by default when a serialized args is deserialized and used for a search.
		public Action<AutocompleteGeocoderPartialResult> IncrementalResultsCallback { get; set; }
		public AutocompleteGeocoderResultsHint ResultsHint { get; set; }
		#endregion Unserializable fields

		internal AutocompleteGeocoderArgs Clone()
		{
			// MemberwiseClone makes a shallow copy, so the Countries array, the zone, the callback
			// and the hint are shared with the copy.
			return (AutocompleteGeocoderArgs)MemberwiseClone();
		}
	}
}
