/*
 * Builds timestamped log entries, turns them into text and sends them through a logger base class
 * whose convenience methods all end in one abstract WriteEntry. The LogEntry factory methods set
 * the type, message and direction. The AbstractLogger methods call those factories and pass the
 * result to WriteEntry, and each subclass decides where the entry goes: nowhere, into size-limited
 * rolling files, or out through an event. WithCategory and WithRequest wrap the current logger in
 * proxies that fill in entry fields before forwarding. FileLogger opens a file when constructed
 * and, inside a lock, checks sizes from time to time to start a new file or delete older ones.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using System.Security.Principal;
using System.ComponentModel;
using System.Web;
using System.Reflection;
using Support;

namespace Zennetia.SyraLor.Diagnostics
{
	public class LogEntry
	{
		private static readonly string newLine = Environment.NewLine;
		public DateTime Time { get; internal set; }
		public LogType LogType { get; internal set; }
		public LogDirection Direction { get; internal set; }
		public string Category { get; internal set; }
		public int ManagedThreadId { get; internal set; }
		public string RequestId { get; internal set; }
		public string RequestString { get; internal set; }
		public string Message { get; internal set; }
		public Exception Exception { get; internal set; }
		
		/// <summary>
		/// Time and thread id are captured here, so they record when and on which thread the entry
		/// was created, not when a logger writes it.
		/// </summary>
		internal LogEntry(LogType LogType)
		{
			this.LogType = LogType;
			Time = DateTime.UtcNow;
			ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
		}
		internal static LogEntry CreateError(Exception e)
		{
			return new LogEntry(LogType.Error){
				Exception = e	
			};
		}
		internal static LogEntry CreateError(Exception e,string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Error){
				Exception = e,
				Message = CreateMessage(message,formatArgs)
			};
		}
		internal static LogEntry CreateTrace(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Trace){
				Message = CreateMessage(message,formatArgs)
			};
		}
		internal static LogEntry CreateDebug(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Debug){
				Message = CreateMessage(message,formatArgs)
			};
		}
		internal static LogEntry CreateInfo(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Info){
				Message = CreateMessage(message,formatArgs)
			};
		}
		/// <summary>
		/// Incoming and outgoing entries are plain Info entries; only Direction sets them apart,
		/// and ToString shows it as the line prefix.
		/// </summary>
		internal static LogEntry CreateIncoming(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Info){
				Message = CreateMessage(message,formatArgs),
				Direction = LogDirection.Incoming
			};
		}
		internal static LogEntry CreateOutgoing(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Info){
				Message = CreateMessage(message,formatArgs),
				Direction = LogDirection.Outgoing
			};
		}
		internal static LogEntry CreateWarn(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Warn){
				Message =  CreateMessage(message,formatArgs)
			};
		}
		internal static LogEntry CreateErrorMessage(string message,params object[] formatArgs)
		{
			return new LogEntry(LogType.Error){
				Message = CreateMessage(message,formatArgs)
			};
		}
		/// <summary>
		/// With no format arguments the message is returned unchanged, so braces in it are never
		/// parsed; "count {x}" with no arguments stays as is, while string.Format would reject it.
		/// </summary>
		private static string CreateMessage(string message, object[] formatArgs)
		{
			return formatArgs.Length == 0 ? message : string.Format(message,formatArgs);
		}

		/// <summary>
		/// Produces one line: direction prefix, sortable "s" time, thread id, the request id and
		/// category when set, " - ", message, exception text and a final newline. RequestString is
		/// not written here.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// None gives "----", Incoming gives "<<<<" and every other value gives ">>>>".
			string prefix = Direction == LogDirection.None ? "----" : Direction == LogDirection.Incoming ? "<<<<" : ">>>>";
			sb.Append(prefix);
			sb.Append(" ");
			sb.Append(Time.ToString("s"));
			sb.Append(" ");
			sb.Append(ManagedThreadId);
			if (RequestId != null) {
				sb.Append(" ");
				sb.Append(RequestId);
			}
			if (Category != null) {
				sb.Append(" ");
				sb.Append(Category);
			}
			sb.Append(" - ");
			if (Message != null)
			{
				sb.Append(Message);
				// A newline separates the message from the exception text only when both are
				// present.
				if (Exception != null)
				{
					sb.Append(newLine);
				}
			}
			sb.Append(GetExceptionString());
			sb.Append(newLine);
			return sb.ToString();
		}
		/// <summary>
		/// Walks the InnerException chain outward to inward and also lists each loader exception of
		/// a ReflectionTypeLoadException. Returns an empty string when there is no exception.
		/// </summary>
		public string GetExceptionString()
		{
			StringBuilder sb = new StringBuilder();
			if (Exception != null)
			{
				Exception ex = Exception;
				while (ex != null)
				{
					sb.Append(ex);
					if (ex is ReflectionTypeLoadException) {
						foreach (Exception lex in ((ReflectionTypeLoadException)ex).LoaderExceptions){
							sb.Append(string.Format("Load exception: {0}",lex));
						}
					}
					// Newlines go only between links of the chain; ToString adds the final one.
					if (ex.InnerException != null)
					{
						sb.Append(newLine);
					}
					ex = ex.InnerException;
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// ILogger defines the diagnostic logger functionality.
	/// It allows for entries to be written in various severity levels.
	/// </summary>
	public abstract class AbstractLogger : ILogger
	{
		
		protected AbstractLogger() {}
		/// <summary>
		/// Proxies only fill a category that is still null, and entries pass through the outermost
		/// proxy first. With logger.WithCategory("A").WithCategory("B"), entries get "B" and the
		/// "A" proxy leaves it.
		/// </summary>
		public virtual ILogger WithCategory(string category) {
			return new CategoryLogger(category,this);
		}
		/// <summary>
		/// Building the proxy calls the delegate once and at once writes the request string as an
		/// Incoming entry. In Disabled mode the proxy forwards every entry with the request fields
		/// filled.
		/// </summary>
		public virtual ILogger WithRequest(string requestId, RequestStringDelegate req) {
			return new RequestLogger2(requestId,req,Toggle.Disabled, this);
		}
		/// <summary>
		/// Every helper below builds an entry and hands it here, so overriding this single method
		/// defines where all output goes.
		/// </summary>
		public abstract void WriteEntry(LogEntry entry);

		public void LogException(System.Exception ex)
		{
			WriteEntry(LogEntry.CreateError(ex));
		}
		public void LogException(System.Exception ex, string message, params object[] formatArgs)
		{
			WriteEntry(LogEntry.CreateError(ex,message,formatArgs));
		}
		public void Trace(string message, params object[] formatArgs) {
			WriteEntry(LogEntry.CreateTrace(message,formatArgs));
		}
		public void Debug(string message, params object[] formatArgs)
		{
			WriteEntry(LogEntry.CreateDebug(message,formatArgs));
		}
		public void Info(string message,params object[] formatArgs)
		{
			WriteEntry(LogEntry.CreateInfo(message,formatArgs));
		}
		public void Incoming(string message, params object[] formatArgs) {
			WriteEntry(LogEntry.CreateIncoming(message,formatArgs));
		}
		public void Outgoing(string message, params object[] formatArgs) {
			WriteEntry(LogEntry.CreateOutgoing(message,formatArgs));
		}
		public void Warn(string message,params object[] formatArgs)
		{
			WriteEntry(LogEntry.CreateWarn(message,formatArgs));
		}
		public void Error(string message,params object[] formatArgs)
		{
			WriteEntry(LogEntry.CreateErrorMessage(message,formatArgs));
		}
		
	}

	/// <summary>
	/// NullLogger allows the logging diagnostics to be completely disabled.
	/// Should be negligible in performance impact.
	/// </summary>
	public class NullLogger : AbstractLogger
	{
		public NullLogger()
		{
		}
		
		/// <summary>
		/// Drops every entry.
		/// </summary>
		public override void WriteEntry(LogEntry entry)
		{
		}
	}

	/// <summary>
	/// FileLogger logs diagnostic information to a file.
	/// </summary>
	public class FileLogger : AbstractLogger
	{

		private const int kMegabyte = 1024*1024;
		/// <summary>
		/// Limits the directory and file size queries to at most one per minute of writing instead
		/// of one per entry.
		/// </summary>
		private readonly TimeSpan logSizeCheckInterval = TimeSpan.FromMinutes(1);
		/// <summary>
		/// MinValue makes the very first write run a size check.
		/// </summary>
		private DateTime lastSizeCheck = DateTime.MinValue;
		
		private readonly string mFilename;
		// In MB
		private readonly float mSizeThreshold ;
		// In MB
		private readonly float mOldSizeThreshold;
		private readonly bool mVerbose;
		private StreamWriter mLogFile;
		private string mCurrentLogFile;
		
		/// <summary>
		/// float.MaxValue thresholds can never be exceeded, so these loggers never rotate or trim.
		/// </summary>
		public FileLogger(string filename) : this(filename,float.MaxValue,float.MaxValue)
		{}
		public FileLogger(string filename, float sizeThreshold, float oldSizeThreshold)
			: this(filename,sizeThreshold,oldSizeThreshold,false)
		{ }
		public FileLogger(string filename,bool verbose) : this(filename,float.MaxValue,float.MaxValue,verbose)
		{}
		public FileLogger(string filename, float sizeThreshold, float oldSizeThreshold, bool verbose)
		{
			// A full path makes GetDirectoryName return a real directory even for a bare file
			// name.
			mFilename = Path.GetFullPath(filename);
			mSizeThreshold = sizeThreshold;
			mOldSizeThreshold = oldSizeThreshold;
			mVerbose = verbose;
			OpenLogFile();
		}

		/// <summary>
		/// Closes any current writer, ignoring errors, and builds a new name from the base name, a
		/// UTC "_yyMMdd_HHmmss" stamp and the extension. If that name is taken, "_1", then "_2" and
		/// so on are appended. On any failure mLogFile stays null and WriteEntry writes nothing.
		/// </summary>
		internal void OpenLogFile()
		{
			if (mLogFile != null)
			{
				try
				{
					mLogFile.Close();
				}
				catch (Exception) { }
				mLogFile = null;
			}
			try
			{
				// Open the Log
				string directory = Path.GetDirectoryName(mFilename);
				string extension = Path.GetExtension(mFilename);

				Directory.CreateDirectory(directory);
				int suffix = -1;
				string prefix = Path.GetFileNameWithoutExtension(mFilename) + DateTime.UtcNow.ToString("_yyMMdd_HHmmss");
				string filename;
				do
				{
					suffix++;
					if (suffix != 0)
						filename = string.Format("{0}_{1}{2}", prefix, suffix, extension);
					else
						filename = string.Format("{0}{1}", prefix, extension);
					mCurrentLogFile = Path.Combine(directory, filename);
				} while (File.Exists(mCurrentLogFile));

				// Opened for append with AutoFlush, so each Write reaches the file at once.
				mLogFile = new StreamWriter(mCurrentLogFile,true,System.Text.Encoding.UTF8);
				mLogFile.AutoFlush = true;
				// Goes through WriteEntry, so it is the first line of each new file. When rotation
				// calls this inside WriteEntry's lock, the same thread can enter the lock again,
				// so it does not block itself.
				Info("Opened log (Version {0})",Settings.Version);
			}
			catch (Exception) {}
		}
		
		public override void WriteEntry(LogEntry entry)
		{
			try {
				if (mLogFile != null) {
					string text = entry.ToString();
					// Without verbose mode, Trace entries are dropped.
					if (!mVerbose && entry.LogType == LogType.Trace) {
						return;
					}
					lock (this) {
						mLogFile.Write(text);
						if (DateTime.UtcNow - lastSizeCheck > logSizeCheckInterval) {
							lastSizeCheck = DateTime.UtcNow;
							// The directory is trimmed first, then the current file is checked.
							// With sizeThreshold 10 and a 10.5 MB file, a new file is opened.
							if (CurrentLogDirectorySize > mOldSizeThreshold) {
								TrimLogs();
							}
							float logSize = ToMBytes(new FileInfo(mCurrentLogFile).Length);
							if (logSize > mSizeThreshold) {
								OpenLogFile();
							}
						}
					}
				}
			} catch (Exception) {
				
			}
		}

		private float ToMBytes(float bytes){
			return bytes / kMegabyte;
		}

		/// <summary>
		/// The pattern is the base name, "*" and ".log" whatever the configured extension is, so
		/// "app.log" matches "app*.log".
		/// </summary>
		private string[] GetLogFiles() {
			return Directory.GetFiles(Path.GetDirectoryName(mFilename),
					Path.GetFileNameWithoutExtension(mFilename) + "*" + ".log");
		}

		/// <summary>
		/// Runs only when the total limit exceeds the per-file limit. Deletes files oldest first by
		/// creation time, skips the current file, and stops as soon as the recomputed total falls
		/// below the limit.
		/// </summary>
		private void TrimLogs()
		{
			if (mOldSizeThreshold > mSizeThreshold)
			{
				var files = GetLogFiles();
				Array.Sort(files,(x,y) => File.GetCreationTime(x).CompareTo(File.GetCreationTime(y)));
				foreach (var file in files)
				{
					if (file != mCurrentLogFile)
					{
						File.Delete(file);
						if (CurrentLogDirectorySize < mOldSizeThreshold) {
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The total includes the file being written.
		/// </summary>
		private float CurrentLogDirectorySize {
			get {
				float size = 0;
				foreach (string file in GetLogFiles()) {
					var fileInfo = new FileInfo(file);
					size += ToMBytes(fileInfo.Length);
				}
				return size;
			}
		}
	}
	/// <summary>
	/// EventLogger allows an eventhandler to register for delegate dispatch of
	/// diagnostic entries.
	/// </summary>
	public class EventLogger : AbstractLogger
	{
		public event LogEventHandler LogEvent;

		public EventLogger() { }

		public override void WriteEntry(LogEntry entry)
		{
			// Copying to a local first means a handler removed between the null check and the call
			// cannot cause a null invocation.
			LogEventHandler logEvent = LogEvent;
			if (logEvent != null) {
				logEvent(entry);
			}
		}
	}
}
