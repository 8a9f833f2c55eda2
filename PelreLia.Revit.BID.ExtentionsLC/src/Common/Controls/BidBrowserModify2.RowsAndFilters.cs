/*
 * Keeps a master DataTable (_dataTable), a grouping tree and a filtered grid in step for this
 * browser control. AddNewDataRowentryToTreeView files each master row under nested tree nodes, one
 * level per group field, and _treeRows maps each node to its rows. ViewGridRows copies the rows of
 * a node subtree into a temporary table shaped by GetTmpTable, and ShowTmpTable binds that table
 * to the grid. Each copy made here is recorded in _newOldRows against its master row, so
 * refiltering keeps that link and grid edits are written back to the master. Removal and
 * element-id lookups work on the master table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Events;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Removes each row whose "Id" is in the set from the master table and then from the grid;
        /// a null or empty set does nothing. Master rows removed here become Detached, and that is
        /// why ViewGridRows skips Detached rows still listed in _treeRows.
        /// </summary>
        public void RemoveElementsFromDataTableTreeView(HashSet<int> ElementIdsForRemove)
        {
            if (ElementIdsForRemove != null && ElementIdsForRemove.Count > 0)
            {
                // Matches are gathered first because removing from Rows while enumerating it would
                // break the foreach. The cast requires the Id column to hold int values.
                HashSet<DataRow> removingRows = new HashSet<DataRow>();
                foreach (DataRow row in _dataTable.Rows)
                {
                    if (ElementIdsForRemove.Contains((int)row["Id"]) &&
                        !removingRows.Contains(row))
                    {
                        removingRows.Add(row);
                    }
                }
                if (removingRows != null && removingRows.Count > 0)
                {
                    foreach (DataRow remeoveRow in removingRows)
                    {
                        _dataTable.Rows.Remove(remeoveRow);
                    }
                    // Commits the removals so the master table keeps no pending row changes.
                    _dataTable.AcceptChanges();
                }

                //BEGIN - REMOVING ROWS FROM DATAGRIDVIEW
                try
                {
                    // The grid is bound to a separate temporary table, so its rows are removed on
                    // their own pass.
                    HashSet<DataGridViewRow> removingDgvRows = new HashSet<DataGridViewRow>();
                    foreach (DataGridViewRow dgvRow in dataGridView.Rows)
                    {
                        // Matching rows are collected first and removed after the grid has been
                        // enumerated; the empty catch swallows any exception that removal causes.
                        if (ElementIdsForRemove.Contains((int)dgvRow.Cells["Id"].Value) &&
                            !removingDgvRows.Contains(dgvRow))
                        {
                            removingDgvRows.Add(dgvRow);
                        }
                    }
                    if (removingDgvRows != null && removingDgvRows.Count > 0)
                    {
                        foreach (DataGridViewRow remeoveDgvRow in removingDgvRows)
                        {
                            dataGridView.Rows.Remove(remeoveDgvRow);
                        }
                    }
                }
                catch { }
                //END - REMOVING ROWS FROM DATAGRIDVIEW
            }
        }

        /// <summary>
        /// Builds or extends the tree from the master table. With group fields
        /// {"Level","Category"}, a row with Level=L1 and Category=Doors ends up under root &gt; L1
        /// &gt; Doors, and that Doors node gets the row in _treeRows. Existing nodes are reused, so
        /// calling it again only adds new branches and rows.
        /// </summary>
        public void AddNewDataRowentryToTreeView()
        {
            treeView.BeginUpdate();

            TreeNode documentNode = null;
            // The root node is created once, named after the project or given a localized caption,
            // and is reused on later calls.
            if (treeView.Nodes == null || treeView.Nodes.Count == 0)
            {
                if (_uidoc != null && 
                    _uidoc.Document != null && 
                    _uidoc.Document.ProjectInformation != null &&
                    !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                {
                    documentNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                }
                else
                {
                    documentNode = treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
                }
            }
            else
            {
                documentNode = treeView.Nodes[0];
            }
            foreach (DataRow row in _dataTable.Rows)
            {
                DataRow tmp = row;

                TreeNode currentNode = documentNode;
                // Each group field moves currentNode one level deeper; the node reached after the
                // last field receives the row.
                foreach (string field in _groupFields)
                {
                    // Group fields missing from the table are skipped, so the row is filed one
                    // level higher.
                    if (_dataTable.Columns.Contains(field))
                    {
                        object fieldValue = tmp[field];
                        TreeNode tmpNode = null;
                        foreach (TreeNode node in currentNode.Nodes)
                        {
                            BidBrowserTreeViewTag tag = node.Tag as BidBrowserTreeViewTag;
                            // Children are matched by the value stored in their tag, not by their
                            // text, and every child is expected to carry a BidBrowserTreeViewTag.
                            // DBNull equals DBNull, so all empty values share one node.
                            if (fieldValue.Equals(tag.FieldValue))
                            {
                                tmpNode = node;
                                break;
                            }
                        }

                        if (tmpNode == null)
                        {
                            // Empty fields come back as DBNull, which prints as an empty string,
                            // so they get the shared empty-value caption.
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                tmpNode = currentNode.Nodes.Add(PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                            {
                                tmpNode = currentNode.Nodes.Add(fieldValue.ToString());
                            }
                            tmpNode.Tag = new BidBrowserTreeViewTag(field, fieldValue);
                        }
                        currentNode = tmpNode;
                    }
                }

                if (!_treeRows.ContainsKey(currentNode))
                {
                    _treeRows.Add(currentNode, new List<DataRow>());
                }
                // The Contains check keeps a row from being listed twice when the tree is rebuilt.
                if (!_treeRows[currentNode].Contains(tmp))
                {
                    _treeRows[currentNode].Add(tmp);
                }
            }

            treeView.EndUpdate();
        }

        /// <summary>
        /// Returns the first row whose hidden "ZALTEZAElementHid" object has a matching Id, or null
        /// if none matches. It walks DefaultView, so rows hidden by that view's filter are not
        /// found. A row that throws, for example when the column is missing, is skipped.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            DataRow drow = null;

            foreach (DataRowView row in _dataTable.DefaultView)
            {
                DataRow tmp = row.Row;
                try
                {
                    ElementInfoCS elinfo = tmp["ZALTEZAElementHid"] as ElementInfoCS;
                    if (elinfo != null && elinfo.Id == elementId)
                    {
                        return tmp;
                    }
                }
                catch
                {
                }
            }

            return drow;
        }

        /// <summary>
        /// Same search as GetDataRowByElementId, but it compares the Revit element's own ElementId
        /// integer value instead of the Id of the wrapper object.
        /// </summary>
        public DataRow GetDataRowByElementIdEPP(int elementId)
        {
            DataRow drow = null;

            foreach (DataRowView row in _dataTable.DefaultView)
            {
                DataRow tmp = row.Row;
                try
                {
                    ElementInfoCS elinfo = tmp["ZALTEZAElementHid"] as ElementInfoCS;
                    if (elinfo != null && elinfo.Element.Id.IntegerValue == elementId)
                    {
                        return tmp;
                    }
                }
                catch
                {
                }
            }

            return drow;
        }

        /// <summary>
        /// Saves the selected cells and their column/text pairs in RowFilterGrid, filters the grid
        /// by those pairs, then reports the new visible row count.
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            selected = new List<DataGridViewCell>();   
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                selected.Add(cell);
            }
            RowFilterGrid = GetDictionary(selected);
            FilterByCells(RowFilterGrid);
            if (_rowCountChanged != null)
            {
                _rowCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// Turns each cell into a pair of column name and value text, so a filter can be reapplied
        /// later without the original cells.
        /// </summary>
        private List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue> kv = new List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue>();
            foreach(DataGridViewCell cell in cells)
            {
                kv.Add(new PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
            }
            return kv;
        }

        /// <summary>
        /// Keeps the grid rows that match the given cells. Cells in the same column are ORed and
        /// different columns are ANDed: cells Type=A, Type=B and Level=1 keep rows whose Type is A
        /// or B and whose Level is 1. An empty list keeps every row.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> existCols = new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // The map is reset per row, so each row starts with every filtered column marked
                // false.
                existCols.Clear();

                foreach (DataGridViewCell cell in cells)
                {
                    if (!existCols.ContainsKey(cell.ColumnIndex))
                    {
                        existCols.Add(cell.ColumnIndex, false);
                    }

                    // Values are compared with Equals on the cell objects; matching is by column
                    // index, so the cells must come from this grid.
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    { 
                        existCols[cell.ColumnIndex] = true;
                    }
                }

                bool existsAll = true;
                foreach (bool ok in existCols.Values)
                {
                    if (!ok)
                    {
                        existsAll = false;
                        break;
                    }
                }

                // The link for every current row is taken out of _newOldRows, whether or not the
                // row is kept. A kept copy is relinked to the same master row, so entries never
                // chain through intermediate copies.
                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;

                DataRow oldSrc = null;
                if (_newOldRows.ContainsKey(oldRow))
                {
                    oldSrc = _newOldRows[oldRow];
                    _newOldRows.Remove(oldRow);
                }
                else
                {
                    oldSrc = oldRow;
                }

                if (existsAll == true)
                {
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn col in tmpTable.Columns)
                    {
                        newRow[col.ColumnName] = oldRow[col.ColumnName];
                    }
                    tmpTable.Rows.Add(newRow);
                    
                    _newOldRows.Add(newRow, oldSrc);
                }
            }

            ShowTmpTable(tmpTable);
        }

        /// <summary>
        /// Same OR-within-column, AND-across-columns filter as the cell overload, but it takes
        /// column-name/text pairs, such as those produced by GetDictionary.
        /// </summary>
        public void FilterByCells(List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue> filterData)
        {
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> existCols = new Dictionary<int, bool>(filterData.Count);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                existCols.Clear();

                foreach (PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue kvData in filterData)
                {
                    // Columns are looked up by name, so the pairs stay valid however the grid's
                    // columns are ordered.
                    var col = dataGridView.Columns[kvData.Key];
                    if (!existCols.ContainsKey(col.Index))
                    {
                        existCols.Add(col.Index, false);
                    }

                    // Compares the text form of the cell, so a stored "1" matches an int 1 cell.
                    if (row.Cells[col.Index].Value.ToString() == kvData.Value)
                    {
                        existCols[col.Index] = true;
                    }
                }

                bool existsAll = true;
                foreach (bool ok in existCols.Values)
                {
                    if (!ok)
                    {
                        existsAll = false;
                        break;
                    }
                }

                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;

                DataRow oldSrc = null;
                if (_newOldRows.ContainsKey(oldRow))
                {
                    oldSrc = _newOldRows[oldRow];
                    _newOldRows.Remove(oldRow);
                }
                else
                {
                    oldSrc = oldRow;
                }

                if (existsAll == true)
                {
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn col in tmpTable.Columns)
                    {
                        newRow[col.ColumnName] = oldRow[col.ColumnName];
                    }
                    tmpTable.Rows.Add(newRow);

                    _newOldRows.Add(newRow, oldSrc);
                }
            }

            ShowTmpTable(tmpTable);
        }

        public delegate bool ShowRow<T>(T row);

        /// <summary>
        /// Rebuilds the shown table with only the rows the predicate accepts; a null predicate
        /// leaves the table empty. The predicate receives the displayed copy, not the master row.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            DataTable tmpTable = GetTmpTable();

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
                // Unlike FilterByCells, this requires every displayed row to be in _newOldRows
                // already; the indexer throws if one is not.
                DataRow oldSrc = _newOldRows[oldRow];
                _newOldRows.Remove(oldRow);

                if (showRow != null && showRow(oldRow) == true)
                {
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn col in tmpTable.Columns)
                    {
                        // A column that cannot be copied is left at its default value instead of
                        // dropping the row.
                        try
                        {
                            newRow[col.ColumnName] = oldRow[col.ColumnName];
                        }
                        catch 
                        {
                        }
                    }
                    tmpTable.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldSrc);
                }
            }

            ShowTmpTable(tmpTable);
        }

        /// <summary>
        /// Binds a temporary table to the grid, or hands it to _displayDTController when one is
        /// set.
        /// </summary>
        public virtual void ShowTmpTable(DataTable t)
        {
            if (_displayDTController == null)
            {
                // While RefreshDataNeeded is false, a call only sets the flag; the table is bound
                // on later calls.
                if (!RefreshDataNeeded)
                {
                    RefreshDataNeeded = true;
                }
                else
                {
                    dataGridView.DataSource = null; GC.Collect();
                    dataGridView.DataSource = t;
                    if (ParameterData != null)
                    {
                        ParameterData.SetToolTips(ref dataGridView);
                    }
                    // Group-field columns get a light yellow tint to set them apart from the
                    // editable columns.
                    foreach (string grField in _groupFields)
                    {
                        if (_dataTable.Columns.Contains(grField))
                        {
                            dataGridView.Columns[grField].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                        }
                    }
                    // The width handler is detached while saved widths from _columnsWidths are
                    // restored, so restoring them does not raise it.
                    dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
                    foreach (string key in _columnsWidths.Keys)
                    {
                        if (dataGridView.Columns.Contains(key))
                        {
                            dataGridView.Columns[key].Width = _columnsWidths[key];
                        }
                    }
                    dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
                    // Listeners are told only after the table, tooltips, tints and widths are all
                    // in place.
                    if (_dataSourceChanged != null)
                    {
                        _dataSourceChanged(dataGridView, new EventArgs());
                    }
                }
            }
            else
            {
                // The same width-handler detach applies around the controller, which gets all the
                // state the local path would use.
                dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;

                _displayDTController.ShowTmpTable(t, RefreshDataNeeded, dataGridView, _groupFields, _dataTable, ParameterData, _dataSourceChanged, _columnsWidths);

                dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
            }
        }

        /// <summary>
        /// Shapes an empty table for display. Group fields come first as read-only columns, then
        /// either the visible columns or all remaining master columns. With _groupFields {"Level"}
        /// and _visibleColumns {"Name","level"}, the result is Level (read-only), then Name;
        /// "level" is dropped by the case-insensitive duplicate check.
        /// </summary>
        public virtual DataTable GetTmpTable()
        {
            if (_displayDTController == null)
            {
                DataTable retVal = new DataTable();

                foreach (string field in _groupFields)
                {
                    if (_dataTable.Columns.Contains(field) && !retVal.Columns.Contains(field))
                    {
                        retVal.Columns.Add(field, _dataTable.Columns[field].DataType).ReadOnly = true;
                    }
                }

                // When a visible-column list exists, it alone decides the non-group columns, and
                // the method returns here.
                if (_visibleColumns != null)
                {
                    foreach (string field in _visibleColumns)
                    { 
                        if (_dataTable.Columns.Contains(field, true) && !_groupFields.Contains(field) &&
                            !retVal.Columns.Contains(field, true))
                        {
                            retVal.Columns.Add(field, _dataTable.Columns[field].DataType);
                        }
                    }
                    return retVal;
                }

                foreach (DataColumn col in _dataTable.Columns)
                {
                    if (!_groupFields.Contains(col.ColumnName) &&
                        !retVal.Columns.Contains(col.ColumnName))
                    {
                        retVal.Columns.Add(col.ColumnName, col.DataType);
                    }
                }

                return retVal;
            }
            else
            {
                return _displayDTController.GetTmpTable(_dataTable, _groupFields, _visibleColumns);
            }
        }

        /// <summary>
        /// Tree selection handler that selects every grid row when
        /// SelectAllRowsAfterTreeViewSelectionChanged is set and the grid has rows. The before and
        /// after callbacks run around the selection, and SelectingAllRows is true only while
        /// SelectAll runs.
        /// </summary>
        public void SelectAllRows(object sender, TreeViewEventArgs e)
        {
            if (SelectAllRowsAfterTreeViewSelectionChanged &&
                dataGridView != null && dataGridView.Rows.Count > 0)
            {
                try
                {
                    if (_beforeSelectColumns != null)
                    {
                        _beforeSelectColumns(sender, e);
                    }
                    SelectingAllRows = true;
                    dataGridView.SelectAll();

                    SelectingAllRows = false;

                    if (_afterSelectColumns != null)
                    {
                        _afterSelectColumns(sender, e);
                    }
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Copies the rows of a node and all its descendants into t and links each copy to its
        /// master row in _newOldRows. Without a controller, children come first: a root with row R0
        /// and child A with row RA yields RA, R0. With a controller, the node's own rows come
        /// first: R0, RA.
        /// </summary>
        public virtual void ViewGridRows(DataTable t, TreeNode node)
        {
            bool viewGridNormally = true;
            try
            {
                if (_displayDTController != null)
                {
                    viewGridNormally = false;
                }
            }
            catch
            {
            }

            if (viewGridNormally == true)
            {
                foreach (TreeNode childnode in node.Nodes)
                {
                    ViewGridRows(t, childnode);
                }
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row in _treeRows[node])
                    {
                        // Rows removed from the master table are still listed in _treeRows but are
                        // Deleted or Detached, so they are skipped.
                        if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                        {
                            DataRow newRow = t.NewRow();
                            foreach (DataColumn col in t.Columns)
                            {
                                newRow[col.ColumnName] = row[col.ColumnName];
                            }
                            _newOldRows.Add(newRow, row);
                            t.Rows.Add(newRow);
                        }
                    }
                }
            }
            else
            {
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row in _treeRows[node])
                    {
                        if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                        {
                            DataRow newRow = t.NewRow();
                            foreach (DataColumn col in t.Columns)
                            {
                                newRow[col.ColumnName] = row[col.ColumnName];
                            }
                            _newOldRows.Add(newRow, row);
                            t.Rows.Add(newRow);
                        }
                    }
                }
                foreach (TreeNode childnode in node.Nodes)
                {
                    ViewGridRows(t, childnode);
                }
            }
        }

        /// <summary>
        /// Shows the distinct values of each selected column in a dialog and filters the grid by
        /// the values picked there.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewColumn> dgvColumns = from DataGridViewCell cell in dataGridView.SelectedCells
                                                       where cell.Selected == true
                                                       select cell.OwningColumn;

            // A column can appear once per selected cell, so duplicates are dropped before the
            // table is built.
            dgvColumns = dgvColumns.Distinct();

            DataTable dt = new DataTable();
            Dictionary<string, string> dtCaptions = new Dictionary<string, string>();

            foreach (DataGridViewColumn c in dataGridView.Columns)
            {
                // Dialog columns follow the grid's column order, and header texts are passed along
                // as captions.
                if (dgvColumns.Contains(c) && !dt.Columns.Contains(c.Name, true))
                {
                    dt.Columns.Add(c.Name, c.ValueType);
                    dtCaptions.Add(c.Name, c.HeaderText);
                }
            }

            foreach (DataGridViewColumn column in dgvColumns)
            {
                // Null cells are left out; ordering by "is DBNull" puts empty values last, then
                // sorts the rest by value.
                IEnumerable<object> enumvalues = (from DataGridViewRow row in dataGridView.Rows
                                                  where row.Cells[column.Name].Value != null
                                                  orderby row.Cells[column.Name].Value is DBNull, row.Cells[column.Name].Value
                                                  select row.Cells[column.Name].Value).Distinct();

                int i = 0;

                // Values fill their column top-down, adding rows as needed, so columns are
                // independent lists. If Type has A, B and C and Level has 1 and 2, there are 3
                // rows and row 3 has an empty Level.
                foreach (var dd in enumvalues)
                {
                    DataRow row;
                    if (i < dt.Rows.Count)
                    {
                        row = dt.Rows[i];
                    }
                    else
                    {
                        row = dt.NewRow();
                        dt.Rows.Add(row);
                    }
                    row[column.Name] = dd;

                    i++;
                }
            }

            DistinctValuesForm dvf = new DistinctValuesForm(dt, dtCaptions);
            // Allows 120 pixels per column, used only between 300 and the control's width. Four
            // columns give 480 and apply if the control is wider; two give 240 and keep the form's
            // default width.
            double calculatedSizeF = dt.Columns.Count * 120d;

            if (calculatedSizeF < this.Width && calculatedSizeF > 300d)
            {
                dvf.Width = (int)calculatedSizeF;
            }

            dvf.ShowDialog();

            if (dvf.DialogResult == DialogResult.OK)
            {
                // Dialog cells belong to the dialog's table, whose column indices differ. Each one
                // is mapped to the first grid cell in the same-named column with an equal value,
                // because the cell-based FilterByCells matches by column index. A value with no
                // grid match is dropped.
                List<DataGridViewCell> cells = new List<DataGridViewCell>();
                foreach (DataGridViewCell selectedCell in dvf.SelectedCells)
                {
                    foreach (DataGridViewRow dgvRow in dataGridView.Rows)
                    {
                        if (selectedCell.Value.Equals(dgvRow.Cells[selectedCell.OwningColumn.Name].Value))
                        {
                            cells.Add(dgvRow.Cells[selectedCell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                RowFilterGrid = GetDictionary(cells);
                FilterByCells(cells);
            }

            // The row count is reported even when the dialog was cancelled.
            if (_rowCountChanged != null)
            {
                _rowCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// Handling DataError keeps the grid from showing its default error dialog; errors are
        /// ignored.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        /// <summary>
        /// Copies every column of an edited displayed row back to its master row via _newOldRows,
        /// so edits survive refiltering and rebuilds. Negative row indexes, such as the header's,
        /// are ignored. Columns that cannot be written are skipped.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow tmp = ((DataRowView)dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (_newOldRows.ContainsKey(tmp))
                {
                    DataRow src = _newOldRows[tmp];
                    foreach (DataColumn col in tmp.Table.Columns)
                    {
                        try
                        {
                            src[col.ColumnName] = tmp[col.ColumnName];
                        }
                        catch { }
                    }
                }
            }
        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            // A cell left in edit mode would commit its editor's text over what a menu tool
            // writes into it (when focus moves or the form closes): the edit ends here.
            dataGridView.EndEdit();
            // Select-column needs exactly one selected column. Change-value also needs that column
            // to be writable.
            List<DataGridViewColumn> columns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;

            if (columns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (columns[0].ReadOnly == false)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }

            // Whether rows may be deleted is decided by ElementInfoControler, which receives the
            // menu item by reference.
            ElementInfoControler.EnableElementDeleteMenu(ref menuItemDeleteRows, dataGridView, _commandData);

            // Runs last so that any read-only selected cell disables change-value, even when its
            // column is writable.
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }
    }
}
