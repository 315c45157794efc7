/*
 * Wraps one SQLiteConnectionEx and builds SQL for each table by using the C# class name of the
 * generic type T as the table name. Marks are read by category id (IdCat), points by parent id
 * (IdParent), and map tiles by z/x/y. Each write method checks IsReadOnly first and returns 0, or
 * does nothing, on a read-only connection. The save methods update a row when its Id is non-zero
 * and insert it otherwise. Deletes go through DoDelete, which either flags rows with Deleted=1,
 * which RestoreItem undoes, or removes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LanraVia.Geo;
using SQLite;

namespace LanraVia.Db
{
    internal class DataModel
    {
        internal SQLiteConnectionEx _conn;

        internal DataModel(SQLiteConnectionEx conn)
        {
            _conn = conn;
            _conn.AutoCloseInit();
        }

        internal bool IsReadOnly => _conn.IsReadOnly;

        internal bool AutoClose => _conn.AutoClose;

        internal void Close()
        {
            try
            {
                _conn.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        internal void DebugFillSomeTestData(EnumsConsts.eDatatypes whichdata)
        {
        }

        /// <summary>
        /// On a read-only connection the schema is left alone and 0 is returned. Otherwise the
        /// connection's CreateTable result is passed back, and any exception is rethrown unchanged.
        /// </summary>
        internal int CreateTable<T>()
        {
            // avoid compiletime anoucement
            int res = 0;
            if (IsReadOnly)
                return res;
            try
            {
                res = _conn.CreateTable<T>();
            } catch (Exception)
            {
                throw;
            }
            return res;
        }

        /// <summary>
        /// Returns the connection's LINQ query for T directly, with no read-only check, because it
        /// only reads.
        /// </summary>
        public TableQuery<T> Table<T>() where T : new()
        {
            return _conn.Table<T>();
        }

        internal IEnumerable<Categorie> GetCategories(EnumsConsts.eDatatypes datatype)
        {
            Type t = typeof(Categorie);
            // The enum is written into the SQL as its integer value, giving for example "SELECT *
            // FROM Categorie WHERE [Datatype]=3".
            var sql = string.Format("SELECT * FROM {0} " + $"WHERE [Datatype]={(int)datatype}", t.Name);
            return _conn.Query<Categorie>(sql);
        }

        /// <summary>
        /// Stops in the debugger whenever one is attached. It returns the first matching row, or
        /// the default of T when no row has that Id.
        /// </summary>
        internal T GetPoint<T>(int id) where T : IMarkPoint, new()
        {
            if (Debugger.IsAttached)
                Debugger.Break();
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} WHERE {0}.Id={1}", t.Name, id);
            return _conn.Query<T>(sql).FirstOrDefault();
        }

        internal IEnumerable<T> GetPointsInArea<T>(LocationArea area) where T : IMarkPoint, new()
        {
            // BETWEEN includes both edges. Replacing commas with dots keeps the SQL valid under
            // cultures that format doubles with a decimal comma, for example South 51,5 becomes
            // 51.5. The template itself holds no other commas.
            var where = $" ( [Lat] BETWEEN {area.South} AND {area.North} AND [Lon] BETWEEN {area.West} AND {area.East} ) ".Replace(",", ".");
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} WHERE {1}", t.Name, where);
            return _conn.Query<T>(sql);
        }

        /// <summary>
        /// The where text is added after AND as raw SQL. The sort text must be a whole clause such
        /// as "ORDER BY name". Without a sort, points come back in their pos order.
        /// </summary>
        internal IEnumerable<T> GetPoints<T>(int parentid, string sort, string where) where T : IMarkPoint, new()
        {
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} WHERE [IdParent]={1}", t.Name, parentid);
            if (!string.IsNullOrWhiteSpace(where))
                sql += " AND " + where;
            if (!string.IsNullOrWhiteSpace(sort))
                sql += " " + sort;
            else
                sql += " ORDER BY pos";
            return _conn.Query<T>(sql);
        }

        internal int Vacuum()
        {
            if (IsReadOnly)
                return 0;
            string sql = "VACUUM";
            return _conn.Execute(sql);
        }

        internal LocationArea GetArea<T>(int parentid) where T : IMarkPoint, new()
        {
            // Only the table name and parent id are filled in here; the literal {0} stays in the
            // text for the aggregate. For example, the first query becomes "SELECT MAX(lat) FROM
            // Trackpoint WHERE [IdParent]=7".
            var sql = "SELECT {0} " + string.Format("FROM {0} WHERE [IdParent]={1}", typeof(T).Name, parentid);
            double N = _conn.ExecuteScalar<double>(string.Format(sql, "MAX(lat)"));
            double W = _conn.ExecuteScalar<double>(string.Format(sql, "MIN(lon)"));
            double S = _conn.ExecuteScalar<double>(string.Format(sql, "MIN(lat)"));
            double E = _conn.ExecuteScalar<double>(string.Format(sql, "MAX(lon)"));
            // The four extremes are passed in the order north, west, south, east.
            return new LocationArea(N, W, S, E);
        }

        internal IEnumerable<T> GetItems<T>(int catid, string sort, string where) where T : IMark, new()
        {
            Type t = typeof(T);
            // A catid of 0 or less selects every row with a positive Id instead of one category.
            // Unlike GetPoints, no default ORDER BY is added when sort is empty.
            var sql = catid > 0 ? string.Format("SELECT * FROM {0} WHERE IdCat={1}", t.Name, catid) : string.Format("SELECT * FROM {0} WHERE {0}.Id>0", t.Name);
            if (!string.IsNullOrWhiteSpace(where))
                sql += " AND " + where;
            if (!string.IsNullOrWhiteSpace(sort))
                sql += " " + sort;

            return _conn.Query<T>(sql);
        }

        internal IEnumerable<T> GetItems<T>(int catid, string sort, string where, object[] args) where T : IMark, new()
        {
            Type t = typeof(T);
            var sql = catid > 0 ? string.Format("SELECT * FROM {0} WHERE IdCat={1}", t.Name, catid) : string.Format("SELECT * FROM {0} WHERE {0}.Id>0", t.Name);
            if (!string.IsNullOrWhiteSpace(where))
                sql += " AND " + where;
            if (!string.IsNullOrWhiteSpace(sort))
                sql += " " + sort;
            // The args are bound in order to the ? placeholders that the caller puts in the where
            // text.
            return _conn.Query<T>(sql, false, args);
        }

        internal IEnumerable<T> GetItems<T>(string name) where T : IMark, new()
        {
            Type t = typeof(T);
            // The name is bound as a parameter rather than formatted into the SQL.
            var sql = string.Format("SELECT * FROM {0} WHERE [Name]=? ", t.Name);
            return _conn.Query<T>(sql, false, new object[] { name });
        }

        internal IEnumerable<T> GetVisibleItems<T>() where T : IMark, new()
        {
            Type t = typeof(T);
            // Visible is stored as an integer, so true is matched as 1.
            var sql = string.Format("SELECT * FROM {0} WHERE [Visible]={1}", t.Name, 1); //true
            return _conn.Query<T>(sql);
        }

        internal IEnumerable<T> GetItemsFlag<T>(int flag) where T : IMark, new()
        {
            Type t = typeof(T);
            // The SQL keeps rows whose Flags value is at least flag as a rough pre-filter. The
            // Where clause then keeps only rows that have every bit of flag set. For example, with
            // flag 4 a row with Flags 5 passes both steps, while a row with Flags 8 passes the SQL
            // but is dropped because 8 & 4 is 0.
            var sql = string.Format("SELECT * FROM {0} WHERE [Flags]>={1}", t.Name, flag);
            return _conn.Query<T>(sql).Where(i => (i.Flags & flag) == flag);
        }

        internal IEnumerable<T> GetItemsOnLayer<T>(int layer) where T : IMark, new()
        {
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} WHERE [Layer]={1}", t.Name, layer);
            return _conn.Query<T>(sql);
        }

        internal IEnumerable<T> GetItemsNotOnLayer<T>(int layer) where T : IMark, new()
        {
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} WHERE [Layer]<>{1}", t.Name, layer);
            return _conn.Query<T>(sql);
        }

        /// <summary>
        /// Must be Datatype, not Layer or Group
        /// </summary>
        /// <param name="name"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        internal Categorie GetCategorie(string name, EnumsConsts.eDatatypes datatype)
        {
            var args = new object[] { name, datatype };
            Type t = typeof(Categorie);
            var sql = string.Format("SELECT * FROM {0} WHERE [Name]=? AND [Datatype]=?", t.Name);
            // Returns null when no category has both that name and that datatype.
            return _conn.Query<Categorie>(sql, false, args).FirstOrDefault();
        }

        internal int GetPointsCount<T>(int parentid) where T : IMarkPoint, new()
        {
            // Counts every point row under the parent, through the connection's GetCounts with a
            // raw WHERE clause.
            return _conn.GetCounts(typeof(T).Name, "WHERE [IdParent]=" + parentid);
        }

        /// <summary>
        /// Get number of items in the database that belongs to a Categorie
        /// the count includes flagged and soft deleted items
        /// </summary>
        /// <param name="catid"></param>
        /// <returns></returns>
        internal int ItemCount<T>(int catid) where T : IMark, new()
        {
            return _conn.GetCounts(typeof(T).Name, "WHERE [IdCat]=" + catid);
        }

        /// <summary>
        /// ALL FILES
        /// </summary>
        /// <returns></returns>
        internal int ItemCount<T>() where T : IMark, new()
        {
            // Without a where clause the count covers the whole table.
            return _conn.GetCounts(typeof(T).Name);
        }

        internal IEnumerable<T> GetItems<T>() where T : IMark, new()
        {
            Type t = typeof(T);
            var sql = string.Format("SELECT * FROM {0} ", t.Name);

            return _conn.Query<T>(sql);
        }

        internal T GetItem<T>(int id) where T : IMark, new()
        {
            Type t = typeof(T);
            // The table name is quoted in FROM but left unquoted where it qualifies Id.
            var sql = string.Format("SELECT * FROM \"{0}\" WHERE {0}.Id={1}", t.Name, id);
            return _conn.Query<T>(sql).FirstOrDefault();
        }


        internal int SaveItem<T>(T item) where T : IMark
        {
            if (IsReadOnly)
                return 0;

            // Marks other than categories and POIs are expected to belong to a category, so an
            // IdCat of 0 stops an attached debugger.
            if (!(item is Categorie) && !(item is PoiMark) && item.IdCat == 0 && Debugger.IsAttached)
                Debugger.Break();

            if (item.Id != 0)
            {
                _conn.Update(item);
                return item.Id;
            }
            _conn.Insert(item);

            // After Insert, the method returns whatever Id the item then holds.
            return item.Id;
        }

        internal int SavePointItem<T>(T item) where T : IMarkPoint
        {
            if (IsReadOnly)
                return 0;

            if (item.Id != 0)
            {
                _conn.Update(item);
                return item.Id;
            }
            // On the insert path the value returned by Insert is passed back, not item.Id as
            // SaveItem does.
            return _conn.Insert(item);
        }

        internal int SavePoints<T>(List<T> items)
        {
            if (IsReadOnly)
                return 0;
            // InsertAll inserts every item whatever its Id, so it suits new rows only.
            return _conn.InsertAll(items);
        }

        internal int SaveItems<T>(List<T> items)
        {
            if (IsReadOnly)
                return 0;
            // bulk insert, no triggers
            return _conn.InsertAll(items);
        }

        /// <summary>
        /// Returns 1 above the largest pos under the parent; for example, positions 1 to 5 give 6.
        /// A parent id of 0 returns 0, and a failing query falls back to 0, so the result is 1.
        /// </summary>
        internal int GetNewPos<T>(int parentid) where T : IMarkPoint, new()
        {
            if (parentid == 0) // its an orphan, required for ViewVoyages, that contains other than point items here...
                return 0;

            int index = 0;
            try
            {
                var sql = String.Format("SELECT MAX(pos) FROM {0} WHERE [idparent]={1}", typeof(T).Name, parentid);
                index = _conn.ExecuteScalar<int>(sql);
            }
            catch (Exception)
            {
                index = 0;
            }
            return index + 1;
        }

        internal int SetAllVisible<T>(bool visible) where T : IMark, new()
        {
            try
            {
                if (IsReadOnly)
                    return 0;

                // fastest 
                Type t = typeof(T);
                // Only rows holding the opposite value are touched, so the returned count is the
                // number of rows whose visibility actually changed.
                var sql = string.Format("UPDATE \"{0}\" SET visible=? WHERE visible=?", t.Name);
                var args = new object[] { visible, !visible };
                return _conn.Execute( sql, args);
            }
            catch (Exception) // gebeurt als ook deze niet bestaat
            {
                return 0; // create...
            }
        }

        /// <summary>
        /// Insert an empty space in the schedule, path or project..
        /// </summary>
        /// <param name="parentid"></param>
        /// <param name="pos"></param>
        /// <param name="count"></param>
        internal void InsertAtPos<T>(int parentid, int pos, int count) where T : IMarkPoint, new()
        {
            try
            {
                if (IsReadOnly)
                    return;
                Type t = typeof(T);
                // Shifts every row at or after pos by count. For example, pos 3 and count 2 move
                // positions 3, 4 and 5 to 5, 6 and 7, leaving 3 and 4 free for new points.
                // Exceptions are swallowed.
                var sql = string.Format("UPDATE \"{0}\" SET pos=pos+{1} WHERE idparent={2} AND pos>={3}",
                    new object[] { t.Name, count.ToString(), parentid.ToString(), pos.ToString() });
                _conn.Execute(sql);
            }
            catch (Exception)
            {
            }
        }

        internal int TileCount()
        {
            var sql = string.Format("SELECT COUNT(*) FROM {0} ", "MapTile");
            return _conn.ExecuteScalar<int>(sql);
        }


        internal int SaveMapTile(MapTile item)
        {
            if (IsReadOnly)
                return 0;
            if (item.Id != 0)
            {
                _conn.Update(item);
                return item.Id;
            }
            _conn.Insert(item);

            return item.Id;
        }

        internal int DeleteAllTiles()
        {
            if (IsReadOnly)
                return 0;
            // VACUUM runs only when the delete removed rows. In that case the VACUUM's result is
            // returned instead of the delete count.
            var where = string.Format("DELETE FROM {0} ", typeof(MapTile).Name);
            var res = _conn.Execute(where);
            if (res > 0)
                return _conn.Execute("VACUUM");
            return res;
        }

        internal MapTile GetMapTile(int z, int x, int y)
        {
            var sql = string.Format("SELECT * FROM {0} WHERE [Z]={1} AND [X]={2} AND [Y]={3}", new object[] { typeof(MapTile).Name, z, x, y });
            // Returns the first tile at that zoom and x/y, or null when none is stored.
            return _conn.QueryVec<MapTile>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Expects Id 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="deletemode"></param>
        /// <returns></returns>
        internal int DeleteItem<T>(int id, DeleteMode deletemode) where T : IMark, new()
        {
            return DoDelete(id, typeof(T).Name, "Id", deletemode);
        }


        /// <summary>
        /// Deletes all items of a Categorie
        /// </summary>
        /// <param name="idcat"></param>
        /// <param name="deletemode"></param>
        /// <returns></returns>
        internal int DeleteAllFromTable<T>(int idcat, DeleteMode deletemode) where T : IMark, new()
        {
            return DoDelete(idcat, typeof(T).Name, "IdCat", deletemode);
        }


        internal int DeletePoint<T>(int id, DeleteMode deletemode) where T : IMarkPoint, new()
        {
            return DoDelete(id, typeof(T).Name, "Id", deletemode);
        }

        internal int DeletePoints<T>(int idparent, DeleteMode deletemode) where T : IMarkPoint, new()
        {
            return DoDelete(idparent, typeof(T).Name, "IdParent", deletemode);
        }

        /// <summary>
        /// The id is matched against idfield, so this one method deletes by Id, by IdCat or by
        /// IdParent. MarkAsDeleted only sets Deleted=1; any other mode removes the rows. It returns
        /// the number of affected rows.
        /// </summary>
        private int DoDelete(int id, string tablename, string idfield, DeleteMode deletemode)
        {
            if (IsReadOnly)
                return 0;

            var sql = deletemode == DeleteMode.MarkAsDeleted ?
                string.Format("UPDATE      {0} SET [Deleted]=1 WHERE [{1}]={2}", tablename, idfield, id)
                :
                string.Format("DELETE FROM {0}                 WHERE [{1}]={2}", tablename, idfield, id);
            return _conn.Execute(sql);
        }

        internal int RestoreItem<T>(int id) where T : IMark, new()
        {
            return RestoreItem(id, typeof(T).Name);
        }

        internal int RestoreItem(int id, string tablename)
        {
            if (IsReadOnly)
                return 0;
            // Clears only the soft-delete flag; rows removed by DELETE cannot be restored this
            // way.
            var sql = string.Format("UPDATE {0} SET [Deleted]=0 WHERE {0}.Id={1}", tablename, id);
            return _conn.Execute(sql);
        }
    }
}
