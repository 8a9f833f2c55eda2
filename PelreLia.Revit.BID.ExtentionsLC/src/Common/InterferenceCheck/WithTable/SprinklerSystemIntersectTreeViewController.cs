/*
 * Builds the interference tree from the browser's ElementRelations table and its _dataTable.
 * UpdateTree clears the tree and _treeRows and adds a root named after the project, or a localized
 * caption when there is no project name. For each distinct ElementID it walks or creates one group
 * node per grouping field, adds the element's node, then adds a child node for each element joined
 * to it. _treeRows maps every node it creates to a row list: group nodes get an empty list, and
 * element nodes get their own row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// Default tree of the interference browser: each checked element (a sprinkler), grouped by
    /// the chosen fields, with the elements that clash with it beneath it. The reverse
    /// controllers put the clashing elements on top instead.
    /// </summary>
    public class SprinklerSystemIntersectTreeViewController : ITreeViewController
    {
        /// <summary>
        /// Must be assigned before UpdateTree is called, because every method reads the browser's
        /// tables, tree and _treeRows through it and the constructor leaves it null.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        public SprinklerSystemIntersectTreeViewController()
        {
        }

        public void UpdateTree(List<string> groupFields)
        {
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            TreeNode root;
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
                && bidBrowser._uidoc.Document.ProjectInformation != null
                && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
                root = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            else
                root = bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));

            // ElementRelations holds one row per clash, so an element with three clashes appears
            // three times; the set keeps a single instance node per ElementID.
            var added = new HashSet<string>();
            foreach (DataRow relation in bidBrowser.ElementRelations.Rows)
            {
                string id = relation["ElementID"].ToString();
                if (!added.Add(id))
                    continue;
                // A relation whose element has no row in _dataTable is skipped and gets no node.
                DataRow checkedRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, id);
                if (checkedRow == null)
                    continue;

                TreeNode node = root;
                // Grouping fields the table lacks are ignored, so grouping by Level and a missing
                // column groups by Level alone.
                foreach (string field in groupFields.Where(f => bidBrowser._dataTable.Columns.Contains(f)))
                    node = GetGroupNode(node, field, checkedRow[field]);

                TreeNode instanceNode = AddRowNode(node, checkedRow);
                // Single quotes are doubled so that an id containing a quote still forms a valid
                // string literal in the DataTable.Select filter.
                foreach (DataRow clash in bidBrowser.ElementRelations.Select("[ElementID] = '" + id.Replace("'", "''") + "'"))
                {
                    DataRow clashRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, clash["JoinsToElementID"].ToString());
                    if (clashRow != null)
                        AddRowNode(instanceNode, clashRow);
                }
            }

            root.Expand();
            // When every instance falls under one top-level group, that group is expanded as well.
            if (root.Nodes.Count == 1)
                root.Nodes[0].Expand();
            bidBrowser.treeView.SelectedNode = root;
            if (bidBrowser.SortTreeView)
                bidBrowser._dataTable.DefaultView.Sort = string.Empty;
        }

        private TreeNode GetGroupNode(TreeNode parent, string field, object value)
        {
            // Children are matched on the field name and on the value by Equals, so boxed numbers
            // of the same value reuse one node.
            foreach (TreeNode child in parent.Nodes)
            {
                var tag = child.Tag as TreeViewTag;
                if (tag != null && tag.FieldName == field && Equals(tag.FieldValue, value))
                    return child;
            }
            // A null or empty value is shown under a localized caption, but the tag keeps the real
            // value for matching.
            string text = value == null || string.IsNullOrEmpty(value.ToString())
                ? PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus")
                : value.ToString();
            TreeNode node = parent.Nodes.Add(text);
            node.Tag = new TreeViewTag(field, value, "", System.Drawing.Color.Black);
            if (!bidBrowser._treeRows.ContainsKey(node))
                bidBrowser._treeRows.Add(node, new List<DataRow>());
            return node;
        }

        private TreeNode AddRowNode(TreeNode parent, DataRow row)
        {
            // The text falls back to the row's unique id; when the hidden info column holds an
            // element, it becomes the type mark plus the integer id, for example "SP1;  ID :
            // 12345".
            string text = row[bidBrowser.UNIQUEID].ToString();
            var info = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
            if (info != null && info.Element != null)
            {
                string familyName = "", typeName = "", typeMark = "";
                Space space = null;
                ElementInfoCS.GetFamilyAndTypeInfo(info.Element, ref familyName, ref typeName, ref typeMark, ref space);
                text = typeMark + ";  ID : " + info.Element.Id.IntegerValue;
            }
            TreeNode node = parent.Nodes.Add(text);
            node.Tag = new TreeViewTag(row[bidBrowser.UNIQUEID].ToString(), row[bidBrowser.UNIQUEID].ToString());
            if (!bidBrowser._treeRows.ContainsKey(node))
                bidBrowser._treeRows.Add(node, new List<DataRow>());
            // Clash nodes add their own entries, so a clashing element listed under two instances
            // has a row in each node's list.
            bidBrowser._treeRows[node].Add(row);
            return node;
        }
    }
}
