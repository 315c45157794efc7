/*
 * Draws the vehicle arrow for a Navigator's GPS position after labels are placed. Render
 * optionally projects the position ahead, snaps it to the route when on course, and picks the
 * normal or off-course brush. DrawIcon then rotates the arrow built by CalcIcon, squashes it in
 * 2.5D, and fills it. Each appearance setter rebuilds the arrow and brushes, and the constructor's
 * Size assignment builds them before any Render call.
 */
using System;
using Zennetia.SyraLor.Navigation;
using System.Drawing;
using System.Drawing.Drawing2D;
using static Zennetia.SyraLor.Routing.Directions;

namespace Zennetia.SyraLor.Navigation
{
	public class VehicleMarker : IMapRenderer
	{
		protected enum CircleMode
		{
			Off,
			On,
		}

		private Navigator m_nav;

		public VehicleMarker(Navigator nav)
		{
			m_nav = nav;
			m_circlePen = new Pen(Color.Blue);
			m_circlePen.DashStyle = DashStyle.Custom;
			m_circlePen.DashPattern = new float[] { 5, 5 };
			m_circlePen.Width = 1.5f;

			m_snapPen = new Pen(Color.Black);
			m_snapPen.DashStyle = DashStyle.Dot;

			m_offCoursePen = new Pen(Color.Black);
			m_offCoursePen.EndCap = LineCap.ArrowAnchor;
			m_offCoursePen.Width = 2;

			Size = 30;
		}

		public Navigator Navigator
		{
			get { return m_nav; }
			set { m_nav = value; }
		}

		public Color CircleColor
		{
			get { return m_circlePen.Color; }
			set { m_circlePen.Color = value; }
		}

		public DashStyle CircleDashStyle
		{
			get { return m_circlePen.DashStyle; }
			set { m_circlePen.DashStyle = value; }
		}
		public float[] CircleDashPattern
		{
			get { return m_circlePen.DashPattern; }
			set { m_circlePen.DashPattern = value; }
		}


		#region Icon
		/// <summary>
		/// Disposes the old brushes and path before rebuilding. Each gradient runs from the color
		/// at half brightness at x = -size/2 to full color at x = 0. The arrow's tip sits at (0.5,
		/// -size), its rear corners at (±size/2, 0.86·size) and its notch at size/2: for size 30
		/// that is a tip at y -30, corners at y 25.8 and the notch at 15.
		/// </summary>
		private void CalcIcon()
		{
			if (m_redBrush != null)
				m_redBrush.Dispose();
			if (m_greyBrush != null)
				m_greyBrush.Dispose();
			if (m_icon != null)
				m_icon.Dispose();

			m_redBrush = new LinearGradientBrush(
				new Point(-m_size / 2, 0),
				new Point(0, 0),
				Color.FromArgb(m_color.R / 2, m_color.G / 2, m_color.B / 2),
				m_color);
			m_greyBrush = new LinearGradientBrush(
				new Point(-m_size / 2, 0),
				new Point(0, 0),
				Color.FromArgb(m_offCourse.R / 2, m_offCourse.G / 2, m_offCourse.B / 2),
				m_offCourse);

			m_icon = new GraphicsPath();
			m_icon.AddLines(new PointF[]{
				new PointF(0.5f, -m_size),
				new PointF(-m_size / 2.0f, m_size * 0.86f),
				new PointF(0.5f, m_size / 2.0f),
				new PointF(m_size / 2.0f, m_size * 0.86f),
				new PointF(0.5f, -m_size)
			});
		}
		#endregion


		/// <summary>
		/// When false, Render moves the drawn position ahead along the heading; the default is
		/// true.
		/// </summary>
		public bool DrawActual
		{
			get { return m_predictPath; }
			set { m_predictPath = value; }
		}

		public Color Color
		{
			get { return m_color; }
			set
			{
				m_color = value;
				CalcIcon();
			}
		}

		public Color OffCourseColor
		{
			get { return m_offCourse; }
			set
			{
				m_offCourse = value;
				CalcIcon();
			}
		}
		
		public int Size
		{
			get { return m_size; }
			set
			{
				m_size = value;
				CalcIcon();
			}
		}

		public int OffCourseThreshold
		{
			get { return m_offCourseThreshold; }
			set
			{
				m_offCourseThreshold = value;
				CalcIcon();
			}
		}

		public bool DrawOffCourseMarker
		{
			get { return m_drawOffCourse; }
			set
			{
				m_drawOffCourse = value;
				CalcIcon();
			}
		}




		#region IMapRenderer Members
		public virtual RenderMode RequiredRendermodes
		{
			get { return RenderMode.PostLabelling; }
		}


		public virtual void Render(Graphics graphics, RenderContext rc)
		{
			RenderMode mode = rc.Mode;

			if (m_nav.Gps == null)
				return;

			Position position = m_nav.Gps.Position;
			// Age of the fix in seconds from the millisecond tick count, capped at 1: a fix 400 ms
			// old gives 0.4.
			double distanceMult = Math.Min(1, (Environment.TickCount - position.TickCount) / 1000.0);

			// Speed is in meters per second, so multiplying by the age fraction gives the meters
			// to move ahead.
			double speedKPH = MathUtil.ConvertUnits(position.speed, position.units, SpeedUnit.MetersPerSecond);
			double moveDistance = speedKPH * distanceMult;

			var location = position.location;
			if (!location.IsValid)
				return;

			if (!DrawActual)
			{
				location = MathUtil.MoveAhead(location, position.heading, moveDistance, DistanceUnit.METERS);
			}
			
			int x, y;
			rc.Map.LatLontoXY(out x, out y, location);

			var snapPoint = m_nav.SnapPoint(location);

			if (position.quality.Mode == GpsFixType.FixNone)
			{
				DrawIcon(x, y, position.heading, m_size, CircleMode.On, m_greyBrush, graphics, rc);
			}
			else if (m_nav.Directions != null && snapPoint.IsValid)
			{
				int ex, ey;
				rc.Map.LatLontoXY(out ex, out ey, snapPoint);

				var distX = x - ex;
				var distY = y - ey;

				// Squared pixel distances avoid a square root: with the default threshold of 35,
				// the marker snaps to the route while dx²+dy² ≤ 1225.
				if (!m_nav.IsOffCourse && distX * distX + distY * distY <= m_offCourseThreshold * m_offCourseThreshold)
				{
					DrawIcon(ex, ey, position.heading, m_size, CircleMode.On, m_redBrush, graphics, rc);
				}
				else
				{
					DrawIcon(x, y, position.heading, m_size, CircleMode.On, 
						DrawOffCourseMarker ? m_greyBrush : m_redBrush, graphics, rc);
				}
			}
			else
			{
				DrawIcon(x, y, position.heading, m_size, CircleMode.On, m_redBrush, graphics, rc);
			}
		}

		#endregion

		protected virtual void DrawIcon(int x, int y, double heading, int size, CircleMode circle, Brush brush, Graphics graphics, RenderContext rc)
		{
			// Heading is made relative to the map's rotation, and in the 2.5D view the y axis is
			// scaled by 0.707.
			heading -= rc.Map.Heading;
			float verticalScale = rc.Map.Perspective == MapPerspective.TwoPointFiveD ? 0.707f : 1f;

			graphics.TranslateTransform(x, y);
			graphics.RotateTransform((float)heading);
			if (rc.Map.Perspective == MapPerspective.TwoPointFiveD)
				graphics.ScaleTransform(1f, verticalScale);
			graphics.DrawPath(Pens.Black, m_icon);
			graphics.FillPath(brush, m_icon);
			// ResetTransform clears the whole graphics transform, so the circle below is placed in
			// plain pixel coordinates.
			graphics.ResetTransform();

			// The circle's radius is 1.2·size, which is 36 px for size 30, and it is shortened
			// vertically by the same 2.5D scale.
			if (circle == CircleMode.On)
				graphics.DrawEllipse(m_circlePen, x - size * 1.2f, y - size * 1.2f * verticalScale, size * 1.2f * 2, size * 1.2f * 2 * verticalScale);
		}

		private bool m_drawOffCourse = false;
		private bool m_predictPath = true;
		private Color m_color = Color.Red;
		private Color m_offCourse = Color.Gray;
		private int m_size = 20;
		private int m_offCourseThreshold = 35;

		private LinearGradientBrush m_redBrush;
		private LinearGradientBrush m_greyBrush;
		private GraphicsPath m_icon;
		private Pen m_snapPen;
		private Pen m_offCoursePen;

		private Pen m_circlePen;
	}
}
