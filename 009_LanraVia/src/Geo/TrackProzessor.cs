using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Db.Statistic;
using LanraVia.Dems;

namespace LanraVia.Geo
{
    public class TrackProzessor
    {
        #region -----------------------  Reduce  --------------------------------------
        // --------------------  reduce points ------------------------------
        public enum ReduceMode { Points, Low, Medium, Fine };

        public static async Task<string> ReduceAsync(Selection selection, ReduceMode mode, int points)
        {
            // Fine, Medium and Low mean mask radii of 1, 10 and 30 m. Points mode uses 0 here
            // because it takes the maxpoints path instead.
            double reducemeters = mode == ReduceMode.Fine ? 1 :
                                  mode == ReduceMode.Medium ? 10 :
                                  mode == ReduceMode.Low ? 30 : 0;

            string summary = string.Empty;
            await Task.Run(() =>
            {
                foreach (IMarkEx markex in selection)
                {
                    if (mode == ReduceMode.Points)
                        ReduceToMaxpoints(markex, points, out string result);
                    else
                        Reduce(markex, reducemeters, out string result);
                    // The cast assumes every selected item is a TrackEx, because otherwise the
                    // Track argument is null.
                    StatsManager.UpdateTrackStatistic(markex.Mark, (markex as TrackEx).Track);
                    HelperX.AddLine(ref summary, markex.Mark.Summary);
                }
            });
            return summary;
        }

        /// reducing the number of points of a track to maxpoints crating new Segments (part of the track)
        /// method: iterating the trackpoints to get the maximal number of points which don't exceed maxpoints:
        /// the reducemeter factor is measuring the distance in meters between points to calculate a mask on the speed, course and altitude information
        /// if a point is not saved in the mask it is droped from Segments. The reducemeter factor is increasing until the maximal number of points is reached.
        /// if the number of point is smaller than maxpoints - returns null
        // --- uses: ReduceToMaxpoints() ---
        public static void ReduceToMaxpoints(IMarkEx markex, int maxpoints, out string result)
        {
            // A mark with Id 0 uses the segments held in memory, and any other mark loads them
            // through the viewmodel.
            Segments ts0 = markex.Mark.Id == 0 ? markex.Track : markex.Viewmodel.GetSegments(markex.Mark);
            Segments ts = ReduceToMaxpoints(ts0, maxpoints);

            if (ts != null)
            {
                ts.RenumberPos();
                ((TrackEx) markex).Track = ts;
                result = $"{markex.Mark.Name}: {Units.FormatInt1000(ts0.CountPoints)}->{Units.FormatInt1000(ts.CountPoints)}";
            }
            else
                result = "cant reduce";
        }

        /// reducing the number of points of a track using a reducext factor (in meters)
        public static void Reduce(IMarkEx markex, double meters, out string result)
        {
            // The distance in meters is turned into degrees because Reduced takes its mask ratio
            // in degrees.
            double maskratio = Calculations.MeterToDegree(meters);

            Segments t0 = markex.Mark.Id == 0 ? markex.Track : markex.Viewmodel.GetSegments(markex.Mark);
            Segments t1 = t0.Reduced(maskratio);
            t1.RenumberPos();

            ((TrackEx)markex).Track = t1;
            result = $"{markex.Mark.Name}: {Units.FormatInt1000(t0.CountPoints)}->{Units.FormatInt1000(t1.CountPoints)}";
        }

        /// reducing the number of points of a track to maxpoints crating new Segments (part of the track)
        /// method: iterating the trackpoints to get the maximal number of points which don't exceed maxpoints:
        /// the reducemeter factor is measuring the distance in meters between points to calculate a mask on the speed, course and altitude information
        /// if a point is not saved in the mask it is droped from Segments. The reducemeter factor is increasing until the maximal number of points is reached.
        /// if the number of point is smaller than maxpoints - returns null
        private static Segments ReduceToMaxpoints(Segments t0, int maxpoints)
        {
            // When the track already has maxpoints or fewer, this returns null, and callers must
            // keep the original segments.
            if (t0.CountPoints <= maxpoints)
                return null;

            // bereich eingrenzen auf den Wert der in den punkten steht
            double radiusLeft = 10d;                        // reducext = mindestgenauigkeit , mind. 10meter
            double radiusRight = 200000d;                   // der höchstmögliche faktor

            double radius;
            double maskratio;
            Segments ts;
            // bis ts<=mp ist reducext zu groß; wenn ts>mp ist reducext zu klein
            while (true)
            {
                // Bisection on the radius in meters: more points than maxpoints means the radius
                // is too small, fewer means it is too large. It starts at 10..200000 m, so the
                // first try is 100005 m.
                radius = (radiusLeft + radiusRight) / 2.0;
                maskratio = Calculations.MeterToDegree(radius);
                ts = t0.Reduced(maskratio);
                // The loop ends once a bound is within 1 m of the midpoint or the count equals
                // maxpoints, so the result can still be a little above or below maxpoints.
                if (ts.CountPoints > maxpoints && (radius - radiusLeft) > 1)
                    radiusLeft = radius;
                else if (ts.CountPoints < maxpoints && (radiusRight - radius) > 1)
                    radiusRight = radius;
                else
                    break;
            }
            return ts;
        }
        #endregion

        #region ----- join tracks ---------
        /// create a new track from selected tracks 
        public static async Task<IMarkEx> JoinTracksAsync(Selection selection)
        {
            IMarkEx newtrackex = null;
            await Task.Run(() =>
            {
                // The new track is a clone of the first selected item, so it inherits that item's
                // properties before its name, info and category are overwritten.
                newtrackex = selection.MarkExFirstItem.Clone;
                Track t = newtrackex.Mark as Track;
                t.IdCat = selection.MarkFirstItem.IdCat;
                t.Name = "Joined track " + selection.ToString();
                t.Info = "Joined from:\n" + string.Join(", ", selection.Select(m => m.Mark.Name));
                Segments newsegments = new Segments();
                // The segment lists of all selected tracks are added one after the other in
                // selection order.
                foreach (IMarkEx tx in selection)
                    newsegments.Add(tx.Track);
                newtrackex.Track = newsegments;

                StatsManager.UpdateTrackStatistic(t, newsegments);
            });
            return newtrackex;
        }
        #endregion

        #region ------------------------   Revert track  --------------------------------
        // --------------------  revert track ------------------------------
        // revert trackpoints inside a track and reverse the order of the segments

        /// revers the track to reverted Track and fps 
        public static async Task<bool> RevertTrack(Selection selection)
        {
            await Task.Run(() =>
            {
                foreach (TrackEx tx in selection)
                {
                    Segments segments = new Segments();
                    // Each segment is reversed in place and put at the front of the new list, so
                    // both the segment order and the point order are inverted.
                    foreach (var s in tx.Track)
                    {
                        if (s.Count > 0)
                        {
                            s.Reverse();            // invert order of points in one segment
                            (s.First() as Trackpoint).Fp = true; // set new first point
                            (s.Last() as Trackpoint).Fp = false; // set new last point
                        }
                        segments.Insert(0, s);
                    }
                    // The statistic is computed on tx.Track before it is replaced, and by then the
                    // same segment objects have already been reversed in place.
                    StatsManager.UpdateTrackStatistic(tx.Mark, tx.Track);
                    tx.Track = segments;
                }
            });
            return true;
        }
        #endregion

        #region ------------------------   Course+Speed  --------------------------------
        // --------------------  calculate course and speed ------------------------------
        public static async Task<bool> CalcSpeedCourse(Selection selection)
        {
            await Task.Run(() =>
            {
                foreach (IMarkEx tx in selection)
                {
                    // berechnet die geschwindigkeit und den kurs aus den Koordinaten
                    foreach (Segment s in tx.Track)
                        for (int i = 0; i < s.Count; i++)
                        {
                            try
                            {
                                IMarkPoint ptcurrent = s[i];
                                // The last point copies the course of the one before it. With a
                                // one-point segment, s[i - 1] throws and the catch skips that
                                // point.
                                if (i < s.Count - 1)
                                    ptcurrent.Course = Calculations.CalcCourse(ptcurrent.Coordinate, s[i + 1].Coordinate);
                                else
                                    ptcurrent.Course = s[i - 1].Course;
                                if (i > 0)
                                    ptcurrent.Speed = Calculations.CalSpeedMeterSec(s[i - 1].Coordinate, ptcurrent.Coordinate, 0) * Units.MS2KMH;
                                else
                                    ptcurrent.Speed = 0f;
                            }
                            catch (Exception) { }   // drops 0-distance between points
                        }

                    StatsManager.UpdateTrackStatistic(tx.Mark, tx.Track);
                }
            });
            return true;
        }
        #endregion

        #region ---------------------   track <=> route  ---------------------
        public static async Task<Selection> ToRoute(Selection trackselection)
        {
            var newroutex = new Selection();
            await Task.Run(() =>
            {
                foreach (TrackEx tx in trackselection)
                {
                    if (tx != null)
                    {
                        // The route is built with a null viewmodel, and every track point becomes
                        // one route waypoint.
                        var rtx1 = new RouteEx(new Route { Info = tx.Mark.Info, Name = tx.Mark.Name }, null);
                        foreach (Segment s in tx.Track)
                            foreach (IMarkPoint tp in s)
                            {
                                Coordinate c = tp.Coordinate;
                                var rwp1 = new RouteWaypoint() { Coordinate = c };
                                rtx1.AddRouteWp(rwp1, true);
                            }
                        // The profile is computed after all waypoints have been added.
                        rtx1.ApplyAndCalcOffroadProfile();
                        newroutex.Add(rtx1);
                    }
                }
            });
            return newroutex;
        }

        /// create track from selected routes, 
        /// if specified (in device) reduce to max points to prevent buffer overflow
        public static async Task<Selection> ToTrack(Selection routeselection, int maxpoints = int.MaxValue)
        {
            var newtrackex = new Selection();
            await Task.Run(() =>
            {
                foreach (RouteEx rtx in routeselection)
                {
                    // A route flagged for recalculation has a Track that may not match its
                    // waypoints, so it is skipped.
                    if (rtx != null && !rtx.NeedRecalc)     // skip routes needing recalculation
                    {
                        Track t = new Track() { Info = rtx.Mark.Info, Name = rtx.Mark.Name };
                        TrackEx tx1 = new TrackEx(t, null);
                        Segments segments = new Segments();
                        // The reduction runs only when the route has more than maxpoints points,
                        // because the private ReduceToMaxpoints returns null at or below the
                        // limit.
                        var ts1 = rtx.Track.CountPoints <= maxpoints ? rtx.Track : ReduceToMaxpoints(rtx.Track, maxpoints);
                        foreach (Segment s in ts1)
                            foreach (IMarkPoint tp in s)
                            {
                                // Only the coordinate is copied, so course, speed and fp flags are
                                // not carried into the new track.
                                var tp1 = new Trackpoint() { Coordinate = tp.Coordinate };
                                segments.AddPoint(tp1);
                            }

                        StatsManager.UpdateTrackStatistic(t, segments);
                        tx1.Track = segments;
                        newtrackex.Add(tx1);
                    }
                }
            });
            return newtrackex;
        }
        #endregion


        public static async Task<int> CloseFpsAsync(Selection selection)
        {
            int fpcount = 0;
            await Task.Run(() =>
            {
                foreach (TrackEx tx in selection)
                {
                    // Statistics are recomputed only for tracks where at least one gap was closed.
                    int fps = tx.Track.CloseAllFps();
                    if (fps > 0)
                    {
                        StatsManager.UpdateTrackStatistic(tx.Mark, tx.Track);
                        fpcount += fps;
                    }
                }
            });
            return fpcount;
        }

        /// --- elevation from Bing:
        public static async Task<string> ElevationOnlineAsync(Selection selection)
        {
            string result = string.Empty;
            await Task.Run(async () =>
            {
                foreach (IMarkEx markex in selection)
                {
                    // The first failed elevation request stops the loop, so the later items are
                    // not processed. The statistic is updated only for tracks, while routes still
                    // get their elevations.
                    if (await DemTools.GetElevations(markex.Track))
                    {
                        if (markex as TrackEx!=null)
                            StatsManager.UpdateTrackStatistic(markex.Mark, markex.Track);
                    }
                    else
                    {
                        result = "Error reading from Bing";
                        break;
                    }
                }
            });
            return result;
        }

        #region ---- split and join -----------

        /// split the first track at specified trackpoint into two tracks
        // first track streets to endpoint of split
        // second track from split retaing order of points
        // *def: trackpoint == atpoint must be used insted of IMarkpoint because n case of cloning the point the ID's change and the delegate fail with a crash
        public static TrackEx Cut(TrackEx trx1, Trackpoint atpoint)
        {
            Segments ts1 = new Segments();
            Segments ts2 = new Segments();
            bool add1 = false;

            for (int i = 0; i < trx1.Track.CountPoints; i++)
            {
                var tp = trx1.Track.GetPoint(i) as Trackpoint;
                // The point whose Id matches is added to both halves, so each half keeps the cut
                // point as its end or start. If no Id matches, everything goes to ts1 and ts2
                // stays empty.
                if (tp.Id == atpoint.Id)
                {
                    add1 = true;
                    ts1.AddPoint(tp.Clone as Trackpoint);
                }
                if (add1)
                    ts2.AddPoint(tp.Clone as Trackpoint);
                else
                    ts1.AddPoint(tp.Clone as Trackpoint);
            }
            trx1.Track = ts1;
            StatsManager.UpdateTrackStatistic(trx1);
            
            // The clone is taken before "-1" is appended, so the second part gets the original
            // name plus "-2".
            var m2 = trx1.Mark.Clone;
            trx1.Mark.Name += "-1";
            m2.Name += "-2";
            m2.IdCat = trx1.Mark.IdCat;
            // The second half shares the viewmodel of the first. The caller receives it, while
            // trx1 is changed in place.
            TrackEx trx2 = new TrackEx(m2 as Track,trx1.Viewmodel) { Track = ts2 };
            StatsManager.UpdateTrackStatistic(trx2);
            return trx2;
        }

        /// split the first track at specified trackpoint into two tracks
        // first track streets to endpoint of split
        // second track from split retaing order of points
        // *def: trackpoint == atpoint must be used insted of IMarkpoint because n case of cloning the point the ID's change and the delegate fai with a crash
        public static RouteEx Cut(RouteEx rtx1, RouteWaypoint atpoint)
        {
            var rwps1 = new List<RouteWaypoint>();
            var rwps2 = new List<RouteWaypoint>();
            bool add1 = false;

            for (int i = 0; i < rtx1.RWPs.Count; i++)
            {
                var rp = rtx1.RWPs[i];
                // The matching waypoint goes into both lists, so the route halves share the cut
                // waypoint.
                if (rp.Id == atpoint.Id)
                {
                    add1 = true;
                    rwps1.Add(rp.Clone as RouteWaypoint);
                }
                if (add1)
                    rwps2.Add(rp.Clone as RouteWaypoint);
                else
                    rwps1.Add(rp.Clone as RouteWaypoint);
            }
            rtx1.RWPs = rwps1;
            var m2 = rtx1.Mark.Clone;
            rtx1.Mark.Name += "-1";
            m2.Name += "-2";
            m2.IdCat = rtx1.Mark.IdCat;
            return new RouteEx(m2 as Route, rtx1.Viewmodel) { RWPs = rwps2 };
        }

        /// join two tracks inserting retaining order of tp2 at tp1 and closing inner fp's
        /// frompoint and topoint have to be a fp
        /// *def: point1 and point2 must be used insted of Trackpoint, because in case of cloning the point the ID's change and the delegate fails with a crash
        public static void JoinTracks(TrackEx trx1, Trackpoint frompoint, TrackEx trx2, Trackpoint topoint)
        {
            int count = trx2.Track.CountPoints;
            // When topoint sits on the last point of trx2, its points are taken from last to
            // first, so the joined end comes first.
            bool reverse = topoint.Coordinate.Equals(trx2.Track.LastPoint);
            // When frompoint sits on the first point of trx1, each point is inserted at index 0,
            // so the order ends up flipped relative to the read order. With reverse false, trx2
            // ends up in front of trx1 from its last point to its first.
            bool insert = frompoint.Coordinate.Equals(trx1.Track.FirstPoint);
            for (int i = 0; i < count; i++)
            {
                IMarkPoint point2 = reverse ? trx2.Track.GetPoint(count - i - 1) : trx2.Track.GetPoint(i);
                // Points within 0.0001 degrees and 1 m altitude of either join point lose their fp
                // flag, so the joined track has no segment break there.
                if (Coordinate.IsLatLonAltClose(point2.Coordinate,frompoint.Coordinate,0.0001,1f) || 
                    Coordinate.IsLatLonAltClose(point2.Coordinate,topoint.Coordinate,0.0001,1f))
                    (point2 as Trackpoint).Fp = false;
                if (insert)             
                    trx1.Track.InsertPoint(point2 as Trackpoint, 0);    // insert from first trackpoint in order of tp2
                else
                    trx1.Track.AddPoint(point2 as Trackpoint);          // insert as last trackpoint in order of tp2
            }
            StatsManager.UpdateTrackStatistic(trx1);
        }

        /// join two routes inserting retaining order of tp2 at tp1
        /// frompoint and topoint have to be a fp
        /// *def: point1 and point2 must be used insted of Trackpoint, because in case of cloning the point the ID's change and the delegate fails with a crash
        public static void JoinRoutes(RouteEx rtx1, RouteWaypoint frompoint, RouteEx rtx2, RouteWaypoint topoint)
        {
            // Unlike JoinTracks, no fp flags are touched, and no statistics are updated here.
            int count = rtx2.RWPs.Count;
            bool reverse = topoint.Coordinate.Equals(rtx2.RWPs.Last().Coordinate);
            bool insert = frompoint.Coordinate.Equals(rtx1.RWPs.First().Coordinate);
            for (int i = 0; i < count; i++)
            {
                // Route waypoints are moved without cloning, so the same objects stay referenced
                // by rtx2 as well.
                RouteWaypoint point2 = reverse ? rtx2.RWPs[count - i - 1] : rtx2.RWPs[i];
                if (insert)             
                    rtx1.RWPs.Insert(0, point2);    // insert from first waypoint in order of tp2
                else
                    rtx1.RWPs.Add(point2);          // insert as last waypoint in order of tp2
            }
        }
        #endregion
    }
}
