/*
 * Wraps a DrillDownGeoCoder's begin, end and abort calls for regions and streets behind
 * IAsyncSearchable, so AsyncSearcher subclasses can drive them. BeginSearch starts a request and
 * stores its handle when the callback fires. GrabResults then ends that request, and AbortSearch
 * cancels it. A counter captured at the start lets a late callback from an aborted request be
 * dropped instead of overwriting newer state.
 */
using System;
using Zennetia.SyraLor;
using Support;

namespace Support
{
    /// <summary> Internal. A class that searches for regions. </summary>
    internal class RegionSearchAdapter : IAsyncSearchable<RegionData>
    {
        readonly DrillDownGeoCoder dataSource;

        IAsyncResult HandleToResults;

        IAsyncResult pendingSearch;

        /// <summary>
        /// Incremented on every abort, so a callback whose captured count differs belongs to a
        /// cancelled request.
        /// </summary>
        int abortCount;

        internal RegionSearchAdapter(DrillDownGeoCoder dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Passed to BeginGetRegions as the level of each new search, and set through
        /// DDGCRegionSearcher.Level.
        /// </summary>
        internal int Level { get; set; }

        public void BeginSearch(string query, Action callback)
        {
            // Snapshot of the abort count, for example 0. If AbortSearch runs before the callback,
            // the count becomes 1 and the callback returns without storing the handle or calling
            // callback.
            int aborts = abortCount;
            pendingSearch = dataSource.BeginGetRegions(Level, query, result => {
                if (aborts != abortCount)
                    return;
                HandleToResults = result;
                callback();
            }, null);
        }

        public Result<RegionData> GrabResults()
        {
            // A null handle means no search has completed since the last abort, so an empty
            // cancelled result is built instead of calling EndGetRegions.
            return (HandleToResults == null) ? new RegionSearchResult
            {
                Status = SearchResult.SearchCancelled,
                Results = new RegionData[0]
            } : dataSource.EndGetRegions(HandleToResults);
        }

        public void AbortSearch()
        {
            abortCount++;
            dataSource.AbortGetRegions(pendingSearch);
            // Cleared so that a following GrabResults reports cancellation rather than ending the
            // aborted handle.
            HandleToResults = null;
        }

        int searchDelay;
        public int SearchDelay
        {
            get { return searchDelay; }
            set { searchDelay = value; }
        }

        public bool CanSearchEmptyString
        {
            // Region searches run even for an empty query, unlike street searches.
            get { return true; }
        }
    }

    /// <summary> Internal. A class that searches for streets. </summary>
    internal class StreetSearchAdapter : IAsyncSearchable<StreetData>
    {
        readonly DrillDownGeoCoder dataSource;

        IAsyncResult HandleToResults;

        IAsyncResult pendingSearch;

        int abortCount;

        internal StreetSearchAdapter(DrillDownGeoCoder dataSource)
        {
            this.dataSource = dataSource;
        }

        public void BeginSearch(string query, Action callback)
        {
            int aborts = abortCount;
            pendingSearch = dataSource.BeginGetStreets(query, result =>
                {
                    // Same staleness check as for regions: a callback from before an abort is
                    // ignored.
                    if (aborts != abortCount)
                        return;
                    HandleToResults = result;
                    callback();
                },
                                       null);
        }

        public Result<StreetData> GrabResults()
        {
            return HandleToResults == null ? new StreetSearchResult
            {
                Results = new StreetData[0],
                Status = SearchResult.SearchCancelled
            } : dataSource.EndGetStreets(HandleToResults);
        }

        public void AbortSearch()
        {
            abortCount++;
            dataSource.AbortGetStreets(pendingSearch);
            HandleToResults = null;
        }

        #region IAsyncSearchable Members

        int searchDelay;
        public int SearchDelay
        {
            get { return searchDelay; }
            set { searchDelay = value; }
        }

        public bool CanSearchEmptyString
        {
            // Street searches are not run for an empty query.
            get { return false; }
        }

        #endregion
    }
}

namespace Zennetia.SyraLor
{
    /// <summary> A selector for street names. </summary>
    public class DDGCStreetSearcher : AsyncSearcher<StreetData, StreetSearchResult>
    {
        /// <summary>
        /// Accepts any street searchable, rather than building an adapter itself as the region
        /// searcher does.
        /// </summary>
        internal DDGCStreetSearcher(IAsyncSearchable<StreetData> searchable) : base(searchable)
        { }

        // The GetStreets() methods appear on the DataSource
    }

    /// <summary>
    /// A selector for regions, used by drill-down address queries.
    /// Results are returned asynchronously.
    /// </summary>
    public class DDGCRegionSearcher : AsyncSearcher<RegionData, RegionSearchResult>
    {

        internal DDGCRegionSearcher(DrillDownGeoCoder dataSource) : base(new RegionSearchAdapter(dataSource))
        { }

        public int Level 
        {
            // The cast finds a RegionSearchAdapter because the constructor passes one to the base.
            get { return (Searchable as RegionSearchAdapter).Level; }
            set { (Searchable as RegionSearchAdapter).Level = value; }
        }
    }
}
