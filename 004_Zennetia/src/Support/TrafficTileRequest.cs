/*
 * Builds and renders a traffic overlay tile for one request. The constructor reads the time and
 * source from the page request and turns the time into the source's update time. It picks a
 * primary and an optional secondary style and builds a cache path from the style hashes, dataset,
 * parameters, source and update ticks. GetSuperTile fetches the traffic, renders it, and hands it
 * to the base request with an expiry one refresh period after the update time. Around those steps
 * it retags the worker-pool task, first as fetching and then as rendering.
 */
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.IO;
using System.Globalization;

namespace Support
{
    internal class TrafficTileRequest : Zennetia.SyraLor.GeoStream.Server.TileRequest
    {
        private string _sourceName;
        private System.DateTime _time;
        private TrafficSources.TrafficSource _source;

        private Zennetia.SyraLor.MapStyle _secondaryStyle;
        /// <summary>
        /// Created on first use and shared by all requests, so no new delegate is made per call.
        /// </summary>
        static System.Action<Zennetia.SyraLor.GeoStream.Server.IWorkerPoolTask> s_setFetchingStatus;
        static System.Action<Zennetia.SyraLor.GeoStream.Server.IWorkerPoolTask> s_setRenderingStatus;

        internal TrafficTileRequest(Zennetia.SyraLor.GeoStream.Server.Tile tile, Zennetia.SyraLor.GeoStream.TileParams tileParams, Zennetia.SyraLor.Diagnostics.ILogger logger):base(tile, tileParams, logger, null)
        {
            // "now" means the server's local time. Any other value is parsed with the invariant
            // culture, so a missing or unparsable time makes DateTime.Parse throw.
            System.DateTime requestTime = Page.Request["time"] == "now" ? DateTime.Now : DateTime.Parse(Page.Request["time"], CultureInfo.InvariantCulture);
            this._sourceName = Page.Request["source"];
            this._source = TrafficSources.GetSource(this._sourceName);
            // The value the source returns for the requested time, not the requested time itself,
            // drives both the path and the tile expiry.
            this._time = this._source.GetUpdateTime(requestTime);
            this._style = TrafficSources.GetStyle(this._sourceName) ?? Zennetia.SyraLor.Traffic.TrafficRenderer.DefaultStyle;
            this._secondaryStyle = TrafficSources.GetSecondaryStyle(this._sourceName);
            string styleHash = this._style.ContentHash;
            // When a secondary style exists, both hashes are joined with a dash, so "a1" and "b2"
            // give "a1-b2".
            if (this._secondaryStyle != null) {
                styleHash = String.Format("{0}-{1}", styleHash, this._secondaryStyle.ContentHash);
            }
            // For example, style hash a1, dataset hash d, parameter string p, source s and update
            // ticks 5 give "a1/d-p/Traffic/s/5", so each distinct update time gets its own path.
            this._basePath = String.Format("{0}/{1}-{2}/Traffic/{3}/{4}", styleHash, this.DatasetHash, this.GetParameterString(this.GetRequestParameters()), this._sourceName, this._time.Ticks);
        }

        public override Zennetia.SyraLor.GeoStream.Server.TileRequestType TileRequestType { get { return Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic; } }
        public override string WorkerPoolId { get { return Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic.ToString(); } }
        protected override Zennetia.SyraLor.GeoStream.Server.MapType MapType { get { return Zennetia.SyraLor.GeoStream.Server.MapType.MapOverlay; } }

        protected override Zennetia.SyraLor.GeoStream.Server.SuperTile GetSuperTile()
        {
            if (s_setFetchingStatus == null) {
                s_setFetchingStatus = SetFetchingStatus;
            }

            // The task is marked wait-intensive while traffic is fetched, then work-intensive
            // before rendering, so its status follows the current phase.
            Zennetia.SyraLor.GeoStream.Server.WorkerPool.DoForCurrentTask(s_setFetchingStatus);

            Zennetia.SyraLor.Traffic.Traffic traffic = this._source.GetTraffic();

            if (s_setRenderingStatus == null) {
                s_setRenderingStatus = SetRenderingStatus;
            }

            Zennetia.SyraLor.GeoStream.Server.WorkerPool.DoForCurrentTask(s_setRenderingStatus);

            Zennetia.SyraLor.Traffic.TrafficRenderer renderer = new Zennetia.SyraLor.Traffic.TrafficRenderer(traffic, this._time, this._style, this._secondaryStyle);
            // Expiry is the update time plus the source's refresh period: for update time T and a
            // five-minute period, the tile expires at T plus five minutes.
            Zennetia.SyraLor.GeoStream.Server.TileCacheSettings tileCacheSettings = new Zennetia.SyraLor.GeoStream.Server.TileCacheSettings {
                Key = base.RequestKey,
                Expiry = (this._time + this._source.RefreshPeriod),
                TileRequestType = Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic
            };
            return base.GetSuperTile(null, string.Empty, renderer, tileCacheSettings);
        }

        private static void SetFetchingStatus(Zennetia.SyraLor.GeoStream.Server.IWorkerPoolTask task)
        {
            task.WorkerPoolType = Zennetia.SyraLor.GeoStream.Server.WorkerPoolType.WaitIntensive;
            task.Status = Zennetia.SyraLor.GeoStream.Server.RequestStatus.FetchingTraffic;
        }

        private static void SetRenderingStatus(Zennetia.SyraLor.GeoStream.Server.IWorkerPoolTask task)
        {
            task.WorkerPoolType = Zennetia.SyraLor.GeoStream.Server.WorkerPoolType.WorkIntensive;
            task.Status = Zennetia.SyraLor.GeoStream.Server.RequestStatus.RenderingTraffic;
        }
    }
}
