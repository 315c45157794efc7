using System;
using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// The traffic feeds a GeoStream server serves by name: each has its fetcher, how often its
    /// traffic is renewed and the styles traffic tiles are drawn with.
    /// </summary>
    internal static class TrafficSources
    {
        internal class TrafficSource
        {
            public string Name;
            public TrafficFetcher Fetcher;
            public TimeSpan RefreshPeriod;
            public MapStyle Style;
            public MapStyle SecondaryStyle;

            public Traffic GetTraffic()
            {
                return Fetcher.GetLatestTraffic();
            }

            /// <summary>The start of the refresh period the time falls in, so tiles of one period share a time.</summary>
            public DateTime GetUpdateTime(DateTime requestTime)
            {
                if (RefreshPeriod <= TimeSpan.Zero)
                {
                    return requestTime;
                }
                return new DateTime(requestTime.Ticks - requestTime.Ticks % RefreshPeriod.Ticks, requestTime.Kind);
            }
        }

        private static readonly Dictionary<string, TrafficSource> sources = new Dictionary<string, TrafficSource>(StringComparer.OrdinalIgnoreCase);

        internal static void Register(string name, TrafficFetcher fetcher, TimeSpan refreshPeriod, MapStyle style, MapStyle secondaryStyle)
        {
            lock (sources)
            {
                sources[name] = new TrafficSource { Name = name, Fetcher = fetcher, RefreshPeriod = refreshPeriod, Style = style, SecondaryStyle = secondaryStyle };
            }
        }

        internal static TrafficSource GetSource(string name)
        {
            lock (sources)
            {
                TrafficSource source;
                if (name == null || !sources.TryGetValue(name, out source))
                {
                    throw new TrafficException(string.Format("Unknown traffic source '{0}'", name));
                }
                return source;
            }
        }

        internal static MapStyle GetStyle(string name)
        {
            return GetSource(name).Style;
        }

        internal static MapStyle GetSecondaryStyle(string name)
        {
            return GetSource(name).SecondaryStyle;
        }
    }

    /// <summary>Gives the fetcher of a traffic feed the server serves by name.</summary>
    internal static class GeostreamTrafficFactory
    {
        internal static TrafficFetcher Create(string trafficSource)
        {
            return TrafficSources.GetSource(trafficSource).Fetcher;
        }

        /// <summary>Reads the current traffic of a feed the server serves by name.</summary>
        internal static TrafficMessageReader GeoStreamReader(string trafficSource)
        {
            return new TrafficMessageReader(trafficSource);
        }
    }

    /// <summary>Reads the latest traffic of a named feed.</summary>
    internal class TrafficMessageReader
    {
        private readonly string trafficSource;

        internal TrafficMessageReader(string trafficSource)
        {
            this.trafficSource = trafficSource;
        }

        internal Traffic ReadMessages()
        {
            return TrafficSources.GetSource(trafficSource).GetTraffic();
        }
    }

    /// <summary>
    /// Traffic applied to routing: a routing strategy given this takes its link speeds from the
    /// traffic (through the native speed override) instead of the road speeds.
    /// </summary>
    [Zennetia.SyraLor.Internal.JSONSerializable]
    public class TrafficRouting
    {
        public TrafficRouting()
        {
        }

        public TrafficRouting(Traffic traffic)
        {
            Traffic = traffic;
        }

        internal Traffic Traffic { get; private set; }

        /// <summary>Makes the strategy route with this traffic.</summary>
        internal void setUpRouteStrategy(Zennetia.SyraLor.Routing.RoutingStrategy strategy)
        {
            strategy.Traffic = this;
        }

        /// <summary>Makes the strategy route on road speeds again.</summary>
        internal static void RemoveTrafficFromRouteStrategy(Zennetia.SyraLor.Routing.RoutingStrategy strategy)
        {
            strategy.Traffic = null;
        }
    }
}
