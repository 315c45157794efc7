/*
 * Disposable connection contract with Open and Close, UseSSL, host, user and port queries, and
 * three SQL entry points. SqlSelect returns an IVCursor, SqlExecute returns a uint and SqlQuery
 * returns an IVQueryResult. Each of these has overloads that add options in a fixed order, which
 * is cursor location, lock type, direction and then binds.
 */
using fbl;
using System;
using System.Runtime.InteropServices;
using V4NET;

namespace V4NET
{
	public interface IVConnection : IDisposable
	{
		/// <summary>
		/// U1 marshaling makes this bool cross interop as one byte.
		/// </summary>
		bool IsConnected
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		string HostName
		{
			get;
		}

		string UserName
		{
			get;
		}

		ushort Port
		{
			get;
		}


		void Open();

		void Close();

		void UseSSL();

		IVCursor SqlSelect(string inQuery);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);

		/// <summary>
		/// Binds come last, so a caller that passes binds must also give location, lock type and
		/// direction.
		/// </summary>
		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);

		uint SqlExecute(string inQuery);

		uint SqlExecute(string inQuery, object[] inBinds);

		IVQueryResult SqlQuery(string inQuery);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);

		/// <summary>
		/// The getter and setter for the native I_Connection pointer need an unsafe context.
		/// </summary>
		unsafe I_Connection* __getInternalPointer();

		unsafe void __setInternalPointer(I_Connection* inConnection);
	}
}
