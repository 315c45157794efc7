using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>The route enters another state or region.</summary>
    [JSONSerializable]
    public class StateChangesNote : Note
    {
        internal StateChangesNote(StateChangesNoteEvent ev, Directions dirs)
            : base(ev, dirs)
        {
            // Region and Country are copied so that the serialized note does not depend on the
            // event.
            Region = ev.Region;
            Country = ev.Country;
        }

        /// <summary>
        /// Parameterless constructor for the serializer.
        /// </summary>
        private StateChangesNote()
        {
        }

        /// <summary>The region entered.</summary>
        [Serialize]
        public string Region { get; private set; }

        /// <summary>The country of the region entered.</summary>
        [Serialize]
        public Country Country { get; private set; }

        protected internal override string XmlDirectionId
        {
            get { return "gb_state_changes"; }
        }
    }

    [JSONSerializable, Unobfuscated]
    internal class StateChangesNoteEvent : DrivingNoteEvent
    {
        [Serialize]
        internal string Region;

        [Serialize]
        internal Country Country;

        protected StateChangesNoteEvent()
        {
        }

        public StateChangesNoteEvent(LatLon loc, string region, IntersectionDescription where, Country country, Directions directions)
            : base(where, directions)
        {
            Loc = loc;
            Region = region;
            Country = country;
            // TargetStreet is the exit street of the intersection passed as where.
            TargetStreet = where.ExitStreetName;
        }

        internal override NoteType GetNoteType()
        {
            return NoteType.StateChange;
        }

        public override Note CreateNote(Directions directions)
        {
            // Each call builds a new note and replaces the one held in m_Direction.
            m_Direction = new StateChangesNote(this, directions);
            return m_Direction;
        }
    }
}
