/*
 * Traffic source looked up by a TMC string and a time, with an optional time zone.
 */
using System;

namespace Zennetia.SyraLor.Traffic
{
    public interface ITrafficSource : IGenericTrafficSource
    {
        DateTime CreatedTime { get; }
        TrafficInfo GetTrafficInfo(string tmc, DateTime time);
        TrafficInfo GetTrafficInfo(string tmc, DateTime time, TimeZone timezone);
    }  
}
