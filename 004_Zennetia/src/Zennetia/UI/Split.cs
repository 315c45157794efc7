/*
 * Split is a layout leaf inside a Splits container. Controls added to it are recorded as foster
 * children, but they are physically placed on the owning Splits' ContainerPanel. The Split mirrors
 * its own visibility onto those children. Its sizing properties are read by Splits.OnLayout, and
 * each setter clears the competing sizing mode, so at most one of pixels, percent or expander
 * drives each axis.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zennetia.UI
{
    /// <summary>
    /// This marks leaf nodes of the UI tree where controls are added.
    /// </summary>
    public class Split : ControlBase
    {
        /// <summary>
        /// Set by Splits.AddChild when this split is registered. Format reads through it.
        /// </summary>
        internal Splits OwnerSplits;
        SplitVisibility visibility;
        int pixels_row, pixels_column;
        double row_percent, column_percent;
        /// <summary>
        /// Controls logically owned by this split but parented on the container panel. They are
        /// searched by FindChild and disposed with the split.
        /// </summary>
        List<Control> foster_children = new List<Control>();
        /// <summary>
        /// A new split starts as an expander, so it shares leftover space until a size is set.
        /// </summary>
        bool expander = true;

        public Split()
        {
            VisibleChanged += Split_VisibleChanged;
        }

        void Split_VisibleChanged(object sender, EventArgs e)
        {
            // reading Handle creates it so that BeginInvoke can be called
            IntPtr handle = Handle;
            // The loop is queued on the UI message queue, so each foster child takes the value of
            // Visible at the time the delegate runs, not at the time the event fired.
            BeginInvoke (
                new Action(delegate() {
             
               foreach (Control foster in foster_children)
                {
                    foster.Visible = Visible;
                }
                }));
        }

        /// <summary>
        /// Searches the foster children first, descending depth-first into any child that is itself
        /// a ControlBase, and only then falls back to the base search.
        /// </summary>
        public override Control FindChild(string name)
        {
            foreach (Control child in foster_children)
            {
                if (child.Name == name)
                    return child;
                if (child is ControlBase)
                {
                    Control c = (child as ControlBase).FindChild(name);
                    if (c != null)
                        return c;
                }
            }
            return base.FindChild(name);
        }

        public Panel ContainerPanel
        {
            // Requires Parent to be a Splits; any other parent makes the cast yield null.
            get { return (Parent as Splits).ContainerPanel; }
        }

        /// <param name="child">The control to add.</param>
        /// <param name="info">The control info.</param>
        public override void AddChild(Control child, ControlInfo info)
        {
            // The child is recorded here for lookup and disposal, but it is added directly to the
            // container panel.
            foster_children.Add(child);
            Register(child, info);
            ContainerPanel.AddChildDirect (child, info);
        }

        public PanelType Format
        {
            get { return OwnerSplits.Format; }
        }

        public int RowPixels
        {
            get { return pixels_row; }
            // Switching to fixed pixels for rows zeroes the row percent and turns off expanding.
            // For example, RowPercent 0.25 followed by RowPixels 100 leaves a row percent of 0.
            set { pixels_row = value; expander = false; row_percent = 0; }
        }

        public int ColumnPixels
        {
            get { return pixels_column; }
            set { pixels_column = value; expander = false; column_percent = 0; }
        }

        public double RowPercent
        {
            get { return row_percent; }
            // Splits multiplies the container size by this value directly, so it is a fraction:
            // 0.5 on an 800-pixel height gives 400.
            set { row_percent = value; expander = false; pixels_row = 0; }
        }

        public double ColumnPercent
        {
            get { return column_percent; }
            set { column_percent = value; expander = false; pixels_column = 0; }
        }

        public bool Expander
        {
            get { return expander; }
            set
            {
                expander = value;
                if (value)
                {
                    // Turning expansion on wipes every fixed size. Turning it off keeps the
                    // current sizes, so a split with no sizes set then lays out at 0 pixels.
                    pixels_row = pixels_column = 0;
                    row_percent = column_percent = 0;
                }
            }
        }

        /// <summary>
        /// Set the percentage of all relevant layouts.
        /// </summary>
        public double Percent
        {
            // Reads only the row value, although the setter writes both axes.
            get { return row_percent; }
            set { row_percent = column_percent = value; expander = false; pixels_row = pixels_column = 0; }
        }

        /// <summary>
        /// Set the pixel width of all relevant layouts.
        /// </summary>
        public int Pixels
        {
            get { return pixels_row; }
            set { pixels_row = pixels_column = value; expander = false; row_percent = column_percent = 0; }
        }

        public SplitVisibility AutoVisibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        /// <summary>
        /// Left empty so the split does not arrange anything itself. Its foster children live on
        /// the container panel instead.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Parent == null)
                return;

            Panel p = (Parent as Splits).ContainerPanel;
            if (p == null)
                return;

            // this performs an update layout
            p.SuspendLayout();
            // Changing the panel height by one pixel and back, inside a suspend/resume pair, makes
            // the panel lay out again once the split's visibility changes.
            p.Height -= 1;
            p.Height += 1;
            p.ResumeLayout(true);
        }

        public List<Control> FosterChildren
        {
            get { return foster_children; }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The list is emptied before disposing the children, so foster_children ends
                    // up empty even if a child's Dispose throws.
                    List<Control> copy = new List<Control>(foster_children);
                    foster_children.Clear();
                    foreach (Control c in copy)
                    {
                        c.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }
    }
}
