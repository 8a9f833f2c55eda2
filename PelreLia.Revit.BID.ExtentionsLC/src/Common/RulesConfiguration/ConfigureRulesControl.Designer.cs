namespace PelreLia.Revit.BID.ExtentionsLC.Common.RulesConfiguration
{
    partial class ConfigureRulesControl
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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.dgData = new System.Windows.Forms.DataGridView();
            this.ruleParameterSetControlMain = new PelreLia.Revit.BID.ExtentionsLC.Common.Forms.RuleParameterSetControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.dgData);
            this.splitContainer.Panel2.Controls.Add(this.ruleParameterSetControlMain);
            this.splitContainer.Size = new System.Drawing.Size(600, 450);
            this.splitContainer.SplitterDistance = 220;
            this.splitContainer.TabIndex = 0;
            // 
            // dgData
            // 
            this.dgData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgData.Name = "dgData";
            this.dgData.TabIndex = 0;
            this.dgData.SelectionChanged += new System.EventHandler(this.dgData_SelectionChanged);
            this.dgData.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgData_CellValueChanged);
            this.dgData.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgData_UserAddedRow);
            this.dgData.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgData_CellFormatting);
            this.dgData.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgData_CurrentCellDirtyStateChanged);
            // 
            // ruleParameterSetControlMain
            // 
            this.ruleParameterSetControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ruleParameterSetControlMain.Name = "ruleParameterSetControlMain";
            this.ruleParameterSetControlMain.TabIndex = 0;
            // 
            // ConfigureRulesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "ConfigureRulesControl";
            this.Size = new System.Drawing.Size(600, 450);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        public System.Windows.Forms.DataGridView dgData;
        public PelreLia.Revit.BID.ExtentionsLC.Common.Forms.RuleParameterSetControl ruleParameterSetControlMain;
    }
}
