/*
 * Walks a computed route link by link, classifies the intersection at the end of each link into an
 * IntersectionDescription (continue, ramp, roundabout, T, Y split or join, U-turn, ferry and so
 * on), and turns the resulting driving events into Movement and Note objects appended to a shared
 * instruction list. The constructor seeds a departure description and converts the departure
 * event. Each Build call then describes one intersection, advances one link, runs the description
 * through the DirectionState chain and converts every event that chain has finished. Descriptions
 * are cached per IntersectionAppearance in calculator.InterDescs, so a builder created while that
 * cache already exists can reuse matching entries instead of recomputing them. Turn legality and
 * traffic-crossing checks record penalties in a TurnPenaltyBuilder, which PassesTurnRules later
 * hands back to the calculator.
 */
using System;

namespace Support
{
	/// <summary>
	/// Holds the per-route walking state. Build must be called repeatedly until it returns false.
	/// Resolve and PassesTurnRules are meaningful only after that point.
	/// </summary>
	internal class IntersectionBuilder
	{
		private const int NUM_SHORT_HEADING_RTS = 10;
		/// <summary>
		/// Heading-difference tolerance used in AssignOtherLinks. A side link within this much of
		/// straight back along the inbound link is dropped. One within this much of the outbound
		/// heading is not recorded as an other link. A heading above it counts as a right-hand
		/// branch.
		/// </summary>
		private const double CP_SHORT_RT_HEADING_THRESHOLD = 0.6;
		/// <summary>
		/// The link currently being driven. It becomes null once Advance moves past the last link,
		/// which is what IsEndOfRoute tests.
		/// </summary>
		private Zennetia.SyraLor.Routing.DirectionLink currentLink;
		private Zennetia.SyraLor.Routing.IntersectionAppearance currentAppearance;
		/// <summary>
		/// The appearance at the far end of currentLink, picked by ResolveNextAppearance. Advance
		/// copies it into currentAppearance.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionAppearance nextAppearance;
		/// <summary>
		/// Fixed departure description built in the constructor; every later description chains
		/// back to it through previousDescription.
		/// </summary>
		private readonly Zennetia.SyraLor.Routing.IntersectionDescription departureDescription;
		private Zennetia.SyraLor.Routing.IntersectionDescription currentDescription;
		/// <summary>
		/// The description before currentDescription. New descriptions are constructed on top of
		/// it, and its inbound link supplies the starting time for the Time difference.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionDescription previousDescription;
		/// <summary>
		/// From and to appearances are set by the caller and used only by Resolve when it hands a
		/// U-turn to the calculator.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionAppearance fromAppearance;
		private Zennetia.SyraLor.Routing.IntersectionAppearance toAppearance;
		/// <summary>
		/// Street links touching the intersection at the end of currentLink. LoadLinks fills this
		/// together with the set touching the far end of NextLink.
		/// </summary>
		private System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink> currentLinks;
		/// <summary>
		/// Street links touching the far end of NextLink. DescribeIntersection moves this list into
		/// currentLinks on the next step, so one query serves two consecutive intersections.
		/// </summary>
		private System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink> nextLinks;
		/// <summary>
		/// True when this builder created InterDescs itself. Every entry is then fresh, so
		/// TryReuseDescription never looks anything up.
		/// </summary>
		private readonly bool createdDescriptions;
		private readonly IRouteCalculator2 calculator;
		/// <summary>
		/// Guards Resolve so that ResolveUTurn runs at most once per builder.
		/// </summary>
		private bool resolved;
		/// <summary>
		/// Current node of the direction state machine. Process returns the next state and may move
		/// the event reference it is given further along the event chain.
		/// </summary>
		private DirectionState directionState;
		/// <summary>
		/// First driving event not yet converted into instructions. ConvertNextEvent moves it along
		/// the next chain.
		/// </summary>
		private Zennetia.SyraLor.Routing.DrivingEvent currentEvent;
		/// <summary>
		/// Caller-owned list that receives Movement and Note objects in route order.
		/// ConvertNextEvent also scans it backwards to find the previous Movement.
		/// </summary>
		private System.Collections.ArrayList instructions;
		/// <summary>
		/// Description whose outbound link starts the next distance measurement. ConvertNextEvent
		/// moves it forward after each movement event.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionDescription lastMovementDescription;
		private double tollwayDistance;
		/// <summary>
		/// Description recorded by the latest TollwayBeginsNoteEvent. A TollwayEndsNoteEvent
		/// measures its distance from this description's outbound link.
		/// </summary>
		private Zennetia.SyraLor.Routing.IntersectionDescription tollwayStartDescription;
		private TurnPenaltyBuilder penaltyBuilder;
		private Zennetia.SyraLor.Routing.Directions directions;
		private bool turnRulesChecked;
		private bool isIllegal;
		/// <summary>
		/// When set, Build converts events even if convertEvents is false.
		/// </summary>
		private bool mustSucceed;
		/// <summary>
		/// Scratch buffer filled by RoutingNativeBridge.QueryLinkInfo with x,y pairs: vertex k sits
		/// at indices 2k and 2k+1. GetLinkEndpoints, AdjustHeading, the bypass check and
		/// AssignOtherLinks all overwrite it, so indices must be read before the next query.
		/// </summary>
		private readonly uint[] linkVertices = new uint[4096];
		private bool convertEvents = true;
		/// <summary>
		/// Target street of the last converted movement. A name-change note naming the same street
		/// is dropped, because it would repeat the movement.
		/// </summary>
		private String lastTargetStreet = "";

		/// <summary>
		/// Builds the departure description from the first link, registers it in a new InterDescs
		/// cache when none exists, then processes it through DepartureState. The steps are ordered
		/// because AddNotes needs the departure event and the state machine, and the conversion
		/// loop needs lastMovementDescription set.
		/// </summary>
		public IntersectionBuilder(IRouteCalculator2 calculator, Zennetia.SyraLor.Routing.DirectionLink firstLink, System.Collections.ArrayList instructions, Zennetia.SyraLor.Routing.Directions directions, System.TimeSpan elapsed)
		{
			currentLink = firstLink;
			this.calculator = calculator;
			currentAppearance = directions.StartAppearance;
			this.directions = directions;
			this.instructions = instructions;
			// The departure description has no predecessor. Its exit distance and heading come
			// from the first link, with distance measured in radians like every other distance
			// here.
			previousDescription = new Zennetia.SyraLor.Routing.IntersectionDescription(null, currentAppearance);
			previousDescription.ExitDistance = currentLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
			previousDescription.ExitHeading = (float)currentLink.Heading;
			previousDescription.outbound = currentLink;
			previousDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Departure;
			previousDescription.Time = 0;
			departureDescription = currentDescription = previousDescription;
			penaltyBuilder = new TurnPenaltyBuilder(calculator.Strategy);
			createdDescriptions = false;
			// Only a builder that finds no cache creates one and seeds it with the departure
			// appearance. That builder also marks createdDescriptions, which turns reuse off.
			if (calculator.InterDescs == null)
			{
				calculator.InterDescs = new System.Collections.Generic.Dictionary<Zennetia.SyraLor.Routing.IntersectionAppearance, Zennetia.SyraLor.Routing.IntersectionDescription>();
				calculator.InterDescs.Add(currentAppearance, previousDescription);
				createdDescriptions = true;
			}
			directionState = new DepartureState(penaltyBuilder);
			currentEvent = new Zennetia.SyraLor.Routing.DepartEvent(DepartureDescription, Directions);
			// drivingEvent starts equal to currentEvent. After AddNotes it points at the event the
			// state machine has reached, and every event before it is ready to convert.
			Zennetia.SyraLor.Routing.DrivingEvent drivingEvent = currentEvent;
			AddNotes(DepartureDescription, ref drivingEvent);
			IsIllegal = false;
			// Tollway and movement distances both start at the departure description until later
			// events move them.
			tollwayStartDescription = currentEvent.inter;
			lastMovementDescription = currentEvent.inter;
			// Converts events one at a time until currentEvent catches up with the event the state
			// machine stopped on. If AddNotes did not move drivingEvent, nothing is converted yet.
			while (currentEvent != drivingEvent)
			{
				ConvertNextEvent();
			}
		}

		/// <summary>
		/// Largest widest-turn angle, in degrees, for IsRampYSplit to report a ramp Y split.
		/// </summary>
		private static double YSplitMaxAngle = 45;
		/// <summary>
		/// Smallest widest-turn angle, in degrees, for IsRampYJoin to report a ramp Y join.
		/// </summary>
		private static double YJoinMinAngle = 135;

		public Zennetia.SyraLor.Routing.DirectionLink NextLink
		{
			get
			{
				// Null when currentLink is the last link of the route. Many checks below test for
				// that, or rely on the route not having ended yet.
				return currentLink.Next;
			}
		}

		public Zennetia.SyraLor.Routing.IntersectionDescription DepartureDescription
		{
			get
			{
				return departureDescription;
			}
		}

		public Zennetia.SyraLor.Routing.IntersectionDescription CurrentDescription
		{
			get
			{
				return currentDescription;
			}
		}

		internal Zennetia.SyraLor.Routing.IntersectionAppearance FromAppearance
		{
			get
			{
				return fromAppearance;
			}
			set
			{
				fromAppearance = value;
			}
		}

		internal Zennetia.SyraLor.Routing.IntersectionAppearance ToAppearance
		{
			get
			{
				return toAppearance;
			}
			set
			{
				toAppearance = value;
			}
		}

		public void Resolve()
		{
			Resolve(new Zennetia.SyraLor.Concurrency.CancellationToken());
		}

		/// <summary>
		/// Runs the calculator's U-turn resolution once, and only after Build has consumed every
		/// link. A null token is replaced by a new one before the call.
		/// </summary>
		public void Resolve(Zennetia.SyraLor.Concurrency.CancellationToken token)
		{
			if (!resolved && IsEndOfRoute)
			{
				calculator.ResolveUTurn(fromAppearance, toAppearance, token ?? new Zennetia.SyraLor.Concurrency.CancellationToken());
				resolved = true;
			}
		}

		/// <summary>
		/// First lets the state machine consume the description, which may move drivingEvent
		/// forward. Then it attaches the description's notes to whichever event drivingEvent now
		/// points at.
		/// </summary>
		private void AddNotes(Zennetia.SyraLor.Routing.IntersectionDescription description, ref Zennetia.SyraLor.Routing.DrivingEvent drivingEvent)
		{
			directionState = directionState.Process(description, ref drivingEvent, Directions);
			foreach (Zennetia.SyraLor.Routing.DrivingNoteEvent drivingNote in description.GetNotes())
			{
				drivingEvent.AddNote(drivingNote);
			}
		}

		/// <summary>
		/// Turns currentEvent into instructions and advances currentEvent by one. Movement events
		/// get a distance, a gap Time and a Duration. Arrive events get a distance. The event's
		/// notes are then turned into Note instructions, with some dropped and some given
		/// distances.
		/// </summary>
		private void ConvertNextEvent()
		{
			Zennetia.SyraLor.Routing.DrivingEvent drivingEvent = currentEvent;
			if (drivingEvent is Zennetia.SyraLor.Routing.MovementEvent)
			{
				// Distance runs from the outbound link of the last movement's description up to,
				// but not including, endLink.
				Zennetia.SyraLor.Routing.DirectionLink directionLink = lastMovementDescription.outbound;
				Zennetia.SyraLor.Routing.DirectionLink endLink = drivingEvent.inter.outbound;
				// When the current description is an intersection exit, the walk back through
				// earlier descriptions ends the measurement at the nearest endpoint or
				// intersection entry. If that entry is followed by a waypoint, the measurement
				// ends at the waypoint's outbound link instead.
				if (CurrentDescription.Type == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionExit)
				{
					for (Zennetia.SyraLor.Routing.IntersectionDescription description = CurrentDescription.last; description != null; description = description.last)
					{
						if (description.Type == Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint || description.SecondType == Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint)
						{
							endLink = description.outbound;
							break;
						}
						if (description.Type == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry || description.SecondType == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry)
						{
							endLink = description.outbound;
							if (!description.next.IsWaypoint)
							{
								break;
							}
							endLink = description.next.outbound;
							break;
						}
					}
				}

				double distance = 0;
				// Sums link lengths in radians along Next. For example, three links of 0.0002 each
				// before endLink give a distance of 0.0006.
				while (directionLink != endLink)
				{
					distance += directionLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
					directionLink = directionLink.Next;
				}
				// An arrival movement also counts endLink itself in two cases: when endLink starts
				// at a real, non-stop intersection, or when it ends at a StopIntersection and is
				// not a WayPointLink.
				if (drivingEvent is Zennetia.SyraLor.Routing.ArrivalMovementEvent)
				{
					if (directionLink.m_From.Inter.isRealIntersection && !(directionLink.m_From.Inter is Zennetia.SyraLor.Routing.StopIntersection) || directionLink.m_To.Inter is Zennetia.SyraLor.Routing.StopIntersection && !(directionLink is Zennetia.SyraLor.Routing.WayPointLink))
					{
						distance += directionLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
					}
				}

				drivingEvent.distance = distance;
				lastMovementDescription = drivingEvent.inter;
				// After an intersection exit, the next measurement restarts from the matching
				// intersection entry rather than from this event's description.
				if (CurrentDescription.Type == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionExit)
				{
					for (Zennetia.SyraLor.Routing.IntersectionDescription description = CurrentDescription.last; description != null; description = description.last)
					{
						if (description.Type == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry || description.SecondType == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry)
						{
							lastMovementDescription = description;
							break;
						}
					}
				}

				Zennetia.SyraLor.Routing.Movement movement = (drivingEvent as Zennetia.SyraLor.Routing.MovementEvent).CreateMovement();
				lastTargetStreet = drivingEvent.TargetStreet;
				int i;
				// Scans the instruction list backwards to find the most recent Movement. The empty
				// loop body is intended: the loop only moves i.
				for (i = instructions.Count - 1; i >= 0 && !(instructions[i] is Zennetia.SyraLor.Routing.Movement); i--)
				{
				}

				if (i >= 0)
				{
					Zennetia.SyraLor.Routing.Direction previous = (Zennetia.SyraLor.Routing.Direction)instructions[i];
					// Time is the cost-time gap between the previous movement's end and this
					// movement's begin, scaled by 0.01. For example, 12000 and 12500 give 5.0. A
					// negative gap leaves Time unchanged.
					if (movement.BeginAppearance.Cost.Time >= previous.EndAppearance.Cost.Time)
					{
						drivingEvent.Time = (movement.BeginAppearance.Cost.Time - previous.EndAppearance.Cost.Time) * 0.01;
					}
				}

				// Duration is this movement's own end-minus-begin cost time, scaled by 0.01. It is
				// set only when the difference is not negative.
				if (movement.EndAppearance.Cost.Time >= movement.BeginAppearance.Cost.Time)
				{
					drivingEvent.Duration = (movement.EndAppearance.Cost.Time - movement.BeginAppearance.Cost.Time) * 0.01;
				}

				instructions.Add(movement);
				lastTargetStreet = drivingEvent.TargetStreet;
			}
			else if (drivingEvent is Zennetia.SyraLor.Routing.ArriveEvent)
			{
				// An arrive event's distance runs from the last movement's outbound link up to the
				// event's own outbound link.
				Zennetia.SyraLor.Routing.DirectionLink directionLink = lastMovementDescription.outbound;
				double distance = 0;
				while (directionLink != drivingEvent.inter.outbound)
				{
					distance += directionLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
					directionLink = directionLink.Next;
				}
				drivingEvent.distance = distance;
			}

			// Every note becomes a Note instruction except one kind: a name change whose target
			// street is blank, or equal to the last movement's target street, is skipped. Tollway
			// and freeway notes get distances computed here before the Note is added.
			if (drivingEvent.GetNotes() != null)
			{
				foreach (object current in drivingEvent.GetNotes())
				{
					Zennetia.SyraLor.Routing.Note note = (current as Zennetia.SyraLor.Routing.DrivingNoteEvent).CreateNote(directions);
					if (current is Zennetia.SyraLor.Routing.NameChangeNoteEvent)
					{
						Zennetia.SyraLor.Routing.NameChangeNoteEvent nameChangeNoteEvent = current as Zennetia.SyraLor.Routing.NameChangeNoteEvent;
						if (nameChangeNoteEvent.TargetStreet == null || nameChangeNoteEvent.TargetStreet.Trim().Length == 0)
						{
							continue;
						}

						if (nameChangeNoteEvent.TargetStreet == lastTargetStreet)
						{
							continue;
						}
					}
					else if (current is Zennetia.SyraLor.Routing.TollwayBeginsNoteEvent)
					{
						// Remembers where the tollway started, so that a later end note can
						// measure the stretch.
						tollwayStartDescription = (current as Zennetia.SyraLor.Routing.TollwayBeginsNoteEvent).inter;
					}
					else if (current is Zennetia.SyraLor.Routing.TollwayEndsNoteEvent)
					{
						Zennetia.SyraLor.Routing.TollwayEndsNoteEvent tollwayEndsNoteEvent = current as Zennetia.SyraLor.Routing.TollwayEndsNoteEvent;
						Zennetia.SyraLor.Routing.IntersectionDescription endDescription = tollwayEndsNoteEvent.inter;
						// Tollway length is the sum of link lengths from the start description's
						// outbound link up to the end description's outbound link.
						tollwayDistance = 0;
						Zennetia.SyraLor.Routing.DirectionLink directionLink = tollwayStartDescription.outbound;
						while (directionLink != endDescription.outbound)
						{
							tollwayDistance += directionLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
							directionLink = directionLink.Next;
						}

						tollwayEndsNoteEvent.NoteDistance = tollwayDistance;
					}
					else if (current is Zennetia.SyraLor.Routing.FreewayEndsNoteEvent)
					{
						Zennetia.SyraLor.Routing.FreewayEndsNoteEvent freewayEndsNoteEvent = current as Zennetia.SyraLor.Routing.FreewayEndsNoteEvent;
						Zennetia.SyraLor.Routing.IntersectionDescription endDescription = freewayEndsNoteEvent.inter;
						// Walks backwards from the description before the freeway end. Starting
						// from that description's outbound link, it adds each earlier outbound
						// link until it reaches the location of the latest MovementEvent before
						// this event. It stops early at a description that enters a freeway.
						Zennetia.SyraLor.Routing.IntersectionDescription historyDescription = endDescription.last;
						Zennetia.SyraLor.Routing.DrivingEvent previousMovement = drivingEvent.prev;
						// Skips non-movement events to find the closest earlier MovementEvent. Its
						// location bounds the backward walk.
						while (!(previousMovement is Zennetia.SyraLor.Routing.MovementEvent))
						{
							previousMovement = previousMovement.prev;
						}
						double noteDistance = historyDescription.outbound.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
						// When the freeway ends right at that movement's location, only the first
						// outbound link is counted.
						if (endDescription.loc != previousMovement.location)
						{
							while (historyDescription.loc != previousMovement.location)
							{
								if (historyDescription.EnterStreetFreeway)
								{
									break;
								}
								historyDescription = historyDescription.last;
								noteDistance += historyDescription.outbound.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
							}
						}

						freewayEndsNoteEvent.NoteDistance = noteDistance;
					}

					instructions.Add(note);
				}
			}

			// Advances to the next event; null once the chain is exhausted.
			currentEvent = drivingEvent.next;
		}

		public Zennetia.SyraLor.Routing.Directions Directions
		{
			get
			{
				return directions;
			}
		}

		public bool IsEndOfRoute
		{
			get
			{
				// True once Advance has moved past the final link.
				return currentLink == null;
			}
		}

		/// <summary>
		/// Sticky flag. Build sets it whenever a description is marked illegal and never clears it.
		/// </summary>
		internal bool IsIllegal
		{
			get
			{
				return isIllegal;
			}
			set
			{
				isIllegal = value;
			}
		}

		public bool MustSucceed
		{
			get
			{
				return mustSucceed;
			}
			set
			{
				mustSucceed = value;
			}
		}

		/// <summary>
		/// One step of the walk. It classifies the intersection at the end of currentLink,
		/// advances, then feeds the new description through the state machine and converts finished
		/// events. Returns true while links remain, so the caller loops until it returns false.
		/// </summary>
		public bool Build()
		{
			if (!IsEndOfRoute)
			{
				DescribeIntersection();
				Advance();
				// IsIllegal is checked both before and after AddNotes, because processing notes
				// can mark the description illegal.
				if (CurrentDescription.IsIllegal)
				{
					IsIllegal = true;
				}

				if (convertEvents || MustSucceed)
				{
					Zennetia.SyraLor.Routing.DrivingEvent drivingEvent = currentEvent;
					AddNotes(CurrentDescription, ref drivingEvent);
					if (CurrentDescription.IsIllegal)
					{
						IsIllegal = true;
					}

					while (currentEvent != drivingEvent)
					{
						ConvertNextEvent();
					}

					// After the last link, every remaining event is converted, including any the
					// state machine left open.
					if (currentLink == null)
					{
						while (currentEvent != null)
						{
							ConvertNextEvent();
						}

						// The cache is cleared only for a legal route. An illegal route keeps its
						// descriptions in InterDescs, where a later builder can reuse them.
						if (!IsIllegal)
						{
							calculator.InterDescs.Clear();
						}
					}
				}
			}

			return !IsEndOfRoute;
		}

		/// <summary>
		/// Applies at most one kind of penalty, checked in order. First, an illegal turn gets a
		/// restriction, unless it is a U-turn the strategy allows. Next comes a traffic-crossing
		/// penalty. Last, for an illegal U-turn that was allowed, a U-turn penalty when the
		/// strategy sets one. Each penalty also marks the description illegal.
		/// </summary>
		private void ApplyTurnPenalties()
		{
			bool isUTurn;
			if (IsIllegalTurn(out isUTurn))
			{
				// isUTurn can be true only when IsIllegalTurn found the turn illegal. With
				// AllowUTurns set, an illegal U-turn therefore falls through to the crossing check
				// and then to the U-turn penalty below.
				if (!isUTurn || (isUTurn && !penaltyBuilder.strategy.AllowUTurns))
				{
					penaltyBuilder.AddUTurnRestriction(currentLink, NextLink);
					currentDescription.IsIllegal = true;
					return;
				}
			}

			if (IsPenalizedCrossing())
			{
				penaltyBuilder.AddCrossingPenalty(currentLink, NextLink);
				currentDescription.IsIllegal = true;
				return;
			}

			if (isUTurn && penaltyBuilder.strategy.InternalUTurnPenaltyCentiseconds != 0)
			{
				bool penaltyAdded = penaltyBuilder.TryAddUTurnPenalty(currentLink, NextLink);
				// Marks the description illegal only if the penalty builder actually added the
				// penalty.
				currentDescription.IsIllegal |= penaltyAdded;
			}
		}

		/// <summary>
		/// previousDescription must be captured before anything else changes. currentLink is
		/// assigned last because NextLink reads currentLink.Next.
		/// </summary>
		private void Advance()
		{
			previousDescription = currentDescription;
			currentAppearance = nextAppearance;
			currentLink = NextLink;
		}

		/// <summary>
		/// Looks up a cached description for nextAppearance. It is reused only when all of these
		/// hold: inbound and outbound street and link numbers match, neither link is a
		/// WayPointLink, and both intersections are real. A reused entry is relinked onto
		/// previousDescription, gets fresh link references and has IsIllegal cleared. A mismatched
		/// entry is removed.
		/// </summary>
		private bool TryReuseDescription(Zennetia.SyraLor.FeatureInfo inboundStreet, ushort inboundLinkNo, Zennetia.SyraLor.FeatureInfo outboundStreet, ushort outboundLinkNo)
		{
			// TryGetValue writes currentDescription even on a miss, leaving it null.
			// DescribeIntersection replaces it immediately whenever this returns false.
			if (!createdDescriptions && !nextAppearance.Inter.IsEndPoint && calculator.InterDescs.TryGetValue(nextAppearance, out currentDescription))
			{
				if (currentDescription.InboundStreet == inboundStreet && currentDescription.InboundLink == inboundLinkNo && currentDescription.OutboundStreet == outboundStreet && currentDescription.OutboundLink == outboundLinkNo && !(currentDescription.outbound is Zennetia.SyraLor.Routing.WayPointLink) && !(currentDescription.inbound is Zennetia.SyraLor.Routing.WayPointLink) && currentDescription.IntersectionAppearance.Inter.isRealIntersection && nextAppearance.Inter.isRealIntersection)
				{
					currentDescription.ReLink(previousDescription);
					currentDescription.inbound = currentLink;
					currentDescription.outbound = NextLink;
					currentDescription.IsIllegal = false;
					return true;
				}
				calculator.InterDescs.Remove(nextAppearance);
			}

			return false;
		}

		/// <summary>
		/// Picks the appearance used for the coming intersection. Stepping onto a waypoint link, or
		/// having no next link, uses currentLink's end appearance. Otherwise it uses NextLink's
		/// start appearance.
		/// </summary>
		private void ResolveNextAppearance()
		{
			if (NextLink is Zennetia.SyraLor.Routing.WayPointLink && !(currentLink is Zennetia.SyraLor.Routing.WayPointLink))
			{
				nextAppearance = currentLink.m_To;
			}
			else if (NextLink != null && !(NextLink is Zennetia.SyraLor.Routing.WayPointLink))
			{
				nextAppearance = NextLink.m_From;
			}
			else
			{
				nextAppearance = currentLink.m_To;
			}
		}

		/// <summary>
		/// Runs one map query over the box spanning the coming intersection and the far end of
		/// NextLink. It sorts links whose first or last point matches either location into the two
		/// lists, without duplicates. A link can land in both lists. NextLink must not be null
		/// here.
		/// </summary>
		private void LoadLinks()
		{
			Zennetia.SyraLor.StreetLink[] links = Zennetia.SyraLor.DataQuery.QueryLinks(new Zennetia.SyraLor.BoundingBox(new Zennetia.SyraLor.LatLon[]
			{
				nextAppearance.Inter.Location.WithNoOverlay,
				NextLink.LastPoint.WithNoOverlay
			}));
			currentLinks = new System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink>();
			nextLinks = new System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink>();
			for (int i = 0; i < links.Length; i++)
			{
				if (links[i].Points[0].EqualsNoOverlay(nextAppearance.Inter.Location) || links[i].Points[links[i].Points.Length - 1].EqualsNoOverlay(nextAppearance.Inter.Location))
				{
					if (!currentLinks.Contains((Zennetia.SyraLor.LocalStreetLink)links[i]))
					{
						currentLinks.Add((Zennetia.SyraLor.LocalStreetLink)links[i]);
					}
				}

				if (links[i].Points[0].EqualsNoOverlay(NextLink.LastPoint) || links[i].Points[links[i].Points.Length - 1].EqualsNoOverlay(NextLink.LastPoint))
				{
					if (!nextLinks.Contains((Zennetia.SyraLor.LocalStreetLink)links[i]))
					{
						nextLinks.Add((Zennetia.SyraLor.LocalStreetLink)links[i]);
					}
				}
			}
		}

		/// <summary>
		/// After a reuse, the turn legality is checked again, because TryReuseDescription cleared
		/// IsIllegal. The check needs currentLinks, so they are loaded on demand.
		/// </summary>
		private bool ReuseExistingDescription(Zennetia.SyraLor.FeatureInfo inboundStreet, ushort inboundLinkNo, Zennetia.SyraLor.FeatureInfo outboundStreet, ushort outboundLinkNo)
		{
			bool reused = false;
			if (!nextAppearance.Inter.IsEndPoint && TryReuseDescription(inboundStreet, inboundLinkNo, outboundStreet, outboundLinkNo))
			{
				reused = true;
				if (currentLinks == null)
				{
					LoadLinks();
				}

				if (!(currentLink is Zennetia.SyraLor.Routing.WayPointLink) && nextAppearance.Inter.isRealIntersection && !(NextLink.m_To.Inter is Zennetia.SyraLor.Routing.StopIntersection))
				{
					Zennetia.SyraLor.LocalStreetLink inboundStreetLink = Zennetia.SyraLor.LocalStreetLink.GetStreetLink(currentLink.Street, currentLink.LinkNo);
					Zennetia.SyraLor.LocalStreetLink outboundStreetLink = Zennetia.SyraLor.LocalStreetLink.GetStreetLink(NextLink.Street, NextLink.LinkNo);
					bool isUTurn;
					// The restriction check runs only at a real intersection with more than one
					// link, when the previous description is not at a StopIntersection and
					// LegalTurn rejects the turn.
					if (nextAppearance.Inter.isRealIntersection && !(previousDescription.IntersectionAppearance.Inter is Zennetia.SyraLor.Routing.StopIntersection) && nextAppearance.Inter.NumLinks > 1 && !inboundStreetLink.LegalTurn(currentLinks, outboundStreetLink, nextAppearance.Inter, currentLink.m_Address.Country, out isUTurn))
					{
						if (nextAppearance.Inter.NumLinks > 1)
						{
							currentDescription.IsIllegal = true;
						}
						else
						{
							reused = false;
						}
					}
				}
			}

			return reused;
		}

		/// <summary>
		/// Reports whether the route leaves its highway. It returns false as soon as some inbound
		/// name with a nonzero HighwayType has an outbound name with the same HighwayType and Name.
		/// Missing addresses or name lists leave the default true.
		/// </summary>
		private bool ChangesHighway()
		{
			bool changes = true;
			if (currentLink.m_Address != null && NextLink.m_Address != null && currentLink.m_Address.Names != null && NextLink.m_Address.Names != null)
			{
				foreach (Zennetia.SyraLor.AddressEx.NameDesc inboundName in currentLink.m_Address.Names)
				{
					if (inboundName.HighwayType != 0)
					{
						foreach (Zennetia.SyraLor.AddressEx.NameDesc outboundName in NextLink.m_Address.Names)
						{
							if (inboundName.HighwayType == outboundName.HighwayType && inboundName.Name == outboundName.Name)
							{
								changes = false;
								break;
							}
						}

						if (!changes)
						{
							break;
						}
					}
				}
			}

			return changes;
		}

		/// <summary>
		/// A zero crossing penalty in the strategy turns the check off. Otherwise a crossing
		/// instruction is penalized, unless the strategy exempts crossings at signals and a signal
		/// is found.
		/// </summary>
		private bool IsPenalizedCrossing()
		{
			if (penaltyBuilder.strategy.InternalCrossingTurnPenaltyCentiseconds == 0)
			{
				return false;
			}

			bool crosses = currentDescription.InstructionCrossesTraffic();
			if (crosses && penaltyBuilder.strategy.CrossAtTrafficSignalsUnpenalized)
			{
				crosses = !HasTrafficSignal();
			}

			return crosses;
		}

		/// <summary>
		/// Checks the inbound street link, then every other link of the description, for a signal
		/// at the intersection. When currentLink is INTERINTER, it looks one link back and at that
		/// link's start intersection instead, and returns false when either is missing.
		/// </summary>
		private bool HasTrafficSignal()
		{
			Zennetia.SyraLor.Routing.DirectionLink directionLink = currentLink;
			Zennetia.SyraLor.Routing.Intersection intersection = nextAppearance.Inter;
			if (currentLink.Flags.INTERINTER)
			{
				directionLink = currentLink.Prev;
				intersection = currentLink.m_From.Inter;
				if (directionLink == null || intersection == null)
				{
					return false;
				}
			}

			Zennetia.SyraLor.StreetLink streetLink = directionLink.GetStreetLink();
			if (HasSignalAt(streetLink, intersection))
			{
				return true;
			}

			foreach (Zennetia.SyraLor.StreetLink otherLink in currentDescription.OtherLinks)
			{
				if (HasSignalAt(otherLink, intersection))
				{
					return true;
				}
			}

			return false;
		}

		private bool HasSignalAt(Zennetia.SyraLor.StreetLink link, Zennetia.SyraLor.Routing.Intersection intersection)
		{
			if (link.FirstPoint == intersection.Location || link.LastPoint == intersection.Location)
			{
				if (link.ExtraData.TrafficSignal == Zennetia.SyraLor.TrafficSignalLocation.Both)
				{
					return true;
				}

				if (link.LastPoint == intersection.Location && link.ExtraData.TrafficSignal == Zennetia.SyraLor.TrafficSignalLocation.NonReference || link.FirstPoint == intersection.Location && link.ExtraData.TrafficSignal == Zennetia.SyraLor.TrafficSignalLocation.Reference)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Asks LegalTurn only when every one of these holds: currentLink is not a waypoint link;
		/// both the coming intersection and NextLink's end are real; NextLink does not end at a
		/// StopIntersection; the previous description is not at one; and the description has other
		/// links. In every other case, including a legal turn, both results are false.
		/// </summary>
		private bool IsIllegalTurn(out bool isUTurn)
		{
			if (!(currentLink is Zennetia.SyraLor.Routing.WayPointLink) && nextAppearance.Inter.isRealIntersection && !(NextLink.m_To.Inter is Zennetia.SyraLor.Routing.StopIntersection) && NextLink.m_To.Inter.isRealIntersection)
			{
				Zennetia.SyraLor.LocalStreetLink inboundStreetLink = Zennetia.SyraLor.LocalStreetLink.GetStreetLink(currentLink.Street, currentLink.LinkNo);
				Zennetia.SyraLor.LocalStreetLink outboundStreetLink = Zennetia.SyraLor.LocalStreetLink.GetStreetLink(NextLink.Street, NextLink.LinkNo);
				if (nextAppearance.Inter.isRealIntersection && !(previousDescription.IntersectionAppearance.Inter is Zennetia.SyraLor.Routing.StopIntersection) && currentDescription.OtherLinks.Count > 0 && !inboundStreetLink.LegalTurn(currentLinks, outboundStreetLink, nextAppearance.Inter, currentLink.m_Address.Country, out isUTurn))
				{
					return true;
				}
			}

			isUTurn = false;
			return false;
		}

		/// <summary>
		/// Turn angle is the heading difference from the inbound link's final segment to the
		/// outbound link's first segment. The entry segment starts at the second-to-last point, or
		/// at index 0 when the link has two or fewer points. AdjustHeading may replace either
		/// heading.
		/// </summary>
		private double GetTurnAngle()
		{
			double exitHeading = NextLink.StartHeading;
			double entryHeading = currentLink.EndHeading;
			AdjustHeading(ref exitHeading, NextLink, NextLink.FirstPoint);
			AdjustHeading(ref entryHeading, currentLink, currentLink.points[currentLink.points.Length > 2 ? currentLink.points.Length - 2 : 0]);
			return Zennetia.SyraLor.MathUtil.HeadingDiff(entryHeading, exitHeading);
		}

		/// <summary>
		/// Builds or reuses the description of the intersection at the end of currentLink, then
		/// classifies it. Classification is one long first-match chain over link flags, names,
		/// angles and link counts. Early returns happen for reuse, endpoints, a plain continuation
		/// and an unremarkable three-link junction. Every other path ends in ApplyTurnPenalties.
		/// </summary>
		private void DescribeIntersection()
		{
			ResolveNextAppearance();
			// Links without a SourceLink get default street info and link number 0. The reuse
			// comparison then matches on those zero values.
			Zennetia.SyraLor.FeatureInfo inboundStreet = currentLink.SourceLink != null ? currentLink.Street : default(Zennetia.SyraLor.FeatureInfo);
			ushort inboundLinkNo = currentLink.SourceLink != null ? currentLink.LinkNo : (ushort)0;
			Zennetia.SyraLor.FeatureInfo outboundStreet = NextLink != null && !nextAppearance.Inter.IsEndPoint ? NextLink.Street : default(Zennetia.SyraLor.FeatureInfo);
			ushort outboundLinkNo = NextLink != null && !nextAppearance.Inter.IsEndPoint ? NextLink.LinkNo : (ushort)0;
			// The far-end links loaded on the previous step become this step's intersection links.
			// Clearing nextLinks forces LoadLinks to refill both lists when needed.
			currentLinks = nextLinks;
			nextLinks = null;
			if (ReuseExistingDescription(inboundStreet, inboundLinkNo, outboundStreet, outboundLinkNo))
			{
				return;
			}

			currentDescription = new Zennetia.SyraLor.Routing.IntersectionDescription(previousDescription, nextAppearance);
			// The new description replaces any cached one for this appearance.
			calculator.InterDescs[nextAppearance] = currentDescription;
			currentDescription.inbound = currentLink;
			currentDescription.outbound = NextLink;
			if (currentLink != null)
			{
				currentDescription.EnterStreetName = currentLink.Name;
			}

			if (NextLink != null)
			{
				currentDescription.ExitStreetName = NextLink.Name;
				if (NextLink.Address != null && !NextLink.OffStreet)
				{
					currentDescription.PrimaryExitStreetName = NextLink.Address.PrimaryName;
				}
			}

			// An endpoint only gets its type; headings, notes and penalties are skipped.
			if (nextAppearance.Inter.IsEndPoint)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_EndPoint;
				return;
			}

			currentDescription.EntryHeading = (float)currentLink.EndHeading;
			currentDescription.ExitHeading = (float)NextLink.StartHeading;
			currentDescription.ExitDistance = NextLink.Distance(Zennetia.SyraLor.DistanceUnit.RADIANS);
			currentDescription.InboundStreet = inboundStreet;
			currentDescription.InboundLink = inboundLinkNo;
			currentDescription.OutboundStreet = outboundStreet;
			currentDescription.OutboundLink = outboundLinkNo;
			currentDescription.Time = 0;
			// Time is the difference in link Time values divided by 100. For example, 4500 and
			// 3000 give 15. After a waypoint the whole currentLink.Time is used.
			if (previousDescription.inbound != null)
			{
				if (previousDescription.inbound is Zennetia.SyraLor.Routing.WayPointLink)
				{
					currentDescription.Time = currentLink.Time / 100.0;
				}
				else
				{
					currentDescription.Time = (currentLink.Time - previousDescription.inbound.Time) / 100.0;
				}
			}

			// A TOLLWAY flag switching on or off between the two links adds a tollway begins or
			// ends note. ConvertNextEvent later gives that note its distance.
			if (currentLink.Flags != null && NextLink.Flags != null)
			{
				if (!currentLink.Flags.TOLLWAY && NextLink.Flags.TOLLWAY)
				{
					currentDescription.AddNote(new Zennetia.SyraLor.Routing.TollwayBeginsNoteEvent(currentDescription, Directions));
				}

				if (currentLink.Flags.TOLLWAY && !NextLink.Flags.TOLLWAY)
				{
					currentDescription.AddNote(new Zennetia.SyraLor.Routing.TollwayEndsNoteEvent(currentDescription, Directions));
				}
			}

			// A region change adds a state-change note, but only when both regions are non-empty
			// and differ.
			if (currentLink.m_Address != null && NextLink.m_Address != null && currentLink.m_Address.Region != NextLink.m_Address.Region && !String.IsNullOrEmpty(NextLink.m_Address.Region) && !String.IsNullOrEmpty(currentLink.m_Address.Region))
			{
				currentDescription.AddNote(new Zennetia.SyraLor.Routing.StateChangesNoteEvent(nextAppearance.Inter.Location, NextLink.m_Address.Region, currentDescription, NextLink.m_Address.Country, Directions));
			}

			currentDescription.TurnAngle = GetTurnAngle();
			bool sameStreetName;
			// For two links with FUNC_CLASS below 4 and SPEED_CAT at most '2', moving onto an
			// off-street link, CompareLinkNames decides the name change. Otherwise the names are
			// compared as text.
			if (currentLink.Flags.FUNC_CLASS < 4 && NextLink.Flags.FUNC_CLASS < 4 && currentLink.Flags.SPEED_CAT <= '2' && NextLink.Flags.SPEED_CAT <= '2' && !currentLink.OffStreet && NextLink.OffStreet)
			{
				currentDescription.ChangesName = currentDescription.CompareLinkNames(currentDescription.InboundStreet, currentDescription.InboundLink, currentLink.name, currentDescription.OutboundStreet, currentDescription.OutboundLink, NextLink.name, out sameStreetName);
			}
			else
			{
				String inboundName = currentLink.name;
				String outboundName = NextLink.name;

				// Drops everything from the first " [" on. For example, "Main St [2]" becomes
				// "Main St". A " [" at position 0 is kept, because the test requires an index
				// above 0.
				if (!String.IsNullOrEmpty(inboundName) && inboundName.IndexOf(" [") > 0)
					inboundName = inboundName.Substring(0, inboundName.IndexOf(" ["));
				if (!String.IsNullOrEmpty(outboundName) && outboundName.IndexOf(" [") > 0)
					outboundName = outboundName.Substring(0, outboundName.IndexOf(" ["));

				String Str1LessPrefix = inboundName;
				String Str2LessPrefix = outboundName;

				// A two-character prefix is stripped only when exactly one of the two names has
				// it. Two prefixed names are compared as they are. Suffixes follow the same rule
				// below.
				if (!currentDescription.Prefixed(Str1LessPrefix) || !currentDescription.Prefixed(Str2LessPrefix))
				{
					if (currentDescription.Prefixed(Str1LessPrefix))
						Str1LessPrefix = Str1LessPrefix.Substring(2);

					if (currentDescription.Prefixed(Str2LessPrefix))
						Str2LessPrefix = Str2LessPrefix.Substring(2);
				}

				if (!currentDescription.Suffixed(Str1LessPrefix) || !currentDescription.Suffixed(Str2LessPrefix))
				{
					if (currentDescription.Suffixed(Str1LessPrefix))
						Str1LessPrefix = Str1LessPrefix.Substring(0, Str1LessPrefix.Length - 2);

					if (currentDescription.Suffixed(Str2LessPrefix))
						Str2LessPrefix = Str2LessPrefix.Substring(0, Str2LessPrefix.Length - 2);
				}

				// A name change needs the raw names, the trimmed names and the stripped names all
				// to differ.
				currentDescription.ChangesName = currentLink.name != NextLink.name && Str1LessPrefix != Str2LessPrefix && inboundName != outboundName;
			}

			// A turn between two off-street links that ComplexIntersection reports as an
			// off-street turn always counts as a name change.
			bool offStreetTurn = currentLink != null && NextLink != null && currentLink.OffStreet && NextLink.OffStreet && ComplexIntersection.IsOffStreetTurn(currentDescription.Intersection, NextLink, currentLink);
			if (offStreetTurn)
			{
				currentDescription.ChangesName = true;
			}

			if (currentLinks == null)
			{
				LoadLinks();
			}

			// Fills the description's side-link data and returns the number of links at the
			// intersection, which drives the rest of the classification.
			int linkCount = AssignOtherLinks(currentLinks, currentDescription, nextAppearance.Inter, currentLink, NextLink);
			// Shortcut to Continue when all of these hold: the name is unchanged and some name
			// exists; neither link is INTERINTER, MANEUVER or ROUNDABOUT; ROUTE_TYPE is not ' ';
			// the junction is not a three-link case whose single other link is CONTRACC or
			// INTERINTER; and a MULTIDIGIT link keeps RAMP and ROUTE_TYPE, has FUNC_CLASS up to 3
			// and turns under 90 degrees. This path skips turn penalties.
			if (!currentDescription.ChangesName)
			{
				if (!String.IsNullOrEmpty(NextLink.name) || !String.IsNullOrEmpty(currentLink.name))
				{
					if (!currentLink.Flags.INTERINTER && !NextLink.Flags.INTERINTER && !currentLink.Flags.MANEUVER && !NextLink.Flags.MANEUVER && !currentLink.Flags.ROUNDABOUT && !NextLink.Flags.ROUNDABOUT && currentLink.Flags.ROUTE_TYPE != ' ')
					{
						if (linkCount != 3 || !currentLink.Flags.CONTRACC || !NextLink.Flags.CONTRACC || currentDescription.OtherLinks.Count != 1 || !currentDescription.OtherLinks[0].Flags.CONTRACC)
						{
							if (linkCount != 3 || currentDescription.OtherLinks.Count != 1 || !currentDescription.OtherLinks[0].Flags.INTERINTER)
							{
								if (currentLink.Flags.MULTIDIGIT || NextLink.Flags.MULTIDIGIT)
								{
									if (currentLink.Flags.RAMP == NextLink.Flags.RAMP && NextLink.Flags.ROUTE_TYPE == currentLink.Flags.ROUTE_TYPE && currentLink.Flags.FUNC_CLASS <= 3 && Math.Abs(currentDescription.TurnAngle) < 90 && !(currentLink is Zennetia.SyraLor.Routing.WayPointLink))
									{
										currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
										return;
									}
								}
							}
						}
					}
				}
			}

			// Driving side is looked up by the country of the outbound link's address, or the
			// inbound link's when the outbound has no address.
			Zennetia.SyraLor.Routing.DirectionLink sideLink = currentDescription.outbound.m_Address == null ? currentDescription.inbound : currentDescription.outbound;
			Zennetia.SyraLor.Navigation.DrivingSide drivingSide = Zennetia.SyraLor.Repositories.SimpleRepository.GetRepository(sideLink.Street.file).GetDrivingSide(sideLink.m_Address.Country);
			currentDescription.DrivingSide = drivingSide;
			if (!currentDescription.ChangesName)
			{
				int i;
				// Stops at the first other link for which CompareLinkNames against the inbound
				// name returns false. i equals the count when there is none.
				for (i = 0; i < currentDescription.OtherLinks.Count; i++)
				{
					if (!currentDescription.CompareLinkNames(currentDescription.InboundStreet, currentDescription.InboundLink, currentLink.name, currentDescription.OtherLinks[i].linkid, currentDescription.OtherLinks[i].linkno, null, out sameStreetName))
					{
						break;
					}
				}

				// With such a side link and a turn sharper than 30 degrees, ChangesName is
				// recomputed between the outbound link and that side link.
				if (i < currentDescription.OtherLinks.Count && Math.Abs(currentDescription.TurnAngle) > 30)
				{
					currentDescription.ChangesName = currentDescription.CompareLinkNames(currentDescription.OutboundStreet, currentDescription.OutboundLink, NextLink.name, currentDescription.OtherLinks[i].linkid, currentDescription.OtherLinks[i].linkno, null, out sameStreetName);
				}

				if (i < currentDescription.OtherLinks.Count)
				{
					// This call runs only to set sameStreetName. If the outbound shares a street
					// name with that side link and the two links are not both ramps, the maneuver
					// counts as a name change.
					currentDescription.CompareLinkNames(currentDescription.OutboundStreet, currentDescription.OutboundLink, NextLink.name, currentDescription.OtherLinks[i].linkid, currentDescription.OtherLinks[i].linkno, null, out sameStreetName);
					if (sameStreetName)
					{
						if (!currentDescription.inbound.Flags.RAMP || !currentDescription.outbound.Flags.RAMP)
						{
							currentDescription.ChangesName = true;
						}
					}
				}
			}

			LinkHeading throughLink = IntersectionLinkSelector.SelectLink(currentDescription);
			// A three-link junction with one side link, where all turns stay under 45 degrees or
			// every other link shares the name, returns early without a type or penalties. The
			// exceptions are a non-real intersection and a case RampTurnChecker accepts.
			if (linkCount == 3 && currentDescription.OtherLinks.Count == 1)
			{
				if (Math.Max(Math.Abs(currentDescription.MaxLeftTurnAngle), currentDescription.MaxRightTurnAngle) < 45.0 || currentDescription.OtherIntersectionLinksAllSameName)
				{
					if (nextAppearance.Inter.isRealIntersection && !RampTurnChecker.Check(currentDescription))
					{
						return;
					}
				}
			}

			bool changesHighway = ChangesHighway();
			// When leaving an INTERINTER stretch, the angle is measured from the heading entering
			// the previous description and divided by 1.3. For example, 130 becomes 100. This
			// value is used only by the MULTIDIGIT U-turn test.
			double turnAngle2 = currentDescription.TurnAngle;
			if (currentLink.Flags.INTERINTER && !NextLink.Flags.INTERINTER)
			{
				turnAngle2 = Zennetia.SyraLor.MathUtil.HeadingDiff(previousDescription.EntryHeading, currentDescription.ExitHeading);
				turnAngle2 /= 1.3;
			}

			TurnResolver.TurnContext context = new TurnResolver.TurnContext()
			{
				CurrentLink = currentLink,
				InterApp = nextAppearance,
				APOffStreet = offStreetTurn,
				ChangeHwy = changesHighway,
				ChangesName = currentDescription.ChangesName,
				HasOtherSameName = currentDescription.HasOtherSameName,
				HasStraightAhead = currentDescription.HasStraightAhead,
				MaxLeft = currentDescription.MaxLeftTurnAngle,
				MaxRight = currentDescription.MaxRightTurnAngle,
				MinTurn = currentDescription.MinTurn,
				NextLink = NextLink,
				TakingThroughLink = currentDescription.TakingThroughLink,
				ThroughLink = throughLink,
				TurnAngle = currentDescription.TurnAngle,
				LinkCount = linkCount,
				InitialLeft = currentDescription.TurnLeft,
				InitialRight = currentDescription.TurnRight
			};
			// TurnResolver decides the left and right flags from the collected geometry and name
			// data.
			TurnResolver.TurnChoice result = TurnResolver.ResolveTurn(context);
			currentDescription.TurnLeft = result.LeftChosen;
			currentDescription.TurnRight = result.RightChosen;
			if (currentLink.Flags.CONTRACC)
			{
				currentDescription.EnterStreetFreeway = true;
			}

			if (NextLink.Flags.CONTRACC)
			{
				currentDescription.ExitStreetFreeway = true;
			}

			// Leaving a controlled-access link for a non-CONTRACC link adds a freeway-ends note,
			// unless some other link at the intersection is still CONTRACC.
			if (currentDescription.EnterStreetFreeway && !currentDescription.ExitStreetFreeway)
			{
				bool freewayEnds = true;
				foreach (Zennetia.SyraLor.LocalStreetLink otherLink in currentDescription.OtherLinks)
				{
					if (otherLink.Flags.CONTRACC)
					{
						freewayEnds = false;
					}
				}

				if (freewayEnds)
				{
					currentDescription.AddNote(new Zennetia.SyraLor.Routing.FreewayEndsNoteEvent(currentDescription, Directions));
				}
			}

			// The type chain is first match wins, so reordering branches changes classifications.
			// Staying on the same link id into an endpoint is a Continue, unless the link id is
			// OffStreetLinkId.
			if (NextLink.m_To.Inter.IsEndPoint && NextLink.LinkId == currentLink.LinkId && currentLink.LinkId != Zennetia.SyraLor.Routing.Intersection.Link.OffStreetLinkId)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
			}
			else if ((currentLink.Flags.INTERINTER && !NextLink.Flags.INTERINTER && !currentLink.Flags.RAMP) || (currentLink.Flags.MANEUVER && (!NextLink.Flags.MANEUVER || NextLink.m_To.Inter.IsEndPoint) && !currentLink.Flags.RAMP && (currentDescription.last.Type != Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutExit || currentDescription.last.SecondType == Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry)))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionExit;
				if (!currentLink.Flags.ROUNDABOUT && NextLink.Flags.ROUNDABOUT)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutEntry;
				}
				else if (!currentLink.Flags.RAMP && NextLink.Flags.RAMP)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_RampEntry;
					// Walks back past INTERINTER links to see whether an earlier non-waypoint link
					// exists. If one does, the entry heading is taken from the end of the link
					// before currentLink.
					Zennetia.SyraLor.Routing.DirectionLink previousLink = currentLink;
					while (!(previousLink is Zennetia.SyraLor.Routing.WayPointLink) && previousLink != null && previousLink.Flags.INTERINTER)
					{
						previousLink = previousLink.Prev;
					}

					if (previousLink != null)
					{
						currentDescription.EntryHeading = (float)currentLink.Prev.EndHeading;
					}
				}
				else if (NextLink.Flags.MANEUVER)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
				}
				else if (!currentLink.Flags.INTERINTER && NextLink.Flags.INTERINTER)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
				}
				else if (currentLink.Flags.MANEUVER && NextLink.Flags.INTERINTER)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
				}
				else if (currentLink.Flags.INTERINTER && currentDescription.OtherLinks.Count == 1 && currentDescription.OtherLinks[0].Flags.DIR_TRAVEL != 'B' && !currentDescription.OtherLinks[0].Flags.MULTIDIGIT && LinksRunInSameDirection(currentDescription.OtherLinks[0], currentLink.Next.GetStreetLink()))
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_YJoin;
				}
				else if (NextLink.Flags.DIR_TRAVEL != 'B' && !currentDescription.ChangesName)
				{
					bool skipBypass = false;
					foreach (Zennetia.SyraLor.Routing.Intersection.Link link in nextAppearance.Inter.Links)
					{
						if (!(link.other.Location == currentLink.FirstPoint) && !(link.other.Location == NextLink.LastPoint))
						{
							if (!currentDescription.CompareLinkNames(default(Zennetia.SyraLor.FeatureInfo), 0, currentLink.name, link.Street, link.LinkNo, null, out sameStreetName))
							{
								int vertexCount = 0;
								Zennetia.SyraLor.GBMarshalHelper.gb_address address = default(Zennetia.SyraLor.GBMarshalHelper.gb_address);
								RoutingNativeBridge.QueryLinkInfo(link.Street, link.LinkNo, ref address, linkVertices, ref vertexCount);
								Zennetia.SyraLor.LatLon latLon;
								// The link's near end is its vertex next to the intersection. If
								// vertex 0 is the other end, it uses the second-to-last vertex, at
								// indices 2n-4 and 2n-3 (6 and 7 for n = 5). Otherwise it uses
								// vertex 1, at indices 2 and 3.
								if (linkVertices[0] == link.other.Location._x && linkVertices[1] == link.other.Location._y)
								{
									latLon = Zennetia.SyraLor.LatLon.FromXY(linkVertices[2 * vertexCount - 4], linkVertices[2 * vertexCount - 3]);
								}
								else
								{
									latLon = Zennetia.SyraLor.LatLon.FromXY(linkVertices[2], linkVertices[3]);
								}

								double heading = Zennetia.SyraLor.MathUtil.GetHeading(nextAppearance.Inter.Location, latLon);
								double headingDiff = Zennetia.SyraLor.MathUtil.HeadingDiff(NextLink.Heading, heading);
								if (headingDiff > -25.0 && headingDiff < -1.0)
								{
									skipBypass = true;
									break;
								}
							}
						}
					}

					if (skipBypass)
					{
						currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_SkipBypass;
					}
				}
			}
			else if (currentLink.Flags.ROUNDABOUT && !NextLink.Flags.ROUNDABOUT)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutExit;
				if (!currentLink.Flags.RAMP && NextLink.Flags.RAMP)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_RampEntry;
				}
				else if (NextLink.Flags.INTERINTER)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
				}
			}
			else if (currentLink.Flags.RAMP && (!NextLink.Flags.RAMP || (!currentDescription.IntersectionAppearance.Inter.isRealIntersection && NextLink.LinkId == 1)))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RampExit;
				if (!currentLink.Flags.ROUNDABOUT && NextLink.Flags.ROUNDABOUT)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutEntry;
				}
				else if (NextLink.Flags.INTERINTER || NextLink.Flags.MANEUVER)
				{
					currentDescription.SecondType = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
				}
			}
			else if ((currentAppearance.Inter.IsEndPoint || !currentLink.Flags.RAMP) && (NextLink.Flags.RAMP || NextLink.name == "Ramp"))
			{
				// A ramp whose name contains the current name, or is contained in it, counts as
				// Continue when the single other link has EXITNUMBER set.
				if (NextLink.Name != null && currentLink.Name != null && (NextLink.Name.IndexOf(currentLink.Name) != -1 || currentLink.Name.IndexOf(NextLink.Name) != -1) && currentDescription.OtherLinks.Count == 1 && currentDescription.OtherLinks[0].Flags.EXITNUMBER)
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
				}
				else
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RampEntry;
				}
			}
			else if ((currentAppearance.Inter.IsEndPoint || !currentLink.Flags.ROUNDABOUT) && NextLink.Flags.ROUNDABOUT)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutEntry;
			}
			else if ((!currentLink.Flags.INTERINTER && NextLink.Flags.INTERINTER && !currentLink.Flags.RAMP) || (!currentLink.Flags.MANEUVER && NextLink.Flags.MANEUVER && !currentLink.Flags.RAMP))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_IntersectionEntry;
			}
			else if ((currentLink.Flags.INTERINTER && (NextLink.Flags.INTERINTER || NextLink.Flags.MANEUVER)) || (currentLink.Flags.MANEUVER && NextLink.Flags.MANEUVER))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_InsideIntersection;
			}
			else if (NextLink.Flags.MULTIDIGIT && !currentLink.Flags.MULTIDIGIT && currentLink.Flags.DIR_TRAVEL == 'B' && NextLink.Flags.DIR_TRAVEL != 'B' && !currentDescription.ChangesName)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Split;
			}
			else if (!NextLink.Flags.MULTIDIGIT && currentLink.Flags.MULTIDIGIT && currentLink.Flags.DIR_TRAVEL != 'B' && NextLink.Flags.DIR_TRAVEL == 'B' && !currentDescription.ChangesName)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Split;
			}
			else if (currentLink.Flags.FERRY_TYPE == 'H' && NextLink.Flags.FERRY_TYPE == 'B')
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_EmbarkFerry;
			}
			else if (currentLink.Flags.FERRY_TYPE == 'B' && NextLink.Flags.FERRY_TYPE == 'H')
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_DisembarkFerry;
			}
			else if (currentLink.Flags.FERRY_TYPE == 'B' && NextLink.Flags.FERRY_TYPE == 'B' && currentDescription.OtherLinks.Count >= 1)
			{
				bool foundFerry = false;
				for (int j = 0; j < currentDescription.OtherLinks.Count; j++)
				{
					if (currentDescription.OtherLinks[j].Flags.FERRY_TYPE == 'H')
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_ChangeFerry;
						foundFerry = true;
						break;
					}
				}

				if (!foundFerry)
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
				}
			}
			else if (TurnResolver.IsUTurnAtJunction(currentDescription, linkCount, currentDescription.TurnAngle))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_UTurn;
			}
			else if (NextLink.Flags.MULTIDIGIT && currentLink.Flags.MULTIDIGIT && ((linkCount == 3 && currentDescription.OtherLinks.Count == 1 && !currentDescription.OtherLinks[0].Flags.MULTIDIGIT && currentDescription.OtherIntersectionLinksAllSameName) || (linkCount > 3 && currentDescription.HasOtherSameName && !currentDescription.OtherIntersectionLinksAllSameName) || (linkCount >= 3 && !currentDescription.ChangesName && turnAngle2 * (int)drivingSide < -110.0)) && turnAngle2 * (int)drivingSide < -100.0)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_UTurn;
			}
			else if (linkCount == 4)
			{
				// At a four-link junction, leaving DIR_TRAVEL 'B' for a one-way link with all
				// other links sharing the name is a SkipBypass.
				if (NextLink.Flags.DIR_TRAVEL != 'B' && currentLink.Flags.DIR_TRAVEL == 'B' && currentDescription.OtherIntersectionLinksAllSameName)
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_SkipBypass;
				}
				else if (currentLink.Flags.MULTIDIGIT && NextLink.Flags.MULTIDIGIT && !currentDescription.TurnLeft && !currentDescription.TurnRight && currentDescription.OtherLinks.Count == 2)
				{
					Zennetia.SyraLor.StreetLink otherLink1 = currentDescription.OtherLinks[0];
					Zennetia.SyraLor.StreetLink otherLink2 = currentDescription.OtherLinks[1];
					Zennetia.SyraLor.Routing.Intersection linkedInter1 = null;
					// For each of the two side links, the far-end intersection is found only if
					// the link can be left from here. That means not DIR_TRAVEL 'T' when it starts
					// here, and not 'F' when it ends here.
					if (otherLink1.Points[0].EqualsNoOverlay(nextAppearance.Inter.Location))
					{
						if (otherLink1.Flags.DIR_TRAVEL != 'T')
						{
							linkedInter1 = calculator.NearestIntersection(otherLink1.Points[otherLink1.Points.Length - 1]);
						}
					}
					else if (otherLink1.Points[otherLink1.Points.Length - 1].EqualsNoOverlay(nextAppearance.Inter.Location) && otherLink1.Flags.DIR_TRAVEL != 'F')
					{
						linkedInter1 = calculator.NearestIntersection(otherLink1.Points[0]);
					}

					Zennetia.SyraLor.Routing.Intersection linkedInter2 = null;
					if (otherLink2.Points[0].EqualsNoOverlay(nextAppearance.Inter.Location))
					{
						if (otherLink2.Flags.DIR_TRAVEL != 'T')
						{
							linkedInter2 = calculator.NearestIntersection(otherLink2.Points[otherLink2.Points.Length - 1]);
						}
					}
					else if (otherLink2.Points[otherLink2.Points.Length - 1].EqualsNoOverlay(nextAppearance.Inter.Location) && otherLink2.Flags.DIR_TRAVEL != 'F')
					{
						linkedInter2 = calculator.NearestIntersection(otherLink2.Points[0]);
					}

					// An INTERINTER side link whose far intersection has exactly three linked
					// intersections makes this a T. The T drops the turn flag on the side opposite
					// the driving side.
					if (otherLink1.Flags.INTERINTER && linkedInter1 != null && linkedInter1.GetLinkedIntersections(calculator, null).Count == 3)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
						if (drivingSide == Zennetia.SyraLor.Navigation.DrivingSide.Right)
						{
							currentDescription.Hasleft = false;
						}
						else
						{
							currentDescription.Hasright = false;
						}
					}
					else if (otherLink2.Flags.INTERINTER && linkedInter2 != null && linkedInter2.GetLinkedIntersections(calculator, null).Count == 3)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
						if (drivingSide == Zennetia.SyraLor.Navigation.DrivingSide.Right)
						{
							currentDescription.Hasleft = false;
						}
						else
						{
							currentDescription.Hasright = false;
						}
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_4Way;
					}
				}
				else
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_4Way;
				}
			}
			else if (linkCount <= 2 && (!NextLink.OffStreet || (!(nextAppearance.Inter is ComplexIntersection) && !(NextLink.m_To.Inter is ComplexIntersection))))
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
			}
			else if (linkCount > 4)
			{
				currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Complex;
			}
			else
			{
				Zennetia.SyraLor.StreetLink sideLinkOut = null;
				if (currentDescription.OtherLinks.Count > 0)
				{
					sideLinkOut = currentDescription.OtherLinks[0];
				}

				// Stays 'F' unless the side link has a positive linkid offset. Then it is 'F' when
				// the link starts at this intersection and 'T' when it ends here. The value is
				// compared against the side link's DIR_TRAVEL.
				char drivingDirection = 'F';
				if (sideLinkOut != null && sideLinkOut.linkid.offset > 0)
				{
					if (sideLinkOut.Points[0].EqualsNoOverlay(nextAppearance.Inter.Location))
					{
						drivingDirection = 'F';
					}
					else
					{
						drivingDirection = 'T';
					}
				}

				// The widest turn in either direction. For example, left -30 and right 50 give 50.
				double maxTurn = Math.Max(Math.Abs(currentDescription.MaxLeftTurnAngle), currentDescription.MaxRightTurnAngle);
				// A pedestrian-only side branch is ignored for non-pedestrian vehicles, so the
				// junction reads as a Continue.
				if (sideLinkOut != null && sideLinkOut.IsPedestrianOnly && calculator.Vehicle.VehicleType != Zennetia.SyraLor.Routing.VehicleType.Pedestrian)
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_Continue;
				}
				else if (currentLink.Flags.ROUNDABOUT && NextLink.Flags.ROUNDABOUT)
				{
					if (sideLinkOut != null && (sideLinkOut.Flags.DIR_TRAVEL == 'B' || sideLinkOut.Flags.DIR_TRAVEL == drivingDirection) && !sideLinkOut.IsPedestrianOnly)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutInside;
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_RoundAboutEntry;
					}
				}
				else if (currentDescription.OtherIntersectionLinksAllOneWay && (!currentDescription.EnterStreetFreeway || !currentDescription.ExitStreetFreeway || sideLinkOut == null || !sideLinkOut.Flags.RAMP) && currentDescription.OtherIntersectionLinksAllNamed)
				{
					if (maxTurn > 135.0)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YJoin;
					}
					else if (maxTurn < 45.0 && (sideLinkOut == null || (!sideLinkOut.Flags.RAMP && sideLinkOut.Flags.FUNC_CLASS <= currentLink.Flags.FUNC_CLASS + 1)))
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
					}
				}
				else if (NextLink.Flags.DIR_TRAVEL != 'B' && !currentDescription.EnterStreetFreeway && !currentDescription.ChangesName && maxTurn < 45.0)
				{
					if (sideLinkOut != null && !sideLinkOut.Flags.RAMP && (sideLinkOut.Flags.DIR_TRAVEL == 'B' || sideLinkOut.Flags.DIR_TRAVEL == drivingDirection) && !sideLinkOut.Flags.MANEUVER && sideLinkOut.Flags.FUNC_CLASS <= currentLink.Flags.FUNC_CLASS)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
					}
					else if (IsRampYSplit(currentDescription.MaxLeftTurnAngle, currentDescription.MaxRightTurnAngle))
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
						currentDescription.TurnLeft = false;
						currentDescription.TurnRight = false;
					}
				}
				else if (currentLink.Flags.DIR_TRAVEL != 'B' && NextLink.Flags.DIR_TRAVEL == 'B' && (!currentDescription.ChangesName || (currentLink.Flags.RAMP && NextLink.Flags.RAMP)) && !currentDescription.EnterStreetFreeway && maxTurn > 135.0)
				{
					if (sideLinkOut != null && !sideLinkOut.Flags.RAMP && (sideLinkOut.Flags.DIR_TRAVEL == 'B' || sideLinkOut.Flags.DIR_TRAVEL == drivingDirection) && !sideLinkOut.Flags.MANEUVER && sideLinkOut.Flags.FUNC_CLASS <= currentLink.Flags.FUNC_CLASS)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YJoin;
					}
					else if (IsRampYJoin(currentDescription.MaxLeftTurnAngle, currentDescription.MaxRightTurnAngle))
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YJoin;
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
						currentDescription.TurnLeft = false;
						currentDescription.TurnRight = false;
					}
				}
				else if ((currentLink.Flags.CONTRACC && NextLink.Flags.CONTRACC && sideLinkOut != null && sideLinkOut.Flags.CONTRACC) || (!currentDescription.TakingThroughLink && throughLink != null && Math.Abs(currentDescription.TurnAngle) < 25.0) || (currentDescription.TakingThroughLink && maxTurn > 155.0))
				{
					if (maxTurn < 90.0)
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YSplit;
					}
					else
					{
						currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_YJoin;
					}
				}
				else
				{
					currentDescription.Type = Zennetia.SyraLor.Routing.IntersectionType.int_T;
				}
			}

			// Runs for every description that reached a type through the full chain.
			ApplyTurnPenalties();
		}

		/// <summary>
		/// True when the two links meet end to end with compatible DIR_TRAVEL values. For each of
		/// the four endpoint pairings it checks whichever values that pairing allows.
		/// </summary>
		private bool LinksRunInSameDirection(Zennetia.SyraLor.StreetLink firstLink, Zennetia.SyraLor.StreetLink secondLink)
		{
			if (firstLink.FirstPoint == secondLink.FirstPoint && (firstLink.Flags.DIR_TRAVEL == 'T' || firstLink.Flags.DIR_TRAVEL == 'B') && (secondLink.Flags.DIR_TRAVEL == 'F' || secondLink.Flags.DIR_TRAVEL == 'B'))
			{
				return true;
			}

			if (firstLink.FirstPoint == secondLink.LastPoint && (firstLink.Flags.DIR_TRAVEL == 'T' || firstLink.Flags.DIR_TRAVEL == 'B') && (secondLink.Flags.DIR_TRAVEL == 'T' || secondLink.Flags.DIR_TRAVEL == 'B'))
			{
				return true;
			}

			if (firstLink.LastPoint == secondLink.FirstPoint && (firstLink.Flags.DIR_TRAVEL == 'F' || firstLink.Flags.DIR_TRAVEL == 'B') && (secondLink.Flags.DIR_TRAVEL == 'F' || secondLink.Flags.DIR_TRAVEL == 'B'))
			{
				return true;
			}

			if (firstLink.LastPoint == secondLink.LastPoint && (firstLink.Flags.DIR_TRAVEL == 'F' || firstLink.Flags.DIR_TRAVEL == 'B') && (secondLink.Flags.DIR_TRAVEL == 'T' || secondLink.Flags.DIR_TRAVEL == 'B'))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A ramp Y split needs all of these: exactly one other link; the widest turn at most
		/// YSplitMaxAngle; and inbound, outbound and side link all RAMP. For example, left -30 and
		/// right 20 give 30, which passes.
		/// </summary>
		private bool IsRampYSplit(double turnAngleLeft, double turnAngleRight)
		{
			if (currentDescription.OtherLinks.Count != 1 || Math.Max(Math.Abs(turnAngleLeft), turnAngleRight) > YSplitMaxAngle)
			{
				return false;
			}

			return currentDescription.inbound.Flags.RAMP && currentDescription.outbound.Flags.RAMP && currentDescription.OtherLinks[0].Flags.RAMP;
		}

		/// <summary>
		/// Mirror of IsRampYSplit: the widest turn must reach YJoinMinAngle.
		/// </summary>
		private bool IsRampYJoin(double turnAngleLeft, double turnAngleRight)
		{
			if (currentDescription.OtherLinks.Count != 1 || Math.Max(Math.Abs(turnAngleLeft), turnAngleRight) < YJoinMinAngle)
			{
				return false;
			}

			return currentDescription.inbound.Flags.RAMP && currentDescription.outbound.Flags.RAMP && currentDescription.OtherLinks[0].Flags.RAMP;
		}

		/// <summary>
		/// Only for LinkId above 1 with at least one non-real end intersection. It replaces heading
		/// with the direction from the street link's vertex at position to its neighbouring vertex.
		/// If position matches neither end vertex, heading is unchanged.
		/// </summary>
		private bool AdjustHeading(ref double heading, Zennetia.SyraLor.Routing.DirectionLink link, Zennetia.SyraLor.LatLon position)
		{
			if (link.LinkId > 1)
			{
				if (!link.m_To.Inter.isRealIntersection || !link.m_From.Inter.isRealIntersection)
				{
					int vertexCount = 0;
					Zennetia.SyraLor.GBMarshalHelper.gb_address address = default(Zennetia.SyraLor.GBMarshalHelper.gb_address);
					int endIndex;
					int startIndex;
					if (GetLinkEndpoints(ref vertexCount, ref address, link.Street, link.LinkNo, position, out endIndex, out startIndex))
					{
						Zennetia.SyraLor.LatLon first = Zennetia.SyraLor.LatLon.FromXY(linkVertices[endIndex], linkVertices[endIndex + 1]);
						Zennetia.SyraLor.LatLon second = Zennetia.SyraLor.LatLon.FromXY(linkVertices[startIndex], linkVertices[startIndex + 1]);
						heading = Zennetia.SyraLor.MathUtil.GetHeading(first, second);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts a side link as a real turning option only when all of these hold: a
		/// controlled-access inbound link only accepts CONTRACC side links; the link must be
		/// traversable away from the intersection; and pedestrian-only links count only for
		/// pedestrian vehicles.
		/// </summary>
		private bool HasCompatibleDirectionTraversal(Zennetia.SyraLor.Routing.DirectionLink linkOne, Zennetia.SyraLor.Routing.Intersection intersection, Zennetia.SyraLor.StreetLink linkTwo)
		{
			if ((linkOne.Flags.CONTRACC && linkTwo.Flags.CONTRACC) || !linkOne.Flags.CONTRACC)
			{
				if (Zennetia.SyraLor.Routing.IntersectionDescription.LinkCanBeTraversedFromHere(linkTwo, intersection.Location))
				{
					if (calculator.Vehicle.VehicleType == Zennetia.SyraLor.Routing.VehicleType.Pedestrian || !linkTwo.IsPedestrianOnly)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Visits each link at the intersection and computes its heading relative to the inbound
		/// and outbound links. Links that are not the inbound, the outbound or a reversal are
		/// recorded as other links. Along the way it tracks left and right extremes, the smallest
		/// turn, straight-ahead and name matches, and the left and right flags, then publishes them
		/// on the description.
		/// </summary>
		private int AssignOtherLinks(System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink> links, Zennetia.SyraLor.Routing.IntersectionDescription description, Zennetia.SyraLor.Routing.Intersection intersection, Zennetia.SyraLor.Routing.DirectionLink inboundLink, Zennetia.SyraLor.Routing.DirectionLink outboundLink)
		{
			// Counts the inbound link plus each eligible neighbour. Entries found to be the
			// inbound link or a reversal are subtracted again. This count is returned only when
			// the links list is empty.
			int arrivingLinks = 1;
			int vertexCount = 0;
			description.MinTurn = 0;
			description.HasOtherSameName = false;
			description.EndOfStreet = false;
			Zennetia.SyraLor.GBMarshalHelper.gb_address address = default(Zennetia.SyraLor.GBMarshalHelper.gb_address);
			System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink> linkedLinks = new System.Collections.Generic.List<Zennetia.SyraLor.LocalStreetLink>();
			// linkedLinks is filled in step with the returned intersections, so index r pairs each
			// link with its far intersection.
			System.Collections.Generic.List<Zennetia.SyraLor.Routing.Intersection> linkedIntersections = intersection.GetLinkedIntersections(calculator, links, linkedLinks);
			System.Collections.Generic.List<LinkHeading> headings = new System.Collections.Generic.List<LinkHeading>();
			Zennetia.SyraLor.Routing.DirectionLink sideLink = description.outbound.m_Address == null ? description.inbound : description.outbound;
			Zennetia.SyraLor.Navigation.DrivingSide drivingSide = Zennetia.SyraLor.Repositories.SimpleRepository.GetRepository(sideLink.Street.file).GetDrivingSide(sideLink.m_Address.Country);
			double maxLeft = 0;
			double maxRight = 0;
			bool straightAhead = false;
			bool allOneWay = true;
			bool allSameName = true;
			bool allNamed = true;
			for (int r = 0; r < linkedLinks.Count; r++)
			{
				Zennetia.SyraLor.LocalStreetLink link = linkedLinks[r];
				Zennetia.SyraLor.Routing.Intersection other = linkedIntersections[r];
				// Neighbours are considered when they are real intersections or StopIntersections.
				// When this intersection is not real, every neighbour is considered.
				if (other.isRealIntersection || !intersection.isRealIntersection || other is Zennetia.SyraLor.Routing.StopIntersection)
				{
					arrivingLinks++;
					// first._x stays 0 when no branch below supplies geometry. The test before
					// computing a heading then skips the link.
					Zennetia.SyraLor.LatLon first = Zennetia.SyraLor.LatLon.FromXY(0u, 0u);
					Zennetia.SyraLor.LatLon second = Zennetia.SyraLor.LatLon.FromXY(0u, 0u);
					first._x = 0u;
					if (!intersection.isRealIntersection || link.Flags.DIR_TRAVEL == 'B')
					{
						allOneWay = false;
					}

					// For virtual or stop neighbours, geometry comes from the intersections rather
					// than the native query. A direct link with LinkId up to 1 is a straight line.
					// Otherwise it uses the vertex of VirtualIntersection2 geometry adjacent to
					// this intersection.
					if (!intersection.isRealIntersection || other is Zennetia.SyraLor.Routing.StopIntersection)
					{
						address = default(Zennetia.SyraLor.GBMarshalHelper.gb_address);
						if (intersection.HasLinkTo(other) && intersection.LinkTo(other).LinkId <= 1)
						{
							first = intersection.Location;
							second = other.Location;
						}
						else if (other is VirtualIntersection2 && (other as VirtualIntersection2).AddressDetails != null)
						{
							VirtualIntersection2 virtualOther = (VirtualIntersection2)other;
							first = intersection.Location;
							Zennetia.SyraLor.LatLon[] geometry;
							if (intersection is VirtualIntersection2)
							{
								geometry = virtualOther.GetGeometryTo((VirtualIntersection2)intersection);
							}
							else
							{
								geometry = virtualOther.GetLinkGeometry(link.linkid, (ushort)link.linkno, other, intersection);
							}

							if (geometry[0].EqualsNoOverlay(first))
							{
								second = geometry[1];
							}
							else
							{
								second = geometry[geometry.Length - 2];
							}
						}
						else
						{
							VirtualIntersection2 virtualIntersection = (VirtualIntersection2)intersection;
							Zennetia.SyraLor.LatLon[] geometry = virtualIntersection.GetLinkGeometry(link.linkid, (ushort)link.linkno, intersection, other);
							first = intersection.Location;
							if (geometry[0].EqualsNoOverlay(first))
							{
								second = geometry[1];
							}
							else
							{
								second = geometry[geometry.Length - 2];
							}
						}
					}
					else if (other != intersection)
					{
						Zennetia.SyraLor.FeatureInfo linkId = link.linkid;
						uint linkNo = link.linkno;
						Zennetia.SyraLor.LatLon lastPoint = inboundLink.LastPoint;
						int fromIndex;
						int toIndex;
						if (GetLinkEndpoints(ref vertexCount, ref address, linkId, linkNo, lastPoint, out fromIndex, out toIndex))
						{
							if (inboundLink.Street.file == linkId.file && inboundLink.Street.offset == linkId.offset && inboundLink.LinkNo == linkNo)
							{
								arrivingLinks--;
							}
							else
							{
								first = Zennetia.SyraLor.LatLon.FromXY(linkVertices[fromIndex], linkVertices[fromIndex + 1]);
								second = Zennetia.SyraLor.LatLon.FromXY(linkVertices[toIndex], linkVertices[toIndex + 1]);
							}
						}
						else
						{
							throw new InternalRoutingException("This link was unexpected");
						}
					}

					if (first._x > 0u)
					{
						// otherHeading is the signed turn from the inbound heading to this link.
						// Negative values are treated as left and positive ones as right. Within
						// 10 degrees on a non-ramp link, the intersection has a straight-ahead
						// option.
						double heading = Zennetia.SyraLor.MathUtil.GetHeading(first, second);
						double otherHeading = Zennetia.SyraLor.MathUtil.HeadingDiff(inboundLink.EndHeading, heading);
						if (Math.Abs(otherHeading) < 10.0 && !link.Flags.RAMP)
						{
							straightAhead = true;
						}

						headings.Add(new LinkHeading(link, heading));
						// A link pointing back along the inbound is dropped and uncounted. For
						// example, an otherHeading of 179.7 is within 0.6 of 180.
						if (Math.Abs(Math.Abs(otherHeading) - 180.0) > CP_SHORT_RT_HEADING_THRESHOLD)
						{
							double outboundHeading = Zennetia.SyraLor.MathUtil.HeadingDiff(heading, outboundLink.StartHeading);
							bool addedOtherLink = false;
							if (link.linkid != inboundLink.Street || link.linkno != inboundLink.LinkNo)
							{
								if (link.linkid != outboundLink.Street || link.linkno != outboundLink.LinkNo)
								{
									// A link is added as an other link when its heading differs
									// from the outbound by more than the threshold. It is also
									// added, even lying on the outbound heading, when the
									// intersection has exactly three links and all are ramps.
									if (Math.Abs(outboundHeading) > CP_SHORT_RT_HEADING_THRESHOLD || (links.Count == 3 && links[0].Flags.RAMP && links[1].Flags.RAMP && links[2].Flags.RAMP))
									{
										if (!description.OtherLinks.Contains(link))
										{
											description.OtherLinks.Add(link);
											description.OtherHeadings.Add(heading);
											addedOtherLink = true;
											// Any DIVIDER other than 'N' or 'L' on an added side
											// link marks a side-street divider.
											if (link.Flags.DIVIDER != 'N' && link.Flags.DIVIDER != 'L')
											{
												description.SideStreetDivider = true;
											}
										}
									}
								}
							}

							// address holds what the latest native query filled, or the default
							// set for virtual and stop neighbours.
							Zennetia.SyraLor.Address linkAddress = Zennetia.SyraLor.GBMarshalHelper.gb_addressToAddress(address);
							bool matchesInbound = false;
							bool matchesOutbound = false;
							String inboundName;
							String outboundName;
							// Inbound and outbound names are trimmed at " [" so that a side link
							// can match on the full name or on the shortened form.
							if (!String.IsNullOrEmpty(inboundLink.name) && inboundLink.name.IndexOf(" [") > 0)
							{
								inboundName = inboundLink.name.Substring(0, inboundLink.name.IndexOf(" ["));
							}
							else
							{
								inboundName = inboundLink.name;
							}

							if (!String.IsNullOrEmpty(outboundLink.name) && outboundLink.name.IndexOf(" [") > 0)
							{
								outboundName = outboundLink.name.Substring(0, outboundLink.name.IndexOf(" ["));
							}
							else
							{
								outboundName = outboundLink.name;
							}

							foreach (string name in linkAddress.Names)
							{
								if (name == null)
								{
									continue;
								}

								string shortName = name;
								if (name.IndexOf(" [") > 0)
								{
									shortName = name.Substring(0, name.IndexOf(" ["));
								}

								if (!string.IsNullOrEmpty(inboundLink.name))
								{
									if (name == inboundLink.name || shortName == inboundName)
									{
										matchesInbound = true;
									}
								}

								if (!string.IsNullOrEmpty(outboundLink.name))
								{
									if (name == outboundLink.name || shortName == outboundName)
									{
										matchesOutbound = true;
									}
								}
							}

							// A link with no names, or only one blank name, clears allNamed and is
							// treated as unnamed for the left and right checks.
							bool hasName = true;
							if (linkAddress.Names.Length == 0 || (linkAddress.Names.Length == 1 && linkAddress.Names[0].Trim().Length == 0))
							{
								allNamed = false;
								hasName = false;
							}

							// A same-named side link counts as HasOtherSameName, except when both
							// it and the inbound are MULTIDIGIT. Another exception: it is
							// MULTIDIGIT and also matches a MULTIDIGIT outbound.
							if (addedOtherLink && matchesInbound)
							{
								if (!link.Flags.MULTIDIGIT || !inboundLink.Flags.MULTIDIGIT)
								{
									if (!link.Flags.MULTIDIGIT || !outboundLink.Flags.MULTIDIGIT || !matchesOutbound)
									{
										description.HasOtherSameName = true;
									}
								}
							}

							if (!matchesInbound)
							{
								allSameName = false;
							}

							// MinTurn keeps the smallest-magnitude turn. 0 acts as unset, so the
							// first heading is always taken. For example, -40 then 25 leaves 25.
							if (Math.Abs(otherHeading) < Math.Abs(description.MinTurn) || description.MinTurn == 0)
							{
								description.MinTurn = (float)otherHeading;
							}

							// Left-hand branches are those below -0.6. Only differently named or
							// unnamed links that are not the outbound can set Hasleft or
							// LeftStreetName. The last qualifying link's first name wins.
							if (otherHeading < -0.6)
							{
								if (!matchesInbound || !hasName)
								{
									if (link.linkid != outboundLink.Street || link.linkno != outboundLink.LinkNo)
									{
										if (vertexCount > 0)
										{
											// exitPart marks a one-way side link whose travel
											// direction leads away from the inbound link's end,
											// judged by which of its end vertices sits there.
											// Combined with the angle bounds, such a branch is
											// excluded from Hasleft.
											bool exitPart = (link.Flags.DIR_TRAVEL == 'T' && inboundLink.LastPoint.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[0], linkVertices[1]))) ||
												(link.Flags.DIR_TRAVEL == 'F' && inboundLink.LastPoint.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[2 * vertexCount - 2], linkVertices[2 * vertexCount - 1])));
											if (!(exitPart && outboundHeading > 20.0 && otherHeading > -5.0))
											{
												if (outboundHeading >= 0.0)
												{
													// On right-side driving, an INTERINTER left branch
													// sets Hasleft only if some other link at its far
													// end, with no shared name and a compatible
													// DIR_TRAVEL, continues. Otherwise traversability
													// decides.
													if (link.Flags.INTERINTER && drivingSide == Zennetia.SyraLor.Navigation.DrivingSide.Right)
													{
														Zennetia.SyraLor.LatLon[] latLons = new Zennetia.SyraLor.LatLon[]
														{
															other.Location,
															other.Location
														};
														Zennetia.SyraLor.StreetLink[] streetLinks = Zennetia.SyraLor.DataQuery.QueryLinks(new Zennetia.SyraLor.BoundingBox(latLons));
														foreach (Zennetia.SyraLor.StreetLink streetLink in streetLinks)
														{
															if ((streetLink.Flags.DIR_TRAVEL == 'B' || streetLink.Flags.DIR_TRAVEL == link.Flags.DIR_TRAVEL) && (streetLink.linkid != link.linkid || streetLink.linkno != link.linkno) && (streetLink.FirstPoint == other.Location || streetLink.LastPoint == other.Location))
															{
																bool sameName = false;
																foreach (string streetName in streetLink.Names)
																{
																	if (streetName == inboundLink.name || streetName == outboundLink.name)
																	{
																		sameName = true;
																		break;
																	}
																}

																if (!sameName)
																{
																	if (streetLink.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == streetLink.Flags.DIR_TRAVEL)
																	{
																		description.Hasleft = true;
																	}
																}
															}
														}
													}
													else if (HasCompatibleDirectionTraversal(inboundLink, intersection, link))
													{
														description.Hasleft = true;
													}
												}
											}

											if (linkAddress.Names.Length > 0)
											{
												description.LeftStreetName = linkAddress.Names[0];
											}
										}
									}
								}

								// maxLeft holds the most negative turn seen; it stays 0 without
								// left branches.
								if (otherHeading < maxLeft)
								{
									maxLeft = otherHeading;
								}
							}

							// Mirror of the left-hand logic for branches above the threshold, with
							// Hasright, RightStreetName and maxRight. The INTERINTER far-end check
							// applies on left-side driving.
							if (otherHeading > CP_SHORT_RT_HEADING_THRESHOLD)
							{
								if (!matchesInbound || !hasName)
								{
									if (link.linkid != outboundLink.Street || link.linkno != outboundLink.LinkNo)
									{
										if (vertexCount > 0)
										{
											bool exitPart = (link.Flags.DIR_TRAVEL == 'T' && inboundLink.LastPoint.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[0], linkVertices[1]))) ||
												(link.Flags.DIR_TRAVEL == 'F' && inboundLink.LastPoint.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[2 * vertexCount - 2], linkVertices[2 * vertexCount - 1])));
											if (!(exitPart && outboundHeading < -20.0 && otherHeading < 5.0))
											{
												if (outboundHeading <= 0.0)
												{
													if (link.Flags.INTERINTER && drivingSide == Zennetia.SyraLor.Navigation.DrivingSide.Left)
													{
														if (link.FirstPoint == intersection.Location && link.Flags.DIR_TRAVEL == 'T')
														{
															continue;
														}

														Zennetia.SyraLor.LatLon[] latLons = new Zennetia.SyraLor.LatLon[]
														{
															other.Location,
															other.Location
														};
														Zennetia.SyraLor.StreetLink[] streetLinks = Zennetia.SyraLor.DataQuery.QueryLinks(new Zennetia.SyraLor.BoundingBox(latLons));
														foreach (Zennetia.SyraLor.StreetLink streetLink in streetLinks)
														{
															if ((streetLink.Flags.DIR_TRAVEL == 'B' || streetLink.Flags.DIR_TRAVEL == link.Flags.DIR_TRAVEL) && (streetLink.linkid != link.linkid || streetLink.linkno != link.linkno) && (streetLink.FirstPoint == other.Location || streetLink.LastPoint == other.Location))
															{
																bool sameName = false;
																foreach (string streetName in streetLink.Names)
																{
																	if (streetName == inboundLink.name || streetName == outboundLink.name)
																	{
																		sameName = true;
																		break;
																	}
																}

																if (!sameName)
																{
																	if (streetLink.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == streetLink.Flags.DIR_TRAVEL)
																	{
																		description.Hasright = true;
																	}
																}
															}
														}
													}
													else if (HasCompatibleDirectionTraversal(inboundLink, intersection, link))
													{
														description.Hasright = true;
													}
												}
											}

											if (linkAddress.Names.Length > 0)
											{
												description.RightStreetName = linkAddress.Names[0];
											}
										}
									}
								}

								if (otherHeading > maxRight)
								{
									maxRight = otherHeading;
								}
							}
						}
						else
						{
							arrivingLinks--;
						}
					}
				}
			}

			// A plain three-link junction becomes an end of street in these cases: the single side
			// link turns beyond 45 degrees both left and right and can be traversed from here; and
			// the inbound name differs from both the outbound and the side link's first name.
			if (links.Count == 3 && description.OtherLinks.Count == 1 && !description.inbound.Flags.MANEUVER && !description.inbound.Flags.INTERINTER && !description.inbound.Flags.RAMP)
			{
				bool traversable = description.LinkCanBeTraversedFromHere(description.OtherLinks[0]);
				if (maxLeft < -45.0 && maxRight > 45.0)
				{
					if (traversable && description.inbound.Name != description.outbound.Name && description.OtherLinks[0].Names.Length > 0 && description.inbound.Name != description.OtherLinks[0].Names[0])
					{
						description.EndOfStreet = true;
					}
				}
			}

			description.OtherIntersectionLinks = headings;
			description.MaxLeftTurnAngle = maxLeft;
			description.MaxRightTurnAngle = maxRight;
			description.OtherIntersectionLinksAllOneWay = allOneWay;
			description.OtherIntersectionLinksAllSameName = allSameName;
			description.OtherIntersectionLinksAllNamed = allNamed;
			description.HasStraightAhead = straightAhead;
			// Prefers the number of links found at the intersection; the counted arriving links
			// are the fallback when that list is empty.
			if (links.Count != 0)
			{
				return links.Count;
			}
			else
			{
				return arrivingLinks;
			}
		}

		/// <summary>
		/// Fills linkVertices and returns the index of the vertex matching position and of its
		/// neighbour. With vertex count n = 4 and a match at the last vertex, endIndex is 6 and
		/// startIndex is 4. With no match at either end it returns false, with both indices 0.
		/// </summary>
		private bool GetLinkEndpoints(ref int vertexCount, ref Zennetia.SyraLor.GBMarshalHelper.gb_address address, Zennetia.SyraLor.FeatureInfo link, uint linkNo, Zennetia.SyraLor.LatLon position, out int endIndex, out int startIndex)
		{
			RoutingNativeBridge.QueryLinkInfo(link, linkNo, ref address, linkVertices, ref vertexCount);
			if (position.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[0], linkVertices[1])))
			{
				endIndex = 0;
				startIndex = 2;
			}
			else if (position.EqualsNoOverlay(Zennetia.SyraLor.LatLon.FromXY(linkVertices[2 * vertexCount - 2], linkVertices[2 * vertexCount - 1])))
			{
				endIndex = 2 * vertexCount - 2;
				startIndex = 2 * vertexCount - 4;
			}
			else
			{
				endIndex = 0;
				startIndex = 0;
				return false;
			}

			return true;
		}

		/// <summary>
		/// When the route is legal it returns true. When it is illegal with recorded penalties, it
		/// passes only if the calculator finds none of the penalized paths to be an illegal U-turn.
		/// Any failure, or illegality without penalties, sets turnRulesChecked, and every later
		/// call then returns false.
		/// </summary>
		public bool PassesTurnRules()
		{
			if (turnRulesChecked)
			{
				return false;
			}

			if (IsIllegal)
			{
				if (penaltyBuilder.penalties.Count > 0)
				{
					bool passes = true;
					foreach (RoutePath2 path in penaltyBuilder.penalties)
					{
						if (calculator.IsIllegalUTurn(path, directions.m_allViolations))
						{
							passes = false;
						}
					}

					if (!passes)
					{
						turnRulesChecked = true;
					}

					return passes;
				}

				turnRulesChecked = true;
			}

			return !IsIllegal;
		}

		/// <summary>
		/// Pairs a street link at the intersection with its heading away from that intersection, as
		/// computed in AssignOtherLinks.
		/// </summary>
		internal class LinkHeading
		{
			public readonly Zennetia.SyraLor.StreetLink Link;
			public readonly double Heading;

			public LinkHeading(Zennetia.SyraLor.StreetLink link, double heading)
			{
				Link = link;
				Heading = heading;
			}
		}
	}
}
