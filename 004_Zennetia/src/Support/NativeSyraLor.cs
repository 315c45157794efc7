/*
 * Wraps the native "syralor" library in typed C# methods for opening a database, running and
 * preparing SQL, binding parameters by index or by name, stepping, reading columns and closing.
 * OpenDatabase fills a database handle and Prepare fills a statement handle through ref
 * parameters; the other methods take one of those handles back as an IntPtr. String inputs are
 * turned into zero-terminated UTF-8 byte arrays and pinned only for the length of the native call.
 * All methods share one piece of state, Settings.LoadError, which is read before every native
 * call. Delegate fields are bound once, in the static constructor, before any method can run.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Internal;

namespace Support
{
    #region SQLite

    /// <summary>
    /// Static wrapper over the native "syralor" library. Each public method checks for a load
    /// failure, marshals its arguments, calls the bound delegate, then passes the native error
    /// out-parameters to NativeErrorChecker.
    /// </summary>
    internal class NativeSyraLor
    {
        /// <summary>
        /// The runtime runs this once, before the first use of any static member. If it throws,
        /// every later use of the class throws TypeInitializationException, so no wrapper can reach
        /// an unbound field.
        /// </summary>
        static NativeSyraLor()
        {
            // Runs before binding so that whatever NativeBindings prepares is in place when the
            // delegate fields are resolved; swapping these two calls changes the order the binding
            // relies on.
            NativeBindings.EnsureInitialized();
            // Passes this type so the binding step can find the DelegateImport-marked static
            // fields below. Nothing else in the class assigns those fields.
            DelegateImportAttribute.BindDelegateImports(typeof(NativeSyraLor));
        }

        /// <summary>
        /// The attribute names the library, the entry point and the Cdecl convention for the field
        /// below. Every field in this class follows the same pattern.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_open_v2", CallingConvention = CallingConvention.Cdecl)]
        static OpenDelegate _gbdb_open_v2;
        /// <summary>
        /// The handle is passed by ref, so the caller's variable is sent in and can receive the
        /// opened handle. flags and zVfs are forwarded to the native call unchanged.
        /// </summary>
        internal static ErrorCode OpenDatabase(string _filename, ref IntPtr handle, DBOpenFlags flags, IntPtr zVfs)
        {
            // A stored load failure is rethrown here instead of calling into a library that may
            // not be bound. Every wrapper repeats this check first.
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            // Appending '\0' makes the native side see a terminated C string. For example, "a.db"
            // becomes 5 bytes: 61 2E 64 62 00. A null name concatenates to "\0", giving one zero
            // byte, which is an empty string.
            var filenameStr = Encoding.UTF8.GetBytes( _filename + '\0');
            unsafe
            {
                // Pinning keeps the garbage collector from moving the array while native code
                // reads it. The pointer is only guaranteed in place inside this block.
                fixed ( byte* filenameBytePointer = filenameStr )
                {
                    retVal = _gbdb_open_v2(filenameBytePointer, ref handle, flags, zVfs, out var error, out var errorMessageStr);
                    // Runs before retVal is returned, so the native error report is handled ahead
                    // of the result code reaching the caller.
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_exec", CallingConvention = CallingConvention.Cdecl)]
        static ExecDelegate _gbdb_exec;
        /// <summary>
        /// user_res is marshalled as a function pointer. The runtime keeps that delegate alive only
        /// for the length of this call. err is passed by ref so the native side can write a pointer
        /// back into the caller's variable.
        /// </summary>
        internal static ErrorCode Execute(IntPtr handle, string _sql, SL_ReturnResults user_res, IntPtr user_data, ref IntPtr err)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            // Uses the same zero-terminated UTF-8 encoding as OpenDatabase. A multi-byte character
            // such as "é" takes two bytes (C3 A9) before the final 00.
            var sqlStr = Encoding.UTF8.GetBytes(_sql + '\0');
            unsafe
            {
                fixed (byte* sqlPointer = sqlStr)
                {
                    // handle, user_res and user_data go across unchanged; only the SQL text is
                    // converted and pinned here.
                    retVal = _gbdb_exec(handle, sqlPointer, user_res, user_data, ref err, out var error, out var errorMessageStr);
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_prepare", CallingConvention = CallingConvention.Cdecl)]
        static PrepareDelegate _gbdb_prepare;
        /// <summary>
        /// nByte is forwarded as given and is not computed from the encoded array, whose length is
        /// the UTF-8 byte count plus one for the terminator. The last parameter, named _, goes
        /// through unchanged as notNeeded.
        /// </summary>
        internal static ErrorCode Prepare(IntPtr db, string _sql, int nByte, ref IntPtr stmt, IntPtr _)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            // The terminator is appended here whatever the caller passes as nByte.
            var sqlStr = Encoding.UTF8.GetBytes(_sql + '\0');
            unsafe
            {
                fixed (byte* sqlPointer = sqlStr)
                {
                    // stmt is passed by ref so the caller's variable can receive the prepared
                    // statement handle.
                    retVal =  _gbdb_prepare(db, sqlPointer, nByte, ref stmt, _, out var error, out var errorMessageStr);
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_int", CallingConvention = CallingConvention.Cdecl)]
        static BindIntDelegate _gbdb_bind_int;
        /// <summary>
        /// No string conversion is needed, so this wrapper calls the delegate directly, without an
        /// unsafe or fixed block.
        /// </summary>
        internal static ErrorCode BindInt(IntPtr stmt, int col, int val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // col and val are passed through unchanged. Any range check on the index happens on
            // the native side, not here.
            var retVal = _gbdb_bind_int(stmt, col, val, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_int64", CallingConvention = CallingConvention.Cdecl)]
        static BindInt64Delegate _gbdb_bind_int64;
        /// <summary>
        /// Same shape as BindInt, but with a 64-bit value, matching the long parameter of
        /// BindInt64Delegate.
        /// </summary>
        internal static ErrorCode BindInt64( IntPtr stmt, int col, long val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_bind_int64( stmt, col, val, out var error, out var errorMessageStr );
           
            NativeErrorChecker.HandleError( error, errorMessageStr );

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_double", CallingConvention = CallingConvention.Cdecl)]
        static BindDoubleDelegate _gbdb_bind_double;
        /// <summary>
        /// The double is passed by value to the native call, with no conversion in this method.
        /// </summary>
        internal static ErrorCode BindDouble( IntPtr stmt, int col, double val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_bind_double( stmt, col, val, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_blob", CallingConvention = CallingConvention.Cdecl)]
        static BindBlobDelegate _gbdb_bind_blob;
        /// <summary>
        /// len is sent separately from data.Length and is not checked against it here. minus_1 is
        /// forwarded unchanged.
        /// </summary>
        internal static ErrorCode BindBlob( IntPtr stmt, int col, byte[] data, int len, IntPtr minus_1 )
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // A byte[] of a blittable element type is pinned by the interop marshaller for the
            // length of the call, so no fixed block is needed for data.
            var retVal = _gbdb_bind_blob( stmt, col, data, len, minus_1, out var error, out var errorMessageStr );
           
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_text", CallingConvention = CallingConvention.Cdecl)]
        static BindTextDelegate _gbdb_bind_text;
        /// <summary>
        /// Unlike the by-name methods, the text arrives as an IntPtr already pointing at UTF-8
        /// bytes. The caller owns that buffer and keeps it valid; n is forwarded unchanged.
        /// </summary>
        internal static ErrorCode BindText(IntPtr stmt, int col, IntPtr utf8val, int n)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // utf8val is not encoded or terminated here; its contents reach native code exactly as
            // the caller prepared them.
            var retVal = _gbdb_bind_text( stmt, col, utf8val, n, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError(error, errorMessageStr);
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_bind_null", CallingConvention = CallingConvention.Cdecl)]
        static BindNullDelegate _gbdb_bind_null;
        /// <summary>
        /// Takes only the statement and the column index; there is no value argument to marshal.
        /// </summary>
        internal static ErrorCode BindNull( IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_bind_null( stmt, col, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_blob", CallingConvention = CallingConvention.Cdecl)]
        static BindBlobByNameDelegate _gbdb_binds_blob;
        /// <summary>
        /// Combines the two marshalling styles: the name is encoded and pinned here, while data is
        /// pinned by the marshaller as in BindBlob.
        /// </summary>
        internal static ErrorCode BindBlobByName(IntPtr stmt, string _colname, byte[] data, int len, IntPtr minus_1)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            // The name gets the same zero-terminated UTF-8 treatment as SQL text. For example,
            // "id" becomes 69 64 00.
            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                {
                    // Both the pinned name and the marshalled blob stay in place until this call
                    // returns.
                    retVal = _gbdb_binds_blob(stmt, colnamePointer, data, len, minus_1, out var error, out var errorMessageStr);
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_int", CallingConvention = CallingConvention.Cdecl)]
        static BindIntByNameDelegate _gbdb_binds_int;
        /// <summary>
        /// Follows BindIntByName's pattern, which is repeated by the other by-name binders: encode
        /// the name, pin it, call, then report errors while still pinned.
        /// </summary>
        internal static ErrorCode BindIntByName(IntPtr stmt, string _colname, int val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                {
                    retVal = _gbdb_binds_int(stmt, colnamePointer, val, out var error, out var errorMessageStr);
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_int64", CallingConvention = CallingConvention.Cdecl)]
        static BindInt64ByNameDelegate _gbdb_binds_int64;
        /// <summary>
        /// Differs from BindIntByName only in passing a long value.
        /// </summary>
        internal static ErrorCode BindInt64ByName(IntPtr stmt, string _colname, long val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                { 
                    retVal = _gbdb_binds_int64(stmt, colnamePointer, val, out var error, out var errorMessageStr);
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }
            return retVal;
        }


        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_double", CallingConvention = CallingConvention.Cdecl)]
        static BindDoubleByNameDelegate _gbdb_binds_double;
        /// <summary>
        /// Differs from BindIntByName only in passing a double value.
        /// </summary>
        internal static ErrorCode BindDoubleByName(IntPtr stmt, string _colname, double val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                { 
                    retVal = _gbdb_binds_double( stmt, colnamePointer, val, out var error, out var errorMessageStr );
                    NativeErrorChecker.HandleError( error, errorMessageStr );
                }
            }
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_text", CallingConvention = CallingConvention.Cdecl)]
        static BindTextByNameDelegate _gbdb_binds_text;
        /// <summary>
        /// Only the name is encoded here. utf8val is already a native pointer that the caller
        /// prepares and keeps valid, as in BindText.
        /// </summary>
        internal static ErrorCode BindTextByName(IntPtr stmt, string _colname, IntPtr utf8val, int n)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                {
                    retVal = _gbdb_binds_text( stmt, colnamePointer, utf8val, n, out var error, out var errorMessageStr );
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_binds_null", CallingConvention = CallingConvention.Cdecl)]
        static BindNullByNameDelegate _gbdb_binds_null;
        /// <summary>
        /// Sends only the pinned name, with no value.
        /// </summary>
        internal static ErrorCode BindNullByName(IntPtr stmt, string _colname)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = ErrorCode.OK;

            var colname = Encoding.UTF8.GetBytes(_colname + '\0');
            unsafe
            {
                fixed ( byte* colnamePointer = colname )
                {
                    retVal = _gbdb_binds_null( stmt, colnamePointer, out var error, out var errorMessageStr );
                    NativeErrorChecker.HandleError(error, errorMessageStr);
                }
            }
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_step", CallingConvention = CallingConvention.Cdecl)]
        static StepDelegate _gbdb_step;
        /// <summary>
        /// Returns the native result code untouched; this wrapper does not interpret it as a row,
        /// as completion or as an error.
        /// </summary>
        internal static ErrorCode Step(IntPtr stmt)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_step( stmt, out var error, out var errorMessageStr );
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_reset", CallingConvention = CallingConvention.Cdecl)]
        static ResetDelegate _gbdb_reset;
        /// <summary>
        /// Takes only the statement handle. Any earlier parameter bindings are not touched on the
        /// managed side.
        /// </summary>
        internal static ErrorCode Reset(IntPtr stmt)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_reset( stmt, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_errmsg", CallingConvention = CallingConvention.Cdecl)]
        static ErrorMessageDelegate _gbdb_errmsg;
        /// <summary>
        /// Returns the raw native pointer without converting it to a string, so the caller reads
        /// the text from native memory itself.
        /// </summary>
        internal static IntPtr ErrorMessage(IntPtr db)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_errmsg(db, out var error, out var errorMessageStr);

            NativeErrorChecker.HandleError(error, errorMessageStr);
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_finalize", CallingConvention = CallingConvention.Cdecl)]
        static FinalizeDelegate _gbdb_finalize;
        /// <summary>
        /// After this call the caller's IntPtr still holds its old value; nothing here clears it.
        /// </summary>
        internal static ErrorCode Finalize(IntPtr stmt)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_finalize( stmt, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_count", CallingConvention = CallingConvention.Cdecl)]
        static ColumnCountDelegate _gbdb_column_count;
        /// <summary>
        /// Returns a plain int from native code, not an ErrorCode.
        /// </summary>
        internal static int ColumnCount(IntPtr stmt)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_count(stmt, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_bytes", CallingConvention = CallingConvention.Cdecl)]
        static ColumnBytesDelegate _gbdb_column_bytes;
        /// <summary>
        /// Returns the native int as is. Pairing it with the pointer from ColumnBlob or ColumnText
        /// is left to the caller.
        /// </summary>
        internal static int ColumnBytes(IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_bytes( stmt, col, out var error, out var errorMessageStr );
           
            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_blob", CallingConvention = CallingConvention.Cdecl)]
        static ColumnBlobDelegate _gbdb_column_blob;
        /// <summary>
        /// Returns a raw pointer into native memory. No bytes are copied into a managed array here.
        /// </summary>
        internal static IntPtr ColumnBlob(IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_blob( stmt, col, out var error, out var errorMessageStr );
           
            NativeErrorChecker.HandleError(error, errorMessageStr);
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_traffic", CallingConvention = CallingConvention.Cdecl)]
        static ColumnTrafficDelegate _gbdb_column_traffic;
        /// <summary>
        /// time and timeTwo are forwarded as single bytes, and the int result is returned
        /// unchanged.
        /// </summary>
        internal static int ColumnTraffic(IntPtr stmt, int col, byte time, byte timeTwo)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_traffic(stmt, col, time, timeTwo, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_name", CallingConvention = CallingConvention.Cdecl)]
        static ColumnNameDelegate _gbdb_column_name;
        /// <summary>
        /// Like ErrorMessage, returns a pointer; the caller turns it into a string.
        /// </summary>
        internal static IntPtr ColumnName( IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_name( stmt, col, out var error, out var errorMessageStr );
           
            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_type", CallingConvention = CallingConvention.Cdecl)]
        static ColumnTypeDelegate _gbdb_column_type;
        /// <summary>
        /// The native return value is read directly as a RouteOptions value, with no mapping step
        /// in this method.
        /// </summary>
        internal static RouteOptions ColumnType(IntPtr stmt, int iCol)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_type(stmt, iCol, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;

        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_int", CallingConvention = CallingConvention.Cdecl)]
        static ColumnIntDelegate _gbdb_column_int;
        /// <summary>
        /// Returns the column value as a 32-bit int straight from the delegate.
        /// </summary>
        internal static int ColumnInt(IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_column_int(stmt, col, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_int64", CallingConvention = CallingConvention.Cdecl)]
        static ColumnInt64Delegate _gbdb_column_int64;
        /// <summary>
        /// The result comes back through the ref argument instead of a return value, so the caller
        /// provides the variable. Its old contents are also sent to the native call.
        /// </summary>
        internal static void ColumnInt64( IntPtr stmt, int col,  ref long val)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            _gbdb_column_int64(stmt, col, ref val, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

        }


        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_double", CallingConvention = CallingConvention.Cdecl)]
        static ColumnDoubleDelegate _gbdb_column_double;
        /// <summary>
        /// Uses the same ref pattern as ColumnInt64, here for a double.
        /// </summary>
        internal static void ColumnDouble( IntPtr stmt, int col, ref double value)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            _gbdb_column_double( stmt, col, ref value, out var error, out var errorMessageStr );

            NativeErrorChecker.HandleError(error, errorMessageStr);
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_column_text", CallingConvention = CallingConvention.Cdecl)]
        static ColumnTextDelegate _gbdb_column_text;
        /// <summary>
        /// Returns a pointer to the text, not a managed string.
        /// </summary>
        internal static IntPtr ColumnText(IntPtr stmt, int col)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retval = _gbdb_column_text(stmt, col, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retval;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_close", CallingConvention = CallingConvention.Cdecl)]
        static CloseDelegate _gbdb_close;
        /// <summary>
        /// Returns an int rather than ErrorCode, unlike OpenDatabase, so callers compare the raw
        /// number.
        /// </summary>
        internal static int Close(IntPtr handle)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_close( handle, out var error, out var errorMessageStr );
          
            NativeErrorChecker.HandleError( error, errorMessageStr );
            return retVal;
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_last_insert_rowid", CallingConvention = CallingConvention.Cdecl)]
        static LastInsertRowIdDelegate _gbdb_last_insert_rowid;
        /// <summary>
        /// The row id is written through the ref parameter, as in ColumnInt64.
        /// </summary>
        internal static void LastInsertRowId( IntPtr handle, ref long rowid)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            _gbdb_last_insert_rowid(handle, ref rowid, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);
        }

        [DelegateImport("syralor", EntryPoint = "_interop_gbdb_total_changes", CallingConvention = CallingConvention.Cdecl)]
        static TotalChangesDelegate _gbdb_total_changes;
        /// <summary>
        /// Returns the native int count directly.
        /// </summary>
        internal static int TotalChanges(IntPtr handle)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = _gbdb_total_changes(handle, out var error, out var errorMessageStr);
            NativeErrorChecker.HandleError(error, errorMessageStr);

            return retVal;
        }

        /// <summary>
        /// Every delegate below ends with out GBError and out IntPtr parameters. The wrappers
        /// forward these to NativeErrorChecker.HandleError. NativeType attributes only record the
        /// native type of a parameter; they do not change how it is marshalled here.
        /// </summary>
        private unsafe delegate ErrorCode OpenDelegate(byte* _filename, [NativeType("sqlite3*")] ref IntPtr handle, [NativeType("int")] DBOpenFlags flags, [NativeType("const char*")] IntPtr zVfs, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode ExecDelegate([NativeType("sqlite3*")] IntPtr handle, byte* _sql, SL_ReturnResults res, IntPtr unused, [NativeType("char*")] ref IntPtr err, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode PrepareDelegate([NativeType("sqlite3*")] IntPtr db, byte* _sql, int nByte, [NativeType("sqlite3_stmt*")] ref IntPtr stmt, [NativeType("const char**")] IntPtr notNeeded, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode BindIntDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, int val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode BindInt64Delegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, long val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode BindDoubleDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, double val, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// data is a managed byte[], so the marshaller handles it. Declaring it as a pointer would
        /// move the pinning into the wrapper.
        /// </summary>
        private delegate ErrorCode BindBlobDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, byte[] data, int len, IntPtr minus_1, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode BindTextDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, [NativeType("const char*")] IntPtr utf8val, int n, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode BindNullDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The by-name delegates are unsafe because the column name arrives as a byte* into the
        /// pinned, zero-terminated buffer.
        /// </summary>
        private unsafe delegate ErrorCode BindBlobByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, byte[] data, int len, IntPtr minus_1, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode BindIntByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, int val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode BindInt64ByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, long val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode BindDoubleByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, double val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode BindTextByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, [NativeType("const char*")] IntPtr utf8val, int n, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate ErrorCode BindNullByNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, byte* _colname, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode StepDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode ResetDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr ErrorMessageDelegate([NativeType("sqlite3*")] IntPtr db, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate ErrorCode FinalizeDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int ColumnCountDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int ColumnBytesDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr ColumnBlobDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int ColumnTrafficDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, byte time, byte timeTwo, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr ColumnNameDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate RouteOptions ColumnTypeDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int iCol, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int ColumnIntDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The ref long and ref double delegates return void; their only result path is the ref
        /// argument, which their wrappers expose to the caller as ref.
        /// </summary>
        private delegate void ColumnInt64Delegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, [NativeType("sqlite_int64")] ref long val, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void ColumnDoubleDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, ref double value, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr ColumnTextDelegate([NativeType("sqlite3_stmt*")] IntPtr stmt, int col, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int CloseDelegate([NativeType("sqlite3*")] IntPtr db, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void LastInsertRowIdDelegate([NativeType("sqlite3*")] IntPtr db, [NativeType("sqlite_int64")] ref long rowid, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate int TotalChangesDelegate([NativeType("sqlite3*")] IntPtr db, out GBError delegateError, out IntPtr delegateErrorMessage);
    }
    #endregion

}
