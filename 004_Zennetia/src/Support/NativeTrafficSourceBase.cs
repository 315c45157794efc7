/*
 * Base for managed traffic sources that native code can query. The constructor registers
 * OnTrafficInfoRequested in a native wrapper. Each callback wraps the raw LinkInfo pointer and
 * count in a TrafficLinkCollection and passes it to ProcessRequest. The callback field keeps the
 * delegate reachable while the wrapper exists.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Traffic;

namespace Support { 
    abstract class NativeTrafficSourceBase : INativeTrafficSource
    {
        private IntPtr unmanagedSource;
        private TrafficInfoCallback callback;
        private bool disposed;

        protected abstract void ProcessRequest(ITrafficRequest request);
        public NativeTrafficSourceBase()
        {
            this.callback = new TrafficInfoCallback(this.OnTrafficInfoRequested);
            this.unmanagedSource = NativeTrafficMethods.CreateManagedSourceWrapper(this.callback);
        }
        ~NativeTrafficSourceBase()
        {
            this.Dispose(false);
        }
        private unsafe void OnTrafficInfoRequested(IntPtr linkInfos, int count)
        {
            this.ProcessRequest(new TrafficLinkCollection((Zennetia.SyraLor.Traffic.LinkInfo*)linkInfos.ToPointer(), count));
        }

        public IntPtr UnmanagedSource
        {
            get
            {
                return this.unmanagedSource;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // The disposed flag stops a second Dispose or the finalizer from deleting the wrapper
            // again.
            if (!this.disposed)
            {
                NativeTrafficMethods.DeleteManagedSourceWrapper(this.unmanagedSource);
                this.disposed = true;
            }
        }
    }
}
