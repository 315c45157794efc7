/*
 * Departure event that derives its heading, target street and first and last links from an
 * IntersectionDescription. These values are recomputed each time InterDesc is set. CreateMovement
 * builds a DepartureMovement from the event and keeps it in m_Direction.
 */
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Routing {
	[JSONSerializable, Unobfuscated, SerializeAll(AllMembers = true)]
	internal class DepartureMovementEvent : MovementEvent {
		protected DepartureMovementEvent() { }

		#region SpecialisedMovementEventFunctions
		public DepartureMovementEvent(IntersectionDescription intr, Directions directions)
			: base(intr, directions) {
				UpdateSelfForNewInterDesc();
		}

		public IntersectionDescription InterDesc { get { return inter; }
			set {
				inter = value;

				UpdateSelfForNewInterDesc();
			}
		}

		private void UpdateSelfForNewInterDesc() {
			DirectionLink link = inter.outbound;
			while(link != null && link.HasZeroLength) link = link.Next;
			// The link counts as an access point when it ends at a ComplexIntersection or is
			// followed by an off-street link.
			bool justAP = link != null && (link.m_To.Inter is ComplexIntersection || link.Next != null && link.Next.OffStreet);

			if(link != null && link.OffStreet) {
				bool isOnOrthogonalAP = link.m_To.Inter is ComplexIntersection && TurnResolver.IsStopIntersectionExit(link.m_To);
				// An off-street link is stepped past unless it is an access point that is not an
				// orthogonal stop exit.
				if(!justAP || isOnOrthogonalAP) {
					link = link.Next;
				}
			}

			// If no link remains, or only an off-street non-access-point link, the heading becomes
			// -1 and the intersection's exit street name is used.
			if(link != null && !(link.OffStreet && !justAP)) {
				heading = link.StartHeading;
				TargetStreet = link.name;
			} else {
				heading = -1;

				TargetStreet = inter.ExitStreetName;
			}
			FirstLink = inter.inbound;
			LastLink = inter.outbound;
		}
		#endregion

		internal override MovementType GetMovementType() {
			// Combines the Depart flag with the turn side.
			return MovementType.Depart | (inter.TurnLeft ? MovementType.Left : MovementType.Right);
		}

		public override Movement CreateMovement() {
			this.m_Direction = new DepartureMovement(this);
			return this.m_Direction;
		}
	}
}
