using System.Text;

namespace Zennetia.SyraLor
{
    public partial class Street
    {
        /// <summary>A street is drawn and queried as a line.</summary>
        public FeatureType FeatureType
        {
            get { return FeatureType.Line; }
        }

        /// <summary>The street's shape as a WKT LINESTRING.</summary>
        public string WKT
        {
            get
            {
                var sb = new StringBuilder("LINESTRING(");
                for (int i = 0; i < Points.Length; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    sb.Append(Points[i].WKT);
                }
                return sb.Append(")").ToString();
            }
        }

        /// <summary>The distance from location to the nearest shape point of the street.</summary>
        public double DistanceTo(LatLon location, DistanceUnit units)
        {
            double best = double.MaxValue;
            foreach (LatLon point in Points)
                best = System.Math.Min(best, point.DistanceTo(location, units));
            return best;
        }
    }
}
