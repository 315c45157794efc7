/*
 * Callback signatures for compass readings, new GPS positions, raw device text and status text.
 */
using LanraVia.Geo;

namespace LanraVia.Gps
{
    public delegate void CompassNorthChangedDelegate(double true_north, double mag_north, double accuracity, string status = null);
    public delegate void GpsLocationChangedDelegate(Coordinate newlocation);
    public delegate void GpsRawDataDelegate(string rawdata);
    public delegate void GpsStatusChangedDelegate(string newstatus);
}
