/*
 * Flag values for diagnostic events; combine them with | to query several kinds at once.
 */
using System;

namespace LanraVia.Diagnose
{
    [Flags()]
    public enum EventType
    {
        None = 0,
        Info = 0x1,
        Warning = 0x2,
        Error = 0x4,
        Auto = 0x20,
        ET_Debug = 0x40,
    }
}
