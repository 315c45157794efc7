using System;
using System.IO;
using System.Linq;
using fbl;
using FBL;

namespace V4NET
{
	public partial class Valentina
	{
		/// <summary>Prepares the client side; the cache size is kept for the connections made afterwards.</summary>
		static public void InitClient(int inCacheSize)
		{
			Globals.gClientCacheSize = inCacheSize;
			Globals.log_return();
		}

		/// <summary>The log is V4NET.log in the folder of setting V4NET_LOG_DIR (default: the temp folder), appended to.</summary>
		protected static StreamWriter GetLogFile()
		{
			if (mpLogFile == null)
			{
				string dir = Environment.GetEnvironmentVariable("V4NET_LOG_DIR") ?? Path.GetTempPath();
				mpLogFile = new StreamWriter(Path.Combine(dir, "V4NET.log"), true);
			}
			return mpLogFile;
		}

		/// <summary>Makes a table with the cursor's fields in the target database; inCopyRecords also copies its rows.</summary>
		public static unsafe IVTable CopyCursorToNewTable(IVCursor inpSourceCursor, IVDatabase inpTargetDatabase, string inTargetTableName,
			EVStorageType inNewTableStorage, bool inCopyRecords)
		{
			CursorData c = Wrap.Bound(inpSourceCursor.__getInternalPointer())->D;
			DbData db = Wrap.Of(inpTargetDatabase);
			TableData t = db.CreateTable(inTargetTableName, EVTableKind.kTblPermanent, inNewTableStorage);
			foreach (FieldData f in c.Fields)
				t.AddField(f.Name, f.Type, f.Param, EVFlag.fNullable, null, 0, 0, null);
			if (inCopyRecords)
				foreach (object[] row in c.Rows)
				{
					t.SetBlank();
					for (int i = 0; i < row.Length; i++) t.Fields[i].SetValue(row[i]);
					t.AddRecord();
				}
			return Wrap.Table(t);
		}
	}
}
