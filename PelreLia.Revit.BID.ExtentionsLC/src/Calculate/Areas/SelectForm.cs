using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas
{
    /// <summary>
    /// Lets the user pick rows of one table of a data set. The rows already held by the selection
    /// table (same data set) start selected; OK replaces the selection table's rows with copies of
    /// the picked rows.
    /// </summary>
    public partial class SelectForm : Form
    {
        private DataSet _dataSet;
        private string _tableName;
        private string _selectedTableName;

        /// <summary>
        /// The columns shown (all when null), with their header texts in VisibleColumnsHeaders.
        /// </summary>
        public string[] VisibleColumns { get; set; }
        public string[] VisibleColumnsHeaders { get; set; }

        public DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get { return dataGridView.AutoSizeColumnsMode; }
            set { dataGridView.AutoSizeColumnsMode = value; }
        }

        public SelectForm(ref DataSet dataSet, string tableName, string selectedTableName)
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
            _dataSet = dataSet;
            _tableName = tableName;
            _selectedTableName = selectedTableName;
            if (!_dataSet.Tables.Contains(_selectedTableName))
            {
                DataTable selected = _dataSet.Tables[_tableName].Clone();
                selected.TableName = _selectedTableName;
                _dataSet.Tables.Add(selected);
            }
            dataGridView.DataSource = _dataSet.Tables[_tableName];
        }

        /// <summary>
        /// Hides the Select All and Select None buttons.
        /// </summary>
        public void HidePanelMove()
        {
            panelMove.Visible = false;
        }

        private static bool SameRow(DataRow a, DataRow b)
        {
            return a.Table.Columns.Cast<DataColumn>().All(c => !b.Table.Columns.Contains(c.ColumnName) || Equals(a[c], b[c.ColumnName]));
        }

        private void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (VisibleColumns != null)
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    int index = Array.IndexOf(VisibleColumns, column.DataPropertyName);
                    column.Visible = index >= 0;
                    if (index >= 0 && VisibleColumnsHeaders != null && index < VisibleColumnsHeaders.Length)
                        column.HeaderText = VisibleColumnsHeaders[index];
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Selected once the grid is on screen, since showing it selects its current (first)
            // row.
            DataTable selected = _dataSet.Tables[_selectedTableName];
            dataGridView.ClearSelection();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
                if (selected.Rows.Cast<DataRow>().Any(s => SameRow(dataRow, s)))
                    row.Selected = true;
            }
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            dataGridView.SelectAll();
        }

        private void buttonSelectNone_Click(object sender, EventArgs e)
        {
            dataGridView.ClearSelection();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DataTable selected = _dataSet.Tables[_selectedTableName];
            selected.Rows.Clear();
            foreach (DataGridViewRow row in dataGridView.Rows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
            {
                if (row.Selected)
                    selected.ImportRow(((DataRowView)row.DataBoundItem).Row);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
