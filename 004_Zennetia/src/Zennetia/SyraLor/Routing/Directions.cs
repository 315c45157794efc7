/*
 * Keeps the ordered Direction objects of a route next to a doubly linked chain of DirectionLink
 * segments. From that chain it derives one flattened path of LatLon points, which serves distance
 * and time queries, zooming, tagging and drawing. A route is built in two steps: AddWaypoint,
 * AddLink and Append extend the chain, then Optimise drives an IntersectionBuilder that fills the
 * Direction list. The points cache, pointsArray and reductionMarkers are built lazily under
 * lock(this) and are reset together whenever the chain changes. When the Direction list is empty,
 * stored per-leg and total values are returned in place of anything computed from the path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Serialization.Advanced;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Collection of directions for each Intersection (a change of course or heading while travelling) as part of a route.
    /// </summary>
    [JSONSerializable()]
    [Unobfuscated]
    public class Directions : IList, IList<Direction>, IMapRenderer
    {
        #region Private Fields

        /// <summary>
        /// Alpha byte placed in the top eight bits of the ARGB value for the default pens and for
        /// RenderColor; 161 of 255 leaves the map showing through the path.
        /// </summary>
        private const int renderAlpha = 161;

        /// <summary>
        /// Bit flags combined by getOutCode; 0 means the point lies within the view rectangle, and
        /// a top or bottom bit can be set together with a left or right bit.
        /// </summary>
        private const int OUT_LEFT = 1;
        private const int OUT_RIGHT = 2;
        private const int OUT_TOP = 4;
        private const int OUT_BOTTOM = 8;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty Directions collection.
        /// </summary>
        public Directions() : this(null) {
        }

        /// <summary>
        /// Creates an empty Directions collection that uses the given messages bundle.
        /// </summary>
        /// <param name="messagesBundle">Messages bundle specific to this route.</param>
        public Directions(MessagesBundle messagesBundle) {
            // May be null; MessagesBundleEffectiveValue then falls back to
            // Settings.MessagesBundle.
            _messagesBundle = messagesBundle;
            // The leg lists start empty so the leg queries and UpdateTimesAndDistances can use
            // them on a new instance without null checks.
            m_legDistances = new List<double>();
            m_legTimes = new List<TimeSpan>();
        }

        #endregion

        #region Serializable Properties

        #region Path

        /// <summary>
        /// Flattened path built from the link chain; null means it has not been built yet or was
        /// invalidated.
        /// </summary>
        private LatLon[] m_points_cache;

        /// <summary>
        /// Reading this property builds the cache first, so the serialized form carries the points
        /// even when only the links were set.
        /// </summary>
        [Serialize()]
        protected LatLon[] points_cache
        {
            get
            {
         
                // lock(this) is the same lock taken by buildReductionArray, Render, ZoomTo and
                // Append, so the cache and the arrays derived from it change together.
                lock (this) {
                    populatePointsCache();
                    return m_points_cache;
                }
            }
            set
            {
               
                lock (this)
                {
                    m_points_cache = value;
                    // reductionMarkers and pointsArray describe the old points, so they are
                    // dropped; a zero totalDistance makes GetTotalDistance recompute instead of
                    // returning a stale total.
                    reductionMarkers = null;
                    pointsArray = null;
                    totalDistance = 0;
                }
            }
        }

        /// <summary>
        /// Walks the links from m_Start and concatenates their points into one array. It also
        /// writes into each link's m_To.LocationIndex the index of the last point added so far,
        /// which GetStopToStopDistances and AddTag use to find where legs and movements end. For
        /// example, a link with points p0, p1, p2 followed by a link with p2, p3 gives p0..p3; the
        /// first link's index is 2 and the second's is 3.
        /// </summary>
        internal void populatePointsCache() {
            if (m_points_cache == null) {
                DirectionLink currLink = m_Start;
                List<LatLon> pointsList = new List<LatLon>();
                LatLon point, prevPoint;
                prevPoint = LatLon.Empty;
                while (currLink != null) {
                    for (int i = 0; i < currLink.points.Length; i++) {
                        point = currLink.points[i];
                        // A point is added when the list is empty or it differs from the last
                        // added point, ignoring Z, so the endpoint shared by consecutive links
                        // appears once.
                        if (! (pointsList.Count > 0
                            && prevPoint.EqualsNoZ(point) ) ) {
                            pointsList.Add(point);
                            prevPoint = point;
                        }
                    }
                    // If a link adds no new points, its index repeats the previous one; before any
                    // point is added the index would be -1.
                    currLink.m_To.LocationIndex = pointsList.Count - 1;

                    currLink = currLink.Next;
                }

                // The cache is only rebuilt while null, so code that changes the chain must null
                // it, as Append does.
                m_points_cache = pointsList.ToArray();
            }
        }

        /// <summary>
        /// Gets an array representing the path that this Directions object describes.
        /// </summary>
        public LatLon[] Points
        {
            get
            {
                lock (this)
                {
                    if (points_cache == null)
                    {
                        return null;
                    }

                    // Returns a copy, so callers cannot alter the cached path that the distance,
                    // tag and render code index into.
                    LatLon[] toReturn = new LatLon[points_cache.Length];
                    points_cache.CopyTo(toReturn, 0);
                    return toReturn;
                }
            }
        }

        #endregion

        #region Optimisation

        /// <summary>
        /// When the squared approximate distance between two anchors exceeds this,
        /// markSimplificationLevels splits the range at its midpoint without measuring deviations.
        /// </summary>
        const double MAX_REDUCTION_DIST_SQR = 4E+08;
        /// <summary>
        /// Divides the measured deviation before it is compared with levelDist; at 1.0 it has no
        /// effect.
        /// </summary>
        const double simplificationFactor = 1.0;

        /// <summary>
        /// Thresholds indexed by level, 64 entries matching NUM_LEVELS, each about 1.2 times the
        /// one before. A point's level is the highest index whose threshold its deviation exceeds.
        /// getLevel maps the map's pixel size onto the same scale.
        /// </summary>
        static double[] levelDist = {
              0.25,   0.30,   0.37,
              0.44,   0.54,   0.65,
              0.78,   0.95,   1.15,
              1.39,   1.68,   2.04,
              2.46,   2.98,   3.61,
              4.36,   5.28,   6.39,
              7.73,   9.35,  11.31,
             13.69,  16.57,  20.04,
             24.25,  29.35,  35.51,
             42.97,  51.99,  62.91,
             76.12,  92.11, 111.45,
            134.85, 163.17, 197.44,
            238.90, 289.07, 349.77,
            423.22, 512.10, 619.64,
            749.77, 907.22,1097.73,
           1328.26,1607.19,1944.70,
           2353.09,2847.23,3445.15,
           4168.64,5044.05,6103.30,
           7384.99,8935.84,10812.37,
          13082.96,15830.39,19154.77,
          23177.27,28044.49,33933.84,
          41059.94
        };
        const int NUM_LEVELS = 64;
        /// <summary>
        /// Level per point index: a point is drawn when the map level is at most its marker. The
        /// endpoints hold the top level, and -1 means the point is never drawn.
        /// </summary>
        int[] reductionMarkers;

        /// <summary>
        /// Snapshot of points_cache that the markers were computed for; Render iterates this array
        /// so points and markers stay aligned.
        /// </summary>
        LatLon[] pointsArray;

        /// <summary>
        /// Recursive simplification over the interior range [from, to), whose anchors are from-1
        /// and to. It finds the point farthest from the chord between the anchors and gives it a
        /// level from that distance. It then recurses on both sides, using that point as the new
        /// anchor.
        /// </summary>
        private void markSimplificationLevels(int from, int to) {
            // No interior points left between the two anchors.
            if (to - from <= 0) {
                return;
            }

            int maxIndex = -1;
            // A point can never get a higher level than either anchor, so it is never kept at a
            // coarser level than the points that enclose it.
            int maxLevel = Math.Min(reductionMarkers[from - 1], reductionMarkers[to]);

            LatLon a = pointsArray[from - 1], b = pointsArray[to];
            int nextLevel; double currMax = MathUtil.SquaredApproxDistance(a, b);
            if (currMax > MAX_REDUCTION_DIST_SQR) {
                // A very long chord is split at the middle index, and that point keeps the
                // anchors' level so it is drawn wherever they are.
                maxIndex = (from + to) / 2;
                nextLevel = maxLevel;
            } else {
                currMax = -1;
                // At most 50 indices are sampled. With 200 interior points the increment is about
                // 3.98, so every fourth point or so is checked. With 10 interior points (from 1,
                // to 11) it is 0.90001, so the truncated indices 1, 1, 2, 3, ... reach every
                // point.
                int numPnts = Math.Min(50, to - from);
                double increment = (to - 0.9999 - from) / (numPnts);
                double i = from;
                while (i < to) {
                    int j = (int)i;
                    LatLon c = pointsArray[j];

                    double perpDistSqr = MathUtil.SegmentDistanceSquared(c, a, b);

                    if (currMax < perpDistSqr) {
                        currMax = perpDistSqr;
                        maxIndex = j;
                    }

                    // Stops once the last interior index has been measured.
                    if (j >= to - 1)
                        break;

                    i = i + increment;
                }
                // Converted from squared to plain distance so it can be compared with levelDist.
                currMax = Math.Sqrt(currMax);

                nextLevel = maxLevel;
                // Scans down from the cap to the first level whose threshold the deviation
                // exceeds. For a deviation of 1.0 under a cap of 63, levelDist[8] = 1.15 is too
                // large and levelDist[7] = 0.95 is not, so the level is 7. A deviation of 0.25 or
                // less leaves nextLevel at -1.
                for (; nextLevel >= 0; nextLevel--) {
                    if (currMax / simplificationFactor > levelDist[nextLevel]) {
                        break;
                    }
                }
            }
            // In the measured branch the first sample always beats the initial -1, so maxIndex
            // lies within [from, to).
            reductionMarkers[maxIndex] = nextLevel;

            // The left part uses anchors from-1 and maxIndex, and the right part uses maxIndex and
            // to, so each point is marked once.
            markSimplificationLevels(from, maxIndex);
            markSimplificationLevels(maxIndex + 1, to);
        }

        /// <summary>
        /// Gives both endpoints the top level so the path's ends are always drawn, marks the
        /// interior as unassigned, then fills it recursively. Index 0 is written unconditionally,
        /// so at least one point is required; with a single point both writes hit index 0 and the
        /// recursion returns at once.
        /// </summary>
        private void initSimplificationLevels() {
            int numPnts = pointsArray.Length;
            reductionMarkers = new int[numPnts];
            reductionMarkers[0] = levelDist.Length - 1;
            reductionMarkers[numPnts - 1] = levelDist.Length - 1;

            int i;
            for (i = 1; i < numPnts - 1; i++) {
                reductionMarkers[i] = -1;
            }

            markSimplificationLevels(1, numPnts - 1);
        }

        /// <summary>
        /// Advances while the pixel size exceeds the next threshold. For psm = 1.0, levelDist[7] =
        /// 0.95 is passed and levelDist[8] = 1.15 is not, so the level is 7. Points marked below 7
        /// are then skipped, and smaller pixel sizes give lower levels and so more points.
        /// </summary>
        private static int getLevel(double psm) {
            int level = 0;
            for ( ; level < NUM_LEVELS - 1 && psm > levelDist[level + 1]; level++ )
                ;
            return level;
        }

        /// <summary>
        /// Does nothing until the markers are invalidated; otherwise it ensures the path exists,
        /// snapshots it and computes the markers, all under the same lock.
        /// </summary>
        internal void buildReductionArray() {
            lock (this) { 
                if (reductionMarkers != null) {
                    return;
                }

                populatePointsCache();
                pointsArray = points_cache;
                initSimplificationLevels();
            }
        }
        #endregion
        #region Clipping

        /// <summary>
        /// Classifies a point against the view rectangle in the integer coordinates of
        /// LatLon._x/_y, as the Cohen–Sutherland clipping scheme does. Render uses the result to
        /// decide which outside points it can drop.
        /// </summary>
        private int getOutCode(LatLon p, Rectangle rect) {
            int outcode = 0;

            // Vertically, y1 is inside and y2 is outside.
            if (p._y >= rect.y2) {
                outcode |= OUT_BOTTOM;
            } else if (p._y < rect.y1) {
                outcode |= OUT_TOP;
            }
            // x1 greater than x2 marks a view that wraps past the end of the x range.
            if (rect.x1 > rect.x2) { //Crossing the 180/-180 line
                //Not actuall outcodes as no specific one of these cases is any easier to deal with than the other...
                if (p._x <= rect.x2 && p._x >= rect.x1) {
                    uint mid = rect.x1 / 2 + rect.x2 / 2; //This math works across the 180/-180 line
                    if (p._x < mid) {
                        outcode |= OUT_RIGHT;
                    } else {
                        outcode |= OUT_LEFT;
                    }
                }
                //Otherwise must be to the left of our box, and so don't care which side it's on.
            } else if (p._x <= rect.x1 || p._x >= rect.x2) {
                // Halving each bound before adding keeps the sum within the uint range. For a
                // point outside the box, right means it lies within mid180 above mid, going round
                // the end of the range; left means anything else. With mid = 1000, x = 5000 is
                // right and x = 500 is left.
                uint mid = rect.x1 / 2 + rect.x2 / 2; //This math works across the 180/-180 line
                uint mid180 = 2147483520u;
                if (mid < mid180) {
                    uint diff = mid + mid180;
                    if (p._x > mid && p._x < diff) {
                        outcode |= OUT_RIGHT;
                    } else {
                        outcode |= OUT_LEFT;
                    }
                } else {
                    uint diff = mid - mid180;
                    if (p._x >= diff && p._x <= mid) {
                        outcode |= OUT_LEFT;
                    } else {
                        outcode |= OUT_RIGHT;
                    }
                }
            }
            return outcode;
        }

        #endregion

        #endregion

        /// <summary>
        /// Counts the links and waypoints appended to the chain; Optimise uses it to pace and scale
        /// its progress reports.
        /// </summary>
        int wp_count;

        /// <summary>
        /// Index in _stops of the stop that CheckIsNextStop expects next.
        /// </summary>
        int _nextStopIndex;
        private Support.FullStop[] _stops;

		/// <summary>
		/// IntersectionAppearance object representing the first Intersection in this collection.
		/// </summary>
        private IntersectionAppearance _startAppearance;

		/// <summary>
		/// IntersectionAppearance object representing the last Intersection in this collection.
		/// </summary>
        private IntersectionAppearance _finalAppearance;

        private bool remote;

        MessagesBundle _messagesBundle;

        /// <summary>
        /// -1 means no Direction is selected.
        /// </summary>
        int selIndex = -1;

        #region Serializable Properties

        #region Violations
        /// <summary>Constraints that were violated along the route.</summary>
        [Serialize]
        internal ConstraintLinks[] m_Violations;

        internal ConstraintLinks[] m_allViolations;

        #endregion

        #region Time & Distance parameters info



        /// <summary>
        /// Per-leg distances in radians and per-leg times. These are used when there are no
        /// Direction objects, or when a leg lacks a last link.
        /// </summary>
        List<double> m_legDistances;
        List<TimeSpan> m_legTimes;

        [Serialize(StartAtVersion = "3.8.0.0")]
        double[] LegDistances
        {
            // Returns a copy so serialization does not expose the live list.
            get
            {
                return m_legDistances.ToArray();
            }
            // Replaces the list with a copy of the deserialized array.
            set { 
                if(m_legDistances != null)
            m_legDistances.Clear();
                m_legDistances = new List<double>(value); 
            }
        }

        [Serialize(StartAtVersion = "3.8.0.0")]
        TimeSpan[] LegTimes
        {
            get
            {
                return m_legTimes.ToArray();
            }
            set { 
                if(m_legTimes != null)
            m_legTimes.Clear();
                m_legTimes = new List<TimeSpan>(value); 
            }
        }

        /// <summary>
        /// Total in radians; 0 is read as unknown by GetTotalDistance.
        /// </summary>
        [Serialize]
        private double totalDistance;

        [Serialize]
        TimeSpan totalTime;
        #endregion
        /// <summary>
        /// The first DirectionLink in this collection.
        /// </summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal DirectionLink m_Start;

        /// <summary>
        ///The most recent DirectionLink in this collection.
        /// </summary>
        internal DirectionLink m_Current;

        /// <summary>
        /// The Direction objects held by this collection.
        /// </summary>
        [Serialize]
        internal System.Collections.ArrayList directs = new System.Collections.ArrayList();

        #endregion


        #region "IList Implementation"

        /// <summary>
        /// Inserts at legIndex, shifting later legs, and adds to both totals; an index equal to the
        /// count appends. The distance is stored in radians, the unit used by the other stored
        /// distances and by DistanceMeter.
        /// </summary>
        internal void UpdateTimesAndDistances(int legIndex, TimeSpan time, double dist, DistanceUnit du) {
            if (m_legDistances == null) {
                m_legDistances = new List<double>();
            }
            if (m_legTimes == null) {
                m_legTimes = new List<TimeSpan>();
            }
            m_legTimes.Insert(legIndex, time);
            double dist_c = MathUtil.ConvertUnits(dist, du, DistanceUnit.RADIANS);
            m_legDistances.Insert(legIndex, dist_c);
            totalTime += time;
            totalDistance += dist_c;
        }
        /// <summary>
        /// Resets the per-leg values and both totals together so they stay consistent.
        /// </summary>
        internal void ClearTimesAndDistances() {
            m_legTimes.Clear();
            m_legDistances.Clear();
            totalTime = TimeSpan.Zero;
            totalDistance = 0;
        }

        /// <summary>
        /// Indicates the index of the selected Direction object.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selIndex;
            }
            set
            {
                // -1 is allowed and clears the selection; anything else must be a valid index.
                if (value >= this.Count || value < -1)
                {
                    throw new IndexOutOfRangeException();
                }
                selIndex = value;
            }
        }

        /// <summary>
        /// Indicates the selected Direction object.
        /// </summary>
        public Direction Selected
        {
            get
            {
                return selIndex == -1 ? null : (Direction)(this[selIndex]);
            }
            set
            {
                // Null passes the check and sets the index to IndexOf(null), which is -1 unless
                // the list holds a null.
                if (value != null && IndexOf(value) == -1)
                {
                    throw new ValueNotFoundException("The specified Direction wasn't found in these Directions");
                }
                selIndex = this.IndexOf(value);
            }
        }

        /// <summary>
        /// Angle at p between the rays to pa and to pb, in degrees between 0 and 180, found from
        /// the dot product divided by both lengths. With pa one unit right of p and pb one unit
        /// below it, the dot product is 0 and the result is 90. A zero-length ray gives 0/0, so the
        /// result is NaN.
        /// </summary>
        internal static double AngleBetween(System.Drawing.Point pa, System.Drawing.Point p, System.Drawing.Point pb) {
            double a = pa.X - p.X, b = pa.Y - p.Y;
            double c = pb.X - p.X, d = pb.Y - p.Y;
            double dot = a * c + b * d;
            double amag = Math.Sqrt(a * a + b * b);
            double cmag = Math.Sqrt(c * c + d * d);
            double costheta = dot / amag / cmag;
            double angle = Math.Acos(costheta);
            return (angle / Math.PI) * 180;
        }


        #region Non Deserializable properties

#pragma warning disable 618
        /// <summary>
        /// Kept as a serialized member only within the given version range.
        /// </summary>
        [Serialize(StartAtVersion = "3.8.0.3", StopAtVersion = "4.0.0.0")]
        [Obsolete("No longer supported. Included for backwards compatibility only.")]
        [Unobfuscated]
        internal Hashtable EtaHints { get; set; }
#pragma warning restore 618

        #endregion
        #region IMap Readers

        /// <summary>Calculates the total distance of the route represented by this directions.</summary>
        public double GetTotalDistance(DistanceUnit du) {
            // With no Direction objects but a stored total, the stored value is returned.
            // Otherwise the whole path is measured, and the radian total is cached for later
            // calls.
            if (directs.Count == 0 && totalDistance > 0) {
                //We're on the client and already have the total distance.
                return MathUtil.DistToUnits(totalDistance, du);
            }

            DistanceMeter meter = new DistanceMeter();
            lock (this) {
                populatePointsCache();
                for (int i = 0; i < points_cache.Length; i++) {
                    meter.Add(points_cache[i]);
                }
            }

            totalDistance = meter.Distance(DistanceUnit.RADIANS);
            return MathUtil.DistToUnits(totalDistance, du);
        }

        /// <summary>Calculates the total time of the route represented by this directions.</summary>
        public TimeSpan GetTotalTime() {
            // With no Direction objects the stored total is returned. Otherwise each arrival ends
            // one leg, and its time comes from the leg's last link in units of 10 ms: a Time of
            // 360000 adds 3,600,000 ms, one hour. Without such a link, the stored time for that
            // leg is used, so m_legTimes must hold an entry for it.
            if (directs.Count == 0) {
                return totalTime;
            } else {
                TimeSpan toReturn = new TimeSpan(0);

                // The loop index keeps track of the current leg (ie. from the last stop, not the last intersection)
                int legsIndex = 0;

                foreach (Direction d in this) {
                    if (d.IsArrival) {
                        if (d.Dir != null && d.Dir.LastLink != null) {
                            toReturn += TimeSpan.FromMilliseconds(d.Dir.LastLink.Time * 10);
                        } else {
                            toReturn += m_legTimes[legsIndex];
                        }
                        legsIndex++;
                    }
                }

                return toReturn;
            }
        }
        /// <summary>
        /// Each arrival Direction closes a leg. The leg is measured over the cached points from the
        /// previous leg's end index to this leg's LocationIndex, inclusive. Once a leg has to use
        /// its stored distance, the start index of the next leg is unknown, so every later leg uses
        /// stored values too. For example, with end indexes 40 and 95, the legs span points 0..40
        /// and 40..95.
        /// </summary>
        public double[] GetStopToStopDistances(DistanceUnit units) {
            List<double> legDistances = new List<double>();
            if (directs.Count == 0) {
                //We're on the client and already have the total distance.

                for (int i = 0; i < m_legDistances.Count; i++) {
                    legDistances.Add(MathUtil.DistToUnits(m_legDistances[i], units));
                }
            } else {
                populatePointsCache();

                int startLegIndex = 0;
                int lastStopDirIndex = 0;
                bool haveValidLastLink = true;

                // Loop through all the directions, portioning the points array into legs, then calculating their distance.
                foreach (Direction d in this) {
                    if (d.IsArrival) {
                        // Do some error checking
                        if (haveValidLastLink && d.Dir != null && d.Dir.LastLink != null &&
                            d.Dir.LastLink.m_To != null && d.Dir.LastLink.m_To.LocationIndex > startLegIndex) {
                            // Good, we have indexes into the point_cache array for the start and end of this leg.
                            int endLegIndex = d.Dir.LastLink.m_To.LocationIndex;
                            
                            // Copy leg from points_cache into a new, temporary points array
                            LatLon[] tempPoints = new LatLon[endLegIndex - startLegIndex + 1];
                            // Both ends are included, so the boundary point is shared by adjacent
                            // legs and no segment is lost between them.
                            System.Array.Copy(m_points_cache, startLegIndex, tempPoints, 0, (endLegIndex - startLegIndex + 1));
                            
                            // Calculate distance.
                            DistanceMeter legDistMeter = new DistanceMeter();
                            legDistMeter.AddPoints(tempPoints);
                            legDistances.Add(legDistMeter.Distance(units));

                            // The next leg starts at this leg's last point.
                            startLegIndex = endLegIndex;
                        } else {
                            
                            // The stored value is in radians and is converted to the requested
                            // unit.
                            legDistances.Add(MathUtil.DistToUnits(m_legDistances[lastStopDirIndex], units));
                            haveValidLastLink = false;
                        }
                        lastStopDirIndex++;
                    }
                }
            }
            return legDistances.ToArray();
        }

        /// <summary>
        /// Uses the same leg rules as GetTotalTime but returns each leg separately; on the stored
        /// path ToArray returns a copy of m_legTimes.
        /// </summary>
        public TimeSpan[] GetStopToStopTimes() {
            List<TimeSpan> legTimes = new List<TimeSpan>();
            if (directs.Count == 0) {
                //We're on the client and already have the total TravelTime.
                legTimes = m_legTimes;
            } else {
                int legsIndex = 0;
                foreach (Direction d in this) {
                    if (d.IsArrival) {
                        if (d.Dir != null && d.Dir.LastLink != null) {
                            legTimes.Add(TimeSpan.FromMilliseconds(d.Dir.LastLink.Time * 10));
                        } else {
                            legTimes.Add(m_legTimes[legsIndex]);
                        }
                        legsIndex++;
                    }
                }
            }
            return legTimes.ToArray();
        }

        /// <summary>
        /// Returns the chain without its waypoint links. Before returning, it clears SourceLink on
        /// any link whose LinkId is 0, which changes those links in place.
        /// </summary>
        public DirectionLink[] GetDirectionLinks() {
            List<DirectionLink> toReturn = new List<DirectionLink>();

            for (DirectionLink curr = this.m_Start; curr != null; curr = curr.Next) {
                if (curr.LinkId == 0) curr.SourceLink = null;
                if (!(curr is WayPointLink))
                    toReturn.Add(curr);
            }

            return toReturn.ToArray();
        }

        /// <summary>
        /// The getter flattens the chain in order. The setter relinks Next and Prev in array order
        /// and makes the first element m_Start, so it expects a non-empty array; m_Current is not
        /// set here.
        /// </summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation), OptionalMember]
        internal DirectionLink[] SerializedDirectionLinks {
            get {
                List<DirectionLink> toReturn = new List<DirectionLink>();

                for (DirectionLink curr = this.m_Start; curr != null; curr = curr.Next)
                    toReturn.Add(curr);

                return toReturn.ToArray();
            }
            set {
                DirectionLink prev = null;
                for (int i = 0; i < value.Length; i++) {
                    if (prev != null) {
                        prev.Next = value[i];
                        value[i].Prev = prev;
                    }
                    prev = value[i];
                }
                m_Start = value[0];
            }
        }

        [OptionalMember]
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal IntersectionDescription[] SerializedIntersectionDescription {
            // Starts from the intersection description of the first Movement, so at least one
            // Movement must exist, and follows the next links.
            get {
                List<IntersectionDescription> toReturn = new List<IntersectionDescription>();

                for (IntersectionDescription curr = GetFirstMovement().Dir.inter; curr != null; curr = curr.next)
                    toReturn.Add(curr);

                return toReturn.ToArray();
            }
            set {
                // Only restores the m_next and m_last links between the elements; the descriptions
                // are reached afterwards through the Movements.
                IntersectionDescription prev = null;
                for (int i = 0; i < value.Length; i++) {
                    if (prev != null) {
                        prev.m_next = value[i];
                        value[i].m_last = prev;
                    }
                    prev = value[i];
                }
            }
        }
        #endregion
        #endregion
        #region DirectionsGenerator

        /// <summary>
        /// First Movement in the Direction list, or null when there is none.
        /// </summary>
        internal Movement GetFirstMovement() {
            for (int i = 0; i < this.directs.Count; i++) {
                if (this.directs[i] is Movement) {
                    return (Movement)this.directs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Appends a waypoint link at the tail of the chain, or starts the chain with it when it is
        /// empty.
        /// </summary>
        internal void AddWaypoint(RouteStop at, AddressEx addr, IntersectionAppearance interApp, IntersectionAppearance interAppNext) {
            wp_count++;
            WayPointLink wp = new WayPointLink(at, interApp, interAppNext, addr);
            if (m_Current != null) {
                m_Current.Next = wp;
                wp.Prev = m_Current;
                m_Current = wp;
            } else {
                m_Current = m_Start = wp;
            }
        }

        /// <summary>
        /// Requires an existing tail, such as a waypoint added first; the tail's AddLink returns
        /// the new tail.
        /// </summary>
        internal void AddLink(LatLon[] points, AddressEx addr, IntersectionAppearance interApp, IntersectionAppearance toInterApp, Intersection.Link link) {
            wp_count++;
            m_Current = m_Current.AddLink(points, addr, interApp, toInterApp, link);
        }

        /// <summary>
        /// The first link starts the chain and is not counted in wp_count; later links are appended
        /// through the current tail.
        /// </summary>
        internal void AddLink(DirectionLink link) {
            if (m_Current == null) {
                m_Current = m_Start = link;
                return;
            }
            wp_count++;
            m_Current = m_Current.AddLink(link);
        }

        Support.IntersectionBuilder dirGen;

        internal Support.IntersectionBuilder Generator { get { return dirGen; } }

        /// <summary>
        /// Replaces the Direction list with a new one that the builder fills, starting from the
        /// head of the chain.
        /// </summary>
        internal Support.IntersectionBuilder BeginGenerator(Support.IRouteCalculator2 routing, TimeSpan startTimeOffset) {
            this.directs = new System.Collections.ArrayList();
            dirGen = new Support.IntersectionBuilder(routing, m_Start, this.directs, this, startTimeOffset);
            return dirGen;
        }

        bool optimised;

        internal bool Optimised { get { return optimised; } set { optimised = value; } }

        /// <summary>
        /// With no stop list every intersection counts as the next stop. Otherwise a match on
        /// location advances to the following stop. Optimise starts at startLegIndex + 1, so with
        /// startLegIndex 0 the first stop expected is _stops[1].
        /// </summary>
        internal bool CheckIsNextStop(Intersection stop) {
            if (_stops == null) {
                return true;
            }

            if (stop.Location == _stops[_nextStopIndex].Stop.Location) {
                ++_nextStopIndex;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Runs the builder until Build returns false, reporting progress and passing each batch of
        /// new Directions to the handler. The handler can stop the run by setting IsAborted, which
        /// throws. When bMustSucceed is set, the result is always true; otherwise it is the outcome
        /// of PassesTurnRules.
        /// </summary>
        internal bool Optimise(Support.IRouteCalculator2 routing, TimeSpan startTimeOffset, RouteProgress rp, DirectionLink startLink, string progressString, bool bMustSucceed, IAsyncDirectionsHandler handler, int startLegIndex, Support.FullStop[] stops) {
            _stops = stops;
            _nextStopIndex = startLegIndex + 1;

            AsyncDirectionsEventArgs asyncargs = null;
            if (handler != null) {
                // UncommittedIndex records the list length before building, marking where the
                // newly appended Directions begin.
                asyncargs = new AsyncDirectionsEventArgs() { Directions = this, UncommittedIndex = this.directs.Count };
                // Drops the cached path and its derived arrays so that later reads rebuild them
                // from the chain.
                ClearPointsCache();
            }

            dirGen = new Support.IntersectionBuilder(routing, startLink ?? m_Start, directs, this, startTimeOffset);
            // Sets how many builds pass between progress reports: 250 links give every 25 builds,
            // and 4 links give 10 / 4 = 2.
            int numSuccessCheckes = this.wp_count / 10;
            if (this.wp_count < 10) {
                numSuccessCheckes = (10 / this.wp_count);
            }
            int currCount = 0;


            dirGen.MustSucceed = bMustSucceed;

            int stepCount = this.directs.Count;

            while (dirGen.Build()) {
                currCount++;
                if (rp != null && (currCount % numSuccessCheckes) == 0) {
                    // Progress is the routing offset plus the routing distance scaled by the share
                    // of links built so far.
                    rp(routing.ProgressOffset + routing.Distance * (currCount / (double)this.wp_count), progressString);
                }
                // The handler is called only when the list grew since the last callback.
                if (handler != null && stepCount != directs.Count) {
                    handler.OnDirectionsAppended(asyncargs);
                    if (asyncargs.IsAborted) {
                        // Abort the routing
                        throw new DirectionsCalculationAbortedException();
                    }
                    stepCount = directs.Count;
                }
            }

            bool sameAsStart = dirGen.PassesTurnRules();
            optimised = true;
            return bMustSucceed ? true : sameAsStart;
        }

        /// <summary>
        /// Splices the other object's links onto this chain; the same link objects are relinked,
        /// not copied. It then merges violations and Directions, invalidates the cached path, adds
        /// the total time and clears the builder.
        /// </summary>
        internal void Append(TimeSpan timeOnSite, Directions directions) {
            DirectionLink ptr;
            for (ptr = directions.m_Start; ptr != null; ptr = ptr.Next) {
                this.wp_count++;
                if (this.m_Current != null) {
                    this.m_Current.Next = ptr;
                    ptr.Prev = this.m_Current;
                    this.m_Current = ptr;
                } else {
                    this.m_Current = this.m_Start = ptr;
                }
            }

            if (m_Violations == null) {
                m_Violations = directions.m_Violations;
            } else if (directions.m_Violations != null) {
                List<ConstraintLinks> toReturn = new List<ConstraintLinks>(this.m_Violations);
                toReturn.AddRange(directions.m_Violations);
                this.m_Violations = toReturn.ToArray();
            }

            if (directions.directs != null && directions.directs.Count > 0) {
                // Only when this object already has Directions, the appended departure gets the
                // time on site in seconds as its Time.
                if (directs.Count > 0 && directions.directs[0] is Movement) {
                    if (((Movement)directions.directs[0]).Dir is DepartureMovementEvent) {
                        DepartureMovementEvent move = ((DepartureMovementEvent)((Movement)directions.directs[0]).Dir);
                        move.Time = timeOnSite.TotalSeconds;
                    }
                }

                foreach (Direction o in directions.directs) {
                    // Each moved Direction is pointed at this collection.
                    o.Dir.directions = this;
                    this.directs.Add(o);
                }
            }

            // Clears all three derived arrays under the lock so the next reader rebuilds them from
            // the extended chain; the zero total forces the distance to be recomputed.
            lock (this) {
                m_points_cache = null;
                pointsArray = null;
                reductionMarkers = null;
            }
            totalDistance = 0;

            this.totalTime = this.totalTime.Add(directions.totalTime);

            // The result counts as optimised only if both parts were.
            this.optimised = this.optimised && directions.Optimised;
            // Generator returns null until BeginGenerator or Optimise creates a new builder.
            this.dirGen = null;
        }

        #endregion

		/// <summary>
		/// IntersectionAppearance object representing the first Intersection in this collection.
		/// </summary>
        internal IntersectionAppearance StartAppearance { get { return _startAppearance; } set { _startAppearance = value; } }

		/// <summary>
		/// IntersectionAppearance object representing the last Intersection in this collection.
		/// </summary>
        internal IntersectionAppearance FinalAppearance { get { return _finalAppearance; } set { _finalAppearance = value; } }

        /// <summary>
        /// Directions which this object represents were retrieved from server.
        /// </summary>
        public bool Remote { get { return remote; } internal set { remote = value; } }

        [Serialize(StartAtVersion = "3.7.0.100")]
        private UnitSystem? units = null;

        /// <summary>
        /// Gets/Sets the unit system the instructions was generated in.
        /// </summary> 
        public UnitSystem? Units {
            internal get { return units; }
            set {
                // Once the route is marked Remote, its units can no longer be changed.
                if (Remote) {
                    throw new NotSupportedException("When in GeoStream mode cannot set Units once route has been generated.");
                }
                units = value;
            }
        }

        /// <summary>
        /// Gets the effective unit system based on whether property <see cref="Directions.Units">Units</see> is set and 
        /// global settings <see cref="Settings.Units">Units</see>
        /// </summary> 
        public UnitSystem UnitsEffectiveValue {
            get {
                // Falls back to the global setting when no unit system is set on this route.
                return this.Units.HasValue ? this.Units.Value : Settings.Units;
            }
        }

        /// <summary>
        /// Gets/Sets a messages bundle specific to this route
        /// </summary> 
        public MessagesBundle MessagesBundle {
            internal get { return _messagesBundle; }
            set { _messagesBundle = value; }
        }

        internal MessagesBundle MessagesBundleEffectiveValue {
            get { return (MessagesBundle ?? Settings.MessagesBundle); }
        }

        /// <summary>
        /// CultureInfo.GetCultureInfo throws for an unknown culture name. Otherwise this loads
        /// lang.xml from the application data directory for that culture.
        /// </summary>
        internal void SetCulture(string culture) {
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo(culture);
            this.MessagesBundle = new DirectoryMessagesBundle(Settings.GetApplicationDataDirectory(), "lang.xml", cultureInfo, false);
        }

        /// <summary>
        /// Gets any constraints that are violated by this Directions.
        /// </summary>
        public ConstraintLinks[] Violations { get { return m_Violations; } }

        #region IList<Direction> Members

        /// <summary>
        /// Always true; Directions can not be modified through the list interfaces.
        /// </summary>
        public bool IsReadOnly {
            get { return true; }
        }

        /// <summary>
        /// Gets the Direction at the given index. Setting is not supported.
        /// </summary>
        public object this[int index] {
            get { return directs[index]; }
            set { throw new NotSupportedException(); }
        }

        public void RemoveAt(int index) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps only the violations whose time penalty is zero and drops every violation that
        /// carries a penalty.
        /// </summary>
        internal void RemoveUTurnViolations() {
            List<ConstraintLinks> remaining = new List<ConstraintLinks>();
            foreach (ConstraintLinks violation in m_Violations) {
                if (violation.TimePenalty == TimeSpan.Zero) {
                    remaining.Add(violation);
                }
            }
            m_Violations = remaining.ToArray();
        }

        public void Insert(int index, object value) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Attaches a tag to the first Movement at or after the given point of the path.
        /// </summary>
        /// <param name="tagPointIndex">Index of the tagged point in the path.</param>
        /// <param name="tagObject">Object to attach.</param>
        /// <returns>Index of the Movement the tag was added to.</returns>
        public int AddTag(int tagPointIndex, object tagObject) {
            // Builds the path if needed so LocationIndex values are current. It then finds the
            // first Movement whose intersection lies at or beyond the tag point and measures the
            // path from the tag point to that intersection. For a tag at point 10 and a Movement
            // ending at point 14, points 10 to 14 are measured and the tag carries that distance
            // in radians.
            if (m_points_cache == null) {
                lock (this) {
                    populatePointsCache();
                }
            }

            if (tagPointIndex < 0 || tagPointIndex > m_points_cache.Length) {
                throw new ArgumentOutOfRangeException("tagPointIndex for Directions.Add method");
            }

            int movementIndex = FindMovementAheadOfPoint(tagPointIndex);
            DistanceMeter meter = new DistanceMeter();
            int endIndex = ((Movement)directs[movementIndex]).Dir.inter.LocationIndex;
            for (int i = tagPointIndex; i <= endIndex; i++) {
                meter.Add(m_points_cache[i]);
            }

            MovementTag tag = new MovementTag(tagObject, meter.Distance(DistanceUnit.RADIANS));
            ((Movement)directs[movementIndex]).AddTag(tag);
            return movementIndex;
        }

        /// <summary>
        /// The loop condition stops at the first match; having no Movement at or after the point
        /// throws.
        /// </summary>
        private int FindMovementAheadOfPoint(int pointIndex) {
            int found = -1;
            for (int i = 0; i < directs.Count && found < 0; i++) {
                if (directs[i] is Movement && ((Movement)directs[i]).Dir.inter.LocationIndex >= pointIndex) {
                    found = i;
                }
            }

            if (found < 0) {
                throw new ArgumentOutOfRangeException("No Movement found after tag point");
            }
            return found;
        }

        public void Remove(object value) {
            throw new NotSupportedException();
        }

        public bool Contains(object value) {
            return directs.Contains(value);
        }

        public void Clear() {
            throw new NotSupportedException();
        }

        public int IndexOf(object value) {
            return directs.IndexOf(value);
        }

        public int Add(object value) {
            throw new NotSupportedException();
        }

        public bool IsFixedSize {
            get { return true; }
        }

        public int IndexOf(Direction value) {
            return directs.IndexOf(value);
        }

        public void Insert(int index, Direction value) {
            throw new NotSupportedException();
        }

        Direction IList<Direction>.this[int index] {
            get { return (Direction)directs[index]; }
            set { throw new NotSupportedException(); }
        }

        public void Add(Direction item) {
            throw new NotSupportedException();
        }

        public bool Contains(Direction value) {
            return directs.Contains(value);
        }

        public void CopyTo(Direction[] array, int arrayIndex) {
            directs.CopyTo(array, arrayIndex);
        }

        public bool Remove(Direction value) {
            throw new NotSupportedException();
        }

        IEnumerator<Direction> IEnumerable<Direction>.GetEnumerator() {
            return ((IEnumerable<Direction>)ArrayUtils.Cast<Direction>(directs)).GetEnumerator();
        }

        public bool IsSynchronized {
            get { return directs.IsSynchronized; }
        }

        public int Count {
            get { return directs.Count; }
        }

        public void CopyTo(System.Array array, int index) {
            directs.CopyTo(array, index);
        }

        /// <summary>
        /// This is the Direction list's sync root, not the object the path and cache code locks on.
        /// </summary>
        public object SyncRoot {
            get { return directs.SyncRoot; }
        }

        public IEnumerator GetEnumerator() {
            return directs.GetEnumerator();
        }

        /// <summary>
        /// Writes this Directions object to the given stream.
        /// </summary>
        /// <param name="outputStream">Stream to write to.</param>
        public void Serialize(Stream outputStream) {
            // Writes and reads the members marked for serialization as JSON.
            Support.JsonSerialization.SerializeJson(outputStream, this);
        }

        /// <summary>
        /// Reads a Directions object from the given stream.
        /// </summary>
        /// <param name="inputStream">Stream to read from.</param>
        public static Directions Deserialize(Stream inputStream) {
            return Support.JsonSerialization.DeserializeJson<Directions>(inputStream);
        }

        #endregion

        #region IMapRenderer and rendering related stuff

        /// <summary>
        /// Zooms the Map to show all the points of the path represented by this Directions object.
        /// </summary>
        /// <param name="aMap">Map to zoom.</param>
        public void ZoomTo(IMap aMap) {
            // Uses a default screen-space buffer of 30.
            ZoomTo(aMap, 30);
        }

        /// <summary>
        /// Zooms the Map to show all the points of the path represented by this Directions object.
        /// </summary>
        /// <param name="aMap">Map to zoom.</param>
        /// <param name="buffer">Screen space offset.</param>
        public void ZoomTo(IMap aMap, int buffer) {
			// Fits a box around every path point under the cache lock, resets the heading to 0,
			// then zooms the map to the box.
			BoundingBox bb = new BoundingBox();
            lock (this) {
                populatePointsCache();
                for (int i = 0; i < points_cache.Length; i++) {
                    bb.Add(points_cache[i]);
                }
            }
            aMap.Heading = 0;
            aMap.ZoomToBoundingBox(bb, buffer);
        }

        /// <summary>
        /// Removes all the points and associated data from the cache, reclaiming memory, but slowing subsequent rendering updates.
        /// </summary>
        /// <remarks>This method is only recommended for situations where the Directions object is very large and memory is tight.
        /// After clearing the points cache, the vertex cache will be regenerated; this may take time especially on underpowered machines and where the path
        /// is especially large.</remarks>
        internal void ClearPointsCache() {
            // Goes through the property setter so the simplification arrays and cached total are
            // cleared as well.
            this.points_cache = null;
        }

        private Pen _renderPen;
        private Pen _renderPenSmall;
        /// <summary>
        /// <para>Gets or sets the pen that the path and main segment markers are drawn with.</para>
        /// <para>Setting either of the RenderPen properties to null will force the renderer to look after memory
        /// allocation for these resources.</para>
        /// </summary>
        public Pen RenderPen
        {
            get
            {
                // Created lazily, so setting the pen to null brings back this default on the next
                // read: blue at alpha 161, width 15.
                if (_renderPen == null) {
                    // Operator precedence makes this (161 << 24) | (color & 0xffffff): the
                    // colour's own alpha is replaced.
                    _renderPen = new Pen(Color.FromArgb(renderAlpha << 24 | System.Drawing.Color.Blue.ToArgb() & 0xffffff), 15);
                }
                return _renderPen; 
            }
            set
            {
                _renderPen = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen that the path and less important segment markers are drawn with.
        /// </summary>
        public Pen RenderPenSmall
        {
            get {
                if (_renderPenSmall == null) {
                    // Default for the narrower pen: the same colour, width 7.
                    _renderPenSmall = new Pen(System.Drawing.Color.FromArgb(renderAlpha << 24 | System.Drawing.Color.Blue.ToArgb() & 0xffffff), 7);
                }
                return _renderPenSmall;
            }
            set { _renderPenSmall = value; }
        }

        /// <summary>
        /// <para>Sets the pen that the path and all segment markers are drawn with.</para>
        /// </summary>
        public Color RenderColor
        {
            set
            {
                // Replaces both pens, keeping the widths 15 and 7, and discards the given colour's
                // alpha in favour of 161.
                this.RenderPen = new Pen(System.Drawing.Color.FromArgb(renderAlpha << 24 | value.ToArgb() & 0xffffff), 15);
                this.RenderPenSmall = new Pen(System.Drawing.Color.FromArgb(renderAlpha << 24 | value.ToArgb() & 0xffffff), 7);
            }
        }

        /// <summary>
        /// Gets or sets the length of the direction arrows; 
        /// set to 0 to draw the path without arrows.
        /// </summary>
        public int RenderArrowLength
        {
            get {
                return _arrowProperties.Length;
            }
            set { _arrowProperties.Length = value; }
        }

        /// <summary>
        /// Gets or sets the spacing of the direction arrows.
        /// </summary>
        public int RenderArrowSpacing
        {
            get {
                return _arrowProperties.Spacing;
            }
            set { _arrowProperties.Spacing = value; }
        }

        /// <summary>
        /// Gets or sets the width of the direction arrows.
        /// </summary>
        public int RenderArrowWidth
        {
            get {
                return _arrowProperties.Width;
            }
            set { _arrowProperties.Width = value; }
        }

        /// <summary>
        /// Sets the color of the direction arrows.
        /// </summary>
        public Color RenderArrowColor
        {
            set
            {
                // Unlike RenderColor, this keeps the full ARGB value, alpha included.
                _arrowProperties.Color = value.ToArgb();
            }
        }

        /// <summary>
        /// Length 0 means the path is drawn without arrows.
        /// </summary>
        private NativeArrowProperties _arrowProperties = new NativeArrowProperties() {
            Color = System.Drawing.Color.Blue.ToArgb(), Length = 0, Spacing = 30, Width = 30
        };

        public RenderMode RequiredRendermodes { get { return RenderMode.PreLabelling; } }

        /// <summary>
        /// Draws only in PreLabelling mode. The GDI context draws a simplified, clipped polyline;
        /// other contexts hand every point to a native arrow path.
        /// </summary>
        public void Render(System.Drawing.Graphics graphics, RenderContext rc) {
            lock (this) {
                if (rc.Mode == RenderMode.PreLabelling) {
                    buildReductionArray();

                    if (rc is Support.GraphicsRenderContext) {
                        IMap map = rc.Map;
                        RenderPen.EndCap = RenderPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        RenderPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

                        RenderPenSmall.EndCap = RenderPenSmall.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        RenderPenSmall.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

                        // Map scale picks the level; only points whose marker is at least this
                        // level are considered.
                        int level = getLevel(map.PixelSizeMeters);
                        Rectangle rect = Support.BoundsCalculator.ComputeBounds(map);

                        // Below zoom 2.5 the wide pen is used, otherwise the narrow one.
                        Pen pen = map.Zoom < 2.5 ? RenderPen : RenderPenSmall;

                        ArrayList points = new ArrayList();
                        // Starting at -1 ensures the first kept point is always added.
                        int pOutcode = -1; // previous outcode (0 == inside the bounds, so -1)
                        LatLon p = new LatLon();
                        for (int i = 0; i < pointsArray.Length; i++) {
                            if (level <= reductionMarkers[i]) {
                                int outcode = getOutCode(pointsArray[i], rect);
                                // A run of outside points on the same side collapses to its first
                                // point and the last one before the path re-enters. For outcodes
                                // LEFT, LEFT, LEFT, 0, 0, RIGHT, RIGHT: the first LEFT is added,
                                // the next two are skipped, the third is added just before the
                                // first inside point, both inside points are added, the first
                                // RIGHT is added and the last RIGHT is dropped.
                                if (outcode == 0 || outcode != pOutcode) {
                                    if (pOutcode != 0 && p.IsValid) {
                                        int x, y;
                                        map.LatLontoXY(out x, out y, p);
                                        points.Add(new System.Drawing.Point(x, y));
                                    }
                                    int i2, j2;
                                    map.LatLontoXY(out i2, out j2, pointsArray[i]);
                                    points.Add(new System.Drawing.Point(i2, j2));
                                }
                                p = pointsArray[i];
                                pOutcode = outcode;
                            }
                        }

                        // DrawLines needs at least two points.
                        if (points.Count > 1) {
                            System.Drawing.Point[] pins = (System.Drawing.Point[])points.ToArray(typeof(System.Drawing.Point));

                            graphics.DrawLines(pen, pins); //uses antialiasing
                        }
                    } else {
                        // The narrow width is used unless the map is in the 2D perspective.
                        float renderPenWidth = this.RenderPenSmall.Width;
                        if (rc.Map.Perspective == MapPerspective.TwoD) {
                            renderPenWidth = this.RenderPen.Width;
                        }
                        // The native path is built over the full point array, without
                        // simplification, and freed right after drawing, whether or not the map
                        // can draw it.
                        System.IntPtr renderMask = Support.NativeBindings.BuildArrowPath(
                            this.pointsArray, this.pointsArray.Length, this.RenderPen.Color.ToArgb(), renderPenWidth, ref this._arrowProperties
                            );
                        Support.ArrowDrawer renderContext3D = rc.Map as Support.ArrowDrawer;
                        if (renderContext3D != null) {
                            renderContext3D.Polyline(graphics, null, renderMask, null, false);
                        }
                        Support.NativeBindings.FreeArrowPath(renderMask);
                    }

                    // The selected Direction is drawn last, on top of the path.
                    if (this.Selected != null) {
                        this.Selected.Render(graphics, rc);
                    }
                }
            }
        }
        #endregion
    }
}
