/*
 * Builds the final instruction of a route from an ArrivalMovementEvent. It sets the destination
 * text and house number, an optional left or right arrival turn with the street on that side, and
 * a distance summed from that side's intersection up to the arrival intersection.
 */
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
    [SerializeAll(AllMembers = true)]
    [JSONSerializable]
    public class ArrivalMovement : Movement
    {
        /// <summary>
        /// A turn is reported only when the last segment of Dir.Points is longer than this. For
        /// example, a 3 m final segment leaves Direction at None.
        /// </summary>
        private const int MinDistanceForArrivalTurn = 5; // meters

        /// <summary>
        /// Backs PrevDistance: the constructor fills it by summing ExitDistance values, and the
        /// setter fills it with MathUtil.UnitsToRadians.
        /// </summary>
        private double m_prevDistanceRadians;

        internal ArrivalMovement(ArrivalMovementEvent movement) : base(movement)
        {           
            IntersectionDescription desc = null;
            // The cast expects the following event to be an ArriveEvent. A stop with a non-empty
            // description becomes the destination, and no number is given.
            RouteStop stop = (movement.next as ArriveEvent).RouteStop;
            if (stop != null && stop.Description != null && stop.Description != string.Empty)
            {
                this.Destination = stop.Description;
                Number = null;
            }
            else
            {
                IntersectionDescription inter;
                // Uses the next intersection when there is one, otherwise the current one. It
                // reverse geocodes only when that intersection has no stored directions address.
                if (movement.interDesc.next != null)
                {
                    inter = movement.interDesc.next;
                }
                else
                {
                    inter = movement.interDesc;
                }

                Address address = inter.Intersection.DirectionsGenerationAddress;
                if (address == null)
                {
                    address = GeoCoder.ReverseGeoCode(inter.loc);
                }

                Destination = address.Names[0];
                // A negative number means there is no house number, so -1 gives null and 12 gives
                // "12".
                Number = address.Number > -1 ? address.Number.ToString() : null;
            }

            Direction = TurnDirection.None;
            PrevStreet = string.Empty;

            // Turn detection runs only when the outbound link has LinkId 1; otherwise Direction
            // stays None and PrevStreet stays empty.
            if (movement.interDesc.outbound.LinkId == 1)
            {
                int end = Dir.Points.Length;

                double distance = Dir.Points[end - 1].DistanceTo(Dir.Points[end - 2], DistanceUnit.METERS);

                bool distanceOk = distance > MinDistanceForArrivalTurn;

                // Below -45 degrees is a left arrival and above 45 is a right one. For example,
                // -30 matches neither, leaves desc null and makes the summed distance 0.
                if (movement.interDesc.MovementDegrees < -45)
                {
                    if (distanceOk)
                    {
                        Direction = TurnDirection.Left;
                    }

                    // The left street of the previous left intersection names the street on the
                    // arrival side, and that intersection is where the distance count starts.
                    if (movement.PrevLeft != null)
                    {
                        PrevStreet = movement.PrevLeft.LeftStreetName;
                    }
                    desc = movement.PrevLeft;
                }
                else if (movement.interDesc.MovementDegrees > 45)
                {
                    if (distanceOk)
                    {
                        Direction = TurnDirection.Right;
                    }

                    if (movement.PrevRight != null)
                    {
                        PrevStreet = movement.PrevRight.RightStreetName;
                    }
                    desc = movement.PrevRight;
                }
            }

            var prevDist = 0.0;
            // Follows the next chain up to the arrival intersection and adds each ExitDistance.
            // The arrival intersection's own distance is not added, and a null desc gives 0.
            while (desc != null && desc != movement.interDesc)
            {
                prevDist += desc.ExitDistance;
                desc = desc.next;
            }
            m_prevDistanceRadians = prevDist;
        }
        private ArrivalMovement() { }

        [Serialize]
        public string Destination { get; private set; }

        [Serialize]
        public string Number { get; private set; }

        [Serialize]
        public TurnDirection Direction { get; private set; }

        [Serialize]
        public DistanceValue PrevDistance
        {
            get
            {
                // Reports the stored value in the unit set chosen by the owning directions.
                return new DistanceValue(m_prevDistanceRadians, Dir.directions.UnitsEffectiveValue);
            }
            set
            {
                // Converts the incoming value from its primary distance unit into the stored form.
                DistanceUnit unit = DistanceValue.FindPrimaryDistanceUnit(value.Units);
                m_prevDistanceRadians = MathUtil.UnitsToRadians(value.Value, unit);
            }
        }

        [Serialize]
        public string PrevStreet { get; private set; }

        protected internal override string XmlDirectionId
        {
            get
            {
                return "gb_arrival_instruction";
            }
        }
    }
}
