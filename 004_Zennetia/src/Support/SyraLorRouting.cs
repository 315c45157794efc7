/*
 * Delegate signature for per-segment callbacks with bounds, distance and flags.
 */
using Zennetia.SyraLor;

namespace Support
{
    internal delegate void SegmentCallback(Rectangle points, ushort distance, byte flags, string flags2);
}
