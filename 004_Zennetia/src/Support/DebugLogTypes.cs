using System;
using System.Runtime.InteropServices;

namespace Support
{
    /// <summary>
    /// The native debug log hook: the engine calls the callback with the kind of a message and
    /// its zero-terminated UTF-8 text.
    /// </summary>
    internal static class DebugLogTypes
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DebugLogCallback(int logType, IntPtr message);
    }
}
