using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    /// <summary>
    /// Mirrors the generated native AccessPath header; NumIntersectionPoints must equal the number
    /// of entries IntersectionPoints points to.
    /// </summary>
    [MakeNativeStruct("../syralor_shared/Source/Gen/AccessPath.h", "AccessPath", "AccessPath")]
    internal struct AccessPathUnmanaged
    {
        [Support.NativeDefault("0")]
        public uint NumIntersectionPoints;

        /// <summary>
        /// NULL when there are no points; the count is 0 in that case.
        /// </summary>
        [Support.NativeDefault("NULL")]
        [CustomNativeType("PathPoint*")]
        public IntPtr IntersectionPoints;
    }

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
