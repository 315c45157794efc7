/*
 * Mirrors a native access path: a count of intersection points and a pointer to them, defaulting
 * natively to 0 and NULL.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    [MakeNativeStruct("../syralor_shared/Source/Gen/AccessPath.h", "AccessPath", "AccessPath")]
    internal struct AccessPathUnmanaged
    {
        [Support.NativeDefault("0")]
        public uint NumIntersectionPoints;

        [Support.NativeDefault("NULL")]
        [CustomNativeType("PathPoint*")]
        public IntPtr IntersectionPoints;
    }

}
