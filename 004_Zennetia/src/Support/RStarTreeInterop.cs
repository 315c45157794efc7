/*
 * Binds native tree functions from the syralor library to static delegate fields and wraps each
 * one in an internal static method. The static constructor prepares the native bindings and then
 * fills the delegate fields, so it has run before any wrapper is first called. Every wrapper
 * follows one pattern. If Settings.LoadError is set, it throws that exception without calling
 * native code. Otherwise it calls the delegate, which reports failure through a trailing error
 * code and message pointer, and passes both to NativeErrorChecker.CheckError before returning the
 * native result. Wrappers that take a name pin a NUL-terminated UTF-8 copy for the duration of the
 * call.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
    using System.Text;

    using static Zennetia.SyraLor.Internal.RStarTree;

    internal class RStarTreeInterop
    {
        #region Internal static

        /// <summary>
        /// C# runs this once, before the first access to any static member, so the delegate fields
        /// are bound before any wrapper uses them. NativeBindings.Init is called before
        /// BindDelegateImports scans this type for DelegateImport fields.
        /// </summary>
        static RStarTreeInterop()
        {
            NativeBindings.Init();
            DelegateImportAttribute.BindDelegateImports(typeof(RStarTreeInterop));
        }

        /// <summary>
        /// Each DelegateImport field names a syralor export and the Cdecl convention. The field is
        /// filled when the static constructor calls BindDelegateImports for this type.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_NoRSTree", CallingConvention = CallingConvention.Cdecl)]
        private static NoRSTreeProc noRSTree;

        /// <summary>
        /// The handle is passed by reference, so any value the native side writes into it replaces
        /// the caller's variable. Nothing is returned, and failure is reported only through the
        /// error pair handed to CheckError.
        /// </summary>
        internal static void DisableRStarTree(ref IntPtr rStarTree)
        {
            // A recorded load error short-circuits the call, and the stored exception is thrown in
            // place of any native work.
            if (Settings.LoadError == null)
            {
                GBError error;
                IntPtr errorMessage;
                noRSTree(ref rStarTree, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_CreateRST", CallingConvention = CallingConvention.Cdecl)]
        private static CreateRSTProc createRST;

        /// <summary>
        /// Returns the native function's int result unchanged; pageLength and unique are passed
        /// straight through as ints.
        /// </summary>
        internal static unsafe int CreateRStarTree(string name, int pageLength, int unique)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                // Appending '\0' turns the byte array into a C string: "abc" becomes 4 bytes
                // ending in zero, and "é" becomes 3 because UTF-8 needs two bytes for it. A null
                // name concatenates as empty and yields a single zero byte. fixed pins the array
                // so the pointer stays valid until the block ends, which is why the native call
                // sits inside it.
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    GBError error;
                    IntPtr errorMessage;
                    returnValue = createRST(_name, pageLength, unique, out error, out errorMessage);
                    NativeErrorChecker.CheckError(error, errorMessage);
                }
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_OpenRST", CallingConvention = CallingConvention.Cdecl)]
        private static OpenRSTProc openRST;

        /// <summary>
        /// Combines both patterns: the handle travels by reference for the native side to fill, and
        /// the name is pinned as a NUL-terminated UTF-8 string. readOnly is an int flag passed
        /// unchanged.
        /// </summary>
        internal static unsafe int OpenRStarTree(ref IntPtr rStarTree, string name, int readOnly)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    GBError error;
                    IntPtr errorMessage;
                    returnValue = openRST(ref rStarTree, _name, readOnly, out error, out errorMessage);
                    NativeErrorChecker.CheckError(error, errorMessage);
                }
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_InsertRecord", CallingConvention = CallingConvention.Cdecl)]
        private static InsertRecordProc insertRecord;

        /// <summary>
        /// bounds and data go by reference, so the native side reads them in place and may write
        /// into them. inserted carries the native boolean as an int, and after the call it holds
        /// whatever the native side stored.
        /// </summary>
        internal static int InsertRecord(IntPtr rStarTree, ref typrect bounds, ref typinfo data, ref int inserted)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                GBError error;
                IntPtr errorMessage;
                returnValue = insertRecord(rStarTree, ref bounds, ref data, ref inserted, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_CloseRST", CallingConvention = CallingConvention.Cdecl)]
        private static CloseRSTProc closeRST;

        /// <summary>
        /// Passes the handle by reference so a value the native side writes into it reaches the
        /// caller's variable.
        /// </summary>
        internal static int CloseRStarTree(ref IntPtr handle)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                GBError error;
                IntPtr errorMessage;
                returnValue = closeRST(ref handle, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_RegionQuery", CallingConvention = CallingConvention.Cdecl)]
        private static RegionQueryProc regionQuery;

        /// <summary>
        /// The three callbacks are marshaled as native function pointers, and pointer is handed
        /// over as an opaque void pointer, so native code can call back into managed code during
        /// the query. Both query rectangles are typrect values that the native signature declares
        /// as typinterval.
        /// </summary>
        internal static int RegionQuery(IntPtr rStarTree, ref typrect queryRect1, ref typrect queryRect2, DirQueryProc dirQuery, DataQueryProc dataQuery, QueryManageProc manage, IntPtr pointer)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                GBError error;
                IntPtr errorMessage;
                returnValue = regionQuery(rStarTree, ref queryRect1, ref queryRect2, dirQuery, dataQuery, manage, pointer, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_AllRectQuery", CallingConvention = CallingConvention.Cdecl)]
        private static AllRectQueryProc allRectQuery;

        /// <summary>
        /// Differs from AllQuery below only in its callback type, a RectQueryManageProc instead of
        /// a QueryManageProc. buffer is forwarded unchanged as the native void pointer.
        /// </summary>
        internal static int AllRectQuery(IntPtr rStarTree, RectQueryManageProc manageProc, IntPtr buffer)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                GBError error;
                IntPtr errorMessage;
                returnValue = allRectQuery(rStarTree, manageProc, buffer, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_AllQuery", CallingConvention = CallingConvention.Cdecl)]
        private static AllQueryProc allQuery;

        internal static int AllQuery(IntPtr rStarTree, QueryManageProc manageProc, IntPtr buffer)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                GBError error;
                IntPtr errorMessage;
                returnValue = allQuery(rStarTree, manageProc, buffer, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_RemoveRST", CallingConvention = CallingConvention.Cdecl)]
        private static RemoveRSTProc removeRST;

        /// <summary>
        /// Like CreateRStarTree, this takes a name rather than a handle and encodes it the same
        /// way.
        /// </summary>
        internal static unsafe int RemoveRStarTree(string name)
        {
            if (Settings.LoadError == null)
            {
                var returnValue = 0;
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    GBError error;
                    IntPtr errorMessage;
                    returnValue = removeRST(_name, out error, out errorMessage);
                    NativeErrorChecker.CheckError(error, errorMessage);
                }
                return returnValue;
            }
            else throw Settings.LoadError;
        }

        #region Nested type: RemoveRSTProc

        /// <summary>
        /// Each nested delegate mirrors one native signature, with NativeType recording the C type
        /// of each parameter. The final two out parameters receive the error code and message
        /// pointer that the wrappers pass to CheckError.
        /// </summary>
        private unsafe delegate int RemoveRSTProc
            (
            [NativeType("char *")] byte* _name,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: NoRSTreeProc

        private delegate void NoRSTreeProc
            (
            [NativeType("RSTREE")] ref IntPtr rStarTree,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: RegionQueryProc

        /// <summary>
        /// Each ref typrect is marshaled as a pointer to the caller's struct for the corresponding
        /// typinterval argument.
        /// </summary>
        private delegate int RegionQueryProc
            (
            [NativeType("RSTREE")] IntPtr rst,
            [NativeType("typinterval")] ref typrect queryrect1,
            [NativeType("typinterval")] ref typrect queryrect2,
            [NativeType("DirQueryProc")] DirQueryProc DirQuery,
            [NativeType("DataQueryProc")] DataQueryProc DatQuery,
            [NativeType("QueryManageProc")] QueryManageProc Manage,
            [NativeType("void *")] IntPtr pointer,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: AllRectQueryProc

        private delegate int AllRectQueryProc
            (
            [NativeType("RSTREE")] IntPtr rst,
            [NativeType("RectQueryManageProc")] RectQueryManageProc ManageProc,
            [NativeType("void *")] IntPtr buf,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: OpenRSTProc

        private unsafe delegate int OpenRSTProc
            (
            [NativeType("RSTREE")] ref IntPtr rStarTree,
            [NativeType("char *")] byte* _name,
            [NativeType("int")] int read_only,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: AllQueryProc

        private delegate int AllQueryProc
            (
            [NativeType("RSTREE")] IntPtr rstree,
            [NativeType("QueryManageProc")] QueryManageProc ManageProc,
            [NativeType("void *")] IntPtr buf,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: CreateRSTProc

        private unsafe delegate int CreateRSTProc
            (
            [NativeType("char *")] byte* _name,
            int pagelen,
            [NativeType("int")] int unique,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: CloseRSTProc

        private delegate int CloseRSTProc
            (
            [NativeType("RSTREE")] ref IntPtr handle,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #region Nested type: InsertRecordProc

        /// <summary>
        /// The native boolean is declared as an int here, so it is marshaled by reference as a
        /// 4-byte integer.
        /// </summary>
        private delegate int InsertRecordProc
            (
            [NativeType("RSTREE")] IntPtr rstree,
            [NativeType("typinterval")] ref typrect bounds,
            [NativeType("typinfo")] ref typinfo data,
            [NativeType("boolean")] ref int inserted,
            out GBError delegateError,
            out IntPtr delegateErrorMessage
            );

        #endregion

        #endregion
    }
}
