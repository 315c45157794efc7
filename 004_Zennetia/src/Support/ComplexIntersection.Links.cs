namespace Support
{
    // The ways an overlay (off-street access point) intersection joins the links around it,
    // used by the turn resolver and the movements.
    internal partial class ComplexIntersection
    {
        /// <summary>
        /// True when the intersection is an overlay intersection that the two links meet at
        /// directly, one ending at it and the other starting at it.
        /// </summary>
        internal static bool JoinsLinks(Zennetia.SyraLor.Routing.Intersection intersection, Zennetia.SyraLor.Routing.DirectionLink first, Zennetia.SyraLor.Routing.DirectionLink second)
        {
            if (!(intersection is ComplexIntersection) || first == null || second == null)
            {
                return false;
            }
            return TouchesAt(first, intersection) && TouchesAt(second, intersection);
        }

        private static bool TouchesAt(Zennetia.SyraLor.Routing.DirectionLink link, Zennetia.SyraLor.Routing.Intersection intersection)
        {
            return (link.m_From != null && Equals(link.m_From.Inter, intersection)) || (link.m_To != null && Equals(link.m_To.Inter, intersection));
        }

        /// <summary>
        /// True when two off-street links meet at an overlay intersection that joins them: the
        /// way through the access point turns, so it is described as a change of street.
        /// </summary>
        internal static bool IsOffStreetTurn(Zennetia.SyraLor.Routing.Intersection intersection, Zennetia.SyraLor.Routing.DirectionLink next, Zennetia.SyraLor.Routing.DirectionLink current)
        {
            return JoinsLinks(intersection, next, current) && next.LinkId != current.LinkId;
        }

        /// <summary>
        /// True unless the movement goes from an on-street link onto an off-street one.
        /// </summary>
        internal static bool MovementIsNotBetweenOnStreetToOffStreet(Zennetia.SyraLor.Routing.IntersectionDescription description)
        {
            return !(description.inbound != null && description.outbound != null && !description.inbound.OffStreet && description.outbound.OffStreet);
        }

        /// <summary>
        /// The intersection at the far end of the overlay: the one it connects to that is not the
        /// intersection it lies over.
        /// </summary>
        internal Zennetia.SyraLor.Routing.Intersection GetOtherEnd()
        {
            Zennetia.SyraLor.Routing.Intersection result = null;
            foreach (Zennetia.SyraLor.Routing.Intersection.Link current in this.Links)
            {
                if (!Equals(current.other, this.UnderylyingIntersection))
                {
                    result = current.other;
                }
            }
            return result;
        }
    }
}
