/*
 * Contract for a client that records counter increments and timing samples under string keys, plus
 * a Send method.
 */
using System;

namespace Zennetia.SyraLor.GeoStream.Server.Statsd
{
    public interface IStatsdClient
    {
        void IncreaseCounter(String statsdKey);

        void AddTiming(string statsdKey, TimeSpan duration);

        void Send();
    }
}
