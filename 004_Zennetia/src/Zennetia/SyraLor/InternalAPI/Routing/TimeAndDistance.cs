using System;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <summary>
    ///     Represents a TimeSpan and a distance.
    /// </summary>
    public struct TimeAndDistance : IEquatable<TimeAndDistance>
    {
        /// <summary>
        ///     Construct a new time and distance structure.
        /// </summary>
        public TimeAndDistance(TimeSpan time, double distance)
        {
            // Rebuilding the TimeSpan from whole days, hours, minutes and seconds drops sub-second
            // ticks. For example, 90.7 s becomes 00:01:30, so equality only sees whole seconds.
            Time = new TimeSpan(time.Days, time.Hours, time.Minutes, time.Seconds);
            Distance = distance;
        }

        /// <summary>
        ///     Gets a time and distance of zero.
        /// </summary>
        public static TimeAndDistance Zero
        {
            get { return new TimeAndDistance(TimeSpan.Zero, 0); }
        }

        /// <summary>
        ///     The time component. Truncated to whole seconds.
        /// </summary>
        public readonly TimeSpan Time;

        /// <summary>
        ///     The distance component.
        /// </summary>
        public readonly double Distance;

        public static bool operator ==(TimeAndDistance a, TimeAndDistance b)
        {
            return a.Distance == b.Distance && a.Time == b.Time;
        }

        public static bool operator !=(TimeAndDistance a, TimeAndDistance b)
        {
            return a.Distance != b.Distance || a.Time != b.Time;
        }

        public override string ToString()
        {
            return "(" + Time + ", " + Distance + ")";
        }

        public override bool Equals(object obj)
        {
            return obj is TimeAndDistance && Equals((TimeAndDistance) obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the text form, which is built from the same two fields that
            // Equals compares.
            return ToString().GetHashCode();
        }

        #region IEquatable<TimeAndDistance> Members

        public bool Equals(TimeAndDistance other)
        {
            return Distance == other.Distance && Time == other.Time;
        }

        #endregion
    }
}
