/*
 * Widens the rectangle in place to cover every point, pushing x1/x2 out by each _x and y1/y2 by
 * each _y; an empty array changes nothing.
 */
using Zennetia.SyraLor;

namespace Support
{
	internal class BoundsHelper
	{
		public static void ExpandBounds(ref Zennetia.SyraLor.Rectangle bounds, Zennetia.SyraLor.LatLon[] points)
		{
			foreach (Zennetia.SyraLor.LatLon latLon in points)
			{
				if (latLon._x < bounds.x1)
				{
					bounds.x1 = latLon._x;
				}
				if (latLon._x > bounds.x2)
				{
					bounds.x2 = latLon._x;
				}
				if (latLon._y < bounds.y1)
				{
					bounds.y1 = latLon._y;
				}
				if (latLon._y > bounds.y2)
				{
					bounds.y2 = latLon._y;
				}
			}
		}
	}
}
