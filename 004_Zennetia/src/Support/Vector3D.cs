/*
 * Maps latitude/longitude to points on the unit sphere and back, and provides vector arithmetic on
 * those points. Add, Subtract, Scale, Negate and RotateQuarterTurn change the struct they are
 * called on and also return a copy of it. Called on a variable, they mutate that variable. Called
 * on a by-value parameter, they change only that copy.
 */
using System;
using Zennetia.SyraLor;

namespace Support
{
	internal struct Vector3D
	{
		public double X;

		public double Y;

		public double Z;

		public Vector3D(Vector3D other)
		{
			this.X = other.X;
			this.Y = other.Y;
			this.Z = other.Z;
		}

		public Vector3D(double X, double Y, double Z)
		{
			this.X = X;
			this.Y = Y;
			this.Z = Z;
		}

		public static Vector3D FromLatLon(Zennetia.SyraLor.LatLon location)
		{
			// Colatitude is measured from the north pole, so Lat 90 gives 0 and Lat -90 gives pi;
			// the factor is pi/180.
			double colatitude = 0.017453292519943295 * (90.0 - location.Lat);
			// Longitude is shifted by 180 degrees. For example, Lat 0, Lon 0 gives colatitude pi/2
			// and angle pi, which is the point (-1, 0, 0).
			double longitude = 0.017453292519943295 * (location.Lon + 180.0);
			return new Vector3D
			{
				X = Math.Sin(colatitude) * Math.Cos(longitude),
				Y = Math.Sin(colatitude) * Math.Sin(longitude),
				Z = Math.Cos(colatitude)
			};
		}

		public Zennetia.SyraLor.LatLon ToLatLon()
		{
			Zennetia.SyraLor.LatLon result = default(Zennetia.SyraLor.LatLon);
			double radius = Math.Sqrt(this.X * this.X + this.Y * this.Y);
			// Acos only accepts Z in -1..1, so the vector should be unit length, for example after
			// TryNormalize.
			double colatitude = Math.Acos(this.Z);
			// Asin only covers -90..90 degrees, so for negative X the angle is mirrored through pi
			// to reach the other half circle. At the poles radius is zero and this divides by zero.
			double longitude = (this.X >= 0.0) ? Math.Asin(this.Y / radius) : (Math.PI - Math.Asin(this.Y / radius));
			// Latitude is rebuilt as 90 minus colatitude in degrees. For (-1, 0, 0): colatitude is
			// pi/2, the angle is pi - 0, so Lat is 0 and Lon is 180 - 180 = 0.
			result.Lat = colatitude / Math.PI * 180.0 - 90.0;
			result.Lat *= -1.0;
			result.Lon = longitude / Math.PI * 180.0 - 180.0;
			return result;
		}

		public Vector3D Negate()
		{
			return this.Scale(-1.0);
		}

		public Vector3D Add(Vector3D other)
		{
			this.X += other.X;
			this.Y += other.Y;
			this.Z += other.Z;
			return this;
		}

		public Vector3D Subtract(Vector3D other)
		{
			this.X -= other.X;
			this.Y -= other.Y;
			this.Z -= other.Z;
			return this;
		}

		public Vector3D Scale(double factor)
		{
			this.X *= factor;
			this.Y *= factor;
			this.Z *= factor;
			return this;
		}

		public double Dot(Vector3D other)
		{
			return this.X * other.X + this.Y * other.Y + this.Z * other.Z;
		}

		public Vector3D Cross(Vector3D other)
		{
			return new Vector3D(this.Y * other.Z - this.Z * other.Y, this.Z * other.X - this.X * other.Z, this.X * other.Y - this.Y * other.X);
		}

		public double Length()
		{
			return Math.Sqrt(this.Dot(this));
		}

		public bool TryNormalize()
		{
			double length = this.Length();
			if (length == 0.0)
			{
				return false;
			}
			// Scale mutates this, so on success the vector itself becomes unit length; a zero
			// vector is left as it is.
			this.Scale(1.0 / length);
			return true;
		}

		public Vector3D RotateQuarterTurn()
		{
			// Rotates 90 degrees about the Z axis: (1, 0, 0) becomes (0, 1, 0).
			this = new Vector3D(-this.Y, this.X, this.Z);
			return this;
		}

		/// <summary>
		/// Gives the coordinates of this vector in the frame spanned by the three axes;
		/// LinearCombination reverses it when the axes are orthonormal.
		/// </summary>
		public Vector3D DotWithAxes(Vector3D axisX, Vector3D axisY, Vector3D axisZ)
		{
			return new Vector3D(this.Dot(axisX), this.Dot(axisY), this.Dot(axisZ));
		}

		public Vector3D LinearCombination(Vector3D axisX, Vector3D axisY, Vector3D axisZ)
		{
			// The axes are by-value copies, so scaling them leaves the caller's vectors unchanged.
			axisX.Scale(this.X);
			axisY.Scale(this.Y);
			axisZ.Scale(this.Z);
			return axisX.Add(axisY).Add(axisZ);
		}

		public static void FindExtents(Vector3D[] points, out Vector3D min, out Vector3D max)
		{
			// points must hold at least one element; with an empty array, this index throws.
			max = (min = points[0]);
			for (int i = 1; i < points.Length; i++)
			{
				min = new Vector3D(Math.Min(min.X, points[i].X), Math.Min(min.Y, points[i].Y), Math.Min(min.Z, points[i].Z));
				max = new Vector3D(Math.Max(max.X, points[i].X), Math.Max(max.Y, points[i].Y), Math.Max(max.Z, points[i].Z));
			}
		}
	}
}
