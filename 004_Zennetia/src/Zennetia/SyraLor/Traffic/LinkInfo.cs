/*
 * Struct that mirrors the native link record used for traffic. It holds the link id, a time, up to
 * sixteen inline TMC codes, a direction, speeds, route flags, a category, and pointers to native
 * street, time-zone and flag data.
 */
using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor.Traffic
{
  /// <summary>
  /// Sequential layout means field order and types set the native offsets, including padding among
  /// the 8-, 4-, 2- and 1-byte fields. Any change here must match the native struct exactly.
  /// </summary>
  [Zennetia.SyraLor.Internal.MakeNativeStruct("linkinfo_gen.h", "LinkInfo", new string[] { "SyraLor" }, 8)]
  [StructLayout(LayoutKind.Sequential)]
  unsafe struct LinkInfo
  {
    public FeatureInfo                         offset;
    [Zennetia.SyraLor.Internal.CustomNativeType("LINKID")]
    public UInt64                              linkId;
    [Zennetia.SyraLor.Internal.CustomNativeType("OS_TIME_T")]
    public UInt64                              time;  // in UTC, uses os_time_t
    // The fixed buffer keeps the sixteen codes inline in the struct, matching a native uint[16]. A
    // link can carry no more than sixteen codes here.
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    [Zennetia.SyraLor.Internal.CustomNativeArray("uint", 16)]
    public fixed uint                          tmcs[16];
    [Zennetia.SyraLor.Internal.CustomNativeType("const link_flags*")]
    public IntPtr                              routeFlagsPtr;
    public TrafficDirectionType                direction;
    [Zennetia.SyraLor.Internal.CustomNativeType("MapStreet*")]
    public IntPtr                              streetPtr;
    [Zennetia.SyraLor.Internal.CustomNativeType("TimeZone*")]
    public IntPtr                              timeZonePtr;
    public Int32                               trafficSpeedMph;
    public Int32                               sourceTrafficSpeedMph;
    public UInt32                              linkNo;
    public UInt16                              routeFlags;
    public Byte                                category;
    [Zennetia.SyraLor.Internal.CustomNativeType("uint32*")]
    public IntPtr                              linkIsMaskPtr;
  };
}
