/*
 * Decides which side, left or right, a turn instruction should name at an intersection, from a
 * TurnContext filled by the caller, writing the answer into a TurnChoice. ResolveTurn starts from
 * the context's initial flags and lets TryResolveSpecialCase settle off-street and link-transfer
 * cases. Otherwise it either compares the through link's heading or runs the side heuristics for
 * the first direction ShouldConsiderTurn accepts. Angles are signed, negative meaning left; the
 * helpers negate them for left so one set of positive thresholds serves both sides.
 */
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Navigation;

namespace Support
{
	class TurnResolver
	{
		public static TurnChoice ResolveTurn(TurnContext context)
		{
			#region Prepare fields
			// Both flags start from the caller's values, so any branch below that sets no side
			// leaves its initial value in place.
			TurnChoice choice = new TurnChoice();

			choice.LeftChosen = context.InitialLeft;
			choice.RightChosen = context.InitialRight;

			var takingThroughLink = context.TakingThroughLink;
			var turnAngle = context.TurnAngle;
			var currentLink = context.CurrentLink;
			var nextLink = context.NextLink;
			var interApp = context.InterApp;
			// A link transfer needs exactly one of the two links off-street (^ binds tighter than
			// &&), an intersection that joins them, and an intersection that is not real.
			bool isLinkTransfer = nextLink.OffStreet ^ currentLink.OffStreet && ComplexIntersection.JoinsLinks(interApp.Inter, nextLink, currentLink) && !interApp.Inter.isRealIntersection;
			#endregion

			// Must run first: on a stop-intersection exit it nulls ThroughLink and clears
			// ChangesName, which changes the test just below and the name checks in the side
			// helpers.
			if (TryResolveSpecialCase(context, isLinkTransfer, choice, turnAngle))
				return choice;
			
			// Only one branch runs; if the left side qualifies the right is never examined, and if
			// neither qualifies the initial flags stand.
			if (!takingThroughLink && context.ThroughLink != null)
				ResolveThroughLink(context, choice);
			else if (ShouldConsiderTurn(context, TurnDirection.Left))
				ResolveSide(context, TurnDirection.Left, choice);
			else if (ShouldConsiderTurn(context, TurnDirection.Right))
				ResolveSide(context, TurnDirection.Right, choice);

			return choice;
		}
		/// <summary>
		/// True when a turn to the given side is sharp or notable enough to name, and the
		/// intersection has more than two links.
		/// </summary>
		static bool ShouldConsiderTurn(TurnContext context, TurnDirection direction)
		{
			#region Prepare fields
			var takingThroughLink = context.TakingThroughLink;
			var turnAngle = context.TurnAngle;
			var currentLink = context.CurrentLink;
			var nextLink = context.NextLink;
			var linkCount = context.LinkCount;
			var interApp = context.InterApp;
			var changesName = context.ChangesName;
			var hasStraightAhead = context.HasStraightAhead;
			double minTurn = context.MinTurn;
			var changeHwy = context.ChangeHwy;

			if (direction == TurnDirection.Left)
			{
				// Flipping both the angle and minTurn lets the positive thresholds below serve
				// left turns, so -40 becomes 40.
				turnAngle *= -1;
				minTurn *= -1;
			}

			if (turnAngle > 11) // If the new heading turn is enough to warrant a turn warning... (11 degrees)
			{
				// Continuing on the same link into an endpoint at a real intersection is not
				// announced.
				if (nextLink.m_To.Inter.IsEndPoint && nextLink.LinkId == currentLink.LinkId &&
					interApp.Inter.isRealIntersection)
				{
					return false;
				}
				#endregion

				// Any of: a name change, an INTERINTER or RAMP next link, a turn over 135 degrees
				// onto a MULTIDIGIT link, or, when not taking the through link, a straight-ahead
				// option or a turn over 30 degrees.
				if (changesName || nextLink.Flags.INTERINTER || nextLink.Flags.RAMP || turnAngle > 135 && nextLink.Flags.MULTIDIGIT || hasStraightAhead && !takingThroughLink || turnAngle > 30 && !takingThroughLink)
				{
					// Skips the gentlest turn at the intersection unless it exceeds 28 degrees or
					// the highway changes; angle 40 with minTurn 40 and no highway change gives
					// false.
					if (turnAngle != minTurn || minTurn > 28 || changeHwy)
					{
						return linkCount > 2;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Sets one side's flag; maxLeft and maxRight are the widest turns each way, negated for
		/// left into maxSame (this side) and maxDifferent (the other side).
		/// </summary>
		static void ResolveSide(TurnContext context, TurnDirection direction, TurnChoice choice)
		{
			#region Prepare fields
			var takingThroughLink = context.TakingThroughLink;
			var turnAngle = context.TurnAngle;
			var throughLink = context.ThroughLink;
			var currentLink = context.CurrentLink;
			var nextLink = context.NextLink;
			var linkCount = context.LinkCount;
			var changesName = context.ChangesName;
			var hasStraightAhead = context.HasStraightAhead;
			var changeHwy = context.ChangeHwy;
			double maxLeft = context.MaxLeft;
			var hasOtherSameName = context.HasOtherSameName;
			double maxRight = context.MaxRight;

			double maxSame, maxDifferent;

			if (direction == TurnDirection.Left)
			{
				turnAngle *= -1;
				maxSame = -maxLeft;
				maxDifferent = -maxRight;
			}
			else
			{
				maxSame = maxRight;
				maxDifferent = maxLeft;
			}
			#endregion

			// A turn of 85 degrees or more onto a new name always names the side.
			if (turnAngle >= 85)
			{
				if (changesName)
				{
					choice.SetSide(direction, true);
					return;
				}
			}

			// If there's a lot of intersections around here, 
			// its time to take more care with directions.
			var different = currentLink.Flags.MULTIDIGIT ^ nextLink.Flags.MULTIDIGIT || currentLink.Flags.MULTIDIGIT && nextLink.Flags.INTERINTER;

			// With four or more links the block applies when this turn is more than 1 degree short
			// of this side's widest turn on two on-street links, or when exactly one link is
			// MULTIDIGIT, or a MULTIDIGIT link leads onto an INTERINTER link.
			if (linkCount >= 4 &&
				(maxSame - turnAngle > 1 && !currentLink.OffStreet && !nextLink.OffStreet || different))
			{
				#region A bunch of complicated heuristics filter out the
				// A same-named alternative or a straight-ahead option makes the side worth naming.
				if (hasOtherSameName || hasStraightAhead)
				{
					choice.SetSide(direction, true);
					return;
				}

				if (linkCount >= 4)
				{
					// Integer division: 4 links give 45 and 5 give 36, so with 5 links a 40-degree
					// turn sets the side and a 30-degree turn returns with the flag untouched.
					var turnThresh = 180 / linkCount;
					if (Math.Abs(turnAngle) > turnThresh)
					{
						choice.SetSide(direction, true);
					}
					return;
				}
				else
				{
					choice.SetSide(direction, false);
					return;
				}
				#endregion
			}

			if (linkCount == 3)
			{
				// At a three-way junction the side is cleared when this turn is not within 1
				// degree of this side's widest turn, or when it is under 35 degrees while the
				// other side turns beyond 30 and nothing goes straight ahead.
				if (Math.Abs(turnAngle - maxSame) > 1 || turnAngle < 35 && maxDifferent < -30 && !hasStraightAhead)
				{
					// checking for highest turn not enough we might have
					// one sharp turn to one direction but slower turn to
					// other.
					choice.SetSide(direction, false);
					return;
				}
			}

			// Fallback: name the side only when not taking the through link, when the highway
			// changes or there is no through link, and when both link ids exceed 1.
			var val = !takingThroughLink && (changeHwy || throughLink == null) && nextLink.LinkId > 1 && currentLink.LinkId > 1;
			choice.SetSide(direction, val);
		}

		/// <summary>
		/// Compares the through link's heading, relative to the arriving heading, with the turn
		/// angle; a negative MathUtil.HeadingDiff result picks left, zero or positive picks right,
		/// and the other flag is cleared.
		/// </summary>
		static void ResolveThroughLink(TurnContext context, TurnChoice choice)
		{
			#region Prepare fields
			var turnAngle = context.TurnAngle;
			var throughLink = context.ThroughLink;
			var currentLink = context.CurrentLink;
			var arrivingHeading = currentLink.EndHeading;
			#endregion

			double dest = MathUtil.HeadingDiff(arrivingHeading, throughLink.Heading);
			double diff = MathUtil.HeadingDiff(dest, turnAngle);

			if (diff < 0)
			{
				choice.LeftChosen = true;
				choice.RightChosen = false;
			}
			else
			{
				choice.RightChosen = true;
				choice.LeftChosen = false;
			}
		}

		/// <summary>
		/// Returns true when the choice is final; the stop-exit case edits the context and returns
		/// false so normal resolution continues.
		/// </summary>
		static bool TryResolveSpecialCase(TurnContext context, bool isLinkTransfer, TurnChoice choice, double turnAngle)
		{
			if (context.InterApp.Inter is ComplexIntersection && IsStopIntersectionExit(context.InterApp))
			{
				context.ThroughLink = null;
				context.ChangesName = false;
				return false;
			}

			var direction = TurnDirection.Right;
			// The angle becomes positive and the side is recorded, so -50 becomes 50 on the left.
			if (turnAngle < 0)
			{
				turnAngle *= -1;
				direction = TurnDirection.Left;
			}

			// With APOffStreet the result is final: the side is set only above 30 degrees,
			// otherwise the initial flags stand.
			if (context.APOffStreet)
			{
				const double minOffStreetTurn = 30;
				if (turnAngle > minOffStreetTurn)
				{
					choice.SetSide(direction, true);
				}

				return true;
			}

			if (isLinkTransfer)
			{
				// A link transfer names the side whatever the angle.
				choice.SetSide(direction, true);
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when exactly one link is off-street and that link's end at the transfer is not a
		/// StopIntersection.
		/// </summary>
		static bool IsOffStreetTransfer(DirectionLink fromLink, DirectionLink toLink)
		{
			if (fromLink.OffStreet ^ toLink.OffStreet)
			{
				if (fromLink.OffStreet && !(fromLink.m_To.Inter is StopIntersection))
					return true;

				if (toLink.OffStreet && !(toLink.m_From.Inter is StopIntersection))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Expects Inter to be a ComplexIntersection when not real; the caller in this file checks
		/// that first.
		/// </summary>
		internal static bool IsStopIntersectionExit(IntersectionAppearance appearance)
		{
			if (appearance.Inter.isRealIntersection) return false;

			var app = appearance;
			Intersection left = app.Route.Inter;
			ComplexIntersection middle = app.Inter as ComplexIntersection;

			Intersection right = middle.GetOtherEnd();

			// A stop on one side reached by an off-street link while the other link is on-street
			// qualifies if it has a directions address or shares the middle's primary name.
			if (left is StopIntersection || right is StopIntersection)
			{
				var leftLink = left.LinkTo(middle);
				var rightLink = middle.LinkTo(right);

				if (left is StopIntersection && leftLink.IsOffStreet && !rightLink.IsOffStreet)
				{
					var stop = left as StopIntersection;
					return stop.DirectionsGenerationAddress != null || stop.HasSamePrimaryName(middle);
				}
				else if (right is StopIntersection && rightLink.IsOffStreet && !leftLink.IsOffStreet)
				{
					var stop = right as StopIntersection;
					return stop.DirectionsGenerationAddress != null || stop.HasSamePrimaryName(middle);
				}
			}
			return false;
		}

		internal static bool IsUTurnAtJunction(IntersectionDescription description, int linkCount, double turnAngle)
		{
			// Joined links need the same id, both on-street and an angle beyond 170 either way;
			// otherwise the other links plus one must equal linkCount with both on-street.
			if (ComplexIntersection.JoinsLinks(description.Intersection, description.outbound, description.inbound))
			{
				return description.outbound.LinkId == description.inbound.LinkId &&
					!description.outbound.OffStreet &&
					!description.inbound.OffStreet &&
					Math.Abs(turnAngle) > 170;
			}
			else
			{
				return description.OtherLinks.Count + 1 == linkCount &&
					(!description.outbound.OffStreet &&
					!description.inbound.OffStreet);
			}
		}

		/// <summary>
		/// Input for ResolveTurn, filled by the caller; TryResolveSpecialCase may overwrite
		/// ThroughLink and ChangesName.
		/// </summary>
		internal class TurnContext
		{
			bool takingThroughLink;
			IntersectionBuilder.LinkHeading throughLink;
			DirectionLink currentLink;
			double turnAngle;
			DirectionLink nextLink;
			int linkCount;
			IntersectionAppearance interApp;
			bool changesName;
			bool hasStraightAhead;
			double minTurn;
			bool changeHwy;
			double maxLeft;
			bool hasOtherSameName;
			double maxRight;
			bool apOffStreet;
			bool initialRight;
			bool initialLeft;

			public bool TakingThroughLink
			{
				get { return this.takingThroughLink; }
				set { this.takingThroughLink = value; }
			}

			public IntersectionBuilder.LinkHeading ThroughLink
			{
				get { return this.throughLink; }
				set { this.throughLink = value; }
			}

			public DirectionLink CurrentLink
			{
				get { return this.currentLink; }
				set { this.currentLink = value; }
			}

			public double TurnAngle
			{
				get { return this.turnAngle; }
				set { this.turnAngle = value; }
			}

			public DirectionLink NextLink
			{
				get { return this.nextLink; }
				set { this.nextLink = value; }
			}

			public int LinkCount
			{
				get { return this.linkCount; }
				set { this.linkCount = value; }
			}

			public IntersectionAppearance InterApp
			{
				get { return this.interApp; }
				set { this.interApp = value; }
			}

			public bool ChangesName
			{
				get { return this.changesName; }
				set { this.changesName = value; }
			}

			public bool HasStraightAhead
			{
				get { return this.hasStraightAhead; }
				set { this.hasStraightAhead = value; }
			}

			public double MinTurn
			{
				get { return this.minTurn; }
				set { this.minTurn = value; }
			}

			public bool ChangeHwy
			{
				get { return this.changeHwy; }
				set { this.changeHwy = value; }
			}

			public double MaxLeft
			{
				get { return this.maxLeft; }
				set { this.maxLeft = value; }
			}

			public bool HasOtherSameName
			{
				get { return this.hasOtherSameName; }
				set { this.hasOtherSameName = value; }
			}

			public double MaxRight
			{
				get { return this.maxRight; }
				set { this.maxRight = value; }
			}

			public bool APOffStreet
			{
				get { return this.apOffStreet; }
				set { this.apOffStreet = value; }
			}

			public bool InitialRight
			{
				get { return this.initialRight; }
				set { this.initialRight = value; }
			}

			public bool InitialLeft
			{
				get { return this.initialLeft; }
				set { this.initialLeft = value; }
			}
		}

		internal class TurnChoice
		{
			public bool LeftChosen;
			public bool RightChosen;

			public void SwapSides()
			{
				var temp = this.LeftChosen;
				this.LeftChosen = this.RightChosen;
				this.RightChosen = temp;
			}

			/// <summary>
			/// A direction other than Left or Right leaves both flags unchanged.
			/// </summary>
			public void SetSide(TurnDirection direction, bool value)
			{
				if (direction == TurnDirection.Left)
				{
					this.LeftChosen = value;
				}
				else if (direction == TurnDirection.Right)
				{
					this.RightChosen = value;
				}
			}
		}
	}
}
