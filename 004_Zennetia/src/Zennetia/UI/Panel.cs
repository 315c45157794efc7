/*
 * A Windows Forms container that divides its area into splits, described by a single Splits child,
 * and places every other child into one of those splits. Setting Splits creates that child once,
 * and later AddChild calls pass controls on to it. OnLayout positions the split root first and
 * then places each registered child inside its split's rectangle.
 */
using System;
using System.Windows.Forms;
namespace Zennetia.UI {
	public class Panel : ControlBase {
		static int panelCount;
		PanelType format = PanelType.Columns;
		internal Splits splitRoot;
		public bool ReverseHorizontalControlOrder = false;
		
		public Panel() {
			Name = "Panel" + panelCount++;
		}
		public PanelType Format {
			get {
				return format;
			}
			set {
				format = value;
			}
		}
		
		public double[] Splits {
			set {
				var newSplits = new Splits();
				for (var i = 0; i < value.Length; i++) {
					var split = new Split();
					var size = value[i];
					// Values strictly between 0 and 1 are fractions, other values of zero or more
					// are pixels, and negatives make an expander. For example, {0.25, 200, -1}
					// gives a 25% split, a 200-pixel split and an expander.
					if (size > 0 && size < 1) {
						split.Percent = size;
					}
					else if (size >= 0) {
						split.Pixels = (int)size;
					}
					else {
						split.Expander = true;
					}
					newSplits.AddChild(split, new ControlInfo());
				}
				AddChild(newSplits, new ControlInfo());
			}
		}
		
		public int NumOfSplits {
			get {
				return splitRoot.SplitList.Count;
			}
		}
		
		public Split GetSplit(int index) {
			return splitRoot.GetSplit(index);
		}
		
		public override void AddChild(Control child, ControlInfo info) {
			var splits = child as Splits;
			if (splits != null) {
				if (splitRoot != null) {
					throw new GBXMLException("Splits already set, can't set again");
				}
				
				splitRoot = (Splits)child;
				
				Register(child, info);
				splitRoot.containerPanel = this;
				return;
			}
			
			// Ordinary children go to the split root, so Splits must be set before any of them is
			// added.
			splitRoot.AddChild(child, info);
		}
	
		internal void AddChildDirect(Control child, ControlInfo info)
		{
			base.AddChild(child, info);
		}
		
		public override Control FindChild(string name)
		{
			if (splitRoot == null)
			{
				return base.FindChild(name);
			}
			
			var subFind = splitRoot.FindChild(name);
			if (subFind == null)
			{
				return base.FindChild(name);
			}
			return subFind;
		}
		
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			
			if (splitRoot != null) {
				// When the split root already covers the panel's bounds, only the split root's own
				// ReLayout runs.
				if (Bounds.Equals(splitRoot.Bounds)) {
					splitRoot.ReLayout();
				}
				else {
					var info = GetInfo(splitRoot);
					ControlBase.PlaceControl(splitRoot, info, Left, Top, Width, Height);
				}
			}
			
			for (int i = 0; i < Controls.Count; i++) {
				var child = Controls[i];
				if (IsRegistered(child)) {
					var info = GetInfo(child);
					var split = splitRoot.SplitList[info.Split];
					ControlBase.PlaceControl(child, info, split.Location.X, split.Location.Y, split.Width, split.Height);
				}
			}
		}
		
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing) {
				if (splitRoot != null) {
					foreach (var split in splitRoot.SplitList) {
						split.Dispose();
					}
					splitRoot = null;
				}
			}
		}
	}
}
