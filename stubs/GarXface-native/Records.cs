// Stand-in for the native record types of GarXface4 (the C++ half of the mixed-mode assembly):
// waypoints, track points, track logs, routes, laps, runs, workouts, courses, flight book records,
// PVT data and product data, laid out so that the offsets the managed half reads still hold
// (Route: waypoint list at +8; Course: three 32-bit values at +8/+12/+16; PVTdata starts with a
// Position; the managed allocations of 120/48/24/20/76/48 bytes are large enough).
using System;
using System.Runtime.InteropServices;

namespace GarXface4
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SemicirclePosition
    {
        internal int lat;
        internal int lon;
        public int Lat() { return lat; }
        public void Lat(int v) { lat = v; }
        public int Long() { return lon; }
        public void Long(int v) { lon = v; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Location
    {
        internal SemicirclePosition coord;
        internal float altitude;
        internal float depth;
        internal int time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Waypoint
    {
        internal IntPtr identifier, comment, address, city, state, country_code, facility_name, link_id;
        internal Location location;
        internal int category;
        internal float prox_distance;
        internal float temperature;
        internal short wptclass, color, display_option, symbol;

        internal static void Copy(Waypoint* d, Waypoint* s)
        {
            if (d == s) return;
            Destruct(d);
            *d = *s;
            d->identifier = NText.Dup(s->identifier); d->comment = NText.Dup(s->comment);
            d->address = NText.Dup(s->address); d->city = NText.Dup(s->city); d->state = NText.Dup(s->state);
            d->country_code = NText.Dup(s->country_code); d->facility_name = NText.Dup(s->facility_name);
            d->link_id = NText.Dup(s->link_id);
        }

        internal static void Destruct(Waypoint* w)
        {
            NText.Free(ref w->identifier); NText.Free(ref w->comment); NText.Free(ref w->address);
            NText.Free(ref w->city); NText.Free(ref w->state); NText.Free(ref w->country_code);
            NText.Free(ref w->facility_name); NText.Free(ref w->link_id);
        }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(Waypoint),
            p => *(Waypoint*)p = default(Waypoint), (d, s) => Copy((Waypoint*)d, (Waypoint*)s), p => Destruct((Waypoint*)p));
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Trackpoint
    {
        internal Location location;
        internal float distance;
        internal float temperature;
        internal int heart_rate;
        internal int cadence;
        internal bool isNewTrk;
        internal bool has_sensor;

        internal static readonly ElemKind Kind = ElemKind.Plain<Trackpoint>();
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TrackLog
    {
        internal IntPtr identifier;
        internal TrackpointList* trackpoints;
        internal byte color;
        internal bool displayOnMap;

        internal static TrackLog* Construct(TrackLog* t)
        {
            *t = default(TrackLog);
            t->trackpoints = GxList.Create<TrackpointList>(Trackpoint.Kind);
            t->color = 255;
            t->displayOnMap = true;
            return t;
        }

        internal static void Copy(TrackLog* d, TrackLog* s)
        {
            if (d == s) return;
            NText.Free(ref d->identifier);
            d->identifier = NText.Dup(s->identifier);
            d->color = s->color;
            d->displayOnMap = s->displayOnMap;
            GxList.Assign((GxList*)d->trackpoints, (GxList*)s->trackpoints);
        }

        internal static void Destruct(TrackLog* t)
        {
            NText.Free(ref t->identifier);
            GxList.Destroy((GxList*)t->trackpoints);
            t->trackpoints = null;
        }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(TrackLog),
            p => Construct((TrackLog*)p), (d, s) => Copy((TrackLog*)d, (TrackLog*)s), p => Destruct((TrackLog*)p));
    }

    /// <summary>20 bytes with 4-byte packing: comment, waypoint list (at +8), number.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct Route
    {
        internal IntPtr comment;
        internal WaypointList* waypoints;
        internal short number;

        public Route* Construct()
        {
            fixed (Route* self = &this)
            {
                *self = default(Route);
                self->waypoints = GxList.Create<WaypointList>(Waypoint.Kind);
                return self;
            }
        }

        public void Close()
        {
            NText.Free(ref comment);
            GxList.Destroy((GxList*)waypoints);
            waypoints = null;
        }

        public void Copy(Route* s)
        {
            fixed (Route* self = &this)
            {
                if (self == s) return;
                NText.Free(ref comment);
                comment = NText.Dup(s->comment);
                number = s->number;
                GxList.Assign((GxList*)waypoints, (GxList*)s->waypoints);
            }
        }

        public short Number() { return number; }
        public void Number(short v) { number = v; }
        public sbyte* Comment() { return NText.Get(comment); }
        public void Comment(sbyte* v) { NText.Set(ref comment, v); }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(Route),
            p => ((Route*)p)->Construct(), (d, s) => ((Route*)d)->Copy((Route*)s), p => ((Route*)p)->Close());
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct LapData
    {
        public enum TriggerMethods { Manual = 0, Distance = 1, Location = 2, Time = 3, HeartRate = 4 }
        public enum IntensityTypes { Active = 0, Rest = 1 }

        internal int startTime, totalTime;
        internal float distance, maxSpeed;
        internal SemicirclePosition begin, end;
        internal int calories;
        internal uint avgHeartRate, maxHeartRate;
        internal IntensityTypes intensity;
        internal int avgCadence;
        internal TriggerMethods triggerMethod;
        internal int index, trackIndex, courseIndex;

        public LapData* Construct() { fixed (LapData* self = &this) { *self = default(LapData); return self; } }
        public void Close() { }
        public void Copy(LapData* s) { this = *s; }

        public int AvgCadence() { return avgCadence; }
        public void AvgCadence(int v) { avgCadence = v; }
        public uint AvgHeartRate() { return avgHeartRate; }
        public void AvgHeartRate(uint v) { avgHeartRate = v; }
        public SemicirclePosition* BeginPos() { fixed (SemicirclePosition* p = &begin) return p; }
        public SemicirclePosition* EndPos() { fixed (SemicirclePosition* p = &end) return p; }
        public int Calories() { return calories; }
        public void Calories(int v) { calories = v; }
        public int CourseIndex() { return courseIndex; }
        public void CourseIndex(int v) { courseIndex = v; }
        public int Index() { return index; }
        public void Index(int v) { index = v; }
        public IntensityTypes Intensity() { return intensity; }
        public void Intensity(IntensityTypes v) { intensity = v; }
        public uint MaxHeartRate() { return maxHeartRate; }
        public void MaxHeartRate(uint v) { maxHeartRate = v; }
        public float MaxSpeed() { return maxSpeed; }
        public void MaxSpeed(float v) { maxSpeed = v; }
        public int StartTime() { return startTime; }
        public void StartTime(int v) { startTime = v; }
        public float Distance() { return distance; }
        public void Distance(float v) { distance = v; }
        public int TotalTime() { return totalTime; }
        public void TotalTime(int v) { totalTime = v; }
        public int TrackIndex() { return trackIndex; }
        public void TrackIndex(int v) { trackIndex = v; }
        public TriggerMethods TriggerMethod() { return triggerMethod; }
        public void TriggerMethod(TriggerMethods v) { triggerMethod = v; }

        internal static readonly ElemKind Kind = ElemKind.Plain<LapData>();
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct RunData
    {
        public enum SportTypes { running = 0, biking = 1, other = 2 }
        public enum ProgramTypes { none, virtualPartner, workout, autoMultiSport }
        public enum MultiSportTypes { no = 0, yes = 1, yesAsnInLastGroup = 2 }

        internal uint trackIndex, firstLapIndex, lastLapIndex;
        internal SportTypes sportType;
        internal ProgramTypes programType;
        internal MultiSportTypes multiSportType;
        internal uint virtualPartnerTime;
        internal float virtualPartnerDistance;
        internal uint quickWorkoutTime;
        internal float quickWorkoutDistance;

        public RunData* Construct() { fixed (RunData* self = &this) { *self = default(RunData); return self; } }
        public void Close() { }
        public void Copy(RunData* s) { this = *s; }

        public uint FirstLapIndex() { return firstLapIndex; }
        public void FirstLapIndex(uint v) { firstLapIndex = v; }
        public uint LastLapIndex() { return lastLapIndex; }
        public void LastLapIndex(uint v) { lastLapIndex = v; }
        public MultiSportTypes MultiSportType() { return multiSportType; }
        public void MultiSportType(MultiSportTypes v) { multiSportType = v; }
        public ProgramTypes ProgramType() { return programType; }
        public void ProgramType(ProgramTypes v) { programType = v; }
        public SportTypes SportType() { return sportType; }
        public void SportType(SportTypes v) { sportType = v; }
        public uint TrackIndex() { return trackIndex; }
        public void TrackIndex(uint v) { trackIndex = v; }
        public float VirtualPartnerDistance() { return virtualPartnerDistance; }
        public void VirtualPartnerDistance(float v) { virtualPartnerDistance = v; }
        public uint VirtualPartnerTime() { return virtualPartnerTime; }
        public void VirtualPartnerTime(uint v) { virtualPartnerTime = v; }
        public float QuickWorkoutDistance() { return quickWorkoutDistance; }
        public void QuickWorkoutDistance(float v) { quickWorkoutDistance = v; }
        public uint QuickWorkoutTime() { return quickWorkoutTime; }
        public void QuickWorkoutTime(uint v) { quickWorkoutTime = v; }

        internal static readonly ElemKind Kind = ElemKind.Plain<RunData>();
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Workout
    {
        public enum SportTypes { Running, Biking, Other }

        internal IntPtr name;
        internal uint validSteps;
        internal SportTypes sport;

        [StructLayout(LayoutKind.Sequential)]
        public struct Step
        {
            public enum IntensityTypes { Active, Rest }
            public enum DurationTypes { Time, Distance, HeartRateLessThan, HeartRateGreaterThan, CaloriesBurned, Open, Repeat }

            internal IntPtr customName;
            internal DurationTypes durationType;
            internal uint durationValue;
            internal IntensityTypes intensity;
            internal float targetCustomZoneLow, targetCustomZoneHigh;
            internal uint targetType, targetValue;

            public static Step* New() { return (Step*)Memory.New((uint)sizeof(Step)); }
            internal static void Copy(Step* d, Step* s)
            {
                if (d == s) return;
                NText.Free(ref d->customName);
                *d = *s;
                d->customName = NText.Dup(s->customName);
            }
            public static sbyte* garCustomName_get(Step* s) { return NText.Get(s->customName); }
            public static void garCustomName_set(Step* s, sbyte* v) { NText.Set(ref s->customName, v); }
            public static DurationTypes durationType_get(Step* s) { return s->durationType; }
            public static void durationType_set(Step* s, DurationTypes v) { s->durationType = v; }
            public static uint durationValue_get(Step* s) { return s->durationValue; }
            public static void durationValue_set(Step* s, uint v) { s->durationValue = v; }
            public static IntensityTypes intensity_get(Step* s) { return s->intensity; }
            public static void intensity_set(Step* s, IntensityTypes v) { s->intensity = v; }
            public static float fTargetCustomZoneHigh_get(Step* s) { return s->targetCustomZoneHigh; }
            public static void fTargetCustomZoneHigh_set(Step* s, float v) { s->targetCustomZoneHigh = v; }
            public static float fTargetCustomZoneLow_get(Step* s) { return s->targetCustomZoneLow; }
            public static void fTargetCustomZoneLow_set(Step* s, float v) { s->targetCustomZoneLow = v; }
            public static uint targetType_get(Step* s) { return s->targetType; }
            public static void targetType_set(Step* s, uint v) { s->targetType = v; }
            public static uint targetValue_get(Step* s) { return s->targetValue; }
            public static void targetValue_set(Step* s, uint v) { s->targetValue = v; }
        }

        public static Workout* New() { return (Workout*)Memory.New((uint)sizeof(Workout)); }
        public static void Delete(Workout* w) { if (w == null) return; NText.Free(ref w->name); Memory.Delete(w); }
        internal static void Copy(Workout* d, Workout* s)
        {
            if (d == s) return;
            NText.Free(ref d->name);
            *d = *s;
            d->name = NText.Dup(s->name);
        }
        public static sbyte* sName_get(Workout* w) { return NText.Get(w->name); }
        public static void sName_set(Workout* w, sbyte* v) { NText.Set(ref w->name, v); }
        public static uint validSteps_get(Workout* w) { return w->validSteps; }
        public static void validSteps_set(Workout* w, uint v) { w->validSteps = v; }
        public static SportTypes sport_get(Workout* w) { return w->sport; }
        public static void sport_set(Workout* w, SportTypes v) { w->sport = v; }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(Workout),
            p => *(Workout*)p = default(Workout), (d, s) => Copy((Workout*)d, (Workout*)s), p => NText.Free(ref ((Workout*)p)->name));
    }

    public unsafe partial struct WorkoutList
    {
        public static Workout* At(WorkoutList* l, uint index) { return (Workout*)GxList.At((GxList*)l, index); }
        public static Workout* Insert(WorkoutList* l, uint index, Workout* w) { return (Workout*)GxList.Insert((GxList*)l, index, w); }
        public static Workout* Insert(WorkoutList* l, Workout* w) { return (Workout*)GxList.Add((GxList*)l, w); }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WorkoutLimits
    {
        internal GxObject header;
        internal uint maxWorkouts, maxUnscheduledWorkouts, maxOccurances;

        public static WorkoutLimits* New() { return (WorkoutLimits*)Memory.New((uint)sizeof(WorkoutLimits)); }
        public static uint iMaxWorkouts_get(WorkoutLimits* w) { return w->maxWorkouts; }
        public static void iMaxWorkouts_set(WorkoutLimits* w, uint v) { w->maxWorkouts = v; }
        public static uint iMaxUnscheduledWorkouts_get(WorkoutLimits* w) { return w->maxUnscheduledWorkouts; }
        public static void iMaxUnscheduledWorkouts_set(WorkoutLimits* w, uint v) { w->maxUnscheduledWorkouts = v; }
        public static uint iMaxOccurances_get(WorkoutLimits* w) { return w->maxOccurances; }
        public static void iMaxOccurances_set(WorkoutLimits* w, uint v) { w->maxOccurances = v; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WorkoutOccurance
    {
        internal IntPtr workoutName;
        internal uint day;

        public static WorkoutOccurance* New() { return (WorkoutOccurance*)Memory.New((uint)sizeof(WorkoutOccurance)); }
        internal static void Copy(WorkoutOccurance* d, WorkoutOccurance* s)
        {
            if (d == s) return;
            NText.Free(ref d->workoutName);
            d->day = s->day;
            d->workoutName = NText.Dup(s->workoutName);
        }
        public static uint Day_get(WorkoutOccurance* w) { return w->day; }
        public static void Day_set(WorkoutOccurance* w, uint v) { w->day = v; }
        public static sbyte* sWorkoutName_get(WorkoutOccurance* w) { return NText.Get(w->workoutName); }
        public static void sWorkoutName_set(WorkoutOccurance* w, sbyte* v) { NText.Set(ref w->workoutName, v); }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(WorkoutOccurance),
            p => *(WorkoutOccurance*)p = default(WorkoutOccurance), (d, s) => Copy((WorkoutOccurance*)d, (WorkoutOccurance*)s),
            p => NText.Free(ref ((WorkoutOccurance*)p)->workoutName));
    }

    public unsafe partial struct WorkoutOccuranceList
    {
        public static WorkoutOccurance* At(WorkoutOccuranceList* l, uint index) { return (WorkoutOccurance*)GxList.At((GxList*)l, index); }
        public static WorkoutOccurance* Insert(WorkoutOccuranceList* l, uint index, WorkoutOccurance* w) { return (WorkoutOccurance*)GxList.Insert((GxList*)l, index, w); }
        public static WorkoutOccurance* Insert(WorkoutOccuranceList* l, WorkoutOccurance* w) { return (WorkoutOccurance*)GxList.Add((GxList*)l, w); }
    }

    /// <summary>A GX record followed by three 32-bit values (+8 index, +12 id, +16 interned name).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Course
    {
        internal GxObject header;
        internal uint index;
        internal uint id;
        internal int nameId;

        internal static readonly ElemKind Kind = ElemKind.Plain<Course>();
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CourseLimits
    {
        internal GxObject header;
        internal uint maxCourses, maxCourseLaps, maxCoursePoints, maxCourseTrackPoints;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CoursePoint
    {
        public enum CoursePointTypes { Generic, Summit, Valley, Water, Food, Danger, Left, Right, Straight }

        internal GxObject header;
        internal int lat, lon;
        internal CoursePointTypes type;
        internal int mode;
        internal uint courseIndex;
        internal uint time;
        internal IntPtr name;

        internal static void Copy(CoursePoint* d, CoursePoint* s)
        {
            if (d == s) return;
            NText.Free(ref d->name);
            *d = *s;
            d->name = NText.Dup(s->name);
        }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(CoursePoint),
            p => *(CoursePoint*)p = default(CoursePoint), (d, s) => Copy((CoursePoint*)d, (CoursePoint*)s),
            p => NText.Free(ref ((CoursePoint*)p)->name));
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct FlightBookRecord
    {
        internal uint takeoffTime, landingTime;
        internal SemicirclePosition takeoffPos, landingPos;
        internal int nightTime, landings;
        internal float maxAltitude, distance, float3;
        internal bool crossCountry;
        internal IntPtr text1, text2, text3, text4, text5;

        internal static void Copy(FlightBookRecord* d, FlightBookRecord* s)
        {
            if (d == s) return;
            Destruct(d);
            *d = *s;
            d->text1 = NText.Dup(s->text1); d->text2 = NText.Dup(s->text2); d->text3 = NText.Dup(s->text3);
            d->text4 = NText.Dup(s->text4); d->text5 = NText.Dup(s->text5);
        }

        internal static void Destruct(FlightBookRecord* r)
        {
            NText.Free(ref r->text1); NText.Free(ref r->text2); NText.Free(ref r->text3);
            NText.Free(ref r->text4); NText.Free(ref r->text5);
        }

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(FlightBookRecord),
            p => *(FlightBookRecord*)p = default(FlightBookRecord), (d, s) => Copy((FlightBookRecord*)d, (FlightBookRecord*)s),
            p => Destruct((FlightBookRecord*)p));
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WaypointCategory
    {
        internal IntPtr name;

        internal static readonly ElemKind Kind = new ElemKind((uint)sizeof(WaypointCategory),
            p => *(WaypointCategory*)p = default(WaypointCategory),
            (d, s) => { NText.Free(ref ((WaypointCategory*)d)->name); ((WaypointCategory*)d)->name = NText.Dup(((WaypointCategory*)s)->name); },
            p => NText.Free(ref ((WaypointCategory*)p)->name));
    }

    /// <summary>A position in radians.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Position
    {
        internal double lat;
        internal double lon;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PVTdata
    {
        public enum FixTypes { unusable = 0, invalid = 1, TwoD = 2, ThreeD = 3, TwoD_Diff = 4, ThreeD_Diff = 5 }

        internal Position position;
        internal float alt, epe, epe_hf, epe_vf;
        internal FixTypes fix_type;
        internal double tow;
        internal float msl_hght, east, north, up;
        internal int leap_sec, wn_days;
        internal bool valid;
    }

    /// <summary>Six 32-bit fields: year, month, day, hour, minute, second.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DateTime
    {
        internal int year, month, day, hour, minute, second;
    }

    /// <summary>One 16-bit entry per data kind (Sim.DataKind); nonzero means supported.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 86)]
    public unsafe struct ProtocolCapabilities
    {
        internal fixed short entries[43];
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ProductData
    {
        internal int productId;
        internal float softwareVersion;
        internal IntPtr description;
        internal ProtocolCapabilities capabilities;
    }

    [StructLayout(LayoutKind.Explicit, Size = 40)]
    public struct FitnessUserProfile
    {
        public enum GenderTypes { Female = 0, Male = 1 }

        [FieldOffset(0)] internal float weight;
        [FieldOffset(4)] internal uint birthYear, birthMonth, birthDay;
        [FieldOffset(36)] internal GenderTypes gender;

        public struct Activity
        {
            internal float maxSpeed, gearWeight;
            public struct HeartRateZone { internal uint low, high; }
            public struct SpeedZone { internal float low, high; internal IntPtr name; }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ComPortName { internal IntPtr name; }

    [StructLayout(LayoutKind.Sequential)]
    public struct UsbDeviceName { internal IntPtr name; }

    /// <summary>A device: the port or USB name it is reached through.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GpsDevice
    {
        internal IntPtr name;
        internal bool usb;
        internal bool option;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GpsComPortDevice { internal GpsDevice device; }

    [StructLayout(LayoutKind.Sequential)]
    public struct GpsUsbDevice { internal GpsDevice device; }

    /// <summary>The native Gps object: a handle to its session state (Sim.Session).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Gps
    {
        internal IntPtr session;

        // The host-side lists that Module1 has no getter for.
        public WorkoutList* Workouts() { fixed (Gps* g = &this) return Session.Of(g).Host.Workouts; }
        public WorkoutOccuranceList* WorkoutOccurances() { fixed (Gps* g = &this) return Session.Of(g).Host.Occurances; }
        public CourseList* Courses() { fixed (Gps* g = &this) return Session.Of(g).Host.Courses; }
        public CoursePointList* CoursePoints() { fixed (Gps* g = &this) return Session.Of(g).Host.CoursePoints; }
    }

    /// <summary>
    /// Progress notifier: +0 kind (0 plain, 1 MyProgressNotifier), +4 current, +8 total, +12 abort,
    /// +14 transfer complete, +24 GCHandle of the managed Gps (MyProgressNotifier only).
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct ProgressNotifier
    {
        [FieldOffset(0)] internal int kind;
        [FieldOffset(4)] internal int current;
        [FieldOffset(8)] internal int total;
        [FieldOffset(12)] internal bool abort;
        [FieldOffset(14)] internal byte complete;
        [FieldOffset(24)] internal IntPtr root;
    }

    namespace Exceptions
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct GxException { internal int code; }
    }
}

namespace LansaRioMessageLogger
{
    public struct MsgLoggerDevice { internal System.IntPtr fileName; }
    public struct MsgLoggerFileDevice { internal MsgLoggerDevice device; }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct basic_string { internal System.IntPtr text; }
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct exception { }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct logic_error { internal exception @base; internal basic_string message; }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct runtime_error { internal exception @base; internal basic_string message; }
    [StructLayout(LayoutKind.Sequential)]
    internal struct ErrorRecord { internal int code; internal basic_string message; }
    [StructLayout(LayoutKind.Sequential)]
    internal struct ErrorHolder { internal ErrorRecord record; }
}

/// <summary>The MyProgressNotifier of the wrapper: a ProgressNotifier whose +24 slot is a GpsRoot.</summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
internal struct MyProgressNotifier
{
    [FieldOffset(0)] internal GarXface4.ProgressNotifier notifier;

    /// <summary>The native constructor: marks the notifier as one whose calls reach the managed Gps.</summary>
    internal static unsafe MyProgressNotifier* Construct(MyProgressNotifier* n)
    {
        *n = default(MyProgressNotifier);
        n->notifier.kind = 1;
        return n;
    }
}

/// <summary>One pointer-sized slot holding a GCHandle of the managed Gps.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct GpsRoot
{
    internal System.IntPtr handle;
}

/// <summary>The C runtime's broken-down time.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tm
{
    internal int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year, tm_wday, tm_yday, tm_isdst;
}
