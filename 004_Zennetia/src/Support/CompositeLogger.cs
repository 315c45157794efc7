/*
 * Forwards each log entry to a list of wrapped loggers and builds request-scoped copies of itself.
 * WriteEntry passes the same entry to every wrapped logger in list order. WithRequest creates one
 * RequestContext that all wrapped loggers share: the caller's request delegate is wrapped in a
 * DeferredValue, and each child receives a delegate that reads that deferred value instead of
 * calling the caller's delegate directly. The results go into a new CompositeLogger, and the
 * original instance and its list are left as they were.
 */
namespace Support {
    using System.Collections.Generic;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Diagnostics;
    
    /// <summary>
    /// A log that wraps multiple loggers.
    /// </summary>
    internal class CompositeLogger : AbstractLogger {
        
        /// <summary>
        /// The loggers.
        /// </summary>
        private System.Collections.Generic.List<Zennetia.SyraLor.Diagnostics.ILogger> loggers;
        
        /// <summary>
        /// Initializes a new instance of the CompositeLogger class.
        /// </summary>
        internal CompositeLogger(params Zennetia.SyraLor.Diagnostics.ILogger[] loggers) {
            // The params array is copied into a new list, so later changes to the caller's array
            // do not reach this logger; calling with no arguments gives an empty list, and
            // WriteEntry then does nothing.
            Loggers = new System.Collections.Generic.List<Zennetia.SyraLor.Diagnostics.ILogger>(loggers);
        }
        
        public System.Collections.Generic.List<Zennetia.SyraLor.Diagnostics.ILogger> Loggers {
            get {
                return this.loggers;
            }
            private set {
                this.loggers = value;
            }
        }
        
        /// <inheritdoc />
        public override void WriteEntry(Zennetia.SyraLor.Diagnostics.LogEntry entry) {
            // There is no try/catch here, so if one logger throws, the loggers after it do not
            // receive the entry.
            foreach (var log in this.Loggers) {
                log.WriteEntry(entry);
            }
        }
        
        /// <inheritdoc />
        public override Zennetia.SyraLor.Diagnostics.ILogger WithRequest(string requestId, Zennetia.SyraLor.Diagnostics.RequestStringDelegate req) {
            var context = new RequestContext();
            context.requestId = requestId;
            context.requestFunc = req;
            // InvokeRequest calls the caller's delegate; wrapping it here means it is not called
            // until a child reads the request string.
            context.lazyRequestId = new DeferredValue<string>(new Zennetia.SyraLor.Util.Function<string>(context.InvokeRequest));
            context.requestDelegate = new Zennetia.SyraLor.Diagnostics.RequestStringDelegate(context.GetLazyRequestId);
            // ConvertAll calls ApplyRequest on each logger in order and keeps that order in the
            // new composite.
            return new CompositeLogger(this.Loggers.ConvertAll(new System.Converter<Zennetia.SyraLor.Diagnostics.ILogger, Zennetia.SyraLor.Diagnostics.ILogger>(context.ApplyRequest)).ToArray());
        }
        
        /// <summary>
        /// Holds the state captured by the delegates built in WithRequest, shared by every child
        /// logger of one call.
        /// </summary>
        private sealed class RequestContext {
            
            public DeferredValue<string> lazyRequestId;
            
            public Zennetia.SyraLor.Diagnostics.RequestStringDelegate requestDelegate;
            
            public string requestId;
            
            public Zennetia.SyraLor.Diagnostics.RequestStringDelegate requestFunc;
            
            public string InvokeRequest() {
                return this.requestFunc();
            }
            
            public string GetLazyRequestId() {
                return this.lazyRequestId.Value;
            }
            
            public Zennetia.SyraLor.Diagnostics.ILogger ApplyRequest(Zennetia.SyraLor.Diagnostics.ILogger logger) {
                return logger.WithRequest(this.requestId, this.requestDelegate);
            }
        }
    }
}
