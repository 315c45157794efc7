/*
 * Draws a scrolling, owner-painted list of text items with an optional filter that hides items not
 * matching the highlight text and marks the matched part in a second colour. Items are kept twice:
 * fullList holds everything added, and filteredList holds what is shown, selected and counted.
 * Setting HilightText or AutoFilter rebuilds filteredList through filter and recursiveFilter, then
 * re-clamps the selection and repaints. OnPaint measures the row height and shows the up/down
 * buttons only when items overflow. Mouse handlers reuse that row height to select rows,
 * auto-scroll while dragging into the edge rows, and raise Click or Action.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using Zennetia.SyraLor;

namespace Zennetia.UI
{
    using Rectangle = System.Drawing.Rectangle;
    public class SmartListBox : ControlBase
    {
        //* Variable  Declaration


        private bool _AutoFilter = false;

        public delegate void ActionEventHandler(object sender, int itemIndex);
        public event ActionEventHandler Action;

        /// <summary>
        /// Drawn at the right end of every row; a release over that area raises Action instead of
        /// Click.
        /// </summary>
        private Bitmap _actionImageBitmap;

        /// <summary>
        /// Colour key taken from the image's top-left pixel, so that colour is drawn transparent.
        /// </summary>
        private ImageAttributes _actionImageAttributes;

        private string _actionImagePath = string.Empty;

        Zennetia.UI.RepeatButton upButton;
        Zennetia.UI.RepeatButton downButton;

        public string ActionImage
        {
            get { return _actionImagePath; }
            // The path is resolved against the folder of the executing assembly. Setting null
            // drops the bitmap but keeps the old attributes, which are only read while a bitmap
            // exists.
            set
            {
                if (value == null)
                    _actionImageBitmap = null;
                else
                {
                    _actionImageBitmap = new Bitmap(Path.Combine(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), value));
                    _actionImageAttributes = new ImageAttributes();
                    _actionImageAttributes.SetColorKey(_actionImageBitmap.GetPixel(0, 0), _actionImageBitmap.GetPixel(0, 0));
                }
                _actionImagePath = value;
            }

        }


        public bool AutoFilter
        {
            get { return _AutoFilter; }
            set
            {
                _AutoFilter = value;
                // Turning filtering off shows a fresh copy of every item; turning it on refilters
                // from fullList.
                if (_AutoFilter == true)
                {
                    autoFilter();
                }
                else
                {
                    filteredList = new System.Collections.Generic.List<Pair>(fullList);
                    Invalidate();
                }
            }
        }


        /// <summary>
        /// For each shown item, takes the first filter found in its uppercased, diacritic-stripped
        /// text and appends the character right after the match; a space becomes '_'. For example,
        /// with filter "BER", "BERLIN" adds 'L' and "BERN" adds 'N'. Items whose match ends the
        /// text add nothing, and repeated characters are kept.
        /// </summary>
        public string KeyboardFilter
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < filteredList.Count; i++)
                {
                    Pair p = filteredList[i];
                    string s = StringUtil.StripDiacritics(p.tag).ToUpper();
                    int idx;
                    foreach (string filter in HilightTextList)
                    {
                        idx = s.IndexOf(filter);
                        if (idx != -1)
                        {
                            if (s.Length > idx + filter.Length)
                            {
                                char c = s[idx + filter.Length];
                                sb.Append(c == ' ' ? '_' : c);
                                break;
                            }
                        }
                    }
                    
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Appends p to storeList when it passes, using the FirstMatchCharIndex that filter or
        /// AddItem stored on it. Index -1 means no word-start match, so p passes only if some
        /// filter occurs before the first comma; without a comma it never passes. For example,
        /// "PARIS, FRANCE" with "RIS" passes.
        /// </summary>
        void recursiveFilter(List<Pair> storeList, Pair p)
        {
            int idx = p.tag.IndexOf(',');
            string s = StringUtil.StripDiacritics(p.tag).ToUpper();

            if (p.FirstMatchCharIndex == -1)
            {
                foreach (string filter in HilightTextList)
                {
                    if (s.IndexOf(filter) != -1 && idx != -1 && s.IndexOf(filter) < idx)
                    {
                        storeList.Add(p);
                        break;
                    }
                }
            }
            else if (p.FirstMatchCharIndex == 0 || p.tag[p.FirstMatchCharIndex - 1] == ' ')
            {
                foreach (string filter in HilightTextList)
                {
                    if (s.IndexOf(filter,p.FirstMatchCharIndex) == p.FirstMatchCharIndex)
                    {
                        storeList.Add(p);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same list instance, not a copy, when HilightText is empty. In that case
        /// filteredList can end up being fullList itself, which Clear guards against. Each item's
        /// FirstMatchCharIndex is overwritten, so the result is stored on the Pair objects in
        /// fullList.
        /// </summary>
        private List<Pair> filter(List<Pair> list)
        {
            if (string.IsNullOrEmpty(HilightText))
                return list;

            List<Pair> result = new List<Pair>();

            for (int i = 0; i < list.Count; i++)
            {
                string currentTag = StringUtil.StripDiacritics(list[i].tag).ToUpper();

                // Find first match

                foreach (string filter in HilightTextList)
                {

                    // Tries the filters in order and stops at the first one that yields a start
                    // position.
                    list[i].FirstMatchCharIndex = currentTag.IndexOf(filter);

                    // For "SAN JOSE", "JO" is first found at 4; searching " JO" gives 3, plus 1 is
                    // 4. "OSE" is found at 5, but " OSE" is missing, so -1 + 1 = 0, which is then
                    // turned into -1. A match at 0 is kept as is.
                    if (list[i].FirstMatchCharIndex > 0)
                    {
                        // This searches for the current filter at the start of a later word.
                        list[i].FirstMatchCharIndex = currentTag.IndexOf(" " + filter) + 1;

                        if (list[i].FirstMatchCharIndex == 0)
                        {
                            list[i].FirstMatchCharIndex = -1;
                        }
                    }

                    if (list[i].FirstMatchCharIndex != -1)
                    {
                        break;
                    }
                }

                recursiveFilter(result, list[i]);
            }

            return result;
        }

        public string AllFilteredText
        {
            get { return allFilteredText; }
            set { allFilteredText = value; }
        }

        /// <summary>
        /// False when the filter list is empty or holds only an empty string.
        /// </summary>
        private bool HasFilterText
        {
            // HilightTextList is public, so this checks the list directly and not the HilightText
            // string.
            get { return !(HilightTextList.Count == 0 || (HilightTextList.Count == 1 && string.IsNullOrEmpty(HilightTextList[0]))); }
        }

        /// <summary>
        /// Rebuilds filteredList from fullList and keeps a copy of the filter list in
        /// oldHilightTextList. Without filter text, every item is shown as a new copy.
        /// </summary>
        private void autoFilter()
        {
            if (_AutoFilter == true && !HilightTextList.Equals(oldHilightTextList))
            {
                if (!HasFilterText)
                {
                    filteredList = new System.Collections.Generic.List<Pair>(fullList);
                }
                else
                {
                    filteredList = filter(fullList);
                }

                replaceOldHilightList();
                // Running the setter again clamps the old index against the new, possibly shorter,
                // filtered count. SelectionChanged fires only if the index moved.
                SelectedIndex = SelectedIndex; //update before and after highlighting changes

                Invalidate();

            }
        }

        /// <summary>
        /// The item always goes into fullList. While filtering is active, it goes into filteredList
        /// only if recursiveFilter accepts it with the given FirstMatchChar, which is not
        /// recomputed the way filter does. The overload without it passes -1, so only the comma
        /// rule applies.
        /// </summary>
        public void AddItem(string text, object value, int FirstMatchChar)
        {
            Pair p = new Pair(text, value);
            p.FirstMatchCharIndex = FirstMatchChar;
            fullList.Add(p);
            if (_AutoFilter == true && HasFilterText)
            {
                recursiveFilter(filteredList, p);
            }
            else
            {
                filteredList.Add(p);
            }
        }

        public void AddItem(string text, object value)
        {
            AddItem(text, value, -1);
        }

        public int Count
        {
            // Counts only the visible, filtered items, the same range SelectedIndex is clamped to.
            get { return filteredList.Count; }
        }

        public int FullCount
        {
            get
            {
                // Reports 0 rather than the real total whenever filtering is off.
                if (_AutoFilter == false)
                    return 0;

                return fullList.Count;
            }
        }

        private int _UpDownWidth = 35;
        public int UpDownWidth
        {
            get { return _UpDownWidth; }
            set
            {
                _UpDownWidth = value;
                setupLayout();
            }
        }

        public object[] Items
        {
            // A new array of the filtered Pair objects each call, in display order.
            get { return filteredList.ToArray(); }
        }

        /// <summary>
        /// Makes both buttons squares of UpDownWidth against the right edge, the up button at the
        /// top and the down button at the bottom. It must run again after every size change.
        /// </summary>
        void setupLayout()
        {
            downButton.Width = upButton.Width = _UpDownWidth;
            downButton.Height = upButton.Height = _UpDownWidth;
            downButton.Left = upButton.Left = Width - _UpDownWidth;
            upButton.Top = 0;
            downButton.Top = Height - downButton.Height;
        }

        protected override void OnResize(EventArgs e)
        {
            setupLayout();
            base.OnResize(e);
            Invalidate();
        }

        public Zennetia.UI.ControlStyle UpButtonStyle
        {
            get { return upButton.ControlStyle; }
            set { upButton.ControlStyle = value; }
        }

        public Zennetia.UI.ControlStyle DownButtonStyle
        {
            get { return downButton.ControlStyle; }
            set { downButton.ControlStyle = value; }
        }

        public string HilightText
        {
            get { return hilightText; }
            set
            {
                if (value == null)
                    value = string.Empty;
                // Uppercased because items are compared in uppercase. The list is reset to this
                // single string, replacing any entries set directly on HilightTextList.
                hilightText = value.ToUpper();
                HilightTextList.Clear();
                HilightTextList.Add(hilightText);
                autoFilter();
                Invalidate();
            }
        }

        public int ItemMargin
        {
            get { return itemMargin; }
            set
            {
                itemMargin = value;
            }
        }

        public Color NormalTextColor
        {
            set { normalTextBrush = new SolidBrush(value); }
        }

        public Color HilightTextColor
        {
            set { hilightTextBrush = new SolidBrush(value); }
        }

        public Color SelectionColor
        {
            set { selectionBackgroundBrush = new SolidBrush(value); }
        }

        public string InfoText
        {
            get { return infoText; }
            set
            {
                infoText = value;
                Invalidate();
            }
        }

        public string NoItemText
        {
            get { return noItemText; }
            set { noItemText = value; }
        }

        public void Clear()
        {
            fullList.Clear();
            filteredList.Clear();
            // When filter returned fullList itself, both names refer to one list; a new list stops
            // later adds from landing in it twice.
            if (filteredList == fullList)
                filteredList = new System.Collections.Generic.List<Pair>();


            listOffset = 0;
            // The setter clamps this: with the list now empty, -1 becomes 0.
            SelectedIndex = -1;
            Invalidate();
        }

        public Pair SelectedItem
        {
            // Indexes filteredList directly, so it throws when the list is empty; check Count
            // first.
            get { return filteredList[SelectedIndex]; }

        }

        public event System.EventHandler SelectionChanged;
        int _selectedIndex = 0;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Clamped to 0..Count-1. With an empty list, a negative value gives 0 and any
                // other value gives -1.
                int newValue = 0;
                if (value < 0)
                    newValue = 0;
                else if (value >= filteredList.Count)
                    newValue = filteredList.Count - 1;
                else
                    newValue = value;
                if (newValue != _selectedIndex)
                {
                    _selectedIndex = newValue;
                    // Scrolls the view so the new selection is visible before listeners run and
                    // the repaint happens.
                    checkListOffset();
                    if (SelectionChanged != null)
                        SelectionChanged(this, new EventArgs());
                    Invalidate();
                }
            }
        }

        public event System.EventHandler Click;

        /// <summary>
        /// Row height is text height plus a margin above and below, using textSize from the last
        /// OnPaint. With height 16 and margin 5, rows are 26 px; in a 130 px control that is 5
        /// rows, so e.Y = 110 gives row 4, the Bottom zone. Row 0 is Top and anything else is
        /// Middle. The result is not clamped and can go past the last item.
        /// </summary>
        int getSelectedIndex(MouseEventArgs e)
        {
            int itemHeight = (int)textSize.Height + itemMargin * 2;
            int itemCount = Height / itemHeight;
            int newSelectedIndex = e.Y / itemHeight;

            if (newSelectedIndex == 0)
                moveOnTopOfAnItem = ScrollZone.Top;
            else if (newSelectedIndex == itemCount - 1)
                moveOnTopOfAnItem = ScrollZone.Bottom;
            else
                moveOnTopOfAnItem = ScrollZone.Middle;

            newSelectedIndex += listOffset;

            return newSelectedIndex;
        }

        int getRealIndex(MouseEventArgs e)
        {
            // Presses in the scroll-button column keep the current selection and leave the scroll
            // zone unchanged.
            if (upButton.Visible && e.X > Width - _UpDownWidth)
            {
                return SelectedIndex;
            }

            int newSelectedIndex = getSelectedIndex(e);

            if (newSelectedIndex != SelectedIndex)
            {
                SelectedIndex = newSelectedIndex;
            }


            return newSelectedIndex;
        }

        Timer repeat;
        /// <summary>
        /// Selects the row under the pointer. The repeat timer is created once and stays disabled
        /// until OnMouseMove starts it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            getRealIndex(e);

            if (repeat == null)
            {
                repeat = new Timer();
                repeat.Tick += delegate
                {
                    if (moveOnTopOfAnItem == ScrollZone.Top)
                    {
                        SelectedIndex--;
                    }
                    else if (moveOnTopOfAnItem == ScrollZone.Bottom)
                    {
                        SelectedIndex++;
                    }
                    // Speeds up while held: 500, 400, 300, 200, then it stays at 100 ms.
                    if (repeat.Interval >= 200)
                        repeat.Interval -= 100;
                };
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The zone is None except between a press and its release, and it only leaves None
            // after OnMouseDown has created the repeat timer.
            if (moveOnTopOfAnItem != ScrollZone.None)
            {
                ScrollZone old = moveOnTopOfAnItem;

                getRealIndex(e);

                // Auto-scroll starts only when the drag moves from a middle row into the top or
                // bottom row.
                if (old == ScrollZone.Middle && moveOnTopOfAnItem != old)
                {
                    repeat.Interval = 500;
                    repeat.Enabled = true;
                    return;
                }

                if (moveOnTopOfAnItem == ScrollZone.Middle)
                {
                    repeat.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Raises Click as if the current row were released on, but only when the selection points
        /// at a real item.
        /// </summary>
        public void FireClick()
        {
            if (SelectedIndex >= 0 && SelectedIndex < filteredList.Count && Click != null)
            {
                DoClickSound();
                Click(this,new EventArgs());
            }
        }

        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            int newSelectedIndex = getRealIndex(e);
            // Ends the drag state and stops auto-scrolling before any handler runs.
            moveOnTopOfAnItem = ScrollZone.None;
            if (repeat != null)
                repeat.Enabled = false;

            // A release below the last item still changes the selection through the setter's
            // clamp, but raises no event.
            if (newSelectedIndex < filteredList.Count)
            {


                if (!upButton.Visible || e.X < Width - _UpDownWidth)
                {

                    if (Action != null && _actionImageBitmap != null)
                    {
                        // Hit area matches where OnPaint draws the image. With Width 300, a 24 px
                        // image and the buttons shown (35), any X above 241 counts.
                        if (e.X > Width - _actionImageBitmap.Width - (upButton.Visible ? _UpDownWidth : 0) )
                        {
                            DoClickSound();
                            Action(this, newSelectedIndex);
                            return;
                        }
                    }

                    if (Click != null)
                    {
                        DoClickSound();
                        Click(this, new EventArgs());
                    }

                }
            }
        }


        Font _infoFont;
        public Font InfoFont
        {
            get { return _infoFont == null ? Font : _infoFont; }
            set { _infoFont = value; }
        }

        /// <summary>
        /// Shifts listOffset just enough to bring the selection into view, then pulls it back so
        /// the window does not run past the end. For example, with 10 items and 4 rows, selecting 9
        /// first gives an offset of 6, and the end clamp keeps it at 10 - 4 = 6.
        /// </summary>
        void checkListOffset()
        {
            int itemHeight = (int)textSize.Height + itemMargin * 2;
            int itemCount = Height / itemHeight;

            if (_selectedIndex >= listOffset + itemCount)
            {
                listOffset = _selectedIndex - itemCount + 1;
            }
            else if (_selectedIndex < listOffset)
            {
                listOffset = _selectedIndex;
            }
            if (listOffset + itemCount >= filteredList.Count)
            {
                listOffset = filteredList.Count - itemCount;
                if (listOffset < 0)
                    listOffset = 0;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Row height comes from measuring one character. The mouse handlers and
            // checkListOffset reuse this value later.
            textSize = e.Graphics.MeasureString("A", Font);

            {
                if (filteredList.Count == 0)
                {
                    if (upButton.Visible)
                        upButton.Visible = downButton.Visible = false;
                    bool showInfoText = true;

                    // Items exist but none match, so allFilteredText replaces the empty-list
                    // message and the info line is skipped. noItemText itself is overwritten, so
                    // NoItemText returns this text afterwards.
                    if (_AutoFilter && fullList.Count > 0)  //no matches
                    {
                        noItemText = allFilteredText;
                        showInfoText = false;
                    }

                    e.Graphics.DrawString(noItemText, Font, normalTextBrush, 0, 2);
                    if (!string.IsNullOrEmpty(hilightText))
                    {
                        e.Graphics.DrawString(hilightText, Font, hilightTextBrush, 0, 2 + textSize.Height);
                    }
                    if (!string.IsNullOrEmpty(infoText))
                    {
                        if (showInfoText)
                            e.Graphics.DrawString(infoText, InfoFont, normalTextBrush, 0, 2 + textSize.Height * 2);
                    }
                    return;
                }

                int itemHeight = (int)textSize.Height + itemMargin * 2;
                int itemCount = Height / itemHeight;

                // Buttons appear only when items outnumber the full rows. The layout is redone on
                // showing because the size may have changed while they were hidden.
                if (filteredList.Count > itemCount)
                {
                    if (!upButton.Visible)
                    {
                        upButton.Visible = downButton.Visible = true;
                        setupLayout();
                    }
                }
                else
                {
                    if (upButton.Visible)
                        upButton.Visible = downButton.Visible = false;
                }




                checkListOffset();
                int itemY = 0;
                for (int i = 0; i < itemCount; i++)
                {
                    int currentItem = i + listOffset;
                    if (currentItem >= filteredList.Count)
                        break;
                    if (currentItem == _selectedIndex)
                    {
                        e.Graphics.FillRectangle(selectionBackgroundBrush, new Rectangle(0, itemY, Width, itemHeight));
                    }
                    Pair p = filteredList[currentItem];

                    int idx = -1;
                    string filterUsed = string.Empty;

                    // Match search is repeated per row on the stripped, uppercased text. idx is
                    // then used to cut the original tag.
                    foreach (string filter in HilightTextList)
                    {
                        idx = StringUtil.StripDiacritics(p.tag).ToUpper().IndexOf(filter);
                        if (idx != -1)
                        {
                            filterUsed = filter; break;
                        }
                    }

                    if (_actionImageBitmap != null)
                    {
                        // Right-aligned just left of the button column and centred vertically in
                        // the row.
                        Rectangle imageRect = new Rectangle(Width - _actionImageBitmap.Width - (upButton.Visible ? _UpDownWidth : 0  ), itemY + (itemHeight - _actionImageBitmap.Height) / 2, _actionImageBitmap.Width, _actionImageBitmap.Height);
                        e.Graphics.DrawImage(_actionImageBitmap, imageRect, 0, 0, _actionImageBitmap.Width, _actionImageBitmap.Height, GraphicsUnit.Pixel, _actionImageAttributes);
                    }

                    if (idx == -1)
                    {
                        e.Graphics.DrawString(p.tag, Font, normalTextBrush, 0, itemY + itemMargin);
                    }
                    else
                    {
                        SizeF first = SizeF.Empty;
                        StringFormat spfixedFormat = new StringFormat(StringFormat.GenericTypographic);
                        if (idx != 0)
                        {
                            // Typographic format with trailing spaces counted, so a prefix ending
                            // in a space still pushes the highlight to the right place.
                            spfixedFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                            string UnMatchedBit = p.tag.Substring(0, idx);
                            first = e.Graphics.MeasureString(UnMatchedBit, Font, Width, spfixedFormat);
                            e.Graphics.DrawString(UnMatchedBit, Font, normalTextBrush, 0, itemY + itemMargin, spfixedFormat);
                        }
                        e.Graphics.DrawString(p.tag.Substring(idx), Font, normalTextBrush, first.Width, itemY + itemMargin, spfixedFormat);
                        // The whole tail is drawn first in the normal colour, then the matched
                        // part is drawn again over it at the same x in the highlight colour.
                        e.Graphics.DrawString(p.tag.Substring(idx, filterUsed.Length), Font, hilightTextBrush, first.Width, itemY + itemMargin, spfixedFormat);

                    }

                    itemY += itemHeight;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {

            if (!disposed)
            {

                if (disposing)
                {
                    // Empties the lists and drops every subscriber so the handlers stop
                    // referencing this control, then frees the GDI image objects.
                    Clear();
                    oldHilightTextList.Clear();
                    HilightTextList.Clear();
                    Action = null;
                    Click = null;
                    SelectionChanged = null;
                    if (_actionImageBitmap != null)
                    {
                        _actionImageBitmap.Dispose();
                        _actionImageBitmap = null;
                    }
                    if (_actionImageAttributes != null)
                    {
                        _actionImageAttributes.Dispose();
                        _actionImageAttributes = null;
                    }
                }
                base.Dispose(disposing);
            }
        }

        void upButton_Click(object sender, EventArgs e)
        {
            DoClickSound();
            // The SelectedIndex setter clamps at the ends, so repeated clicks stop at the first or
            // last item.
            SelectedIndex--;
        }

        
        void downButton_Click(object sender, EventArgs e)
        {
            DoClickSound();
            SelectedIndex++;
        }


        /// <summary>
        /// Copy of HilightTextList from the last refilter, replaced by replaceOldHilightList.
        /// </summary>
        List<string> oldHilightTextList = new List<string>();
        List<Pair> filteredList = new System.Collections.Generic.List<Pair>();

        List<Pair> fullList = new System.Collections.Generic.List<Pair>();

        string allFilteredText = string.Empty;
        string noItemText = string.Empty;
        int listOffset = 0;
        string hilightText = string.Empty;
        /// <summary>
        /// Public, so code can put several filters here. Changes only apply at the next refilter,
        /// which runs when HilightText or AutoFilter is set.
        /// </summary>
        public List<string> HilightTextList = new System.Collections.Generic.List<string>();
        string infoText = string.Empty;
        int itemMargin = 5;
        Brush normalTextBrush = new SolidBrush(Color.White);
        Brush hilightTextBrush = new SolidBrush(Color.Red);
        Brush selectionBackgroundBrush = new SolidBrush(Color.FromArgb(-12741649));
        SizeF textSize = SizeF.Empty;
        /// <summary>
        /// Which row the pointer is over during a press, as set by getSelectedIndex; None means no
        /// press is in progress.
        /// </summary>
        ScrollZone moveOnTopOfAnItem = ScrollZone.None;

        enum ScrollZone
        {
            Top = 0,
            Bottom = 1,
            Middle = 2,
            None = 3
        };

        private void  replaceOldHilightList()
        {
            oldHilightTextList = new System.Collections.Generic.List<string>(HilightTextList.ToArray());
        }

        //* Constructor

        public SmartListBox()
            : base()
        {
            upButton = new Zennetia.UI.RepeatButton();
            downButton = new Zennetia.UI.RepeatButton();
            // Hidden until OnPaint finds more items than rows. Layout runs now with the control's
            // initial size and again on every resize.
            upButton.Visible = downButton.Visible = false;
            setupLayout();
            this.Controls.Add(upButton);
            this.Controls.Add(downButton);
            upButton.Click += new EventHandler(upButton_Click);
            downButton.Click += new EventHandler(downButton_Click);
        }

    }
}
