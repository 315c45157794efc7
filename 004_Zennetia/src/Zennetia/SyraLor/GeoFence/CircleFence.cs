using System;
using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.GeoFence
{
	/// <summary>
	/// Defines a Circular geo fence.
	/// </summary>
	public class CircleFence : IGeoFence, IMapRenderer
	{
		/// <summary>
		/// Center of the circle.
		/// </summary>
		public LatLon Center;
		
		/// <summary>
		/// Radius of the circle in radians.
		/// </summary>
		public double Radius;

		// Rendering defaults
		[NonSerialized] private Pen _pen = new Pen(Color.Blue, 1);
		/// <summary>
		/// The alpha value 0x32 on blue matches the PolygonFence default fill.
		/// </summary>
		[NonSerialized] private Brush _brush = new SolidBrush(Color.FromArgb(0x32000000 | (Color.Blue.ToArgb() & 0x00ffffff)));

		/// <summary>
		/// Create a new instance of the CircleFence class.
		/// </summary>
		public CircleFence()
		{	SyraLorLicense.CheckCanUseGeoFences();
		}


		/// <summary>
		/// Check if this circular fence contains a certain point.
		/// </summary>
		/// <param name="point">Point to check.</param>
		/// <returns></returns>
		public bool Contains(LatLon point)
		{
			// The distance is measured in radians so it can be compared directly with Radius,
			// which is stored in radians.
			double distanceTo = point.DistanceTo(Center, DistanceUnit.RADIANS);

			return distanceTo <= Radius;
		}
		
		/// <summary>
		/// Set the radius of the circle specifying what UnitType to use.
		/// </summary>
		/// <param name="radius">Radius of circle.</param>
		/// <param name="units">UnitType</param>
		public void SetRadius(double radius, DistanceUnit units)
		{
			// The radius is always stored in radians; the two unit methods convert on the way in
			// and out.
			this.Radius = MathUtil.ConvertUnits(radius, units, DistanceUnit.RADIANS);
		}
		
		/// <summary>
		/// Get the radius of the circle specifying what UnitType to use.
		/// </summary>
		/// <param name="units">Unit to use to get the radius.</param>
		/// <returns></returns>
		public double GetRadius(DistanceUnit units)
		{
			return MathUtil.ConvertUnits(this.Radius, DistanceUnit.RADIANS, units);
		}

		#region IMapRenderer Members
		
		/// <summary>
		/// Get the required rendering modes for this instance.
		/// </summary>
		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PreLabelling; }
		}
		
		/// <summary>
		/// Render this instance onto a graphics context.
		/// </summary>
		/// <param name="graphics"></param>
		/// <param name="rc"></param>
		public void Render(Graphics graphics, RenderContext rc)
		{
			if (rc.Mode == RenderMode.PreLabelling)
			{
				IMap map = rc.Map;


				List<MapVertex> renderPoints = new List<MapVertex>();
				List<MapEdge> bezierLines = new List<MapEdge>();

				// A 16-gon is the starting outline. Its 17 points include angle 360, which repeats
				// angle 0, so the loop closes.
				int step = 16;


				//Render a 16 sided polygon.
				for (int i = 0; i <= step; i++)
				{
					double angle = i / ((double)step) * 360;
						
					// add a point
					renderPoints.Add(CalculatePoint(map, angle));


					//link them
					if (i != 0)
					{	MapEdge bz = new MapEdge(renderPoints[i - 1], renderPoints[i]);
						bezierLines.Add(bz);
					}

				}
				//Close the polygon.
				MapEdge closingBezierLine = new MapEdge(new MapVertex(map, 0, Center), renderPoints[0]);
				// The point budget is about two thirds of the centre-to-rim edge's complexity,
				// with at least 2*16+1=33. Example: a complexity of 90 gives max(60,33)=60.
				int targetSize = Math.Max(closingBezierLine.LateralComplexity() * 2 / 3, 2 * step + 1);


				// ensure the radius of the circle does not exceed half the map size
				if(targetSize > map.Size.Width / 2)
				{	targetSize = map.Size.Width / 2;
				}
				// The budget is capped at half the map's smaller dimension so that large circles
				// do not produce too many points.
				if(targetSize > map.Size.Height / 2)
				{	targetSize = map.Size.Height / 2;
				}

				int minimumLines = targetSize;


				//Expand the exports
				while (bezierLines.Count > 0 && renderPoints.Count < minimumLines)
				{
					//Pick a line and remove out
					MapEdge line = bezierLines[0];
					bezierLines.RemoveAt(0);

 					// diff is in degrees; diff/360 is the fraction of the circle this edge covers.
 					double diff = line.CurrentEnd.theoreticalAngle - line.CurrentStart.theoreticalAngle;

					//Divide this line in two if it is visible and long enough
					if (WithinBounds(line, new Size(map.Size.Width, map.Size.Height)) && line.LateralComplexity() > 9)
					{	//Split the line, increasing the load by 2.
						AddBezierPoint(map, line, renderPoints, bezierLines);
					}
					else
					{	minimumLines -= (int)(diff / 360 * targetSize);
					}
				}

				// Split points are added at the end of the list, so the points must be sorted back
				// into ring order before drawing. This relies on MapVertex's ordering.
				renderPoints.Sort();

				Point[] points = new Point[renderPoints.Count];
				for (int i = 0; i < renderPoints.Count; i++)
				{	points[i] = renderPoints[i].currentPoint;
				}



				if (RenderBrush != null)
					graphics.FillPolygon(RenderBrush, points);

				if (RenderPen != null)
					graphics.DrawPolygon(RenderPen, points);
			}
		}
		#region Bezier-nightmare
		/// <summary>
		/// True when both ends are on screen or the segment crosses any of the four map edges. A
		/// segment that spans the view without crossing an edge has both ends on screen anyway.
		/// </summary>
		private bool WithinBounds(MapEdge target_line, Size target_size)
		{	//Check if both points are within the bounds...
			Point point1 = target_line.CurrentStart.currentPoint;
			Point point2 = target_line.CurrentEnd.currentPoint;

			if( PointWithinBounds(target_size, point1) && PointWithinBounds(target_size, point2) ) return true;


			//Check if the line hits any walls

			//TOP_SIDE      IS: x: 0               -> target_size.Width,
			//                  y: 0
			//
			Point top_left  = new Point(0, 0);
			Point top_right = new Point(target_size.Width, 0);


			//RIGHT_SIDE    IS: x: target_size.Width -> target_size.Width,
			//                  y: 0                 -> target_size.Height,
			//
			Point bottom_right = new Point(target_size.Width, target_size.Height);


			//BOTTOM_SIDE   IS: x: 0               -> target_size.Width,
			//                  y: target_size.Height
			//
			Point bottom_left = new Point(0, target_size.Height);


			//LEFT_SIDE     IS: x: 0,
			//                  y: O                 -> target_size.Height


			if( CheckIntersection(point1, point2, top_left, top_right) ) return true;
			if( CheckIntersection(point1, point2, top_right, bottom_right) ) return true;
			if( CheckIntersection(point1, point2, bottom_right, bottom_left) ) return true;
			if( CheckIntersection(point1, point2, bottom_left, top_left) ) return true;

			return false;
		}
		private bool CheckIntersection(Point l1_p1, Point l1_p2, Point l2_p1, Point l2_p2)
		{	/*
			 *	Px = x1 + Ua(x2-x1)
			 * 	Py = y1 + Ua(y2-y1)
			 */
			
			double d1x = l1_p2.X - l1_p1.X;
			double d1y = l1_p2.Y - l1_p1.Y;
			
			double d2x = l2_p2.X - l2_p1.X;
			double d2y = l2_p2.Y - l2_p1.Y;
			
			double Bx = l1_p1.X - l2_p1.X;	
			double By = l1_p1.Y - l2_p1.Y;
			
			double delta = d1x * d2y - d1y * d2x;
			
			// Parallel or collinear segments are treated as not intersecting.
			if(delta == 0)
				return false;
		
			// Parametric test: both parameters must lie in [0,1] for the segments themselves, and
			// not just their lines, to meet.
			double lineOneT = (By * d1x - Bx * d1y) / delta;
			
			//Line 1 Does not hit
			if(lineOneT < 0 || lineOneT > 1)
				return false;
			
			

			double lineTwoT = (By * d2x - Bx * d2y) / delta;
			
			//Line 2 Does not hit
			if(lineTwoT < 0 || lineTwoT > 1)
				return false;


			return true;
		}
		private bool PointWithinBounds(Size target_size, Point target_point)
		{	return( target_point.X >= 0               &&
					target_point.X  < target_size.Width &&
					target_point.Y >= 0               &&
					target_point.Y  < target_size.Height);
		}

		private MapVertex CalculatePoint(IMap current_map, double angle)
		{
			return CalculatePoint(current_map, Center, angle, GetRadius(DistanceUnit.RADIANS), DistanceUnit.RADIANS);
		}

		private MapVertex CalculatePoint(IMap current_map, LatLon point, double angle, double radius, DistanceUnit unit)
		{
			return new MapVertex(current_map, angle, MathUtil.MoveAhead(point, angle, radius, unit));
		}

		private MapVertex CalculatePointFromLine(IMap current_map, MapEdge current_line, List<MapEdge> completed_lines)
		{
			// The new vertex sits on the circle at the mean of the end angles, so splitting keeps
			// it a true arc rather than a chord midpoint.
			double angle = (current_line.CurrentStart.theoreticalAngle + current_line.CurrentEnd.theoreticalAngle) / 2;

			return CalculatePoint(current_map, angle);
		}
		


		private void AddBezierPoint(IMap current_map, MapEdge current_bezier, List<MapVertex> completed_bezier_points, List<MapEdge> completed_lines)
		{	//Calculate a midpoint & stick it onto the tail
			MapVertex mid_point = CalculatePointFromLine(current_map, current_bezier, completed_lines);

			completed_bezier_points.Add(mid_point);

			//Add it to our bezier lines.
			completed_lines.Add(new MapEdge(current_bezier.CurrentStart, mid_point));
			completed_lines.Add(new MapEdge(mid_point, current_bezier.CurrentEnd));
		}
		#endregion
		
		/// <summary>
		/// The pen used to render the border of this circle.  Setting to null will prevent 
		/// the border from being rendered.
		/// </summary>
		public Pen RenderPen { get { return _pen; } set { _pen = value; } }

		/// <summary>
		/// The brush used to fill the circle.  Setting to null will produce an 'empty' circle
		/// that still has a border.
		/// </summary>
		public Brush RenderBrush { get { return _brush; } set { _brush = value; } }
		#endregion

		#region IGeoFence Members

		/// <summary>
		/// Gets a BoundingBox that covers the bounds of this circle.
		/// </summary>
		public Zennetia.SyraLor.BoundingBox BoundingBox
		{
			get
			{
				LatLon start = new LatLon(Center);
				LatLon end = new LatLon(Center);
				// Converts radians to degrees of latitude. The longitude span is widened by
				// 1/cos(lat), since meridians converge. Example: a 1° radius at 60° latitude spans
				// 2° of longitude.
				double RadiusDegrees = 180 * Radius / Math.PI;

				double lon_radius_degrees = RadiusDegrees / Math.Cos(Center.Lat * Math.PI / 180);

				start.x += lon_radius_degrees;
				start.y += RadiusDegrees;
				end.x -= lon_radius_degrees;
				end.y -= RadiusDegrees;
				
				// keep the western edge within valid longitudes
				if (end.x < -179.999)
					end.x = -179.999;

				// ensure the BoundingBox is still valid
				if (start.x > 180) 
					start.x = 180;

				return new BoundingBox(new LatLon[]{start, end});
			}
		}

		#endregion
	}
}
