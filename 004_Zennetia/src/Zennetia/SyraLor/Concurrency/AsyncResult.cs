using System;
using Zennetia.SyraLor.Exceptions;
using System.Threading;

namespace Zennetia.SyraLor.Concurrency
{
	/// <summary>
	/// Async result that can return a value.
	/// </summary>
    public class AsyncResult<T> : IAsyncResult where T : class
    {
		public delegate void AsyncActionDelegate(AsyncResult<T> result);
		
		public AsyncResult(AsyncCallback callback, object state)
		{
			_callback = callback;
			_asyncState = state;
			_waitHandle = new ManualResetEvent(false);
			_creatingThread = Thread.CurrentThread;
		}
		
		public AsyncResult(AsyncCallback callback, object state, T result) : this(callback, state)
        {
            SetResult(result);
            EndSynchronous();
		}
		
		/// <summary>
		/// The result of the async operation.  
		/// 
		/// This will block until the operation is complete,
		/// and throw if the operation ended with given an exception.
		/// 
		/// The thread accessing this must have done one of two things:
		/// 1. Called SetResult, if invoked from a thread that isn't the thread
		///    that created the AsyncReslt.
		/// 2. Called EndSynchronous, if invoked from the thread that
		///    created the AsyncResult.
		/// </summary>
		public T Result
		{
			get
			{
				lock (this)
				{
					// Access before finalization throws instead of blocking, which keeps the
					// creating thread from waiting on itself.
					if (!_isFinal)
						throw new InvalidOperationException("Either EndSynchronous or SetResult must be called before the Result can be accessed.");
				}
				_waitHandle.WaitOne();
				lock (this)
				{
					if (_exception != null)
						throw new AsyncException(_exception);
					
					return _result;
				}
			}
		}
								

		/// <summary>
		/// The result of the async operation's exceptino.  
		/// 
		/// This will block until the operation is complete,
		/// and throw if the operation ended with given an exception.
		/// 
		/// The thread accessing this must have done one of two things:
		/// 1. Called SetResult, if invoked from a thread that isn't the thread
		///    that created the AsyncReslt.
		/// 2. Called EndSynchronous, if invoked from the thread that
		///    created the AsyncResult.
		/// </summary>
		public Exception Exception
		{
			get
			{
				lock (this)
				{
					if (!_isFinal)
						throw new InvalidOperationException("Either EndSynchronous or SetResult must be called before the Exception can be accessed.");
				}
				_waitHandle.WaitOne();
				lock (this)
				{
					return _exception;
				}
			}
		}

		/// <summary>
		/// This encapsulates a complete asynchronous operation.  "action" 
		/// should contain code that can throw without causing any problems,
		/// and throw that exception using the AsyncResult<T> that is passed in.
		/// </summary>        
        public static AsyncResult<T> Begin(AsyncCallback callback, object state, AsyncActionDelegate action)
		{
			var result = new AsyncResult<T>(callback, state);
			try
			{
			    action(result);
			}
			catch (Exception e)
			{
				// A failure is recorded only if the action has not already completed the result.
				// In either case the exception is rethrown to the caller.
				if (!result.IsCompleted)
					result.SetException(e);
				throw;
			}
			finally
			{
				// This runs on both success and failure, so the result is always finalized before
				// Begin returns or rethrows.
				result.EndSynchronous();
			}
			return result;
		}
        
		/// <summary>
		/// This must be called on the thread that created the AsyncResult,
		/// before any access to the AsyncResult it made.  This method allows
		/// the AsyncResult<T> to perform optimisations that it could not 
		/// perform were it invoked from another thread.
		/// 
		/// This will deadlock if called off thread without having some external
		/// thread wake up the manual reset event. Unlike previous declarations of 
		/// CompletedSynchronously, it is now illegal to call EndSynchonous from 
		/// another thread.
		/// </summary>
		public void EndSynchronous()
		{
			lock (this)
			{
				if (!_isFinal)
				{
					// Only the creating thread may finalize synchronously. This is what makes
					// CompletedSynchronously reliable: it is true only if the result was set
					// before this call.
					if (!ReferenceEquals(Thread.CurrentThread, _creatingThread))
						throw new InvalidOperationException("EndSynchronous must be called on the same thread that created the AsyncResult<T>.");
					
					_CompletedSynchronously = _isComplete;
					_isFinal = true;
				}
			}
		}
		
		public void SetResult(T result)
		{
            AsyncCallback _clone = null;
            lock (this)
            {
                if (_isComplete)
                    throw new InvalidOperationException("SetResult has already been called.");
                _isComplete = true;
                _result = result;
                _waitHandle.Set();

                // On the creating thread, setting the result also finalizes it, with
                // CompletedSynchronously true. On any other thread the result is marked
                // asynchronous.
                if (ReferenceEquals(Thread.CurrentThread, _creatingThread)) // Thread optimisation.
                {
                    if (!_isFinal)
                    {
                        // Since we're on the same thread, there's no race condition, and so 
                        // any call to AsyncCallback will happpen when we're done.
                        EndSynchronous();
                    }
                }
                else
                {
                    _CompletedSynchronously = false;
                    _isFinal = true;
                }

                // The callback is taken and cleared under the lock so it runs at most once. It is
                // invoked outside the lock so it can read Result without contention.
                _clone = _callback;
                _callback = null;

            }

            if (_clone != null)
            {
                _clone(this);
                _callback = null;
            }
		}
		
		/// <summary>
		/// As per SetResult, except deal with exceptions.
		/// </summary>
		/// <param name="ex">
		/// Exception to be invoked.
		/// </param>
		public void SetException(Exception ex)
		{
			lock (this)
			{
				if (ex == null)
					throw new InvalidOperationException("SetException must not be called with null Exceptions.");
				
				// Only the first exception is kept. A later SetException on an already failed
				// result is ignored.
				if (_exception != null)
					return; // An exception has already happened.  Ignore future ones.
				
				// Failing a result that already succeeded is treated as a caller error.
				if (_isComplete)
					// This may not be the exception the user wants, but it is always a sign of a mistake
					// in code that called SetException.
					throw new AsyncException(ex);
				
				_exception = ex;
				// SetException completes the result with a null value. Readers of Result then get
				// the stored exception wrapped in AsyncException.
				SetResult(null);
			}
		}

		/// <summary>
		/// The state supplied in the constructor.
		/// </summary>
		public object AsyncState
		{
			get { return _asyncState; }
		}

		/// <summary>
		/// The waitable handle for the async operation.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get { lock (this) { return _waitHandle; } }
		}
		
		/// <summary>
		/// Please read AsyncResult<T> carefully before using this method.
		/// </summary>
		public bool CompletedSynchronously
		{
			get { lock (this) { return _CompletedSynchronously; } }
		}

		/// <summary>
		/// The indication if the operation is complete.
		/// </summary>
		public bool IsCompleted
		{
			get { lock (this) { return _isComplete; } }
		}
		
		bool _isComplete;
		bool _isFinal;
		bool _CompletedSynchronously;
		T _result;
		Exception _exception;
		ManualResetEvent _waitHandle;
		Thread _creatingThread;
		object _asyncState;
		AsyncCallback _callback;
	}
}
