namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    partial class SMMarkConfigurator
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
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelParameter = new System.Windows.Forms.Label();
            this.labelParameterValue = new System.Windows.Forms.Label();
            this.dataGridViewParts = new System.Windows.Forms.DataGridView();
            this.ColumnPrefix = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnParameter = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnSuffix = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSpaces = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnStartNr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLetters = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParts)).BeginInit();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.labelParameter, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.labelParameterValue, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.dataGridViewParts, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.flowLayoutPanelButtons, 0, 2);
            this.tableLayoutPanel.SetColumnSpan(this.dataGridViewParts, 2);
            this.tableLayoutPanel.SetColumnSpan(this.flowLayoutPanelButtons, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            //
            // labelParameter
            //
            this.labelParameter.AutoSize = true;
            this.labelParameter.Name = "labelParameter";
            this.labelParameter.Text = "Parameter:";
            //
            // labelParameterValue
            //
            this.labelParameterValue.AutoSize = true;
            this.labelParameterValue.Name = "labelParameterValue";
            //
            // dataGridViewParts
            //
            this.dataGridViewParts.AllowUserToAddRows = false;
            this.dataGridViewParts.AllowUserToDeleteRows = false;
            this.dataGridViewParts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewParts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnPrefix,
            this.ColumnParameter,
            this.ColumnSuffix,
            this.ColumnSpaces,
            this.ColumnStartNr,
            this.ColumnLetters});
            this.dataGridViewParts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewParts.Name = "dataGridViewParts";
            this.dataGridViewParts.RowHeadersVisible = false;
            this.dataGridViewParts.TabIndex = 0;
            this.dataGridViewParts.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewParts_CellValueChanged);
            this.dataGridViewParts.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewParts_CurrentCellDirtyStateChanged);
            //
            // columns
            //
            this.ColumnPrefix.HeaderText = "Prefix";
            this.ColumnPrefix.Name = "ColumnPrefix";
            this.ColumnParameter.HeaderText = "Parameter";
            this.ColumnParameter.Name = "ColumnParameter";
            this.ColumnSuffix.HeaderText = "Suffix";
            this.ColumnSuffix.Name = "ColumnSuffix";
            this.ColumnSpaces.HeaderText = "Digits";
            this.ColumnSpaces.Name = "ColumnSpaces";
            this.ColumnStartNr.HeaderText = "Start";
            this.ColumnStartNr.Name = "ColumnStartNr";
            this.ColumnLetters.HeaderText = "Letters";
            this.ColumnLetters.Name = "ColumnLetters";
            //
            // flowLayoutPanelButtons
            //
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.Controls.Add(this.buttonAdd);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonRemove);
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            //
            // buttonAdd
            //
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Text = "Add";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            //
            // buttonRemove
            //
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            //
            // SMMarkConfigurator
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SMMarkConfigurator";
            this.Size = new System.Drawing.Size(400, 200);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParts)).EndInit();
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label labelParameter;
        private System.Windows.Forms.Label labelParameterValue;
        private System.Windows.Forms.DataGridView dataGridViewParts;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPrefix;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnParameter;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnSuffix;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnSpaces;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStartNr;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnLetters;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
    }
}
