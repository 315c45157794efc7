using System;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// A GPS that stands still: every position is the location it was made with, as a
    /// two-dimensional fix. Used before a real GPS is set and as the last resort when none is
    /// found.
    /// </summary>
    public class StaticGps : IGps
    {
        private readonly LatLon location;
        private bool poweredUp;
        private int positionNumber;

        public StaticGps(double lat, double lon)
        {
            location = new LatLon(lat, lon);
        }

        public void PowerUp()
        {
            poweredUp = true;
            EventHandler update = Update;
            if (update != null)
            {
                update(this, EventArgs.Empty);
            }
        }

        public void PowerDown()
        {
            poweredUp = false;
        }

        public bool PoweredUp
        {
            get { return poweredUp; }
        }

        public Position Position
        {
            get
            {
                Position position = new Position(++positionNumber);
                position.location = location;
                position.heading = -1;
                position.speed = 0;
                position.units = SpeedUnit.KilometersPerHour;
                position.time = DateTime.UtcNow;
                position.TickCount = Environment.TickCount;
                position.quality.Mode = GpsFixType.FixType2d;
                position.quality.indicators = GpsQualityIndicators.Mode;
                return position;
            }
        }

        public event EventHandler Update;

        public event Action<Exception> GPSException
        {
            add { }
            remove { }
        }
    }
}
