/*
 * A control that draws a major line of text above a minor line inside a styled box inset by
 * Buffer, centred vertically. Text sizes are measured lazily while drawing and cached. A zero size
 * means "not measured", and resizing or changing text or fonts resets it. As a map renderer, the
 * PreLabelling pass only reserves the text rectangles in the render context and the PostLabelling
 * pass paints. Mouse presses, from the form or forwarded from the map, set a pressed state that
 * highlights the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;
using Zennetia.UI;

namespace Zennetia.SyraLor.Navigation
{
	[DesignerCategory("Common Device Controls")]
	public class LabelBox : UserControl, IMapRenderer, IMapMouseHandler
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set on every mouse down and cleared on mouse up; it picks the Highlight status when
		/// drawing.
		/// </summary>
		private bool isPressed;

		public ControlStyle ControlStyle;

		public Brush MajorBrush;
		public Brush MinorBrush;

		private StringFormat StringFormat;

		public LabelBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ControlStyle = new FlatRoundControlStyle();
		
			MajorBrush = Brushes.Black;
			MinorBrush = Brushes.Black;

			// The base OnMouseDown/OnMouseUp raise these events, so presses forwarded from the map
			// also reach these handlers.
			this.MouseDown += new MouseEventHandler(OnMouseDown);
			this.MouseUp += new MouseEventHandler(OnMouseUp);
			this.Resize += new EventHandler(OnResize);
		}

		private static Font s_Default = new Font("Tahoma", 10.0f, FontStyle.Bold);
		private static Font s_DefaultMinor = new Font("Tahoma", 8.0f, FontStyle.Regular);

		void OnResize(object sender, EventArgs e)
		{
			// Zero height makes RenderControl measure the text again at the next paint.
			cachedMajorSize = new SizeF(0f, 0f);
			cachedMinorSize = new SizeF(0f, 0f);
		}

		SizeF cachedMajorSize = new SizeF(0f, 0f);
		SizeF cachedMinorSize = new SizeF(0f, 0f);

		/// <summary>
		/// Maps onto the major line only; the minor line has no Text equivalent.
		/// </summary>
		public override string Text
		{
			get
			{
				return MajorText;
			}
			set
			{
				MajorText = value;
			}
		}

		void OnMouseUp(object sender, MouseEventArgs eventArgs)
		{
			// Repaints only if a press was recorded.
			if (isPressed)
			{
				isPressed = false;

				Invalidate();
			}
		}

		void OnMouseDown(object sender, MouseEventArgs eventArgs)
		{
			isPressed = true;
			Invalidate();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "LabelBox";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
		}
		#endregion

		
		string majorText = "";
		string minorText = "";


		public string MajorText
		{
			get{return majorText;}
			set
			{
				// Assigning the same text does nothing: the cache is kept and no repaint happens.
				if(value != majorText)
				{
					cachedMajorSize = new SizeF(0f, 0f);
					majorText = value;
					this.Invalidate();
				}
			}
		}

		public string MinorText
		{
			get{return minorText;}
			set
			{
				if(value != minorText)
				{
					cachedMinorSize = new SizeF(0f, 0f);
					minorText = value;
					Invalidate();
				}
			}
		}

		public Color AliasColor = Color.Navy;
		/// <summary>
		/// Inset in pixels on every side, so the inner area is Width − 2·Buffer by Height −
		/// 2·Buffer.
		/// </summary>
		public int Buffer = 6;

		Font Major = s_Default;
		Font Minor = s_DefaultMinor;

		public override Font Font
		{
			get{ return MajorFont; }
			set
			{
				// Font and MajorFont share one font; the minor font is separate.
				cachedMajorSize = new SizeF(0f, 0f);
				MajorFont = value;
			}
		}

		public Font MajorFont
		{
			get{ return Major; }
			set
			{
				cachedMajorSize = new SizeF(0f, 0f);
				Major = value;
			}
		}

		public Font MinorFont
		{
			get{ return Minor; }
			set
			{
				cachedMinorSize = new SizeF(0f, 0f);
				Minor = value;
			}
		}


		private void OnPaint(object sender, PaintEventArgs e)
		{
			// Context is null, but with testRenderConflict and trackConflict false the context is
			// never used.
			RenderControl(null, e.Graphics, 0, 0, false, true, false);
		}


		/// <summary>
		/// testRenderConflict draws only if both rectangles pass rc.Test; paint draws the strings;
		/// trackConflict records them with rc.Place. offx/offy shift everything, for example to the
		/// control's position on the map.
		/// </summary>
		void RenderControl(RenderContext rc, Graphics g, int offx, int offy, bool testRenderConflict, bool paint, bool trackConflict)
		{
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// Width 100, Height 40 and Buffer 6 give a box at (6,6) of 88×28.
			ControlStyle.RenderBox(g, offx + Buffer, offy + Buffer, Width - (Buffer * 2), Height - (Buffer * 2), isPressed ? ControlStyleStatus.Highlight : ControlStyleStatus.None);

			if(StringFormat == null)
				StringFormat = new StringFormat();

			StringFormat.Alignment = StringAlignment.Center;

			// Limits the measuring width, so long text wraps within the inner area.
			SizeF s = new SizeF(Width - (Buffer * 2), Height - (Buffer * 2));

			// Empty text is never measured, so its cached height stays 0 and it takes no vertical
			// space.
			if(cachedMajorSize.Height == 0 && !string.IsNullOrEmpty(majorText))
				cachedMajorSize = g.MeasureString(majorText, Major, s);

			
			if(cachedMinorSize.Height == 0 && !string.IsNullOrEmpty(minorText))
				cachedMinorSize = g.MeasureString(minorText, Minor, s);

			float textHeight = cachedMajorSize.Height + cachedMinorSize.Height;

			float height = Height - (Buffer * 2);
			RectangleF MajorTextLayout = new RectangleF(offx + Buffer, offy + Buffer + (height - textHeight) / 2, Width - (Buffer * 2), cachedMajorSize.Height);
			RectangleF MinorTextLayout = new RectangleF(offx + Buffer, offy + Buffer + ((height - textHeight) / 2) +   cachedMajorSize.Height, Width - (Buffer * 2), cachedMinorSize.Height);

			// Truncated to integers for the render context's Test and Place calls.
			System.Drawing.Rectangle RectMajor = new System.Drawing.Rectangle( (int)MajorTextLayout.X , (int)MajorTextLayout.Y, (int)MajorTextLayout.Width, (int) MajorTextLayout.Height);
			System.Drawing.Rectangle RectMinor = new System.Drawing.Rectangle( (int)MinorTextLayout.X , (int)MinorTextLayout.Y, (int)MinorTextLayout.Width, (int) MinorTextLayout.Height);

			// When testRenderConflict is false, the condition short-circuits and rc is not
			// touched.
			if(!testRenderConflict || 
				rc.Test(RectMajor, 0, 0d) &&  
				rc.Test(RectMinor, 0, 0d))
			{
				if(paint)
				{
					g.DrawString( majorText , Major, MajorBrush, MajorTextLayout, StringFormat );
					g.DrawString( minorText , Minor, MinorBrush, MinorTextLayout, StringFormat );
				}

				if(trackConflict)
				{
					rc.Place(RectMajor, 0, 0d);
					rc.Place(RectMinor, 0, 0d);
				}
			}

		}
		#region IMapRenderer Members

		/// <summary>
		/// Asks for both labelling passes; Render handles each separately.
		/// </summary>
		public RenderMode RequiredRendermodes
		{
			get
			{
				return RenderMode.PreLabelling | RenderMode.PostLabelling;
			}
		}

		public void Render(Graphics graphics, RenderContext rc)
		{
			// A hidden control neither reserves space nor draws.
			if(!Visible)
				return;


			if(rc.Mode == RenderMode.PreLabelling)
			{
				// Reserves space before labelling so other labels can avoid it, without painting;
				// neither pass enables the conflict test.
				RenderControl(rc, graphics, Left, Top, false, false, true);
			}

			if(rc.Mode == RenderMode.PostLabelling)
			{
				RenderControl(rc, graphics, Left, Top, false, true, false);
			}
		}

		#endregion

		#region IMapMouseHandler Members

		/// <summary>
		/// Strict comparisons exclude the edges: with Left 10 and Width 50, only x from 11 to 59
		/// hits.
		/// </summary>
		public IMapMouseHandler HitTest(int x, int y, IMap aMap)
		{
			if(!Visible)
				return null;

			if(x > Left && x < Left + Width &&
				y > Top && y < Top + Height)
				return this;
			else
				return null;
		}

		MapMouseEventsHandler mapMouseEventsHandler;
		public MapMouseEventsHandler MapMouseEventsHandler
		{
			get
			{
				// Created once on first access; each map mouse event is passed to the control's
				// own On… method, so map clicks behave like direct ones.
				if(mapMouseEventsHandler == null)
				{
					mapMouseEventsHandler = new MapMouseEventsHandler();
					mapMouseEventsHandler.Click += delegate(object o, EventArgs eventArgs)          { OnClick(eventArgs);       };
					mapMouseEventsHandler.MouseDown += delegate(object o, MouseEventArgs eventArgs) { OnMouseDown(eventArgs);   };
					mapMouseEventsHandler.MouseUp += delegate(object o, MouseEventArgs eventArgs)   { OnMouseUp(eventArgs);     };
					mapMouseEventsHandler.MouseMove += delegate(object o, MouseEventArgs eventArgs) { OnMouseMove(eventArgs);   };
				}

				return mapMouseEventsHandler;
			}
		}

		#endregion
	}
}
