/*
 * Runs an action, measures its wall-clock time using DateTime.Now, and passes that time to the
 * callback, which is skipped if the action throws.
 */
using System;

namespace Support {
    static class JobTimeoutRunner {
        internal static void Run(System.Action action, System.Action<TimeSpan> reportElapsed) {
            var start = DateTime.Now;
            action();
            var done = DateTime.Now;
            reportElapsed(done - start);
        }
    }
}
