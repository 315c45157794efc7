using System;
using System.Collections;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// One event of the directions state machine (Support/dvm.cs): a departure, a movement, an
    /// arrival or a stretch driven straight on. Events form a chain through next/prev; setting next
    /// also links the new event back. The directions builder turns each event into a Direction.
    /// </summary>
    [Unobfuscated, JSONSerializable]
    internal abstract class DrivingEvent
    {
        private DrivingEvent m_next;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal DrivingEvent prev;

        /// <summary>The intersection where this event takes place.</summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal IntersectionDescription inter;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal Directions directions;

        /// <summary>Street the event leads onto.</summary>
        [Serialize]
        internal string TargetStreet;

        /// <summary>The last street name recorded while driving this event.</summary>
        internal string last_street;

        /// <summary>Heading leaving the event, in degrees; -1 when unknown.</summary>
        [Serialize]
        internal double heading = -1;

        /// <summary>Distance driven up to this event, in radians.</summary>
        [Serialize]
        internal double distance;

        /// <summary>Seconds since the previous movement.</summary>
        [Serialize]
        internal double Time;

        /// <summary>Seconds the movement itself takes.</summary>
        [Serialize]
        internal double Duration;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal DirectionLink FirstLink;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal DirectionLink LastLink;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        private ArrayList notes;

        protected DrivingEvent()
        {
        }

        internal DrivingEvent(IntersectionDescription intr, Directions directions)
        {
            this.inter = intr;
            this.directions = directions;
            if (intr != null)
            {
                this.heading = intr.ExitHeading;
            }
        }

        internal DrivingEvent next
        {
            get { return m_next; }
            set
            {
                m_next = value;
                if (value != null)
                {
                    value.prev = this;
                }
            }
        }

        /// <summary>Where the event takes place.</summary>
        internal LatLon location
        {
            get { return inter == null ? LatLon.Empty : inter.loc; }
        }

        internal void AddNote(DrivingNoteEvent note)
        {
            if (notes == null)
            {
                notes = new ArrayList();
            }
            notes.Add(note);
        }

        /// <summary>The notes attached to this event, or null when there are none.</summary>
        internal ArrayList GetNotes()
        {
            return notes;
        }

        /// <summary>The path driven during this event, from the first to the last link.</summary>
        internal LatLon[] Points
        {
            get
            {
                List<LatLon> points = new List<LatLon>();
                for (DirectionLink link = FirstLink; link != null; link = link.Next)
                {
                    foreach (LatLon p in link.points)
                    {
                        if (points.Count == 0 || !points[points.Count - 1].EqualsNoZ(p))
                        {
                            points.Add(p);
                        }
                    }
                    if (link == LastLink)
                    {
                        break;
                    }
                }
                return points.ToArray();
            }
        }
    }

    /// <summary>A driving event that becomes a Movement in the directions.</summary>
    [Unobfuscated, JSONSerializable]
    internal abstract class MovementEvent : DrivingEvent
    {
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        protected internal Movement m_Direction;

        protected MovementEvent()
        {
        }

        internal MovementEvent(IntersectionDescription intr, Directions directions)
            : base(intr, directions)
        {
        }

        internal abstract MovementType GetMovementType();

        public abstract Movement CreateMovement();
    }

    /// <summary>A driving event that becomes a Note in the directions.</summary>
    [Unobfuscated, JSONSerializable]
    internal abstract class DrivingNoteEvent : DrivingEvent
    {
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        protected internal Note m_Direction;

        /// <summary>Where the note applies.</summary>
        [Serialize]
        internal LatLon Loc;

        /// <summary>Distance the note covers, in radians (tollway or freeway length).</summary>
        [Serialize]
        internal double NoteDistance;

        protected DrivingNoteEvent()
        {
        }

        internal DrivingNoteEvent(IntersectionDescription where, Directions directions)
            : base(where, directions)
        {
            if (where != null)
            {
                Loc = where.loc;
            }
        }

        internal abstract NoteType GetNoteType();

        public abstract Note CreateNote(Directions directions);
    }

    /// <summary>The street changes its name while driving straight on.</summary>
    [Unobfuscated, JSONSerializable]
    internal class NameChangeNoteEvent : DrivingNoteEvent
    {
        protected NameChangeNoteEvent()
        {
        }

        public NameChangeNoteEvent(IntersectionDescription where, Directions directions)
            : base(where, directions)
        {
            TargetStreet = where.ExitStreetName;
        }

        internal override NoteType GetNoteType()
        {
            return NoteType.NameChange;
        }

        public override Note CreateNote(Directions directions)
        {
            m_Direction = new NameChangeNote(this, directions);
            return m_Direction;
        }
    }

    /// <summary>A waypoint is passed.</summary>
    [Unobfuscated, JSONSerializable]
    internal class WayPointEvent : DrivingNoteEvent
    {
        protected WayPointEvent()
        {
        }

        public WayPointEvent(IntersectionDescription where, Directions directions)
            : base(where, directions)
        {
            TargetStreet = where.ExitStreetName;
        }

        internal override NoteType GetNoteType()
        {
            return NoteType.WayPointPassed;
        }

        public override Note CreateNote(Directions directions)
        {
            m_Direction = new WayPointNote(this, directions);
            return m_Direction;
        }
    }
}
