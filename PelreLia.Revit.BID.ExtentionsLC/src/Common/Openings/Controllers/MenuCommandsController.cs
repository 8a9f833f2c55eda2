/*
 * Builds and drives the right-click menus of an element browser that lists wall openings, with one
 * menu for its tree view and one for its data grid, and turns menu clicks into opening operations.
 * When a menu opens, its items are enabled or hidden according to the change type recorded for the
 * selected rows or tree nodes and the comparingNeededWithReal flag. A click gathers OpeningInfo
 * objects, from the selected grid rows or from every row and tag under the selected tree node,
 * merged by openingUID. It then hands them to OpeningsManagerWALL to insert or update, agree with,
 * or undo changes. If any opening has no element in the active document, the user is first asked
 * to pick an opening family type, and afterwards the tree is rebuilt. GetFilter also seeds a
 * default Category, Family and Type grouping when no stored grouping selection has fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;
using Field = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Field;
using Group = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Controllers
{
    /// <summary>
    /// Specialises the common modify controller for the openings browser. It uses the inherited
    /// GridContextMenu and _elementBrowser, and InitalizeMenuCommands must run before any of the
    /// menu handlers can fire.
    /// </summary>
    public class MenuCommandsController : PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// Items ending in 4TreeView belong to treeContextMenuStrip and items ending in 4DataTable
        /// belong to GridContextMenu. Each pair runs the same operation, but the two differ in how
        /// they collect the openings.
        /// </summary>
        private ToolStripMenuItem menuItemProccessTree4DataTable;
        private ToolStripMenuItem menuItemProccessTree4TreeView;
        private ToolStripMenuItem menuItemRefreshElementInterferenceInTree;
        private ToolStripMenuItem menuItemRefreshAllInterferenceInTree;
        private ToolStripMenuItem menuItemShowElementById;
        private ToolStripMenuItem menuItemIsolateSelectedElementsInActiveView;
        private ToolStripMenuItem menuItemUnhideHiddenElements;
        private ToolStripMenuItem menuItemReverseSort;
        private ToolStripMenuItem menuItemAgreeWithChanges4TreeView;
        private ToolStripMenuItem menuItemAgreeWithChanges4DataTable;
        private ToolStripMenuItem menuItemUndoChanges4TreeView;
        private ToolStripMenuItem menuItemUndoChanges4DataTable;
        private ToolStripMenuItem menuItemRefreshChanges4treeView;
        private ToolStripMenuItem menuItemRefreshChanges4Datatable;
        /// <summary>
        /// Both refresh items invoke this callback with true. If no handler is attached, clicking
        /// either of them does nothing.
        /// </summary>
        public Action<bool> RefreshChanges;
        /// <summary>
        /// Holds the node found under the cursor by the last right-click on the tree. It is null
        /// when that click hit empty space.
        /// </summary>
        private TreeNode foundNode;
        public MenuCommandsController()
            : base()
        {
        }

        /// <summary>
        /// Chooses the mode used by both Opening handlers. When true, only processing of changed
        /// items is offered and agree/undo are disabled and hidden; when false, agree/undo are
        /// offered instead of processing.
        /// </summary>
        public bool comparingNeededWithReal = true;
        /// <summary>
        /// This instance is replaced in InitalizeMenuCommands. The tree menu is never assigned to
        /// the TreeView's ContextMenuStrip property and is shown by hand in treeViewMouseUp.
        /// </summary>
        private ContextMenuStrip treeContextMenuStrip = new ContextMenuStrip();
        /// <summary>
        /// Builds both menus and wires the events. Any exception is swallowed, so a failure partway
        /// leaves the menus partly built but does not stop the browser from loading.
        /// </summary>
        public override void InitalizeMenuCommands()
        {
            try
            {
                // Hides two items that the base menu may contain. A lookup that returns null is
                // skipped, so a base menu without them is fine.
                ToolStripMenuItem miCalculateValue = FormsUtilities.GetToolStripMenuItemByName(this.GridContextMenu.Items, "miCalculateValue");
                if (miCalculateValue != null)
                {
                    miCalculateValue.Visible = false;
                }
                ToolStripMenuItem menuItemCopyValue = FormsUtilities.GetToolStripMenuItemByName(this.GridContextMenu.Items, "menuItemCopyValue");
                if (menuItemCopyValue != null)
                {
                    menuItemCopyValue.Visible = false;
                }
                try
                {
                    //// TreeView context menu
                    treeContextMenuStrip = new ContextMenuStrip();
                    //menuItemProccessTree
                    menuItemProccessTree4TreeView = new ToolStripMenuItem();
                    menuItemProccessTree4TreeView.Name = "menuItemProccessTree4treeView";
                    menuItemProccessTree4TreeView.Size = new System.Drawing.Size(203, 22);
                    menuItemProccessTree4TreeView.Text = Ac.Mui.Localization.GetString("menuItemProccessTree");
                    menuItemProccessTree4TreeView.Click += new System.EventHandler(menuItemProccessTree4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(menuItemProccessTree4TreeView);
                    this.treeContextMenuStrip.Items.Add(new ToolStripSeparator());
                    //menuItemAgreeWithChanges
                    menuItemAgreeWithChanges4TreeView = new ToolStripMenuItem();
                    menuItemAgreeWithChanges4TreeView.Name = "menuItemAgreeWithChanges4TreeView";
                    menuItemAgreeWithChanges4TreeView.Size = new System.Drawing.Size(203, 22);
                    menuItemAgreeWithChanges4TreeView.Text = Ac.Mui.Localization.GetString("menuItemAgreeWithChanges4TreeView");
                    menuItemAgreeWithChanges4TreeView.Click += new System.EventHandler(menuItemAgreeWithChanges4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(menuItemAgreeWithChanges4TreeView);
                    //menuItemUndoChanges
                    menuItemUndoChanges4TreeView = new ToolStripMenuItem();
                    menuItemUndoChanges4TreeView.Name = "menuItemUndoChanges4TreeView";
                    menuItemUndoChanges4TreeView.Size = new System.Drawing.Size(203, 22);
                    menuItemUndoChanges4TreeView.Text = Ac.Mui.Localization.GetString("menuItemUndoChanges4TreeView");
                    menuItemUndoChanges4TreeView.Click += new System.EventHandler(menuItemUndoChanges4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(menuItemUndoChanges4TreeView);
                    //menuItemRefreshChanges
                    menuItemRefreshChanges4treeView = new ToolStripMenuItem();
                    menuItemRefreshChanges4treeView.Name = "menuItemRefreshChanges";
                    menuItemRefreshChanges4treeView.Size = new System.Drawing.Size(203, 22);
                    menuItemRefreshChanges4treeView.Text = Ac.Mui.Localization.GetString("menuItemRefreshChanges");
                    menuItemRefreshChanges4treeView.Click += new System.EventHandler(menuItemRefreshChanges_Click);
                    this.treeContextMenuStrip.Items.Add(menuItemRefreshChanges4treeView);
                    this.treeContextMenuStrip.Items.Add(new ToolStripSeparator());

                    ////GRIDVIEW context menu

                    //menuItemUndoChanges
                    menuItemUndoChanges4DataTable = new ToolStripMenuItem();
                    menuItemUndoChanges4DataTable.Name = "menuItemUndoChanges4DataTable";
                    menuItemUndoChanges4DataTable.Size = new System.Drawing.Size(203, 22);
                    // The grid's undo and agree items reuse the tree view's localisation keys, so
                    // both menus show the same captions.
                    menuItemUndoChanges4DataTable.Text = Ac.Mui.Localization.GetString("menuItemUndoChanges4TreeView");
                    menuItemUndoChanges4DataTable.Click += new System.EventHandler(menuItemUndoChanges4DataTable_Click);
                    this.GridContextMenu.Items.Insert(0, menuItemUndoChanges4DataTable);
                    //menuItemAgreeWithChanges
                    menuItemAgreeWithChanges4DataTable = new ToolStripMenuItem();
                    menuItemAgreeWithChanges4DataTable.Name = "menuItemAgreeWithChanges4DataTable";
                    menuItemAgreeWithChanges4DataTable.Size = new System.Drawing.Size(203, 22);
                    menuItemAgreeWithChanges4DataTable.Text = Ac.Mui.Localization.GetString("menuItemAgreeWithChanges4TreeView");
                    menuItemAgreeWithChanges4DataTable.Click += new System.EventHandler(menuItemAgreeWithChanges4DataTable_Click);
                    this.GridContextMenu.Items.Insert(0, menuItemAgreeWithChanges4DataTable);
                    this.GridContextMenu.Items.Insert(0, new ToolStripSeparator());
                    //menuItemRefreshChanges
                    menuItemRefreshChanges4Datatable = new ToolStripMenuItem();
                    menuItemRefreshChanges4Datatable.Name = "menuItemRefreshChanges4Datatable";
                    menuItemRefreshChanges4Datatable.Size = new System.Drawing.Size(203, 22);
                    menuItemRefreshChanges4Datatable.Text = Ac.Mui.Localization.GetString("menuItemRefreshChanges");
                    // The grid and tree refresh items share one handler, which does not depend on
                    // the selection.
                    menuItemRefreshChanges4Datatable.Click += new System.EventHandler(menuItemRefreshChanges_Click);
                    this.GridContextMenu.Items.Insert(0, menuItemRefreshChanges4Datatable);
                    this.GridContextMenu.Items.Insert(0, new ToolStripSeparator());

                    //menuItemProccessTree
                    menuItemProccessTree4DataTable = new ToolStripMenuItem();
                    menuItemProccessTree4DataTable.Name = "menuItemProccessTree";
                    menuItemProccessTree4DataTable.Size = new System.Drawing.Size(203, 22);
                    menuItemProccessTree4DataTable.Text = Ac.Mui.Localization.GetString("menuItemProccessTree");
                    menuItemProccessTree4DataTable.Click += new System.EventHandler(menuItemProccessTree4DataTable_Click);
                    this.GridContextMenu.Items.Insert(0, menuItemProccessTree4DataTable);

                    //menuItemReverseSort
                    menuItemReverseSort = new ToolStripMenuItem();
                    // This initial check is overwritten each time the tree menu opens, based on
                    // the current tree controller type.
                    menuItemReverseSort.Checked = true;
                    menuItemReverseSort.Name = "menuItemReverseSort";
                    menuItemReverseSort.Size = new System.Drawing.Size(203, 22);
                    menuItemReverseSort.Text = Ac.Mui.Localization.GetString("menuItemReverseOrdering");
                    menuItemReverseSort.Click +=new EventHandler(menuItemReverseSort_Click);
                    treeContextMenuStrip.Items.Add(menuItemReverseSort);
                    treeContextMenuStrip.Items.Add(new ToolStripSeparator());
                    //menuitemShowElementById
                    menuItemShowElementById = new ToolStripMenuItem();
                    menuItemShowElementById.Name = "menuItemShowElementById";
                    menuItemShowElementById.Tag = "menuItemShowElementById";
                    menuItemShowElementById.Size = new System.Drawing.Size(203, 22);
                    menuItemShowElementById.Text = Ac.Mui.Localization.GetString("menuItemShowElementById");
                    menuItemShowElementById.Click += new System.EventHandler(menuItemShowElementById_Click);
                    treeContextMenuStrip.Items.Add(menuItemShowElementById);

                    //menuItemIsolateSelectedElementsInActiveView
                    menuItemIsolateSelectedElementsInActiveView = new ToolStripMenuItem();
                    menuItemIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
                    menuItemIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
                    menuItemIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
                    menuItemIsolateSelectedElementsInActiveView.Text = Ac.Mui.Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
                    menuItemIsolateSelectedElementsInActiveView.Click += new System.EventHandler(menuItemIsolateSelectedElementsInActiveView_Click);
                    treeContextMenuStrip.Items.Add(menuItemIsolateSelectedElementsInActiveView);

                    //menuItemUnhideHiddenElements
                    menuItemUnhideHiddenElements = new ToolStripMenuItem();
                    menuItemUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
                    menuItemUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
                    menuItemUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
                    menuItemUnhideHiddenElements.Text = Ac.Mui.Localization.GetString("menuItemUnhideHiddenElements");
                    menuItemUnhideHiddenElements.Click += new System.EventHandler(menuItemUnhideHiddenElements_Click);
                    treeContextMenuStrip.Items.Add(menuItemUnhideHiddenElements);

                    treeContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(cmGridTreeView_Opening);
                    this.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(cmGrid_Opening);
                    // Right-clicks on the tree are caught here to select the node under the cursor
                    // before the menu is shown.
                    _elementBrowser.bidBrowser.TreeView.MouseUp += new MouseEventHandler(treeViewMouseUp);
                }
                catch { }
            }
            catch { }

        }

        /// <summary>
        /// Updates the tree menu state each time it opens. It reads the tree's selected node, which
        /// treeViewMouseUp has already set to the clicked node.
        /// </summary>
        public virtual void cmGridTreeView_Opening(object sender, EventArgs e)
        {
            try
            {
             try
           {
            // Sets the check mark when the tree currently uses the reversed controller. A failure
            // here is caught on its own, so the remaining item-state logic still runs.
            menuItemReverseSort.Checked=this._elementBrowser.bidBrowser.treeViewController as OpeningsTreeViewReverse!=null;
              }
             catch { }

                // With no data table, or a table with zero rows, both menus are disabled as a
                // whole rather than item by item.
                if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
                {
                    this.treeContextMenuStrip.Enabled = true;
                    this.GridContextMenu.Enabled = true;
                    // The selected node counts as changed if it, one of its direct children, or
                    // any of its ancestors is a change-type node with a changed caption.
                    bool isChangeNeeded = HasNodeChangedElements(_elementBrowser.bidBrowser.TreeView.SelectedNode);
                    if (isChangeNeeded)
                    {

                        if (this.comparingNeededWithReal)
                        {
                            this.menuItemProccessTree4TreeView.Enabled = true;
                            menuItemAgreeWithChanges4TreeView.Enabled = false;
                            menuItemUndoChanges4TreeView.Enabled = false;
                            // Only the hide branch sets visibility. The else branch enables
                            // agree/undo but does not set Visible back, so items hidden while the
                            // flag was true stay hidden once it turns false.
                            menuItemRefreshChanges4treeView.Visible = true;
                            menuItemAgreeWithChanges4TreeView.Visible = false;
                            menuItemUndoChanges4TreeView.Visible = false;
                        }
                        else
                        {
                            this.menuItemProccessTree4TreeView.Enabled = false;
                            menuItemAgreeWithChanges4TreeView.Enabled = true;
                            menuItemUndoChanges4TreeView.Enabled = true;
                        }
                    }
                    else
                    {
                        // No changes were found, so processing is disabled. Agree and undo keep
                        // whatever state the previous opening left them in.
                        this.menuItemProccessTree4TreeView.Enabled = false;
                    }
                }
                else
                {
                    this.treeContextMenuStrip.Enabled = false;
                    this.GridContextMenu.Enabled = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same decision as the tree handler, but the change flag comes from the change-type cells
        /// of the selected grid rows instead of tree nodes. The refresh item's visibility is not
        /// touched here.
        /// </summary>
        public virtual void cmGrid_Opening(object sender, EventArgs e)
        {
            if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
            {
                this.treeContextMenuStrip.Enabled = true;
                this.GridContextMenu.Enabled = true;
                List<ElementChangeType> list = GetSelectedChangeTypes();
                bool isChangeNeeded = IsChangeNeeded(list);
                if (isChangeNeeded)
                {
                    if (this.comparingNeededWithReal)
                    {
                        menuItemProccessTree4DataTable.Enabled = true;
                        this.menuItemAgreeWithChanges4DataTable.Enabled = false;
                        this.menuItemUndoChanges4DataTable.Enabled = false;
                        this.menuItemAgreeWithChanges4DataTable.Visible = false;
                        this.menuItemUndoChanges4DataTable.Visible = false;
                    }
                    else
                    {
                        this.menuItemProccessTree4DataTable.Enabled = false;
                        this.menuItemAgreeWithChanges4DataTable.Enabled = true;
                        this.menuItemUndoChanges4DataTable.Enabled = true;
                    }
                }
                else
                {
                    this.menuItemProccessTree4DataTable.Enabled = false;
                }

            }
            else
            {
                this.treeContextMenuStrip.Enabled = false;
                this.GridContextMenu.Enabled = false;
            }
        }

        /// <summary>
        /// Only right-clicks are handled. Clicking empty space finds no node, so nothing is
        /// selected and no menu appears.
        /// </summary>
        private void treeViewMouseUp(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Right)
            {
                foundNode = _elementBrowser.bidBrowser.TreeView.GetNodeAt(e.X, e.Y);
                // The point is in the tree view's client coordinates, which is what Show expects
                // when given the tree as its owner control.
                System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
                if (foundNode != null)
                {
                    _elementBrowser.bidBrowser.TreeView.SelectedNode = foundNode;
                    if (_elementBrowser.bidBrowser.TreeView.SelectedNode != null)
                    {
                        treeContextMenuStrip.Show(_elementBrowser.bidBrowser.TreeView, p);
                    }
                }
            }
        }

        /// <summary>
        /// Checks three places in order and stops at the first changed node: the node itself, its
        /// direct children only (grandchildren are not examined), then each ancestor up to the
        /// root. Example: a leaf under a changed group returns true through the ancestor walk. A
        /// null node, or any exception, gives false.
        /// </summary>
        public bool HasNodeChangedElements(TreeNode selectedNode)
        {
            bool changedElements = false;
            try
            {
                if (selectedNode != null)
                {
                    if (IsChangedNode(selectedNode))
                    {
                        changedElements = true;
                        return changedElements;
                    }

                    foreach (TreeNode item in selectedNode.Nodes)
                    {
                        if (IsChangedNode(item))
                        {
                            changedElements = true;
                            return changedElements;
                        }
                    }
                    TreeNode parent = selectedNode;
                    while (parent.Parent != null)
                    {
                        parent = parent.Parent;
                        if (IsChangedNode(parent))
                        {
                            changedElements = true;
                            return changedElements;
                        }
                    }
                }
            }
            catch { }

            return changedElements;
        }
        /// <summary>
        /// A node counts as changed only when its tag is a TreeViewTag whose FieldName is the
        /// change-type field and whose Caption is listed in
        /// ElementChangeTypeUtils.NodesWithChanges. Other nodes, including grouping nodes for other
        /// fields, return false.
        /// </summary>
        private static bool IsChangedNode(TreeNode node)
        {
            try
            {
                if (node != null)
                {
                    TreeViewTag tag = node.Tag as TreeViewTag;
                    if (tag != null)
                    {
                        if (tag.FieldName == GlobalParametersOpenings.ChangeTypeOpeningFiledName)
                        {
                            if (ElementChangeTypeUtils.NodesWithChanges.Contains(tag.Caption))
                            {
                                return true;

                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Collects one change type per selected row, even when several cells of that row are
        /// selected, because cells are mapped to their owning row and made distinct.
        /// </summary>
        public List<ElementChangeType> GetSelectedChangeTypes()
        {
            List<ElementChangeType> result = new List<ElementChangeType>();
            try
            {
                List<DataGridViewRow> selectedRowsDistinct = this._elementBrowser.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
                foreach (DataGridViewRow row in selectedRowsDistinct)
                {
                    try
                    {
                        // Rows are skipped when the grid has no change-type column or the cell is
                        // DBNull. A value that cannot be cast to ElementChangeType fails only for
                        // its own row, through the inner catch.
                        if (_elementBrowser.bidBrowser.dataGridView.Columns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName) && !(row.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value is DBNull))
                        {
                            ElementChangeType changeType = (ElementChangeType)(row.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value);
                            result.Add(changeType);
                        }
                    }
                    catch { }
                }

            }
            catch { }
            return result;
        }
        /// <summary>
        /// Returns true as soon as one entry is a changed type according to ElementChangeTypeUtils.
        /// An empty list returns false.
        /// </summary>
        private bool IsChangeNeeded(List<ElementChangeType> elementPairs)
        {
            bool isChageNeeded = false;
            try
            {
                foreach (ElementChangeType item in elementPairs)
                {
                    if (ElementChangeTypeUtils.IsChangedChangeType(item))
                    {
                        isChageNeeded = true;
                        return isChageNeeded;
                    }
                }
            }
            catch { }

            return isChageNeeded;
        }

        private void menuItemCalculateValue_Click(object sender, EventArgs e)
        {
            try
            {
                _elementBrowser.RegenerateTree(false);
            }
            catch
            {
            }
        }
        /// <summary>
        /// These three handlers only forward to _bem and do nothing when it is null. They act on
        /// whatever selection _bem uses.
        /// </summary>
        private void menuItemShowElementById_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.ShowElement();
            }
        }
        private void menuItemIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.IsoleteSelectedElementsInDataGrid();
            }
        }
        private void menuItemUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.UnhideHiddenElemens();
            }
        }
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (foundNode == null)
            {
                e.Cancel = true;
                return;
            }
            if (foundNode != _elementBrowser.bidBrowser.TreeView.SelectedNode)
            {
                e.Cancel = true;
                return;
            }
            if (menuItemRefreshElementInterferenceInTree != null && menuItemRefreshAllInterferenceInTree != null)
            {
                menuItemRefreshElementInterferenceInTree.Enabled = true;
                menuItemRefreshAllInterferenceInTree.Enabled = true;

                if (_elementBrowser.bidBrowser.TreeView.SelectedNode == null)
                {
                    menuItemRefreshElementInterferenceInTree.Enabled = false;
                    return;
                }
                bool del = true;
                if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Parent == null)
                {
                    del = false;
                }
                if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes == null)
                {
                    del = false;
                }
                else if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes != null && _elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes.Count == 0)
                {
                    del = false;
                }
                if (!(_elementBrowser.bidBrowser._treeRows.ContainsKey(_elementBrowser.bidBrowser.TreeView.SelectedNode)))
                {
                    del = false;
                }
                menuItemRefreshElementInterferenceInTree.Enabled = del;
            }
        }
        private void menuItemRefreshAllInterferenceInTree_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches the tree between the normal and reversed controllers and rebuilds it. Any
        /// controller that is not an OpeningsTreeView, including null, is replaced by a fresh
        /// OpeningsTreeView.
        /// </summary>
        private void menuItemReverseSort_Click(object sender, EventArgs e)
        {
            if (this._elementBrowser.bidBrowser.treeViewController as OpeningsTreeView != null)
            {
                OpeningsTreeViewReverse ot = new OpeningsTreeViewReverse();
                // The new controller is given the browser before it is installed, so it is ready
                // when UpdateTree runs next.
                ot.bidBrowser = this._elementBrowser.bidBrowser;
                _elementBrowser.bidBrowser.treeViewController = ot;
                _elementBrowser.bidBrowser.UpdateTree();
            }
            else
            {
                OpeningsTreeView ote = new OpeningsTreeView();
                ote.bidBrowser = this._elementBrowser.bidBrowser;
                _elementBrowser.bidBrowser.treeViewController = ote;
                _elementBrowser.bidBrowser.UpdateTree();
            }
        }

        /// <summary>
        /// Runs insert/update on the selected grid rows. Each row view is resolved to its DataRow,
        /// then looked up by unique id in the main data table. Rows whose lookup fails or throws
        /// are dropped one by one.
        /// </summary>
        private void menuItemProccessTree4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            List<DataRow> rowIInfoList = new List<DataRow>();
            List<DataRow> dr = new List<DataRow>();
            List<DataGridViewRow> selectedRowsDistinct = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (DataGridViewRow row in selectedRowsDistinct)
            {
                // The row is expected to be bound to a DataRowView. This loop has no try, so any
                // other kind of binding throws and stops the handler.
                dr.Add((row.DataBoundItem as DataRowView).Row);
            }

            foreach (DataRow row in dr)
            {
                try
                {
                    DataRow infoRow1 =this._elementBrowser.bidBrowser. GetAditionalInfoDataRowUniqueIDREFACTORED(this._elementBrowser.bidBrowser._dataTable, row[this._elementBrowser.bidBrowser.UNIQUEID].ToString());
                    if (infoRow1 != null)
                    {
                        rowIInfoList.Add(infoRow1);
                    }
                }
                catch { }
            }

            // GetOpeningsFromRows performs a second lookup, this time in the AdditionalInfo table,
            // to reach the stored OpeningInfo objects.
            GetOpeningsFromRows(list, rowIInfoList);
            ProccesOpeningsInsertUpdate(list);
        }
        /// <summary>
        /// Identical collection to the process handler. Only the final operation differs: the
        /// collected openings are reverted.
        /// </summary>
        private void menuItemUndoChanges4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            List<DataRow> rowIInfoList = new List<DataRow>();
            List<DataRow> dr = new List<DataRow>();
            List<DataGridViewRow> selectedRowsDistinct = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (DataGridViewRow row in selectedRowsDistinct)
            {
                dr.Add((row.DataBoundItem as DataRowView).Row);
            }

            foreach (DataRow row in dr)
            {
                try
                {
                    DataRow infoRow1 = this._elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(this._elementBrowser.bidBrowser._dataTable, row[this._elementBrowser.bidBrowser.UNIQUEID].ToString());
                    if (infoRow1 != null)
                    {
                        rowIInfoList.Add(infoRow1);
                    }
                }
                catch { }
            }

            GetOpeningsFromRows(list, rowIInfoList);
            ProccesOpeningsUndoChanges(list);
        }
        private void menuItemRefreshChanges_Click(object sender, EventArgs e)
        {
            if (RefreshChanges != null)
            {
                RefreshChanges.Invoke(true);
            }
        }
        /// <summary>
        /// For the tree, rows are gathered from the selected node and its whole subtree. Openings
        /// held directly in node tags are then added.
        /// </summary>
        private void menuItemUndoChanges4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            TreeNode node = _elementBrowser.bidBrowser.treeView.SelectedNode;
            List<DataRow> rowIInfoList = new List<DataRow>();
            this.ViewGridRows(rowIInfoList, node);
            GetOpeningsFromRows(list, rowIInfoList);

            List<OpeningInfo> fromTree = new List<OpeningInfo>();
            FindOpeningsFromNodes(ref fromTree, node);
            foreach (OpeningInfo item in fromTree)
            {
                // Tag openings whose openingUID is already in the list are skipped. Duplicates
                // that come from the rows themselves are not removed.
                if (!list.Any(x => x.openingUID == item.openingUID))
                {
                    list.Add(item);
                }
            }
            ProccesOpeningsUndoChanges(list);
        }
        /// <summary>
        /// Same collection as the other grid handlers, ending in the agree operation.
        /// </summary>
        private void menuItemAgreeWithChanges4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            List<DataRow> rowIInfoList = new List<DataRow>();
            List<DataRow> dr = new List<DataRow>();
            List<DataGridViewRow> selectedRowsDistinct = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (DataGridViewRow row in selectedRowsDistinct)
            {
                dr.Add((row.DataBoundItem as DataRowView).Row);
            }

            foreach (DataRow row in dr)
            {
                try
                {
                    DataRow infoRow1 = this._elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(this._elementBrowser.bidBrowser._dataTable, row[this._elementBrowser.bidBrowser.UNIQUEID].ToString());
                    if (infoRow1 != null)
                    {
                        rowIInfoList.Add(infoRow1);
                    }
                }
                catch { }
            }

            this.GetOpeningsFromRows(list, rowIInfoList);
            ProccesOpeningsAgreeWithChanges(list);
        }
        /// <summary>
        /// Same tree collection and merge by openingUID as the undo handler, ending in the agree
        /// operation.
        /// </summary>
        private void menuItemAgreeWithChanges4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            TreeNode node = _elementBrowser.bidBrowser.treeView.SelectedNode;
            List<DataRow> rowIInfoList = new List<DataRow>();
            this.ViewGridRows(rowIInfoList, node);

            GetOpeningsFromRows(list, rowIInfoList);

            List<OpeningInfo> fromTree = new List<OpeningInfo>();
            FindOpeningsFromNodes(ref fromTree, node);
            foreach (OpeningInfo item in fromTree)
            {
                if (!list.Any(x => x.openingUID == item.openingUID))
                {
                    list.Add(item);
                }
            }
            ProccesOpeningsAgreeWithChanges(list);
        }
        /// <summary>
        /// Same tree collection and merge by openingUID as the other tree handlers, ending in
        /// insert/update.
        /// </summary>
        private void menuItemProccessTree4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> list = new List<OpeningInfo>();
            TreeNode node = _elementBrowser.bidBrowser.treeView.SelectedNode;
            List<DataRow> rowIInfoList = new List<DataRow>();
            this.ViewGridRows(rowIInfoList, node);
            GetOpeningsFromRows(list, rowIInfoList);

            List<OpeningInfo> fromTree = new List<OpeningInfo>();
            FindOpeningsFromNodes(ref fromTree, node);
            foreach (OpeningInfo item in fromTree)
            {
                if (!list.Any(x => x.openingUID == item.openingUID))
                {
                    list.Add(item);
                }
            }
            ProccesOpeningsInsertUpdate(list);
        }
        /// <summary>
        /// Appends to the caller's list. A row contributes only when its unique id matches an
        /// AdditionalInfo row whose "OpeningInfo" column holds an OpeningInfo. Rows without a match
        /// are skipped quietly.
        /// </summary>
        private void GetOpeningsFromRows(List<OpeningInfo> openings, List<DataRow> selectedRowsDistinct)
        {
            foreach (DataRow row in selectedRowsDistinct)
            {
                DataRow infoRow = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(_elementBrowser.bidBrowser.AdditionalInfo, row[_elementBrowser.bidBrowser.UNIQUEID].ToString());
                if (infoRow != null)
                {
                    OpeningInfo oi = infoRow["OpeningInfo"] as OpeningInfo;
                    if (oi != null)
                    {
                        openings.Add(oi);
                    }
                }
            }
        }
        /// <summary>
        /// A family type is prompted for only when some opening has no element in the active
        /// document. If the user cancels the prompt and returns null, nothing is processed and the
        /// tree is not rebuilt.
        /// </summary>
        private void ProccesOpeningsInsertUpdate(List<OpeningInfo> openings)
        {
            try
            {
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);
                FamilySymbol openingFS = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController category1 = new CategoryBrowserController();
                    openingFS = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows, Ac.Mui.Localization.GetString("globalCaptionSelectOpeningType"), category1);
                }
                if (isNewOpeningsNeeded == false || (isNewOpeningsNeeded == true && openingFS != null))
                {
                    OpeningsManagerWALL getOpening = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
                    // The returned count covers openings that were skipped, and the message below
                    // gives the missing width and height parameters as the reason. Example: a
                    // return of 3 shows "3 Openings were not created…".
                    int numberOpeningsNotCreated = getOpening.ProccessOpeningsAndAddNew(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, openingFS, _elementBrowser);
                    if (numberOpeningsNotCreated > 0)
                    {
                        MessageBoxUtilities.ShowMessage1(numberOpeningsNotCreated + " " + "Openings were not created, because they didn't have Builtin Width and Heigth parameters.", MessageBoxIcon.Information);
                    }
                    // The tree is rebuilt after processing so that change types reflect the model.
                    // An exception anywhere above skips the rebuild, and the error is swallowed.
                    _elementBrowser.bidBrowser.UpdateTree();
                }
            }
            catch { }
        }
        /// <summary>
        /// Follows the same prompt, cancel and rebuild rules as insert/update, but calls the
        /// manager's agree variant and shows no count message.
        /// </summary>
        private void ProccesOpeningsAgreeWithChanges(List<OpeningInfo> openings)
        {
            try
            {
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);
                FamilySymbol openingFS = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController category1 = new CategoryBrowserController();
                    openingFS = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows, Ac.Mui.Localization.GetString("globalCaptionSelectOpeningType"), category1);
                }
                if (isNewOpeningsNeeded == false || (isNewOpeningsNeeded == true && openingFS != null))
                {
                    OpeningsManagerWALL getOpening = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
                    getOpening.ProccessOpeningsAndAddNewAgree(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, openingFS, _elementBrowser);
                    _elementBrowser.bidBrowser.UpdateTree();
                }
            }
            catch { }
        }
        /// <summary>
        /// Follows the same prompt, cancel and rebuild rules, but calls the manager's undo variant.
        /// </summary>
        private void ProccesOpeningsUndoChanges(List<OpeningInfo> openings)
        {
            try
            {
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);
                FamilySymbol openingFS = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController category1 = new CategoryBrowserController();
                    openingFS = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows, Ac.Mui.Localization.GetString("globalCaptionSelectOpeningType"), category1);
                }
                if (isNewOpeningsNeeded == false || (isNewOpeningsNeeded == true && openingFS != null))
                {
                    OpeningsManagerWALL getOpening = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
                    getOpening.ProccessOpeningsAndAddNewUndo(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, openingFS, _elementBrowser);
                    _elementBrowser.bidBrowser.UpdateTree();
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns true on the first non-null opening whose openingUID does not resolve to an
        /// element in the active document. Null entries are ignored. An empty list, or an
        /// exception, gives false.
        /// </summary>
        private bool IsNewOpeningsNeeded(List<OpeningInfo> openings)
        {
            try
            {
                foreach (OpeningInfo item in openings)
                {
                    if (item != null)
                    {
                        Element el = ElementInfoCS.GetElement(_elementBrowser.commandData.Application.ActiveUIDocument.Document, item.openingUID);
                        if (el == null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Walks the subtree depth first, children before the node itself. It adds every OpeningInf
        /// found in TreeViewTag tags and does not remove duplicates.
        /// </summary>
        private void FindOpeningsFromNodes(ref List<OpeningInfo> list, TreeNode node)
        {
            foreach (TreeNode item in node.Nodes)
            {
                FindOpeningsFromNodes(ref list, item);
            }
            if (node.Tag != null && node.Tag is TreeViewTag)
            {
                TreeViewTag tag = node.Tag as TreeViewTag;
                if (tag != null)
                {
                    if (tag.OpeningInf != null)
                    {
                        list.Add(tag.OpeningInf);
                    }
                }
            }
        }
        /// <summary>
        /// Collects, depth first, the DataRows mapped to each node in _treeRows. Deleted and
        /// detached rows are left out, because reading their values by column would throw.
        /// </summary>
        private void ViewGridRows(List<DataRow> t, TreeNode node)
        {
            foreach (TreeNode item in node.Nodes)
            {
                ViewGridRows(t, item);
            }
            if (this._elementBrowser.bidBrowser._treeRows.ContainsKey(node))
            {
                foreach (DataRow item in this._elementBrowser.bidBrowser._treeRows[node])
                {
                    if (item.RowState != DataRowState.Deleted && item.RowState != DataRowState.Detached)
                    {
                        t.Add(item);
                    }
                }
            }
        }
        private void menuItemRefreshElementInterferenceInTree_Click(object sender, EventArgs e)
        {
        }
        private void menuItemRefreshAllInterference_Click(object sender, EventArgs e)
        {
        }
        private void menuItemRefreshElementInterference_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Calls the base filter and, when the stored selection is missing or has no fields, adds
        /// Category, Family and Type and saves the result. Example: if base returns ["Family"], the
        /// saved list becomes ["Family", "Category", "Type"].
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            bool needToCreate = false;
            ElementFilter filterAux = new ElementFilter();
            filterAux.Fields = new List<Field>();
            filterAux.Groups = new List<Group>();
            filterAux.SerializationName = groupingFileName;
            // The decision is taken from what is persisted under groupingFileName before the base
            // call. An existing non-empty stored selection is therefore never changed here.
            ElementFilterSelected fsAux = filterAux.DeserializeSelected();
            if (fsAux == null)
            {
                needToCreate = true;
            }
            else
            {
                if (fsAux.Fields.Count == 0)
                {
                    needToCreate = true;
                }
            }
            base.GetFilter(out filter, out filterSelected);
            if (needToCreate)
            {
                if (!filterSelected.Fields.Contains("Category"))
                {
                    filterSelected.Fields.Add("Category");
                }
                if (!filterSelected.Fields.Contains("Family"))
                {
                    filterSelected.Fields.Add("Family");
                }
                if (!filterSelected.Fields.Contains("Type"))
                {
                    filterSelected.Fields.Add("Type");
                }
                // The seeded defaults are saved, so on the next call the stored selection has
                // fields and no seeding happens.
                filter.SerializeSelected(filterSelected);
            }
        }
    }
}
