/*
 * Links a tree of grouped rows with a data grid over one DataTable, for elements of the active
 * Revit document. Init stores the command data, the table and the controller, reads the group
 * fields from the controller's filter and builds the tree with UpdateTree. UpdateTree files each
 * row under the tree node for its group values and records, in _treeRows, the rows ending at each
 * node. Selecting a node rebuilds the grid through a temporary table, unless the node carries
 * TreeViewNodeCommands, which the hosting form handles. Regrouping saves the sort, the row filter
 * and the current cell with CollectUiData, rebuilds the tree, and restores them with SetUiData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Xml.Serialization;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using Ac.Mui;


using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        #region Variables

        public List<OpeningInfo> allOpenings = new List<OpeningInfo>();

        public string UNIQUEID = "UNIQUE_ID";

        public string JOINS_TO_ELEMENT = "JoinsToElementID";

        public string VIRTUAL_ROW = "IS_VIRTUAL_ROW";

        /// <summary>
        /// Keyed by the element id's IntegerValue and filled only by the nine-argument Init from
        /// the keys of ElementsDictionary. An id already present is skipped, so the first element
        /// with that id is kept.
        /// </summary>
        public Dictionary<int, Element> mainInterferenceCheckElements = new Dictionary<int, Element>();

        /// <summary>
        /// Snapshot of Sort taken by CollectUiData; SetUiData reapplies it and then replaces it
        /// with an empty list.
        /// </summary>
        private List<string> _sortTmp = new List<string>();

        /// <summary>
        /// Snapshot of RowFilter taken by CollectUiData. SetUiData restores it only when it is not
        /// empty, then empties it.
        /// </summary>
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

        /// <summary>
        /// Forwards handlers to the _setRowFilterEvent delegate field.
        /// </summary>
        public event ListOfObjectsEventHandler SetRowFilterEvent
        {
            add { _setRowFilterEvent += value; }
            remove { _setRowFilterEvent -= value; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Sort entries that SetUiData reapplies through SortDataGridView after a regrouping.
        /// </summary>
        public List<string> Sort = new List<string>();

        /// <summary>
        /// Row filter that is cloned into _rowFilterTmp before a regrouping and cloned back
        /// afterwards, so the two lists never share entries.
        /// </summary>
        public List<KeyValue> RowFilter = new List<KeyValue>();

        /// <summary>
        /// Cell-based filter that SetUiData reapplies with FilterByCells. It is replaced by an
        /// empty list on the next node selection after _resetRowFilterGrid has been set.
        /// </summary>
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();

        /// <summary>
        /// Together with RowIndex, the cell saved by CollectUiData; -1 means no cell was saved.
        /// SetUiData sets both back to -1 after use.
        /// </summary>
        public int ColumnIndex = -1;

        public int RowIndex = -1;

        public bool RefreshDataNeeded = true;

        public bool isFlat = true;

        /// <summary>
        /// Init overwrites this with its commandData argument.
        /// </summary>
        public Autodesk.Revit.UI.ExternalCommandData CommandData 
        {
            get { return _commandData; }
            set { _commandData = value; }
        }

        /// <summary>
        /// Cleared on every node selection that rebuilds the grid.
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
            get { return btGeneric; }
        }

        public Button GenericButton1
        {
            get { return btGeneric1; }
        }

        public Button ConfigureGroupingButton
        {
            get { return buttonConfigureGrouping; }
        }

        public TreeView TreeView
        {
            get { return treeView; }
        }

        /// <summary>
        /// When null or empty, UpdateTree names the root node after the project name, or after a
        /// localized caption when there is no project name.
        /// </summary>
        public string TreeViewRootName { get; set; }
        #endregion

        /// <summary>
        /// Each column appears once even when several of its cells are selected. The order follows
        /// the first selected cell of each column.
        /// </summary>
        public List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cel => cel.OwningColumn).Distinct().ToList();
        }

        #region Constructor

        /// <summary>
        /// Made on the first Init only; later Init calls keep the same instance. It gets cmGrid by
        /// ref.
        /// </summary>
        private FormulaCalculator.FormulaCalculator _formulaCalculator;

        /// <summary>
        /// Outside design mode the constructor localizes the texts, creates the dictionaries and
        /// keeps the grouping, export and draw buttons and the grid menu disabled until Init has
        /// supplied a document, a table and a controller.
        /// </summary>
        public BidBrowserModify2()
        {
            InitializeComponent();
            // The grid's handle is made before any data is bound: a grid bound without a handle is
            // bound again when its handle is made, which drops the column settings (hidden columns).
            IntPtr gridHandle = dataGridView.Handle;

            if (!this.DesignMode)
            {
                Localization.SetControlsText(this);
                SetMenuItemsMultiLanguage();

                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();
                _columnsWidths = new Dictionary<string, int>();
                // Their handlers use _controler, _document and the grid's DataSource, which only
                // Init provides.
                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;
                // This handler casts the grid's DataSource to DataTable. The cost report item
                // passes _document, the grid and the full "Jobs" path from ProgramData.
                cmGrid.Items.Add("Export to MS Project", null, (s, e) => new MSProject.ExportMain().ExportToMSProject((DataTable)dataGridView.DataSource));
                cmGrid.Items.Add("Cost report", null, (s, e) => new Export.CostReportGrid().Export(_document, dataGridView, ProgramData.GetFullPath("Jobs")));
            }
        }

        /// <summary>
        /// Each menu item's localized text is looked up under a key equal to the item's own field
        /// name.
        /// </summary>
        private void SetMenuItemsMultiLanguage() 
        {
            menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
            menuItemSort.Text = Localization.GetString("menuItemSort");
            menuItemFilterBySelectedData.Text = Localization.GetString("menuItemFilterBySelectedData");
            menuItemDistinctValues.Text = Localization.GetString("menuItemDistinctValues");
            menuItemRemoveFilter.Text = Localization.GetString("menuItemRemoveFilter");
            menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");
        }

        public void setRowCount()
        {
        }
        
        #endregion

        /// <summary>
        /// When the controller cannot supply a filter the exception is swallowed and the tree is
        /// built with no group fields.
        /// </summary>
        public virtual void Init(Autodesk.Revit.UI.ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            // The fields are set before the filter is read and the tree is built, because
            // UpdateTree reads _dataTable and _uidoc.
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = _commandData.Application.ActiveUIDocument.Document;
            // Used by UpdateTree to name the root node after the project.
            _uidoc = new UIDocument(_document);

            try
            {
                // Also refreshes _filterSelected, which GetNewlyAddedGroups later treats as the
                // set of groups already loaded.
                _controler.GetFilter(out _filter, out _filterSelected);
                _groupFields = _filter.DeserializeSelected().Fields;
            }
            catch
            {
                _groupFields = new List<string>();
            }

            // With no group fields, UpdateTree attaches every row directly to the root node.
            UpdateTree();

            if (_formulaCalculator == null)
                _formulaCalculator = FormulaCalculator.FormulaCalculator.Init(commandData, "FormulaCalculator.xml", ref cmGrid);

            // Enabled only after the tree exists, mirroring the constructor, which disabled them.
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// _visibleColumns is set before the shared Init runs, so the tree and grid built there can
        /// see it.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            _visibleColumns = visibleColumns;
            
            Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// The elements and documents stored here are what FillMoreElementInfoIfNeeded later uses
        /// to refill the table.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            _allDocuments = allDocuments;
            _elements = elements;
            _visibleColumns = visibleColumns;

            Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// A non-empty elementsDictionary makes UpdateTree skip the grouping by fields and build
        /// its tree with the CreateTreeBy methods instead.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager)
        {
            _allDocuments = allDocuments;
            _elements = elements;
            ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;
            this.InterferenceRunManager = InterferenceRunManager;
            if (ElementsDictionary != null && ElementsDictionary.Count > 0)
            {
                if (mainInterferenceCheckElements == null)
                {
                    mainInterferenceCheckElements = new Dictionary<int, Element>();
                }
                foreach (KeyValuePair<Element, List<Element>> keyValue in ElementsDictionary)
                {
                    try
                    {
                        // An exception from one key is swallowed so the remaining keys are still
                        // added. Two keys with id 5 leave only the first in the dictionary.
                        if (keyValue.Key.Id != null && !mainInterferenceCheckElements.ContainsKey(keyValue.Key.Id.IntegerValue))
                        {
                            mainInterferenceCheckElements.Add(keyValue.Key.Id.IntegerValue, keyValue.Key);
                        }
                    }
                    catch
                    { }
                }
            }

            _visibleColumns = visibleColumns;

            Init(commandData, dataTable, controler);
        }

        #region MenuItems

        /// <summary>
        /// Does nothing until the grid has a data source.
        /// </summary>
        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            if ((dataGridView != null) && (dataGridView.DataSource != null))
            {
                Export.Excel.ExportToExcel(dataGridView);
            }
        }

        /// <summary>
        /// Turning off AllowUserToAddRows removes the grid's trailing new-row placeholder before
        /// the grid is handed to the format form. The setting is not turned back on afterwards.
        /// </summary>
        public virtual void buttonDrawTable_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Form pForm = this.FindForm();
            dataGridView.AllowUserToAddRows = false;
            TableDataFormatForm tableFormat = new TableDataFormatForm(dataGridView, _commandData);
            tableFormat.initTransaction4Modless = initTransaction4Modless;
            tableFormat.ShowDialog();
        }

        /// <summary>
        /// The clipboard is cleared even when no cell is selected, so an empty selection leaves it
        /// empty.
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
        /// The before and after hooks fire even when no visible column is found and nothing is
        /// selected.
        /// </summary>
        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (_beforeSelectColumns != null)
            {
                _beforeSelectColumns(sender, e);
            }

            // The first visible column among the selected cells, in whatever row, is the one
            // selected in every row.
            DataGridViewColumn column = (from cel in dataGridView.SelectedCells.Cast<DataGridViewCell>()
                                         where cel.OwningColumn.Visible
                                         select cel.OwningColumn).Distinct().FirstOrDefault();
            if (column != null)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[column.Index].Selected = true;
                }
            }

            if (_afterSelectColumns != null)
            {
                _afterSelectColumns(sender, e);
            }
        }
        /// <summary>
        /// Rebuilds the grid for the current node by calling the selection handler directly. With
        /// no selected node, the handler's own catch absorbs the resulting exception.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs e = new TreeViewEventArgs(treeView.SelectedNode);
            treeView_AfterSelect(treeView, e);
        }

        public event SortDataEventHandler SortDataEvent
        {
            add { _sortDataEvent += value; }
            remove { _sortDataEvent -= value; }
        }

        /// <summary>
        /// The flag makes the re-selection empty RowFilterGrid, but only when DataSettingsStarted
        /// is false. Otherwise the reset waits for a later selection. The new row count is reported
        /// afterwards.
        /// </summary>
        private void miRemoveFilter_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs args = new TreeViewEventArgs(treeView.SelectedNode);
            _resetRowFilterGrid = true;
            treeView_AfterSelect(sender, args);
            if (_rowCountChanged != null)
            {
                _rowCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// Reads the controller's current filter and returns only the groups missing from the
        /// _filterSelected kept since the last Init or grouping dialog.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetSelectedGrouping()
        {
            ElementFilterSelected selected;
            DataSerializations.ElementFilter filter;
            _controler.GetFilter(out filter, out selected);

            return GetNewlyAddedGroups(selected.Groups);
        }

        /// <summary>
        /// Same reading as GetSelectedGrouping, but returns every recognised group, including those
        /// already loaded.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetSelectedGroups()
        {
            ElementFilterSelected selected;
            DataSerializations.ElementFilter filter;
            _controler.GetFilter(out filter, out selected);

            return GetAllGroups(selected.Groups);
        }

        /// <summary>
        /// When the controller's filter names groups that are not loaded yet, the table is refilled
        /// with those groups and the tree is rebuilt. Otherwise the table is left as it is.
        /// </summary>
        public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
        {
            ElementFilterSelected selected;
            DataSerializations.ElementFilter filter;
            _controler.GetFilter(out filter, out selected);

            ElementInfoCS.ElementFieldGroups newGroups = GetNewlyAddedGroups(selected.Groups);
            if (newGroups != ElementInfoCS.ElementFieldGroups.None)
            {
                ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
                // Both dictionaries start empty, so the refill starts with no known parameter
                // entries.
                Dictionary<string, ParameterInfo> currElementDictionaryInner = new Dictionary<string, ParameterInfo>();
                HashSet<string> hashSet = new HashSet<string>();
                Dictionary<string, ParameterInfo> elementFieldsDictionaryInner = new Dictionary<string, ParameterInfo>(currElementDictionaryInner);

                _dataTable = elementsToDataTable.RefillDataTable(_elements, hashSet, ref currElementDictionaryInner, ref elementFieldsDictionaryInner, _allDocuments, true, _dataTable, newGroups, _allDocuments);
                UpdateTree();
            }
        }

        /// <summary>
        /// Names already in _filterSelected.Groups and unrecognised names add nothing; "Costs" maps
        /// to the Cost flag. Example: groupList ["Common","Costs"] with loaded ["Common"] gives
        /// Cost. It needs _filterSelected to be non-null.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
        {
            ElementInfoCS.ElementFieldGroups newGroup = ElementInfoCS.ElementFieldGroups.None;
            foreach (string str in groupList)
            {
                if (!_filterSelected.Groups.Contains(str))
                {
                    if (str == "Architectural")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Architectural;
                    if (str == "Common")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Common;
                    if (str == "Host")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Host;
                    if (str == "Mechanical")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Mechanical;
                    if (str == "Costs")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Cost;
                    if (str == "Assembly")
                        newGroup |= ElementInfoCS.ElementFieldGroups.Assembly;
                }

            }
            return newGroup;
        }

        /// <summary>
        /// Example: ["Host","Assembly","Other"] gives Host | Assembly; "Other" is ignored. An empty
        /// list gives None.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAllGroups(List<string> groupList)
        {
            ElementInfoCS.ElementFieldGroups newGroup = ElementInfoCS.ElementFieldGroups.None;
            foreach (string str in groupList)
            {
                if (str == "Architectural")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Architectural;
                if (str == "Common")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Common;
                if (str == "Host")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Host;
                if (str == "Mechanical")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Mechanical;
                if (str == "Costs")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Cost;
                if (str == "Assembly")
                    newGroup |= ElementInfoCS.ElementFieldGroups.Assembly;

            }
            return newGroup;
        }

        /// <summary>
        /// ConfigureGroupingOK stays false unless the dialog ends with OK. The sender must be a
        /// Button, because its text becomes the dialog's caption.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }

            ConfigureGroupingOK = false;
            // The filter is reread so the dialog edits the controller's current state, not the
            // copy taken at Init.
            _controler.GetFilter(out _filter, out _filterSelected);

            Forms.FormConfgirueFilterModify2 form = new Forms.FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                // Taken before the tree is rebuilt, so SetUiData can bring back the sort, filters
                // and current cell once the AfterConfigure handlers have run.
                CollectUiData();

                _groupFields = _filter.DeserializeSelected().Fields;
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
        /// With no selected cell, SelectedCells[0] throws. Both indexes then become -1, and
        /// SetUiData skips restoring the cell.
        /// </summary>
        public void CollectUiData()
        {
            _sortTmp = Utilities.Utilities.Clone(Sort);
            _rowFilterTmp = KeyValue.Clone(RowFilter);
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception exc)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtilities.WriteLine(" CollectUiData() ", exc);
            }
        }

        /// <summary>
        /// Order matters: the row filter is reapplied first with SetData, then the cell filter,
        /// then the sort, and last the current cell. The snapshots are emptied so a second call
        /// restores nothing.
        /// </summary>
        public void SetUiData()
        {
            try
            {
                if (_rowFilterTmp.Count > 0)
                {
                    RowFilter = KeyValue.Clone(_rowFilterTmp);
                    // Cleared before SetData, matching the handler's rule that only recomputes the
                    // row filter while DataSettingsStarted is false.
                    DataSettingsStarted = false;
                    SetData();
                }

                try
                {
                    if (RowFilterGrid.Count > 0)
                    {
                        FilterByCells(RowFilterGrid);
                    }
                }
                catch
                {
                }
                if (_sortTmp.Count > 0)
                {
                    Sort = Utilities.Utilities.Clone(_sortTmp);
                    SortDataGridView(Sort);
                }
                _sortTmp = new List<string>();
                _rowFilterTmp = new List<KeyValue>();
                // A saved cell that no longer exists after regrouping makes the assignment throw.
                // That failure is ignored and the grid's current cell stays as it is.
                if ((ColumnIndex >= 0) && (RowIndex >= 0))
                {
                    try
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch
                    { }
                }

                ColumnIndex = -1;
                RowIndex = -1;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" SetUiData() ", exc);
            }
        }
        #endregion

        #region TreeView

        /// <summary>
        /// Takes one of three paths: the attached treeViewController builds the tree when present,
        /// an empty or null ElementsDictionary groups rows by _groupFields, and otherwise a
        /// document, category and element tree is built.
        /// </summary>
        public virtual void UpdateTree()
        {
            if (treeViewController == null)
            {
                if (ElementsDictionary == null || (ElementsDictionary != null && ElementsDictionary.Count == 0))
                {
                    // Node keys from the previous tree are dropped so rows are not filed under
                    // nodes that no longer exist.
                    _treeRows.Clear();
                    treeView.Nodes.Clear();
                    treeView.BeginUpdate();

                    TreeNode pRootNode = null;
                    if (string.IsNullOrEmpty(TreeViewRootName))
                    {
                        if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                        {
                            pRootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                        }
                        else
                        {
                            pRootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                        }
                    }
                    else
                    {
                        pRootNode = treeView.Nodes.Add(TreeViewRootName);
                    }

                    // Sorting by the group fields makes sibling nodes appear in sorted order. If
                    // the sort string is rejected, the table's current order is kept.
                    string sort = "";
                    if (SortTreeView)
                    {
                        try
                        {
                            sort = DataSetUtilities.GetSortString4DataView(_groupFields);
                            _dataTable.DefaultView.Sort = sort;
                        }
                        catch
                        {
                        }
                    }

                    // Example: group fields [Level, Category]. A row with L1/Walls makes root > L1
                    // > Walls, and a later row with L1/Doors reuses L1 and adds Doors under it. A
                    // field missing from the table is skipped, so its rows stop one level higher.
                    foreach (DataRowView rowView in _dataTable.DefaultView)
                    {
                        DataRow row = rowView.Row;

                        TreeNode parentNode = pRootNode;
                        foreach (string fieldName in _groupFields)
                        {
                            if (_dataTable.Columns.Contains(fieldName))
                            {
                                object groupValue = row[fieldName];
                                TreeNode childNode = null;

                                foreach (TreeNode childNodeTmp in parentNode.Nodes)
                                {
                                    BidBrowserTreeViewTag tagContent = childNodeTmp.Tag as BidBrowserTreeViewTag;
                                    // Children are matched on the stored value, not on the
                                    // caption, so all rows whose value is DBNull share one child
                                    // node.
                                    if (groupValue.Equals(tagContent.FieldValue))
                                    {
                                        childNode = childNodeTmp;
                                        break;
                                    }
                                }

                                if (childNode == null)
                                {
                                    // DBNull.Value prints as an empty string, so empty cells get
                                    // the localized empty caption instead of a blank node text.
                                    if ((groupValue == null) || (string.IsNullOrEmpty(groupValue.ToString())))
                                        childNode = parentNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                    else
                                        childNode = parentNode.Nodes.Add(groupValue.ToString());

                                    childNode.Tag = new BidBrowserTreeViewTag(fieldName, groupValue);
                                }
                                parentNode = childNode;
                            }
                        }

                        // Only the deepest node reached holds the row. A parent node has its own
                        // entry only when some row stops at it.
                        if (!_treeRows.ContainsKey(parentNode))
                            _treeRows.Add(parentNode, new List<DataRow>());

                        _treeRows[parentNode].Add(row);
                    }

                    treeView.EndUpdate();
                    // Selecting the root after EndUpdate makes the whole table the starting view.
                    pRootNode.Expand();
                    treeView.SelectedNode = pRootNode;

                    // The view's sort is cleared again so the grid sees the table's own order.
                    if (SortTreeView)
                        _dataTable.DefaultView.Sort = "";
                }
                else
                {
                    // This path does not group by fields, so the fields are cleared. The tree is
                    // built only while it has no nodes, so later calls keep the existing tree.
                    if (_groupFields != null)
                    {
                        _groupFields.Clear();
                    }

                    if (treeView.Nodes.Count == 0)
                    {
                        //for checkbox elements to category tree
                        if (_checkBoxInverseTreeDependence == null)
                        {
                            CreateTreeByDocumentCategoryElementDependence();
                        }
                        else
                        {
                            // A checked inverse box builds the tree starting from clashes instead
                            // of from the category and element dependence.
                            if (_checkBoxInverseTreeDependence.Checked)
                            {
                                CreateTreeByDocumentCategoryClashElementElement();
                            }
                            else
                            {
                                CreateTreeByDocumentCategoryElementDependence();
                            }
                        }
                    }

                    treeView.EndUpdate();

                    // On a first build the first root node is selected; when a node is already
                    // selected it is only expanded.
                    if (treeView.Nodes.Count > 0)
                    {
                        if (treeView.SelectedNode == null)
                        {
                            treeView.SelectedNode = treeView.Nodes[0];
                        }
                        else
                        {
                            treeView.SelectedNode.Expand();
                        }
                    }

                    if (SortTreeView)
                        _dataTable.DefaultView.Sort = "";
                }
            }
            else
            {
                treeViewController.UpdateTree(_groupFields);
            }
        }

        #endregion

        /// <summary>
        /// Scans rows in the default view's current order and returns the first whose Column_Code
        /// cell equals code, or null when none does. A row whose lookup throws, for example because
        /// the column is missing, is skipped.
        /// </summary>
        public DataRow GetDataRowByUniformatCode(string code)
        {
            DataRow pDataRow = null;

            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                DataRow dr = rowView.Row;
                try
                {
                    if(dr[Column_Code].Equals(code))
                    {
                        pDataRow = dr;
                        break;
                    }
                }
                catch
                { }
            }

            return pDataRow;
        }

        /// <summary>
        /// Name of the code column read by GetDataRowByUniformatCode; it starts as the global
        /// setting.
        /// </summary>
        public string Column_Code = GlobalParameters.Column_Code;

        private int emptySpatialElementId = -1234567890;

        /// <summary>
        /// A node tagged with TreeViewNodeCommands goes to the hosting form, and only if that form
        /// implements ITreeViewNodeCommandsProceeder. Any other node rebuilds the grid from its
        /// rows. Every exception in here is swallowed.
        /// </summary>
        public virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                TreeViewNodeCommands commands = e.Node.Tag as TreeViewNodeCommands;
                if (commands != null)
                {
                    ITreeViewNodeCommandsProceeder commandsProceeder = this.FindForm() as ITreeViewNodeCommandsProceeder;
                    if (commandsProceeder != null)
                    {
                        commandsProceeder.AfterSelect(ref dataGridView, e.Node);
                    }
                }
                else
                {
                    _newOldRows.Clear();

                    DataTable tmpDataTable = GetTmpTable();
                    // While DataSettingsStarted is true the node's row filter is not recomputed,
                    // and a pending reset of RowFilterGrid stays pending.
                    if (!DataSettingsStarted)
                    {
                        SetRowFilter(e.Node);
                        if (_resetRowFilterGrid)
                        {
                            RowFilterGrid = new List<KeyValue>();
                            _resetRowFilterGrid = false;
                        }
                    }

                    // The node's rows are filled into the temporary table before it is shown, so
                    // the grid is rebound once per selection.
                    ViewGridRows(tmpDataTable, e.Node);

                    ShowTmpTable(tmpDataTable);

                    if (_treeAfterSelect != null)
                    {
                        _treeAfterSelect(sender, e);
                    }
                    // Reported after ShowTmpTable, so listeners get the count of the rebuilt grid.
                    if (_rowCountChanged != null)
                    {
                        _rowCountChanged(this.dataGridView.Rows.Count, null);
                    }

                    // Selecting every row happens only when the option is on and the grid has at
                    // least one row.
                    if (SelectAllRowsAfterTreeViewSelectionChanged && dataGridView != null && dataGridView.Rows.Count > 0)
                    {
                        SelectAllRows(sender, e);
                    }
                }
            }
            catch { }
        }
    }
}
