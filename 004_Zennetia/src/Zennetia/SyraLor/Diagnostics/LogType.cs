using System;

namespace Zennetia.SyraLor.Diagnostics
{
    /// <summary>
    /// Provides options meant to filter out certain log entries
    /// </summary>
    [Flags]
    public enum LogType
    {
        /// <summary>
        /// Takes no log types
        /// </summary>
        None = 0,
        /// <summary>
        /// The log entry is a trave log entr
        /// </summary>
        Trace = 0x00000001,
        /// <summary>
        /// The log entry is a debug log entry
        /// </summary>
        Debug = 0x00000002,
        /// <summary>
        /// The log entry is an info log entry
        /// </summary>
        Info  = 0x00000004,
        /// <summary>
        /// The log entry is a warning
        /// </summary>
        Warn  = 0x00000008,
        /// <summary>
        /// The log entry is an error
        /// </summary>
        Error = 0x00000010
    }
}
