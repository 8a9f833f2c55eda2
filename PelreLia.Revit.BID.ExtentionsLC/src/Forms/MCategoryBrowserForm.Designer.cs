namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    partial class MCategoryBrowserForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.elementTypeBrowserControl = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.MElementTypeBrowserControl1();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.checkBoxKeepOldDimensions = new System.Windows.Forms.CheckBox();
            this.comboBoxDocuments = new System.Windows.Forms.ComboBox();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementTypeBrowserControl
            // 
            this.elementTypeBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementTypeBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.elementTypeBrowserControl.Name = "elementTypeBrowserControl";
            this.elementTypeBrowserControl.Size = new System.Drawing.Size(684, 427);
            this.elementTypeBrowserControl.TabIndex = 0;
            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.Controls.Add(this.buttonClose);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonOK);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonEditFamily);
            this.flowLayoutPanelButtons.Controls.Add(this.checkBoxKeepOldDimensions);
            this.flowLayoutPanelButtons.Controls.Add(this.comboBoxDocuments);
            this.flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanelButtons.Location = new System.Drawing.Point(0, 427);
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            this.flowLayoutPanelButtons.Size = new System.Drawing.Size(684, 34);
            this.flowLayoutPanelButtons.TabIndex = 1;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 4;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonEditFamily
            // 
            this.buttonEditFamily.AutoSize = true;
            this.buttonEditFamily.Name = "buttonEditFamily";
            this.buttonEditFamily.Size = new System.Drawing.Size(75, 23);
            this.buttonEditFamily.TabIndex = 2;
            this.buttonEditFamily.Text = "Edit Family";
            this.buttonEditFamily.UseVisualStyleBackColor = true;
            this.buttonEditFamily.Click += new System.EventHandler(this.buttonEditFamily_Click);
            // 
            // checkBoxKeepOldDimensions
            // 
            this.checkBoxKeepOldDimensions.AutoSize = true;
            this.checkBoxKeepOldDimensions.Checked = true;
            this.checkBoxKeepOldDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeepOldDimensions.Name = "checkBoxKeepOldDimensions";
            this.checkBoxKeepOldDimensions.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.checkBoxKeepOldDimensions.TabIndex = 1;
            this.checkBoxKeepOldDimensions.Text = "Keep old dimensions";
            this.checkBoxKeepOldDimensions.UseVisualStyleBackColor = true;
            // 
            // comboBoxDocuments
            // 
            this.comboBoxDocuments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDocuments.Name = "comboBoxDocuments";
            this.comboBoxDocuments.Size = new System.Drawing.Size(220, 21);
            this.comboBoxDocuments.TabIndex = 0;
            this.comboBoxDocuments.Visible = false;
            this.comboBoxDocuments.SelectionChangeCommitted += new System.EventHandler(this.comboBoxDocuments_SelectionChangeCommitted);
            // 
            // MCategoryBrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 461);
            this.Controls.Add(this.elementTypeBrowserControl);
            this.Controls.Add(this.flowLayoutPanelButtons);
            this.MinimizeBox = false;
            this.Name = "MCategoryBrowserForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Family Browser";
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.flowLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        protected PelreLia.Revit.BID.ExtentionsLC.Common.Controls.MElementTypeBrowserControl1 elementTypeBrowserControl;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonEditFamily;
        private System.Windows.Forms.CheckBox checkBoxKeepOldDimensions;
        private System.Windows.Forms.ComboBox comboBoxDocuments;
    }
}
