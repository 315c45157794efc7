using System;
using System.Collections.Generic;
using System.Threading;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Contains the results of the search.
    /// </summary>
    [Unobfuscated]
    public class Result<ResultElementT>
    {
        /// <summary>
        /// An array of the requested search results.
        /// </summary>
        [Unobfuscated]
        public ResultElementT[] Results { get; internal set; }

        /// <summary>
        /// The status of the search initiated.
        /// </summary>
        [Unobfuscated]
        public SearchResult Status { get; internal set; }
    }

    /// <summary>
    /// Specialty of Result used for <see cref="Geocoder.AsyncFindStreets"/>.
    /// Contains the results of the search.
    /// </summary>
    [Unobfuscated]
    public class StreetSearchResult : Result<StreetData>
    {
    }

    /// <summary>
    /// Specialty of Result used for <see cref="Geocoder.AsyncFindRegions"/>.
    /// Contains the results of the search.
    /// </summary>
    [Unobfuscated]
    public class RegionSearchResult : Result<RegionData>
    {
    }

    /// <summary>
    /// Provides details about a SyraLor geocoding asynchronous request
    /// </summary>
    /// <typeparam name="T">The <see cref="Type"/> of results requested for <see cref="ResultsFound"/></typeparam>
    public class AsyncSearch<T> : IAsyncResult
    {
        private AsyncCallback _asyncCallback;
        private List<T> _resultsFound;
        private SearchResult _result;
        private object _state;
        private WaitHandle _waitHandle;
        private bool _completed;

        /// <summary>
        /// Initalises a new <see cref="AsyncSearch{}"/> instance
        /// </summary>
        public AsyncSearch()
        {
            // ResultsFound is never null, so readers can enumerate it before any result arrives.
            ResultsFound = new List<T>();
            IsCompleted = false;
            // Starts unsignalled because the search has not finished yet. Nothing in this class
            // sets it.
            AsyncWaitHandle = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Should the <see cref="BackgroundGeocoder.BeginSearch"/> callback be called when this search is completed
        /// </summary>
        internal AsyncCallback AsyncCallback
        {
            get { return _asyncCallback; }
            set { _asyncCallback = value; }
        }

        /// <summary>
        /// Subset of matching results found for this search.
        /// </summary>
        public List<T> ResultsFound
        {
            get { return _resultsFound; }
            internal set { _resultsFound = value; }
        }

        /// <summary>
        /// The result of the search
        /// </summary>
        public SearchResult Result
        {
            get { return _result; }
            internal set { _result = value; }
        }

        /// <summary>
        /// The object state that was passed to the BeginSearch method
        /// </summary>
        public object AsyncState
        {
            get { return _state; }
            internal set { _state = value; }
        }

        /// <summary>
        /// A WaitHandle as specified on IAsyncResult MSDN Documentation
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
            private set { _waitHandle = value; }
        }

        /// <summary>
        /// Whether search completed before BeginSearch returned
        /// (Always false)
        /// </summary>
        public bool CompletedSynchronously
        {
            // Results are always produced in the background, never inside BeginSearch.
            get { return false; }
        }

        /// <summary>
        /// Whether the request has been processed.
        /// </summary>
        public bool IsCompleted
        {
            get { return _completed; }
            internal set { _completed = value; }
        }
    }

    /// <summary>
    /// Provides search-as-you-type. When a query extends the last one, cached results are filtered
    /// locally and shown at once. Otherwise a fresh background search is started and its batches
    /// are accumulated.
    /// </summary>
    [Unobfuscated]
    public class AsyncSearcher<ResultElementT, ResultT> where ResultT : Result<ResultElementT>, new()
        where ResultElementT : ISearchResult
    {
        private string _lastQuery = string.Empty;
        private List<ResultElementT> _cachedResults = new List<ResultElementT>();
        internal readonly IAsyncSearchable<ResultElementT> Searchable;

        /// <summary>
        /// Occurs when results are found
        /// </summary>
        public event Action<ResultT> OnFoundResults = result => { };

        protected void RaiseOnFoundResults(ResultT result)
        {
            OnFoundResults(result);
        }

        internal AsyncSearcher(IAsyncSearchable<ResultElementT> searchable)
        {
            Searchable = searchable;
            // Only region searches are treated as fully filterable. For them, a narrowed cache is
            // final (Found) and no new native search is started.
            _previousSearchMayBeFiltered = searchable is RegionSearchAdapter;
        }

        /// <summary>
        /// Obsolete. Delay is no longer available.
        /// </summary>
        [Obsolete("DrillDownGeocoder now starts a search immediately, as it can be terminated, rather than delaying its start")]
        public int SearchDelay { get { return 0; } set { } }

        /// <summary>
        /// Obsolete. Please use the Result.Status member of the object passed to subscribers of the OnFoundResults event.
        /// </summary>
        [Obsolete("Please use the Result.Status member of the object passed to subscribers of the OnFoundResults event.")]
        public SearchResult Status { get; private set; }

        private readonly bool _previousSearchMayBeFiltered;

        /// <summary>
        /// Refines the search results for the current search term.
        /// </summary>
        /// <param name="query">The new search term</param>
        public virtual void ChangeSearchTerm(string query)
        {
            // Any running search is aborted first, so HandleResults from an older query stops
            // adding to the cache before it is cleared below.
            Searchable.AbortSearch();
            // Reports NothingToSearchFor with an empty array instead of searching for an empty or
            // null query.
            if (!Searchable.CanSearchEmptyString && string.IsNullOrEmpty(query))
            {
                ResultT r = new ResultT();
                r.Results = new ResultElementT[0];
                r.Status = SearchResult.NothingToSearchFor;
                this.OnFoundResults(r);
                return;
            }
            ResultT result = new ResultT();
            // Cache reuse needs a non-empty previous query, or a searchable that accepts empty
            // strings. Example: "lon" followed by "lond" filters the cached "lon" matches, while
            // "par" after "lon" starts over with an empty list.
            if ((!string.IsNullOrEmpty(_lastQuery) || Searchable.CanSearchEmptyString)
                && query.StartsWith(_lastQuery) && _cachedResults.Count > 0)
            {
                result.Status = _previousSearchMayBeFiltered ? SearchResult.FilteringComplete : SearchResult.Searching;
                lock (_cachedResults)
                    result.Results = _cachedResults.FindAll(element => element.MatchesQuery(query)).ToArray();
            }
            else
            {
                result.Status = SearchResult.Searching;
                result.Results = new ResultElementT[0];
            }
            this.OnFoundResults(result);
            // The cache is cleared after the results were copied into an array, so subscribers
            // keep their snapshot.
            lock (_cachedResults)
                _cachedResults.Clear();
            // A Found status means the filtered cache is complete. The filtered results become the
            // new cache and no background search runs.
            if (result.Status == SearchResult.FilteringComplete)
            {
                _lastQuery = query;
                lock (_cachedResults)
                    _cachedResults.AddRange(result.Results);
                return;
            }
            Searchable.BeginSearch(query, this.HandleResults);
            // _lastQuery is updated only after the search has been started, so the prefix test on
            // the next keystroke compares against the query that is actually running.
            _lastQuery = query;
        }

        /// <summary>
        /// Runs as the BeginSearch callback and keeps pulling batches until the status is no longer
        /// Searching. Every event carries the whole accumulated cache, not only the newest batch.
        /// </summary>
        private void HandleResults()
        {
            SearchResult result = SearchResult.Searching;
            while (result == SearchResult.Searching)
            {
                var search = Searchable.GrabResults();
                // The lock matches the FindAll in ChangeSearchTerm, because both threads touch the
                // cache.
                ResultElementT[] snapshot;
                lock (_cachedResults)
                {
                    _cachedResults.AddRange(search.Results);
                    snapshot = _cachedResults.ToArray();
                }
                var toReturn = new ResultT { Status = search.Status, Results = snapshot };
                result = toReturn.Status;
                OnFoundResults(toReturn);
            }
        }
    }
}
