/*
 * Keeps the direction state while a route is on a roundabout and turns its intersections into one
 * roundabout movement event. Process is called for each intersection and returns the state for the
 * next one. Entry and inside intersections keep this state and count exits, an exit builds the
 * event and hands over to a turn builder, and an end point may add arrival events. The turn
 * direction is set from the heading first, then from a four-exit rule or from where the exit lies
 * along the traced loop.
 */
namespace Support
{
	internal class RoundAboutState : DirectionState
	{
		public RoundAboutState(TurnPenaltyBuilder context, Zennetia.SyraLor.Routing.IntersectionDescription intersection)
		: base(context)
		{
			entryIntersection = intersection;
			exitNumber = 1;
		}
		public override DirectionState Process (Zennetia.SyraLor.Routing.IntersectionDescription intersection, ref Zennetia.SyraLor.Routing.DrivingEvent drivingEvent, Zennetia.SyraLor.Routing.Directions directions)
		{
			switch (intersection.Type)
			{
				case Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutEntry:
					UpdateDrivingEvent(ref drivingEvent, intersection, directions);
					return this;
				case Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutExit:
					// The event runs from the link entering at the entry intersection to the link
					// leaving at this exit, and DetermineTurnDirection reads both links.
					Zennetia.SyraLor.Routing.RoundAboutMovementEvent exitEvent = new Zennetia.SyraLor.Routing.RoundAboutMovementEvent(entryIntersection, intersection, directions);
					exitEvent.ExitNumber = exitNumber;
					exitEvent.FirstLink = entryIntersection.inbound;
					exitEvent.LastLink = intersection.outbound;
					DetermineTurnDirection(exitEvent);
					exitEvent.TargetStreet = intersection.ExitStreetName;
					// Events form a chain through next; the new event is appended and becomes the
					// tail handed back through the ref parameter.
					if (drivingEvent != null)
					{
						drivingEvent.next = exitEvent;
					}
					drivingEvent = exitEvent;
					// When the exit also carries another type, a fresh TurnEventBuilder processes
					// it with that type shoved in and the turn flags cleared. The flags and type
					// are then restored, so the intersection leaves as it came in.
					if (intersection.SecondType != Zennetia.SyraLor.Routing.IntersectionType.int_None && intersection.SecondType != intersection.Type)
					{
						bool turnLeft = intersection.TurnLeft;
						bool turnRight = intersection.TurnRight;
						Zennetia.SyraLor.Routing.IntersectionType shovedType = intersection.ShoveType();
						intersection.TurnRight = intersection.TurnLeft = false;
						DirectionState nextState = new TurnEventBuilder(Context).Process(intersection, ref drivingEvent, directions);
						intersection.TurnRight = turnRight;
						intersection.TurnLeft = turnLeft;
						intersection.UnshoveType(shovedType);
						return nextState;
					}
					return new TurnEventBuilder(Context);
				case Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutInside:
					// exitNumber starts at 1, so after two inside intersections the exit taken is
					// the third.
					exitNumber++;
					UpdateDrivingEvent(ref drivingEvent, intersection, directions);
					return this;
				case Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint:
					// Only the next stop ends the movement: a waypoint is noted and this state
					// continues, while a final stop appends an arrival event and an arrive event
					// and switches to departure handling.
					if (directions.CheckIsNextStop(intersection.Intersection))
					{
						UpdateDrivingEvent(ref drivingEvent, intersection, directions);
						if (intersection.IsWaypoint == true)
						{
							intersection.AddNote(new Zennetia.SyraLor.Routing.WayPointEvent(intersection, directions));
							return this;
						}
						Zennetia.SyraLor.Routing.ArrivalMovementEvent arrivalEvent = new Zennetia.SyraLor.Routing.ArrivalMovementEvent(intersection, directions);
						arrivalEvent.interDesc = intersection;
						if (drivingEvent != null)
						{
							drivingEvent.next = arrivalEvent;
						}
						drivingEvent = arrivalEvent;
						drivingEvent.next = new Zennetia.SyraLor.Routing.ArriveEvent(intersection, directions);
						drivingEvent = drivingEvent.next;
						return new DepartureState(Context);
					}
					return CreateDefaultState(intersection, Context);
				case Zennetia.SyraLor.Routing.IntersectionType.int_4Way:
				case Zennetia.SyraLor.Routing.IntersectionType.int_Continue:
					UpdateDrivingEvent(ref drivingEvent, intersection, directions);
					return this;
				default:
					return CreateDefaultState(intersection, Context);
			}
		}
		private void DetermineTurnDirection(Zennetia.SyraLor.Routing.RoundAboutMovementEvent roundAboutEvent)
		{
			SetTurnDirectionFromHeading(roundAboutEvent);
			if (roundAboutEvent.HasDefiniteTurnDirection)
			{
				return;
			}
			// The loop is traced from where the inbound link ends, which is where the route meets
			// the ring.
			RoundAboutRoute route = new RoundAboutRoute(roundAboutEvent.FirstLink.LastPoint);
			// The country comes from the inbound link's address, else from the outbound link's,
			// else it stays Unknown; with the inbound street's repository it gives the driving
			// side, which becomes nearSide.
			Zennetia.SyraLor.Country country = Zennetia.SyraLor.Country.Unknown;
			if (roundAboutEvent.FirstLink.m_Address != null)
			{
				country = roundAboutEvent.FirstLink.m_Address.Country;
			}
			else if (roundAboutEvent.LastLink.m_Address != null)
			{
				country = roundAboutEvent.LastLink.m_Address.Country;
			}
			Zennetia.SyraLor.Navigation.DrivingSide drivingSide = Zennetia.SyraLor.Repositories.SimpleRepository.GetRepository(roundAboutEvent.FirstLink.Street.file).GetDrivingSide(country);
			Zennetia.SyraLor.Routing.RoundAboutTurnDirection nearSide;
			Zennetia.SyraLor.Routing.RoundAboutTurnDirection farSide;
			if (drivingSide == Zennetia.SyraLor.Navigation.DrivingSide.Left)
			{
				nearSide = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left;
				farSide = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right;
			}
			else
			{
				nearSide = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right;
				farSide = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left;
			}
			// Only a loop with exactly four exits uses the exit-number rule, and the distance rule
			// still runs if that leaves the direction open.
			if (route.ExitCount == 4)
			{
				ApplyFourExitRule(roundAboutEvent, nearSide, farSide);
			}
			if (roundAboutEvent.HasDefiniteTurnDirection)
			{
				return;
			}
			SetTurnDirectionFromDistance(roundAboutEvent, route, nearSide, farSide);
		}
		/// <summary>
		/// Splits the heading change from the inbound link's end to the outbound link's start at
		/// ±20, ±70, ±110 and ±150 degrees. The bands between main directions get combined flags
		/// for later rules to narrow, and beyond ±150 UTurn, Left and Right are all set. For
		/// example, -90 gives Left.
		/// </summary>
		private void SetTurnDirectionFromHeading(Zennetia.SyraLor.Routing.RoundAboutMovementEvent roundAboutEvent)
		{
			double headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(roundAboutEvent.FirstLink.GeneralEndHeading, roundAboutEvent.LastLink.GeneralStartHeading);
			if (headingDiff < -150.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right;
			}
			else if (headingDiff < -110.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left;
			}
			else if (headingDiff < -70.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left;
			}
			else if (headingDiff < -20.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None;
			}
			else if (headingDiff < 20.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None;
			}
			else if (headingDiff < 70.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None;
			}
			else if (headingDiff < 110.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right;
			}
			else if (headingDiff < 150.0d)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn;
			}
			else
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Left | Zennetia.SyraLor.Routing.RoundAboutTurnDirection.Right;
			}
		}
		private void ApplyFourExitRule(Zennetia.SyraLor.Routing.RoundAboutMovementEvent roundAboutEvent, Zennetia.SyraLor.Routing.RoundAboutTurnDirection nearSide, Zennetia.SyraLor.Routing.RoundAboutTurnDirection farSide)
		{
			// An exit number picks its direction only if the heading step allowed it: on a
			// left-driving road, exit 3 with Right|UTurn becomes Right. Exit numbers above 4
			// change nothing.
			if (roundAboutEvent.ExitNumber == 1 && (roundAboutEvent.TurnDirection & nearSide) != 0)
			{
				roundAboutEvent.TurnDirection = nearSide;
			}
			if (roundAboutEvent.ExitNumber == 2 && (roundAboutEvent.TurnDirection & Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None) != 0)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None;
			}
			if (roundAboutEvent.ExitNumber == 3 && (roundAboutEvent.TurnDirection & farSide) != 0)
			{
				roundAboutEvent.TurnDirection = farSide;
			}
			if (roundAboutEvent.ExitNumber == 4 && (roundAboutEvent.TurnDirection & Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn) != 0)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn;
			}
		}
		private void SetTurnDirectionFromDistance(Zennetia.SyraLor.Routing.RoundAboutMovementEvent roundAboutEvent, RoundAboutRoute route, Zennetia.SyraLor.Routing.RoundAboutTurnDirection nearSide, Zennetia.SyraLor.Routing.RoundAboutTurnDirection farSide)
		{
			// fullLength runs back to where the route entered, so it covers the whole loop, and
			// exitLength runs to the start of the exit link. For a 200 m loop with the exit 60 m
			// along, the ratio is 0.3, which gives None.
			double fullLength = route.MeasurePathLength(entryIntersection.outbound.FirstPoint, Zennetia.SyraLor.DistanceUnit.METERS);
			double exitLength = route.MeasurePathLength(roundAboutEvent.LastLink.FirstPoint, Zennetia.SyraLor.DistanceUnit.METERS);
			double ratio = exitLength / fullLength;
			// A zero fullLength makes the ratio infinite or NaN, and both fall through to UTurn.
			if (ratio < 0.25)
			{
				roundAboutEvent.TurnDirection = nearSide;
			}
			else if (ratio < 0.7)
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.None;
			}
			else if (ratio < 0.85)
			{
				roundAboutEvent.TurnDirection = farSide;
			}
			else
			{
				roundAboutEvent.TurnDirection = Zennetia.SyraLor.Routing.RoundAboutTurnDirection.UTurn;
			}
		}
		/// <summary>
		/// This is where the route joined the roundabout; its links anchor the event and the
		/// full-loop measure.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionDescription entryIntersection;
		private int exitNumber;
	}
}
