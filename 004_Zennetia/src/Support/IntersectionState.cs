/*
 * Tracks a route's passage through one intersection. It gathers left/right turn flags and
 * side-street sightings from each entry, inside and exit description, then decides what the exit
 * produces. On exit it either adds a TurnMovementEvent to the driving-event chain, or hands
 * increased side-street counts to a new TurnEventBuilder. An endpoint that is the next stop
 * instead ends in arrival events and a DepartureState. The ByteString helpers below decode byte
 * arrays as UTF-8 to trim and prefix-test them, and copy byte ranges for substrings.
 */
using System;
using System.Text;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;

namespace Support {
	/// <summary>
	/// Process returns the next state for each description. This instance stays current while the
	/// route is inside the intersection, and its fields carry what was seen across those calls.
	/// </summary>
	internal class IntersectionState : DirectionState {
		private int numLefts;
		private int numRights;
		private string prevLeft;
		private string prevRight;
		private string leftStreetName;
		private string rightStreetName;
		private bool hasLeft;
		private bool hasRight;
		private bool turnLeft;
		private bool turnRight;
		private IntersectionDescription entryDescription;
		private DrivingEvent entryEvent;
		private int insideCount;
		/// <summary>
		/// Once cleared, these flags never become true again in this state, because the updates
		/// below only test the movement while the flag is still set.
		/// </summary>
		private bool confidentAboutNumLefts = true;
		private bool confidentAboutNumRights = true;

		public IntersectionState (TurnPenaltyBuilder context, IntersectionDescription description, int lefts, int rights, bool confidentLefts, bool confidentRights, string previousLeft, string previousRight) : base(context)
		{
			entryDescription = description;
			numLefts = lefts;
			numRights = rights;
			confidentAboutNumLefts = confidentLefts;
			confidentAboutNumRights = confidentRights;
			// The prev names stay as given and go into the turn event. The current names are
			// overwritten by later descriptions that report a side street.
			leftStreetName = prevLeft = previousLeft;
			rightStreetName = prevRight = previousRight;
			insideCount = 0;
		}

		public override DirectionState Process(IntersectionDescription description, ref DrivingEvent drivingEvent, Directions directions)
		{
			// Side streets are recorded before the switch, so one reported by any description type
			// counts toward the pass-through increment.
			if (description.Hasleft)
			{
				hasLeft = true;
				leftStreetName = description.LeftStreetName;
			}
			if (description.Hasright)
			{
				hasRight = true;
				rightStreetName = description.RightStreetName;
			}
			switch (description.Type)
			{
			case IntersectionType.int_IntersectionEntry:
				// Keeps the event that was current on entry, so a ramp event can later receive the
				// exit street name.
				entryEvent = drivingEvent;
				UpdateDrivingEvent(ref drivingEvent, description, directions);
				turnLeft = description.TurnLeft;
				turnRight = description.TurnRight;
				insideCount++;
				return this;
			case IntersectionType.int_RampEntry:
				// A ramp entry discards this intersection's gathered state and lets a fresh
				// TurnEventBuilder handle the description.
				return new TurnEventBuilder(Context).Process(description, ref drivingEvent, directions);
			case IntersectionType.int_YSplit:
			case IntersectionType.int_T:
			case IntersectionType.int_Complex:
			case IntersectionType.int_4Way:
			case IntersectionType.int_EndPoint:
			case IntersectionType.int_IntersectionExit:
				// For an exit that directly follows an entry or inside description, a turnless
				// exit inherits the previous description's turn flags. Those flags then replace
				// the gathered ones. This is skipped when another intersection entry follows
				// without the maneuver flag.
				if (description.Type == IntersectionType.int_IntersectionExit && (description.SecondType != IntersectionType.int_IntersectionEntry || description.outbound.Flags.MANEUVER) && (description.last.Type == IntersectionType.int_IntersectionEntry || description.last.Type == IntersectionType.int_InsideIntersection))
				{
					if (!description.TurnLeft && !description.TurnRight)
					{
						description.TurnLeft = description.last.TurnLeft;
						description.TurnRight = description.last.TurnRight;
					}
					turnLeft = description.TurnLeft;
					turnRight = description.TurnRight;
				}
				// Opposite turns cancel. With turnRight true and an exit reporting a left,
				// turnRight becomes false and turnLeft is left unchanged, so the pass reads as
				// straight.
				if (description.SecondType == IntersectionType.int_None)
				{
					if (description.TurnLeft)
					{
						if (turnRight)
						{
							turnRight = false;
						}
						else
						{
							turnLeft = true;
						}
					}
					else if (description.TurnRight)
					{
						if (turnLeft)
						{
							turnLeft = false;
						}
						else
						{
							turnRight = true;
						}
					}
				}
				if (entryEvent is RampMovementEvent)
				{
					entryEvent.TargetStreet = description.ExitStreetName;
				}
				DirectionState nextState;
				// A turn event is made only when a turn was gathered and the next element is not a
				// ramp or roundabout entry, nor an intersection entry flagged as a maneuver.
				if ((turnLeft || turnRight) && (description.SecondType != IntersectionType.int_IntersectionEntry || !description.outbound.Flags.MANEUVER) && description.SecondType != IntersectionType.int_RampEntry && description.SecondType != IntersectionType.int_RoundAboutEntry)
				{
					TurnMovementEvent turnMovementEvent = new TurnMovementEvent(description, directions);
					turnMovementEvent.NumLefts = numLefts;
					turnMovementEvent.NumRights = numRights;
					turnMovementEvent.ConfidentAboutNumLefts = confidentAboutNumLefts;
					turnMovementEvent.ConfidentAboutNumRights = confidentAboutNumRights;
					turnMovementEvent.PrevLeft = prevLeft;
					turnMovementEvent.PrevRight = prevRight;
					// Endpoints keep the entry heading; other exits copy their heading to both the
					// entry description and the event.
					if (description.Type != IntersectionType.int_EndPoint)
					{
						entryDescription.ExitHeading = description.ExitHeading;
						turnMovementEvent.heading = description.ExitHeading;
					}
					turnMovementEvent.InterDesc = entryDescription;
					if (!string.IsNullOrEmpty(description.ExitStreetName))
					{
						turnMovementEvent.TargetStreet = description.ExitStreetName;
					}
					turnMovementEvent.TurnLeft = turnLeft;
					turnMovementEvent.TurnRight = turnRight;
					turnMovementEvent.FirstLink = entryDescription.inbound;
					turnMovementEvent.LastLink = description.outbound;
					if (drivingEvent != null)
					{
						drivingEvent.next = turnMovementEvent;
					}
					// The ref parameter now points at the new tail, so the caller continues the
					// chain from the turn event.
					drivingEvent = turnMovementEvent;
					nextState = new TurnEventBuilder(Context);
					// A U-turn is penalised when U-turns are disallowed or an internal penalty is
					// set. The result is OR-ed in, so an earlier illegal mark survives.
					if (turnMovementEvent.IsUTurn && (!Context.strategy.AllowUTurns || Context.strategy.InternalUTurnPenaltyCentiseconds != 0u))
					{
						bool isIllegal = Context.TryAddUTurnPenalty(turnMovementEvent);
						description.IsIllegal |= isIllegal;
					}
				}
				else
				{
					confidentAboutNumLefts = (confidentAboutNumLefts ? IsUnambiguousMovement(description, MovementType.Left) : false);
					confidentAboutNumRights = (confidentAboutNumRights ? IsUnambiguousMovement(description, MovementType.Right) : false);
					// With no turn, each count grows by one if that side had a street and no
					// further entry follows. For example, numLefts 2 with hasLeft true and
					// SecondType None gives 3.
					nextState = new TurnEventBuilder(Context, numLefts + ((!hasLeft || description.SecondType == IntersectionType.int_IntersectionEntry) ? 0 : 1), numRights + ((!hasRight || description.SecondType == IntersectionType.int_IntersectionEntry) ? 0 : 1), confidentAboutNumLefts, confidentAboutNumRights, leftStreetName, rightStreetName);
				}
				// A waypoint only gets a note and keeps this state. A real stop appends an
				// ArrivalMovementEvent and then an ArriveEvent, leaves drivingEvent at the
				// ArriveEvent, and starts departure.
				if (description.Type == IntersectionType.int_EndPoint && directions.CheckIsNextStop(description.Intersection))
				{
					UpdateDrivingEvent(ref drivingEvent, description, directions);
					if (description.IsWaypoint)
					{
						description.AddNote(new WayPointEvent(description, directions));
						return this;
					}
					ArrivalMovementEvent arrivalMovementEvent = new ArrivalMovementEvent(description, directions);
					arrivalMovementEvent.interDesc = description;
					if (drivingEvent != null)
					{
						drivingEvent.next = arrivalMovementEvent;
					}
					drivingEvent = arrivalMovementEvent;
					drivingEvent.next = new ArriveEvent(description, directions);
					drivingEvent = drivingEvent.next;
					return new DepartureState(Context);
				}
				if (description.SecondType == IntersectionType.int_None || description.SecondType == description.Type)
				{
					UpdateDrivingEvent(ref drivingEvent, description, directions);
					bool compareResult;
					// A name-change note is added only when driving straight through and
					// CompareLinkNames reports a difference between the entry's inbound names and
					// the exit's outbound names.
					if (!turnLeft && !turnRight && description.CompareLinkNames(entryDescription.InboundStreet, entryDescription.InboundLink, entryDescription.EnterStreetName, description.OutboundStreet, description.OutboundLink, description.ExitStreetName, out compareResult))
					{
						drivingEvent.AddNote(new NameChangeNoteEvent(description, drivingEvent.directions));
					}
					return nextState;
				}
				// A description with a second type is passed on to the next state. Its type is
				// shoved first and restored afterwards with the saved value, so the caller sees it
				// unchanged.
				IntersectionType shovedType = description.ShoveType();
				nextState = nextState.Process(description, ref drivingEvent, directions);
				description.UnshoveType(shovedType);
				return nextState;
			case IntersectionType.int_InsideIntersection:
				insideCount++;
				// Inside descriptions inherit turn flags the same way exits do, then apply the
				// same cancellation rule.
				if ((description.last.Type == IntersectionType.int_IntersectionEntry || description.last.Type == IntersectionType.int_InsideIntersection) && !description.TurnLeft && !description.TurnRight)
				{
					description.TurnLeft = description.last.TurnLeft;
					description.TurnRight = description.last.TurnRight;
				}
				if (description.TurnLeft)
				{
					if (turnRight)
					{
						turnRight = false;
					}
					else
					{
						turnLeft = true;
					}
				}
				else if (description.TurnRight)
				{
					if (turnLeft)
					{
						turnLeft = false;
					}
					else
					{
						turnRight = true;
					}
				}
				UpdateDrivingEvent(ref drivingEvent, description, directions);
				return this;
			case IntersectionType.int_Continue:
				UpdateDrivingEvent(ref drivingEvent, description, directions);
				return this;
			default:
				// Any type not listed falls back to CreateDefaultState.
				return CreateDefaultState(description, Context);
			}
		}
	}
}

namespace Zennetia.SyraLor.IO
{
    [Unobfuscated]
    static class ByteString
    {
        [Unobfuscated]
        public static byte[] Trim(byte[] toTrim)
        {
            // The result is re-encoded from the decoded text. Invalid UTF-8 input is replaced
            // during decoding, so the output bytes can differ beyond the trimmed whitespace.
            return Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(toTrim, 0, toTrim.Length).Trim());
        }

        [Unobfuscated]
        public static bool StartsWith(byte[] str, byte[] startswith)
        {
            // Compares decoded strings with string.StartsWith(string), which is culture-sensitive
            // rather than a byte comparison.
            return Encoding.UTF8.GetString(str, 0, str.Length).StartsWith(Encoding.UTF8.GetString(startswith, 0, startswith.Length));
        }

        [Unobfuscated]
        public static byte[] Substring(byte[] str, int index)
        {
            // index counts bytes and may equal str.Length, which gives an empty array; a value
            // past either end throws.
            byte[] buf = new byte[str.Length - index];
            Array.Copy(str, index, buf, 0, str.Length - index);
            return buf;
        }

        [Unobfuscated]
        public static byte[] Substring(byte[] str, int offset, int length)
        {
            // offset and length count bytes, not characters, so a cut can split a multi-byte UTF-8
            // sequence.
            byte[] buf = new byte[length];
            Array.Copy(str, offset, buf, 0, length);
            return buf;
        }
    }
}
