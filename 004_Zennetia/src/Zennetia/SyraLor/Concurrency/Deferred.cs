using System;
using System.Threading;
using System.Collections.Generic;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Concurrency
{
	/// <summary>
	/// A class to allow one thread to wait on another thread's actions.
	/// </summary>
	public class Deferred
	{
		private class DeferredResult : IAsyncResult
		{
			private AsyncCallback _callback;
			private object _asyncState;
			private WaitHandle _waitHandle;
			private bool _completedSynchronously;
			private bool _isCompleted;

			#region IAsyncResult Members

			public DeferredResult()
			{
			}

			public AsyncCallback Callback
			{
				get { return _callback; }
				set { _callback = value; }
			}
			
			public object AsyncState
			{
				get { return _asyncState; }
				set { _asyncState = value; }
			}

			public WaitHandle AsyncWaitHandle
			{
				get { return _waitHandle; }
				set { _waitHandle = value; }
			}

			public bool CompletedSynchronously
			{
				get { return _completedSynchronously; }
				set { _completedSynchronously = value; }
			}

			public bool IsCompleted
			{
				get { return _isCompleted; }
				set { _isCompleted = value; }
			}

			#endregion
		}
		
		/// <summary>
 		/// Initialises the Deferred, putting it in the unset state.
		/// </summary>
		public Deferred()
		{
			_handle = new ManualResetEvent(false);
			_callStack = new List<DeferredResult>();
		}
		
		/// <summary>
		/// Begin waiting on the deferred.
		/// 
		/// The result is in the completed state if Set has been called.
		/// </summary>
		/// <param name="callback">
		/// The callback is invoked, if supplied, when the Deferred is set.
		///   
		/// This will be executed from within the thread on which Set was
		/// called.
		/// </param>
		/// <param name="state">
		/// A user state object, can be null.
		/// </param>
		/// <returns>
		/// An IAsyncResult representing the async operation.
		/// </returns>
		public IAsyncResult BeginWait(AsyncCallback callback, object state)
		{
			var cs = new DeferredResult {Callback = callback, AsyncState = state, AsyncWaitHandle = _handle};

		    lock (this)
		    {
				// Once Set has run, a new waiter completes at once and its callback runs on the
				// calling thread while this lock is held.
				if (_isCompleted)
				{
					cs.IsCompleted = true;
					cs.CompletedSynchronously = true;

					if (cs.Callback != null)
						cs.Callback(cs);
				}
				else if (cs.Callback != null)
					_callStack.Add(cs);
		    }

		    return cs;
		}

		/// <summary>
		/// This waits for the deferred to complete.
		/// It will not throw any exceptions if the thread that the Deferred ran on
		/// threw an exception; all such exceptions must be handled another way.
		/// </summary>
		/// <param name="res">The IAsyncResult from BeginWait</param>
		public void EndWait(IAsyncResult res)
		{
			res.AsyncWaitHandle.WaitOne();
		}
		
		/// <summary>
		/// Synchronously wait on the deferred.
		/// 
		/// The Deferred is complete when Set has been called.
		/// </summary>        
		public void Wait()
		{
			_handle.WaitOne();
		}

		/// <summary>
		/// Represents an action to defer.
		/// </summary>
		public delegate void DeferredAction();
		
		/// <summary>
		/// Ensures that the deferred <i>action</i> will be executed after <i>Set</i>
		/// is called.
		/// </summary>
		/// <param name="action">
		/// Action to execute after <i>Set</i> is called.
		/// </param>
		public void Defer(DeferredAction action)
		{
			// EndWait returns at once here, because the callback runs only after the handle has
			// been set.
			this.BeginWait(delegate(IAsyncResult result) { EndWait(result); action(); }, null);
		}
		
		/// <summary>
		/// Delegate that handles exceptions.
		/// </summary>
		public delegate void ExceptionHandler(Exception ex);
		
		/// <summary>
		/// Like Defer, except invokes <paramref name="onException"/> if <paramref name="action"/> throws an exception.
		/// </summary>
		/// <param name="onException">Exception handler.</param>
		/// <param name="action">Action to invoke after this has been set.</param>
		public void Defer(ExceptionHandler onException, DeferredAction action)
		{
			Defer(delegate { 
					try {
			        	action(); 
					}
			    	catch (Exception ex)
					{
						onException(ex);
					}
				}
			);
		}
		
		/// <summary>
		/// Defer an action, whether than this results in success or failure.
		/// 
		/// In the case of failure, the action will still be invoked.
		/// </summary>
		/// <param name="action"></param>
		public void DeferAlways(DeferredAction action)
		{
			lock (this)
			{
				// This entry has no wait handle. It is not awaited, and it runs only when Set
				// drains the list.
				_callStack.Add(new DeferredResult { Callback = delegate { action(); } });
			}
		}

		/// <summary>
		/// Defer action, but catch any exceptions in the action.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="onException"></param>
		public void DeferAlways(ExceptionHandler onException, DeferredAction action)
		{  
			DeferAlways(delegate {
						try {
			        		action();
						}
			    	    catch (Exception ex)
						{
							onException(ex);
						}
					}
			);
		}
		
		/// <summary>
		/// Set the Deferred, allowing all waiters to stop waiting.
		/// </summary>
		public void Set()
		{
			List<DeferredResult> cbs = null;
			lock (this)
			{
				// Callbacks registered after an earlier Set are still run by a later Set, because
				// only the list is swapped, not the completed flag.
				foreach (var cb in _callStack)
					cb.IsCompleted = true;

				if (!_isCompleted)
				{
					_isCompleted = true;
					_handle.Set();
				}
			
				// The list is swapped out under the lock and callbacks run outside it. A callback
				// can then register new deferrals without deadlocking, and those wait for a later
				// Set.
				cbs = _callStack;
				_callStack = new List<DeferredResult>();
			}
			
			// An exception from one callback stops the remaining callbacks in this batch and
			// propagates to the caller of Set.
			foreach (var cb in cbs)
				cb.Callback(cb); 
		}
		
		bool _isCompleted;
		List<DeferredResult> _callStack;
		ManualResetEvent _handle;
	}
}
