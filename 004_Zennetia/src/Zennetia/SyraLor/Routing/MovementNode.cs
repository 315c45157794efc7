/*
 * Wraps the IntersectionDescription chain as navigable nodes and builds neighbor nodes on demand.
 * Each node registers itself in its description's Node field, so later lookups reuse it. The
 * constructor picks up neighbor nodes that already exist, and Next and Prev build missing ones
 * from the description's links, so walking the list creates nodes only for the descriptions
 * visited.
 */
namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Describes an intersection as a node in a doubly linked list.
    /// </summary>
    public class MovementNode
    {
        private MovementNode next;
        private MovementNode prev;
        internal IntersectionDescription IntersectionDesc;

        /// <summary>
        /// Registering on the description comes first, so neighbors built later find this node.
        /// Neighbors built earlier keep their own links null until their getters fill them.
        /// </summary>
        internal MovementNode(IntersectionDescription descrip)
        {
            IntersectionDesc = descrip;
            IntersectionDesc.Node = this;
            next = IntersectionDesc.next != null ? IntersectionDesc.next.Node : null;
            prev = IntersectionDesc.last != null ? IntersectionDesc.last.Node : null;
        }

        public int LocationIndex
        {
            get { return IntersectionDesc.LocationIndex; }
        }

        public LatLon Location
        {
            get { return IntersectionDesc.loc;}
        }

        /// <summary>
        /// Once found, the neighbor stays cached, so a later ReLink of the descriptions does not
        /// change the node returned here.
        /// </summary>
        public MovementNode Next
        {
            get
            {
                if (next == null && IntersectionDesc.next != null)
                {
                    if (IntersectionDesc.next.Node != null)
                        next = IntersectionDesc.next.Node;
                    else
                        next = new MovementNode(IntersectionDesc.next);
                }
                return next;
            }
        }

        public MovementNode Prev
        {
            get
            {
                if (prev == null && IntersectionDesc.last != null)
                {
                    if (IntersectionDesc.last.Node != null)
                        prev = IntersectionDesc.last.Node;
                    else
                        prev = new MovementNode(IntersectionDesc.last);
                }
                return prev;
            }
        }

        /// <summary>
        /// Returns null when the description has no outbound link. InboundPoints does the same for
        /// the inbound link.
        /// </summary>
        public LatLon[] OutboundPoints
        {
            get { return IntersectionDesc.outbound == null ? null : IntersectionDesc.outbound.points; }
        }

        public LatLon[] InboundPoints
        {
            get { return IntersectionDesc.inbound == null ? null : IntersectionDesc.inbound.points; }
        }

        internal IntersectionDescription Description
        {
            get { return IntersectionDesc; }
        }
    }
}
