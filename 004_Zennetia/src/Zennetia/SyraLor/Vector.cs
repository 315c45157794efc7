/*
 * Holds a location with an optional heading and a speed stored in nautical-mile units, converted
 * to and from the caller's unit on each get and set.
 */
using System;

namespace Zennetia.SyraLor
{
    [Obsolete]
    public class Vector
    {
        private double m_heading;
        public LatLon Location;
        private double m_speed; // Speed is always in Knots - Nautical Miles per Hour

        public Vector(LatLon location)
        {
            Location = new LatLon(location);
            // A heading of -1 is the no-heading marker, so HasHeading reports false.
            Heading = -1;
        }

        public Vector(LatLon location, double heading)
        {
            Location = new LatLon(location);
            Heading = heading;
        }

        public double GetSpeed(DistanceUnit units)
        {
            return MathUtil.ConvertUnits(m_speed, DistanceUnit.NAUTICAL_MILES, units);
        }

        public void SetSpeed(double speed, DistanceUnit units)
        {
            m_speed = MathUtil.ConvertUnits(speed, units, DistanceUnit.NAUTICAL_MILES);
        }

        public bool HasHeading
        {
            get { return m_heading >= 0; }
        }

        public double Heading
        {
            get { return m_heading; }
            set 
            {
                // Any negative input collapses to -1; other values wrap below 360, so 450 becomes
                // 90 and 360 becomes 0.
                if (value < 0)
                    m_heading = -1;
                else
                {
                    m_heading = value % 360;
                }
            }
        }
    }
}
