namespace LanraVia.Geo
{
    /// <summary>
    /// The grid of a calibrated map as the older (v7) calibration files name it
    /// (CalibrationInfo.Grid7); it is carried along and not interpreted.
    /// </summary>
    public class GeoGrid
    {
    }
}
