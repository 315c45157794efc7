using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Geometry
{
	/// <summary>
	/// A <i>LineString</i> is a one-dimensional geometry and can represent a <i>LineSegment</i> or a <i>Polyline</i>.
	/// The <i>LineString</i> has a length greater than zero. If the <i>LineString</i> consists of only two different points, 
	/// the enclosed edge acts as a <i>LineSegment</i>. Multiple points in a <i>LineString</i> depict a <i>Polyline</i>.
	/// </summary>
	[JSONSerializable]
	public class LineString : Geometry
	{
		private const string WktTypeName = "LINESTRING";

		internal LineString()
		{
			Points = new LatLon[0];
		}

		/// <summary>
		/// Creates a LineString based on the points passed in.
		/// </summary>
		/// <param name="points">The points to be added to this LineString.</param>
		public LineString(params LatLon[] points)
		{
			// Stores the caller's array without copying, so later writes through the indexer or
			// FirstPoint and LastPoint are visible to whoever holds that array.
			Points = points;
		}

		/// <summary>
		/// Creates a LineString using a given WKT.
		/// </summary>
		/// <param name="wkt">WKT to create a LineString from.</param>
		public LineString(string wkt)
		{
			using (var stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(wkt)))
			{
				var reader = new GeometryReader(new StreamSource(stream));
				reader.ReadNext();
				// Takes only the first geometry that was read and casts it. Text whose first
				// geometry is not a LINESTRING fails with an InvalidCastException.
				var stcode = (LineString)reader.Geometries[0];
				Points = stcode.Points;
			}
		}

		/// <summary>
		/// Gets or sets the points making up this LineString.
		/// </summary>
		[Serialize]
		public LatLon[] Points { get; set; }

		/// <summary>
		/// Returns the length (number of points) of this LineString.
		/// LineString(0, 0), LineString(45, 90) has length of 2.
		/// </summary>
		public int Length
		{
			get
			{
				if (Points != null)
					return Points.Length;
				else
					return 0;
			}
		}
		
		/// <summary>
		/// Accesses the point at index "n" in the LineString as if the
		/// LineString were an array of LatLons. * Note that this method of
		/// accessing points (via "[n]") is zero-based*.
		/// </summary>
		/// <param name="n">The index of the point to retrieve.</param>
		/// <returns>The <see cref="LatLon"/> at the index given.</returns>
		public LatLon this[int n]
		{
			get { return Points[n]; }
			set { Points[n] = value; }
		}

		/// <summary>
		/// Returns true if this LineString has at least four points
		/// and the first and last points are the same.
		/// </summary>
		public bool IsLoop
		{
			// A closed ring needs at least three distinct points plus the repeated first one,
			// hence the minimum of 4.
			get { return (Length >= 4 && Points[0] == Points[Length - 1]); }
		}

		/// <summary>
		/// Returns a reversed version of this LineString
		/// </summary>
		public LineString Reverse
		{
			get
			{
				var newPoints = new LatLon[Length];
				// Fills from the end so that newPoints[Length-1-i] = this[i]; for example, A,B,C
				// becomes C,B,A.
				int j = Length - 1;
				for (int i = 0; i < Length; ++i)
				{
					newPoints[j--] = this[i];
				}
				return new LineString(newPoints);
			}
		}

		/// <summary>
		/// Adds a LatLon point to this LineString.
		/// </summary>
		/// <param name="point">The <see cref="LatLon"/> to be added.</param>
		public void Add(LatLon point) 
		{
			// Arrays are fixed size, so each Add allocates a new array one longer. Building n
			// points this way costs O(n²) copies. Points must not be null here, unlike in Length.
			LatLon[] copy = new LatLon[Points.Length+1];
			for(int i = 0; i < Points.Length; i++) {
				copy[i] = Points[i];
			}
			copy[copy.Length-1] = point;
			Points = copy;
		}

		/// <summary>
		/// Combines the constituent line segments and returns
		/// the total length using the DistanceUnit passed in.
		/// </summary>
		/// <param name="unit">The <see cref="DistanceUnit"/> to use when calculating the length of the LineString.</param>
		/// <returns>The length of the LineSting.</returns>
		public double LineLength(DistanceUnit unit)
		{
			var temp = new DistanceMeter();
			temp.AddPoints(Points);
			return temp.Distance(unit);
		}

		/// <summary>
		/// Returns the bounding box for this LineString.
		/// The components of the box are the max/min values in
		/// latitude and longitude of all the points in the LineString.
		/// </summary>
		public override BoundingBox BoundingBox
		{
			get
			{
				BoundingBox box = new BoundingBox();
				for (int i = 0; i < Length; i++)
				{
					box.Add(Points[i]);
				}
				return box;
			}
		}

		/// <summary>
		/// Returns an enumerator over the points
		/// from first to last one by one.
		/// </summary>
		public new IEnumerator<LatLon> GetEnumerator()
		{
			foreach (var i in Points)
			{
				yield return i;
			}
		}

		/// <summary>
		/// Creates a new LineString that is a subsection of this LineString from 'start'
		/// with a length of 'count'. Points in the returned LineString are still points in this object.
		/// </summary>
		/// <param name="start">The index of the start point in the LineString.</param>
		/// <param name="count">The number of points comprising the sub-LineString.</param>
		/// <returns>The sub-LineString.</returns>
		public LineString Substring(int start, int count)
		{
			// A count of zero or less passes the second check. Zero gives an empty LineString, and
			// a negative count makes the array allocation throw.
			if (start < 0 || start >= Length) {
				throw new UnexpectedArgumentException("start must be greater than 0 and less than the length of this LineString");
			} else if (start + count > Length) {
				throw new UnexpectedArgumentException("A section of the requested sub-string lies outside of this LineString. Ensure: count <= LineString.Length - start");
			}

			LatLon[] newPoints = new LatLon[count];
			// Copies the point values into a new array, so replacing an element of the result
			// leaves this LineString's array unchanged.
			for (int i = start; i < start + count; i++) 
			{
				newPoints[i - start] = Points[i];
			}
			return new LineString(newPoints);
		}

		/// <summary>
		/// Returns the first point in this LineString.
		/// </summary>
		public LatLon FirstPoint
		{
			// Throws if the line has no points.
			get { return Points[0]; }
			set { Points[0] = value; }
		}

		/// <summary>
		/// Returns the last point in this LineString.
		/// </summary>
		public LatLon LastPoint
		{
			get { return Points[Points.Length - 1]; }
			set { Points[Points.Length - 1] = value; }
		}

		/// <summary>
		/// Given a point to find on the LineString, 
		/// finds the distance in DEGREES to the perpendicular
		/// line to point and returns the number of the segment 
		/// that contains the perpendicular line. Remember this 
		/// indexes from 0.
		/// </summary>
		/// <param name="point">The point to determine the distance to.</param>
		/// <param name="segment">The segment which is closest to the point.</param>
		/// <returns>The distance from &quot;point&quot; to the closest <see cref="MathUtil.DistanceFromPointToLine"/>.</returns>
		public double DistanceTo(LatLon point, out int segment) {

			// Initial highest number possible.
			double min = Double.MaxValue;
			// Initialize segment to index the first element.
			segment = 0;
			// Segment i runs from Points[i] to Points[i+1], so there are Length-1 segments. With
			// fewer than two points the loop body never runs, and the method returns
			// Double.MaxValue with segment 0.
			for (int i = 0; i < Length - 1; i++)
			{
				var dist = MathUtil.DistanceFromPointToLine(point, Points[i], Points[i + 1], DistanceUnit.DEGREES);
				// We found a new smallest
				if (dist < min)
				{
					min = dist;
					segment = i;
				}
			}
			return min;
		}

		[Obsolete("LineString.PythagoreanDistanceTo() is obsolete. Please use LineString.QuickDistanceTo() instead.")]
		public double PythagoreanDistanceTo(LatLon point, out int segment) {
			return QuickDistanceTo(point, out segment);
		}

		/// <summary>
		/// Given a point to find on the LineString, 
		/// finds the distance in DEGREES to the perpendicular
		/// line to point and returns the number of the segment 
		/// that contains the perpendicular line. Remember this 
		/// indexes from 0. Uses the pythagorean theorem to determine
		/// the perpendicular distance instead of the slower Haversine
		/// formula.
		/// </summary>
		/// <param name="point">The point to determine the distance to.</param>
		/// <param name="segment">The segment which is closest to the point.</param>
		/// <returns>The distance from &quot;point&quot; to the closest <see cref="MathUtil.DistanceFromPointToLine"/>.</returns>
		public double QuickDistanceTo(LatLon point, out int segment) {

			// Initial highest number possible.
			double min = Double.MaxValue;
			// Initialize segment to index the first element.
			segment = 0;
			double closestLat;
			// Same scan as DistanceTo but with the quicker point-to-line formula. closestLat is
			// only an out target and is not used afterwards.
			for (int i = 0; i < Length - 1; i++)
			{
				var dist = MathUtil.QuickDistanceFromPointToLine(point, Points[i], Points[i + 1], DistanceUnit.DEGREES, out closestLat);
				// We found a new smallest
				if (dist < min)
				{
					min = dist;
					segment = i;
				}
			}
			return min;
		}

		/// <summary>
		/// Computes and returns the minimum <see cref="MathUtil.DistanceFromPointToLine"/> from
		/// the &quot;point&quot; to the closest point along all the lines in the LineString.
		/// Sets segment to the index of the point whose perpendicular <see cref="MathUtil.DistanceFromPointToLine"/> is the smallest.
		/// </summary>
		/// <param name="point">The <see cref="LatLon"/> to determine the distance to.</param>
		/// <param name="segment">Set to the segment which is closest to the point.</param>
		/// <param name="unit">The <see cref="DistanceUnit"/> to use for the result.</param>
		/// <returns>The <see cref="MathUtil.DistanceFromPointToLine"/> in the given units.</returns>
		public double DistanceTo(LatLon point, out int segment, DistanceUnit unit)
		{
			// Measures in degrees first and converts only the final minimum, so the choice of
			// segment does not depend on unit.
			return MathUtil.ConvertUnits(DistanceTo(point, out segment), DistanceUnit.DEGREES, unit);
		}

		/// <summary>
		/// Computes and returns the minimum <see cref="MathUtil.DistanceFromPointToLine"/> from
		/// the &quot;point&quot; to the closest point along all the lines in the LineString.
		/// </summary>
		/// <param name="point">The <see cref="LatLon"/> to determine the distance to.</param>
		/// <returns>The <see cref="MathUtil.DistanceFromPointToLine"/> in degrees.</returns>
		public double DistanceTo(LatLon point)
		{
			int segment;
			return DistanceTo(point, out segment);
		}

		/// <summary>
		/// Computes and returns the minimum <see cref="MathUtil.DistanceFromPointToLine"/> from
		/// the &quot;point&quot; to the closest point along all the lines in the LineString.
		/// </summary>
		/// <param name="point">The <see cref="LatLon"/> to determine the distance to.</param>
		/// <param name="units">The <see cref="DistanceUnit"/> to use for the result.</param>
		/// <returns>The <see cref="MathUtil.DistanceFromPointToLine"/> in the given units.</returns>
		public double DistanceTo(LatLon point, DistanceUnit units)
		{
			int segment;
			return DistanceTo(point, out segment, units);
		}

		public override string WKT
		{
			get
			{
				var sb = new StringBuilder(WktTypeName);
				GetBareWKT(sb);
				return sb.ToString();
			}
		}

		internal void GetBareWKT(StringBuilder sb)
		{
			// Produces the parenthesised, comma-separated point list without the type name, so
			// callers can embed it in larger WKT. Example: (p0,p1,p2).
			sb.Append("(");
			for (int i = 0; i < Length; i++)
			{
				sb.Append(Points[i].WKT);
				// The comma goes between points only, never after the last one.
				if (i < Length - 1)
					sb.Append(",");
			}
			sb.Append(")");
		}

		public string WKTWithZ
		{
			get
			{
				var sb = new StringBuilder(WktTypeName);
				GetBareWKTWithZ(sb);
				return sb.ToString();
			}
		}

		internal void GetBareWKTWithZ(StringBuilder sb)
		{
			sb.Append("(");
			for (int i = 0; i < Length; i++)
			{
				sb.Append(Points[i].WKTWithZ);
				if (i < Length - 1)
					sb.Append(",");
			}
			sb.Append(")");
		}

		public double PercentAlong(LatLon Loc, out bool left)
		{
			int seg;
			// Sets seg to the start index of the nearest segment; the returned distance is not
			// needed here.
			DistanceTo(Loc, out seg);

			// Now Seg is the segment element closest to Loc
			double distance = 0;
			DistanceMeter total = new DistanceMeter();
			int i;
			// Accumulates length from the first point. When i equals seg the meter holds points
			// 0..seg, so distance becomes the length from the start up to the start of the nearest
			// segment.
			for (i = 0; i < Length; i++)
			{
				total.Add(Points[i]);
				if (i == seg)
					distance = total.Distance(DistanceUnit.RADIANS);
			}
			// After the loop the meter holds every point, so this is the full line length used as
			// the denominator.
			double totalDistance = total.Distance(DistanceUnit.RADIANS);

			// Uses Points[seg+1], so the line needs at least two points. With one point DistanceTo
			// leaves seg at 0 and this index is out of range.
			LatLon intercept = MathUtil.QuickClosestPointOnLine(Loc, Points[seg], Points[seg+1]);
			// Clears the meter so the partial run from the segment start to the intercept is
			// measured on its own and added to the prefix length.
			total.ClearFull();
			total.Add(Points[seg]);
			total.Add(intercept);
			distance += total.Distance(DistanceUnit.RADIANS);

			// The side is judged against the nearest segment only, not against the line as a
			// whole.
			left = MathUtil.IsPointOnSide(Loc, Points[seg], Points[seg+1]);
			// The ratio is in the range 0 to 1 when the intercept lies on the segment. A line
			// whose total length is zero (all points equal) divides by zero; in double arithmetic
			// that gives NaN or infinity rather than throwing.
			return distance / totalDistance;
		}

		internal unsafe GBMarshalHelper.NativeLineString* ToNative(IntPtr alloc)
		{
			var nativeLineString = (GBMarshalHelper.NativeLineString*)GBMarshalHelper.Alloc(alloc, sizeof(GBMarshalHelper.NativeLineString));
			// The native struct records the count beside the points pointer, because the native
			// side has no array length of its own.
			nativeLineString->num_points = (uint) Points.Length;
			// Both blocks come from the caller-supplied allocator, so their lifetime is governed
			// by that allocator and not by the garbage collector.
			nativeLineString->points = (LatLon*)GBMarshalHelper.Alloc(alloc, sizeof(LatLon) * (int)nativeLineString->num_points);
			for (int i = 0; i < Points.Length; ++i)
			{
				(nativeLineString->points)[i] = Points[i];
			}
			return nativeLineString;
		}
	}
	
}
