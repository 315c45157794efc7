// Stand-in for the native fbl engine's storage: a thin layer over SQLite (SQLitePCL.raw, the e_sqlite3 build
// that sqlite-net-pcl brings), used by the engine objects of this folder.
using System;
using System.Collections.Generic;
using SQLitePCL;
using FBL;

namespace fbl
{
	internal sealed class SqlDb : IDisposable
	{
		sqlite3 mDb;
		public readonly string Path;

		static SqlDb() { raw.SetProvider(new SQLite3Provider_e_sqlite3()); }

		public SqlDb(string inPath, bool inCreate)
		{
			Path = inPath;
			int flags = raw.SQLITE_OPEN_READWRITE | (inCreate ? raw.SQLITE_OPEN_CREATE : 0);
			if (raw.sqlite3_open_v2(inPath, out mDb, flags, null) != raw.SQLITE_OK)
				throw VStatus.Fail(VStatus.kNotFound, "Cannot open database " + inPath);
		}

		public static string Q(string inName) => "\"" + inName.Replace("\"", "\"\"") + "\"";

		public long LastRowId => raw.sqlite3_last_insert_rowid(mDb);

		sqlite3_stmt Prepare(string inSql, out string outTail)
		{
			if (raw.sqlite3_prepare_v2(mDb, inSql, out sqlite3_stmt st, out outTail) != raw.SQLITE_OK)
				throw VStatus.Fail(VStatus.kSqlError, raw.sqlite3_errmsg(mDb).utf8_to_string());
			return st;
		}

		static void Bind(sqlite3_stmt inSt, object[] inArgs)
		{
			int n = raw.sqlite3_bind_parameter_count(inSt);
			for (int i = 0; inArgs != null && i < inArgs.Length && i < n; i++)
			{
				object v = inArgs[i];
				switch (v)
				{
					case null: raw.sqlite3_bind_null(inSt, i + 1); break;
					case string s: raw.sqlite3_bind_text(inSt, i + 1, s); break;
					case byte[] b: raw.sqlite3_bind_blob(inSt, i + 1, b); break;
					case double d: raw.sqlite3_bind_double(inSt, i + 1, d); break;
					case float f: raw.sqlite3_bind_double(inSt, i + 1, f); break;
					case bool bo: raw.sqlite3_bind_int64(inSt, i + 1, bo ? 1 : 0); break;
					case DateTime dt: raw.sqlite3_bind_text(inSt, i + 1, dt.ToString("yyyy-MM-dd HH:mm:ss.fff")); break;
					case ulong ul: raw.sqlite3_bind_int64(inSt, i + 1, unchecked((long)ul)); break;
					default: raw.sqlite3_bind_int64(inSt, i + 1, Convert.ToInt64(v)); break;
				}
			}
		}

		/// <summary>Runs one or more statements; the values bind to the first. Returns the rows changed.</summary>
		public int Exec(string inSql, params object[] inArgs)
		{
			int changes = 0;
			string sql = inSql;
			bool first = true;
			while (!string.IsNullOrWhiteSpace(sql))
			{
				sqlite3_stmt st = Prepare(sql, out string tail);
				if (st == null || st.IsInvalid) break;
				try
				{
					if (first) Bind(st, inArgs);
					int rc;
					while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW) { }
					if (rc != raw.SQLITE_DONE)
						throw VStatus.Fail(VStatus.kSqlError, raw.sqlite3_errmsg(mDb).utf8_to_string());
					changes += raw.sqlite3_changes(mDb);
				}
				finally { raw.sqlite3_finalize(st); }
				first = false;
				sql = tail;
			}
			return changes;
		}

		/// <summary>Runs a query and returns its rows; outCols gets the column names, outDecl their declared types.</summary>
		public List<object[]> Query(string inSql, out string[] outCols, out string[] outDecl, params object[] inArgs)
		{
			var rows = new List<object[]>();
			sqlite3_stmt st = Prepare(inSql, out string tail);
			try
			{
				Bind(st, inArgs);
				int n = raw.sqlite3_column_count(st);
				outCols = new string[n];
				outDecl = new string[n];
				for (int i = 0; i < n; i++)
				{
					outCols[i] = raw.sqlite3_column_name(st, i).utf8_to_string();
					outDecl[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
				}
				int rc;
				while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
				{
					var row = new object[n];
					for (int i = 0; i < n; i++)
					{
						switch (raw.sqlite3_column_type(st, i))
						{
							case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(st, i); break;
							case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(st, i); break;
							case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(st, i).utf8_to_string(); break;
							case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(st, i).ToArray(); break;
							default: row[i] = null; break;
						}
					}
					rows.Add(row);
				}
				if (rc != raw.SQLITE_DONE)
					throw VStatus.Fail(VStatus.kSqlError, raw.sqlite3_errmsg(mDb).utf8_to_string());
			}
			finally { raw.sqlite3_finalize(st); }
			return rows;
		}

		public List<object[]> Query(string inSql, params object[] inArgs) => Query(inSql, out _, out _, inArgs);

		public object Scalar(string inSql, params object[] inArgs)
		{
			var rows = Query(inSql, inArgs);
			return rows.Count > 0 ? rows[0][0] : null;
		}

		public void Dispose()
		{
			if (mDb != null) { raw.sqlite3_close_v2(mDb); mDb = null; }
		}
	}
}
