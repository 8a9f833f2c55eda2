/*
 * Shows a data table as a grouping tree on the left and an editable grid on the right, with
 * filtering, sorting, searching, duplicating and deleting rows, and export. Init stores the source
 * table and the controller, reads the grouping fields from the controller's filter, and calls
 * UpdateTree, which places each source row under a chain of nodes, one per grouping value, and
 * records it in _treeRows. Selecting a node copies the rows beneath it into a fresh table built by
 * GetTmpTable and binds that copy to the grid. _newOldRows maps every displayed copy back to its
 * source row, and edits, filters, sorts and deletions all go through that map to reach _dataTable.
 * ColumnIndex, RowIndex, Sort, RowFilter and RowFilterGrid carry the view state across a rebuild
 * so SetUiData can replay it, and Init must run before the tree, grid or menu are used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Export;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using Ac.Mui;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowser : UserControl
    {
        #region ========== Event Handlers ==========

        /// <summary>
        /// When SortDataEvent has a subscriber, SortDataGridView and the column-header click hand
        /// sorting to it. The subscriber gets the bound table, an empty table shaped by
        /// GetTmpTable, the field list and the cleared _newOldRows, and it must fill both the table
        /// and the map.
        /// </summary>
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);
        public event SortDataEventHandler SortDataEvent;

        /// <summary>
        /// Raised by ShowTmpTable after every rebind of the grid, with the grid as sender, so
        /// subscribers can restyle the freshly created columns.
        /// </summary>
        public event EventHandler DataSourceChanged;
        /// <summary>
        /// Raised at the end of treeView_AfterSelect for ordinary nodes, after the grid shows the
        /// node's rows. It is not raised for command nodes.
        /// </summary>
        public event EventHandler TreeAfterSelect;
        public event EventHandler DataUpdate;
        /// <summary>
        /// Only whether this event has a subscriber is checked in the shown code. With a
        /// subscriber, miDeleteRows_Click also collects the model elements of the deleted rows and
        /// deletes them from the document.
        /// </summary>
        public event DataRowChangeEventHandler RowDeleted;
        /// <summary>
        /// Raised before the grouping dialog opens, whether or not the user later confirms it.
        /// </summary>
        public event EventHandler BeforeConfigure;
        /// <summary>
        /// Raised only after the grouping dialog returns OK and the tree has been rebuilt, and
        /// before SetUiData replays the saved sort, filter and current cell.
        /// </summary>
        public event EventHandler AfterConfigure;
        /// <summary>
        /// Raised before Select Column changes the selection. The matching AfterSelectColumns is
        /// raised after every row's cell in the column has been selected.
        /// </summary>
        public event EventHandler BeforeSelectColumns;
        public event EventHandler AfterSelectColumns;
        /// <summary>
        /// BeforeDelete is raised once before any row is removed. AfterDelete is raised after the
        /// last row is deleted, or from the catch block if deleting fails partway.
        /// </summary>
        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;
        /// <summary>
        /// Raised at the end of every ordinary node selection, right after TreeAfterSelect, so
        /// subscribers see the grid already rebuilt.
        /// </summary>
        public event EventHandler AfterInsert;
        /// <summary>
        /// The Insert New Data Row menu item only forwards its click here. The control itself adds
        /// no row.
        /// </summary>
        public event EventHandler InsertNewDataRow;
        /// <summary>
        /// Documents handed to RefillDataTable when FillMoreElementInfoIfNeeded adds newly selected
        /// field groups. They are set only by the six-argument Init.
        /// </summary>
        private List<Autodesk.Revit.DB.Document> _allDocuments;
        #endregion
        /// <summary>
        /// Elements the source table was built from. FillMoreElementInfoIfNeeded passes them to
        /// RefillDataTable to add columns for newly chosen groups.
        /// </summary>
        public List<ElementInfoCS> _elements;
        public List<ParameterInfo> _allParameters;
        public List<ParameterInfo> _selectedParameter;
        /// <summary>
        /// Source table. The grid never binds to it directly: it shows copies of its rows, and
        /// _newOldRows links each copy back to its row here.
        /// </summary>
        public DataTable _dataTable;
        #region ========== Properties ==========

        /// <summary>
        /// Maps each row of the table bound to the grid to the row of _dataTable it was copied
        /// from. Host code can use it to reach source rows from grid rows.
        /// </summary>
        public Dictionary<DataRow, DataRow> NewOldRows
        {
            get { return _newOldRows; }
        }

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
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        /// <summary>
        /// Names of the grouping fields, in tree order, taken from the controller's filter at Init
        /// and after each confirmed grouping dialog.
        /// </summary>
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
        /// Returns each column that owns at least one selected cell, once. cmGrid_Opening uses the
        /// count to enable single-column actions.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return this.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(c => c.OwningColumn).Distinct().ToList();
        }

        #endregion

        #region ========== Fields ==========

        /// <summary>
        /// Field names of the last sort applied. SetUiData replays them after a rebuild, and a
        /// column-header sort replaces the list with that single column.
        /// </summary>
        public List<string> Sort = new List<string>();
        /// <summary>
        /// Key/value pairs describing a tree path. SetData matches each Value against node Text
        /// level by level, starting at the root's children.
        /// </summary>
        public List<KeyValue> RowFilter = new List<KeyValue>();
        /// <summary>
        /// Column-name/value-text pairs of the last grid cell filter. SetUiData reapplies them, and
        /// they are cleared on the next node selection after _resetRowFilterGrid is set.
        /// </summary>
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();
        /// <summary>
        /// Grid position of the current cell saved before a rebuild and restored after it. -1 in
        /// either field means nothing to restore.
        /// </summary>
        public int ColumnIndex = -1;
        public int RowIndex = -1;
        /// <summary>
        /// When false, the next ShowTmpTable call leaves the grid bound as it is, discards the
        /// table it was given, and sets this back to true. It skips exactly one rebind.
        /// </summary>
        public bool RefreshDataNeeded = true;

        /// <summary>
        /// Copies of Sort and RowFilter taken by CollectUiData and consumed by SetUiData. SetUiData
        /// empties both after replaying them.
        /// </summary>
        private List<string> _sortTmp = new List<string>();
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();
        /// <summary>
        /// Set by SetData so it runs only once until reset. While it is true, treeView_AfterSelect
        /// neither calls SetRowFilter nor resets RowFilterGrid.
        /// </summary>
        public Boolean DataSettingsStarted = false;
        /// <summary>
        /// When true, UpdateTree sorts the source view by the grouping fields while it builds, so
        /// sibling nodes are created in sorted order. The sort is cleared again afterwards.
        /// </summary>
        public Boolean SortTreeView = false;
        /// <summary>
        /// True only after the grouping dialog was confirmed and the tree rebuilt. A cancelled
        /// dialog leaves it false.
        /// </summary>
        protected Boolean ConfigureGroupingOK = false;

        public ExternalCommandData _commandData;

        /// <summary>
        /// Supplies the grouping filter through GetFilter. It is called at Init, when the grouping
        /// button is clicked, and in FillMoreElementInfoIfNeeded.
        /// </summary>
        private BidBrowserControler _controler;

        /// <summary>
        /// Maps the deepest node reached for a row to the source rows stored there. With no usable
        /// grouping field, every row sits on the root. UpdateTree rebuilds it from scratch.
        /// </summary>
        private Dictionary<TreeNode, List<DataRow>> _treeRows;

        private ElementFilter _filter;
        /// <summary>
        /// The selected part of the filter as of the last Init or grouping dialog.
        /// GetNewlyAddedGroups compares other group lists against its Groups.
        /// </summary>
        private ElementFilterSelected _filterSelected;
        private List<string> _groupFields;

        private Dictionary<DataRow, DataRow> _newOldRows;

        /// <summary>
        /// Columns to show after the grouping columns, in this order. Null means every non-grouping
        /// column of _dataTable is shown.
        /// </summary>
        private List<string> _visibleColumns;

        private Document _document;
        private UIDocument _uidoc;

        /// <summary>
        /// Column widths keyed by column name. They are recorded when the user resizes and
        /// reapplied by ShowTmpTable, because each rebind creates new columns.
        /// </summary>
        private Dictionary<string, int> _columnsWidths;
        /// <summary>
        /// Set by the grid's Sorted event and consumed by the next column-header click. That click
        /// acts only when this is set.
        /// </summary>
        private bool sorted = false;
        /// <summary>
        /// Asks the next ordinary node selection to empty RowFilterGrid. It is set by a tree mouse
        /// click and by Remove All Filters.
        /// </summary>
        public bool _resetRowFilterGrid = false;

        /// <summary>
        /// One-shot request: the next time the context menu opens, its last separator is removed
        /// and this flag goes back to false.
        /// </summary>
        public bool hideLastSeparator = false;
        private List<DataGridViewCell> selected;
        /// <summary>
        /// Checked each time the context menu opens. These flags can only hide their items: setting
        /// them false later does not make an item visible again.
        /// </summary>
        public bool hideCopyRow = true;
        public bool hideInserRow = true;
        public bool hideSearch = true;
        #endregion

        #region ========== Constructors ==========

        /// <summary>
        /// The control is unusable until Init: the dictionaries are created here, but the tree
        /// stays empty and the buttons and menu stay disabled.
        /// </summary>
        public BidBrowser()
        {
            InitializeComponent();
            // The grid's handle is made before any data is bound: a grid bound without a handle is
            // bound again when its handle is made, which drops the column settings (hidden columns).
            IntPtr gridHandle = this.dataGridView.Handle;
            if (!this.DesignMode)
            {
                // The control texts are localized first. SetMenuItemsMultiLanguage then overwrites
                // each menu item text with its own resource string.
                Ac.Mui.Localization.SetControlsText(this);
                SetMenuItemsMultiLanguage();
                this._treeRows = new Dictionary<TreeNode, List<DataRow>>();
                this._newOldRows = new Dictionary<DataRow, DataRow>();
                this._columnsWidths = new Dictionary<string, int>();
                // Disabled until Init has set the table, controller and document that these
                // actions need. Init enables them again.
                this.buttonConfigureGrouping.Enabled = false;
                this.buttonExport2Excel.Enabled = false;
                this.buttonDrawTable.Enabled = false;
                this.cmGrid.Enabled = false;
            }
        }

        /// <summary>
        /// Each item's text is looked up with a key equal to the item's field name, so renaming a
        /// field here means renaming its resource key.
        /// </summary>
        private void SetMenuItemsMultiLanguage()
        {
            this.menuItemDeleteRows.Text = Ac.Mui.Localization.GetString("menuItemDeleteRows");
            this.menuItemChangeValue.Text = Ac.Mui.Localization.GetString("menuItemChangeValue");
            this.menuItemSelectColumn.Text = Ac.Mui.Localization.GetString("menuItemSelectColumn");
            this.menuItemSort.Text = Ac.Mui.Localization.GetString("menuItemSort");
            this.menuItemFilterBySelectedData.Text = Ac.Mui.Localization.GetString("menuItemFilterBySelectedData");
            this.menuItemDistinctValues.Text = Ac.Mui.Localization.GetString("menuItemDistinctValues");
            this.menuItemRemoveFilter.Text = Ac.Mui.Localization.GetString("menuItemRemoveFilter");
            this.menuItemCopyToClipboard.Text = Ac.Mui.Localization.GetString("menuItemCopyToClipboard");
            this.menuItemCopyDataRow.Text = Ac.Mui.Localization.GetString("menuItemCopyDataRow");
            this.menuItemInsertNewDataRow.Text = Ac.Mui.Localization.GetString("menuItemInsertNewDataRow");
            this.menuItemSearch.Text = Ac.Mui.Localization.GetString("menuItemSearch");
        }


        #endregion

        #region ========== Initialization ==========

        /// <summary>
        /// The order of the steps matters. _uidoc is built from _document, _groupFields come from
        /// the filter returned by the controller, and UpdateTree needs _dataTable, _groupFields and
        /// _uidoc. The controls are enabled only after the tree exists.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = this._commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(this._document);
            // Refreshes both _filter and _filterSelected from the controller. _groupFields is then
            // derived from the selected part of _filter.
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;
            // UpdateTree ends by selecting a node, and treeView_AfterSelect is what fills the grid
            // from that selection.
            this.UpdateTree();
            this.buttonConfigureGrouping.Enabled = true;
            this.buttonExport2Excel.Enabled = true;
            this.buttonDrawTable.Enabled = true;
            this.cmGrid.Enabled = true;
        }

        /// <summary>
        /// Visible columns are stored before the main Init because UpdateTree and GetTmpTable
        /// already read them.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns,
            BidBrowserControler controler)
        {
            this._visibleColumns = visibleColumns;
            this.Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// Also keeps the elements and documents, which FillMoreElementInfoIfNeeded needs to refill
        /// the table.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns,
            BidBrowserControler controler, List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            this._allDocuments = allDocuments;
            this._elements = elements;
            this._visibleColumns = visibleColumns;
            this.Init(commandData, dataTable, controler);
        }

        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            // Exports the grid itself, so only the rows and columns currently shown are exported,
            // with any filter and sort applied.
            Excel.ExportToExcel(this.dataGridView);
        }

        private void buttonDrawTable_Click(object sender, EventArgs e)
        {
            Form frm = this.FindForm();
            // Turning off the new-row placeholder keeps an empty trailing row out of the table the
            // dialog reads. The dialog is titled with the button text.
            dataGridView.AllowUserToAddRows = false;
            TableDataFormatForm tableForm = new TableDataFormatForm(this.dataGridView, this._commandData, this.buttonDrawTable.Text);
            tableForm.ShowDialog();
        }

        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so with no selected cells it ends up empty rather
            // than holding older content.
            Clipboard.Clear();
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(this.dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Widens the selection to the whole of one column. It adds to the current selection and
        /// does not clear it.
        /// </summary>
        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (this.BeforeSelectColumns != null)
            {
                this.BeforeSelectColumns(sender, e);
            }
            // Only the first visible column among the selected cells is used, even when cells in
            // several columns are selected.
            DataGridViewColumn column = this.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
            if (column != null)
            {
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    row.Cells[column.Index].Selected = true;
                }
            }
            if (this.AfterSelectColumns != null)
            {
                this.AfterSelectColumns(sender, e);
            }
        }

        /// <summary>
        /// Runs the node-selection logic again for the selected node, rebuilding the grid from
        /// _treeRows. A node must be selected, because treeView_AfterSelect reads e.Node.Tag.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs e = new TreeViewEventArgs(this.treeView.SelectedNode);
            treeView_AfterSelect(this.treeView, e);
        }

        /// <summary>
        /// Rebuilds the grid with every row under the selected node. RowFilterGrid is emptied only
        /// when DataSettingsStarted is false, because treeView_AfterSelect checks the reset flag
        /// inside that branch.
        /// </summary>
        private void miRemoveFilter_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs tvea = new TreeViewEventArgs(this.treeView.SelectedNode);
            _resetRowFilterGrid = true;
            this.treeView_AfterSelect(sender, tvea);
        }

        /// <summary>
        /// Shaped as an event handler so it can be subscribed to the control's events. It reads the
        /// controller's current filter into locals and leaves _filterSelected unchanged, so the
        /// comparison is against the groups this control last stored.
        /// </summary>
        public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
        {
            ElementFilterSelected filterSelected;
            ElementFilter filter;
            this._controler.GetFilter(out filter, out filterSelected);
            ElementInfoCS.ElementFieldGroups elementFieldGroups =
                GetNewlyAddedGroups(filterSelected.Groups);
            // Nothing is refilled when no new group was found, so calling this repeatedly with the
            // same filter is cheap.
            if (elementFieldGroups != ElementInfoCS.ElementFieldGroups.None)
            {
                // The parameter dictionaries and type set start empty for the refill. The second
                // dictionary is a copy of the first, empty one.
                ElementsToDataTable propertyDT = new ElementsToDataTable(false);
                Dictionary<string, ParameterInfo> parametersDictionaryOK =
                    new Dictionary<string, ParameterInfo>();
                HashSet<string> typesNoTypes = new HashSet<string>();
                Dictionary<String, ParameterInfo> parametersDictionaryNo =
                    new Dictionary<string, ParameterInfo>(parametersDictionaryOK);
                List<ParameterInfo> parametersShow = new List<ParameterInfo>();
                // RefillDataTable returns the table that replaces _dataTable, and the tree is
                // rebuilt from it so new columns can take part in grouping.
                _dataTable = propertyDT.RefillDataTable(this._elements, typesNoTypes, ref parametersDictionaryOK,
                    ref parametersDictionaryNo, _allDocuments,
                    true, _dataTable, elementFieldGroups,
                    _allDocuments);
                this.UpdateTree();
            }
        }

        /// <summary>
        /// Builds a flag set of the groups in groupList that _filterSelected does not already have.
        /// For example, with existing Groups ["Common"] and groupList ["Common", "Cost", "Host"],
        /// the result is Cost | Host. Names other than the five listed are ignored, and duplicates
        /// do no harm because the flags are ORed.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
        {
            ElementInfoCS.ElementFieldGroups newGroups = ElementInfoCS.ElementFieldGroups.None;
            foreach (string group in groupList)
            {
                if (!this._filterSelected.Groups.Contains(group))
                {
                    if (group == "Architectural")
                        newGroups = newGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                    if (group == "Common")
                        newGroups = newGroups | ElementInfoCS.ElementFieldGroups.Common;
                    if (group == "Host")
                        newGroups = newGroups | ElementInfoCS.ElementFieldGroups.Host;
                    if (group == "Mechanical")
                        newGroups = newGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                    if (group == "Cost")
                        newGroups = newGroups | ElementInfoCS.ElementFieldGroups.Cost;
                }
            }
            return newGroups;
        }


        /// <summary>
        /// Order on OK: save the view state, rebuild the grouping from the filter the dialog
        /// edited, raise AfterConfigure, then replay the saved state. A cancelled dialog changes
        /// nothing except clearing ConfigureGroupingOK.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (this.BeforeConfigure != null)
            {
                this.BeforeConfigure(sender, e);
            }
            this.ConfigureGroupingOK = false;
            this._controler.GetFilter(out _filter, out _filterSelected);
            // The dialog receives _filter and _filterSelected themselves, and the new grouping is
            // read back from _filter, so its changes reach this control through those objects.
            FormConfgirueFilter frm = new FormConfgirueFilter(this._filter, this._filterSelected, ((Button)sender).Text);
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                // Must run before UpdateTree, which rebinds the grid and loses the selected cell
                // and the current sort.
                this.CollectUiData();
                _groupFields = _filter.DeserializeSelected().Fields;
                this.UpdateTree();
                ConfigureGroupingOK = true;
                if (this.AfterConfigure != null)
                {
                    this.AfterConfigure(sender, e);
                }
                this.SetUiData();
            }
        }

        /// <summary>
        /// Snapshots Sort and RowFilter into the temp lists and remembers the first selected cell.
        /// With no selected cell, indexing SelectedCells throws and both indexes become -1.
        /// </summary>
        public void CollectUiData()
        {
            _sortTmp = Utilities.Utilities.Clone(this.Sort);
            _rowFilterTmp = KeyValue.Clone(RowFilter);
            try
            {
                this.ColumnIndex = this.dataGridView.SelectedCells[0].ColumnIndex;
                this.RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception exp)
            {
                this.ColumnIndex = -1;
                this.RowIndex = -1;
                DebugUtilities.WriteLine(" CollectUiData() ", exp);
            }
        }

        /// <summary>
        /// Replays the view state in a fixed order. First the tree path in RowFilter is restored,
        /// which rebuilds the grid from the tree. Then the grid cell filter narrows those rows,
        /// then the saved sort reorders the narrowed table, and finally the current cell is
        /// restored. Errors are logged and swallowed.
        /// </summary>
        public void SetUiData()
        {
            try
            {
                if (this._rowFilterTmp.Count > 0)
                {
                    this.RowFilter = KeyValue.Clone(this._rowFilterTmp);
                    // Cleared so SetData does not return early, since it runs only while this flag
                    // is false.
                    this.DataSettingsStarted = false;
                    this.SetData();
                }
                try
                {
                    if (this.RowFilterGrid.Count > 0)
                    {
                        // Failures here are ignored, for example when a saved column name is not
                        // in the new grid.
                        this.FilterByCells(this.RowFilterGrid);
                    }
                }
                catch
                { }
                if (_sortTmp.Count > 0)
                {
                    this.Sort = Utilities.Utilities.Clone(this._sortTmp);
                    this.SortDataGridView(this.Sort);
                }
                // The temp lists are emptied so a later SetUiData without a new CollectUiData
                // replays nothing.
                this._sortTmp = new List<string>();
                this._rowFilterTmp = new List<KeyValue>();
                if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
                {
                    try
                    {
                        this.dataGridView.CurrentCell = this.dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                    }
                    catch
                    { }
                }
                this.ColumnIndex = -1;
                this.RowIndex = -1;
            }
            catch(Exception exp) { DebugUtilities.WriteLine(" SetUiData() ", exp); }
        }
        /// <summary>
        /// Rebuilds the tree from _dataTable.DefaultView, placing each row under a chain of nodes,
        /// one per grouping field. For example, with grouping fields [Level, Category], a row with
        /// L1 and Walls lands on root/L1/Walls, and a later row with L1 and Doors reuses the L1
        /// node. Grouping fields missing from the table are skipped, so the row stays at the node
        /// reached so far.
        /// </summary>
        public void UpdateTree(TreeNode selectedNode = null)
        {
            // Both maps are cleared first, so _treeRows never keeps nodes from the old tree as
            // keys.
            this._treeRows.Clear();
            this.treeView.Nodes.Clear();
            this.treeView.BeginUpdate();
            TreeNode rootNode;
            // The root takes the project name when the document has one, otherwise a localized
            // caption.
            if (this._uidoc != null && this._uidoc.Document != null &&
                this._uidoc.Document.ProjectInformation != null &&
                !string.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = this.treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = this.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
            }
            string tss;
            if (SortTreeView == true)
            {
                try
                {
                    tss = DataSetUtilities.GetSortString4DataView(this._groupFields);
                    this._dataTable.DefaultView.Sort = tss;
                }
                catch
                {
                }
            }


            // Iterating the default view, not Rows, means its current sort and row filter decide
            // which rows appear and in what order.
            foreach (DataRowView row in this._dataTable.DefaultView)
            {
                DataRow dataRow = row.Row;
                TreeNode currentNode = rootNode;
                foreach (string group in this._groupFields)
                {
                    if (this._dataTable.Columns.Contains(group))
                    {
                        Object fieldValue = dataRow[group];
                        TreeNode treeNode = null;
                        foreach (TreeNode node in currentNode.Nodes)
                        {
                            BidBrowserTreeViewTag treeViewTag = node.Tag as BidBrowserTreeViewTag;
                            // A child is reused when its stored value equals this row's value, so
                            // rows with the same value share one node. DBNull values match each
                            // other and are shown under the empty caption.
                            if (fieldValue.Equals(treeViewTag.FieldValue))
                            {
                                treeNode = node;
                                break;
                            }
                        }
                        if (treeNode == null)
                        {
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                treeNode = currentNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                            {
                                treeNode = currentNode.Nodes.Add(fieldValue.ToString());
                            }
                            // The tag keeps the field name and the raw value. Later rows are
                            // matched against this raw value, not the displayed text.
                            treeNode.Tag = new BidBrowserTreeViewTag(group, fieldValue, null);
                        }
                        currentNode = treeNode;
                    }
                }
                // Rows are recorded only on the deepest node reached. ViewGridRows collects them
                // back by walking the subtree.
                if (!this._treeRows.ContainsKey(currentNode))
                {
                    this._treeRows.Add(currentNode, new List<DataRow>());
                }
                this._treeRows[currentNode].Add(dataRow);
            }

            this.treeView.EndUpdate();


            rootNode.Expand();

            // Without a node to restore, the root is selected. That shows every row through
            // treeView_AfterSelect.
            if (selectedNode == null)
            {
                this.treeView.SelectedNode = rootNode;
            }
            else
            {
                try
                {
                    // The old node belongs to the cleared tree, so it is matched only among the
                    // root's direct children: by Name when both have one, otherwise by ToString,
                    // which includes the node text. Nodes added here get no Name, so the text
                    // comparison applies. If nothing matches, no node is selected here.
                    foreach (TreeNode node in rootNode.Nodes)
                    {
                        if ((!string.IsNullOrEmpty(node.Name) && !string.IsNullOrEmpty(selectedNode.Name)
                            && node.Name.Equals(selectedNode.Name)) ||
                            (string.IsNullOrEmpty(node.Name) && string.IsNullOrEmpty(selectedNode.Name)
                            && node.ToString().Equals(selectedNode.ToString())))
                        {
                            this.treeView.SelectedNode = node;
                            break;
                        }
                    }
                }
                catch {
                    this.treeView.SelectedNode = rootNode;
                }
            }
            // The temporary sort is removed so other readers of the default view see the table's
            // own order.
            if (SortTreeView == true)
            {
                this._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// The selected cells become the filter, and their column/value pairs are stored in
        /// RowFilterGrid so SetUiData can apply them again after a rebuild.
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            selected = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                selected.Add(cell);
            }
            this.RowFilterGrid = GetDictionary(selected);
            this.FilterByCells(RowFilterGrid);
        }
        /// <summary>
        /// One pair per cell with the column name and the value text, duplicates kept. The list is
        /// later matched by text in FilterByCells(List&lt;KeyValue&gt;).
        /// </summary>
        private List<KeyValue> GetDictionary( List<DataGridViewCell> cells)
        {
            List<KeyValue> rData = new List<KeyValue>();
            foreach (DataGridViewCell cell in cells)
            {
                   rData.Add(new KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
 
            }
            return rData;
        }

        /// <summary>
        /// Keeps the grid rows that match at least one chosen value in every chosen column: OR
        /// within a column, AND across columns. For example, cells Level=L1, Level=L2 and
        /// Category=Walls keep rows with L1 or L2 in Level and Walls in Category. Values are
        /// compared with Equals on their typed values. Only rows already in the grid are checked,
        /// so filters compound, and an empty cell list keeps every row.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable t = GetTmpTable();
            Dictionary<int, bool> colFlags = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                colFlags.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!colFlags.ContainsKey(cell.ColumnIndex))
                    {
                        colFlags.Add(cell.ColumnIndex, false);
                    }
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        colFlags[cell.ColumnIndex] = true;
                    }
                }
                bool showRow = true;
                foreach (bool colFlag in colFlags.Values)
                {
                    if (!colFlag)
                    {
                        showRow = false;
                        break;
                    }
                }
                // Each displayed row must have an entry in _newOldRows, because the indexer throws
                // otherwise. Its source link moves to the new copy, and rows that are filtered out
                // lose their link.
                DataRow r = ((DataRowView)row.DataBoundItem).Row;
                DataRow rOld = this._newOldRows[r];
                this._newOldRows.Remove(r);
                if (showRow)
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn column in t.Columns)
                    {
                        newRow[column.ColumnName] = r[column.ColumnName];
                    }
                    t.Rows.Add(newRow);
                    this._newOldRows.Add(newRow, rOld);
                }
            }
            this.ShowTmpTable(t);
        }

        /// <summary>
        /// Same OR-within-column, AND-across-columns rule as the overload above, but columns are
        /// found by name and values are compared by text against the stored strings. Grid rows
        /// without a map entry are treated as their own source.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable t = GetTmpTable();
            Dictionary<int, bool> colFlags = new Dictionary<int, bool>(filterData.Count);
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                colFlags.Clear();
                foreach (KeyValue rowData in filterData)
                {
                    DataGridViewColumn column = this.dataGridView.Columns[rowData.Key];
                    if (!colFlags.ContainsKey(column.Index))
                    {
                        colFlags.Add(column.Index, false);
                    }
                    if (row.Cells[column.Index].Value.ToString() == rowData.Value)
                    {
                        colFlags[column.Index] = true;
                    }
                }
                bool showRow = true;
                foreach (bool colFlag in colFlags.Values)
                {
                    if (!colFlag)
                    {
                        showRow = false;
                        break;
                    }
                }
                DataRow r = ((DataRowView)row.DataBoundItem).Row;
                DataRow rOld = null;
                if (this._newOldRows.ContainsKey(r))
                {
                    rOld = this._newOldRows[r];
                    this._newOldRows.Remove(r);
                }
                else
                {
                    rOld = r;
                }
                if (showRow)
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn column in t.Columns)
                    {
                        newRow[column.ColumnName] = r[column.ColumnName];
                    }
                    t.Rows.Add(newRow);
                    this._newOldRows.Add(newRow, rOld);
                }
            }
            this.ShowTmpTable(t);
        }

        /// <summary>
        /// Keeps the grid rows for which the predicate returns true on the displayed row, while
        /// keeping each kept row's link to its source. A null predicate keeps no rows.
        /// </summary>
        public void FilterRows(ShowRow<Object> showRow)
        {
            DataTable t = GetTmpTable();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                DataRow r = ((DataRowView)row.DataBoundItem).Row;
                DataRow rOld = this._newOldRows[r];
                this._newOldRows.Remove(r);
                if (showRow != null && showRow(r))
                {
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn column in t.Columns)
                    {
                        newRow[column.ColumnName] = r[column.ColumnName];
                    }
                    t.Rows.Add(newRow);
                    this._newOldRows.Add(newRow, rOld);
                }
            }
            this.ShowTmpTable(t);
        }
        public delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Binds t to the grid, tints the grouping columns, restores the saved widths and raises
        /// DataSourceChanged. The one-shot RefreshDataNeeded check can skip all of this.
        /// </summary>
        private void ShowTmpTable(DataTable t)
        {
            if (!this.RefreshDataNeeded)
            {
                this.RefreshDataNeeded = true;
                return;
            }
            // The grid is unbound before the new table is bound, and a garbage collection is
            // forced in between.
            this.dataGridView.DataSource = null;
            GC.Collect();
            this.dataGridView.DataSource = t;
            foreach (string group in this._groupFields)
            {
                if (this._dataTable.Columns.Contains(group))
                {
                    // The grouping columns get an opaque light yellow background (red 255, green
                    // 255, blue 128).
                    this.dataGridView.Columns[group].DefaultCellStyle.BackColor =
                        System.Drawing.Color.FromArgb(255, 255, 255, 128);
                }
            }
            
            // The width handler is detached while saved widths are restored, so restoring them
            // does not fire it once per column. It is attached again right after.
            this.dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            foreach (string param in this._columnsWidths.Keys)
            {
                if (this.dataGridView.Columns.Contains(param))
                {
                    this.dataGridView.Columns[param].Width = this._columnsWidths[param];
                }
            }
            this.dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);

            if (this.DataSourceChanged != null)
            {
                this.DataSourceChanged(this.dataGridView, new EventArgs());
            }
        }

        /// <summary>
        /// Builds an empty table with the displayed schema. The grouping columns come first and are
        /// read-only, so grouping values cannot be edited in the grid, followed by the visible
        /// columns. For example, grouping [Level] and visible [Name, Level, Area] give Level
        /// (read-only), Name, Area. Column types are taken from _dataTable.
        /// </summary>
        private DataTable GetTmpTable()
        {
            DataTable returnValue = new DataTable();

            foreach (string group in this._groupFields)
            {
                if (this._dataTable.Columns.Contains(group))
                {
                    returnValue.Columns.Add(group, this._dataTable.Columns[group].DataType).ReadOnly = true;
                }
            }

            if (this._visibleColumns != null)
            {
                foreach (string param in this._visibleColumns)
                {
                    if (this._dataTable.Columns.Contains(param) && !this._groupFields.Contains(param))
                    {
                        returnValue.Columns.Add(param, this._dataTable.Columns[param].DataType);
                    }
                   
                }
            }
            else
            {
                // With no visible-column list, every non-grouping column is shown in the table's
                // own order.
                foreach (DataColumn column in this._dataTable.Columns)
                {
                    if (!this._groupFields.Contains(column.ColumnName))
                    {
                        returnValue.Columns.Add(column.ColumnName, column.DataType);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Nodes tagged with TreeViewNodeCommands are handed to the host form when it implements
        /// ITreeViewNodeCommandsProceeder, and the grid is left alone. Any other node rebuilds the
        /// grid from its rows and raises TreeAfterSelect and AfterInsert.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeViewNodeCommands nodeCommand = e.Node.Tag as TreeViewNodeCommands;
            if (nodeCommand != null)
            {
                ITreeViewNodeCommandsProceeder proceeder = this.FindForm() as ITreeViewNodeCommandsProceeder;
                if (proceeder != null)
                {
                    proceeder.AfterSelect(ref this.dataGridView, e.Node);
                }
                return;
            }
            // The map is emptied because every displayed row is about to be replaced. ViewGridRows
            // refills it.
            this._newOldRows.Clear();
            DataTable t = this.GetTmpTable();
            if (!DataSettingsStarted)
            {             
                this.SetRowFilter(e.Node);
                if (this._resetRowFilterGrid)
                {
                    this.RowFilterGrid = new List<KeyValue>();
                    this._resetRowFilterGrid = false;
                }
            }
            ViewGridRows(t, e.Node);
            this.ShowTmpTable(t);
            if (this.TreeAfterSelect != null)
            {
                this.TreeAfterSelect(sender, e);
            }
            if (this.AfterInsert != null)
            {
                this.AfterInsert(sender, e);
            }
        }

        /// <summary>
        /// Copies every row under node, children first and depth-first, into t and maps each copy
        /// to its source row. On the root this yields all rows. Deleted or detached rows are
        /// skipped, and only t's columns are copied.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                ViewGridRows(t, childNode);
            }
            if (this._treeRows.ContainsKey(node))
            {
                foreach (DataRow r in this._treeRows[node])
                {
                    if(r.RowState == DataRowState.Deleted || 
                        r.RowState == DataRowState.Detached)
                    {
                        continue;
                    }
                    DataRow newRow = t.NewRow();
                    foreach (DataColumn column in t.Columns)
                    {
                        newRow[column.ColumnName] = r[column.ColumnName];
                    }
                    this._newOldRows.Add(newRow, r);
                    t.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Shows the distinct values of each selected visible column side by side. The table's rows
        /// are not records: row i holds the i-th sorted distinct value of each column. For example,
        /// Level values L2, L1, L1 and Category value Walls give row 0 = (L1, Walls) and row 1 =
        /// (L2, empty). Empty values are left out.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewColumn> columns =
                this.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Where(cell => cell.OwningColumn.Visible)
                .Select(cell => cell.OwningColumn).Distinct();
            DataTable t = new DataTable();
            Dictionary<String, String> headers = new Dictionary<string, string>();
            // Columns are added in the grid's own order, not the selection order, and each header
            // text is kept for the dialog.
            foreach (DataGridViewColumn c in this.dataGridView.Columns)
            {
                if (columns.Contains(c))
                {
                    t.Columns.Add(c.Name, c.ValueType);
                    headers.Add(c.Name, c.HeaderText);
                }
            }
            foreach (DataGridViewColumn column in columns)
            {
                IEnumerable<object> colValues =
                    this.dataGridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible && row.Cells[column.Index].Value != DBNull.Value)
                    .OrderBy(row => row.Cells[column.Index].Value)
                    .Select(row => row.Cells[column.Index].Value).Distinct();
                int rowIndex = 0;
                foreach (object value in colValues)
                {
                    DataRow row;
                    if (rowIndex < t.Rows.Count)
                    {
                        row = t.Rows[rowIndex];
                    }
                    else
                    {
                        row = t.NewRow();
                        t.Rows.Add(row);
                    }
                    row[column.Name] = value;
                    rowIndex++;
                }
            }
            DistinctValuesForm frm = new DistinctValuesForm(t, headers);
            frm.ShowDialog();
            // Each value chosen in the dialog is turned into the first grid cell holding it. Those
            // cells then filter the grid with the same OR/AND rule and are saved in RowFilterGrid.
            if (frm.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> showCells = new List<DataGridViewCell>();
                foreach (DataGridViewCell cell in frm.SelectedCells)
                {
                    foreach (DataGridViewRow row in this.dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            showCells.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                this.RowFilterGrid = GetDictionary(showCells);
                this.FilterByCells(showCells);
            }
        }

        private void menuItemSearch_Click(object sender, EventArgs e)
        {

            this.InitializeSearchInSelectedColumn(this.dataGridView);
        }

        /// <summary>
        /// Asks for a search type and value, finds the matching rows in the first selected cell's
        /// column, and filters the grid to rows sharing any of the matched values. Every error is
        /// swallowed, and no matches shows a message instead.
        /// </summary>
        private void InitializeSearchInSelectedColumn(DataGridView currentDataGridView)
        {
            try
            {
                FormGetValueComboBox frm = new FormGetValueComboBox(Ac.Mui.Localization.GetString("menuItemSearch"), typeof(string));

                DataTable dataTableForComboBox = new DataTable();

                dataTableForComboBox.Columns.Add("Key");
                dataTableForComboBox.Columns.Add("Value");
                // Both the key and the display text are the localized label, so Search identifies
                // the chosen type by comparing the combo text with those same localized strings.
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"), Ac.Mui.Localization.GetString("comboBoxItemSearchEquals") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchContains"), Ac.Mui.Localization.GetString("comboBoxItemSearchContains") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith") });
                dataTableForComboBox.Rows.Add(new object[] { Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith"), Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith") });

                frm.comboBoxValues.DataSource = dataTableForComboBox.DefaultView;
                frm.comboBoxValues.DisplayMember = "Value";
                frm.comboBoxValues.ValueMember = "Key";
                // "Begins with" is preselected.
                frm.comboBoxValues.SelectedValue = Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith");

                frm.Width = 250;
                frm.FormBorderStyle = FormBorderStyle.FixedSingle;
                frm.labelValue.Text = "Value";
                frm.labelValueSelectComboBox.Text = Ac.Mui.Localization.GetString("labelSearchType");

                frm.ShowDialog();

                // An empty or whitespace-only value is treated as no search.
                if (frm.DialogResult == DialogResult.OK && !String.IsNullOrEmpty(frm.ReturnValue.Trim()))
                {
                    String searchType = frm.comboBoxValues.Text;
                    String searchValue = frm.ReturnValue;

                    List<DataGridViewRow> returnList = Search(searchType, searchValue, currentDataGridView);

                    if (returnList != null && returnList.Count > 0)
                    {
                        List<DataGridViewCell> showCells = new List<DataGridViewCell>();
                        // Each matched row is turned into the first grid cell with the same value
                        // in the searched column, so the follow-up filter keeps every row with a
                        // matched value.
                        foreach (DataGridViewRow r in returnList)
                        {
                            foreach (DataGridViewRow row in currentDataGridView.Rows)
                            {
                                if (row.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value.Equals(r.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value))
                                {
                                    showCells.Add(row.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name]);
                                    break;
                                }
                            }
                        }
                        this.RowFilterGrid = GetDictionary(showCells);
                        this.FilterByCells(showCells);
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage("messageSearchYieldedNoResults", MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The column searched is the first selected cell's column. Hidden rows and empty or null
        /// values never match. Values are compared as text and case matters, so "Begins with" Wa
        /// matches Wall but not wall. An unknown search type returns null, and so does any
        /// exception.
        /// </summary>
        private List<DataGridViewRow> Search(String searchType, String searchValue, DataGridView searchDatagridView)
        {
            List<DataGridViewRow> returnValue = null;
            try
            {
                if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchEquals")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Equals(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Equals(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchContains")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Contains(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().Contains(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().StartsWith(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().StartsWith(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().EndsWith(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
                else if (searchType.Equals(Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith")))
                {
                    var result = searchDatagridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible
                        && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != DBNull.Value)
                        && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                        && !row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value.ToString().EndsWith(searchValue));
                    returnValue = result.ToList<DataGridViewRow>();
                }
            }
            catch
            {
                return null;
            }

            return returnValue;
        }

        /// <summary>
        /// Having a handler, even an empty one, stops the grid from showing its own error dialog
        /// for bad cell values.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Copies the whole edited row back to its source row in _dataTable, column by column, so
        /// grid edits reach the source table. Header changes (row index -1) and rows without a map
        /// entry are ignored, and columns that cannot be written are skipped one at a time.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow row = ((DataRowView)this.dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (this._newOldRows.ContainsKey(row))
                {
                    DataRow oldRow = this._newOldRows[row];
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        try
                        {
                            oldRow[column.ColumnName] = row[column.ColumnName];
                        }
                        catch (Exception exp)
                        {
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides, each time the menu opens, which items are visible and enabled for the current
        /// selection. Change Value, Select Column and Search need the selection to lie in one
        /// column. Change Value also needs no read-only column or cell, Delete needs whole rows
        /// selected, and Search needs every selected cell to be a string text cell.
        /// </summary>
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.hideCopyRow)
            {
                menuItemCopyDataRow.Visible = false;
            }
            if (this.hideInserRow)
            {
                menuItemInsertNewDataRow.Visible = false;
            }
            if (this.hideSearch && menuItemSearch != null)
            {
                menuItemSearch.Visible = false;
            }
            if (this.hideLastSeparator)
            {
                try
                {
                    // If this fails, the flag stays true and removal is tried again the next time
                    // the menu opens.
                    int lastIndex = FormsUtilities.GetLastMenuSeparatorIndex(cmGrid.Items);
                    cmGrid.Items.RemoveAt(lastIndex);
                    this.hideLastSeparator = false;
                }
                catch
                {

                }
            }
            List<DataGridViewColumn> selectedColumns = this.GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (menuItemSearch != null)
            {
                menuItemSearch.Enabled = false;
            }
            if (selectedColumns.Count == 1) //Get value from single cell or single column
            {
                menuItemSelectColumn.Enabled = true;
                if (menuItemSearch != null)
                {
                    menuItemSearch.Enabled = true;
                }
                if (selectedColumns[0].ReadOnly == false)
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

            foreach(DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly == true)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if ((cell.ValueType != typeof(String)) || !(cell is DataGridViewTextBoxCell))
                {
                    menuItemSearch.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Asks once for a value, seeded from the first selected cell, and writes it into every
        /// selected writable cell. Each write raises CellValueChanged, which copies the row back to
        /// _dataTable. The two BidBrowserModify2 calls bracket the writes: the values the first
        /// returns are passed to the second.
        /// </summary>
        protected virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue frm = new FormGetValue(Ac.Mui.Localization.GetString("menuItemChangeValue"), this.dataGridView.SelectedCells[0]);
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.OK)
                {
                    String tss = "";
                    List<Tuple<DataRow, String>> rowIndexColss = new List<Tuple<DataRow, string>>();
                    BidBrowserModify2.IfColumnSortedBeforeChange(this.dataGridView, out tss, out rowIndexColss);

                    foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                    {
                        if (cell.ReadOnly == false)
                        {
                            cell.Value = frm.ReturnValue;
                        }
                    }

                    BidBrowserModify2.IfColumnSortedAfterChange(this.dataGridView, tss, rowIndexColss);
                    this.buttonExport2Excel.Focus();
                }
            }
        }

        /// <summary>
        /// Deletes the selected whole rows from both the grid table and _dataTable, optionally
        /// deletes their model elements, then rebuilds the tree. Nothing happens when no whole row
        /// is selected.
        /// </summary>
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    if (this.BeforeDelete != null)
                    {
                        this.BeforeDelete(sender, e);
                    }
                    List<DataRow> dataRows = new List<DataRow>(this.dataGridView.SelectedRows.Count);
                    ElementSet elementSetForDelete = new ElementSet();
                    foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                    {
                        dataRows.Add(((DataRowView)row.DataBoundItem).Row);

                        // Model elements are collected only when RowDeleted has a subscriber. The
                        // ZALTEZAElementHid column may hold either an Element or an ElementInfoCS.
                        if (this.RowDeleted != null)
                        {
                            if (row.DataGridView.Columns.Contains("ZALTEZAElementHid"))
                            {
                                if (row.Cells["ZALTEZAElementHid"].Value is Element)
                                {
                                    Element element = row.Cells["ZALTEZAElementHid"].Value as Element;
                                    if (e != null)
                                    {
                                        try
                                        {
                                            elementSetForDelete.Insert(element);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                if (row.Cells["ZALTEZAElementHid"].Value is ElementInfoCS)
                                {
                                    ElementInfoCS cs = row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
                                    if (cs != null && cs.Element != null)
                                    {
                                        try
                                        {
                                                elementSetForDelete.Insert(cs.Element);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Taken before deleting but not used further in this method.
                    DataTable t = (DataTable)this.dataGridView.DataSource;
                    Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageBoxCaptionDeletingElements"), true);

                    Ac.Gui.Forms.Progress.ProgressMargue();


                    int cntDataRows = dataRows.Count;
                    int cntDataRowsAll = dataRows.Count;

                    for (int i = 0; i < dataRows.Count; i++)
                    {
                        Ac.Gui.Forms.Progress.SetComment(String.Format(Ac.Mui.Localization.GetString("messageDeletingElement"), cntDataRows.ToString(), cntDataRowsAll));
                        // Each selected row must have a source row in _newOldRows. The source row
                        // is deleted first, then the displayed copy, and the map entry is removed.
                        DataRow r = this._newOldRows[dataRows[i]];
                        this._newOldRows.Remove(dataRows[i]);
                        r.Delete();
                        dataRows[i].Delete();

                        // This is true on the last pass only, because cntDataRows equals the row
                        // count, so AfterDelete fires once after all rows are gone.
                        if ((cntDataRows - 1) == i)
                        {
                            if (this.AfterDelete != null && this.AfterDelete != null)
                            {
                                this.AfterDelete(sender, e);
                            }
                        }
                    }
                    if (this.RowDeleted != null)
                    {
                        DeleteElements(elementSetForDelete);
                    }
                    
                    Ac.Gui.Forms.Progress.Hide();
                    // Deleted source rows drop out of the default view, so the rebuilt tree and
                    // the re-selected root no longer show them.
                    this.UpdateTree();
                }
                catch (Exception exp)
                {

                    Ac.Gui.Forms.Progress.Hide();
                    if (this.AfterDelete != null)
                    {
                        this.AfterDelete(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Only a non-empty set with command data present is passed to the document deletion, and
        /// any failure there is swallowed.
        /// </summary>
        private void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0 && this._commandData != null)
                {
                    ElementInfoCS.DeleteElement(this._commandData.Application.ActiveUIDocument.Document, elementSetForDelete);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the grid is shorter than the tree, the height difference becomes the grouping
        /// button's bottom margin. For example, tree 330 and grid 310 give a bottom margin of 20.
        /// </summary>
        private void BidBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGridView.Height != this.treeView.Height && this.dataGridView.Height < this.treeView.Height)
                {
                    this.buttonConfigureGrouping.Margin = new Padding(this.buttonConfigureGrouping.Margin.Left, this.buttonConfigureGrouping.Margin.Top, this.buttonConfigureGrouping.Margin.Right, (this.treeView.Height - this.dataGridView.Height));
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores the new width under the column name, so ShowTmpTable can reapply it after the
        /// next rebind.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            this._columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Only swaps the reference. The tree and grid still show the old data until UpdateTree
        /// runs.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            this._dataTable = dataTable;
        }

        /// <summary>
        /// Lets the user pick sort fields in the filter dialog, built from the grid's columns by
        /// the sort controller. On OK the grid is sorted and the remembered cell restored. The
        /// saved indexes are reset whatever the outcome.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler sortControler = new BidBrowserSortControler(this.dataGridView);
            ElementFilter filter = null;
            ElementFilterSelected filterSelected = null;
            sortControler.GetFilter(out filter, out filterSelected);
            try
            {
                this.ColumnIndex = this.dataGridView.SelectedCells[0].ColumnIndex;
                this.RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                this.ColumnIndex = -1;
                this.RowIndex = -1;
            }

            FormConfgirueFilter frm = new FormConfgirueFilter(filter, filterSelected, Ac.Mui.Localization.GetString("message052"));
            frm.ShowDialog();

            if (frm.DialogResult == DialogResult.OK)
            {
                try
                {
                    List<String> newFields = filter.DeserializeSelected().Fields;
                    this.SortDataGridView(newFields);

                    if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
                    {
                        try
                        {
                            this.dataGridView.CurrentCell = this.dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                        }
                        catch
                        { }
                    }
                }
                catch (Exception exp)
                {
                    DebugUtilities.WriteLine("miSort_Click(object sender, EventArgs e)", exp);
                }
            }
            this.ColumnIndex = -1;
            this.RowIndex = -1;
        }

        /// <summary>
        /// Rebuilds the displayed table in the new order. Without a SortDataEvent subscriber it
        /// sorts the bound table's default view, copies the rows into a fresh table in that order
        /// and records the fields in Sort. With a subscriber it hands over everything, including
        /// the cleared map. On failure Sort is emptied.
        /// </summary>
        public void SortDataGridView(List<String> fields)
        {
            try
            {
                DataTable dataTable = this.dataGridView.DataSource as DataTable;
                // A snapshot of the map is taken before clearing, so each copy can be relinked to
                // the source row of the row it came from.
                Dictionary<DataRow, DataRow> previousRows = new Dictionary<DataRow, DataRow>(this._newOldRows);
                this._newOldRows.Clear();
                if (dataTable != null)
                {
                    DataTable t = this.GetTmpTable();

                    if (SortDataEvent == null)
                    {
                        DataView dataView = dataTable.DefaultView;
                        dataView.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        this.Sort = fields;
                        foreach (DataRowView row in dataView)
                        {
                            DataRow newRow = t.NewRow();
                            foreach (DataColumn column in dataTable.Columns)
                            {
                                if (t.Columns.Contains(column.ColumnName))
                                {
                                    newRow[column.ColumnName] = row[column.ColumnName];
                                }
                            }
                            t.Rows.Add(newRow);
                            // In this path each new row is mapped to the source row of the row it
                            // was copied from, or to itself when that row had no entry.
                            this._newOldRows.Add(newRow, previousRows.ContainsKey(row.Row) ? previousRows[row.Row] : newRow);
                        }
                        
                    }
                    else
                    {
                        // Sort is not updated on this path, so the subscriber must fill t and
                        // _newOldRows itself.
                        var sortEventArgs = new BidBrowserSortDataEventArgs(dataTable, t, fields, _newOldRows);
                        SortDataEvent(this, sortEventArgs);
                    }
                   
                    this.ShowTmpTable(t);
                }
            }
            catch (Exception exp)
            {
                this.Sort = new List<String>();
                DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", exp);
            }
        }


        /// <summary>
        /// Restores the tree node described by RowFilter. It runs once until DataSettingsStarted is
        /// cleared and needs exactly one root node. For example, RowFilter values ["L1", "Walls"]
        /// expand root's child L1, then its child Walls, and select Walls. If the path breaks,
        /// RowFilter is emptied and the root is selected.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted)
            { return;}
            DataSettingsStarted = true;
            if (treeView.Nodes == null)
            { return; }
            if (treeView.Nodes.Count != 1)
            { return; }
            Boolean allNodesFound = false;
            int index = 0;
            ExpandNodes(treeView.Nodes[0], ref index, ref allNodesFound);
            if (!allNodesFound)
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    treeView.SelectedNode = treeView.Nodes[0];
                    treeView.Focus();
                }
                catch { }
            }
        }

        /// <summary>
        /// Walks one level per RowFilter entry, matching child Text exactly. Once index reaches the
        /// entry count, the node reached is selected and focused. allNodesFound ends true only if
        /// every level matched.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref Boolean allNodesFound)
        {
            if (this.RowFilter.Count <= index)
            {
                this.treeView.SelectedNode = node;
                this.treeView.Focus();
                return;
            }
            Boolean found = false;
            foreach (TreeNode n in node.Nodes)
            {
                if (n.Text == this.RowFilter[index].Value)
                {
                    n.Expand();
                    index++;
                    allNodesFound = true;
                    found = true;
                    ExpandNodes(n, ref index, ref allNodesFound);
                    break;
                }
            }
            if (found && allNodesFound)
            { return; }
            allNodesFound = false;

        }

        /// <summary>
        /// The host form decides the RowFilter for the node when it implements IBidBrowserForm.
        /// Otherwise RowFilter is emptied.
        /// </summary>
        private void SetRowFilter(TreeNode node)
        {
            IBidBrowserForm frm = this.FindForm() as IBidBrowserForm;
            if (frm != null)
            {
                frm.SetRowFilter(node);
            }
            else
            { 
                this.RowFilter.Clear();
            }
        }

        /// <summary>
        /// Collects the tags from node up to, but not including, the root, deepest first.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
                return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }
        #endregion
        /// <summary>
        /// The grid's own column sort has happened. The flag lets the header-click handler act, and
        /// the current cell is remembered so that handler can restore it.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            this.sorted = true;
            try
            {
                this.ColumnIndex = this.dataGridView.SelectedCells[0].ColumnIndex;
                this.RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            }
            catch(Exception exp)
            {
                this.ColumnIndex = -1;
                this.RowIndex = -1;
                DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", exp);
            }
        }

        /// <summary>
        /// Runs only after a sort by the grid itself. Sort becomes that single column. With a
        /// SortDataEvent subscriber the displayed table is rebuilt by it and its Temporary table is
        /// shown. Without one, the grid's own sort stands and the map needs no change. The cell is
        /// restored and the flags are reset either way.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.sorted)
            {
                this.Sort = new List<string>();
                try
                {
                    this.Sort.Add(this.dataGridView.Columns[e.ColumnIndex].Name);

                    if (this.SortDataEvent != null)
                    { 
                        DataTable dataTable = this.dataGridView.DataSource as DataTable;
                        this._newOldRows.Clear();
                        if (dataTable != null)
                        {
                            DataTable t = this.GetTmpTable();
                            var sortEventArgs = new BidBrowserSortDataEventArgs(dataTable, t, this.Sort, _newOldRows);
                            SortDataEvent(this, sortEventArgs);

                            this.ShowTmpTable(sortEventArgs.Temporary);
                        }
                    }
                    this.SetCurrentCell();
                }
                catch (Exception exp)
                {
                    DebugUtilities.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", exp);
                }
                
                this.ColumnIndex = -1;
                this.RowIndex = -1;
                GC.Collect();
                this.sorted = false;
            }
        }

        /// <summary>
        /// Restores the remembered cell when one was saved. The finally block resets both indexes,
        /// so a stale position cannot be reused.
        /// </summary>
        private void SetCurrentCell()
        {
            if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
            {
                try
                {
                    try
                    {
                        this.dataGridView.CurrentCell = this.dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                    }
                    catch
                    { }
                }
                finally
                {
                    this.RowIndex = -1;
                    this.ColumnIndex = -1;
                }
            }
        }

        /// <summary>
        /// Prepares the next node selection to recompute the row filter through SetRowFilter and to
        /// empty RowFilterGrid.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            this.DataSettingsStarted = false;
            this._resetRowFilterGrid = true;
        }

        /// <summary>
        /// Returns the rows under node in the displayed schema without touching the grid.
        /// ViewGridRows still adds each copy to _newOldRows.
        /// </summary>
        public DataTable GetNodeData(TreeNode node)
        {
            DataTable t = this.GetTmpTable();
            ViewGridRows(t, node);
            return t;

        }

        /// <summary>
        /// Duplicates one row into _dataTable and rebuilds the tree. It needs exactly one selected
        /// row, or a single grid row with a selected cell. When the grid shows as many rows as the
        /// table, the copy goes right after the grid index. Otherwise it goes after the source row
        /// with the same guid, and without a guid column nothing is inserted. Errors are swallowed.
        /// </summary>
        private void menuItemCopyDataRow_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dataTable = this.dataGridView.DataSource as DataTable;
                if (dataTable != null)
                {
                    DataGridViewRow r = null;
                    if (this.dataGridView.SelectedRows.Count == 1)
                    {
                        r = this.dataGridView.SelectedRows[0];
                    }
                    else if (this.dataGridView.Rows.Count == 1 && this.dataGridView.SelectedCells.Count > 0)
                    {
                        r = this.dataGridView.SelectedCells[0].OwningRow;
                    }

                    if (r == null)
                    {
                        MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    TreeNode currentNode = this.treeView.SelectedNode;
                    DataRow dr = this._dataTable.NewRow();
                    dr = CloneWithValues(r, dr);

                    if (this.dataGridView.Rows.Count == this._dataTable.Rows.Count)
                    {
                        this._dataTable.Rows.InsertAt(dr, r.Index + 1);
                    }
                    else
                    {
                        int pos = r.Index;
                        if (this._dataTable.Columns.Contains("guid"))
                        {
                            for (int i = 0; i < this._dataTable.Rows.Count; i++)
                            {
                               if(this._dataTable.Rows[i]["guid"].ToString().Equals(r.Cells["guid"].Value.ToString()))
                               {
                                   pos = i + 1;
                                   break;
                               }
                            }
                            this._dataTable.Rows.InsertAt(dr, pos);
                        }
                    }
                    if (currentNode.Parent != null)
                    {
                        // A non-root node is reselected by text among the root's children, so the
                        // view stays on the same branch after the rebuild.
                        this.UpdateTree(currentNode);
                    }
                    else
                    {
                        this.UpdateTree();    
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Copies by name: each cell goes to the _dataTable column named like its grid column. Any
        /// column named guid, in any case, gets a fresh value so the
        /// copy does not share the original's key.
        /// </summary>
        private DataRow CloneWithValues(DataGridViewRow rowFrom, DataRow rowTo)
        {
            // Every grid column name must exist in _dataTable. A missing one makes the assignment
            // throw, and the caller's catch ends the duplication.
            for (int i = 0; i < rowFrom.Cells.Count; i++)
            {
                if (rowFrom.Cells[i].OwningColumn.Name.ToLower().Equals("guid"))
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = Guid.NewGuid().ToString();
                }
                else
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = rowFrom.Cells[i].Value;
                }
            }
            return rowTo;
        }

        private void menuItemInsertNewDataRow_Click(object sender, EventArgs e)
        {
            if (this.InsertNewDataRow != null)
            {
                this.InsertNewDataRow(sender, e);
            }
        }

        /// <summary>
        /// An empty hook wired to the grid event in the designer. Derived controls override it to
        /// react to double clicks.
        /// </summary>
        protected virtual void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// An empty hook for derived controls. Setting e.Cancel in an override stops the edit.
        /// </summary>
        protected virtual void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        /// <summary>
        /// An empty hook for derived controls. An override can commit a pending cell edit here.
        /// </summary>
        protected virtual void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
        }
    }
}
