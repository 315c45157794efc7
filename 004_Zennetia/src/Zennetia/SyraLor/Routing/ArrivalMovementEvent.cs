/*
 * Route event for the arrival at a stop: it records the arrival intersection and the nearby left
 * and right intersections, and creates an ArrivalMovement from itself. Setting interDesc copies
 * the target street, heading and first and last links from that intersection, reverse geocoding
 * when the entering street has no name. The two destination names are computed on first read and
 * cached, and members marked OnlyIf Navigation are serialized only in that mode.
 */
using Support;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    [JSONSerializable]
    [SerializeAll(AllMembers = true)]
    internal class ArrivalMovementEvent : MovementEvent
    {
        /// <summary>
        /// ArrivalMovement reads these for a left or right arrival; either may be null.
        /// </summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        public IntersectionDescription PrevLeft;

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        public IntersectionDescription PrevRight;

        /// <summary>
        /// Backing field for interDesc, serialized in Navigation mode.
        /// </summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        private IntersectionDescription idesc;

        private string m_DestinationName;
        private string m_DestinationPrimaryName;

        protected ArrivalMovementEvent() { }

        public ArrivalMovementEvent(IntersectionDescription intr, Directions directions)
            : base(intr, directions) { }

        public IntersectionDescription interDesc
        {
            get { return idesc; }
            // Needs a non-null value, and each set overwrites TargetStreet, heading, FirstLink and
            // LastLink.
            set
            {
                idesc = value;
                this.TargetStreet = idesc.EnterStreetName;

                // An unnamed entering street is looked up at the location of the intersection's
                // last element. A failed or nameless lookup keeps the original empty name.
                if (string.IsNullOrEmpty(this.TargetStreet))
                {
                    Address a = GeoCoder.ReverseGeoCode(idesc.last.loc);
                    this.TargetStreet = a != null && a.Names.Length > 0 ? a.Names[0] : this.TargetStreet;
                }
                this.heading = idesc.ExitHeading;

                this.FirstLink = value.inbound;
                this.LastLink = value.outbound;
            }
        }

        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        [OptionalMember]
        internal string DestinationName
        {
            get
            {
                // Null means not computed yet. GetDestinationName can return null, and then the
                // lookup repeats on every read.
                if (m_DestinationName == null)
                {
                    m_DestinationName = GetDestinationName();
                }
                return m_DestinationName;
            }
            private set
            {
                m_DestinationName = value;
            }

        }

        [OptionalMember]
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal string DestinationPrimaryName
        {
            get
            {
                if (m_DestinationPrimaryName == null)
                {
                    IntersectionDescription idesc;
                    // Chooses the intersection the same way as GetDestinationName. It caches
                    // string.Empty instead of null when the lookup fails, so the reverse geocode
                    // runs only once.
                    if (this.idesc.next != null)
                    {
                        idesc = this.idesc.next;
                    }
                    else
                    {
                        idesc = this.idesc;
                    }
                    Address a = GeoCoder.ReverseGeoCode(idesc.loc);
                    m_DestinationPrimaryName = a == null ? string.Empty : a.PrimaryName;
                }
                return m_DestinationPrimaryName;
            }
            private set
            {
                m_DestinationPrimaryName = value;
            }
        }

        private string GetDestinationName()
        {
            string name = null;

            // next must be an ArriveEvent. A non-empty stop description wins over any geocoded
            // name.
            RouteStop stop = (next as ArriveEvent).RouteStop;
            if (stop != null && !string.IsNullOrEmpty(stop.Description))
            {
                name = stop.Description;
            }
            else
            {
                IntersectionDescription idesc;
                if (this.idesc.next != null)
                {
                    idesc = this.idesc.next;
                }
                else
                {
                    idesc = this.idesc;
                }
                Address a = GeoCoder.ReverseGeoCode(idesc.loc);
                if (a != null && a.Names.Length > 0)
                {
                    // Prefixes the house number when there is one. Number 12 with name "Main St"
                    // gives "12 Main St", while Number -1 gives just "Main St".
                    name = (a.Number > -1 ? a.Number.ToString() + " " : string.Empty) + a.Names[0];
                }
            }

            return name;
        }

        internal override MovementType GetMovementType()
        {
            MovementType type = MovementType.Arrive;
            // Uses the same ±45 degree thresholds as ArrivalMovement. For example, 60 gives Arrive
            // | Right and 10 gives Arrive alone.
            if (idesc.MovementDegrees < -45)
            {
                type |= MovementType.Left;
            }
            else if (idesc.MovementDegrees > 45)
            {
                type |= MovementType.Right;
            }
            return type;
        }

        public override Movement CreateMovement()
        {
            // Each call builds a new movement, stores it in m_Direction and also returns it.
            m_Direction = new ArrivalMovement(this);
            return m_Direction;
        }
    }
}
