/*
 * Runs derived-class work on one background thread. RunLoop starts a single task that calls
 * InitLoop once, then repeatedly waits for a signal and calls RenderJob, and calls CancelLoop when
 * cancellation is seen. Because the whole loop is one synchronous delegate, those overrides all
 * run on the same thread. A caller on another thread uses ReportNewJob to wake the loop and block
 * until RenderJob calls ReportJobDone. RunLoop must come first, because it creates the events and
 * the token that the other methods use.
 */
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
        /// <summary>
        /// Set when the loop task faults; ReportNewJob checks it before and after waiting, so
        /// callers get an exception instead of waiting forever.
        /// </summary>
        private volatile Exception _loopError;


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
        /// If that never happens while the loop runs, the caller waits forever; if the loop has failed, it throws.
        /// </summary>
        protected void ReportNewJob()
        {
            if (_loopError != null) { throw new InvalidOperationException("The job loop has stopped.", _loopError); }
            _signalLoop.Set();
            // The loop and the caller exchange one signal in each direction, so one waiting caller
            // is matched with one RenderJob pass.
            _signalJob.WaitOne();
            if (_loopError != null)
            {
                // The job event is set again before throwing, so another caller blocked on the
                // same AutoResetEvent also wakes and sees the error.
                _signalJob.Set();
                throw new InvalidOperationException("The job loop has stopped.", _loopError);
            }
    
        }
        protected void ReportJobDone()
        {
            _signalJob.Set();
        }

        protected void RunLoop()
        {
            _cancelTokenSource = new CancellationTokenSource();
            CancellationToken canceltoken = _cancelTokenSource.Token;
            _signalLoop = new AutoResetEvent(false);
            _signalJob = new AutoResetEvent(false);
            _loopError = null;

            Task.Run(() =>
            {
                InitLoop();
                do
                {
                    // StopLoop sets this event to wake the wait, so RenderJob runs one more time
                    // before the loop sees the cancellation and calls CancelLoop.
                    _signalLoop.WaitOne();
                    RenderJob();
                } while (!canceltoken.IsCancellationRequested);
                CancelLoop();

            }, canceltoken).ContinueWith(t =>
            {
                t.Status.ToString();
                if (t.IsFaulted)
                {
                    // An exception from InitLoop, RenderJob or CancelLoop faults the task. Setting
                    // _signalJob here releases a caller that is blocked in ReportNewJob.
                    _loopError = t.Exception;
                    _signalJob.Set();
                }
            });
            
        }



        protected void StopLoop()
        {
            // Safe to call before RunLoop; both fields are checked for null.
            if (_cancelTokenSource != null) { _cancelTokenSource.Cancel(); }
            if (_signalLoop != null) { _signalLoop.Set(); }
        }
    }
}
