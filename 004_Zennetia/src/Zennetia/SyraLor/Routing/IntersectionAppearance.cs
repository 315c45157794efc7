using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// One arrival of the route at an intersection: the intersection, the cost of the route up to
    /// it, and the appearance the route came from (native MarshalIntersectionAppearance, see
    /// IntersectionAppearanceUnmanaged). Following <see cref="Route"/> walks the route backwards.
    /// </summary>
    [Unobfuscated, JSONSerializable]
    internal class IntersectionAppearance
    {
        /// <summary>The intersection reached.</summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal Intersection intersection;

        /// <summary>The appearance the route came from.</summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal IntersectionAppearance route;

        /// <summary>Cost of the route up to this appearance (time in hundredths of a second).</summary>
        [Serialize(OnlyIf = GeoStreamMode.Navigation)]
        internal LinkCost Cost;

        /// <summary>The native appearance this object mirrors, or IntPtr.Zero.</summary>
        internal IntPtr Ptr = IntPtr.Zero;

        /// <summary>Index of this appearance in the merged path of the directions (-1 before it is set).</summary>
        internal int LocationIndex = -1;

        /// <summary>The link by which the route reaches this appearance from <see cref="Route"/>.</summary>
        internal Intersection.Link RouteTo;

        internal IntersectionAppearance()
        {
        }

        internal Intersection Inter
        {
            get { return intersection; }
            set { intersection = value; }
        }

        internal IntersectionAppearance Route
        {
            get { return route; }
            set { route = value; }
        }

        public override string ToString()
        {
            return intersection == null ? "(no intersection)" : intersection.Location.ToString();
        }
    }

}
