using System;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// The engine's rectangle in fixed-point LatLon units (x1,y1 the minimum corner, x2,y2 the
    /// maximum; x1 greater than x2 means the rectangle crosses the 180/-180 line). Passed by
    /// reference to native calls, so the layout is fixed.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Rectangle
    {
        public uint x1;
        public uint y1;
        public uint x2;
        public uint y2;

        public Rectangle(uint x1, uint y1, uint x2, uint y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        public double lat1 { get { return LatLon.to_real(y1); } set { y1 = LatLon.from_real(value); } }
        public double lon1 { get { return LatLon.to_real(x1); } set { x1 = LatLon.from_real(value); } }
        public double lat2 { get { return LatLon.to_real(y2); } set { y2 = LatLon.from_real(value); } }
        public double lon2 { get { return LatLon.to_real(x2); } set { x2 = LatLon.from_real(value); } }

        public LatLon P1 { get { return LatLon.FromXY(x1, y1); } }
        public LatLon P2 { get { return LatLon.FromXY(x2, y2); } }
        public LatLon p1 { get { return P1; } }
        public LatLon p2 { get { return P2; } }

        public bool Contains(LatLon p)
        {
            bool inX = x1 <= x2 ? (p._x >= x1 && p._x <= x2) : (p._x >= x1 || p._x <= x2);
            return inX && p._y >= y1 && p._y <= y2;
        }

        public override string ToString()
        {
            return string.Format("[{0},{1} - {2},{3}]", x1, y1, x2, y2);
        }
    }
}
