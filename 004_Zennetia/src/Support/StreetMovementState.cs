/*
 * Builds driving events while the route follows one street or freeway, from the stretch's entry
 * description up to where it leaves. Split movements and U-shaped ramp turns are gathered in
 * pendingEvents while travelling and appended after a later ramp event. At a ramp exit, the
 * freeway flags of the entry and the current description decide between freeway-to-freeway,
 * street-to-freeway and freeway-to-street ramp events. The left and right counts and their
 * confidence flags given at construction are copied into any turn event made at a
 * freeway-to-street ramp. Endpoint arrival is handled the same way as in the ferry state.
 */
namespace Support
{
    class StreetMovementState : DirectionState
    {
        /// <summary>
        /// The counts and confidence flags arrive from the state that started this stretch and
        /// overwrite the field defaults.
        /// </summary>
        public StreetMovementState(TurnPenaltyBuilder context, Zennetia.SyraLor.Routing.IntersectionDescription entryDescription, int numLefts, int numRights, bool confidentAboutNumLefts, bool confidentAboutNumRights)
            : base(context)
        {
            this.entryDescription = entryDescription;
            this.numLefts = numLefts;
            this.numRights = numRights;
            this.confidentAboutNumLefts = confidentAboutNumLefts;
            this.confidentAboutNumRights = confidentAboutNumRights;
        }

        public override DirectionState Process(Zennetia.SyraLor.Routing.IntersectionDescription description, ref Zennetia.SyraLor.Routing.DrivingEvent current, Zennetia.SyraLor.Routing.Directions directions)
        {
            // This is the same arrival test as the ferry state, with the null check on last made
            // before CheckIsNextStop is called.
            if (description.Type == Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint && description.last != null && directions.CheckIsNextStop(description.Intersection) && description.last.Type != Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint)
            {
                if (description.IsWaypoint)
                {
                    description.AddNote(new Zennetia.SyraLor.Routing.WayPointEvent(description, directions));
                    return this;
                }
                Zennetia.SyraLor.Routing.ArrivalMovementEvent arrivalEvent = new Zennetia.SyraLor.Routing.ArrivalMovementEvent(description.last, directions);
                arrivalEvent.interDesc = description.last;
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
                case Zennetia.SyraLor.Routing.IntersectionType.int_RampExit:
                    {
                        Zennetia.SyraLor.Routing.RampMovementEvent rampEvent = null;
                        DirectionState nextState;
                        // Both sides on a freeway gives a freeway-to-freeway ramp, only the exit
                        // on a freeway gives street-to-freeway, and every other case gives
                        // freeway-to-street.
                        if (this.entryDescription.EnterStreetFreeway && description.ExitStreetFreeway)
                        {
                            // When the current event already targets the exit street, no ramp
                            // event is made and rampEvent stays null; the current event is only
                            // updated with the entry description.
                            if (current.TargetStreet != description.ExitStreetName)
                            {
                                Zennetia.SyraLor.Routing.FFRampMovementEvent freewayToFreeway = new Zennetia.SyraLor.Routing.FFRampMovementEvent(this.entryDescription, directions);
                                rampEvent = freewayToFreeway;
                                // The entry's street name is taken as an exit number unless it is
                                // the literal name "Ramp".
                                if (this.entryDescription.ExitStreetName != "Ramp")
                                {
                                    freewayToFreeway.ExitNumber = this.entryDescription.ExitStreetName;
                                }
                                freewayToFreeway.TargetStreet = description.ExitStreetName;
                                freewayToFreeway.LastLink = description.outbound;
                                freewayToFreeway.FirstLink = this.entryDescription.inbound;
                                freewayToFreeway.heading = description.ExitHeading;
                                // The current event is updated before the ramp event is linked, so
                                // the ramp event follows whatever UpdateDrivingEvent leaves in
                                // current.
                                this.UpdateDrivingEvent(ref current, description, directions);
                                if (current != null)
                                {
                                    current.next = freewayToFreeway;
                                }
                                current = freewayToFreeway;
                            }
                            else
                            {
                                this.UpdateDrivingEvent(ref current, this.entryDescription, directions);
                            }
                            nextState = new TurnEventBuilder(Context);
                        }
                        else if (description.ExitStreetFreeway)
                        {
                            Zennetia.SyraLor.Routing.SFRampMovementEvent streetToFreeway = new Zennetia.SyraLor.Routing.SFRampMovementEvent(this.entryDescription, directions);
                            rampEvent = streetToFreeway;
                            streetToFreeway.LastLink = description.outbound;
                            streetToFreeway.FirstLink = this.entryDescription.inbound;
                            streetToFreeway.TargetStreet = description.ExitStreetName;
                            streetToFreeway.heading = description.ExitHeading;
                            this.UpdateDrivingEvent(ref current, description, directions);
                            if (current != null)
                            {
                                current.next = streetToFreeway;
                            }
                            current = streetToFreeway;
                            nextState = new TurnEventBuilder(Context);
                        }
                        else
                        {
                            Zennetia.SyraLor.Routing.FSRampMovementEvent freewayToStreet = new Zennetia.SyraLor.Routing.FSRampMovementEvent(this.entryDescription, directions);
                            rampEvent = freewayToStreet;
                            if (this.entryDescription.ExitStreetName != "Ramp")
                            {
                                freewayToStreet.ExitNumber = this.entryDescription.ExitStreetName;
                            }
                            freewayToStreet.TargetStreet = description.ExitStreetName;
                            freewayToStreet.interDesc = description;
                            freewayToStreet.LastLink = description.outbound;
                            freewayToStreet.FirstLink = this.entryDescription.inbound;
                            freewayToStreet.heading = description.ExitHeading;
                            this.UpdateDrivingEvent(ref current, description, directions);
                            if (current != null)
                            {
                                current.next = freewayToStreet;
                            }
                            current = freewayToStreet;
                            nextState = new TurnEventBuilder(Context);
                        }
                        // Queued splits and turns follow the ramp event in the order they were
                        // queued. The list is not cleared, and any later ramp exit in this state
                        // appends them again.
                        foreach (Zennetia.SyraLor.Routing.DrivingEvent pendingEvent in this.pendingEvents)
                        {
                            current.next = pendingEvent;
                            current = pendingEvent;
                        }
                        // A SecondType of zero, or one equal to Type, is taken to mean there is
                        // nothing further to process for this description.
                        if (description.SecondType == 0 || description.SecondType == description.Type)
                        {
                            Zennetia.SyraLor.Routing.FSRampMovementEvent streetRamp;
                            // The cast succeeds only for the freeway-to-street branch, so only
                            // that kind of ramp can gain a turn.
                            streetRamp = rampEvent as Zennetia.SyraLor.Routing.FSRampMovementEvent;
                            if (streetRamp != null)
                            {
                                double headingDiff;
                                headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(streetRamp.interDesc.EntryHeading, streetRamp.interDesc.ExitHeading);
                                // A turn is added when the ramp bends by more than 35 degrees
                                // either way. For example, if HeadingDiff returns 50 or -50, the
                                // magnitude 50 exceeds 35 and a turn is made.
                                if (System.Math.Abs(headingDiff) > 35)
                                {
                                    Zennetia.SyraLor.Routing.TurnMovementEvent turnEvent = new Zennetia.SyraLor.Routing.TurnMovementEvent(streetRamp.interDesc, directions);
                                    current.next = turnEvent;
                                    current = turnEvent;
                                    turnEvent.heading = description.ExitHeading;
                                    this.pendingEvents.Add(turnEvent);
                                    turnEvent.NumLefts = this.numLefts;
                                    turnEvent.NumRights = this.numRights;
                                    turnEvent.ConfidentAboutNumLefts = this.confidentAboutNumLefts;
                                    turnEvent.ConfidentAboutNumRights = this.confidentAboutNumRights;
                                    turnEvent.InterDesc = description;
                                    // At this point current is the turn event, so the first link
                                    // is taken from its own intersection when the previous
                                    // description changes name, and from the one before it
                                    // otherwise.
                                    if (description.last.ChangesName)
                                    {
                                        turnEvent.FirstLink = current.inter.inbound;
                                    }
                                    else
                                    {
                                        turnEvent.FirstLink = current.inter.last.inbound;
                                    }
                                    turnEvent.LastLink = current.inter.outbound;
                                    if (current != null)
                                    {
                                        current.next = turnEvent;
                                    }
                                    current = turnEvent;
                                    // A U-turn penalty is tried when U-turns are not allowed or
                                    // carry a non-zero internal penalty. The result is OR-ed in,
                                    // so a description already marked illegal stays illegal.
                                    if (turnEvent.IsUTurn)
                                    {
                                        if (!this.Context.strategy.AllowUTurns || this.Context.strategy.InternalUTurnPenaltyCentiseconds != 0)
                                        {
                                            bool illegal = this.Context.TryAddUTurnPenalty(turnEvent);
                                            description.IsIllegal |= illegal;
                                        }
                                    }
                                }
                            }
                            return nextState;
                        }
                        else
                        {
                            // The next state processes the same description at once, between
                            // ShoveType and UnshoveType, and UnshoveType is given the value
                            // ShoveType returned.
                            Zennetia.SyraLor.Routing.IntersectionType shovedType = description.ShoveType();
                            nextState = nextState.Process(description, ref current, directions);
                            description.UnshoveType(shovedType);
                            return nextState;
                        }
                    }
                case Zennetia.SyraLor.Routing.IntersectionType.int_T:
                case Zennetia.SyraLor.Routing.IntersectionType.int_YSplit:
                    {
                        // Only the first of the other links is examined for a possible split.
                        if (description.OtherLinks.Count != 0)
                        {
                            Zennetia.SyraLor.StreetLink otherLink = description.OtherLinks[0];
                            // The direction letter is 'F' when the other link starts at this
                            // location and 'T' otherwise, and the link counts only when its travel
                            // flag is 'B' or that letter.
                            char travelDirection = 'T';
                            if (otherLink.FirstPoint.Equals(description.loc))
                            {
                                travelDirection = 'F';
                            }
                            if (otherLink.Flags.DIR_TRAVEL == 'B' || otherLink.Flags.DIR_TRAVEL == travelDirection)
                            {
                                double headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(description.EntryHeading, description.OtherHeadings[0]);
                                // For example, an entry heading of 0 and another heading of 50
                                // differ by 50, which is under 70, so a split is queued. A
                                // movement of more than 4 degrees either way also queues one.
                                // Splits are queued, not linked, until a ramp exit.
                                if (System.Math.Abs(headingDiff) < 70 || System.Math.Abs(description.MovementDegrees) > 4)
                                {
                                    Zennetia.SyraLor.Routing.SplitMovementEvent splitEvent = new Zennetia.SyraLor.Routing.SplitMovementEvent(description, directions);
                                    splitEvent.interDesc = description;
                                    splitEvent.heading = description.ExitHeading;
                                    this.pendingEvents.Add(splitEvent);
                                }
                            }
                        }
                        this.UpdateDrivingEvent(ref current, description, directions);
                        return this;
                    }
                case Zennetia.SyraLor.Routing.IntersectionType.int_YJoin:
                case Zennetia.SyraLor.Routing.IntersectionType.int_4Way:
                case Zennetia.SyraLor.Routing.IntersectionType.int_Complex:
                case Zennetia.SyraLor.Routing.IntersectionType.int_SkipBypass:
                case Zennetia.SyraLor.Routing.IntersectionType.int_UTurn:
                case Zennetia.SyraLor.Routing.IntersectionType.int_InsideIntersection:
                case Zennetia.SyraLor.Routing.IntersectionType.int_Continue:
                    // These types only update the current event and keep the stretch going in this
                    // state.
                    this.UpdateDrivingEvent(ref current, description, directions);
                    return this;
                default:
                    // Any other type ends the stretch, and CreateDefaultState chooses what handles
                    // it.
                    return this.CreateDefaultState(description, Context);
            }
        }

        /// <summary>
        /// This is the description where the stretch began; ramp events take their first link and
        /// exit name from it.
        /// </summary>
        Zennetia.SyraLor.Routing.IntersectionDescription entryDescription;
        int numLefts;
        int numRights;
        bool confidentAboutNumLefts = true;
        bool confidentAboutNumRights = true;
        /// <summary>
        /// These events wait here until a ramp exit appends them to the chain.
        /// </summary>
        System.Collections.Generic.List<Zennetia.SyraLor.Routing.DrivingEvent> pendingEvents = new System.Collections.Generic.List<Zennetia.SyraLor.Routing.DrivingEvent>();
    }
}
