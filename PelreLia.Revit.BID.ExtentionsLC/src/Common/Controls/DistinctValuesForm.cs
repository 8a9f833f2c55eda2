using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Shows the distinct values of some columns (one grid column each) and lets the user pick
    /// values; the picked cells are in SelectedCells after OK.
    /// </summary>
    public partial class DistinctValuesForm : Form
    {
        public DistinctValuesForm(DataTable distinctValues)
            : this(distinctValues, null)
        {
        }

        /// <summary>
        /// headerTextByColumnName gives the header of each column shown; columns not in it keep
        /// their name.
        /// </summary>
        public DistinctValuesForm(DataTable distinctValues, Dictionary<string, string> headerTextByColumnName)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            dataGridView.DataSource = distinctValues;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                string header;
                if (headerTextByColumnName != null && headerTextByColumnName.TryGetValue(column.Name, out header))
                {
                    column.HeaderText = header;
                }
            }
        }

        public DataGridViewSelectedCellCollection SelectedCells
        {
            get { return dataGridView.SelectedCells; }
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
