namespace Zennetia.SyraLor.Diagnostics {
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A log that records all entries.
    /// </summary>
    public class CaptureLog : IDisposable {
        
        /// <summary>
        /// The log event handler.
        /// </summary>
        private LogEventHandler handler;
        
        /// <summary>
        /// The logger instance subscribed to, if any.
        /// </summary>
        private Zennetia.SyraLor.Diagnostics.EventLogger logger;
        
        /// <summary>
        /// The entries.
        /// </summary>
        private System.Collections.Generic.List<LogEntry> entries = new System.Collections.Generic.List<LogEntry>();
        
        /// <summary>
        /// Initializes a new instance of the CaptureLog class
        /// for the static Log class.
        /// </summary>
        public CaptureLog() {
            // The handler is kept in a field so Dispose unsubscribes the same delegate that was
            // added.
            this.handler = new LogEventHandler(this.StoreEntry);
            // Until Dispose runs, the static event keeps this instance and every captured entry
            // reachable.
            Zennetia.SyraLor.Diagnostics.Log.LogEvent += this.handler;
        }
        
        /// <summary>
        /// Initializes a new instance of the CaptureLog class for a
        /// given logger instance.
        /// </summary>
        internal CaptureLog(Zennetia.SyraLor.Diagnostics.EventLogger logger) {
            this.handler = new LogEventHandler(this.StoreLoggerEntry);
            this.logger = logger;
            logger.LogEvent += this.handler;
        }
        
        /// <summary>
        /// Gets the list of captured entries.
        /// </summary>
        public System.Collections.Generic.IList<Zennetia.SyraLor.Diagnostics.LogEntry> Entries {
            // Returns the live list, not a copy. Entries added later appear in it, and callers can
            // change it.
            get {
                return this.entries;
            }
        }
        
        /// <inheritdoc />
        public void Dispose() {
            // Only the internal constructor sets logger, so null means this instance subscribed to
            // the static Log event. Captured entries stay available after Dispose.
            if (this.logger != null) {
                this.logger.LogEvent -= this.handler;
            }
            else {
                Zennetia.SyraLor.Diagnostics.Log.LogEvent -= this.handler;
            }
        }
        
        /// <summary>
        /// Store an entry.
        /// </summary>
        private void StoreEntry(Zennetia.SyraLor.Diagnostics.LogEntry entry) {
            this.entries.Add(entry);
        }
        
        /// <summary>
        /// Store an entry.
        /// </summary>
        private void StoreLoggerEntry(Zennetia.SyraLor.Diagnostics.LogEntry entry) {
            this.entries.Add(entry);
        }
    }
}
