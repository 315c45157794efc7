/*
 * Walks a route one intersection at a time as one state of a state machine, linking driving events
 * into a chain through the ref drivingEvent. Each Process call looks at one intersection, may
 * append events or attach notes, and returns the state to use for the next intersection. While the
 * route goes straight, the builder counts side streets passed on the left and right and remembers
 * their last names and whether each count is unambiguous. A later turn event receives those
 * counts. Turns, splits and U-turns emit an event and return a fresh builder, which resets the
 * counts. Intersection, roundabout, ferry and ramp entries hand control to other states, and
 * reaching the next stop appends arrival events and returns a DepartureState.
 */
using Zennetia.SyraLor.Routing;
using System;
using Zennetia.SyraLor;

namespace Support
{
    internal class TurnEventBuilder : DirectionState
    {
        /// <summary>
        /// Counts of side streets passed on each side since this builder started; they are copied
        /// into turn events and handed to states that take over.
        /// </summary>
        private int numLefts;
        private int numRights;
        private string prevLeft;
        private string prevRight;
        /// <summary>
        /// The most recent intersection where a left or right street was counted; only the arrival
        /// branch reads them, as PrevLeft and PrevRight.
        /// </summary>
        private IntersectionDescription leftInter = null;
        private IntersectionDescription rightInter = null;
        /// <summary>
        /// Once a count turns ambiguous its flag stays false for the life of this builder; only a
        /// new builder starts it at true again.
        /// </summary>
        private bool confLeft = true;
        private bool confRight = true;
        /// <summary>
        /// Starts a fresh stretch with zero counts, null names and full confidence.
        /// </summary>
        public TurnEventBuilder(TurnPenaltyBuilder cod) : base(cod)
        {
            numLefts = numRights = 0;
        }
        /// <summary>
        /// Carries counts, confidence and names forward, while leftInter and rightInter start null;
        /// the ramp-entry branch uses this constructor to process a ramp as a turn without losing
        /// the counts.
        /// </summary>
        public TurnEventBuilder(TurnPenaltyBuilder cod, int startLefts, int startRights, bool confL, bool confR, string Lstreet, string Rstreet) : base(cod)
        {
            numLefts = startLefts;
            numRights = startRights;
            confLeft = confL;
            confRight = confR;
            prevLeft = Lstreet;
            prevRight = Rstreet;
        }
        /// <summary>
        /// Branches are tested in order and the first match wins, so the endpoint test at the top
        /// catches endpoints that have a previous intersection before the later endpoint branch is
        /// reached.
        /// </summary>
        public override DirectionState Process(IntersectionDescription inter, ref DrivingEvent drivingEvent, Directions dir)
        {
            if ((inter.Type == IntersectionType.int_EndPoint) && ((inter.last) != null) && dir.CheckIsNextStop(inter.Intersection))
            {
                // A waypoint only gets a note, and counting goes on with this same builder.
                if (inter.IsWaypoint)
                {
                    inter.AddNote(new WayPointEvent(inter, dir));
                    return this;
                }
                IntersectionDescription end = inter.last;
                // The arrival movement is tied to the previous intersection when the inbound
                // LinkId is 1, and to this intersection otherwise.
                if (inter.inbound.LinkId != 1)
                {
                    end = inter;
                }

                ArrivalMovementEvent evt = new ArrivalMovementEvent(end, dir);
                evt.PrevLeft = leftInter;
                evt.PrevRight = rightInter;
                evt.interDesc = end;

                // With an empty chain the new event becomes the head, and nothing is linked before
                // it.
                if (drivingEvent != null)
                {
                    drivingEvent.next = evt;
                }
                drivingEvent = evt;

                // Two events are appended, the arrival movement and then ArriveEvent, and
                // drivingEvent is left pointing at the last one.
                drivingEvent.next = new ArriveEvent(inter, dir);
                drivingEvent = drivingEvent.next;
                return new DepartureState(Context);
            }
            else if ((inter.Type == IntersectionType.int_T) || (inter.Type == IntersectionType.int_4Way) || (inter.Type == IntersectionType.int_Complex))
            {
                // Only a real left or right turn, or an outbound link flagged JustOffStreetAP,
                // produces a turn event; otherwise the intersection is a side street to count.
                if (inter.TurnLeft || inter.TurnRight || inter.outbound.JustOffStreetAP)
                {
                    // The current event is updated with this intersection before the turn event is
                    // linked after it.
                    UpdateDrivingEvent(ref drivingEvent, inter, dir);

                    TurnMovementEvent evt = new TurnMovementEvent(inter, dir);

                    evt.NumLefts = numLefts;
                    evt.NumRights = numRights;
                    evt.ConfidentAboutNumLefts = confLeft;
                    evt.ConfidentAboutNumRights = confRight;
                    evt.PrevLeft = prevLeft;
                    evt.PrevRight = prevRight;
                    evt.InterDesc = inter;
                    evt.heading = inter.ExitHeading;
                    // When the previous intersection already changed the name, the movement starts
                    // at this inbound link; otherwise it reaches back to the previous
                    // intersection's inbound link.
                    if (inter.last.ChangesName)
                    {
                        evt.FirstLink = inter.inbound;
                    }
                    else
                    {
                        evt.FirstLink = inter.last.inbound;
                    }

                    evt.LastLink = inter.outbound;
                    if (drivingEvent != null)
                    {
                        drivingEvent.next = evt;
                    }
                    drivingEvent = evt;

                    // check if it's a uturn
                    if (evt.IsUTurn)
                    {
                        // A penalty is tried when U-turns are not allowed or carry a nonzero
                        // internal penalty; IsIllegal is OR-ed, so an earlier true stays true.
                        if ((!Context.strategy.AllowUTurns || Context.strategy.InternalUTurnPenaltyCentiseconds != 0))
                        {
                            bool tmp = Context.TryAddUTurnPenalty(evt);
                            inter.IsIllegal |= tmp;
                        }
                    }
                    // Returning a new builder resets the counts for the stretch after the turn.
                    return new TurnEventBuilder(Context);
                }
                else
                {
                    // A new left street - keep confidence going..
                    if (inter.Hasleft)
                    {
                        // IsUnambiguousMovement runs only while confidence holds. For example, if
                        // the first left is unambiguous and the second is not, numLefts ends at 2
                        // with confLeft false.
                        confLeft = (confLeft) ? IsUnambiguousMovement(inter, MovementType.Left) : false;
                        numLefts++;
                        prevLeft = inter.LeftStreetName;

                        leftInter = inter;
                    }

                    // A new right street - keep confidence going..
                    if (inter.Hasright)
                    {
                        confRight = (confRight) ? IsUnambiguousMovement(inter, MovementType.Right) : false;
                        numRights++;
                        prevRight = inter.RightStreetName;

                        rightInter = inter;
                    }

                    UpdateDrivingEvent(ref drivingEvent, inter, dir);

                    // The street name is read after UpdateDrivingEvent has run for this
                    // intersection, and a true result from CompareLinkNames adds a name-change
                    // note.
                    string before = drivingEvent.last_street;
                    bool changedName;
                    if (inter.CompareLinkNames
                       (default(FeatureInfo), 0u,
                        before, inter.OutboundStreet,
                        inter.OutboundLink, inter.ExitStreetName,
                        out changedName))
                    {
                        drivingEvent.AddNote(new NameChangeNoteEvent(inter, dir));
                    }
                    return this;
                }
            }
            else if (inter.Type == IntersectionType.int_YSplit)
            {
                SplitMovementEvent evt = new SplitMovementEvent(inter, dir);

                evt.interDesc = inter;
                evt.heading = inter.ExitHeading;

                // A freeway-to-freeway split is absorbed as a continuation when there is no other
                // link, or the first other link is not CONTRACC or is RAMP, and CompareLinkNames
                // returns false: no split event is made and counting goes on.
                if (inter.EnterStreetFreeway && inter.ExitStreetFreeway)
                {
                    if (inter.OtherLinks.Count == 0 || !inter.OtherLinks[0].Flags.CONTRACC ||
                        inter.OtherLinks[0].Flags.RAMP)
                    {
                        string before = drivingEvent.TargetStreet;
                        bool changedName;
                        if (!inter.CompareLinkNames
                           (default(FeatureInfo), 0u,
                            before, inter.OutboundStreet,
                            inter.OutboundLink, inter.ExitStreetName,
                            out changedName))
                        {
                            UpdateDrivingEvent(ref drivingEvent, inter, dir);
                            return this;
                        }
                    }
                }
                // Otherwise the split event is appended and the counts reset.
                if (drivingEvent != null)
                {
                    drivingEvent.next = evt;
                }
                drivingEvent = evt;
                return new TurnEventBuilder(Context);
            }
            else if (inter.Type == IntersectionType.int_SkipBypass)
            {
                // A bypass always emits a split event, without setting a heading.
                SplitMovementEvent evt = new SplitMovementEvent(inter, dir);

                evt.interDesc = inter;
                if (drivingEvent != null)
                {
                    drivingEvent.next = evt;
                }
                drivingEvent = evt;
                return new TurnEventBuilder(Context);
            }
            else if (inter.Type == IntersectionType.int_IntersectionEntry)
            {
                // The counts pass to IntersectionState, which processes this same intersection at
                // once; the name-change note goes on the current event first.
                DirectionState next = new IntersectionState(Context, inter, numLefts, numRights, confLeft, confRight,
                                                       prevLeft, prevRight);

                if (inter.ChangesName)
                {
                    drivingEvent.AddNote(new NameChangeNoteEvent(inter, dir));
                }
                return next.Process(inter, ref drivingEvent, dir);
            }

            else if (inter.Type == IntersectionType.int_Continue)
            {
                if (inter.Hasleft)
                {
                    confLeft = (confLeft) ? IsUnambiguousMovement(inter, MovementType.Left) : false;
                    numLefts++;
                    prevLeft = inter.LeftStreetName;
                    leftInter = inter;
                }
                if (inter.Hasright)
                {
                    confRight = (confRight) ? IsUnambiguousMovement(inter, MovementType.Right) : false;
                    numRights++;
                    prevRight = inter.RightStreetName;
                    rightInter = inter;
                }

                // A name change is noted only when both sides are freeway or both are not.
                if (inter.ChangesName && inter.EnterStreetFreeway == inter.ExitStreetFreeway)
                {
                    drivingEvent.AddNote(new NameChangeNoteEvent(inter, dir));
                }
                UpdateDrivingEvent(ref drivingEvent, inter, dir);
                return this;
            }
            else if ((inter.Type == IntersectionType.int_Split) ||
              (inter.Type == IntersectionType.int_YJoin))
            {
                // Splits and joins that reach this branch are handled like a continuation: they
                // are counted and may get a name note.
                if (inter.Hasleft)
                {
                    confLeft = (confLeft) ? IsUnambiguousMovement(inter, MovementType.Left) : false;
                    numLefts++;
                    prevLeft = inter.LeftStreetName;
                    leftInter = inter;
                }
                if (inter.Hasright)
                {
                    confRight = (confRight) ? IsUnambiguousMovement(inter, MovementType.Right) : false;
                    numRights++;
                    prevRight = inter.RightStreetName;
                    rightInter = inter;
                }

                if (inter.ChangesName && inter.EnterStreetFreeway == inter.ExitStreetFreeway)
                {
                    drivingEvent.AddNote(new NameChangeNoteEvent(inter, dir));
                }
                UpdateDrivingEvent(ref drivingEvent, inter, dir);
                return this;
            }
            else if ((inter.Type == IntersectionType.int_EndPoint) && dir.CheckIsNextStop(inter.Intersection))
            {
                // Reached only for an endpoint with no previous intersection, so only an
                // ArriveEvent is appended.
                drivingEvent.next = new ArriveEvent(inter, dir);
                drivingEvent = drivingEvent.next;
                return new DepartureState(Context);
            }
            else if ((inter.Type == IntersectionType.int_RampEntry))
            {
                // The curve test uses the absolute angle. For example, -40 degrees gives 40, which
                // is at least 35, so it counts as a big curve.
                bool bigCurve = Math.Abs(inter.MovementDegrees) >= 35d;
                if (bigCurve || !inter.EnterStreetFreeway && !inter.inbound.Flags.ROUNDABOUT)
                {
                    // A big curve is marked as a T so the ramp is processed like a turn.
                    if (bigCurve) { inter.SecondType = IntersectionType.int_T; }
                    // A temporary builder carrying the current counts processes the ramp. The type
                    // saved by ShoveType is restored with UnshoveType afterward, and the state
                    // returned from this call is set aside.
                    DirectionState st = new TurnEventBuilder(Context, numLefts, numRights, confLeft, confRight,
                                                              prevLeft, prevRight);
                    IntersectionType tmp = inter.ShoveType();
                    st = st.Process(inter, ref drivingEvent, dir);
                    inter.UnshoveType(tmp);
                }
                // This branch ends in StreetMovementState, built from this builder's counts.
                return new StreetMovementState(Context, inter, numLefts, numRights, confLeft, confRight);
            }
            else if ((inter.Type == IntersectionType.int_RoundAboutEntry))
            {
                // Roundabouts and ferries are handed to their own states, which process the entry
                // intersection straight away.
                DirectionState next = new RoundAboutState(Context, inter);
                return next.Process(inter, ref drivingEvent, dir);
            }
            else if ((inter.Type == IntersectionType.int_EmbarkFerry))
            {
                DirectionState next = new FerryMovementState(Context, inter);
                return next.Process(inter, ref drivingEvent, dir);
            }

            else if (inter.Type == IntersectionType.int_UTurn)
            {
                // A U-turn builds the same kind of event as a turn. Here UpdateDrivingEvent runs
                // after the event is linked, so it acts on the new event.
                TurnMovementEvent evt = new TurnMovementEvent(inter, dir);

                evt.NumLefts = numLefts;
                evt.NumRights = numRights;
                evt.ConfidentAboutNumLefts = confLeft;
                evt.ConfidentAboutNumRights = confRight;
                evt.PrevLeft = prevLeft;
                evt.PrevRight = prevRight;
                evt.InterDesc = inter;
                evt.heading = inter.ExitHeading;
                if (inter.last.ChangesName)
                {
                    evt.FirstLink = inter.inbound;
                }
                else
                {
                    evt.FirstLink = inter.last.inbound;
                }

                evt.LastLink = inter.outbound;

                if (drivingEvent != null) { drivingEvent.next = evt; }
                drivingEvent = evt;

                UpdateDrivingEvent(ref drivingEvent, inter, dir);

                if ((!Context.strategy.AllowUTurns || Context.strategy.InternalUTurnPenaltyCentiseconds != 0))
                {
                    // A U-turn that leaves on its inbound link tries the penalty for that link
                    // pair; any other U-turn tries it for the event.
                    if (inter.inbound.LinkId == inter.outbound.LinkId)
                    {
                        bool tmp = Context.TryAddUTurnPenalty(inter.inbound, inter.outbound);
                        inter.IsIllegal |= tmp;
                    }
                    else
                    {
                        bool tmp = Context.TryAddUTurnPenalty(evt);
                        inter.IsIllegal |= tmp;
                    }
                }
                return new TurnEventBuilder(Context);
            }
            else if ((inter.Type == IntersectionType.int_InsideIntersection) ||
               (inter.Type == IntersectionType.int_IntersectionExit) ||
               (inter.Type == IntersectionType.int_RampExit) ||
               (inter.Type == IntersectionType.int_RoundAboutExit))
            {
                // Inside, exit and ramp-exit intersections emit nothing but reset the counts.
                return new TurnEventBuilder(Context);
            }
            // Any other type is left to CreateDefaultState.
            return CreateDefaultState(inter, Context);
        }
    }
}
