/*
 * Splits arranges an ordered set of Split children either side by side (columns) or stacked
 * (rows). It routes every other control into one of those splits. Layout does nothing until
 * containerPanel is set. Each pass first sets the visibility of each split from its AutoVisibility
 * and the container shape. It then sizes visible splits by fixed pixels, by a fraction of the
 * container, or as an equal share of what remains, and places them one after another. Non-Split
 * controls can only be added after at least one Split exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zennetia.SyraLor;

namespace Zennetia.UI
{
    /// <summary>
    /// Container for multiple <see cref="Zennetia.UI.Split"/> layout controls,
    /// arranged as rows or columns.
    /// </summary>
    public class Splits : ControlBase
    {
        internal Panel containerPanel;
        List<Split> splits = new List<Split>();

        public Splits()
        {
        }

        public Panel ContainerPanel
        {
            get { return containerPanel; }
        }

        public PanelType Format
        {
            get { return containerPanel.Format; }
        }

        internal List<Split> SplitList
        {
            get { return splits; }
        }

        public Split GetSplit(int index)
        {
            return splits[index];
        }

        /// <summary>
        /// A Split is registered and appended in add order, and that order becomes its layout
        /// position. Any other control goes to the split at info.Split, or to split 0 when the
        /// index is too large, which needs at least one split already added.
        /// </summary>
        public override void AddChild(Control child, ControlInfo info)
        {
            if (child is Split)
            {
                base.AddChild(child, info);
                Split sp = child as Split;
                sp.OwnerSplits = this;
                splits.Add(sp);
            }
            else
            {
                int split = info.Split;
                if (split >= splits.Count)
                    split = 0;
                splits[split].AddChild(child, info);
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (containerPanel == null)
                return;
            int total_pixels = 0;
            // Here "vertical" means the splits are laid out as columns, left to right. Auto picks
            // columns only for a wide container shape; any other shape gives rows.
            bool vertical = true;
            switch (Format)
            {
                case PanelType.Columns: vertical = true; break;
                case PanelType.Rows: vertical = false; break;
                case PanelType.Auto:
                    vertical = (ControlShape == ContainerShape.Wide);
                    break;
            }
            int[] sizes = new int[splits.Count];
            int expanders = 0;
            for (int i = 0; i < splits.Count; i++)
            {
                switch (splits[i].AutoVisibility)
                {
                    // Ignore leaves Visible as the caller set it. Any other setting shows the
                    // split only when the current shape matches, and hides it otherwise.
                    case SplitVisibility.Ignore:
                        break;
                    default:
                        {
                            bool visible = false;
                            ContainerShape shape = ControlShape;
                            switch (splits[i].AutoVisibility)
                            {
                                case SplitVisibility.High:
                                    if (shape == ContainerShape.High)
                                        visible = true;
                                    break;
                                case SplitVisibility.Wide:
                                    if (shape == ContainerShape.Wide)
                                        visible = true;
                                    break;
                                case SplitVisibility.Square:
                                    if (shape == ContainerShape.Square)
                                        visible = true;
                                    break;
                                case SplitVisibility.HighOrSquare:
                                    if (shape == ContainerShape.Square || shape == ContainerShape.High)
                                        visible = true;
                                    break;
                                case SplitVisibility.WideOrSquare:
                                    if (shape == ContainerShape.Square || shape == ContainerShape.Wide)
                                        visible = true;
                                    break;
                            }
                            splits[i].Visible = visible;
                        }
                        break;
                }
            }
            for (int i = 0; i < splits.Count; i++)
            {
                Split sp = splits[i];
                if (sp.Visible)
                {
                    if (sp.Expander)
                    {
                        // -1 marks an expander to be sized after all fixed sizes are known.
                        sizes[i] = -1;
                        expanders++;
                    }
                    else
                    { // if specific pixel sizing used
                        ControlInfo info = GetInfo(sp);
                        // Only the pixel value for the layout axis is used. Fixed pixels get the
                        // split's margins on that axis added, while percentage sizes do not.
                        int pixels = vertical ? sp.ColumnPixels : sp.RowPixels;
                        if (pixels != 0)
                        {
                            sizes[i] = pixels;
                            if (vertical)
                                sizes[i] += info.LeftMargin + info.RightMargin;
                            else
                                sizes[i] += info.TopMargin + info.BottomMargin;
                        }
                        else
                        {
                            int size = vertical ? Width : Height;
                            // The size is truncated toward zero; 0.33 of 800 gives 264.
                            size = (int)(size * ((vertical ? sp.ColumnPercent : sp.RowPercent)));
                            sizes[i] = size;
                        }
                        total_pixels += sizes[i];
                    }
                }
                else
                {
                    // Hidden splits take no space and are skipped during placement.
                    sizes[i] = 0;
                }
            }
            if (expanders != 0)
            {
                // Leftover space is shared evenly using integer division. For example, a width of
                // 800 with 400 fixed and 2 expanders gives each expander 200; 401 left over would
                // still give 200 each.
                int pixels = vertical ? Width : Height;
                pixels -= total_pixels;
                pixels /= expanders;
                for (int i = 0; i < sizes.Length; i++)
                {
                    if (sizes[i] == -1)
                        sizes[i] = pixels;
                }
            }
            int totalpixels = 0;
            Split[] array = splits.ToArray();
            if (vertical && containerPanel.ReverseHorizontalControlOrder)
            {
                // The splits and their sizes are reversed together so that each index still pairs
                // a split with its size. The stored split list keeps its order.
                Array.Reverse(array);
                Array.Reverse(sizes);
            }
            for (int i = 0; i < array.Length; i++)
            {
                Split sp = array[i];
                if (sp.Visible)
                {
                    ControlInfo info = GetInfo(sp);
                    if (vertical)
                        SetControlPos(sp, info, totalpixels, 0, sizes[i], Height);
                    else
                        SetControlPos(sp, info, 0, totalpixels, Width, sizes[i]);
                    // Positions accumulate, so each visible split starts where the previous one
                    // ended.
                    totalpixels += sizes[i];
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    List<Split> copy = new List<Split>(splits);
                    // ensure splits are emptied, in case disposal throws an exception
                    splits.Clear();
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
