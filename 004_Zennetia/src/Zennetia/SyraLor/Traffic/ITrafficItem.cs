/*
 * One link entry in a traffic request. It names the street, link and direction at a given time and
 * zone, carries TMC codes, and accepts a speed in stated units.
 */
using System;

namespace Zennetia.SyraLor.Traffic
{
    public interface ITrafficItem
    {
        Street                  Street        { get; }
        uint                    LinkNumber    { get; }
        StreetLink              StreetLink    { get; }
        TrafficDirectionType    Direction     { get; }
        ulong                   LinkId        { get; }
        DateTime                Time          { get; }
        TimeZone?               TimeZone      { get; }
        /// <summary>
        /// TMCs holds the codes as an array, so a single link can carry several.
        /// </summary>
        [Obsolete("TMC is not used, please use TMCs instead.")]
        string                  TMC           { get; }
        string[]                TMCs          { get; }
        void                    SetSpeed(double speed, SpeedUnit units);
    }  
}
