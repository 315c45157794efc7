// Stand-in for the native syralor engine: its embedded SQLite. The gbdb_* entry points hand on to the real
// SQLite library (e_sqlite3, copied beside the assembly), with sqlite3* and sqlite3_stmt* as the handles; the
// transactional stores (GBTx*) are in Repositories.cs.
using System;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        private const string Sqlite = "e_sqlite3";
        private static readonly IntPtr Transient = new IntPtr(-1);

        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_open_v2(byte* filename, out IntPtr db, int flags, IntPtr vfs);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_close_v2(IntPtr db);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_exec(IntPtr db, byte* sql, IntPtr callback, IntPtr arg, out IntPtr errmsg);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_prepare_v2(IntPtr db, byte* sql, int nByte, out IntPtr stmt, IntPtr tail);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_int(IntPtr stmt, int index, int value);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_int64(IntPtr stmt, int index, long value);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_double(IntPtr stmt, int index, double value);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_blob(IntPtr stmt, int index, byte[] data, int n, IntPtr destructor);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_text(IntPtr stmt, int index, IntPtr text, int n, IntPtr destructor);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_null(IntPtr stmt, int index);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_bind_parameter_index(IntPtr stmt, byte* name);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_step(IntPtr stmt);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_reset(IntPtr stmt);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_finalize(IntPtr stmt);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr sqlite3_errmsg(IntPtr db);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_column_count(IntPtr stmt);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_column_bytes(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr sqlite3_column_blob(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr sqlite3_column_name(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_column_type(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_column_int(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern long sqlite3_column_int64(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern double sqlite3_column_double(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr sqlite3_column_text(IntPtr stmt, int col);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern long sqlite3_last_insert_rowid(IntPtr db);
        [DllImport(Sqlite, CallingConvention = CallingConvention.Cdecl)] private static extern int sqlite3_total_changes(IntPtr db);

        internal static ErrorCode _interop_gbdb_open_v2(byte* filename, ref IntPtr handle, DBOpenFlags flags, IntPtr vfs, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_open_v2(filename, out handle, (int)flags, vfs);
        }

        internal static ErrorCode _interop_gbdb_exec(IntPtr handle, byte* sql, SL_ReturnResults results, IntPtr userData, ref IntPtr err, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            IntPtr callback = results == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(results);
            int rc = sqlite3_exec(handle, sql, callback, userData, out err);
            GC.KeepAlive(results);
            return (ErrorCode)rc;
        }

        internal static ErrorCode _interop_gbdb_prepare(IntPtr db, byte* sql, int nByte, ref IntPtr stmt, IntPtr tail, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_prepare_v2(db, sql, nByte, out stmt, tail);
        }

        internal static ErrorCode _interop_gbdb_bind_int(IntPtr stmt, int col, int val, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_int(stmt, col, val);
        }

        internal static ErrorCode _interop_gbdb_bind_int64(IntPtr stmt, int col, long val, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_int64(stmt, col, val);
        }

        internal static ErrorCode _interop_gbdb_bind_double(IntPtr stmt, int col, double val, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_double(stmt, col, val);
        }

        // Managed buffers move after the call, so SQLite always takes its own copy (SQLITE_TRANSIENT).
        internal static ErrorCode _interop_gbdb_bind_blob(IntPtr stmt, int col, byte[] data, int len, IntPtr destructor, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_blob(stmt, col, data, len, Transient);
        }

        internal static ErrorCode _interop_gbdb_bind_text(IntPtr stmt, int col, IntPtr text, int n, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_text(stmt, col, text, n, Transient);
        }

        internal static ErrorCode _interop_gbdb_bind_null(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_bind_null(stmt, col);
        }

        /// <summary>The by-name binds look the parameter up by its full name, e.g. "@id".</summary>
        private static int Index(IntPtr stmt, byte* name)
        {
            return sqlite3_bind_parameter_index(stmt, name);
        }

        internal static ErrorCode _interop_gbdb_binds_blob(IntPtr stmt, byte* name, byte[] data, int len, IntPtr destructor, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_blob(stmt, Index(stmt, name), data, len, destructor, out error, out message);
        }

        internal static ErrorCode _interop_gbdb_binds_int(IntPtr stmt, byte* name, int val, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_int(stmt, Index(stmt, name), val, out error, out message);
        }

        internal static ErrorCode _interop_gbdb_binds_int64(IntPtr stmt, byte* name, long val, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_int64(stmt, Index(stmt, name), val, out error, out message);
        }

        internal static ErrorCode _interop_gbdb_binds_double(IntPtr stmt, byte* name, double val, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_double(stmt, Index(stmt, name), val, out error, out message);
        }

        internal static ErrorCode _interop_gbdb_binds_text(IntPtr stmt, byte* name, IntPtr text, int n, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_text(stmt, Index(stmt, name), text, n, out error, out message);
        }

        internal static ErrorCode _interop_gbdb_binds_null(IntPtr stmt, byte* name, out GBError error, out IntPtr message)
        {
            return _interop_gbdb_bind_null(stmt, Index(stmt, name), out error, out message);
        }

        internal static ErrorCode _interop_gbdb_step(IntPtr stmt, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_step(stmt);
        }

        internal static ErrorCode _interop_gbdb_reset(IntPtr stmt, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_reset(stmt);
        }

        internal static IntPtr _interop_gbdb_errmsg(IntPtr db, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_errmsg(db);
        }

        internal static ErrorCode _interop_gbdb_finalize(IntPtr stmt, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (ErrorCode)sqlite3_finalize(stmt);
        }

        internal static int _interop_gbdb_column_count(IntPtr stmt, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_count(stmt);
        }

        internal static int _interop_gbdb_column_bytes(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_bytes(stmt, col);
        }

        internal static IntPtr _interop_gbdb_column_blob(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_blob(stmt, col);
        }

        /// <summary>
        /// A traffic column holds one speed byte per time slot; the slot for time (or the mean
        /// of the slots from time to timeTwo) is returned, 0 when the column is shorter.
        /// </summary>
        internal static int _interop_gbdb_column_traffic(IntPtr stmt, int col, byte time, byte timeTwo, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            int n = sqlite3_column_bytes(stmt, col);
            byte* speeds = (byte*)sqlite3_column_blob(stmt, col);
            int last = Math.Max(time, timeTwo);
            if (speeds == null || last >= n)
                return 0;
            int sum = 0;
            for (int i = time; i <= last; i++)
                sum += speeds[i];
            return sum / (last - time + 1);
        }

        internal static IntPtr _interop_gbdb_column_name(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_name(stmt, col);
        }

        internal static RouteOptions _interop_gbdb_column_type(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return (RouteOptions)sqlite3_column_type(stmt, col);
        }

        internal static int _interop_gbdb_column_int(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_int(stmt, col);
        }

        internal static void _interop_gbdb_column_int64(IntPtr stmt, int col, ref long val, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            val = sqlite3_column_int64(stmt, col);
        }

        internal static void _interop_gbdb_column_double(IntPtr stmt, int col, ref double val, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            val = sqlite3_column_double(stmt, col);
        }

        internal static IntPtr _interop_gbdb_column_text(IntPtr stmt, int col, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_column_text(stmt, col);
        }

        internal static int _interop_gbdb_close(IntPtr db, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_close_v2(db);
        }

        internal static void _interop_gbdb_last_insert_rowid(IntPtr db, ref long rowid, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            rowid = sqlite3_last_insert_rowid(db);
        }

        internal static int _interop_gbdb_total_changes(IntPtr db, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return sqlite3_total_changes(db);
        }
    }
}
