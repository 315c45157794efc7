// Stand-in for the GPS device that GarXface4's native core talks to over a serial port or USB: a
// simulated device. Each simulated unit keeps waypoints, routes, track logs, laps, runs, workouts,
// courses and a flight book in memory for the life of the process, takes uploads, returns them on
// download, reports position (PVT) data from a position set on it, and answers with the GX error
// codes of a real link (device not open, already open, not responding, unsupported data type).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarXface4
{
    /// <summary>The data kinds a unit may support; the index of its ProtocolCapabilities entry.</summary>
    internal enum DataKind
    {
        Waypoints, Routes, TrackLogs, Laps, Runs, Workouts, Courses, FlightBook, Pvt, Categories
    }

    /// <summary>The memory of one simulated unit, in native lists like the host's.</summary>
    internal sealed unsafe class SimUnit
    {
        internal readonly string Name;
        internal readonly int ProductId;
        internal readonly float SoftwareVersion;
        internal readonly HashSet<DataKind> Supported;
        internal readonly Lists Memory = new Lists();
        internal uint NextCourseId = 1;
        internal bool HasFix;
        internal double Lat, Lon;
        internal float Alt, East, North, Up, Epe;

        internal SimUnit(string name, int productId, float version, params DataKind[] supported)
        {
            Name = name; ProductId = productId; SoftwareVersion = version;
            Supported = new HashSet<DataKind>(supported);
        }
    }

    /// <summary>One native list per data kind (host side in a Session, device side in a SimUnit).</summary>
    internal sealed unsafe class Lists
    {
        internal readonly WaypointList* Waypoints = GxList.Create<WaypointList>(Waypoint.Kind);
        internal readonly RouteList* Routes = GxList.Create<RouteList>(Route.Kind);
        internal readonly TrackLogList* TrackLogs = GxList.Create<TrackLogList>(TrackLog.Kind);
        internal readonly LapDataList* Laps = GxList.Create<LapDataList>(LapData.Kind);
        internal readonly RunDataList* Runs = GxList.Create<RunDataList>(RunData.Kind);
        internal readonly WorkoutList* Workouts = GxList.Create<WorkoutList>(Workout.Kind);
        internal readonly WorkoutOccuranceList* Occurances = GxList.Create<WorkoutOccuranceList>(WorkoutOccurance.Kind);
        internal readonly CourseList* Courses = GxList.Create<CourseList>(Course.Kind);
        internal readonly CoursePointList* CoursePoints = GxList.Create<CoursePointList>(CoursePoint.Kind);
        internal readonly FlightBookRecordList* FlightBook = GxList.Create<FlightBookRecordList>(FlightBookRecord.Kind);
        internal readonly WaypointCategoryList* Categories = GxList.Create<WaypointCategoryList>(WaypointCategory.Kind);

        internal void Destroy()
        {
            GxList.Destroy((GxList*)Waypoints); GxList.Destroy((GxList*)Routes); GxList.Destroy((GxList*)TrackLogs);
            GxList.Destroy((GxList*)Laps); GxList.Destroy((GxList*)Runs); GxList.Destroy((GxList*)Workouts);
            GxList.Destroy((GxList*)Occurances); GxList.Destroy((GxList*)Courses); GxList.Destroy((GxList*)CoursePoints);
            GxList.Destroy((GxList*)FlightBook); GxList.Destroy((GxList*)Categories);
        }
    }

    /// <summary>The state behind a native Gps object.</summary>
    internal sealed unsafe class Session
    {
        internal readonly Lists Host = new Lists();
        internal SimUnit Unit;
        internal bool PvtOn;
        internal readonly PVTdata* Pvt = (PVTdata*)GarXface4.Memory.New((uint)sizeof(PVTdata));
        internal readonly ProductData* Product = (ProductData*)GarXface4.Memory.New((uint)sizeof(ProductData));
        internal readonly DateTime* Clock = (DateTime*)GarXface4.Memory.New((uint)sizeof(DateTime));

        internal static Session Of(Gps* gps) { return (Session)GCHandle.FromIntPtr(gps->session).Target; }

        internal void Release()
        {
            Host.Destroy();
            NText.Free(ref Product->description);
            GarXface4.Memory.Delete(Pvt); GarXface4.Memory.Delete(Product); GarXface4.Memory.Delete(Clock);
        }
    }

    /// <summary>The simulated link: ports, units and the transfers the Gps download and upload calls run.</summary>
    internal static unsafe class Sim
    {
        /// <summary>Serial ports of this machine as the simulation offers them; a unit sits on COM1.</summary>
        internal static readonly string[] ComPorts = { "COM1", "COM2", "COM3", "COM4" };
        internal static readonly string[] UsbDevices = { "USB0" };

        static readonly Dictionary<string, SimUnit> s_units = new Dictionary<string, SimUnit>(StringComparer.OrdinalIgnoreCase)
        {
            { "COM1", new SimUnit("Simulated GPS (serial)", 1001, 2.10f,
                DataKind.Waypoints, DataKind.Routes, DataKind.TrackLogs, DataKind.Laps, DataKind.Runs,
                DataKind.Workouts, DataKind.Courses, DataKind.FlightBook, DataKind.Pvt, DataKind.Categories) },
            { "USB0", new SimUnit("Simulated GPS (USB, basic)", 1002, 1.00f,
                DataKind.Waypoints, DataKind.Routes, DataKind.TrackLogs, DataKind.Pvt) },
        };

        internal static SimUnit Unit(string port)
        {
            SimUnit u;
            if (port == null || !s_units.TryGetValue(port, out u)) throw new ArgumentException("no simulated unit on " + port);
            return u;
        }

        internal static int Open(Session s, GpsDevice* device)
        {
            if (s.Unit != null) return NativeError.DeviceAlreadyOpen;
            string name = NText.Str(device->name);
            if (Array.IndexOf(device->usb ? UsbDevices : ComPorts, name.ToUpperInvariant()) < 0) return NativeError.DeviceOpenError;
            SimUnit u;
            if (!s_units.TryGetValue(name, out u)) return NativeError.DeviceNotResponding;
            s.Unit = u;
            ProductData* p = s.Product;
            p->productId = u.ProductId;
            p->softwareVersion = u.SoftwareVersion;
            NText.Free(ref p->description);
            p->description = NText.From(u.Name);
            for (int k = 0; k < 43; k++) p->capabilities.entries[k] = (short)(u.Supported.Contains((DataKind)k) ? 1 : 0);
            return 0;
        }

        internal static int Close(Session s)
        {
            if (s.Unit == null) return NativeError.DeviceNotOpen;
            s.Unit = null;
            s.PvtOn = false;
            return 0;
        }

        static int Check(Session s, DataKind kind)
        {
            if (s.Unit == null) return NativeError.DeviceNotOpen;
            if (!s.Unit.Supported.Contains(kind)) return NativeError.UnsupportedDataType;
            return 0;
        }

        /// <summary>Copies the records of src into dst one by one, reporting progress; the abort
        /// question is asked before each record.</summary>
        internal static int Transfer(Session s, DataKind kind, GxList* src, GxList* dst, ProgressNotifier* n)
        {
            int rc = Check(s, kind);
            if (rc != 0) return rc;
            List<IntPtr> items = new List<IntPtr>(GxList.Store(src).Items);
            if (n != null) ResetComplete(n);
            Total(n, items.Count);
            GxList.Clear(dst);
            for (int i = 0; i < items.Count; i++)
            {
                if (Abort(n))
                {
                    Canceled(n);
                    return 0;
                }
                GxList.Add(dst, (void*)items[i]);
                Current(n, i + 1);
            }
            Complete(n);
            return 0;
        }

        /// <summary>The device numbers the courses it receives.</summary>
        internal static int SendCourses(Session s, ProgressNotifier* n)
        {
            int rc = Check(s, DataKind.Courses);
            if (rc == 0) rc = Transfer(s, DataKind.Courses, (GxList*)s.Host.Courses, (GxList*)s.Unit.Memory.Courses, n);
            if (rc != 0) return rc;
            foreach (IntPtr p in GxList.Store((GxList*)s.Unit.Memory.Courses).Items)
                if (((Course*)p)->id == 0) ((Course*)p)->id = s.Unit.NextCourseId++;
            return Transfer(s, DataKind.Courses, (GxList*)s.Host.CoursePoints, (GxList*)s.Unit.Memory.CoursePoints, null);
        }

        internal static int StartPvt(Session s, bool on)
        {
            int rc = Check(s, DataKind.Pvt);
            if (rc == 0) s.PvtOn = on;
            return rc;
        }

        /// <summary>One PVT record: the unit's position and the current GPS time.</summary>
        internal static int ReadPvt(Session s)
        {
            int rc = Check(s, DataKind.Pvt);
            if (rc != 0) return rc;
            if (!s.PvtOn) return NativeError.DeviceIOError;
            SimUnit u = s.Unit;
            PVTdata* p = s.Pvt;
            *p = default(PVTdata);
            const int leap = 18;
            TimeSpan sinceEpoch = System.DateTime.UtcNow.AddSeconds(leap) - new System.DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);
            int weekStart = (int)sinceEpoch.TotalDays / 7 * 7;
            p->wn_days = weekStart;
            p->tow = sinceEpoch.TotalSeconds - weekStart * 86400.0;
            p->leap_sec = leap;
            p->valid = u.HasFix;
            p->fix_type = u.HasFix ? PVTdata.FixTypes.ThreeD : PVTdata.FixTypes.invalid;
            if (u.HasFix)
            {
                p->position.lat = u.Lat * System.Math.PI / 180.0;
                p->position.lon = u.Lon * System.Math.PI / 180.0;
                p->alt = u.Alt;
                p->msl_hght = u.Alt;
                p->epe = u.Epe; p->epe_hf = u.Epe; p->epe_vf = u.Epe;
                p->east = u.East; p->north = u.North; p->up = u.Up;
            }
            return 0;
        }

        internal static int ReadClock(Session s)
        {
            if (s.Unit == null) return NativeError.DeviceNotOpen;
            System.DateTime t = System.DateTime.UtcNow;
            *s.Clock = new DateTime { year = t.Year, month = t.Month, day = t.Day, hour = t.Hour, minute = t.Minute, second = t.Second };
            return 0;
        }

        // The notifier calls of the native core; a MyProgressNotifier reaches the managed Gps.
        static bool Mine(ProgressNotifier* n) { return n->kind == 1; }

        static void Total(ProgressNotifier* n, int total)
        {
            if (n == null) return;
            if (Mine(n)) global::Module1.MyProgressNotifierNotifyTotal((MyProgressNotifier*)n, total);
            else global::Module1.ProgressNotifierNotifyTotal(n, total);
        }

        static void Current(ProgressNotifier* n, int current)
        {
            if (n == null) return;
            if (Mine(n)) global::Module1.MyProgressNotifierNotifyCurrent((MyProgressNotifier*)n, current);
            else global::Module1.ProgressNotifierNotifyCurrent(n, current);
        }

        static bool Abort(ProgressNotifier* n)
        {
            if (n == null) return false;
            if (Mine(n)) global::Module1.MyProgressNotifierInquireAbort((MyProgressNotifier*)n);
            return global::Module1.ProgressNotifierGetAbort(n);
        }

        static void Canceled(ProgressNotifier* n)
        {
            if (n == null) return;
            if (Mine(n)) global::Module1.MyProgressNotifierNotifyTransferCanceled((MyProgressNotifier*)n);
            else global::Module1.ProgressNotifierNotifyTransferCanceled(n);
        }

        static void Complete(ProgressNotifier* n)
        {
            if (n == null) return;
            if (Mine(n)) global::Module1.MyProgressNotifierNotifyTransferComplete((MyProgressNotifier*)n);
            else global::Module1.ProgressNotifierNotifyTransferComplete(n);
        }

        static void ResetComplete(ProgressNotifier* n)
        {
            global::Module1.ProgressNotifierResetTransferComplete(n);
            global::Module1.ProgressNotifierSetAbort(n, false);
        }
    }

    /// <summary>
    /// The front panel of the simulated units: what a unit records by itself (laps, runs,
    /// flights, its position fix) and its waypoint categories are put on it here. Ports: COM1
    /// (full unit), USB0 (basic unit).
    /// </summary>
    public static unsafe class SimulatedDevice
    {
        public static void SetPosition(string port, double latitudeDegrees, double longitudeDegrees, float altitude)
        {
            SimUnit u = Sim.Unit(port);
            u.Lat = latitudeDegrees; u.Lon = longitudeDegrees; u.Alt = altitude; u.HasFix = true;
        }

        /// <summary>Gives the unit its waypoint categories, in order.</summary>
        public static void SetCategories(string port, params string[] names)
        {
            GxList* l = (GxList*)Sim.Unit(port).Memory.Categories;
            GxList.Clear(l);
            foreach (string name in names)
            {
                WaypointCategory c = new WaypointCategory { name = NText.From(name) };
                GxList.Add(l, &c);
                NText.Free(ref c.name);
            }
        }

        public static void Record(string port, GarXface.LapData lap)
        {
            GxList.Add((GxList*)Sim.Unit(port).Memory.Laps, lap.GetInternalPtr());
        }

        public static void Record(string port, GarXface.RunData run)
        {
            GxList.Add((GxList*)Sim.Unit(port).Memory.Runs, run.GetInternalPtr());
        }

        public static void Record(string port, GarXface.FlightBookRecord flight)
        {
            GxList.Add((GxList*)Sim.Unit(port).Memory.FlightBook, flight.GetInternalPtr());
        }

        /// <summary>Forgets everything the unit holds.</summary>
        public static void Reset(string port)
        {
            SimUnit u = Sim.Unit(port);
            Lists m = u.Memory;
            GxList.Clear((GxList*)m.Waypoints); GxList.Clear((GxList*)m.Routes); GxList.Clear((GxList*)m.TrackLogs);
            GxList.Clear((GxList*)m.Laps); GxList.Clear((GxList*)m.Runs); GxList.Clear((GxList*)m.Workouts);
            GxList.Clear((GxList*)m.Occurances); GxList.Clear((GxList*)m.Courses); GxList.Clear((GxList*)m.CoursePoints);
            GxList.Clear((GxList*)m.FlightBook); GxList.Clear((GxList*)m.Categories);
            u.HasFix = false;
            u.NextCourseId = 1;
        }
    }
}
