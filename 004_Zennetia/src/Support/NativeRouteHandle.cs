/*
 * Wraps a routing callback and creates the matching native behavior object from it only when
 * Handle is first read, then reuses that pointer. Dispose or the finalizer deletes the native
 * object and resets the pointer, so the wrapper owns its release.
 */
using System;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;

namespace Support
{
    using ContractionHierarchyCallback = ContractionHierarchyRoute.ContractionHierarchyCallback;

    class NativeRouteHandle : NativeResource
    {
        ContractionHierarchyCallback callback;
        IntPtr nativeHandle = IntPtr.Zero;

        NativeRouteHandle() { }

        internal NativeRouteHandle(ContractionHierarchyCallback callback)
        {
            this.callback = callback;
        }

        internal override IntPtr Handle
        {
            get
            {
                // A zero pointer means nothing has been created yet or it was already deleted. In
                // either case a read builds a fresh native object from the stored callback.
                if (nativeHandle == IntPtr.Zero)
                {
                    nativeHandle = RoutingNativeMethods.UnmanagedBehaviorContractionHierarchy(callback);
                }
                return nativeHandle;
            }
        }

        void Dispose(bool disposing)
        {
            if (nativeHandle != IntPtr.Zero)
            {
                RoutingNativeMethods.DeleteBehavior(nativeHandle);
                // Clearing the pointer makes a second Dispose, or a later finalizer run, skip the
                // delete call.
                nativeHandle = IntPtr.Zero;
            }

            GC.SuppressFinalize(this);
        }

        public override void Dispose()
        {
            Dispose(true);
        }

        ~NativeRouteHandle()
        {
            Dispose(false);
        }
    }
}
