using System.Runtime.CompilerServices;

namespace V4NET
{
	/// <summary>
	/// Settings shared by the whole wrapper: the log flush flag, the log level and the client cache size.
	/// </summary>
	public static class Globals
	{
		public static bool gV4NET_FlushLog = false;
		public static EVDebugLevel gDebugLevel = EVDebugLevel.kLogNothing;
		public static int gClientCacheSize;

		/// <summary>Logs the return of a wrapper call when the log level asks for function calls.</summary>
		public static void log_return([CallerMemberName] string inFunction = null)
		{
			if (gDebugLevel >= EVDebugLevel.kLogFunctions)
				Valentina.WriteToLog("return from " + inFunction);
		}
	}
}
