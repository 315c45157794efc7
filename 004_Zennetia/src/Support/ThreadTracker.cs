/*
 * Keeps an opt-in registry of threads keyed by managed thread id, each with a weak reference and
 * the stack trace taken where it was registered, and reports on the ones still alive. Registration
 * and removal do nothing while tracking is off. All registry access in these methods locks the
 * dictionary itself. Removal uses the calling thread's id, so each thread must remove its own
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Text;

namespace Support
{
    internal static class ThreadTracker
    {
        #region Configuration
        private static bool enableThreadTracking;
        public static bool EnableThreadTracking
        {
            get { return enableThreadTracking; }
            set { enableThreadTracking = value; }
        }

        #endregion

        #region Fields

        private struct ThreadEntry
        {
            /// <summary>
            /// Weak, so the registry does not keep finished Thread objects from being collected.
            /// </summary>
            public WeakReference ThreadRef;
            public String CreationStack;
        }

        private static Dictionary<Int32, ThreadEntry> ThreadList =
            new Dictionary<Int32, ThreadEntry>();
        /// <summary>
        /// Peak registry size seen at any registration; it never decreases.
        /// </summary>
        private static Int32 MaxThreadCount;
        #endregion

        #region Methods


        #region Report Methods

        public static Int32 GetThreadReport(out String report)
        {
            StringBuilder traces = new StringBuilder();
            Int32 numThreads;
            Int32 aliveThreads = 0;

            lock(ThreadList)
            {
                foreach(KeyValuePair<Int32, ThreadEntry> tId in ThreadList)
                {
                    Thread currentThread = (Thread)tId.Value.ThreadRef.Target;
                    // Entries for collected or finished threads still count in the header's
                    // registered total but get no trace.
                    if(currentThread == null || !currentThread.IsAlive)
                        continue;
                    aliveThreads++;

                    traces.AppendFormat(
                        @"{0}========== Thread {1}{0}{2}",
                        Environment.NewLine,
                        currentThread.Name,
                        tId.Value.CreationStack
                    );
                }
                numThreads = ThreadList.Count;
            }

            // With three entries, two of them alive, and a peak of five, the header reads
            // "registered 3, alive 2, max registered 5".
            String header = String.Format("registered {0}, alive {1}, max registered {2}\n", 
                ThreadList.Count, aliveThreads, MaxThreadCount);

            report = header + traces.ToString();
            return numThreads;
        }

        #endregion

        #region Registration Methods

        public static void RegisterThread(Thread thread)
        {
            if(EnableThreadTracking == false) return;
            // Captured on the registering thread, so the trace shows where the thread was created,
            // not what it runs.
            StackTrace trace = new StackTrace();

            lock(ThreadList)
            {
                // Indexer assignment overwrites an earlier entry with the same id instead of
                // throwing.
                ThreadList[thread.ManagedThreadId] = new ThreadEntry()
                {
                    ThreadRef = new WeakReference(thread),
                    CreationStack = trace.ToString()
                };
                MaxThreadCount = Math.Max(ThreadList.Count, MaxThreadCount);
            }

        }

        public static void UnregisterCurrentThread()
        {
            if(EnableThreadTracking == false) return;
            lock(ThreadList)
            {
                ThreadList.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }

        #endregion

        #endregion
    }
}
