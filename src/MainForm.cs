/*
 * Shows one rendered HTML string in a docked web browser and offers print preview and print menu
 * commands. The window's title, top-most flag and screen rectangle come from FormParameter. The
 * HTML is stored at construction and only loaded into the browser when the form loads, after the
 * window has been placed and sized.
 */
using System;
using System.Windows.Forms;

namespace XmlToHtmlReader
{
    public partial class MainForm : Form
    {
        const int MarginTopPx = 15;
        public string Html { get; protected set; }
        readonly FormParameter _parameter;

        public MainForm(string html, FormParameter parameter = null)
        {
            Html = html;
            // A null parameter becomes an empty FormParameter, so Load can read its properties
            // without null checks.
            _parameter = parameter ?? new FormParameter();
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            Text = _parameter.Title ?? Text;
            TopMost = _parameter.TopMost;

            // With no y_start the window starts 15 pixels below the top of the screen.
            this.Location = new System.Drawing.Point(_parameter.XStart ?? 0, _parameter.YStart ?? MarginTopPx);

            var actuallyWidth = _parameter.XEnd ?? Screen.PrimaryScreen.WorkingArea.Width;
            var actuallyHeight = _parameter.YEnd ?? Screen.PrimaryScreen.WorkingArea.Height;

            // XEnd and YEnd are absolute screen coordinates, so subtracting the start gives the
            // size. For example, x_start 100 with no x_end on a 1920-pixel working area gives a
            // width of 1820.
            actuallyWidth -= Location.X;
            actuallyHeight -= Location.Y;

            this.Width = actuallyWidth;
            this.Height = actuallyHeight;

            MainBrowser.DocumentText = Html;
        }

        #region EventHandler

        private void anteprimaDiStampaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainBrowser.ShowPrintPreviewDialog();
        }

        private void stampaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainBrowser.ShowPrintDialog();
        }

        #endregion
    }

    /// <summary>
    /// Its only constructor is private, so no code outside this class can create an instance.
    /// </summary>
    internal class NeverThrownException : Exception
    {
        NeverThrownException()
        {
        }
    }
}
