using System;
using System.Threading;
using System.Threading.Tasks;



namespace LanraVia
{
    public class SameThreadLoopJobs<TReturn>: IDisposable where TReturn : class
    {
        private CancellationTokenSource _cancelTokenSource;
        private AutoResetEvent _signalLoop ; 
        private AutoResetEvent _signalJob;


        public void Dispose()
        {
            StopLoop();
        }

        public virtual TReturn DoJob(params object[] parameter)
        {
            return default(TReturn);
        }
        //loop beginning

        protected virtual void InitLoop()
        {

        }
        //loop ending
        protected virtual void CancelLoop() { }


        protected virtual void RenderJob()
        {

        }

        /// <summary>
        /// Wakes the loop task and blocks the calling thread until RenderJob calls ReportJobDone.
        /// If that never happens, the caller waits forever.
        /// </summary>
        protected void ReportNewJob()
        {
            _signalLoop.Set();
            _signalJob.WaitOne();
    
        }
        protected void ReportJobDone()
        {
            _signalJob.Set();
        }

        /// <summary>
        /// Must run before ReportNewJob or StopLoop can use the signals. Init, render and cancel
        /// hooks all run on one background task.
        /// </summary>
        protected void RunLoop()
        {
            _cancelTokenSource = new CancellationTokenSource();
            CancellationToken canceltoken = _cancelTokenSource.Token;
            _signalLoop = new AutoResetEvent(false);
            _signalJob = new AutoResetEvent(false);

            Task.Run(() =>
            {
                InitLoop();
                do
                {
                    // Cancellation is only seen after a wake, so StopLoop also sets the signal to
                    // let the loop leave.
                    _signalLoop.WaitOne();
                    RenderJob();
                } while (!canceltoken.IsCancellationRequested);
                CancelLoop();

            }, canceltoken).ContinueWith(t =>
            {
                t.Status.ToString();
            });
            
        }



        protected void StopLoop()
        {
            if (_cancelTokenSource != null) { _cancelTokenSource.Cancel(); }
            if (_signalLoop != null) { _signalLoop.Set(); }
        }
    }
}
