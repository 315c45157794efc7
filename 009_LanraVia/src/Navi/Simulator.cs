/*
 * Feeds simulated positions to OnSimulatedLocation, either along a mark's track timed at a fixed
 * 50 km/h or by dead reckoning from a start point along Course. A timer ticks every second from
 * construction, but a tick only moves the position while IsRunning is set; Position and OneShot
 * step it by hand. Each step advances the simulated clock by the interval times SpeedFactor and
 * clamps it to the track's time range.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Linq;
using System.Threading;

namespace LanraVia.Navi
{
    public class Simulator : IDisposable
    {
        Timer _timer;
        int _interval_ms = 1000;
        Segment _track;
        DateTime _startTime;
        DateTime _stopTime;
        DateTime _currentTime;
        int _pos;
        bool _busy;
        public double SpeedFactor { get; set; } = 1;
        double _speed_ms;
        public event SimulatedLocationDelegate OnSimulatedLocation;
        /// <summary>
        /// Without a mark the track is two copies of the start point, so First and Count still
        /// work; start and stop times stay at their default, which pins the clock there in OneShot.
        /// </summary>
        public Simulator(IMarkEx markex, Coordinate startpoint)
        {
            if (markex == null)
            {
                Mode = SimulatorMode.CourseSpeed;
                _track = new Segment() {
                    new Trackpoint() { Coordinate = startpoint },
                    new Trackpoint() { Coordinate = startpoint }
                };
            }
            else
            {
                Mode = SimulatorMode.FollowRoute;
                _track = markex.Track.AllJoined();
                CalcTimeForSimulation(_track, DateTime.Now, 50);
                _startTime = _track.First().Datetime;
                _stopTime = _track.Last().Datetime;
                _currentTime = _startTime;
            }
            _timer = new Timer(TimerCallback, null, _interval_ms, _interval_ms);
        }
        /// <summary>
        /// Stamps each point with start plus the cumulative travel time, where dividing km/h by
        /// Units.MS2KMH gives the per-second speed. Each course points towards the next point, so
        /// the last point's course is not set here; an empty segment throws on segment[0].
        /// </summary>
        private void CalcTimeForSimulation(Segment segment, DateTime start, double speed_kmh)
        {
            segment[0].Datetime = start;
            double delay = 0;
            for (int i = 1; i < segment.Count; i++)
            {
                double distance = Calculations.CalcDistanceMeter(segment[i].Coordinate, segment[i - 1].Coordinate);
                segment[i].Speed = speed_kmh;
                double course = Calculations.CalcCourse(segment[i - 1].Coordinate, segment[i].Coordinate);
                segment[i - 1].Course = course;
                delay += distance / (speed_kmh / Units.MS2KMH);
                segment[i].Datetime = start.AddSeconds(delay);
            }
        }
        public SimulatorMode Mode { get; set; }
        public double Course { get; set; }
        private Coordinate currentlocation;
        public bool IsRunning { get; set; }
        public int CountPoints { get { return _track != null ? _track.Count : 0; } }
        private void TimerCallback(object data)
        {
            if (!IsRunning) return;
            OneShot();
        }
        public int Position
        {
            get { return _pos; }
            set
            {
                _pos = value;
                // Jumps the clock to that point's time, then OneShot adds one more interval, so
                // the reported position lies just past the chosen point; an index outside the
                // track throws.
                _currentTime = _track[_pos].Datetime;
                OneShot();
            }
        }
        public void OneShot()
        {
            if (currentlocation == null)
            {
                currentlocation = _track.First().Coordinate;
            }
            _currentTime = _currentTime.AddMilliseconds(_interval_ms * SpeedFactor);
            if (_currentTime < _startTime)
            {
                _currentTime = _startTime;
            }
            else if (_currentTime > _stopTime)
            {
                _currentTime = _stopTime;
            }
            if (Mode == SimulatorMode.FollowRoute)
            {
                currentlocation = _track.PointInTimeOnSegment(_currentTime);
            }
            else
            {
                // Speed is SpeedFactor times 10 per second; with the 1000 ms interval, distance
                // equals that speed, so SpeedFactor 2 moves the point by 20 each tick.
                _speed_ms = SpeedFactor * 10;
                double calcs_per_sec = _interval_ms / 1000.0;
                double distance = _speed_ms / calcs_per_sec;
                currentlocation = Calculations.CalcPointDistCourse(currentlocation, distance, Course);
                currentlocation.Course = Course;
                currentlocation.Speed = _speed_ms;
                currentlocation.Datetime = _currentTime;
            }
            // A step arriving while a handler is still running skips the event, though the
            // position has already been updated.
            if (_busy) return;
            _busy = true;
            OnSimulatedLocation?.Invoke(currentlocation);
            _busy = false;
        }
        public string Speed
        {
            get
            {
                // Route mode shows the time multiplier; otherwise the last dead-reckoning speed in
                // km/h, zero before the first step.
                if (Mode == SimulatorMode.FollowRoute)
                {
                    return SpeedFactor.ToString();
                }
                return Units.ToStringSpeed(_speed_ms * Units.MS2KMH);
            }
        }
        /// <summary>
        /// Only rewinds the clock and reports the first point; it does not set IsRunning.
        /// </summary>
        public void Start()
        {
            var loc = _track.First().Coordinate;
            _currentTime = _startTime;
            OnSimulatedLocation?.Invoke(loc);
        }
        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
