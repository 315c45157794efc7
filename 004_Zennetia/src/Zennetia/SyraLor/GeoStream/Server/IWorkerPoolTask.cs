using System;
using Zennetia.SyraLor.Diagnostics;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents Job execution
    /// </summary>
    public interface IWorkerPoolTask : IFailable
    {
        /// <summary>
        /// Gets the Request key
        /// </summary>
        string RequestKey { get; }

        /// <summary>
        /// Gets or sets the job status
        /// </summary>        
        RequestStatus Status { get; set; }

        /// <summary>
        /// Executes the job
        /// </summary>
        void DoJob();

        /// <summary>
        /// Gets the job logger
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// Starts timer
        /// </summary>
        void StartTimer();

        /// <summary>
        /// Gets or sets the worker pool type
        /// </summary>
        WorkerPoolType WorkerPoolType { get; set; }

        /// <summary>
        /// Gets the queued time
        /// </summary>
        DateTime QueuedTime { get; }

        /// <summary>
        /// Gets the service time
        /// </summary>
        DateTime ServiceTime { get; }

        /// <summary>
        /// Gets the timespan of all the queue stages wait times combined
        /// </summary>
        TimeSpan GetEstimatedTimeRemaining();

        /// <summary>
        /// Starts the service time
        /// </summary>
        void StartService();

        /// <summary>
        /// Gets the queue timeout
        /// </summary>
        TimeSpan QueueTimeout { get; }
    }
}
