/*
 * Holds one geodetic datum as public fields, filled from the constructor arguments; the four
 * trailing double parameters default to 0. ToString returns the name, so lists show it.
 */
namespace LanraVia.Geo
{
    public class GeoDatum
    {
        internal bool IsWgs;

        public int idx;
        public short mifno;
        public string name;
        public double er, rf, dx, dy, dz, rx, ry, rz, m;
        public string info;
        /// <summary>
        /// b and f2 are not set by the constructor and stay 0 until they are assigned.
        /// </summary>
        public double b;
        public double f2;

        public GeoDatum(int _idx, short _mifno, string _name, double _er, double _rf, double _dx, double _dy, double _dz, string _info, double _rx = 0, double _ry = 0, double _rz = 0, double _m = 0)
        {
            idx = _idx;
            mifno = _mifno;
            name = _name;
            er = _er;
            rf = _rf;
            dx = _dx;
            dy = _dy;
            dz = _dz;
            rx = _rx;
            ry = _ry;
            rz = _rz;
            m = _m;
            info = _info;
            // An exact, case-sensitive match on "WGS 84".
            IsWgs = name == "WGS 84";
        }

        public override string ToString()
        {
            return name;
        }
    }
}
