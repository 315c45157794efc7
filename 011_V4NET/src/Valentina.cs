/*
 * Static entry points: a client initializer with a fixed default, a log writer, and
 * CopyCursorToNewTable overloads that fill in defaults. The class also declares a static log-file
 * field that starts null and is shared by all callers.
 */
using System.IO;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class Valentina 
	{
		

		//------------------------------------------------------------------------
		//   InitClient
		//------------------------------------------------------------------------
		static public void InitClient()
		{
			// Passes the fixed value 10485760 to the one-argument InitClient.
			InitClient(10485760);
		}

		static public void WriteToLog(string inMsg)
		{
			StreamWriter	logFile = GetLogFile();
			// Each message is followed by two line terminators, which leaves a blank line between
			// entries. Unless gV4NET_FlushLog is set, the text may stay in the StreamWriter
			// buffer.
			logFile.Write(inMsg);
			logFile.WriteLine();
			logFile.WriteLine();
			if (Globals.gV4NET_FlushLog)
				logFile.Flush();
		}//WriteToLog

		public static IVTable CopyCursorToNewTable(IVCursor inpSourceCursor, IVDatabase inpTargetDatabase, string inTargetTableName,
													EVStorageType inNewTableStorage)
		{
			// Defaults the final flag to true. The three-argument form also uses kDefault storage.
			return CopyCursorToNewTable(inpSourceCursor, inpTargetDatabase, inTargetTableName, inNewTableStorage, true);
		}

		public static IVTable CopyCursorToNewTable(IVCursor inpSourceCursor, IVDatabase inpTargetDatabase, string inTargetTableName)
		{
			return CopyCursorToNewTable(inpSourceCursor, inpTargetDatabase, inTargetTableName, EVStorageType.kDefault, true);
		}

        protected static StreamWriter mpLogFile = null;  

    }//class Valentina

}//namespace V4NET
