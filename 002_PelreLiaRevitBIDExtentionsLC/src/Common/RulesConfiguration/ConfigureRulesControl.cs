using System;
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
            if (Controller != null && e.RowIndex >= 0)
            {
                Controller.CellValueChanged(sender, e);
            }
        }

        /// <summary>
        /// A row the user starts in the grid gets the controller's defaults (key, parameter set).
        /// </summary>
        private void dgData_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (Controller != null && dgData.CurrentCell != null)
            {
                Controller.RowsAdded(sender, e);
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
