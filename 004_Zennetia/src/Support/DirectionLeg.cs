using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

namespace Support
{
    /// <summary>
    /// One instruction of a truck route read back from the route service (TruckRouteRequest):
    /// the kind of movement, the points driven, its length in metres, and the speed limit and
    /// headings the directions factory is given for it.
    /// </summary>
    internal class DirectionLeg
    {
        internal MovementType Type;

        internal readonly List<LatLon> Points = new List<LatLon>();

        internal int Length;

        internal readonly MovementInfo Info = new MovementInfo();
    }
}
