using LanraVia.Db;
using System;

namespace LanraVia.Gps
{
    /// <summary>
    /// How a GPS device is addressed. The type decides the format of IDevice.Source.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// In $qv$.dat content.
        /// is the Windows Drive Letter ex. "c:"
        /// </summary>
        DriveLetter,
        /// <summary>
        /// In $qv$.dat content.
        /// data is a wpd name, ex. "wpd://com.apple.ios.iphone/apps/..."
        /// </summary>
        WPD,
        /// <summary>
        /// In $qv$.dat content.
        /// data is a serialport, ex. "serialport://COM3/9600"
        /// </summary>
        Serial,
        /// <summary>
        /// Only QVM on registered Desktop Windows, see Docs/Windows/QVLogger/$qv$.dat.Example.xml
        /// no data
        /// </summary>
        USB,
        /// <summary>
        /// On all Desktop mediaportable devices
        /// Windows WPD
        /// Linux Android: libmtp sharedlibrary
        /// Android MTP
        /// data as guid
        /// </summary>
        Sensor,
        /// <summary>
        /// Windows internal GPS
        /// </summary>
        WindowsLocation
    }

    /// <summary>
    /// Describes one GPS source. Source is an object whose format depends on Devicetype, as listed
    /// above it.
    /// </summary>
    public interface IDevice
    {
        DeviceType Devicetype { get; set; }
        // wp7: "fs://name"
        // devicetype DriveLetter: source "E:"
        // devicetype WPD: source "wpd://..."
        // devicetype Sensor: source: "{GUID}" (PortableDevice Guid)
        // devicetype Windows: source "windows"
        // serial: "com1"
        object Source { get; set; }
        /// <summary>
        /// Display name of the device.
        /// </summary>
        string Name { get; set; }
    }

    //Compasssupport with external device gps not (Bluetooth/USB/Serial) and wp7
    public interface ICompassListener
    {
        /// <summary>
        /// Raised with true and magnetic north readings.
        /// </summary>
        event CompassNorthChangedDelegate NorthChanged;
        /// <summary>
        /// wp7 no compass
        /// </summary>
        bool HasCompass { get; }
        /// <summary>
        /// Write-only. Setting it starts or stops compass delivery.
        /// </summary>
        bool Active { set; }
    }
}
