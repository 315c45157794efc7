/*
 * Runs a drill-down search on its own thread, created with the calling thread's repository, and
 * reports it through an AsyncSearch that other code places in currentSearch after setting
 * searchString and signalling searchSignal. Each pass clears the results, calls the supplied
 * search method with MaxLevel, sorts results that were not cancelled, marks the search completed,
 * sets its wait handle and invokes its callback. If searchString changed while a search ran, the
 * worker signals itself and repeats with the new string. idleSignal is set only while the thread
 * waits, and Start must be called before any search proceeds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    internal class DrillDownSearchWorker<SearchResultType>
        where SearchResultType : IComparable
    {


        /// <summary>
        /// Fills the given list with matches for the search string down to the given level;
        /// returning SearchResult.SearchCancelled skips sorting and completion.
        /// </summary>
        public delegate SearchResult SearchMethod(string searchString, List<SearchResultType> results, int level);
        /// <summary>
        /// Read at the start of each search, so a change affects the next search and not the one
        /// running.
        /// </summary>
        public int MaxLevel;
        private readonly SearchMethod searchMethod;
        private readonly Thread searchThread;

        /// <summary>
        /// Holds NoSearch when there is nothing to do; every check compares against NoSearch by
        /// reference.
        /// </summary>
        public AsyncSearch<SearchResultType> currentSearch;

        public readonly AsyncSearch<SearchResultType> NoSearch = new AsyncSearch<SearchResultType>();

        public readonly AsyncSearch<SearchResultType> pendingSearch = new AsyncSearch<SearchResultType>();

        public string searchString = string.Empty;

        // Wait handle exposed objects.
        public readonly AutoResetEvent searchSignal = new AutoResetEvent(false);
        public readonly ManualResetEvent idleSignal = new ManualResetEvent(false);

        /// <summary>
        /// The loop takes this lock only when it clears currentSearch back to NoSearch.
        /// </summary>
        public readonly object syncLock = new object();

        public readonly GeocodeContext state = new GeocodeContext();

        private readonly DrillDownGeoCoder parent;

        public DrillDownSearchWorker(DrillDownGeoCoder parent, SearchMethod searchMethod)
        {
            this.searchMethod = searchMethod;

            currentSearch = NoSearch;

            this.parent = parent;

            // The thread is created here but runs only after Start.
            searchThread = GBThread.CreateThread(
                SearchEntryPoint,
                Repository.CurrentThreadRepository,
                "Drilldown Geocoder " + typeof(SearchResultType).Name + " Search Thread",
                ThreadPriority.Normal);
        }

        public void Start()
        {
            searchThread.Start();
        }

        private void SearchEntryPoint()
        {
            string lastSearchString = String.Empty;
            while (parent.isRunning)
            {
                // This block settles the previous pass before waiting again.
                if (currentSearch != NoSearch)
                {
                    var latestWaitHandle = (ManualResetEvent)currentSearch.AsyncWaitHandle;

                    // An unchanged string means the last search is final, so the slot is cleared;
                    // a changed string self-signals so the wait below returns at once and reruns.
                    if (lastSearchString == searchString)
                    {
                        lock (syncLock)
                        {
                            currentSearch = NoSearch;
                        }
                    }
                    else
                    {
                        searchSignal.Set();
                    }

                    // Waiters on the previous search are released in both cases.
                    latestWaitHandle.Set();
                }

                idleSignal.Set();
                searchSignal.WaitOne();
                idleSignal.Reset();
                
                // Disposal is checked after waking, so signalling searchSignal during disposal
                // ends the thread without running a search.
                if (parent.isDisposed)
                {
                    return;
                }

                if (currentSearch != NoSearch)
                {
                    currentSearch.ResultsFound = new List<SearchResultType>();

                    if (currentSearch != NoSearch)
                    {
                        // Recorded before the call so a searchString change made during the search
                        // can be detected afterwards.
                        lastSearchString = searchString;

                        currentSearch.IsCompleted = false;
                        var result = searchMethod(searchString, currentSearch.ResultsFound, MaxLevel);

                        currentSearch.Result = result;

                        // A string changed mid-search sets the signal so the next loop pass reruns
                        // instead of blocking.
                        if (lastSearchString != searchString)
                        {
                            searchSignal.Set();
                        }

                        if (result != SearchResult.SearchCancelled)
                        {
                            result = SearchResult.FilteringComplete;

                            // Leaves without sorting or completing when the search was cleared
                            // while running.
                            if (currentSearch == NoSearch)
                                continue;

                            currentSearch.ResultsFound.Sort();
                        }

                        if (result == SearchResult.SearchCancelled || (currentSearch != NoSearch && !currentSearch.IsCompleted))
                        {
                            if (currentSearch != NoSearch && (result == SearchResult.FilteringComplete) && !currentSearch.IsCompleted)
                            {
                                MarkCompleted();
                                // The wait handle and callback fire only if no newer string
                                // arrived; otherwise the rerun reports instead.
                                if (currentSearch != NoSearch && lastSearchString == searchString)
                                {
                                    ((ManualResetEvent)currentSearch.AsyncWaitHandle).Set();
                                    var asyncCallback = currentSearch.AsyncCallback;
                                    if (asyncCallback != null)
                                    {
                                        asyncCallback(currentSearch);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calling this from elsewhere while a search runs makes the loop skip its own completion
        /// step and callback for that search.
        /// </summary>
        public void MarkCompleted()
        {
            if (currentSearch != NoSearch)
            {
                currentSearch.IsCompleted = true;
            }
        }

        public void Join(TimeSpan timeout)
        {
            // Waits at most the timeout, truncated to whole milliseconds, for the thread to exit.
            searchThread.Join((int)timeout.TotalMilliseconds);
        }
    }
}
