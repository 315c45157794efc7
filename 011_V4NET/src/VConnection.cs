/*
 * Managed connection over a native I_Connection pointer. It is built either by wrapping an
 * existing pointer or by opening a connection from host, user name, password, port, timeout and
 * options. The SqlSelect, SqlExecute and SqlQuery overloads here only fill in defaults and forward
 * to the overload of the same name with the most arguments, so changing a default means editing
 * every shorter overload.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VConnection : IVConnection, System.IDisposable
	{

        unsafe private I_Connection* mpConnection;


		//---------------------------------------------------------------------------
		//   VConnection
		//---------------------------------------------------------------------------
		unsafe public VConnection(I_Connection* inConnection)
		{
			// Stores the given pointer through __setInternalPointer instead of writing
			// mpConnection directly.
			__setInternalPointer(inConnection);
		}

		unsafe public VConnection(string inHost, string inUserName, string inUserPassword, UInt16 inPort, UInt16 inTimeout, string inOptions)
		{
			// Globals.log_return runs only after InitSelf returns, so it is skipped if InitSelf
			// throws.
			InitSelf(inHost, inUserName, inUserPassword, inPort, inTimeout, inOptions);
			Globals.log_return();
		}

		//------------------------------------------------------------------------
		//   SqlSelect
		//------------------------------------------------------------------------
		public virtual IVCursor SqlSelect(string inQuery)
		{
			// Defaults are a client-side cursor, a read-only lock, forward-only direction and null
			// as the last argument. Each longer SqlSelect overload below keeps what the caller
			// passed and fills the rest with these same values.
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
			return SqlSelect(inQuery, inCursorLocation, inLockType, inDirection, null);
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
			// Uses the same defaults as SqlSelect: client side, read-only, forward-only and a
			// final null.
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
		public virtual unsafe I_Connection* __getInternalPointer()
		{
			// Returns the stored pointer as it is, with no check.
			return mpConnection;
		}//__getInternalPointer

	}//VConnection

}
