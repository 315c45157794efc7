/*
 * Managed database that holds two native pointers, one to the SQL-layer database and one to the
 * engine-level database, plus a local flag. Both constructors run InitLocal with a storage type
 * and then log the return. The table-creation and SQL methods here only supply default arguments
 * and forward to their longest overloads.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VDatabase : IVDatabase, System.IDisposable
	{
		/// <summary>
		/// SQL-layer database pointer. __getInternalPointer does not return this one.
		/// </summary>
		private fbl.vsql.I_SqlDatabase *mpSqlDatabase;
		/// <summary>
		/// Engine-level database pointer, the one __getInternalPointer hands out.
		/// </summary>
		private fbl.I_Database *mpFblDatabase;
		bool mLocal;

		//---------------------------------------------------------------------------
		//   VDatabase
		//---------------------------------------------------------------------------
		unsafe public VDatabase()
		{
			// Behaves the same as VDatabase(EVStorageType.kDefault): InitLocal runs with the
			// default storage type, then the return is logged.
			InitLocal(EVStorageType.kDefault);
			Globals.log_return();
		}//VDatabase

		//---------------------------------------------------------------------------
		//   VDatabase
		//---------------------------------------------------------------------------
        unsafe public VDatabase(EVStorageType inStorageType)
		{
			InitLocal(inStorageType);
			Globals.log_return();
		}//VDatabase

		//------------------------------------------------------------------------
		//   CreateTable
		//------------------------------------------------------------------------
		public virtual IVTable CreateTable(string inName)
		{
			// A table made with only a name is permanent and uses default storage.
			// CreateTable(name, kind) keeps the caller's kind but still uses default storage.
			return CreateTable(inName, EVTableKind.kTblPermanent, EVStorageType.kDefault);
		}//CreateTable

		public virtual IVTable CreateTable(string inName, EVTableKind inTableKind)
		{
			return CreateTable(inName, inTableKind, EVStorageType.kDefault);
		}

		//------------------------------------------------------------------------
		//   SqlSelect
		//------------------------------------------------------------------------
		public virtual IVCursor SqlSelect(string inQuery)
		{
			// Defaults are client-side location, read-only lock, forward-only direction and a null
			// final argument. Each longer overload fills only the parameters it lacks.
			return SqlSelect(inQuery, EVCursorLocation.kClientSide, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation)
		{
			return SqlSelect(inQuery, inCursorLocation, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType)
		{
			return SqlSelect(inQuery, inCursorLocation, inLockType, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection)
		{
			return SqlSelect(inQuery,inCursorLocation,inLockType,inDirection, null);
		}

		//------------------------------------------------------------------------
		//   SqlExecute
		//------------------------------------------------------------------------
		public virtual uint SqlExecute(string inQuery)
		{
			// Passes null as the second argument.
			return SqlExecute(inQuery, null);
		}

		//------------------------------------------------------------------------
		//   SqlQuery
		//------------------------------------------------------------------------
		public virtual IVQueryResult SqlQuery(string inQuery)
		{
			// Uses the same defaults as the SqlSelect overloads above.
			return SqlQuery(inQuery, EVCursorLocation.kClientSide, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation)
		{
			return SqlQuery(inQuery, inCursorLocation, EVLockType.kReadOnly, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType)
		{
			return SqlQuery(inQuery, inCursorLocation, inLockType, EVCursorDirection.kForwardOnly, null);
		}

		public virtual IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection)
		{
			return SqlQuery(inQuery, inCursorLocation, inLockType, inDirection, null);
		}

		//------------------------------------------------------------------------ 
		//   __getInternalPointer
		//------------------------------------------------------------------------ 
		unsafe public virtual I_Database *__getInternalPointer()
		{
			// Returns the engine-level I_Database pointer rather than mpSqlDatabase, so callers
			// get the base database even though this object also holds the SQL one.
			return mpFblDatabase;
		}//__getInternalPointer

	}//VDatabase
}
