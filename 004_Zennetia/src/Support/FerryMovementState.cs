/*
 * Builds the linked chain of driving events while the route is on a ferry, one intersection
 * description per call to Process. The chain's tail is passed in by reference, and each call
 * appends to it and returns the state that handles the next description. The shared Context is
 * handed to every state created here. Reaching the next stop appends an arrival pair and hands
 * over to DepartureState. Ferry embark and change points append a ferry movement event, and
 * disembarking returns to TurnEventBuilder.
 */
namespace Support
{
    class FerryMovementState : DirectionState
    {
        public FerryMovementState(TurnPenaltyBuilder context, Zennetia.SyraLor.Routing.IntersectionDescription description)
            : base(context)
        {
        }

        public override DirectionState Process(Zennetia.SyraLor.Routing.IntersectionDescription description, ref Zennetia.SyraLor.Routing.DrivingEvent current, Zennetia.SyraLor.Routing.Directions directions)
        {
            // Arrival is handled only for an endpoint that is the next stop and whose previous
            // description exists and is not also an endpoint.
            if (description.Type == Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint && directions.CheckIsNextStop(description.Intersection) && description.last != null && description.last.Type != Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint)
            {
                // A waypoint is only noted on the description, and ferry handling carries on in
                // this state.
                if (description.IsWaypoint)
                {
                    description.AddNote(new Zennetia.SyraLor.Routing.WayPointEvent(description, directions));
                    return this;
                }
                // The movement event describes the previous description, and ArriveEvent follows
                // it, so current is left pointing at ArriveEvent.
                Zennetia.SyraLor.Routing.ArrivalMovementEvent arrivalEvent = new Zennetia.SyraLor.Routing.ArrivalMovementEvent(description.last, directions);
                arrivalEvent.interDesc = description.last;
                // When nothing has been emitted yet, current is null and the arrival event starts
                // the chain.
                if (current != null)
                {
                    current.next = arrivalEvent;
                }
                current = arrivalEvent;
                current.next = new Zennetia.SyraLor.Routing.ArriveEvent(description, directions);
                current = current.next;
                return new DepartureState(Context);
            }
            switch (description.Type)
            {
                // Embarking appends a ferry event and keeps this state for the crossing.
                case Zennetia.SyraLor.Routing.IntersectionType.int_EmbarkFerry:
                    Zennetia.SyraLor.Routing.FerryMovementEvent embarkEvent = new Zennetia.SyraLor.Routing.FerryMovementEvent(description, directions);
                    current.next = embarkEvent;
                    current = embarkEvent;
                    this.UpdateDrivingEvent(ref current, description, directions);
                    return this;
                case Zennetia.SyraLor.Routing.IntersectionType.int_DisembarkFerry:
                    Zennetia.SyraLor.Routing.FerryMovementEvent disembarkEvent = new Zennetia.SyraLor.Routing.FerryMovementEvent(description, directions);
                    current.next = disembarkEvent;
                    current = disembarkEvent;
                    this.UpdateDrivingEvent(ref current, description, directions);
                    // Disembarking leaves ferry handling, so later intersections are built by
                    // TurnEventBuilder.
                    return new TurnEventBuilder(Context);
                case Zennetia.SyraLor.Routing.IntersectionType.int_ChangeFerry:
                    Zennetia.SyraLor.Routing.FerryMovementEvent changeEvent = new Zennetia.SyraLor.Routing.FerryMovementEvent(description, directions);
                    current.next = changeEvent;
                    current = changeEvent;
                    this.UpdateDrivingEvent(ref current, description, directions);
                    // A change of ferry appends its event and continues in a new ferry state.
                    return new FerryMovementState(Context, description);
                case Zennetia.SyraLor.Routing.IntersectionType.int_Continue:
                    this.UpdateDrivingEvent(ref current, description, directions);
                    return this;
                case Zennetia.SyraLor.Routing.IntersectionType.int_4Way:
                    // A four-way or complex intersection is absorbed here only when its appearance
                    // is a VirtualIntersection2; otherwise CreateDefaultState picks the next
                    // state.
                    if (!(description.IntersectionAppearance.Inter is VirtualIntersection2))
                        return this.CreateDefaultState(description, Context);
                    this.UpdateDrivingEvent(ref current, description, directions);
                    return this;
                case Zennetia.SyraLor.Routing.IntersectionType.int_Complex:
                    if (!(description.IntersectionAppearance.Inter is VirtualIntersection2))
                        return this.CreateDefaultState(description, Context);
                    this.UpdateDrivingEvent(ref current, description, directions);
                    return this;

                case Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry:
                    {
                        // The entry is handed to a new IntersectionState with zero counts and both
                        // confidence flags true, and it processes the same description at once, so
                        // its events join the chain in this step.
                        DirectionState intersectionState = new IntersectionState(Context, description, 0, 0, true, true, null, null);
                        return intersectionState.Process(description, ref current, directions);
                    }
                default:
                    return this.CreateDefaultState(description, Context);
            }
        }
    }
}
