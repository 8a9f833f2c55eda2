namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    partial class SMParameterCollector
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
            this.listBoxAll = new System.Windows.Forms.ListBox();
            this.listBoxSelected = new System.Windows.Forms.ListBox();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.labelTolerance = new System.Windows.Forms.Label();
            this.tbTolerance = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.listBoxAll, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.flowLayoutPanelButtons, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.listBoxSelected, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.labelTolerance, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.tbTolerance, 2, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.TabIndex = 0;
            //
            // listBoxAll
            //
            this.listBoxAll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxAll.IntegralHeight = false;
            this.listBoxAll.Name = "listBoxAll";
            this.listBoxAll.TabIndex = 0;
            this.listBoxAll.DoubleClick += new System.EventHandler(this.buttonAdd_Click);
            //
            // flowLayoutPanelButtons
            //
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.Controls.Add(this.buttonAdd);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonRemove);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonUp);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonDown);
            this.flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            this.flowLayoutPanelButtons.TabIndex = 1;
            //
            // buttonAdd
            //
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(30, 23);
            this.buttonAdd.Text = ">";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            //
            // buttonRemove
            //
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(30, 23);
            this.buttonRemove.Text = "<";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            //
            // buttonUp
            //
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(30, 23);
            this.buttonUp.Text = "^";
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            //
            // buttonDown
            //
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(30, 23);
            this.buttonDown.Text = "v";
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            //
            // listBoxSelected
            //
            this.listBoxSelected.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxSelected.IntegralHeight = false;
            this.listBoxSelected.Name = "listBoxSelected";
            this.listBoxSelected.TabIndex = 2;
            this.listBoxSelected.DoubleClick += new System.EventHandler(this.buttonRemove_Click);
            //
            // labelTolerance
            //
            this.labelTolerance.AutoSize = true;
            this.labelTolerance.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelTolerance.Name = "labelTolerance";
            this.labelTolerance.Text = "Tolerance:";
            //
            // tbTolerance
            //
            this.tbTolerance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTolerance.Name = "tbTolerance";
            this.tbTolerance.TabIndex = 3;
            //
            // SMParameterCollector
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SMParameterCollector";
            this.Size = new System.Drawing.Size(400, 200);
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.ListBox listBoxAll;
        private System.Windows.Forms.ListBox listBoxSelected;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Label labelTolerance;
        public System.Windows.Forms.TextBox tbTolerance;
    }
}
