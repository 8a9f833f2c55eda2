namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    partial class DataReaderControl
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
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSaveView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpenTemplateDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.bidBrowser = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.BidBrowser();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip
            //
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile});
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.TabIndex = 0;
            //
            // menuItemFile
            //
            this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemOpen,
            this.menuItemAdd,
            this.menuItemSave,
            this.menuItemSaveView,
            this.menuItemOpenTemplateDirectory});
            this.menuItemFile.Name = "menuItemFile";
            this.menuItemFile.Text = "File";
            //
            // menuItemOpen
            //
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Text = "Open...";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            //
            // menuItemAdd
            //
            this.menuItemAdd.Name = "menuItemAdd";
            this.menuItemAdd.Text = "Add...";
            this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);
            //
            // menuItemSave
            //
            this.menuItemSave.Name = "menuItemSave";
            this.menuItemSave.Text = "Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            //
            // menuItemSaveView
            //
            this.menuItemSaveView.Name = "menuItemSaveView";
            this.menuItemSaveView.Text = "Save View As...";
            this.menuItemSaveView.Click += new System.EventHandler(this.menuItemSaveView_Click);
            //
            // menuItemOpenTemplateDirectory
            //
            this.menuItemOpenTemplateDirectory.Name = "menuItemOpenTemplateDirectory";
            this.menuItemOpenTemplateDirectory.Text = "Open Template Directory";
            this.menuItemOpenTemplateDirectory.Click += new System.EventHandler(this.menuItemOpenTemplateDirectory_Click);
            //
            // bidBrowser
            //
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.TabIndex = 1;
            //
            // DataReaderControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bidBrowser);
            this.Controls.Add(this.menuStrip);
            this.Name = "DataReaderControl";
            this.Size = new System.Drawing.Size(800, 450);
            this.Load += new System.EventHandler(this.DataReaderControl_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuItemFile;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
        public System.Windows.Forms.ToolStripMenuItem menuItemAdd;
        public System.Windows.Forms.ToolStripMenuItem menuItemSave;
        public System.Windows.Forms.ToolStripMenuItem menuItemSaveView;
        public System.Windows.Forms.ToolStripMenuItem menuItemOpenTemplateDirectory;
        public PelreLia.Revit.BID.ExtentionsLC.Common.Controls.BidBrowser bidBrowser;
    }
}
