namespace Zennetia.SyraLor.Diagnostics
{
    /// <summary>
    /// Provides options meant to filter out certain log entries
    /// </summary>
    public enum LogDirection
    {
        /// <summary>
        /// The log entry is no direction
        /// </summary>
        None,
        /// <summary>
        /// The log entry is an incount entry (as apposed to an outgoing one)
        /// </summary>
        Incoming,
        /// <summary>
        /// The log entry is an outgoing log entry (as apposed to an incounting one)
        /// </summary>
        Outgoing
    }
}
