/*
 * Produces offroad guidance from a list of route waypoints on each GPS fix. Every fix first
 * advances the index of the next waypoint, then recomputes the distance, bearing, remaining
 * distance and time, and fills the text and compass-symbol fields of the shared NaviStatus object.
 * The constructor picks one of two advancing strategies, called by NextCalc through a delegate:
 * Dist2Track follows a dense track, and Dist2Route steers along straight legs between waypoints.
 * NaviStatus carries NextManeuverIndex and Arrived between calls, and Dist2Route also keeps
 * d_meter_last from one fix to the next.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Collections.Generic;

namespace LanraVia.Navi
{
    public class DirectionsOffroad : IDirections
    {
        /// <summary>
        /// Waypoints in route order; TotalMeters of each one is used as the route distance up to
        /// that waypoint.
        /// </summary>
        List<RouteWaypoint> Maneuvers;
        NaviStatus _status;
        DistCalcDelegate _distCalcProc;
        /// <summary>
        /// Strategy signature: it may move next_point forward, jump it to any waypoint, or set
        /// _status.Arrived.
        /// </summary>
        delegate void DistCalcDelegate(Coordinate curpos, ref int next_point);
        /// <summary>
        /// Radius in meters within which a waypoint counts as reached.
        /// </summary>
        float Q_Settings_assi_gpsonline_arrivalrwp = 50;
        /// <summary>
        /// While false, Dist2Route may switch to the following waypoint as soon as the position
        /// lies beside the current leg.
        /// </summary>
        bool Q_Settings_assi_gpsonline_mustreachrwp = false;
        public DirectionsOffroad(List<RouteWaypoint> maneuvers, bool followtrack, double totaldistmeter, NaviStatus status)
        {
            Maneuvers = maneuvers;            
            _status = status;
            _status.OffroadNavi = true;
            // Set before the first fix, because NextCalc derives the remaining destination
            // distance from it.
            _status.TotalDistMeter = totaldistmeter;
            if (followtrack)
            {
                _distCalcProc = Dist2Track;
            }
            else
            {
                _distCalcProc = Dist2Route;
            }
        }
        public void NewLocation(Coordinate newlocation)
        {
            // Without waypoints the status is left untouched for every fix.
            if (Maneuvers ==null)
            {
                return;
            }
            NextCalc(newlocation);
            if (_status.Arrived)
            {
                _status.Symbol = eManeuver.Destination;
                _status.SymbolRotation = 0;
            }
            else
            {
                // The symbol is rotated by the bearing to the target relative to the current
                // course, so the arrow points toward the waypoint.
                _status.SymbolRotation = _status.NextBearingDegree - newlocation.Course;
                double ang = Calculations.CalcAngleBetween(_status.NextBearingDegree, newlocation.Course);
                // Deviation below 20 degrees shows green, below 80 yellow, and anything larger
                // red; for example, a deviation of 45 degrees gives yellow.
                if (ang < 20)
                {
                    _status.Symbol = eManeuver.CompassGreen;
                }
                else if (ang < 80)
                {
                    _status.Symbol = eManeuver.CompassYellow;
                }
                else
                {
                    _status.Symbol = eManeuver.CompassRed;
                }
            }
            _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed);
            _status.NextInfo2 = Units.ToStringDist(_status.NextDistMeter);
            _status.NextInfo3 = Units.ToStringCourse(_status.NextBearingDegree);
            
            // A waypoint's own name takes precedence; only unnamed waypoints get a generated text.
            _status.NextDirectionText = Maneuvers[_status.NextManeuverIndex].Name;
            if (string.IsNullOrEmpty(_status.NextDirectionText))
            {
                if (_status.Arrived)
                {
                    _status.NextDirectionText = "Arrival at destination";
                }
                else
                {
                    _status.NextDirectionText = @"next " + _status.NextManeuverIndex.ToString() + ", alt " + Units.ToStringAlt(newlocation.Altitude);
                }
            }
            _status.DestArrivalText = string.Empty;
            // The destination distance is hidden when it does not exceed the distance to the next
            // waypoint, which is the case when that waypoint is effectively the destination.
            if (_status.DestDistMeter>_status.NextDistMeter)
            {
                _status.DestDistanceText = "Dest: " + Units.ToStringDist(_status.DestDistMeter);
            }
            else
            {
                _status.DestDistanceText = string.Empty;
            }
        }

        private void NextCalc(Coordinate mposcoo)
        {
            // Kept to detect a forward move by the strategy, which then updates LastRwpPosPassed.
            int last_mindex = _status.NextManeuverIndex;
            //FIND NEXT MANEUVER
            _distCalcProc(mposcoo, ref _status.NextManeuverIndex);
            //DIST & BEAR
            _status.NextDistMeter = Calculations.CalcDistanceMeter(mposcoo, Maneuvers[_status.NextManeuverIndex].Coordinate);
            _status.NextBearingDegree = Calculations.CalcCourse(mposcoo, Maneuvers[_status.NextManeuverIndex].Coordinate);
            //hint: but not exact, due to curved track
            _status.DestDistMeter = _status.TotalDistMeter - Maneuvers[_status.NextManeuverIndex].TotalMeters + _status.NextDistMeter;
            // Speed divided by MS2KMH gives meters per second, so the quotient is in seconds; at a
            // speed of 1 or less, a fixed 60 seconds avoids dividing by a value near zero.
            if (mposcoo.Speed>1)
            {
                _status.NextSeconds = (int)(_status.NextDistMeter / (mposcoo.Speed / Units.MS2KMH));
            }
            else
            {
                _status.NextSeconds = 60;
            }

            // Only forward moves record a passed waypoint; when Dist2Route jumps backward,
            // LastRwpPosPassed stays unchanged.
            if (last_mindex < _status.NextManeuverIndex)
            {
                _status.LastRwpPosPassed = Maneuvers[_status.NextManeuverIndex - 1].Pos;
            }
        }
        /// <summary>
        /// Finds the waypoint nearest to the position within a window around the current index,
        /// then targets the point two beyond it.
        /// </summary>
        private void Dist2Track(Coordinate curpos, ref int next_point)
        {
            int last_maneuver = Maneuvers.Count - 1;
            // At the last waypoint no search runs, and arrival is judged from the NextDistMeter of
            // the previous fix, since NextCalc computes the new value only after this call.
            if (next_point == last_maneuver)
            {
                _status.Arrived = _status.NextDistMeter < Q_Settings_assi_gpsonline_arrivalrwp;
                return;
            }
            // The window starts three points back and spans eleven points; for example, index 20
            // on a 100-point track scans points 17 to 27, clipped to valid indexes.
            int nRange_B = next_point - 3;
            HelperX.Clip(ref nRange_B, 0, last_maneuver);
            int nRange_E = nRange_B + 10;
            HelperX.Clip(ref nRange_E, 0, last_maneuver);
            int nDriveIdx;
            while (true)
            {
                nDriveIdx = -1;
                bool bInRange = false;
                double dMin = Double.MaxValue;
                double dAsFlyDistTP = 0;
                for (int nPoint = nRange_B; nPoint <= nRange_E; nPoint++)
                {
                    dAsFlyDistTP = Calculations.CalcDistanceMeter(Maneuvers[nPoint].Coordinate, curpos);
                    if (dAsFlyDistTP < dMin)
                    {
                        dMin = dAsFlyDistTP;
                        nDriveIdx = nPoint;
                    }
                    // A point closer than 150 m marks the track as found; after that, any point
                    // more than 2000 m away ends the scan early.
                    if (dAsFlyDistTP < 150)
                    {
                        bInRange = true;
                    }
                    if (bInRange && dAsFlyDistTP > 2000)
                    {
                        break; // Out and out of range
                    }
                }
                // ggf. muss mit einem zweiten Durchgang der Drive-TP wieder gefunden werden
                // im ersten Durchgang war der Drive-TP zwar in range, aber hat schon
                // wieder einen grossen Abstand zum Fahrer (routing-range zu klein)
                if (bInRange || nRange_E >= last_maneuver)
                    break;
                // jetzt die gesamte range absuchen, wobei hier wahrscheinlich
                // Abbruchkriterium besser wäre, wenn FahrzeugAbstand groß genug ist
                nRange_B = 0;
                // The second pass scans the whole track; the loop then always ends, because
                // nRange_E now equals the last index.
                nRange_E = last_maneuver;
            }
            // Example: if point 17 is the nearest, the target becomes 19, clipped to the last
            // index.
            next_point = nDriveIdx + 2;
            HelperX.Clip(ref next_point, 0, last_maneuver);
        }
        /// <summary>
        /// Reset to MaxValue whenever the target changes, so the first fix toward a new waypoint
        /// always counts as approaching.
        /// </summary>
        private double d_meter_last = double.MaxValue;  // Distanz zum last routing-TP
        /// <summary>
        /// Keeps the current waypoint as the target while the distance to it shrinks; once the
        /// distance grows, it either advances or re-targets the nearest waypoint of the whole
        /// route.
        /// </summary>
        private void Dist2Route(Coordinate curpos, ref int next_point)
        {
            double dAsFlyDistTP = Calculations.CalcDistanceMeter(Maneuvers[next_point].Coordinate, curpos);
            bool arriving = dAsFlyDistTP < Q_Settings_assi_gpsonline_arrivalrwp;
            bool last_waypoint = next_point == Maneuvers.Count-1;

            // While approaching, or at an unchanged distance, the distance is recorded; arriving
            // at the last waypoint ends the navigation, and within 5 m the next waypoint becomes
            // the target.
            if (dAsFlyDistTP <= d_meter_last)
            {
                d_meter_last = dAsFlyDistTP;
                if (arriving & last_waypoint)
                {
                    _status.Arrived = true;
                    return;
                }
                if (dAsFlyDistTP < 5)
                {
                    next_point++;
                    d_meter_last = double.MaxValue;
                }
                return;
            }
            // Moving away while inside the arrival radius counts as having passed the waypoint; at
            // the last waypoint the target stays unchanged.
            if (arriving) 
            {               
                if (!last_waypoint)
                {
                    next_point++;
                    d_meter_last = double.MaxValue;
                }
                return;
            }

            // wirklich mit geraden Routing-Strecken rechnen, auch wenn
            // die Roadbook-Tracks im Drive auf Wunsch Kurven fahren
            if (!last_waypoint && !Q_Settings_assi_gpsonline_mustreachrwp) 
            {
                // übersteigt die 90°-Strecke nicht die Hälfte des meter-to-last-tp,
                // wird der nächste tp eingeführt: man fährt gerade die Strecke und hält an
                int nSide = 0;
                double dProjPntLatitude = 0; 
                double dProjPntLongitude = 0;
                // The code advances only when nSide is 0 and the perpendicular distance to the leg
                // toward the following waypoint is under half the distance to the current one; for
                // example, 40 m off the leg with the waypoint 100 m away advances.
                double dPerpDist_Meter = Calculations.CalcDistancePointLine(Maneuvers[next_point].Coordinate.Latitude, Maneuvers[next_point].Coordinate.Longitude,Maneuvers[next_point + 1].Coordinate.Latitude, Maneuvers[next_point + 1].Coordinate.Longitude,curpos.Latitude, curpos.Longitude,ref nSide, ref dProjPntLatitude, ref dProjPntLongitude);
                if ((nSide == 0) && (dPerpDist_Meter < dAsFlyDistTP/2))
                {
                    next_point++;
                    d_meter_last = double.MaxValue;
                    return;
                }
            }

            // Fallback: the nearest waypoint of the whole route becomes the target, which may lie
            // behind the previous one.
            double d_meter_min = double.MaxValue;
            for (int nPoint = 0; nPoint < Maneuvers.Count; nPoint++)
            {
                dAsFlyDistTP = Calculations.CalcDistanceMeter(Maneuvers[nPoint].Coordinate, curpos);
                if (dAsFlyDistTP < d_meter_min)
                {
                    d_meter_min = dAsFlyDistTP;
                    next_point = nPoint;
                }
            }
            d_meter_last = double.MaxValue;
        }
    }
}
