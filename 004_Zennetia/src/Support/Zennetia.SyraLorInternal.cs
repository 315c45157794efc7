/*
 * Thin managed wrappers over a native library, all built on one pattern. Each wrapper first checks
 * Settings.LoadError and, if it holds an exception, throws that same object. Otherwise it calls
 * the matching native invoker and passes the returned error code and detail pointer to
 * NativeErrorChecker.CheckError before handing back any result. String arguments become
 * NUL-terminated UTF-8 byte arrays, pinned with fixed for the length of the call. Results come
 * back through out parameters, ref arguments or a return value, and every native call shown ends
 * with the same out pair of error and errorDetail.
 */
namespace Support
{
    using System;
    using System.Text;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Internal;
    using static Zennetia.SyraLor.GpcWrapper;
    
    
    internal partial class NativeBindings
    {
        
        /// <summary>
        /// Name search over a rectangle with a tolerance; results and resultSize are raw IntPtr
        /// values written by the native call, and reading what they point to is left to the caller.
        /// </summary>
        internal static unsafe void SearchNamedArea(out System.IntPtr results, out System.IntPtr resultSize, string name, double tolerance, ref Zennetia.SyraLor.Rectangle area)
        {
            // LoadError is read on every call, so a wrapper never reaches the native code once it
            // is set; because the else branch throws, the out parameters need no assignment on
            // that path.
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                // Appending '\0' gives the native side a terminated string: "ab" becomes the three
                // bytes 0x61 0x62 0x00, and "é" also becomes three bytes because it takes two in
                // UTF-8. String.Concat treats a null name as empty, so null is sent as a lone zero
                // byte, and the array is never empty, which keeps the pinned pointer non-null.
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    // The call stays inside the fixed block because nameBytes points into a pinned
                    // managed array, and that pointer is only valid while the block runs.
                    NativeSearchNamedArea.Invoke(out results, out resultSize, nameBytes, tolerance, ref area, out error, out errorDetail);
                    // CheckError runs after the native call has already written results and
                    // resultSize, so if it throws, the caller never receives those values.
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same flow as SearchNamedArea, but a uint index takes the place of the tolerance; the
        /// name is still encoded and pinned, and area is passed by ref.
        /// </summary>
        internal static unsafe void SearchNamedAreaIndexed(out System.IntPtr results, out System.IntPtr resultSize, string name, uint index, ref Zennetia.SyraLor.Rectangle area)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    // The argument order must match the invoker's signature exactly: outputs
                    // first, then the name pointer, the index, the area, and finally the error
                    // pair.
                    NativeSearchNamedAreaIndexed.Invoke(out results, out resultSize, nameBytes, index, ref area, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// No string is passed here, so no fixed block or unsafe context is needed; area goes by
        /// ref and the two outputs come back as raw pointers.
        /// </summary>
        internal static void GetAreaBounds(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                // The error and errorDetail locals are assigned only by this call and are checked
                // straight after it, before control returns to the caller.
                NativeGetAreaBounds.Invoke(out results, out resultSize, ref area, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same shape as GetAreaBounds but calls a different native entry point; the two can only
        /// be told apart by which invoker they use.
        /// </summary>
        internal static void GetAreaExtent(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeGetAreaExtent.Invoke(out results, out resultSize, ref area, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Point-based counterpart of the area search: location is passed by value rather than by
        /// ref, alongside the encoded name and the tolerance.
        /// </summary>
        internal static unsafe void SearchNamedPoint(out System.IntPtr results, out System.IntPtr resultSize, string name, double tolerance, Zennetia.SyraLor.LatLon location)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeSearchNamedPoint.Invoke(out results, out resultSize, nameBytes, tolerance, location, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same arguments as SearchNamedPoint, passed in the same order, but routed to
        /// NativeSearchNamedPointNear.
        /// </summary>
        internal static unsafe void SearchNamedPointNear(out System.IntPtr results, out System.IntPtr resultSize, string name, double tolerance, Zennetia.SyraLor.LatLon location)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeSearchNamedPointNear.Invoke(out results, out resultSize, nameBytes, tolerance, location, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Index variant of the point search: a uint index replaces the tolerance, and location is
        /// passed by value.
        /// </summary>
        internal static unsafe void SearchNamedPointIndexed(out System.IntPtr results, out System.IntPtr resultSize, string name, uint index, Zennetia.SyraLor.LatLon location)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeSearchNamedPointIndexed.Invoke(out results, out resultSize, nameBytes, index, location, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Polygon search taking a type mask and an id array; idCount is passed separately from
        /// ids, and this wrapper does not check it against ids.Length.
        /// </summary>
        internal static unsafe void SearchPolygon(out System.IntPtr results, out System.IntPtr resultSize, string name, double tolerance, uint typeMask, uint[] ids, int idCount)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    // ids is handed over as a managed uint[] rather than a pinned pointer, so it
                    // is marshalled by the invoker, not by this method.
                    NativeSearchPolygon.Invoke(out results, out resultSize, nameBytes, tolerance, typeMask, ids, idCount, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same parameters as SearchPolygon, passed in the same order, but sent to
        /// NativeSearchPolygonWithin.
        /// </summary>
        internal static unsafe void SearchPolygonWithin(out System.IntPtr results, out System.IntPtr resultSize, string name, double tolerance, uint typeMask, uint[] ids, int idCount)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeSearchPolygonWithin.Invoke(out results, out resultSize, nameBytes, tolerance, typeMask, ids, idCount, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Index variant of the polygon search: it takes no tolerance, and typeMask, ids and
        /// idCount follow the name directly.
        /// </summary>
        internal static unsafe void SearchPolygonIndexed(out System.IntPtr results, out System.IntPtr resultSize, string name, uint typeMask, uint[] ids, int idCount)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeSearchPolygonIndexed.Invoke(out results, out resultSize, nameBytes, typeMask, ids, idCount, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Rectangle query following the GetAreaBounds pattern, with area by ref and two raw
        /// pointer outputs.
        /// </summary>
        internal static void GetAreaCenter(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeGetAreaCenter.Invoke(out results, out resultSize, ref area, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Returns the ushort produced by the native call for the encoded name; result starts at 0
        /// so it has a value outside the fixed block.
        /// </summary>
        internal static unsafe ushort GetNameCode(string name)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                ushort result = 0;
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    // The value is captured inside the fixed block while the name is pinned, and
                    // only returned after CheckError has accepted the error code.
                    result = NativeGetNameCode.Invoke(nameBytes, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Unlike GetNameCode, the result comes back through the out hash parameter, which the
        /// invoker fills directly.
        /// </summary>
        internal static unsafe void GetNameHash(string name, out ulong hash)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    NativeGetNameHash.Invoke(nameBytes, out hash, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Takes both a key and a handle and gives back nothing but the error check; the wrapper
        /// does not clear the handle the caller still holds.
        /// </summary>
        internal static void ReleaseHandleByKey(ulong key, System.IntPtr handle)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeReleaseHandleByKey.Invoke(key, handle, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Passes two raw handles and returns the native int unchanged; the wrapper gives no
        /// meaning to its sign or size.
        /// </summary>
        internal static int CompareHandles(System.IntPtr first, System.IntPtr second)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                int result = 0;
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                // result is assigned before CheckError, so a failing check throws instead of
                // returning the value, even though it has already been computed.
                result = NativeCompareHandles.Invoke(first, second, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Length is computed natively from the encoded bytes, not from name.Length. For example,
        /// "é" is one char but two UTF-8 bytes before the terminator, so the two counts can differ.
        /// </summary>
        internal static unsafe uint GetNameLength(string name)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                uint result = 0;
                fixed (byte* nameBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(name, '\0')))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    System.IntPtr errorDetail;
                    result = NativeGetNameLength.Invoke(nameBytes, out error, out errorDetail);
                    NativeErrorChecker.CheckError(error, errorDetail);
                }
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Both strings are encoded and pinned at the same time through nested fixed blocks, so
        /// both pointers stay valid for the single native call.
        /// </summary>
        internal static unsafe int CompareNames(string first, string second)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                int result = 0;
                fixed (byte* firstBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(first, '\0')))
                {
                    // The inner block ends before the outer one, but the native call runs inside
                    // both, so neither array can move while it is read.
                    fixed (byte* secondBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(second, '\0')))
                    {
                        Zennetia.SyraLor.Internal.GBError error;
                        System.IntPtr errorDetail;
                        result = NativeCompareNames.Invoke(firstBytes, secondBytes, out error, out errorDetail);
                        NativeErrorChecker.CheckError(error, errorDetail);
                    }
                }
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Hands a gb_string by value to the native converter and returns the IntPtr it produces;
        /// the default assignment is overwritten before the value is used.
        /// </summary>
        internal static System.IntPtr CreateNativeString(Zennetia.SyraLor.GBMarshalHelper.gb_string value)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                System.IntPtr result;
                result = default(System.IntPtr);
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                result = GbToStringPointer.Invoke(value, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Polygon operation that also passes an int mode, sent to GpcPolygonClipThread; subject,
        /// clip and result all go by ref, so the caller sees any change the native side makes to
        /// them.
        /// </summary>
        internal static void ApplyPolygonOperation(int mode, Zennetia.SyraLor.GpcWrapper.GpcOperation operation, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon subject, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon clip, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon result)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                GpcPolygonClipThread.Invoke(mode, operation, ref subject, ref clip, ref result, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same operation, taking no mode argument and sent to GpcPolygonClip; the ref arguments
        /// are in the same order as ApplyPolygonOperation.
        /// </summary>
        internal static void ApplyPolygonOperationInPlace(Zennetia.SyraLor.GpcWrapper.GpcOperation operation, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon subject, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon clip, ref Zennetia.SyraLor.GpcWrapper.gpc_polygon result)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                GpcPolygonClip.Invoke(operation, ref subject, ref clip, ref result, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// The polygon goes by ref to GpcFreePolygon, so any fields the native call rewrites are
        /// visible in the caller's variable afterwards.
        /// </summary>
        internal static void ReleasePolygon(ref Zennetia.SyraLor.GpcWrapper.gpc_polygon polygon)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                GpcFreePolygon.Invoke(ref polygon, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Source and destination are raw pointers that the caller must keep valid for the whole
        /// call; context goes by ref, so native updates to it reach the caller.
        /// </summary>
        internal static void CompressImage(int width, int height, System.IntPtr source, System.IntPtr destination, int quality, ref Zennetia.SyraLor.ImageUtils.ImageCompressor.CompressionContext context)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                // width, height and quality are passed through unchanged, with no range checks
                // done on the managed side.
                NativeCompressImage.Invoke(width, height, source, destination, quality, ref context, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Unlike CompressImage, the context is passed by value here, so the native call cannot
        /// write anything back into the caller's variable.
        /// </summary>
        internal static void DisposeImageCompressor(Zennetia.SyraLor.ImageUtils.ImageCompressor.CompressionContext context)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeDisposeImageCompressor.Invoke(context, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Fills the out IntPoint from two uint values, a bool and a MapQuery passed by ref; if the
        /// load check throws first, point is never assigned.
        /// </summary>
        internal static void RunMapQuery(out IntPoint point, uint first, uint second, bool option, ref Zennetia.SyraLor.MapQuery query)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeRunMapQuery.Invoke(out point, first, second, option, ref query, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Reads from a grid handle given its column and row counts, a width and height, an int
        /// value and a double factor, and returns the native int unchanged.
        /// </summary>
        internal static int QueryGridCell(System.IntPtr grid, int columns, int rows, int width, int height, int value, double factor)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                int result = 0;
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                result = NativeQueryGridCell.Invoke(grid, columns, rows, width, height, value, factor, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Takes the same arguments as QueryGridCell, sent to a different invoker, and returns no
        /// value.
        /// </summary>
        internal static void UpdateGridCell(System.IntPtr grid, int columns, int rows, int width, int height, int value, double factor)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeUpdateGridCell.Invoke(grid, columns, rows, width, height, value, factor, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Creates a native handle from a column and row count; the IntPtr is only returned once
        /// CheckError has accepted the call.
        /// </summary>
        internal static System.IntPtr CreateGridHandle(int columns, int rows)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                System.IntPtr result;
                result = default(System.IntPtr);
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                result = NativeCreateGridHandle.Invoke(columns, rows, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
                return result;
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Passes the handle to NativeDestroyHandle; the caller's IntPtr keeps its old value
        /// afterwards.
        /// </summary>
        internal static void DestroyHandle(System.IntPtr handle)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeDestroyHandle.Invoke(handle, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
        
        /// <summary>
        /// Same shape as DestroyHandle but routed to NativeFreeHandle; which of the two fits a
        /// given handle depends on how that handle was obtained.
        /// </summary>
        internal static void FreeHandle(System.IntPtr handle)
        {
            if ((Zennetia.SyraLor.Settings.LoadError == null))
            {
                Zennetia.SyraLor.Internal.GBError error;
                System.IntPtr errorDetail;
                NativeFreeHandle.Invoke(handle, out error, out errorDetail);
                NativeErrorChecker.CheckError(error, errorDetail);
            }
            else
            {
                throw Zennetia.SyraLor.Settings.LoadError;
            }
        }
    }
}
