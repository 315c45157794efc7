/*
 * Runs one queued job on its own thread and keeps per-type timing statistics that are used to
 * estimate how long jobs take. The constructor creates the thread but does not start it.
 * StartTimer can arm a queue timeout that culls the task through WorkerPool.AbortQueuedTask.
 * StartService cancels that timer and either starts the thread or releases a task that is already
 * running from its wait. When DoJob ends, the task is removed from WorkerPool and its run time is
 * added to static tables that every instance of the same runtime type shares.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Repositories;
using Timer = System.Timers.Timer;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public abstract class WorkerPoolTask : IWorkerPoolTask, IFailable
    {
        private const int MinDataPoints = 5;
        private readonly object _queueLock = new object();

        /// <summary>
        /// Blocks the task in the WorkerPoolType setter until StartService is called again for a
        /// task that has already started.
        /// </summary>
        private readonly AutoResetEvent _jobDone = new AutoResetEvent(false);
        /// <summary>
        /// Set by the first StartService call. It decides whether later calls start the thread or
        /// signal _jobDone, and whether estimates subtract elapsed time.
        /// </summary>
        private bool _serviceStarted;
        private WorkerPoolType _workerPoolType_;
        private Thread _thread;
        private Timer _queueTimer;
        private DateTime _serviceTime_;
        private DateTime _queuedTime_;
        private RequestStatus _status_;
        private ILogger _logger_;
        /// <summary>
        /// Despite the name, holds the running total of run times per type.
        /// GetEstimatedTotalExecutionTime divides it by ExecutionCounts, and ByTypeLock guards both
        /// tables.
        /// </summary>
        private readonly static Dictionary<string, TimeSpan> AverageExecutionTimes = new Dictionary<string, TimeSpan>();
        private readonly static Dictionary<string, int> ExecutionCounts = new Dictionary<string, int>();
        private readonly static object ByTypeLock = new object();
        internal readonly static TimeSpan DefaultExecutionEstimate = new TimeSpan(0, 0, 10);
        private TimeSpan _queueTimeout_;

        public WorkerPoolTask(WorkerPoolType workerPoolType, ILogger logger, TimeSpan queueTimeout)
        {
            _workerPoolType_ = workerPoolType;
            QueueTimeout = queueTimeout;
            Logger = logger;
            Status = RequestStatus.Queued;            
            QueuedTime = DateTime.Now;

            // The thread is only created here and StartService starts it, so DoJob never runs
            // before the task is serviced.
            _thread = GBThread.CreateThread(DoAsyncJob, Repository.ThreadRepositoryValue, "WorkerPool Thread", ThreadPriority.Normal);
        }
        #region Queueing Functionality
        public void StartTimer()
        {
            // A zero timeout creates no timer, so the task may wait in the queue for as long as it
            // takes.
            if (QueueTimeout != TimeSpan.Zero)
            {
                _queueTimer = new Timer(QueueTimeout.TotalMilliseconds);
                // Elapsed fires on a thread-pool thread and culls the task. StopTimer locks
                // _queueLock because it can run there and in StartService at the same time.
                _queueTimer.Elapsed += _queueTimerTicked;
                _queueTimer.Start();
            }
        }

        public WorkerPoolType WorkerPoolType
        {
            get { return _workerPoolType_; }

            set
            {
                // Changing the type hands the task back to WorkerPool under the new type, then
                // blocks the caller until StartService signals _jobDone. Assigning the current
                // value does nothing.
                if (_workerPoolType_ != value)
                {
                    WorkerPoolType oldType = _workerPoolType_;
                    _workerPoolType_ = value;
                    WorkerPool.RequeueTask(this, oldType);
                    _jobDone.WaitOne();
                }
            }
        }

        public virtual void StartService()
        {
            // Cancelling the timer first stops a pending timeout from culling a task that has just
            // been picked up.
            StopTimer();

            if (_serviceStarted)
            {
                _jobDone.Set(); // we got the nod to start processing this task
            }
            else
            {
                // ServiceTime is set only on the first start, so the recorded run time also covers
                // any wait after a type change.
                ServiceTime = DateTime.Now;
                _serviceStarted = true;
                _thread.Start();
            }
        }

        private void DoAsyncJob()
        {
            // Exceptions from DoJob are logged and not rethrown. The finally block still removes
            // the task and records its time, so failed runs count in the averages too.
            try
            {
                WorkerPool.CurrentTask = this;
                Repository.CurrentThreadRepository = UnsetRepository.Instance;
                DoJob();
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                WorkerPool.CurrentTask = null;
                WorkerPool.RemoveTask(this);
                EndTimedRequest(DateTime.Now - ServiceTime);
            }
        }

        internal void StopTimer()
        {
            if (QueueTimeout != TimeSpan.Zero)
            {
                lock (_queueLock)
                {
                    if (_queueTimer != null)
                    {
                        _queueTimer.Stop();
                        _queueTimer.Dispose();
                        _queueTimer = null;
                    }
                }
            }
        }

        protected virtual void Cull()
        {
            StopTimer();
            WorkerPool.AbortQueuedTask(this);
        }

        public DateTime ServiceTime
        {
            get { return _serviceTime_; }

            protected set { _serviceTime_ = value; }
        }

        public DateTime QueuedTime
        {
            get { return _queuedTime_; }

            protected set { _queuedTime_ = value; }
        }
        #endregion

        #region Estimated Time Handling

        public TimeSpan GetEstimatedTimeRemaining()
        {
            if (_serviceStarted)
            {
                return GetEstimatedTimeRemainingForInProgressTask();
            }
            return GetEstimatedTotalExecutionTime();
        }

        protected TimeSpan GetEstimatedTimeRemainingForInProgressTask()
        {
            // Example: a 30 s estimate with 12 s elapsed gives 18 s. After 40 s the negative
            // result is clamped to zero.
            TimeSpan remaining = GetEstimatedTotalExecutionTime() - (DateTime.Now - ServiceTime);
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }

        protected TimeSpan GetEstimatedTotalExecutionTime()
        {
            string taskType = WorkerPoolTaskType;

            lock (ByTypeLock)
            {
                int reqCount = (ExecutionCounts.ContainsKey(taskType))
                                          ? ExecutionCounts[taskType]
                                          : 0;
                // Example: 6 finished runs totalling 48 s give 8 s. With fewer than MinDataPoints
                // runs, the 10 s default is returned whatever the runs took.
                return (reqCount >= MinDataPoints) ? new TimeSpan(AverageExecutionTimes[taskType].Ticks / reqCount) : DefaultExecutionEstimate;
            }
        }

        private string WorkerPoolTaskType
        {
            // Uses the runtime type's full name, so each subclass keeps its own statistics even
            // though the tables are static.
            get { return GetType().ToString(); }
        }

        private void EndTimedRequest(TimeSpan timeTaken)
        {
            string taskType = WorkerPoolTaskType;

            lock (ByTypeLock)
            {
                // A type seen for the first time starts both entries at zero before its run is
                // added.
                if (!AverageExecutionTimes.ContainsKey(taskType) || !ExecutionCounts.ContainsKey(taskType))
                {
                    AverageExecutionTimes[taskType] = TimeSpan.Zero;
                    ExecutionCounts[taskType] = 0;
                }
                AverageExecutionTimes[taskType] += timeTaken;
                ExecutionCounts[taskType] = ExecutionCounts[taskType] + 1;
            }
        }

        internal static void ResetStatistics()
        {
            lock (ByTypeLock)
            {
                AverageExecutionTimes.Clear();
                ExecutionCounts.Clear();
            }
        }
        #endregion

        public RequestStatus Status
        {
            get { return _status_; }

            set { _status_ = value; }
        }

        public ILogger Logger
        {
            get { return _logger_; }

            private set { _logger_ = value; }
        }

        public TimeSpan QueueTimeout
        {
            get { return _queueTimeout_; }

            private set { _queueTimeout_ = value; }
        }

        public abstract string RequestKey { get; }

        public abstract void DoJob();

        public virtual void Fail(string message)
        {
            Logger.Error(message);
        }

        public virtual void Fail(string message, int errorCode)
        {
            // The base implementation ignores errorCode and only logs the message.
            Fail(message);
        }

        private void _queueTimerTicked(object source, ElapsedEventArgs e)
        {
            Cull();
        }
    }
}
