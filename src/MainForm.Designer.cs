namespace XmlToHtmlReader
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.MainBrowser = new System.Windows.Forms.WebBrowser();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.anteprimaDiStampaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stampaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainBrowser
            // 
            this.MainBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainBrowser.Location = new System.Drawing.Point(0, 24);
            this.MainBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.MainBrowser.Name = "MainBrowser";
            this.MainBrowser.Size = new System.Drawing.Size(728, 432);
            this.MainBrowser.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.anteprimaDiStampaToolStripMenuItem,
            this.stampaToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(728, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // anteprimaDiStampaToolStripMenuItem
            // 
            this.anteprimaDiStampaToolStripMenuItem.Name = "anteprimaDiStampaToolStripMenuItem";
            this.anteprimaDiStampaToolStripMenuItem.Size = new System.Drawing.Size(139, 20);
            this.anteprimaDiStampaToolStripMenuItem.Text = "Anteprima di stampa...";
            this.anteprimaDiStampaToolStripMenuItem.Click += new System.EventHandler(this.anteprimaDiStampaToolStripMenuItem_Click);
            // 
            // stampaToolStripMenuItem
            // 
            this.stampaToolStripMenuItem.Name = "stampaToolStripMenuItem";
            this.stampaToolStripMenuItem.Size = new System.Drawing.Size(68, 20);
            this.stampaToolStripMenuItem.Text = "Stampa...";
            this.stampaToolStripMenuItem.Click += new System.EventHandler(this.stampaToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(728, 456);
            this.Controls.Add(this.MainBrowser);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.Text = "XmlViewer";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.WebBrowser MainBrowser;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem anteprimaDiStampaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stampaToolStripMenuItem;
    }
}
