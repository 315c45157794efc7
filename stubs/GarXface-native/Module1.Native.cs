// Stand-in for the native entry points of GarXface4 that Module1 declares (the C++ half of the
// mixed-mode assembly): the bodies of the Module1 calls the wrapper makes, run against the native
// records and the simulated device (Sim.cs). Workouts travel with their occurances and courses
// with their course points. A nonzero result is a GX_ERR code.
using System;
using System.Runtime.InteropServices;
using GarXface4;

internal unsafe partial class Module1
{
    static int Down(GarXface4.Gps* gps, DataKind kind, Func<Lists, IntPtr> list, ProgressNotifier* n)
    {
        Session s = Session.Of(gps);
        if (s.Unit == null) return NativeError.DeviceNotOpen;
        return Sim.Transfer(s, kind, (GxList*)list(s.Unit.Memory), (GxList*)list(s.Host), n);
    }

    static int Up(GarXface4.Gps* gps, DataKind kind, Func<Lists, IntPtr> list, ProgressNotifier* n)
    {
        Session s = Session.Of(gps);
        if (s.Unit == null) return NativeError.DeviceNotOpen;
        return Sim.Transfer(s, kind, (GxList*)list(s.Host), (GxList*)list(s.Unit.Memory), n);
    }

    // Device, session and port lists.
    internal static partial GarXface4.Gps* GpsCreate(GarXface4.Gps* gps)
    {
        gps->session = GCHandle.ToIntPtr(GCHandle.Alloc(new Session()));
        return gps;
    }

    internal static partial void GpsDestroy(GarXface4.Gps* gps)
    {
        GCHandle h = GCHandle.FromIntPtr(gps->session);
        ((Session)h.Target).Release();
        h.Free();
        gps->session = IntPtr.Zero;
    }

    internal static partial int GpsOpen(GarXface4.Gps* gps, GarXface4.GpsDevice* device)
    {
        return Sim.Open(Session.Of(gps), device);
    }

    internal static partial bool GpsIsOpen(GarXface4.Gps* gps) { return Session.Of(gps).Unit != null; }

    internal static partial GarXface4.GpsComPortDevice* GpsComPortDeviceCreate(GarXface4.GpsComPortDevice* device, sbyte* portName, bool option)
    {
        *device = default(GpsComPortDevice);
        NText.Set(ref device->device.name, portName);
        device->device.option = option;
        return device;
    }

    internal static partial GarXface4.GpsUsbDevice* GpsUsbDeviceCreate(GarXface4.GpsUsbDevice* device, sbyte* deviceName, bool option)
    {
        *device = default(GpsUsbDevice);
        NText.Set(ref device->device.name, deviceName);
        device->device.usb = true;
        device->device.option = option;
        return device;
    }

    internal static partial void GpsComPortDeviceDestroy(GarXface4.GpsComPortDevice* device) { NText.Free(ref device->device.name); }
    internal static partial void GpsUsbDeviceDestroy(GarXface4.GpsUsbDevice* device) { NText.Free(ref device->device.name); }

    static GxList* NameList(GxList* list, string[] names)
    {
        GxList.Init(list, ElemKind.Plain<ComPortName>());
        foreach (string n in names)
        {
            IntPtr p = (IntPtr)GxList.Add(list, null);
            ((ComPortName*)p)->name = NText.From(n);
        }
        return list;
    }

    static void NameListDispose(GxList* list)
    {
        foreach (IntPtr p in GxList.Store(list).Items) NText.Free(ref ((ComPortName*)p)->name);
        GxList.Dispose(list);
    }

    internal static partial GarXface4.ComPortNameList* ComPortNameListCreate(GarXface4.ComPortNameList* list)
    {
        return (ComPortNameList*)NameList((GxList*)list, Sim.ComPorts);
    }
    internal static partial void ComPortNameListDestroy(GarXface4.ComPortNameList* list) { NameListDispose((GxList*)list); }
    internal static partial GarXface4.ComPortName* ComPortNameListGetAt(GarXface4.ComPortNameList* list, uint index)
    {
        return (ComPortName*)GxList.At((GxList*)list, index);
    }
    internal static partial sbyte* ComPortNameGetName(GarXface4.ComPortName* portName) { return NText.Get(portName->name); }

    internal static partial GarXface4.UsbDeviceNameList* UsbDeviceNameListCreate(GarXface4.UsbDeviceNameList* list)
    {
        return (UsbDeviceNameList*)NameList((GxList*)list, Sim.UsbDevices);
    }
    internal static partial void UsbDeviceNameListDestroy(GarXface4.UsbDeviceNameList* list) { NameListDispose((GxList*)list); }
    internal static partial GarXface4.UsbDeviceName* UsbDeviceNameListGetAt(GarXface4.UsbDeviceNameList* list, uint index)
    {
        return (UsbDeviceName*)GxList.At((GxList*)list, index);
    }
    internal static partial sbyte* UsbDeviceNameGetName(GarXface4.UsbDeviceName* deviceName) { return NText.Get(deviceName->name); }

    internal static partial uint GxListGetCount(GarXface4.GxList* list) { return GxList.Size(list); }

    // The host-side lists of a Gps.
    internal static partial GarXface4.WaypointList* GpsGetWaypoints(GarXface4.Gps* gps) { return Session.Of(gps).Host.Waypoints; }
    internal static partial GarXface4.RouteList* GpsGetRoutes(GarXface4.Gps* gps) { return Session.Of(gps).Host.Routes; }
    internal static partial GarXface4.TrackLogList* GpsGetTrackLogs(GarXface4.Gps* gps) { return Session.Of(gps).Host.TrackLogs; }
    internal static partial GarXface4.LapDataList* GpsGetLapData(GarXface4.Gps* gps) { return Session.Of(gps).Host.Laps; }
    internal static partial GarXface4.RunDataList* GpsGetRunData(GarXface4.Gps* gps) { return Session.Of(gps).Host.Runs; }
    internal static partial GarXface4.FlightBookRecordList* GpsGetFlightBookRecords(GarXface4.Gps* gps) { return Session.Of(gps).Host.FlightBook; }
    internal static partial GarXface4.WaypointCategoryList* GpsGetWaypointCategories(GarXface4.Gps* gps) { return Session.Of(gps).Host.Categories; }
    internal static partial GarXface4.PVTdata* GpsGetPvtData(GarXface4.Gps* gps) { return Session.Of(gps).Pvt; }
    internal static partial GarXface4.ProductData* GpsGetProductData(GarXface4.Gps* gps) { return Session.Of(gps).Product; }

    internal static partial float ProductDataGetSoftwareVersion(GarXface4.ProductData* product) { return product->softwareVersion; }
    internal static partial int ProductDataGetProductId(GarXface4.ProductData* product) { return product->productId; }
    internal static partial sbyte* ProductDataGetDescription(GarXface4.ProductData* product) { return NText.Get(product->description); }

    // Transfers and device commands.
    internal static partial int GpsDownloadWaypoints(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.Waypoints, l => (IntPtr)l.Waypoints, notifier); }
    internal static partial int GpsUploadWaypoints(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Up(gps, DataKind.Waypoints, l => (IntPtr)l.Waypoints, notifier); }
    internal static partial int GpsClose(GarXface4.Gps* gps) { return Sim.Close(Session.Of(gps)); }
    internal static partial int GpsDownloadWaypointCategories(GarXface4.Gps* gps) { return Down(gps, DataKind.Categories, l => (IntPtr)l.Categories, null); }
    internal static partial int GpsDownloadRoutes(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.Routes, l => (IntPtr)l.Routes, notifier); }
    internal static partial int GpsUploadRoutes(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Up(gps, DataKind.Routes, l => (IntPtr)l.Routes, notifier); }
    internal static partial int GpsDownloadTrackLogs(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.TrackLogs, l => (IntPtr)l.TrackLogs, notifier); }
    internal static partial int GpsUploadTrackLogs(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Up(gps, DataKind.TrackLogs, l => (IntPtr)l.TrackLogs, notifier); }
    internal static partial int GpsDownloadLapData(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.Laps, l => (IntPtr)l.Laps, notifier); }
    internal static partial int GpsDownloadRunData(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.Runs, l => (IntPtr)l.Runs, notifier); }

    internal static partial int GpsDownloadWorkouts(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier)
    {
        int rc = Down(gps, DataKind.Workouts, l => (IntPtr)l.Workouts, notifier);
        return rc != 0 ? rc : Down(gps, DataKind.Workouts, l => (IntPtr)l.Occurances, null);
    }

    internal static partial int GpsUploadWorkouts(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier)
    {
        int rc = Up(gps, DataKind.Workouts, l => (IntPtr)l.Workouts, notifier);
        return rc != 0 ? rc : Up(gps, DataKind.Workouts, l => (IntPtr)l.Occurances, null);
    }

    internal static partial int GpsDownloadCourses(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier)
    {
        int rc = Down(gps, DataKind.Courses, l => (IntPtr)l.Courses, notifier);
        return rc != 0 ? rc : Down(gps, DataKind.Courses, l => (IntPtr)l.CoursePoints, null);
    }

    internal static partial int GpsUploadCourses(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Sim.SendCourses(Session.Of(gps), notifier); }
    internal static partial int GpsDownloadFlightBookRecords(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier) { return Down(gps, DataKind.FlightBook, l => (IntPtr)l.FlightBook, notifier); }
    internal static partial int GpsStartPvt(GarXface4.Gps* gps) { return Sim.StartPvt(Session.Of(gps), true); }
    internal static partial int GpsStopPvt(GarXface4.Gps* gps) { return Sim.StartPvt(Session.Of(gps), false); }
    internal static partial int GpsDownloadPvtData(GarXface4.Gps* gps) { return Sim.ReadPvt(Session.Of(gps)); }
    internal static partial int GpsDownloadDateTime(GarXface4.Gps* gps) { return Sim.ReadClock(Session.Of(gps)); }

    // Courses and course points: Course keeps +8 index, +12 id, +16 interned name.
    internal static partial GarXface4.Course* CourseCreate(GarXface4.Course* course) { *course = default(GarXface4.Course); return course; }
    internal static partial void CourseDestroy(GarXface4.Course* course) { }
    internal static partial uint CourseGetId(GarXface4.Course* course) { return course->id; }
    internal static partial uint CourseGetIndex(GarXface4.Course* course) { return course->index; }
    internal static partial void CourseSetIndex(GarXface4.Course* course, uint value) { course->index = value; }
    internal static partial sbyte* CourseGetName(GarXface4.Course* course) { return NText.Interned(course->nameId); }
    internal static partial void CourseSetName(GarXface4.Course* course, sbyte* value) { course->nameId = NText.Intern(value); }

    internal static partial GarXface4.CoursePoint* CoursePointCreate(GarXface4.CoursePoint* point) { *point = default(GarXface4.CoursePoint); return point; }
    internal static partial void CoursePointDestroy(GarXface4.CoursePoint* point) { NText.Free(ref point->name); }
    internal static partial GarXface4.CoursePoint.CoursePointTypes CoursePointGetType(GarXface4.CoursePoint* point) { return point->type; }
    internal static partial void CoursePointSetType(GarXface4.CoursePoint* point, GarXface4.CoursePoint.CoursePointTypes value) { point->type = value; }
    internal static partial uint CoursePointGetCourseIndex(GarXface4.CoursePoint* point) { return point->courseIndex; }
    internal static partial void CoursePointSetCourseIndex(GarXface4.CoursePoint* point, uint value) { point->courseIndex = value; }
    internal static partial uint CoursePointGetTrackPointTime(GarXface4.CoursePoint* point) { return point->time; }
    internal static partial void CoursePointSetTrackPointTime(GarXface4.CoursePoint* point, uint value) { point->time = value; }
    internal static partial sbyte* CoursePointGetName(GarXface4.CoursePoint* point) { return NText.Get(point->name); }
    internal static partial void CoursePointSetName(GarXface4.CoursePoint* point, sbyte* value) { NText.Set(ref point->name, value); }

    // Flight book records.
    internal static partial GarXface4.FlightBookRecord* FlightBookRecordCreate(GarXface4.FlightBookRecord* record) { *record = default(GarXface4.FlightBookRecord); return record; }
    internal static partial void FlightBookRecordDestroy(GarXface4.FlightBookRecord* record) { GarXface4.FlightBookRecord.Destruct(record); }
    internal static partial uint FlightBookRecordGetTakeoffTime(GarXface4.FlightBookRecord* record) { return record->takeoffTime; }
    internal static partial void FlightBookRecordSetTakeoffTime(GarXface4.FlightBookRecord* record, uint value) { record->takeoffTime = value; }
    internal static partial uint FlightBookRecordGetLandingTime(GarXface4.FlightBookRecord* record) { return record->landingTime; }
    internal static partial void FlightBookRecordSetLandingTime(GarXface4.FlightBookRecord* record, uint value) { record->landingTime = value; }
    internal static partial float FlightBookRecordGetMaxAltitude(GarXface4.FlightBookRecord* record) { return record->maxAltitude; }
    internal static partial void FlightBookRecordSetMaxAltitude(GarXface4.FlightBookRecord* record, float value) { record->maxAltitude = value; }
    internal static partial int FlightBookRecordGetNumberOfLandings(GarXface4.FlightBookRecord* record) { return record->landings; }
    internal static partial void FlightBookRecordSetNumberOfLandings(GarXface4.FlightBookRecord* record, int value) { record->landings = value; }
    internal static partial sbyte* FlightBookRecordGetDepartureName(GarXface4.FlightBookRecord* record) { return NText.Get(record->text1); }
    internal static partial void FlightBookRecordSetDepartureName(GarXface4.FlightBookRecord* record, sbyte* value) { NText.Set(ref record->text1, value); }
    internal static partial sbyte* FlightBookRecordGetArrivalName(GarXface4.FlightBookRecord* record) { return NText.Get(record->text3); }
    internal static partial void FlightBookRecordSetArrivalName(GarXface4.FlightBookRecord* record, sbyte* value) { NText.Set(ref record->text3, value); }
}
