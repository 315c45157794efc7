using System;
using System.Drawing;

namespace Zennetia.SyraLor.GeoFence
{
	/// <summary>
	/// A point on the rim of a rendered fence: the angle it was computed for, its location and
	/// where that falls on the map. Vertices sort by angle, which puts them back in ring order.
	/// </summary>
	internal class MapVertex : IComparable<MapVertex>
	{
		public readonly double theoreticalAngle;
		public readonly LatLon location;
		public readonly Point currentPoint;

		public MapVertex(IMap map, double angle, LatLon location)
		{
			theoreticalAngle = angle;
			this.location = location;
			int x, y;
			map.LatLontoXY(out x, out y, location);
			currentPoint = new Point(x, y);
		}

		public int CompareTo(MapVertex other)
		{
			return theoreticalAngle.CompareTo(other.theoreticalAngle);
		}
	}

	/// <summary>
	/// A straight piece of a rendered outline between two vertices.
	/// </summary>
	internal class MapEdge
	{
		public readonly MapVertex CurrentStart;
		public readonly MapVertex CurrentEnd;

		public MapEdge(MapVertex start, MapVertex end)
		{
			CurrentStart = start;
			CurrentEnd = end;
		}

		/// <summary>
		/// The length of the edge on the map in pixels: how many points it could usefully be
		/// split into.
		/// </summary>
		public int LateralComplexity()
		{
			double dx = CurrentEnd.currentPoint.X - CurrentStart.currentPoint.X;
			double dy = CurrentEnd.currentPoint.Y - CurrentStart.currentPoint.Y;
			return (int)Math.Round(Math.Sqrt(dx * dx + dy * dy));
		}
	}
}
