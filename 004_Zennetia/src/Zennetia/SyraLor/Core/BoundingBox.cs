using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A latitude/longitude box: P1 is the south-west (minimum) corner and P2 the north-east
    /// (maximum) corner. A new box holds no point and is not valid until one is added. When
    /// AllowCrossAntimeridian is set, a box may wrap across 180/-180; then LeftLongitude is
    /// greater than RightLongitude.
    /// </summary>
    [Serializable]
    public partial class BoundingBox
    {
        private LatLon _p1;
        private LatLon _p2;
        private bool _valid;

        public bool AllowCrossAntimeridian { get; set; }

        public BoundingBox()
        {
        }

        public BoundingBox(params LatLon[] points)
        {
            if (points != null)
                foreach (var p in points)
                    Add(p);
        }

        public BoundingBox(IEnumerable<LatLon> points)
        {
            if (points != null)
                foreach (var p in points)
                    Add(p);
        }

        public BoundingBox(LatLon p1, LatLon p2)
        {
            Add(p1);
            Add(p2);
        }

        public BoundingBox(BoundingBox other)
        {
            if (other != null)
            {
                _p1 = other._p1;
                _p2 = other._p2;
                _valid = other._valid;
                AllowCrossAntimeridian = other.AllowCrossAntimeridian;
            }
        }

        public BoundingBox(Rectangle rect)
        {
            _p1 = rect.P1;
            _p2 = rect.P2;
            _valid = true;
            AllowCrossAntimeridian = rect.x1 > rect.x2;
        }

        public BoundingBox(double lat1, double lon1, double lat2, double lon2)
            : this(new LatLon(lat1, lon1), new LatLon(lat2, lon2))
        {
        }

        public static BoundingBox FromPoints(IEnumerable<LatLon> points)
        {
            return new BoundingBox(points);
        }

        /// <summary>The whole world, -90..90 and -180..180.</summary>
        public static BoundingBox WorldBounds
        {
            get { return new BoundingBox(new LatLon(-90d, -180d), new LatLon(90d, 180d)); }
        }

        public LatLon P1
        {
            get { return _p1; }
            set { _p1 = value; _valid = true; }
        }

        public LatLon P2
        {
            get { return _p2; }
            set { _p2 = value; _valid = true; }
        }

        public bool IsValid
        {
            get { return _valid && _p1._y <= _p2._y && (_p1._x <= _p2._x || AllowCrossAntimeridian); }
        }

        public bool CrossesAntimeridian
        {
            get { return _p1._x > _p2._x; }
        }

        public double LeftLongitude { get { return _p1.Lon; } }
        public double RightLongitude { get { return _p2.Lon; } }

        public LatLon TopLeft { get { return LatLon.FromXY(_p1._x, _p2._y); } }
        public LatLon TopRight { get { return _p2; } }
        public LatLon BottomLeft { get { return _p1; } }

        /// <summary>The point of the box nearest to location (location itself when inside).</summary>
        public LatLon ClosestPoint(LatLon location)
        {
            return LatLon.FromXY(Math.Min(Math.Max(location._x, _p1._x), _p2._x), Math.Min(Math.Max(location._y, _p1._y), _p2._y));
        }

        /// <summary>Of the south-west and north-east corners, the one nearer to location.</summary>
        public LatLon GetBottomLeftOrTopRightClosestPoint(LatLon location)
        {
            return SquaredUnits(location, _p1) <= SquaredUnits(location, _p2) ? _p1 : _p2;
        }

        private static double SquaredUnits(LatLon a, LatLon b)
        {
            double dx = (double)a._x - b._x, dy = (double)a._y - b._y;
            return dx * dx + dy * dy;
        }
        public LatLon BottomRight { get { return LatLon.FromXY(_p2._x, _p1._y); } }

        /// <summary>Width in degrees of longitude (wrapping when the box crosses 180).</summary>
        public double Width
        {
            get
            {
                double w = _p2.Lon - _p1.Lon;
                return w < 0 ? w + 360d : w;
            }
        }

        /// <summary>Height in degrees of latitude.</summary>
        public double Height
        {
            get { return _p2.Lat - _p1.Lat; }
        }

        /// <summary>Area in square degrees.</summary>
        public double Area
        {
            get { return _valid ? Width * Height : 0d; }
        }

        public LatLon Center
        {
            get
            {
                double lon = _p1.Lon + Width / 2d;
                if (lon > 180d)
                    lon -= 360d;
                return new LatLon((_p1.Lat + _p2.Lat) / 2d, lon);
            }
        }

        public Rectangle Rectangle
        {
            get { return new Rectangle(_p1._x, _p1._y, _p2._x, _p2._y); }
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void Add(LatLon p)
        {
            if (!_valid)
            {
                _p1 = p;
                _p2 = p;
                _valid = true;
                return;
            }
            if (p._y < _p1._y) _p1._y = p._y;
            if (p._y > _p2._y) _p2._y = p._y;
            if (ContainsLongitude(p._x))
                return;
            if (AllowCrossAntimeridian)
            {
                // Grow towards whichever side needs the smaller step, wrapping across 180.
                double westGap = (_p1.Lon - p.Lon + 360d) % 360d;
                double eastGap = (p.Lon - _p2.Lon + 360d) % 360d;
                if (westGap <= eastGap)
                    _p1._x = p._x;
                else
                    _p2._x = p._x;
                return;
            }
            if (p._x < _p1._x) _p1._x = p._x;
            if (p._x > _p2._x) _p2._x = p._x;
        }

        public void Add(IEnumerable<LatLon> points)
        {
            foreach (var p in points)
                Add(p);
        }

        /// <summary>Grows the box to hold the other box.</summary>
        public void Add(BoundingBox other)
        {
            AddBox(other);
        }

        public void AddBox(BoundingBox other)
        {
            if (other == null || !other._valid)
                return;
            Add(other._p1);
            Add(other._p2);
        }

        private bool ContainsLongitude(uint x)
        {
            if (_p1._x <= _p2._x)
                return x >= _p1._x && x <= _p2._x;
            return x >= _p1._x || x <= _p2._x;
        }

        public bool Contains(LatLon p)
        {
            return _valid && p._y >= _p1._y && p._y <= _p2._y && ContainsLongitude(p._x);
        }

        public bool Contains(BoundingBox other)
        {
            return other != null && other._valid && Contains(other._p1) && Contains(other._p2);
        }

        public bool Intersects(BoundingBox other)
        {
            if (other == null || !_valid || !other._valid)
                return false;
            if (other._p2._y < _p1._y || other._p1._y > _p2._y)
                return false;
            return ContainsLongitude(other._p1._x) || ContainsLongitude(other._p2._x) ||
                   other.ContainsLongitude(_p1._x) || other.ContainsLongitude(_p2._x);
        }

        /// <summary>
        /// Which sides of the other box this box reaches to or past, one RouteFlags bit per side:
        /// Tolls the low-x (west) side, Ferries the high-x (east), Highways the low-y (south),
        /// Unpaved the high-y (north). All means this box covers the other box's extent.
        /// </summary>
        internal Support.RouteFlags SidesReached(BoundingBox other)
        {
            var flags = Support.RouteFlags.None;
            if (_p1._x <= other._p1._x) flags |= Support.RouteFlags.Tolls;
            if (_p2._x >= other._p2._x) flags |= Support.RouteFlags.Ferries;
            if (_p1._y <= other._p1._y) flags |= Support.RouteFlags.Highways;
            if (_p2._y >= other._p2._y) flags |= Support.RouteFlags.Unpaved;
            return flags;
        }

        /// <summary>Area of the smallest box holding both boxes.</summary>
        public double AreaOfUnion(BoundingBox other)
        {
            var union = new BoundingBox(this);
            union.AddBox(other);
            return union.Area;
        }

        /// <summary>How much the area grows when the other box is added.</summary>
        public double AreaIncrease(BoundingBox other)
        {
            return AreaOfUnion(other) - Area;
        }

        /// <summary>Widens every side by the given degrees.</summary>
        public void Inflate(double degrees)
        {
            Inflate(degrees, degrees);
        }

        public void Inflate(double dLat, double dLon)
        {
            if (!_valid)
                return;
            double lat1 = Math.Max(-90d, _p1.Lat - dLat), lat2 = Math.Min(90d, _p2.Lat + dLat);
            double lon1 = _p1.Lon - dLon, lon2 = _p2.Lon + dLon;
            if (!AllowCrossAntimeridian || lon2 - lon1 >= 360d)
            {
                lon1 = Math.Max(-180d, lon1);
                lon2 = Math.Min(180d, lon2);
            }
            else
            {
                if (lon1 < -180d) lon1 += 360d;
                if (lon2 > 180d) lon2 -= 360d;
            }
            _p1 = new LatLon(lat1, lon1);
            _p2 = new LatLon(lat2, lon2);
        }

        /// <summary>Scales the box about its centre by the factor.</summary>
        public void InflateBy(double factor)
        {
            Inflate(Height * (factor - 1d) / 2d, Width * (factor - 1d) / 2d);
        }

        /// <summary>Swaps corners given in the wrong order; false when the box is empty.</summary>
        public bool Normalize()
        {
            if (!_valid)
                return false;
            if (_p1._y > _p2._y)
            {
                uint t = _p1._y; _p1._y = _p2._y; _p2._y = t;
            }
            if (_p1._x > _p2._x && !AllowCrossAntimeridian)
            {
                uint t = _p1._x; _p1._x = _p2._x; _p2._x = t;
            }
            return true;
        }

        public BoundingBox Clone()
        {
            return new BoundingBox(this);
        }

        public BoundingBox Copy()
        {
            return new BoundingBox(this);
        }

        public string WriteWKT()
        {
            var parts = new List<string>();
            foreach (var p in new[] { BottomLeft, BottomRight, TopRight, TopLeft, BottomLeft })
                parts.Add(p.Lon.ToString(CultureInfo.InvariantCulture) + " " + p.Lat.ToString(CultureInfo.InvariantCulture));
            return "POLYGON((" + string.Join(",", parts.ToArray()) + "))";
        }

        public override bool Equals(object obj)
        {
            var other = obj as BoundingBox;
            return other != null && other._valid == _valid && other._p1 == _p1 && other._p2 == _p2;
        }

        public override int GetHashCode()
        {
            return _p1.GetHashCode() * 31 ^ _p2.GetHashCode();
        }

        public override string ToString()
        {
            return _p1 + ";" + _p2;
        }
    }
}
