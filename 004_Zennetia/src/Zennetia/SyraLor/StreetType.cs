using System;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Defines the different types of streets possible
    /// </summary>
    [Flags]
    public enum StreetType
    {
        /// <summary>
        /// Super highways
        /// </summary>
        SUPER_HWY   = 0x01,
        /// <summary>
        /// Major highways
        /// </summary>
        MJR_HWY     = 0x02,
        /// <summary>
        /// Secondary highways
        /// </summary>
        SEC_HWY     = 0x04,
        /// <summary>
        /// Arterial roads
        /// </summary>
        ART_RDS     = 0x08,
        /// <summary>
        /// Streets
        /// </summary>
        STREETS     = 0x10,
        /// <summary>
        /// All of the street types
        /// </summary>
        ALL         = 0xFF
    }

}
