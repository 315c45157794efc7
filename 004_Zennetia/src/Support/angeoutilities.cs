/*
 * Declares two cdecl function-pointer delegates for native table queries, one bounded by a
 * distance from a location and one by a rectangle.
 */
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Support
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal unsafe delegate void NativeDistanceQuery(NativeTableQuery* query, LatLon location, ref double maxDistanceMeters);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal unsafe delegate void NativeRectangleQuery(NativeTableQuery* query, ref Rectangle bbox);
}
