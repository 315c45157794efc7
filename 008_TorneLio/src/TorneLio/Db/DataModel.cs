using TorneLio.Db.SQLiteBase;
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLio.Geo;
using TorneLio.Localization;

namespace TorneLio.Db {
	/// <summary>
	/// All members share one static lock, so every DataModel instance serializes its access to the
	/// connection, including across different databases.
	/// </summary>
	internal class DataModel {
		static readonly object locker = new object();
		readonly SQLiteConnection Database;
		readonly object[] emptyargs = new object[0];

		internal DataModel( SQLiteConnection conn ) => Database = conn;

		internal void Close() {
			lock( locker ) {
				try { Database.Close(); } catch( Exception e ) { throw( e ); }
			}
		}

		internal void FillSomeTestData( EnumsConsts.eDatatypes whichdata ) {
		}

		internal void CreateTable<T>() {
			lock( locker ) {
				try { Database.CreateTable<T>(); } catch( Exception e ) { throw( e ); }
			}
		}

		internal IEnumerable<Categorie> GetCategories( EnumsConsts.eDatatypes datatype ) {
			lock( locker ) {
				// The lock covers only building the query. The enumeration runs later, when the
				// caller iterates, and at that point it is outside the lock.
				return Database.Table<Categorie>().Where( i => i.Datatype == datatype );
			}
		}

		internal T GetPoint<T>( int id ) where T : IMarkPoint, new() {
			lock( locker ) {
				return Database.Table<T>().FirstOrDefault( x => x.Id == id );
			}
		}

		internal IEnumerable<T> GetPointsReduced<T>( int parentid ) where T : IMarkPoint, new() {
			lock( locker ) {
				// Only lat, lon and fp are selected, so every other property of the returned T
				// keeps its default value.
				string cmd1 = "SELECT lat,lon,fp FROM \"{0}\" WHERE [idparent]={1} ORDER BY pos";
				string cmd = string.Format( cmd1, typeof( T ).Name, parentid );
				// The query is deferred, so it runs when the caller enumerates, after the lock has
				// been released.
				return Database.DeferredQuery<T>( cmd, emptyargs ); // returns collection
			}
		}

		internal IEnumerable<T> GetPoints<T>( int parentid, string sort, string where ) where T : IMarkPoint, new() {
			lock( locker ) {
				bool isNullSort = string.IsNullOrWhiteSpace( sort );
				bool isNullWhere = string.IsNullOrWhiteSpace( where );
				if( isNullSort ) {
					// The typed query is used only when both sort and where are blank. Any
					// non-blank value goes into the raw SQL text below.
					if( isNullWhere ) return Database.Table<T>().Where( i => i.IdParent == parentid ).OrderBy( i => i.Pos );
				}


				var type = typeof( T );
				string cmd1 = "SELECT * FROM \"{0}\" WHERE [idparent]={1}";
				string cmd = string.Format( cmd1, type.Name, parentid );

				// The where string is appended verbatim after AND, so it must be a complete SQL
				// condition.
				if( !isNullWhere ) cmd = cmd + " AND " + where;
				// The sort string is appended verbatim, so it must carry its own ORDER BY keyword,
				// for example "ORDER BY name DESC".
				if( !isNullSort ) cmd = cmd + " " + sort;
				else cmd += " ORDER BY pos";

				return Database.DeferredQuery<T>( cmd, emptyargs ); // returns collection
			}
		}

		internal int GetPointsCount<T>( int parentid ) where T : IMarkPoint, new() {
			int result;
			lock( locker ) {
				string cmd = string.Format( "SELECT COUNT(*) FROM \"{0}\" WHERE idparent={1}", typeof( T ).Name, parentid );
				result = Database.QueryScalar<int>( cmd, emptyargs );
			}
			return result;
		}


		internal int DeleteMarks<T>( int idcat ) where T : IMark, new() { 
			lock( locker ) {
				// Every row whose idcat equals the given category is deleted.
				string cmd = string.Format( "DELETE FROM \"{0}\" WHERE [idcat]=?", typeof( T ).Name );
				return Database.Execute( cmd, idcat ); 
			}
		}

		internal int DeletePoints<T>( int idparent ) where T : IMarkPoint, new() { 
			lock( locker ) {
				string cmd = string.Format( "DELETE FROM \"{0}\" WHERE [idparent]=?", typeof( T ).Name );
				return Database.Execute( cmd, idparent );
			}
		}

		internal int DeletePoint<T>( int id ) where T : IMarkPoint, new() { 
			lock( locker ) {
				var i = new T { Id = id };
				return Database.Delete( i ); 
			}
		}

		/// <summary>
		/// Gets the bounding area of all items in list/route/track.
		/// </summary>
		internal LocationArea GetArea<T>( int parentid ) where T : IMarkPoint, new() {
			lock( locker ) {
				// The outer format fills in the table and parent now. The {0} it leaves behind
				// takes each aggregate below. For example, with table "Wpt" and parent 7 the text
				// becomes "SELECT MAX(lat) FROM "Wpt" WHERE [idparent]=7".
				string cmd1 = "SELECT {0} " + string.Format( "FROM \"{0}\" WHERE [idparent]={1}", typeof( T ).Name, parentid );
				var latMax = Database.QueryScalar<double>( string.Format( cmd1, "MAX(lat)" ), emptyargs );
				var lonMin = Database.QueryScalar<double>( string.Format( cmd1, "MIN(lon)" ), emptyargs );
				var latMin = Database.QueryScalar<double>( string.Format( cmd1, "MIN(lat)" ), emptyargs );
				var lonMax = Database.QueryScalar<double>( string.Format( cmd1, "MAX(lon)" ), emptyargs );
				// The four values come from four separate queries, so they are not one atomic
				// snapshot, although the shared lock blocks writers that use this class.
				return new LocationArea( latMax, lonMin, latMin, lonMax ); // returns area struct
			}
		}


		internal IEnumerable<T> GetItems<T>( int catid, string sort, string where ) where T : IMark, new() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				bool isNullSort = string.IsNullOrWhiteSpace( sort );
				bool isNullWhere = string.IsNullOrWhiteSpace( where );
				if( isNullSort ) {
					if( isNullWhere ) return Database.Table<T>().Where( i => i.IdCat == catid );
				}

				var type = typeof( T );
				string cmd1 = "SELECT * FROM \"{0}\" WHERE [idcat]={1}";
				string cmd = string.Format( cmd1, type.Name, catid );

				if( !isNullWhere ) cmd = cmd + " AND " + where;
				// Unlike GetPoints, no default order is added, so an empty sort leaves the row
				// order up to SQLite.
				if( !isNullSort ) cmd = cmd + " " + sort;

				return Database.DeferredQuery<T>( cmd, emptyargs ); // returns collection
			}
		}

		internal IEnumerable<T> GetItems<T>( string name ) where T : IMark, new() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				return Database.Table<T>().Where( i => i.Name == name ); // returns collection
			}
		}

		/// <summary>
		/// Gets the items on all visible layers, then sorted below each other in ascending order.
		/// </summary>
		internal IEnumerable<T> GetVisibleItems<T>() where T : IMark, new() {
			lock( locker ) {
				// The ordering is by Layer ascending, and hidden items are filtered out after
				// ordering, which keeps the layer order intact.
				return Database.Table<T>().OrderBy( i => i.Layer ).Where( i => i.Visible ); // returns collection
			}
		}

		internal IEnumerable<T> GetItemsOnLayer<T>( int layer ) where T : IMark, new() {
			lock( locker ) {
				return Database.Table<T>().Where( i => i.Layer == layer ); // returns collection
			}
		}

		internal Categorie GetCategorie( string name, EnumsConsts.eDatatypes datatype ) {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				return Database.Table<Categorie>().Where( i => i.Name == name && i.Datatype == datatype ).FirstOrDefault(); // returns just a Categorie
			}
		}

		internal int ItemCount<T>( int catid ) where T : IMark, new() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			int result;
			lock( locker ) {
				string cmd = string.Format( "SELECT COUNT(*) FROM \"{0}\" WHERE idcat={1}", typeof( T ).Name, catid );
				result = Database.QueryScalar<int>( cmd, emptyargs );
			}
			return result;
		}
		internal int ItemCount<T>() where T : IMark, new() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			int result;
			lock( locker ) {
				string cmd = string.Format( "SELECT COUNT(*) FROM \"{0}\" ", typeof( T ).Name );
				result = Database.QueryScalar<int>( cmd, emptyargs );
			}
			return result;
		}
		internal IEnumerable<T> GetItems<T>() where T : IMark, new() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				return Database.Table<T>().Select( i => i ); // returns collection
			}
		}

		internal T GetItem<T>( int id ) where T : IMark, new() {
			lock( locker ) {
				return Database.Table<T>().FirstOrDefault( x => x.Id == id ); // returns just a T
			}
		}

		internal int SaveItem<T>( T item ) where T : IMark {
			lock( locker ) {
				// An Id of 0 marks a new row, and any other value is treated as existing. The Id
				// returned after Insert is whatever Insert has set on the item.
				if( item.Id != 0 ) {
					Database.Update( item );
					return item.Id;
				} else {
					Database.Insert( item );
					return item.Id;
				}
			}
		}

		internal int SavePointItem<T>( T item ) where T : IMarkPoint {
			lock( locker ) {
				if( item.Id != 0 ) {
					Database.Update( item );
					return item.Id;
				} else {
					Database.Insert( item );
					return item.Id;
				}
			}
		}

		internal int SavePoints<T>( List<T> items ){
			// These rows are always inserted, never updated. The return value is the count
			// reported by InsertAll.
			lock( locker ) { return Database.InsertAll( items ); }
		}

		internal int SaveItems<T>( List<T> items ){
			lock( locker ) { return Database.InsertAll( items ); }
		}

		internal int DeleteItem<T>( int id ) where T : IMark, new() { lock( locker ) { var item = new T { Id = id }; return Database.Delete( item ); } }

		/// <summary>
		/// Gets a new Pos = max(Pos)+1 for idParent=parentid.
		/// </summary>
		internal int GetNewPos<T>( int parentid ) where T : IMarkPoint, new() {
			int result = 0;
			// A failing query, for example MAX over no rows yielding NULL, leaves result at 0, so
			// the first position is 1. With existing positions 1..4 the result is 5.
			try {
				lock( locker ) {
					string cmd = string.Format( "SELECT MAX(pos) FROM \"{0}\" WHERE [idparent]={1}", typeof( T ).Name, parentid );
					result = Database.QueryScalar<int>( cmd, emptyargs );
				}
			} catch( Exception ) { result = 0; }
			return result + 1;
		}

		internal void InsertAtPos<T>( int parentid, int pos, int count ) where T : IMarkPoint, new() {
			try {
				lock( locker ) {
					var type = typeof( T );
					// This shifts every point at pos or beyond up by count, which opens a gap of
					// count slots at pos. For example, pos=3 and count=2 turns 3,4 into 5,6. It
					// has to run before the new points are inserted at 3 and 4.
					string cmd = string.Format( "UPDATE \"{0}\" SET pos=pos+{1} WHERE idparent={2} AND pos>={3}",
						type.Name, count.ToString(), parentid.ToString(), pos.ToString() );
					Database.Execute( cmd, emptyargs );
				}
			} catch( Exception ) { }
		}

		internal int TileCount() {
			int result;
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				string cmd = string.Format( "SELECT COUNT(*) FROM \"{0}\" ", typeof( MapTile ).Name );
				result = Database.QueryScalar<int>( cmd, emptyargs );
			}
			return result;
		}

		internal int SaveMapTile( MapTile item ) {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				if( item.Id != 0 ) {
					Database.Update( item );
					return item.Id;
				} else {
					Database.Insert( item );
					return item.Id;
				}
			}
		}

		internal int DeleteAllTiles() {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			int result;
			lock( locker ) {
				string cmd = string.Format( "DELETE FROM \"{0}\" ", typeof( MapTile ).Name );
				result = Database.Execute( cmd, emptyargs );
			}
			return result;
		}

		internal MapTile GetMapTile( int z, int x, int y ) {
			// lock ensures that data is not used/changed by any other thread while we work on it here
			lock( locker ) {
				// Tiles are looked up by zoom and tile coordinates. When no row matches, the
				// result is null.
				string cmd = string.Format( "SELECT * FROM \"{0}\" " + "WHERE [Z]={1} AND [X]={2} AND [Y]={3}",
				   typeof( MapTile ).Name, z, x, y );
				return Database.DeferredQuery<MapTile>( cmd, emptyargs ).FirstOrDefault(); // returns just a T
			}
		}

	}
}
