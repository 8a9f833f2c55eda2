namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DefineConnections
{
    partial class DefineConnectionsForm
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
            this.labelAccordingTo = new System.Windows.Forms.Label();
            this.cbAccordingTo = new System.Windows.Forms.ComboBox();
            this.checkBoxGoodCooperation = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // labelAccordingTo
            //
            this.labelAccordingTo.AutoSize = true;
            this.labelAccordingTo.Location = new System.Drawing.Point(12, 15);
            this.labelAccordingTo.Name = "labelAccordingTo";
            this.labelAccordingTo.Text = "According to:";
            //
            // cbAccordingTo
            //
            this.cbAccordingTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAccordingTo.Location = new System.Drawing.Point(100, 12);
            this.cbAccordingTo.Name = "cbAccordingTo";
            this.cbAccordingTo.Size = new System.Drawing.Size(170, 21);
            this.cbAccordingTo.TabIndex = 0;
            //
            // checkBoxGoodCooperation
            //
            this.checkBoxGoodCooperation.AutoSize = true;
            this.checkBoxGoodCooperation.Location = new System.Drawing.Point(15, 45);
            this.checkBoxGoodCooperation.Name = "checkBoxGoodCooperation";
            this.checkBoxGoodCooperation.TabIndex = 1;
            this.checkBoxGoodCooperation.Text = "Good cooperation of beam and slab";
            //
            // buttonOK
            //
            this.buttonOK.Location = new System.Drawing.Point(114, 75);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.Location = new System.Drawing.Point(195, 75);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // DefineConnectionsForm
            //
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 110);
            this.Controls.Add(this.labelAccordingTo);
            this.Controls.Add(this.cbAccordingTo);
            this.Controls.Add(this.checkBoxGoodCooperation);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineConnectionsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Define Connections";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelAccordingTo;
        public System.Windows.Forms.ComboBox cbAccordingTo;
        public System.Windows.Forms.CheckBox checkBoxGoodCooperation;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
