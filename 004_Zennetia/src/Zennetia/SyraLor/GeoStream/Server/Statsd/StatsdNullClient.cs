using System;

namespace Zennetia.SyraLor.GeoStream.Server.Statsd
{
    /// <summary>The statsd client used until a plug-in is loaded: it sends nothing.</summary>
    internal class StatsdNullClient : IStatsdClient
    {
        public void IncreaseCounter(string statsdKey)
        {
        }

        public void AddTiming(string statsdKey, TimeSpan duration)
        {
        }

        public void Send()
        {
        }
    }
}
