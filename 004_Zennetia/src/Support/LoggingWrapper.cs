using System;
using Zennetia.SyraLor.Diagnostics;
namespace Support
{
	/// <summary>
	/// A proxy logger that adds the category to all log entries.
	/// </summary>
	internal class CategoryLogger : AbstractLogger
	{
		private ILogger logger;
		private string category;

		internal CategoryLogger(string category,ILogger logger)
		{
			this.logger = logger;
			this.category = category;
		}

		public override void WriteEntry(LogEntry entry)
		{
			// This Add the category to indicate where this message came from.
			if (entry.Category == null)
				entry.Category = category;
			logger.WriteEntry(entry);
		}
	}
	/// <summary>
	/// A proxy logger that adds the request id (and optionally request string) to all log entries.
	/// </summary>
	internal class RequestLogger2 : AbstractLogger
	{
		private ILogger logger;
		private string requestId;
		private string requestString;
		private Toggle mode;

		internal RequestLogger2(string requestId,RequestStringDelegate req,
				Toggle mode, ILogger logger) {
			this.logger = logger;
			this.requestId = requestId;
			// The delegate runs once, at construction. A null delegate throws at this point.
			this.requestString = req();
			this.mode = mode;
			// Logs the request string as an incoming entry straight away. In Enabled mode this
			// entry is held back like any other.
			Incoming(this.requestString);
		}
		
		public override void WriteEntry(LogEntry entry)
		{
			// If It's an error always log the details
			if (mode == Toggle.Enabled && 
			    (entry.LogType & Zennetia.SyraLor.Diagnostics.LogType.Error) != 0){
				mode = Toggle.Disabled;
			}
			if (mode == Toggle.Disabled)
			{
				// Values that are already set are kept, so an inner request logger's id wins.
				if (entry.RequestId == null)
					entry.RequestId = requestId;
				if (entry.RequestString == null)
					entry.RequestString = requestString;
				logger.WriteEntry(entry);
			}
		}
	}
	
	/// <summary>
	/// Allows a logging entry to only be logged if it contains a certain string.
	/// For instance to only log a request when a certain Order ID is being transported.
	/// </summary>
	internal class RequestStringFilterLogger : AbstractLogger
	{
		private ILogger logger;
		private string contains;
		
		internal RequestStringFilterLogger(string containsString,ILogger logger)
		{
			this.logger = logger;
			this.contains = containsString;
		}

		public override void WriteEntry(LogEntry entry)
		{
			string requestString = entry.RequestString;
			// An empty or null filter string lets every entry through. Entries with no
			// RequestString are dropped. The match is an ordinal, case-sensitive IndexOf.
			if (String.IsNullOrEmpty(contains) || (requestString != null && requestString.IndexOf(contains)>=0))
			{
				logger.WriteEntry(entry);
			}
		}
	}
	
	/// <summary>
	/// Allows the logger to filter messages that are specific to the LogType.
	/// </summary>
	internal class LogTypeFilterLogger : AbstractLogger
	{
		private ILogger logger;
		private LogType filter;

		internal LogType Filter
		{
			get { return filter; }
			set { filter = value; }
		}
		
		internal LogTypeFilterLogger(LogType filter,ILogger logger)
		{
			this.logger = logger;
			this.Filter = filter;
		}
		
		public override void WriteEntry(LogEntry entry)
		{
			// Filter is a bit mask, so it can combine several LogType flags. A Filter of zero
			// drops every entry.
			if ((entry.LogType & Filter) !=0){
				logger.WriteEntry(entry);
			}
		}
	}
	
	/// <summary>
	/// Filter a message by a custom delegate.
	/// </summary>
	internal class PredicateLogger : AbstractLogger
	{
		private ILogger logger;
		private Predicate<LogEntry> filter;

		internal PredicateLogger(Predicate<LogEntry> filter,ILogger logger)
		{
			this.logger = logger;
			this.filter = filter;
		}
		
		public override void WriteEntry(LogEntry entry)
		{
			// A null filter throws a NullReferenceException on the first write, not at
			// construction.
			if (filter(entry))
			{
				logger.WriteEntry(entry);
			}
		}
	}
}
