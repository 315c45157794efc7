/*
 * Builds the driver-facing movement for a fork in the road from an intersection description.
 */
namespace Zennetia.SyraLor.Routing
{
    using SerializeAll = global::Support.SerializeAllAttribute;

	/// <summary>
	/// A movement that indicates a road that you <see href="http://en.wikipedia.org/wiki/Fork_(road)">fork</see> onto.
	/// </summary>
	[Zennetia.SyraLor.Internal.JSONSerializable]
	[SerializeAll(AllMembers = true)]
	public class SplitMovement : Movement
	{
		[Zennetia.SyraLor.Internal.Serialize]
		IntersectionType m_IntersectionType;

		/// <summary>
		/// The side is chosen by precedence. An explicit TurnLeft or TurnRight flag wins first.
		/// Next, a fork with a branch only on the left means keeping right, and one only on the
		/// right means keeping left. After that, the sign of the heading change decides, and zero
		/// gives None.
		/// </summary>
		internal SplitMovement(SplitMovementEvent ev, IntersectionDescription idesc)
			: base(ev)
		{
			m_IntersectionType = idesc.Type;
			// The heading change is wrapped into -180..180; for example, exit 10 minus entry 350
			// gives -340, which becomes +20 and so Right.
			double diff = idesc.ExitHeading - idesc.EntryHeading;
			if(diff < -180)
				diff += 360;
			if (diff > 180)
				diff -= 360;
			if (idesc.TurnLeft)
				Direction = Navigation.TurnDirection.Left;
			else if (idesc.TurnRight)
				Direction = Navigation.TurnDirection.Right;
			else 
				if (idesc.Hasleft && !idesc.Hasright)
					Direction = Navigation.TurnDirection.Right;
				else
					if (idesc.Hasright && !idesc.Hasleft)
						Direction = Navigation.TurnDirection.Left;
					else
						if (diff < 0)
							Direction = Navigation.TurnDirection.Left;
						else
							if (diff > 0)
								Direction = Navigation.TurnDirection.Right;
							else
								Direction = Navigation.TurnDirection.None;
		}
		
		private SplitMovement()
		{
		}

		/// <summary>
		/// Gets the side of the road you fork off onto.
		/// </summary>
		[Zennetia.SyraLor.Internal.Serialize]
		public Navigation.TurnDirection Direction { get; private set; }
		
		/// <summary>
		/// SkipBypass intersections use the overbridge text id, and every other type uses the
		/// road-splits one.
		/// </summary>
		protected internal override string XmlDirectionId
		{
			get
			{
				if (m_IntersectionType == IntersectionType.int_SkipBypass)
					return "gb_keep_off_overbridge";
				else
					return "gb_road_splits_into_two";
			}
		}
	}
}
