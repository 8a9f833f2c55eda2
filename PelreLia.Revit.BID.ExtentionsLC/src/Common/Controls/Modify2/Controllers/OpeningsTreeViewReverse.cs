/*
 * Builds a Windows Forms tree that groups openings under the Revit elements they join to. It reads
 * three tables held by the browser control: the element relations, the data table and the
 * additional-info table. UpdateTree drives the whole build: it clears the tree and the
 * node-to-rows map, then collects the distinct JoinsToElementID values and finds the host row for
 * each. For each host it groups the related rows under change nodes obtained from the browser,
 * lays out the host's grouping path with NewMethod, and hangs opening nodes from that path's leaf.
 * Every node that stands for data is entered into the browser's _treeRows map with its rows, and
 * bidBrowser must be set before any call.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB.Mechanical;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Tree controller grouping by the joined-to side of each relation (JoinsToElementID) rather
    /// than the joining side; the InvisibleGroupingFields list it uses is inherited from the base
    /// class.
    /// </summary>
    public class OpeningsTreeViewReverse : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        /// <summary>
        /// Browser control that this controller fills: its treeView, _dataTable, ElementRelations,
        /// AdditionalInfo and _treeRows are read and written directly, so it must be assigned
        /// before any method here runs, or member access throws a NullReferenceException.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Column name of the element unique ID in the data table; this class uses it to look up
        /// host rows and to build tags, while UpdateTree reads related rows through the browser's
        /// own UNIQUEID member.
        /// </summary>
        public static string UNIQUEID = "UNIQUE_ID";
        #region ITreeViewController Members

        /// <summary>
        /// Does nothing; the tree is built only from tables that bidBrowser already holds when
        /// UpdateTree runs, so neither argument is read.
        /// </summary>
        public void InitOpenings(Autodesk.Revit.DB.Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            
        }


        /// <summary>
        /// Rebuilds the tree from scratch on every call; groupFields may be null, and the caller's
        /// list is never modified.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Works on a copy so that the removals below leave the caller's list untouched.
            List<string> newGroupFields = new List<string>();
            if (groupFields != null)
            {
                newGroupFields.AddRange(groupFields);
            }
            // The change type is shown by the change nodes and OpeningUID is kept out of the host
            // path, so both are dropped; List.Remove drops only the first occurrence of each name.
            newGroupFields.Remove(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            newGroupFields.Remove("OpeningUID");
            newGroupFields.AddRange(InvisibleGroupingFields);
            // Repainting is suspended until the matching EndUpdate near the end, so the many node
            // insertions repaint only once.
            this.bidBrowser.treeView.BeginUpdate();

            // The node-to-rows map is cleared together with the nodes because its keys are the
            // TreeNode objects that are being discarded.
            this.bidBrowser._treeRows.Clear();
            this.bidBrowser.treeView.Nodes.Clear();
            TreeNode _rootNode = null;
            // The root caption is the project name when a document with a non-empty project name
            // is open; otherwise a localized generic caption is used.
            if (this.bidBrowser._uidoc != null && this.bidBrowser._uidoc.Document != null && this.bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(this.bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                _rootNode = this.bidBrowser.treeView.Nodes.Add(this.bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                _rootNode = this.bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
            }

            TreeNode paterNode = _rootNode;
            // we need to have a list of differenet guid values
            List<string> allrelatedUIDs = this.GetUniqueReletedToValues();
            // Each distinct joined-to ID becomes one host; for example, relations A→H1, B→H1 and
            // C→H2 give the hosts H1 and H2.
            foreach (string allrelatedUID in allrelatedUIDs)
            {
                string UniqueId = allrelatedUID;
                // Host row; it is null when the data table has no row with this ID, in which case
                // NewMethod returns the change node unchanged and the element lookups below throw
                // and are swallowed.
                DataRow T = GetDataRowUniqueID(ref this.bidBrowser._dataTable, UniqueId);
                // Resets to the root for each host, so change nodes are looked up again from the
                // root every time.
                paterNode = _rootNode;

                // WE GROUP WITH THIS PARENT
                List<string> ClearReletedUIDs = new List<string>();
                ClearReletedUIDs.AddRange(newGroupFields);
                // Host path fields are the caller's fields minus the two removed above and minus
                // every invisible field; for example, [Level, Category, OpeningUID] gives [Level,
                // Category] when neither is invisible.
                ClearReletedUIDs.RemoveAll(x => InvisibleGroupingFields.Contains(x));

                // Rows of the joining elements whose relations point at this host; a repeated
                // relation row yields the same data row twice.
                List<DataRow> visibled = GetRelatedRowsFormJoinsTo(UniqueId, ref this.bidBrowser._dataTable);
                // FILTERED
                List<TreeNode> foundNodes = new List<TreeNode>();
                if (visibled != null && visibled.Count > 0)
                {
                    foreach (DataRow visibledRow in visibled)
                    {
                        // Each related row's change information is looked up in AdditionalInfo by
                        // its unique ID and turned by the browser into a change node under the
                        // root.
                        DataRow changeInfoRow = this.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(this.bidBrowser.AdditionalInfo, visibledRow[bidBrowser.UNIQUEID].ToString());
                        TreeNode chengedNode = this.bidBrowser.FindCreteChangeRow(paterNode, changeInfoRow, InvisibleGroupingFields);
                        // Change nodes are de-duplicated by their text, so two rows that resolve
                        // to nodes with the same caption are processed once, through the first
                        // node seen.
                        if (!foundNodes.Any(x => x.Text == chengedNode.Text))
                        {
                            foundNodes.Add(chengedNode);
                        }
                    }
                }
                foreach (TreeNode node in foundNodes)
                {
                    paterNode = node;
                    // Builds the host's grouping path under the change node; passing true
                    // registers the leaf in _treeRows without adding T to its row list.
                    paterNode = NewMethod(ClearReletedUIDs, paterNode, UniqueId, T, true);

                    // Every related row is tested again against this change node, so a row only
                    // lands under the node whose tag value matches its own change type.
                    if (visibled != null && visibled.Count > 0)
                    {
                        foreach (DataRow orow in visibled)
                        {
                            bool IsVirtualRow = false;
                            try
                            {
                                // A row that lacks the column, or holds DBNull or a non-bool
                                // value, fails the cast and counts as a real row.
                                IsVirtualRow = ((bool)orow["IS_VIRTUAL_ROW"]);
                            }
                            catch
                            {
                            }
                            // The grouping leaf under the current change node; opening nodes hang from it.
                            TreeNode groupingLeafNode = paterNode;

                            // The related row's additional-info row supplies the change type value
                            // that is compared with the change node's tag.
                            DataRow relRow = this.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(this.bidBrowser.AdditionalInfo, orow[bidBrowser.UNIQUEID].ToString());

                            string fname = GlobalParametersOpenings.ChangeTypeOpeningFiledName;
                            object valueName = relRow[fname];
                            TreeNode foundsNode = null;
                            // Only the current change node is compared; a row whose change value
                            // differs is skipped in this pass and handled when its own change node
                            // comes up in the outer loop.
                            TreeViewTag tag = node.Tag as TreeViewTag;
                            if (tag != null && valueName.Equals(tag.FieldValue))
                            {
                                foundsNode = node;
                            }
                            if (foundsNode != null)
                            {
                                if (!IsVirtualRow)
                                {
                                    // A real row gets an "Opening" node whose children stand for
                                    // the host element and the related element.
                                    CreateOpeningNode(groupingLeafNode, orow, T);
                                }
                                else
                                {
                                    // A virtual row gets its own "New Opening" node; its tag value
                                    // is a fresh GUID and therefore equals no field value.
                                    TreeNode newOpeningNodes = groupingLeafNode.Nodes.Add("New Opening");
                                    newOpeningNodes.Tag = new TreeViewTag("new", System.Guid.NewGuid().ToString(), "New Opening");
                                    // ADD ELEMENTS
                                    try
                                    {
                                        // The host child is titled from the host element and
                                        // mapped to the host row T, so it has an entry in the
                                        // node-to-rows map.
                                        ElementInfoCS elementInfo = T[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                                        if (elementInfo != null && elementInfo.Element != null)
                                        {
                                            string familyName = "";
                                            string typeName = "";
                                            string elementTitle = "";
                                            Autodesk.Revit.DB.Mechanical.Space spaces = null;
                                            ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref familyName, ref typeName, ref elementTitle, ref spaces);
                                            TreeNode childNode = newOpeningNodes.Nodes.Add(elementTitle);
                                            childNode.Tag = new TreeViewTag("ahaaa", T[UNIQUEID], null);
                                            if (!bidBrowser._treeRows.ContainsKey(childNode))
                                            {
                                                bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                                            }
                                            bidBrowser._treeRows[childNode].Add(T);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // END ADD ELEMENT
                                    try
                                    {
                                        string familyName = "";
                                        string typeName = "";
                                        try
                                        {
                                            ElementInfoCS elementInfoParent = T[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                                            if (elementInfoParent != null && elementInfoParent.Element != null)
                                            {
                                                string familyNameParent = "";
                                                Autodesk.Revit.DB.Mechanical.Space spacesParent = null;
                                                ElementInfoCS.GetFamilyAndTypeInfo(elementInfoParent.Element, ref familyName, ref typeName, ref familyNameParent, ref spacesParent);
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        // This second child stands for the virtual related row
                                        // itself and is mapped to orow; it has no tag, so
                                        // SetImages leaves its image alone.
                                        TreeNode openingTitle = newOpeningNodes.Nodes.Add("Opening form Xml");

                                        if (!this.bidBrowser._treeRows.ContainsKey(openingTitle))
                                        {
                                            this.bidBrowser._treeRows.Add(openingTitle, new List<DataRow>());
                                        }
                                        this.bidBrowser._treeRows[openingTitle].Add(orow);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Only the root is expanded; all deeper levels stay collapsed.
            _rootNode.Expand();

            // Gives image 1 to nodes built for invisible fields, walking the whole tree once.
            SetImages(_rootNode, InvisibleGroupingFields);

            // The root is selected while updates are still suspended, after all nodes are in
            // place.
            this.bidBrowser.treeView.SelectedNode = _rootNode;
            this.bidBrowser.treeView.EndUpdate();
            if (this.bidBrowser.SortTreeView)
            {
                // An empty sort string makes the data table's default view return rows in table
                // order.
                this.bidBrowser._dataTable.DefaultView.Sort = "";
            }
            this.bidBrowser.Refresh();
            this.bidBrowser.treeView.Refresh();
            // The grid is moved to its first cell after both refreshes have run.
            this.bidBrowser.SelectFirstCellOfGrid();
        }

        /// <summary>
        /// Hangs an "Opening" node under parent for the host row dr, with up to two children: one
        /// titled from the host element and mapped to dr, and one titled from the related row's
        /// element and mapped to relatedRow. Nothing is added when dr has no element info,
        /// including when dr is null. Exceptions are swallowed, so a failure partway through keeps
        /// whatever nodes were already added.
        /// </summary>
        private  void CreateOpeningNode(TreeNode parent,  System.Data.DataRow relatedRow, DataRow dr)
        {
            try
            {
                ElementInfoCS elementInfo = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (elementInfo != null && elementInfo.Element != null)
                {
                    // parent is reassigned to the new "Opening" node, so both children hang from
                    // it and not from the grouping leaf.
                    parent = parent.Nodes.Add("Opening");
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);


                    try // host info
                    {
                        elementInfo = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elementInfo != null && elementInfo.Element != null)
                        {
                            string familyName = "";
                            string typeName = "";
                            string elementTitle = "";
                            Autodesk.Revit.DB.Mechanical.Space spaces = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref familyName, ref typeName, ref elementTitle, ref spaces);

                            TreeNode childNode = parent.Nodes.Add(elementTitle);
                            childNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                            if (!this.bidBrowser._treeRows.ContainsKey(childNode))
                            {
                                this.bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                            }
                            this.bidBrowser._treeRows[childNode].Add(dr);
                        }
                    }
                    catch
                    {
                    }
                    // relRow info
                    try
                    {
                        // The related row may have no element info; in that case only the host
                        // child exists.
                        elementInfo = relatedRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elementInfo != null && elementInfo.Element != null)
                        {
                            string familyName = "";
                            string typeName = "";
                            string elementTitle = "";
                            Autodesk.Revit.DB.Mechanical.Space spaces = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref familyName, ref typeName, ref elementTitle, ref spaces);

                            TreeNode childNode = parent.Nodes.Add(elementTitle);
                            // The tag carries the host's unique ID, not the related row's, while
                            // the node's row list holds relatedRow.
                            childNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                            if (!this.bidBrowser._treeRows.ContainsKey(childNode))
                            {
                                this.bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                            }
                            this.bidBrowser._treeRows[childNode].Add(relatedRow);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

      
        /// <summary>
        /// Finds or creates, under parent, the child node for dr's change type value and returns
        /// it. It returns parent itself when dr is null or the data table has no change-type
        /// column. Matching uses Equals against each child's tag FieldValue, so a boxed enum
        /// matches only an enum value of the same type and value.
        /// </summary>
        private  TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr)
        {
            if (dr != null)
            {
                string fieldName = GlobalParametersOpenings.ChangeTypeOpeningFiledName;
                // The column check is made on the browser's data table, while the value is read
                // from dr.
                if (!this.bidBrowser._dataTable.Columns.Contains(fieldName))
                {
                    return parent;
                }
                object value = dr[fieldName];
                TreeNode foundNode = null;
                foreach (TreeNode node in parent.Nodes)
                {
                    TreeViewTag tag = node.Tag as TreeViewTag;
                    if (tag != null && value.Equals(tag.FieldValue))
                    {
                        string tag_caption = "";
                        // On a match, an ElementChangeType value refreshes the tag's caption; the
                        // node text itself stays as it was.
                        if (dr[fieldName] is ElementChangeType)
                        {
                            tag_caption = ElementChangeTypeUtils.GetName((ElementChangeType)dr[fieldName]);
                            tag.Caption = tag_caption;
                            node.Tag = tag;
                        }
                        foundNode = node;
                        break;
                    }
                }

                if (foundNode == null)
                {
                    // create new TreeViewTag tag and add new node
                    TreeViewTag nagToAdd = null;
                    string tag_caption = "";
                    System.Drawing.Color tag_color = System.Drawing.Color.Black;
                    // When the value casts to ElementChangeType, its name and colour are used; any
                    // other value, such as a string or DBNull, throws, and the catch keeps an
                    // empty caption and black.
                    try
                    {
                        ElementChangeType ect = (ElementChangeType)dr[fieldName];
                        tag_caption = ElementChangeTypeUtils.GetName(ect);
                        tag_color = ElementChangeTypeUtils.GetColor(ect);
                    }
                    catch
                    {
                    }
                    // DBNull gives an empty string from ToString, so it lands in the localized
                    // empty node; the tag keeps the DBNull, so later DBNull rows match this node.
                    if (value == null || string.IsNullOrEmpty(value.ToString()))
                    {
                        foundNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
             
                        nagToAdd = new TreeViewTag(fieldName, value, tag_caption, tag_color);
                    }
                    else if (tag_caption != "")
                    {
                        // A named change type shows its caption, while the tag keeps the raw enum
                        // value for later matching.
                        foundNode = parent.Nodes.Add(tag_caption);
                        nagToAdd = new TreeViewTag(fieldName, value, tag_caption, tag_color);
                    }
                    else if (!InvisibleGroupingFields.Contains(fieldName))
                    {
                        // Visible plain fields show the value's text; for example, value "L1"
                        // gives a node "L1" that later rows with "L1" reuse.
                        foundNode = parent.Nodes.Add(value.ToString());
                        nagToAdd = new TreeViewTag(fieldName, value, tag_caption, tag_color);
                    }
                    else
                    {
                        // Reached only for an invisible field whose value is neither empty nor a
                        // change type with a caption.
                        string Hutyp = string.Empty;
                        string familyAndTypeName = string.Empty;
                        string typeName = string.Empty;
                        Autodesk.Revit.DB.Mechanical.Space spaces = null;

                        ElementChangeType ect = ElementChangeType.None;
                        bool isect = false;
                        try
                        {
                            ect = (ElementChangeType)dr[fieldName];
                            isect = true;
                        }
                        catch
                        {
                        }
                        if (isect)
                        {
                            switch(ect)
                            {
                                case ElementChangeType.None:
                                    break;
                                case ElementChangeType.Deleted:
                                    break;
                                case ElementChangeType.New:
                                    // ElementChangeType.New gets a "New Opening" node whose tag
                                    // holds a fresh GUID instead of the value, so later rows with
                                    // the same value never match it.
                                    foundNode = parent.Nodes.Add("New Opening");
                                    nagToAdd = new TreeViewTag(fieldName, System.Guid.NewGuid().ToString(), "New Opening", tag_color);
                                    break;
                                case ElementChangeType.Modified:
                                    break;
                                case ElementChangeType.Restored:
                                    break;
                            }
                        }
                        else
                        {
                            // Any other invisible value is labelled with the family and type name
                            // of the row's element, or "New Window Opening" when the row has no
                            // element info.
                            ElementInfoCS elementInfo = dr["ZALTEZAElementHid"] as ElementInfoCS;
                            if (elementInfo != null)
                            {
                                ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref Hutyp, ref typeName, ref familyAndTypeName, ref spaces);
                                foundNode = parent.Nodes.Add(familyAndTypeName);
                                nagToAdd = new TreeViewTag(fieldName, value, tag_caption, tag_color);
                            }
                            else
                            {
                                foundNode = parent.Nodes.Add("New Window Opening");
                                nagToAdd = new TreeViewTag(fieldName, value, tag_caption, tag_color);
                            }
                        }
                    }

                    // The colour stays black unless the value was a change type.
                    foundNode.Tag = nagToAdd;
                    foundNode.ForeColor = tag_color;
                }
                // The found or new node becomes the node that is returned.
                parent = foundNode;
            }
            return parent;
        }
        /// <summary>
        /// Adds a node titled from dr's element, tags it with dr's unique ID, maps it to dr and
        /// returns it. Without element info, or if a lookup throws before the add, parent is
        /// returned unchanged.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS elementInfo = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (elementInfo != null && elementInfo.Element != null)
                {
                    string familyName = "";
                    string typeName = "";
                    string elementTitle = "";
                    Autodesk.Revit.DB.Mechanical.Space spaces = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref familyName, ref typeName , ref elementTitle, ref spaces);

                    // parent is reassigned here, so an exception after this line still returns the
                    // new node.
                    parent = parent.Nodes.Add(elementTitle);
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    if (!this.bidBrowser._treeRows.ContainsKey(parent))
                    {
                        this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    this.bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch
            {
            }
            return parent;
        }
        /// <summary>
        /// Walks groupingFields in order, going down one level for each field that exists as a data
        /// table column. At each level it finds the child whose tag value equals dr's value, or
        /// creates one by the same rules as FindCreteChangeRow. For example, fields [Level,
        /// Category] with L1/Walls give parent &gt; L1 &gt; Walls; a later L1/Doors row reuses L1
        /// and adds Doors. It returns the deepest node, or parent untouched when dr is null.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, string uid, DataRow dr, bool IsVirtualRow = false)
        {
            if (dr != null)
            {
                // compare de values of parent node and uid to finde if there is a node with tha value         
                foreach (string rn in groupingFields)
                {
                    // A field that is missing from the table is skipped and adds no level.
                    if (this.bidBrowser._dataTable.Columns.Contains(rn))
                    {
                        object value = dr[rn];
                        TreeNode foundNode = null;
                        foreach (TreeNode node in parent.Nodes)
                        {
                            TreeViewTag tag = node.Tag as TreeViewTag;
                            // Comparison is by tag FieldValue, not by node text, so two values
                            // with the same caption still get separate nodes.
                            if (tag != null && value.Equals(tag.FieldValue))
                            {
                                string tag_caption = "";
                                if (dr[rn] is ElementChangeType)
                                {
                                    tag_caption = ElementChangeTypeUtils.GetName((ElementChangeType)dr[rn]);
                                    tag.Caption = tag_caption;
                                    node.Tag = tag;
                                }
                                foundNode = node;
                                break;
                            }
                        }

                        if (foundNode == null)
                        {
                            // create new TreeViewTag tag and add new node
                            TreeViewTag nagToAdd = null;
                            string tag_caption = "";
                            System.Drawing.Color tag_color = System.Drawing.Color.Black;
                            try
                            {
                                ElementChangeType ect = (ElementChangeType)dr[rn];
                                tag_caption = ElementChangeTypeUtils.GetName(ect);
                                tag_color = ElementChangeTypeUtils.GetColor(ect);
                            }
                            catch
                            {
                            }
                            if (value == null || string.IsNullOrEmpty(value.ToString()))
                            {
                                foundNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                nagToAdd = new TreeViewTag(rn, value, tag_caption, tag_color);
                            }
                            else if (tag_caption != "")
                            {
                                foundNode = parent.Nodes.Add(tag_caption);
                                nagToAdd = new TreeViewTag(rn, value, tag_caption, tag_color);
                            }
                            else if (!InvisibleGroupingFields.Contains(rn))
                            {
                                foundNode = parent.Nodes.Add(value.ToString());
                                nagToAdd = new TreeViewTag(rn, value, tag_caption, tag_color);
                            }
                            else
                            {
                                string Hutyp = string.Empty;
                                string familyAndTypeName = string.Empty;
                                string typeName = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space spaces = null;

                                ElementChangeType ect = ElementChangeType.None;
                                bool isect = false;
                                try
                                {
                                    ect = (ElementChangeType)dr[rn];
                                    isect = true;
                                }
                                catch
                                {
                                }
                                if (isect)
                                {
                                    switch (ect)
                                    {
                                        case ElementChangeType.None:
                                            break;
                                        case ElementChangeType.Deleted:
                                            break;
                                        case ElementChangeType.New:
                                            foundNode = parent.Nodes.Add("New Opening");
                                            // As in FindCreteChangeRow, the GUID tag value keeps
                                            // later rows with the same change type from matching
                                            // this node.
                                            nagToAdd = new TreeViewTag(rn, System.Guid.NewGuid().ToString(), "New Opening", tag_color);
                                            break;
                                        case ElementChangeType.Modified:
                                            break;
                                        case ElementChangeType.Restored:
                                            break;
                                    }
                                }
                                else
                                {
                                    ElementInfoCS elementInfo = dr["ZALTEZAElementHid"] as ElementInfoCS;
                                    if (elementInfo != null)
                                    {
                                        ElementInfoCS.GetFamilyAndTypeInfo(elementInfo.Element, ref Hutyp, ref typeName, ref familyAndTypeName, ref spaces);
                                        foundNode = parent.Nodes.Add(familyAndTypeName);
                                        nagToAdd = new TreeViewTag(rn, value, tag_caption, tag_color);
                                    }
                                    else
                                    {
                                        foundNode = parent.Nodes.Add("New Window Opening");
                                        nagToAdd = new TreeViewTag(rn, value, tag_caption, tag_color);
                                    }
                                }
                            }
                            
                            foundNode.Tag = nagToAdd;
                            foundNode.ForeColor = tag_color;
                        }
                        parent = foundNode;
                    }
                }

                // The leaf is always registered, with an empty list if it is new, so a node
                // reached only by virtual rows still has an entry.
                if (!this.bidBrowser._treeRows.ContainsKey(parent))
                {
                    this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                // Real rows are appended once per call, so calling again for the same row and leaf
                // adds it again.
                if (!IsVirtualRow)
                {
                    this.bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }

        /// <summary>
        /// RETURN THE DISTINCT VALUES OF  element relation JoinsToElementID
        /// </summary>
        public List<string> GetUniqueReletedToValues()
        {
            // Any failure, such as a missing relations table or column, yields an empty list and
            // therefore an empty tree under the root.
            List<string> convList = new List<string>();
            try
            {
                // ToString turns DBNull into an empty string, so relations without a target
                // contribute an empty-string entry.
                convList = (from r in this.bidBrowser.ElementRelations.AsEnumerable()
                            select r["JoinsToElementID"].ToString()).Distinct().ToList();
            }
            catch
            {
            }

            return convList;
        }

        /// <summary>
        /// For each relation whose JoinsToElementID equals UniqueId, adds the rows of dt whose
        /// unique ID equals that relation's ElementID. Rows repeat when relations repeat, and dt is
        /// only read even though it is passed by ref.
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo(string UniqueId, ref DataTable dt)
        {
            var rq = from r in this.bidBrowser.ElementRelations.AsEnumerable()
                     where r["JoinsToElementID"].ToString() == UniqueId
                     select r;
            List<DataRow> result = new List<DataRow>();
            foreach (DataRow drRel in rq)
            {
                // Field<string> requires the column to hold strings; DBNull comes back as null and
                // matches nothing.
                var myQuery = from myRow in dt.AsEnumerable()
                              where myRow.Field<string>(UNIQUEID) == drRel["ElementID"].ToString()
                              select myRow;

                result.AddRange(myQuery.ToList());
            }

            return result;
        }

        /// <summary>
        /// Works in the opposite direction to GetRelatedRowsFormJoinsTo. It takes the first
        /// relation whose ElementID equals UniqueId and returns the rows of dt whose unique ID
        /// equals its JoinsToElementID. Later relations for the same element are ignored because of
        /// the break, and the result is empty when no relation matches.
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, ref DataTable dt)
        {
            List<DataRow> result = new List<DataRow>();
            // select all elements that some elemet is conedted to
            foreach (DataRow drRel in bidBrowser.ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {
                    // bring all revitelement openings with JoinsToElementID
                    var myQuery = from myRow in dt.AsEnumerable()
                                  where myRow.Field<string>(UNIQUEID) == drRel["JoinsToElementID"].ToString()
                                  select myRow;
                    result = myQuery.ToList();
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear scan that returns the first row whose unique ID text equals UniqueId, or null;
        /// rows whose read throws are skipped. UpdateTree calls it once per host, so the cost grows
        /// with hosts times rows.
        /// </summary>
        public DataRow GetDataRowUniqueID(ref DataTable dt, string UniqueId)
        {
            foreach (DataRow T in dt.Rows)
            {
                try
                {
                    if (T[UNIQUEID].ToString() == UniqueId)
                    {
                        return T;
                    
                    }
                }
                catch
                {
                }
            }         

             return null;

        }
        #endregion

        /// <summary>
        /// Post-order recursion: children are handled first, then this node gets image 1 when its
        /// tag's field name is in groupFields. Nodes with no tag, or with another field name such
        /// as "new", keep their current image. The node passed in is checked too.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {
            foreach (TreeNode TN in rootNode.Nodes)
            {
                SetImages(TN, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                TreeViewTag T = rootNode.Tag as TreeViewTag;
                if (groupFields.Contains(T.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;
                }
            }
        }
    }
}
