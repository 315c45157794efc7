using System.Drawing;
using System.Windows.Forms;
using Xunit;
using Zennetia.UI;

namespace Zennetia.Tests
{
    public class UITests
    {
        [Fact]
        public void XmlLayoutIsShownWithEachControlInItsSplit()
        {
            using (var form = new Form { ClientSize = new Size(400, 200) })
            {
                var panel = (Zennetia.UI.Panel)XmlLoader.CreateLayout(
                    "<Panel Splits=\"0.25,-1\"><Label Name=\"info\" Split=\"1\" Text=\"hello\" TopMargin=\"10\" /></Panel>", form);
                panel.Bounds = new Rectangle(0, 0, 400, 200);
                form.Controls.Add(panel);
                form.Show();
                Application.DoEvents();

                Control label = panel.FindChild("info");
                Assert.Equal("hello", label.Text);
                Assert.True(label.Visible);
                // The first split takes a quarter of the width, the expander the rest; the margin is kept free.
                Assert.Equal(new Rectangle(100, 10, 300, 190), label.Bounds);
            }
        }

        [Fact]
        public void AnAutoFilteredListWithNoFilterTextShowsEveryEntryAdded()
        {
            using (var list = new SmartListBox { AutoFilter = true })
            {
                list.AddItem("Paris", 1);
                list.AddItem("Lyon, Rhone", 2);
                Assert.Equal(2, list.Count);
                list.HilightText = "ly";
                Assert.Equal(1, list.Count);
            }
        }

        [Fact]
        public void ACustomIconIsNumberedAfterTheBuiltInIcons()
        {
            // Built-in icons are numbers 0 to 259.
            using (var icon = new Bitmap(15, 15))
                Assert.InRange(Zennetia.SyraLor.ImageUtils.IconCache.LoadIcon(icon), 260, int.MaxValue);
        }
    }
}
