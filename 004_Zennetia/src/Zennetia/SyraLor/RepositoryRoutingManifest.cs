/*
 * Internal routing settings struct, tagged for a native header with 8-byte packing, holding enums,
 * two fixed blocks of doubles and a native pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeStruct("RepositoryRoutingManifest_gen.h", "RepositoryRoutingManifest", pack = 8)]
    internal struct RepositoryRoutingManifest
    {
        public DrivingSide Side;

        [CustomNativeType("int")]
        public Zennetia.SyraLor.SpeedUnit SpeedUnit;

        [CustomNativeType("int")]
        public UnitSystem UnitSystem;

        /// <summary>
        /// Size = 64 reserves room for eight 8-byte doubles even though only one field is declared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 64)]
        [UnsafeValueType]
        public struct SpeedLimitsBuffer
        {
            public double Element;
        }
        /// <summary>
        /// SizeConst 8 must agree with the 64-byte size above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        [CustomNativeArray("double", 8)]
        public SpeedLimitsBuffer SpeedLimits;

        /// <summary>
        /// Size = 384 bytes is 48 doubles of 8 bytes each; keep it in step with SizeConst 48 below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 384)]
        [UnsafeValueType]
        public struct SpeedsBuffer
        {
            public double Element;
        }
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        [CustomNativeArray("double", 48)]
        public SpeedsBuffer Speeds;

        [CustomNativeType("RoutingProfile*")]
        public IntPtr UnmanagedProfile;
    }

}
