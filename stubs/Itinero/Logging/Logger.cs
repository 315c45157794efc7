// Stand-in for Itinero.Logging (Itinero is not served): where the graph builder and router send
// their log lines; nothing is written unless a LogAction is set.
using System;

namespace Itinero.Logging
{
    public static class Logger
    {
        /// <summary>
        /// origin, level ("information", "warning", ...), message.
        /// </summary>
        public static Action<string, string, string> LogAction { get; set; }

        public static void Log(string origin, string level, string message)
        {
            LogAction?.Invoke(origin, level, message);
        }
    }
}
