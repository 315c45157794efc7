using System;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// One entry of a Directions list: a Movement (something to do) or a Note (something to know).
    /// It is made from the driving event that the directions state machine produced; its text comes
    /// from the messages bundle under <see cref="XmlDirectionId"/>.
    /// </summary>
    [JSONSerializable, Unobfuscated]
    public abstract class Direction
    {
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal DrivingEvent m_Dir;

        protected Direction()
        {
        }

        internal Direction(DrivingEvent ev)
        {
            m_Dir = ev;
        }

        /// <summary>The driving event this direction was made from.</summary>
        internal DrivingEvent Dir
        {
            get { return m_Dir; }
        }

        /// <summary>The phrase id of this direction in the "Directions" messages.</summary>
        protected internal abstract string XmlDirectionId { get; }

        /// <summary>True for the movement that arrives at a stop.</summary>
        public bool IsArrival
        {
            get { return this is ArrivalMovement; }
        }

        /// <summary>True for the movement that leaves a stop.</summary>
        public bool IsDeparture
        {
            get { return this is DepartureMovement; }
        }

        /// <summary>Where the direction takes place.</summary>
        public LatLon Location
        {
            get { return m_Dir == null ? LatLon.Empty : m_Dir.location; }
        }

        /// <summary>The street the direction leads onto.</summary>
        public string Street
        {
            get { return m_Dir == null ? null : m_Dir.TargetStreet; }
        }

        /// <summary>The eight points of the compass.</summary>
        public enum CompassDirection
        {
            North,
            NorthEast,
            East,
            SouthEast,
            South,
            SouthWest,
            West,
            NorthWest,
        }

        /// <summary>The compass point of the heading after the direction (North when unknown).</summary>
        public CompassDirection Heading
        {
            get
            {
                double degrees = m_Dir == null || m_Dir.heading < 0 ? 0 : m_Dir.heading % 360;
                // Each point covers 45 degrees centred on it: 337.5 to 22.5 is North.
                return (CompassDirection)((int)Math.Floor((degrees + 22.5) / 45) % 8);
            }
        }

        /// <summary>The compass point of the heading as text, for example "NorthEast".</summary>
        public string HeadingString
        {
            get { return Heading.ToString(); }
        }

        /// <summary>Distance from the previous movement to this direction.</summary>
        public double GetDistance(DistanceUnit units)
        {
            return m_Dir == null ? 0 : MathUtil.DistToUnits(m_Dir.distance, units);
        }

        /// <summary>Time from the previous movement to this direction.</summary>
        public TimeSpan Time
        {
            get { return m_Dir == null ? TimeSpan.Zero : TimeSpan.FromSeconds(m_Dir.Time); }
        }

        /// <summary>Time the direction itself takes.</summary>
        public TimeSpan Duration
        {
            get { return m_Dir == null ? TimeSpan.Zero : TimeSpan.FromSeconds(m_Dir.Duration); }
        }

        /// <summary>The intersection appearance where the direction begins.</summary>
        internal IntersectionAppearance BeginAppearance
        {
            get
            {
                if (m_Dir == null)
                {
                    return null;
                }
                if (m_Dir.FirstLink != null)
                {
                    return m_Dir.FirstLink.m_From;
                }
                return m_Dir.inter == null ? null : m_Dir.inter.IntersectionAppearance;
            }
        }

        /// <summary>The intersection appearance where the direction ends.</summary>
        internal IntersectionAppearance EndAppearance
        {
            get
            {
                if (m_Dir == null)
                {
                    return null;
                }
                if (m_Dir.LastLink != null)
                {
                    return m_Dir.LastLink.m_To;
                }
                return m_Dir.inter == null ? null : m_Dir.inter.IntersectionAppearance;
            }
        }

        /// <summary>The directions this direction belongs to.</summary>
        internal Directions Directions
        {
            get { return m_Dir == null ? null : m_Dir.directions; }
        }

        /// <summary>The text of this direction in the messages bundle of its directions.</summary>
        public string Description
        {
            get
            {
                MessagesBundle bundle = Directions != null ? Directions.MessagesBundleEffectiveValue : Settings.MessagesBundle;
                return bundle.GetString("Directions", XmlDirectionId, this);
            }
        }

        /// <summary>The text of the direction, as written into route files.</summary>
        public string Instructions
        {
            get { return Description; }
        }

        /// <summary>The path driven during the direction.</summary>
        public LatLon[] Points
        {
            get { return m_Dir == null ? new LatLon[0] : m_Dir.Points; }
        }

        /// <summary>Draws the path of this direction over the route (the selected direction).</summary>
        public void Render(System.Drawing.Graphics graphics, RenderContext rc)
        {
            LatLon[] points = Points;
            if (points.Length < 2)
            {
                return;
            }
            System.Drawing.Point[] pins = new System.Drawing.Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                int x, y;
                rc.Map.LatLontoXY(out x, out y, points[i]);
                pins[i] = new System.Drawing.Point(x, y);
            }
            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(200, System.Drawing.Color.Yellow), 6))
            {
                graphics.DrawLines(pen, pins);
            }
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>A direction that asks the driver to do something.</summary>
    [JSONSerializable, Unobfuscated]
    public abstract class Movement : Direction
    {
        protected Movement()
        {
        }

        internal Movement(MovementEvent ev)
            : base(ev)
        {
        }

        /// <summary>The kind of movement, with its side and number.</summary>
        public MovementType MovementType
        {
            get { return Dir == null ? MovementType.None : ((MovementEvent)Dir).GetMovementType(); }
        }

        /// <summary>The route node where the movement begins.</summary>
        public MovementNode FirstNode
        {
            get { return NodeOf(Dir == null ? null : Dir.inter); }
        }

        /// <summary>The route node where the movement ends.</summary>
        public MovementNode LastNode
        {
            get
            {
                if (Dir == null || Dir.inter == null)
                {
                    return null;
                }
                IntersectionDescription desc = Dir.inter;
                if (Dir.LastLink != null)
                {
                    while (desc.next != null && desc.outbound != Dir.LastLink)
                    {
                        desc = desc.next;
                    }
                }
                return NodeOf(desc);
            }
        }

        [Serialize]
        System.Collections.Generic.List<MovementTag> m_Tags;

        /// <summary>Objects tagged onto this movement (see Directions.AddTag).</summary>
        public MovementTag[] Tags
        {
            get { return m_Tags == null ? new MovementTag[0] : m_Tags.ToArray(); }
        }

        internal void AddTag(MovementTag tag)
        {
            if (m_Tags == null)
            {
                m_Tags = new System.Collections.Generic.List<MovementTag>();
            }
            m_Tags.Add(tag);
        }

        static MovementNode NodeOf(IntersectionDescription desc)
        {
            if (desc == null)
            {
                return null;
            }
            return desc.Node ?? new MovementNode(desc);
        }
    }

    /// <summary>A direction that tells the driver something along the way.</summary>
    [JSONSerializable, Unobfuscated]
    public abstract class Note : Direction
    {
        protected Note()
        {
        }

        internal Note(DrivingNoteEvent ev, Directions dirs)
            : base(ev)
        {
            if (ev != null && ev.directions == null)
            {
                ev.directions = dirs;
            }
        }

        /// <summary>The kind of note.</summary>
        public NoteType NoteType
        {
            get { return ((DrivingNoteEvent)Dir).GetNoteType(); }
        }

        /// <summary>Distance the note covers (a tollway or freeway length).</summary>
        public double GetNoteDistance(DistanceUnit units)
        {
            return MathUtil.DistToUnits(((DrivingNoteEvent)Dir).NoteDistance, units);
        }
    }
}
