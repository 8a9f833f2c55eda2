/*
 * Handles the element browser's menu, button, tree and grid events. It builds the element list,
 * reloads the parameter columns, rebuilds the tree-and-grid view from
 * bidBrowser.ElementsDictionary, copies and pastes grid cells, and writes edited cells back into
 * Revit parameters. The handlers share fields of the control: selectedElements, _allElements and
 * allElements, the allParameters, commonParameters and hiddenColumns maps, _dataTable,
 * selectedParameters, and the copy buffer in cells, minRowIndex and minColumnIndex. Order matters
 * in two places. BeforeConfigure must capture the visible rows before AfterConfigure filters back
 * to them, and miCopy must run before miPaste has anything to paste.
 */
using Ac.Gui;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Resets the parameter maps and hidden columns, then sets up the data. If the element list
        /// is empty, InitFromEmptySelection is asked to fill it through ref. If that returns false,
        /// the method returns false before _allElements is assigned. Otherwise it returns whatever
        /// InitData reports.
        /// </summary>
        public virtual bool InitNew(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            _allDocuments = allDocuments;
            _selectedCategories = new List<Category>();
            allParameters = new Dictionary<string, ParameterInfo>();

            hiddenColumns = new HashSet<string>();

            // allParameters was just replaced with an empty dictionary, so commonParameters also
            // starts empty, as a separate dictionary instance.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            if (elements.Count == 0)
            {
                // Because elements is passed by ref, InitFromEmptySelection can replace the list,
                // and that new list is what gets stored in _allElements below.
                if (!InitFromEmptySelection(allDocuments, ref elements))
                {
                    return false;
                }
            }

            _allElements = elements;
            return InitData();
        }

        /// <summary>
        /// Only runs when categories were chosen and the sender is a FormShowData. In that grid,
        /// each row whose CategoryElement cell holds a Category is selected if a chosen category
        /// has the same Name, and deselected otherwise. Rows whose cell holds something else keep
        /// their selection state.
        /// </summary>
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                var mySender = sender as FormShowData;
                if (mySender != null)
                {
                    foreach (DataGridViewRow row in mySender.dataGrid.Rows)
                    {
                        var cat = row.Cells["CategoryElement"].Value as Category;
                        if (cat != null)
                        {
                            bool isFind = false;
                            foreach (var selectedCategory in _selectedCategories)
                            {
                                // Categories are matched by Name, not by identity, so equally
                                // named categories from different documents count as the same.
                                if (selectedCategory.Name == cat.Name)
                                {
                                    isFind = true;
                                    break;
                                }
                            }

                            if (isFind)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }

                    // The width is set only on this path, that is, when categories were chosen and
                    // the sender is a FormShowData.
                    mySender.Width = 300;
                }
            }
        }

        /// <summary>
        /// Wraps the blueprint dialog in a SubTransaction on the active document. OK commits,
        /// regenerates and refreshes the active view; any other result rolls back. If Start does
        /// not return Started, the dialog is never shown. Revit only starts a SubTransaction inside
        /// an already open Transaction on the same document.
        /// </summary>
        private void miCreateBluePrint_Click(object sender, EventArgs e)
        {
            var trans = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
            // This wrapper around the same document is used only to refresh the active view after
            // the commit.
            var uiDoc= new UIDocument(commandData.Application.ActiveUIDocument.Document);
            if (trans.Start() == TransactionStatus.Started)
            {
                // The dialog works on the elements behind the grid's current selection, collected
                // before it opens.
                var elementArray = GetSelectedElementInfoCSs();
                var form = new CreateBuePrintForm(elementArray, commandData);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    trans.Commit();
                    commandData.Application.ActiveUIDocument.Document.Regenerate();
                    uiDoc.RefreshActiveView();
                }
                else
                {
                    trans.RollBack();
                }

            }
        }




        /// <summary>
        /// Restores the rows captured by bidBrowser_BeforeConfigure after the browser is
        /// reconfigured. Only rows whose hidden ZALTEZAElementHid element is in the saved set stay
        /// visible. If nothing was saved, no filter is applied. Any exception from the filter is
        /// ignored.
        /// </summary>
        protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                try
                {
                    bidBrowser.FilterRows(row =>
                    {
                        // Each row's element comes from the hidden ZALTEZAElementHid column.
                        // Membership then uses the HashSet's equality for ElementInfoCS.
                        var elementHid = (ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"];
                        if (selectedElementsFromCurrentGridView.Contains(elementHid))
                        {
                            return true;
                        }

                        return false;
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs before configuration. It stores the rows currently shown so that
        /// bidBrowser_AfterConfigure can filter back to them once the columns are rebuilt.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
        }

        /// <summary>
        /// Returns true when every cell has the same RowIndex as the first cell seen. An empty
        /// collection also returns true. Example: cells in rows 3, 3, 3 give true; rows 3 then 4
        /// give false at the second cell. The -1 start value marks that no row has been seen yet.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int currantRow = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (currantRow != -1)
                {
                    if (cell.RowIndex != currantRow)
                        return false;
                }
                else
                {
                    currantRow = cell.RowIndex;
                }
            }

            return true;
        }

        /// <summary>
        /// Pastes only when exactly one cell is selected and a copy exists. Each copied cell keeps
        /// its offset from the top-left corner of the copied block. Example: cells copied at (row
        /// 2, col 5) and (row 3, col 6) give minRowIndex 2 and minColumnIndex 5, so pasting at (10,
        /// 1) writes to (10, 1) and (11, 2). Targets outside the grid or marked read-only are
        /// skipped.
        /// </summary>
        private void miPaste_Click(object sender, EventArgs e)
        {
            if (bidBrowser.DataGridView.SelectedCells.Count == 1
                && cells != null)
            {
                var startCell = bidBrowser.DataGridView.SelectedCells[0];
                // All source values are snapshotted before any write. Without this, a target cell
                // that is also in the copied list would be overwritten first and then pasted
                // onward with its new value.
                var copiedValues = cells.ToDictionary(c => c, c => c.Value);
                foreach (var cell in cells)
                {
                    // Example: startCell column 1, copied cell column 6, minColumnIndex 5 gives
                    // column 1 + 6 - 5 = 2.
                    var nextColumn = startCell.ColumnIndex + cell.ColumnIndex - minColumnIndex;
                    var nextRow = startCell.RowIndex + cell.RowIndex - minRowIndex;
                    if (nextColumn >= 0
                        && nextColumn < bidBrowser.DataGridView.ColumnCount
                        && nextRow < bidBrowser.DataGridView.RowCount
                        && nextRow >= 0)
                    {
                        var nextCell = bidBrowser.DataGridView.Rows[nextRow].Cells[nextColumn];
                        if (!nextCell.ReadOnly)
                        {
                            // The list holds the grid's own cell objects, so the value written is
                            // what the source cell held when the paste started, not at copy time.
                            nextCell.Value = copiedValues[cell];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores references to the selected cells, not their values, along with the smallest row
        /// and column index among them. With no selection, cells ends up empty and both minimums
        /// stay at int.MaxValue. A later paste then has nothing to write.
        /// </summary>
        private void miCopy_Click(object sender, EventArgs e)
        {
            cells = new List<DataGridViewCell>();
            minRowIndex = int.MaxValue;
            minColumnIndex = int.MaxValue;
            foreach (DataGridViewCell cell in bidBrowser.DataGridView.SelectedCells)
            {
                if (cell.ColumnIndex < minColumnIndex)
                {
                    minColumnIndex = cell.ColumnIndex;
                }

                if (cell.RowIndex < minRowIndex)
                {
                    minRowIndex = cell.RowIndex;
                }

                cells.Add(cell);
            }
        }

        /// <summary>
        /// Reloads elements through InitFromEmptySelection into _allElements; nothing else happens
        /// if it returns false. On a modal MODIFY2_TEST form, it selects the chosen categories'
        /// elements in the document, sets the RefreshData exit code and closes, leaving the refresh
        /// to whoever opened the form. Otherwise it rebuilds data in place and reinitialises the
        /// multi-configuration controller, ignoring any exception from that step.
        /// </summary>
        public virtual void GenericButton1_Click(object sender, EventArgs e)
        {
            if (InitFromEmptySelection(_allDocuments, ref _allElements))
            {
                var formMySelf = this.FindForm() as MODIFY2_TEST;
                if (formMySelf != null && formMySelf.Modal)
                {
                    SelectionUtils
                        .SelectElementsInDocument(commandData.Application.ActiveUIDocument, _selectedCategories, true);
                    formMySelf.ExitCode = FormExitCodes.RefreshData;
                    formMySelf.Close();
                }
                else
                {
                    InitData();
                    
                    try
                    {
                        if (FormMultiConfigurationController != null)
                        {
                            // A class instance cannot pass this by ref, so a local copy of the
                            // reference is passed instead.
                            var elementBrowser = this;
                            FormMultiConfigurationController.InitController(ref elementBrowser, false);
                        
                            // The data refresh is closed only when the controller has a
                            // sort-filter controller.
                            if (FormMultiConfigurationController.SortFilterController != null)
                            {
                                FormMultiConfigurationController.CloseDataRefresh();
                            }
                          

                        }

                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick parameter columns. The visible rows are captured first.
        /// SelectElementsForm is then opened with all parameters, common parameters and the saved
        /// choice. On OK, the choice is saved and turned into column names, and special columns are
        /// added. The grid is then rebuilt either here or by the _afterSelectParameters handler.
        /// Cancel changes nothing except clearing _selectedParametersInfoList.
        /// </summary>
        public virtual void GenericButton_Click(object sender, EventArgs e)
        {
            _selectedParametersInfoList = null;
            // This local hides the field of the same name, so the set used by
            // bidBrowser_AfterConfigure is not changed here.
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

            // Records whether the tree held elements when the button was pressed, so the tree can
            // be rebuilt after the grid is reinitialised.
            bool isTreeViewCreated = false;
            if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
            {
                isTreeViewCreated = true;
            }

            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            FormsUtilities formsUtilities = new FormsUtilities();
            // The key-press helper on the available-parameters grid is given Description as its
            // key field name.
            formsUtilities.KeyFieldName = "Description";
            form.dgAvailable.KeyPress += formsUtilities.DataGridView_SetCurrentCell;
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                this.SaveSelectedParameters(form.SelectedParameters);
                _selectedParametersInfoList = form.SelectedParameters;
                selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();

                bool isNeedFilter = true;
                // When AfterSelectParameters has a handler, it takes over the whole refresh and none of the rebuilding
                // below runs.
                if (this._afterSelectParameters == null)
                {
                    // With a tree controller and a filled dictionary, Init alone refreshes the
                    // grid and the captured row filter is not re-applied.
                    if (bidBrowser.treeViewController != null &&
                        bidBrowser.ElementsDictionary != null &&
                        bidBrowser.ElementsDictionary.Count > 0)
                    {
                        bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

                        isNeedFilter = false;
                    }
                    else
                    {
                        bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
                        if (isTreeViewCreated)
                        {
                            // RegenerateTree(true) rebuilds the table from the tree's dictionary
                            // and reselects the node that was selected before.
                            RegenerateTree(isTreeViewCreated);
                        }
                    }

                    if (isNeedFilter)
                    {
                        // An empty or null capture means no filter is applied, so every row stays
                        // visible.
                        if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                        {
                            bidBrowser.FilterRows(row =>
                            {
                                var elementHid = (ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"];
                                if (selectedElementsFromCurrentGridView.Contains(elementHid))
                                {
                                    return true;
                                }

                                return false;
                            });
                        }
                    }
                }
                else
                {
                    _afterSelectParameters(null, null);
                }
            }
        }

        /// <summary>
        /// Runs the same column-selection sequence as GenericButton_Click, except that no key-press
        /// helper is attached to the available-parameters grid.
        /// </summary>
        protected virtual void GenericButtonReadElements_Clickxx(object sender, EventArgs e)
        {
            _selectedParametersInfoList = null;
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

            bool isTreeViewCreated = false;
            if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
            {
                isTreeViewCreated = true;
            }

            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                this.SaveSelectedParameters(form.SelectedParameters);
                _selectedParametersInfoList = form.SelectedParameters;
                selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();

                bool isNeedFilter = true;
                if (this._afterSelectParameters == null)
                {
                    if (bidBrowser.treeViewController != null &&
                        bidBrowser.ElementsDictionary != null &&
                        bidBrowser.ElementsDictionary.Count > 0)
                    {
                        bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

                        isNeedFilter = false;
                    }
                    else
                    {
                        bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
                        if (isTreeViewCreated)
                        {
                            RegenerateTree(isTreeViewCreated);
                        }
                    }

                    if (isNeedFilter)
                    {
                        if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                        {
                            bidBrowser.FilterRows(row =>
                            {
                                var elementHid = (ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"];
                                if (selectedElementsFromCurrentGridView.Contains(elementHid))
                                {
                                    return true;
                                }

                                return false;
                            });
                        }
                    }
                }
                else
                {
                    _afterSelectParameters(null, null);
                }
            }
        }

        /// <summary>
        /// Refreshes the columns from the saved parameter choice without showing a dialog. If
        /// nothing is saved, defaults are built and saved, so the next load finds them. Unlike the
        /// button handlers, it always calls bidBrowser.Init and never defers to
        /// _afterSelectParameters. It then filters back to the rows that were visible before.
        /// </summary>
        public void ReloadSelectedParameterAndRefreshBidBrowser()
        {
            _selectedParametersInfoList = null;
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

            // The null assignment above is overwritten here right away by the saved list.
            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                // _selectedParametersInfoList is null on this path, so
                // DefaultColumnsInitialization starts from nothing.
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            AddSpecialColumns();
            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                bidBrowser.FilterRows(row =>
                {
                    var elementHid = (ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"];
                    if (selectedElementsFromCurrentGridView.Contains(elementHid))
                    {
                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Rebuilds the view from bidBrowser.ElementsDictionary. Each key element with a category,
        /// followed by its valid children, becomes an ElementInfoCS in both selectedElements and
        /// allElements. A new table is then built and bound. When reselectTreeNode is true, the
        /// previously selected node is found again by its index path. With an empty dictionary, the
        /// grid and tree are cleared and a no-interference message is shown.
        /// </summary>
        public void RegenerateTree(bool reselectTreeNode = false)
        {
            if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
            {
                // The parameter maps are reset because BuildTable takes them by ref and fills them
                // for the new element set.
                allParameters = new Dictionary<string, ParameterInfo>();

                hiddenColumns = new HashSet<string>();

                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                var elementsToDataTable = new ElementsToDataTable(false);
                // New list and set instances replace the old ones. Any other holder of the old
                // references keeps the old contents.
                allElements = new List<ElementInfoCS>();
                selectedElements = new HashSet<ElementInfoCS>();
                foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> dictionaryElementPair in bidBrowser.ElementsDictionary)
                {
                    // A failure on one key element skips it and its remaining children, and the
                    // loop goes on with the next entry.
                    try
                    {
                        if (dictionaryElementPair.Key != null)
                        {
                            if (dictionaryElementPair.Key.Category != null)
                            {
                                if (dictionaryElementPair.Key.Category.Id != null)
                                {
                                    ElementInfoCS info = new ElementInfoCS(dictionaryElementPair.Key, true);
                                    selectedElements.Add(info);
                                    allElements.Add(info);

                                    if (dictionaryElementPair.Value != null && dictionaryElementPair.Value.Count > 0)
                                    {
                                        foreach (Autodesk.Revit.DB.Element child in dictionaryElementPair.Value)
                                        {
                                            try
                                            {
                                                if (child != null)
                                                {
                                                    if (child.Category != null)
                                                    {
                                                        if (child.Category.Id != null)
                                                        {
                                                            // Reading Id is a probe: if it throws, the child is
                                                            // treated as invalid and left out of both
                                                            // collections.
                                                            bool isElementValid = true;
                                                            try
                                                            {
                                                                var tempChildiD = child.Id;
                                                            }
                                                            catch
                                                            {
                                                                isElementValid = false;
                                                            }

                                                            if (isElementValid)
                                                            {
                                                                ElementInfoCS info2 = new ElementInfoCS(child, true);
                                                                selectedElements.Add(info2);
                                                                allElements.Add(info2);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // The selected node's path must be captured before Nodes.Clear below, which
                // removes the node itself.
                var selecetedNode = bidBrowser.TreeView.SelectedNode;
                List<int> paths = new List<int>();
                if (selecetedNode != null)
                {
                    paths = new List<int>();
                    // FindAllParentNodes collects indexes from the leaf up to the root, and the
                    // reverse makes the path root-first. Example: a node at index 2 under root
                    // index 0 gives [2, 0], reversed to [0, 2].
                    FindAllParentNodes(selecetedNode, ref paths);

                    try
                    {
                        paths.Reverse(0, paths.Count);
                    }
                    catch
                    {
                    }
                }

                var table = elementsToDataTable.BuildTable(allElements, hiddenColumns, ref allParameters,
              ref commonParameters, _allDocuments, false, true, ref groupingParameters);
                // If the table is null or empty, the grid and tree stay as they were. However, the
                // element collections and parameter maps above have already been replaced.
                if (table != null && table.Rows.Count > 0)
                {
                    // Layout is suspended while the tree is cleared and Init rebuilds it, and
                    // resumed right after Init.
                    bidBrowser.dataGridView.SuspendLayout();
                    bidBrowser.treeView.SuspendLayout();


                    _dataTable = table;
                    // The tree rows and nodes are emptied before Init is handed the new table.
                    bidBrowser._treeRows.Clear();
                    bidBrowser.TreeView.Nodes.Clear();
                    bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
                    bidBrowser.dataGridView.ResumeLayout();
                    bidBrowser.treeView.ResumeLayout();
                    try
                    {
                        // Nodes are matched by position only, so if the rebuilt tree orders nodes
                        // differently, a different node at the same indexes gets selected.
                        if (reselectTreeNode && selecetedNode != null && paths != null && paths.Count > 0)
                        {
                            foreach (TreeNode bidBrowserTreeViewNode in bidBrowser.treeView.Nodes)
                            {
                                if (paths[0] == bidBrowserTreeViewNode.Index)
                                {
                                    bidBrowserTreeViewNode.Expand();
                                    bidBrowser.treeView.SelectedNode = bidBrowserTreeViewNode;
                                    if (paths.Count > 1 && bidBrowserTreeViewNode.Nodes != null &&
                                        bidBrowserTreeViewNode.Nodes.Count > 0)
                                    {
                                        ReselectTreeViewNode(bidBrowserTreeViewNode, 1, paths);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // With an empty dictionary, the grid is unbound and the tree cleared only when the
                // parent is on a form. _dataTable keeps its previous table on this path.
                System.Windows.Forms.Form formMySelf = this.Parent.FindForm();
                if (formMySelf != null)
                {
                    bidBrowser.dataGridView.DataSource = null;
                    bidBrowser.TreeView.Nodes.Clear();
                    MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Works like RegenerateTree with three differences. Duplicate rows are removed before
        /// binding. Binding goes through InitIntersection, which also receives the active document,
        /// the element and space dictionaries, the interference run table and the tree controller.
        /// On an empty dictionary, it also resets _dataTable and the tree rows, then closes the
        /// hosting form after the message.
        /// </summary>
        public void RegenerateTreeInterferenceWithTable(bool reselectTreeNode = false)
        {
            if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
            {
                allParameters = new Dictionary<string, ParameterInfo>();

                hiddenColumns = new HashSet<string>();

                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                var elementsToDataTable = new ElementsToDataTable(false);
                allElements = new List<ElementInfoCS>();
                selectedElements = new HashSet<ElementInfoCS>();
                foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> dictionaryElementPair in bidBrowser.ElementsDictionary)
                {
                    try
                    {
                        if (dictionaryElementPair.Key != null)
                        {
                            if (dictionaryElementPair.Key.Category != null)
                            {
                                if (dictionaryElementPair.Key.Category.Id != null)
                                {
                                    ElementInfoCS info = new ElementInfoCS(dictionaryElementPair.Key, true);
                                    selectedElements.Add(info);
                                    allElements.Add(info);

                                    if (dictionaryElementPair.Value != null && dictionaryElementPair.Value.Count > 0)
                                    {
                                        foreach (Autodesk.Revit.DB.Element child in dictionaryElementPair.Value)
                                        {
                                            try
                                            {
                                                if (child != null)
                                                {
                                                    if (child.Category != null)
                                                    {
                                                        if (child.Category.Id != null)
                                                        {
                                                            bool isElementValid = true;
                                                            try
                                                            {
                                                                var tempChildiD = child.Id;
                                                            }
                                                            catch
                                                            {
                                                                isElementValid = false;
                                                            }

                                                            if (isElementValid)
                                                            {
                                                                ElementInfoCS info2 = new ElementInfoCS(child, true);
                                                                selectedElements.Add(info2);
                                                                allElements.Add(info2);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                var selecetedNode = bidBrowser.TreeView.SelectedNode;
                List<int> paths = new List<int>();
                if (selecetedNode != null)
                {
                    paths = new List<int>();
                    FindAllParentNodes(selecetedNode, ref paths);

                    try
                    {
                        paths.Reverse(0, paths.Count);
                    }
                    catch
                    {
                    }
                }

                var table = elementsToDataTable.BuildTable(allElements, hiddenColumns,
                ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);
                if (table != null && table.Rows.Count > 0)
                {
                    // This runs before the table is stored in _dataTable, so the grid binds the
                    // deduplicated table. The ref lets the method replace the table instance.
                    AddUniqueIDandRemoveDublicatedRows(ref table);

                    bidBrowser.dataGridView.SuspendLayout();
                    bidBrowser.treeView.SuspendLayout();


                    _dataTable = table;
                    bidBrowser._treeRows.Clear();
                    bidBrowser.TreeView.Nodes.Clear();
                    // The second document argument is passed as null.
                    bidBrowser.InitIntersection(commandData, _dataTable, selectedParameters, controler,
                        commandData.Application.ActiveUIDocument.Document, null,
                        bidBrowser.ElementsDictionary, bidBrowser.elementSpaceDictionary, bidBrowser.InterferenceRunManagerTable, bidBrowser.treeViewController);
                    bidBrowser.dataGridView.ResumeLayout();
                    bidBrowser.treeView.ResumeLayout();
                    try
                    {
                        if (reselectTreeNode && selecetedNode != null && paths != null && paths.Count > 0)
                        {
                            foreach (TreeNode bidBrowserTreeViewNode in bidBrowser.treeView.Nodes)
                            {
                                if (paths[0] == bidBrowserTreeViewNode.Index)
                                {
                                    bidBrowserTreeViewNode.Expand();
                                    bidBrowser.treeView.SelectedNode = bidBrowserTreeViewNode;
                                    if (paths.Count > 1 && bidBrowserTreeViewNode.Nodes != null &&
                                        bidBrowserTreeViewNode.Nodes.Count > 0)
                                    {
                                        ReselectTreeViewNode(bidBrowserTreeViewNode, 1, paths);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                System.Windows.Forms.Form formMySelf = this.Parent.FindForm();
                if (formMySelf != null)
                {
                    _dataTable = new DataTable();
                    bidBrowser.dataGridView.DataSource = null;
                    bidBrowser._treeRows.Clear();
                    bidBrowser.TreeView.Nodes.Clear();
                    MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // MessageBox.Show is modal, so the form closes only after the user dismisses
                    // the message.
                    formMySelf.Close();
                }
            }
        }

        /// <summary>
        /// At each level it finds the child whose Index equals pathToReselectNode[indexInPaths],
        /// expands and selects it, and recurses one level deeper. Sibling indexes are positions in
        /// one collection, so at most one child matches per level. If a path entry has no matching
        /// child, selection stays on the deepest node matched.
        /// </summary>
        private void ReselectTreeViewNode(TreeNode node, int indexInPaths, List<int> pathToReselectNode)
        {
            foreach (TreeNode bidBrowserTreeViewNode in node.Nodes)
            {
                if (indexInPaths < pathToReselectNode.Count &&
                    pathToReselectNode[indexInPaths] == bidBrowserTreeViewNode.Index)
                {
                    bidBrowserTreeViewNode.Expand();
                    bidBrowser.treeView.SelectedNode = bidBrowserTreeViewNode;
                    if (bidBrowserTreeViewNode.Nodes != null && bidBrowserTreeViewNode.Nodes.Count > 0)
                    {
                        ReselectTreeViewNode(bidBrowserTreeViewNode, indexInPaths + 1, pathToReselectNode);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the node's own Index and then each parent's in turn, so the list runs from leaf
        /// to root. Callers reverse it before walking down from the root. A null node adds nothing.
        /// </summary>
        private void FindAllParentNodes(TreeNode node, ref List<int> parentIndexes)
        {
            if (node != null)
            {
                parentIndexes.Add(node.Index);
                if (node.Parent != null)
                {
                    FindAllParentNodes(node.Parent, ref parentIndexes);
                }
            }
        }

        /// <summary>
        /// Filters the grid to rows whose element is in selectedElements. It then unsubscribes
        /// itself and clears the set, so it acts as a one-shot filter for the next tree selection.
        /// If selectedElements is still the set passed to InitNew, the caller's set is emptied as
        /// well, because the same instance is stored.
        /// </summary>
        public virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            bidBrowser.FilterRows(row =>
            {
                var elementHid = (ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"];
                if (selectedElements.Contains(elementHid))
                {
                    return true;
                }

                return false;
            });
            bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
            selectedElements.Clear();
        }

        /// <summary>
        /// Assumes the grid has the hidden ZALTEZAElementHIDParameters column, holding a HashSet of
        /// column names, and the ZALTEZAElementHid column, holding the element.
        /// </summary>
        public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var sendedDataGridView = (DataGridView)sender;
            var hiddenParameters =
                (HashSet<string>)sendedDataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
            var elementHid = (ElementInfoCS)sendedDataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHid"].Value;
            // A cell is editable only if its column name is in that row's ZALTEZAElementHIDParameters
            // set and the element is not read-only.
            if (!hiddenParameters.Contains(sendedDataGridView.Columns[e.ColumnIndex].Name) || elementHid.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On the default path, a cell that fails the same check as in DataGridView_CellBeginEdit
        /// is painted light gray and marked ReadOnly, but only if its column is not already
        /// read-only. Marking the cell ReadOnly also makes miPaste skip it. Exceptions on this path
        /// are ignored.
        /// </summary>
        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // When CellFormatting has a handler, it replaces the default formatting completely, and its exceptions
            // are swallowed.
            if (_cellFormatting == null)
            {
                try
                {
                    var sendedDataGridView = (DataGridView)sender;
                    var hiddenParameters =
                        (HashSet<string>)sendedDataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
                    var elementHid = (ElementInfoCS)sendedDataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHid"].Value;
                    if (!hiddenParameters.Contains(sendedDataGridView.Columns[e.ColumnIndex].Name) ||
                        elementHid.ReadOnly)
                    {
                        if (!sendedDataGridView.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                            sendedDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    _cellFormatting(sender, e);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The element is read from the Original version because the Current version of a deleted
        /// DataRow cannot be accessed. The deletion runs against the active UI document's document.
        /// </summary>
        void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            var myHid = (ElementInfoCS)(e.Row["ZALTEZAElementHid", DataRowVersion.Original]);
            ElementInfoCS.DeleteElement(commandData.Application.ActiveUIDocument.Document, myHid.Element);
        }

        /// <summary>
        /// Handling DataError stops the grid's default error dialog. Setting Cancel means the
        /// exception is not thrown.
        /// </summary>
        private void DataGridView_DataEror(Object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Writes an edited cell back to the Revit parameter on the row's element whose name
        /// matches the column name, unless the element is read-only. The value is converted
        /// according to the parameter's storage type. A DBNull cell clears the parameter. Yes/No
        /// parameters stay unchanged on clear, as do storage types other than Integer, Double and
        /// String.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = null;
                try
                {
                    // A row lookup that throws leaves row null, and the change is then ignored.
                    row = bidBrowser.DataGridView.Rows[e.RowIndex];
                }
                catch { }
                if (row != null)
                {
                    var myHid = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                    if (!myHid.ReadOnly)
                    {
                        var myEl = myHid.Element;
                        string columnNAme = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;
                        if (myEl != null)
                        {
                            // Columns with no parameter of that name on the element are ignored,
                            // so derived or special columns never write anything.
                            var parameter = myEl.get_Parameter(columnNAme);
                            if (parameter != null)
                            {
                                try
                                {
                                    double res;
                                    if (!(row.Cells[e.ColumnIndex].Value is System.DBNull))
                                    {
                                        switch (parameter.StorageType)
                                        {
                                            case StorageType.Integer:
                                                {
                                                    // Yes/No parameters are stored as Integer, so the
                                                    // grid's bool is written as 1 for true and 0 for
                                                    // false.
                                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                                    {
                                                        parameter.Set(((bool)(row.Cells[e.ColumnIndex].Value)) == true ? 1 : 0);
                                                    }
                                                    else
                                                    {
                                                        // The unboxing cast needs the cell to hold a boxed
                                                        // int. Any other type throws and ends up in the
                                                        // error box below.
                                                        parameter.Set((int)(row.Cells[e.ColumnIndex].Value));
                                                    }
                                                    break;
                                                }
                                            case StorageType.Double:
                                                {
                                                    // The cell's double is passed through
                                                    // MyUnit.CovertToAPI with the parameter's display
                                                    // unit type before Set.
                                                    res = MyUnit.CovertToAPI(
                                                        (double)(row.Cells[e.ColumnIndex].Value),
                                                        parameter.DisplayUnitType);
                                                    parameter.Set(res);
                                                    break;
                                                }
                                            case StorageType.String:
                                                {
                                                    parameter.Set((string)(row.Cells[e.ColumnIndex].Value));
                                                    break;
                                                }
                                            default:
                                                break;
                                        }
                                    }
                                    else // Если строка пустая, то очищаем поле.
                                    {
                                        switch (parameter.StorageType)
                                        {
                                            case StorageType.Integer:
                                                {
                                                    // A cleared Yes/No cell leaves the parameter
                                                    // untouched.
                                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                                    {
                                                    }
                                                    else
                                                    {
                                                        parameter.Set(0);
                                                    }
                                                    break;
                                                }
                                            case StorageType.Double:
                                                {
                                                    // Clearing a length-like field writes a zero run
                                                    // through the same unit conversion used for typed
                                                    // values.
                                                    res = MyUnit.CovertToAPI(
                                                        0.0,
                                                        parameter.DisplayUnitType);
                                                    parameter.Set(res);
                                                    break;
                                                }
                                            case StorageType.String:
                                                {
                                                    parameter.Set("");
                                                    break;
                                                }
                                            default:
                                                break;
                                        }
                                    }

                                    // The model is regenerated after every single successful cell
                                    // write. Any failure in the write is reported to the user.
                                    DocumentManager.RegenerateWithRefreshActiveView(commandData.Application
                                        .ActiveUIDocument);
                                }
                                catch (System.Exception ex)
                                {
                                    // Only the message is shown. The grid cell keeps the new value
                                    // even though the parameter write failed.
                                    MessageBox.Show(ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
