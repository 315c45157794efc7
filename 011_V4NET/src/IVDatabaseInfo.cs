/*
 * Disposable database summary with counts, client details fetched by ushort index and a Refresh
 * method. ClientCount is a uint, but the ClientInfo index is a ushort.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVDatabaseInfo : IDisposable
	{
		string Name
		{
			get;
		}

		string Path
		{
			get;
		}

		uint ClientCount
		{
			get;
		}

		uint CursorCount
		{
			get;
		}


		IVClientInfo ClientInfo(ushort inIndex);

		void Refresh();
	}
}
