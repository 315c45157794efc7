namespace Zennetia.SyraLor.Diagnostics
{
    /// <summary>
    /// Notifies whenever a log entry is written
    /// </summary>
    public delegate void LogEventHandler(LogEntry ev);
}
