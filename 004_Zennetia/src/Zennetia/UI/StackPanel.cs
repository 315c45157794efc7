/*
 * Stacks its children one after another, left to right when Alignment is Rows and top to bottom
 * otherwise. Each child is placed after the previous one's far edge plus its own margin.
 */
using System.Drawing;
using System.Windows.Forms;
namespace Zennetia.UI {
	public class StackPanel : ControlBase {
		PanelType alignment;
		public PanelType Alignment {
			get {
				return alignment;
			}
			set {
				alignment = value;
			}
		}
		
		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			if (Alignment == PanelType.Rows) {
				int cur = 0;
				foreach (Control child in Controls) {
					var info = GetInfo(child);
					// A -1 in the control info keeps the child's current value. For example,
					// widths 50 and 30 with left margins of 5 put the children at x 5 and x 60.
					int top = info.Top == -1 ? child.Top : info.Top;
					int left = cur + info.LeftMargin;
					int width = info.Width == -1 ? child.Width : info.Width;
					int height = info.Height == -1 ? child.Height : info.Height;
					
					child.Location = new Point(left, top);
					child.Size = new Size(width, height);
					cur = left + width;
				}
			}
			else { // Column layout
				int cur = 0;
				foreach (Control child in Controls) {
					var info = GetInfo(child);
					int top = cur + info.TopMargin;
					int left = info.Left == -1 ? child.Left : info.Left;
					// In column layout an unset width fills the panel's own width.
					int width = info.Width == -1 ? Width : info.Width;
					int height = info.Height == -1 ? child.Height : info.Height;
					
					child.Location = new Point(left, top);
					child.Size = new Size(width, height);
					cur = top + height;
				}
			}
		}
	}
}
