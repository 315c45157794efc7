using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Support;

namespace Zennetia.SyraLor.Database
{
    /// <summary>
    /// A connection to one of the SQLite databases that the native engine holds (a file, or a
    /// database inside a map file named "file!database"). Statements are prepared from it; the
    /// native status codes follow SQLite's (0 ok, 100 a row is ready, 101 done).
    /// </summary>
    internal class DBConnection : IDisposable
    {
        internal const int StatusOk = 0;
        internal const int StatusRow = 100;
        internal const int StatusDone = 101;

        private IntPtr handle;
        private readonly bool ownsHandle;

        /// <summary>
        /// Wraps a database handle that the native engine already holds open; Close leaves it open.
        /// </summary>
        public DBConnection(IntPtr handle)
        {
            this.handle = handle;
            this.ownsHandle = false;
        }

        public DBConnection(string path, DBOpenFlags flags)
        {
            var rc = NativeSyraLor.OpenDatabase(path, ref handle, flags, IntPtr.Zero);
            ownsHandle = true;
            if (rc != StatusOk)
                throw new IOException(string.Format("Cannot open database {0} ({1})", path, (int)rc));
        }

        internal IntPtr Handle
        {
            get { return handle; }
        }

        public PreparedStatement Prepare(string sql)
        {
            IntPtr stmt = IntPtr.Zero;
            Check(NativeSyraLor.Prepare(handle, sql, -1, ref stmt, IntPtr.Zero));
            return new PreparedStatement(this, stmt);
        }

        public void Execute(string sql)
        {
            IntPtr err = IntPtr.Zero;
            Check(NativeSyraLor.Execute(handle, sql, null, IntPtr.Zero, ref err));
        }

        public int GetTotalChanges()
        {
            return NativeSyraLor.TotalChanges(handle);
        }

        public void GetLastInsertRowId(ref long rowid)
        {
            NativeSyraLor.LastInsertRowId(handle, ref rowid);
        }

        public void Close()
        {
            if (handle != IntPtr.Zero && ownsHandle)
                NativeSyraLor.Close(handle);
            handle = IntPtr.Zero;
        }

        public void Dispose()
        {
            Close();
        }

        internal void Check(ErrorCode rc)
        {
            int code = (int)rc;
            if (code != StatusOk && code != StatusRow && code != StatusDone)
            {
                var msg = NativeSyraLor.ErrorMessage(handle);
                throw new InvalidOperationException(string.Format("Database error {0}: {1}", code,
                    msg == IntPtr.Zero ? string.Empty : PreparedStatement.Utf8ToString(msg, -1)));
            }
        }
    }

    /// <summary>
    /// A compiled statement. Parameters are bound by position or by name (the "@name" of the
    /// SQL, given without the "@"); Read steps to the next row and the Read* methods take the
    /// columns of that row.
    /// </summary>
    internal class PreparedStatement : IDisposable
    {
        private readonly DBConnection connection;
        private IntPtr stmt;
        private bool done;

        internal PreparedStatement(DBConnection connection, IntPtr stmt)
        {
            this.connection = connection;
            this.stmt = stmt;
        }

        private static string ParameterName(string name)
        {
            return name.Length > 0 && (name[0] == '@' || name[0] == ':' || name[0] == '$') ? name : "@" + name;
        }

        public void Bind(int index, int value) { connection.Check(NativeSyraLor.BindInt(stmt, index, value)); }
        public void Bind(int index, long value) { connection.Check(NativeSyraLor.BindInt64(stmt, index, value)); }
        public void Bind(int index, double value) { connection.Check(NativeSyraLor.BindDouble(stmt, index, value)); }
        public void Bind(int index, string value)
        {
            if (value == null) { connection.Check(NativeSyraLor.BindNull(stmt, index)); return; }
            int length;
            var mem = StringUtil.ToNativeUtf8(value, out length);
            try { connection.Check(NativeSyraLor.BindText(stmt, index, mem, length)); }
            finally { Marshal.FreeHGlobal(mem); }
        }

        public void Bind(string name, int value) { connection.Check(NativeSyraLor.BindIntByName(stmt, ParameterName(name), value)); }
        public void Bind(string name, long value) { connection.Check(NativeSyraLor.BindInt64ByName(stmt, ParameterName(name), value)); }
        public void Bind(string name, double value) { connection.Check(NativeSyraLor.BindDoubleByName(stmt, ParameterName(name), value)); }
        public void Bind(string name, DateTime value) { Bind(name, value.Ticks); }
        public void Bind(string name, byte[] value)
        {
            if (value == null) { BindNull(name); return; }
            connection.Check(NativeSyraLor.BindBlobByName(stmt, ParameterName(name), value, value.Length, new IntPtr(-1)));
        }
        public void Bind(string name, string value)
        {
            if (value == null) { BindNull(name); return; }
            int length;
            var mem = StringUtil.ToNativeUtf8(value, out length);
            try { connection.Check(NativeSyraLor.BindTextByName(stmt, ParameterName(name), mem, length)); }
            finally { Marshal.FreeHGlobal(mem); }
        }

        public void BindNull(string name)
        {
            connection.Check(NativeSyraLor.BindNullByName(stmt, ParameterName(name)));
        }

        /// <summary>
        /// Steps to the next row; false once the rows are used up. Reset starts over.
        /// </summary>
        public bool Read()
        {
            if (done)
                return false;
            var rc = NativeSyraLor.Step(stmt);
            connection.Check(rc);
            if ((int)rc == DBConnection.StatusRow)
                return true;
            done = true;
            return false;
        }

        /// <summary>
        /// Runs a statement that returns no rows, then resets it for the next run.
        /// </summary>
        public void Run()
        {
            connection.Check(NativeSyraLor.Step(stmt));
            Reset();
        }

        public void Reset()
        {
            NativeSyraLor.Reset(stmt);
            done = false;
        }

        public int NumColumns
        {
            get { return NativeSyraLor.ColumnCount(stmt); }
        }

        public string ColumnName(int column)
        {
            return Utf8ToString(NativeSyraLor.ColumnName(stmt, column), -1);
        }

        public int ReadInt(int column)
        {
            return NativeSyraLor.ColumnInt(stmt, column);
        }

        public long ReadInt64(int column)
        {
            long value = 0;
            NativeSyraLor.ColumnInt64(stmt, column, ref value);
            return value;
        }

        public double ReadDouble(int column)
        {
            double value = 0;
            NativeSyraLor.ColumnDouble(stmt, column, ref value);
            return value;
        }

        /// <summary>
        /// A NULL column reads as null.
        /// </summary>
        public string ReadText(int column)
        {
            var text = NativeSyraLor.ColumnText(stmt, column);
            if (text == IntPtr.Zero)
                return null;
            return Utf8ToString(text, NativeSyraLor.ColumnBytes(stmt, column));
        }

        public byte[] ReadBlob(int column)
        {
            var blob = NativeSyraLor.ColumnBlob(stmt, column);
            if (blob == IntPtr.Zero)
                return null;
            var bytes = new byte[NativeSyraLor.ColumnBytes(stmt, column)];
            Marshal.Copy(blob, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Times are stored as ticks.
        /// </summary>
        public DateTime ReadDateTime(int column)
        {
            return new DateTime(ReadInt64(column));
        }

        /// <summary>
        /// Reads a polygon written by WritePolygon; a NULL column reads as null.
        /// </summary>
        public Geometry.Polygon ReadPolygon(int column)
        {
            var blob = ReadBlob(column);
            if (blob == null)
                return null;
            using (var reader = new BinaryReader(new MemoryStream(blob)))
            {
                var rings = new Geometry.LineString[reader.ReadInt32()];
                for (int r = 0; r < rings.Length; r++)
                {
                    var points = new LatLon[reader.ReadInt32()];
                    for (int p = 0; p < points.Length; p++)
                        points[p] = LatLon.FromXY(reader.ReadUInt32(), reader.ReadUInt32());
                    rings[r] = new Geometry.LineString(points);
                }
                return new Geometry.Polygon(rings);
            }
        }

        /// <summary>
        /// The blob form of a polygon: the count of rings (outer ring first), then each ring as a
        /// count of points followed by the points' x and y.
        /// </summary>
        public byte[] WritePolygon(Geometry.Polygon polygon)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var rings = new List<Geometry.Polygon.Ring> { polygon.OuterRing };
                if (polygon.InnerRings != null)
                    rings.AddRange(polygon.InnerRings);
                writer.Write(rings.Count);
                foreach (var ring in rings)
                {
                    writer.Write(ring.Points.Points.Length);
                    foreach (var point in ring.Points.Points)
                    {
                        writer.Write(point._x);
                        writer.Write(point._y);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
            if (stmt != IntPtr.Zero)
                NativeSyraLor.Finalize(stmt);
            stmt = IntPtr.Zero;
        }

        /// <summary>The UTF-8 text at the pointer (zero-terminated when length is negative); null for a null pointer.</summary>
        internal static string Utf8ToString(IntPtr text, int length)
        {
            if (text == IntPtr.Zero)
                return null;
            return length < 0 ? StringUtil.FromNativeUtf8(text) : StringUtil.FromNativeUtf8(text, length);
        }
    }
}
