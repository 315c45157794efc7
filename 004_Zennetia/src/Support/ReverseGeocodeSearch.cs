using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
	/// <summary>
	/// A location search that reverse geocodes a coordinate query.
	/// </summary>
	internal class ReverseGeocodeSearch:LocationSearchOperation{
		private LocationSearchArgs args;
		/// <summary>
		/// The minimum confidence for a match of a street.
		/// </summary>
		private const double streetConfidence = 1.0;
		/// <summary>
		/// The minimum confidence for a match of a vertex.
		/// </summary>
		private const double vertexConfidence = .95;
		
		/// <summary>
		/// Creates the search for the given arguments.
		/// </summary>
		/// <param name="inArgs">The search arguments; the query holds the coordinate.</param>
		public ReverseGeocodeSearch(LocationSearchArgs inArgs){
			args = inArgs;
		}
		
		/// <summary>
		/// Reverse geocodes the query and returns the suggestion found.
		/// </summary>
		public override LocationSearchResult FindResults() {
			// Stays empty when the query is not a coordinate. The FormatException is swallowed,
			// but other exceptions still propagate.
			LocationSearchSuggestion[] results = new LocationSearchSuggestion[0];
			try{
				LatLon loc = new LatLon(args.Query);
				GeoCodeFull gc = GeoCoder.ReverseGeoCodeFull(loc);
				// A found address without a primary name counts as a vertex. No result or no
				// address gives Unknown.
				LocationSearch.ResultType resultType = gc != null && gc.Address != null ?
																(string.IsNullOrEmpty(gc.Address.PrimaryName)) ? LocationSearch.ResultType.Vertex : LocationSearch.ResultType.Street
					: LocationSearch.ResultType.Unknown;
				// If the caller's filter would drop this type, the result becomes a bare
				// coordinate instead of an empty list.
				if((args.ResultTypes & resultType) == 0){ //If a requested filter will always cause the result to be removed.
					resultType = LocationSearch.ResultType.ReverseGeocode;
				}
				LocationSearchSuggestion output;
				if (resultType != LocationSearch.ResultType.ReverseGeocode)
				{
				    Address oAdd = gc.Address;
				    output = new LocationSearchSuggestion
				    {
				        ResultType = resultType,
				        Location = loc,
				        Confidence = 1,
				        StreetNumber = oAdd.Number,
				        StreetName = resultType == LocationSearch.ResultType.Street ? oAdd.PrimaryName : null,
				        Regions = oAdd.Regions,
				        Subregions = oAdd.SubRegions,
				        PostCode = oAdd.PostalCode,
				        Country = oAdd.Country,
				        DisplayText = oAdd.ToString(),
				        Address = oAdd.ToGeocodeResult().FoundAddress
				    };
				    output.SetLink(gc.StreetLink);
				    output.SetNameFromOtherFields();
				}
				else
				{
				    output = new LocationSearchSuggestion
				    {
				        ResultType = resultType,
				        Location = loc,
				        Confidence = vertexConfidence,
				        DisplayText = loc.ToString()
				    };
				}
				results = new LocationSearchSuggestion[] { output };
			}catch(FormatException){
			}
			return new LocationSearchResult{
											Suggestions = results,
											Errors=new string[0],
											Status = SearchResult.SearchCompleted
										};
		}
		
		/// <summary>
		/// Always succeeds.
		/// </summary>
		public override bool TryCancel() {
			// There is no pending work to stop, since FindResults runs synchronously.
			return true;
		}
	}
}
