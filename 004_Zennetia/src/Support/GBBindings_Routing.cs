/*
 * Delegate signatures for callbacks between the routing code, native code and event handlers. Only
 * RouteLinkCallback declares an explicit Cdecl unmanaged calling convention; the other delegates
 * use the default.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;

namespace Support
{
    [NativeType("routeLinkResult")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void RouteLinkCallback(IntPtr userObj, Rectangle points, ushort distance, ushort flags, FeatureInfo street, byte linkNum, ulong link_id);

    /// <summary>
    /// The evaluator gets the running total in cumulativeCost by value and returns this link's own
    /// cost by writing through linkCost, so it must assign linkCost for the result to be seen.
    /// </summary>
    [NativeType("RouteCustomEval")]
    internal delegate void RouteCostEvaluator(LatLon LinkStart, LatLon LinkEnd, float length, IntPtr flags, IntPtr lastFlags, ulong link_id, LinkCost cumulativeCost, ref LinkCost linkCost, FeatureInfo streetOffset, uint linkNo, long ctime, int timezone, IntPtr userObj);

    internal delegate void ProgressEventHandler(object sender, FetchCompletedEventArgs e);

    internal delegate LazyString PhraseFormatter(string phrase, object obj);

    internal delegate void RenderCallback(RenderMode mode, IntPtr data);

    internal delegate gb_geocode_addr[] GeocodeSearchCallback(SEARCH_TYPE type, NativeHandle allocator, int[] files, gb_geocode_addr query, GeocodeContext.CancelFlag cancelToken);

    internal delegate void ValueChangedCallback(int value);
}
