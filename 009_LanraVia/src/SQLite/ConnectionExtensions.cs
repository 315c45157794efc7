using System.Collections.Generic;

namespace SQLite
{
	/// <summary>
	/// The calls SQLiteConnectionEx makes on its native connection, over sqlite-net's
	/// SQLiteConnection: mapped queries, the table list and interrupting running statements.
	/// </summary>
	public static class ConnectionExtensions
	{
		/// <summary>A query whose column list already matches T's properties.</summary>
		public static IEnumerable<T> DeferredQueryFAST<T>(this SQLiteConnection connection, string query, params object[] args) where T : new()
		{
			return connection.DeferredQuery<T>(query, args);
		}

		public static IEnumerable<LanraVia.Cyterix.Line> DeferredQueryLines(this SQLiteConnection connection, string query, params object[] args)
		{
			return connection.DeferredQuery<LanraVia.Cyterix.Line>(query, args);
		}

		public static IEnumerable<LanraVia.Cyterix.Poi> DeferredQueryPois(this SQLiteConnection connection, string query, params object[] args)
		{
			return connection.DeferredQuery<LanraVia.Cyterix.Poi>(query, args);
		}

		public static IEnumerable<TableItem> GetTables(this SQLiteConnection connection)
		{
			return connection.Query<TableItem>("SELECT name FROM sqlite_master WHERE type = ?", "table");
		}

		/// <summary>The number of tables in the database.</summary>
		public static int GetTableCounts(this SQLiteConnection connection)
		{
			return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = ?", "table");
		}

		/// <summary>
		/// Lets SQL text take "..." as string literals, as SQLite did before SQLITE_DQS=0 builds
		/// (SQLITE_DBCONFIG_DQS_DML); the library's queries are written that way.
		/// </summary>
		public static void AllowDoubleQuotedStrings(this SQLiteConnection connection)
		{
			SQLitePCL.raw.sqlite3_db_config(connection.Handle, 1013, 1, out int _);
		}

		/// <summary>Makes the statements running on this connection stop (sqlite3_interrupt).</summary>
		public static void CancelAllOperations(this SQLiteConnection connection)
		{
			SQLitePCL.raw.sqlite3_interrupt(connection.Handle);
		}
	}
}
