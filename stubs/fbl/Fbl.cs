// Stand-in for the native fbl database engine (its I_* interfaces, sets and vsql classes) that V4NET wraps:
// each native object is a small unmanaged handle whose data lives in a managed object that hands on to SQLite.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FBL
{
	/// <summary>Status codes the engine reports.</summary>
	public static class VStatus
	{
		public const int kSuccess = 0;
		public const int kNotFound = 0x2001;
		public const int kWrongArgument = 0x2002;
		public const int kNotOpen = 0x2003;
		public const int kAlreadyExists = 0x2004;
		public const int kNoCurrentRecord = 0x2005;
		public const int kReadOnly = 0x2006;
		public const int kBadValue = 0x2007;
		public const int kSqlError = 0x2008;
		public const int kWrongKey = 0x2009;
		public const int kRestricted = 0x200A;
		public const int kConnectionFailed = 0x200B;
		public const int kAccessDenied = 0x200C;
		public const int kNotSupported = 0x200D;

		internal static Exception Fail(int inCode, string inMessage) => new V4NET.VException(inCode, inMessage);
	}
}
namespace FBL.vsql { }

namespace fbl
{
	/// <summary>Handle table: a native pointer points at an int that indexes the managed engine object.</summary>
	internal static unsafe class Handles
	{
		static readonly List<object> sObjs = new List<object> { null };

		public static T* New<T>(object inObj) where T : unmanaged
		{
			int* p = (int*)Marshal.AllocHGlobal(sizeof(int));
			lock (sObjs) { sObjs.Add(inObj); *p = sObjs.Count - 1; }
			return (T*)p;
		}

		public static object At(int inHandle) { lock (sObjs) return sObjs[inHandle]; }
	}

	public struct I_Database { int h; internal DbData D => (DbData)Handles.At(h); }
	public struct I_Table { int h; internal TableData D => (TableData)Handles.At(h); }
	public struct I_Field { int h; internal FieldData D => (FieldData)Handles.At(h); }
	public struct I_FldString { int h; internal FieldData D => (FieldData)Handles.At(h); }
	public struct I_FldBlob { int h; internal FieldData D => (FieldData)Handles.At(h); }
	public struct I_Link { int h; internal LinkData D => (LinkData)Handles.At(h); }
	public struct I_IndexStyle { int h; internal IndexStyleData D => (IndexStyleData)Handles.At(h); }
	public struct I_Cursor { int h; internal CursorData D => (CursorData)Handles.At(h); }
	public struct I_Connection { int h; internal ConnectionData D => (ConnectionData)Handles.At(h); }
	public struct Set { int h; internal SetData D => (SetData)Handles.At(h); }
	public struct BitSet { int h; internal SetData D => (SetData)Handles.At(h); }
	public struct ArraySet { int h; internal SetData D => (SetData)Handles.At(h); }
	public struct SetIterator { int h; internal SetIteratorData D => (SetIteratorData)Handles.At(h); }
	public struct QueryResult { int h; internal QueryResultData D => (QueryResultData)Handles.At(h); }

}

namespace fbl.vsql
{
	public struct I_SqlDatabase { int h; internal DbData D => (DbData)Handles.At(h); }
	public struct I_Server { int h; internal ServerData D => (ServerData)Handles.At(h); }
	public struct I_VProject { int h; internal ProjectData D => (ProjectData)Handles.At(h); }
	public struct I_VReport { int h; internal ReportData D => (ReportData)Handles.At(h); }
	public struct I_ClientInfo
	{
		int h; internal ClientInfoData D => (ClientInfoData)Handles.At(h);
		/// <summary>
		/// This stub's final release does nothing, so the handle and its data stay allocated; the
		/// engine's final release frees the native object.
		/// </summary>
		public void internalFinalRelease(bool inIsExplicit) { }
	}
	public struct I_DatabaseInfo
	{
		int h; internal DatabaseInfoData D => (DatabaseInfoData)Handles.At(h);
		/// <summary>
		/// This stub's final release does nothing, so the handle and its data stay allocated; the
		/// engine's final release frees the native object.
		/// </summary>
		public void internalFinalRelease(bool inIsExplicit) { }
	}
}
