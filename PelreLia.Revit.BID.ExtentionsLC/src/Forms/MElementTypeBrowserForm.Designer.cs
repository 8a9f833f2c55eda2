namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    partial class MElementTypeBrowserForm
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.searchControl = new PelreLia.Revit.BID.ExtentionsLC.Forms.MElementTypeSearchControl1();
            this.SuspendLayout();
            // 
            // searchControl
            // 
            this.searchControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchControl.Name = "searchControl";
            this.searchControl.TabIndex = 2;
            // 
            // MElementTypeBrowserForm
            // 
            this.Controls.Add(this.searchControl);
            this.Name = "MElementTypeBrowserForm";
            this.Text = "Element Type Browser";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private PelreLia.Revit.BID.ExtentionsLC.Forms.MElementTypeSearchControl1 searchControl;
    }
}
