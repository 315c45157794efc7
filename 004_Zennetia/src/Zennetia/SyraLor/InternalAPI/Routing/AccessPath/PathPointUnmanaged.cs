using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    // The native PathPoint record of an access path, moved here from AccessPathUnmanaged.cs, which
    // stays out of the build because its AccessPathUnmanaged repeats the fuller one in AccessPath.cs.
    [MakeNativeStruct("../syralor_shared/Source/Gen/PathPoint.h", "PathPoint", "PathPoint")]
    internal struct PathPointUnmanaged
    {
        [CustomNativeType("PathPointType")]
        public PathPoint.PointType Type;

        /// <summary>
        /// The native type is a C bool, so the marshalled size must match it.
        /// </summary>
        [CustomNativeType("bool")]
        public bool IsOnStreet;

        [CustomNativeType("uint_point")]
        public LatLon Point;

        /// <summary>
        /// 64-bit link IDs, matching uint64_t on the native side.
        /// </summary>
        [CustomNativeType("uint64_t")]
        public ulong PrevLinkID;

        [CustomNativeType("uint64_t")]
        public ulong NextLinkID;
    }
}
