using System;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Time Unit for time-based statistics (according to SAE-J1939 and SAE-J1587)
    /// </summary>
    public enum TimeUnit : int
    {
        /// <summary>
        /// Seconds
        /// </summary>
        SECOND = 0x00010000,
        /// <summary>
        /// Minutes
        /// </summary>
        MINUTE = 0x00020000,
        /// <summary>
        /// Hours
        /// </summary>
        HOUR   = 0x00040000
    }
}
