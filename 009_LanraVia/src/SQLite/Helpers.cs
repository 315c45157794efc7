/*
 * A thread-guarded wrapper around a native SQLite connection. Every call first refreshes an
 * activity timestamp and reopens the connection if it was closed, so an optional idle timer can
 * close it and later calls open it again. Most calls are serialized on one private lock object.
 * For database files ending in "qvmdb", and unless injection is switched off, counts, queries and
 * UPDATE commands are rewritten by HelperSql before they run. Trackpoint, PoiMark and Waypoint
 * rows go through prebuilt insert SQL, and their generated row id is copied back into the object.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using Newtonsoft.Json.Linq;
using LanraVia;
using LanraVia.Db;
using LanraVia.Helper;
using Formatting = Newtonsoft.Json.Formatting;

namespace SQLite
{
	public class CreateTablesResult
	{
		/// <summary>
		/// Maps each table type to the integer result reported for it; only code in this assembly
		/// can construct it.
		/// </summary>
		public Dictionary<Type, int> Results { get; private set; }

		internal CreateTablesResult ()
		{
			Results = new Dictionary<Type, int>();
		}
	}

	/// <summary>
	/// This is intended to be used with multithreading.
	/// </summary>
	internal class SQLiteConnectionWithLock : SQLiteConnection
	{
		readonly object _lockPoint = new object ();
		/// <summary>
		/// Opens the base connection using the path and tick-storage setting carried by the
		/// connection string.
		/// </summary>
		public SQLiteConnectionWithLock (SQLiteConnectionString connectionString, SQLiteOpenFlags openFlags) : base (connectionString.DatabasePath, openFlags, connectionString.StoreDateTimeAsTicks) { }
		/// <summary>
		/// Holds the connection's lock until the returned object is disposed, so callers use it in
		/// a using block around a group of calls.
		/// </summary>
		public IDisposable Lock ()
		{
			return new LockWrapper (_lockPoint);
		}
		private class LockWrapper : IDisposable
		{
			object _lockPoint;

			public LockWrapper (object lockPoint)
			{
				_lockPoint = lockPoint;
				// The monitor is entered in the constructor, so the lock is already held when
				// Lock() returns; Dispose must run on the same thread to release it.
				System.Threading.Monitor.Enter (_lockPoint);
			}
			public void Dispose ()
			{
				System.Threading.Monitor.Exit (_lockPoint);
			}
		}
	}
	
	/// <summary>
	/// my db wrapper.
	/// </summary>
	public class SQLiteConnectionEx : IDisposable
	{
		/// <summary>
		/// Shared by nearly all members; Monitor is reentrant, so InsertAll can hold it and still
		/// call RunInTransaction, which takes it again.
		/// </summary>
		object _lock = new object ();
		SQLiteConnection _nativeConnection;
		SQLiteOpenFlags _flags;

		private bool _readonly;

		private bool _hasDeleted;
		private bool _dontInjectQueries;

		/// <summary>
		/// Idle period in milliseconds; it is set only by AutoCloseInit.
		/// </summary>
		int _intervallMilliseconds;

		DateTime _lastUpdate;
		LanraVia.Helper.Timer _autocloseTimer;

		public SQLiteConnectionEx (string databasePath, bool open_readonly = false, bool dont_do_query_injections = false)
		{
			_readonly = open_readonly;
			_dontInjectQueries = dont_do_query_injections;
			// Read-only opens use only the ReadOnly flag; otherwise ReadWrite|Create also creates
			// the file if it does not exist.
			if (open_readonly)
			{
				_flags = SQLiteOpenFlags.ReadOnly;
			}
			else
			{
				_flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;
			}
			DatabasePath = databasePath;
			ReOpen ();

			// Turns on deleted-row filtering for files whose path ends in "qvmdb", compared
			// without case.
			_hasDeleted = DatabasePath.EndsWithCaseInvariant ("qvmdb");
		}
		public string CreateBackup ()
		{
			return "";
		}
		public void DontDoInjections ()
		{
			_dontInjectQueries = true;
		}
		public bool ReOpen ()
		{
			// Opens only when the connection is null, so calling this repeatedly while open does
			// nothing; this is how a connection closed by Dispose or the idle timer comes back.
			if (IsNotOpen)
			{
				lock (_lock)
				{
					_nativeConnection = new SQLiteConnection (DatabasePath, _flags, true);
					_nativeConnection.AllowDoubleQuotedStrings ();
				}
			}
			return IsOpen;
		}

		public string Name { get { return Path.GetFileNameWithoutExtension (DatabasePath); } }
		public string DatabasePath { get; private set; }
		
		/// <summary>
		/// Tests the ReadOnly bit of the flags chosen in the constructor.
		/// </summary>
		public bool IsReadOnly { get {return HelperX.IsFlagSet((int)_flags, (int)SQLiteOpenFlags.ReadOnly);} }

		/// <summary>
		/// usage: if(IsOpen) execute
		/// </summary>
		public bool IsOpen { get { return _nativeConnection != null; } }
		/// <summary>
		/// usage: if(IsNotOpen) open
		/// </summary>
		public bool IsNotOpen { get { return _nativeConnection == null; } }

		public int GetCounts (string from_table)
		{
			return GetCounts (from_table, "");
		}
		/// <summary>
		/// Any failure, including a missing table, returns 0 rather than throwing.
		/// </summary>
		public int GetCounts (string from_table, string where, params object[] args)
		{
			try
			{
				where = HelperSql.PrepareLike (where, ref args);

				var sql = string.Format ("SELECT COUNT(*) FROM \"{0}\" {1}",from_table, where);
				var sql2 = (_hasDeleted && _dontInjectQueries == false) ? HelperSql.InjectDeletedCondition (sql, false, from_table) : sql;

				// COUNT(*) comes back as a 64-bit value and is narrowed to int here.
				return (int) ExecuteScalar<long> (sql2, args);
			}
			catch (Exception) { return 0; }
		}

		public void SetCacheSize (int pages)
		{
			var res = ExecuteScalar<int> ("PRAGMA cache_size ");
			if (res != pages)
			{
				Execute ("PRAGMA cache_size = " + pages);
				res = ExecuteScalar<int> ("PRAGMA cache_size ");
			}
		}
		public void VacuumDb ()
		{
			lock (_lock)
			{
				try { Execute ("VACUUM"); }
				catch (Exception) { }
			}
		}
		/// <summary>
		/// The new page size is written and then VACUUM runs, since SQLite applies a changed
		/// page_size to an existing database only when it is rebuilt.
		/// </summary>
		public void SetPageSize (int sizebytes)
		{
			var res = ExecuteScalar<int> ("PRAGMA page_size ");
			if (res != sizebytes)
			{
				Execute ("PRAGMA page_size = " + sizebytes);
				Execute ("VACUUM");
				res = ExecuteScalar<int> ("PRAGMA page_size ");
			}
		}
		public void RunInTransaction (Action action)
		{
			AutoCloseReset ();
			lock (_lock)
			{
				try
				{
					// If a transaction is already open, the action simply joins it; the outer
					// caller commits.
					if (_nativeConnection.IsInTransaction)
					{
						action ();
					}
					else
					{
						_nativeConnection.BeginTransaction ();
						action ();
						_nativeConnection.Commit ();
					}
				}
				catch (Exception)
				{
					// On any exception the transaction is rolled back and the exception is
					// rethrown to the caller.
					_nativeConnection?.Rollback ();
					throw;
				}
			}
		}


		public void CancelAllOperations ()
		{
			if (IsNotOpen) { return; }
			try
			{
				_nativeConnection.CancelAllOperations ();
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Closing is not final: the next call that runs AutoCloseReset reopens the same path.
		/// </summary>
		public void Dispose ()
		{
			if (IsNotOpen) { return; }
			try
			{
				lock (_lock)
				{
					_nativeConnection.Close ();
					_nativeConnection = null;
				}

			}
			catch (Exception) { }

		}


		public int Execute (string command, params object[] args)
		{
			if (args == null) { args = new object[] {}; }
			// Unless injections are off, any command containing "UPDATE " (case-insensitive) is
			// rewritten by HelperSql.InjectModified, which may also change args; ExecuteNoInject
			// skips this step.
			if (_dontInjectQueries == false && command.ContainsCaseInvariant ("UPDATE "))
			{
				command = HelperSql.InjectModified (command, ref args);
			}

			AutoCloseReset ();
			lock (_lock)
			{
				return _nativeConnection.Execute (command, args);
			}
		}

		public int ExecuteNoInject(string command, params object[] args)
		{
			if (args == null) { args = new object[] { }; }

			AutoCloseReset();
			lock (_lock)
			{
				return _nativeConnection.Execute(command, args);
			}
		}
		public T ExecuteScalar<T> (string query, params object[] args)
		{
			if (args == null) { args = new object[] { }; }
			AutoCloseReset ();
			lock (_lock)
			{
				return _nativeConnection.ExecuteScalar<T> (query, args);
			}
		}

		public IEnumerable< T > QuerySimple< T >(string query, params object[] args) where T : new()
		{
			AutoCloseReset ();
			lock (_lock)
			{
				// Parameterized queries always take the generic path. Without args, a query on
				// Trackpoint, Waypoint or Photo has each "*" replaced by that type's column list
				// and goes through the FAST reader.
				if (args?.Length > 0)
				{
					return _nativeConnection.DeferredQuery<T>(query, args);
				}
				if (typeof (T) == typeof (Trackpoint) && query.ContainsCaseInvariant ("*"))
				{
					var query1 = query.Replace ("*", Trackpoint.SqlSelectAll);
					return _nativeConnection.DeferredQueryFAST<T> (query1);
				}

				if (typeof (T) == typeof (Waypoint) && query.ContainsCaseInvariant ("*"))
				{
					var query1 = query.Replace ("*", Waypoint.SqlSelectAll);
					return _nativeConnection.DeferredQueryFAST<T> (query1);
				}

				if (typeof (T) == typeof (Photo) && query.ContainsCaseInvariant ("*"))
				{
					var query1 = query.Replace ("*", Photo.SqlSelectAll);
					return _nativeConnection.DeferredQueryFAST<T> (query1);
				}

				return _nativeConnection.DeferredQuery<T>(query, args);
			}
		}


		/// <summary>
		/// This partly injects the deleted stuff into Sql queries
		/// </summary>
		public IEnumerable < T > Query <T>(string query0, bool deleted = false, params object[] args) where T : new()
		{
			AutoCloseReset ();
			try
			{
				lock (_lock)
				{
					// The deleted condition is added using the type name as the table name, and
					// the deleted argument is passed along with it; PrepareLike may then rewrite
					// both the query and args.
					var query1 = (_dontInjectQueries == false && _hasDeleted) ? HelperSql.InjectDeletedCondition(query0, deleted, typeof(T).Name) : query0;
					query1 = HelperSql.PrepareLike (query1, ref args);
					
					if (args?.Length > 0)
					{
						return _nativeConnection.DeferredQuery<T>(query1, args);
					}
					if (typeof (T) == typeof (Trackpoint) && query1.ContainsCaseInvariant ("*"))
					{
						var query2 = query1.Replace ("*", Trackpoint.SqlSelectAll);
						return _nativeConnection.DeferredQueryFAST<T> (query2);
					}
					
					if (typeof (T) == typeof (PoiMark) && query1.ContainsCaseInvariant ("*"))
					{
						var query2 = query1.Replace ("*", PoiMark.SqlSelectAllPoi);
						return _nativeConnection.DeferredQueryFAST<T> (query2);
					}

					if (typeof (T) == typeof (Waypoint) && query1.ContainsCaseInvariant ("*"))
					{
						var query2 = query1.Replace ("*", Waypoint.SqlSelectAll);
						return _nativeConnection.DeferredQueryFAST<T> (query2);
					}

					if (typeof (T) == typeof (Photo) && query1.ContainsCaseInvariant ("*"))
					{
						var query2 = query1.Replace ("*", Photo.SqlSelectAll);
						return _nativeConnection.DeferredQueryFAST<T> (query2);
					}

					return _nativeConnection.DeferredQuery<T>(query1, args);
				}
			}
			catch (Exception)
			{
				// Only errors raised while the query is prepared reach this catch; rows are read
				// lazily later, outside the try and outside the lock.
				return new List<T> ();
			}
		}

		void CheckColumnExists (string name)
		{
		}

		/// <summary>
		/// These vector and table helpers reopen the connection if needed but run without taking
		/// the lock.
		/// </summary>
		public IEnumerable < T > QueryVec <T>(string query, params object[] args) where T : new()
		{
			AutoCloseReset ();
			return _nativeConnection.DeferredQuery<T>(query, args);
		}

		public IEnumerable< LanraVia.Cyterix.Line > QueryVecLines (string query, params object[] args)
		{
			AutoCloseReset ();
			return _nativeConnection.DeferredQueryLines(query, args);
		}
		public IEnumerable< LanraVia.Cyterix.Poi > QueryVecPois (string query, params object[] args)
		{
			AutoCloseReset ();
			return _nativeConnection.DeferredQueryPois (query, args);
		}

		public IEnumerable<TableItem> GetTables ()
		{
			AutoCloseReset ();
			return _nativeConnection.GetTables ();
		}
		public int GetTableCounts ()
		{
			AutoCloseReset ();
			return _nativeConnection.GetTableCounts ();
		}
		public TableQuery < T > Table<T>() where T : new()
		{
			AutoCloseReset ();
			return _nativeConnection.Table <T>();
		}

		/// <summary>
		/// Callers must hold _lock, so LastInsertRowid reads the row this call just inserted.
		/// </summary>
		int DoInsert(object item)
		{
			int retVal = 0;

			// Every IMark gets the current local time as its Created value, overwriting any
			// earlier value.
			if (item is IMark)
			{
				(item as IMark).Created = DateTime.Now;
			}

			if (item is Trackpoint)
			{
				var tp = item as Trackpoint;
				
				retVal = _nativeConnection.Execute (Trackpoint.SqlInsertInto, tp.SqlInsertIntoArgs);
				tp.Id = (int)SQLite3.LastInsertRowid (_nativeConnection.Handle);
			}
			else if (item is PoiMark)
			{
				var poitp = item as PoiMark;
				retVal = _nativeConnection.Execute (PoiMark.SqlInsertIntoPoi, poitp.SqlInsertIntoArgsPoi);
				// The PoiMark id is set only when exactly one row was inserted; the Trackpoint and
				// Waypoint branches always copy the rowid.
				if (retVal == 1)
					poitp.Id = (int) SQLite3.LastInsertRowid (_nativeConnection.Handle);
			}

			else if (item is Waypoint)
			{
				var wp = item as Waypoint;

				retVal = _nativeConnection.Execute (Waypoint.SqlInsertInto, wp.SqlInsertIntoArgs);
				wp.Id = (int) SQLite3.LastInsertRowid (_nativeConnection.Handle);
			}

			else
			{
				// Any other type uses the generic ORM insert.
				retVal = _nativeConnection.Insert (item);
			}
			return retVal;
		}

		public int Insert (object obj)
		{
			AutoCloseReset ();
			lock (_lock)
			{
				return DoInsert (obj);
			}
		}

		public int InsertAll (System.Collections.IEnumerable objects)
		{
			AutoCloseReset ();
			int retVal = 0;
			lock (_lock)
			{
				// All items are inserted in one transaction, so a failure rolls back the whole
				// batch; the return value is the sum of rows each insert reported.
				RunInTransaction (() =>
				{
					foreach (var item in objects)
					{
						retVal += DoInsert (item);
					}
				});
			}
			return retVal;
		}

		public int Update (object obj)
		{
			AutoCloseReset ();
			lock (_lock)
			{
				return _nativeConnection.Update (obj);
			}
		}

		public int Delete <T>(T obj)
		{
			AutoCloseReset ();
			lock (_lock)
			{
				return _nativeConnection.Delete (obj);
			}
		}


		public int CreateTable <T>()
		{
			AutoCloseReset ();
			lock (_lock)
			{
				return (int)_nativeConnection.CreateTable<T>(CreateFlags.None);
			}
		}

		public bool AutoClose { get; set; }
		/// <summary>
		/// Does nothing unless AutoClose was set to true first. With the 60000 ms interval, if the
		/// last call happened 10 s after the timer started, the 60 s tick sees 50 s idle and keeps
		/// the connection open, while the 120 s tick sees 110 s and closes it.
		/// </summary>
		public void AutoCloseInit ()
		{
			if (AutoClose == false)
				return;

			_lastUpdate = DateTime.Now;
			_intervallMilliseconds = 1000 * 60;
			_autocloseTimer = new LanraVia.Helper.Timer (TimerProcAutoClose, null, _intervallMilliseconds, _intervallMilliseconds);
		}

		void TimerProcAutoClose (object status)
		{
			
			// Closes the connection only when it has been idle for longer than one full interval
			// and is still open.
			if ((DateTime.Now - _lastUpdate).TotalMilliseconds > _intervallMilliseconds && IsOpen)
			{
				Dispose ();
			}
		}
		/// <summary>
		/// Called at the start of each operation; it records the activity time and reopens the
		/// connection if the timer or Dispose closed it.
		/// </summary>
		public void AutoCloseReset ()
		{
			_lastUpdate = DateTime.Now;
			ReOpen ();
		}

	}
}
