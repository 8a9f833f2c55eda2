namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    partial class CategoryBrowserForm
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
            this.categoryBrowserControl = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.CategoryBrowserControl1();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.buttonTypeNameConfiguration = new System.Windows.Forms.Button();
            this.checkBoxKeepOldDimensions = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // categoryBrowserControl
            // 
            this.categoryBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.categoryBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.categoryBrowserControl.Name = "categoryBrowserControl";
            this.categoryBrowserControl.Size = new System.Drawing.Size(684, 427);
            this.categoryBrowserControl.TabIndex = 0;
            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.Controls.Add(this.buttonClose);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonOK);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonEditFamily);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonTypeNameConfiguration);
            this.flowLayoutPanelButtons.Controls.Add(this.checkBoxKeepOldDimensions);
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
            // buttonTypeNameConfiguration
            // 
            this.buttonTypeNameConfiguration.AutoSize = true;
            this.buttonTypeNameConfiguration.Name = "buttonTypeNameConfiguration";
            this.buttonTypeNameConfiguration.Size = new System.Drawing.Size(75, 23);
            this.buttonTypeNameConfiguration.TabIndex = 1;
            this.buttonTypeNameConfiguration.Text = "Type Naming...";
            this.buttonTypeNameConfiguration.UseVisualStyleBackColor = true;
            this.buttonTypeNameConfiguration.Visible = false;
            this.buttonTypeNameConfiguration.Click += new System.EventHandler(this.buttonTypeNameConfiguration_Click);
            // 
            // checkBoxKeepOldDimensions
            // 
            this.checkBoxKeepOldDimensions.AutoSize = true;
            this.checkBoxKeepOldDimensions.Checked = true;
            this.checkBoxKeepOldDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeepOldDimensions.Name = "checkBoxKeepOldDimensions";
            this.checkBoxKeepOldDimensions.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.checkBoxKeepOldDimensions.TabIndex = 0;
            this.checkBoxKeepOldDimensions.Text = "Keep old dimensions";
            this.checkBoxKeepOldDimensions.UseVisualStyleBackColor = true;
            // 
            // CategoryBrowserForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(684, 461);
            this.Controls.Add(this.categoryBrowserControl);
            this.Controls.Add(this.flowLayoutPanelButtons);
            this.MinimizeBox = false;
            this.Name = "CategoryBrowserForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Family Browser";
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.flowLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private PelreLia.Revit.BID.ExtentionsLC.Common.Controls.CategoryBrowserControl1 categoryBrowserControl;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonEditFamily;
        private System.Windows.Forms.Button buttonTypeNameConfiguration;
        private System.Windows.Forms.CheckBox checkBoxKeepOldDimensions;
    }
}
