/*
 * Queries the native library for the points inside a bounding box, copies each packed 64-bit value
 * into a managed LatLon array, and always releases the native result and both out-parameter slots.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;

namespace Support
{
	static class RectangleQueryHelper
	{
		public static unsafe LatLon[] GetLatLonsInRectangle(BoundingBox box)
		{
			var pointsPtr = Marshal.AllocHGlobal(sizeof (IntPtr));
			var countPtr = Marshal.AllocHGlobal(sizeof (IntPtr));
			var result = new LatLon[0];
			try
			{
				SyraLorNative2.QueryIntersections(
					box.Rectangle.lat1, box.Rectangle.lon1,
					box.Rectangle.lat2, box.Rectangle.lon2,
					pointsPtr, countPtr);

				var count = (int) Marshal.ReadInt64(countPtr);
				var points = Marshal.ReadIntPtr(pointsPtr);
				result = new LatLon[count];

				// Each entry is 8 bytes wide, so entry i is read at byte offset i*8; for example,
				// the third entry is at offset 16.
				for (var i = 0; i < count; i++)
					result[i] = new LatLon((ulong) Marshal.ReadInt64(points, i*8));
			}
			finally
			{
				SyraLorNative2.FreeIntersections(pointsPtr);
				Marshal.FreeHGlobal(pointsPtr);
				Marshal.FreeHGlobal(countPtr);
			}
			return result;
		}
	}
}
