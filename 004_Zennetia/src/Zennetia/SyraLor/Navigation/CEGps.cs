/*
 * Reads positions from the native GPS API on a background polling thread and exposes the latest
 * fix, quality and timing through Position and the Update event. ConstructGPS chooses the source:
 * this class when the native service reports Pending, otherwise an NMEA reader on the first serial
 * port that emits an RMC sentence, otherwise a fixed position at 0,0. Creating a CEGps calls
 * PowerUp, which opens the device, loads any saved almanac and starts the poll loop. PowerDown,
 * Close and Dispose stop that loop and close the device handle. The poll loop and the Position
 * getter share the last-fix fields under updateLock.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Support;

namespace Zennetia.SyraLor.Navigation
{
    public class CEGps : IGps, IDisposable
    {

        #region Interop for libraries
        [DllImport("gpsapi", EntryPoint = "GPSOpenDevice")]
        private static extern IntPtr GPSOpenDevice(IntPtr ahPosChangeEvent,
            IntPtr ahDeviceStateChangeEvent, IntPtr pcsDeviceName, uint dwFlags);

        [DllImport("gpsapi", EntryPoint = "GPSGetPosition")]
        unsafe private static extern uint GPSGetPosition(IntPtr hGPSDevice, MapMetadata* pGPSPosition, 
            uint dwMaxDataAge, uint dwFlags);

        [DllImport("gpsapi", EntryPoint = "GPSCloseDevice")]
        private static extern uint GPSCloseDevice(IntPtr hGPSDevice);

        [DllImport("gpsapi.dll", EntryPoint = "GPSGetDeviceState")]
        private static extern int GPSGetDeviceState(IntPtr pGPSDevice);

    

        [DllImport("coredll", EntryPoint = "DeviceIoControl")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode,
		    byte[] lpInBuffer, uint nInBufferSize, byte[] lpOutBuffer, uint nOutBufferSize,
		    ref uint lpBytesReturned,IntPtr lpOverlapped);

        [DllImport("coredll", EntryPoint = "GetLastError")]
        private static extern uint GetLastError();
        #endregion
        #region ERROR CODES
        private const uint ERROR_GPS_CORRUPTED_INI_FILE = 0;
        private const uint ERROR_GPS_RX_TEST_FAILED = 0;
        private const uint ERROR_GPS_BAD_COMM_PORT = 263;
        private const uint ERROR_GPS_FRIENDLYNAME_TOO_LARGE= 1;
        private const uint ERROR_GPS_RESULT_BUFFER_TOO_SMALL= 2;
        private const uint ERROR_GPS_EMPTY_FRIENDLY_NAME= 4;
        private const uint ERROR_GPS_DRIVER_PERF_DATA_UNAVAILABLE= 8;
        private const uint  ERROR_GPS_BAD_DRIVER= 16;
        private const uint ERROR_GPS_MEMORY_ALLOCATION= 32;
        private const uint ERROR_GPS_SERVICE_NOT_RUNNING= 64;
        private const uint ERROR_GPS_DEVICE_IO_NOT_SUPPORTED= 128;
        private const uint ERROR_GPS_COULD_NOT_REGISTER_FOR_PORT_EVENTS= 256;
        private const uint ERROR_GPS_PERF_COMMUNICATION_FAILURE= 512;
        private const uint ERROR_GPS_FIRMWARE_INSTALLATION_FAILED= 1024;
        private const uint ERROR_GPS_FIRMWARE_INVALID_FILE_VERSION= 2048;
        private const uint ERROR_GPS_FIRMWARE_INVALID_FILE= 4096;

        private const uint ERROR_GPS_PERF_DATA_NO_MODE_SELECTED= 8192;

        private const uint ERROR_GPS_TEST_REQUIRES_SAME_PORT= 16384;

        private const uint ERROR_GPS_INACTIVE_PORT= 32768;

        private const uint ERROR_GPS_INVALID_PARAMETERS= 65536;
        private const uint ERROR_GPS_STORE_CORRUPTED= 131072;

        #endregion
        private IntPtr hGpsDevice;
        public bool Bad;
        private object updateLock = new object();
        /// <summary>
        /// For device type 263 and function 2 with zero method and access, the code is
        /// 263&lt;&lt;16 | 2&lt;&lt;2 = 17235968 + 8 = 17235976. The setter code below uses
        /// function 3, giving 17235980.
        /// </summary>
        uint Get_GPS_ALMANAC_DATA_filestruct = CTL_CODE(263, 2, 0, 0);
        uint Set_GPS_ALMANAC_DATA_filestruct = CTL_CODE(263, 3, 0, 0);

        public CEGps()
        {
            PowerUp();
        }

        /// <summary>
        /// Fills the first two 32-bit slots of a zeroed buffer (1, then the structure size) before
        /// handing it to GPSGetDeviceState. It returns null on any nonzero result. The GpsAlmanac
        /// is built while the buffer is still pinned by the fixed block.
        /// </summary>
        private static unsafe GpsAlmanac GetDeviceState()
        {
            GpsAlmanac size = null;
            fixed (byte* pSize = new byte[GpsAlmanac.StructureSize])
            {
                var pBytes = new IntPtr(pSize);
                Marshal.WriteInt32(pBytes, 1);
                Marshal.WriteInt32(pBytes, 4, GpsAlmanac.StructureSize);

                int result = GPSGetDeviceState(pBytes);
                if (result == 0)
                    size = new GpsAlmanac(pBytes);
            }
            return size;
        }
        /// <summary>
        /// Exceptions from the native state query are swallowed, so a missing GPS library falls
        /// through to the serial-port scan.
        /// </summary>
        public static IGps ConstructGPS()
        {
            GpsAlmanac size = null;
            try
            {
                size = GetDeviceState();
            }
            catch
            {
            }
            if (size != null && size.ServiceState == ResponseStatus.Pending)
            {
                return new CEGps();
            }

            // Each port is opened and given 1.2 seconds to emit data. A match on an NMEA RMC
            // sentence (dollar sign, two talker characters, RMC) hands the still-open port to
            // NMEAGps. Any other port is closed, including after an exception.
            string[] names = SerialPort.GetPortNames();
            for (int i = 0; i < names.Length; i++)
            {
                SerialPort port = null;
                try
                {
                    port = new SerialPort(names[i]);
                    port.Open();
                    Thread.Sleep(1200);
                    string data = port.ReadExisting();
                    Regex r = new Regex(@"\$..RMC");
                    if (r.Match(data).Success)
                        return new NMEAGps(port);
                    port.Close();
                }
                catch
                {
                    if (port != null && port.IsOpen) port.Close();
                }
            }
            
            // Reached when neither the native service nor any serial port produced a GPS source.
            return new StaticGps(0, 0);
        }

        private static uint CTL_CODE(uint deviceType, uint function, uint method, uint access)
        {
	        return ((deviceType) << 16) | ((access) << 14) | ((function) << 2) | (method);
        }
        public event Action<Exception> GPSException;
        /// <summary>
        /// Calling it again while the poll thread runs does nothing. The open and almanac-upload
        /// results are not checked, so the thread starts even when the device could not be opened.
        /// </summary>
        public void PowerUp()
        {
            if (PoweredUp)
                return;
            hGpsDevice = GPSOpenDevice(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0);
            byte[] range;
            if (GetGPSAlmanac(out range))
            {
                uint bitsReturned = 0;
                DeviceIoControl(hGpsDevice, Set_GPS_ALMANAC_DATA_filestruct, range, (uint)range.Length, null, 0, ref bitsReturned, IntPtr.Zero);
            }

            Thread thread = GBThread.CreateThread(new ThreadStart(Go), Repository.ThreadRepositoryValue, "CEGps Thread", ThreadPriority.Normal);
            pollThread = thread;
            // Set before Start so the loop condition in Go is already true when the new thread
            // begins.
            updateThreadIsRunning = true;
            thread.Start();
        }

        /// <summary>
        /// Returns false with a null buffer when no almanac file exists. Otherwise it reads the
        /// whole file into a buffer sized to the stream length.
        /// </summary>
        private bool GetGPSAlmanac(out byte[] res)
        {
            string file = GetFilename();
            if (!File.Exists(file))
            {
                res = null;
                return false;
            }
            else
            {
                Stream stream = File.OpenRead(file);
                res = new byte[stream.Length];
                stream.Read(res, 0, (int)stream.Length);
                stream.Close();
                return true;
            }
        }

        private static string GetFilename()
        {
            string s = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Resolves to a SyraLor folder under the user's application-data directory, shared by
            // the almanac read and save paths.
            string path = Path.Combine(s, @"SyraLor\gps_almanac");
            return path;
        }

        /// <summary>
        /// Clearing the flag ends the poll loop after its current pass. The join is skipped when Go
        /// itself calls this during its restart, since a thread joining itself would never return.
        /// The device is closed only after the poller has stopped.
        /// </summary>
        public void PowerDown()
        {
            if (!PoweredUp)
                return;
            updateThreadIsRunning = false;
            Thread poller = pollThread;
            if (poller != null && poller != Thread.CurrentThread)
                poller.Join();
            GPSCloseDevice(hGpsDevice);
        }


        public bool PoweredUp { get { return updateThreadIsRunning; } }

        public void Close()
        {
            PowerDown();
        }

        public event EventHandler Update;
        /// <summary>
        /// Each pass asks for a position no older than 200 ms, then updates the shared fields under
        /// updateLock and sleeps 100 ms. A fix counts as new only when the device state's
        /// LastDataReceived advances; that advance bumps positionCount and lastUpdate and later
        /// raises Update.
        /// </summary>
        private void Go()
        {
            GpsAlmanac deviceState = null;
            MapMetadata raw = new MapMetadata();
            try
            {
                deviceState = GetDeviceState();
                while (updateThreadIsRunning)
                {
                    unsafe
                    {
                        raw.RecordCount = 1;
                        raw.RecordSize = (uint)sizeof(MapMetadata);
                        GPSGetPosition(hGpsDevice, &raw, 200, 0);
                    }
                    bool somethingChanged = false;
                    lock (updateLock)
                    {
                        var newSequence = GetDeviceState();
                        if (newSequence != null && (deviceState == null || newSequence.LastDataReceived > deviceState.LastDataReceived))
                        {
                            lastUpdate = Environment.TickCount;
                            somethingChanged = true;
                            positionCount++;
                            deviceState = newSequence;
                        }
                        // IndexOffset is a bit mask of which fields in raw are valid. Bit 1 gates
                        // the fix time; bits 2 and 4 must both be set to update the location; 8
                        // gates speed; 16 gates heading; 256, 512, 1024 and 2048 gate pdop, hdop,
                        // vdop and satellite count. Fields whose bit is clear keep their previous
                        // values.
                        if ((raw.IndexOffset & 1) != 0)
                            fixTimeUtc = new DateTime(raw.Bounds.Year, raw.Bounds.Month, raw.Bounds.Day,
                                                    raw.Bounds.Hour, raw.Bounds.Minute, raw.Bounds.Second, raw.Bounds.Milliseconds, DateTimeKind.Utc);
                        if ((raw.IndexOffset & (2 | 4)) == (2 | 4))
                            lastLatLon = new LatLon(raw.MinLatitude, raw.MinLongitude);
                        if ((raw.IndexOffset & 8) != 0)
                            lastSpeed = raw.LatitudeScale;
                        if ((raw.IndexOffset & 16) != 0)
                            lastHeading = raw.LongitudeScale;
                        // The indicators are reset to Mode alone on every pass, so after this
                        // point they list only the optional quality values present in this
                        // reading.
                        quality.indicators = GpsQualityIndicators.Mode;
                        switch (raw.Footer)
                        {
                            case CacheStage.Loading:
                                quality.Mode = GpsFixType.FixType2d;
                                break;
                            case CacheStage.Loaded:
                                quality.Mode = GpsFixType.FixType3d;
                                break;
                            // An unrecognised fix stage only downgrades to FixNone once no new
                            // data has arrived for over 5000 ms. For example, with lastUpdate
                            // 10000 and TickCount 16000 the gap is 6000, so the mode clears;
                            // before that the previous mode is kept.
                            default:
                                if (Environment.TickCount - lastUpdate > 5000)
                                    quality.Mode = GpsFixType.FixNone;
                                break;
                        }
                        if ((raw.IndexOffset & 2048) != 0)
                        {
                            quality.indicators |= GpsQualityIndicators.NumSats;
                            quality.NumSats = (int)raw.Checksum;
                        }
                        if ((raw.IndexOffset & 512) != 0)
                        {
                            quality.indicators |= GpsQualityIndicators.hdop;
                            quality.hdop = raw.Heading;
                        }
                        if ((raw.IndexOffset & 256) != 0)
                        {
                            quality.indicators |= GpsQualityIndicators.pdop;
                            quality.pdop = raw.Tolerance;
                        }
                        if ((raw.IndexOffset & 1024) != 0)
                        {
                            quality.indicators |= GpsQualityIndicators.vdop;
                            quality.vdop = raw.Speed;
                        }
                    }
                    // Raised after updateLock is released, so handlers run without holding the
                    // lock.
                    if (somethingChanged && Update != null)
                    {
                        EventHandler temp = Update;
                        if (temp != null) temp(this, null);
                    }


                    Thread.Sleep(100);
                }
            }
            catch
            {
                // An exception during shutdown just ends the thread. Any other exception restarts
                // the device: PowerDown clears the flag and closes the handle, and PowerUp reopens
                // it and starts a fresh poll thread before this one exits.
                if (!updateThreadIsRunning) return;
                PowerDown();
                PowerUp();
            }
        }

        /// <summary>
        /// Overwrites the almanac file used by GetGPSAlmanac. An IOException leaves the file
        /// unsaved without reporting it.
        /// </summary>
        private void SaveGpsAlmanac(byte[] res)
        {
            string file = GetFilename();
            try
            {
                Stream stream = File.Create(file);
                stream.Write(res, 0, res.Length);
                stream.Close();
            }
            catch (IOException)
            {
            }
        }

        public Position Position
        {
            get
            {
                // Every value except the position count is copied inside the lock, so they all
                // come from the same completed poll pass. Speed is always reported in knots.
                Position result = new Position(positionCount);
                lock (updateLock)
                {
                    result.TickCount = lastUpdate;
                    result.heading = lastHeading;
                    result.location = lastLatLon;
                    result.quality = quality;
                    result.speed = lastSpeed;
                    result.time = fixTimeUtc;
                    result.units = SpeedUnit.Knots;
                }
                return result;
            }
        }
        volatile bool updateThreadIsRunning;
        Thread pollThread;
        /// <summary>
        /// Starts at tick zero in UTC until a reading with the time bit set arrives.
        /// </summary>
        DateTime fixTimeUtc = new DateTime(0, DateTimeKind.Utc);
        LatLon lastLatLon;
        double lastSpeed;
        DateTime lastAlmanacUpdate = DateTime.MinValue;
        double lastHeading;
        GpsQuality quality;
        int positionCount;
        /// <summary>
        /// The Environment.TickCount value, in milliseconds, of the last reading with newer device
        /// data; the five-second no-fix timeout is measured from it.
        /// </summary>
        int lastUpdate;

        /// <summary>
        /// Explicit disposal and the finalizer both stop polling and close the device; PowerDown
        /// returns at once if the device is already down.
        /// </summary>
        void Dispose(bool disposing)
        {
            PowerDown();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CEGps()
        {
            Dispose(false);
        }
    }

}
