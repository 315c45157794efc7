using System;
using FBL;
using FBL.vsql;

namespace V4NET
{
	/// <summary>
	/// Represents the result of VDM query (see classs VDatabaseManager or VDatabase for the method Execute)
	/// </summary>
	public unsafe interface IVQueryResult  : IDisposable
	{
		/// <summary>
		/// Query result type
		/// </summary>
		EVQueryResult Type {get;}

		/// <summary>
		/// Query result flags
		/// </summary>
		EVQueryFlags Flags {get;}

		/// <summary>
		/// Associated Cursor (for type=kVQueryResult_Cursor only) while executing query.
		/// The return value is always nil for any other query type
		/// </summary>
		IVCursor Cursor {get;}

		/// <summary>
		/// An array of V_ULONG (for type=kVQueryResult_UlongArrayCursor only) while executing query,
		/// identifier where modifications was made (updated, insert, deleted).
		/// The return value is always nil for any other query type.
		/// This is VUlongArray compatible array (the use is same as VUlongArray)
		/// </summary>
		uint ULong {get;}
	}

}
