namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Forms
{
    partial class FormSDConfig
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
            this.LabelParameter = new System.Windows.Forms.Label();
            this.LabelParameterValue = new System.Windows.Forms.Label();
            this.LabelElements = new System.Windows.Forms.Label();
            this.LabelElementsValue = new System.Windows.Forms.Label();
            this.LabelMarkLeft = new System.Windows.Forms.Label();
            this.TextBoxMarkLeft = new System.Windows.Forms.TextBox();
            this.LabelMarkRight = new System.Windows.Forms.Label();
            this.TextBoxMarkRight = new System.Windows.Forms.TextBox();
            this.CheckBoxInversed = new System.Windows.Forms.CheckBox();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // LabelParameter
            //
            this.LabelParameter.AutoSize = true;
            this.LabelParameter.Location = new System.Drawing.Point(12, 15);
            this.LabelParameter.Name = "LabelParameter";
            this.LabelParameter.Text = "Parameter:";
            //
            // LabelParameterValue
            //
            this.LabelParameterValue.AutoSize = true;
            this.LabelParameterValue.Location = new System.Drawing.Point(120, 15);
            this.LabelParameterValue.Name = "LabelParameterValue";
            //
            // LabelElements
            //
            this.LabelElements.AutoSize = true;
            this.LabelElements.Location = new System.Drawing.Point(12, 38);
            this.LabelElements.Name = "LabelElements";
            this.LabelElements.Text = "Elements:";
            //
            // LabelElementsValue
            //
            this.LabelElementsValue.AutoSize = true;
            this.LabelElementsValue.Location = new System.Drawing.Point(120, 38);
            this.LabelElementsValue.Name = "LabelElementsValue";
            //
            // LabelMarkLeft
            //
            this.LabelMarkLeft.AutoSize = true;
            this.LabelMarkLeft.Location = new System.Drawing.Point(12, 67);
            this.LabelMarkLeft.Name = "LabelMarkLeft";
            this.LabelMarkLeft.Text = "Left:";
            //
            // TextBoxMarkLeft
            //
            this.TextBoxMarkLeft.Location = new System.Drawing.Point(120, 64);
            this.TextBoxMarkLeft.Name = "TextBoxMarkLeft";
            this.TextBoxMarkLeft.Size = new System.Drawing.Size(200, 20);
            this.TextBoxMarkLeft.TabIndex = 0;
            //
            // LabelMarkRight
            //
            this.LabelMarkRight.AutoSize = true;
            this.LabelMarkRight.Location = new System.Drawing.Point(12, 93);
            this.LabelMarkRight.Name = "LabelMarkRight";
            this.LabelMarkRight.Text = "Right:";
            //
            // TextBoxMarkRight
            //
            this.TextBoxMarkRight.Location = new System.Drawing.Point(120, 90);
            this.TextBoxMarkRight.Name = "TextBoxMarkRight";
            this.TextBoxMarkRight.Size = new System.Drawing.Size(200, 20);
            this.TextBoxMarkRight.TabIndex = 1;
            //
            // CheckBoxInversed
            //
            this.CheckBoxInversed.AutoSize = true;
            this.CheckBoxInversed.Location = new System.Drawing.Point(15, 118);
            this.CheckBoxInversed.Name = "CheckBoxInversed";
            this.CheckBoxInversed.TabIndex = 2;
            this.CheckBoxInversed.Text = "Inversed";
            //
            // ButtonOK
            //
            this.ButtonOK.Location = new System.Drawing.Point(164, 148);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(75, 23);
            this.ButtonOK.TabIndex = 3;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            //
            // ButtonCancel
            //
            this.ButtonCancel.Location = new System.Drawing.Point(245, 148);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 4;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            //
            // FormSDConfig
            //
            this.AcceptButton = this.ButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(334, 183);
            this.Controls.Add(this.LabelParameter);
            this.Controls.Add(this.LabelParameterValue);
            this.Controls.Add(this.LabelElements);
            this.Controls.Add(this.LabelElementsValue);
            this.Controls.Add(this.LabelMarkLeft);
            this.Controls.Add(this.TextBoxMarkLeft);
            this.Controls.Add(this.LabelMarkRight);
            this.Controls.Add(this.TextBoxMarkRight);
            this.Controls.Add(this.CheckBoxInversed);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.ButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSDConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Swing Direction";
            this.Load += new System.EventHandler(this.FormSDConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label LabelParameter;
        private System.Windows.Forms.Label LabelParameterValue;
        private System.Windows.Forms.Label LabelElements;
        private System.Windows.Forms.Label LabelElementsValue;
        public System.Windows.Forms.Label LabelMarkLeft;
        private System.Windows.Forms.TextBox TextBoxMarkLeft;
        public System.Windows.Forms.Label LabelMarkRight;
        private System.Windows.Forms.TextBox TextBoxMarkRight;
        private System.Windows.Forms.CheckBox CheckBoxInversed;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Button ButtonCancel;
    }
}
