using System;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// These flags are passed in GpsData.flags to indicate which fields in the
    /// GpsData struct are valid. Note that flags that are not set are not the
    /// same as invalid precision.
    /// </summary>
    [Flags]
    public enum GpsQualityIndicators
    {
        /// <summary>
        /// No GPS quality information available.
        /// </summary>
        None = 0,
        /// <summary>
        /// Number of satellites is available and valid.
        /// </summary>
        NumSats = 1,
        /// <summary>
        /// Fix Mode is available and valid.
        /// </summary>
        Mode = 2,
        /// <summary>
        /// Horizontal Dilution of Position available and valid.
        /// </summary>
        hdop = 4,
        /// <summary>
        /// Position Dilution of Position available and valid.
        /// </summary>
        pdop = 8,
        /// <summary>
        /// Vertical Dilution of Position available and valid.
        /// </summary>
        vdop = 16
    }
}
