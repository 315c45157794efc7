using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

/// <summary>
/// Holds the native entry points plus helpers that read native objects at fixed byte offsets. All
/// offsets assume 32-bit pointers and the native struct layouts.
/// </summary>
internal unsafe partial class Module1
{
/// <summary>
/// Native Sleep blocks the calling thread, including the message pump, for the whole given
/// interval.
/// </summary>
[DllImport("kernel32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static void Sleep(uint milliseconds);

/// <summary>
/// The empty DLL name and entry point mean these bindings depend on how the assembly is linked and
/// are not resolved by name at run time.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static std.ErrorRecord* ErrorRecordAssign(std.ErrorRecord* target, std.ErrorRecord* source);

/// <summary>
/// The returned text is owned by the exception object.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static sbyte* ExceptionWhat(std.exception* exception);

/// <summary>
/// Copies one exception into another with native semantics.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static std.exception* ExceptionAssign(std.exception* target, std.exception* source);

/// <summary>
/// Pair with ComPortNameListCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void ComPortNameListDestroy(GarXface4.ComPortNameList* list);

/// <summary>
/// Generic destroy for any list.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void GxListDestroy(GarXface4.GxList* list);

/// <summary>
/// Create and Destroy come in pairs that construct into caller memory; every Create needs a
/// matching Destroy on the same pointer.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.ComPortNameList* ComPortNameListCreate(GarXface4.ComPortNameList* list);

/// <summary>
/// The returned text is owned by the port name object and is valid only while the list lives.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* ComPortNameGetName(GarXface4.ComPortName* portName);

/// <summary>
/// The port name entry is owned by the list, so it goes away with ComPortNameListDestroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.ComPortName* ComPortNameListGetAt(GarXface4.ComPortNameList* list, uint index);

/// <summary>
/// The count is a uint, so an empty list gives 0 and a loop written as count - 1 would wrap around.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint GxListGetCount(GarXface4.GxList* list);

/// <summary>
/// Destroys an exception that this code constructed or copied.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static void ExceptionDestroy(std.exception* exception);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static void delete(void* pointer);

/// <summary>
/// Allocates raw native memory of the given size.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static void* @new(uint size);

/// <summary>
/// Base assignment for any GX object, copying native state into target.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.GxObject* GxObjectAssign(GarXface4.GxObject* target, GarXface4.GxObject* source);

/// <summary>
/// Pair with CourseCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CourseDestroy(GarXface4.Course* course);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.Course* CourseCreate(GarXface4.Course* course);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint CourseGetId(GarXface4.Course* course);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint CourseGetIndex(GarXface4.Course* course);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CourseSetIndex(GarXface4.Course* course, uint value);

/// <summary>
/// Returned name pointers refer to native storage and should be copied before the owner changes.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* CourseGetName(GarXface4.Course* course);

/// <summary>
/// The setter receives a native char pointer, so the caller must keep the buffer alive for the
/// duration of the call.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CourseSetName(GarXface4.Course* course, sbyte* value);

/// <summary>
/// Pair with CourseLimitsCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void CourseLimitsDestroy(GarXface4.CourseLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.CourseLimits* CourseLimitsCreate(GarXface4.CourseLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint CourseLimitsGetLimit1(GarXface4.CourseLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint CourseLimitsGetLimit2(GarXface4.CourseLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint CourseLimitsGetLimit3(GarXface4.CourseLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint CourseLimitsGetLimit4(GarXface4.CourseLimits* limits);

/// <summary>
/// Pair with CoursePointCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CoursePointDestroy(GarXface4.CoursePoint* point);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.CoursePoint* CoursePointCreate(GarXface4.CoursePoint* point);

/// <summary>
/// Enum values cross the boundary as raw ints with no range check.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.CoursePoint.CoursePointTypes CoursePointGetType(GarXface4.CoursePoint* point);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CoursePointSetType(GarXface4.CoursePoint* point, GarXface4.CoursePoint.CoursePointTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint CoursePointGetCourseIndex(GarXface4.CoursePoint* point);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CoursePointSetCourseIndex(GarXface4.CoursePoint* point, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint CoursePointGetTrackPointTime(GarXface4.CoursePoint* point);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CoursePointSetTrackPointTime(GarXface4.CoursePoint* point, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* CoursePointGetName(GarXface4.CoursePoint* point);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void CoursePointSetName(GarXface4.CoursePoint* point, sbyte* value);

/// <summary>
/// The list calls return a pointer to an item held in the list. That item stays owned by the list
/// and goes away when the list is cleared.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Course* CourseListInsertAt(GarXface4.CourseList* list, uint index, GarXface4.Course* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Course* CourseListAdd(GarXface4.CourseList* list, GarXface4.Course* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Course* CourseListGetAt(GarXface4.CourseList* list, uint index);

/// <summary>
/// Clears every item in place, which invalidates any item pointers obtained earlier from GetAt.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void GxListClear(GarXface4.GxList* list);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.CoursePoint* CoursePointListInsertAt(GarXface4.CoursePointList* list, uint index, GarXface4.CoursePoint* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.CoursePoint* CoursePointListAdd(GarXface4.CoursePointList* list, GarXface4.CoursePoint* item);

/// <summary>
/// Removing an item moves later items down by one index, so indexes held across this call become
/// stale.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void GxListRemoveAt(GarXface4.GxList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.CoursePoint* CoursePointListGetAt(GarXface4.CoursePointList* list, uint index);

/// <summary>
/// String assignment uses the native copy semantics.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static std.basic_string* StringAssign(std.basic_string* target, std.basic_string* source);

/// <summary>
/// Destroys a native string constructed in caller memory.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static void StringDestroy(std.basic_string* text);

/// <summary>
/// The pointer returned by c_str is valid only until the string changes.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static sbyte* StringCStr(std.basic_string* text);

/// <summary>
/// Error holder assignment is native.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static std.ErrorHolder* ErrorHolderAssign(std.ErrorHolder* target, std.ErrorHolder* source);

/// <summary>
/// Returns an activity held inside the profile by index. Destroying the profile invalidates this
/// pointer.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity* FitnessUserProfileGetActivity(GarXface4.FitnessUserProfile* profile, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity.HeartRateZone* ActivityGetHeartRateZone(GarXface4.FitnessUserProfile.Activity* activity, uint index);

/// <summary>
/// Gives the native code that HandleGxExceptions maps to a managed type.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint GxExceptionGetErrorCode(GarXface4.Exceptions.GxException* exception);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity.SpeedZone* ActivityGetSpeedZone(GarXface4.FitnessUserProfile.Activity* activity, uint index);

/// <summary>
/// Pair with SpeedZoneCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SpeedZoneDestroy(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity.SpeedZone* SpeedZoneCreate(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone);

/// <summary>
/// No heart rate zone destroy is declared.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity.HeartRateZone* HeartRateZoneCreate(GarXface4.FitnessUserProfile.Activity.HeartRateZone* zone);

/// <summary>
/// Pair with ActivityCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void ActivityDestroy(GarXface4.FitnessUserProfile.Activity* activity);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile.Activity* ActivityCreate(GarXface4.FitnessUserProfile.Activity* activity);

/// <summary>
/// Pair with FitnessUserProfileCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileDestroy(GarXface4.FitnessUserProfile* profile);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile* FitnessUserProfileCreate(GarXface4.FitnessUserProfile* profile);

/// <summary>
/// The lists returned from Gps stay owned by the Gps object and are refilled by later commands.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.FlightBookRecordList* GpsGetFlightBookRecords(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.TrackLogList* GpsGetTrackLogs(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.WaypointCategoryList* GpsGetWaypointCategories(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.WaypointList* GpsGetWaypoints(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.RouteList* GpsGetRoutes(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FitnessUserProfile* GpsGetFitnessUserProfile(GarXface4.Gps* gps);

/// <summary>
/// The bool is marshalled as one byte to match the native bool; the return value is a status code.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int GpsSetOption1(GarXface4.Gps* gps, [MarshalAs(UnmanagedType.U1)] bool value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int GpsSetOption2(GarXface4.Gps* gps, [MarshalAs(UnmanagedType.U1)] bool value);

/// <summary>
/// PVT, position, date and product data are returned as pointers into the Gps and are refreshed by
/// later commands.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.PVTdata* GpsGetPvtData(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Position* GpsGetPosition(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.DateTime* GpsGetDateTime(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.ProductData* GpsGetProductData(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.RunDataList* GpsGetRunData(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.LapDataList* GpsGetLapData(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint GpsGetValue1(GarXface4.Gps* gps);

/// <summary>
/// The return is marshalled as a single byte so that any nonzero byte means true.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
internal static partial bool GpsIsOpen(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FlightBookRecord* FlightBookRecordListInsertAt(GarXface4.FlightBookRecordList* list, uint index, GarXface4.FlightBookRecord* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FlightBookRecord* FlightBookRecordListAdd(GarXface4.FlightBookRecordList* list, GarXface4.FlightBookRecord* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FlightBookRecord* FlightBookRecordAssign(GarXface4.FlightBookRecord* target, GarXface4.FlightBookRecord* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.FlightBookRecord* FlightBookRecordListGetAt(GarXface4.FlightBookRecordList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int FlightBookRecordGetInt1(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetInt1(GarXface4.FlightBookRecord* record, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.SemicirclePosition* FlightBookRecordGetPosition1(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint FlightBookRecordGetTakeoffTime(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetTakeoffTime(GarXface4.FlightBookRecord* record, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial uint FlightBookRecordGetLandingTime(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetLandingTime(GarXface4.FlightBookRecord* record, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial float FlightBookRecordGetMaxAltitude(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetMaxAltitude(GarXface4.FlightBookRecord* record, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float FlightBookRecordGetFloat2(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetFloat2(GarXface4.FlightBookRecord* record, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int FlightBookRecordGetNumberOfLandings(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetNumberOfLandings(GarXface4.FlightBookRecord* record, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.SemicirclePosition* FlightBookRecordGetPosition2(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float FlightBookRecordGetFloat3(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetFloat3(GarXface4.FlightBookRecord* record, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* FlightBookRecordGetDepartureName(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetDepartureName(GarXface4.FlightBookRecord* record, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* FlightBookRecordGetText2(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetText2(GarXface4.FlightBookRecord* record, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool FlightBookRecordGetFlag(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetFlag(GarXface4.FlightBookRecord* record, [MarshalAs(UnmanagedType.U1)] bool value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* FlightBookRecordGetArrivalName(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordSetArrivalName(GarXface4.FlightBookRecord* record, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* FlightBookRecordGetText4(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetText4(GarXface4.FlightBookRecord* record, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* FlightBookRecordGetText5(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FlightBookRecordSetText5(GarXface4.FlightBookRecord* record, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData* RunDataListInsertAt(GarXface4.RunDataList* list, uint index, GarXface4.RunData* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData* RunDataListAdd(GarXface4.RunDataList* list, GarXface4.RunData* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData* RunDataListGetAt(GarXface4.RunDataList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint RunDataGetUInt1(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetUInt1(GarXface4.RunData* runData, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float RunDataGetFloat1(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetFloat1(GarXface4.RunData* runData, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint RunDataGetUInt2(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetUInt2(GarXface4.RunData* runData, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float RunDataGetFloat2(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetFloat2(GarXface4.RunData* runData, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint RunDataGetUInt3(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetUInt3(GarXface4.RunData* runData, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData.SportTypes RunDataGetSportType(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetSportType(GarXface4.RunData* runData, GarXface4.RunData.SportTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData.ProgramTypes RunDataGetProgramType(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetProgramType(GarXface4.RunData* runData, GarXface4.RunData.ProgramTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData.MultiSportTypes RunDataGetMultiSportType(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetMultiSportType(GarXface4.RunData* runData, GarXface4.RunData.MultiSportTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint RunDataGetUInt4(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetUInt4(GarXface4.RunData* runData, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint RunDataGetUInt5(GarXface4.RunData* runData);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RunDataSetUInt5(GarXface4.RunData* runData, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int PvtDataGetInt1(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat1(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat2(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat3(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool PvtDataGetFlag(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double PvtDataGetDouble(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat4(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int PvtDataGetInt2(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.PVTdata.FixTypes PvtDataGetFixType(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat5(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat6(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat7(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float PvtDataGetFloat8(GarXface4.PVTdata* pvt);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData* LapDataListInsertAt(GarXface4.LapDataList* list, uint index, GarXface4.LapData* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData* LapDataListAdd(GarXface4.LapDataList* list, GarXface4.LapData* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData* LapDataListGetAt(GarXface4.LapDataList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData.TriggerMethods LapDataGetTriggerMethod(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt1(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt1(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt2(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt2(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float LapDataGetFloat1(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetFloat1(GarXface4.LapData* lap, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt3(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt3(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float LapDataGetFloat2(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetFloat2(GarXface4.LapData* lap, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint LapDataGetUInt1(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetUInt1(GarXface4.LapData* lap, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData.IntensityTypes LapDataGetIntensity(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetIntensity(GarXface4.LapData* lap, GarXface4.LapData.IntensityTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt4(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt4(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt5(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt5(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt6(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt6(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.SemicirclePosition* LapDataGetPosition1(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.SemicirclePosition* LapDataGetPosition2(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint LapDataGetUInt2(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetUInt2(GarXface4.LapData* lap, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LapDataGetInt7(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataSetInt7(GarXface4.LapData* lap, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Route* RouteListInsertAt(GarXface4.RouteList* list, uint index, GarXface4.Route* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Route* RouteListAdd(GarXface4.RouteList* list, GarXface4.Route* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Route* RouteAssign(GarXface4.Route* target, GarXface4.Route* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Route* RouteListGetAt(GarXface4.RouteList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* RouteGetName(GarXface4.Route* route);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RouteSetName(GarXface4.Route* route, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RouteSetNumber(GarXface4.Route* route, short value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static short RouteGetNumber(GarXface4.Route* route);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WaypointCategory* WaypointCategoryListInsertAt(GarXface4.WaypointCategoryList* list, uint index, GarXface4.WaypointCategory* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WaypointCategory* WaypointCategoryListAdd(GarXface4.WaypointCategoryList* list, GarXface4.WaypointCategory* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointCategoryDestroy(GarXface4.WaypointCategory* category);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WaypointCategory* WaypointCategoryCreate(GarXface4.WaypointCategory* category);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointCategorySetName(GarXface4.WaypointCategory* category, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointCategoryGetName(GarXface4.WaypointCategory* category);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WaypointCategory* WaypointCategoryListGetAt(GarXface4.WaypointCategoryList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackLog* TrackLogListInsertAt(GarXface4.TrackLogList* list, uint index, GarXface4.TrackLog* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackLog* TrackLogListAdd(GarXface4.TrackLogList* list, GarXface4.TrackLog* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackLog* TrackLogListGetAt(GarXface4.TrackLogList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackLog* TrackLogAssign(GarXface4.TrackLog* target, GarXface4.TrackLog* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackpointList* TrackLogGetTrackpoints(GarXface4.TrackLog* trackLog);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* TrackLogGetName(GarXface4.TrackLog* trackLog);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackLogSetName(GarXface4.TrackLog* trackLog, sbyte* value);

/// <summary>
/// Both sets and returns a flag; the return value comes from native code.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool TrackLogSetFlag(GarXface4.TrackLog* trackLog, [MarshalAs(UnmanagedType.U1)] bool value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool TrackLogGetFlag(GarXface4.TrackLog* trackLog);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackLogSetByte(GarXface4.TrackLog* trackLog, byte value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static byte TrackLogGetByte(GarXface4.TrackLog* trackLog);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Trackpoint* TrackpointListAdd(GarXface4.TrackpointList* list, GarXface4.Trackpoint* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Trackpoint* TrackpointListInsertAt(GarXface4.TrackpointList* list, uint index, GarXface4.Trackpoint* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Trackpoint* TrackpointAssign(GarXface4.Trackpoint* target, GarXface4.Trackpoint* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Trackpoint* TrackpointListGetAt(GarXface4.TrackpointList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float TrackpointGetFloat1(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackpointSetFloat1(GarXface4.Trackpoint* trackpoint, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool TrackpointGetFlag1(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackpointSetFlag1(GarXface4.Trackpoint* trackpoint, [MarshalAs(UnmanagedType.U1)] bool value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int TrackpointGetInt1(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackpointSetInt1(GarXface4.Trackpoint* trackpoint, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
[return: MarshalAs(UnmanagedType.U1)]
extern internal static bool TrackpointGetFlag2(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float TrackpointGetFloat2(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackpointSetFloat2(GarXface4.Trackpoint* trackpoint, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int TrackpointGetInt2(GarXface4.Trackpoint* trackpoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void TrackpointSetInt2(GarXface4.Trackpoint* trackpoint, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Waypoint* WaypointListInsertAt(GarXface4.WaypointList* list, uint index, GarXface4.Waypoint* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Waypoint* WaypointListAdd(GarXface4.WaypointList* list, GarXface4.Waypoint* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Waypoint* WaypointAssign(GarXface4.Waypoint* target, GarXface4.Waypoint* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Waypoint* WaypointListGetAt(GarXface4.WaypointList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int LocationGetInt1(GarXface4.Location* location);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LocationSetInt1(GarXface4.Location* location, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float WaypointGetFloat1(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetFloat1(GarXface4.Waypoint* waypoint, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static short WaypointGetShort1(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetShort1(GarXface4.Waypoint* waypoint, short value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText1(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText1(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float WaypointGetFloat2(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetFloat2(GarXface4.Waypoint* waypoint, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int SemicirclePositionGetValue1(GarXface4.SemicirclePosition* position);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SemicirclePositionSetValue1(GarXface4.SemicirclePosition* position, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int SemicirclePositionGetValue2(GarXface4.SemicirclePosition* position);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.SemicirclePosition* LocationGetPosition(GarXface4.Location* location);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SemicirclePositionSetValue2(GarXface4.SemicirclePosition* position, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText2(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText2(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText3(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText3(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText4(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static short WaypointGetShort2(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetShort2(GarXface4.Waypoint* waypoint, short value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float LocationGetFloat1(GarXface4.Location* location);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LocationSetFloat1(GarXface4.Location* location, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText5(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText5(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText6(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText6(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static short WaypointGetShort3(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetShort3(GarXface4.Waypoint* waypoint, short value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static short WaypointGetShort4(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetShort4(GarXface4.Waypoint* waypoint, short value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText7(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText7(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int WaypointGetInt1(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetInt1(GarXface4.Waypoint* waypoint, int value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float LocationGetFloat2(GarXface4.Location* location);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LocationSetFloat2(GarXface4.Location* location, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WaypointGetText8(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointSetText8(GarXface4.Waypoint* waypoint, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double PositionGetValue1(GarXface4.Position* position);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double PositionGetValue2(GarXface4.Position* position);

/// <summary>
/// The capabilities pointer is read through the fixed-offset getters below.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.ProtocolCapabilities* ProductDataGetProtocolCapabilities(GarXface4.ProductData* product);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial float ProductDataGetSoftwareVersion(GarXface4.ProductData* product);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int ProductDataGetProductId(GarXface4.ProductData* product);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* ProductDataGetDescription(GarXface4.ProductData* product);

/// <summary>
/// The zone name is owned by the zone.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* SpeedZoneGetName(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SpeedZoneSetName(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float SpeedZoneGetFloat1(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SpeedZoneSetFloat1(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float SpeedZoneGetFloat2(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void SpeedZoneSetFloat2(GarXface4.FitnessUserProfile.Activity.SpeedZone* zone, float value);

/// <summary>
/// Heart rate zone values are unsigned, so they cannot be negative.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint HeartRateZoneGetUInt1(GarXface4.FitnessUserProfile.Activity.HeartRateZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void HeartRateZoneSetUInt1(GarXface4.FitnessUserProfile.Activity.HeartRateZone* zone, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint HeartRateZoneGetUInt2(GarXface4.FitnessUserProfile.Activity.HeartRateZone* zone);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void HeartRateZoneSetUInt2(GarXface4.FitnessUserProfile.Activity.HeartRateZone* zone, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float ActivityGetFloat1(GarXface4.FitnessUserProfile.Activity* activity);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void ActivitySetFloat1(GarXface4.FitnessUserProfile.Activity* activity, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float ActivityGetFloat2(GarXface4.FitnessUserProfile.Activity* activity);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void ActivitySetFloat2(GarXface4.FitnessUserProfile.Activity* activity, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float FitnessUserProfileGetFloat1(GarXface4.FitnessUserProfile* profile);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileSetFloat1(GarXface4.FitnessUserProfile* profile, float value);

/// <summary>
/// There is a setter here but no native getter; the getter reads byte 36 directly.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileSetGender(GarXface4.FitnessUserProfile* profile, GarXface4.FitnessUserProfile.GenderTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint FitnessUserProfileGetUInt1(GarXface4.FitnessUserProfile* profile);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileSetUInt1(GarXface4.FitnessUserProfile* profile, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint FitnessUserProfileGetUInt2(GarXface4.FitnessUserProfile* profile);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileSetUInt2(GarXface4.FitnessUserProfile* profile, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint FitnessUserProfileGetUInt3(GarXface4.FitnessUserProfile* profile);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void FitnessUserProfileSetUInt3(GarXface4.FitnessUserProfile* profile, uint value);

/// <summary>
/// Pair with FlightBookRecordCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void FlightBookRecordDestroy(GarXface4.FlightBookRecord* record);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.FlightBookRecord* FlightBookRecordCreate(GarXface4.FlightBookRecord* record);

/// <summary>
/// Commands that take a notifier report progress through it, so the notifier must outlive the call.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadWaypoints(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsUploadWaypoints(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

/// <summary>
/// These commands take no notifier and so report no progress.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsClose(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadWaypointCategories(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadRoutes(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsUploadRoutes(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadTrackLogs(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsUploadTrackLogs(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadLapData(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadRunData(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadWorkouts(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsUploadWorkouts(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadCourses(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsUploadCourses(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadFlightBookRecords(GarXface4.Gps* gps, GarXface4.ProgressNotifier* notifier);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsStartPvt(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsStopPvt(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadPvtData(GarXface4.Gps* gps);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsDownloadDateTime(GarXface4.Gps* gps);

/// <summary>
/// Opens the device on gps and returns a status code rather than throwing.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial int GpsOpen(GarXface4.Gps* gps, GarXface4.GpsDevice* device);

/// <summary>
/// Destroying the Gps releases the lists it owns.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void GpsDestroy(GarXface4.Gps* gps);

/// <summary>
/// Pair with GpsUsbDeviceCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void GpsUsbDeviceDestroy(GarXface4.GpsUsbDevice* device);

/// <summary>
/// Pair with GpsComPortDeviceCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void GpsComPortDeviceDestroy(GarXface4.GpsComPortDevice* device);

/// <summary>
/// Constructs the Gps into memory the caller provides; pair it with GpsDestroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.Gps* GpsCreate(GarXface4.Gps* gps);

/// <summary>
/// Placement-style create: the caller supplies the memory in device, and this call constructs into
/// it and returns the same pointer.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.GpsComPortDevice* GpsComPortDeviceCreate(GarXface4.GpsComPortDevice* device, sbyte* portName, [MarshalAs(UnmanagedType.U1)] bool option);

/// <summary>
/// Like the COM port create, this constructs into device using the given name.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.GpsUsbDevice* GpsUsbDeviceCreate(GarXface4.GpsUsbDevice* device, sbyte* deviceName, [MarshalAs(UnmanagedType.U1)] bool option);

/// <summary>
/// Pair with LapDataCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LapDataDestroy(GarXface4.LapData* lap);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.LapData* LapDataCreate(GarXface4.LapData* lap);

/// <summary>
/// The base destroy pairs with any logger device create.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void MsgLoggerDeviceDestroy(LansaRioMessageLogger.MsgLoggerDevice* device);

/// <summary>
/// Constructs the file logger into caller memory; release it with MsgLoggerDeviceDestroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static LansaRioMessageLogger.MsgLoggerFileDevice* MsgLoggerFileDeviceCreate(LansaRioMessageLogger.MsgLoggerFileDevice* device, sbyte* fileName, [MarshalAs(UnmanagedType.U1)] bool option);

/// <summary>
/// Pair with RouteCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void RouteDestroy(GarXface4.Route* route);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Route* RouteCreate(GarXface4.Route* route);

/// <summary>
/// Generic destroy for items handled through the base object type.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void GxObjectDestroy(GarXface4.GxObject* item);

/// <summary>
/// No matching RunData destroy is declared; items are released through GxObjectDestroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.RunData* RunDataCreate(GarXface4.RunData* runData);

/// <summary>
/// TrackLog objects are also released through the generic destroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.TrackLog* TrackLogCreate(GarXface4.TrackLog* trackLog);

/// <summary>
/// Pairs with location objects created elsewhere.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void LocationDestroy(GarXface4.Location* location);

/// <summary>
/// Trackpoints are released through the generic destroy as well.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Trackpoint* TrackpointCreate(GarXface4.Trackpoint* trackpoint);

/// <summary>
/// Pair with UsbDeviceNameListCreate on the same pointer.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial void UsbDeviceNameListDestroy(GarXface4.UsbDeviceNameList* list);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.UsbDeviceNameList* UsbDeviceNameListCreate(GarXface4.UsbDeviceNameList* list);

/// <summary>
/// The name pointer is owned by the list entry.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial sbyte* UsbDeviceNameGetName(GarXface4.UsbDeviceName* deviceName);

/// <summary>
/// The index must be less than the list count.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
internal static partial GarXface4.UsbDeviceName* UsbDeviceNameListGetAt(GarXface4.UsbDeviceNameList* list, uint index);

/// <summary>
/// The result comes from native code. Factor and offset are passed through unchanged.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint ConvertValue(uint value, double factor, uint offset, [MarshalAs(UnmanagedType.U1)] bool option);

/// <summary>
/// A single-argument native conversion, distinct from the factor overload.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint ConvertValue2(uint value);

/// <summary>
/// The overload is chosen by the number of arguments.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint ConvertValue(uint value);

/// <summary>
/// The 64-bit time functions are bound by name from msvcrt.dll with the cdecl convention, so the
/// long and tm layouts must match the CRT.
/// </summary>
[DllImport("msvcrt.dll", EntryPoint = "_mktime64", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static long _mktime64(tm* time);

/// <summary>
/// The secure variant writes into the caller's tm and returns an error number.
/// </summary>
[DllImport("msvcrt.dll", EntryPoint = "_localtime64_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.Unmanaged)]
extern internal static int _localtime64_s(tm* time, long* seconds);

/// <summary>
/// Pair with WaypointCreate.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WaypointDestroy(GarXface4.Waypoint* waypoint);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Waypoint* WaypointCreate(GarXface4.Waypoint* waypoint);

/// <summary>
/// Overloads are picked by argument type, so passing an int instead of a double calls a different
/// native conversion.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int ConvertToInt(int value, uint count, double factor);

/// <summary>
/// Two-argument form, without count.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int ConvertToInt(int value, double factor);

/// <summary>
/// Converts an int to a double in native code.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double ConvertToDouble(int value);

/// <summary>
/// Converts in the opposite direction to ConvertToDouble.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static int ConvertToInt(double value);

/// <summary>
/// Both double conversions are done in native code.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double ConvertDouble1(double value);

/// <summary>
/// Companion to ConvertDouble1.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static double ConvertDouble2(double value);

/// <summary>
/// Step assignment copies into target and returns target.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.Step* WorkoutStepAssign(GarXface4.Workout.Step* target, GarXface4.Workout.Step* source);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.Step* WorkoutStepCreate(GarXface4.Workout.Step* step);

/// <summary>
/// Steps are addressed by index into the workout; the pointer stays valid only while the workout
/// does.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.Step* WorkoutGetStep(GarXface4.Workout* workout, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout* WorkoutAssign(GarXface4.Workout* target, GarXface4.Workout* source);

/// <summary>
/// No workout destroy is declared; release goes through GxObjectDestroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout* WorkoutCreate(GarXface4.Workout* workout);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutStepGetUInt1(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetUInt1(GarXface4.Workout.Step* step, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutStepGetUInt2(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetUInt2(GarXface4.Workout.Step* step, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float WorkoutStepGetFloat1(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetFloat1(GarXface4.Workout.Step* step, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static float WorkoutStepGetFloat2(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetFloat2(GarXface4.Workout.Step* step, float value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.Step.IntensityTypes WorkoutStepGetIntensity(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetIntensity(GarXface4.Workout.Step* step, GarXface4.Workout.Step.IntensityTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutStepGetUInt3(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetUInt3(GarXface4.Workout.Step* step, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.Step.DurationTypes WorkoutStepGetDurationType(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetDurationType(GarXface4.Workout.Step* step, GarXface4.Workout.Step.DurationTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WorkoutStepGetName(GarXface4.Workout.Step* step);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutStepSetName(GarXface4.Workout.Step* step, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout.SportTypes WorkoutGetSportType(GarXface4.Workout* workout);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutSetSportType(GarXface4.Workout* workout, GarXface4.Workout.SportTypes value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutGetUInt1(GarXface4.Workout* workout);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutSetUInt1(GarXface4.Workout* workout, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WorkoutGetName(GarXface4.Workout* workout);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutSetName(GarXface4.Workout* workout, sbyte* value);

/// <summary>
/// No limits destroy is declared either.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutLimits* WorkoutLimitsCreate(GarXface4.WorkoutLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutLimitsGetLimit1(GarXface4.WorkoutLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutLimitsSetLimit1(GarXface4.WorkoutLimits* limits, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutLimitsGetLimit2(GarXface4.WorkoutLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutLimitsSetLimit2(GarXface4.WorkoutLimits* limits, uint value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutLimitsGetLimit3(GarXface4.WorkoutLimits* limits);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutLimitsSetLimit3(GarXface4.WorkoutLimits* limits, uint value);

/// <summary>
/// Assign copies source into target and returns target, following native assignment semantics.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutOccurance* WorkoutOccuranceAssign(GarXface4.WorkoutOccurance* target, GarXface4.WorkoutOccurance* source);

/// <summary>
/// Occurrences are released through the generic destroy.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutOccurance* WorkoutOccuranceCreate(GarXface4.WorkoutOccurance* occurance);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static sbyte* WorkoutOccuranceGetName(GarXface4.WorkoutOccurance* occurance);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutOccuranceSetName(GarXface4.WorkoutOccurance* occurance, sbyte* value);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static uint WorkoutOccuranceGetUInt1(GarXface4.WorkoutOccurance* occurance);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static void WorkoutOccuranceSetUInt1(GarXface4.WorkoutOccurance* occurance, uint value);

/// <summary>
/// Items added to a list are owned by that list.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutOccurance* WorkoutOccuranceListAdd(GarXface4.WorkoutOccuranceList* list, GarXface4.WorkoutOccurance* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutOccurance* WorkoutOccuranceListInsertAt(GarXface4.WorkoutOccuranceList* list, uint index, GarXface4.WorkoutOccurance* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.WorkoutOccurance* WorkoutOccuranceListGetAt(GarXface4.WorkoutOccuranceList* list, uint index);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout* WorkoutListAdd(GarXface4.WorkoutList* list, GarXface4.Workout* item);

[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout* WorkoutListInsertAt(GarXface4.WorkoutList* list, uint index, GarXface4.Workout* item);

/// <summary>
/// The index must be less than the list count.
/// </summary>
[SuppressUnmanagedCodeSecurity]
[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
extern internal static GarXface4.Workout* WorkoutListGetAt(GarXface4.WorkoutList* list, uint index);

/// <summary>
/// Reads gender straight from byte 36 of the native profile, because no native getter for it is
/// declared. The offset must match the native struct layout.
/// </summary>
internal static GarXface4.FitnessUserProfile.GenderTypes FitnessUserProfileGetGender(GarXface4.FitnessUserProfile* profile)
{
    // The raw int is cast to the enum without range checking, so unknown values pass through as
    // they are.
    return (GarXface4.FitnessUserProfile.GenderTypes)(*(int*)((byte*)profile + 36));
}

/// <summary>
/// The message text is a std::basic_string at byte 12 of the error object, past the base exception
/// part. If the native layout changes, this reads garbage.
/// </summary>
internal static sbyte* LogicErrorWhat(std.logic_error* error)
{
    // The pointer is owned by the string inside the error and stays valid only while the error
    // object lives.
    return StringCStr((std.basic_string*)((byte*)error + 12));
}

/// <summary>
/// Uses the same offset-12 string layout as LogicErrorWhat.
/// </summary>
internal static sbyte* RuntimeErrorWhat(std.runtime_error* error)
{
    // The same lifetime rule applies as in LogicErrorWhat.
    return StringCStr((std.basic_string*)((byte*)error + 12));
}

/// <summary>
/// The route's waypoint list pointer sits at byte 8. The returned list is owned by the route, so it
/// must not be destroyed separately.
/// </summary>
internal static GarXface4.WaypointList* RouteGetWaypoints(GarXface4.Route* route)
{
    // Reading the pointer does not copy the list.
    return *(GarXface4.WaypointList**)((byte*)route + 8);
}

/// <summary>
/// The DateTime fields are consecutive 4-byte ints at offsets 0 through 20, read by offset because
/// no native getters exist.
/// </summary>
internal static int DateTimeGetField8(GarXface4.DateTime* dateTime)
{
    return *(int*)((byte*)dateTime + 8);
}

internal static int DateTimeGetField0(GarXface4.DateTime* dateTime)
{
    // Offset 0 is the first int field of the native DateTime.
    return *(int*)dateTime;
}

internal static int DateTimeGetField4(GarXface4.DateTime* dateTime)
{
    return *(int*)((byte*)dateTime + 4);
}

internal static int DateTimeGetField12(GarXface4.DateTime* dateTime)
{
    return *(int*)((byte*)dateTime + 12);
}

internal static int DateTimeGetField16(GarXface4.DateTime* dateTime)
{
    return *(int*)((byte*)dateTime + 16);
}

internal static int DateTimeGetField20(GarXface4.DateTime* dateTime)
{
    return *(int*)((byte*)dateTime + 20);
}

/// <summary>
/// The capability entries are 2-byte shorts read at even offsets from 0 to 84. The gaps in offsets
/// are entries that no method reads.
/// </summary>
internal static short ProtocolCapabilitiesGetEntry0(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)capabilities;
}

internal static short ProtocolCapabilitiesGetEntry2(GarXface4.ProtocolCapabilities* capabilities)
{
    // Two-byte spacing means entry n sits at offset 2n from the start.
    return *(short*)((byte*)capabilities + 2);
}

internal static short ProtocolCapabilitiesGetEntry74(GarXface4.ProtocolCapabilities* capabilities)
{
    // Higher offsets such as 74 and 78 to 84 must stay within the native capabilities struct.
    return *(short*)((byte*)capabilities + 74);
}

internal static short ProtocolCapabilitiesGetEntry6(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 6);
}

internal static short ProtocolCapabilitiesGetEntry8(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 8);
}

internal static short ProtocolCapabilitiesGetEntry78(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 78);
}

internal static short ProtocolCapabilitiesGetEntry80(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 80);
}

internal static short ProtocolCapabilitiesGetEntry4(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 4);
}

internal static short ProtocolCapabilitiesGetEntry10(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 10);
}

internal static short ProtocolCapabilitiesGetEntry12(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 12);
}

internal static short ProtocolCapabilitiesGetEntry14(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 14);
}

internal static short ProtocolCapabilitiesGetEntry16(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 16);
}

internal static short ProtocolCapabilitiesGetEntry24(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 24);
}

internal static short ProtocolCapabilitiesGetEntry22(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 22);
}

internal static short ProtocolCapabilitiesGetEntry26(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 26);
}

internal static short ProtocolCapabilitiesGetEntry28(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 28);
}

internal static short ProtocolCapabilitiesGetEntry30(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 30);
}

internal static short ProtocolCapabilitiesGetEntry32(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 32);
}

internal static short ProtocolCapabilitiesGetEntry34(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 34);
}

internal static short ProtocolCapabilitiesGetEntry36(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 36);
}

internal static short ProtocolCapabilitiesGetEntry38(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 38);
}

internal static short ProtocolCapabilitiesGetEntry40(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 40);
}

internal static short ProtocolCapabilitiesGetEntry46(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 46);
}

internal static short ProtocolCapabilitiesGetEntry42(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 42);
}

internal static short ProtocolCapabilitiesGetEntry44(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 44);
}

internal static short ProtocolCapabilitiesGetEntry48(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 48);
}

internal static short ProtocolCapabilitiesGetEntry52(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 52);
}

internal static short ProtocolCapabilitiesGetEntry50(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 50);
}

internal static short ProtocolCapabilitiesGetEntry54(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 54);
}

internal static short ProtocolCapabilitiesGetEntry56(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 56);
}

internal static short ProtocolCapabilitiesGetEntry58(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 58);
}

internal static short ProtocolCapabilitiesGetEntry60(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 60);
}

internal static short ProtocolCapabilitiesGetEntry82(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 82);
}

internal static short ProtocolCapabilitiesGetEntry84(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 84);
}

internal static short ProtocolCapabilitiesGetEntry64(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 64);
}

internal static short ProtocolCapabilitiesGetEntry68(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 68);
}

internal static short ProtocolCapabilitiesGetEntry66(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 66);
}

internal static short ProtocolCapabilitiesGetEntry72(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 72);
}

internal static short ProtocolCapabilitiesGetEntry70(GarXface4.ProtocolCapabilities* capabilities)
{
    return *(short*)((byte*)capabilities + 70);
}

/// <summary>
/// Empty by design. This base notifier keeps no canceled state, unlike the total, current, abort
/// and complete fields.
/// </summary>
internal static void ProgressNotifierNotifyTransferCanceled(GarXface4.ProgressNotifier* notifier)
{
}

/// <summary>
/// Notifier layout as used here: byte 4 is current, byte 8 is total, byte 12 is the abort flag,
/// byte 14 is transfer complete, and byte 24 (MyProgressNotifier only) is the GCHandle.
/// </summary>
internal static void ProgressNotifierNotifyTotal(GarXface4.ProgressNotifier* notifier, int nTotal)
{
    *(int*)((byte*)notifier + 8) = nTotal;
}

/// <summary>
/// Only the field is written; no event is raised from this base version.
/// </summary>
internal static void ProgressNotifierNotifyCurrent(GarXface4.ProgressNotifier* notifier, int nCurrent)
{
    *(int*)((byte*)notifier + 4) = nCurrent;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool ProgressNotifierGetAbort(GarXface4.ProgressNotifier* notifier)
{
    // Any nonzero byte counts as true, not only 1.
    return *((byte*)notifier + 12) != 0;
}

internal static void ProgressNotifierSetAbort(GarXface4.ProgressNotifier* notifier, [MarshalAs(UnmanagedType.U1)] bool bAbort)
{
    *(bool*)((byte*)notifier + 12) = bAbort;
}

/// <summary>
/// A single byte is set to 1 and left set until ProgressNotifierResetTransferComplete writes 0.
/// </summary>
internal static void ProgressNotifierNotifyTransferComplete(GarXface4.ProgressNotifier* notifier)
{
    *(sbyte*)((byte*)notifier + 14) = 1;
}

/// <summary>
/// Clears the completion flag so that a later transfer can signal it again.
/// </summary>
internal static void ProgressNotifierResetTransferComplete(GarXface4.ProgressNotifier* notifier)
{
    *(sbyte*)((byte*)notifier + 14) = 0;
}

/// <summary>
/// Maps a native error code to a typed managed exception. This method never returns: any code,
/// including 773 and 778 through 783, which have no case, ends in the generic GxException.
/// </summary>
internal static void HandleGxExceptions(int errCode)
{
    switch (errCode)
    {
        // The codes run from 768 upward. A code not listed here falls through the switch to the
        // final throw.
        case 768:
            throw new GarXface.Exceptions.DeviceOpenError();
        case 769:
            throw new GarXface.Exceptions.CheckSumError();
        case 770:
            throw new GarXface.Exceptions.UnexpectedProtocolValue();
        case 771:
            throw new GarXface.Exceptions.IndexOutOfRange();
        case 772:
            throw new GarXface.Exceptions.DeviceIOError();
        case 774:
            throw new GarXface.Exceptions.DeviceNotOpen();
        case 775:
            throw new GarXface.Exceptions.ProtocolCapabilitiesNotSet();
        case 776:
            throw new GarXface.Exceptions.DeviceNotResponding();
        case 777:
            throw new GarXface.Exceptions.InvalidProtocolCapability();
        case 784:
            throw new GarXface.Exceptions.UnsupportedDataType();
    }
    // Reached for every code without a case, so callers should only pass codes they already treat
    // as failures.
    throw new GarXface.Exceptions.GxException();
}

internal static void MyProgressNotifierNotifyTotal(MyProgressNotifier* notifier, int nTotal)
{
    *(int*)((byte*)notifier + 8) = nTotal;
    // Byte 24 of the notifier holds a GCHandle stored at full pointer size.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)((byte*)notifier + 24));
    ((GarXface.Gps)handle.Target).Fire_NotifyTotal(nTotal);
    // Pumps pending window messages so the form stays responsive while the native transfer blocks
    // this thread. Event handlers may run re-entrantly at this point.
    Application.DoEvents();
}

internal static void MyProgressNotifierNotifyCurrent(MyProgressNotifier* notifier, int nCurrent)
{
    *(int*)((byte*)notifier + 4) = nCurrent;
    // Byte 4 keeps the current count and byte 8 keeps the total. Both are written before the event
    // fires, so a handler that reads the notifier sees the new value.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)((byte*)notifier + 24));
    ((GarXface.Gps)handle.Target).Fire_NotifyCurrent(nCurrent);
    // The same re-entrancy applies here as in NotifyTotal.
    Application.DoEvents();
}

internal static void MyProgressNotifierNotifyTransferComplete(MyProgressNotifier* notifier)
{
    *(sbyte*)((byte*)notifier + 14) = 1;
    // Byte 14 is set to 1 before the handler runs, matching
    // ProgressNotifierNotifyTransferComplete. ProgressNotifierResetTransferComplete clears it
    // again.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)((byte*)notifier + 24));
    ((GarXface.Gps)handle.Target).Fire_NotifyTransferComplete();
    // Handlers may start a new transfer from inside this event, re-entering native code.
    Application.DoEvents();
}

internal static void MyProgressNotifierNotifyTransferCanceled(MyProgressNotifier* notifier)
{
    // No field is written for a cancel, only the event is raised. This matches the empty
    // ProgressNotifierNotifyTransferCanceled.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)((byte*)notifier + 24));
    ((GarXface.Gps)handle.Target).Fire_NotifyTransferCanceled();
    // Messages are pumped after the cancel event so the interface updates at once.
    Application.DoEvents();
}

internal static void MyProgressNotifierInquireAbort(MyProgressNotifier* notifier)
{
    // Messages are pumped before the abort flag is read, so a click on a cancel button is
    // processed in time to change the answer.
    Application.DoEvents();
    // Reading the handle after DoEvents means the handle must still be live, so
    // MyProgressNotifierDestroy must not run from inside a message handler.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)((byte*)notifier + 24));
    // The flag at byte 12 is overwritten with whatever Fire_InquireAbort returns. A true set
    // earlier through ProgressNotifierSetAbort is lost if the handler returns false.
    GarXface.Gps gps = (GarXface.Gps)handle.Target;
    *(bool*)((byte*)notifier + 12) = gps.Fire_InquireAbort();
}

/// <summary>
/// Releases the handle stored at byte 24 of the notifier and zeroes the slot. After this, every
/// other MyProgressNotifier callback on the same notifier would call FromIntPtr on zero, so this
/// must run last.
/// </summary>
internal static void MyProgressNotifierDestroy(MyProgressNotifier* notifier)
{
    // Treats byte 24 of the notifier as a GpsRoot, sharing the handle layout that
    // GpsRootDestroy uses.
    GpsRoot* root = (GpsRoot*)((byte*)notifier + 24);
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
    // Free is only valid once per handle; the zeroed slot afterwards is what distinguishes a
    // released notifier.
    handle.Free();
    *(IntPtr*)root = IntPtr.Zero;
}

/// <summary>
/// Allocates a normal GCHandle with a null target and stores it at the start of root.
/// GpsRootAssign later fills in the target, so GpsRootGet returns null until then.
/// </summary>
internal static GpsRoot* GpsRootCreate(GpsRoot* root)
{
    // A normal handle keeps its target alive while allocated. Every GpsRootCreate must be matched
    // by exactly one GpsRootDestroy, or the Gps is never collected.
    IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
    *(IntPtr*)root = handle;
    return root;
}

/// <summary>
/// Frees the handle and zeroes the slot. A second call would pass zero to FromIntPtr, so call this
/// once only.
/// </summary>
internal static void GpsRootDestroy(GpsRoot* root)
{
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
    handle.Free();
    *(IntPtr*)root = IntPtr.Zero;
}

/// <summary>
/// Reuses the existing handle and changes only its target, so no new allocation happens and the
/// stored int stays the same.
/// </summary>
internal static GpsRoot* GpsRootAssign(GpsRoot* root, GarXface.Gps gps)
{
    // Requires that GpsRootCreate has already run on root; otherwise the slot does not hold a
    // valid handle.
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
    // Replacing the target lets the previous Gps be collected once nothing else refers to it.
    handle.Target = gps;
    return root;
}

/// <summary>
/// Returns null if no Gps has been assigned since GpsRootCreate.
/// </summary>
internal static GarXface.Gps GpsRootGet(GpsRoot* root)
{
    GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
    // The cast throws if the handle holds anything other than a Gps.
    return (GarXface.Gps)handle.Target;
}

/// <summary>
/// Forwards to the CRT secure localtime. It returns 0 on success and an error number otherwise, and
/// fills time from the 64-bit seconds.
/// </summary>
internal static int LocalTime(tm* time, long* seconds)
{
    // Arguments are passed straight through, so time and seconds must both be valid pointers.
    return _localtime64_s(time, seconds);
}

/// <summary>
/// Forwards to the CRT _mktime64, which normalises the fields in time and returns -1 if the time
/// cannot be represented.
/// </summary>
internal static long MakeTime(tm* time)
{
    // Time may be modified in place by normalisation.
    return _mktime64(time);
}
}
