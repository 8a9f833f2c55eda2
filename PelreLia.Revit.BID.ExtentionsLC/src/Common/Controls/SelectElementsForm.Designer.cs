namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
#region

    partial class SelectElementsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonMoveUp;
        private System.Windows.Forms.Button buttonMoveDown;
        private System.Windows.Forms.Label labelAvailableParameters;
        private System.Windows.Forms.Label labelSelectedParameters;
        protected System.Windows.Forms.CheckBox checkBoxCommonParameters;
        public System.Windows.Forms.DataGridView dgAvailable;
        public System.Windows.Forms.DataGridView dgSelected;
        protected System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBoxFilterBy;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFilter;
        private System.Windows.Forms.Button buttonFilter;
        private System.Windows.Forms.TextBox textBoxFilter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        private void InitializeComponent() {
            tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            checkBoxCommonParameters = new System.Windows.Forms.CheckBox();
            groupBoxFilterBy = new System.Windows.Forms.GroupBox();
            tableLayoutPanelFilter = new System.Windows.Forms.TableLayoutPanel();
            buttonFilter = new System.Windows.Forms.Button();
            textBoxFilter = new System.Windows.Forms.TextBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            buttonMoveUp = new System.Windows.Forms.Button();
            buttonMoveDown = new System.Windows.Forms.Button();
            dgAvailable = new System.Windows.Forms.DataGridView();
            dgSelected = new System.Windows.Forms.DataGridView();
            labelAvailableParameters = new System.Windows.Forms.Label();
            labelSelectedParameters = new System.Windows.Forms.Label();
            buttonRemove = new System.Windows.Forms.Button();
            buttonAdd = new System.Windows.Forms.Button();
            tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBoxFilterBy.SuspendLayout();
            tableLayoutPanelFilter.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgAvailable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dgSelected)).BeginInit();
            tableLayoutPanel5.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanel4.AutoSize = true;
            tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel4.Controls.Add(buttonOK, 0, 0);
            tableLayoutPanel4.Controls.Add(buttonCancel, 1, 0);
            tableLayoutPanel4.Location = new System.Drawing.Point(134, 46);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new System.Drawing.Size(172, 29);
            tableLayoutPanel4.TabIndex = 4;
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonOK.Location = new System.Drawing.Point(3, 3);
            buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(80, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += btOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonCancel.Location = new System.Drawing.Point(89, 3);
            buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(80, 23);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += btCancel_Click;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel5, 2, 5);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 5);
            tableLayoutPanel1.Controls.Add(dgAvailable, 0, 1);
            tableLayoutPanel1.Controls.Add(dgSelected, 2, 1);
            tableLayoutPanel1.Controls.Add(labelAvailableParameters, 0, 0);
            tableLayoutPanel1.Controls.Add(labelSelectedParameters, 2, 0);
            tableLayoutPanel1.Controls.Add(buttonRemove, 1, 3);
            tableLayoutPanel1.Controls.Add(buttonAdd, 1, 2);
            tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(693, 497);
            tableLayoutPanel1.TabIndex = 5;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.AutoSize = true;
            tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(checkBoxCommonParameters, 0, 1);
            tableLayoutPanel3.Controls.Add(groupBoxFilterBy, 0, 0);
            tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel3.Location = new System.Drawing.Point(0, 419);
            tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Size = new System.Drawing.Size(308, 78);
            tableLayoutPanel3.TabIndex = 11;
            // 
            // checkBoxCommonParameters
            // 
            checkBoxCommonParameters.Anchor = System.Windows.Forms.AnchorStyles.Left;
            checkBoxCommonParameters.AutoSize = true;
            checkBoxCommonParameters.Location = new System.Drawing.Point(3, 57);
            checkBoxCommonParameters.Name = "checkBoxCommonParameters";
            checkBoxCommonParameters.Size = new System.Drawing.Size(122, 17);
            checkBoxCommonParameters.TabIndex = 10;
            checkBoxCommonParameters.Text = "Common parameters";
            checkBoxCommonParameters.UseVisualStyleBackColor = true;
            checkBoxCommonParameters.Click += cbCommon_Click;
            // 
            // groupBoxFilterBy
            // 
            groupBoxFilterBy.AutoSize = true;
            groupBoxFilterBy.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            groupBoxFilterBy.Controls.Add(tableLayoutPanelFilter);
            groupBoxFilterBy.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBoxFilterBy.Location = new System.Drawing.Point(3, 3);
            groupBoxFilterBy.Name = "groupBoxFilterBy";
            groupBoxFilterBy.Size = new System.Drawing.Size(302, 48);
            groupBoxFilterBy.TabIndex = 11;
            groupBoxFilterBy.TabStop = false;
            groupBoxFilterBy.Text = "Filter By:";
            // 
            // tableLayoutPanelFilter
            // 
            tableLayoutPanelFilter.AutoSize = true;
            tableLayoutPanelFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanelFilter.ColumnCount = 2;
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanelFilter.Controls.Add(buttonFilter, 1, 0);
            tableLayoutPanelFilter.Controls.Add(textBoxFilter, 0, 0);
            tableLayoutPanelFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelFilter.Location = new System.Drawing.Point(3, 16);
            tableLayoutPanelFilter.Name = "tableLayoutPanelFilter";
            tableLayoutPanelFilter.RowCount = 1;
            tableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelFilter.Size = new System.Drawing.Size(296, 29);
            tableLayoutPanelFilter.TabIndex = 0;
            // 
            // buttonFilter
            // 
            buttonFilter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            buttonFilter.AutoSize = true;
            buttonFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonFilter.Location = new System.Drawing.Point(213, 3);
            buttonFilter.MinimumSize = new System.Drawing.Size(80, 23);
            buttonFilter.Name = "buttonFilter";
            buttonFilter.Size = new System.Drawing.Size(80, 23);
            buttonFilter.TabIndex = 0;
            buttonFilter.Text = "Filter";
            buttonFilter.UseVisualStyleBackColor = true;
            buttonFilter.Click += buttonFilter_Click;
            // 
            // textBoxFilter
            // 
            textBoxFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            textBoxFilter.Location = new System.Drawing.Point(3, 3);
            textBoxFilter.Name = "textBoxFilter";
            textBoxFilter.Size = new System.Drawing.Size(204, 20);
            textBoxFilter.TabIndex = 1;
            textBoxFilter.KeyPress += textBoxFilter_KeyPress;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel2.Controls.Add(buttonMoveUp, 0, 0);
            tableLayoutPanel2.Controls.Add(buttonMoveDown, 1, 0);
            tableLayoutPanel2.Location = new System.Drawing.Point(68, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel2.Size = new System.Drawing.Size(172, 29);
            tableLayoutPanel2.TabIndex = 5;
            // 
            // buttonMoveUp
            // 
            buttonMoveUp.AutoSize = true;
            buttonMoveUp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonMoveUp.Location = new System.Drawing.Point(3, 3);
            buttonMoveUp.MinimumSize = new System.Drawing.Size(80, 0);
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.Size = new System.Drawing.Size(80, 23);
            buttonMoveUp.TabIndex = 4;
            buttonMoveUp.Text = "Move Up";
            buttonMoveUp.UseVisualStyleBackColor = true;
            buttonMoveUp.Click += btMoveUp_Click;
            // 
            // buttonMoveDown
            // 
            buttonMoveDown.AutoSize = true;
            buttonMoveDown.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonMoveDown.Location = new System.Drawing.Point(89, 3);
            buttonMoveDown.MinimumSize = new System.Drawing.Size(80, 0);
            buttonMoveDown.Name = "buttonMoveDown";
            buttonMoveDown.Size = new System.Drawing.Size(80, 23);
            buttonMoveDown.TabIndex = 5;
            buttonMoveDown.Text = "Move Down";
            buttonMoveDown.UseVisualStyleBackColor = true;
            buttonMoveDown.Click += btMoveDown_Click;
            // 
            // dgAvailable
            // 
            dgAvailable.AllowUserToAddRows = false;
            dgAvailable.AllowUserToDeleteRows = false;
            dgAvailable.AllowUserToResizeRows = false;
            dgAvailable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dgAvailable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dgAvailable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgAvailable.Location = new System.Drawing.Point(3, 16);
            dgAvailable.Name = "dgAvailable";
            dgAvailable.ReadOnly = true;
            dgAvailable.RowHeadersVisible = false;
            tableLayoutPanel1.SetRowSpan(dgAvailable, 4);
            dgAvailable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dgAvailable.Size = new System.Drawing.Size(302, 400);
            dgAvailable.TabIndex = 6;
            dgAvailable.CellDoubleClick += dgAvailable_CellDoubleClick;
            dgAvailable.CellFormatting += dgSelected_CellFormatting;
            // 
            // dgSelected
            // 
            dgSelected.AllowUserToAddRows = false;
            dgSelected.AllowUserToDeleteRows = false;
            dgSelected.AllowUserToResizeRows = false;
            dgSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dgSelected.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dgSelected.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgSelected.Location = new System.Drawing.Point(387, 16);
            dgSelected.Name = "dgSelected";
            dgSelected.ReadOnly = true;
            dgSelected.RowHeadersVisible = false;
            tableLayoutPanel1.SetRowSpan(dgSelected, 4);
            dgSelected.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dgSelected.Size = new System.Drawing.Size(303, 400);
            dgSelected.TabIndex = 7;
            dgSelected.CellBeginEdit += dgSelected_CellBeginEdit;
            dgSelected.CellDoubleClick += dgSelected_CellDoubleClick;
            dgSelected.CellEndEdit += dgSelected_CellEndEdit;
            dgSelected.CellFormatting += dgSelected_CellFormatting;
            dgSelected.SelectionChanged += dgSelected_SelectionChanged;
            // 
            // labelAvailableParameters
            // 
            labelAvailableParameters.AutoSize = true;
            labelAvailableParameters.Location = new System.Drawing.Point(3, 0);
            labelAvailableParameters.Name = "labelAvailableParameters";
            labelAvailableParameters.Size = new System.Drawing.Size(105, 13);
            labelAvailableParameters.TabIndex = 8;
            labelAvailableParameters.Text = "Available parameters";
            // 
            // labelSelectedParameters
            // 
            labelSelectedParameters.AutoSize = true;
            labelSelectedParameters.Location = new System.Drawing.Point(387, 0);
            labelSelectedParameters.Name = "labelSelectedParameters";
            labelSelectedParameters.Size = new System.Drawing.Size(105, 13);
            labelSelectedParameters.TabIndex = 9;
            labelSelectedParameters.Text = "Selected Parameters";
            // 
            // buttonRemove
            // 
            buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            buttonRemove.AutoSize = true;
            buttonRemove.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonRemove.Location = new System.Drawing.Point(311, 219);
            buttonRemove.MinimumSize = new System.Drawing.Size(70, 0);
            buttonRemove.Name = "buttonRemove";
            buttonRemove.Size = new System.Drawing.Size(70, 23);
            buttonRemove.TabIndex = 3;
            buttonRemove.Text = "Remove";
            buttonRemove.UseVisualStyleBackColor = true;
            buttonRemove.Click += btRemove_Click;
            // 
            // buttonAdd
            // 
            buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            buttonAdd.AutoSize = true;
            buttonAdd.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonAdd.Location = new System.Drawing.Point(311, 190);
            buttonAdd.MinimumSize = new System.Drawing.Size(70, 0);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new System.Drawing.Size(70, 23);
            buttonAdd.TabIndex = 2;
            buttonAdd.Text = "Add";
            buttonAdd.UseVisualStyleBackColor = true;
            buttonAdd.Click += btAdd_Click;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.AutoSize = true;
            tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel5.ColumnCount = 1;
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel5.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel5.Controls.Add(tableLayoutPanel4, 0, 1);
            tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel5.Location = new System.Drawing.Point(384, 419);
            tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 2;
            tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel5.Size = new System.Drawing.Size(309, 78);
            tableLayoutPanel5.TabIndex = 6;
            // 
            // SelectElementsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(717, 511);
            Controls.Add(tableLayoutPanel1);
            Name = "SelectElementsForm";
            ShowIcon = false;
            Text = "Select Parameters";
            FormClosing += SelectElementsForm_FormClosing;
            Load += SelectElementsForm_Load;
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            groupBoxFilterBy.ResumeLayout(false);
            groupBoxFilterBy.PerformLayout();
            tableLayoutPanelFilter.ResumeLayout(false);
            tableLayoutPanelFilter.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(dgAvailable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dgSelected)).EndInit();
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }

    #endregion
}
