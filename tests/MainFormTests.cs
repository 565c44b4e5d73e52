/*
 * Checks that MainForm takes its bounds, title and topmost flag from a FormParameter, and what it
 * falls back to when given only the HTML.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace XmlToHtmlReader.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void WindowIsPlacedAndNamedFromTheParameters()
        {
            using (var form = new MainForm("<html></html>", new FormParameter { Title = "Fattura", TopMost = true, XStart = 100, XEnd = 900, YStart = 50, YEnd = 600 }))
            {
                form.Show();
                // The start and end coordinates become the corners, so width is 900 - 100 = 800
                // and height is 600 - 50 = 550.
                Assert.Equal(new Rectangle(100, 50, 800, 550), form.Bounds);
                Assert.Equal("Fattura", form.Text);
                Assert.True(form.TopMost);
            }

            using (var form = new MainForm("<html></html>"))
            {
                form.Show();
                var area = Screen.PrimaryScreen.WorkingArea;
                // Without parameters the window spans the primary screen's working area, pushed 15
                // pixels down from the top and shortened by the same amount.
                Assert.Equal(new Rectangle(0, 15, area.Width, area.Height - 15), form.Bounds);
                Assert.Equal("XmlViewer", form.Text);
                Assert.False(form.TopMost);
            }
        }
    }
}
