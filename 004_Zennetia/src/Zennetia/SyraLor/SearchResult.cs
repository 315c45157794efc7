namespace Zennetia.SyraLor
{
    /// <summary>
    /// Tells why a search has terminated
    /// </summary>
    public enum SearchResult
    {
        /// <summary>
        /// Search has run to completion with expected results
        /// </summary>
        SearchCompleted,
        /// <summary>
        /// Search has been cancelled via a method of cancellation
        /// </summary>
        SearchCancelled,
        /// <summary>
        /// Too many results returned so search terminated early
        /// </summary>
        TooManyResults,
        /// <summary>
        /// Nothing to search for because parameters were out of range
        /// </summary>
        NothingToSearchFor,
        /// <summary>
        /// Search is currently in progress
        /// </summary>
        Searching,
        /// <summary>
        /// Filtering has finished
        /// </summary>
        FilteringComplete,
        /// <summary>
        /// If search timeout has been set and search has taken longer than that time
        /// </summary>
        Timeout,
        /// <summary>
        /// In the case where the number of results per location has been set and the search was run
        /// too generic so the algorithm gave up returning everything it had seen during the search
        /// </summary>
        TooGeneric
    }

}
