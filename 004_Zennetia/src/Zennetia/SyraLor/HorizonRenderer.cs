using System;
using System.Drawing;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using System.Drawing.Drawing2D;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// The type of rendering to peform on the horizon overlay
	/// </summary>
	public enum HorizonRenderType
	{
		/// <summary>
		/// Draws a box overlay that gets lighter towards the top
		/// </summary>
		Faded,
		/// <summary>
		/// Draws a solid rectangle overlay. 
		/// </summary>
		SolidBox
	}

	/// <summary>
	/// Intelligently draws a horizon - a box on the top border of the map. This is typically used with a 2.5D
	/// map perspective. Colour will depend on whether the map is in night mode.
	/// </summary>
	public class HorizonRenderer : IMapRenderer
	{
		/// <summary>
		/// Gradient for the Faded style, kept across renders. It is rebuilt only when the map
		/// height or Size differs from the values recorded in brushHeight and brushSize.
		/// </summary>
		private LinearGradientBrush brush;
		private int brushHeight;
		private int brushSize;
		private HorizonRenderType type;
		private int heightpct = 4;
		private Color lightcolor = Color.SkyBlue;
		private Color darkcolor = Color.DimGray;
		// Brushes to use for rendering. We can't reuse the Brush as we may be drawing with different backgrounds. Grr.
		private Brush lightbrush = new SolidBrush(Color.SkyBlue);
		private Brush darkbrush = new SolidBrush(Color.DimGray);
		/// <summary>
		/// Guards the brush swap in setBrush. Render reads and draws with the solid brushes under
		/// the same lock, so it never picks up a brush while it is being replaced.
		/// </summary>
		private object sync = new Object();

		/// <summary>
		/// Creates a new instance of the HorizonRenderer
		/// </summary>
		/// <remarks>Will use the default horizon render style, shadow</remarks>
		public HorizonRenderer()
		{ 
			type = HorizonRenderType.Faded;
			setDefaultColors();
		}

		/// <summary>
		/// Creates a new instance of the HorizonRender with the specified parameters
		/// </summary>
		/// <param name="mode">The render mode for the horizon - shadow or Bright and tidy</param>
		public HorizonRenderer(HorizonRenderType mode)
		{
			type = mode;
			setDefaultColors();
		}

		/// <exclude/>
		public HorizonRenderer(HorizonRenderType mode, int size)
		{
			type = mode;
			heightpct = size;
		}

		private void setDefaultColors()
		{ 
			Color = Color.SkyBlue;
			NightColor = Color.DimGray;
		}

		/// <summary>
		/// Gets the rendering modes required to render this renderer effectively
		/// </summary>
		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PostLabelling; }
		}

		/// <summary>
		/// The type of rendering to perform on the horizon
		/// </summary>
		public HorizonRenderType RenderType
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// The height of the horizon bar, as a percentage of the display height from the top (defaults to 4)
		/// </summary>
		public int Size
		{
			get { return heightpct; }
			set { heightpct = value; }
		}

		/// <summary>
		/// The color to draw the horizon when in normal/day mode
		/// </summary>
		public Color Color
		{
			get { return lightcolor; }
			set { setBrush(ref lightcolor, ref lightbrush, value); }
		}

		/// <summary>
		/// The color to draw the horizon when in night mode (when the map style has its night_mode parameter set to a non-zero value)
		/// </summary>
		public Color NightColor
		{
			get { return darkcolor; }
			set { setBrush(ref darkcolor, ref darkbrush, value); }
		}

		/// <summary>
		/// Setting the colour it already has does nothing and keeps the existing brush. Otherwise
		/// the old brush is disposed and replaced while holding sync.
		/// </summary>
		private void setBrush(ref Color color, ref Brush brush, Color value)
		{
			if (color != value)
			{
				lock (sync)
				{
					if (brush != null) brush.Dispose();
					color = value;
					brush = new SolidBrush(value);
				}
			}
		}

		#region IMapOverlayRenderer Members

		/// <summary>
		/// Renders the overlay onto the map given by the RenderContext
		/// </summary>
		public void Render(Graphics graphics, RenderContext rc)
		{
			// Select colors based on current lighting conditions
			Brush bgBrush;
			Color rgbColor;
			lock (sync)
			{
				// Night colours are used only when the style defines night_mode and it is
				// non-zero. A style without the parameter always gets the day colours.
				if (rc.Map.Style.HasParameter("night_mode") && rc.Map.Style.GetParameterValue("night_mode") != 0.0)
				{
					bgBrush = darkbrush;
					rgbColor = darkcolor;
				}
				else
				{
					bgBrush = lightbrush;
					rgbColor = lightcolor;
				}
	
				// Draw the overlay
				switch (type)
				{
					// Any other type value draws nothing.
					case HorizonRenderType.Faded: { shadow(graphics, rc, bgBrush, rgbColor); break; }
					case HorizonRenderType.SolidBox: { solidbox(graphics, rc, bgBrush); break; }
				}
			}
		}

		// Render a shadow effect
		private void shadow(Graphics graphics, RenderContext rc, Brush mybrush, System.Drawing.Color color)
		{
			// If a brush exists..
			if (brush != null)
			{
				Size sz = rc.Map.Size;   // check size has changed since we last rendered
				if (sz.Height != brushHeight || heightpct != brushSize)
				{ 
					brush.Dispose(); brush=null; // Fall thru to recreate a new brush
				}
			}

			if (brush == null)
			{ // Create a new brush if we don't have one.
				// Start at the top of our horizon border, and work down to 90% of specified size
				Point top = new Point(0, ((rc.Map.Size.Height*heightpct)/100)-2);
				Point bot = new Point(0, ((rc.Map.Size.Height*heightpct)/50));
				// The gradient keeps the colour it was created with. Later colour or night-mode
				// changes leave it as is until height or Size changes.
				brush = new LinearGradientBrush(top, bot, color, Color.FromArgb(0,Color.White));

				brushHeight = rc.Map.Size.Height;
				brushSize = heightpct;
			}

			// If we're in 2.5D mode, draw the actual overlay
			if (rc.Map.Perspective == MapPerspective.TwoPointFiveD)
			{
				// The solid band is Size percent of the height deep, for example 24 px at 600 px
				// and 4. The gradient beneath covers twice that depth.
				graphics.FillRectangle(mybrush, 0, -1, rc.Map.Size.Width, (rc.Map.Size.Height*heightpct)/100);       // A plain block of solid color
				graphics.FillRectangle(brush, 0, 0, rc.Map.Size.Width, (rc.Map.Size.Height*heightpct)/50 - 1);		// Minus one, or the bottom line hits the edge of the brush, and is anti-aliased
			}
		}

		// Render a solid box around the edges
		private void solidbox(Graphics graphics, RenderContext rc, Brush mybrush)
		{
		    if (rc.Map.Perspective == MapPerspective.TwoPointFiveD)
		    {
		        graphics.FillRectangle(mybrush, 0, -1, rc.Map.Size.Width, (rc.Map.Size.Height*heightpct)/100);
		    }
		}
		#endregion
	}
}
