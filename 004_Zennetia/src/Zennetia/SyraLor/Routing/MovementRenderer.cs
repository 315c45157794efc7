using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

using Zennetia.SyraLor;
using Support;

namespace Zennetia.SyraLor.Routing
{
	/// <summary>
	/// A class encapsulating the generation and drawing of a Directed Arrow indicating movement to, from or through a <see cref="WayPoint"/>, <see cref="LocationSide"/> or otherwise.
	/// </summary>
	/// <seealso cref="LocationSide.Approach"/>
	/// <seealso cref="LocationSide.Departure"/>
	/// <seealso cref="WayPoint"/>
	/// <seealso cref="Map"/>
	public class MovementRenderer : IDisposable, IMapRenderer
	{
		private static readonly Color DefaultOutlineColor = Color.Black;
		/// <summary>
		/// The shade is the fill halved per channel, with integer halving: 182/2 = 91, 255/2 = 127,
		/// 0/2 = 0.
		/// </summary>
		private static readonly Color DefaultFillColor = Color.FromArgb(182, 255, 0);
		private static readonly Color DefaultShadeColor = Color.FromArgb(91, 127, 0);

		/// <summary>
		/// This is the full pen stroke. OutlineWidth reports half of it, so the default shows as 1
		/// on each side.
		/// </summary>
		private const float DefaultOutlineWidth = 2f;
		private const double DefaultInboundLength = 80.0;
		private const double DefaultOutboundLength = 60.0;
		private const double DefaultWidth = 5.0;
		private const double DefaultHeight = 0.0;

		/// <summary>
		/// Constructs a new MovementRenderer with no associated <see cref="Movement"/>.
		/// </summary>
		public MovementRenderer() : this(null) { }
		/// <summary>
		/// Constructs a new MovementRenderer with the supplied <see cref="Movement"/>.
		/// </summary>
		/// <param name="mvmt">The movement to be rendered (this can be null or assigned later)</param>
        public MovementRenderer(Movement mvmt)
        {
                // The movement may be null here. Render draws nothing until one is assigned.
                movement = mvmt;
                fillBrush = new SolidBrush(DefaultFillColor);
                shadeBrush = new SolidBrush(DefaultShadeColor);
                CreateOutlinePen(DefaultOutlineColor, DefaultOutlineWidth);
                inboundLength = DefaultInboundLength;
                outboundLength = DefaultOutboundLength;
                width = DefaultWidth;
                height = DefaultHeight;
                visible = true;
        }

		/// <summary>
		/// Round joins and caps let the separately drawn head segments meet without gaps or spikes
		/// at their ends.
		/// </summary>
		private void CreateOutlinePen(Color color, float penWidth)
		{
			outlinePen = new Pen(color, penWidth);
			outlinePen.LineJoin = LineJoin.Round;
			outlinePen.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
		}

		private Movement movement;
		/// <summary>
		/// Gets/sets the movement to be rendered
		/// </summary>
		public Movement Movement
		{
			get { return movement; }
			set { movement = value; }
		}

		private SolidBrush fillBrush;
		/// <summary>
		/// Gets/sets the color used to fill the lines/arrows.
		/// </summary>
		/// <remarks>
		/// Alpha level is asymmetric against <see cref="ShadeColor"/>
		/// </remarks>
		/// <seealso cref="ShadeColor"/>
		public Color FillColor
		{
			get { return fillBrush.Color; }
			set
			{
				fillBrush.Dispose();
				// Any alpha in the supplied colour is discarded, so the fill is always opaque. The
				// old brush is disposed before it is replaced.
				fillBrush = new SolidBrush(Color.FromArgb(255, value));
			}
		}

		private SolidBrush shadeBrush;
		/// <summary>
		/// Gets/sets the color used to fill the 2.5d lines/arrows.
		/// </summary>
		/// <remarks>
		/// Alpha level is asymmetric against <see cref="FillColor"/>
		/// </remarks>
		/// <seealso cref="ShadeColor"/>
		public Color ShadeColor
		{
			get { return shadeBrush.Color; }
			set
			{
				shadeBrush.Dispose();
				// Forced opaque in the same way as FillColor.
				shadeBrush = new SolidBrush(Color.FromArgb(255, value));
			}
		}

		private Pen outlinePen;
		/// <summary>
		/// Gets/sets the color used to outline (if applicable) the lines/arrows.
		/// </summary>
		public Color OutlineColor
		{
			get { return outlinePen.Color; }
			set
			{
				float penWidth = outlinePen.Width;
				outlinePen.Dispose();
				// Rebuilding the pen keeps the current width. Only the colour changes, and it is
				// forced opaque.
				CreateOutlinePen(Color.FromArgb(255, value), penWidth);
			}
		}

		/// <summary>
		/// Gets/sets the width of the outline (if applicable) on each side of the lines/arrows.
		/// </summary>
		public float OutlineWidth
		{
			// The pen is twice this value because the fill is drawn over the inner half of the
			// stroke. Setting 1.5 gives a 3 pen; a negative value gives 0.
			get { return outlinePen.Width / 2; }
			set
			{
				Color penColor = outlinePen.Color;
				outlinePen.Dispose();
				CreateOutlinePen(penColor, Math.Max(0.0f, value) * 2);
			}
		}

		private double inboundLength;
		/// <summary>
		/// Gets/sets the distance along the Inbound portion of the movement (relative) From the LocationSide/WayPoint at which to start the rendering.
		/// </summary>
		public double InboundLength
		{
			get { return inboundLength; }
			set { inboundLength = value; }
		}

		private double outboundLength;
		/// <summary>
		/// Gets/sets the distance along the OutBound portion of the movement (relative) From the LocationSide/WayPoint at which to start the rendering.
		/// </summary>
		public double OutboundLength
		{
			get { return outboundLength; }
			set { outboundLength = value; }
		}

		private double width;
		/// <summary>
		/// Gets/sets the width of the final arrowhead that is joined to the LocationSide/WayPoint.
		/// </summary>
		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		private double height;
		/// <summary>
		/// Gets/sets the apparent height off the ground of the rendered movement (when using a <see cref="MapPerspective">Perspective</see> which supports this).
		/// </summary>
		public double Height
		{
			get { return height; }
			set { height = value; }
		}

		private bool visible;
		/// <summary>
		/// Gets/sets whether or not this renderer should be _drawn_, this property makes it possible to change Rendering behaviour without having to disassociate this renderer.
		/// </summary>
		/// <seealso cref="Map"/>
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		private Font noteFont;
		/// <summary>
		/// Gets/sets the Font object used when drawing/sizing text in this renderer.
		/// </summary>
        [Obsolete]
		public Font NoteFont
		{
			get { return noteFont; }
			set { noteFont = value; }
		}

		/// <summary>
		/// This Renderer is concerned with the <see cref="RenderMode.Labelling"/> render mode, and will only be rendered during this mode
		/// </summary>
		public RenderMode RequiredRendermodes
		{ get { return RenderMode.Labelling; } }
		/// <summary>
		/// Causes the <see cref="Movement"/> to be rendered into a <see cref="Graphics"/> object appropriately according to the <see cref="RenderContext"/>
		/// </summary>
		/// <param name="g">The Graphics object to draw into</param>
		/// <param name="rc">The RenderContext with parameters for this rendering (Origin, ImageScale, Renderer.Mode, etc.)</param>
		/// <exception cref="ArgumentNullException"><paramref name="g"/> or <paramref name="rc"/> is null</exception>
		public void Render(Graphics g, RenderContext rc)
		{ // Render to the context, not the buffer
			if (rc.Mode != RenderMode.Labelling)  // Only render during the Labelling render mode, everything else is ignored
				return;	// We're not a viewport or something, so only render during LabelRendering

			// Movements carrying the Depart flag are skipped, and nothing is drawn at zoom 0.6 or
			// above.
			if (movement != null
				&& Visible
				&& (movement.MovementType & MovementType.Depart) == MovementType.None
				&& rc.Map.Zoom < 0.6)
			{// not perfect but we don't double up.
				double scale;
				// Smaller zoom values draw a larger arrow: below 0.1 gives 1, below 0.2 gives
				// 0.75, below 0.4 gives 0.6, and 0.4 up to 0.6 gives 0.5. For example, zoom 0.3
				// gives scale 0.6.
				if (rc.Map.Zoom < 0.1)
				{
					scale = 1d;
				}
				else if (rc.Map.Zoom < 0.2)
				{
					scale = 0.75d;
				}
				else if (rc.Map.Zoom < 0.4)
				{
					scale = 0.6d;
				}
				else
				{
					scale = 0.5d;
				}

				MovementArrowRenderer arrow = new MovementArrowRenderer(movement, rc, InboundLength, OutboundLength, Width, Height, scale);

				List<Point[]> polygons = arrow.BuildPolygons();
				// Index 0 is the head and the rest form the body. With fewer than two polygons
				// there is no body to draw.
				if (polygons == null || polygons.Count < 2)
					return;

				// The shade is filled from the ground-level points first. The points are then
				// projected in place, so the outline and fill below land at the raised positions.
				// Projecting first would put the shade under the arrow itself.
				if (Height > 0 && rc.Map.Perspective == MapPerspective.TwoPointFiveD)
				{
					using (GraphicsPath GraphPath = new GraphicsPath(FillMode.Winding))
					{
						foreach (Point[] polygon in polygons)// Order A-Last
							GraphPath.AddPolygon(polygon);

						g.FillPath(shadeBrush, GraphPath);

						foreach (Point[] polygon in polygons)// Order A-Last
							for (int i = 0; i < polygon.Length; i++)
								polygon[i] = arrow.ApplyPerspective(polygon[i]);
					}
				}

				{
					GraphicsPath GraphPath = new GraphicsPath(FillMode.Winding);
					try
					{
						// The body is added from the last polygon down to index 1. The head at
						// index 0 is left out and drawn afterwards so it sits on top.
						for (int i = polygons.Count - 1; i != 0; i--)// Order last - B
							GraphPath.AddPolygon(polygons[i]);

						// The outline is drawn before the fill, so the fill covers the inner half
						// of the stroke and only the outer half stays visible.
						g.DrawPath(outlinePen, GraphPath);
						g.FillPath(fillBrush, GraphPath);
					}
					finally
					{
						if (GraphPath != null)
							GraphPath.Dispose();
					}

					// The head is outlined as an open polyline: the last point is not joined back
					// to the first. It is then filled over the stroke like the body.
					Point[] head = polygons[0];
					Point previous = head[0];
					for (int ic = 1; ic < head.Length; ic++)
					{
						Point current = head[ic];
						g.DrawLine(outlinePen, previous, current);
						previous = current;
					}
					g.FillPolygon(fillBrush, head);
				}
			}
		}

		#region Dispose
		/// <summary>
		/// Releases the unmanaged resources used by the MovementRenderer
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Everything is released in Dispose(true), so the finalizer run is no longer needed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the MovementRenderer
		/// </summary>
		/// <param name="disposing">Whether or not this is part of a Dispose() call, or a call from the Finalizer</param>
		protected virtual void Dispose(bool disposing)
		{
			// The brushes and pen are released only on the Dispose path. The finalizer path leaves
			// them alone.
			if (disposing)
			{
				fillBrush.Dispose();
				outlinePen.Dispose();
				shadeBrush.Dispose();
			}
		}

		/// <summary>
		/// Finalizer for the MovementRenderer
		/// </summary>
		~MovementRenderer()
		{
			Dispose(false);
		}
		#endregion
	}
}
