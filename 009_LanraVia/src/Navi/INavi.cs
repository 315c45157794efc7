/*
 * Routing and navigation engine contract. It defines maneuver kinds for turn instructions and map
 * orientation and centering choices. The engine calculates a route from waypoints and a profile,
 * keeps the resulting directions and track, and updates its status as new locations arrive. Route
 * calculation has a synchronous form and an async form with progress.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
    public delegate void RouterDbsChangedDelegate();

    /// <summary>
    /// Members are numbered by position from Straight = 0. RoundAbout and Roundabout are different
    /// members with different values, because C# names are case-sensitive.
    /// </summary>
    public enum eManeuver
    {
        Straight,
        Start,
        IntermidiateDest,
        Destination,

        Left, SharpLeft, HalfLeft, KeepLeft, ForkLeft,
        Right, SharpRight, HalfRight, KeepRight, ForkRight,
        UTurnRight, UTurnLeft,

        RoundAbout,
        RoundAboutLeft1, RoundAboutLeft2, RoundAboutLeft3,
        RoundAboutRight1, RoundAboutRight2, RoundAboutRight3,

        RampLeft, RampRight,
        Merge, FerryTrain, Ferry, CompassGrey, CompassRed, CompassYellow, CompassGreen,
        ViaPoint, SplitLeft, SplitRight,
        None, Stop, IntermediateStop, Roundabout, SlightlyLeft, SlightlyRight
    }

    /// <summary>
    /// NorthUp and MapCenter are the first members, so they are the defaults when unset.
    /// </summary>
    public enum MapOrientation { NorthUp, HeadingUp, NextStationUp };
    public enum MapCenter { MapCenter, HeadingForward };

    public interface INavi : IDisposable
    {
        OptionFlags Engine { get; }

        Action<NaviStatus> StatusAction { get; set; }

        //Android_and_synchroun and WP7_uses this function: starting sim after calc

        /// <summary>
        /// WP7 and Android, which cant run "CalcRouteAsync" in separat thread.
        /// </summary>
        void CalcRoute(List<RouteWaypoint> rwps, Profile profile);

        /// <summary>
        /// return "NaviStatus.Success" if rwps == null
        /// </summary>
        /// <returns></returns>
        Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress);

        /// <summary>
        /// Directions can be replaced by callers, but ResultTrack and Status only have getters
        /// here.
        /// </summary>
        List<RouteWaypoint> ResultDirectons { get; set; }

        Segment ResultTrack { get; }
        NaviStatus Status { get; }

        [Obsolete("only used in qvm, for lanravia use ProcessNewLocation")]
        void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction);

        /// <summary>
        /// result in setting Navi.Status
        /// </summary>
        /// <param name="newlocation"></param>
        /// <returns></returns>
        NaviStatus ProcessNewLocation(Coordinate newlocation);

        /// <summary>
        /// Callers can query the profiles an engine supports, then the options valid for one of
        /// those profiles.
        /// </summary>
        List<Profile> GetSupportedProfiles();

        /// <summary>
        /// Options come back as separate list entries, one flag each, not as one combined value.
        /// </summary>
        List<MoreOptionFlags> GetSupportedOptions(Profile profile);
    }
}
