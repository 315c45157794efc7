using System;
using System.Threading;

namespace Support
{
    /// <summary>
    /// Groups the searches that may be stopped together. Every cancel flag handed out belongs to
    /// the context; an abort request cancels all the flags handed out before it, while flags
    /// created afterwards start uncancelled, so one context can serve search after search.
    /// </summary>
    internal class GeocodeContext
    {
        private int generation;

        /// <summary>
        /// Polled by a running search; it reports cancelled once its context has been aborted
        /// after the flag was created, or once the flag itself was cancelled.
        /// </summary>
        internal class CancelFlag
        {
            private readonly GeocodeContext context;
            private readonly int generation;
            private volatile bool cancelled;

            internal CancelFlag(GeocodeContext context)
            {
                this.context = context;
                this.generation = context.generation;
            }

            public bool IsCancelled
            {
                get { return cancelled || Thread.VolatileRead(ref context.generation) != generation; }
            }

            public bool SearchCancelled
            {
                get { return IsCancelled; }
            }

            public bool IsAborting
            {
                get { return IsCancelled; }
            }

            public void Cancel()
            {
                cancelled = true;
            }
        }

        public CancelFlag CreateCancelFlag()
        {
            return new CancelFlag(this);
        }

        public CancelFlag NewCancelFlag()
        {
            return CreateCancelFlag();
        }

        /// <summary>
        /// The flag for a search that should stop on the next abort of this context.
        /// </summary>
        public CancelFlag GetCancelFlag()
        {
            return CreateCancelFlag();
        }

        public void AbortRequested()
        {
            Interlocked.Increment(ref generation);
        }

        public void Cancel()
        {
            AbortRequested();
        }

        public void CancelPendingRequests()
        {
            AbortRequested();
        }
    }
}
