/*
 * Struct that mirrors the native intersection record. It holds the location, the node class, a
 * pointer to the link records and a handle to the native intersection.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
  [StructLayout(LayoutKind.Sequential)]
  [Zennetia.SyraLor.Internal.MakeNativeStruct("intersectionunmanaged.h", "MarshalIntersection", "MarshalIntersection")]
  [Zennetia.SyraLor.Internal.Unobfuscated]
  #region Marshalling
  unsafe struct IntersectionUnmanaged
  {
    /// <summary>
    /// These flags are 32-bit ints, so each takes exactly four bytes in the sequential layout.
    /// </summary>
    public int isWaypoint,
      isEndPoint,
      isRealIntersection;
    public LatLon location;
    public IntersectionClass type;
    [Zennetia.SyraLor.Internal.CustomNativeType("Link*")]
    public global::Support.FeatureRecord* links;
    [Zennetia.SyraLor.Internal.CustomNativeType("Intersection*")]
    public IntPtr native;
  }
  #endregion
}
