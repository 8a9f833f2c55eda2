namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    partial class TableDataFormatForm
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
            this.labelHeaderType = new System.Windows.Forms.Label();
            this.labelTextType = new System.Windows.Forms.Label();
            this.labelFooterType = new System.Windows.Forms.Label();
            this.labelDraftingView = new System.Windows.Forms.Label();
            this.labelDraftingViewName = new System.Windows.Forms.Label();
            this.labelRowHeightFactor = new System.Windows.Forms.Label();
            this.labelRowsPerTable = new System.Windows.Forms.Label();
            this.comboBoxHeaderType = new System.Windows.Forms.ComboBox();
            this.comboBoxTextType = new System.Windows.Forms.ComboBox();
            this.comboBoxFooterType = new System.Windows.Forms.ComboBox();
            this.comboBoxDraftingView = new System.Windows.Forms.ComboBox();
            this.textBoxDraftingViewName = new System.Windows.Forms.TextBox();
            this.textBoxRowHeightFactor = new System.Windows.Forms.TextBox();
            this.numericUpDownRowsPerTable = new System.Windows.Forms.NumericUpDown();
            this.checkBoxWrap = new System.Windows.Forms.CheckBox();
            this.dataGridViewFormatting = new System.Windows.Forms.DataGridView();
            this.ColumnHeaderText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnAlignment = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnTextAlignment = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnWrapHeader = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnWrapText = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnTotal = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnHidden = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnRounding = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRowsPerTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFormatting)).BeginInit();
            this.SuspendLayout();
            // 
            // labelHeaderType
            // 
            this.labelHeaderType.AutoSize = true;
            this.labelHeaderType.Location = new System.Drawing.Point(12, 12);
            this.labelHeaderType.Name = "labelHeaderType";
            this.labelHeaderType.TabIndex = 0;
            this.labelHeaderType.Text = "Header text type";
            // 
            // labelTextType
            // 
            this.labelTextType.AutoSize = true;
            this.labelTextType.Location = new System.Drawing.Point(12, 39);
            this.labelTextType.Name = "labelTextType";
            this.labelTextType.TabIndex = 1;
            this.labelTextType.Text = "Text type";
            // 
            // labelFooterType
            // 
            this.labelFooterType.AutoSize = true;
            this.labelFooterType.Location = new System.Drawing.Point(12, 66);
            this.labelFooterType.Name = "labelFooterType";
            this.labelFooterType.TabIndex = 2;
            this.labelFooterType.Text = "Footer text type";
            // 
            // labelDraftingView
            // 
            this.labelDraftingView.AutoSize = true;
            this.labelDraftingView.Location = new System.Drawing.Point(12, 93);
            this.labelDraftingView.Name = "labelDraftingView";
            this.labelDraftingView.TabIndex = 3;
            this.labelDraftingView.Text = "Drafting view";
            // 
            // labelDraftingViewName
            // 
            this.labelDraftingViewName.AutoSize = true;
            this.labelDraftingViewName.Location = new System.Drawing.Point(12, 120);
            this.labelDraftingViewName.Name = "labelDraftingViewName";
            this.labelDraftingViewName.TabIndex = 4;
            this.labelDraftingViewName.Text = "New view name";
            // 
            // labelRowHeightFactor
            // 
            this.labelRowHeightFactor.AutoSize = true;
            this.labelRowHeightFactor.Location = new System.Drawing.Point(12, 147);
            this.labelRowHeightFactor.Name = "labelRowHeightFactor";
            this.labelRowHeightFactor.TabIndex = 5;
            this.labelRowHeightFactor.Text = "Row height factor";
            // 
            // labelRowsPerTable
            // 
            this.labelRowsPerTable.AutoSize = true;
            this.labelRowsPerTable.Location = new System.Drawing.Point(12, 174);
            this.labelRowsPerTable.Name = "labelRowsPerTable";
            this.labelRowsPerTable.TabIndex = 6;
            this.labelRowsPerTable.Text = "Rows per table";
            // 
            // comboBoxHeaderType
            // 
            this.comboBoxHeaderType.Location = new System.Drawing.Point(130, 9);
            this.comboBoxHeaderType.Name = "comboBoxHeaderType";
            this.comboBoxHeaderType.Size = new System.Drawing.Size(200, 21);
            this.comboBoxHeaderType.TabIndex = 7;
            this.comboBoxHeaderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // comboBoxTextType
            // 
            this.comboBoxTextType.Location = new System.Drawing.Point(130, 36);
            this.comboBoxTextType.Name = "comboBoxTextType";
            this.comboBoxTextType.Size = new System.Drawing.Size(200, 21);
            this.comboBoxTextType.TabIndex = 8;
            this.comboBoxTextType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // comboBoxFooterType
            // 
            this.comboBoxFooterType.Location = new System.Drawing.Point(130, 63);
            this.comboBoxFooterType.Name = "comboBoxFooterType";
            this.comboBoxFooterType.Size = new System.Drawing.Size(200, 21);
            this.comboBoxFooterType.TabIndex = 9;
            this.comboBoxFooterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // comboBoxDraftingView
            // 
            this.comboBoxDraftingView.Location = new System.Drawing.Point(130, 90);
            this.comboBoxDraftingView.Name = "comboBoxDraftingView";
            this.comboBoxDraftingView.Size = new System.Drawing.Size(200, 21);
            this.comboBoxDraftingView.TabIndex = 10;
            this.comboBoxDraftingView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // textBoxDraftingViewName
            // 
            this.textBoxDraftingViewName.Location = new System.Drawing.Point(130, 117);
            this.textBoxDraftingViewName.Name = "textBoxDraftingViewName";
            this.textBoxDraftingViewName.Size = new System.Drawing.Size(200, 21);
            this.textBoxDraftingViewName.TabIndex = 11;
            // 
            // textBoxRowHeightFactor
            // 
            this.textBoxRowHeightFactor.Location = new System.Drawing.Point(130, 144);
            this.textBoxRowHeightFactor.Name = "textBoxRowHeightFactor";
            this.textBoxRowHeightFactor.Size = new System.Drawing.Size(200, 21);
            this.textBoxRowHeightFactor.TabIndex = 12;
            // 
            // numericUpDownRowsPerTable
            // 
            this.numericUpDownRowsPerTable.Location = new System.Drawing.Point(130, 171);
            this.numericUpDownRowsPerTable.Name = "numericUpDownRowsPerTable";
            this.numericUpDownRowsPerTable.Size = new System.Drawing.Size(200, 21);
            this.numericUpDownRowsPerTable.TabIndex = 13;
            this.comboBoxDraftingView.SelectedIndexChanged += new System.EventHandler(this.comboBoxDraftingView_SelectedIndexChanged);
            this.textBoxRowHeightFactor.Text = "1.5";
            this.numericUpDownRowsPerTable.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            // 
            // checkBoxWrap
            // 
            this.checkBoxWrap.AutoSize = true;
            this.checkBoxWrap.Location = new System.Drawing.Point(350, 12);
            this.checkBoxWrap.Name = "checkBoxWrap";
            this.checkBoxWrap.TabIndex = 14;
            this.checkBoxWrap.Text = "Wrap";
            this.checkBoxWrap.UseVisualStyleBackColor = true;
            // 
            // dataGridViewFormatting
            // 
            this.dataGridViewFormatting.AllowUserToAddRows = false;
            this.dataGridViewFormatting.AllowUserToDeleteRows = false;
            this.dataGridViewFormatting.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewFormatting.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFormatting.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnHeaderText,
            this.ColumnAlignment,
            this.ColumnTextAlignment,
            this.ColumnWrapHeader,
            this.ColumnWrapText,
            this.ColumnTotal,
            this.ColumnHidden,
            this.ColumnRounding});
            this.dataGridViewFormatting.Location = new System.Drawing.Point(12, 201);
            this.dataGridViewFormatting.Name = "dataGridViewFormatting";
            this.dataGridViewFormatting.RowHeadersVisible = false;
            this.dataGridViewFormatting.Size = new System.Drawing.Size(600, 220);
            this.dataGridViewFormatting.TabIndex = 15;
            // 
            // ColumnHeaderText
            // 
            this.ColumnHeaderText.HeaderText = "Header";
            this.ColumnHeaderText.Name = "ColumnHeaderText";
            this.ColumnHeaderText.Width = 150;
            // 
            // ColumnAlignment
            // 
            this.ColumnAlignment.HeaderText = "Header Alignment";
            this.ColumnAlignment.Name = "ColumnAlignment";
            this.ColumnAlignment.Width = 80;
            this.ColumnAlignment.Items.AddRange(new object[] {
            "Left",
            "Center",
            "Right"});
            // 
            // ColumnTextAlignment
            // 
            this.ColumnTextAlignment.HeaderText = "Text Alignment";
            this.ColumnTextAlignment.Name = "ColumnTextAlignment";
            this.ColumnTextAlignment.Width = 80;
            this.ColumnTextAlignment.Items.AddRange(new object[] {
            "Left",
            "Center",
            "Right"});
            // 
            // ColumnWrapHeader
            // 
            this.ColumnWrapHeader.HeaderText = "Wrap Header";
            this.ColumnWrapHeader.Name = "ColumnWrapHeader";
            this.ColumnWrapHeader.Width = 50;
            // 
            // ColumnWrapText
            // 
            this.ColumnWrapText.HeaderText = "Wrap Text";
            this.ColumnWrapText.Name = "ColumnWrapText";
            this.ColumnWrapText.Width = 50;
            // 
            // ColumnTotal
            // 
            this.ColumnTotal.HeaderText = "Total";
            this.ColumnTotal.Name = "ColumnTotal";
            this.ColumnTotal.Width = 50;
            // 
            // ColumnHidden
            // 
            this.ColumnHidden.HeaderText = "Hidden";
            this.ColumnHidden.Name = "ColumnHidden";
            this.ColumnHidden.Width = 50;
            // 
            // ColumnRounding
            // 
            this.ColumnRounding.HeaderText = "Rounding";
            this.ColumnRounding.Name = "ColumnRounding";
            this.ColumnRounding.Width = 60;
            this.ColumnRounding.ValueType = typeof(int);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(456, 430);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 16;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(537, 430);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 17;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // TableDataFormatForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(624, 465);
            this.Controls.Add(this.labelHeaderType);
            this.Controls.Add(this.labelTextType);
            this.Controls.Add(this.labelFooterType);
            this.Controls.Add(this.labelDraftingView);
            this.Controls.Add(this.labelDraftingViewName);
            this.Controls.Add(this.labelRowHeightFactor);
            this.Controls.Add(this.labelRowsPerTable);
            this.Controls.Add(this.comboBoxHeaderType);
            this.Controls.Add(this.comboBoxTextType);
            this.Controls.Add(this.comboBoxFooterType);
            this.Controls.Add(this.comboBoxDraftingView);
            this.Controls.Add(this.textBoxDraftingViewName);
            this.Controls.Add(this.textBoxRowHeightFactor);
            this.Controls.Add(this.numericUpDownRowsPerTable);
            this.Controls.Add(this.checkBoxWrap);
            this.Controls.Add(this.dataGridViewFormatting);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "TableDataFormatForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Draw Table";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRowsPerTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFormatting)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelHeaderType;
        private System.Windows.Forms.Label labelTextType;
        private System.Windows.Forms.Label labelFooterType;
        private System.Windows.Forms.Label labelDraftingView;
        private System.Windows.Forms.Label labelDraftingViewName;
        private System.Windows.Forms.Label labelRowHeightFactor;
        private System.Windows.Forms.Label labelRowsPerTable;
        private System.Windows.Forms.ComboBox comboBoxHeaderType;
        private System.Windows.Forms.ComboBox comboBoxTextType;
        private System.Windows.Forms.ComboBox comboBoxFooterType;
        private System.Windows.Forms.ComboBox comboBoxDraftingView;
        private System.Windows.Forms.TextBox textBoxDraftingViewName;
        private System.Windows.Forms.TextBox textBoxRowHeightFactor;
        private System.Windows.Forms.NumericUpDown numericUpDownRowsPerTable;
        private System.Windows.Forms.CheckBox checkBoxWrap;
        private System.Windows.Forms.DataGridView dataGridViewFormatting;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnHeaderText;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnAlignment;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnTextAlignment;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnWrapHeader;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnWrapText;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnTotal;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnHidden;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnRounding;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
