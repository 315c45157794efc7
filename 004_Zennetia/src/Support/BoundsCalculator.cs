/*
 * Turns the visible area of a map or location grid, widened by a fixed pixel margin, into a
 * latitude/longitude rectangle. Both public overloads adapt their source to a projection delegate,
 * an inverse-projection delegate, a size and a rotation value. They then defer to one private
 * method, which unprojects sampled border points and picks the rectangle's edges from them.
 */
using System;
using Zennetia.SyraLor;

namespace Support
{
    internal static class BoundsCalculator
    {
        /// <summary>
        /// Pixels sampled beyond each screen edge, so the rectangle reaches past what is drawn.
        /// </summary>
        private const int kMapMargin = 15;
        internal static Rectangle ComputeBounds(ILocationGrid grid)
        {
            return ComputeBounds(grid.LatLonToScreen, grid.GetCellCenter, grid.CellSize.Width, grid.CellSize.Height, grid.MinLatitude);
        }
        internal static Rectangle ComputeBounds(Zennetia.SyraLor.IMap map)
        {
            return ComputeBounds(map.LatLontoXY, map.XYtoLatLon, map.Size.Width, map.Size.Height, map.Heading);
        }

        internal delegate void LatLonToPixel(out int x, out int y, LatLon loc);
        internal delegate LatLon PixelToLatLon(int x, int y);

        private static Rectangle ComputeBounds(
                                            LatLonToPixel latLontoXY,
                                            PixelToLatLon xYtoLatLon,
                                            Int32 width, Int32 height,
                                            double rotate)
        {
            Rectangle rect = new Rectangle();

            // Far samples use width - 1 and height - 1 as the last pixel; with width 800, x runs
            // from -15 to 814.
            LatLon tL = xYtoLatLon(-kMapMargin, -kMapMargin);
            LatLon bL = xYtoLatLon(-kMapMargin, height + kMapMargin - 1);
            LatLon tR = xYtoLatLon(width + kMapMargin - 1, -kMapMargin);
            LatLon bR = xYtoLatLon(width + kMapMargin - 1, height + kMapMargin - 1);

            LatLon tM = xYtoLatLon(width / 2, -kMapMargin);
            LatLon bM = xYtoLatLon(width / 2, height + kMapMargin - 1);

            Int32 x, y;

            latLontoXY(out x, out y, new LatLon(90, 0));
            // A pole strictly inside the screen makes every longitude visible, so longitude spans
            // -180 to 180 and only the other latitude edge comes from a sample.
            if(x > 0 && y > 0 && x < width && y < height)
            {
                rect.lon1 = -180;
                rect.lon2 = 180;
                rect.lat1 = bL.Lat;
                rect.lat2 = 90;
                return rect;
            }

            latLontoXY(out x, out y, new LatLon(-90, 0));
            if(x > 0 && y > 0 && x < width && y < height)
            {
                rect.lon1 = -180;
                rect.lon2 = 180;
                rect.lat1 = -90;
                rect.lat2 = tL.Lat;
                return rect;
            }

            bool wopData = rotate != 0;
            // Rotated maps take the min and max over the four corners. Otherwise a positive sum of
            // the midpoint latitudes, such as 50 + 40, takes the top from the top middle; a
            // non-positive sum takes the bottom from the bottom middle.
            if(wopData) //Rotated map
            {
                rect.lon1 = Math.Min(Math.Min(tL.Lon, bL.Lon), Math.Min(tR.Lon, bR.Lon));
                rect.lon2 = Math.Max(Math.Max(tL.Lon, bL.Lon), Math.Max(tR.Lon, bR.Lon));
                rect.lat1 = Math.Min(Math.Min(tL.Lat, bL.Lat), Math.Min(tR.Lat, bR.Lat));
                rect.lat2 = Math.Max(Math.Max(tL.Lat, bL.Lat), Math.Max(tR.Lat, bR.Lat));
            }
            else if(tM.Lat + bM.Lat > 0)
            {
                rect.lon1 = tL.Lon;
                rect.lon2 = tR.Lon;
                rect.lat1 = bL.Lat;
                rect.lat2 = tM.Lat;
            }
            else
            {
                rect.lon1 = tL.Lon;
                rect.lon2 = tR.Lon;
                rect.lat1 = bM.Lat;
                rect.lat2 = tL.Lat;
            }

            return rect;
        }
    }
}
