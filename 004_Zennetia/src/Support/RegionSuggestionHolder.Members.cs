using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
    /// <summary>
    /// The names the autocomplete geocoder drives a holder's region and street searches by.
    /// </summary>
    internal partial class RegionSuggestionHolder
    {
        /// <summary>
        /// True once the holder's regions are complete, so the geocoder skips another region
        /// search.
        /// </summary>
        internal bool SkipRegionSearch
        {
            get { return this.RegionsComplete; }
        }

        internal bool SkipStreetSearch
        {
            get { return this.StreetsComplete; }
        }

        internal AutocompleteQuery Query
        {
            get { return this.QueryRegionForm; }
        }

        /// <summary>
        /// The count is passed by ref so the callee's changes reach the caller.
        /// </summary>
        internal SearchResult SearchRegions(ref int numberOfResultsRemaining)
        {
            return this.GetRegions(ref numberOfResultsRemaining);
        }

        internal SearchResult SearchStreets(ref int numberOfResultsRemaining, int extraResultsToGet)
        {
            return this.GetStreets(ref numberOfResultsRemaining, extraResultsToGet);
        }

        /// <summary>
        /// Static entry point for the geocoder to getSearchedString.
        /// </summary>
        internal static string DetermineSearchedName(AutocompleteQuery query, StreetData streetData)
        {
            return getSearchedString(query, streetData);
        }
    }
}
