using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>The stop is already in the route.</summary>
    [Serializable]
    public class DuplicateRouteStopException : Exception
    {
        internal DuplicateRouteStopException(RouteStop stop)
            : base("The stop at " + stop.Location + " is already in the route.")
        {
            Stop = stop;
            StopIndex = -1;
        }

        internal DuplicateRouteStopException(RouteStop stop, int stopIndex)
            : base("The stop at " + stop.Location + " (index " + stopIndex + ") is already in the route.")
        {
            Stop = stop;
            StopIndex = stopIndex;
        }

        protected DuplicateRouteStopException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>The stop added twice.</summary>
        public RouteStop Stop { get; private set; }

        /// <summary>Its index among the stops, or -1.</summary>
        public int StopIndex { get; private set; }
    }

    /// <summary>The stop is too far from any street to be routed to.</summary>
    [Serializable]
    public class RouteStopTooFarAwayException : Exception
    {
        internal RouteStopTooFarAwayException(LatLon location)
            : base("No street is near enough to " + location + " to route to it.")
        {
            Location = location;
            StopIndex = -1;
        }

        internal RouteStopTooFarAwayException(RouteStop stop)
            : this(stop.Location)
        {
            Stop = stop;
        }

        internal RouteStopTooFarAwayException(RouteStop stop, int stopIndex)
            : this(stop.Location)
        {
            Stop = stop;
            StopIndex = stopIndex;
        }

        protected RouteStopTooFarAwayException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>The stop, when one was given.</summary>
        public RouteStop Stop { get; private set; }

        /// <summary>Where the stop is.</summary>
        public LatLon Location { get; private set; }

        /// <summary>Its index among the stops, or -1.</summary>
        public int StopIndex { get; private set; }
    }
}
