/*
 * Live location sharing: the selectable servers, and a contract to upload a waypoint, fetch all
 * waypoints shared under a key, download a track from a start date, and build a waypoint label.
 */
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace LanraVia.Live
{
    public enum eLiveLocationServer
    {
        None,
        /// <summary>
        /// shares to all providers
        /// </summary>
        QVM_Azure,
        Spot,
        QV_TrackingGateway,
        InReach
    }

    public interface ILiveLocation
    {
        Task<bool> UpdateWaypoint(WaypointEx wp, ReportProgressDelegate reportprogress);
        Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress);
        Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress);
        string GetLabel(Db.Waypoint wp);
    }
}
