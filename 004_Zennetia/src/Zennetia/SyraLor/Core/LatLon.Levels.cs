using System.Globalization;

namespace Zennetia.SyraLor
{
    public partial struct LatLon
    {
        /// <summary>The point packed in 64 bits: y (latitude) in the high half, x in the low half; levels are not kept.</summary>
        public long AsInt64
        {
            get { return ((long)_y << 32) | _x; }
        }

        /// <summary>A point from its packed 64-bit form (AsInt64).</summary>
        public LatLon(long packed)
        {
            _x = (uint)(packed & 0xFFFFFFFF);
            _y = (uint)((ulong)packed >> 32);
            _z = 0;
        }

        public LatLon(ulong packed)
            : this((long)packed)
        {
        }

        /// <summary>The vertical level (z-level) of the point, e.g. of a bridge over a road.</summary>
        public uint ZLevel
        {
            get { return _z & 0xFFFF; }
            set { _z = (_z & 0xFFFF0000) | (value & 0xFFFF); }
        }

        /// <summary>The overlay level of the point: points of an overlaid network share a place with the base one.</summary>
        public uint OverlayLevel
        {
            get { return _z >> 16; }
            set { _z = (_z & 0xFFFF) | (value << 16); }
        }

        public LatLon WithNoZLevel
        {
            get { var p = this; p.ZLevel = 0; return p; }
        }

        public LatLon WithNoOverlay
        {
            get { var p = this; p.OverlayLevel = 0; return p; }
        }

        /// <summary>Whether the point lies in the box from bottomLeft (south-west) to topRight (north-east).</summary>
        public bool IsWithin(LatLon bottomLeft, LatLon topRight)
        {
            return _x >= bottomLeft._x && _x <= topRight._x && _y >= bottomLeft._y && _y <= topRight._y;
        }

        /// <summary>A hash of the place and both levels (GetHashCode leaves the levels out).</summary>
        public int GetHashCodeWithLevels()
        {
            return unchecked(GetHashCode() * 31 + (int)_z);
        }

        /// <summary>"lat,lon,z": ToString with the z-level.</summary>
        public string ToStringWithZ()
        {
            return ToString() + "," + ZLevel.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The same place, whatever the levels.</summary>
        public bool EqualsNoZ(LatLon other)
        {
            return _x == other._x && _y == other._y;
        }

        /// <summary>The same place and z-level, whatever the overlay level.</summary>
        public bool EqualsNoOverlay(LatLon other)
        {
            return _x == other._x && _y == other._y && ZLevel == other.ZLevel;
        }

        /// <summary>The point as WKT coordinates with its z-level, "lon lat z".</summary>
        public string WKTWithZ
        {
            get { return WKT + " " + ZLevel.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
