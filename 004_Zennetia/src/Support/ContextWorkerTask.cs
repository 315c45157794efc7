/*
 * Runs a delegate on the work-intensive worker pool while HttpContext.Current is set to the
 * request context captured at construction, so code in the delegate sees the originating request.
 * DoJob swaps that context in, runs the action and restores the thread's previous context even
 * when the action throws. Fail reports to the base class before calling the supplied failure
 * delegate, and each cull is counted in the GeoStream statistics.
 */
using System;
using System.Web; 
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
    internal class ContextWorkerTask : WorkerPoolTask
    {        
        /// <summary>
        /// Handed to the base constructor as a one-minute TimeSpan.
        /// </summary>
        private const int secondsBetweenCulls = 60;
        private string requestKey;
        private DateTime lastUpdateTime = DateTime.Now;
        private HttpContext originalContext;
        private Action action;
        private Action<string> failAction; 

        public ContextWorkerTask(string key, HttpContext context, Zennetia.SyraLor.Diagnostics.ILogger _logger, Action doWork, Action<string> failDelegate)
            : base(WorkerPoolType.WorkIntensive, _logger, TimeSpan.FromSeconds (secondsBetweenCulls))
        {
            requestKey = key;
            originalContext = context;
            action = doWork;
            failAction = failDelegate;
        }

        public override string RequestKey
        {
            get { return requestKey; }
        }

        public override void DoJob()
        {
            var httpContext = HttpContext.Current;

            try
            {
                HttpContext.Current = originalContext;
                action();

            }
            finally
            {
                // Restoring in finally keeps a pool thread from carrying this request's context
                // into its next job.
                HttpContext.Current = httpContext;

            }
        }

        public override void Fail(string message)
        {     
            base.Fail(message);
            failAction(message); 
        }

        protected override void Cull()
        {
            base.Cull();
            GeoStreamStatistics.IncrementCulledRequests();
        }
    }
}
