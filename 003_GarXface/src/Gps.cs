using System;
using System.Runtime.InteropServices;
using GarXface.Collections;
using GarXface.EventHandlers;

namespace GarXface
{
    /// <summary>
    /// A GPS device reached over a serial port or USB. In unmanaged this class is represented by
    /// GarXface4::Gps. Downloads fill the lists this object holds (Waypoints, Routes, ...); uploads
    /// send them. Transfers report progress through the Notify events and ask InquireAbort before
    /// each record. Errors of the device come as the types in GarXface.Exceptions.
    /// </summary>
    public unsafe class Gps : IDisposable
    {
        private GarXface4.Gps* m_pGps;
        private MyProgressNotifier* m_pNotifier;
        private GarXface4.GpsComPortDevice* m_pComPort;
        private GarXface4.GpsUsbDevice* m_pUsb;

        public event InquireAbortHandler InquireAbort;
        public event NotifyTotalHandler NotifyTotal;
        public event NotifyCurrentHandler NotifyCurrent;
        public event NotifyTransferCanceledHandler NotifyTransferCanceled;
        public event NotifyTransferCompleteHandler NotifyTransferComplete;

        public Gps()
        {
            // The native Gps is built in a global heap block. Dispose destroys it and frees that
            // block.
            m_pGps = Module1.GpsCreate((GarXface4.Gps*)Marshal.AllocHGlobal(sizeof(GarXface4.Gps)));
            // The notifier is passed to every transfer through Notifier and lives as long as this
            // object.
            m_pNotifier = MyProgressNotifier.Construct((MyProgressNotifier*)Marshal.AllocHGlobal(sizeof(MyProgressNotifier)));
            // The notifier's handle slot (byte 24) refers back to this object.
            GpsRoot* root = (GpsRoot*)((byte*)m_pNotifier + 24);
            // The slot must be constructed before Assign stores this object in it.
            Module1.GpsRootCreate(root);
            Module1.GpsRootAssign(root, this);
        }

        private static void Check(int errCode)
        {
            // Zero is success and returns without a call. Any other code goes to
            // HandleGxExceptions.
            if (errCode != 0)
                Module1.HandleGxExceptions(errCode);
        }

        private GarXface4.ProgressNotifier* Notifier
        {
            // This is a plain pointer cast, so MyProgressNotifier must be usable as a
            // ProgressNotifier at the same address.
            get { return (GarXface4.ProgressNotifier*)m_pNotifier; }
        }

        #region Ports and opening

        public static string[] ComPortNames
        {
            get
            {
                // The block is returned to the heap in finally. The list itself is constructed in
                // it by ComPortNameListCreate.
                GarXface4.ComPortNameList* pLst = (GarXface4.ComPortNameList*)Marshal.AllocHGlobal(sizeof(GarXface4.ComPortNameList));
                try
                {
                    Module1.ComPortNameListCreate(pLst);
                    string[] names = new string[Module1.GxListGetCount((GarXface4.GxList*)pLst)];
                    // Each name is copied into a managed string before the list is destroyed
                    // below.
                    for (uint i = 0; i < names.Length; i++)
                        names[i] = new String(Module1.ComPortNameGetName(Module1.ComPortNameListGetAt(pLst, i)));
                    Module1.ComPortNameListDestroy(pLst);
                    return names;
                }
                finally
                {
                    Marshal.FreeHGlobal((IntPtr)pLst);
                }
            }
        }

        public static string[] UsbDeviceNames
        {
            get
            {
                // This works the same way as ComPortNames, but over the USB name list.
                GarXface4.UsbDeviceNameList* pLst = (GarXface4.UsbDeviceNameList*)Marshal.AllocHGlobal(sizeof(GarXface4.UsbDeviceNameList));
                try
                {
                    Module1.UsbDeviceNameListCreate(pLst);
                    string[] names = new string[Module1.GxListGetCount((GarXface4.GxList*)pLst)];
                    for (uint i = 0; i < names.Length; i++)
                        names[i] = new String(Module1.UsbDeviceNameGetName(Module1.UsbDeviceNameListGetAt(pLst, i)));
                    Module1.UsbDeviceNameListDestroy(pLst);
                    return names;
                }
                finally
                {
                    Marshal.FreeHGlobal((IntPtr)pLst);
                }
            }
        }

        public bool IsOpen
        {
            get { return Module1.GpsIsOpen(m_pGps); }
        }

        /// <summary>Opens the device on a serial port, e.g. "COM1".</summary>
        public void Open(string comPort)
        {
            // Opening a device that is already open throws instead of replacing the device.
            if (IsOpen)
                throw new Exceptions.DeviceAlreadyOpen();
            // Open leaves the device object held when GpsOpen fails, and Close keeps it when
            // GpsClose fails. Such a leftover is freed here before a new one is made.
            ReleaseDevice();
            IntPtr name = Marshal.StringToHGlobalAnsi(comPort);
            try
            {
                m_pComPort = Module1.GpsComPortDeviceCreate(
                    (GarXface4.GpsComPortDevice*)Marshal.AllocHGlobal(sizeof(GarXface4.GpsComPortDevice)), (sbyte*)name, false);
            }
            finally
            {
                // Freed in finally, so the ANSI name is returned whether or not the create call
                // throws.
                Marshal.FreeHGlobal(name);
            }
            // m_pComPort stays set after this, even when the call fails, until ReleaseDevice runs.
            Check(Module1.GpsOpen(m_pGps, (GarXface4.GpsDevice*)m_pComPort));
        }

        /// <summary>Opens a USB device by one of the names of UsbDeviceNames.</summary>
        public void OpenUsb(string deviceName)
        {
            if (IsOpen)
                throw new Exceptions.DeviceAlreadyOpen();
            ReleaseDevice();
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                m_pUsb = Module1.GpsUsbDeviceCreate(
                    (GarXface4.GpsUsbDevice*)Marshal.AllocHGlobal(sizeof(GarXface4.GpsUsbDevice)), (sbyte*)name, false);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
            Check(Module1.GpsOpen(m_pGps, (GarXface4.GpsDevice*)m_pUsb));
        }

        public void Close()
        {
            // The error is checked first, so a failing close throws and keeps the device object
            // until the next Open or Dispose.
            Check(Module1.GpsClose(m_pGps));
            ReleaseDevice();
        }

        private void ReleaseDevice()
        {
            // Both kinds are checked. Each Open releases the other first, so at most one is held.
            if (m_pComPort != null)
            {
                Module1.GpsComPortDeviceDestroy(m_pComPort);
                Marshal.FreeHGlobal((IntPtr)m_pComPort);
                m_pComPort = null;
            }
            if (m_pUsb != null)
            {
                Module1.GpsUsbDeviceDestroy(m_pUsb);
                Marshal.FreeHGlobal((IntPtr)m_pUsb);
                m_pUsb = null;
            }
        }

        #endregion

        #region Product data

        public string ProductDescription
        {
            get { return new String(Module1.ProductDataGetDescription(Module1.GpsGetProductData(m_pGps))); }
        }

        public int ProductId
        {
            get { return Module1.ProductDataGetProductId(Module1.GpsGetProductData(m_pGps)); }
        }

        public float SoftwareVersion
        {
            get { return Module1.ProductDataGetSoftwareVersion(Module1.GpsGetProductData(m_pGps)); }
        }

        #endregion

        #region Lists held by this object

        public Waypoints Waypoints
        {
            // Each get makes a new wrapper over the list held by the native Gps.
            get { return new Waypoints(Module1.GpsGetWaypoints(m_pGps)); }
        }

        public Routes Routes
        {
            get { return new Routes(Module1.GpsGetRoutes(m_pGps)); }
        }

        public TrackLogs TrackLogs
        {
            get { return new TrackLogs(Module1.GpsGetTrackLogs(m_pGps)); }
        }

        public Workouts Workouts
        {
            get { return new Workouts(m_pGps->Workouts()); }
        }

        public WorkoutOccurances WorkoutOccurances
        {
            get { return new WorkoutOccurances(m_pGps->WorkoutOccurances()); }
        }

        #endregion

        #region Transfers

        /// <summary>
        /// The download fills the held list, which is then returned through the property.
        /// </summary>
        public Waypoints GetWaypoints()
        {
            Check(Module1.GpsDownloadWaypoints(m_pGps, Notifier));
            return Waypoints;
        }

        public void SendWaypoints()
        {
            Check(Module1.GpsUploadWaypoints(m_pGps, Notifier));
        }

        public WaypointCategories GetWaypointCategories()
        {
            // No notifier is passed here, so this download raises no progress events.
            Check(Module1.GpsDownloadWaypointCategories(m_pGps));
            return new WaypointCategories(Module1.GpsGetWaypointCategories(m_pGps));
        }

        public Routes GetRoutes()
        {
            Check(Module1.GpsDownloadRoutes(m_pGps, Notifier));
            return Routes;
        }

        public void SendRoutes()
        {
            Check(Module1.GpsUploadRoutes(m_pGps, Notifier));
        }

        public TrackLogs GetTrackLogs()
        {
            Check(Module1.GpsDownloadTrackLogs(m_pGps, Notifier));
            return TrackLogs;
        }

        public void SendTrackLogs()
        {
            Check(Module1.GpsUploadTrackLogs(m_pGps, Notifier));
        }

        public Laps GetLaps()
        {
            Check(Module1.GpsDownloadLapData(m_pGps, Notifier));
            return new Laps(Module1.GpsGetLapData(m_pGps));
        }

        public Runs GetRuns()
        {
            Check(Module1.GpsDownloadRunData(m_pGps, Notifier));
            return new Runs(Module1.GpsGetRunData(m_pGps));
        }

        /// <summary>Downloads the workouts and their occurances.</summary>
        public Workouts GetWorkouts()
        {
            Check(Module1.GpsDownloadWorkouts(m_pGps, Notifier));
            return Workouts;
        }

        /// <summary>Sends Workouts and WorkoutOccurances.</summary>
        public void SendWorkouts()
        {
            Check(Module1.GpsUploadWorkouts(m_pGps, Notifier));
        }

        public Course[] GetCourses()
        {
            Check(Module1.GpsDownloadCourses(m_pGps, Notifier));
            Courses lst = new Courses(m_pGps->Courses());
            Course[] result = new Course[lst.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = lst[i];
            return result;
        }

        /// <summary>The course points that came with the last GetCourses.</summary>
        public CoursePoint[] GetCoursePoints()
        {
            CoursePoints lst = new CoursePoints(m_pGps->CoursePoints());
            CoursePoint[] result = new CoursePoint[lst.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = lst[i];
            return result;
        }

        public void SendCourses(Course[] courses, CoursePoint[] points)
        {
            // Both held lists are cleared and refilled from the arguments before the upload.
            // courses must not be null, while null points sends no points.
            Courses lst = new Courses(m_pGps->Courses());
            lst.Clear();
            foreach (Course c in courses)
                lst.Add(c);
            CoursePoints pts = new CoursePoints(m_pGps->CoursePoints());
            pts.Clear();
            if (points != null)
                foreach (CoursePoint p in points)
                    pts.Add(p);
            Check(Module1.GpsUploadCourses(m_pGps, Notifier));
        }

        public FlightBookRecords GetFlightBook()
        {
            Check(Module1.GpsDownloadFlightBookRecords(m_pGps, Notifier));
            return new FlightBookRecords(Module1.GpsGetFlightBookRecords(m_pGps));
        }

        #endregion

        #region Position

        public void StartPVT()
        {
            Check(Module1.GpsStartPvt(m_pGps));
        }

        public void StopPVT()
        {
            Check(Module1.GpsStopPvt(m_pGps));
        }

        /// <summary>Reads one position, velocity and time record (after StartPVT).</summary>
        public PVTdata GetPVTData()
        {
            // Needs StartPVT first. Each call reads one record.
            Check(Module1.GpsDownloadPvtData(m_pGps));
            return new PVTdata(Module1.GpsGetPvtData(m_pGps));
        }

        #endregion

        #region Events raised from the native notifier

        internal void Fire_NotifyTotal(int nTotal)
        {
            // Events with no handler are skipped, so the native side may notify at any time.
            if (NotifyTotal != null)
                NotifyTotal(nTotal);
        }

        internal void Fire_NotifyCurrent(int nCurrent)
        {
            if (NotifyCurrent != null)
                NotifyCurrent(nCurrent);
        }

        internal void Fire_NotifyTransferComplete()
        {
            if (NotifyTransferComplete != null)
                NotifyTransferComplete();
        }

        internal void Fire_NotifyTransferCanceled()
        {
            if (NotifyTransferCanceled != null)
                NotifyTransferCanceled();
        }

        internal bool Fire_InquireAbort()
        {
            // With no handler a transfer is never aborted. With several handlers, only the last
            // handler's return value counts.
            return InquireAbort != null && InquireAbort();
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // A null m_pGps means Dispose has already run, so a second call returns here. The
            // disposing flag is not consulted.
            if (m_pGps == null)
                return;
            // Each native object is destroyed before its block is freed, and each pointer is
            // cleared after release.
            ReleaseDevice();
            Module1.MyProgressNotifierDestroy(m_pNotifier);
            Marshal.FreeHGlobal((IntPtr)m_pNotifier);
            m_pNotifier = null;
            Module1.GpsDestroy(m_pGps);
            Marshal.FreeHGlobal((IntPtr)m_pGps);
            m_pGps = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
