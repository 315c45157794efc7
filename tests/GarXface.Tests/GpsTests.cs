using System;
using System.Collections.Generic;
using GarXface;
using GarXface.Exceptions;
using GarXface.Math;
using Xunit;

// The simulated unit on COM1 keeps its memory for the process, so every test starts from a reset.
public class GpsTests : IDisposable
{
    readonly Gps gps = new Gps();

    public GpsTests()
    {
        GarXface4.SimulatedDevice.Reset("COM1");
        gps.Open("COM1");
    }

    public void Dispose()
    {
        if (gps.IsOpen) gps.Close();
        gps.Dispose();
    }

    static Waypoint Wpt(string id, double lat, double lon)
    {
        return new Waypoint { Identifier = id, Latitude = WGS84.degreesToSemicircles(lat), Longitude = WGS84.degreesToSemicircles(lon) };
    }

    [Fact]
    public void OpenReadsPortsAndProductData()
    {
        Assert.Contains("COM1", Gps.ComPortNames);
        Assert.Equal(new[] { "USB0" }, Gps.UsbDeviceNames);
        Assert.True(gps.IsOpen);
        Assert.Equal(1001, gps.ProductId);
        Assert.Contains("serial", gps.ProductDescription);
        gps.Close();
        Assert.False(gps.IsOpen);
    }

    [Fact]
    public void WaypointsGoUpAndComeBackWithProgress()
    {
        var events = new List<string>();
        gps.NotifyTotal += n => events.Add("total " + n);
        gps.NotifyCurrent += n => events.Add("current " + n);
        gps.NotifyTransferComplete += () => events.Add("complete");
        gps.Waypoints.Add(Wpt("A", 47.5, 8.25));
        gps.Waypoints.Add(Wpt("B", -33.75, 151.125));
        gps.Waypoints[1].Comment = "second";
        gps.SendWaypoints();
        gps.Waypoints.Clear();

        var got = gps.GetWaypoints();
        Assert.Equal(2, got.Count);
        Assert.Equal("B", got[1].Identifier);
        Assert.Equal("second", got[1].Comment);
        Assert.Equal(-33.75, WGS84.semicirclesToDegrees(got[1].Latitude), 6);
        Assert.Equal(new[] { "total 2", "current 1", "current 2", "complete", "total 2", "current 1", "current 2", "complete" }, events);
    }

    [Fact]
    public void AbortStopsTransferAndRaisesCanceled()
    {
        gps.Waypoints.Add(Wpt("A", 1, 1));
        gps.Waypoints.Add(Wpt("B", 2, 2));
        gps.SendWaypoints();
        int asked = 0;
        bool canceled = false;
        gps.InquireAbort += () => ++asked == 2;
        gps.NotifyTransferCanceled += () => canceled = true;
        Assert.Equal(1, gps.GetWaypoints().Count);
        Assert.True(canceled);
    }

    [Fact]
    public void RoutesKeepTheirWaypoints()
    {
        var r = new Route { Number = 3, Comment = "" };
        r.Waypoints.Add(Wpt("S", 10, 20));
        r.Waypoints.Add(Wpt("E", 11, 21));
        gps.Routes.Add(r);
        gps.SendRoutes();
        gps.Routes.Clear();

        Route got = gps.GetRoutes()[0];
        Assert.Equal("Route # 3", got.ToString());
        Assert.Equal(2, got.Waypoints.Count);
        Assert.Equal("E", got.Waypoints[1].Identifier);
    }

    [Fact]
    public void RecordsDisposedTwiceAreFreedOnce()
    {
        var records = new IDisposable[] { Wpt("A", 1, 1), new Route { Comment = "r" }, new TrackLog(), new Trackpoint(), new Course(), new CoursePoint(), new LapData(), new RunData(), new FlightBookRecord() };
        foreach (var r in records) { r.Dispose(); r.Dispose(); }
        Assert.Equal("B", Wpt("B", 2, 2).Identifier);
    }

    [Fact]
    public void TrackLogsKeepTheirPoints()
    {
        var t = new TrackLog { Identifier = "RUN", Color = (int)TrackLog.Colors_312.Red };
        var p = new Trackpoint { Latitude = 100, Longitude = 200, HeartRate = 150, IsNewTrack = true };
        t.Trackpoints.Add(p);
        gps.TrackLogs.Add(t);
        gps.SendTrackLogs();
        gps.TrackLogs.Clear();

        TrackLog got = gps.GetTrackLogs()[0];
        Assert.Equal("RUN", got.Identifier);
        Assert.Equal(9, got.Color);
        Assert.Equal(150, got.Trackpoints[0].HeartRate);
        Assert.True(got.Trackpoints[0].HasSensor);
    }

    [Fact]
    public void LapsAndRunsRecordedOnTheDeviceAreDownloaded()
    {
        var lap = new LapData { TotalTime = 6000, Distance = 1000f, BeginLatitude = 5, Intensity = LapData.IntensityTypes.Rest, TrackIndex = 7, TriggerMethod = LapData.TriggerMethods.Time };
        GarXface4.SimulatedDevice.Record("COM1", lap);
        GarXface4.SimulatedDevice.Record("COM1", new RunData { FirstLapIndex = 0, LastLapIndex = 0, SportType = RunData.SportTypes.biking });

        LapData gotLap = gps.GetLaps()[0];
        Assert.Equal(6000, gotLap.TotalTime);
        Assert.Equal(5, gotLap.BeginLatitude);
        Assert.Equal(LapData.IntensityTypes.Rest, gotLap.Intensity);
        // The trigger method is kept apart from the track index.
        Assert.Equal(LapData.TriggerMethods.Time, gotLap.TriggerMethod);
        Assert.Equal(7, gotLap.TrackIndex);
        Assert.Equal(RunData.SportTypes.biking, gps.GetRuns()[0].SportType);
    }

    [Fact]
    public void WorkoutsAndOccurancesGoUpAndComeBack()
    {
        gps.Workouts.Add(new Workout { Name = "Intervals", ValidSteps = 4, SportType = Workout.SportTypes.Biking });
        gps.WorkoutOccurances.Add(new WorkoutOccurance { WorkoutName = "Intervals", Day = 42 });
        gps.SendWorkouts();
        gps.Workouts.Clear();
        gps.WorkoutOccurances.Clear();

        Workout got = gps.GetWorkouts()[0];
        Assert.Equal("Intervals", got.Name);
        Assert.Equal(Workout.SportTypes.Biking, got.SportType);
        Assert.Equal(42u, gps.WorkoutOccurances[0].Day);
    }

    [Fact]
    public void CoursesAreNumberedByTheDevice()
    {
        var c1 = new Course { Name = "Lake", Index = 0 };
        var c2 = new Course { Name = "Hill", Index = 1 };
        var cp = new CoursePoint { Name = "Top", CourseIndex = 1, Type = CoursePoint.CoursePointTypes.Summit };
        gps.SendCourses(new[] { c1, c2 }, new[] { cp });

        Course[] got = gps.GetCourses();
        Assert.Equal(new[] { "Lake", "Hill" }, Array.ConvertAll(got, c => c.Name));
        Assert.Equal(new uint[] { 1, 2 }, Array.ConvertAll(got, c => c.Id));
        Assert.Equal(CoursePoint.CoursePointTypes.Summit, gps.GetCoursePoints()[0].Type);
    }

    [Fact]
    public void WaypointCategoriesAreDownloaded()
    {
        GarXface4.SimulatedDevice.SetCategories("COM1", "Home", "Work");
        var got = gps.GetWaypointCategories();
        Assert.Equal(2, got.Count);
        Assert.Equal("Work", got[1]);
    }

    [Fact]
    public void FlightBookIsDownloaded()
    {
        GarXface4.SimulatedDevice.Record("COM1", new FlightBookRecord { DepartureName = "LSZH", ArrivalName = "LSGG", NumberOfLandings = 1, MaxAltitude = 3000f });
        FlightBookRecord got = gps.GetFlightBook()[0];
        Assert.Equal("LSGG", got.ArrivalName);
        Assert.Equal(3000f, got.MaxAltitude);
    }

    [Fact]
    public void PvtReportsThePositionInRadians()
    {
        gps.StartPVT();
        Assert.False(gps.GetPVTData().ValidData);
        GarXface4.SimulatedDevice.SetPosition("COM1", 45, -90, 100f);
        PVTdata pvt = gps.GetPVTData();
        Assert.Equal(PVTdata.FixTypes.ThreeD, pvt.FixType);
        Assert.Equal(System.Math.PI / 4, pvt.Latitude, 9);
        Assert.Equal(-90, WGS84.radiansToDegrees(pvt.Longitude), 9);
        // wn_days counts from 1989-12-31 to the start of the week; tow is GPS seconds into it.
        DateTime utc = new DateTime(1989, 12, 31).AddDays(pvt.WeekNumberDays).AddSeconds(pvt.TimeOfWeek - pvt.LeapSeconds);
        Assert.InRange((DateTime.UtcNow - utc).TotalSeconds, 0, 5);
        gps.StopPVT();
        Assert.Throws<DeviceIOError>(() => gps.GetPVTData());
    }

    [Fact]
    public void OpenErrors()
    {
        Assert.Throws<DeviceAlreadyOpen>(() => gps.Open("COM1"));
        using (var other = new Gps())
        {
            Assert.Throws<DeviceNotResponding>(() => other.Open("COM2"));
            Assert.Throws<DeviceOpenError>(() => other.Open("LPT1"));
            Assert.Throws<DeviceNotOpen>(() => other.GetWaypoints());
            Assert.Throws<DeviceNotOpen>(() => other.Close());
            other.OpenUsb("USB0");
            var e = Assert.Throws<UnsupportedDataType>(() => other.GetLaps());
            Assert.Equal("GX_ERR_UNSUPPORTED_DATA_TYPE", e.Message);
        }
    }

    [Fact]
    public void IndexOutOfRange()
    {
        gps.Waypoints.Add(Wpt("A", 1, 1));
        Assert.Throws<IndexOutOfRangeException>(() => gps.Waypoints[1]);
        Assert.Throws<IndexOutOfRangeException>(() => gps.Waypoints.Remove(1));
        Assert.Throws<GarXface.Exceptions.IndexOutOfRange>(() => gps.Waypoints.Insert(5, Wpt("B", 2, 2)));
    }
}
