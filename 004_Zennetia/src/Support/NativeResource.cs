using System;

namespace Support
{
    /// <summary>
    /// A native object (a routing behavior) owned by managed code: its handle is made when first
    /// read and freed by Dispose.
    /// </summary>
    internal abstract class NativeResource : IDisposable
    {
        internal abstract IntPtr Handle { get; }

        public abstract void Dispose();
    }
}
