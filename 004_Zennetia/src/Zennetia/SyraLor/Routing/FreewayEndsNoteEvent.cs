/*
 * Driving note event for the point where a freeway ends; it stores the first point of the outbound
 * segment and the exit street name from the intersection description, and builds a
 * FreewayEndsNote, also kept in m_Direction.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    [JSONSerializable]
    [Unobfuscated]
    internal class FreewayEndsNoteEvent : DrivingNoteEvent
    {
        protected FreewayEndsNoteEvent()
        {
        }

        public FreewayEndsNoteEvent(IntersectionDescription where, Directions directions)
            : base(where, directions)
        {
            Loc = where.outbound.FirstPoint;
            TargetStreet = where.ExitStreetName;
        }

        internal override NoteType GetNoteType()
        {
            return NoteType.FreewayEnds;
        }

        public override Note CreateNote(Directions directions)
        {
            m_Direction = new FreewayEndsNote(this, directions);
            return m_Direction;
        }
    }
}
