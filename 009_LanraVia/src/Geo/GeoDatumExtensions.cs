using System.Globalization;

namespace LanraVia.Geo
{
    /// <summary>The WGS84 datum and the proj4 form of a GeoDatum, which the projections use.</summary>
    public static class GeoDatumExtensions
    {
        extension(GeoDatum)
        {
            public static GeoDatum WGS84 => new GeoDatum(0, 104, "WGS 84", 6378137.0, 298.257223563, 0, 0, 0, "World Geodetic System 1984");

            public static Proj4CSharp.IProjection CreateProj(string proj4params) => Proj4CSharp.Proj4CSharp.ProjectionFactory(proj4params);
        }

        extension(GeoDatum datum)
        {
            /// <summary>Geographic coordinates on this datum: ellipsoid and the 7-parameter shift to WGS84.</summary>
            public string ParameterForProj4
            {
                get
                {
                    var c = CultureInfo.InvariantCulture;
                    return string.Format(c, "+proj=longlat +a={0} +rf={1} +towgs84={2},{3},{4},{5},{6},{7},{8} +no_defs",
                        datum.er, datum.rf, datum.dx, datum.dy, datum.dz, datum.rx, datum.ry, datum.rz, datum.m);
                }
            }
        }
    }
}
