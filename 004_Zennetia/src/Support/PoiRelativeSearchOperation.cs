using Zennetia.SyraLor;
using Zennetia.SyraLor.Compiler;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
	/// <summary>A RelativeSearchOperation subclass that looks for POI outers near inners.</summary>
	class PoiRelativeSearchOperation : RelativeSearchOperation
	{
		private PoiType[] m_poiTypes;

		public PoiRelativeSearchOperation(LocationSearchArgs searchArgs) : base(searchArgs)
		{
		}

		protected override bool PrepareForQuery(string outerQuery)
		{
			// Check whether the outer query is for a specific type of POI
			m_poiTypes = PoiTypesForOuterQuery(outerQuery);
			// Returns false when the outer query names no POI type, so the search is skipped.
			return m_poiTypes.Length > 0;
		}

		protected override LocationSearchSuggestion[] SearchNearInnerSuggestion(string outerQuery, LocationSearchSuggestion innerSuggestion, RelativeSource.RelativeQueryType relativeType)
		{
			LocationSearchSuggestion[] outerResults;

            // Without a bounding box, or for an "in" query, the search is made around a single
            // point, which is the location or the midpoint.
            if (relativeType == RelativeSource.RelativeQueryType.In || innerSuggestion.BoundingBox == null)
            {
                // do the search within the location of the point
                LatLon location = LocationOrMidPoint(innerSuggestion);
                outerResults = PoiSearchHelper.Search(null, location, m_poiTypes, SearchArgs.Countries, SearchArgs.ResultsLimit, LocationSearch.ResultType.RelativeLocalPointOfInterest);
            }
            else
            {
                // do the search within the bounding box
                outerResults = PoiSearchHelper.Search(null, innerSuggestion.BoundingBox, m_poiTypes, SearchArgs.Countries, SearchArgs.ResultsLimit, LocationSearch.ResultType.RelativeLocalPointOfInterest);
            }

			return outerResults;	
		}

		protected override double GetOuterConfidence(LocationSearchSuggestion outerSuggestion, BoundingBox innerSuggestionLocation)
		{
			// The POI's name and location are scored against the inner suggestion's box, so a
			// nearer or better-matching POI can score higher.
			return PoiSearchHelper.ComputeConfidence(outerSuggestion.Name, outerSuggestion.Location, null, innerSuggestionLocation);
		}

		/// <summary>
		/// Adds nothing to the base behavior.
		/// </summary>
		public override bool TryCancel()
		{
			return base.TryCancel();
		}
	}
}
