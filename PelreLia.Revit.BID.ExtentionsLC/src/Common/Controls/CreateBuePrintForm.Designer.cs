namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    partial class CreateBuePrintForm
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
            this.labelTitleBlock = new System.Windows.Forms.Label();
            this.comboBoxTitleBlock = new System.Windows.Forms.ComboBox();
            this.labelScale = new System.Windows.Forms.Label();
            this.textBoxScale = new System.Windows.Forms.TextBox();
            this.labelSheetName = new System.Windows.Forms.Label();
            this.textBoxSheetName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTitleBlock
            // 
            this.labelTitleBlock.AutoSize = true;
            this.labelTitleBlock.Location = new System.Drawing.Point(12, 15);
            this.labelTitleBlock.Name = "labelTitleBlock";
            this.labelTitleBlock.TabIndex = 0;
            this.labelTitleBlock.Text = "Title block";
            // 
            // comboBoxTitleBlock
            // 
            this.comboBoxTitleBlock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTitleBlock.Location = new System.Drawing.Point(100, 12);
            this.comboBoxTitleBlock.Name = "comboBoxTitleBlock";
            this.comboBoxTitleBlock.Size = new System.Drawing.Size(240, 21);
            this.comboBoxTitleBlock.TabIndex = 1;
            // 
            // labelScale
            // 
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new System.Drawing.Point(12, 42);
            this.labelScale.Name = "labelScale";
            this.labelScale.TabIndex = 2;
            this.labelScale.Text = "Scale 1:";
            // 
            // textBoxScale
            // 
            this.textBoxScale.Location = new System.Drawing.Point(100, 39);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new System.Drawing.Size(80, 20);
            this.textBoxScale.TabIndex = 3;
            this.textBoxScale.Text = "50";
            // 
            // labelSheetName
            // 
            this.labelSheetName.AutoSize = true;
            this.labelSheetName.Location = new System.Drawing.Point(12, 68);
            this.labelSheetName.Name = "labelSheetName";
            this.labelSheetName.TabIndex = 4;
            this.labelSheetName.Text = "Sheet name";
            // 
            // textBoxSheetName
            // 
            this.textBoxSheetName.Location = new System.Drawing.Point(100, 65);
            this.textBoxSheetName.Name = "textBoxSheetName";
            this.textBoxSheetName.Size = new System.Drawing.Size(240, 20);
            this.textBoxSheetName.TabIndex = 5;
            this.textBoxSheetName.Text = "Blueprint";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(184, 98);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(265, 98);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // CreateBuePrintForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(352, 133);
            this.Controls.Add(this.labelTitleBlock);
            this.Controls.Add(this.comboBoxTitleBlock);
            this.Controls.Add(this.labelScale);
            this.Controls.Add(this.textBoxScale);
            this.Controls.Add(this.labelSheetName);
            this.Controls.Add(this.textBoxSheetName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateBuePrintForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create Blueprint";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelTitleBlock;
        private System.Windows.Forms.ComboBox comboBoxTitleBlock;
        private System.Windows.Forms.Label labelScale;
        private System.Windows.Forms.TextBox textBoxScale;
        private System.Windows.Forms.Label labelSheetName;
        private System.Windows.Forms.TextBox textBoxSheetName;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
