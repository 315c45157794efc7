using System;
using System.Drawing;
using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// The shared base for projections; subclasses supply the screen conversion and cell geometry
	/// that these calculations use.
	/// </summary>
	abstract class MapProjectionBase : ILocationGrid
	{
		#region :: Protected Constants ::
		/// <summary>
		/// Radians for 45 degrees.
		/// </summary>
		protected const double DefaultPerspectiveAngle = Math.PI / 4d;
		/// <summary>
		/// With perspectiveShift at 0.25 the vertical offset is a quarter of the view height.
		/// </summary>
		protected const double DefaultPerspectiveShift = 0.25d;

		/// <summary>
		/// This is the amount of pixels away from a point to calculate the meters per probe.
		/// </summary>
		protected const int ProbeOffset = 10;
		#endregion
		#region :: Protected Properties ::
		protected MapQuery mapQuery;

		protected Size viewSize;
		/// <summary>
		/// Meters to pixels ratio.
		/// </summary>
		protected double metersPerPixel;
		#endregion
		#region :: Private Members ::
		/// <summary>
		/// Meters per pixel in a local direction.
		/// </summary>
		protected double metersPerProbe;

		protected double scaleFactor;

		#endregion

		#region :: Abstract Interface ::

		public abstract void LatLonToScreen(out int lat, out int lon, bool applyShift, LatLon target);
		public abstract void LatLonToScreen(out int lat, out int lon, LatLon target);



		public abstract LatLon GetCellCenter(int lat, int lon);





		public abstract Size CellSize { get; }

		public abstract MapQuery CreateQuery();

		public abstract double MinLongitude
		{
			get;
		}

		public abstract double Resolution
		{
			get;
		}

		#endregion

		#region :: Protected Calculations ::

		/// <summary>
		/// Meters per pixel near the "equator" of the projection.
		/// </summary>
		protected void ComputeMetersPerPixel()
		{
			LatLon left = GetCellCenter(0, CellSize.Height / 2);
			LatLon center = GetCellCenter(CellSize.Width / 2, CellSize.Height / 2);
			// Divides half the cell width in pixels into the distance from the left edge to the
			// centre; e.g. 5000 m across 256/2 = 128 px gives about 39 m per pixel. This is
			// integer division, so a cell width under 2 would divide by zero.
			metersPerPixel = left.DistanceTo(center, DistanceUnit.METERS) / (CellSize.Width / 2);
		}

		/// <summary>
		/// Meters per pixel near the origin (0, 0) of the projection
		/// </summary>
		protected void ComputeMetersPerProbe()
		{
			int x;
			int y;
			LatLon origin = new LatLon(0.0, 0.0);
			LatLonToScreen(out x, out y, origin);
			LatLon probe = GetCellCenter(x + ProbeOffset, y);
			// The divisor 10 matches ProbeOffset and has to change along with it.
			metersPerProbe = probe.DistanceTo(origin, DistanceUnit.METERS) / 10.0;
		}


		/// <summary>
		/// Given an x and y the perspective shift is applied using the default perspective angle and shift.
		/// </summary>
		/// <param name="X">X value</param>
		/// <param name="Y">Y value</param>
		protected void ApplyPerspective(ref double X, ref double Y)
		{
			// The query's angle and shift are overwritten with the defaults on every call, so any
			// values set earlier are lost; mapQuery must be set first.
			mapQuery.perspectiveAngle = DefaultPerspectiveAngle;
			mapQuery.perspectiveShift = DefaultPerspectiveShift;

			double cos = Math.Cos(mapQuery.perspectiveAngle);
			double sin = Math.Sin(mapQuery.perspectiveAngle);
			double u = -viewSize.Height * (cos + sin * mapQuery.perspectiveShift);
			// The denominator reaches zero when Y equals viewSize.Height / tan(angle), that is the
			// view height at 45 degrees, and points beyond it flip sign.
			u /= -viewSize.Height * cos + Y * sin;

			Y = Y * u;
			X = X * u;
			// The shift is applied, divided by cos, then removed, so the row at -shift * height
			// keeps its place.
			Y = Y + mapQuery.perspectiveShift * viewSize.Height;
			Y = Y / cos;
			Y = Y - mapQuery.perspectiveShift * viewSize.Height;
		}

		#region :: Properties ::
		/// <summary>
		/// This returns scaleFactor, not a latitude value.
		/// </summary>
		public double MinLatitude { get { return scaleFactor; } }

		#endregion

		#endregion

	}
}
