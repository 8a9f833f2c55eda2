/*
 * Rebuilds the browser's tree of openings from its data table. The tree has a root named after the
 * project, one level per distinct change type and, beneath it, one level per opening identifier.
 * Each row of the table's default view is walked down these levels, creating any missing nodes.
 * The leaf it reaches is mapped to its rows in the browser's _treeRows dictionary, which links a
 * node back to the rows behind it. The levels come from the list set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers
{
    class OpeningsTreeViewController : ITreeViewController
    {
        List<string> groupingFileds;
        public BidBrowser3 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {
            // The row map and the nodes are both cleared first, so the map never holds nodes from
            // an earlier tree.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            // BeginUpdate and EndUpdate keep the control from repainting for each added node.
            bidBrowser.treeView.BeginUpdate();
            System.Windows.Forms.TreeNode root = null;
            // Falls back to a localized caption when there is no document or the project name is
            // empty.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            { root = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name); }
            else
            { root = bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument")); }

            if (bidBrowser.SortTreeView)
            {
                try
                {
                    // Sorting by the browser's group fields is attempted only when SortTreeView is
                    // set. A failure to build or apply the sort string is ignored, and the view
                    // keeps its current order.
                    bidBrowser._dataTable.DefaultView.Sort = Utilities.DataSetUtilities.GetSortString4DataView(bidBrowser._groupFields);
                }
                catch
                {
                }
            }

            foreach (System.Data.DataRowView dataRowView in bidBrowser._dataTable.DefaultView)
            {
                System.Data.DataRow dataRow = dataRowView.Row;
                System.Windows.Forms.TreeNode node = root;
                foreach (var groupFiled in groupingFileds)
                {
                    // A grouping field that is absent from the table adds no level, so its rows
                    // attach one level higher.
                    if (bidBrowser._dataTable.Columns.Contains(groupFiled))
                    {
                        var titleValue = dataRow[groupFiled];
                        System.Windows.Forms.TreeNode findNodedes = null;
                        foreach (System.Windows.Forms.TreeNode n in node.Nodes)
                        {
                            var tag = n.Tag as Classes.TreeViewTag;
                            // Child nodes are matched by the raw cell value stored in the tag, not
                            // by the caption, so equal text of different types makes separate
                            // nodes.
                            if (titleValue.Equals(tag.FieldValue))
                            {
                                string caption = "";
                                // When the value is a change type, the caption in the existing
                                // node's tag is refreshed with the current name.
                                if (dataRow[groupFiled] is ElementChangeType)
                                {
                                    caption = ElementChangeTypeUtils.GetName((ElementChangeType)dataRow[groupFiled]);
                                    tag.Caption = caption;
                                    n.Tag = tag;
                                }
                                findNodedes = n;
                                break;
                            }
                        }
                        if (findNodedes == null)
                        {
                            string nodeName = "";
                            System.Drawing.Color groupFiledColor = System.Drawing.Color.Black;
                            try
                            {
                                // This cast throws for values that are not an ElementChangeType,
                                // such as the opening identifier; the catch leaves the name empty
                                // and the text black.
                                ElementChangeType changeType = (ElementChangeType)dataRow[groupFiled];
                                nodeName = ElementChangeTypeUtils.GetName(changeType);
                                groupFiledColor = ElementChangeTypeUtils.GetColor(changeType);
                            }
                            catch
                            {
                            }
                            // Empty values share one node with a localized caption. Change types
                            // show their name, and any other value shows its text.
                            if (titleValue == null || string.IsNullOrEmpty(titleValue.ToString()))
                            {
                                findNodedes = node.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else if (nodeName != "")
                            {
                                findNodedes = node.Nodes.Add(nodeName);
                            }
                            else
                            {
                                findNodedes = node.Nodes.Add(titleValue.ToString());
                            }
                            findNodedes.Tag = new Classes.TreeViewTag(groupFiled, titleValue, nodeName, groupFiledColor);
                            findNodedes.ForeColor = groupFiledColor;
                        }
                        node = findNodedes;
                    }
                }
                // For example, rows (X, A), (X, A) and (X, B) give root > X > A holding two rows
                // and root > X > B holding one.
                if (!bidBrowser._treeRows.ContainsKey(node))
                {
                    bidBrowser._treeRows.Add(node, new List<System.Data.DataRow>());
                }
                bidBrowser._treeRows[node].Add(dataRow);
            }
            bidBrowser.treeView.EndUpdate();
            root.Expand();
            bidBrowser.treeView.SelectedNode = root;
            if (bidBrowser.SortTreeView)
            {
                // The sort is cleared again so the view returns to an unsorted order for other
                // users of the table.
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// Fixes the tree levels: first the change-type field, then "OpeningUID".
        /// </summary>
        public OpeningsTreeViewController()
        {
            List<string> groupingFileds = new List<string>();
            groupingFileds.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            groupingFileds.Add("OpeningUID");
            this.groupingFileds = groupingFileds;
        }
    }
}
