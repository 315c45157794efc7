using System;

namespace Zennetia.SyraLor.Diagnostics
{
    /// <summary>
    /// Represents an interface for od classes that want to take log entries and perform output on those entries.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Retrieves a logger for the specified category, if one doesn't exist, one is created
        /// </summary>
        ILogger WithCategory(string category);
        /// <summary>
        /// Gives a logger tied to a request; req is called to produce the request text when it is
        /// needed.
        /// </summary>
        ILogger WithRequest(string requestId, RequestStringDelegate req);
        /// <summary>
        /// Createss and writes a log entry with the specifies exception and a message that represents that it was logged from LogException
        /// </summary>
        void LogException(Exception ex);
        /// <summary>
        /// Creates and writes a new log entry of with the specified exception and message
        /// </summary>
        void LogException(Exception ex, string message, params object[] formatArgs);
        /// <summary>
        /// Creates a writes a log entry of type trace
        /// </summary>
        void Trace(string message, params object[] formatArgs);
        /// <summary>
        /// Each level below writes one entry of the matching log type.
        /// </summary>
        void Debug(string message, params object[] formatArgs);
        void Info(string message, params object[] formatArgs);
        /// <summary>
        /// Incoming and Outgoing mark entries with a LogDirection rather than a LogType.
        /// </summary>
        void Incoming(string message, params object[] formatArgs);
        void Outgoing(string message, params object[] formatArgs);
        void Warn(string message, params object[] formatArgs);
        void Error(string message, params object[] formatArgs);
        /// <summary>
        /// Creates a writes a log entry with a custom entry
        /// </summary>
        void WriteEntry(LogEntry entry);
    }
}
