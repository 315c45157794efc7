/*
 * Turns a route's sequence of intersection descriptions into a linked chain of driving events
 * through a state machine. Each state's Process consumes one intersection, may append or extend
 * events through the ref drivingEvent cursor, and returns the state for the next intersection.
 * DepartureState must receive the first intersection and hands over to MovementState, which emits
 * a departure event, extends the current direction event and picks the follow-on state from the
 * intersection type. All states share the TurnPenaltyBuilder context given at construction.
 */
using System;
using System.Collections.Generic;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;

namespace Support
{
    abstract class DirectionState
    {
        protected TurnPenaltyBuilder Context;
        /// <summary>
        /// Handles one intersection and returns the state for the next one; drivingEvent is the
        /// tail of the event chain and may be replaced by a newly appended event.
        /// </summary>
        public abstract DirectionState Process(
            IntersectionDescription intersection, ref DrivingEvent drivingEvent,
            Directions directions);

        public DirectionState(TurnPenaltyBuilder context)
        {
            this.Context = context;
        }
        /// <summary>
        /// Keeps a direction event current: an existing DrivingDirectionEvent is stretched so its
        /// last link is this outbound link, otherwise a new zero-distance one starting and ending
        /// on that link is appended and becomes the tail.
        /// </summary>
        public void UpdateDrivingEvent(
            ref DrivingEvent drivingEvent,
            IntersectionDescription intersection,
            Directions directions
        )
        {

            if (drivingEvent is DrivingDirectionEvent)
                ((DrivingDirectionEvent)drivingEvent).LastLink = intersection.outbound;
            else
            {
                DrivingDirectionEvent ddevent = new DrivingDirectionEvent(intersection, directions);
                ddevent.distance = 0;
                ddevent.FirstLink = ddevent.LastLink = intersection.outbound;

                // On the very first event there is no predecessor to link from, so only the cursor
                // moves.
                if (drivingEvent != null)
                    drivingEvent.next = ddevent;

                drivingEvent = ddevent;

            }
            // A target street that is null or only whitespace is filled from this exit; a
            // non-blank one is kept as set earlier.
            if (
                drivingEvent.TargetStreet == null ||
                drivingEvent.TargetStreet.Trim().Length == 0
            )
                drivingEvent.TargetStreet = intersection.ExitStreetName;

        }

        protected DirectionState CreateDefaultState(
            IntersectionDescription intersection, TurnPenaltyBuilder context
        )
        {
            return new TurnEventBuilder(context);
        }
        /// <summary>
        /// Waypoint links always count as unambiguous, and INTERINTER on either link always as
        /// ambiguous. When both links are MULTIDIGIT, the single link on the movement's side is
        /// followed to its far intersection, and the movement is unambiguous only if
        /// IsContinuationOfDividedStreet is false there.
        /// </summary>
        protected bool IsUnambiguousMovement(IntersectionDescription intersection, MovementType movementType)
        {
            if (intersection.inbound is WayPointLink || intersection.outbound is WayPointLink)
                return true;
            if (intersection.inbound.Flags.INTERINTER || intersection.outbound.Flags.INTERINTER)
                return false;

            if (intersection.inbound.Flags.MULTIDIGIT && intersection.outbound.Flags.MULTIDIGIT)
            {
                List<StreetLink> side = intersection.GetLeftOrRightStreetLinks(movementType);
                // With zero or several links on that side there is no single neighbour to test, so
                // the movement is treated as ambiguous.
                if (side.Count != 1)
                    return false;
                LatLon otherEnd = side[0].GetOtherEnd(intersection.loc);

                // Links are built lazily, so they must be initialised before LinkTo can search
                // them.
                if (!intersection.Intersection.LinksInited)
                    intersection.Intersection.InitLinks();

                Intersection.Link link = intersection.Intersection.LinkTo(otherEnd);

                return !IsContinuationOfDividedStreet(intersection, link);
            }
            return true;
        }
        /// <summary>
        /// Returns true when no link reaches the neighbour, or when every link leaving the
        /// neighbour, apart from those back to this intersection, is MULTIDIGIT and on a street
        /// named like the inbound link. The first link failing this ends the loop with false; a
        /// neighbour with no other links also gives false.
        /// </summary>
        private bool IsContinuationOfDividedStreet(IntersectionDescription intersection, Intersection.Link link)
        {
            bool result = false;

            if (link == null)
                return true;

            if (!link.other.LinksInited)
                link.other.InitLinks();

            foreach (Intersection.Link intersectionlink in link.other.Links)
                if (intersectionlink.other.Location != intersection.loc)
                {
                    Zennetia.SyraLor.Street intersectionlinkstreet;

                    intersectionlinkstreet = GBMarshalHelper.QueryStreet(intersectionlink.Street);

                    if (intersectionlink.Flags.MULTIDIGIT && intersectionlinkstreet.IsNamed(intersection.inbound.Name))
                        result = true;
                    else
                    {
                        result = false;
                        break;
                    }
                }

            return result;
        }
    }
    class DepartureState : DirectionState
    {
        public DepartureState(TurnPenaltyBuilder context)
            : base(context)
        { }
        public override DirectionState Process(
            IntersectionDescription intersection, ref DrivingEvent drivingEvent, Directions directions
        )
        {
            // Departure or end-point intersections only switch to MovementState; if the previous
            // intersection was the end point, this one is processed at once by MovementState so it
            // is not skipped.
            if (intersection.Type == IntersectionType.int_Departure ||
               intersection.Type == IntersectionType.int_EndPoint
            )
                return new MovementState(Context);
            else
                if (intersection.last.Type == IntersectionType.int_EndPoint)
                return new MovementState(Context).Process(intersection, ref drivingEvent, directions);
            else
                throw new InternalRoutingException("Must start at Departure");
        }
    };
    class MovementState : DirectionState
    {
        public MovementState(TurnPenaltyBuilder context)
            : base(context)
        { }
        public override DirectionState Process(
            IntersectionDescription intersection, ref DrivingEvent drivingEvent, Directions directions
        )
        {
            // A departure event is emitted unless the previous intersection is a waypoint, where
            // the movement continues the existing chain.
            if (!intersection.last.IsWaypoint)
            {
                DepartureMovementEvent DepEvent = new DepartureMovementEvent(intersection, directions);

                if (drivingEvent != null)
                    drivingEvent.next = DepEvent;

                drivingEvent = DepEvent;

            }

            UpdateDrivingEvent(ref drivingEvent, intersection, directions);

            bool wasshoved = false;
            IntersectionType oldsecondtype = IntersectionType.int_None;
            // A pending second type is shoved in for the switch below, and the finally block
            // restores the old value on every return.
            try
            {
                if (intersection.SecondType != IntersectionType.int_None)
                {
                    oldsecondtype = intersection.ShoveType();
                    wasshoved = true;
                }

                switch (intersection.Type)
                {
                    case IntersectionType.int_RampEntry:
                        return new StreetMovementState(Context, intersection, 0, 0, true, true);

                    case IntersectionType.int_RoundAboutEntry:
                        DirectionState roundAbout = new RoundAboutState(Context, intersection);
                        // The roundabout state processes this same entry intersection immediately
                        // rather than waiting for the next one.
                        return roundAbout.Process(intersection, ref drivingEvent, directions);

                    case IntersectionType.int_IntersectionEntry:
                    case IntersectionType.int_IntersectionExit:
                    case IntersectionType.int_InsideIntersection:
                        // Entry, exit and inside variants are all handled as an entry by
                        // IntersectionState.
                        intersection.Type = IntersectionType.int_IntersectionEntry;
                        bool wasleft = intersection.TurnLeft;
                        bool wasright = intersection.TurnRight;

                        // Turn flags are cleared only while IntersectionState processes the
                        // intersection and are put back before returning.
                        intersection.TurnLeft = intersection.TurnRight = false;

                        DirectionState retIntersectionEntry;

                        retIntersectionEntry = new IntersectionState(Context, intersection,
                            0, 0, true, true, string.Empty, string.Empty);

                        retIntersectionEntry = retIntersectionEntry.Process(intersection, ref drivingEvent, directions);

                        intersection.TurnLeft = wasleft;
                        intersection.TurnRight = wasright;

                        return retIntersectionEntry;

                    default:


                        // The outbound link and its flags are checked for null before the ferry
                        // code is read.
                        if (intersection.outbound != null &&
                            intersection.outbound.Flags != null &&
                            intersection.outbound.Flags.FERRY_TYPE == 'B'
                        )
                            return new FerryMovementState(Context, intersection);

                        return new TurnEventBuilder(Context);
                }
            }
            finally
            {
                if (wasshoved)
                    intersection.UnshoveType(oldsecondtype);
            }

        }
    };


}
