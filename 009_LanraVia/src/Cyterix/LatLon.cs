/*
 * Stores a point as float latitude, longitude and altitude, with a tolerant equality test, a
 * packed long key and a text form.
 */
using LanraVia.Geo;
using System;

namespace LanraVia.Cyterix
{
    public class LatLon
    {
        public float Lat { get; set; }
        public float Lon { get; set; }
        public float Alt { get; set; }

        private const float EPS = 0.00001F;
        private const long TOLONG = 10000000;

        public static LatLon Empty = new LatLon { Lat = 0, Lon = 0 };


        /// <summary>
        /// Shifts Lat by 90 and Lon by 180, scales each by 100000, truncates to int and joins the
        /// digits with "00". For example, Lat 10 and Lon 20 give 10000000 and 20000000, so the key
        /// is 100000000020000000.
        /// </summary>
        public long ToLong
        {
            get {
                const double FACTVAL = 100000.0;
                return long.Parse((((int)((this.Lat + 90) * FACTVAL))).ToString() + "00" + (((int)((this.Lon + 180) * FACTVAL))).ToString());
            }
        }

        /// <summary>
        /// Altitude is ignored; two points count as equal when both axes differ by less than EPS.
        /// </summary>
        public bool Equals (LatLon ll)
        {
            if ((ll.Lat == this.Lat) && (ll.Lon == this.Lon))
                return true;

            if ((Math.Abs(ll.Lat - this.Lat) < EPS) && (Math.Abs(ll.Lon - this.Lon) < EPS))
                return true;
            return false;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", Units.FormatDouble5US(this.Lat), Units.FormatDouble5US(this.Lon), (int)this.Alt);
        }
    }
}
