using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor.Concurrency
{
    /// <summary>A Cancellation token.</summary>
    public class CancellationToken : IDisposable
    {
        /// <summary>Gets whether a cancellation has been requested.</summary>
        public bool IsCancellationRequested
        {
            get
            {
                // Any nonzero value counts as cancelled, not only the 1 written by Cancel.
                if (Marshal.ReadInt32(NativeHandle) != 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>Cancels this instance.</summary>
        public void Cancel()
        {
            // Set it to 1 to true
            Marshal.WriteInt32(NativeHandle, 1);
        }

        /// <summary>
        /// Points to one unmanaged int owned by this token. Zero means not cancelled; any other
        /// value means cancelled.
        /// </summary>
        internal readonly IntPtr NativeHandle;
        private bool disposed;

        /// <summary>Initializes a new instance of the <see cref="CancellationToken" /> class.</summary>
        public CancellationToken()
        {
            // AllocHGlobal does not zero memory, so the flag must be cleared explicitly or the
            // token could start out cancelled.
            NativeHandle = Marshal.AllocHGlobal(sizeof(int));
            Marshal.WriteInt32(NativeHandle, 0);
        }

        /// <summary>Finalizes an instance of the <see cref="CancellationToken" /> class.</summary>
        ~CancellationToken()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(disposing: false);
        }

        /// <summary>Disposes this instance.</summary>
        public void Dispose()
        {
            // Dispose of the managed and unmanaged resources.
            Dispose(disposing: true);

            // Tell the GC that the Finalize process no longer needs
            // to be run for this object.
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing">
        ///     If disposing equals true, the method has been called directly
        ///     or indirectly by a user's code. Managed resources can be disposed
        ///     if disposing is true.
        ///     If disposing equals false, the method has been called by the
        ///     runtime from inside the finalizer and you should not reference
        ///     other objects. Only unmanaged resources can be disposed.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // Discard the memory alloc
            if (disposed)
            {
                // Do not do anything if this is called twice
                return;
            }

            // The disposed flag ensures the block is freed only once, whether Dispose or the
            // finalizer runs first. After this the token must not be read or cancelled.
            Marshal.FreeHGlobal(NativeHandle);
            disposed = true;
        }
    }
}
