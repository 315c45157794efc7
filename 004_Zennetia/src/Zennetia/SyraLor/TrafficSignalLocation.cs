/*
 * Both is 3, the bitwise OR of NonReference (1) and Reference (2).
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeEnum("trafficSignalLocation.h", "TrafficSignalLocation", "TrafficSignal_")]
    public enum TrafficSignalLocation
    {
        None = 0,
        NonReference = 1,
        Reference = 2,
        Both = 3
    }

}
