/*
 * A LabelBox variant that shares one static style and white text brush, draws with no inset, plays
 * a click sound on mouse down and repaints at once after resizing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;
using Zennetia.UI;


namespace Zennetia.UI
{
	#region ControlStyles

	#region GelButton
	public class GelButton : LabelBox
	{
		public GelButton()
		{
			// Copies the static references at construction, so reassigning Style or TextBrush
			// later affects only new buttons.
			ControlStyle = Style;
			MajorBrush = MinorBrush = TextBrush;
			// The box fills the whole control.
			Buffer = 0;
		}

		public static ControlStyle Style = new GelButtonControlStyle();
		public static Brush TextBrush = Brushes.White;


		protected override void OnMouseDown (MouseEventArgs e)
		{
			ControlBase.DoClickSound();
			base.OnMouseDown (e);
		}




		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// base.OnResize raises Resize, which clears LabelBox's cached sizes before this
			// immediate repaint.
			Refresh();
		}
	}

	#endregion

	#endregion
}
