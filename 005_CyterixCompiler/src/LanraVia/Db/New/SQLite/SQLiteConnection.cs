/*
 * Wraps one native SQLite connection, choosing read-only or read-write-create flags in the
 * constructor and opening at once. Every data operation takes the inherited locker, so calls from
 * several threads run one at a time on that single native object. The connection counts as open
 * while the native field is non-null; Dispose closes and clears it, and ReOpen can later build a
 * new one from the stored path and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanraVia.Cyterix;
namespace LanraVia.Db.New.SQLite
{
    public class SQLiteConnection : SQLiteConnectionBase
    {
        LanraVia.Db.New.SQLite_Lorradex.SQLiteConnection _nativeConnection;
        /// <summary>
        /// Kept so that ReOpen reuses the same mode and IsReadOnly can report it.
        /// </summary>
        LanraVia.Db.New.SQLite_Lorradex.SQLiteOpenFlags _flags;

        public SQLiteConnection(string databasePath, bool open_readonly)
        {
            if (open_readonly)
            {
                this._flags = LanraVia.Db.New.SQLite_Lorradex.SQLiteOpenFlags.ReadOnly;
            }
            else
            {
                this._flags = LanraVia.Db.New.SQLite_Lorradex.SQLiteOpenFlags.ReadWrite | LanraVia.Db.New.SQLite_Lorradex.SQLiteOpenFlags.Create;
            }

            this.DatabasePath = databasePath;
            this.ReOpen();
        }

        public override bool IsReadOnly
        {
            get
            {
                // Exact equality, so only the read-only constructor path yields true;
                // ReadWrite|Create gives false.
                return this._flags == LanraVia.Db.New.SQLite_Lorradex.SQLiteOpenFlags.ReadOnly;
            }
        }

        public override bool IsOpen
        {
            get
            {
                return this._nativeConnection != null;
            }
        }

        /// <summary>
        /// Does nothing when already open; returns whether a native connection exists afterwards.
        /// </summary>
        public override bool ReOpen()
        {
            if (!IsOpen)
            {

                lock (locker)
                {
                    this._nativeConnection = new LanraVia.Db.New.SQLite_Lorradex.SQLiteConnection(this.DatabasePath, this._flags, storeDateTimeAsTicks: true);
                }
            }
            return IsOpen;
        }

        public override void Dispose()
        {
            if (IsOpen)
            {
                lock (locker)
                {
                    // The field is cleared only after Close succeeds; if Close throws, the
                    // exception is swallowed and IsOpen stays true.
                    try { this._nativeConnection.Close(); this._nativeConnection = null; }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public override IEnumerable<T> Query<T>(string query, params object[] args)
        {
            lock (locker)
            {
                // Null args are swapped for the inherited empty array before reaching the native
                // call.
                if (args == null) args = emptyargs;

                // Line results come from a separate native method, and the cast turns them into
                // the caller's T.
                if (typeof(T) == typeof(Line))
                {
                    return new List<T>((IEnumerable<T>)this._nativeConnection.DeferredQueryLines(query, args));
                }
                else
                {

                    // The rows are read into a list while the lock is held.
                    return new List<T>(this._nativeConnection.DeferredQuery<T>(query, args));
                }
            }
        }

        public override int Execute(string command, params object[] args)
        {
            lock (locker)
            {
                if (args == null) args = emptyargs;
                return this._nativeConnection.Execute(command, args);
            }
        }

        public override T ExecuteScalar<T>(string query, params object[] args)
        {
            lock (locker)
            {
                return this._nativeConnection.ExecuteScalar<T>(query, args);
            }
        }

        public override int Insert(object obj)
        {
            lock (locker)
            {
                return this._nativeConnection.Insert(obj);
            }
        }

        public override int InsertAll(IEnumerable objects)
        {
            lock (locker)
            {
                return this._nativeConnection.InsertAll(objects);
            }
        }

        public override int Update(object obj)
        {
            lock (locker)
            {
                return this._nativeConnection.Update(obj);
            }
        }

        public override int Delete<T>(T obj)
        {
            lock (locker)
            {
                // Casting to object sends the call to the native Delete(object) overload.
                return this._nativeConnection.Delete((object)obj);
            }
        }

        public override int CreateTable<T>()
        {
            lock (locker)
            {
                // None asks for no implicit primary key or index.
                return this._nativeConnection.CreateTable<T>(LanraVia.Db.New.SQLite_Lorradex.CreateFlags.None);
            }
        }
    }


}
