/*
 * Holds an ordered polyline of track points and answers geometric and timing questions about it:
 * the nearest line or point to a coordinate, the position at a given time, length, subdivision and
 * simplification. Derived values (bounding box, length in degrees, reduced copy, point-to-waypoint
 * index map) are cached in fields and cleared by SetDirty, which Add, Insert, Move, AddOrthodrome
 * and SubDivideMaxDist call after changing points. The waypoint map built by RecalcTrpIdx2RwpIdx
 * is read through GetNextRwpIdx, which RecalcTimes uses to spread waypoint times over the points
 * of each leg. Points are packed to and read from byte arrays of float records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>
    /// Add and Insert are hidden with new rather than overridden, so calls made through a
    /// List&lt;IMarkPoint&gt; reference, and base methods such as Remove, Clear or AddRange, change
    /// the points without clearing the caches.
    /// </summary>
    public class Segment : List<IMarkPoint> {
        public RouteWaypoint RouteWP;
        /// <summary>
        /// One entry per point index, holding the index of the route waypoint that point belongs
        /// to; null until RecalcTrpIdx2RwpIdx builds it and again after SetDirty.
        /// </summary>
        List<int> _trprwpidx;
        LocationArea _boundingBox;
        Segment _reduced;
        /// <summary>
        /// The tolerance of the last Reduced call scaled to an int; Reduced compares it with the
        /// new tolerance to decide whether _reduced can be reused.
        /// </summary>
        int _reducedResolutionSecondsPerPixel;     // Douglas-Peucker is expensive - cache it
        /// <summary>
        /// -1 marks the length as not yet computed, since any real length is zero or more.
        /// </summary>
        double _length = -1;

        public Segment() { }
        /// <summary>
        /// Each coordinate is wrapped in a new Trackpoint, so the list holds the same point type as
        /// segments read from a blob.
        /// </summary>
        public Segment(params Coordinate[] points) {
            foreach (Coordinate c in points)
                Add(new Trackpoint { Coordinate = c });       // points need to follow the general ISegment handling...
        }

        /// <summary>
        /// Only the coordinate of each waypoint is taken; its distances and times are left out.
        /// </summary>
        public Segment(List<RouteWaypoint> rwps) {
            foreach (RouteWaypoint rwp in rwps) {
                Add(new Trackpoint { Coordinate = rwp.Coordinate.Clone() });
            }
        }

        public Segments AsSegments() { return new Segments() { this }; }

        /// <summary>
        /// Must follow any change to point positions or count, or BoundingBox, LengthDegree,
        /// Reduced and GetNextRwpIdx go on returning values for the old points.
        /// </summary>
        internal void SetDirty() {
            _boundingBox = null;
            _trprwpidx = null;
            _reduced = null;
            _length = -1;
        }
        public new void Add(IMarkPoint trp) {
            base.Add(trp);
            SetDirty();
        }
        public new void Insert(int pos, IMarkPoint trp) {
            base.Insert(pos, trp);
            SetDirty();
        }
        public void Move(double dlat, double dlon) {
            foreach (IMarkPoint p in this)
            {
                p.Lat += dlat;
                p.Lon += dlon;
            }
            SetDirty();
        }

        /// <summary>
        /// Returns the very instance if it is in the list, otherwise the first point with the same
        /// Id and IdParent, so a copy finds its stored counterpart; null when neither matches.
        /// </summary>
        public IMarkPoint FindPoint(IMarkPoint trp) {
            if (this.Contains(trp)) return trp;
            return Find(r => r.Id == trp.Id && r.IdParent == trp.IdParent);
        }

        /// <summary>
        /// Pos of the first point, or 0 for an empty segment.
        /// </summary>
        public int FirstPos { get { return (Count > 0) ? this[0].Pos : 0; } }

        /// <summary>
        /// Built on first use from all points and kept until SetDirty.
        /// </summary>
        public LocationArea BoundingBox {
            get {
                if (_boundingBox == null)
                    _boundingBox = new LocationArea(this);
                return _boundingBox;
            }
        }
        public int HitLine(Coordinate coo, double dist_delta_degree, bool return_idx_start_of_line = true) {
            int r = -1;
            double dist_best = double.MaxValue;
            if (BoundingBox.IsPointIn(coo, dist_delta_degree))
                for (int i = 1; i < Count; i++) {
                    double d = Calculations.DistToLineInside(this[i - 1].Lat, this[i - 1].Lon, this[i].Lat, this[i].Lon, coo.Latitude, coo.Longitude);
                    if (d < dist_best && d < dist_delta_degree) {
                        dist_best = d;
                        if (return_idx_start_of_line)
                            r = i - 1;
                        else {
                            // nearest to either end point:
                            double da = Calculations.CalcDistanceMeter(this[i - 1].Lat, this[i - 1].Lon, coo.Latitude, coo.Longitude);
                            double db = Calculations.CalcDistanceMeter(this[i].Lat, this[i].Lon, coo.Latitude, coo.Longitude);
                            r = (da < db) ? i - 1 : i;
                        }
                    }
                }
            return r;
        }
        /// <summary>
        /// Same scheme as HitLine for single points; the strict comparison keeps the earliest of
        /// equally near points.
        /// </summary>
        public int HitPoint(Coordinate coo, double dist_delta_degree) {
            int r = -1;
            if (BoundingBox.IsPointIn(coo, dist_delta_degree)) {
                double dist_best = double.MaxValue;
                for (int i = 0; i < Count; i++) {
                    double d = Calculations.CalcDistanceDegree(this[i].Coordinate, coo);
                    if (d < dist_best && d < dist_delta_degree) {
                        dist_best = d;
                        r = i;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Linear scan from start_i; returns -1 with dist_meter left at MaxValue when start_i is at
        /// or past the end. The strict comparison keeps the earliest of equal distances, which
        /// matters where a track passes the same place twice.
        /// </summary>
        public int ClosestPoint(Coordinate coo, out double dist_meter, int start_i = 0) {
            int r = -1;
            dist_meter = double.MaxValue;
            for (int i = start_i; i < Count; i++) {
                double d = Calculations.CalcDistanceMeter(this[i].Coordinate, coo);
                if (d < dist_meter) {
                    dist_meter = d;
                    r = i;
                }
            }
            return r;
        }

        /// <summary>
        /// Matches by time instead of position: each point's Datetime shifted by offset_seconds is
        /// compared with coo.Datetime, the absolute gap truncated to whole seconds. Point at
        /// 10:00:00, offset 30, coo at 10:00:45 gives 15.
        /// </summary>
        public int ClosestPointTime(Coordinate coo, int offset_seconds, out int delta_seconds, int start_i = 0) {
            int r = -1;
            delta_seconds = int.MaxValue;
            for (int i = start_i; i < Count; i++) {
                int d = (int)Math.Abs((coo.Datetime - this[i].Datetime.AddSeconds(offset_seconds)).TotalSeconds);
                if (d < delta_seconds) {
                    delta_seconds = d;
                    r = i;
                }
            }
            return r;
        }

        //----------------------------

        public Coordinate PointInTimeOnSegment(DateTime time) {
            // Binary search narrows idx_small and idx_big to two neighbouring points around time,
            // then interpolates by the time fraction: points at 10:00 and 10:10 with time 10:04
            // give f = 0.4. Times outside the track give f below 0 or above 1 from the end pair.
            // Needs at least one point; with one point both indices are 0.
            int idx_small = 0;
            int idx_big = Count - 1;   // note: assume sorted by Datetime
            while (idx_big - idx_small > 1) {
                int idx_center = (idx_big + idx_small) / 2;
                if (this[idx_center].Datetime > time)
                    idx_big = idx_center;
                else
                    idx_small = idx_center;
            }
            double trp_delta_sec = (this[idx_big].Datetime - this[idx_small].Datetime).TotalSeconds;
            double offset_trp_sec = (time - this[idx_small].Datetime).TotalSeconds;
            // Two points with the same time would make the fraction a division by zero, so the
            // earlier point is returned.
            if (trp_delta_sec == 0) return this[idx_small].Coordinate;
            double f = offset_trp_sec / trp_delta_sec;
            return Coordinate.Interpolate(this[idx_small].Coordinate, this[idx_big].Coordinate, f);
        }

        /// <summary>
        /// When CalcGreatCircleNessesary says the jump from the last point needs it, intermediate
        /// points along the great circle are added before point. The longitude difference is
        /// brought into -180..180 so the path crosses the antimeridian the short way: from 170 to
        /// -170, dlon is -340, lone becomes 190 and dlon 20.
        /// </summary>
        public void AddOrthodrome(IMarkPoint point) {
            int cnt = this.Count;
            double dist_meter = 0;
            Coordinate pc = point.Coordinate;
            if (cnt > 0 && Calculations.CalcGreatCircleNessesary(this[cnt - 1].Coordinate, pc, ref dist_meter)) {
                Coordinate s = this[cnt - 1].Coordinate;
                double lons = s.Longitude;
                double lone = pc.Longitude;
                double dlon = lone - lons;
                if (dlon > 180)
                    lone -= 360;
                else if (dlon < -180)
                    lone += 360;
                dlon = lone - lons;        // new, updated dlon
                // One step per full 100 of dist_meter; the loop adds steps - 1 intermediate
                // points, e.g. 1250 m gives 12 steps and 11 points, each 1/12 of dlon apart.
                // Latitude is computed on the unwrapped longitude and only the stored longitude is
                // clipped back into range.
                double steps = Math.Floor(dist_meter / 100);
                double stepdlon = dlon / steps;
                double lon_now = lons + stepdlon;
                for (int i = 1; i < steps; i++) {
                    double lat_now = Calculations.CalcGreatCircleLatFromLon(lon_now, s.Latitude, lons, pc.Latitude, lone);
                    Trackpoint trp = new Trackpoint { Lat = lat_now, Lon = Calculations.LonClip180(lon_now) };
                    Add(trp);
                    lon_now += stepdlon;
                }
            }
            Add(point);
            SetDirty();
        }

        /// <summary>
        /// Sum of CalcDistDegreeQuick over consecutive points, cached until SetDirty; 0 for fewer
        /// than two points.
        /// </summary>
        public double LengthDegree {
            get {
                if (_length == -1) {
                    _length = 0;
                    for (int i = 1; i < Count; i++) {
                        _length += Calculations.CalcDistDegreeQuick(this[i-1].Coordinate, this[i].Coordinate);
                    }
                }
                return _length;
            }
        }

        /// <summary>
        /// Returns pairs of a line midpoint and a second point at distance 100 along that
        /// midpoint's course, spaced more than stepdegrees apart starting from the first point. The
        /// step is capped at half the length; the result is empty for fewer than two points or a
        /// step not below the length.
        /// </summary>
        public List<Tuple<Coordinate, Coordinate>> SubDivideDegree(double stepdegrees) {
            var r = new List<Tuple<Coordinate, Coordinate>>();
            if (Count > 1 && stepdegrees < LengthDegree) {
                if (stepdegrees > LengthDegree / 2) {
                    stepdegrees = LengthDegree / 2;
                }
                Coordinate refcoo = this.First().Coordinate;
                for (int i = 1; i < Count; i++) {
                    Coordinate mcoo = Calculations.CalcMiddleVector(this[i - 1].Coordinate, this[i].Coordinate);
                    if (Calculations.CalcDistanceDegree(refcoo, mcoo) > stepdegrees) {
                        Coordinate mcoo2 = Calculations.CalcPointDistCourse(mcoo, 100, mcoo.Course);
                        r.Add(new Tuple<Coordinate, Coordinate>( mcoo, mcoo2));
                        refcoo = mcoo;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// A negative start index is taken as 0; the point after the start is read directly, so the
        /// start must not be the last index.
        /// </summary>
        public Segment ClipSegment_not_ok(int startidx, double lengthmeter) {
            Segment r = new Segment();
            int idx = startidx > 0 ? startidx : 0;
            r.Add(this[idx]);
            r.Add(this[idx + 1]);
            double dist = 0;
            for (int i = idx + 1; i < Count - 1 && dist < lengthmeter; i++) {
                r.Add(this[i]);
                double delta = Calculations.CalcDistanceMeter(this[i].Coordinate, this[i + 1].Coordinate);
                dist += delta;
            }
            return r;
        }

        /// <summary>
        /// Copies points from startidx (negatives taken as 0) until the summed distance reaches
        /// lengthmeter or the end. The point that reaches or passes the limit is included: with 40
        /// m lines and 100 m it adds points at 40, 80 and 120 m. The points themselves are shared
        /// with this segment.
        /// </summary>
        public Segment ClipSegment(int startidx, double lengthmeter) {
            Segment r = new Segment();
            int idx = startidx > 0 ? startidx : 0;  // assure valid idx
            r.Add(this[idx]);
            double dist = 0;
            for (int i = idx + 1; i < Count && dist < lengthmeter; i++) {
                double delta = Calculations.CalcDistanceMeter(this[i - 1].Coordinate, this[i].Coordinate);
                dist += delta;
                r.Add(this[i]);
            }
            return r;
        }

        /// <summary>
        /// Inserts evenly spaced points into every line longer than maxdist_meter by linear
        /// interpolation of lat and lon; n extra points split the line into n + 1 parts. A 250 m
        /// line with 100 m gives n = 2 and parts of about 83 m. The new points carry only Lat and
        /// Lon.
        /// </summary>
        public void SubDivideMaxDist(double maxdist_meter) {
            List<IMarkPoint> list = new List<IMarkPoint>();
            for (int i = 0; i < Count; i++) {
                if (i == 0) list.Add(this[0]);
                else {
                    double delta = Calculations.CalcDistanceMeter(this[i - 1].Coordinate, this[i].Coordinate);
                    if (delta > maxdist_meter) {
                        int n = (int)Math.Floor(delta / maxdist_meter);  // number of extra points
                        double dlat = (this[i].Lat - this[i - 1].Lat) / (n + 1);
                        double dlon = (this[i].Lon - this[i - 1].Lon) / (n + 1);
                        for (int j = 1; j <= n; j++) {
                            list.Add(new Trackpoint { Lat = this[i - 1].Lat + j * dlat, Lon = this[i - 1].Lon + j * dlon });    // extra point
                        }
                    }
                    list.Add(this[i]);
                }
            }
            // Clear and AddRange are the base List methods and do not call SetDirty, so it is
            // called here to reset cached length, box and reduction.
            Clear(); AddRange(list);
            SetDirty();
        }

        /// <summary>
        /// Returns 0 when no map has been built or the index is negative; indexes past the end read
        /// the last entry.
        /// </summary>
        public int GetNextRwpIdx(int trp_idx) {
            if (_trprwpidx == null || trp_idx < 0) return 0;
            if (trp_idx > this._trprwpidx.Count - 1) trp_idx = _trprwpidx.Count - 1;  // safeguard
            // An empty map makes trp_idx -1 after clamping, which this check turns into 0.
            return (trp_idx > -1) ? _trprwpidx[trp_idx] : 0;
        }

        /// <summary>
        /// A map that already exists is returned as it is, even for a different waypoint list; only
        /// SetDirty or a null list clears it.
        /// </summary>
        public List<int> GetTrpIdx2RwpIdx(List<RouteWaypoint> rwps) {
            RecalcTrpIdx2RwpIdx(rwps);
            return _trprwpidx;
        }

        /// <summary>
        /// A null list clears the map, an empty segment leaves it unchanged, and any exception
        /// while building leaves it null so GetNextRwpIdx falls back to 0.
        /// </summary>
        public void RecalcTrpIdx2RwpIdx(List<RouteWaypoint> rwps) {
            if (rwps == null) {
                _trprwpidx = null;
                return;
            }
            if (Count == 0) return;
            try {
                if (_trprwpidx == null) {
                    _trprwpidx = new List<int>();     // list of trackpoint-index / point-index, where a new rwp is taken
                    // Same count as waypoints: point i maps to waypoint i, i.e. the waypoint
                    // that the leg ending at point i reaches.
                    if (rwps.Count == this.Count) {
                        for (int i = 0; i < Count; i++)
                            _trprwpidx.Add(i);
                    } else {
                        double dist_meter;
                        var list = new List<int>();  // contains trp-idx of rwp's
                        int start_idx = 0;
                        foreach (RouteWaypoint rwp in rwps) {
                            // Each search starts at the previous waypoint's match, so matches
                            // never go backwards and a route crossing itself maps waypoints in
                            // track order.
                            start_idx = ClosestPoint(rwp.Coordinate, out dist_meter, start_idx);
                            if (start_idx >= 0)
                                list.Add(start_idx);
                        }

                        // Points up to and including a waypoint's matched point map to that
                        // waypoint, and the next point moves to the following one. Matches [0, 3,
                        // 7] on nine points give [0, 1, 1, 1, 2, 2, 2, 2, 2]; after the last
                        // waypoint the counter stays put.
                        int rwpctr = 0;
                        // find rwp for each trp
                        for (int trpctr = 0; trpctr < Count; trpctr++) {
                            if (trpctr > 0 && trpctr == list[rwpctr]) {
                                if (this[trpctr].TotalMeters > 0) {
                                    // we're on a rwp-spot: take distance (i.e. km) from interpolated line --- helps displaying accurate distances next to waypoints 
                                    rwps[rwpctr].TotalMeters = this[trpctr].TotalMeters;
                                }
                            } else if (trpctr > list[rwpctr] && rwpctr < list.Count - 1)
                                rwpctr++;
                            this._trprwpidx.Add(rwpctr);
                        }
                    }
                }
            } catch (Exception) {
                _trprwpidx = null;
            }
        }

        /// <summary>
        /// Runs only when the last point has no positive time and the last waypoint has a nonzero
        /// one. A null-conditional comparison with null is false, so an empty segment is not taken
        /// as already timed.
        /// </summary>
        public void RecalcTimes(List<RouteWaypoint> rwps) {
            if (this.LastOrDefault()?.TotalSeconds > 0)  // already has times?
                return;
            if (rwps.LastOrDefault()?.TotalSeconds == 0)  // rwps with times?
                return;
            RecalcTrpIdx2RwpIdx(rwps);                    // _trprwpidx 
            int trpctr = 1;
            double segment_time = 0;
            DateTime startdate = rwps[0].Datetime;
            for (int i = 1; i < rwps.Count; i++) {
                RouteWaypoint rwp = rwps[i];
                // Each leg uses the meters over seconds between the previous waypoint and this
                // one as its constant speed. A leg without a speed of its own, such as a stop
                // listed twice, adds no time.
                double speed = (rwp.TotalMeters - rwps[i - 1].TotalMeters) / (rwp.TotalSeconds - rwps[i - 1].TotalSeconds);  // in meters/second!
                IMarkPoint trp = null;
                // trpctr carries over between waypoints, so each point is visited once, in the leg
                // mapped to waypoint i. Each step adds its meters over the leg speed: 50 m at 5
                // m/s adds 10 s.
                for (; trpctr < Count && GetNextRwpIdx(trpctr) == i; trpctr++) {
                    trp = this[trpctr];
                    segment_time += speed > 0 ? (trp.TotalMeters - this[trpctr - 1].TotalMeters) / speed : 0;   // assume the same speed in the entire segment
                    trp.TotalSeconds = segment_time;
                    trp.Datetime = startdate.AddSeconds(segment_time);
                }
                // The leg's last point gets the waypoint's exact TotalSeconds and counting
                // restarts from it, so speed rounding does not pile up across legs; that point
                // keeps its interpolated Datetime.
                if (trp != null) {
                    segment_time = rwp.TotalSeconds;
                    trp.TotalSeconds = segment_time;  // exact time at rwp
                }
            }
        }

            /// <summary>
            /// Stores running meters and the course from the previous point on each point after the
            /// first; the first point is left as it is.
            /// </summary>
            public void RecalcDistanceCourse() {
            double dist = 0;
            for (int i = 1; i < Count; i++) {
                dist += Calculations.CalcDistanceMeter(this[i - 1].Coordinate, this[i].Coordinate);
                this[i].TotalMeters = dist;
                this[i].Course = Calculations.CalcCourse(this[i - 1].Coordinate, this[i].Coordinate);
            }
        }

        /// <summary>
        /// The foreach casts each element to Trackpoint, so every point must be one. Caches and
        /// RouteWP are not carried over.
        /// </summary>
        public Segment Clone {
            get {
                Segment r = new Segment();
                foreach (Trackpoint trp in this)
                    r.Add(trp.Clone as Trackpoint);
                return r;
            }
        }

        //-------------------------------Douglas Peucker---------------------------

        /// <summary>
        /// Reduces a segment.
        /// </summary>
        /// <param name="min_distance_degree">Minimum distance in degree that is taken into consideration.</param>
        /// <returns>The reduced Segment.</returns>
        public Segment Reduced(double min_distance_degree) {
            // Tolerance 0 returns this segment itself. The cache key is the tolerance times 3600 *
            // 10000 truncated, e.g. 0.001 gives 36000, so tolerances closer than one unit of that
            // scale share a result.
            if (min_distance_degree == 0) return this;
            int res = (int)(min_distance_degree * 3600 * 10000);
            if (res != _reducedResolutionSecondsPerPixel || _reduced == null) {
                _reducedResolutionSecondsPerPixel = res;
                double maxval;
                _reduced = DouglasPeuckerSegment.Reduce(this, min_distance_degree, out maxval);
            }
            return _reduced;
        }

        /// <summary>
        /// Keeps the first point and then each point farther than the tolerance from the last kept
        /// one. Fewer than three points or tolerance 0 return this segment itself; kept points are
        /// shared, not copied.
        /// </summary>
        public Segment ReducedSimple(double min_distance_degree) {
            if (min_distance_degree == 0) return this;
            if (this.Count < 3) return this;
            Segment r = new Segment();
            r.Add(this[0]);
            int list_idx = 0;
            for (int i = 1; i < Count; i++) {
                if (Calculations.CalcDistDegreeQuick(this[list_idx].Coordinate, this[i].Coordinate) > min_distance_degree) {
                    r.Add(this[i]);
                    list_idx = i;
                }
            }
            // Adds the final point when it was not the last kept one, so the shape always ends
            // where the track ends.
            if (Calculations.CalcDistDegreeQuick(this.LastOrDefault()?.Coordinate, r.LastOrDefault()?.Coordinate) > 0)
                r.Add(this.Last());
            return r;
        }

        /// <summary>
        /// Collects each point after which the next one comes between minutesmin and minutesmax
        /// minutes later, i.e. where a pause starts: min 5, max 60, points at 10:00 and 10:20 add
        /// the 10:00 point. A max below min removes the upper limit; minutesmin 0 returns this
        /// segment itself.
        /// </summary>
        public Segment ExtractBreaks(int minutesmin, int minutesmax) {
            if (minutesmin == 0) return this;
            if (minutesmax < minutesmin) minutesmax = int.MaxValue;
            if (Count < 2) return this;
            Segment r = new Segment();
           for (int i = 1; i < Count; i++) {
                double minutes = (this[i].Datetime - this[i-1].Datetime).TotalMinutes;
                if (minutes >= minutesmin && minutes <= minutesmax) {
                    r.Add(this[i - 1]);
                }
            }
            return r;
        }

        //-------------------------------BLOB in/out---------------------------

        public Segment(byte[] value) {
            // An even length means records of 12 bytes with no header (lat, lon, TotalSeconds as
            // floats); an odd length means the first byte gives the record size. Size 14 adds an
            // int16 altitude, 16 adds a surface index byte and a spare byte.
            try {
                if (value != null) {
                    byte len;
                    int idx;
                    if (value.Length % 2 == 0) {
                        len = 12;
                        idx = 0;
                    }
                    else {
                        len = value[0];
                        idx = 1;
                    }
                    while (idx < value.Length) {
                        var p = new Trackpoint();
                        p.Lat = BitConverter.ToSingle(value, idx);
                        idx += 4;
                        p.Lon = BitConverter.ToSingle(value, idx);
                        idx += 4;
                        p.TotalSeconds = BitConverter.ToSingle(value, idx);
                        idx += 4;
                        if (len >= 14) {   // new 2018-03
                            p.Alt = BitConverter.ToInt16(value, idx);
                            idx += 2;
                        }
                        if (len >= 16) {  // new 2018-08
                            byte k = value[idx];
                            // Index 0 stands for no surface.
                            p.Surface = k > 0 ? TagsSurface.GetName(k) : null;
                            idx++;
                            // The spare byte is read and dropped to keep the 16-byte stride.
                            _ = value[idx];  // more than 255 different surfaces... nah
                            idx++;
                        }
                        Add(p);
                    }
                }
            }
            catch (Exception ex) {
                // On any failure the points read so far are dropped and the array is read again as
                // plain lat and lon float pairs.
                Clear();
                for (int i = 0; i < value.Length; ) {
                    var trp = new Trackpoint();
                    trp.Lat = BitConverter.ToSingle(value, i);
                    i += 4;
                    trp.Lon = BitConverter.ToSingle(value, i);
                    i += 4;
                    Add(trp);
                }
            }
        }

        /// <summary>
        /// Writes the 16-byte record layout after a leading size byte, giving Count * 16 + 1 bytes.
        /// The length is always odd, so the byte array constructor reads the header.
        /// </summary>
        public byte[] ToBlob() {
            byte len = 16;  // bytes per trp
            byte[] r = new byte[Count * len + 1];
            r[0] = 16;     // "version"
            int i = 1;
            foreach (IMarkPoint trp in this) {
                if (trp != null) {
                    BitConverter.GetBytes((float)trp.Lat).CopyTo(r, i);
                    i += 4;
                    BitConverter.GetBytes((float)trp.Lon).CopyTo(r, i);
                    i += 4;
                    BitConverter.GetBytes((float)trp.TotalSeconds).CopyTo(r, i);
                    i += 4;
                    BitConverter.GetBytes((short)trp.Alt).CopyTo(r, i);
                    i += 2;
                    // Points that are not Trackpoint pass a null surface to GetIndex.
                    r[i] = TagsSurface.GetIndex((trp as Trackpoint)?.Surface);
                    i++;
                    r[i] = 0;  // even more than 255 different spots... nah
                    i++;
                }
            }
            return r;
        }


       /// <summary>
       /// Appends points read as headerless 12-byte records to the existing list, falling back on
       /// failure to lat and lon pairs as the constructor does.
       /// </summary>
       public void Segment_old (byte[] value) {
            try {
                if (value != null) {
                    for (int i = 0; i < value.Length;) {
                        var trp = new Trackpoint();
                        trp.Lat = BitConverter.ToSingle(value, i);
                        i += 4;
                        trp.Lon = BitConverter.ToSingle(value, i);
                        i += 4;
                        trp.TotalSeconds = BitConverter.ToSingle(value, i);
                        i += 4;
                        Add(trp);
                    }
                }
            } catch (Exception ex) {
                Clear();
                for (int i = 0; i < value.Length;) {
                    var trp = new Trackpoint();
                    trp.Lat = BitConverter.ToSingle(value, i);
                    i += 4;
                    trp.Lon = BitConverter.ToSingle(value, i);
                    i += 4;
                    Add(trp);
                }
            }
        }

        /// <summary>
        /// Headerless 12-byte records, Count * 12 bytes; the length is always even, so the byte
        /// array constructor reads it as 12-byte records.
        /// </summary>
        public byte[] ToBlob_old() {
            byte len = 12;  // bytes per trp
            byte[] r = new byte[Count * len];
            int i = 0;
            foreach (IMarkPoint trp in this)
            {
                if (trp != null)
                {
                    BitConverter.GetBytes((float)trp.Lat).CopyTo(r, i);
                    i += 4;
                    BitConverter.GetBytes((float)trp.Lon).CopyTo(r, i);
                    i += 4;
                    BitConverter.GetBytes((float)trp.TotalSeconds).CopyTo(r, i);
                    i += 4;
                }
            }
            return r;
        }

    }
}
