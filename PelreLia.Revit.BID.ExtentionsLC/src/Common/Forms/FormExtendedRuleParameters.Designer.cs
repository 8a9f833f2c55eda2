namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    partial class FormExtendedRuleParameters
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
            this.ruleParameterSetControl = new PelreLia.Revit.BID.ExtentionsLC.Common.Forms.RuleParameterSetControl();
            this.panelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonPickElement = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // ruleParameterSetControl
            // 
            this.ruleParameterSetControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ruleParameterSetControl.Name = "ruleParameterSetControl";
            this.ruleParameterSetControl.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.AutoSize = true;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Controls.Add(this.buttonApply);
            this.panelButtons.Controls.Add(this.buttonPickElement);
            this.panelButtons.Controls.Add(this.buttonAdjustView);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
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
            // buttonApply
            // 
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 2;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonPickElement
            // 
            this.buttonPickElement.AutoSize = true;
            this.buttonPickElement.Name = "buttonPickElement";
            this.buttonPickElement.TabIndex = 1;
            this.buttonPickElement.Text = "Pick Wall";
            this.buttonPickElement.UseVisualStyleBackColor = true;
            this.buttonPickElement.Click += new System.EventHandler(this.buttonPickElement_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // FormExtendedRuleParameters
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(460, 380);
            this.Controls.Add(this.ruleParameterSetControl);
            this.Controls.Add(this.panelButtons);
            this.MinimizeBox = false;
            this.Name = "FormExtendedRuleParameters";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.FormExtendedRuleParameters_Load);
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public PelreLia.Revit.BID.ExtentionsLC.Common.Forms.RuleParameterSetControl ruleParameterSetControl;
        private System.Windows.Forms.FlowLayoutPanel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        public System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button buttonPickElement;
        private System.Windows.Forms.Button buttonAdjustView;
    }
}
