/*
 * Turns a roundabout movement event into a public, serializable movement carrying the exit number
 * and turn direction. The event encodes its exit into the movement type flags and builds the
 * movement from itself. It also records whether its turn direction is one of the definite values.
 */
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
	/// <summary>
	/// Describes a movement on a roundabout.
	/// </summary>
	[SerializeAll(AllMembers = true)]
	[Unobfuscated]
	[JSONSerializable]
	public class RoundAboutMovement : Movement
	{
		internal RoundAboutMovement(RoundAboutMovementEvent ev)
			: base(ev)
		{
			// Both values are copied from the event at construction. The movement keeps them after
			// the event changes.
			ExitNumber = ev.ExitNumber;
			TurnDirection = ev.TurnDirection;
		}

		private RoundAboutMovement() { }

		/// <summary>
		/// How many exits have been passed including the current one.
		/// </summary>
		[Serialize]
		public int ExitNumber { get; private set; }

		/// <summary>
		/// The direction of the turn on the roundabout. Only in 3.6.3.4+
		/// </summary>
		[Serialize(StartAtVersion = "3.6.3.4")]
		public RoundAboutTurnDirection TurnDirection { get; private set; }

		/// <summary>
		/// ("gb_exit_roundabout")
		/// </summary>
		protected internal override string XmlDirectionId
		{
			get { return "gb_exit_roundabout"; }
		}
	}

	[Unobfuscated]
	[SerializeAll(AllMembers = true)]
	[JSONSerializable]
	class RoundAboutMovementEvent : MovementEvent
	{
		[Serialize]
		public int ExitNumber;
		[Serialize(OnlyIf = GeoStreamMode.Navigation)]
		public IntersectionDescription Entry;

		protected RoundAboutMovementEvent() { }

		public RoundAboutMovementEvent(IntersectionDescription entry, IntersectionDescription intr, Routing.Directions directions)
			: base(intr, directions)
		{
			Entry = entry;
		}

		internal override MovementType GetMovementType()
		{
			// The exit number is OR'd into the Roundabout flag, so exit 2 gives Roundabout | 2.
			return MovementType.Roundabout | (MovementType)ExitNumber;
		}


		public override Movement CreateMovement()
		{
			// Each call builds a new movement, stores it in m_Direction and returns that same
			// instance.
			m_Direction = new RoundAboutMovement(this);
			return m_Direction;
		}

		internal RoundAboutTurnDirection TurnDirection { get; set; }

		internal bool HasDefiniteTurnDirection
		{
			// Only Left, Right, None and UTurn count as definite. Every other enum value returns
			// false.
			get { return TurnDirection == RoundAboutTurnDirection.Left || TurnDirection == RoundAboutTurnDirection.Right || TurnDirection == RoundAboutTurnDirection.None || TurnDirection == RoundAboutTurnDirection.UTurn; }
		}
	}
}
