using System;
using System.Drawing;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A box drawn on the map: filled with InnerColor (when set) and outlined in Color with a pen
    /// BorderWidth pixels wide (no outline at width 0). The index inspection renderers add boxes
    /// this way.
    /// </summary>
    public partial class BoundingBox : IMapRenderer
    {
        public Color Color { get; set; } = Color.Black;

        public Color InnerColor { get; set; } = Color.Empty;

        public int BorderWidth { get; set; }

        public void Render(Graphics graphics, RenderContext rc)
        {
            int x1, y1, x2, y2;
            rc.Map.LatLontoXY(out x1, out y1, P1);
            rc.Map.LatLontoXY(out x2, out y2, P2);
            var rect = System.Drawing.Rectangle.FromLTRB(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2));
            if (InnerColor != Color.Empty)
            {
                using (var brush = new SolidBrush(InnerColor))
                    graphics.FillRectangle(brush, rect);
            }
            if (BorderWidth > 0)
            {
                using (var pen = new Pen(Color, BorderWidth))
                    graphics.DrawRectangle(pen, rect);
            }
        }

        public RenderMode RequiredRendermodes
        {
            get { return RenderMode.PostLabelling; }
        }
    }
}
