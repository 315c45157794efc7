/*
 * Three adapters fill in traffic speeds for the items of a traffic request by handing each lookup
 * to a supplied source. TmcSpeedUpdater looks up an item by its first TMC code. LinkSpeedUpdater
 * looks one up by link id and direction. Both pass the item's time zone only when it has one, then
 * write the speed back in miles per hour. BatchSpeedUpdater gives the whole request to a batch
 * source in one call.
 */
using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Traffic;

namespace Support
{
	class TmcSpeedUpdater : NativeTrafficSourceBase
	{
		ITrafficSource trafficSource;
		public TmcSpeedUpdater(ITrafficSource source)
		{
			trafficSource = source;
		}

		protected override void ProcessRequest(ITrafficRequest request)
		{
			foreach (var item in request)
            {
                // Items without TMC codes are left untouched, so their speed is whatever it was
                // before this pass.
                if (item.TMCs != null && item.TMCs.Length > 0)
                {
                    var tz = item.TimeZone;
                    TrafficInfo traffic;
                    if (tz.HasValue)
                        traffic = trafficSource.GetTrafficInfo(item.TMCs[0], item.Time, tz.Value);
                    else
                        traffic = trafficSource.GetTrafficInfo(item.TMCs[0], item.Time);
                    // The speed is read and written in the same unit, miles per hour.
                    item.SetSpeed(traffic.GetSpeed(SpeedUnit.MilesPerHour), SpeedUnit.MilesPerHour);
                }
			}
		}
	}

	class LinkSpeedUpdater : NativeTrafficSourceBase
	{
		ILinkTrafficSource trafficSource;

		public LinkSpeedUpdater(ILinkTrafficSource source)
		{
			trafficSource = source;
		}

		protected override void ProcessRequest(ITrafficRequest request)
		{
			foreach (var item in request)
            {
                var tz = item.TimeZone;
                TrafficInfo traffic;
                if (tz.HasValue)
                    traffic = trafficSource.GetTrafficInfo(item.LinkId, item.Direction, item.Time, tz.Value);
                else
                    traffic = trafficSource.GetTrafficInfo(item.LinkId, item.Direction, item.Time);
                item.SetSpeed(traffic.GetSpeed(SpeedUnit.MilesPerHour), SpeedUnit.MilesPerHour);
			}
		}
	}

	class BatchSpeedUpdater : NativeTrafficSourceBase
	{
		IBatchTrafficSource trafficSource;

		public BatchSpeedUpdater(IBatchTrafficSource source)
		{
			trafficSource = source;
		}

		protected override void ProcessRequest(ITrafficRequest request)
		{
			// No per-item work happens here, so whatever the batch source does with the request is
			// the whole result.
			trafficSource.GetTraffic(request);
		}
	}
}
