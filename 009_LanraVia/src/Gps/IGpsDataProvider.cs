/*
 * GPS fix quality codes, and the contract for a GPS source that reports status, locations and raw
 * data through events.
 */
using LanraVia.Db;
using System;
using System.Threading.Tasks;

namespace LanraVia.Gps
{
    /// <summary>
    /// 99 = Simulator
    /// </summary>
    public enum Fix
    {
        /// <summary>
        /// Values below zero report failures or replies without a location. Zero means no fix,
        /// values from 1 upward grade the fix, and 99 marks the simulator.
        /// </summary>
        GpsNotSending = -5,
        ParsingError = -4, // Design Error
        Info = -3, // get info string instead of location
        ConnectionError = -2, // from QV.Connect
        Timeout = -1,
        NoFix = 0,
        PoorFix = 1,
        Fix2D = 2,
        Fix3D = 3,

        Diff2D = 4,
        Diff3D = 5,
        FixOk = 6,
        FixDiff = 7,
        /// <summary>
        /// Diff is an alias holding the same 7 as FixDiff, so ToString may give either name.
        /// </summary>
        Diff = FixDiff, // 7 = Diff(erential) mode, Q (QV 2+10, QViPAQ)
        Sim = 99, // 99 = Simulator Mode
    }

    /// <summary>
    /// Extends IDisposable, so owners of a provider must dispose it when done.
    /// </summary>
    public interface IGpsDataProvider : IExternalDataProvider, IDisposable
    {
        Task<Capabilities> CheckCapabilities();
        ViewModel DataAsTempViewmodel { get; set; }
        event GpsStatusChangedDelegate OnGpsStatusChanged;
        event GpsLocationChangedDelegate OnGpsLocationChanged;
        event GpsRawDataDelegate OnRawData;

        bool GpsOnlineActive { get; set; }
        string Source { get; set; }
        GpsDeviceLimits Limits { get; set; }
    }
}
