/*
 * Rebuilds the opening browser's WinForms tree from the browser's data tables, and records which
 * data rows belong to which node in the browser's _treeRows map. UpdateTree walks each
 * ElementRelations row and looks up its row in the main table. It nests group nodes through
 * FindCreteChangeRow and NewMethod, then adds an opening node and one child node per linked row
 * beneath it. Rows flagged IS_VIRTUAL_ROW get a "New Opening" node tagged with their OpeningInfo
 * instead of an element-based opening node. SetImages is a separate recursive pass that marks
 * grouping nodes with an image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using Autodesk.Revit.DB.Mechanical;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Tree controller that reads and writes the tree, tables and row map owned by the
    /// BidBrowserModify2 held in bidBrowser, so that field must be set before UpdateTree runs.
    /// </summary>
    public class OpeningsTreeView : OpeningsTreeViewInvisbleGroupingFields , ITreeViewController
    {
        public OpeningsProjectInfoPersistence _openingsPersistance;

        /// <summary>
        /// Owning browser; its treeView, _dataTable, ElementRelations, AdditionalInfo and _treeRows
        /// are all read or rewritten here.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Column name holding a row's unique id; node tags for openings and linked rows store this
        /// column's value.
        /// </summary>
        public static string UNIQUEID = "UNIQUE_ID";
        
        /// <summary>
        /// Clears and repopulates the whole tree, so any previous nodes and their _treeRows entries
        /// are discarded on each call; a null groupFields list means no field grouping.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Works on a copy so removing the change-type and OpeningUID fields does not alter the
            // caller's list.
            List<string> gFields = new List<string>();
            if (groupFields != null)
            {
                gFields.AddRange(groupFields);
            }
            gFields.Remove(PelreLia.Revit.BID.ExtentionsLC.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            gFields.Remove("OpeningUID");

            // Ends any pending update before starting a new one, so the single EndUpdate after the
            // loop resumes drawing.
            this.bidBrowser.treeView.EndUpdate();
            this.bidBrowser.treeView.BeginUpdate();
            // _treeRows is keyed by TreeNode, so it is cleared together with the nodes to leave no
            // keys pointing at removed nodes.
            this.bidBrowser._treeRows.Clear();
            this.bidBrowser.treeView.Nodes.Clear();

            TreeNode rootNode = null;
            // Captions the root with the project name when a document with a non-empty name is
            // open, otherwise with the localized document caption.
            if ((bidBrowser._uidoc != null) && (bidBrowser._uidoc.Document != null) && (bidBrowser._uidoc.Document.ProjectInformation != null) && (false == String.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name)))
            {
                rootNode = this.bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = this.bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }
            TreeNode parentGroupNode = rootNode;
            // Each relation row produces one opening branch; parentGroupNode is reset to the root
            // per row so branches do not nest inside each other.
            foreach (DataRow dataRow in bidBrowser.ElementRelations.Rows)
            {
                string rowID = dataRow["ElementID"].ToString();

                DataRow drUniqueID = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, rowID);

                parentGroupNode = rootNode;

                List<DataRow> linkedRows = bidBrowser.GetRelatedRows(rowID, bidBrowser._dataTable);
                bool isVirtualRow = false;
                // A missing column or a non-boolean value throws here, and the row is then treated
                // as non-virtual.
                try
                {
                    isVirtualRow = (Boolean)drUniqueID["IS_VIRTUAL_ROW"];
                }
                catch { }

                // When additional info exists for the row, FindCreteChangeRow supplies the first
                // grouping level, which the field grouping below then extends.
                DataRow drAditionalInfo = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, rowID);
                if (drAditionalInfo != null)
                {
                    parentGroupNode = bidBrowser.FindCreteChangeRow(parentGroupNode, drAditionalInfo, base.InvisibleGroupingFields);
                }

                // In both branches, and in the non-virtual case below, NewMethod receives true. It
                // therefore only guarantees a _treeRows entry for the group node, and the row
                // itself is attached to the leaf nodes created afterwards.
                if (isVirtualRow)
                {
                    try
                    {
                        DataRow drAddtionalInfo = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, rowID);
                        if (drAddtionalInfo != null)
                        {
                            object openingInfo = drAddtionalInfo["OpeningInfo"];
                        }
                    }
                    catch { }
                    // A virtual row with linked rows is grouped through a detached copy of its row
                    // rather than the row itself.
                    if (linkedRows != null && linkedRows.Count > 0)
                    {
                        DataRow drUniqueID1= CopyDataRow(drUniqueID);
                        parentGroupNode = NewMethod(gFields, parentGroupNode, drUniqueID1, isVirtualRow);
                        
                    }
                    else
                    {
                       parentGroupNode = NewMethod(gFields, parentGroupNode, drUniqueID, isVirtualRow);
                    }
                }
                else
                {
                    parentGroupNode = NewMethod(gFields, parentGroupNode, drUniqueID, true);
                }

                // Non-virtual rows get an "Opening" node from CreateOpeningNode; if the row has no
                // element, parentGroupNode stays the group node.
                if (isVirtualRow == false)
                {
                    parentGroupNode = CreateOpeningNode(parentGroupNode, drUniqueID);
                }
                else
                {
                    // Virtual rows get a "New Opening" node whose tag has type "new", a fresh GUID
                    // and the OpeningInfo object from the additional info row.
                    parentGroupNode = parentGroupNode.Nodes.Add("New Opening");
                    string type = "new";
                    TreeViewTag tag = new TreeViewTag(type, Guid.NewGuid().ToString(), "New Opening");
                    // The lookup uses the browser's own UNIQUEID column name, not this class's
                    // static field.
                    var aditionalInfoRow = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, drUniqueID[bidBrowser.UNIQUEID].ToString());
                    tag.OpeningInf = aditionalInfoRow["OpeningInfo"] as OpeningInfo;
                    parentGroupNode.Tag = tag;
                }

                // Adds a child under the "New Opening" node captioned "Family: Type" from the
                // element, and maps it to the row so selecting it finds the data.
                if (isVirtualRow)
                {
                    try
                    {
                        String familyName = "";
                        String typeName = "";
                        try
                        {                        
                            ElementInfoCS ei = drUniqueID[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (ei != null && ei.Element != null)
                            {
                                string displayName = "";
                                Space space = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(ei.Element, ref familyName, ref typeName, ref displayName, ref space);
                            }
                        }
                        catch { }  
                        // The fallback caption stays only when both names are blank. For example,
                        // family "Door" and type "" still yield "Door: ".
                        string textHeader = "Opening from xml";
                        if (!String.IsNullOrWhiteSpace( familyName)|| !String.IsNullOrWhiteSpace(typeName))
                        {
                            textHeader = familyName +": "+ typeName;
                        }
                        TreeNode openingNode3 = parentGroupNode.Nodes.Add(textHeader);
                        if (!bidBrowser._treeRows.ContainsKey(openingNode3))
                        {
                            bidBrowser._treeRows.Add(openingNode3, new List<DataRow>());
                        }
                        bidBrowser._treeRows[openingNode3].Add(drUniqueID);
                    }
                    catch { }  
                }

                // Linked rows are added as children of the node just created: the "Opening" node
                // for real rows, or "New Opening" for virtual ones.
                if (linkedRows != null && linkedRows.Count > 0)
                {
                    foreach (var insertNode in linkedRows)
                    {
                            var instertIF = insertNode;
                            TreeNode vinsertIF = null;
                            TreeViewTag vtag = null;
                            ElementInfoCS eiC = instertIF["ZALTEZAElementHid"] as ElementInfoCS;
                            if (eiC != null)
                            {
                                String family = "";
                                String type = "";
                                String display = "";
                                Space space = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(eiC.Element, ref family, ref type, ref display, ref space);
                                // The element's display name becomes the caption; rows without
                                // element info fall back to their unique id text.
                                vinsertIF = parentGroupNode.Nodes.Add(display);
                                vtag = new TreeViewTag("ahaaa", instertIF[UNIQUEID].ToString(),null);
                            }
                            else
                            {
                                vinsertIF = parentGroupNode.Nodes.Add(instertIF[UNIQUEID].ToString());
                                vtag = new TreeViewTag("ahaaa", instertIF[UNIQUEID].ToString(), null);
                            }
                            vinsertIF.Tag =vtag;
                            if (!bidBrowser._treeRows.ContainsKey(vinsertIF))
                            {
                                bidBrowser._treeRows.Add(vinsertIF, new List<DataRow>());
                            }

                            bidBrowser._treeRows[vinsertIF].Add(instertIF);
                       
                    }
                }
            }

            // Expands the root, and also its only child when there is exactly one, so a single
            // group is shown open.
            rootNode.Expand();
            if (rootNode.Nodes.Count == 1)
            {
                rootNode.Nodes[0].Expand();
            }

            bidBrowser.treeView.SelectedNode = rootNode;

            // Refresh the whole tree 
            bidBrowser.treeView.EndUpdate();
            // Clears the sort on the main table's default view only when the browser's
            // SortTreeView flag is set.
            if (bidBrowser.SortTreeView)
            {
                 bidBrowser._dataTable.DefaultView.Sort = "";
            }

            // Commits pending edits in both tables so every row's state becomes Unchanged after
            // the rebuild.
            bidBrowser.AdditionalInfo.AcceptChanges();
            bidBrowser.ElementRelations.AcceptChanges();
            bidBrowser.Refresh();
            bidBrowser.treeView.Refresh();

            // Runs last, after the tree and browser have been refreshed, so the grid selection
            // reflects the rebuilt data.
            bidBrowser.SelectFirstCellOfGrid();
        }

        /// <summary>
        /// Builds a row with the same schema and values from the source table's NewRow; the copy is
        /// never added to the table's Rows, so it stays detached.
        /// </summary>
        private DataRow CopyDataRow(DataRow drOrg)
        {
            DataRow drCopy = drOrg.Table.NewRow();
            drCopy.ItemArray = drOrg.ItemArray;
            return drCopy;
        }

        /// <summary>
        /// Walks groupingFields in order, descending one level per field present in _dataTable, and
        /// reuses a child node when its tag's FieldValue equals the row's value. For example, with
        /// fields ["Level","Category"] and values "L1" and "Walls", it returns the "Walls" node
        /// under "L1", creating either node if absent. Fields not in the table are skipped, and a
        /// null row returns parent unchanged.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, DataRow dr, bool isVirtualRow = false)
        {
            if (dr != null)
            {

                foreach (string gField in groupingFields)
                {

                    if (bidBrowser._dataTable.Columns.Contains(gField))
                    {
                        object fieldValue = dr[gField];

                        TreeNode fieldGroupNode = null;

                        // Find nodes
                        foreach (TreeNode node in parent.Nodes)
                        {
                            // The match compares only the stored value, not the field name, so the
                            // first child whose tag holds an equal value is taken.
                            TreeViewTag tag = node.Tag as TreeViewTag;
                            if (tag != null && fieldValue.Equals(tag.FieldValue))
                            {
                                String caption = "";
                                // Reused change-type nodes get their tag caption refreshed from
                                // the current enum name.
                                if ((dr[gField] != null) && (dr[gField] is ElementChangeType))
                                {
                                    caption = ElementChangeTypeUtils.GetName((ElementChangeType)dr[gField]);
                                    tag.Caption = caption;
                                    node.Tag = tag;
                                }
                                fieldGroupNode = node;
                                break;
                            }
                        }

                        // Add new node
                        if (fieldGroupNode == null)
                        {
                            TreeViewTag tag = null;

                            string changeTypeString = "";
                            Color changeTypeColor = Color.Black;
                            // Values that are not ElementChangeType throw on the cast, leaving an
                            // empty name and black text.
                            try
                            {
                                ElementChangeType changeType = (ElementChangeType)dr[gField];
                                changeTypeString = ElementChangeTypeUtils.GetName(changeType);
                                changeTypeColor = ElementChangeTypeUtils.GetColor(changeType);
                            }
                            catch { }

                            // A DBNull cell converts to an empty string, so missing values are
                            // grouped under the localized empty caption.
                            if ((fieldValue == null) || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                fieldGroupNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(gField, fieldValue, changeTypeString, changeTypeColor);
                            }
                            else if (changeTypeString != "")
                            {
                                fieldGroupNode = parent.Nodes.Add(changeTypeString);
                                tag = new TreeViewTag(gField, fieldValue, changeTypeString, changeTypeColor);
                            }
                            else if (!InvisibleGroupingFields.Contains(gField))
                            {
                                // Visible fields use the raw value's text as the caption.
                                fieldGroupNode = parent.Nodes.Add(fieldValue.ToString());
                                tag = new TreeViewTag(gField, fieldValue, changeTypeString, changeTypeColor);
                            }
                            else
                            {
                                string familyName = string.Empty;
                                string typeName = string.Empty;
                                string displayName = string.Empty;
                                Space space = null;


                                ElementChangeType ct = ElementChangeType.None;
                                bool isEt = false;
                                try
                                {
                                    ct = (ElementChangeType)dr[gField];
                                    isEt = true;
                                }
                                catch { }
                                // For invisible fields holding a change type, only New creates a
                                // node; its tag gets a random GUID as value, so later rows never
                                // match it and each new opening gets its own node.
                                if (isEt)
                                {
                                    switch (ct)
                                    {
                                        case ElementChangeType.None:
                                            break;

                                        case ElementChangeType.Existing:
                                            break;

                                        case ElementChangeType.New:
                                            fieldGroupNode = parent.Nodes.Add("New Opening");
                                            tag = new TreeViewTag(gField, Guid.NewGuid().ToString(), "New Opening", changeTypeColor);
                                            break;

                                        case ElementChangeType.Deleted:
                                            break;

                                        case ElementChangeType.Modified:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Invisible fields that are not change types are captioned
                                    // with the element's display name, or "New Window Opening"
                                    // when the row has no element info.
                                    ElementInfoCS ec = dr["ZALTEZAElementHid"] as ElementInfoCS;

                                    if (ec != null)
                                    {
                                        ElementInfoCS.GetFamilyAndTypeInfo(ec.Element, ref familyName, ref typeName, ref displayName, ref space);

                                        fieldGroupNode = parent.Nodes.Add(displayName);
                                        tag = new TreeViewTag(gField, fieldValue, changeTypeString, changeTypeColor);
                                    }
                                    else
                                    {
                                        fieldGroupNode = parent.Nodes.Add("New Window Opening");
                                        tag = new TreeViewTag(gField, fieldValue, changeTypeString, changeTypeColor);
                                    }
                                }
                            }

                            fieldGroupNode.Tag = tag;
                            fieldGroupNode.ForeColor = changeTypeColor;
                        }

                        parent = fieldGroupNode;
                    }
                }
                // Every returned leaf group node gets a _treeRows entry, even when no row is added
                // to it.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                
                // Only non-virtual calls attach the row to the deepest group node.
                if (!isVirtualRow)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
                  
                
            }
            return parent;
        }

        /// <summary>
        /// Adds a child captioned with the element's display name, tags it with the row's unique id
        /// and maps it to the row. If the element info is missing or a lookup throws, the original
        /// parent is returned.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS eic = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (eic != null && eic.Element != null)
                {
                    String family = "";
                    String type = "";
                    String display = "";
                    Space space = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(eic.Element, ref family, ref type, ref display, ref space);
                    {
                        parent = parent.Nodes.Add(display);
                        parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID],null);
                        if (!bidBrowser._treeRows.ContainsKey(parent))
                        {
                            bidBrowser._treeRows.Add(parent, new List<DataRow>());
                        }
                        bidBrowser._treeRows[parent].Add(dr);
                    }
                }
            }
            catch { }
            return parent;
        }

        /// <summary>
        /// Creates an "Opening" node plus a display-name child under it, both tagged with the row's
        /// unique id. Only the child is mapped to the row in _treeRows. The "Opening" node is
        /// returned, so callers hang further children beside the display-name node. With no
        /// element, or when the column lookup throws, the parent is returned unchanged.
        /// </summary>
        private TreeNode CreateOpeningNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS eic = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (eic != null && eic.Element != null)
                {
                    parent = parent.Nodes.Add("Opening");
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    try
                    {
                        ElementInfoCS ei = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (ei != null && ei.Element != null)
                        {
                            String familyName = "";
                            String typeName = "";
                            string displayName = "";
                            Space space = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(ei.Element, ref familyName, ref typeName, ref displayName, ref space);
                            TreeNode openingNode3 = parent.Nodes.Add(displayName);
                            openingNode3.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID],null);
                            if (!bidBrowser._treeRows.ContainsKey(openingNode3))
                            {
                                bidBrowser._treeRows.Add(openingNode3, new List<DataRow>());
                            }
                            bidBrowser._treeRows[openingNode3].Add(dr);
                        }
                    }
                    catch { }  
                }
            }
            catch { }
            return parent;
        }

        /// <summary>
        /// Recurses into children before handling the node itself, so every descendant is visited.
        /// Nodes whose tag field name is one of groupFields get image index 1 for both normal and
        /// selected states, and all other nodes keep their images.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {

            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                TreeViewTag tag = rootNode.Tag as TreeViewTag;
                if (groupFields.Contains(tag.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;
                }
            }

        }
    }

}
