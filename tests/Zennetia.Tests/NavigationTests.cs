using System;
using System.IO;
using System.Threading;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.Tests
{
    public class NavigationTests
    {
        static string Nmea(string body)
        {
            byte sum = 0;
            foreach (char c in body) sum ^= (byte)c;
            return "$" + body + "*" + sum.ToString("X2");
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void NmeaGpsReadsFixesFromTheSerialPortAndTheKalmanFilterFollowsThem()
        {
            GbInit.Initialize();
            // The GPS reading thread runs on the default repository, an empty one here.
            Zennetia.SyraLor.Repositories.Repository.Default = new Zennetia.SyraLor.Repositories.MultiRepository();
            // The serial port stand-in reads the sentences from the file the port name gives.
            string port = Path.GetTempFileName();
            File.WriteAllLines(port, new[]
            {
                Nmea("GPRMC,120000.00,A,5130.0000,N,00007.6500,W,10.0,90.0,131226,,"), // first fix after power-up is only counted
                "$GPRMC,120001.50,A,5130.0000,N,00007.6400,W,10.0,90.0,131226,,*00",   // bad checksum: dropped
                Nmea("GPRMC,120002.00,A,5130.0000,N,00007.6300,W,10.0,90.0,131226,,"),
                Nmea("GPRMC,120003.00,A,5130.0000,N,00007.6200,W,10.0,90.0,131226,,"),
            });
            using (var gps = new NMEAGps(port, 4800))
            {
                WaitFor(() => gps.Position.PositionNumber >= 3);
                Position p = gps.Position;
                Assert.Equal(51.5, p.location.Lat, 5);
                Assert.Equal(-7.62 / 60, p.location.Lon, 5);
                Assert.Equal(10.0, p.speed);
                Assert.Equal(90.0, p.heading);
                Assert.Equal(SpeedUnit.Knots, p.units);
                Assert.Equal(new DateTime(2026, 12, 13, 12, 0, 3, DateTimeKind.Utc), p.time);
                Assert.True(p.IsGoodFix);

                var filtered = new KalmanFilteredGps(gps);
                Assert.Same(gps, filtered.InnerGps);
                Position f = filtered.Position;
                Assert.True(f.IsGoodFix);
                Assert.True(f.location.DistanceTo(p.location, DistanceUnit.METERS) < 50);
            }
            File.Delete(port);
        }
    }
}
