/*
 * Builds a WinForms tree of interference results in reverse order, grouped by the element that
 * each relation row joins to. For each distinct "JoinsToElementID" in the browser's relation
 * table, UpdateTree nests grouping-field nodes under a root named after the project. It then adds
 * one node for the joined element itself and one child node for each related row. UpdateTree,
 * CreateNode and CreateInsatnceNode all write into the browser's shared _treeRows map, which links
 * each tree node to the data rows it shows. Each call clears the tree and the map and rebuilds
 * both, and bidBrowser must be assigned before any call.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    internal class SprinklerSystemIntersectTreeView_Reverse_Controller : ITreeViewController
    {
        /// <summary>
        /// The browser whose tree view, data table, relation table and _treeRows map are read and
        /// rewritten here; if it is unassigned, the first access in UpdateTree throws.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// groupFields sets the order of the nesting levels; CreateNode skips any name that is not
        /// a column of the browser's data table.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Both the map and the tree are cleared because _treeRows is keyed by TreeNode
            // objects, so entries kept from an earlier build would point at nodes that are no
            // longer in the tree.
            bidBrowser._treeRows.Clear();

            bidBrowser.treeView.Nodes.Clear();
            TreeNode root = null;
            // The root caption falls back to a localized generic caption when the document is
            // missing or its project name is null or empty.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
                && bidBrowser._uidoc.Document.ProjectInformation != null
                && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                root = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                root = bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
            }
            TreeNode current = root;
            // The relation table can list the same joined element once per intersecting element.
            // The set gives each element only one branch, because all of its related rows are
            // fetched at once below; for example, three rows with id "A" produce a single "A"
            // branch.
            HashSet<string> allReadyAddedIds = new HashSet<string>();
            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string id = dr["JoinsToElementID"].ToString();
                if (allReadyAddedIds.Contains(id))
                {
                    continue;
                }
                allReadyAddedIds.Add(id);
                // If no row has this unique id, the result is null. CreateNode then adds nothing
                // and returns root, the indexer in CreateInsatnceNode throws inside its catch, and
                // the related rows land directly under root.
                DataRow drFirstlyParent = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, id);

                // Resetting to root makes each joined element's branch start at the top instead of
                // below the previous branch.
                current = root;
                List<DataRow> list = bidBrowser.GetRelatedRowsInterferenceReverse(id, ref bidBrowser._dataTable);

                // With addToTreeRows false, the joined element's own row is mapped to the instance
                // node added next rather than to the last grouping node; uid lets space and room
                // fields take their name from the relations.
                current = CreateNode(groupFields, current, drFirstlyParent, addToTreeRows: false, uid: id);

                // current becomes the new instance node when the row holds element info; otherwise
                // it stays at the last grouping node, and related rows hang there.
                current = CreateInsatnceNode(current, drFirstlyParent);
                if (list != null && list.Count > 0)
                {
                    foreach (DataRow dataRow in list)
                    {
                        TreeNode treeNode = null;
                        TreeViewTag tag = null;

                        ElementInfoCS grandChild = dataRow["ZALTEZAElementHid"] as ElementInfoCS;

                        if (grandChild != null && grandChild.Element != null)
                        {
                            string familyName = "";
                            string typeName = "";
                            string typeMark = "";
                            Space roomFromElement = null;

                            ElementInfoCS.GetFamilyAndTypeInfo(grandChild.Element, ref familyName, ref typeName, ref typeMark, ref roomFromElement);

                            // The label is the type mark followed by the integer element id, for
                            // example "M1;  ID : 12345".
                            treeNode = current.Nodes.Add(typeMark + ";  ID : " + grandChild.Element.Id.IntegerValue.ToString());
                            tag = new TreeViewTag(dataRow[bidBrowser.UNIQUEID].ToString(), dataRow[bidBrowser.UNIQUEID].ToString());
                        }
                        else
                        {
                            treeNode = current.Nodes.Add(dataRow[bidBrowser.UNIQUEID].ToString());
                            tag = new TreeViewTag(dataRow[bidBrowser.UNIQUEID].ToString(), dataRow[bidBrowser.UNIQUEID].ToString());
                        }
                        treeNode.Tag = tag;
                        if (!bidBrowser._treeRows.ContainsKey(treeNode))
                        {
                            bidBrowser._treeRows.Add(treeNode, new List<DataRow>());
                        }

                        // Each related row is stored under its own leaf node, so selecting that
                        // leaf resolves to exactly that row.
                        bidBrowser._treeRows[treeNode].Add(dataRow);
                    }
                }
            }

            root.Expand();
            // When only one joined element produced a branch, that branch is expanded as well, so
            // its contents show at once.
            if (root.Nodes.Count == 1)
            {
                root.Nodes[0].Expand();
            }
            bidBrowser.treeView.SelectedNode = root;
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = string.Empty;
            }
        }

        /// <summary>
        /// создание нода из датаРоу
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true, string uid = "")
        {
            // A null row adds no nodes and no _treeRows entry; the parent is returned unchanged.
            if (dr != null)
            {
                foreach (string text in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(text))
                    {
                        object obj = dr[text];
                        // Only calls that pass a uid replace space and room fields with the name
                        // of the spatial element found through the relations; if none is found,
                        // the row's own value is kept.
                        if (!string.IsNullOrEmpty(uid))
                        {
                            if (text.Equals("Space Name") || text.Equals("Space Number") || text.Equals("Room Name") || text.Equals("Room Number"))
                            {
                                SpatialElement space = bidBrowser.GetSpatialElementFromReletions(uid);
                                if (space != null)
                                {
                                    obj = space.Name;
                                }
                            }
                        }

                        TreeNode treeNode = null;
                        // An existing sibling whose tag FieldValue equals the value is reused, so
                        // rows that share a value share one group node; for example, two elements
                        // with level "L1" both go under a single "L1" node.
                        foreach (TreeNode treeNode2 in parent.Nodes)
                        {
                            TreeViewTag treeViewTag = treeNode2.Tag as TreeViewTag;
                            if (treeViewTag != null && obj.Equals(treeViewTag.FieldValue))
                            {
                                treeNode = treeNode2;
                                break;
                            }
                        }
                        if (treeNode == null)
                        {
                            TreeViewTag tag = null;

                            string contextMenu = "";
                            System.Drawing.Color color = System.Drawing.Color.Black;

                            // Null or empty values get the localized empty caption, but the tag
                            // keeps the raw value, so later rows with the same empty value match
                            // this node in the search above.
                            if (obj == null || string.IsNullOrEmpty(obj.ToString()))
                            {
                                treeNode = parent.Nodes.Add(PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(text, obj, contextMenu, color);
                            }
                            else
                            if (contextMenu != "")
                            {
                                treeNode = parent.Nodes.Add(contextMenu);
                                tag = new TreeViewTag(text, obj, contextMenu, color);
                            }
                            else
                            {
                                treeNode = parent.Nodes.Add(obj.ToString());
                                tag = new TreeViewTag(text, obj, contextMenu, color);
                            }
                            treeNode.Tag = tag;
                            treeNode.ForeColor = color;
                        }
                        // The next grouping field nests beneath this node.
                        parent = treeNode;
                    }
                }
                // The deepest node gets a map entry even when addToTreeRows is false, so it may
                // map to an empty list.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                if (addToTreeRows)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }

        /// <summary>
        /// Adds one node for the element held in the row, labelled with its type mark and id,
        /// tagged with the row's unique id and mapped to that row. It returns the new node, or the
        /// given parent when the element info is missing or any exception is raised.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS myElementInfoCS = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;

                if (myElementInfoCS != null && myElementInfoCS.Element != null)
                {
                    string familyName = "";
                    string typeName = "";
                    string typeMark = "";
                    Space roomFromElement = null;

                    ElementInfoCS.GetFamilyAndTypeInfo(myElementInfoCS.Element, ref familyName, ref typeName, ref typeMark, ref roomFromElement);

                    parent = parent.Nodes.Add(typeMark + ";  ID : " + myElementInfoCS.Element.Id.IntegerValue.ToString());
                    parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());

                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch
            { }
            return parent;
        }
    }
}
