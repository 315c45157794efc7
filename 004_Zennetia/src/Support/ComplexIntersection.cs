/*
 * Marks intersections as overlay ones by their type and answers whether a route point or link
 * touches such an intersection. An instance can wrap an existing routing Intersection, set only
 * through the constructor, and carries an overlay level that callers may read and change. The
 * static checks work on an intersection description with its neighbours, or on an intersection
 * with the ends of its two links.
 */
namespace Support
{
    internal partial class ComplexIntersection : VirtualIntersection2
    {
        private uint overlayLevel;
        private Zennetia.SyraLor.Routing.Intersection underlyingIntersection;

        internal ComplexIntersection()
        {
        }

        internal ComplexIntersection(Zennetia.SyraLor.Routing.Intersection intersection)
        {
            this.UnderylyingIntersection = intersection;
        }

        internal uint OverlayLevel
        {
            get { return this.overlayLevel; }
            set { this.overlayLevel = value; }
        }

        internal Zennetia.SyraLor.Routing.Intersection UnderylyingIntersection
        {
            get { return this.underlyingIntersection; }
            private set { this.underlyingIntersection = value; }
        }

        /// <summary>
        /// True when the description's own intersection, its next neighbour or its last neighbour
        /// is a ComplexIntersection; a null next or last counts as no overlay.
        /// </summary>
        internal static bool IsOverlayOrAdjacent(Zennetia.SyraLor.Routing.IntersectionDescription description)
        {
            if (!(description.Intersection is ComplexIntersection))
            {
                if (description.next == null || !(description.next.Intersection is ComplexIntersection))
                {
                    return description.last != null && description.last.Intersection is ComplexIntersection;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the intersection itself, the end of the inbound link or the start of the
        /// outbound link is a ComplexIntersection.
        /// </summary>
        internal static bool IsOverlayOnLink(Zennetia.SyraLor.Routing.Intersection intersection, Zennetia.SyraLor.Routing.DirectionLink inbound, Zennetia.SyraLor.Routing.DirectionLink outbound)
        {
            return intersection is ComplexIntersection || inbound.m_To.Inter is ComplexIntersection || outbound.m_From.Inter is ComplexIntersection;
        }

        /// <summary>
        /// Returns the last linked intersection that is a ComplexIntersection if there is one,
        /// otherwise the other end of the final link, and null when there are no links; for links
        /// to A (overlay), B and C it returns A.
        /// </summary>
        internal Zennetia.SyraLor.Routing.Intersection FindConnectingIntersection()
        {
            Zennetia.SyraLor.Routing.Intersection result = null;
            Zennetia.SyraLor.Routing.Intersection result2 = null;
            foreach (Zennetia.SyraLor.Routing.Intersection.Link current in this.Links)
            {
                result2 = current.other;
                if (current.other is ComplexIntersection)
                {
                    result = (current.other as ComplexIntersection);
                }
            }
            if (result != null)
            {
                result2 = result;
            }
            return result2;
        }
    }
}
