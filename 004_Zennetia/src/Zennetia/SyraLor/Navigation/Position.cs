using System;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// How good a GPS fix is. indicators says which of the other fields the receiver filled in.
    /// </summary>
    public struct GpsQuality
    {
        public GpsQualityIndicators indicators;
        public GpsFixType Mode;
        public int NumSats;
        public double hdop;
        public double vdop;
        public double pdop;
    }

    /// <summary>
    /// One GPS fix: where (location), which way (heading, degrees clockwise from north), how
    /// fast (speed in units), how good (quality), the fix time and the Environment.TickCount
    /// when it was read. PositionNumber counts the fixes a receiver has produced.
    /// </summary>
    public class Position
    {
        public LatLon location;
        public double heading;
        public double speed;
        public SpeedUnit units;
        public GpsQuality quality;
        public DateTime time;
        public int TickCount;

        public Position()
        {
        }

        public Position(int positionNumber)
        {
            PositionNumber = positionNumber;
        }

        /// <summary>A fix of the given kind.</summary>
        public Position(GpsFixType mode)
        {
            quality.Mode = mode;
            quality.indicators = GpsQualityIndicators.Mode;
        }

        public int PositionNumber { get; private set; }

        /// <summary>A valid location from a 2D or 3D fix (a receiver that reports no mode counts as fixed).</summary>
        public bool IsGoodFix
        {
            get
            {
                if (!location.IsValid)
                    return false;
                return (quality.indicators & GpsQualityIndicators.Mode) == 0 || quality.Mode != GpsFixType.FixNone;
            }
        }

        /// <summary>The heading is a number of degrees in 0..360.</summary>
        public bool HasValidHeading
        {
            get { return !double.IsNaN(heading) && heading >= 0d && heading <= 360d; }
        }
    }
}
