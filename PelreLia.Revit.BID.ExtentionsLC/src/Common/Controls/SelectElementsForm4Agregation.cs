/*
 * Adds a boolean Total column to the selected-parameters grid and replaces the add, remove,
 * reorder and edit handlers. The constructor stores the element table, then InitSelectElementsForm
 * adds the column, rebinds the grid and uses the element table's column types to decide, row by
 * row, whether Total can be edited. Edits and additions write the Total flag into each parameter's
 * KeyValueList. The move handlers rebuild table rows one step up or down and reselect them,
 * relying on grid row order matching the selected table's row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class SelectElementsForm4Agregation : SelectElementsForm
    {
        /// <summary>
        /// Element table, looked up by parameter name, whose column data types decide which
        /// parameters may be totalled.
        /// </summary>
        DataTable _allElements;
        public SelectElementsForm4Agregation(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selectedParameters, ref DataTable allElements)
            : base(allParameters, commonParameters, selectedParameters)
        {
            // Widens the form for the extra column. _allElements must be set before
            // InitSelectElementsForm runs, because that method reads its column types.
            Width = Width + 100;
            _allElements = allElements;
            InitSelectElementsForm(this);
        }

        /// <summary>
        /// Allowed only when something is selected and no selected row is already first, so the
        /// whole block shifts together.
        /// </summary>
        protected override bool CanMoveUp()
        {
            List<DataGridViewRow> selectedRows = GetSelectedRows();
            if (selectedRows.Count == 0)
                return false;
            foreach (DataGridViewRow row in selectedRows)
            {
                if (row.Index == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Mirror of CanMoveUp: blocked when nothing is selected or any selected row is the last
        /// one.
        /// </summary>
        protected override bool CanMoveDown()
        {
            List<DataGridViewRow> selectedRows = GetSelectedRows();
            if (selectedRows.Count == 0)
                return false;
            foreach (DataGridViewRow row in selectedRows)
            {
                if (row.Index == dgSelected.RowCount - 1)
                    return false;
            }
            return true;
        }

        protected override void btMoveDown_Click(object sender, EventArgs e)
        {
            if (!CanMoveDown()) return;
            List<DataGridViewRow> selectedRows = GetSelectedRows();
            // min is the topmost selected index, used to scroll the block into view.
            // GetSelectedRows has no fixed order, so the whole list is searched.
            int min = selectedRows[0].Index;
            for (var i = 0; i < selectedRows.Count; i++)
            {
                var row = selectedRows[i];
                if (min > row.Index) min = row.Index;
            }
            List<int> indexList = new List<int>();
            foreach (DataGridViewRow row in selectedRows)
                indexList.Add(row.Index);
            // Bottom-up order keeps rows from overwriting each other: with rows 2 and 3 selected,
            // row 3 goes to 4, then row 2 goes to 3. Each row is copied column by column, the old
            // row is deleted and the copy is inserted one place lower.
            foreach (int rowIndex in indexList.OrderByDescending(x => x))
            {
                DataRow newRow = selected.Rows[rowIndex];
                DataRow tempRow = selected.NewRow();
                foreach (DataColumn column in newRow.Table.Columns)
                    tempRow[column.ColumnName] = newRow[column.ColumnName];
                newRow.Delete();
                selected.Rows.InsertAt(tempRow, rowIndex + 1);
            }
            dgSelected.ClearSelection();
            foreach (int index in indexList)
                dgSelected.Rows[index + 1].Cells["Description"].Selected = true;
            dgSelected.FirstDisplayedScrollingRowIndex = min + 1;
        }

        protected override void btMoveUp_Click(object sender, EventArgs e)
        {
            if (!CanMoveUp()) return;
            List<DataGridViewRow> selectedRows = GetSelectedRows();
            int min = selectedRows[0].Index;
            for (var i = 0; i < selectedRows.Count; i++)
            {
                var row = selectedRows[i];
                if (min > row.Index) min = row.Index;
            }
            List<int> indexList = new List<int>();
            foreach (DataGridViewRow row in selectedRows)
                indexList.Add(row.Index);
            // Ascending order moves the top row first: with rows 1 and 2 selected, row 1 goes to
            // 0, then row 2 goes to 1, keeping the block intact.
            indexList.Sort();
            foreach (int rowIndex in indexList)
            {
                DataRow newRow = selected.Rows[rowIndex];
                DataRow tempRow = selected.NewRow();
                foreach (DataColumn column in newRow.Table.Columns)
                    tempRow[column.ColumnName] = newRow[column.ColumnName];
                newRow.Delete();
                selected.Rows.InsertAt(tempRow, rowIndex - 1);
            }
            dgSelected.ClearSelection();
            foreach (int index in indexList)
                dgSelected.Rows[index - 1].Cells["Description"].Selected = true;
            dgSelected.FirstDisplayedScrollingRowIndex = min - 1;
        }

        /// <summary>
        /// In cell-selection mode one row can have several selected cells, so owning rows go into a
        /// set and each row is counted once; the result follows set order, not grid order.
        /// </summary>
        private List<DataGridViewRow> GetSelectedRows()
        {
            HashSet<DataGridViewRow> hs = new HashSet<DataGridViewRow>();
            foreach (DataGridViewCell cell in dgSelected.SelectedCells)
                hs.Add(cell.OwningRow);
            return hs.ToList();
        }

        /// <summary>
        /// Only two kinds of edit pass. One is the Total cell of a parameter whose element column
        /// holds doubles, except res_Quantity. The other is any other bool-typed column. Every
        /// other cell, including Total on a row without ParameterInfo, is cancelled.
        /// </summary>
        protected override void dgSelected_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (dgSelected.Columns[e.ColumnIndex].Name == "Total")
            {
                ParameterInfo parameterInfo = dgSelected.Rows[e.RowIndex].Cells["ParameterInfo"].Value as ParameterInfo;
                if (parameterInfo != null)
                {
                    if (parameterInfo.Name == "res_Quantity")
                    {
                        e.Cancel = true;
                        return;
                    }
                    else if (_allElements.Columns[parameterInfo.Name].DataType == typeof(double))
                    {
                        e.Cancel = false;
                        return;
                    }
                }
            }
            else if (dgSelected.Columns[e.ColumnIndex].ValueType == typeof(bool))
            {
                e.Cancel = false;
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Stores a committed Total value as text under the Total key of the row's parameter
        /// KeyValueList. Other columns are ignored, and any exception, such as one from a null cell
        /// value, is swallowed, so the value goes unrecorded.
        /// </summary>
        protected override void dgSelected_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var row = dgSelected.Rows[e.RowIndex];
                ParameterInfo parameterInfo = row.Cells["ParameterInfo"].Value as ParameterInfo;
                if (parameterInfo != null)
                {
                    List<Serializations.KeyValue> keyValueList = parameterInfo.KeyValueList;
                    switch (dgSelected.Columns[e.ColumnIndex].Name)
                    {
                        case "Total":
                            Serializations.KeyValue.AddItem(ref keyValueList, "Total", row.Cells[e.ColumnIndex].Value.ToString());
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds Total to the grid's bound table and locks every column except Total. It then sets
        /// each row's Total state from its parameter, and does nothing if the grid is not bound to
        /// a DataTable.
        /// </summary>
        protected void InitSelectElementsForm(SelectElementsForm f)
        {
            DataTable table = f.dgSelected.DataSource as DataTable;
            if (table != null)
            {
                table.Columns.Add("Total", typeof(bool));
                // The grid makes no column for one added to its bound table (Mono): bind it again.
                f.dgSelected.DataSource = null;
                f.dgSelected.DataSource = table;
                f.dgSelected.SelectionMode = DataGridViewSelectionMode.CellSelect;
                f.dgSelected.ReadOnly = false;
                foreach (DataGridViewColumn column in f.dgSelected.Columns)
                    column.ReadOnly = true;
                f.dgSelected.Columns["Total"].ReadOnly = false;
                f.dgSelected.Columns["Total"].HeaderText = Localization.GetString("globalCaptionTotal");
                foreach (DataGridViewRow row in f.dgSelected.Rows)
                {
                    try
                    {
                        ParameterInfo parameterInfo = row.Cells["ParameterInfo"].Value as ParameterInfo;
                        if (parameterInfo != null)
                        {
                            // res_Quantity is ticked on load; the data-type test below then sets
                            // ReadOnly for it, as for every other row.
                            if (parameterInfo.Name == "res_Quantity")
                            {
                                row.Cells["Total"].ReadOnly = true;
                                row.Cells["Total"].Value = true;
                            }
                            if (_allElements.Columns[parameterInfo.Name].DataType.ToString() == "System.Double")
                                row.Cells["Total"].ReadOnly = false;
                            else
                                row.Cells["Total"].ReadOnly = true;
                            // A Total flag saved earlier in the parameter's KeyValueList ticks the
                            // box again. Rows that throw during setup are skipped and left as they
                            // are.
                            if (Serializations.KeyValue.GetItemValueAsBoolean(parameterInfo.KeyValueList, "Total"))
                                row.Cells["Total"].Value = true;
                        }
                    }
                    catch { }
                }
                // Hidden from view, though the handlers still read these columns from cells and
                // rows.
                f.dgSelected.Columns["ParameterInfo"].Visible = false;
                f.dgSelected.Columns["Name"].Visible = false;
            }
        }

        /// <summary>
        /// Each selected row leaves the selected table. It goes back to the available table only
        /// when the common-parameters filter is off or its Name is a common parameter; otherwise it
        /// is dropped.
        /// </summary>
        protected override void btRemove_Click(object sender, EventArgs e)
        {
            List<DataGridViewRow> selectedRows = GetSelectedRows();
            foreach (DataGridViewRow row in selectedRows)
            {
                DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
                if (!checkBoxCommonParameters.Checked || commonParameters.Keys.Contains((string)dataRow["Name"]))
                {
                    DataRow rowNew = available.NewRow();
                    InitRowData(ref rowNew, ref dataRow);
                    available.Rows.Add(rowNew);
                }
                dataRow.Delete();
            }
        }

        protected override void btAdd_Click(object sender, EventArgs e)
        {
            for (int i = dgAvailable.SelectedRows.Count - 1; i >= 0; i--)
            {
                DataGridViewRow row = dgAvailable.SelectedRows[i];
                DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
                DataRow rowNew = selected.NewRow();
                InitRowData(ref rowNew, ref dataRow);
                selected.Rows.Add(rowNew);
                // An added res_Quantity row is ticked for Total at once, and the flag is written
                // back into its parameter's KeyValueList, as InitSelectElementsForm would show it.
                if (rowNew["Name"].ToString() == "res_Quantity")
                {
                    rowNew["Total"] = true;
                    ParameterInfo parameterInfo = rowNew["ParameterInfo"] as ParameterInfo;
                    if (parameterInfo != null)
                    {
                        List<Serializations.KeyValue> keyValueList = parameterInfo.KeyValueList;
                        Serializations.KeyValue.AddItem(ref keyValueList, "Total", rowNew["Total"].ToString());
                        parameterInfo.KeyValueList = keyValueList;
                    }
                }
                dataRow.Delete();
            }
            // Reruns the selected grid's selection-changed handler once all rows are added.
            dgSelected_SelectionChanged(sender, e);
        }
    }
}
