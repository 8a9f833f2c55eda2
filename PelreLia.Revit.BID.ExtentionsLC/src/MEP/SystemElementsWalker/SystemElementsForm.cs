/*
 * Shows a pipe or duct system tree next to a grid of its elements' parameters, and keeps grid
 * edits, the model and the document's selection in step. Init flattens the tree into one
 * DataTable, builds TreeView nodes labelled with pressure drop, line drop and fixture count, and
 * maps each node to its element's row in _treeRows. Selecting a node copies the rows of that node
 * and all its descendants into a temporary table cut down to selectedParameters, and binds the
 * grid to it. The filter menu items then rebuild narrower temporary tables from the rows already
 * in the grid. Cell edits are written back both to _dataTable and to the element's parameter.
 * Separate public recursive methods count fixtures down the tree, mark design points on pipe
 * fittings and compute a qvz value for selected pipes; every handler relies on the state that Init
 * sets up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
    /// <summary>
    /// Modal form whose F1 key opens the component help through OpenHelp.
    /// </summary>
    public class SystemElementsForm : Form, PelreLia.Revit.BID.ExtentionsLC.Utilities.F1Help
    {
        /// <summary>
        /// Source of the active UI document, used for the document list, the element selection,
        /// category names and element lookups.
        /// </summary>
        private readonly Autodesk.Revit.UI.ExternalCommandData commandData;
        /// <summary>
        /// Full table holding one row per tree element, built once in Init. The grid is only ever
        /// bound to copies of it, so edits reach it through CellValueChanged.
        /// </summary>
        private DataTable _dataTable;
        private List<Autodesk.Revit.DB.Document> allDocuments;
        /// <summary>
        /// Maps each tree node to the row of its own element only. A node's grid view also gathers
        /// the rows of its descendants, recursively, in ViewGridRows.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows;
        /// <summary>
        /// Filled by BuildTable. Columns named here stay invisible in the grid even when the user
        /// selects them.
        /// </summary>
        private HashSet<string> hiddenColumns;
        /// <summary>
        /// Passed by ref to BuildTable, then handed to SelectElementsForm as the choices offered to
        /// the user.
        /// </summary>
        private Dictionary<string, ParameterInfo> allParameters;
        private Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// Widths the user has set, keyed by column name, so they can be reapplied each time
        /// ShowTmpTable rebinds the grid.
        /// </summary>
        private Dictionary<string, int> columnsWidths = new Dictionary<string, int>();
        /// <summary>
        /// Names of the columns copied into temporary tables, in display order. After
        /// AddSpecialColumns it also holds the two hidden columns that the handlers read.
        /// </summary>
        private List<string> selectedParameters;
        /// <summary>
        /// Fixture information keyed by integer element id, and only for pipe curve elements.
        /// Filled in Init and read by menuItemCalculateQvz_Click.
        /// </summary>
        private Dictionary<int, PipeFixtureInformation> pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>() ;
        private SystemTreeElement _mainPlumbingTreeElement;
        public bool DesignPointMode;
        /// <summary>
        /// Ids of the fittings CheckLeaves has already marked as design points on this form
        /// instance, so a fitting is not added twice across calls.
        /// </summary>
        public List<Autodesk.Revit.DB.ElementId> setPointElements = new List<Autodesk.Revit.DB.ElementId>();

        private IContainer components;
        private TreeView treeViewIn;
        private TableLayoutPanel tableLayoutPanelGrid;
        private DataGridView dataGridView;
        private ContextMenuStrip cmGrid;
        private ToolStripMenuItem menuItemChangeValue;
        private ToolStripMenuItem menuItemDeleteRows;
        private ToolStripMenuItem menuItemSelectColumn;
        private ToolStripMenuItem menuItemfilterBySelectedData;
        private ToolStripMenuItem menuItemdistinctValuesInColumn;
        private ToolStripMenuItem menuItemRemoveAllFilters;
        private ToolStripMenuItem menuItemCopyToClipboard;
        private ToolStripSeparator toolStripSeparator2;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel5;
        private ToolStripSeparator toolStripSeparator3;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelExportDrawSelect;
        private Button buttonSelectParameters;
        private TableLayoutPanel tableLayoutPanelOKCancel;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonExcel;
        private Button buttonDrawTable;


        #region static

        /// <summary>
        /// Static, so the last closed form's position and size are shared with the next instance
        /// created in the same process.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        /// <summary>
        /// Saves location and size for SetPosition on the next open.
        /// </summary>
        private void BalancingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;

            height = Height;
            width = Width;
        }

        private void SetPosition()
        {
            // A zero X is taken to mean nothing was saved yet. So a form closed at exactly X = 0
            // reopens at (100, 100) with its designer size.
            if (locationX != 0)
            {
                Location = new Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                Location = new Point(100, 100);
            }
        }

        #endregion


        /// <summary>
        /// readOnly decides whether the three edit handlers are attached. A non-empty text replaces
        /// the designer caption "Balance ".
        /// </summary>
        public SystemElementsForm(Autodesk.Revit.UI.ExternalCommandData commandData, bool readOnly, string text)
        {
            InitializeComponent();
            // The context-menu entries are ToolStripItems rather than Controls, so each one gets
            // its caption from a resource key equal to its field name.
            Ac.Mui.Localization.SetControlsText(this);

            menuItemChangeValue.Text = Ac.Mui.Localization.GetString("menuItemChangeValue");
            menuItemDeleteRows.Text = Ac.Mui.Localization.GetString("menuItemDeleteRows");
            menuItemSelectColumn.Text = Ac.Mui.Localization.GetString("menuItemSelectColumn");
            menuItemfilterBySelectedData.Text = Ac.Mui.Localization.GetString("menuItemfilterBySelectedData");
            menuItemdistinctValuesInColumn.Text = Ac.Mui.Localization.GetString("menuItemdistinctValuesInColumn");
            menuItemRemoveAllFilters.Text = Ac.Mui.Localization.GetString("menuItemRemoveAllFilters");
            menuItemCopyToClipboard.Text = Ac.Mui.Localization.GetString("menuItemCopyToClipboard");

            if (!string.IsNullOrEmpty(text))
            {
                Text = text;
            }

            this.commandData = commandData;
            allDocuments = new List<Autodesk.Revit.DB.Document>();
            // Only the active document is listed, and this list is what BuildTable receives.
            allDocuments.Add(commandData.Application.ActiveUIDocument.Document);

            // In read-only mode the grid refuses edits and none of the edit handlers is hooked, so
            // nothing is written back from the grid.
            if (readOnly)
            {
                dataGridView.ReadOnly = true;
            }
            else
            {
                dataGridView.CellValueChanged += DataGridView_CellValueChanged;
                dataGridView.CellFormatting += DataGridView_CellFormatting;
                dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            }
        }


        /// <summary>
        /// Runs after a cell edit is committed. It finds the element through the row's hidden
        /// ElementInfoCS cell, mirrors the value into the full _dataTable row, then writes the
        /// element parameter whose name equals the column name. Changing a value for several cells
        /// calls this once per cell.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var row = dataGridView.Rows[e.RowIndex];
            ElementInfoCS elementInfoCS = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            // Elements flagged read-only are left untouched, in both the table and the model.
            if (elementInfoCS.ReadOnly)
                return;

            var element = elementInfoCS.Element;
            var colName = dataGridView.Columns[e.ColumnIndex].Name;
            // Keeping the source row in step matters because reselecting a node copies from
            // _dataTable, so an unsynced edit would revert on screen. A null cell value is stored
            // as DBNull.
            var sourceRow = GetDataRowByElementId(elementInfoCS.Id);
            if (sourceRow != null && _dataTable.Columns.Contains(colName) && !_dataTable.Columns[colName].ReadOnly)
                sourceRow[colName] = row.Cells[e.ColumnIndex].Value ?? DBNull.Value;
            // Columns with no parameter of the same name on the element only update the table.
            var parameter = element.get_Parameter(colName);

            if (parameter != null)
            {
                switch (parameter.StorageType)
                {
                    case Autodesk.Revit.DB.StorageType.Integer:
                        // Yes/No parameters are stored as integers, so a checked cell is written
                        // as 1 and an unchecked one as 0.
                        if (parameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            parameter.Set((bool)row.Cells[e.ColumnIndex].Value ? 1 : 0);
                        else
                            parameter.Set((int)row.Cells[e.ColumnIndex].Value);
                        break;
                    case Autodesk.Revit.DB.StorageType.Double:
                        // The grid holds values in the parameter's display unit, so they are
                        // converted to internal units before Set.
                        double val = PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, parameter.DisplayUnitType);
                        parameter.Set(val);
                        break;
                    case Autodesk.Revit.DB.StorageType.String:
                        parameter.Set((string)row.Cells[e.ColumnIndex].Value);
                        break;
                    // Other storage kinds, such as ElementId, are not written.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Cancels the edit unless the column name is in the row's editable-name set (a
        /// HashSet&lt;string&gt; kept in the hidden HID-parameters cell) and the element is not
        /// read-only.
        /// </summary>
        void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var sourceGrid = (DataGridView)sender;
            HashSet<string> editableColumns = (HashSet<string>)sourceGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfoCS = (ElementInfoCS)sourceGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (!editableColumns.Contains(sourceGrid.Columns[e.ColumnIndex].Name) || elementInfoCS.ReadOnly)
                e.Cancel = true;
        }

        /// <summary>
        /// Greys out cells that CellBeginEdit would refuse, and marks them ReadOnly so that
        /// cmGrid_Opening disables Change Value for them. Columns that are already read-only keep
        /// their normal look.
        /// </summary>
        void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var sourceGrid = (DataGridView)sender;
            HashSet<string> editableColumns = (HashSet<string>)sourceGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfoCS = (ElementInfoCS)sourceGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (!editableColumns.Contains(sourceGrid.Columns[e.ColumnIndex].Name) || elementInfoCS.ReadOnly)
                if (!sourceGrid.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = Color.LightGray;
                    sourceGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
        }

        /// <summary>
        /// Does nothing for a null tree. The order matters: the column choice and special columns
        /// are settled first, then the table is built, then the tree nodes (which look up rows in
        /// the table), and finally the root is selected to fill the grid. The selection and width
        /// handlers are hooked only at the very end, so the first grid fill neither changes the
        /// document selection nor records widths.
        /// </summary>
        public void Init(SystemTreeElement te)
        {
            if (te != null)
            {
                // Returns null when the saved column list is missing or unreadable. In that case a
                // default list with only the Mark parameter is saved, so the next open finds a
                // file.
                var list = LoadSelectedParameters();
                if (list != null)
                {
                    selectedParameters = new List<string>(list.Select(x => x.Name));
                }
                else
                {
                    list = DefaultColumnsInitialization(list);
                    SaveSelectedParameters(list);
                    selectedParameters = new List<string>(list.Select(x => x.Name));
                }

                // Must run before any grid fill, because the edit and selection handlers read
                // cells by these two column names.
                AddSpecialColumns();

                // Fallback unit, used when no element on the first-child chain has a pressure-drop
                // parameter.
                var dut = Autodesk.Revit.DB.DisplayUnitType.DUT_PASCALS;

                var conv = new ElementsToDataTable(false);
                allParameters = new Dictionary<string, ParameterInfo>();
                hiddenColumns = new HashSet<string>();
                // Starts as a copy of the still-empty allParameters. BuildTable fills both
                // dictionaries through ref.
                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                List<ElementInfoCS> elements = new List<ElementInfoCS>();

                // Collects elements depth-first, one ElementInfoCS per tree node that has an
                // element.
                CollectElements(elements, te);
                _dataTable = conv.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments);

                // Walks from the root down the first child at each level only, and takes the
                // display unit of the first element that has a pipe or, failing that, a duct
                // pressure-drop parameter. For example, a root with no element whose first child
                // is a pipe uses the pipe's unit. The walk stops at the first leaf.
                var parTE = te;
                while (parTE != null)
                {
                    if (parTE.Element != null)
                    {
                        Autodesk.Revit.DB.Parameter p = null;

                        // A lookup that throws is treated the same as a missing parameter.
                        try
                        {
                            p = parTE.Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_PRESSUREDROP_PARAM);
                            if (p == null)
                                p = parTE.Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_PRESSURE_DROP);
                        }
                        catch
                        {
                            p = null;
                        }
                        if (p != null)
                        {
                            dut = p.DisplayUnitType;
                            break;
                        }
                    }
                    if (parTE.Childs.Count <= 0)
                        break;
                    parTE = parTE.Childs[0];
                }



                // Converted from internal units into the chosen display unit and rounded to 3
                // decimals, so 1234.56789 is shown as 1234.568.
                var pressureDrop = Math.Round(PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertFromAPI(dut, te.PressureDrop), 3);
                var lPressureDrop = Math.Round(PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertFromAPI(dut, te.TotalLineDrop), 3);

                TreeNode node = null;
                pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();
                _treeRows = new Dictionary<TreeNode, List<DataRow>>();

                // A root with an element gets its own labelled node and row. A root without one
                // gets a plain node named treeParentNodeName that has no rows of its own.
                if (te.Element != null )
                {

                    DataRow theRow = GetDataRowByElementId(te.Element.Id.IntegerValue);
                    if (theRow != null)
                    {
                        // Fixture information is computed lazily and cached on the tree element,
                        // so values set earlier, for example by CalculateFixtureElements, are
                        // kept.
                        if (te.PipeFixtureInformation == null)
                        {
                            PipeFixtureInformation result = new PipeFixtureInformation();
                            result = CalculateTreeFixtures(te, result);
                            te.PipeFixtureInformation = result;
                        }

                        // The root pipe is registered here because
                        // FillPipeFixtureInformationDictionary only visits descendants.
                        if (!pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue) && te.Element.Category != null && te.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                        {
                            pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                        }

                        // The label shows the rounded pressure drop, line drop and SK count.
                        // Design points instead get a localized prefix, red text, and the
                        // element's design parameter is set to 1.
                        if(!te.DesignPoint)
                            node = treeViewIn.Nodes.Add(te.Element.Category.Name + ": PD=" + pressureDrop + ";  LPD=" + lPressureDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                        else
                        {
                            node = treeViewIn.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDesingPoint")+ " - " + te.Element.Category.Name + ": PD=" + pressureDrop + ";  LPD=" + lPressureDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                            node.ForeColor = Color.Red;

                            SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                            
                        }
                        if (!_treeRows.ContainsKey(node))
                            _treeRows.Add(node, new List<DataRow>());
                        _treeRows[node].Add(theRow);
                    }
                }
                else
                    node = treeViewIn.Nodes.Add(SystemGlobalParameters.treeParentNodeName);

                node.Tag = te;

                // Adds the descendants, all using the same pressure unit as the root.
                BuildTree(node, te, dut);

                _mainPlumbingTreeElement = te;

                // Runs after BuildTree, which is what guarantees every descendant already has its
                // PipeFixtureInformation.
                FillPipeFixtureInformationDictionary(te);
                // Setting SelectedNode raises AfterSelect, which fills the grid for the whole
                // tree.
                this.treeViewIn.SelectedNode = node;

                dataGridView.SelectionChanged += dataGridView_SelectionChanged;
                dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
            }
        }

        /// <summary>
        /// Adds a node for each child, depth-first. A child whose element has no row in _dataTable
        /// is skipped together with its whole subtree. Each node's Tag holds its tree element, and
        /// its row is registered in _treeRows.
        /// </summary>
        private void BuildTree(TreeNode rootNode, SystemTreeElement e, Autodesk.Revit.DB.DisplayUnitType pressureDUT)
        {
            foreach (var c in e.Childs)
            {
                var theRow = GetDataRowByElementId(c.Element.Id.IntegerValue);
                if (theRow != null)
                {
                    var pressureDrop = Math.Round(PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertFromAPI(pressureDUT, c.PressureDrop), 3);
                    var lPressureDrop = Math.Round(PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertFromAPI(pressureDUT, c.TotalLineDrop), 3);

                    if (c.PipeFixtureInformation == null)
                    {
                        PipeFixtureInformation result = new PipeFixtureInformation();
                        result = CalculateTreeFixtures(c, result);
                        c.PipeFixtureInformation = result;
                    }

                    TreeNode node = null;

                    if (!c.DesignPoint)
                        node = rootNode.Nodes.Add(c.Element.Category.Name + ": PD=" + pressureDrop + ";  LPD=" + lPressureDrop + "; NPF=" + c.PipeFixtureInformation.SK.ToString());
                    else
                    {
                        node = rootNode.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDesingPoint") + " - " + c.Element.Category.Name + ": PD=" + pressureDrop + ";  LPD=" + lPressureDrop + "; NPF=" + c.PipeFixtureInformation.SK.ToString());
                        node.ForeColor = Color.Red;
                        SystemGlobalParameters.SetDesignParameterForElement(c.Element, 1);
                    }
                    node.Tag = c;

                    if (!_treeRows.ContainsKey(node))
                        _treeRows.Add(node, new List<DataRow>());
                    _treeRows[node].Add(theRow);

                    BuildTree(node, c, pressureDUT);
                }
            }
        }

        /// <summary>
        /// Recomputes PipeFixtureInformation for every descendant of e, and resets the design
        /// parameter to 0 on e and on each descendant that is a pipe fitting. A child is assigned
        /// before recursing into it, so its own children compute their SK from its adjusted value.
        /// Precondition: e.PipeFixtureInformation must already be set whenever a child is directly
        /// connected to a pipe.
        /// </summary>
        public void CalculateFixtureElements(SystemTreeElement e)
        {
            // Errors while reading the category or writing the parameter for e itself are
            // swallowed. The same steps for children further down are not guarded.
            try
            {
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && e.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)
                {
                    SystemGlobalParameters.SetDesignParameterForElement(e.Element, 0);
                }
            }
            catch
            {
            }
            foreach (var c in e.Childs)
            {
                // A fresh object for each child, so counts never accumulate across siblings.
                // FixturIdList always comes from the child's own subtree.
                PipeFixtureInformation result = new PipeFixtureInformation();
                result = CalculateTreeFixtures(c, result);

                // For a child directly connected to a pipe, SK is the parent's SK minus the
                // subtree counts of directly connected siblings with a lower orderNumber. For
                // example, with a parent SK of 10 and siblings A (order 1, count 3), B (order 2,
                // count 4) and C (order 3), C gets 10 - (3 + 4) = 3.
                if (c.directConnectionToPipe && c.Parent != null)
                {
                    int substract = 0;
                    foreach (var t in e.Childs)
                    {
                        if (t != null && t.directConnectionToPipe && t.orderNumber < c.orderNumber)
                        {
                            PipeFixtureInformation r = new PipeFixtureInformation();
                            r = CalculateTreeFixtures(t, r);
                            // Siblings contribute their raw subtree count, not any adjusted value,
                            // and the strict comparison leaves out the child itself.
                            substract = substract + r.SK;
                        }
                    }

                    result.SK = e.PipeFixtureInformation.SK - substract;
                }
                c.PipeFixtureInformation = result;
                if (c.Element != null && c.Element.Category != null && c.Element.Category.Id != null && c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)
                {
                    SystemGlobalParameters.SetDesignParameterForElement(c.Element, 0);
                }
                CalculateFixtureElements(c);
            }
        }

        /// <summary>
        /// Visits the whole tree. For each pipe-fitting child whose SK is strictly above
        /// FireRatingMaxValue, it searches below that fitting for design points. setElements is
        /// created when null and returned through ref. The ref flag ensures the missing-parameter
        /// message is shown at most once per run.
        /// </summary>
        public void SetDesignPoints(SystemTreeElement e, ref List<Autodesk.Revit.DB.Element> setElements, ref bool showDesignPointParameterMissing)
        {
            if (setElements == null)
                setElements = new List<Autodesk.Revit.DB.Element>();

            foreach (var c in e.Childs)
            {
                if (c.Element != null && c.Element.Category != null && c.Element.Category.Id != null && c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)
                {
                    if (c.PipeFixtureInformation.SK > SystemElementsWalkerManager.FireRatingMaxValue)
                    {
                        CheckLeaves(c, ref setElements, ref showDesignPointParameterMissing);
                    }
                }

                SetDesignPoints(c, ref setElements, ref showDesignPointParameterMissing);
            }
        }

        /// <summary>
        /// Only descends into children whose SK reaches the limit. A pipe fitting becomes a design
        /// point when its SK equals the limit, or when none of its own children reaches it. With a
        /// limit of 5: a fitting with SK 5 is marked; a fitting with SK 8 and children at 4 and 3
        /// is marked; a fitting with SK 8 and a child at 6 is not marked and is searched further.
        /// </summary>
        private void CheckLeaves(SystemTreeElement e, ref List<Autodesk.Revit.DB.Element> setElements, ref bool showDesignPointParameterMissing)
        {
            foreach (var c in e.Childs)
            {
                if (c.PipeFixtureInformation.SK >= SystemElementsWalkerManager.FireRatingMaxValue)
                {
                    if (c.Element != null && c.Element.Category != null && c.Element.Category.Id != null && c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)
                    {
                        bool pointOnly = true;
                        foreach (var m in c.Childs)
                        {
                            if (m.PipeFixtureInformation.SK >= SystemElementsWalkerManager.FireRatingMaxValue)
                            {
                                pointOnly = false;
                            }
                        }
                        // Under the outer >= test, the <= test here can only be true when SK
                        // equals the limit.
                        if (c.PipeFixtureInformation.SK <= SystemElementsWalkerManager.FireRatingMaxValue || pointOnly)
                        {
                            c.DesignPoint = true;



                            if (c.Element != null)
                            {
                                // The check runs only while the flag is still set, and the flag is
                                // cleared either way. If the parameter is missing, the progress
                                // window is hidden around the message and shown again afterwards.
                                if (showDesignPointParameterMissing)
                                {
                                    try
                                    {
                                        Autodesk.Revit.DB.Parameter pa = c.Element.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                                        if (pa != null)
                                            showDesignPointParameterMissing = false;
                                        else
                                        {
                                            if (Ac.Gui.Forms.Progress.IsShown)
                                                Ac.Gui.Forms.Progress.Hide();

                                            try
                                            {
                                                System.Windows.Forms.MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting).Name), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                            }
                                            catch
                                            {
                                                // Used when the localized category name cannot be
                                                // read, with a fixed English category name instead.
                                                System.Windows.Forms.MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, "Pipe Fittings"), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                            }

                                            showDesignPointParameterMissing = false;
                                            if (!Ac.Gui.Forms.Progress.IsShown)
                                                Ac.Gui.Forms.Progress.Show(false);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The design parameter is written whether or not the parameter was
                                // reported as missing.
                                SystemGlobalParameters.SetDesignParameterForElement(c.Element, 1);
                            }

                            // Both branches leave the loop. Once a fitting is marked, its
                            // remaining siblings and its own subtree are not examined, and the
                            // same happens when it was already recorded.
                            if (setPointElements.Contains(c.Element.Id))
                                break;
                            setPointElements.Add(c.Element.Id);
                            setElements.Add(c.Element);
                            break;
                        }
                    }
                    CheckLeaves(c, ref setElements, ref showDesignPointParameterMissing);
                }
            }
        }

        /// <summary>
        /// Builds an empty copy of _dataTable's schema (names, types and read-only flags), fills it
        /// with the rows of the node's subtree, cuts it down to selectedParameters and binds it.
        /// This also clears every filter, which is how Remove All Filters works.
        /// </summary>
        private void treeViewIn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DataTable t = new DataTable();
            foreach (DataColumn c in _dataTable.Columns)
            {
                if (!t.Columns.Contains(c.ColumnName))
                {
                    t.Columns.Add(c.ColumnName, _dataTable.Columns[c.ColumnName].DataType);
                    t.Columns[c.ColumnName].ReadOnly = _dataTable.Columns[c.ColumnName].ReadOnly;
                }
            }
            ViewGridRows(t, e.Node);

            ShowTmpTable(GetTmpTable(t, true));
        }



        /// <summary>
        /// Preorder: a node's own row comes first, then its children's rows, in tree order. Deleted
        /// and detached rows are skipped, since reading a deleted row's values throws.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (var row in _treeRows[node])
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        var newRow = t.NewRow();

                        foreach (DataColumn column in _dataTable.Columns)
                        {
                            newRow[column.ColumnName] = row[column.ColumnName];
                        }
                        t.Rows.Add(newRow);
                    }
                }
            }

            foreach (TreeNode n in node.Nodes)
            {
                ViewGridRows(t, n);
            }
        }

        /// <summary>
        /// Linear scan over the table's default view, returning the first row whose hidden
        /// ElementInfoCS has the given id, or null. BuildTree calls it once per node, so building
        /// the tree costs rows × nodes comparisons.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            DataRow found = null;

            foreach (DataRowView dataRowView in _dataTable.DefaultView)
            {
                DataRow row = dataRowView.Row;
                try
                {
                    // Rows whose hidden cell cannot be read are passed over, not reported.
                    ElementInfoCS hid = row["ZALTEZAElementHid"] as ElementInfoCS;
                    if (hid != null && hid.Id == elementId)
                    {
                        found = row;
                        break;
                    }
                }
                catch
                { }
            }

            return found;
        }

        void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Each width change is stored by column name. ShowTmpTable unhooks this handler while
            // rebinding, so widths set by binding are not stored.
            columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Ignores the list it receives and returns a new list holding only the Mark parameter.
        /// </summary>
        private List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();
            list.Add(GlobalValuesBID.GetMarkParameterInfo());
            return list;
        }

        /// <summary>
        /// Mirrors the grid selection into the document: it clears the current selection, then
        /// selects the elements of every row that owns a selected cell, so one cell is enough to
        /// pick its row's element. Errors while collecting or selecting are swallowed, and the view
        /// is refreshed in every case.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            var elements = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();

            var uidoc = commandData.Application.ActiveUIDocument;
            uidoc.Selection.Elements.Clear();
            try
            {
                List<Autodesk.Revit.DB.Element> selElements = new List<Autodesk.Revit.DB.Element>();
                foreach (var anElement in elements)
                {
                    var thElement = (ElementInfoCS)anElement.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                    if (thElement != null && thElement.Element != null)
                        selElements.Add(thElement.Element);
                }

                if (selElements != null && selElements.Count > 0)
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.SelectionUtils.SelectElementsInDocument(uidoc, selElements, false);
            }
            catch { }
            uidoc.RefreshActiveView();
        }

        /// <summary>
        /// Adds the plumbing fixtures and sprinklers found below e (e itself is not counted) into
        /// the object passed in, and returns it. SK grows on every occurrence while FixturIdList
        /// keeps distinct ids, so a pipe with two fixtures and one sprinkler below it gives SK 3
        /// and three ids. Every child must have an element.
        /// </summary>
        public PipeFixtureInformation CalculateTreeFixtures( SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (var c in e.Childs)
            {
                if (c.Element.Category != null)
                {
                    if (c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures
                        || c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers)
                    {
                        pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;
                        if (!pipeFixtureInformation.FixturIdList.Contains(c.Element.Id.IntegerValue))
                        {
                            pipeFixtureInformation.FixturIdList.Add(c.Element.Id.IntegerValue);
                        }
                    }
                }
                pipeFixtureInformation = CalculateTreeFixtures(c, pipeFixtureInformation);
            }

            return pipeFixtureInformation;
        }

        /// <summary>
        /// Registers each descendant pipe curve. If an id appears more than once, the first
        /// occurrence is kept.
        /// </summary>
        private void FillPipeFixtureInformationDictionary(SystemTreeElement e)
        {
            foreach (var c in e.Childs)
            {
                if (!pipeFixtureInformationDictionary.ContainsKey(c.Element.Id.IntegerValue) && c.Element.Category != null && c.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                {
                    pipeFixtureInformationDictionary.Add(c.Element.Id.IntegerValue, c.PipeFixtureInformation);
                }
                FillPipeFixtureInformationDictionary(c);
            }
        }


        /// <summary>
        /// For each distinct selected row that holds a pipe, this computes qvz and writes it to the
        /// pipe. It takes the largest type-level qpt among the pipe's fixtures, reads qhmax and U
        /// from the pipe's system, and counts plumbing fixtures in the whole system (SK). With m as
        /// the pipe's subtree count: qh = qhmax·U/(maxQpt·SK), mac = m·qh, and kc follows the
        /// piecewise rule below. Example: qhmax 1, U 10, maxQpt 2, SK 50 gives qh = 0.1; m = 5
        /// gives mac = 0.5, kc ≈ 0.2 + 0.777·0.485^0.686 ≈ 0.673, so qvz ≈ 5·2·0.673 ≈ 6.73.
        /// </summary>
        private void menuItemCalculateQvz_Click(object sender, EventArgs e)
        {
            Autodesk.Revit.DB.MEPSystem mepsystem = null;
            var elements = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
            var uidoc = commandData.Application.ActiveUIDocument;
            foreach (var row in elements)
            {
                ElementInfoCS elementInfoA = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                if (elementInfoA != null && elementInfoA.Element != null && elementInfoA.Element.Category != null && elementInfoA.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                {
                    try
                    {
                        Autodesk.Revit.DB.MEPCurve mepcurve = elementInfoA.Element as Autodesk.Revit.DB.MEPCurve;
                        if (mepcurve != null)
                        {
                            // The system is re-read whenever the current pipe belongs to a
                            // different system than the previous one.
                            if (mepsystem == null || (mepsystem != null && mepsystem.Id.IntegerValue != mepcurve.MEPSystem.Id.IntegerValue))
                            {
                                mepsystem = mepcurve.MEPSystem;
                            }
                            // When the pipe has no entry, SingleOrDefault yields a default pair
                            // whose Value is null, so the pipe is skipped.
                            var pipeFixtureInformation = pipeFixtureInformationDictionary.Where(x => x.Key == elementInfoA.Element.Id.IntegerValue).SingleOrDefault();
                            if (pipeFixtureInformation.Value != null)
                            {
                                var pipeInformation = pipeFixtureInformation.Value;
                                if (pipeInformation.FixturIdList != null && pipeInformation.FixturIdList.Count > 0)
                                {
                                    // Starting at MinValue means the first fixture that has qpt
                                    // always becomes the maximum.
                                    double maxQpt = double.MinValue;
                                    Autodesk.Revit.DB.FamilyInstance fixtureMax = null;
                                    Autodesk.Revit.DB.Parameter qptParameter = null;

                                    Autodesk.Revit.DB.Parameter qhmaxParameter = mepsystem.get_Parameter("qhmax");
                                    Autodesk.Revit.DB.Parameter uparam = mepsystem.get_Parameter("U");

                                    for (int i = 0; i < pipeInformation.FixturIdList.Count; i++)
                                    {
                                        Autodesk.Revit.DB.Element el = ElementInfoCS.GetElement(uidoc.Document, pipeInformation.FixturIdList[i]);
                                        Autodesk.Revit.DB.FamilyInstance fi = el as Autodesk.Revit.DB.FamilyInstance;
                                        if (fi != null && fi.Symbol != null)
                                        {
                                            Autodesk.Revit.DB.Parameter qptp = fi.Symbol.get_Parameter("qpt");
                                            if (qptp != null)
                                            {
                                                var qpt = qptp.AsDouble();
                                                if (qpt > maxQpt)
                                                {
                                                    fixtureMax = fi;
                                                    qptParameter = qptp;
                                                    maxQpt = qpt;
                                                }
                                            }
                                        }
                                    }


                                    // All four values must be present, otherwise nothing is
                                    // written for this pipe.
                                    if (fixtureMax != null && qptParameter != null && qhmaxParameter != null && uparam != null)
                                    {
                                        int U = uparam.AsInteger();

                                        int SK = pipeInformation.SK;

                                        // The whole-system count includes plumbing fixtures only,
                                        // whereas the tree count also includes sprinklers.
                                        if (mepcurve.MEPSystem != null && mepcurve.MEPSystem.Elements != null)
                                        {
                                            SK = 0;
                                            var elementsCollection = mepcurve.MEPSystem.Elements;

                                            foreach (Autodesk.Revit.DB.Element collel in elementsCollection)
                                            {
                                                if (collel.Category != null && collel.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures)
                                                {
                                                    SK = SK + 1;
                                                }
                                            }
                                        }

                                        int m = pipeInformation.SK;
                                        var qhmax = qhmaxParameter.AsDouble();

                                        var qh = qhmax * U / (maxQpt * SK);
                                        double kc = 0;
                                        double mac = m * qh;

                                        // When mac is above 10, neither branch runs, kc stays 0
                                        // and qvz is written as 0.
                                        if (0.015 <= mac && mac <= 10)
                                        {
                                            var macdif = mac - 0.015;
                                            kc = 0.2 + 0.777 * Math.Pow(macdif, 0.686);
                                        }
                                        else if (mac < 0.015)
                                        {
                                            kc = 0.2;
                                        }

                                        var qvz = 5 * maxQpt * kc;
                                        var qvzparam = elementInfoA.Element.get_Parameter("qvz");
                                        // A failed write of this single value is ignored. Any
                                        // other error for the row is shown in a message box, and
                                        // the loop moves on to the next row.
                                        try
                                        {
                                            qvzparam.Set((double)qvz);
                                        }
                                        catch (Exception ex)
                                        {
                                            var ss = ex.Message;
                                        }


                                    }

                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        System.Windows.Forms.MessageBox.Show(ex.Message, PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
            }
        }
        /// <summary>
        /// The width handler is unhooked during rebinding. Setting the source to null first makes
        /// the grid regenerate its columns, which raises DataSourceChanged and reapplies
        /// visibility. Saved widths are then restored for the columns that exist.
        /// </summary>
        private void ShowTmpTable(DataTable dt)
        {
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
            dataGridView.DataSource = null;
            dataGridView.DataSource = dt;

            foreach (var key in columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(key))
                    dataGridView.Columns[key].Width = columnsWidths[key];
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }

        /// <summary>
        /// Creates columns in selectedParameters order, only for names the source table has.
        /// Read-only flags are not carried over, so editability in the grid comes from
        /// CellBeginEdit and CellFormatting. With withData false it returns only the schema, which
        /// the filters then fill.
        /// </summary>
        private DataTable GetTmpTable(DataTable table, bool withData)
        {
            var tmp = new DataTable();

            foreach (var pName in selectedParameters)
            {
                if (table.Columns.Contains(pName))
                {
                    tmp.Columns.Add(pName, table.Columns[pName].DataType);
                }
            }

            if (withData)
            {
                foreach (DataRow row in table.Rows)
                {
                    var nr = tmp.NewRow();
                    foreach (DataColumn c in tmp.Columns)
                    {
                        nr[c] = row[c.ColumnName];
                    }
                    tmp.Rows.Add(nr);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Appends the two hidden columns when they are missing. The edit, selection and filter
        /// code reads cells by these names.
        /// </summary>
        private void AddSpecialColumns()
        {
            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHid_ParameterName);
            }

            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName);
            }
        }

        /// <summary>
        /// Preorder. Nodes without an element add nothing, but their children are still visited.
        /// </summary>
        private void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }
            foreach (var c in e.Childs)
            {
                CollectElements(elements, c);
            }
        }

        /// <summary>
        /// A column is visible only when it is selected and not hidden. The special columns count
        /// as selected, so they show unless BuildTable listed them as hidden.
        /// </summary>
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            var dgv = (DataGridView)sender;
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                column.Visible = !hiddenColumns.Contains(column.Name) && selectedParameters.Contains(column.Name);
            }
        }

        /// <summary>
        /// Any deserialization error gives null, which Init answers by saving the default column
        /// list.
        /// </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            List<ParameterInfo> list;

            try
            {
                list =
              (List<ParameterInfo>)
                  PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>),
                      SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception )
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// A failed save is only reported in an error message. The in-memory column choice is still
        /// applied.
        /// </summary>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.SerializeXml(selectedParameters,
                    SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// On OK, this saves the new column list and re-adds the special columns. It then records
        /// which elements the grid currently shows, rebuilds the selected node's view and filters
        /// back to those elements, so an active filter survives the column change. Matching relies
        /// on ElementInfoCS equality.
        /// </summary>
        private void btSelectParameters_Click(object sender, EventArgs e)
        {
            var f = new SelectElementsForm(this.allParameters, this.commonParameters, this.LoadSelectedParameters());
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(f.SelectedParameters);
                selectedParameters = new List<string>(f.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();

                if (treeViewIn.SelectedNode != null)
                {
                    var currentElementIds = new HashSet<ElementInfoCS>();
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        // add element only if the parameter exists
                        if (dataGridView.Columns.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
                        {
                            ElementInfoCS hid = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                            currentElementIds.Add(hid);
                        }
                    }
                    treeViewIn_AfterSelect(treeViewIn, new TreeViewEventArgs(treeViewIn.SelectedNode));
                    FilterRows(o => currentElementIds.Contains((ElementInfoCS)((DataRow)o)[SystemGlobalParameters.ZALTEZAElementHid_ParameterName]));
                }
            }

        }

        /// <summary>
        /// Builds from the rows currently bound to the grid, not from _dataTable, so successive
        /// filters narrow the result further. A null predicate yields an empty grid.
        /// </summary>
        private void FilterRows(ShowRow<Object> showRow)
        {
            DataTable dt = GetTmpTable((DataTable)dataGridView.DataSource, false);
            foreach (DataGridViewRow x in dataGridView.Rows)
            {
                var row = ((DataRowView)x.DataBoundItem).Row;

                if (showRow != null && showRow(row))
                {
                    var nr = dt.NewRow();
                    foreach (DataColumn c in dt.Columns)
                    {
                        nr[c.ColumnName] = row[c.ColumnName];
                    }
                    dt.Rows.Add(nr);
                }
            }

            ShowTmpTable(dt);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btExcel_Click(object sender, EventArgs e)
        {
            PelreLia.Revit.BID.ExtentionsLC.Export.Excel.ExportToExcel(dataGridView);
        }

        /// <summary>
        /// The add-row line is turned off so it is not passed on as an empty row to the table
        /// drawing dialog.
        /// </summary>
        private void btDrawTable_Click(object sender, EventArgs e)
        {
            var form = this.FindForm();
            dataGridView.AllowUserToAddRows = false;
            var df = new TableDataFormatForm(dataGridView, commandData);
            df.ShowDialog();
        }




        /// <summary>
        /// The clipboard is cleared first, so copying with nothing selected leaves it empty.
        /// </summary>
        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Selects every row's cell in the first visible column among the selected cells. The
        /// selection handler is unhooked meanwhile, so the document selection is not rebuilt for
        /// each cell.
        /// </summary>
        private void selectColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var collSelectedColumns = this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn);
            var column = collSelectedColumns.Distinct().FirstOrDefault();
            if (column != null)
            {

                this.dataGridView.SelectionChanged -= dataGridView_SelectionChanged;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[column.Index].Selected = true;
                }
                this.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            }
        }

        /// <summary>
        /// The value dialog starts from the first selected cell, and the result is written to every
        /// selected cell that is not read-only. Unless the form is read-only, each write raises
        /// CellValueChanged and so updates the model. The two BidBrowserModify2 calls bracket the
        /// edits with the sorted column name and the original row order.
        /// </summary>
        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                var f = new FormGetValue(Ac.Mui.Localization.GetString("globalCaptionChangeValue"), dataGridView.SelectedCells[0]);
                f.ShowDialog();

                if (f.DialogResult == DialogResult.OK)
                {

                    var colName = "";
                    var originalOrder = new List<Tuple<DataRow, string>>();
                    BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out colName, out originalOrder);

                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (!cell.ReadOnly)
                            cell.Value = f.ReturnValue;
                    }

                    BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, colName, originalOrder);
                    buttonExcel.Focus();
                }
            }
        }

        private void filterBySelectedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var lst = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                lst.Add(cell);
            }

            FilterByCells(lst);

        }

        /// <summary>
        /// A row is kept when, for every column that has a chosen cell, its value equals at least
        /// one chosen value in that column. Values in the same column act as OR, and different
        /// columns act as AND: cells A=1, A=2 and B=x keep the rows with A in {1, 2} and B = x. An
        /// empty list keeps every row.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            var dt = GetTmpTable((DataTable)dataGridView.DataSource, false);
            Dictionary<int, bool> dict = new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow x in dataGridView.Rows)
            {
                dict.Clear();

                foreach (DataGridViewCell c in cells)
                {
                    if (!dict.ContainsKey(c.ColumnIndex))
                        dict.Add(c.ColumnIndex, false);
                    if (x.Cells[c.ColumnIndex].Value.Equals(c.Value))
                        dict[c.ColumnIndex] = true;
                }
                bool show = true;
                foreach (bool y in dict.Values)
                {
                    if (!y)
                    {
                        show = false;
                        break;
                    }
                }

                var row = ((DataRowView)x.DataBoundItem).Row;
                if (show)
                {
                    var nr = dt.NewRow();
                    foreach (DataColumn c in dt.Columns)
                    {
                        nr[c.ColumnName] = row[c.ColumnName];
                    }
                    dt.Rows.Add(nr);
                }
            }

            ShowTmpTable(dt);
        }

        /// <summary>
        /// Rebuilds the grid for the selected node from _dataTable, which drops every filter.
        /// </summary>
        private void removeAllFiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs te = new TreeViewEventArgs(treeViewIn.SelectedNode);
            treeViewIn_AfterSelect(sender, te);
        }


        /// <summary>
        /// Gives each distinct selected visible column its own column of sorted, distinct, non-null
        /// values taken from visible rows. Each column is filled from the top independently, so a
        /// row of this table mixes unrelated values. The values picked in the dialog are mapped
        /// back to the first grid cell holding an equal value and passed to FilterByCells.
        /// </summary>
        private void distinctValuesInColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var collSelectedCells = this.dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn);
            var visibleColumns = collSelectedCells.Distinct();

            DataTable dt = new DataTable();

            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (visibleColumns.Contains(column))
                    dt.Columns.Add(column.Name, column.ValueType);
            }


            foreach (var column in visibleColumns)
            {
                var distinctRows = this.dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[column.Index].Value != System.DBNull.Value).OrderBy(row => row.Cells[column.Index].Value).Select(x => x.Cells[column.Index].Value).Distinct();

                int idx = 0;
                foreach (var r in distinctRows)
                {
                    DataRow drow;

                    // Extra rows are added only when a column has more values than any earlier
                    // one. If A has 3 values and B has 5, the table has 5 rows and the last 2 are
                    // blank under A.
                    if (idx < dt.Rows.Count)
                    {
                        drow = dt.Rows[idx];
                    }
                    else
                    {
                        drow = dt.NewRow();
                        dt.Rows.Add(drow);
                    }

                    drow[column.Name] = r;

                    idx++;
                }
            }

            DistinctValuesForm dlgDistictValues = new DistinctValuesForm(dt);
            dlgDistictValues.ShowDialog();
            if (dlgDistictValues.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> selectedCells = new List<DataGridViewCell>();
                foreach (var cellDistinctRow in dlgDistictValues.SelectedCells)
                {
                    foreach (DataGridViewRow r in this.dataGridView.Rows)
                    {
                        if (cellDistinctRow.Value.Equals(r.Cells[cellDistinctRow.OwningColumn.Name].Value))
                        {
                            selectedCells.Add(r.Cells[cellDistinctRow.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                FilterByCells(selectedCells);
            }
        }

        /// <summary>
        /// Select Column is enabled only when the selection covers exactly one column. Change Value
        /// additionally needs that column and every selected cell to be editable. Delete Rows is
        /// disabled in the designer and never enabled here.
        /// </summary>
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var columns = GetSelectedColumns();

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

            foreach (DataGridViewCell c in dataGridView.SelectedCells)
            {
                if (c.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Predicate used by FilterRows to keep or drop a row.
        /// </summary>
        private delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Restores the position saved by the last form that closed.
        /// </summary>
        private void BalancingFormForm_Load(object sender, EventArgs e)
        {
            SetPosition();
        }
        
        /// <summary>
        /// Handles F1 by opening the component help, whatever control has focus.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Disposes the designer container, which owns the context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the tree on the fixed-width left panel, and on the right the grid
        /// with the button row below it. It also wires the tree, grid, menu, button and form events
        /// used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeViewIn = new System.Windows.Forms.TreeView();
            this.tableLayoutPanelGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemfilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemdistinctValuesInColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveAllFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.buttonExcel = new System.Windows.Forms.Button();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonSelectParameters = new System.Windows.Forms.Button();
            this.tableLayoutPanelExportDrawSelect = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.tableLayoutPanelExportDrawSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewIn
            // 
            this.treeViewIn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewIn.HideSelection = false;
            this.treeViewIn.Location = new System.Drawing.Point(3, 3);
            this.treeViewIn.Name = "treeViewIn";
            this.treeViewIn.Size = new System.Drawing.Size(184, 451);
            this.treeViewIn.TabIndex = 1;
            this.treeViewIn.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewIn_AfterSelect);
            // 
            // tableLayoutPanelGrid
            // 
            this.tableLayoutPanelGrid.AutoSize = true;
            this.tableLayoutPanelGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelGrid.ColumnCount = 1;
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.Controls.Add(this.tableLayoutPanelExportDrawSelect, 0, 1);
            this.tableLayoutPanelGrid.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrid.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            this.tableLayoutPanelGrid.RowCount = 2;
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrid.Size = new System.Drawing.Size(673, 457);
            this.tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(667, 410);
            this.dataGridView.TabIndex = 5;
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator3,
            this.menuItemSelectColumn,
            this.menuItemfilterBySelectedData,
            this.menuItemdistinctValuesInColumn,
            this.menuItemRemoveAllFilters,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(193, 170);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(192, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Enabled = false;
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(192, 22);
            this.menuItemDeleteRows.Text = "Delete Rows";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.selectColumnToolStripMenuItem_Click);
            // 
            // menuItemfilterBySelectedData
            // 
            this.menuItemfilterBySelectedData.Name = "menuItemfilterBySelectedData";
            this.menuItemfilterBySelectedData.Size = new System.Drawing.Size(192, 22);
            this.menuItemfilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemfilterBySelectedData.Click += new System.EventHandler(this.filterBySelectedDataToolStripMenuItem_Click);
            // 
            // menuItemdistinctValuesInColumn
            // 
            this.menuItemdistinctValuesInColumn.Name = "menuItemdistinctValuesInColumn";
            this.menuItemdistinctValuesInColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemdistinctValuesInColumn.Text = "Distinct Values in Column";
            this.menuItemdistinctValuesInColumn.Click += new System.EventHandler(this.distinctValuesInColumnToolStripMenuItem_Click);
            // 
            // menuItemRemoveAllFilters
            // 
            this.menuItemRemoveAllFilters.Name = "menuItemRemoveAllFilters";
            this.menuItemRemoveAllFilters.Size = new System.Drawing.Size(192, 22);
            this.menuItemRemoveAllFilters.Text = "Remove All Filters";
            this.menuItemRemoveAllFilters.Click += new System.EventHandler(this.removeAllFiltersToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(192, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(8, 8);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel5);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelGrid);
            this.splitContainer1.Size = new System.Drawing.Size(867, 457);
            this.splitContainer1.SplitterDistance = 190;
            this.splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 1;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.treeViewIn, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(190, 457);
            this.tableLayoutPanel5.TabIndex = 2;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(883, 469);
            this.tableLayoutPanelMain.TabIndex = 4;
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 6);
            this.buttonDrawTable.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.TabIndex = 3;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.btDrawTable_Click);
            // 
            // buttonExcel
            // 
            this.buttonExcel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonExcel.AutoSize = true;
            this.buttonExcel.Location = new System.Drawing.Point(3, 6);
            this.buttonExcel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonExcel.Name = "buttonExcel";
            this.buttonExcel.Size = new System.Drawing.Size(88, 23);
            this.buttonExcel.TabIndex = 2;
            this.buttonExcel.Text = "Export to Excel";
            this.buttonExcel.UseVisualStyleBackColor = true;
            this.buttonExcel.Click += new System.EventHandler(this.btExcel_Click);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(492, 3);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 3;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOk_Click);
            // 
            // buttonSelectParameters
            // 
            this.buttonSelectParameters.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSelectParameters.AutoSize = true;
            this.buttonSelectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectParameters.Location = new System.Drawing.Point(183, 6);
            this.buttonSelectParameters.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonSelectParameters.Name = "buttonSelectParameters";
            this.buttonSelectParameters.Size = new System.Drawing.Size(103, 23);
            this.buttonSelectParameters.TabIndex = 1;
            this.buttonSelectParameters.Text = "Select Parameters";
            this.buttonSelectParameters.UseVisualStyleBackColor = true;
            this.buttonSelectParameters.Click += new System.EventHandler(this.btSelectParameters_Click);
            // 
            // tableLayoutPanelExportDrawSelect
            // 
            this.tableLayoutPanelExportDrawSelect.AutoSize = true;
            this.tableLayoutPanelExportDrawSelect.ColumnCount = 4;
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonSelectParameters, 2, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.tableLayoutPanelOKCancel, 3, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonExcel, 0, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelExportDrawSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelExportDrawSelect.Location = new System.Drawing.Point(3, 419);
            this.tableLayoutPanelExportDrawSelect.Name = "tableLayoutPanelExportDrawSelect";
            this.tableLayoutPanelExportDrawSelect.RowCount = 1;
            this.tableLayoutPanelExportDrawSelect.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelExportDrawSelect.Size = new System.Drawing.Size(667, 35);
            this.tableLayoutPanelExportDrawSelect.TabIndex = 4;
            // 
            // SystemElementsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(883, 469);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimumSize = new System.Drawing.Size(726, 125);
            this.Name = "SystemElementsForm";
            this.ShowIcon = false;
            this.Text = "Balance ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BalancingForm_FormClosing);
            this.Load += new System.EventHandler(this.BalancingFormForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelGrid.ResumeLayout(false);
            this.tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.tableLayoutPanelExportDrawSelect.ResumeLayout(false);
            this.tableLayoutPanelExportDrawSelect.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
