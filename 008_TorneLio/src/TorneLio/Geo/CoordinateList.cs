/*
 * Densifies a point sequence so that no gap exceeds maxdist_meter. Between any two consecutive
 * points that are too far apart, evenly spaced points are inserted by linear interpolation of
 * latitude and longitude. All original points keep their order. An empty input gives an empty
 * list.
 */
using System;
using System.Collections.Generic;

namespace TorneLio.Geo
{
    public class CoordinateList : List<Coordinate>
    {
        public static List<Coordinate> CreateListMaxdist(List<Coordinate> points, double maxdist_meter)
        {
            List<Coordinate> paddeditems = new List<Coordinate>();
            for (int jj = 0; jj < points.Count; jj++)
            {
                if (jj == 0) //first
                {
                    paddeditems.Add(points[0]);
                    continue;
                }

                double distance = Calculations.CalcDistanceMeter(points[jj - 1], points[jj]);
                if (distance > maxdist_meter)
                {
                    // For example, 250 m with a limit of 100 gives 2 divisions and 3 steps: two
                    // points are inserted at 1/3 and 2/3, leaving gaps of about 83 m. The inserted
                    // points carry only latitude and longitude.
                    int teilungen = (int) Math.Floor(distance/maxdist_meter);
                    double latschritt = (points[jj].Latitude - points[jj - 1].Latitude) / (teilungen + 1);
                    double lonschritt = (points[jj].Longitude - points[jj - 1].Longitude) / (teilungen + 1);
                    for (int kk = 1; kk <= teilungen; kk++)
                        paddeditems.Add(new Coordinate(points[jj - 1].Latitude + kk * latschritt, points[jj - 1].Longitude + kk * lonschritt));
                }
                paddeditems.Add(points[jj]);
            }
            return paddeditems;
        }
    }
}
