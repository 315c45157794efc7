/*
 * Serves autocomplete geocoding over JSON-RPC: each "Geocode" overload runs
 * AutocompleteGeocoder.RunSearch with a new GeocodeContext and passes the result through a
 * client-version adjustment before returning it.
 */
using System;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor;
using Support;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class JSONAutocompleteGeocoder : JSONHandler
	{
		public JSONAutocompleteGeocoder()
		{
		}

		[JsonRpcMethod("Geocode", false)]
		public AutocompleteGeocoderResult Geocode(string query, Country country, LatLon locationHint, TimeSpan timeout)
		{
			return FixResults(AutocompleteGeocoder.RunSearch(new AutocompleteGeocoderArgs(query, country, locationHint, timeout), new GeocodeContext()));
		}

		/// <summary>
		/// Takes a bounding box instead of a single country to limit the search.
		/// </summary>
		[JsonRpcMethod("Geocode", false)]
		public AutocompleteGeocoderResult Geocode(string query, BoundingBox countriesZone, LatLon locationHint, TimeSpan timeout)
		{
			return FixResults(AutocompleteGeocoder.RunSearch(new AutocompleteGeocoderArgs(query, countriesZone, locationHint, timeout), new GeocodeContext()));
		}

		[JsonRpcMethod("Geocode", false)]
		public AutocompleteGeocoderResult Geocode(AutocompleteGeocoderArgs args)
		{
			return FixResults(AutocompleteGeocoder.RunSearch(args, new GeocodeContext()));
		}

		private AutocompleteGeocoderResult FixResults(AutocompleteGeocoderResult result)
		{
			// Mutates and returns the same result object: a client reporting 4.4.9 that gets
			// TooGeneric receives TooManyResults, while 4.5.0 or later sees TooGeneric unchanged.
			if (this.ClientVersion < new Version("4.5.0") && result.Status == SearchResult.TooGeneric)
				result.Status = SearchResult.TooManyResults;
			return result;
		}
	}
}
