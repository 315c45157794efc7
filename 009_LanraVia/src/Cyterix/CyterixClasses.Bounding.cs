/*
 * Holds an axis-aligned box whose X range is tested against east and west and whose Y range
 * against north and south; the Z range is stored but never tested. FullyContains asks whether the
 * given rectangle lies inside the box, and IsFullyIn asks the reverse. Both tests are inclusive,
 * so shared edges still count as inside.
 */
namespace LanraVia.Cyterix
{
    using System;
    public class BoundingBox
    {
        public float X0 { get; set; }
        public float X1 { get; set; }
        public float Y0 { get; set; }
        public float Y1 { get; set; }
        public float Z0 { get; set; }
        public float Z1 { get; set; }

        public float CenterX { get { return (this.X0 + this.X1) / 2; } }
        public float CenterY { get { return (this.Y0 + this.Y1) / 2; } }
        /// <summary>
        /// Sum of width and height rather than area: a box 2 wide and 3 high gives 5.
        /// </summary>
        public float Size { get { return Math.Abs(X1-X0) + Math.Abs(Y1-Y0); } }

        public bool FullyContains(double north, double south, double east, double west)
        {
            if (north > Y1)
                return false;
            if (south < Y0)
                return false;
            if (east > X1)
                return false;
            if (west < X0)
                return false;
            return true;
        }




        public bool IsFullyIn(double north, double south, double east, double west)
        {
            if (Y1 > north)
                return false;
            if (Y0 < south)
                return false;
            if (X1 > east)
                return false;
            if (X0 < west)
                return false;
            return true;
        }
    }
}
