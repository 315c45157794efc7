/*
 * Event for a fork in the road, setting its street and links from an intersection description. It
 * turns the fork into movement flags and builds the SplitMovement for it.
 */
namespace Zennetia.SyraLor.Routing
{
    using SerializeAll = global::Support.SerializeAllAttribute;

	[Zennetia.SyraLor.Internal.JSONSerializable]
	[SerializeAll(AllMembers = true)]
	[Zennetia.SyraLor.Internal.Unobfuscated]
	class SplitMovementEvent : MovementEvent
	{
		/// <summary>
		/// In the shown code only the interDesc setter assigns this, and GetMovementType and
		/// CreateMovement both read it.
		/// </summary>
		IntersectionDescription idesc;

		public SplitMovementEvent(IntersectionDescription intr, Directions directions)
			: base(intr, directions)
		{
		}

        protected SplitMovementEvent()
		{
		}

		public IntersectionDescription interDesc
		{
			set
			{
				idesc = value;
				// The target street and first and last links all come from the same description,
				// so they always match the stored idesc.
				TargetStreet = idesc.GetTargetStreetName();
				FirstLink = value.inbound;
				LastLink = value.outbound;
			}
		}
		
		/// <summary>
		/// Uses the same side rules as the SplitMovement constructor and ORs them into the flags,
		/// e.g. Split|SkipBypass|Left. A zero heading change adds no side flag, where the movement
		/// would give None.
		/// </summary>
		internal override MovementType GetMovementType()
		{
			MovementType mvt = MovementType.Split;
			if (idesc.Type == IntersectionType.int_SkipBypass)
				mvt |= MovementType.SkipBypass;
			var diff = idesc.ExitHeading - idesc.EntryHeading;
			if(diff < -180)
				diff += 360;
			if (diff > 180)
				diff -= 360;

			if (idesc.TurnLeft)
				mvt |= MovementType.Left;
			else if (idesc.TurnRight)
				mvt |= MovementType.Right;
			else if (idesc.Hasleft && !idesc.Hasright)
				mvt |= MovementType.Right;
			else if (idesc.Hasright && !idesc.Hasleft)
				mvt |= MovementType.Left;
			else if (diff < 0)
				mvt |= MovementType.Left;
			else if (diff > 0)
				mvt |= MovementType.Right;
			
			return mvt;
		}

		public override Movement CreateMovement()
		{
			var movement = new SplitMovement(this, idesc);
			// The created movement is kept in m_Direction as well as returned.
			m_Direction = movement;
			return movement;
		}
	}
}
