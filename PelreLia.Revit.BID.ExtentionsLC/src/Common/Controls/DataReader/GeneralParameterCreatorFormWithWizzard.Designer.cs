namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    partial class GeneralParameterCreatorFormWithWizzard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataReader = new DataReaderControl();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCreateProjectParameters = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridViewFileList = new System.Windows.Forms.DataGridView();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPreviuos = new System.Windows.Forms.Button();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFileList)).BeginInit();
            this.SuspendLayout();
            // 
            // dataReader
            // 
            this.dataReader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataReader.bidBrowser.tableLayoutPanel4.Controls.Add(this.tableLayoutPanelOKCancel, 4, 0);
            this.dataReader.bidBrowser.tableLayoutPanelGrid.SetColumnSpan(this.dataReader.bidBrowser.dataGridView, 2);
            this.dataReader.Location = new System.Drawing.Point(0, -25);
            this.dataReader.Name = "dataReader";
            this.dataReader.Size = new System.Drawing.Size(920, 481);
            this.dataReader.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(321, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(407, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancel.ColumnCount = 5;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 4, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 3, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCreateProjectParameters, 2, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonNext, 1, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonPreviuos, 0, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(423, 421);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanel2";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(490, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 10;
            // 
            // buttonCreateProjectParameters
            // 
            this.buttonCreateProjectParameters.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCreateProjectParameters.AutoSize = true;
            this.buttonCreateProjectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCreateProjectParameters.Location = new System.Drawing.Point(175, 3);
            this.buttonCreateProjectParameters.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCreateProjectParameters.Name = "buttonCreateProjectParameters";
            this.buttonCreateProjectParameters.Size = new System.Drawing.Size(140, 23);
            this.buttonCreateProjectParameters.TabIndex = 2;
            this.buttonCreateProjectParameters.Text = "Create Project Parameters";
            this.buttonCreateProjectParameters.UseVisualStyleBackColor = true;
            this.buttonCreateProjectParameters.Click += new System.EventHandler(this.buttonCreateProjectParameters_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridViewFileList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataReader);
            this.splitContainer1.Size = new System.Drawing.Size(1150, 456);
            this.splitContainer1.SplitterDistance = 221;
            this.splitContainer1.TabIndex = 11;
            // 
            // dataGridViewFileList
            // 
            this.dataGridViewFileList.AllowUserToAddRows = false;
            this.dataGridViewFileList.AllowUserToDeleteRows = false;
            this.dataGridViewFileList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewFileList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewFileList.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewFileList.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewFileList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFileList.Location = new System.Drawing.Point(12, 37);
            this.dataGridViewFileList.MultiSelect = false;
            this.dataGridViewFileList.Name = "dataGridViewFileList";
            this.dataGridViewFileList.ReadOnly = true;
            this.dataGridViewFileList.RowHeadersVisible = false;
            this.dataGridViewFileList.Size = new System.Drawing.Size(206, 377);
            this.dataGridViewFileList.TabIndex = 0;
            this.dataGridViewFileList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewFileList.ColumnHeadersVisible = false;
            this.dataGridViewFileList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewFileList_CellClick);
            this.dataGridViewFileList.SelectionChanged += new System.EventHandler(this.dataGridViewFileList_SelectionChanged);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonNext.AutoSize = true;
            this.buttonNext.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonNext.Location = new System.Drawing.Point(89, 3);
            this.buttonNext.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(80, 23);
            this.buttonNext.TabIndex = 3;
            this.buttonNext.Text = "Next";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPreviuos
            // 
            this.buttonPreviuos.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonPreviuos.AutoSize = true;
            this.buttonPreviuos.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonPreviuos.Location = new System.Drawing.Point(3, 3);
            this.buttonPreviuos.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonPreviuos.Name = "buttonPreviuos";
            this.buttonPreviuos.Size = new System.Drawing.Size(80, 23);
            this.buttonPreviuos.TabIndex = 4;
            this.buttonPreviuos.Text = "Previous";
            this.buttonPreviuos.UseVisualStyleBackColor = true;
            this.buttonPreviuos.Click += new System.EventHandler(this.buttonPreviuos_Click);
            // 
            // GeneralParameterCreatorFormWithWizzard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1150, 456);
            this.Controls.Add(this.splitContainer1);
            this.Name = "GeneralParameterCreatorFormWithWizzard";
            this.ShowIcon = false;
            this.Text = "RoomsDataReaderForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataReaderForm_FormClosing);
            this.Load += new System.EventHandler(this.DataReaderForm_Load);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFileList)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        public DataReaderControl dataReader;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;
        private System.Windows.Forms.Button buttonCreateProjectParameters;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonPreviuos;
        private System.Windows.Forms.DataGridView dataGridViewFileList;
    }
}
