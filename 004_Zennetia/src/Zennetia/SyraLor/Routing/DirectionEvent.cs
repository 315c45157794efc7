/*
 * Defines the event types for route departures, arrivals and ordinary driving maneuvers. Each is
 * built from an intersection description plus the directions it belongs to, and passes both
 * unchanged to the DrivingEvent base. Departure and arrival share a base that exposes the route
 * stop sitting at that intersection. Each type also has a protected parameterless constructor that
 * sets nothing.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    [Unobfuscated, JSONSerializable]
    internal class ArriveOrDepartEvent : DrivingEvent
    {
        internal ArriveOrDepartEvent(IntersectionDescription intrDesc, Directions directions) : base(intrDesc, directions)
        { }

        protected ArriveOrDepartEvent()
        {}

        internal RouteStop RouteStop
        {
            // The intersection must be a StopIntersection. For any other kind, the `as` cast
            // yields null and reading EndPoint throws.
            get { return (inter.IntersectionAppearance.Inter as StopIntersection).EndPoint; }
        }
    }

    [Unobfuscated, JSONSerializable]
    internal class DepartEvent : ArriveOrDepartEvent
    {
        public DepartEvent(IntersectionDescription intr, Directions directions) : base(intr, directions)
        {
        }

        protected DepartEvent()
        { }
    }

    [JSONSerializable, Unobfuscated]
    internal class ArriveEvent : ArriveOrDepartEvent
    {
        public ArriveEvent(IntersectionDescription intr, Directions directions) : base(intr, directions)
        {
        }

        protected ArriveEvent()
        { }
    }


    [Unobfuscated, JSONSerializable, JSONSerializeVersionSpecific(VersionLessThan = "3.5", RemoveSuffix = "Event")]
    internal class DrivingDirectionEvent : DrivingEvent
    {
        public DrivingDirectionEvent(IntersectionDescription intr, Directions directions)
            : base(intr, directions)
        { }

        protected DrivingDirectionEvent() { }
    }
}
