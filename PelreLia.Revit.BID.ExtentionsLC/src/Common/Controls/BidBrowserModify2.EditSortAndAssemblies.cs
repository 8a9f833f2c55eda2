/*
 * Handles the grid's context-menu and browser actions for a Revit data browser control: changing
 * cell values, deleting rows together with their linked model elements, sorting, matching the tree
 * selection to the saved RowFilter, and creating assemblies grouped by host element. Deleting and
 * sorting both depend on _newOldRows, which maps each displayed DataRow to its source DataRow.
 * Sorting rebuilds a temporary table, so that map has to be rebuilt at the same time. ColumnIndex
 * and RowIndex hold the selected cell across a sort; they are captured before it, used to restore
 * the current cell after it, and then reset to -1. The sorted flag is set in the Sorted handler
 * and consumed by the next column-header click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Ac.Gui.Forms;
using Autodesk.Revit.DB;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.CalculateValue;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Menu handler for changing a value. When a changeValueCustom delegate is assigned, the
        /// whole action goes to it and nothing below runs.
        /// </summary>
        public virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            if (changeValueCustom != null)
            {
                changeValueCustom(dataGridView);
                return;
            }

            // With no selected cell there is nothing to seed the dialog from, so the action does
            // nothing.
            if (dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue form = new FormGetValue(Localization.GetString("menuItemChangeValue"),
                    dataGridView.SelectedCells[0]);
                form.ShowDialog();


                if (form.DialogResult == DialogResult.OK)
                {
                    var nextSortField = "";
                    var tagsOfRowsAndValues = new List<Tuple<DataRow, String>>();

                    // The two out values carry the grid's sort state from before the edit to the
                    // matching call after it, so both calls must bracket the writes below.
                    IfColumnSortedBeforeChange(dataGridView, out nextSortField, out tagsOfRowsAndValues);

                    foreach (DataGridViewCell dataGridViewCell in dataGridView.SelectedCells)
                    {
                        // Read-only cells in a mixed selection are skipped silently; every other
                        // selected cell gets the same value from the dialog.
                        if (!dataGridViewCell.ReadOnly)
                        {
                            dataGridViewCell.Value = form.ReturnValue;
                        }
                    }

                    IfColumnSortedAfterChange(dataGridView, nextSortField, tagsOfRowsAndValues);


                    // Moves focus from the grid to the export button once the new values are in
                    // place.
                    buttonExport2Excel.Focus();
                }
            }
        }


        #region changeFamilyTypeEPP

        private void ChangeFamilyTypeEPP()
        {
        }

        #endregion



        /// <summary>
        /// Removes the selected rows from the grid and from the mapped source rows. If RowDeleted has a handler,
        /// it also deletes the linked model elements. When the hosting form is not modal, all of
        /// this runs in one transaction.
        /// </summary>
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count > 0)
            {
                // Stays null when the hosting form is modal. Commit is then skipped, and the catch
                // block passes null to RollBack.
                Transaction transaction = null;
                try
                {
                    System.Windows.Forms.Form form = FindForm();
                    if (!form.Modal)
                    {
                        transaction = TransactionUtilities.Start(_document, form.Text);
                    }

                    // BeforeDelete runs after any transaction has started and before any row is
                    // touched, so its changes are part of the same transaction.
                    if (_beforeDelete != null)
                    {
                        _beforeDelete(sender, e);
                    }

                    // Collects the DataRows bound to the selected grid rows. They are used as keys
                    // into _newOldRows to find the source rows.
                    var drsF = new List<DataRow>(dataGridView.SelectedRows.Count);
                    var elements = new ElementSet();

                    foreach (DataGridViewRow dataGridViewRow in dataGridView.SelectedRows)
                    {
                        drsF.Add(((DataRowView) dataGridViewRow.DataBoundItem).Row);

                        // Linked elements are gathered only when a RowDeleted handler exists and
                        // the grid has the ZALTEZAElementHid column. That cell may hold a Revit
                        // Element or an ElementInfoCS, so both casts are tried.
                        if (_rowDeleted != null &&
                            dataGridViewRow.DataGridView.Columns.Contains("ZALTEZAElementHid"))
                        {
                            var element = dataGridViewRow.Cells["ZALTEZAElementHid"].Value as Autodesk.Revit.DB.Element;
                            if (element != null && e != null)
                            {

                                try
                                {
                                    // Insert failures are swallowed, so one bad element does not
                                    // stop the rest of the selection from being collected.
                                    elements.Insert(element);
                                }
                                catch
                                {
                                }
                            }

                            var elInfo = dataGridViewRow.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
                            if (elInfo != null && elInfo.Element != null)
                            {
                                try
                                {
                                    elements.Insert(elInfo.Element);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    DataTable dataTable = (DataTable) dataGridView.DataSource;

                    Ac.Gui.Forms.Progress.Show(Localization.GetString("messageBoxCaptionDeletingElements"), true);
                    Ac.Gui.Forms.Progress.ProgressMargue();

                    int cnt = drsF.Count;
                    int count = drsF.Count;
                    for (int i = 0; i < drsF.Count; i++)
                    {
                        Ac.Gui.Forms.Progress.SetComment(String.Format(Localization.GetString("messageDeletingElement"),
                            cnt.ToString(), count));
                        // Both the mapped source row and the displayed row are deleted, and the
                        // map entry is removed so the map holds no deleted keys.
                        DataRow dr = _newOldRows[drsF[i]];
                        _newOldRows.Remove(drsF[i]);
                        dr.Delete();
                        drsF[i].Delete();
                        // AfterDelete fires only after the last row has been deleted, because cnt equals
                        // the number of rows.
                        if (cnt - 1 == i)
                        {
                            if (_afterDelete != null)
                            {
                                _afterDelete(sender, e);
                            }
                        }

                    }

                    // Model elements are deleted only after all grid rows are gone.
                    // FilterElementsForDelete, when assigned, can replace the set before deletion.
                    if (_rowDeleted != null)
                    {
                        if (FilterElementsForDelete != null)
                        {
                            elements = FilterElementsForDelete(elements);
                        }

                        DeleteElements(elements);
                    }

                    if (_afterDeletedAllOfSelected != null)
                    {
                        _afterDeletedAllOfSelected(sender, e);
                    }

                    Ac.Gui.Forms.Progress.Hide();

                    // The tree is rebuilt after the rows are removed, so its groups reflect the
                    // remaining data before the transaction commits.
                    UpdateTree();

                    if (transaction != null)
                    {
                        TransactionUtilities.Commit(transaction);
                    }
                }
                catch (Exception)
                {
                    // On any failure the transaction is rolled back and the progress window
                    // closed. AfterDelete still fires here, so listeners are notified on both
                    // paths.
                    TransactionUtilities.RollBack(transaction);
                    Ac.Gui.Forms.Progress.Hide();
                    if (_afterDelete != null)
                    {
                        _afterDelete(sender, e);
                    }
                }
            }
        }


        /// <summary>
        /// Deletes the given elements from the active UI document of _commandData, not from
        /// _document. An empty or null set, or missing command data, does nothing, and exceptions
        /// from the deletion are swallowed.
        /// </summary>
        private void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0 && _commandData != null)
                {
                    ElementInfoCS.DeleteElement(_commandData.Application.ActiveUIDocument.Document, elementSetForDelete);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the grid is shorter than the tree, the difference becomes the bottom margin of the
        /// grouping button. For example, a tree of 400 and a grid of 370 give a bottom margin of
        /// 30.
        /// </summary>
        private void BidBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView.Height != treeView.Height)
                {
                    if (dataGridView.Height < treeView.Height)
                    {
                        buttonConfigureGrouping.Margin = new Padding(buttonConfigureGrouping.Margin.Left,
                            buttonConfigureGrouping.Margin.Top, buttonConfigureGrouping.Margin.Right,
                            treeView.Height - dataGridView.Height);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Records each column's latest width by column name, overwriting any earlier value, so
        /// _columnsWidths always holds the current width.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Only stores the table in _dataTable; it does not rebind dataGridView.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }


        #region events


        /// <summary>
        /// Opens the filter dialog on the current grid columns and, on OK, sorts by the fields
        /// selected there. The selected cell is remembered beforehand and restored afterwards.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler sortControler = new BidBrowserSortControler(dataGridView);
            DataSerializations.ElementFilter elementFilter = null;
            ElementFilterSelected elementFilterSelected = null;
            sortControler.GetFilter(out elementFilter, out elementFilterSelected);

            try
            {
                // No selected cell throws here; the catch marks the position as unknown with -1 so
                // no restore is attempted.
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1;
                RowIndex = -1;
            }

            FormConfgirueFilter formConfigureFilter =
                new FormConfgirueFilter(elementFilter, elementFilterSelected,
                    Localization.GetString("message052"));
            formConfigureFilter.ShowDialog();

            if (formConfigureFilter.DialogResult == DialogResult.OK)
            {
                try
                {
                    // The sort fields are read back from the same elementFilter object that was
                    // passed to the dialog, so they reflect the choices made in it.
                    List<string> sorter = elementFilter.DeserializeSelected().Fields;
                    SortDataGridView(sorter);

                    if (ColumnIndex >= 0 && RowIndex >= 0)
                    {
                        try
                        {
                            // The remembered indices may no longer exist after sorting, so a
                            // failed restore is ignored.
                            dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                        catch
                        {
                        }
                    }

                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("miSort_Click(object sender, EventArgs e)", ex);
                }
            }

            // Reset on every path so a later sort or header click does not restore a stale
            // position.
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// Rebuilds a temporary table in sorted order and shows it in place of the current data.
        /// _newOldRows is cleared first. When there is no SortDataEvent handler, each new row maps to the source
        /// row of the row it was copied from, or to itself when that row had no entry.
        /// On any error, Sort is reset to an empty list.
        /// </summary>
        public void SortDataGridView(List<string> fields)
        {
            try
            {
                var dataTable = dataGridView.DataSource as DataTable;
                // A copy of the old map is taken before clearing, because the rebuilt rows must
                // still reach the original source rows through it.
                var previousRows = new Dictionary<DataRow, DataRow>(_newOldRows);

                _newOldRows.Clear();

                if (dataTable != null)
                {
                    var temporary = GetTmpTable();
                    if (_sortDataEvent == null)
                    {
                        var view = dataTable.DefaultView;
                        // Sorting goes through the DataView. Sort is recorded as the requested
                        // fields only after the sort string is built, and the catch block resets
                        // it on failure.
                        view.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        Sort = fields;
                        foreach (DataRowView dataRowView in view)
                        {
                            var r = temporary.NewRow();
                            foreach (DataColumn dataColumn in dataTable.Columns)
                            {
                                // Only columns present in the temporary table are copied; other
                                // columns of the current table are dropped from the shown data.
                                if (temporary.Columns.Contains(dataColumn.ColumnName))
                                {
                                    r[dataColumn.ColumnName] = dataRowView[dataColumn.ColumnName];
                                }
                            }

                            temporary.Rows.Add(r);
                            // Keeps the chain to the true source. For example, if shown row A
                            // mapped to source S, the new copy of A maps to S; a row that had no
                            // entry maps to itself.
                            _newOldRows.Add(r, previousRows.ContainsKey(dataRowView.Row) ? previousRows[dataRowView.Row] : r);
                        }
                    }
                    else
                    {
                        var args =
                            new BidBrowserSortDataEventArgs(dataTable, temporary, fields,
                                _newOldRows);
                        // With a SortDataEvent handler, the handler fills the temporary table and
                        // _newOldRows itself, using the same fields.
                        _sortDataEvent(this, args);
                    }

                    // The temporary table becomes the shown data in both branches, so after a sort
                    // the grid never shows the original table object.
                    ShowTmpTable(temporary);
                }
            }
            catch (Exception ex)
            {
                Sort = new List<string>();
                DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }
        }


        /// <summary>
        /// Moves the tree selection to match RowFilter. DataSettingsStarted makes it run once until
        /// treeView_MouseClick clears the flag.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted)
            {
                return;
            }

            DataSettingsStarted = true;

            if (treeView.Nodes == null)
            {
                return;
            }

            // Only a tree with exactly one root node is handled; any other shape leaves the
            // selection unchanged.
            if (treeView.Nodes.Count != 1)
            {
                return;
            }

            var notAll = false;
            var i = 0;
            // notAll ends true only when every RowFilter level found a matching node, in which
            // case ExpandNodes has already selected the deepest match.
            ExpandNodes(treeView.Nodes[0], ref i, ref notAll);

            // If any level failed, or RowFilter was empty, the filter is reset to an empty list
            // and the root node is selected.
            if (!notAll)
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    treeView.SelectedNode = treeView.Nodes[0];
                    treeView.Focus();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks down one tree level per RowFilter entry, matching a child's text to the entry's
        /// value. An empty value matches the empty-group caption. For example, with RowFilter
        /// values A then B, the walk expands A, then B, then reaches index 2, which equals the
        /// count, and selects B. If B is missing under A, A stays expanded, allNodesFound becomes
        /// false and nothing is selected.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound)
        {
            // Base case: every entry has been matched, so the node reached is the match for the
            // whole filter.
            if (RowFilter.Count <= index)
            {
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }

            var nextNode = false;

            foreach (TreeNode treeNode in node.Nodes)
            {
                if ((treeNode.Text == RowFilter[index].Value.ToString())
                    || (treeNode.Text == Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus") &&
                        string.IsNullOrEmpty(RowFilter[index].Value.ToString())))
                {
                    treeNode.Expand();
                    index++;
                    allNodesFound = true;
                    nextNode = true;
                    ExpandNodes(treeNode, ref index, ref allNodesFound);
                    // Only the first matching child is followed; siblings with the same text are
                    // ignored.
                    break;
                }
            }

            // A mismatch at any deeper level sets allNodesFound to false on the way back up, so a
            // match at this level alone is not enough to return success.
            if (nextNode && allNodesFound)
            {
                return;
            }

            allNodesFound = false;
        }


        /// <summary>
        /// Hands the node to the first available receiver, in this order: a form implementing
        /// IBidBrowserForm, a form implementing IBidBrowserSortFilter2 with a controller, then the
        /// SetRowFilterEvent handler. With none of these, RowFilter is just cleared.
        /// </summary>
        private void SetRowFilter(TreeNode node)
        {
            System.Windows.Forms.Form form = FindForm();

            var bidBrowserForm = form as IBidBrowserForm;

            if (bidBrowserForm != null)
            {
                bidBrowserForm.SetRowFilter(node);
            }
            else
            {
                var bidBrowserSortFilter = form as IBidBrowserSortFilter2;
                if (bidBrowserSortFilter != null && bidBrowserSortFilter.SortFilterController != null)
                {
                    bidBrowserSortFilter.SortFilterController.SetRowFilter(this, node);
                }
                else
                {
                    if (_setRowFilterEvent != null)
                    {
                        var nodes = new List<object>();
                        nodes.Add(node);
                        ListOfObjectsEventArgs e = new ListOfObjectsEventArgs(nodes);
                        _setRowFilterEvent(this, e);
                    }
                    else
                    {
                        RowFilter.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Collects tags from the given node up toward the root, deepest first. The root node has
        /// no parent, so its own tag is never added.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
            {
                return;
            }

            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Marks that a sort happened and remembers the selected cell, so the next column-header
        /// click can rebuild the data and restore the position.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            sorted = true;
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", ex);
            }
        }

        /// <summary>
        /// Acts only when the Sorted handler set the flag since the last header click. Sort is then
        /// replaced by the single clicked column name.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (sorted)
            {
                Sort = new List<string>();
                try
                {
                    Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);

                    if (_sortDataEvent != null)
                    {
                        var dataTable = dataGridView.DataSource as DataTable;

                        // The map is cleared before the handler runs, because the SortDataEvent
                        // handler is expected to refill it for the new temporary table.
                        _newOldRows.Clear();

                        if (dataTable != null)
                        {
                            var temporary = GetTmpTable();

                            var args = new BidBrowserSortDataEventArgs(dataTable, temporary, Sort,
                                _newOldRows);
                            _sortDataEvent(this, args);

                            // Shows args.Temporary, so a handler that swaps in a different table
                            // has that table displayed.
                            ShowTmpTable(args.Temporary);
                        }
                    }

                    // Runs whether or not a SortDataEvent handler exists, so the remembered cell
                    // is restored after a built-in column sort as well.
                    SetCurrentCell();
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ex);
                }

                ColumnIndex = -1;
                RowIndex = -1;

                GC.Collect();
                // Cleared last, so the next header click without a new sort does nothing.
                sorted = false;
            }
        }

        /// <summary>
        /// Restores the remembered cell if both indices are valid. Indices out of range are
        /// ignored, and the finally block always resets them to -1 so they are used only once.
        /// </summary>
        private void SetCurrentCell()
        {
            if (ColumnIndex >= 0 && RowIndex >= 0)
            {
                try
                {
                    try
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    RowIndex = -1;
                    ColumnIndex = -1;
                }
            }
        }


        /// <summary>
        /// Re-arms SetData and marks the grid's row filter for reset whenever the tree is clicked.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            DataSettingsStarted = false;
            _resetRowFilterGrid = true;
        }

        #endregion

        /// <summary>
        /// Builds assemblies from the grid's ElementInfoCS values. When the selection is one row,
        /// one cell or cells on a single row, every row in the grid is used, not just the
        /// selection. Otherwise the selected rows are used, plus the rows of selected cells outside
        /// them.
        /// </summary>
        public void menuItemCreateAssembly_Click(object sender, EventArgs e)
        {
            var nameTemplate = "";
            // An empty cell selection counts as being on one row, so with nothing selected every
            // row is used.
            if (dataGridView.SelectedRows.Count == 1 || dataGridView.SelectedCells.Count == 1 ||
                IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                var elementsForAssemblies = new List<ElementInfoCS>();

                foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                {
                    elementsForAssemblies.Add(dataGridViewRow.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                }

                GroupByHostIdAndCreateAssemblystFromElementInfo(elementsForAssemblies, nameTemplate);
            }
            else if (dataGridView.SelectedRows.Count > 1 || !IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                var elementsForAssemblies = new List<ElementInfoCS>();
                var rowIndexes = new List<int>();
                foreach (DataGridViewRow dataGridViewRow in dataGridView.SelectedRows)
                {
                    elementsForAssemblies.Add(dataGridViewRow.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                    rowIndexes.Add(dataGridViewRow.Index);
                }

                foreach (DataGridViewCell dataGridViewCell in dataGridView.SelectedCells)
                {
                    // Only rows already added as selected rows are skipped here, so several
                    // selected cells on the same unselected row each add that row's value again.
                    if (!rowIndexes.Contains(dataGridViewCell.RowIndex))
                    {
                        elementsForAssemblies.Add(
                            dataGridViewCell.OwningRow.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                    }
                }

                GroupByHostIdAndCreateAssemblystFromElementInfo(elementsForAssemblies, nameTemplate);
            }
        }

        /// <summary>
        /// Returns true when every cell has the row index of the first cell seen; an empty
        /// collection also returns true.
        /// </summary>
        bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            var rowIndex = -1;

            foreach (DataGridViewCell dataGridViewCell in dataGridViewSelectedCellCollection)
            {
                if (rowIndex != -1)
                {
                    if (dataGridViewCell.RowIndex != rowIndex)
                    {
                        return false;
                    }
                }
                else
                {
                    rowIndex = dataGridViewCell.RowIndex;
                }
            }

            return true;
        }

        private void GroupByHostIdAndCreateAssemblystFromElementInfo(List<ElementInfoCS> elementsForAssemblies, string nameTemplate)
        {
            AssemblyCreationController creationController = new AssemblyCreationController();


            // Null entries are dropped, and elements are grouped by their HostID string. Groups
            // are ordered as strings, so keys 105, 12 and 9 come in that order.
            var sortedElements = from el in elementsForAssemblies
                                 where el != null
                                 group el by el.HostID into groupedElements
                                 orderby groupedElements.Key
                                 select groupedElements;
            int sortIndex = 1;

            // Asks the user which host parameter names each assembly. Cancelling or choosing
            // nothing returns null, and the method ends before any transaction starts.
            Definition parameter = FindHostElementsParameters(elementsForAssemblies.Where(el => el != null).ToList());

            if (parameter == null)
            {
                return;
            }

            int result = 0;

            Dictionary<AssemblyInstance, string> dict = new Dictionary<AssemblyInstance, string>();

            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transaction.SetName("Create Assembly Instance");

            FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
            // The failure handling options are set before Start so that they apply to this
            // transaction. SetClearAfterRollback makes Revit drop posted failures if it rolls
            // back.
            failOpt.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failOpt.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(failOpt);
            transaction.Start();
            try
            {
            foreach (var elementInfoFroAssembly in sortedElements)
            {
                ElementId categoryId = null;
                ICollection<ElementId> ids = new List<ElementId>();

                string parameterValue = "";
                int temp;
                // Only a numeric HostID gives a host element. A non-numeric key leaves categoryId
                // null and the parameter value empty for that group.
                var result2 = int.TryParse(elementInfoFroAssembly.Key, out temp);

                if (result2)
                {
                    ElementId elementId = new ElementId(temp);
                    Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,
                        elementId);


                    if (parameter != null)
                    {
                        Parameter elementParameter = element != null ? element.get_Parameter(parameter) : null;
                        // A missing element or parameter becomes StorageType.None, which matches
                        // no case below, so parameterValue stays empty.
                        StorageType type = elementParameter != null ? elementParameter.StorageType : StorageType.None;

                        switch (type)
                        {
                            case StorageType.Integer:
                                {

                                    if (elementParameter.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                        // Yes/No parameters are stored as integers. Any positive
                                        // value becomes "true", and zero or less becomes "false".
                                        parameterValue = elementParameter.AsInteger() > 0 ? "true" : "false";
                                    }
                                    else
                                    {
                                        var temp2 = elementParameter.AsInteger();
                                        parameterValue = temp2.ToString();
                                    }

                                    break;
                                }

                            case StorageType.Double:
                                {
                                    var temp2 = MyUnit.CovertFromApiWithRounding(elementParameter);
                                    parameterValue = temp2.ToString();
                                    break;
                                }

                            case StorageType.String:
                                {
                                    parameterValue = elementParameter.AsString();
                                    break;
                                }

                            case StorageType.ElementId:
                                {

                                    var elementIdF = elementParameter.AsElementId();
                                    // A negative id means the parameter points at no element, so
                                    // the value becomes an empty string instead of a name.
                                    if (elementIdF != null && elementIdF.IntegerValue >= 0)
                                    {
                                        var elFromId = ElementInfoCS.GetElement(
                                            _commandData.Application.ActiveUIDocument.Document,
                                            elementIdF);
                                        parameterValue = elFromId.Name;
                                    }
                                    else
                                    {
                                        parameterValue = "";
                                    }

                                    break;
                                }
                        }
                    }

                    if (element != null && element.Category != null)
                    {
                        categoryId = element.Category.Id;
                    }

                    // The host itself is added first, ahead of the grouped elements, so it is part
                    // of its own assembly.
                    if (elementId != null && elementId.IntegerValue != -1)
                    {
                        ids.Add(elementId);
                    }
                }

                foreach (var elementInfoCs in elementInfoFroAssembly)
                {
                    var id1 = -1;
                    try
                    {
                        // An element whose Id cannot be read is skipped, not allowed to stop the
                        // whole group.
                        id1 = elementInfoCs.Id;
                    }
                    catch
                    {
                        continue;
                    }

                    ElementId id = new ElementId(id1);
                    if (id != null && id.IntegerValue != -1)
                    {
                        ids.Add(id);
                    }
                }

                // sortIndex and dict are passed by reference, so numbering continues across groups
                // and dict collects every created instance with its intended type name. The result
                // counts only the calls that report success.
                if (creationController.CreateAssembly(ids, categoryId,
                    _commandData.Application.ActiveUIDocument.Document, parameterValue, ref sortIndex, ref dict))
                {
                    result++;
                }
            }
            // The assemblies are committed before renaming, and the same Transaction object is
            // started again for the renaming pass.
            transaction.Commit();

            transaction.Start();
            var q = 1;
            // The count of element types in the document sets the upper limit on numeric suffixes
            // tried by the renaming loop below.
            var typeCount = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document).WhereElementIsElementType().GetElementCount();
            foreach (var keyValuePair in dict)
            {
                var typeName = keyValuePair.Value;

                var typeIndex = 1;

                if (q > 1)
                {
                    typeIndex = q;
                }

                // If setting the type name throws, presumably because the name is already taken,
                // the loop retries with a numeric suffix. For example, "Wall" becomes "Wall1",
                // then "Wall2", and so on until a set succeeds or every suffix up to the number of
                // element types in the document has been tried. A blank name leaves the type name
                // unchanged and exits immediately.
                while (true)
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(typeName))
                        {
                            keyValuePair.Key.AssemblyTypeName = typeName;
                        }

                        break;
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                        if (typeIndex > typeCount + 1)
                        {
                            break;
                        }

                        typeName = keyValuePair.Value + typeIndex.ToString();
                        typeIndex++;
                    }

                }


            }
            transaction.Commit();
            }
            catch
            {
                // Any exception rolls back whichever pass is still open and is then rethrown. Work
                // already committed in the first pass stays in the document.
                if (transaction.GetStatus() == TransactionStatus.Started)
                {
                    transaction.RollBack();
                }

                throw;
            }
            finally
            {
                transaction.Dispose();
            }

            // The message appears only when at least one assembly was created.
            if (result != 0)
            {
                MessageBox.Show(result + @" assembly(-s) created.", "Message", MessageBoxButtons.OK,
                    MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Lists the parameter names of the host of the first element only, sorted alphabetically,
        /// and lets the user pick one. The returned definition is the first host parameter whose
        /// name matches the choice, so with duplicate names the first one enumerated wins.
        /// </summary>
        private Definition FindHostElementsParameters(List<ElementInfoCS> elementsForAssemblies)
        {
            int id;
            bool result = false;
            if (elementsForAssemblies.First().HostID != null)
            {
                result = int.TryParse(elementsForAssemblies.First().HostID, out id);
                if (result)
                {
                    var hostElementId = new ElementId(id);
                    Element hostElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, hostElementId);

                    List<string> parameters = new List<string>();
                    foreach (Parameter parameter in hostElement.Parameters)
                    {
                        if (parameter != null && parameter.Definition != null)
                        {
                            parameters.Add(parameter.Definition.Name);
                        }
                    }
                    parameters.Sort();

                    // The dialog title includes the host's category name, and SelectedId is an
                    // index into this sorted name list.
                    var form = new PelreLia.Revit.BID.ExtentionsLC.CalculateValue.SelectParameterListForm2(parameters, "Select " + hostElement.Category.Name + " Parameter");
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        if (form.SelectedId >= 0)
                        {
                            var selectedParameter = "";
                            try
                            {
                                // An index outside the list is logged and leaves the name empty,
                                // which in practice matches no parameter, so null is returned.
                                selectedParameter = parameters[form.SelectedId];
                            }
                            catch (Exception e)
                            {
                                DebugUtilities.WriteLine(e);
                            }

                            foreach (Parameter parameter in hostElement.Parameters)
                            {
                                if (parameter != null && parameter.Definition != null && parameter.Definition.Name == selectedParameter)
                                {
                                    return parameter.Definition;
                                }
                            }
                        }
                    }

                }
            }

            return null;
        }

    }
}
