/*
 * Runs one point-of-interest search through PoiSearchHelper and wraps the returned suggestions in
 * a result whose status shows whether the result limit was reached.
 */
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor;

namespace Support
{
	internal class PoiSearchOperation : LocationSearchOperation
	{
		private const int MaxResults = 10;
		
		private LocationSearchArgs args;
		
		public PoiSearchOperation(LocationSearchArgs searchArgs)
		{
			args = searchArgs;
		}
		
		public override LocationSearchResult FindResults()
		{
			// An empty type list becomes null, so the helper never receives an empty array.
			PoiType[] poiTypes = ArrayUtils.IsNullOrEmpty(args.PoiTypes)
			    ? null
			    : args.PoiTypes;
			LocationSearchSuggestion[] suggestions =
				PoiSearchHelper.Search(args.Query, args.LocationHint, poiTypes,
				                       args.Countries, args.ResultsLimit,
				                       LocationSearch.ResultType.IndividualLocalPointOfInterest);
			// Status becomes TooManyResults once the suggestion count reaches ResultsLimit, for
			// example 10 of 10. Fewer suggestions give SearchCompleted.
			return new LocationSearchResult{
			                       	Suggestions = suggestions,
			                       	Errors = new string[0],
			                       	Status = suggestions.Length < args.ResultsLimit ? SearchResult.SearchCompleted : SearchResult.TooManyResults
			                       };
		}
		
		/// <summary>
		/// Returns true unconditionally and stops nothing.
		/// </summary>
		public override bool TryCancel()
		{
			return true;
		}
	}
}
