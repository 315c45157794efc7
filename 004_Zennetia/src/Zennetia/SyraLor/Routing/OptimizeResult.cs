using System;
using System.Collections.Generic;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    [Serializable]
    [JSONSerializable]
    public class OptimizedStop
    {
        /// <summary>
        /// The fields themselves are serialized because ArrivalTime has no setter to restore it
        /// through.
        /// </summary>
        [Serialize]
        private RouteStop m_RouteStop;

        [Serialize]
        private DateTime m_ArrivalTime;

        internal OptimizedStop(RouteStop stop, DateTime ArrivalTime)
        {
            m_RouteStop = stop;
            m_ArrivalTime = ArrivalTime;
        }

        internal OptimizedStop()
        {
        }

        [Serialize]
        public RouteStop RouteStop
        {
            get { return m_RouteStop; }
        }

        public DateTime ArrivalTime
        {
            get { return m_ArrivalTime; }
        }

        public DateTime LeavingTime
        {
            // For example, arriving at 9:40 at a stop whose window opens at 10:00, with 15 minutes
            // spent there, gives 20 minutes waiting and a leaving time of 10:35.
            get { return m_ArrivalTime + this.TimeWaiting +
                         this.RouteStop.TimeSpentAtStop; }
        }

        public TimeSpan TimeWaiting
        {
            get
            {
                // Waiting only happens when arriving before the window opens, and it lasts until
                // WindowStart.
                if( this.Violation == RouteStopWindowViolation.TooEarly)
                    return m_RouteStop.WindowStart - this.ArrivalTime;
                else
                    return new TimeSpan(0);
            }
        }

        public TimeSpan TimeDelay
        {
            get
            {
                if (this.Violation == RouteStopWindowViolation.TooLate)
                {
                    // Breaks with fixed start times are confusing in our engine since the start
                    // time and window are the same and the end time reported is always too late :'(
                    // So scheduling a break at 11 is like saying 11:00 - 11:00 when we really mean
                    // starting at 11:00 but finishing with the break duration.
                    if (m_RouteStop is Break && (m_RouteStop as Break).StartTimeIsFixed)
                        return this.ArrivalTime - m_RouteStop.WindowStart;
                    else
                        return this.ArrivalTime - m_RouteStop.WindowEnd;
                }
                else
                    return new TimeSpan(0);
            }
        }

        public RouteStopWindowViolation Violation
        {
            get
            {
                // Recomputed from the stop and arrival time on every read, never cached.
                return RouteOptimizer.StopWindowRules.GetWindowViolation(m_RouteStop, m_ArrivalTime);
            }
        }
    }

    [JSONSerializable]
    public class OptimizeResult
    {
        [Serialize]
        internal OptimizedStop[] m_stops;
        
        internal OptimizeResult(OptimizedStop[] stops)
        {
            m_stops = stops;
        }

        internal OptimizeResult()
        {
        }
        
        // Threshold to check the time if it's valid or not!
        private static DateTime validTimeThreshold = new DateTime(0) + new TimeSpan(24, 0, 0);

        /// <summary>
        /// static function to check if the time is valid or not!
        /// </summary>
        /// <param name="time"></param>
        /// <returns>invalid if the time is below the time threshold else valid</returns>
        public static bool IsTimeValid(DateTime time)
        {
            // if the time is below the threshold than it's invalid
            if (time < validTimeThreshold)
            {
                // The threshold is one day after DateTime's zero ticks, so any time on that first
                // day is rejected, including default(DateTime).
                return false;
            }

            return true;
        }
        
        public OptimizedStop[] GetStops()
        {
            // Shallow copy: callers can reorder the array freely, but the OptimizedStop objects
            // are shared.
            return (OptimizedStop[])this.m_stops.Clone();
        }
        
        /// <summary>
        /// Returns the route stops that violate allowed time window constraints when
        /// travelling along the current optimal route.
        /// </summary>
        /// <returns> An array containing references to stops that violate window constraints.
        /// If there are no stops that have broken constraints then returns an empty array. </returns>
        public OptimizedStop[] GetViolatedStops()
        {
            List<OptimizedStop> violated = new List<OptimizedStop>();
            foreach (OptimizedStop stop in this.m_stops)
            {
                // Each check recomputes Violation through StopWindowRules.
                if (stop.Violation != RouteStopWindowViolation.None)
                    violated.Add(stop);
            }
            return violated.ToArray();
        }
    }
}
