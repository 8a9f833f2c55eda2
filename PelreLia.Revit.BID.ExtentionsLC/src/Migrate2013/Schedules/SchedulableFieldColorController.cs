/*
 * Builds a WinForms check box and reports each change of its checked state to a callback passed to
 * the constructor. RefreshControls adds the box made by InitCheckBox to the last column of row
 * zero of the given table. OnCheckChanged stores the state in a static field, so each newly built
 * box starts with the last recorded value.
 */
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules
{
    public class SchedulableFieldColorController
    {
        
        #region Private Data

        private static bool _isChecked = false;

        private CheckBox cbColorSchedulableFields;

        private System.Action<bool> onCheckChenged;
        #endregion

        #region Constructor

        public SchedulableFieldColorController(System.Action<bool> onCheckChenged)
        {
            this.onCheckChenged = onCheckChenged;
        }
        #endregion

        #region Methods
        
        public void RefreshControls(TableLayoutPanel hostControl)
        {
            hostControl.Controls.Add(InitCheckBox(), hostControl.ColumnCount - 1, 0);
        }

        public CheckBox InitCheckBox()
        {
            cbColorSchedulableFields = new CheckBox();
            cbColorSchedulableFields.Name = "checkBoxScheduleColors";
            cbColorSchedulableFields.Text = Localization.GetString("checkBoxScheduleColors");
            cbColorSchedulableFields.AutoSize = true;
            cbColorSchedulableFields.Anchor = System.Windows.Forms.AnchorStyles.Left;

            cbColorSchedulableFields.CheckedChanged += new System.EventHandler(OnCheckChanged);
            // Checked is set after the handler is attached, so restoring true (a change from the
            // default false) raises CheckedChanged and the callback receives it.
            cbColorSchedulableFields.Checked = _isChecked;

            return cbColorSchedulableFields;
        }
        

        public void OnCheckChanged(object sender, System.EventArgs e)
        {
            if (null != onCheckChenged)
            {
                // The state is stored only when a callback exists; with a null callback, changes
                // are neither recorded nor reported.
                _isChecked = cbColorSchedulableFields.Checked;
                onCheckChenged(cbColorSchedulableFields.Checked);
            }
        }

        #endregion
    }
}
