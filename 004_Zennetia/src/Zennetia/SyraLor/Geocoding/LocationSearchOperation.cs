/*
 * Base for a location search source: FindResults produces results, TryCancel asks it to stop, and
 * an optional hook adjusts suggestions before merging.
 */
namespace Zennetia.SyraLor.Geocoding
{
    using System.Collections.Generic;

    public abstract class LocationSearchOperation
    {
        public virtual void  PreprocessResultsBeforeMerge(List<LocationSearchSuggestion> suggestionsFromOtherSources, List<LocationSearchSuggestion> suggestionsFromThisSource)
        {
        }

        public abstract LocationSearchResult FindResults();

        public abstract bool TryCancel();
    }
}
