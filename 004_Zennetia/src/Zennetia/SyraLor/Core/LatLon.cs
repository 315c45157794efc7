using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A position in the engine's fixed-point form (the native uint_point): each axis holds
    /// (degrees + 180) * 11930464, so 0 is -180 and 2147483520 is 0 (see RStarTree.GetRects).
    /// x is the longitude, y the latitude. The layout is shared with native structs.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public partial struct LatLon : IEquatable<LatLon>
    {
        internal const double UnitsPerDegree = 1.1930464e+07;

        internal uint _x;
        internal uint _y;
        /// <summary>The vertical level of the point (low 16 bits) and its overlay level (high 16 bits).</summary>
        internal uint _z;

        /// <summary>The empty position: both axes zero (-180, -180), never a real place.</summary>
        public static readonly LatLon Empty = new LatLon();

        /// <summary>Marks a position that must not be used (links identified by id only).</summary>
        public static readonly LatLon Awful = FromXY(uint.MaxValue, uint.MaxValue);

        public LatLon(double lat, double lon)
        {
            _x = from_real(lon);
            _y = from_real(lat);
        }

        public LatLon(LatLon other)
        {
            _x = other._x;
            _y = other._y;
            _z = other._z;
        }

        /// <summary>Parses "lat,lon" (invariant culture), the form ToString writes.</summary>
        public LatLon(string text)
        {
            var parts = text.Split(',');
            if (parts.Length != 2)
                throw new FormatException("Expected \"lat,lon\": " + text);
            _y = from_real(double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture));
            _x = from_real(double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }

        public static LatLon FromXY(uint x, uint y)
        {
            LatLon result;
            result._x = x;
            result._y = y;
            result._z = 0;
            return result;
        }

        /// <summary>Degrees to the fixed-point axis value.</summary>
        public static uint from_real(double degrees)
        {
            return (uint)Math.Round((degrees + 180d) * UnitsPerDegree);
        }

        /// <summary>Fixed-point axis value to degrees.</summary>
        public static double to_real(uint value)
        {
            return value / UnitsPerDegree - 180d;
        }

        public double Lat
        {
            get { return to_real(_y); }
            set { _y = from_real(value); }
        }

        public double Lon
        {
            get { return to_real(_x); }
            set { _x = from_real(value); }
        }

        /// <summary>The longitude in degrees.</summary>
        public double x
        {
            get { return Lon; }
            set { Lon = value; }
        }

        /// <summary>The latitude in degrees.</summary>
        public double y
        {
            get { return Lat; }
            set { Lat = value; }
        }

        public double Latitude { get { return Lat; } }
        public double Longitude { get { return Lon; } }

        /// <summary>The point as WKT coordinates, "lon lat".</summary>
        public string WKT
        {
            get
            {
                return Lon.ToString(CultureInfo.InvariantCulture) + " " + Lat.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool IsEmpty
        {
            get { return _x == 0 && _y == 0; }
        }

        /// <summary>Not empty, not Awful, and the latitude within -90..90.</summary>
        public bool IsValid
        {
            get { return !IsEmpty && this != Awful && Lat >= -90d && Lat <= 90d; }
        }

        /// <summary>The position moved by the given degrees.</summary>
        public LatLon Offset(double dLat, double dLon)
        {
            return new LatLon(Lat + dLat, Lon + dLon);
        }

        public bool Equals(LatLon other)
        {
            return _x == other._x && _y == other._y && _z == other._z;
        }

        public override bool Equals(object obj)
        {
            return obj is LatLon && Equals((LatLon)obj);
        }

        public override int GetHashCode()
        {
            return unchecked((int)(_x * 397) ^ (int)_y);
        }

        public static bool operator ==(LatLon a, LatLon b)
        {
            return a._x == b._x && a._y == b._y && a._z == b._z;
        }

        public static bool operator !=(LatLon a, LatLon b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return Lat.ToString("0.#######", CultureInfo.InvariantCulture) + "," +
                   Lon.ToString("0.#######", CultureInfo.InvariantCulture);
        }
    }
}
