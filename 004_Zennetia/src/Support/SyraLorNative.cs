/*
 * Wraps exported functions of the native syralor library in static delegate fields and exposes
 * three of them as static methods that create, generate and copy mappers, each returning a native
 * handle. The static constructor runs NativeBindings.Initialize and then binds the attributed
 * fields, so the fields are filled before any method here can run. Each wrapper passes out
 * parameters for an error code and an error message pointer. It hands both to
 * NativeErrorChecker.Check after the call and only then returns the handle.
 */
namespace Support {
    using Zennetia.SyraLor;
    /// <summary>
    /// Thin static bridge to the native syralor library. Every entry point checks
    /// Settings.LoadError first and rethrows it, so nothing is invoked on unbound delegates when
    /// the library failed to load.
    /// </summary>
    internal class SyraLorNative
    {
        /// <summary>
        /// Each field stays null until BindDelegateImports in the static constructor runs; the
        /// attribute gives the library name, the exported symbol and the Cdecl convention used for
        /// that binding.
        /// </summary>
        [DelegateImportAttribute("syralor", EntryPoint = "_interop_GBInitMapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static SyraLorNative.InitMapperDelegate initMapper;
        [DelegateImportAttribute("syralor", EntryPoint = "_interop_GBGenMap", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static SyraLorNative.GenMapDelegate genMap;
        [DelegateImportAttribute("syralor", EntryPoint = "_interop_GBRenderLabels", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static SyraLorNative.RenderLabelsDelegate renderLabels;
        [DelegateImportAttribute("syralor", EntryPoint = "_interop_GBCopyMapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static SyraLorNative.CopyMapperDelegate copyMapper;

        /// <summary>
        /// A static constructor runs once, before the first use of any static member, so
        /// initialization and binding finish before CreateMapper, GenerateMap or CopyMapper can
        /// invoke a delegate.
        /// </summary>
        static SyraLorNative()
        {
            // Initialize is called before the binding step, so anything it sets up is in place
            // when the attributed fields are resolved.
            NativeBindings.Initialize();
            DelegateImportAttribute.BindDelegateImports(typeof(SyraLorNative));
        }

        public SyraLorNative()
        {
        }

        /// <summary>
        /// Requests a native mapper of width by height for the chosen engine; Check receives the
        /// error code and message pointer before the handle goes back, so a failure it reports
        /// surfaces as an exception instead of a returned handle.
        /// </summary>
        internal static System.IntPtr CreateMapper(int width, int height, ToggleState engine)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                System.IntPtr result;

                // This default value is overwritten straight away by the native call's return.
                result = default(System.IntPtr);
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorMessage;
                result = initMapper.Invoke(width, height, engine, out error, out errorMessage);
                NativeErrorChecker.Check(error, errorMessage);

                return result;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// The query, mask and overlay are passed by ref, so native code can change the query and
        /// replace either mask pointer; callers should read mask and overlay back after the call
        /// instead of keeping the old pointers.
        /// </summary>
        internal static System.IntPtr GenerateMap(System.IntPtr map, ref Zennetia.SyraLor.MapQuery query, double zoom, ToggleState engine, SearchFlags flags, System.IntPtr vm, ArrowDrawer.LabelFilterDelegate labelFilter, System.IntPtr customRenderer, RenderCallback renderer, System.IntPtr prevMapper, ref System.IntPtr mask, ref System.IntPtr overlay)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                System.IntPtr result;

                result = default(System.IntPtr);
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorMessage;
                result = genMap.Invoke(map, ref query, zoom, engine, flags, vm, labelFilter, customRenderer, renderer, prevMapper, ref mask, ref overlay, out error, out errorMessage);
                NativeErrorChecker.Check(error, errorMessage);

                return result;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// Passes an existing mapper handle to the native copy entry point and returns the handle
        /// that call produces, after the same error check as the other wrappers.
        /// </summary>
        internal static System.IntPtr CopyMapper(System.IntPtr handle)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                System.IntPtr result;

                result = default(System.IntPtr);
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorMessage;
                result = copyMapper.Invoke(handle, out error, out errorMessage);
                NativeErrorChecker.Check(error, errorMessage);

                return result;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// Delegate signatures must match the native exports parameter for parameter;
        /// NativeTypeAttribute records which native type each IntPtr carries, and the error code
        /// and message always come last as out parameters.
        /// </summary>
        private delegate System.IntPtr
        GenMapDelegate([NativeTypeAttribute("gbmap_t*")] System.IntPtr map, ref Zennetia.SyraLor.MapQuery query, double zoom, ToggleState eng, SearchFlags flags, [NativeTypeAttribute("MdlVm*")] System.IntPtr vm, ArrowDrawer.LabelFilterDelegate del, [NativeTypeAttribute("NativeLineRenderer*")] System.IntPtr customrend, RenderCallback renderer, [NativeTypeAttribute("gbmap_t*")] System.IntPtr prevMapper, [NativeTypeAttribute("Mask*")] ref System.IntPtr mask, [NativeTypeAttribute("Mask*")] ref System.IntPtr overlay, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        private delegate System.IntPtr CopyMapperDelegate(System.IntPtr handle, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        private delegate System.IntPtr InitMapperDelegate(int width, int height, ToggleState engine, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        /// The label results come back through an out void* pointer, which is why this delegate is
        /// declared unsafe.
        /// </summary>
        private unsafe delegate void RenderLabelsDelegate([NativeTypeAttribute("gbmap_t*")] System.IntPtr map, ref Zennetia.SyraLor.MapQuery query, System.IntPtr bits, ToggleState eng, SearchFlags flags, [NativeTypeAttribute("LinkedList<LabelInfo*>*")] out void* _results, [NativeTypeAttribute("LinkedList<LabelInfo*>*")] void* _renderedLabels, [NativeTypeAttribute("Allocator*")] System.IntPtr labelAllocator, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
    }
}
