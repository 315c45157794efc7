/*
 * Static logging facade over one shared EventLogger created when the type initializes. Each
 * logging method and the LogEvent subscription forward to that instance unchanged. The legacy
 * events wrap each caller's delegate in a LogEventHandler that filters entries by LogType and
 * exception. Per-event dictionaries keep those wrappers, so the same wrapper can later be detached
 * from LogEvent. The legacy methods map old names onto Info, Warn, Error and LogException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zennetia.SyraLor.Diagnostics {
    /// <summary>
    /// Logging functions for apps.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Every static method and subscription goes to this single instance, so all users of Log
        /// share one set of LogEvent subscribers.
        /// </summary>
        static readonly EventLogger DefaultEventLogger = new EventLogger();

        /// <summary>
        /// Subscribing here attaches the handler directly to the shared logger's event, so it
        /// receives every entry of every type.
        /// </summary>
        public static event LogEventHandler LogEvent
        {
            add { DefaultEventLogger.LogEvent += value; }
            remove { DefaultEventLogger.LogEvent -= value; }
        }

        public static ILogger Logger
        {
            get { return DefaultEventLogger; }
        }
        
        /// <summary>
        /// Returns whatever EventLogger.WithCategory builds from the shared instance.
        /// </summary>
        public static ILogger WithCategory(string category)
        {
            return DefaultEventLogger.WithCategory(category);
        }

        public static void LogException(Exception ex)
        {
            DefaultEventLogger.LogException(ex);
        }

        public static void LogException(Exception ex, string message, params object[] formatArgs)
        {
            DefaultEventLogger.LogException(ex, message, formatArgs);
        }

        public static void Trace(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Trace(message, formatArgs);
        }
        
        public static void Debug(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Debug(message, formatArgs);
        }
        
        public static void Info(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Info(message, formatArgs);
        }

        public static void Incoming(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Incoming(message, formatArgs);
        }

        public static void Outgoing(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Outgoing(message, formatArgs);
        }
        
        public static void Warn(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Warn(message, formatArgs);
        }
        
        public static void Error(string message, params object[] formatArgs)
        {
            DefaultEventLogger.Error(message, formatArgs);
        }

        #region Legacy Event Handlers 

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public delegate void LogDelegate(string message);

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public delegate void ExceptionLogDelegate(string message, Exception exception);

        /// <summary>
        /// Each subscription creates a new wrapper lambda, so unsubscribing needs the same
        /// instance; these maps take the caller's delegate to its wrapper.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static readonly Dictionary<LogDelegate, LogEventHandler> logNotifcationDelegates = new Dictionary<LogDelegate, LogEventHandler>();
        
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static readonly Dictionary<LogDelegate, LogEventHandler> statusNotifcationDelegates = new Dictionary<LogDelegate, LogEventHandler>();

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static readonly Dictionary<LogDelegate, LogEventHandler> warningNotifcationDelegates = new Dictionary<LogDelegate, LogEventHandler>();

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static readonly Dictionary<LogDelegate, LogEventHandler> errorNotifcationDelegates = new Dictionary<LogDelegate, LogEventHandler>();

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static readonly Dictionary<ExceptionLogDelegate, LogEventHandler> exceptionNotifcationDelegates = new Dictionary<ExceptionLogDelegate, LogEventHandler>();

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static void AddHandler<TDelegate>(TDelegate handler, Dictionary<TDelegate, LogEventHandler> dictionary, LogEventHandler eventHandler) {
            // Locking the dictionary keeps the membership check, the insert and the event attach
            // together when threads subscribe at once.
            lock(dictionary) {
                // A delegate that is already registered is ignored, so subscribing it twice
                // delivers each message once, and one removal fully detaches it.
                if (dictionary.ContainsKey(handler))
                    return;

                dictionary[handler] = eventHandler;
                LogEvent += eventHandler;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        static void RemoveHandler<TDelegate>(TDelegate handler, Dictionary<TDelegate, LogEventHandler> dictionary)
        {
            lock (dictionary) {
                LogEventHandler eventHandler;
                // Removing a delegate that was never added, or was already removed, does nothing.
                if (dictionary.TryGetValue(handler, out eventHandler)) {
                    dictionary.Remove(handler);
                    LogEvent -= eventHandler;
                }
            }
        }	
	
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static event LogDelegate VerboseNotification
        {
            add { AddHandler(value, logNotifcationDelegates, e => {
                // Passes on entries whose type has the Trace or Debug bit set; only the message
                // text reaches the legacy delegate.
                if ((e.LogType & (LogType.Trace | LogType.Debug)) != 0)
                    value(e.Message);
            }); }
            remove { RemoveHandler(value, logNotifcationDelegates); }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static event LogDelegate StatusNotification
        {
            add { AddHandler(value, statusNotifcationDelegates, e => {
                // Only entries with the Info bit reach status subscribers, which is what LogStatus
                // produces through Info.
                if ((e.LogType & LogType.Info) != 0)
                    value(e.Message);
            }); }
            remove {  RemoveHandler(value, statusNotifcationDelegates); }

        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static event LogDelegate WarningNotification
        {
            add { AddHandler(value, warningNotifcationDelegates, e => {
                if ((e.LogType & LogType.Warn) != 0)
                    value(e.Message);
            }); }
            remove { RemoveHandler(value, warningNotifcationDelegates); }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static event LogDelegate ErrorNotification
        {
            add { AddHandler(value, errorNotifcationDelegates, e => {
                // Error entries carrying an exception are left out here and go to
                // ExceptionNotification instead. For example, an Error entry with a non-null
                // exception reaches only exception subscribers, and an Error entry with no
                // exception reaches only error subscribers.
                if ((e.LogType & LogType.Error) != 0 && e.Exception == null)
                    value(e.Message);
            }); }
            remove { RemoveHandler(value, errorNotifcationDelegates); }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static event ExceptionLogDelegate ExceptionNotification
        {
            add { AddHandler(value, exceptionNotifcationDelegates, e => {
                // Entries of any other type with an exception are not delivered, because the Error
                // bit must also be set.
                if ((e.LogType & LogType.Error) != 0 && e.Exception != null)
                    value(e.Message, e.Exception);
            });  }
            remove { RemoveHandler(value, exceptionNotifcationDelegates); }
        }
        
#region Legacy Methods
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static void LogStatus(string msg, params object[] args) {
            Info(msg, args);
        }
	
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static void LogWarning(string msg, params object[] args) {
            Warn(msg, args);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static void LogError(string msg, params object[] args) {
            Error(msg, args);
        }

        /// <summary>
        /// Argument order is reversed from the newer overload: the message comes first and is
        /// forwarded as the format string with no format arguments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        public static void LogException(string msg, Exception ex) {
            LogException(ex, msg);
        }
#endregion

#endregion
    }
}
