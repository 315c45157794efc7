/*
 * Struct that mirrors a native intersection-appearance record, tagged for a matching native header
 * and marshal routine.
 */
using System;
using System.Runtime.InteropServices;
namespace Zennetia.SyraLor.Routing
{
  // Sequential layout makes field order set the native offsets, so inserting or reordering fields
  // changes what the native side reads.
  [StructLayout(LayoutKind.Sequential)]
  [Zennetia.SyraLor.Internal.MakeNativeStruct("intersectionappearanceunmanaged_gen.h", "MarshalIntersectionAppearance", "MarshalIntersectionAppearance")]
#region Marshalling
  unsafe struct IntersectionAppearanceUnmanaged
  {
    [Zennetia.SyraLor.Internal.CustomNativeType("SyraLor::Routing::LinkCost")]
    public LinkCost cost;
    /// <summary>
    /// These are raw IntPtr values, so this struct manages no lifetime for what they point to.
    /// </summary>
    [Zennetia.SyraLor.Internal.CustomNativeType("IntersectionAppearance*")]
    public IntPtr route;
    [Zennetia.SyraLor.Internal.CustomNativeType("Intersection*")]
    public IntPtr inter;
    [Zennetia.SyraLor.Internal.CustomNativeType("IntersectionAppearance*")]
    public IntPtr ptr;
  }
#endregion
}
