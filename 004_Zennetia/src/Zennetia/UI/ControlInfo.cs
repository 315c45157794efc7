namespace Zennetia.UI
{
    /// <summary>
    /// Describes how a control is to be placed within its parent.
    /// </summary>
    public class ControlInfo
    {
        /// <summary>
        /// Create a new ControlInfo instance.
        /// </summary>
        public ControlInfo() { }

        private int split; // Split.
        private VerticalAlignment verticalAlignment;
        private HorizontalAlignment horizontalAlignment;
        /// <summary>
        /// A value of -1 means no width, height, top or left has been set. Split and the margins
        /// start at 0.
        /// </summary>
        private int width = -1;
        private int height = -1;
        private int top = -1;
        private int left = -1;
        /// <summary>
        /// The index order is fixed at top, left, bottom, right. TopMargin through RightMargin read
        /// and write indexes 0 to 3.
        /// </summary>
        private int[] margins = new int[4]; // Top,left,bottom,right.

        /// <summary>
        /// The vertical alignment of the control.
        /// </summary>
        public VerticalAlignment VerticalAlignment { get { return verticalAlignment; } set { verticalAlignment = value; } }
        /// <summary>
        /// The horizontal alignment of the control.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get { return horizontalAlignment; } set { horizontalAlignment = value; } }

        /// <summary>
        /// The width to give the control.
        /// </summary>
        public int Width { get { return width; } set { width = value; } }
        /// <summary>
        /// The height to give the control.
        /// </summary>
        public int Height { get { return height; } set { height = value; } }
        /// <summary>
        /// How far along should the control be split.
        /// </summary>
        public int Split { get { return split; } set { split = value; } }
        /// <summary>
        /// Set all the margins to the same value.
        /// </summary>
        public int Margin { set { for (int i = 0; i < 4; i++) { margins[i] = value; } } }
        /// <summary>
        /// Set all the margins.
        /// </summary>
        public int[] Margins
        {
            // A copy is returned, so changing the array does not alter this control's margins.
            get { return (int[])margins.Clone(); }
            // Any length other than four is rejected before assignment, so the array always keeps
            // four entries. A copy is stored, so the caller's array stays unlinked from this
            // object. A null value throws when Length is read.
            set { if (value.Length != 4) { throw new GBXMLException("Margins[] must contain four integers: (top,left,bottom,right"); } margins = (int[])value.Clone(); }
        }
        /// <summary>
        /// Set the top margins.
        /// </summary>
        public int TopMargin { get { return margins[0]; } set { margins[0] = value; } }
        /// <summary>
        /// Set the left margin.
        /// </summary>
        public int LeftMargin { get { return margins[1]; } set { margins[1] = value; } }
        /// <summary>
        /// Set the bottom margin.
        /// </summary>
        public int BottomMargin { get { return margins[2]; } set { margins[2] = value; } }
        /// <summary>
        /// Set the right margin.
        /// </summary>
        public int RightMargin { get { return margins[3]; } set { margins[3] = value; } }
        /// <summary>
        /// When <see cref="VerticalAlignment.Manual"/> is set, this determines the Top of the control.
        /// </summary>
        public int Top { get { return top; } set { top = value; } }
        /// <summary>
        /// When <see cref="HorizontalAlignment.Manual"/> is set, this determines the Left of the control.
        /// </summary>
        public int Left { get { return left; } set { left = value; } }
    }
}
