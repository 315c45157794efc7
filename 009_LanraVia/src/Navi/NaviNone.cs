/*
 * Navigation engine that computes no routes: it offers no profiles or options, CalcRoute does
 * nothing, and CalcRouteAsync returns NaviStatus.Empty. Each location update overwrites one shared
 * status with a grey compass turned to the course, speed, altitude with inclination, and course
 * text, and marks it as arrived.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
    public class NaviNone : INavi
    {
        public Action<NaviStatus> StatusAction 
        { 
            get; 
            set; 
        }

        public OptionFlags Engine => OptionFlags.EngineNone;

        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // The status is created with the object; every fix overwrites the same instance, so
            // callers holding it see the latest values.
            if (_status != null)
            {
                _status.Symbol = eManeuver.CompassGrey;
                _status.SymbolRotation = newlocation.Course;
                _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed,false,false);
                _status.NextInfo2 = Units.ToStringAlt(newlocation.Altitude,false) + Units.ToStringInclination(newlocation.More.Inclination,true);
                _status.NextInfo3 = Units.ToStringCourse(newlocation.Course); 
                _status.NextDirectionText = "";
                _status.Arrived = true;
            }
            return _status;
        }

        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            if (_status != null)
            {
                _status.Symbol = eManeuver.CompassGrey;
                _status.SymbolRotation = newlocation.Course;
                _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed, false, false);
                _status.NextInfo2 = Units.ToStringAlt(newlocation.Altitude, false) + Units.ToStringInclination(newlocation.More.Inclination, true); 
                _status.NextInfo3 = Units.ToStringCourse(newlocation.Course); 
                _status.NextDirectionText = "";
                _status.Arrived = true;
                // The callback fires only inside the null check.
                locationaction.Invoke(_status);
            }
        }

        public List<Profile> GetSupportedProfiles()
        {
            return new List<Profile>()
                                {
                                };
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>()
                                {
                                };
        }

        /// <summary>
        /// Initial text that stays until the first position overwrites NextInfo1.
        /// </summary>
        private NaviStatus _status = new NaviStatus() { NextInfo1 = "No info currently" };
        public NaviStatus Status => _status;
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
        }

        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Returns the shared NaviStatus.Empty rather than _status and starts no work.
            return NaviStatus.Empty;
        }

        public List<RouteWaypoint> ResultDirectons { get; set; }
        /// <summary>
        /// No track: this returns null, where NaviGraphhopper returns an empty Segment.
        /// </summary>
        public Segment ResultTrack => null;
        public void Dispose()
        {
        }
    }
}
