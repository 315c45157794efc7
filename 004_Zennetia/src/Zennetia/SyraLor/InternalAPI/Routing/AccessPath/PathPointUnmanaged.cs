using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    // The native PathPoint record of an access path. Its first copy sits in AccessPathUnmanaged.cs,
    // which stays out of the build because its AccessPathUnmanaged duplicates the fuller one in
    // AccessPath.cs; this is the copy that is built.
    [MakeNativeStruct("../syralor_shared/Source/Gen/PathPoint.h", "PathPoint", "PathPoint")]
    internal struct PathPointUnmanaged
    {
        [CustomNativeType("PathPointType")]
        public PathPoint.PointType Type;

        [CustomNativeType("bool")]
        public bool IsOnStreet;

        [CustomNativeType("uint_point")]
        public LatLon Point;

        [CustomNativeType("uint64_t")]
        public ulong PrevLinkID;

        [CustomNativeType("uint64_t")]
        public ulong NextLinkID;
    }
}
