using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// Public class to draw a basic compass rose.
	/// Instantiate the class, set the position and size, Add it to your Legend Renderers.
	/// CompassRose will always point itself North and be positioned relative to the MapCtrl's positioning.
	/// </summary>
	public class CompassRose : IMapRenderer, IMapMouseHandler
	{
		private MapMouseEventsHandler m_mapMouseEventsHandler;
		private bool mousedown;
		private Color m_Color;

		/// <summary>
		/// X Coordinate for CompassRose Center in Pixels. Default is 50.
		/// </summary>
		public int X = 50;
		
		/// <summary>
		/// Y Coordinate for CompassRose in Pixels. Default is 50.
		/// </summary>
		public int Y = 50;
		
		/// <summary>
		/// Size of CompassRose in Pixels. Default is 20.
		/// </summary>
		public int Size = 20;
		
		/// <summary>
		/// Whether the GUI interactions for the CompassRose are enabled. If true, you can rotate the map by dragging the CompassRose like you can on Google maps.
		/// </summary>
		public bool EnableGui = true;
		private readonly AdjustableArrowCap m_ArrowHead = new AdjustableArrowCap(5, 5);
		
		/// <summary>
		/// Constructs the CompassRose Renderer
		/// </summary>
		public CompassRose()
		{
			Color = Color.Black;
		}

		/// <summary>
		/// Required RenderModes.
		/// </summary>
		public RenderMode RequiredRendermodes
		{
			get
			{
				return RenderMode.PostLabelling;
			}
		}

		/// <summary>
		/// Gets or sets the color used by the CompassRose.
		/// </summary>
		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		/// <summary>
		/// Renders the compass rose.
		/// </summary>
		/// <param name="graphics">The graphics to render onto.</param>
		/// <param name="rc">The Render Context.</param>
		public void Render(Graphics graphics, RenderContext rc)
		{
			var oldSmoothingMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Drawing uses coordinates centred on the rose, rotated by minus the map heading so
			// the arrow keeps pointing north.
			graphics.TranslateTransform(X, Y);
			graphics.RotateTransform((float)-rc.Map.Heading);

			using (var drawbackPen = new Pen(Color,1))
			{
				graphics.DrawEllipse(drawbackPen, -Size, -Size, Size * 2, Size * 2);
				graphics.DrawLine(drawbackPen, -5, 0, 5, 0);
			}
			using (var v4Pen = new Pen(Color,2))
			{
				v4Pen.CustomEndCap = m_ArrowHead;
				// Integer division: with Size 20 the tail runs to 15 below the centre and the head
				// to 16 above it.
				graphics.DrawLine(v4Pen, 0, Size/4*3, 0, -(Size /5*4));
			}
			graphics.SmoothingMode = oldSmoothingMode;
			// This resets to identity, not to the transform in force before Render, so any earlier
			// transform on this Graphics is dropped too.
			graphics.ResetTransform();
		}

		/// <summary>
		/// Hit Test routine for mouse interactions.
		/// </summary>
		public IMapMouseHandler HitTest(int x, int y, IMap aMap)
		{
			// The hit area is the circle of radius Size around (X, Y), matching the drawn ellipse.
			var distance = Math.Sqrt((X - x) * (X - x) + (Y - y) * (Y - y));
			if (distance > Size)
				return null;
			else
				return this;
		}

		/// <summary>
		/// Gets the MapMouseEventsHandler.
		/// </summary>
		public MapMouseEventsHandler MapMouseEventsHandler
		{
			get
			{
				// The handler is created and subscribed once, on first access, so the three
				// handlers are never attached twice.
				if (m_mapMouseEventsHandler == null)
				{
					m_mapMouseEventsHandler = new MapMouseEventsHandler();
					m_mapMouseEventsHandler.MouseDown += compassrose_MouseDown;
					m_mapMouseEventsHandler.MouseMove += compassrose_MouseMove;
					m_mapMouseEventsHandler.MouseUp += compassrose_MouseUp;
				}
				return m_mapMouseEventsHandler;
			}
		}

		private void compassrose_MouseUp(Object sender, MouseEventArgs e)
		{
			mousedown = false;
		}

		private void compassrose_MouseMove(Object sender, MouseEventArgs e)
		{
		    if (mousedown)
		        compassrose_SetHeadingFromMouse(sender, e);
		}

		private void compassrose_MouseDown(Object sender, MouseEventArgs e)
		{
		    // With EnableGui off, mousedown never becomes true, so moves are ignored as well.
		    if (!EnableGui) return;
            mousedown = true;
		    compassrose_SetHeadingFromMouse(sender, e);
		}

	    internal static double AngleBetween(Point p1, Point p2, Point p3)
		{
			// This function computes the dot product between the line going
			// from the first point to the middle point and the line from
			// the middle point to the third point.  It computes the unit vector
			// (divide by magnitudes) and then uses arc cosin to get the
			// angle between in degrees, which is what we want.
			double p1x = p1.X - p2.X;
			double p1y = p1.Y - p2.Y;
			double p2x = p3.X - p2.X;
			double p2y = p3.Y - p2.Y;

			// dotProduct = p1=>p2 dot p2=>p3
			var dotProduct = p1x * p2x + p1y * p2y;

			var magp1 = Math.Sqrt(p1x * p1x + p1y * p1y);
			var magp2 = Math.Sqrt(p2x * p2x + p2y * p2y);

			// Result is 0 to 180 degrees. A zero-length vector divides by zero and gives NaN.
			var unitVectorDotProduct = dotProduct / magp1 / magp2;

			var radians = Math.Acos(unitVectorDotProduct);

			return radians * 180 / Math.PI;
		}

		private void compassrose_SetHeadingFromMouse(object sender, EventArgs e)
		{
			var args = sender as SenderObjects;
			var mouse = e as MouseEventArgs;
			// Skips the mouse at the exact centre, where the second vector would have zero length.
			if (X != mouse.X || Y != mouse.Y)
			{
				// Measures the angle between straight up from the centre and the mouse. Acos
				// cannot tell left from right, so the side is decided below: mouse directly right
				// gives 90, so heading 270.
				var angle = AngleBetween(new Point(X, 0), new Point(X, Y), new Point(mouse.X, mouse.Y));

				if (mouse.X > X)
					((IMap)args.Sender).Heading = (360 - angle);
				else
					((IMap)args.Sender).Heading = angle;

				if(sender.ToString().Contains("MapCtrl"))
					((MapCtrl)args.Sender).Invalidate();
			}
		}
	}
}
