/*
 * Route stop that mirrors a native record. It holds a location and three double arrays for costs,
 * distances and times alongside NumCosts, plus optional lists of approach and departure access
 * paths, each with its own count.
 */
using System;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
#region Marshalling
  [Zennetia.SyraLor.Internal.MakeNativeStruct("../syralor_shared/Source/Gen/RouteStopFull.h", "RouteStopFull", "RouteStopFull")]
	unsafe struct RouteStopFullUnmanaged
	{
    public LatLon Location;
    [Zennetia.SyraLor.Internal.CustomNativeType("double*")]
    public IntPtr Costs;
    [Zennetia.SyraLor.Internal.CustomNativeType("double*")]
    public IntPtr Distances;
    [Zennetia.SyraLor.Internal.CustomNativeType("double*")]
    public IntPtr Times;
    public int NumCosts;
    /// <summary>
    /// NativeDefault sets the starting value of this field in the generated native struct, so a
    /// stop built natively begins with no heading.
    /// </summary>
    [global::Support.NativeDefault("1001.0f")]
    public float Heading; // 1001 is no specified heading
    public int IsWaypoint;
    public int TimeSincePreviousStop;
    public float Speed;
    public int DirectToNext;
    /// <summary>
    /// Each count defaults to 0 and its pointer to NULL, so a stop without approaches or departures
    /// needs no arrays. Each count must match the length of its array.
    /// </summary>
    [global::Support.NativeDefault("0")]
    public uint  NumApproaches;
    [global::Support.NativeDefault("NULL")]
    [Zennetia.SyraLor.Internal.CustomNativeType("AccessPath**")]
    public IntPtr Approaches;
    [global::Support.NativeDefault("0")]
    public uint  NumDepartures;
    [Zennetia.SyraLor.Internal.CustomNativeType("AccessPath**")]
    [global::Support.NativeDefault("NULL")]
    public IntPtr Departures;
	}
#endregion
}
