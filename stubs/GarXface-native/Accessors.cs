// Stand-in for the native accessor functions of GarXface4 (the C++ half of the mixed-mode
// assembly) as the managed half calls them: GarXface4.Module1, Util, GxListFunctions, Wpt4, Loc4,
// Coord4, Trkpt4, the namespace-level functions (held by Free) and the global pClSTL.
using System;

namespace GarXface4
{
    internal static unsafe class Module1
    {
        internal static void* @new(uint size) { return Memory.New(size); }
        internal static void delete(void* p) { Memory.Delete(p); }

        internal static uint listsize1(GxList* l) { return GxList.Size(l); }
        internal static void list_clear1(GxList* l) { GxList.Clear(l); }
        internal static void list_erase1(GxList* l, uint index) { GxList.Erase(l, index); }

        internal static Waypoint* waypointlist_at1(WaypointList* l, uint i) { return (Waypoint*)GxList.At((GxList*)l, i); }
        internal static Waypoint* waypointlist_push_back1(WaypointList* l, Waypoint* w) { return (Waypoint*)GxList.Add((GxList*)l, w); }
        internal static Waypoint* waypointlist_insert_before1(WaypointList* l, uint i, Waypoint* w) { return (Waypoint*)GxList.Insert((GxList*)l, i, w); }
        internal static void set_waypoint1(Waypoint* d, Waypoint* s) { Waypoint.Copy(d, s); }

        internal static Trackpoint* trackpointlist_at1(TrackpointList* l, uint i) { return (Trackpoint*)GxList.At((GxList*)l, i); }
        internal static Trackpoint* trackpointlist_push_back1(TrackpointList* l, Trackpoint* t) { return (Trackpoint*)GxList.Add((GxList*)l, t); }
        internal static Trackpoint* trackpointlist_insert_before1(TrackpointList* l, uint i, Trackpoint* t) { return (Trackpoint*)GxList.Insert((GxList*)l, i, t); }
        internal static void set_trackpoint1(Trackpoint* d, Trackpoint* s) { *d = *s; }

        internal static TrackLog* trklog_ctor1(TrackLog* t) { return TrackLog.Construct(t); }
        internal static void trklog_dtor1(TrackLog* t) { TrackLog.Destruct(t); }
        internal static byte trklog_color1(TrackLog* t) { return t->color; }
        internal static void set_trklog_color1(TrackLog* t, byte v) { t->color = v; }
        internal static bool trklog_displayonmap1(TrackLog* t) { return t->displayOnMap; }
        internal static void set_trklog_displayonmap1(TrackLog* t, bool v) { t->displayOnMap = v; }
        internal static sbyte* trklog_identifier1(TrackLog* t) { return NText.Get(t->identifier); }
        internal static void set_trklog_identifier1(TrackLog* t, sbyte* v) { NText.Set(ref t->identifier, v); }
        internal static TrackpointList* trklog_trackpoints1(TrackLog* t) { return t->trackpoints; }
        internal static void trklogcpy1(TrackLog* d, TrackLog* s) { TrackLog.Copy(d, s); }
    }

    internal static unsafe class Util
    {
        internal static uint GxListGetCount<T>(T* l) where T : unmanaged { return GxList.Size((GxList*)l); }
        internal static void GxListRemove<T>(T* l, uint index) where T : unmanaged { GxList.Erase((GxList*)l, index); }
        internal static void GxListClear<T>(T* l) where T : unmanaged { GxList.Clear((GxList*)l); }
        internal static void QuickWrk(Workout* d, Workout* s) { Workout.Copy(d, s); }
        internal static void QuickWrkOccur(WorkoutOccurance* d, WorkoutOccurance* s) { WorkoutOccurance.Copy(d, s); }
        internal static void QuickStep(Workout.Step* d, Workout.Step* s) { Workout.Step.Copy(d, s); }
        internal static void GXObject(GxObject* d, GxObject* s) { *d = *s; }
    }

    internal static unsafe class GxListFunctions
    {
        internal static uint ListLen(GxList* l) { return GxList.Size(l); }
        internal static void ListRemove(GxList* l, uint index) { GxList.Erase(l, index); }
        internal static void ListClear(GxList* l) { GxList.Clear(l); }
        internal static Course* ListItem(CourseList* l, uint i) { return (Course*)GxList.At((GxList*)l, i); }
        internal static CoursePoint* ListItem(CoursePointList* l, uint i) { return (CoursePoint*)GxList.At((GxList*)l, i); }
        internal static Course* ListAdd(CourseList* l, Course* c) { return (Course*)GxList.Add((GxList*)l, c); }
        internal static CoursePoint* ListAdd(CoursePointList* l, CoursePoint* c) { return (CoursePoint*)GxList.Add((GxList*)l, c); }
        internal static Course* ListInsert(CourseList* l, uint i, Course* c) { return (Course*)GxList.Insert((GxList*)l, i, c); }
        internal static CoursePoint* ListInsert(CoursePointList* l, uint i, CoursePoint* c) { return (CoursePoint*)GxList.Insert((GxList*)l, i, c); }
    }

    internal static unsafe class Wpt4
    {
        internal static Waypoint* construct(Waypoint* w) { *w = default(Waypoint); w->color = 255; return w; }
        internal static void destruct(Waypoint* w) { Waypoint.Destruct(w); }
        internal static void copy(Waypoint* d, Waypoint* s) { Waypoint.Copy(d, s); }

        internal static sbyte* address_get4(Waypoint* w) { return NText.Get(w->address); }
        internal static void address_set4(Waypoint* w, sbyte* v) { NText.Set(ref w->address, v); }
        internal static sbyte* city_get4(Waypoint* w) { return NText.Get(w->city); }
        internal static void city_set4(Waypoint* w, sbyte* v) { NText.Set(ref w->city, v); }
        internal static sbyte* facility_name_get4(Waypoint* w) { return NText.Get(w->facility_name); }
        internal static void facility_name_set4(Waypoint* w, sbyte* v) { NText.Set(ref w->facility_name, v); }
        internal static sbyte* comment_get(Waypoint* w) { return NText.Get(w->comment); }
        internal static void comment_set(Waypoint* w, sbyte* v) { NText.Set(ref w->comment, v); }
        internal static sbyte* country_code_get(Waypoint* w) { return NText.Get(w->country_code); }
        internal static void country_code_set(Waypoint* w, sbyte* v) { NText.Set(ref w->country_code, v); }
        internal static sbyte* identifier_get(Waypoint* w) { return NText.Get(w->identifier); }
        internal static void identifier_set(Waypoint* w, sbyte* v) { NText.Set(ref w->identifier, v); }
        internal static sbyte* link_id_get(Waypoint* w) { return NText.Get(w->link_id); }
        internal static void link_id_set(Waypoint* w, sbyte* v) { NText.Set(ref w->link_id, v); }
        internal static sbyte* state_get(Waypoint* w) { return NText.Get(w->state); }
        internal static void state_set(Waypoint* w, sbyte* v) { NText.Set(ref w->state, v); }

        internal static int category_get(Waypoint* w) { return w->category; }
        internal static void category_set(Waypoint* w, int v) { w->category = v; }
        internal static short wptclass_get(Waypoint* w) { return w->wptclass; }
        internal static void wptclass_set(Waypoint* w, short v) { w->wptclass = v; }
        internal static short color_get(Waypoint* w) { return w->color; }
        internal static void color_set(Waypoint* w, short v) { w->color = v; }
        internal static short display_option_get(Waypoint* w) { return w->display_option; }
        internal static void display_option_set(Waypoint* w, short v) { w->display_option = v; }
        internal static short symbol_get(Waypoint* w) { return w->symbol; }
        internal static void symbol_set(Waypoint* w, short v) { w->symbol = v; }
        internal static float prox_distance_get(Waypoint* w) { return w->prox_distance; }
        internal static void prox_distance_set(Waypoint* w, float v) { w->prox_distance = v; }
        internal static float temperature_get(Waypoint* w) { return w->temperature; }
        internal static void temperature_set(Waypoint* w, float v) { w->temperature = v; }
    }

    internal static unsafe class Loc4
    {
        internal static float altitude_get(Location* l) { return l->altitude; }
        internal static void altitude_set(Location* l, float v) { l->altitude = v; }
        internal static float depth_get(Location* l) { return l->depth; }
        internal static void depth_set(Location* l, float v) { l->depth = v; }
        internal static int time_get(Location* l) { return l->time; }
        internal static void time_set(Location* l, int v) { l->time = v; }
        internal static SemicirclePosition* coord_get(Location* l) { return &l->coord; }
    }

    internal static unsafe class Coord4
    {
        internal static int latitude_get(SemicirclePosition* p) { return p->lat; }
        internal static void latitude_set(SemicirclePosition* p, int v) { p->lat = v; }
        internal static int longitude_get(SemicirclePosition* p) { return p->lon; }
        internal static void longitude_set(SemicirclePosition* p, int v) { p->lon = v; }
    }

    internal static unsafe class Trkpt4
    {
        internal static Trackpoint* construct(Trackpoint* t) { *t = default(Trackpoint); return t; }
        internal static void destruct(Trackpoint* t) { }
        internal static int cadence_get(Trackpoint* t) { return t->cadence; }
        internal static void cadence_set(Trackpoint* t, int v) { t->cadence = v; }
        internal static float distance_get(Trackpoint* t) { return t->distance; }
        internal static void distance_set(Trackpoint* t, float v) { t->distance = v; }
        internal static bool has_sensor_get(Trackpoint* t) { return t->has_sensor; }
        internal static int heart_rate_get(Trackpoint* t) { return t->heart_rate; }
        internal static void heart_rate_set(Trackpoint* t, int v) { t->heart_rate = v; t->has_sensor = true; }
        internal static bool isNewTrk_get(Trackpoint* t) { return t->isNewTrk; }
        internal static void isNewTrk_set(Trackpoint* t, bool v) { t->isNewTrk = v; }
        internal static float temperature_get(Trackpoint* t) { return t->temperature; }
        internal static void temperature_set(Trackpoint* t, float v) { t->temperature = v; }
    }

    /// <summary>The free functions of the native namespace GarXface4.</summary>
    internal static unsafe class Free
    {
        const double SemicirclesPerDegree = 2147483648.0 / 180.0;

        internal static double WGS84_degreesToRadians(double degrees) { return degrees * System.Math.PI / 180.0; }
        internal static double WGS84_radiansToDegrees(double radians) { return radians * 180.0 / System.Math.PI; }
        internal static int WGS84_degreesToSemicircles(double degrees)
        {
            return unchecked((int)(long)System.Math.Round(degrees * SemicirclesPerDegree));
        }
        internal static int WGS84_degreesToSemicircles(int degrees, double minutes)
        {
            double m = minutes / 60.0;
            return WGS84_degreesToSemicircles(degrees < 0 ? degrees - m : degrees + m);
        }
        internal static int WGS84_degreesToSemicircles(int degrees, uint minutes, double seconds)
        {
            return WGS84_degreesToSemicircles(degrees, minutes + seconds / 60.0);
        }
        internal static double WGS84_semicirclesToDegrees(int semicircles) { return semicircles / SemicirclesPerDegree; }

        internal static uint GxList_size(GxList* l) { return GxList.Size(l); }
        internal static void GxList_eraseIndex(GxList* l, uint index) { GxList.Erase(l, index); }
        internal static void GxList_clear(GxList* l) { GxList.Clear(l); }

        internal static Route* RouteList_at(RouteList* l, uint i) { return (Route*)GxList.At((GxList*)l, i); }
        internal static Route* RouteList_push_back(RouteList* l, Route* r) { return (Route*)GxList.Add((GxList*)l, r); }
        internal static Route* RouteList_insert(RouteList* l, uint i, Route* r) { return (Route*)GxList.Insert((GxList*)l, i, r); }
        internal static void Route_assign(Route* d, Route* s) { d->Copy(s); }

        internal static TrackLog* TrackLogList_at(TrackLogList* l, uint i) { return (TrackLog*)GxList.At((GxList*)l, i); }
        internal static TrackLog* TrackLogList_push_back(TrackLogList* l, TrackLog* t) { return (TrackLog*)GxList.Add((GxList*)l, t); }
        internal static TrackLog* TrackLogList_insert(TrackLogList* l, uint i, TrackLog* t) { return (TrackLog*)GxList.Insert((GxList*)l, i, t); }
        internal static void TrackLog_assign(TrackLog* d, TrackLog* s) { TrackLog.Copy(d, s); }

        internal static LapData* LapDataList_at(LapDataList* l, uint i) { return (LapData*)GxList.At((GxList*)l, i); }
        internal static LapData* LapDataList_push_back(LapDataList* l, LapData* t) { return (LapData*)GxList.Add((GxList*)l, t); }
        internal static LapData* LapDataList_insert(LapDataList* l, uint i, LapData* t) { return (LapData*)GxList.Insert((GxList*)l, i, t); }
        internal static void LapData_assign(LapData* d, LapData* s) { *d = *s; }

        internal static RunData* RunDataList_at(RunDataList* l, uint i) { return (RunData*)GxList.At((GxList*)l, i); }
        internal static RunData* RunDataList_push_back(RunDataList* l, RunData* t) { return (RunData*)GxList.Add((GxList*)l, t); }
        internal static RunData* RunDataList_insert(RunDataList* l, uint i, RunData* t) { return (RunData*)GxList.Insert((GxList*)l, i, t); }
        internal static void RunData_assign(RunData* d, RunData* s) { *d = *s; }

        internal static WaypointCategory* WaypointCategoryList_at(WaypointCategoryList* l, uint i) { return (WaypointCategory*)GxList.At((GxList*)l, i); }
        internal static sbyte* WaypointCategory_get_name(WaypointCategory* c) { return NText.Get(c->name); }
        internal static void WaypointCategory_assign(WaypointCategory* c, sbyte* name) { NText.Set(ref c->name, name); }

        internal static double Position_get_lat(Position* p) { return p->lat; }
        internal static double Position_get_lon(Position* p) { return p->lon; }
        internal static float PVTdata_get_alt(PVTdata* p) { return p->alt; }
        internal static float PVTdata_get_epe(PVTdata* p) { return p->epe; }
        internal static float PVTdata_get_epe_hf(PVTdata* p) { return p->epe_hf; }
        internal static float PVTdata_get_epe_vf(PVTdata* p) { return p->epe_vf; }
        internal static PVTdata.FixTypes PVTdata_get_fix_type(PVTdata* p) { return p->fix_type; }
        internal static int PVTdata_get_leap_sec(PVTdata* p) { return p->leap_sec; }
        internal static float PVTdata_get_msl_hght(PVTdata* p) { return p->msl_hght; }
        internal static double PVTdata_get_tow(PVTdata* p) { return p->tow; }
        internal static bool PVTdata_get_valid(PVTdata* p) { return p->valid; }
        internal static float PVTdata_get_east(PVTdata* p) { return p->east; }
        internal static float PVTdata_get_north(PVTdata* p) { return p->north; }
        internal static float PVTdata_get_up(PVTdata* p) { return p->up; }
        internal static int PVTdata_get_wn_days(PVTdata* p) { return p->wn_days; }
    }
}

/// <summary>The STL-style list helpers of the native core (reached from namespaces GarXface4 and std).</summary>
internal static unsafe class pClSTL
{
    internal static void AssignPtrToPtr(std.NativePointer* d, std.NativePointer* s) { *(IntPtr*)d = *(IntPtr*)s; }
    internal static uint GxList_size(GarXface4.GxList* l) { return GarXface4.GxList.Size(l); }
    internal static void GxList_erase(GarXface4.GxList* l, uint index) { GarXface4.GxList.Erase(l, index); }
    internal static void GxList_clear(GarXface4.GxList* l) { GarXface4.GxList.Clear(l); }
    internal static GarXface4.FlightBookRecord* FlightBookRecordList_at(GarXface4.FlightBookRecordList* l, uint i)
    {
        return (GarXface4.FlightBookRecord*)GarXface4.GxList.At((GarXface4.GxList*)l, i);
    }
    internal static GarXface4.FlightBookRecord* FlightBookRecordList_push_back(GarXface4.FlightBookRecordList* l, GarXface4.FlightBookRecord* r)
    {
        return (GarXface4.FlightBookRecord*)GarXface4.GxList.Add((GarXface4.GxList*)l, r);
    }
    internal static GarXface4.FlightBookRecord* FlightBookRecordList_insert(GarXface4.FlightBookRecordList* l, uint i, GarXface4.FlightBookRecord* r)
    {
        return (GarXface4.FlightBookRecord*)GarXface4.GxList.Insert((GarXface4.GxList*)l, i, r);
    }
    internal static void FlightBookRecord_Assign(GarXface4.FlightBookRecord* d, GarXface4.FlightBookRecord* s)
    {
        GarXface4.FlightBookRecord.Copy(d, s);
    }
}
