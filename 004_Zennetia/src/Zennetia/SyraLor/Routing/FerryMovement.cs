using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>Boarding, leaving or changing a ferry.</summary>
    [JSONSerializable, Unobfuscated, SerializeAll(AllMembers = true)]
    public class FerryMovement : Movement
    {
        [Serialize]
        IntersectionType m_IntersectionType;

        internal FerryMovement(FerryMovementEvent ev)
            : base(ev)
        {
            // Only the intersection type is kept, because that is all XmlDirectionId needs once
            // the movement has been serialized without its event.
            m_IntersectionType = ev.inter.Type;
        }

        /// <summary>
        /// Parameterless constructor for the serializer.
        /// </summary>
        private FerryMovement()
        {
        }

        protected internal override string XmlDirectionId
        {
            get
            {
                // Every intersection type other than disembark or change counts as boarding, the
                // same default GetMovementType uses for EmbarkFerry.
                if (m_IntersectionType == IntersectionType.int_DisembarkFerry)
                {
                    return "gb_disembark_ferry";
                }
                if (m_IntersectionType == IntersectionType.int_ChangeFerry)
                {
                    return "gb_change_ferry";
                }
                return "gb_take_ferry";
            }
        }
    }

    [JSONSerializable, Unobfuscated, SerializeAll(AllMembers = true)]
    internal class FerryMovementEvent : MovementEvent
    {
        protected FerryMovementEvent()
        {
        }

        public FerryMovementEvent(IntersectionDescription intr, Directions directions)
            : base(intr, directions)
        {
            TargetStreet = intr.ExitStreetName;
            FirstLink = intr.inbound;
            LastLink = intr.outbound;
        }

        internal override MovementType GetMovementType()
        {
            // Keep these cases in step with FerryMovement.XmlDirectionId, which maps the same
            // intersection types to direction ids.
            switch (inter.Type)
            {
                case IntersectionType.int_DisembarkFerry:
                    return MovementType.DisembarkFerry;
                case IntersectionType.int_ChangeFerry:
                    return MovementType.ChangeFerry;
                default:
                    return MovementType.EmbarkFerry;
            }
        }

        public override Movement CreateMovement()
        {
            // Each call builds a new movement and replaces the one held in m_Direction.
            m_Direction = new FerryMovement(this);
            return m_Direction;
        }
    }
}
