using System;
using System.Data;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.RulesConfiguration
{
    /// <summary>
    /// The rules grid (dgData) above the parameters of the selected rule
    /// (ruleParameterSetControlMain). The grid's selection and value changes go to the
    /// controller that filled it (RuleParameterConfigurationController.Init sets Controller).
    /// </summary>
    public partial class ConfigureRulesControl : UserControl
    {
        public RuleParameterConfigurationController Controller;

        public ConfigureRulesControl()
        {
            InitializeComponent();
        }

        private void dgData_SelectionChanged(object sender, EventArgs e)
        {
            if (Controller != null && dgData.CurrentCell != null)
            {
                Controller.SelectionChanged(sender, e);
            }
        }

        private void dgData_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Mono's combo box cell keeps the chosen item's text (at first the text of an item
            // before its names are set): the cell keeps the item's id instead, as .NET's does.
            DataGridViewComboBoxCell cell = e.RowIndex >= 0 ? dgData[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell : null;
            if (cell != null && cell.Value is string)
            {
                ComboBox editor = dgData.EditingControl as ComboBox;
                DataRowView item = FindItem(cell, cell.DisplayMember, cell.Value) ?? (editor != null ? editor.SelectedItem as DataRowView : null);
                cell.Value = item != null ? item[cell.ValueMember] : null;
                return;
            }

            if (Controller != null && e.RowIndex >= 0)
            {
                Controller.CellValueChanged(sender, e);
            }
        }

        /// <summary>
        /// A combo box cell shows the name of the id it holds (Mono's shows the id itself).
        /// </summary>
        private void dgData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridViewComboBoxCell cell = e.RowIndex >= 0 ? dgData[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell : null;
            DataRowView item = cell != null ? FindItem(cell, cell.ValueMember, e.Value) : null;
            if (item != null)
            {
                e.Value = item[cell.DisplayMember];
                e.FormattingApplied = true;
            }
        }

        private static DataRowView FindItem(DataGridViewComboBoxCell cell, string member, object value)
        {
            DataView items = cell.DataSource as DataView;
            if (items != null && value != null && !string.IsNullOrEmpty(member))
            {
                foreach (DataRowView item in items)
                {
                    if (item[member].Equals(value))
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// A row the user starts in the grid gets the controller's defaults (key, parameter set).
        /// The event's row is the new row below it.
        /// </summary>
        private void dgData_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (Controller != null && e.Row.Index > 0)
            {
                Controller.RowsAdded(sender, new DataGridViewRowsAddedEventArgs(e.Row.Index, 1));
            }
        }

        /// <summary>
        /// Commits combo box and check box edits at once, so CellValueChanged follows the choice.
        /// </summary>
        private void dgData_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgData.IsCurrentCellDirty && (dgData.CurrentCell is DataGridViewComboBoxCell || dgData.CurrentCell is DataGridViewCheckBoxCell))
            {
                dgData.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
