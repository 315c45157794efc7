using System;
using System.IO;
using System.Collections.Generic;

using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Database;

using System.Threading;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Support;

namespace Zennetia.SyraLor.Transactional
{
    public class TransactionalRepository : LocalRepository
    {
        #region Fields
        /// <summary>
        /// The two callbacks are held in fields so the delegates stay reachable by the garbage
        /// collector for as long as native code may call them.
        /// </summary>
        NativeRectangleQuery m_geomOverrideFunction;
        NativeDistanceQuery tq_overrideFunction;
        /// <summary>
        /// Keyed by the name column of sqlite_master; filled in the constructor and extended
        /// through RegisterIndex.
        /// </summary>
        Dictionary<string, Index> mIndexes;
        internal DBConnection mConnection;

        /// <summary>
        /// Connection's total-change count taken at BeginTransaction; EndTransaction compares
        /// against it to tell whether the transaction wrote anything.
        /// </summary>
        int mTotalChanges;

        bool mDisposed;
        Dictionary<string, Table> mTables;
        bool mInTransaction;
        string mFile;
        #endregion
        /// <summary>
        /// Create a Transactional repository.
        /// </summary>
        /// <param name="path">Path on file system</param>
        public TransactionalRepository(String path)
            : this(path, FileAccess.ReadWrite)
        {
        }

        /// <summary>
        /// DO not try to use SyraLor with a Transactional Repository. It will not work
        /// correctly.
        /// </summary>
        /// <param name="path">Path on file system</param>
        /// <param name="fileAccess">How to open the file. Access.Read is much faster</param>
        public TransactionalRepository(String path, FileAccess fileAccess)
            : this(path, false, fileAccess)
        {

        }

        /// <summary>
        /// Stays empty unless SetCopyrightString is called.
        /// </summary>
        string mCopyrightString = "";

        /// <summary>
        /// The base constructor runs first, so the native handle from InitializeNative exists
        /// before the connection, the table and index maps and the callbacks are set up.
        /// </summary>
        internal unsafe TransactionalRepository(String path, bool skipLicense, FileAccess fileAccess)
            : base(InitializeNative(path, fileAccess))
        {
            // Internal callers can pass skipLicense to bypass the licence check; the public
            // constructors always pass false.
            if (!skipLicense)
            {
                SyraLorLicense.CheckCanUseTransactional();
            }
            FileName = path;
            mConnection = new DBConnection(NativeMethods.sqlite3_get_db(Native));

            // GLOB is case-sensitive in SQLite, so only tables with a lowercase gbtx_ prefix are
            // loaded; other tables in the file are ignored.
            const string tableFormat = @"SELECT name,sql FROM sqlite_master WHERE type = 'table' AND name GLOB 'gbtx_*'";

            using (var statement = mConnection.Prepare(tableFormat))
            {
                mTables = new Dictionary<string, Table>();
                while (statement.Read())
                {
                    var name = statement.ReadText(0);
                    var createStm = statement.ReadText(1);
                    mTables.Add(name, new Table(this, name, createStm));
                }
            }

            // Picks up ordinary indexes and every virtual table (for example RTree tables),
            // whatever their prefix.
            const string indexFormat = @"SELECT name,sql FROM sqlite_master WHERE sql like 'CREATE VIRTUAL TABLE%' or type = 'index'";

            using (var statement = mConnection.Prepare(indexFormat))
            {
                mIndexes = new Dictionary<string, Index>();
                while (statement.Read())
                {
                    var name = statement.ReadText(0);
                    var createStm = statement.ReadText(1);
                    mIndexes.Add(name, new Index(this, name, createStm));
                }
            }

            // Stored in the field before being handed to native code, for the lifetime reason
            // noted on the field.
            m_geomOverrideFunction = GeometryOverride;
            NativeMethods.sqlite3_initialize_function(Native, m_geomOverrideFunction);
            tq_overrideFunction = TableQueryOverride;
            NativeMethods.sqlite3_initialize_distance_function(Native, tq_overrideFunction);




        }

        #region Properties

        internal DBConnection Connection
        {
            get { return mConnection; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lowercase letters, digits and underscore only, with at least one character;
        /// NormalizeTableName lowercases first, so input case does not matter.
        /// </summary>
        internal static Regex NameValidator = new Regex("^[a-z0-9_]+$", RegexOptions.Compiled);
        #endregion

        #region LocalRepository Overrides

        /// <summary>
        /// Country lookup is not supported on this repository and throws on every call.
        /// </summary>
        public override Country[] GetCountriesIn(BoundingBox bb)
        {
            throw new InvalidOperationException();
        }

        #endregion

        /// <exclude />
        public int TotalChanges
        {
            get { return mTotalChanges; }
        }
        #region Constructors

        /// <summary>
        /// Maps FileAccess to a native open call; Read and ReadWrite are accepted, and Write alone
        /// throws.
        /// </summary>
        static private IntPtr InitializeNative(String path, FileAccess fileAccess)
        {


            switch (fileAccess)
            {
                case FileAccess.Read:
                    return NativeMethods.sqlite3_open_for_read(path);
                case FileAccess.ReadWrite:
                    return NativeMethods.sqlite3_open_for_readwrite(path);
                default:
                    throw new UnexpectedArgumentException("Cannot open TransactionalRepository in write-only mode");
            }
        }

        /// <summary>
        /// Drops entries left by threads that ended without ending or aborting their transaction,
        /// so a later transaction on a new thread is not refused. Keys are copied to a list first
        /// because removing from a dictionary while enumerating it throws.
        /// </summary>
        void RemoveDeadThreads()
        {
            foreach (var thread in new List<Thread>(mTransactionLock.Keys))
            {
                if (!thread.IsAlive)
                {
                    mTransactionLock.Remove(thread);
                }
            }
        }
        #endregion

        #region Transactions
        public bool InTransaction
        {
            get
            {
                return mInTransaction;
            }
            private set
            {
                mInTransaction = value;
            }
        }
        /// <summary>
        /// Threads that have called BeginTransaction and not yet ended or aborted; used to catch a
        /// thread beginning twice.
        /// </summary>
        Dictionary<Thread, bool> mTransactionLock = new Dictionary<Thread, bool>();
        object mTransactionLockObject = new object();
        /// <summary>
        /// Starts signalled, so the first BeginTransaction passes straight through; each End or
        /// Abort sets it again to let exactly one waiting thread in.
        /// </summary>
        AutoResetEvent mGetLock = new AutoResetEvent(true);

        /// <summary>
        /// Takes the lock in two phases: register the calling thread, then wait on the event
        /// outside the lock so other threads can still register and End or Abort can still run.
        /// </summary>
        public void BeginTransaction()
        {
            Thread thread;
            lock (mTransactionLockObject)
            {
                RemoveDeadThreads();
                thread = Thread.CurrentThread;
                // A thread that already holds or is waiting for a transaction cannot start
                // another; without this it would wait on the event forever.
                if (mTransactionLock.ContainsKey(thread))
                {
                    throw new ReentrantTransactionException();
                }
                else
                {
                    mTransactionLock[thread] = true;
                }

            }

            // Blocks until no other thread holds the transaction.
            mGetLock.WaitOne();

            lock (mTransactionLockObject)
            {
                if (InTransaction)
                {
                    throw new ReentrantTransactionException();
                }
                else
                {
                    // If BEGIN fails, the thread's registration and the event are both released,
                    // so other threads are not blocked forever.
                    try
                    {
                        Connection.Execute("BEGIN");
                    }
                    catch
                    {
                        mTransactionLock.Remove(thread);
                        mGetLock.Set();
                        throw;
                    }
                    // Baseline for the write check in EndTransaction.
                    mTotalChanges = Connection.GetTotalChanges();
                    InTransaction = true;
                }
            }
        }

        /// <summary>
        /// Commits and frees the transaction slot for the next waiting thread; throws if no
        /// transaction is open.
        /// </summary>
        public void EndTransaction()
        {

            lock (mTransactionLockObject)
            {
                if (!InTransaction)
                {
                    throw new OperationOutsideTransactionException();
                }

                var count = Connection.GetTotalChanges();
                // Example: baseline 120 and now 123 means rows changed, so user_version is raised
                // before COMMIT and the bump is committed with the data; a read-only transaction
                // leaves the version unchanged.
                if (mTotalChanges != count)
                    BumpUserVersion();

                Connection.Execute("COMMIT");
                mTransactionLock.Remove(Thread.CurrentThread);
                InTransaction = false;

                // Set releases one thread waiting in BeginTransaction.
                mGetLock.Set();

            }

        }


        /// <summary>
        /// Reads the current version and writes it plus one, for example user_version 7 becomes 8.
        /// It needs an open transaction, so the read and the write happen in the same transaction.
        /// </summary>
        internal void BumpUserVersion()
        {
            if (!InTransaction)
            {
                throw new OperationOutsideTransactionException();
            }

            Connection.Execute(String.Format("PRAGMA user_version={0}", Version + 1L));

        }

        /// <summary>
        /// Rolls back all changes, including any version bump made by CreateTable, and releases the
        /// slot like EndTransaction.
        /// </summary>
        public void AbortTransaction()
        {

            lock (mTransactionLockObject)
            {
                if (!InTransaction)
                {
                    throw new OperationOutsideTransactionException();
                }

                mTransactionLock.Remove(Thread.CurrentThread);

                Connection.Execute("ROLLBACK");


                InTransaction = false;

                mGetLock.Set();

            }
        }

        #endregion
        #region IDisposable

        /// <summary>
        /// Guarded by mDisposed so repeated calls do nothing; an open transaction is rolled back
        /// before the tables and the connection are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mDisposed) return;

            if (disposing)
            {
                if (InTransaction)
                    AbortTransaction();

                foreach (var table in mTables.Values)
                {
                    table.Dispose();
                }

                mConnection.Dispose();

            }

            mDisposed = true;

            base.Dispose(disposing);


        }
        #endregion

        #region Table/Index

        #region Public Properties

        /// <summary>
        /// A new collection wrapper is built on every call around the same live dictionary.
        /// </summary>
        public IndexCollection Indexes
        {
            get { return new IndexCollection(mIndexes); }
        }

        /// <summary>
        /// Same as Indexes: a new wrapper over the shared table map.
        /// </summary>
        public TableCollection Tables
        {
            get { return new TableCollection(mTables); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Example: "Roads" becomes "roads", creates table gbtx_roads with only an integer primary
        /// key id, and stores it under "gbtx_roads". A name such as "my-table" is rejected before
        /// any SQL runs.
        /// </summary>
        public Table CreateTable(String name)
        {

            lock (mTransactionLockObject)
            {
                NormalizeTableName(ref name);

                var createStm = String.Format("CREATE TABLE gbtx_{0} (id INTEGER PRIMARY KEY)", name);

                mConnection.Execute(createStm);
                // BumpUserVersion throws outside a transaction, so CreateTable must be called
                // between BeginTransaction and EndTransaction.
                BumpUserVersion();
                var table = new Table(this, "gbtx_" + name, createStm);
                mTables.Add("gbtx_" + name, table);
                return table;
            }
        }

        /// <summary>
        /// Lowercases the name in place so the caller sees the normalized form, then rejects any
        /// character outside a-z, 0-9 and underscore.
        /// </summary>
        internal static void NormalizeTableName(ref string name)
        {
            name = name.ToLower();
            if (!NameValidator.Match(name).Success)
                throw new UnexpectedArgumentException("Name must consist entirely of alpha numeric characters: " + name);
        }
        #endregion
        #region LocalRepository overrides



        /// <exclude />
        public override List<SimpleRepository> GetRepositoriesForCountry(Country country)
        {
            // This repository carries no country data, so this and the country overrides below
            // report nothing available and return empty arrays, false or null.
            return new List<SimpleRepository>();
        }

        internal override TransactionalRepository[] OpenTransactionalRepositories(string filePath, bool skipLicense, Country[] oldCountryArray, BoundingBox oldCountryBoundingBox)
        {
            return new TransactionalRepository[0];
        }

        internal override bool IsCountryAvailable(Country country)
        {
            return false;
        }

        internal override bool IsCountryEnabled(Country country)
        {
            return false;
        }

        internal override IGeoCoder GetGeoCoder(Country country)
        {
            return null;
        }

        internal override void AppendCountryEntries(List<DrillDownGeoCoder2> queue, Country country)
        {
        }



        internal override RegionLookup[] GetCountryBlocks(Country country)
        {
            return new RegionLookup[0];
        }


        /// <exclude />
        public override bool HasGlobalData
        {
            get { return false; }
        }
        public override string CopyrightString
        {
            get { return mCopyrightString; }
        }

        /// <summary>
        /// If used will replace the default copyright string for this repository.
        /// </summary>
        /// <param name="copyright"></param>
        public void SetCopyrightString(string copyright)
        {
            mCopyrightString = copyright;
        }



        #endregion

        protected long Version
        {
            get
            {
                using (new EnsureTransaction(this))
                {
                    using (var version = mConnection.Prepare("PRAGMA user_version"))
                    {
                        if (!version.Read()) throw new InvalidOperationException();
                        return version.ReadInt64(0);
                    }
                }
            }
        }

        public string FileName
        {
            get
            {
                return mFile;
            }
            private set
            {
                mFile = value;
            }
        }

        public override Country[] Countries
        {
            get { return new Country[0]; }
        }

        public override string[] Regions
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// Adds an index created after construction to the shared map that Indexes exposes; a name
        /// already present makes Dictionary.Add throw.
        /// </summary>
        internal void RegisterIndex(string name, Index extra)
        {
            mIndexes.Add(name, extra);
        }

        #region Query Override
        /// <summary>
        /// Produces candidate records for one table from its RTree index and geometry column; each
        /// native callback supplies its own implementation.
        /// </summary>
        private delegate IEnumerable<Record> RecordSource(TableQuery tableQuery, Table table, Index index, string geomColumn);

        /// <summary>
        /// Convert the Extra dataset into the types we've defined
        /// </summary>
        unsafe void GeometryOverride(NativeTableQuery* query, ref Rectangle bb)
        {

            // Native rectangle callback. Any exception is swallowed here, so it never reaches the
            // native caller; the query is then left without features from this call.
            try
            {

                var boundingBox = new BoundingBox(bb);

                // The lambda captures the converted box so ProcessEnumerable can call it with only
                // table, index and column.
                RecordSource queryMethod = (tableQuery, table, index, geomColumn) =>
                 {
                     return queryAll(tableQuery, table, index, geomColumn, boundingBox);
                 };


                ProcessEnumerable(query, queryMethod);
            }
            catch (Exception)
            {

            }


        }


        /// <summary>
        /// Runs lazily as an iterator: the index is queried only when GetGisObjects enumerates the
        /// result.
        /// </summary>
        private IEnumerable<Record> queryAll(TableQuery tableQuery, Table table, Index index, string geomColumn, BoundingBox boundingBox)
        {

            // A left edge east of the right edge means the box crosses the antimeridian. Example:
            // left 170, right -170 becomes a west half 170..180 and an east half -180..-170,
            // queried one after the other.
            if (boundingBox.LeftLongitude > boundingBox.RightLongitude)
            {
                var westHalf = new BoundingBox
                {
                    P1 = boundingBox.BottomLeft,
                    P2 = new LatLon(boundingBox.TopLeft.Lat, 180)
                };
                var eastHalf = new BoundingBox
                {
                    P1 = new LatLon(boundingBox.BottomRight.Lat, -180),
                    P2 = boundingBox.TopRight
                };

                foreach (var rec in index.Query(new IntersectFilter(geomColumn, westHalf)))
                {
                    yield return rec;
                }

                foreach (var rec in index.Query(new IntersectFilter(geomColumn, eastHalf)))
                {
                    yield return rec;
                }
            }
            else
            {
                // Ordinary box: one intersect query over the whole rectangle.
                ColumnFilter mainFilter = new IntersectFilter(geomColumn, boundingBox);
                foreach (var rec in index.Query(mainFilter))
                {

                    yield return rec;

                }
            }

        }



        /// <summary>
        /// Convert the Extra dataset into the types we've defined
        /// </summary>
        unsafe void TableQueryOverride(NativeTableQuery* query, LatLon referencePoint, ref double outputDistance)
        {
            // Native nearest-feature callback. outputDistance comes in as the largest distance to
            // consider and goes out as the best distance found; exceptions are swallowed as in
            // GeometryOverride.
            try
            {
                double bestDistance = outputDistance;

                // Returns a filled List, not an iterator, so the search below has finished, and
                // bestDistance is final, by the time outputDistance is written.
                IEnumerable<Record> queryTables(TableQuery tableQuery, Table table, Index index, string geomColumn)
                {

                    // Search radius in metres, starting at 50 and doubling each round, never above
                    // the best distance known so far.
                    double currentMinDistance = 50;
                    List<Record> rows;
                    while (true)
                    {

                        currentMinDistance = Math.Min(currentMinDistance, bestDistance);

                        var searchBB = new BoundingBox(referencePoint);

                        // The radius is converted from metres to degrees and the box around the
                        // reference point is grown by it, so the RTree returns only nearby
                        // candidates.
                        searchBB.Inflate(MathUtil.ConvertUnits(currentMinDistance, DistanceUnit.METERS, DistanceUnit.DEGREES));

                        rows = new List<Record>(index.Query(
                            new IntersectFilter(geomColumn, searchBB)
                        ));

                        var distances =
                            rows.ConvertAll<double>
                                (
                                    row =>
                                    {
                                        object val = row[geomColumn];

                                        if (val is LatLon)
                                        {

                                            return ((LatLon)val).DistanceTo(referencePoint, DistanceUnit.METERS);

                                        }
                                        else if (val is Zennetia.SyraLor.Geometry.Polygon)
                                        {

                                            return ((Zennetia.SyraLor.Geometry.Polygon)val).DistanceTo(referencePoint, DistanceUnit.METERS);
                                        }
                                        else
                                        {
                                            // Geometry that is neither a point nor a polygon gets
                                            // the largest distance, so the cutoff always removes
                                            // it.
                                            return double.MaxValue;
                                        }
                                    }
                                );

                        foreach (double d in distances)
                        {
                            double distance = (double)d;
                            bestDistance = Math.Min(bestDistance, distance);
                        }


                        // Keeps only rows at the nearest distance found, ties included. Example:
                        // best 1000, radius 400, hits at 300 and 350 m give cutoff 300, so only
                        // the 300 m row remains.
                        var cutoff = Math.Min(bestDistance, currentMinDistance);

                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            if (distances[i] > cutoff) rows.RemoveAt(i);
                        }

                        // Stops once a nearest row is found, or once the radius has reached the
                        // best distance with nothing inside it.
                        if (rows.Count != 0) break;
                        if (currentMinDistance >= bestDistance) break;
                        // Example with best 1000: radius 50, 100, 200, 400, 800, then 1600 is
                        // capped to 1000 at the top of the loop; if that round is empty, the loop
                        // stops with no rows.
                        currentMinDistance *= 2;



                    }

                    return rows;
                }



                // When the table has no RTree index, queryTables is not called and bestDistance
                // stays at the incoming value.
                ProcessEnumerable(query, queryTables);
                outputDistance = bestDistance;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns records into features, skipping rows whose geometry kind the query does not want
        /// or that are neither polygon nor point.
        /// </summary>
        private List<GISObject> GetGisObjects(TableQuery tableQuery, Table table, string geomColumn, IEnumerable<Record> rows)
        {
            List<GISObject> gisObjects = new List<GISObject>();
            foreach (Record row in rows)
            {
                var wellKnown = row[geomColumn];

                GISObject obj = null;
                // Polygons become polygon features only when WantPolygons is set; points become
                // point features only when WantPoints is set.
                if (wellKnown is Zennetia.SyraLor.Geometry.Polygon)
                {
                    if (tableQuery.WantPolygons)
                    {
                        obj = new Polygon((Zennetia.SyraLor.Geometry.Polygon)wellKnown);
                    }
                    else continue;
                }
                else if (wellKnown is LatLon)
                {
                    if (tableQuery.WantPoints)
                    {
                        obj = new PointFeature((LatLon)wellKnown);
                    }
                    else continue;

                }
                else continue;

                foreach (var kvp in table.Fields)
                {
                    // The geometry column is already carried by the feature object, so it is not
                    // copied again as an attribute.
                    if (kvp.Key == geomColumn) continue;


                    // Integers go through Convert.ToInt64, strings through String.Format (a null
                    // value gives an empty string), and times through a direct cast; fields of any
                    // other DataType are not copied.
                    if (kvp.Value == DataType.Integer)
                    {
                        obj[kvp.Key] = Convert.ToInt64(row[kvp.Key]);
                    }
                    else if (kvp.Value == DataType.String)
                    {
                        obj[kvp.Key] = String.Format("{0}", row[kvp.Key]);
                    }
                    else if (kvp.Value == DataType.Time)
                    {
                        obj[kvp.Key] = (DateTime)row[kvp.Key];
                    }
                }

                gisObjects.Add(obj);


            }
            return gisObjects;
        }


        /// <summary>
        /// Shared path for both callbacks: under EnsureTransaction it finds the named gbtx_ table,
        /// its first geometry field and its first RTree index, gathers records and hands the
        /// features back to the native query.
        /// </summary>
        private unsafe void ProcessEnumerable(
            NativeTableQuery* query, RecordSource predicateFunction)
        {
            var tableQuery = new TableQuery(query);
            using (new EnsureTransaction(this))
            {
                var tables = Tables;
                // A table name that is not loaded leaves the query without features.
                if (tables.Names.Contains(tableQuery.TableName))
                {

                    var table = tables[tableQuery.TableName];

                    string geomColumn = null;

                    // Only the first field with a geometry type is used; any later geometry fields
                    // are copied as ordinary attributes only if their DataType is handled.
                    foreach (var kvp in table.Fields)
                    {
                        if (Table.IsGeometryType(kvp.Value))
                        {
                            geomColumn = kvp.Key;
                            break;
                        }
                    }

                    // A table with no geometry column produces no features at all.
                    if (geomColumn == null) return;

                    Index rTreeIndex = null;


                    foreach (var name in table.Indexes.Names)
                    {

                        var index = table.Indexes[name];

                        // Only the first RTree index found is used for the spatial search.
                        if (index.IndexType == IndexType.RTree)
                        {
                            rTreeIndex = index;
                            break;
                        }

                    }


                    IEnumerable<Record> rows;

                    if (rTreeIndex == null)
                    {
                        // Without an RTree index every row is returned and the rectangle or
                        // distance limit is not applied; only the point and polygon filters in
                        // GetGisObjects still hold.
                        rows = table.QueryAll();
                    }
                    else
                    {
                        rows = predicateFunction(tableQuery, table, rTreeIndex, geomColumn);
                    }

                    // Features are built inside the EnsureTransaction block, which also makes lazy
                    // iterators such as queryAll run while it is still in effect.
                    tableQuery.SetFeatures(GetGisObjects(tableQuery, table, geomColumn, rows));

                }
            }


        }
        #endregion

        #endregion

    }
}
