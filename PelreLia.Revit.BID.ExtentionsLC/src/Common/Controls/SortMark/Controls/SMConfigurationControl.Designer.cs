namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    partial class SMConfigurationControl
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
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.comboBoxConfigurations = new System.Windows.Forms.ComboBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.buttonRename = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // flowLayoutPanel
            //
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Controls.Add(this.comboBoxConfigurations);
            this.flowLayoutPanel.Controls.Add(this.buttonSave);
            this.flowLayoutPanel.Controls.Add(this.buttonSaveAs);
            this.flowLayoutPanel.Controls.Add(this.buttonRename);
            this.flowLayoutPanel.Controls.Add(this.buttonDelete);
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.WrapContents = false;
            //
            // comboBoxConfigurations
            //
            this.comboBoxConfigurations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConfigurations.Name = "comboBoxConfigurations";
            this.comboBoxConfigurations.Size = new System.Drawing.Size(200, 21);
            this.comboBoxConfigurations.TabIndex = 0;
            //
            // buttonSave
            //
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(70, 23);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "Save";
            //
            // buttonSaveAs
            //
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(70, 23);
            this.buttonSaveAs.TabIndex = 2;
            this.buttonSaveAs.Text = "Save As";
            //
            // buttonRename
            //
            this.buttonRename.Name = "buttonRename";
            this.buttonRename.Size = new System.Drawing.Size(70, 23);
            this.buttonRename.TabIndex = 3;
            this.buttonRename.Text = "Rename";
            //
            // buttonDelete
            //
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(70, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            //
            // SMConfigurationControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "SMConfigurationControl";
            this.flowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        public System.Windows.Forms.ComboBox comboBoxConfigurations;
        public System.Windows.Forms.Button buttonSave;
        public System.Windows.Forms.Button buttonSaveAs;
        public System.Windows.Forms.Button buttonRename;
        public System.Windows.Forms.Button buttonDelete;
    }
}
