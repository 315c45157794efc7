/*
 * Shifts a WGS latitude/longitude by an offset from two polynomial-plus-sine series in the
 * distance to 105°E, 35°N. The offset comes out in metres and is scaled to degrees with the
 * Krasovsky ellipsoid's meridian and parallel radii at that latitude. Points outside a fixed
 * longitude/latitude rectangle are returned unchanged.
 */
using System;

namespace LanraVia.Geo
{

  /// <summary>
  /// Converts coordinates
  /// </summary>
  public class WgsChina
  {

    private const Double pi = 3.14159265358979324;

    // 
    // Krasovsky 1940
    // 
    // a = 6378245.0, 1/f = 298.3
    // b = a * (1 - f)
    // ee = (a^2 - b^2) / a^2;
    private const Double a = 6378245.0;
    private const Double ee = 0.00669342162296594323;

    /// <summary>
    /// Wgs to mars
    /// </summary>
    /// <param name="wgLat"></param>
    /// <param name="wgLon"></param>
    /// <param name="mgLat"></param>
    /// <param name="mgLon"></param>
    public static void transform(Double wgLat, Double wgLon, out Double mgLat, out Double mgLon)
    {

      if (outOfChina(wgLat, wgLon))
      {
        mgLat = wgLat;
        mgLon = wgLon;
        return;
      }

      // Both series take their inputs relative to 105°E, 35°N; transformLat yields the northward
      // metre offset and transformLon the eastward one.
      Double dLat = transformLat((wgLon - 105.0), (wgLat - 35.0));
      Double dLon = transformLon((wgLon - 105.0), (wgLat - 35.0));
      Double radLat = wgLat / 180.0 * pi;
      Double magic = Math.Sin(radLat);
      magic = 1 - ee * magic * magic;
      Double sqrtMagic = Math.Sqrt(magic);
      // magic × sqrtMagic is (1 − ee·sin²φ)^1.5, so a(1 − ee) divided by it is the meridian
      // radius; dividing the metre offset by radius × π / 180 gives degrees of latitude.
      dLat = (dLat * 180.0) / ((a * (1 - ee)) / (magic * sqrtMagic) * pi);
      // a / sqrtMagic × cos φ is the radius of the parallel, so this gives degrees of longitude;
      // the latitude bound of 55.8271 keeps cos φ well above zero.
      dLon = (dLon * 180.0) / (a / sqrtMagic * Math.Cos(radLat) * pi);
      mgLat = wgLat + dLat;
      mgLon = wgLon + dLon;

    }

    /// <summary>
    /// Checks if coodinates are out of China
    /// </summary>
    /// <param name="lat"></param>
    /// <param name="lon"></param>
    /// <returns></returns>
    private static Boolean outOfChina(Double lat, Double lon)
    {
      // A plain rectangle in degrees, so every point inside these bounds is shifted.
      if (lon < 72.004 || lon > 137.8347)
        return true;
      if (lat < 0.8293 || lat > 55.8271)
        return true;
      return false;
    }

    private static Double transformLat(Double x, Double y)
    {
      Double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
      ret += (20.0 * Math.Sin(6.0 * x * pi) + 20.0 * Math.Sin(2.0 * x * pi)) * 2.0 / 3.0;
      ret += (20.0 * Math.Sin(y * pi) + 40.0 * Math.Sin(y / 3.0 * pi)) * 2.0 / 3.0;
      ret += (160.0 * Math.Sin(y / 12.0 * pi) + 320 * Math.Sin(y * pi / 30.0)) * 2.0 / 3.0;
      return ret;
    }

    private static Double transformLon(Double x, Double y)
    {
      Double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
      ret += (20.0 * Math.Sin(6.0 * x * pi) + 20.0 * Math.Sin(2.0 * x * pi)) * 2.0 / 3.0;
      ret += (20.0 * Math.Sin(x * pi) + 40.0 * Math.Sin(x / 3.0 * pi)) * 2.0 / 3.0;
      ret += (150.0 * Math.Sin(x / 12.0 * pi) + 300.0 * Math.Sin(x / 30.0 * pi)) * 2.0 / 3.0;
      return ret;
    }

  }

}
