/*
 * Shows the entries of CCSSEntries as a tree and maps each node to the row that
 * GetDataRowByUniformatCode returns for its entry's GUID. Init builds the tree at once, so the
 * list must be filled before Init is called. Selecting a node copies the rows of that node and of
 * every node below it into a new table with the source columns, and binds that table to the grid.
 * Setting treeSearch hooks its text change, so typing selects the first node whose text contains
 * the search text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.BidBrowserController
{
    /// <summary>
    /// Browser of the CCS space-function classification: main classes, subclasses and synonyms
    /// as a tree; the rows of the selected node and of the nodes under it fill the grid. Rows are
    /// found by the entry GUID column.
    /// </summary>
    public class Bidbrowser2CCSS : BidBrowserModify2
    {
        /// <summary>
        /// Root entries of the tree; only UpdateTree reads them, so later changes show only after
        /// UpdateTree runs again.
        /// </summary>
        public List<CCSSEntry> CCSSEntries = new List<CCSSEntry>();
        public bool UniformatReader;
        private TreeSearchText _treeSearch;

        /// <summary>
        /// The search box whose text selects the first matching node.
        /// </summary>
        public TreeSearchText treeSearch
        {
            get { return _treeSearch; }
            set
            {
                // The old box is unhooked before the new one is hooked, so the old box no longer
                // drives the selection and setting the same box again does not add the handler
                // twice.
                if (_treeSearch != null)
                    _treeSearch.SearchTextChanged -= TreeSearch_SearchTextChanged;
                _treeSearch = value;
                if (_treeSearch != null)
                    _treeSearch.SearchTextChanged += TreeSearch_SearchTextChanged;
            }
        }

        public override void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);

            // Runs before the buttons are set up; selecting the first node here already fills the
            // grid.
            UpdateTree();

            buttonConfigureGrouping.Enabled = false;
            buttonConfigureGrouping.Visible = false;
            try
            {
                // Removal is tried inside try, so if it fails the button is still hidden and
                // disabled.
                tableLayoutPanelGrouping.Controls.Remove(buttonConfigureGrouping);
            }
            catch
            {
            }
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            buttonDrawTable.Visible = false;
            cmGrid.Enabled = true;
        }

        private static string NodeText(CCSSEntry entry)
        {
            // An entry without a code shows only its description; otherwise a code "A1" with
            // description "Offices" gives "A1 - Offices".
            return string.IsNullOrEmpty(entry.Code) ? entry.Description : entry.Code + " - " + entry.Description;
        }

        public override void UpdateTree()
        {
            try
            {
                // The map is cleared together with the nodes, so rows of the old nodes no longer
                // show.
                _treeRows.Clear();
                treeView.Nodes.Clear();
                treeView.BeginUpdate();
                foreach (CCSSEntry entry in CCSSEntries)
                    treeView.Nodes.Add(CreateNode(entry));
                treeView.EndUpdate();
                if (treeView.Nodes.Count > 0)
                    treeView.SelectedNode = treeView.Nodes[0];
            }
            catch
            {
            }
        }

        private TreeNode CreateNode(CCSSEntry entry)
        {
            // Each node maps to at most one row, the one matching its own entry; rows under it are
            // reached through its child nodes.
            var node = new TreeNode(NodeText(entry));
            _treeRows[node] = new List<DataRow>();
            DataRow row = GetDataRowByUniformatCode(entry.GUID);
            if (row != null)
                _treeRows[node].Add(row);
            if (entry.Childs != null)
                foreach (CCSSEntry child in entry.Childs)
                    node.Nodes.Add(CreateNode(child));
            return node;
        }

        public override void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A new table on every selection keeps rows of the previous selection from piling up.
            DataTable t = GetTmpTable();
            ViewGridRows(t, e.Node);
            ShowTmpTable(t);
        }

        public override DataTable GetTmpTable()
        {
            // Same column names, types and ReadOnly flags as the source, but no rows and no keys
            // or constraints.
            DataTable t = new DataTable();
            foreach (DataColumn c in _dataTable.Columns)
            {
                t.Columns.Add(c.ColumnName, c.DataType);
                t.Columns[c.ColumnName].ReadOnly = c.ReadOnly;
            }
            return t;
        }

        public override void ShowTmpTable(DataTable t)
        {
            dataGridView.DataSource = null;
            dataGridView.DataSource = t;
        }

        public override void ViewGridRows(DataTable t, TreeNode node)
        {
            // Values are copied cell by cell, so edits in the grid do not reach the rows of
            // _dataTable; deleted and detached rows are left out.
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                        continue;
                    DataRow r = t.NewRow();
                    foreach (DataColumn c in _dataTable.Columns)
                        r[c.ColumnName] = row[c.ColumnName];
                    t.Rows.Add(r);
                }
            }
            // Depth first: the rows of a node come before those of its children, in tree order.
            foreach (TreeNode n in node.Nodes)
                ViewGridRows(t, n);
        }

        private void TreeSearch_SearchTextChanged(object sender, EventArgs e)
        {
            string text = _treeSearch.SearchText;
            // An empty search, or one that matches no node, keeps the current selection.
            if (string.IsNullOrEmpty(text))
                return;
            TreeNode found = FindNode(treeView.Nodes, text);
            if (found != null)
            {
                // Selecting the node raises AfterSelect, which refills the grid; EnsureVisible
                // expands its parents and scrolls to it.
                treeView.SelectedNode = found;
                found.EnsureVisible();
            }
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, string text)
        {
            // Search runs in pre-order and ignores case in the current culture, so a matching
            // parent wins over its matching children: "off" finds "A1 - Offices" before any child
            // containing "off".
            foreach (TreeNode node in nodes)
            {
                if (node.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return node;
                TreeNode found = FindNode(node.Nodes, text);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
