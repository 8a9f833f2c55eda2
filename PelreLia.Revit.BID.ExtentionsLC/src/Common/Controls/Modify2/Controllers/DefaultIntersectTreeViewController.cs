/*
 * Rebuilds the browser's tree view from its element-relations table. Under a root named after the
 * project, each relation row gets a chain of grouping nodes, then a node for its element, then one
 * child node per related row. All state lives in bidBrowser, whose _treeRows map from tree node to
 * data rows is cleared and refilled here, so bidBrowser must be assigned before UpdateTree runs.
 * Grouping nodes with an equal tag value are reused, so rows with matching grouping values share a
 * branch, while element and related-row nodes are always new.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;


using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    class DefaultIntersectTreeViewController:ITreeViewController
    {
        public BidBrowserModify2 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {
            // Both the map and the nodes are cleared before rebuilding, so no stale node keeps
            // rows; BeginUpdate suspends repainting until EndUpdate after the loop.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            bidBrowser.treeView.BeginUpdate();

            TreeNode root = null;
            // The root label falls back to the localized document caption when there is no active
            // document, no project information, or an empty project name.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
                root = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            else
                root = bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));

            TreeNode parent = root;
            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string id = dr["ElementID"].ToString();
                // When drSel is null, CreateNode returns the root unchanged, and
                // CreateInsatnceNode fails on the null row inside its try and also returns the
                // root, so the related rows land directly under the root.
                DataRow drSel = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, id);

                // Resetting to root on each pass makes every relation row build its path from the
                // top rather than under the previous row's nodes.
                parent = root;
                List<DataRow> drLs = bidBrowser.GetRelatedRows(id, bidBrowser._dataTable);



                // Passing false registers the deepest grouping node in _treeRows with an empty
                // list but keeps drSel off it; the row is recorded on the element node instead.
                parent = this.CreateNode(groupFields, parent, drSel, false);

                parent = this.CreateInsatnceNode(parent, drSel);




                
                if (drLs != null && drLs.Count > 0)
                {
                    foreach (DataRow ndr in drLs)
                    {
                        TreeNode child = null;
                        TreeViewTag Tage = null;

                        // Related rows that carry an element wrapper are labelled with the
                        // instance type name and integer id, so a type name "X" and id 1234 give
                        // "X;  ID : 1234"; the other rows show their unique id.
                        ElementInfoCS ecs = ndr["ZALTEZAElementHid"] as ElementInfoCS;

                        if (ecs != null)
                        {
                            string familyName = "";
                            string type = "";
                            string instanceTypeName = "";
                            Autodesk.Revit.DB.Mechanical.Space space = null;

                            ElementInfoCS.GetFamilyAndTypeInfo(ecs.Element, ref familyName, ref type, ref instanceTypeName, ref space);


                            child = parent.Nodes.Add(instanceTypeName + ";  ID : " + ecs.Element.Id.IntegerValue);


                            Tage = new TreeViewTag(ndr[bidBrowser.UNIQUEID].ToString(), ndr[bidBrowser.UNIQUEID].ToString());
                        }
                        else
                        {
                            child = parent.Nodes.Add(ndr[bidBrowser.UNIQUEID].ToString());


                            Tage = new TreeViewTag(ndr[bidBrowser.UNIQUEID].ToString(), ndr[bidBrowser.UNIQUEID].ToString());
                        }


                        child.Tag = Tage;

                        if (!bidBrowser._treeRows.ContainsKey(child))
                            bidBrowser._treeRows.Add(child, new List<DataRow>());
                        bidBrowser._treeRows[child].Add(ndr);
                    }
                }
            }
            bidBrowser.treeView.EndUpdate();
            // Only the root is expanded, plus its child when it has exactly one, so a lone branch
            // opens without every level being expanded.
            root.Expand();
            if (root.Nodes.Count == 1)
                root.Nodes[0].Expand();
            bidBrowser.treeView.SelectedNode = root;

            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// Walks groupingFields in order and skips names that are not columns of the data table.
        /// For each remaining field it finds or creates a child whose tag value equals the row's
        /// value, then descends into it. It returns the deepest node reached, or parent itself when
        /// dr is null or no field matches a column. Example: fields Level then Category with a row
        /// of L1 and Walls give root, L1, Walls; a second L1 row reuses the L1 node.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true)
        {
            if (dr != null)
            {
                foreach (string gf in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(gf))
                    {
                        object o = dr[gf];

                        TreeNode child = null;
                        foreach (TreeNode node in parent.Nodes)
                        {
                            if (node.Tag is TreeViewTag && o.Equals(((TreeViewTag)(node.Tag)).FieldValue))
                            {
                                child = node;
                                break;
                            }
                        }
                        if (child == null)
                        {
                            TreeViewTag Tage = null;

                            string appearance = "";


                            // A DataRow returns DBNull rather than null for missing values. DBNull
                            // prints as an empty string, so it also gets the localized empty
                            // caption, while the tag keeps the raw value for later matches.
                            if (o == null || string.IsNullOrEmpty(o.ToString()))
                            {
                                child = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));

                                Tage = new TreeViewTag(gf, o, appearance, System.Drawing.Color.Black);
                            }
                            else
                            {
                                if (appearance != "")
                                {
                                    child = parent.Nodes.Add(appearance);

                                    Tage = new TreeViewTag(gf, o, appearance, System.Drawing.Color.Black);
                                }
                                else
                                {
                                    child = parent.Nodes.Add(o.ToString());

                                    Tage = new TreeViewTag(gf, o, appearance, System.Drawing.Color.Black);
                                }


                            }



                            child.Tag = Tage;


                            child.ForeColor = System.Drawing.Color.Black;
                        }

                        parent = child;
                    }
                }

                // Only the deepest node gets a map entry, and the row is added to it only when
                // addToTreeRows is true.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                if (addToTreeRows)
                    bidBrowser._treeRows[parent].Add(dr);
            }




            return parent;
        } 

        /// <summary>
        /// Adds a new node under parent, labelled with the element's instance type name and integer
        /// id, tags it with the row's unique id, records the row on it and returns that node.
        /// Without an element wrapper, or if any step throws, it returns parent unchanged.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                

                ElementInfoCS ecs = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;

                if (ecs != null && ecs.Element!=null)
                {
                    

                    string familyName = "";
                                string type = "";
                                string instanceTypeName = "";
                                Autodesk.Revit.DB.Mechanical.Space space = null;

                                ElementInfoCS.GetFamilyAndTypeInfo(ecs.Element, ref familyName, ref type, ref instanceTypeName, ref space);


                                parent = parent.Nodes.Add(instanceTypeName + ";  ID : " + ecs.Element.Id.IntegerValue);


                                parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());

                                if (!bidBrowser._treeRows.ContainsKey(parent))
                                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                                bidBrowser._treeRows[parent].Add(dr);
                    }
            }
            catch
            {
            }
            return parent;
        }
    }
}
