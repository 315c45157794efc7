using System;
using GarXface;
using GarXface.Math;

// Opens the simulated GPS on COM1, uploads two waypoints and a route, downloads them again and
// reads one position record.
class Program
{
    static Waypoint MakeWaypoint(string id, double lat, double lon, float alt)
    {
        Waypoint w = new Waypoint();
        w.Identifier = id;
        // Waypoint positions are held in semicircles, not degrees; Print converts them back the
        // same way.
        w.Latitude = WGS84.degreesToSemicircles(lat);
        w.Longitude = WGS84.degreesToSemicircles(lon);
        w.Altitude = alt;
        return w;
    }

    static void Print(Waypoint w)
    {
        Console.WriteLine("  {0,-8} {1,10:F5} {2,10:F5} {3,7:F1} m", w.Identifier,
            WGS84.semicirclesToDegrees(w.Latitude), WGS84.semicirclesToDegrees(w.Longitude), w.Altitude);
    }

    static void Main()
    {
        Console.WriteLine("Ports: " + string.Join(", ", Gps.ComPortNames));
        using (Gps gps = new Gps())
        {
            int total = 0;
            // The handler sets total, which is printed after the download. It stays 0 if the event
            // never fires.
            gps.NotifyTotal += n => total = n;
            gps.Open("COM1");
            Console.WriteLine("Opened {0} (product {1}, software {2:F2})", gps.ProductDescription, gps.ProductId, gps.SoftwareVersion);

            Waypoint home = MakeWaypoint("HOME", 47.37690, 8.54170, 408f);
            Waypoint peak = MakeWaypoint("PEAK", 47.34960, 8.49180, 869f);
            // The list is emptied first so that only these two waypoints are sent.
            gps.Waypoints.Clear();
            gps.Waypoints.Add(home);
            gps.Waypoints.Add(peak);
            gps.SendWaypoints();

            Route route = new Route();
            route.Number = 1;
            route.Comment = "HOME TO PEAK";
            route.Waypoints.Add(home);
            route.Waypoints.Add(peak);
            gps.Routes.Clear();
            gps.Routes.Add(route);
            gps.SendRoutes();

            // The local lists are emptied after the upload, so nothing left from the upload is
            // still held in them.
            gps.Waypoints.Clear();
            gps.Routes.Clear();

            Console.WriteLine("Waypoints downloaded:");
            foreach (Waypoint w in gps.GetWaypoints())
                Print(w);
            Console.WriteLine("({0} announced by the device)", total);

            Console.WriteLine("Routes downloaded:");
            foreach (Route r in gps.GetRoutes())
            {
                Console.WriteLine(" {0} (number {1}, {2} waypoints)", r, r.Number, r.Waypoints.Count);
                foreach (Waypoint w in r.Waypoints)
                    Print(w);
            }

            // This is set before StartPVT so that the record read next carries this position.
            GarXface4.SimulatedDevice.SetPosition("COM1", 47.36, 8.52, 512f);
            gps.StartPVT();
            PVTdata pvt = gps.GetPVTData();
            gps.StopPVT();
            // PVT latitude and longitude are in radians, unlike the semicircles of waypoints.
            Console.WriteLine("Position: {0:F5} {1:F5}, {2:F1} m, fix {3}, week day-count {4}",
                WGS84.radiansToDegrees(pvt.Latitude), WGS84.radiansToDegrees(pvt.Longitude), pvt.Altitude, pvt.FixType, pvt.WeekNumberDays);

            // home and peak are shared by the upload and the route, so they are disposed only
            // after their last use.
            home.Dispose();
            peak.Dispose();
            route.Dispose();
            gps.Close();
        }
    }
}
