using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Zennetia.UI
{
    /// <summary>
    /// Base of the layout controls (Panel, Splits, Split, StackPanel, Keyboard, SmartListBox):
    /// keeps each child's ControlInfo (split, size, margins, alignment), places children by it,
    /// and builds control trees from XML layouts.
    /// </summary>
    public class ControlBase : UserControl
    {
        private readonly Dictionary<Control, ControlInfo> infos = new Dictionary<Control, ControlInfo>();

        /// <summary>Set by the subclasses' Dispose once they have released their resources.</summary>
        protected bool disposed;

        /// <summary>Whether DoClickSound makes a sound.</summary>
        public static bool ClickSoundEnabled = true;

        /// <summary>Wide when wider than high, High when higher than wide, else Square.</summary>
        public ContainerShape ControlShape
        {
            get
            {
                if (Width > Height) return ContainerShape.Wide;
                if (Height > Width) return ContainerShape.High;
                return ContainerShape.Square;
            }
        }

        /// <summary>Keeps the child's layout info without adding the child to Controls.</summary>
        protected void Register(Control child, ControlInfo info)
        {
            infos[child] = info ?? new ControlInfo();
        }

        /// <summary>The child's layout info; a child never registered gets default info.</summary>
        public ControlInfo GetInfo(Control child)
        {
            ControlInfo info;
            return infos.TryGetValue(child, out info) ? info : new ControlInfo();
        }

        /// <summary>Whether the child was added through AddChild (it has layout info here).</summary>
        protected bool IsRegistered(Control child)
        {
            return infos.ContainsKey(child);
        }

        public virtual void AddChild(Control child, ControlInfo info)
        {
            Register(child, info);
            Controls.Add(child);
        }

        /// <summary>Finds a control by name among the children and, below them, their own trees.</summary>
        public virtual Control FindChild(string name)
        {
            foreach (Control child in Controls)
            {
                if (child.Name == name)
                    return child;
                var container = child as ControlBase;
                if (container != null)
                {
                    Control found = container.FindChild(name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>Lays the children out again at the current size.</summary>
        public void ReLayout()
        {
            PerformLayout();
        }

        protected void SetControlPos(Control control, ControlInfo info, int x, int y, int width, int height)
        {
            PlaceControl(control, info, x, y, width, height);
        }

        /// <summary>
        /// Places a control in the box x, y, width, height: the margins are taken off the box, then
        /// a fixed Width/Height (ControlInfo) is aligned in what is left, a size of -1 stretches.
        /// Top and Left, when set, are offsets inside the box.
        /// </summary>
        internal static void PlaceControl(Control control, ControlInfo info, int x, int y, int width, int height)
        {
            x += info.LeftMargin;
            y += info.TopMargin;
            width -= info.LeftMargin + info.RightMargin;
            height -= info.TopMargin + info.BottomMargin;

            int w = info.Width >= 0 && info.HorizontalAlignment != HorizontalAlignment.Stretch ? Math.Min(info.Width, width) : width;
            int h = info.Height >= 0 && info.VerticalAlignment != VerticalAlignment.Stretch ? Math.Min(info.Height, height) : height;
            if (info.Width >= 0 && info.HorizontalAlignment == HorizontalAlignment.Stretch && info.Left >= 0) w = Math.Min(info.Width, width);
            if (info.Height >= 0 && info.VerticalAlignment == VerticalAlignment.Stretch && info.Top >= 0) h = Math.Min(info.Height, height);

            int left = x, top = y;
            if (info.Left >= 0) left = x + info.Left;
            else if (info.HorizontalAlignment == HorizontalAlignment.Center) left = x + (width - w) / 2;
            else if (info.HorizontalAlignment == HorizontalAlignment.Right) left = x + width - w;

            if (info.Top >= 0) top = y + info.Top;
            else if (info.VerticalAlignment == VerticalAlignment.Center) top = y + (height - h) / 2;
            else if (info.VerticalAlignment == VerticalAlignment.Bottom) top = y + height - h;

            control.SetBounds(left, top, Math.Max(0, w), Math.Max(0, h));
        }

        /// <summary>The short click made when a control is pressed.</summary>
        public static void DoClickSound()
        {
            if (ClickSoundEnabled)
            {
                System.Media.SystemSounds.Asterisk.Play();
            }
        }

        /// <summary>
        /// Creates the control an XML element names (a class of Zennetia.UI or of the context's
        /// assembly), sets its properties and its ControlInfo from the attributes, adds its child
        /// elements to it and adds it to the parent. The reader is left after the element.
        /// </summary>
        internal static Control s_CreateControl(ControlBase parent, XmlReader r, Control context, ControlInfo info)
        {
            Type type = FindControlType(r.LocalName, context);
            if (type == null)
            {
                throw new GBXMLException(string.Format("Unknown control '{0}'", r.LocalName));
            }
            var control = (Control)Activator.CreateInstance(type);

            if (r.MoveToFirstAttribute())
            {
                do
                {
                    if (!SetProperty(info, r.LocalName, r.Value) && !SetProperty(control, r.LocalName, r.Value))
                    {
                        throw new GBXMLException(string.Format("'{0}' has no property '{1}'", type.Name, r.LocalName));
                    }
                } while (r.MoveToNextAttribute());
                r.MoveToElement();
            }

            if (parent != null)
            {
                parent.AddChild(control, info);
            }

            if (r.IsEmptyElement)
            {
                r.Read();
                return control;
            }

            r.Read();
            while (r.MoveToContent() == XmlNodeType.Element)
            {
                var container = control as ControlBase;
                if (container == null)
                {
                    throw new GBXMLException(string.Format("'{0}' can't hold child controls", type.Name));
                }
                s_CreateControl(container, r, context, new ControlInfo());
            }
            r.ReadEndElement();
            return control;
        }

        private static Type FindControlType(string name, Control context)
        {
            Type type = typeof(ControlBase).Assembly.GetType("Zennetia.UI." + name, false, true);
            if (type == null && context != null)
            {
                foreach (Type candidate in context.GetType().Assembly.GetTypes())
                {
                    if (string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase))
                        return candidate;
                }
            }
            if (type == null)
            {
                type = typeof(Control).Assembly.GetType("System.Windows.Forms." + name, false, true);
            }
            return type != null && typeof(Control).IsAssignableFrom(type) ? type : null;
        }

        private static bool SetProperty(object target, string name, string text)
        {
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            object value;
            if (property.PropertyType == typeof(int[]) || property.PropertyType == typeof(double[]))
            {
                string[] parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (property.PropertyType == typeof(int[]))
                    value = Array.ConvertAll(parts, s => int.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
                else
                    value = Array.ConvertAll(parts, s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
            }
            property.SetValue(target, value, null);
            return true;
        }
    }

    /// <summary>
    /// How a control's box is drawn: RenderBox fills and outlines the rectangle for the state.
    /// </summary>
    public abstract class ControlStyle
    {
        public abstract void RenderBox(Graphics graphics, float x, float y, float width, float height, ControlStyleStatus status);

        protected static System.Drawing.Drawing2D.GraphicsPath RoundedRectangle(float x, float y, float width, float height, float radius)
        {
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            float d = Math.Max(1, Math.Min(radius * 2, Math.Min(width, height)));
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }

    /// <summary>A flat rounded box; pressed boxes are darker.</summary>
    public class FlatRoundControlStyle : ControlStyle
    {
        public Brush Background = new SolidBrush(Color.FromArgb(230, 230, 230));
        public Color PressedFill = Color.FromArgb(180, 180, 180);
        public Color Outline = Color.Gray;
        public int Radius = 6;

        public override void RenderBox(Graphics graphics, float x, float y, float width, float height, ControlStyleStatus status)
        {
            if (width <= 0 || height <= 0) return;
            using (var path = RoundedRectangle(x, y, width - 1, height - 1, Radius))
            using (var pressed = new SolidBrush(PressedFill))
            using (var pen = new Pen(Outline))
            {
                graphics.FillPath(status == ControlStyleStatus.Pressed ? pressed : Background, path);
                graphics.DrawPath(pen, path);
            }
        }
    }

    /// <summary>A glossy button: a vertical gradient with a light upper half, inverted when pressed.</summary>
    public class GelButtonControlStyle : ControlStyle
    {
        public Color Light = Color.FromArgb(200, 220, 255);
        public Color Dark = Color.FromArgb(40, 80, 160);
        public int Radius = 8;

        public override void RenderBox(Graphics graphics, float x, float y, float width, float height, ControlStyleStatus status)
        {
            if (width <= 0 || height <= 0) return;
            bool pressed = status == ControlStyleStatus.Pressed;
            var bounds = new RectangleF(x, y, width, height);
            using (var path = RoundedRectangle(x, y, width - 1, height - 1, Radius))
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, pressed ? Dark : Light, pressed ? Light : Dark, 90f))
            using (var pen = new Pen(Dark))
            {
                graphics.FillPath(brush, path);
                graphics.DrawPath(pen, path);
            }
            using (var gloss = new SolidBrush(Color.FromArgb(pressed ? 30 : 70, Color.White)))
            {
                graphics.FillRectangle(gloss, x + 2, y + 2, Math.Max(0, width - 4), Math.Max(0, height / 2 - 2));
            }
        }
    }
}

namespace Zennetia.UI
{
    /// <summary>A list entry of SmartListBox: its text, its value and where the filter matched.</summary>
    public class Pair
    {
        public string tag;
        public object value;
        public int FirstMatchCharIndex = -1;

        public Pair(string tag, object value)
        {
            this.tag = tag;
            this.value = value;
        }

        public override string ToString()
        {
            return tag;
        }
    }
}
