/*
 * Traffic source queried by link id, direction and time, with an optional time zone. It also
 * reports when it was created.
 */
using System;

namespace Zennetia.SyraLor.Traffic
{
    public interface ILinkTrafficSource : IGenericTrafficSource
    {
        DateTime CreatedTime { get; }
        TrafficInfo GetTrafficInfo(ulong linkId, TrafficDirectionType direction, DateTime time);
        TrafficInfo GetTrafficInfo(ulong linkId, TrafficDirectionType direction, DateTime time, TimeZone timezone);
    }  
}
