/*
 * Implements IAsyncResult for work that is finished by calling Done. The first Done call signals
 * the wait handle, records whether it ran on the constructing thread, and invokes the callback.
 */
using System;
using System.Threading;

namespace Zennetia.SyraLor.GeoStream.Server
{
 public class ThreadResult : IAsyncResult {
  bool cSync;
  ManualResetEvent ev;
  AsyncCallback cb;
  Thread th;

  object lockObj = new object();

  public ThreadResult(AsyncCallback cb,object state) {
   cSync = false;
   AsyncState = state;
   ev = new ManualResetEvent(false);
   this.cb = cb;
   // Recorded so that Done can report synchronous completion when it runs on this same thread.
   th = Thread.CurrentThread;
  }

  public void Done() {
   if (IsCompleted) return;
   lock(lockObj) {
    // Checked again under the lock so that two racing Done calls invoke the callback only once.
    if (IsCompleted) return;
    ev.Set();
    this.cSync = Thread.CurrentThread == th;
    this.IsCompleted = true;
    if (cb != null) cb.Invoke(this);
   }
  }
  #region IAsyncResult Members

  public object AsyncState {
   get;
   private set;
  }

  public WaitHandle AsyncWaitHandle {
   get {
    return ev;
   }
  }

  public bool CompletedSynchronously {
   get {
    return IsCompleted && cSync;
   }
  }

  public bool IsCompleted {
   get;
   private set;
  }
  #endregion
 }

}
