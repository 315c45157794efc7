using System;
using System.Runtime.InteropServices;
using Support;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// The device state the Windows CE GPS intermediate driver reports (GPSGetDeviceState's
    /// GPS_DEVICE record): its service state and when it last received data, read from the
    /// buffer the driver filled.
    /// </summary>
    internal class GpsAlmanac
    {
        /// <summary>Bytes of the record: four DWORDs, a FILETIME and 16 + 16 + 64 UTF-16 characters.</summary>
        internal const int StructureSize = 4 * 4 + 8 + (16 + 16 + 64) * 2;

        internal GpsAlmanac(IntPtr record)
        {
            ServiceState = (ResponseStatus)Marshal.ReadInt32(record, 8);
            DeviceState = Marshal.ReadInt32(record, 12);
            LastDataReceived = DateTime.FromFileTimeUtc(Marshal.ReadInt64(record, 16));
            FriendlyName = Marshal.PtrToStringUni(record + 24 + (16 + 16) * 2, 64).TrimEnd('\0');
        }

        /// <summary>State of the driver's service; Pending (1) means it is on.</summary>
        internal ResponseStatus ServiceState { get; private set; }

        /// <summary>State of the GPS hardware.</summary>
        internal int DeviceState { get; private set; }

        /// <summary>When the driver last received data from the device.</summary>
        internal DateTime LastDataReceived { get; private set; }

        /// <summary>The device's name.</summary>
        internal string FriendlyName { get; private set; }
    }
}
