/*
 * Read-only client details with a Refresh method, all behind IDisposable.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVClientInfo : IDisposable
	{
		string Address
		{
			get;
		}

		string Login
		{
			get;
		}

		ushort Port
		{
			get;
		}

		uint ConnectionID
		{
			get;
		}

		int CursorCount
		{
			get;
		}


		void Refresh();
	}
}
