/*
 * Exposes native reachable-area routines from the "syralor" library as static methods: computing a
 * network from a start stop, building concave or convex polygons, and walking street links through
 * an iterator handle. The static constructor loads the library and fills the private delegate
 * fields, and each wrapper then calls its delegate. Every wrapper follows the same pattern: throw
 * any stored load failure, call the native function, then turn its error code and message into an
 * exception through NativeErrorChecker. Polygon pointers go back to DeletePolygon, and iterator
 * handles are advanced by StreetLinkIteratorNext and released by DeleteStreetLinkIterator.
 */
using System;
using System.Runtime.InteropServices;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class ReachableAreaNative
    {
        /// <summary>
        /// Runs once before any static member is used; the library is loaded first because binding
        /// resolves each DelegateImport entry point inside it, and until binding runs every
        /// delegate field below is null.
        /// </summary>
        static ReachableAreaNative()
        {
            NativeBindings.EnsureLoaded();

            DelegateImportAttribute.BindDelegateImports(typeof(ReachableAreaNative));
        }

        /// <summary>
        /// Filled by BindDelegateImports from the attribute's library name, entry point and Cdecl
        /// convention; not assigned anywhere else in this class.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaComputeNetwork", CallingConvention = CallingConvention.Cdecl)]
        private static ComputeNetworkDelegate computeNetwork;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaComputeConcavePolygon", CallingConvention = CallingConvention.Cdecl)]
        private static ComputeConcavePolygonDelegate computeConcavePolygon;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaComputeConvexPolygon", CallingConvention = CallingConvention.Cdecl)]
        private static ComputeConvexPolygonDelegate computeConvexPolygon;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaDeletePolygon", CallingConvention = CallingConvention.Cdecl)]
        private static DeletePolygonDelegate deletePolygon;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaCreateStreetLinkIterator", CallingConvention = CallingConvention.Cdecl)]
        private static CreateStreetLinkIteratorDelegate createStreetLinkIterator;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaDeleteStreetLinkIterator", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteStreetLinkIteratorDelegate deleteStreetLinkIterator;

        [DelegateImport("syralor", EntryPoint = "_interop_ReachableAreaStreetLinkIteratorNext", CallingConvention = CallingConvention.Cdecl)]
        private static StreetLinkIteratorNextDelegate streetLinkIteratorNext;

        /// <summary>
        /// Each native signature ends with an out error code and an out message pointer, which the
        /// wrappers pass straight to NativeErrorChecker.ThrowIfError.
        /// </summary>
        private unsafe delegate void ComputeNetworkDelegate(
            [NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            void* _start, [NativeType("SyraLor::Routing::LinkCost")] LinkCost cost,
            [NativeType("RoutingStrategy*")] IntPtr UnmanagedStrategy,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// The polygon pointer is passed by ref as void*, so the native side can replace it with
        /// its own array; hullSize receives that array's point count.
        /// </summary>
        private unsafe delegate void ComputeConvexPolygonDelegate(
            [NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            [NativeType("SyraLor::Routing::LinkCost")] LinkCost cost,
            [MarshalHint(UnmanagedType.FunctionPtr)] ValueChangedCallback progress,
            [NativeType("uint_point*")] ref
            void* _convexHullPtr,
            out uint hullSize, out GBError delegateError, out IntPtr delegateErrorMessage);

        private unsafe delegate void ComputeConcavePolygonDelegate(
            [NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            [NativeType("SyraLor::Routing::LinkCost")] LinkCost cost,
            [MarshalHint(UnmanagedType.FunctionPtr)] ValueChangedCallback progress,
            [NativeType("uint_point*")] ref
            void* _convexHullPtr,
            out uint hullSize, out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// Takes a polygon pointer from one of the compute calls and releases it on the native
        /// side.
        /// </summary>
        private unsafe delegate void DeletePolygonDelegate(
            [NativeType("uint_point*")] void* _polygon,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// Returns an opaque iterator handle that later goes to StreetLinkIteratorNext and
        /// DeleteStreetLinkIterator.
        /// </summary>
        private delegate IntPtr CreateStreetLinkIteratorDelegate(
            [NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            [NativeType("SyraLor::Routing::LinkCost")] LinkCost cost,
            [MarshalHint(UnmanagedType.FunctionPtr)] ValueChangedCallback progress,
           out GBError delegateError, out IntPtr delegateErrorMessage);

        private delegate void DeleteStreetLinkIteratorDelegate(
           IntPtr iHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// On each call the native side fills the street, link number, category, a points pointer
        /// and its point count, and returns an int.
        /// </summary>
        private delegate int StreetLinkIteratorNextDelegate(
            IntPtr iHandle,
            out FeatureInfo street,
            out uint linkNo, out int cat, out IntPtr points, out uint nbPoint,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        internal static unsafe void ComputeNetwork(
            IntPtr router,
            RouteStopFullUnmanaged* start,
            LinkCost cost,
            IntPtr strategy)
        {
            // If loading failed in the static constructor, the stored exception is rethrown here
            // rather than calling a delegate that may never have been bound.
            if (Settings.LoadError != null) throw Settings.LoadError;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            computeNetwork(router, start, cost, strategy, out error, out errorMessage);
            // Throws when the native call reports an error, so callers only see a normal return
            // when the call succeeded.
            NativeErrorChecker.ThrowIfError(error, errorMessage);
        }
        internal static unsafe void ComputeConcavePolygon(
            IntPtr router,
            LinkCost cost,
            ValueChangedCallback progress,
           ref LatLon* polygon,
            out UInt32 polygonSize)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            // A ref LatLon* cannot be passed where ref void* is expected, so the pointer is copied
            // into a void* local, passed by ref, and cast back afterwards.
            void* nativePolygon = polygon;
            computeConcavePolygon(router, cost, progress, ref nativePolygon, out polygonSize, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
            // Written back only after the error check, so if the native call fails and an
            // exception is thrown, the caller's polygon variable keeps its earlier value.
            polygon = (LatLon*)nativePolygon;
        }

        internal static unsafe void ComputeConvexPolygon(
            IntPtr router,
            LinkCost cost,
            ValueChangedCallback progress,
           ref LatLon* polygon,
            out UInt32 polygonSize)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            void* nativePolygon = polygon;
            // Same marshalling as the concave case; only the native entry point differs.
            computeConvexPolygon(router, cost, progress, ref nativePolygon, out polygonSize, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
            polygon = (LatLon*)nativePolygon;
        }

        internal static unsafe void DeletePolygon(
           LatLon* polygon)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            // The pointer is handed over unchanged; the native side reports failure through the
            // error outputs, which are then checked.
            deletePolygon(polygon, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
        }

        internal static IntPtr CreateStreetLinkIterator(IntPtr router, LinkCost cost, ValueChangedCallback progress)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            IntPtr iterator;
            iterator = new IntPtr();
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            // The handle from the native call is returned unchanged once the error check passes.
            iterator = createStreetLinkIterator(router, cost, progress, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
            return iterator;
        }

        internal static void DeleteStreetLinkIterator(IntPtr iterator)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            // Releases a handle from CreateStreetLinkIterator; the error outputs are checked the
            // same way as for the other calls.
            deleteStreetLinkIterator(iterator, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
        }

        internal static int StreetLinkIteratorNext(IntPtr iterator, out FeatureInfo street, out uint linkNumber, out int category, out IntPtr points, out uint pointCount)
        {
            if (Settings.LoadError != null) throw Settings.LoadError;
            int result = 0;
            Zennetia.SyraLor.Internal.GBError error;
            IntPtr errorMessage;
            // The int from the native call is returned as is, and the out values are passed
            // straight through to the caller; points refers to native memory holding pointCount
            // entries.
            result = streetLinkIteratorNext(iterator, out street, out linkNumber, out category, out points, out pointCount, out error, out errorMessage);
            NativeErrorChecker.ThrowIfError(error, errorMessage);
            return result;
        }
    }
}
