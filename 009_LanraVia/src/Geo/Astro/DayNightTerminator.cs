using System;

namespace LanraVia.Geo.Astro
{
  public class DayNightTerminator
  {
    public class Point
    {
      public double X { get; set; }
      public double Y { get; set; }
      public override string ToString()
      {
        return "X=" + X + "  Y=" + Y;
      }
    }

    /// <summary>
    /// Function to Calculate best curve using cortesian coordinate geometry circle equation (h-x)^2 + (k-y)^2 = (r)^2
    /// Calcs See: https://www.esrl.noaa.gov/gmd/grad/solcalc/solareqns.PDF 
    /// </summary>

    public static System.Collections.Generic.List<Point> CalcTerminator(DateTime datetime, out Coordinate sun_zenit, out Coordinate moon_zenit)
    {
      // Local helper function to convert from degrees in radians. Period 0 to 360 degrees.
      Func<double, double> deg2rad = (deg) =>           // Convert to radians, Period 0 to 360 degrees
       (deg * Math.PI) / 180;


      // With the observer at 0,0, only the sun's declination and right ascension are used, and
      // they do not depend on where the observer stands.
      CelestialCoordinates.Result4 sunpos = CelestialCoordinates.CalculateHorizontalCoordinatesPlanets(datetime, 0, 0, "Sun"); // Sun always at 0,0 for observer!

      double tod = datetime.TimeOfDay.TotalHours;

      // The earth turns 15 degrees per hour, so the sun is overhead at longitude 180 at 0 UT and 0
      // at 12 UT. For example, 18 UT gives 180 - 270 = -90.
      double longitude = (180 ) - (15 * tod);  // subsolar_point = 12.00 UT on March 20, 2011. latitude = +00.4', longitude=180d

      if (longitude < -180d)
        longitude += 360d;
      if (longitude > 180d)
        longitude -= 360d;

      sun_zenit = new Coordinate(sunpos.Declination, longitude,  Units.eUnits.Degree);

      CelestialCoordinates.Result4 moonpos = CelestialCoordinates.CalculateHorizontalCoordinatesMoon(datetime,0,0);  // Moon always at 0,0 for observer!

      // The moon is placed relative to the sun by the difference in their right ascensions. The
      // result is not folded back into -180..180.
      double longitudem = longitude + (moonpos.Rectacension-sunpos.Rectacension);

      moon_zenit = new Coordinate(moonpos.Declination, longitudem, Units.eUnits.Degree);
      // Altitude carries the moon age for this date, not a height. Only year, month and day are
      // passed, so the time of day has no effect.
      moon_zenit.Altitude =  SunMonnRiseSet.moon_age(datetime.Year , datetime.Month , datetime.Day);

      double lam = deg2rad(longitude);
      double fhi = deg2rad(sunpos.Declination);  // sundec

      var points = new System.Collections.Generic.List<Point>();
      // The loop variable is an angle around the terminator circle, not a map longitude. There are
      // 361 steps, and -180 and 180 yield the same point.
      for (double lamterminator = -180d; lamterminator <= 180d; lamterminator++)
      {
        double phi = deg2rad(lamterminator);
        // latitude
        var latitude = Math.Asin(Math.Cos(fhi) * Math.Sin(phi)) * (180 / Math.PI);

        // longtitude
        var temp = -Math.Cos(lam) * Math.Sin(fhi) * Math.Sin(phi) - Math.Sin(lam) * Math.Cos(phi);
        var longtitude = Math.Atan2((-Math.Sin(lam) * Math.Sin(fhi) * Math.Sin(phi) + Math.Cos(lam) * Math.Cos(phi)), temp) * (180 / Math.PI);

        points.Add(new Point() { X = longtitude, Y = latitude });

      }

      // The points are sorted by longitude so they run west to east when drawn as one line.
      return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(points, (p) => p.X));
    }
  }
}
