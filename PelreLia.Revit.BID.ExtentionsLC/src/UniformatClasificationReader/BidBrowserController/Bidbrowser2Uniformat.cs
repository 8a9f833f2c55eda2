/*
 * Builds a tree of classification entries beside a data grid and fills the grid with the table
 * rows that belong to the selected tree node. Init runs first: unless the view is flat, it writes
 * each entry's "Key - Note" into that entry's level column of every row under it, and then it
 * builds the tree. UpdateTree keeps a map from each tree node to its matched rows in _treeRows,
 * and prunes nodes whose rows lack the selected category when category filtering is on. Selecting
 * a node copies the mapped rows into a fresh table with the same columns and binds that table to
 * the grid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.BidBrowserController
{
    /// <summary>
    /// Each classification code is matched to a table row through GetDataRowByUniformatCode, which
    /// can return null when no row carries the code.
    /// </summary>
    public class Bidbrowser2Uniformat : BidBrowserModify2
    {
        /// <summary>
        /// Holds a category label that is compared with each row's Column_Category value and with
        /// GlobalParameters.All_CategoryName, which means no filtering.
        /// </summary>
        public string SelectedCategoryForFilter;
        /// <summary>
        /// Category filtering applies only when this is true and SelectedCategoryForFilter is not
        /// the "all" caption.
        /// </summary>
        public bool FilterDataByCategories;
        /// <summary>
        /// Holds a format string that GlobalParameters.GetLevelNameTitle fills with an entry's
        /// level number to name that level's column.
        /// </summary>
        public string LevelTitle;
        /// <summary>
        /// The classification entries the tree is built from.
        /// </summary>
        public List<UniformatEntry> UniformatEntries = new List<UniformatEntry>();
        public bool UniformatReader;

        /// <summary>
        /// The data table, command data and controller must be stored before the refill and the
        /// tree build below, because both read _dataTable and _treeRows.
        /// </summary>
        public override void Init(
                        ExternalCommandData commandData,
                        DataTable dataTable,
                        BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);

            // The level columns are written only in the hierarchical view; a flat view keeps the
            // table as it came in.
            if (!isFlat)
            {
                RefillDataTableWithMissingLevelNames();
            }

            UpdateTree();

            buttonConfigureGrouping.Enabled = false;
            buttonConfigureGrouping.Visible = false;
            // Removing the button from its layout is attempted best effort, and any exception is
            // discarded; the button is already disabled and hidden above.
            try
            {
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

        #region rebuild table based on levels
        /// <summary>
        /// Writes every entry's label into the rows of the entry and of all its descendants. Take
        /// entry A at level 1 with child A10 at level 2 and grandchild A1010 at level 3. The row
        /// for A1010 gets "A - note" in the level-1 column when A is processed, and then "A10 -
        /// note" in the level-2 column through the recursive call. It gets its own label in the
        /// level-3 column last.
        /// </summary>
        private void RefillDataTableWithMissingLevelNames()
        {
            foreach (UniformatEntry unEntry in UniformatEntries)
            {
                List<DataRow> rows = new List<DataRow>();
                // This row may be null when no row has the code; null rows are skipped by the
                // write below.
                DataRow row = GetDataRowByUniformatCode(unEntry.Key);
                rows.Add(row);
                CollectAllRowsForEntry(unEntry, rows);

                foreach (DataRow r in rows)
                {
                    if (r != null)
                        r[GlobalParameters.GetLevelNameTitle(LevelTitle, unEntry.Level)] = unEntry.Key + " - " + unEntry.Note;
                }

                // Recursion repeats the same write one level down, so deeper level columns are
                // filled for each sub-branch.
                RefillDataTableWithMissingLevelNames(unEntry);
            }
        }

        /// <summary>
        /// Does the same work as the parameterless overload, starting from the children of the
        /// given entry instead of the top-level list.
        /// </summary>
        private void RefillDataTableWithMissingLevelNames(UniformatEntry unEntry)
        {
            foreach (UniformatEntry unEntryChild in unEntry.Childs)
            {
                List<DataRow> rows = new List<DataRow>();
                DataRow row = GetDataRowByUniformatCode(unEntryChild.Key);
                rows.Add(row);
                CollectAllRowsForEntry(unEntryChild, rows);
                foreach (DataRow r in rows)
                {
                    if (r != null)
                        r[GlobalParameters.GetLevelNameTitle(LevelTitle, unEntryChild.Level)] = unEntryChild.Key + " - " + unEntryChild.Note;
                }

                RefillDataTableWithMissingLevelNames(unEntryChild);
            }
        }

        /// <summary>
        /// Appends depth-first the row of every descendant to rows, null included, so callers must
        /// skip nulls.
        /// </summary>
        private void CollectAllRowsForEntry(UniformatEntry entry, List<DataRow> rows)
        {
            foreach (UniformatEntry unEntryChild in entry.Childs)
            {
                DataRow row = GetDataRowByUniformatCode(unEntryChild.Key);
                rows.Add(row);
                CollectAllRowsForEntry(unEntryChild, rows);
            }
        }
        #endregion

        #region tree operation
        /// <summary>
        /// Rebuilds the tree from UniformatEntries. Each node maps to a list that holds at most the
        /// one row matching its code. Any exception in this method is discarded.
        /// </summary>
        public override void UpdateTree()
        {
            try
            {
                // The map is keyed by TreeNode instances, so old entries must be cleared together
                // with the nodes they point to.
                _treeRows.Clear();
                treeView.Nodes.Clear();
                treeView.BeginUpdate();

                foreach (UniformatEntry unEntry in UniformatEntries)
                {
                    TreeNode node = new TreeNode(unEntry.Key + " - " + unEntry.Note);
                    DataRow dataRow = GetDataRowByUniformatCode(unEntry.Key);
                    // Every node gets a list even when no row matched, because CheckForDataRows
                    // treats a node missing from the map as having no matching rows.
                    if (!_treeRows.ContainsKey(node))
                    {
                        _treeRows.Add(node, new List<DataRow>());
                    }
                    if (dataRow != null)
                    {
                        _treeRows[node].Add(dataRow);
                    }

                    AddChildNodes(unEntry, node);
                    treeView.Nodes.Add(node);
                }
                // Pruning runs after all nodes exist, so a parent's decision can take its
                // descendants' rows into account.
                if (FilterDataByCategories && !SelectedCategoryForFilter.Equals(GlobalParameters.All_CategoryName))
                {
                    FilterOutNodes();
                }

                treeView.EndUpdate();
                // Setting the selection raises AfterSelect, which fills the grid with the first
                // node's rows. When the tree is empty, Nodes[0] throws and the catch below absorbs
                // the exception.
                treeView.SelectedNode = treeView.Nodes[0];
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes each root node that has no row, itself or below, in the selected category, and
        /// prunes the children of each root that stays.
        /// </summary>
        private void FilterOutNodes()
        {
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (treeView.Nodes.Count > 0 && treeView.Nodes[i] != null)
                {
                    bool foundDependents = CheckForDataRows(treeView.Nodes[i]);
                    if (foundDependents)
                    {
                        if (_treeRows.ContainsKey(treeView.Nodes[i]))
                        {
                            _treeRows.Remove(treeView.Nodes[i]);
                        }
                        treeView.Nodes[i].Remove();
                        // After a removal the next sibling moves into index i, so the index steps
                        // back so that node is not skipped.
                        i--;
                    }
                    // Only kept nodes are descended into; a removed node takes its whole subtree
                    // with it.
                    if (!foundDependents)
                    {
                        FilterOutNodes(treeView.Nodes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same pruning to the children of a kept node, one level at a time and then
        /// deeper.
        /// </summary>
        private void FilterOutNodes(TreeNode node)
        {
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                if (node.Nodes.Count > 0 && node.Nodes[i] != null)
                {
                    bool foundDependents = CheckForDataRows(node.Nodes[i]);
                    if (foundDependents)
                    {
                        if (_treeRows.ContainsKey(node.Nodes[i]))
                        {
                            _treeRows.Remove(node.Nodes[i]);
                        }
                        node.Nodes[i].Remove();
                        i--;
                    }
                    if (!foundDependents)
                    {
                        FilterOutNodes(node.Nodes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the node should be removed. That happens when the node is not in the
        /// map, or when none of its rows or descendant rows has the selected category. For example,
        /// with "Walls" selected, a node whose own row is "Doors" and whose child row is "Walls"
        /// returns false and is kept.
        /// </summary>
        private bool CheckForDataRows(TreeNode node)
        {
            if (!_treeRows.ContainsKey(node))
            {
                return true;
            }
            bool foundDependents = true;
            List<DataRow> rows = _treeRows[node];
            // rows is the node's stored list itself, so the descendant rows appended here stay in
            // _treeRows for this node. After filtering, selecting the node therefore shows those
            // rows too.
            CollectAllDataRowsFromChildren(node, rows);
            foreach (DataRow row in rows)
            {
                if (!string.IsNullOrEmpty(row[GlobalParameters.Column_Category].ToString()) && row[GlobalParameters.Column_Category].ToString().Equals(SelectedCategoryForFilter))
                {
                    foundDependents = false;
                    break;
                }
            }
            return foundDependents;
        }

        /// <summary>
        /// Gathers depth-first the mapped rows of every descendant node into rows.
        /// </summary>
        private void CollectAllDataRowsFromChildren(TreeNode node, List<DataRow> rows)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                if (_treeRows.ContainsKey(childNode))
                {
                    rows.AddRange(_treeRows[childNode]);
                }
                if (childNode.Nodes.Count > 0)
                {
                    CollectAllDataRowsFromChildren(childNode, rows);
                }
            }
        }

        /// <summary>
        /// Mirrors the root-building step in UpdateTree for every nested entry, so each node in the
        /// tree has a map entry.
        /// </summary>
        private void AddChildNodes(UniformatEntry unEntry, TreeNode parentNode)
        {
            foreach (UniformatEntry unEntryChild in unEntry.Childs)
            {
                // Nodes.Add(string) creates the child node and returns it, so the same instance is
                // used as the map key.
                TreeNode node = parentNode.Nodes.Add(unEntryChild.Key + " - " + unEntryChild.Note);
                DataRow dataRow = GetDataRowByUniformatCode(unEntryChild.Key);
                try
                {
                    if (!_treeRows.ContainsKey(node))
                    {
                        _treeRows.Add(node, new List<DataRow>());
                    }
                    if (dataRow != null)
                    {
                        _treeRows[node].Add(dataRow);
                    }
                }
                catch
                {
                }

                if (unEntryChild.Childs.Count > 0)
                {
                    AddChildNodes(unEntryChild, node);
                }
            }
        }
        #endregion

        #region fill datatable
        /// <summary>
        /// Builds an empty table with the source columns, names, types and read-only flags, fills
        /// it with the selected node's rows, and binds it to the grid.
        /// </summary>
        public override void treeView_AfterSelect(object sender, TreeViewEventArgs e)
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
            ShowTmpTable(t);
        }

        /// <summary>
        /// Returns an empty copy of the source table's columns, the same schema AfterSelect builds,
        /// for callers that fill it themselves.
        /// </summary>
        public override DataTable GetTmpTable()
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
            return t;
        }

        public override void ShowTmpTable(DataTable t)
        {
            // Clearing the data source first makes the grid drop its previous binding before it
            // binds the new table.
            dataGridView.DataSource = null;
            dataGridView.DataSource = t;
        }

        /// <summary>
        /// Copies the node's mapped rows into t, skipping rows outside the selected category when
        /// filtering is active. Child nodes are visited only when a category is set and no
        /// filtering applies. With an empty category, only the node's own rows appear.
        /// </summary>
        public override void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (!string.IsNullOrEmpty(SelectedCategoryForFilter) && !SelectedCategoryForFilter.Equals(GlobalParameters.All_CategoryName) && FilterDataByCategories)
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(row[GlobalParameters.Column_Category].ToString()) || !row[GlobalParameters.Column_Category].ToString().Equals(SelectedCategoryForFilter))
                            {
                                continue;
                            }
                        }
                        catch
                        {
                            // A row whose category cannot be read is left out of the result.
                            continue;
                        }
                    }

                    // Values of deleted or detached rows cannot be read in the current version, so
                    // those rows are skipped.
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        DataRow r = t.NewRow();

                        foreach (DataColumn c in _dataTable.Columns)
                        {
                            r[c.ColumnName] = row[c.ColumnName];
                        }
                        t.Rows.Add(r);
                    }
                }
            }

            // While filtering, no recursion happens here; descendant rows reach a kept node
            // through the list that CheckForDataRows extended.
            if (!string.IsNullOrEmpty(SelectedCategoryForFilter))
            {
                if (SelectedCategoryForFilter.Equals(GlobalParameters.All_CategoryName) || !FilterDataByCategories)
                {
                    foreach (TreeNode n in node.Nodes)
                    {
                        ViewGridRows(t, n);
                    }
                }
            }
        }

        #endregion
    }
}
