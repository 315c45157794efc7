using System;
using System.Threading;

namespace Zennetia.SyraLor.Concurrency
{
    /// <summary>
    /// An object to capture the fact that an operation completed syncronously.
    /// Implements the IAsyncResult interface :) 
    /// </summary>
    public class SyncResult<T> : IAsyncResult
    {
        /// <summary>
        /// Construct the object for this operation.  Immediately invoke the callback if it's present.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <param name="result"></param>
        public SyncResult(AsyncCallback callback, object state, T result)
        {
            // Fields are assigned before the callback runs, because the callback receives this
            // object and may read AsyncState, AsyncWaitHandle or Result straight away.
            AsyncState = state;
            // Created already signalled, so a caller that waits on the handle returns at once
            // instead of blocking forever.
            AsyncWaitHandle = new ManualResetEvent(true);          
            Result = result;
            // A null callback is allowed; the callback then runs on the constructing thread before
            // the constructor returns.
            if( callback != null )
                callback(this);  
        }

        /// <summary>
        /// User requested state to be communicated to the callback at completion
        /// </summary>
        public Object AsyncState { get; private set; }
        /// <summary>
        /// Set indicates the request has completed.  Not relevant here.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get; private set; }
        /// <summary>
        /// Always true for this type.
        /// </summary>
        public Boolean CompletedSynchronously
        {
            // Tells callers of a Begin/End pair that the callback ran on their own thread.
            get { return true; }
        }
        /// <summary>
        /// Always true for this class.
        /// </summary>
        public bool IsCompleted
        {
            get { return true; }
        }
        /// <summary>
        /// The result passed to the constructor.
        /// </summary>
        public T Result { get; private set; }
    }  
}
