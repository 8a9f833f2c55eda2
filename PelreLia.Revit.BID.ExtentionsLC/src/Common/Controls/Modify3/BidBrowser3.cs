/*
 * A Revit browser control that groups the rows of a DataTable into a tree by a list of group
 * fields and shows the rows under the chosen tree node in an editable grid. UpdateTree maps each
 * tree node to its source rows in _treeRows; selecting a node copies those rows into a fresh
 * temporary table (GetTmpTable, ViewGridRows) that ShowTmpTable binds to the grid, while
 * _newOldRows links each grid row back to its source row so edits, filters, sorts and deletes
 * reach the source. Filter and sort state lives in sortOBJ; CollectUiData saves it and SetUiData
 * replays it around a regrouping. Context-menu commands filter, sort, list distinct values, copy,
 * change values and delete rows, and a menu item that starts hidden builds Revit assemblies
 * grouped by host element inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.CalculateValue;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    public partial class BidBrowser3 : UserControl 
    {
        /// <summary>
        /// Raised by ShowTmpTable after each rebind of the grid, with the grid as sender.
        /// </summary>
        public event EventHandler DataSourceChanged;
        public event EventHandler TreeAfterSelect;
        public event EventHandler DataUpdate;
        public event DataRowChangeEventHandler RowDeleted;
        public event EventHandler BeforeConfigure;
        public event EventHandler AfterConfigure;
        /// <summary>
        /// Raised after a confirmed regrouping, right after AfterConfigure, with the source
        /// DataTable rather than the button as sender.
        /// </summary>
        public event EventHandler AfterConfigureQuantity;
        /// <summary>
        /// Predicate type for FilterRows; it receives the DataRow bound to each grid row and
        /// returns true to keep that row.
        /// </summary>
        public delegate bool ShowRow<T>(T x);
        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);
        /// <summary>
        /// When SortDataEvent has a subscriber, it replaces the built-in copying in
        /// SortDataGridView and after header clicks: the handler gets the current grid table, an
        /// empty temporary table, the sort fields and the cleared _newOldRows.
        /// </summary>
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);
        /// <summary>
        /// When set, UpdateTree hands the whole tree build to this controller and leaves _treeRows
        /// untouched.
        /// </summary>
        public ITreeViewController TreeViewController = null;
        /// <summary>
        /// Optional; when set, ShowTmpTable lets it put tooltips on the freshly bound grid.
        /// </summary>
        public ParameterDataManager ParameterData = null;

        public event EventHandler BeforeSelectColumns;
        public event EventHandler AfterSelectColumns;

        /// <summary>
        /// Raised with the grid's row count boxed as the sender and null arguments, so subscribers
        /// read the count from sender.
        /// </summary>
        public event EventHandler RowCountChanged;

        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;

        /// <summary>
        /// Last source for the row filter of a tree node in SetRowFilter, used only when the host
        /// form implements neither filter interface.
        /// </summary>
        public event ListOfObjectsEventHandler SetRowFilterEvent;
        public event SortDataEventHandler SortDataEvent;

        /// <summary>
        /// When true, each node selection ends by selecting every grid cell through SelectAllRows.
        /// </summary>
        public bool SelectAllRowsAfterTreeViewSelectionChanged;
        /// <summary>
        /// Set false before the grouping dialog opens and true only when the dialog is confirmed,
        /// so derived code can tell whether the last configuration was accepted.
        /// </summary>
        protected bool ConfigureGroupingOK;

        /// <summary>
        /// Holds the tree-path filter (RowFilter), the grid filter (RowFilterGrid) and the sort
        /// field list (Sort) that the other methods read and rewrite.
        /// </summary>
        public IBidBrowserSort sortOBJ = new SortEPP();
        /// <summary>
        /// Snapshots taken by CollectUiData and consumed, then emptied, by SetUiData; _rowFilterTmp
        /// below works the same way.
        /// </summary>
        private List<string> _sortTmp = new List<string>();
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

        /// <summary>
        /// Grid cell position saved before a rebuild and restored afterwards; -1 in either index
        /// means nothing to restore.
        /// </summary>
        public int ColumnIndex = -1;
        public int RowIndex = -1;
        /// <summary>
        /// When false, the next ShowTmpTable call skips rebinding once and sets this back to true.
        /// </summary>
        public bool RefreshDataNeeded = true;

        /// <summary>
        /// Source table; the grid shows copies of its rows in temporary tables.
        /// </summary>
        public DataTable _dataTable;
        /// <summary>
        /// While true, treeView_AfterSelect keeps the current sortOBJ.RowFilter instead of asking
        /// SetRowFilter for a new one; SetData sets it and a tree mouse click clears it.
        /// </summary>
        public bool DataSettingsStarted = false;
        /// <summary>
        /// When true, UpdateTree sorts the default view by the group fields before building, so
        /// sibling nodes are created in that order.
        /// </summary>
        public bool SortTreeView = false;
        private ExternalCommandData _commandData;
        public BidBrowserControler _controler;

        /// <summary>
        /// Maps each tree node to the source rows placed directly under it; UpdateTree and
        /// AddNewDataRowentryToTreeView fill it and ViewGridRows reads it.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows = null;

        /// <summary>
        /// Stores the table, command data and controller, takes the active document and builds the
        /// tree; the grouping, export and draw buttons and the grid menu stay disabled, as the
        /// constructor left them, until this runs.
        /// </summary>
        private void Init(
                                        ExternalCommandData commandData,
                                        DataTable dataTable,
                                        BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            // _uidoc is a new UIDocument over the same document; UpdateTree reads the project name
            // from it for the root node.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            UpdateTree();
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        private ElementFilter _filter;
        private ElementFilterSelected _filterSelected;
        /// <summary>
        /// Ordered column names that define the tree levels, first name at the top; they also
        /// become the read-only leading columns of each temporary table.
        /// </summary>
        internal List<string> _groupFields;

        /// <summary>
        /// Maps each row of the table the grid currently shows to its source row in _dataTable.
        /// Every rebuild (node selection, sort, filter) replaces the keys, and edits and deletes
        /// look rows up here.
        /// </summary>
        public Dictionary<DataRow,DataRow> NewOldRows
        {
            get { return _newOldRows; }
        }
        private Dictionary<DataRow, DataRow> _newOldRows;
        public ContextMenuStrip GridContextMenu
        {
            get { return cmGrid; }
        }
        public DataGridView DataGridView
        {
            get { return dataGridView; }
        }
        public DataTable DataTable
        {
            get{
                return _dataTable;
            }
            set {
                _dataTable = value;
            }
        }
        /// <summary>
        /// Null means every column of _dataTable is shown; otherwise only the listed columns, in
        /// list order.
        /// </summary>
        private List<string> _visibleColumns = null;
        private Document _document;
        internal UIDocument _uidoc;

        public List<string> GroupFields
        {
            get { return _groupFields; }
        }
        public ElementFilterSelected FilterSelected
        {
            get { return _filterSelected; }
        }
        public Button GenericButton
        {
            get { return this.btGeneric; }
        }
        public Button GenericButton1
        {
            get { return this.btGeneric1; }
        }
        public Button ConfigureGroupingButton
        {
            get { return this.buttonConfigureGrouping; }
        }
        public TreeView TreeView
        {
            get { return this.treeView; }
        }


        /// <summary>
        /// Distinct columns of the selected cells; cmGrid_Opening uses the count to detect a
        /// single-column selection.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }


        /// <summary>
        /// Widths the user set, by column name; kept across rebinds so each new temporary table
        /// gets the same widths.
        /// </summary>
        private Dictionary<String, int> _columnsWidths = null;

        /// <summary>
        /// Controls are localized and the collections created only outside design mode; the action
        /// buttons and the grid menu start disabled and are enabled by Init.
        /// </summary>
        public BidBrowser3()
        {

            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                SetMenuItemsMultiLanguage();

                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();
                _columnsWidths = new Dictionary<string, int>();

                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;

            }
        }

        /// <summary>
        /// Menu texts come from localization keys named after the items; the Create Assembly item
        /// keeps its designer text.
        /// </summary>
        private void SetMenuItemsMultiLanguage()
        {
            
            this.menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            this.menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            this.menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
        
            this.menuItemSort.Text = Localization.GetString("menuItemSort");
            this.menuItemFilterBySelectedData.Text = Localization.GetString("menuItemFilterBySelectedData");
            this.menuItemDistinctValues.Text = Localization.GetString("menuItemDistinctValues");
            this.menuItemRemoveFilter.Text = Localization.GetString("menuItemRemoveFilter");
            this.menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");
        }



        public void setRowCount()
        {

        }

        /// <summary>
        /// Public entry point: records the visible-column list, then runs the private Init, so the
        /// first grid built after the tree already uses that list.
        /// </summary>
        public void Init(
                                ExternalCommandData commandData,
                                DataTable dataTable,
                                List<String> visibleColumns,
                                BidBrowserControler controler)
        {
            _visibleColumns = visibleColumns;
            Init(commandData, dataTable, controler);
        }
       
        #region Excel
        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            PelreLia.Revit.BID.ExtentionsLC.Export.Excel.ExportToExcel(dataGridView);
        }

        /// <summary>
        /// Opens the table formatting dialog modally on the grid as it stands, with its current
        /// filter and sort.
        /// </summary>
        private void buttonDrawTable_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Form f = this.FindForm();
            dataGridView.AllowUserToAddRows = false;
            TableDataFormatForm frm = new TableDataFormatForm(dataGridView, _commandData);
            frm.ShowDialog();
        }
        #endregion Excel
        #region GridContextMenuStrip
        /// <summary>
        /// The clipboard is cleared first, so with no selection it ends up empty instead of keeping
        /// older content.
        /// </summary>
        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Selects every cell of the first visible column found among the selected cells, between
        /// the BeforeSelectColumns and AfterSelectColumns events; cmGrid_Opening enables the item
        /// only for a one-column selection.
        /// </summary>
        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (BeforeSelectColumns != null)
            {
                BeforeSelectColumns(sender, e);
            }

            DataGridViewColumn c = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
            if (c != null)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[c.Index].Selected = true;
                }
            }

            if (AfterSelectColumns != null)
            {
                AfterSelectColumns(sender, e);
            }
        }
        #endregion GridContextMenuStrip
        
        /// <summary>
        /// Rebuilds the grid for the selected node by replaying the after-select handler; the
        /// tree-path filter is recomputed too unless DataSettingsStarted is set.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs ee = new TreeViewEventArgs(treeView.SelectedNode);
            treeView_AfterSelect(treeView, ee);
        }
        /// <summary>
        /// The flag makes the replayed selection drop the grid filter, but only when
        /// DataSettingsStarted is false; the tree-path filter is recomputed in the same step.
        /// </summary>
        private void miRemoveFilter_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs ee = new TreeViewEventArgs(treeView.SelectedNode);
            _resetRowFilterGrid = true;
            treeView_AfterSelect(sender, ee);
            if (RowCountChanged != null)
            {
                RowCountChanged(dataGridView.Rows.Count, null);
            }

        }

        #region Configure Grouping
        /// <summary>
        /// Order matters: filters come from the controller, the dialog edits them, then the UI
        /// state is saved (CollectUiData), the tree rebuilt, the After events raised and the saved
        /// state replayed (SetUiData). Cancelling changes nothing except leaving
        /// ConfigureGroupingOK false.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (this.BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }

            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);
            // The clicked button's own text becomes the dialog caption.
            FormConfgirueFilterModify2 frm = new FormConfgirueFilterModify2(_filter, _filterSelected, (sender as Button).Text);
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                CollectUiData();
                UpdateTree();
                ConfigureGroupingOK = true;
                if (AfterConfigure != null)
                {
                    AfterConfigure(sender, e);
                }
                if (AfterConfigureQuantity != null)
                {
                    AfterConfigureQuantity(_dataTable, e);
                }

                SetUiData();
            }
        }
        /// <summary>
        /// Snapshots sort and row filter as clones, so the rebuild cannot alter them, and remembers
        /// the first selected cell; with no selection, indexing SelectedCells throws and both
        /// indexes become -1.
        /// </summary>
        public void CollectUiData()
        {
            _sortTmp = Utilities.Utilities.Clone(sortOBJ.Sort);
            _rowFilterTmp = KeyValue.Clone(sortOBJ.RowFilter);
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ee)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                Utilities.DebugUtilities.WriteLine(" CollectUiData() ", ee);
            }
        }




        /// <summary>
        /// Replays a CollectUiData snapshot in a fixed order: tree-path filter (through SetData,
        /// which reselects the node), then the grid filter, then the sort, then the current cell.
        /// Each step runs only when its snapshot is non-empty, and the snapshots are emptied
        /// afterwards.
        /// </summary>
        public void SetUiData()
        {
            try
            {
                if (_rowFilterTmp.Count > 0)
                {
                    sortOBJ.RowFilter = KeyValue.Clone(_rowFilterTmp);

                    // SetData returns at once while DataSettingsStarted is true, so the flag is
                    // cleared first.
                    DataSettingsStarted = false;
                    SetData();
                }

                try
                {
                    // A grid filter naming a column the new grid lacks throws inside
                    // FilterByCells; that is swallowed and the grid stays unfiltered by it.
                    if (sortOBJ.RowFilterGrid.Count > 0)
                    {
                        FilterByCells(sortOBJ.RowFilterGrid);
                    }
                }
                catch 
                { 
                
                }

                if (_sortTmp.Count > 0)
                {
                    sortOBJ.Sort = Utilities.Utilities.Clone(_sortTmp);
                    SortDataGridView(sortOBJ.Sort);
                }

                _sortTmp = new List<string>();
                _rowFilterTmp = new List<KeyValue>();
            
                // The index is a position, so after regrouping it may point at another row or lie
                // out of range; an out-of-range index is ignored.
                if (ColumnIndex >= 0 && RowIndex >= 0)
                {
                    try
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch { }
                }
                ColumnIndex = -1;
                RowIndex = -1;
            }
            catch (Exception ee)
            {
                Utilities.DebugUtilities.WriteLine(" SetUiData() ", ee);
            }
        }
        #endregion Configure Grouping
        /// <summary>
        /// True only when the grid is bound to a DataTable and the row passes both
        /// sortOBJ.RowFilter and sortOBJ.RowFilterGrid; columns are checked against the grid's
        /// table, values against the given row, and any exception gives false.
        /// </summary>
        internal bool CheckRowFilter(DataRow row)
        {
            try
            {
                DataTable dt = dataGridView.DataSource as DataTable;
                if (dt == null)
                {
                    return false;
                }
                if (!CheckRowFilter(sortOBJ.RowFilter, dt, row))
                {
                    return false;
                }
                if (!CheckRowFilter(sortOBJ.RowFilterGrid, dt, row))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ee)
            {
                Utilities.DebugUtilities.WriteLine(" CheckRowFilter(DataRow row)  ", ee);
            }
            return false;
        }
        #region TreeView
        /// <summary>
        /// Rebuilds the tree from scratch: each row of the default view walks down one level per
        /// group field present in the table, reusing a child whose tagged value equals the cell
        /// value or creating one, and is listed under the last node reached. Example: fields Level,
        /// Type and rows (L1,A), (L1,B), (L1,A) give root &gt; L1 &gt; A with two rows and B with
        /// one.
        /// </summary>
        public void UpdateTree()
        {
            if (TreeViewController == null)
            {
                _treeRows.Clear();

                treeView.Nodes.Clear();

                treeView.BeginUpdate();

                TreeNode rootNode = null;
                if (_uidoc != null && _uidoc.Document != null
                    && _uidoc.Document.ProjectInformation != null
                    && !String.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                {
                    // The root is named after the project, or a localized caption when the name is
                    // empty or unavailable.
                    rootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                }
                else
                {
                    rootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                }

                if (SortTreeView)
                {
                    try
                    {
                        // A failure to build or apply the sort string is ignored and the tree is
                        // built in the view's current order.
                        _dataTable.DefaultView.Sort = DataSetUtilities.GetSortString4DataView(_groupFields);
                    }
                    catch { }
                }
                foreach (DataRowView rowView in _dataTable.DefaultView)
                {
                    DataRow row = rowView.Row;
                    TreeNode currentNode = rootNode;
                    // _groupFields is enumerated without a null check, so it must be set before
                    // this runs.
                    foreach (String field in _groupFields)
                    {
                        // Fields missing from the table are skipped for every row alike, so all
                        // rows stop at the same shallower depth.
                        if (_dataTable.Columns.Contains(field))
                        {
                            object fieldValue = row[field];
                            TreeNode foundNode = null;
                            foreach (TreeNode node in currentNode.Nodes)
                            {
                                TreeViewTag t = node.Tag as TreeViewTag;
                                // Matching is on the stored object, not on its text; DBNull cells
                                // all match the same node.
                                if (fieldValue.Equals(t.FieldValue))
                                {
                                    foundNode = node;
                                    break;
                                }
                            }
                            if (foundNode == null)
                            {
                                // DBNull cells give an empty string here and get the localized
                                // empty caption, while the tag keeps the raw value for matching.
                                if (fieldValue == null || String.IsNullOrEmpty(fieldValue.ToString()))
                                {
                                    foundNode = currentNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));

                                }
                                else
                                {
                                    foundNode = currentNode.Nodes.Add(fieldValue.ToString());
                                }
                                foundNode.Tag = new TreeViewTag(field, fieldValue);
                            }
                            currentNode = foundNode;
                        }
                    }

                    // Rows with identical group values share a leaf, so that leaf's list grows
                    // with each of them.
                    if (!_treeRows.ContainsKey(currentNode))
                    {
                        _treeRows.Add(currentNode, new List<DataRow>());
                    }
                    _treeRows[currentNode].Add(row);
                }
                treeView.EndUpdate();
                rootNode.Expand();
                // Setting SelectedNode raises AfterSelect, which fills the grid with all rows
                // under the root.
                treeView.SelectedNode = rootNode;

                if (SortTreeView)
                {
                    // The default view sort is cleared again so the source table's view is left
                    // unsorted.
                    _dataTable.DefaultView.Sort = "";
                }
            }
            else
            {
                TreeViewController.UpdateTree(_groupFields);

            }

        }
        #region Remove elements
        /// <summary>
        /// Removes every source row whose Id column holds one of the given ids, then every grid row
        /// with such an Id. Both passes gather rows first and remove afterwards, since a collection
        /// cannot be changed while it is enumerated; both Id columns must hold boxed Int32 values
        /// for the casts.
        /// </summary>
        public void RemoveElementsFromDataTableTreeView(HashSet<Int32> ElementIdsForRemove)
        {
            if (ElementIdsForRemove != null && ElementIdsForRemove.Count > 0)
            {
                HashSet<DataRow> osumd_DataRows_TOremove = new HashSet<DataRow>();
                foreach (DataRow drDataTable in _dataTable.Rows)
                {
                    if (ElementIdsForRemove.Contains((Int32)drDataTable["Id"]) && !osumd_DataRows_TOremove.Contains(drDataTable))
                    {
                        osumd_DataRows_TOremove.Add(drDataTable);
                    }

                }
                if (osumd_DataRows_TOremove != null && osumd_DataRows_TOremove.Count > 0)
                {
                    foreach (DataRow drDataRowTOremove in osumd_DataRows_TOremove)
                    {
                        // Removed rows become Detached; the lists in _treeRows still hold them,
                        // but ViewGridRows skips Detached rows, so the next node selection no
                        // longer shows them.
                        _dataTable.Rows.Remove(drDataRowTOremove);
                    }
                    _dataTable.AcceptChanges();
                }

                //GRID 

                try
                {
                // Grid failures, such as a missing Id column, are swallowed after the source table
                // has already changed.
                HashSet<DataGridViewRow> osumd_DataGridRows_TOremove_InTree = new HashSet<DataGridViewRow>();
                foreach (DataGridViewRow drDataGridViewRow in dataGridView.Rows)
                {
                    if (!drDataGridViewRow.IsNewRow && ElementIdsForRemove.Contains((Int32)drDataGridViewRow.Cells["Id"].Value) 
                                                    && !osumd_DataGridRows_TOremove_InTree.Contains(drDataGridViewRow))
                    {
                        osumd_DataGridRows_TOremove_InTree.Add(drDataGridViewRow);
                    }
                }
                    if (osumd_DataGridRows_TOremove_InTree != null && osumd_DataGridRows_TOremove_InTree.Count > 0)
                    {
                        foreach (DataGridViewRow drDataRowTOremove_inTREE in osumd_DataGridRows_TOremove_InTree)
                        {
                            dataGridView.Rows.Remove(drDataRowTOremove_inTREE);
                        }
                    }
                }catch
                {
                }
            }
        }
        #endregion Remove elements
        #region Add rows
        /// <summary>
        /// Adds table rows to the existing tree without clearing it: the first root node is reused
        /// or created, each non-deleted row of _dataTable.Rows is routed by the same field walk as
        /// UpdateTree, and a row is appended to its leaf only when not listed there yet. Rows never
        /// leave nodes they already sit in, and neither the selection nor the grid changes.
        /// </summary>
        public void AddNewDataRowentryToTreeView()
        {
            treeView.BeginUpdate();

            TreeNode rootNode = null;
            if (treeView.Nodes == null || treeView.Nodes.Count == 0)
            {
                if (_uidoc != null && _uidoc.Document != null
                    && _uidoc.Document.ProjectInformation != null
                    && !String.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                {
                    rootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                }
                else
                {
                    rootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                }
            }
            else
            {
                rootNode = treeView.Nodes[0];
            }
            foreach (DataRow row in _dataTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow workingNewRow = row;
                TreeNode currentNode = rootNode;
                foreach (String field in _groupFields)
                {
                    if (_dataTable.Columns.Contains(field))
                    {
                        object fieldValue = workingNewRow[field];
                        TreeNode foundNode = null;
                        foreach (TreeNode node in currentNode.Nodes)
                        {
                            TreeViewTag t = node.Tag as TreeViewTag;
                            if (fieldValue.Equals(t.FieldValue))
                            {
                                foundNode = node;
                                break;
                            }
                        }
                        if (foundNode == null)
                        {
                            if (fieldValue == null || String.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                foundNode = currentNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));

                            }
                            else
                            {
                                foundNode = currentNode.Nodes.Add(fieldValue.ToString());
                            }
                            foundNode.Tag = new TreeViewTag(field, fieldValue);
                        }
                        currentNode = foundNode;
                    }
                }

                if (!_treeRows.ContainsKey(currentNode))
                {
                    _treeRows.Add(currentNode, new List<DataRow>());
                }
                // The Contains check keeps repeated calls from listing a row twice; its cost grows
                // with the size of the leaf.
                if (!_treeRows[currentNode].Contains(workingNewRow))
                {
                    _treeRows[currentNode].Add(workingNewRow);
                }
            }
            treeView.EndUpdate();
        }
        /// <summary>
        /// Returns the first default-view row whose ZALTEZAElementHid cell holds an ElementInfoCS with
        /// this Id, or null. Rows where the lookup throws, for example with no such column, are
        /// passed over.
        /// </summary>
        private DataRow GetDataRowByElementId(int elementId)
        {
            DataRow dataRowsTMP = null;
            foreach (DataRowView drvi in _dataTable.DefaultView)
            {
                DataRow dr = drvi.Row;
                try
                {
                    ElementInfoCS ei = dr["ZALTEZAElementHid"] as ElementInfoCS;
                    if (ei != null && ei.Id == elementId)
                    {
                        return dr;
                    }
                }
                catch
                {
                }
            }

            return dataRowsTMP;
        }

        #endregion Add rows

        /// <summary>
        /// Nodes tagged with TreeViewNodeCommands go to the hosting form, if it implements
        /// ITreeViewNodeCommandsProceeder, and the grid is left alone. Any other node rebuilds the
        /// grid from its subtree: the row map is cleared, a temporary table built, the row filter
        /// refreshed when allowed, rows copied and bound, and then the notification events follow.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeViewNodeCommands commands = e.Node.Tag as TreeViewNodeCommands;
            if (commands != null)
            {
                ITreeViewNodeCommandsProceeder proceeder = this.FindForm() as ITreeViewNodeCommandsProceeder;
                if (proceeder != null)
                {
                    proceeder.AfterSelect(ref dataGridView, e.Node);
                }
                return;
            }
            // Cleared before ViewGridRows, which adds a fresh entry for every copied row.
            _newOldRows.Clear();
            DataTable t = GetTmpTable();
            if (!DataSettingsStarted)
            {
                SetRowFilter(e.Node);
                // _resetRowFilterGrid, set by Remove All Filters and by tree clicks, empties the
                // grid filter once and is then cleared.
                if (_resetRowFilterGrid)
                {
                    sortOBJ.RowFilterGrid = new List<KeyValue>();
                    _resetRowFilterGrid = false;
                }
            }
            ViewGridRows(t, e.Node);
            ShowTmpTable(t);
            if (TreeAfterSelect != null)
            {
                TreeAfterSelect(sender, e);
            }
            if (RowCountChanged != null)
            {
                RowCountChanged(dataGridView.Rows.Count, null);
            }
            if (SelectAllRowsAfterTreeViewSelectionChanged && dataGridView != null && dataGridView.Rows.Count > 0)
            {
                SelectAllRows(sender, e);
            }
        }

        /// <summary>
        /// Selects all cells, wrapped in the BeforeSelectColumns and AfterSelectColumns events;
        /// does nothing unless SelectAllRowsAfterTreeViewSelectionChanged is set and the grid has
        /// rows, and failures are ignored.
        /// </summary>
        public void SelectAllRows(object sender, TreeViewEventArgs e)
        {
            if (SelectAllRowsAfterTreeViewSelectionChanged && dataGridView != null && dataGridView.Rows.Count > 0)
            {
                try
                {
                    if (BeforeSelectColumns != null)
                    {
                        BeforeSelectColumns(sender, e);
                    }
                    dataGridView.SelectAll();
                    if (AfterSelectColumns != null)
                    {
                        AfterSelectColumns(sender, e);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Depth first, children before the node's own rows, so selecting a node shows every row
        /// beneath it. Deleted and Detached rows are skipped, since their values can no longer be
        /// read; each copy is mapped back to its source row in _newOldRows.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                ViewGridRows(t, child);
            }
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        DataRow newRow = t.NewRow();
                        foreach (DataColumn c in t.Columns)
                        {
                            // Only the temporary table's columns are copied, so hidden columns
                            // stay in the source alone.
                            newRow[c.ColumnName] = row[c.ColumnName];
                        }
                        _newOldRows.Add(newRow, row);
                        t.Rows.Add(newRow);
                    }
                }
            }
        }
        #endregion TreeView

        #region DataGridView 
        /// <summary>
        /// Binds t to the grid, then decorates the newly generated columns: tooltips, a back colour
        /// on the group columns, and the remembered widths.
        /// </summary>
        private void ShowTmpTable(DataTable t)
        {
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }
            dataGridView.DataSource = null;
            System.GC.Collect();
            dataGridView.DataSource = t;
            if (ParameterData != null)
            {
                ParameterData.SetToolTips(ref dataGridView);
            }
            foreach (string field in _groupFields)
            {
                if (_dataTable.Columns.Contains(field) && dataGridView.Columns.Contains(field))
                {
                    dataGridView.Columns[field].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                }
            }
            // The width handler is detached while widths are restored, since each assignment
            // raises ColumnWidthChanged and the handler would write into _columnsWidths while its
            // keys are being enumerated.
            dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            foreach (string columnName in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(columnName))
                {
                    dataGridView.Columns[columnName].Width = _columnsWidths[columnName];
                }
            }
            dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            if (DataSourceChanged != null)
            {
                DataSourceChanged(dataGridView, new EventArgs());
            }
        }

        /// <summary>
        /// Builds an empty table with the grid's columns: group fields first, read-only and only
        /// when visible or when no visible list is set, then the visible columns in list order, or
        /// else every other source column in table order. Example: fields [Level], visible [Name,
        /// Level, Area] give Level (read-only), Name, Area.
        /// </summary>
        private DataTable GetTmpTable()
        {
            DataTable t = new DataTable();
            foreach (string field in _groupFields)
            {
                if (_dataTable.Columns.Contains(field)
                    && (_visibleColumns == null || _visibleColumns.Contains(field))
                    && !t.Columns.Contains(field))
                {
                    // Read-only group columns make cmGrid_Opening disable Change Value, so values
                    // that decide a row's tree node cannot be edited in the grid.
                    t.Columns.Add(field, _dataTable.Columns[field].DataType).ReadOnly = true;
                }
            }
            if (_visibleColumns != null)
            {
                foreach (string columnName in _visibleColumns)
                {
                    if (_dataTable.Columns.Contains(columnName, true) && !_groupFields.Contains(columnName) && !t.Columns.Contains(columnName, true))
                    {
                        t.Columns.Add(columnName, _dataTable.Columns[columnName].DataType);
                    }
                }
            }
            else
            {
                foreach (DataColumn c in _dataTable.Columns)
                {
                    if (!_groupFields.Contains(c.ColumnName) && !t.Columns.Contains(c.ColumnName))
                    {
                        t.Columns.Add(c.ColumnName, c.DataType);
                    }
                }
            }
            return t;
        }

        #region miDistinctValues_Click
        /// <summary>
        /// Shows the distinct values of each selected visible column side by side and, on OK,
        /// filters the grid by the values the user picks.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewCell> selectedCellsEnumerable = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible);
            IEnumerable<DataGridViewColumn> selectedColumns = selectedCellsEnumerable.Select(cell => cell.OwningColumn).Distinct();
            //create the distinctValuesTable
            DataTable distinctValuesTable = new DataTable();
            Dictionary<string, string> headerTextByColumnName = new Dictionary<string, string>();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Columns are added in grid order, not in selection order.
                if (selectedColumns.Contains(column) && !distinctValuesTable.Columns.Contains(column.Name, true))
                {
                    distinctValuesTable.Columns.Add(column.Name, column.ValueType);
                    headerTextByColumnName.Add(column.Name, column.HeaderText);
                }
            }

            //fill the distinctValuesTable
            IEnumerator<DataGridViewColumn> ier = selectedColumns.GetEnumerator();
            while (ier.MoveNext())
            {
                DataGridViewColumn column = ier.Current;

                // Only visible rows count, DBNull is left out, and values are ordered before
                // duplicates are removed.
                IEnumerable<object> distinctValues = dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[column.Index].Value != DBNull.Value).OrderBy(row => row.Cells[column.Index].Value).Select(row => row.Cells[column.Index].Value).Distinct();

                // Each column fills rows from the top on its own, so row k holds the k-th value of
                // every column. Example: Level with 1, 2, 3 and Type with A, B give three rows,
                // the third without a Type.
                int i = 0;
                foreach (object value in distinctValues)
                {
                    DataRow dataRow;
                    if (i < distinctValuesTable.Rows.Count)
                    {
                        dataRow = distinctValuesTable.Rows[i];
                    }
                    else
                    {
                        dataRow = distinctValuesTable.NewRow();
                        distinctValuesTable.Rows.Add(dataRow);
                    }
                    dataRow[column.Name] = value;
                    i++;
                }

            }

            //Show the DistinctValuesForm
            DistinctValuesForm frm = new DistinctValuesForm(distinctValuesTable, headerTextByColumnName);
            // 120 pixels per column, used only when the result lies between 300 and the control's
            // width; otherwise the form keeps its own width.
            double frmWidth = distinctValuesTable.Columns.Count * 120;
            if (frmWidth < this.Width && frmWidth > 300)
            {
                frm.Width = (int)frmWidth;
            }
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                //find the selectedCells
                List<DataGridViewCell> selected = new List<DataGridViewCell>();
                // Each picked value is mapped to the first grid cell in the same-named column
                // holding an equal value, and those grid cells become the filter.
                foreach (DataGridViewCell cell in frm.SelectedCells)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            selected.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }

                // The picks are also stored as text in RowFilterGrid so SetUiData can replay them
                // later.
                sortOBJ.RowFilterGrid = GetDictionary(selected);
                FilterByCells(selected);
            }

            if (RowCountChanged != null)
            {
                RowCountChanged(dataGridView.Rows.Count, null);
            }
        }
        #endregion miDistinctValues_Click
        #region DataGridView events
        /// <summary>
        /// Handling DataError at all keeps the grid from showing its default error dialog; invalid
        /// input is dropped silently.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Writes the whole edited grid row back into its source row, column by column, so the
        /// source table stays current. Columns that cannot be written, for example on a type
        /// mismatch, are skipped one by one; header changes (row -1) and unmapped rows are ignored.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow row = (dataGridView.Rows[e.RowIndex].DataBoundItem as DataRowView).Row;
                if (_newOldRows.ContainsKey(row))
                {
                    DataRow oldRow = _newOldRows[row];
                    foreach (DataColumn c in row.Table.Columns)
                    {
                        try
                        {
                            oldRow[c.ColumnName] = row[c.ColumnName];
                        }
                        catch { }
                    }
                }

            }
        }
        #endregion DataGridView events
        #endregion DataGridView

        #region ContextMenuStrip
        /// <summary>
        /// Change Value and Select Column need a selection within exactly one column; Change Value
        /// also needs a writable column and no read-only selected cell. Delete needs whole rows
        /// selected, and the other items are left as they are.
        /// </summary>
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<DataGridViewColumn> columns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (columns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (!columns[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }


            if (dataGridView.SelectedRows.Count == 0)
            {
                menuItemDeleteRows.Enabled = false;
            }
            else
            {
                menuItemDeleteRows.Enabled = true;
            }

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }
        #endregion ContextMenuStrip

        #region Change Value
        /// <summary>
        /// Asks for one value, with the first selected cell as template, and writes it into every
        /// writable selected cell; each write reaches the source row through CellValueChanged. The
        /// two BidBrowserModify2 calls bracket the writes and share the column name and old values
        /// captured before them.
        /// </summary>
        public void miChangeValue_Click(object sender, EventArgs e)
        {

            if (dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue frm = new FormGetValue(Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.OK)
                {
                    String columnWhichWasSorted = "";
                    List<Tuple<DataRow, string>> oldValues = new List<Tuple<DataRow, string>>();
                    BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out columnWhichWasSorted, out oldValues);
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (!cell.ReadOnly)
                        {
                            cell.Value = frm.ReturnValue;
                        }
                    }
                    BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, columnWhichWasSorted, oldValues);

                    buttonExport2Excel.Focus();



                }


            }
        }


        private void ChangeFamilyTypeEPP()
        {
        }

        #endregion Change Value

        #region Delete Rows
        /// <summary>
        /// Deletes only whole selected rows. Each grid row's source row is looked up in _newOldRows
        /// and both rows are deleted; a row missing from the map throws, which hides the progress
        /// window and raises AfterDelete. With RowDeleted subscribers the gathered Revit elements
        /// are deleted too, and the tree is rebuilt.
        /// </summary>
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    if (BeforeDelete != null)
                    {
                        BeforeDelete(sender, e);
                    }
                    List<DataRow> deletedRows = new List<DataRow>(dataGridView.SelectedRows.Count);
                    ElementSet elementSetForDelete = new ElementSet();
                    foreach (DataGridViewRow row in dataGridView.SelectedRows)
                    {
                        // DataBoundItem is a view over the temporary table's row, which is the key
                        // into _newOldRows.
                        deletedRows.Add((row.DataBoundItem as DataRowView).Row);
                        // Elements are gathered only with a RowDeleted subscriber and an
                        // ZALTEZAElementHid column. The cell may hold an Element or an ElementInfoCS;
                        // a failed insert skips that element.
                        if (RowDeleted != null && row.DataGridView.Columns.Contains("ZALTEZAElementHid"))
                        {
                            if (row.Cells["ZALTEZAElementHid"].Value is Autodesk.Revit.DB.Element)
                            {
                                Autodesk.Revit.DB.Element el = row.Cells["ZALTEZAElementHid"].Value as Autodesk.Revit.DB.Element;
                                if (e != null)
                                {
                                    try
                                    {
                                        elementSetForDelete.Insert(el);
                                    }
                                    catch { }
                                }
                            }
                            if (row.Cells["ZALTEZAElementHid"].Value is ElementInfoCS)
                            {
                                ElementInfoCS el = row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
                                if (el != null && el.Element != null)
                                {
                                    try
                                    {
                                        elementSetForDelete.Insert(el.Element);
                                    }
                                    catch { }
                                }
                            }

                        }

                    }
                    DataTable dt = dataGridView.DataSource as DataTable;
                    // The progress window shows a marquee during deletion and is hidden on both
                    // success and failure.
                    Ac.Gui.Forms.Progress.Show(Localization.GetString("messageBoxCaptionDeletingElements"), true);
                    Ac.Gui.Forms.Progress.ProgressMargue();
                    int numberOfElementsForDeleting = deletedRows.Count;
                    int totalQuantity = deletedRows.Count;

                    for (int i = 0; i < deletedRows.Count; i++)
                    {
                        Ac.Gui.Forms.Progress.SetComment(String.Format(
                                                                            Localization.GetString("messageDeletingElement"),
                                                                            numberOfElementsForDeleting.ToString(),
                                                                            totalQuantity));

                        DataRow treeRow = _newOldRows[deletedRows[i]];
                        _newOldRows.Remove(deletedRows[i]);
                        // Deleting the source row marks it Deleted, or detaches it if it was only
                        // Added, so ViewGridRows and the rebuilt tree skip it; deleting the
                        // temporary row removes it from the bound grid.
                        treeRow.Delete();
                        deletedRows[i].Delete();
                        // AfterDelete fires once, on the last iteration, after every row has been
                        // deleted.
                        if ((numberOfElementsForDeleting - 1) == i)
                        {
                            if (AfterDelete != null)
                            {
                                AfterDelete(sender, e);
                            }
                        }

                    }
                    

                    // RowDeleted is not raised here; having subscribers only decides whether the
                    // Revit elements are deleted.
                    if (RowDeleted != null)
                    {
                        DeleteElements(elementSetForDelete);
                    }
                    Ac.Gui.Forms.Progress.Hide();
                    // Rebuilding the tree drops deleted rows, since the default view leaves them
                    // out, and reselects the root.
                    UpdateTree();
                }
                catch (Exception)
                {
                    Ac.Gui.Forms.Progress.Hide();
                    if (AfterDelete != null)
                    {
                        AfterDelete(sender, e);
                    }
                }
            }
        }


        /// <summary>
        /// Deletes the gathered elements from the active document only when there are any and
        /// command data exists; failures are swallowed, and rows already deleted stay deleted.
        /// </summary>
        private void DeleteElements(Autodesk.Revit.DB.ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0 && _commandData != null)
                {
                    ElementInfoCS.DeleteElement(
                                                _commandData.Application.ActiveUIDocument.Document,
                                                elementSetForDelete);
                }
            }
            catch
            {
            }
        }
        private void BidBrowser_Load(object sender, EventArgs e)
        {

        }
        #endregion Delete Rows

        #region Column width
        /// <summary>
        /// Remembers the width under the column name so ShowTmpTable can reapply it after the next
        /// rebind.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }
        #endregion Column width

        /// <summary>
        /// Only swaps the source table; the tree and _treeRows still hold the old rows until
        /// UpdateTree runs.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;

        }

        #region BidClassGrud

        #region sortowanie 2012.01.12
        #region MiSortFilterClick 2
        /// <summary>
        /// Lets the user choose sort fields in a dialog fed by a sort controller over the grid,
        /// then sorts the grid by them; the dialog edits af, whose selected fields are read back
        /// afterwards. The saved cell index is reapplied after sorting, so the caret keeps its
        /// position, usually on another row.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            FormConfgirueFilter frm;
            BidBrowserSortControler sc = new BidBrowserSortControler(dataGridView);
            ElementFilter af = null;
            ElementFilterSelected frs = null;
            sc.GetFilter(out af, out frs);
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1;
                RowIndex = -1;
            }
            frm = new FormConfgirueFilter(af, frs, Localization.GetString("message052"));
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                try
                {
                    ElementFilterSelected fff = af.DeserializeSelected();
                    List<string> l = fff.Fields;
                    SortDataGridView(l);
                    if (ColumnIndex >= 0 && RowIndex >= 0)
                    {
                        try
                        {
                            dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                        catch { }
                    }
                }
                catch (Exception ee)
                {
                    Utilities.DebugUtilities.WriteLine("miSort_Click(object sender, EventArgs e)", ee);
                }
            }
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// Rebuilds the grid in a new order rather than sorting in place: the current grid table's
        /// default view is sorted and its rows copied in that order into a fresh temporary table.
        /// Each new row is mapped to the source row its old row pointed to, found in the copy of
        /// _newOldRows taken before clearing; with a SortDataEvent subscriber, that handler does
        /// the copying instead.
        /// </summary>
        public void SortDataGridView(List<string> fields)
        {
            try
            {
                DataTable dt = dataGridView.DataSource as DataTable;
                Dictionary<DataRow, DataRow> sourceRows = new Dictionary<DataRow, DataRow>(_newOldRows);
                _newOldRows.Clear();
                if (dt != null)
                {
                    DataTable t = GetTmpTable();

                    if (SortDataEvent == null)
                    {
                        DataView dv = dt.DefaultView;
                        // Assigning an invalid sort expression throws, which lands in the catch
                        // below and resets sortOBJ.Sort to empty.
                        dv.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        sortOBJ.Sort = fields;

                        foreach (DataRowView rowView in dv)
                        {
                            DataRow workingRowOld = rowView.Row;
                            DataRow newRow = t.NewRow();





                            foreach (DataColumn c in dt.Columns)
                            {
                                if (t.Columns.Contains(c.ColumnName))
                                {
                                    newRow[c.ColumnName] = workingRowOld[c.ColumnName];
                                }
                            }




                            t.Rows.Add(newRow);





                            // Rows that were not in the map become their own source.
                            _newOldRows.Add(newRow, sourceRows.ContainsKey(workingRowOld) ? sourceRows[workingRowOld] : workingRowOld);
                        }
                    }
                    else
                    {
                        // The handler receives the old and new tables, the fields and the cleared
                        // map, and fills t and the map; sortOBJ.Sort is not updated in this
                        // branch.
                        BidBrowserSortDataEventArgs bidBrowserSort
                                        = new BidBrowserSortDataEventArgs(dt, t, fields, _newOldRows);
                        SortDataEvent(this, bidBrowserSort);
                    }
                    ShowTmpTable(t);
                }
            }
            catch (Exception e)
            {
                sortOBJ.Sort = new List<string>();
                Utilities.DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", e);
            }

            return;
        }
        #endregion MiSortFilterClick 
        #region MiSortFilterClick 2
        /// <summary>
        /// Reselects the tree node that sortOBJ.RowFilter describes. It runs once until
        /// DataSettingsStarted is cleared, and only with a single root; the flag also makes the
        /// resulting AfterSelect keep the filter. If the path cannot be followed to its end, the
        /// filter is emptied and the root selected.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted)
            {
                return;
            }
            DataSettingsStarted = true;

            if (treeView.Nodes != null)
            {
                if (treeView.Nodes.Count == 1)
                {
                    bool allNodesFound = false;
                    int a = 0;

                    ExpandNodes(treeView.Nodes[0], ref a, ref allNodesFound);
                    if (!allNodesFound)
                    {
                        try
                        {
                            sortOBJ.RowFilter = new List<KeyValue>();
                            treeView.SelectedNode = treeView.Nodes[0];
                            treeView.Focus();
                        }
                        catch { }
                    }
                }
            }

        }




        /// <summary>
        /// Follows sortOBJ.RowFilter one entry per tree level by node text, expanding each match,
        /// and selects the node where the entries run out; empty values match the localized empty
        /// caption. Example: filter [Level=L1, Type=A] expands L1, then A, and selects A with
        /// allNodesFound true; if A is missing, allNodesFound ends false. An empty filter selects
        /// the root but leaves allNodesFound false.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound)
        {
            if (sortOBJ.RowFilter.Count <= index)
            {
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }
            bool isNodeInSortFilter = false;
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Text == sortOBJ.RowFilter[index].Value.ToString()
                    || (child.Text == Utilities.Utilities.GetMessageText
                                                ("globalCaptionEmptyPlus")
                                                        && String.IsNullOrEmpty(sortOBJ.RowFilter[index].Value.ToString())))
                {
                    child.Expand();
                    index++;
                    allNodesFound = true;
                    isNodeInSortFilter = true;
                    ExpandNodes(child, ref index, ref allNodesFound);
                    break;
                }
            }
            if (isNodeInSortFilter && allNodesFound)
            {
                return;
            }
            allNodesFound = false;
        }


        /// <summary>
        /// The first available source decides the tree-path filter: a host form implementing
        /// IBidBrowserForm, then one implementing IBidBrowserSortFilter3 with a controller, then
        /// SetRowFilterEvent with the node in a list; with none of them the filter is just emptied.
        /// </summary>
        private void SetRowFilter(TreeNode node)
        {
            System.Windows.Forms.Form f = this.FindForm();
            IBidBrowserForm bbf = f as IBidBrowserForm;
            if (bbf != null)
            {
                bbf.SetRowFilter(node);
                return;
            }
            IBidBrowserSortFilter3 isortfilter = f as IBidBrowserSortFilter3;
            if (isortfilter != null && isortfilter.SortFilterController != null)
            {
                isortfilter.SortFilterController.SetRowFilter(sortOBJ, node);
                return;
            }
            if (SetRowFilterEvent != null)
            {
                List<Object> list = new List<object>();
                list.Add(node);
                ListOfObjectsEventArgs e = new ListOfObjectsEventArgs(list);
                SetRowFilterEvent(this, e);
                return;
            }
            sortOBJ.RowFilter.Clear();
        }

        /// <summary>
        /// Collects tags from the node up to, but not including, the root, deepest first: node A
        /// under L1 gives [A's tag, L1's tag].
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<TreeViewTag> fields)
        {
            if (node.Parent == null)
            {
                return;
            }
            fields.Add(node.Tag as TreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }




        #endregion MiSortFilterClick 
        #region DataGridView Sorted 2
        /// <summary>
        /// Marks that the grid sorted itself and remembers the first selected cell, so the header
        /// click handler can react and restore the position.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            sorted = true;
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ee)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                Utilities.DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", ee);
            }
        }


        #endregion DataGridView Sorted
        #region DataGridView Sorted 3
        /// <summary>
        /// Set by dataGridView_Sorted and cleared by the header click handler, so a header click
        /// acts only after the grid has sorted.
        /// </summary>
        private bool sorted;

        /// <summary>
        /// After a grid sort, records the clicked column as the only sort field. With a
        /// SortDataEvent subscriber the grid is rebuilt through it; otherwise the grid keeps its
        /// own sort and the row map stays valid, as it is keyed by row. Either way the saved cell
        /// position is reapplied and cleared.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (sorted)
            {
                sortOBJ.Sort = new List<string>();
                try
                {
                    sortOBJ.Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);
                    if (SortDataEvent != null)
                    {
                        DataTable dt = dataGridView.DataSource as DataTable;
                        _newOldRows.Clear();
                        if (dt != null)
                        {
                            DataTable t = GetTmpTable();
                            BidBrowserSortDataEventArgs bidBrowserSort
                                            = new BidBrowserSortDataEventArgs(dt, t, sortOBJ.Sort, _newOldRows);
                            SortDataEvent(this, bidBrowserSort);
                            // The grid shows the handler's Temporary table.
                            ShowTmpTable(bidBrowserSort.Temporary);
                        }
                    }
                    SetCurrentCell();
                }
                catch (Exception ee)
                {
                    Utilities.DebugUtilities.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ee);
                }

                ColumnIndex = -1;
                RowIndex = -1;
                System.GC.Collect();
                sorted = false;
            }
        }
        /// <summary>
        /// Moves the current cell to the saved indexes when both are set; an invalid index is
        /// ignored and the indexes are cleared in either case.
        /// </summary>
        private void SetCurrentCell()
        {
            if (ColumnIndex >= 0 && RowIndex >= 0)
            {
                try
                {
                    dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                }
                catch { }
                finally
                {
                    RowIndex = -1;
                    ColumnIndex = -1;
                }
            }
        }
        
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            DataSettingsStarted = false;//on false, the table refched all data according to filter. on true, the table refresh no data. prebefore performence
            // The next selection also drops the grid filter.
            _resetRowFilterGrid = true;
        }
        #endregion DataGridView Sorted
        #endregion sortowanie
        #endregion

        #region Columns select

        /// <summary>
        /// One-shot request, consumed by treeView_AfterSelect, to empty sortOBJ.RowFilterGrid.
        /// </summary>
        public bool _resetRowFilterGrid = false;
        #endregion Colum2013ns select

        #region Cell select
        /// <summary>
        /// Cells of the last Filter by Selected Data command.
        /// </summary>
        List<DataGridViewCell> selected;

        /// <summary>
        /// Stores the selected cells as text pairs in RowFilterGrid, so SetUiData can replay them,
        /// and filters the grid by those pairs.
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            selected = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                selected.Add(cell);
            }
            sortOBJ.RowFilterGrid = GetDictionary(selected);
            FilterByCells(sortOBJ.RowFilterGrid);
            if (RowCountChanged != null)
            {
                RowCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// One column-name and value-text pair per cell, duplicates kept; a DBNull value gives
        /// empty text.
        /// </summary>
        private List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            List<KeyValue> list = new List<KeyValue>();
            foreach (DataGridViewCell cell in cells)
            {
                list.Add(new KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
            }
            return list;
        }

        /// <summary>
        /// Keeps the grid rows that match the given cells and rebinds. Cells are grouped by column:
        /// a row must equal one of the cell values in every column that has cells. Example: cells
        /// Level=1, Level=2 and Type=A keep row (2,A) and drop (2,B). Filtering starts from the
        /// rows shown, so repeated filters narrow further.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable t = GetTmpTable();
            Dictionary<int, bool> columnMatches = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                columnMatches.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!columnMatches.ContainsKey(cell.ColumnIndex))
                    {
                        columnMatches.Add(cell.ColumnIndex, false);
                    }
                    // Equals compares the stored objects, so the types must match as well as the
                    // values.
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        columnMatches[cell.ColumnIndex] = true;
                    }
                }
                bool show = true;
                foreach (bool match in columnMatches.Values)
                {
                    if (!match)
                    {
                        show = false;
                        break;
                    }
                }
                DataRow gridRow = (row.DataBoundItem as DataRowView).Row;
                // Every shown row must be in the map, or this indexer throws; the entry moves to
                // the new copy so the row still leads to its source.
                DataRow treeRow = _newOldRows[gridRow];
                _newOldRows.Remove(gridRow);
                if (show)
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn c in t.Columns)
                    {
                        newRow[c.ColumnName] = gridRow[c.ColumnName];
                    }
                    t.Rows.Add(newRow);
                    _newOldRows.Add(newRow, treeRow);
                }
            }
            ShowTmpTable(t);
        }

        /// <summary>
        /// Same rule as the cell overload but compares text: a row passes when, for every key
        /// column, its cell text equals one of that column's values. A key naming no grid column
        /// throws, and rows missing from the map keep themselves as source.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable t = GetTmpTable();
            Dictionary<int, bool> columnMatches = new Dictionary<int, bool>(filterData.Count);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                columnMatches.Clear();
                foreach (KeyValue k in filterData)
                {
                    DataGridViewColumn column = dataGridView.Columns[k.Key];
                    if (!columnMatches.ContainsKey(column.Index))
                    {
                        columnMatches.Add(column.Index, false);
                    }
                    if (row.Cells[column.Index].Value.ToString() == k.Value)
                    {
                        columnMatches[column.Index] = true;
                    }
                }
                bool show = true;
                foreach (bool match in columnMatches.Values)
                {
                    if (!match)
                    {
                        show = false;
                        break;
                    }
                }
                DataRow gridRow = (row.DataBoundItem as DataRowView).Row;
                DataRow treeRow = null;
                if (_newOldRows.ContainsKey(gridRow))
                {
                    treeRow = _newOldRows[gridRow];
                    _newOldRows.Remove(gridRow);
                }
                else
                {
                    treeRow = gridRow;
                }
                if (show)
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn c in t.Columns)
                    {
                        newRow[c.ColumnName] = gridRow[c.ColumnName];
                    }
                    t.Rows.Add(newRow);
                    _newOldRows.Add(newRow, treeRow);
                }
            }
            ShowTmpTable(t);
        }

        /// <summary>
        /// Keeps the grid rows for which showRow returns true, given the bound DataRow, and
        /// rebinds; a null predicate leaves the grid empty, and each grid row must be in
        /// _newOldRows.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            DataTable t = GetTmpTable();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow gridRow = (row.DataBoundItem as DataRowView).Row;
                DataRow treeRow = _newOldRows[gridRow];
                _newOldRows.Remove(gridRow);
                if (showRow != null && showRow(gridRow))
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn c in t.Columns)
                    {
                        try
                        {
                            newRow[c.ColumnName] = gridRow[c.ColumnName];
                        }
                        catch { }
                    }
                    t.Rows.Add(newRow);
                    _newOldRows.Add(newRow, treeRow);
                }
            }
            ShowTmpTable(t);
        }
        #region Row filter

        /// <summary>
        /// A null list passes; otherwise every pair's column must exist in dt and the row's value
        /// text must equal the pair's text exactly. Example: pair Level / "1" passes a row whose
        /// Level holds the integer 1.
        /// </summary>
        private bool CheckRowFilter(List<KeyValue> list, DataTable dt, DataRow row)
        {
            try
            {
                if (list != null)
                {
                    foreach (KeyValue k in list)
                    {
                        if (!dt.Columns.Contains(k.Key))
                        {
                            return false;
                        }
                        if (row[k.Key].ToString() != k.Value)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ee)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ee);
            }

            return false;
        }
        #endregion Row filter
        #endregion Cell select

        #region CreateAssemblies
        /// <summary>
        /// Collects element infos from the grid and creates assemblies from them. With one selected
        /// row, one selected cell, cells all on one row, or no selection, every grid row's element
        /// is used; otherwise the selected rows and the rows of selected cells are used.
        /// </summary>
        public void menuItemCreateAssembly_Click(object sender, EventArgs e)
        {
            string nmTMP = "";
            if (this.dataGridView.SelectedRows.Count == 1 || this.dataGridView.SelectedCells.Count == 1 || IsSelectedCellsOnSameRow(this.dataGridView.SelectedCells))
            {
                var list = new List<ElementInfoCS>();
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    list.Add(row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                }

                GroupByHostIdAndCreateAssemblystFromElementInfo(list, nmTMP);

            }
            else if (this.dataGridView.SelectedRows.Count > 1 || !IsSelectedCellsOnSameRow(this.dataGridView.SelectedCells))
            {
                var list = new List<ElementInfoCS>();
                var rowIndex = new List<int>();
                foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                {
                    list.Add(row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                    rowIndex.Add(row.Index);
                }
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    if (!rowIndex.Contains(cell.RowIndex))
                    {
                        list.Add(cell.OwningRow.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                    }
                }


                GroupByHostIdAndCreateAssemblystFromElementInfo(list, nmTMP);
            }
        }

        /// <summary>
        /// True when all cells share one row, and also for an empty selection.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int targetRowIndex = -1;
            foreach (DataGridViewCell item in dataGridViewSelectedCellCollection)
            {
                if (targetRowIndex != -1)
                {
                    if (item.RowIndex != targetRowIndex)
                    {
                        return false;
                    }
                }
                else
                {
                    targetRowIndex = item.RowIndex;
                }
            }
            return true;
        }

        /// <summary>
        /// Groups the elements by host id and creates one assembly per group inside a transaction,
        /// named after a host parameter the user picks; cancelling that pick ends without changes.
        /// Assemblies are created and committed first, then renamed in a second start of the same
        /// transaction, and a message reports how many were created.
        /// </summary>
        private void GroupByHostIdAndCreateAssemblystFromElementInfo(List<ElementInfoCS> elementsForAssemblies, string nameTemplate)
        {
            AssemblyCreationController assemblyTest = new AssemblyCreationController();

            // Groups are ordered by the host id text, so "100" comes before "20".
            var elementsByHostId = elementsForAssemblies.Select(row => new { fs1 = row, fs = row }).Select(row => new { one_row = row.fs, id = row.fs.HostID, fs = row.fs }).GroupBy(a => a.id, row => row.fs).OrderBy(g => g.Key);




            Int32 counter = 1;

            Definition parameter = FindHostElementsParameters(elementsForAssemblies);
            if (parameter == null)
            {
                return;
            }
            int numberOfassemblies = 0;

            Dictionary<AssemblyInstance, String> mapOfAssemblyKeyName = new Dictionary<AssemblyInstance, String>();

            Transaction t = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            t.SetName("Create Assembly Instance");

            FailureHandlingOptions failureHandlingOptions = t.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failureHandlingOptions.SetClearAfterRollback(true);
            t.SetFailureHandlingOptions(failureHandlingOptions);

            try
            {
            t.Start();
            foreach (IGrouping<string, ElementInfoCS> i3 in elementsByHostId)
            {



                ElementId category = null;
                List<ElementId> elementsId = new List<ElementId>();
                int x;
                // Groups whose key parses as an integer have a host: its parameter value becomes
                // the name text, its category the assembly category, and the host itself joins the
                // member ids. Other groups keep an empty name and no category.
                bool success = Int32.TryParse(i3.Key, out x);//is the hostElement
                string parameterValue = "";
                if (success)
                {
                    ElementId elementId = new ElementId(x);
                    Element hostElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    if (parameter != null)
                    {
                        Parameter p = hostElement.get_Parameter(parameter);
                        // A host without the chosen parameter counts as StorageType.None and
                        // leaves the name text empty.
                        switch (p != null ? p.StorageType : StorageType.None)
                        {
                            case StorageType.None:
                                break;
                            case StorageType.Integer:
                                // Yes/No parameters become "true" or "false", other integers their
                                // digits, doubles the result of MyUnit.CovertFromApiWithRounding,
                                // and element ids the referenced element's name, or empty for
                                // negative ids.
                                if (p.Definition.ParameterType == ParameterType.YesNo)
                                {
                                    parameterValue = p.AsInteger() > 0 ? "true" : "false";
                                }
                                else
                                {
                                    parameterValue = p.AsInteger().ToString();
                                }
                                break;
                            case StorageType.Double:
                                var value = MyUnit.CovertFromApiWithRounding(p);
                                parameterValue = value.ToString();
                                break;
                            case StorageType.String:
                                parameterValue = p.AsString();
                                break;
                            case StorageType.ElementId:
                                ElementId elementType = p.AsElementId();
                                if (elementType != null && elementType.IntegerValue >= 0)
                                {
                                    Element ele = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementType);
                                    parameterValue = ele.Name;
                                }
                                else
                                {
                                    parameterValue = "";
                                }
                                break;
                            default:
                                break;
                        }
                    }


                    if (hostElement != null && hostElement.Category != null)
                    {
                        category = hostElement.Category.Id;
                    }
                    if (elementId != null && elementId.IntegerValue != -1)
                    {
                        elementsId.Add(elementId);
                    }
                }
                // Member ids come from ElementInfoCS.Id; an element whose Id throws is left out,
                // and -1 ids are dropped.
                foreach (ElementInfoCS item in i3)
                {
                    int idTMP = -1;
                    try
                    {
                        idTMP = item.Id;
                    }
                    catch
                    {
                        continue;
                    }

                    ElementId eleId = new ElementId(idTMP);
                    if (eleId != null && eleId.IntegerValue != -1)
                    {
                        elementsId.Add(eleId);
                    }
                }

                // counter and the name map are shared across groups; the map pairs each created
                // assembly with a name that the renaming pass below applies.
                if (assemblyTest.CreateAssembly(
                                                    elementsId,
                                                    category,
                                                    _commandData.Application.ActiveUIDocument.Document,
                                                    parameterValue,
                                                    ref counter,
                                                    ref mapOfAssemblyKeyName))
                { numberOfassemblies++; }
            }
            // Creation is committed before renaming starts, in a second run of the same
            // transaction object.
            t.Commit();
            t.Start();
            int m = 1;
            foreach (KeyValuePair<AssemblyInstance, string> pair in mapOfAssemblyKeyName)
            {
                string astmp = pair.Value;
                int mTMP = 1;
                if (m > 1) { mTMP = m; }
                // Retries until the name is accepted, or stops when it is not a valid Revit name:
                // "Wall A" rejected, then "Wall A1", then "Wall A2". m stays 1, so every
                // assembly's numbering starts at 1. A blank name leaves the type name unchanged.
                while (true)
                {
                    try
                    {
                        if (!String.IsNullOrWhiteSpace(astmp))
                        {
                            pair.Key.AssemblyTypeName = astmp;
                        }
                        break;
                    }
                    catch (Exception ee)
                    {
                        Utilities.DebugUtilities.WriteLine(ee);
                        if (!NamingUtils.IsValidName(pair.Value))
                        {
                            break;
                        }
                        astmp = String.Concat(pair.Value, mTMP.ToString());
                        mTMP++;
                    }
                }
            }

            t.Commit();
            }
            finally
            {
                // Reached on exceptions too: a phase still open is rolled back, then the
                // transaction is disposed.
                if (t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
                t.Dispose();
            }



            // No message when no assembly was created.
            if (numberOfassemblies != 0)
            {
                System.Windows.Forms.MessageBox.Show(numberOfassemblies.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }



        }

        /// <summary>
        /// Offers the parameters of the first element's host, sorted by name, and returns the
        /// definition of the one picked. Returns null when the first HostID is null or not an
        /// integer or the dialog is cancelled. The list must not be empty, as First() is called on
        /// it; of two parameters with the same name, the first found is returned.
        /// </summary>
        private Definition FindHostElementsParameters(List<ElementInfoCS> elementsForAssemblies)
        {
            int x;
            bool success;
            if (elementsForAssemblies.First().HostID != null)
            {
                success = Int32.TryParse(elementsForAssemblies.First().HostID, out x);
                if (success)
                {
                    ElementId elementId = new ElementId(x);
                    Element hostElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    List<string> paramsTMP = new List<string>();
                    foreach (Parameter p in hostElement.Parameters)
                    {
                        if (p != null && p.Definition != null)
                        {
                            paramsTMP.Add(p.Definition.Name);
                        }
                    }
                    paramsTMP.Sort();
                    //Select Parameter
                    SelectParameterListForm2 spl = new SelectParameterListForm2(paramsTMP, "Select "+ hostElement.Category.Name + " Parameter");
                    if (spl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (spl.SelectedId >= 0)
                        {
                            string chosenParameter = "";
                            try
                            {
                                // SelectedId indexes the sorted list; an out-of-range index leaves
                                // the name empty, which matches no parameter, so null is returned.
                                chosenParameter = paramsTMP[spl.SelectedId];
                            }
                            catch(Exception e)
                            {
                                Utilities.DebugUtilities.WriteLine(e);
                            }
                            foreach (Parameter p in hostElement.Parameters)
                            {
                                if (p != null  && p.Definition != null && p.Definition.Name == chosenParameter)
                                {
                                    return p.Definition;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// DataTable form of the assembly builder: rows are grouped by their "Host ID" text and
        /// members taken from the "Id" column. Renaming differs: a type name that assemblyTest
        /// reports as already starting with the wanted text is kept, and a failed rename retries
        /// with a growing numeric suffix.
        /// </summary>
        private void GroubByHostIdAndCreateAssemblies(DataTable dt, string nameTemplate)
        {
            AssemblyCreationController assemblyTest = new AssemblyCreationController();

            var rowsByHostId = dt.AsEnumerable().Select(row => new { fs1 = row, fs = row }).Select(row => new { row, id = row.fs.Field<string>("Host ID"), fs = row.fs }).GroupBy(a => a.id, row => row.fs).OrderBy(g => g.Key);




            Int32 counter = 1;

            // The parameter comes from the first host whose Host ID parses; see the DataTable
            // overload of FindHostElementsParameters.
            Definition parameter = FindHostElementsParameters(dt);
            if (parameter == null)
            {
                return;
            }
            int numberOfassemblies = 0;

            Dictionary<AssemblyInstance, String> mapOfAssemblyKeyName = new Dictionary<AssemblyInstance, String>();

            Transaction t = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            t.SetName("Create Assembly Instance");

            FailureHandlingOptions failureHandlingOptions = t.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failureHandlingOptions.SetClearAfterRollback(true);
            t.SetFailureHandlingOptions(failureHandlingOptions);

            t.Start();
            foreach (IGrouping<string, DataRow> i in rowsByHostId)
            {



                ElementId category = null;
                List<ElementId> elementsId = new List<ElementId>();
                int x;
                bool success = Int32.TryParse(i.Key, out x);//is the hostElement
                string parameterValue = "";
                if (success)
                {
                    ElementId elementId = new ElementId(x);
                    Element hostElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    if (parameter != null)
                    {
                        Parameter p = hostElement.get_Parameter(parameter);
                        switch (p.StorageType)
                        {
                            case StorageType.None:
                                break;
                            case StorageType.Integer:
                                if (p.Definition.ParameterType == ParameterType.YesNo)
                                {
                                    parameterValue = p.AsInteger() > 0 ? "true" : "false";
                                }
                                else
                                {
                                    parameterValue = p.AsInteger().ToString();
                                }
                                break;
                            case StorageType.Double:
                                var value = MyUnit.CovertFromApiWithRounding(p);
                                parameterValue = value.ToString();
                                break;
                            case StorageType.String:
                                parameterValue = p.AsString();
                                break;
                            case StorageType.ElementId:
                                ElementId elementType = p.AsElementId();
                                if (elementType != null && elementType.IntegerValue >= 0)
                                {
                                    Element ele = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementType);
                                    parameterValue = ele.Name;
                                }
                                else
                                {
                                    parameterValue = "";
                                }
                                break;
                            default:
                                break;
                        }
                    }


                    if (hostElement != null && hostElement.Category != null)
                    {
                        category = hostElement.Category.Id;
                    }
                    if (elementId != null && elementId.IntegerValue != -1)
                    {
                        elementsId.Add(elementId);
                    }
                }
                foreach (DataRow dr in i)
                {
                    // Only boxed int values unbox here; DBNull or any other type throws and the
                    // row is skipped.
                    var obj = dr["Id"];
                    int id = -1;
                    try
                    {
                        id = (int)obj;
                    }
                    catch
                    {
                        continue;
                    }

                    ElementId eleId = new ElementId(id);
                    if (eleId != null && eleId.IntegerValue != -1)
                    {
                        elementsId.Add(eleId);
                    }
                }

                if (assemblyTest.CreateAssembly(
                                                    elementsId,
                                                    category,
                                                    _commandData.Application.ActiveUIDocument.Document,
                                                    parameterValue,
                                                    ref counter,
                                                    ref mapOfAssemblyKeyName))
                { numberOfassemblies++; }
            }
            // Creation is committed before the rename pass, which runs in a second start of the
            // same transaction.
            t.Commit();
            t.Start();
            int m = 1;
            foreach (KeyValuePair<AssemblyInstance, string> pair in mapOfAssemblyKeyName)
            {
                string astmp = pair.Value;
                int mTMP = 1;
                if (m > 1) { mTMP = m; }
                while (true)
                {
                    try
                    {
                        if (!assemblyTest.IsAssemblyTypeNameStartingWithString(pair.Key.AssemblyTypeName, astmp))
                        {
                            pair.Key.AssemblyTypeName = astmp;
                        }
                        break;
                    }
                    catch (Exception ee)
                    {
                        Utilities.DebugUtilities.WriteLine(ee);
                        astmp = String.Concat(pair.Value, mTMP.ToString());
                        mTMP++;
                    }
                }
            }

            t.Commit();



            
            if (numberOfassemblies != 0)
            {
                System.Windows.Forms.MessageBox.Show(numberOfassemblies.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Walks the host groups in key order and shows the parameter dialog for the first whose
        /// Host ID parses; cancelling or picking nothing moves on to the next such host's dialog.
        /// Returns null once all are exhausted, or for an empty table.
        /// </summary>
        private Definition FindHostElementsParameters(DataTable dt)
        {
            var rowsByHostId = dt.AsEnumerable().Select(row => new { fs1 = row, fs = row }).Select(row => new { row, id = row.fs.Field<string>("Host ID"), fs = row.fs }).GroupBy(a => a.id, row => row.fs).OrderBy(g => g.Key);

            int x;
            bool success;
            foreach(IGrouping<string, DataRow> i in rowsByHostId)
            {
                success = Int32.TryParse(i.Key, out x);
                if (success)
                {
                    ElementId elementId = new ElementId(x);
                    Element hostElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    List<string> paramsTMP = new List<string>();
                    foreach (Parameter p in hostElement.Parameters)
                    {
                        if (p != null && p.Definition != null)
                        {
                            paramsTMP.Add(p.Definition.Name);
                        }
                    }
                    paramsTMP.Sort();
                    //Select Parameter
                    SelectParameterListForm2 spl = new SelectParameterListForm2(paramsTMP, "Select " + hostElement.Category.Name + " Parameter");
                    if (spl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (spl.SelectedId >= 0)
                        {
                            string chosenParameter = "";
                            try
                            {
                                chosenParameter = paramsTMP[spl.SelectedId];
                            }
                            catch (Exception e)
                            {
                                Utilities.DebugUtilities.WriteLine(e);
                            }
                            foreach (Parameter p in hostElement.Parameters)
                            {
                                if (p != null && p.Definition != null && p.Definition.Name == chosenParameter)
                                {
                                    return p.Definition;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion CreateAssemblies

    }
}
