using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    partial class RuleParameterSetControl1
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelParameterSet = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxGroupImage = new System.Windows.Forms.PictureBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.pictureBoxVisualization = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxData = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelParameterSet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).BeginInit();
            this.tableLayoutPanelMain.SuspendLayout();
            this.groupBoxData.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelParameterSet
            // 
            this.tableLayoutPanelParameterSet.ColumnCount = 3;
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxGroupImage, 0, 0);
            this.tableLayoutPanelParameterSet.Controls.Add(this.dataGrid, 1, 0);
            this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxVisualization, 2, 0);
            this.tableLayoutPanelParameterSet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelParameterSet.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelParameterSet.Name = "tableLayoutPanelParameterSet";
            this.tableLayoutPanelParameterSet.RowCount = 1;
            this.tableLayoutPanelParameterSet.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelParameterSet.Size = new System.Drawing.Size(525, 183);
            this.tableLayoutPanelParameterSet.TabIndex = 0;
            // 
            // pictureBoxGroupImage
            // 
            this.pictureBoxGroupImage.BackColor = System.Drawing.Color.White;
            this.pictureBoxGroupImage.Image = global::PelreLia.Revit.BID.ExtentionsLC.Properties.Resources._Blank128;
            this.pictureBoxGroupImage.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxGroupImage.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxGroupImage.Name = "pictureBoxGroupImage";
            this.pictureBoxGroupImage.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxGroupImage.TabIndex = 3;
            this.pictureBoxGroupImage.TabStop = false;
            this.pictureBoxGroupImage.Click += new System.EventHandler(this.pictureBoxGroupImage_Click);
            this.pictureBoxGroupImage.DoubleClick += new System.EventHandler(this.PictureBoxGroupImage_DoubleClick);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Location = new System.Drawing.Point(88, 3);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(349, 177);
            this.dataGrid.TabIndex = 4;
            this.dataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellClick);
            this.dataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGrid_CellValidating);
            this.dataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellValueChanged);
            this.dataGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGrid_CurrentCellDirtyStateChanged);
            this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
            this.dataGrid.SelectionChanged += new System.EventHandler(this.dataGrid_SelectionChanged);
            // 
            // pictureBoxVisualization
            // 
            this.pictureBoxVisualization.BackColor = System.Drawing.Color.White;
            this.pictureBoxVisualization.Image = global::PelreLia.Revit.BID.ExtentionsLC.Properties.Resources._Blank128;
            this.pictureBoxVisualization.Location = new System.Drawing.Point(440, 0);
            this.pictureBoxVisualization.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxVisualization.Name = "pictureBoxVisualization";
            this.pictureBoxVisualization.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxVisualization.TabIndex = 5;
            this.pictureBoxVisualization.TabStop = false;
            this.pictureBoxVisualization.Visible = false;
            this.pictureBoxVisualization.DoubleClick += new System.EventHandler(this.pictureBoxVisualization_DoubleClick);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelParameterSet, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(531, 189);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // groupBoxData
            // 
            this.groupBoxData.Controls.Add(this.tableLayoutPanelMain);
            this.groupBoxData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxData.Location = new System.Drawing.Point(0, 0);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Size = new System.Drawing.Size(537, 208);
            this.groupBoxData.TabIndex = 1;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "groupBoxData";
            // 
            // RuleParameterSetControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBoxData);
            this.Name = "RuleParameterSetControl";
            this.Size = new System.Drawing.Size(537, 208);
            this.tableLayoutPanelParameterSet.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).EndInit();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.groupBoxData.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel tableLayoutPanelParameterSet;
        internal PictureBox pictureBoxGroupImage;
        private TableLayoutPanel tableLayoutPanelMain;
        public DataGridView dataGrid;
        private GroupBox groupBoxData;
        internal PictureBox pictureBoxVisualization;
    }
    public partial class RuleParameterSetControl1 : UserControl
    {
        public RuleParameterSetControl1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Набор правил
        /// </summary>
        RuleParameterSet _parameterSet;
        /// <summary>
        /// таблица данных для представления в форме
        /// </summary>
        DataTable _data;


        internal void Init(RuleParameterSet parameterSet)
        {
            _parameterSet = parameterSet;
            this.groupBoxData.Text = parameterSet.Caption;

            _data = _parameterSet.ToDataTable(null);
            this.dataGrid.DataSource = _data;

            this.dataGrid.Columns["Name"].Visible = false;
            this.dataGrid.Columns["Name"].ReadOnly = true;

            this.dataGrid.Columns["RuleParameter"].Visible = false;
            this.dataGrid.Columns["RuleParameter"].ReadOnly = true;

            this.dataGrid.Columns["Caption"].ReadOnly = true;
            this.dataGrid.Columns["Value"].ReadOnly = false;
            this.dataGrid.ColumnHeadersVisible = false;
            this.dataGrid.RowHeadersVisible = false;

            if (_parameterSet.CaptionWidth>10)
                this.dataGrid.Columns["Caption"].Width = _parameterSet.CaptionWidth;
            if (_parameterSet.ValueWidth>10)
                this.dataGrid.Columns["Value"].Width  = _parameterSet.ValueWidth;

            if (_parameterSet.Resource == null)
            {
                this.dataGrid.Width += this.pictureBoxGroupImage.Width;
                this.pictureBoxGroupImage.Visible = false;
            }
            else
            {
                this.pictureBoxGroupImage.Image = _parameterSet.Resource.GetImageDefault();
            }

            if (_parameterSet.VisualisationSize == null)
            {
                this.dataGrid.Width += this.pictureBoxVisualization.Width;
                this.pictureBoxVisualization.Visible = false;
            }
            else
            {
                this.pictureBoxVisualization.Visible = true;
                var w =this.pictureBoxVisualization.Width;
                this.pictureBoxVisualization.Size = new Size(_parameterSet.VisualisationSize.Width, _parameterSet.VisualisationSize.Height);
                this.dataGrid.Width += w - this.pictureBoxVisualization.Width;

            }



        }

        private void PictureBoxGroupImage_DoubleClick(object sender, EventArgs e)
        {
            var v = _parameterSet.GetPictureSort();

            var frm = new FormShowImages(_parameterSet.Resource.Resource, this.pictureBoxGroupImage.Size,_parameterSet .Resource .Value,_showText,v );
            frm.Text = this.FindForm().Text;


            frm.Width = 552;
            frm.Height = 434;

            frm.ShowDialog();

            if (frm.DialogResult == DialogResult.OK)
            {
                _parameterSet.Resource.Value =  frm.ListViewImages.SelectedItems[0].ImageKey;
                this.pictureBoxGroupImage.Image = frm.GetImage();
            }
        }



        /// <summary>
        /// Загружена форма
        /// </summary>
        protected bool _isLoaded = false;
        protected bool _showText;

        /// <summary>
        /// установим источники данных
        /// </summary>
        public void SetData()
        {
            if (dataGrid.Rows.Count > 0)
            {
                try
                {
                    dataGrid.CurrentCell = dataGrid.Rows[0].Cells["Value"];
                }
                catch { }
            }

            for (var i = 0; i <= _parameterSet.RuleParameters.Count - 1; i++)
            {
                if (_parameterSet.RuleParameters[i].DataType.Equals(typeof(Boolean)))
                {
                    dataGrid.Rows[i].Cells["Value"] = new DataGridViewCheckBoxCell();

                    continue;
                }

                if (_parameterSet.RuleParameters[i].KeyValues != null && _parameterSet.RuleParameters[i].KeyValues.Count > 0)
                {
                    var dgvCell = dataGrid.Rows[i].Cells["Value"];
                    _parameterSet.RuleParameters[i].SetDataSource(ref dgvCell);
                    dataGrid.Rows[i].Cells["Value"] = dgvCell;
                    continue;
                }
                if (_parameterSet.RuleParameters[i].DataSource != null)
                {
                    var dgvCell = dataGrid.Rows[i].Cells["Value"];
                    _parameterSet.RuleParameters[i].SetDataSource1(ref dgvCell);
                    dataGrid.Rows[i].Cells["Value"] = dgvCell;

                    try
                    {
                        var value = _parameterSet.RuleParameters[i].DataSource.GetValueByDisplayName();
                        if (!String.IsNullOrEmpty(value))
                            dataGrid.Rows[i].Cells["Value"].Value = value;
                        else
                        {
                            if (dataGrid.Rows[i].Cells["Value"].Value is DBNull)
                                dataGrid.Rows[i].Cells["Value"].Value = _parameterSet.RuleParameters[i].DataSource.DataTable.DefaultView[0][_parameterSet.RuleParameters[i].DataSource.ValueName];
                        }
                    }
                    catch
                    {

                    }

                }

            }
            _isLoaded = true;
        }

        public DataGridViewCellValidatingEventHandler ExternalCellValidating;
        public EventHandler ExternalVisualizationDoubleClick;


        private void pictureBoxGroupImage_Click(object sender, EventArgs e)
        {

        }

        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            FormsUtilities.DataGridViewComboBox_CellClick(sender, e);
        }


        private void dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_isLoaded)
            {
                if (ExternalCellValidating != null) ExternalCellValidating(sender, e);
            }
        }

        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            RefreshVisualisation();
        }

        private void RefreshVisualisation()
        {
            try
            {
                if (_parameterSet.VisualisationSize != null)
                {
                    var rp = dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (rp != null)
                    {

                        var ss = rp.GetValueObject(dataGrid.CurrentCell.OwningRow.Cells["Value"].Value.ToString()) as ElementType;

                        if (ss != null)
                        {
                            var s = _parameterSet.GetSize();
                            var b = ss.GetPreviewImage(s);
                            pictureBoxVisualization.Image = b;
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RefreshVisualisation()  ", ex, this);

            }
        }

        private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (dataGrid.IsCurrentCellDirty) dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            catch
            {

            }
        }

        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            RefreshVisualisation();

        }

        private void pictureBoxVisualization_DoubleClick(object sender, EventArgs e)
        {
            if (ExternalVisualizationDoubleClick != null) ExternalVisualizationDoubleClick(sender, e);

        }

    }
}
