/*
 * Moves rows between the two grids' tables and filters the available grid by a search text. Add
 * and Remove copy a row into the other table and delete it from its own. If a filter is in effect,
 * they then apply it again with the stored _filterString, so rows that come back stay hidden when
 * they don't match. Filter state lives in _filterString and _filtered, which
 * FilterAvailableElements sets and clears.
 */
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
#region

    public partial class SelectElementsForm
    {
        private void AddAvailableParameterToSelectedParameters(object sender, System.EventArgs e) {
            try {
                // Walks the selected rows from last to first. Each row is copied into selected by
                // column name and then deleted from available. Any failure ends the loop silently.
                for (var i = dgAvailable.SelectedRows.Count - 1; i >= 0; i--) {
                    var selectedRow = dgAvailable.SelectedRows[i];
                    var row1 = ((System.Data.DataRowView)selectedRow.DataBoundItem).Row;
                    System.Data.DataRow row2 = selected.NewRow();
                    InitRowData(ref row2, ref row1);
                    selected.Rows.Add(row2);
                    row1.Delete();
                }
                dgSelected_SelectionChanged(sender, e);
                dgAvailable.Focus();

                if (_filtered && !string.IsNullOrWhiteSpace(_filterString)) {
                    FilterAvailableElements(_filterString);
                }
            } catch {
            }
        }

        private void RemoveParameterFromSelectedParameters() {
            try {
                foreach (System.Windows.Forms.DataGridViewRow dg in dgSelected.SelectedRows) {
                    var row1 = ((System.Data.DataRowView)dg.DataBoundItem).Row;
                    // A removed row goes back to available only when the full list is shown, or
                    // when its Name is a common parameter key. Either way it is deleted from
                    // selected, so the left grid matches the current checkbox view.
                    if (!checkBoxCommonParameters.Checked || commonParameters.Keys.Contains((string)row1["Name"])) {
                        var row2 = available.NewRow();
                        InitRowData(ref row2, ref row1);
                        available.Rows.Add(row2);
                    }
                    row1.Delete();
                }
                dgAvailable.Focus();

                if (_filtered && !string.IsNullOrWhiteSpace(_filterString)) {
                    FilterAvailableElements(_filterString);
                }
            } catch {
            }
        }

        private void textBoxFilter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
            // Pressing Enter (Keys.Return) in the text box has the same effect as the Filter
            // button.
            if (dgAvailable.Rows is not null && e.KeyChar == (char)System.Windows.Forms.Keys.Return) {
                FilterAvailableElements();
            }
        }

        private void buttonFilter_Click(object sender, System.EventArgs e) {
            if (dgAvailable.Rows is not null) {
                FilterAvailableElements();
            }
        }

        /// <summary>
        /// When filter is empty, the text comes from textBoxFilter, and a blank box clears the
        /// filter. A non-empty argument only skips that step, and the stored _filterString is used.
        /// Matching is a case-insensitive substring test on the hidden Name column, not on
        /// Description. For example, "wid" matches "Width". Binding is suspended because a row at
        /// the currency manager's current position cannot be hidden.
        /// </summary>
        private void FilterAvailableElements(string filter = "") {
            try {
                var currencyManager = (System.Windows.Forms.CurrencyManager)BindingContext[dgAvailable.DataSource];
                currencyManager.SuspendBinding();
                var resetSearch = false;

                if (string.IsNullOrWhiteSpace(filter)) {
                    if (string.IsNullOrWhiteSpace(textBoxFilter.Text)) {
                        resetSearch = true;
                    } else {
                        _filterString = textBoxFilter.Text.ToLower();
                    }
                }

                foreach (System.Windows.Forms.DataGridViewRow row in dgAvailable.Rows) {
                    if (resetSearch) {
                        row.Visible = true;
                        _filtered = false;
                        _filterString = string.Empty;

                    } else if (row.Cells["Name"].Value.ToString().ToLower().Contains(_filterString)) {
                        row.Visible = true;
                        _filtered = true;
                    } else {
                        row.Visible = false;
                        _filtered = true;
                    }
                }
                currencyManager.ResumeBinding();
            } catch {

            }
        }
    }

    #endregion
}
