/*
 * Builds the browser's tree view of interference results. Each target element gets a branch made
 * of grouping nodes, then a node for the target itself, then one leaf per related row. Without
 * space or room grouping, the targets are the distinct JoinsToElementID values of
 * bidBrowser.ElementRelations and the leaves come from GetRelatedRowsInterferenceReverse. With
 * such grouping, FillElementsDictionaryWithSpatialeCategoryClashDependence turns
 * bidBrowser.ElementsDictionary around: each element in a key's list becomes a target, and the
 * keys that list it become its sources, grouped by each source's space. CreateNode lets branches
 * share grouping nodes by matching tag values, and every node that is made is entered in
 * bidBrowser._treeRows with the DataRows it stands for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    class SprinklerSystemIntersectTreeView_ReverseSpace_Controller : ITreeViewController
    {
        /// <summary>
        /// Browser whose treeView, _treeRows, _dataTable, ElementRelations and ElementsDictionary
        /// are read and rewritten here. It must be assigned before UpdateTree, which dereferences
        /// it without a null check.
        /// </summary>
        public Common.Controls.BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Rebuilds the whole tree from scratch. groupFields gives the grouping levels from
        /// outermost to innermost.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {

            // The two are cleared together because _treeRows is keyed by TreeNode; old entries
            // would otherwise tie DataRows to nodes that are no longer in the tree.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();

            TreeNode rootNode = null;
            // The root is labelled with the project name when an open document has a non-empty
            // one; otherwise a localized caption is used.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = bidBrowser.treeView.Nodes.Add(Ac.Mui.Localization.GetString("globalCaptionDocument"));
            }

            TreeNode parentNode = rootNode;

            // Holds the JoinsToElementID strings already handled, so a target that appears in
            // several relation rows gets only one branch.
            HashSet<string> has = new HashSet<string>();

            // Space mode turns on if any grouping field is exactly Space Name, Space Number, Room
            // Name or Room Number (case-sensitive match).
            bool spaceMode = false;
            foreach (string groupingField in groupFields)
            {
                if (groupingField.Equals("Space Name") || groupingField.Equals("Space Number") ||
                    groupingField.Equals("Room Name") || groupingField.Equals("Room Number"))
                {
                    spaceMode = true;
                }
            }

            Dictionary<int, Dictionary<Element, List<Element>>> spatialElementsDictionary = null;
            if (spaceMode)
            {
                // A null result means the builder failed, and an empty one means no source had a
                // known space. Either way the tree falls back to the relation-based layout.
                spatialElementsDictionary = FillElementsDictionaryWithSpatialeCategoryClashDependence();
                if (spatialElementsDictionary == null || (spatialElementsDictionary != null && spatialElementsDictionary.Count == 0))
                {
                    spaceMode = false;
                }
            }

            if (!spaceMode)
            {

                foreach (DataRow drRelation in bidBrowser.ElementRelations.Rows)
                {
                    // The target's id as a string. It is used to look up the target's own row and
                    // its related rows, and it is passed as uid so CreateNode can resolve a space
                    // name for it.
                    string idsStr = drRelation["JoinsToElementID"].ToString();

                    if (!has.Contains(idsStr))
                    {
                        has.Add(idsStr);
                        DataRow d = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, idsStr);;

                        // Each branch restarts at the root. CreateNode is told not to add d to the
                        // grouping leaf, because CreateInsatnceNode records d on its own node
                        // right after.
                        parentNode = rootNode;
                        List<DataRow> drs = bidBrowser.GetRelatedRowsInterferenceReverse(idsStr, ref bidBrowser._dataTable);
                        // If no row matches, d is null. CreateNode then returns the root
                        // unchanged, and CreateInsatnceNode's lookup throws inside its try, so the
                        // related rows are added straight under the root.
                        parentNode = CreateNode(groupFields, parentNode, d, false, idsStr);
                        parentNode = CreateInsatnceNode(parentNode, d);

                        if (drs != null && drs.Count > 0)
                        {
                            foreach (DataRow dr in drs)
                            {
                                TreeNode t = null;
                                TreeViewTag tag = null;
                                // Test if Item comes from DataRow_TreeControl !

                                ElementInfoCS ic = dr["ZALTEZAElementHid"] as ElementInfoCS;
                                // When the row's ZALTEZAElementHid cell holds an ElementInfoCS,
                                // the leaf label is the element's instance name plus its integer
                                // id, for example "Pendent;  ID : 305412". Otherwise the label is
                                // the raw unique id. Both kinds of node are tagged with the row's
                                // unique id.
                                if (ic != null)
                                {
                                    String Family_Name = "", Type_Name = "", Instance_Name = "";
                                    Autodesk.Revit.DB.Mechanical.Space Space_Instance = null;
                                    ElementInfoCS.GetFamilyAndTypeInfo(ic.Element, ref Family_Name, ref Type_Name, ref Instance_Name, ref Space_Instance);

                                    t = parentNode.Nodes.Add(Instance_Name + ";  ID : " + ic.Element.Id.IntegerValue);
                                    tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());
                                }
                                else
                                {
                                    t = parentNode.Nodes.Add(dr[bidBrowser.UNIQUEID].ToString());
                                    tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());
                                }
                                t.Tag = tag;
                                // Each leaf is a freshly added node, so its list is always created
                                // here and holds just this one row.
                                if (!bidBrowser._treeRows.ContainsKey(t))
                                {
                                    bidBrowser._treeRows.Add(t, new List<DataRow>());
                                }
                                bidBrowser._treeRows[t].Add(dr);
                            }
                        }
                    }
                }
            }
            else
            {
                // The outer key is the spatial element's integer id, and each inner pair is a
                // target and its sources. Every pair with a key and a non-empty list becomes one
                // branch: the grouping path, the target's instance node, then one leaf per source.
                foreach (KeyValuePair<int, Dictionary<Element, List<Element>>> spatialElementKvp in spatialElementsDictionary)
                {
                    if (spatialElementKvp.Value != null && spatialElementKvp.Value.Count > 0)
                    {
                        foreach (KeyValuePair<Element, List<Element>> intersectKvp in spatialElementKvp.Value)
                        {
                            try
                            {
                                // The try around each pair means an exception abandons only that
                                // branch; nodes already added before the throw stay in the tree.
                                if ((intersectKvp.Key != null) && intersectKvp.Value.Count > 0)
                                {
                                    DataRow d = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, intersectKvp.Key.UniqueId);
                                    parentNode = rootNode;

                                    // Sources that have no row in _dataTable are dropped, so a
                                    // branch can end up with fewer leaves than the source list
                                    // holds, or with none.
                                    List<DataRow> rows = new List<DataRow>();
                                    foreach (Element e in intersectKvp.Value)
                                    {
                                        DataRow row = bidBrowser.GetRowByUNIQUEID(e.UniqueId, ref bidBrowser._dataTable);
                                        if (row != null)
                                        {
                                            rows.Add(row);
                                        }
                                    }

                                    // This overload takes the space id, so a space or room level
                                    // shows that space's name for the target; no uid lookup is
                                    // needed, unlike the relation path.
                                    parentNode = CreateNode(groupFields, parentNode, d, spatialElementKvp.Key, false);
                                    // The target's node goes under the space path. Leaves then
                                    // hang beneath it, or beneath the path itself when the
                                    // target's row has no element info.
                                    parentNode = CreateInsatnceNode(parentNode, d);

                                    if (rows != null && rows.Count > 0)
                                    {
                                        foreach (DataRow dr in rows)
                                        {
                                            TreeNode t = null;
                                            TreeViewTag tag = null;
                                            // Test if Item comes from DataRow_TreeControl !

                                            ElementInfoCS ic = dr["ZALTEZAElementHid"] as ElementInfoCS;
                                            if (ic != null)
                                            {
                                                String Family_Name = "", Type_Name = "", Instance_Name = "";
                                                Autodesk.Revit.DB.Mechanical.Space Space_Instance = null;
                                                ElementInfoCS.GetFamilyAndTypeInfo(ic.Element, ref Family_Name, ref Type_Name, ref Instance_Name, ref Space_Instance);

                                                t = parentNode.Nodes.Add(Instance_Name + ";  ID : " + ic.Element.Id.IntegerValue);
                                                tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());
                                            }
                                            else
                                            {
                                                t = parentNode.Nodes.Add(dr[bidBrowser.UNIQUEID].ToString());
                                                tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());
                                            }
                                            t.Tag = tag;
                                            if (!bidBrowser._treeRows.ContainsKey(t))
                                            {
                                                bidBrowser._treeRows.Add(t, new List<DataRow>());
                                            }
                                            bidBrowser._treeRows[t].Add(dr);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        // 2). Expand the root node and set the treeView selected node
         if (bidBrowser.treeView.Nodes != null && rootNode.Nodes.Count > 0)
            {
                // Nodes[0] is the root, because the tree was cleared and the root was added first.
                // This runs only when the root has children.
                bidBrowser.treeView.Nodes[0].Expand();

                // When the root's first child has children, every first-level node and each of its
                // children are expanded, so nodes up to three levels below the root become
                // visible. Otherwise only the root opens.
                if (bidBrowser.treeView.Nodes[0].Nodes != null && rootNode.Nodes[0].Nodes.Count > 0)
                {

                    foreach (TreeNode nodeL1 in bidBrowser.treeView.Nodes[0].Nodes)
                    {
                        nodeL1.Expand();
                        if (nodeL1.Nodes != null && nodeL1.Nodes.Count > 0)
                        {
                            foreach (TreeNode nodeL2 in nodeL1.Nodes)
                            {
                                nodeL2.Expand();
                            }
                        }
                    }
                }
                bidBrowser.treeView.SelectedNode = bidBrowser.treeView.Nodes[0];
            }
            // The root ends up selected in every case, including when the tree has nothing under
            // it.
            bidBrowser.treeView.SelectedNode = rootNode;
            
            if (bidBrowser.SortTreeView)
            {
                // With SortTreeView set, the sort expression on the table's default view is
                // cleared.
                bidBrowser._dataTable.DefaultView.Sort = "";
            }

        }

        /// <summary>
        /// Walks the grouping fields in order. At each level it reuses the child whose tag value
        /// equals the row's value, or creates one, and it returns the deepest node reached.
        /// Example: fields Level and Space Name with values L1 and Office give root → L1 → Office;
        /// a later row with L1 and Lab reuses L1 and adds Lab beside Office. Fields that are not
        /// columns of _dataTable are skipped, and a null dr returns parent untouched.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true, string uid = "")
        {
            if (dr != null)
            {
                foreach (String currentFieldName in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(currentFieldName))
                    {
                        Object val = dr[currentFieldName];
                        // Only when a uid is given does a space or room level take the name of the
                        // spatial element that GetSpatialElementFromReletions finds for it. If
                        // none is found, the row's own value stays.
                        if (!string.IsNullOrEmpty(uid))
                        {
                            if (currentFieldName.Equals("Space Name") || currentFieldName.Equals("Space Number") ||
                           currentFieldName.Equals("Room Name") || currentFieldName.Equals("Room Number"))
                            {
                                SpatialElement se = bidBrowser.GetSpatialElementFromReletions(uid);
                                if (se != null)
                                {
                                    val = se.Name;
                                }
                            }
                        }

                        TreeNode t = null;
                        foreach (TreeNode searchNode in parent.Nodes)
                        {
                            TreeViewTag tag = searchNode.Tag as TreeViewTag;
                            if (tag != null)
                            {
                                // Nodes are matched by the tag's FieldValue, not by their label,
                                // and only nodes that carry a TreeViewTag are compared. Because
                                // val is the raw cell, a DBNull cell matches an earlier DBNull
                                // node and shares it.
                                if (val.Equals(tag.FieldValue))
                                {
                                    t = searchNode;
                                    break;
                                }
                            }
                        }

                        if (t == null)
                        {
                            TreeViewTag tag = null;
                            string prefix = "";
                            System.Drawing.Color color = System.Drawing.Color.Black;

                            // A null value, a DBNull (whose text is empty) or an empty string is
                            // labelled with the localized empty caption, while the tag keeps the
                            // raw value for later matching.
                            if (val == null || string.IsNullOrEmpty(val.ToString()))
                            {
                                t = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            else if (prefix != "")
                            {
                                t = parent.Nodes.Add(prefix);
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            else
                            {
                                t = parent.Nodes.Add(val.ToString());
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            t.Tag = tag;
                            t.ForeColor = color;
                        }
                        // Descend, so the next field's node is created beneath this one.
                        parent = t;
                    }
                }

                // The deepest node always gets a _treeRows entry, possibly empty, so a later
                // lookup by node finds a list. The row itself is added only when addToTreeRows is
                // true, and both calls in UpdateTree pass false.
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
        /// Same walk as the overload above. The difference is that a space or room level always
        /// takes the name of the spatial element with id spatialID whenever GetSpatialElement finds
        /// one.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, int spatialID, bool addToTreeRows = true)
        {
            if (dr != null)
            {
                foreach (String currentFieldName in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(currentFieldName))
                    {
                        Object val = dr[currentFieldName];
                        if (currentFieldName.Equals("Space Name") || currentFieldName.Equals("Space Number") ||
                       currentFieldName.Equals("Room Name") || currentFieldName.Equals("Room Number"))
                        {
                            SpatialElement se = bidBrowser.GetSpatialElement(spatialID);
                            if (se != null)
                            {
                                val = se.Name;
                            }
                        }

                        TreeNode t = null;
                        foreach (TreeNode searchNode in parent.Nodes)
                        {
                            TreeViewTag tag = searchNode.Tag as TreeViewTag;
                            if (tag != null)
                            {
                                if (val.Equals(tag.FieldValue))
                                {
                                    t = searchNode;
                                    break;
                                }
                            }
                        }

                        if (t == null)
                        {
                            TreeViewTag tag = null;
                            string prefix = "";
                            System.Drawing.Color color = System.Drawing.Color.Black;

                            if (val == null || string.IsNullOrEmpty(val.ToString()))
                            {
                                t = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            else if (prefix != "")
                            {
                                t = parent.Nodes.Add(prefix);
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            else
                            {
                                t = parent.Nodes.Add(val.ToString());
                                tag = new TreeViewTag(currentFieldName, val, prefix, color);
                            }
                            t.Tag = tag;
                            t.ForeColor = color;
                        }
                        parent = t;
                    }
                }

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
        /// Adds one node for the row's own element under parent. It is labelled with the instance
        /// name and integer id, tagged with the row's unique id and given dr in _treeRows, and it
        /// is returned so later leaves go beneath it. With no ElementInfoCS or no element in the
        /// cell, or a null dr, parent comes back unchanged. An exception raised after the node is
        /// added still returns the new node, because parent was already reassigned.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                // Reads the cell named by GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid. If
                // the column is missing, the indexer throws, the catch below swallows it, and
                // parent is the result.
                ElementInfoCS ic = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (ic != null && ic.Element != null)
                {
                    String Family_Name = "", Type_Name = "", Instance_Name = "";
                    Autodesk.Revit.DB.Mechanical.Space Space_Instance = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(ic.Element, ref Family_Name, ref Type_Name, ref Instance_Name, ref Space_Instance);

                    parent = parent.Nodes.Add(Instance_Name + ";  ID : " + ic.Element.Id.IntegerValue);
                    parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());

                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);

                }
            }
            catch 
            {

            }
            return parent;
        }
        #region Additional methods
        /// <summary>
        /// Creates the Element Dictionary for fast Space detection
        /// </summary>
        private Dictionary<int, Dictionary<Element, List<Element>>> FillElementsDictionaryWithSpatialeCategoryClashDependence()
        {
            // Builds space id → (target → sources) from bidBrowser.ElementsDictionary in passes:
            // first an id-to-Element cache, then integer ids grouped by each source's space, then
            // a conversion back to Elements. Example: {A: [P, Q], B: [P]} with A and B both in
            // space 7 gives {7: {P: [A, B], Q: [A]}}. An exception that escapes the inner try
            // blocks returns null, which UpdateTree treats as having no space data.
            try
            {
                // Caches every key and every listed element by integer id, keeping the first
                // occurrence; the last pass turns ids back into Element objects through it. Keys
                // with an empty list are left out.
                Dictionary<int, Element> docElementsCopy = new Dictionary<int, Element>();

                foreach (KeyValuePair<Element, List<Element>> kvp in bidBrowser.ElementsDictionary )
                {
                    try
                    {
                        if (kvp.Key.Id != null && kvp.Value != null && kvp.Value.Count > 0)
                        {
                            if (!docElementsCopy.ContainsKey(kvp.Key.Id.IntegerValue))
                            {
                                docElementsCopy.Add(kvp.Key.Id.IntegerValue, kvp.Key);
                            }

                            foreach (Element e in kvp.Value)
                            {
                                try
                                {
                                    if (!docElementsCopy.ContainsKey(e.Id.IntegerValue))
                                    {
                                        docElementsCopy.Add(e.Id.IntegerValue, e);
                                    }
                                }
                                catch
                                {
                                }
                            }

                        }
                    }
                    catch
                    {
                    }
                }

                Dictionary<int, List<int>> interfacereElementsDictionary = new Dictionary<int, List<int>>();

                foreach (KeyValuePair<Element, List<Element>> kvp in bidBrowser.ElementsDictionary)
                {
                    try
                    {
                        if (kvp.Key.Id != null && kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element e in kvp.Value)
                            {
                                try
                                {
                                    if (!interfacereElementsDictionary.ContainsKey(e.Id.IntegerValue))
                                    {
                                        interfacereElementsDictionary.Add(e.Id.IntegerValue, new List<int>() { kvp.Key.Id.IntegerValue });
                                    }
                                    else
                                    {
                                        interfacereElementsDictionary[e.Id.IntegerValue].Add(kvp.Key.Id.IntegerValue);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                Dictionary<int, Dictionary<int, List<int>>> spaceElementsFirstLevelInterferenceDictionary = new Dictionary<int, Dictionary<int, List<int>>>();

                foreach (KeyValuePair<Element, List<Element>> kvp in bidBrowser.ElementsDictionary)
                {
                    try
                    {
                        if (kvp.Key.Id != null && kvp.Value != null && kvp.Value.Count > 0)
                        {
                            // The source's space normally comes from
                            // ElementInfoCS.GetSpatialElement. If
                            // bidBrowser.elementSpaceDictionary holds an id for the source, the
                            // element with that id, cast to SpatialElement, replaces it. A
                            // non-spatial or null result there makes se null, while an exception
                            // keeps the first value.
                            SpatialElement se = ElementInfoCS.GetSpatialElement(kvp.Key, false);

                            if (bidBrowser.elementSpaceDictionary != null && bidBrowser.elementSpaceDictionary.Count > 0 && bidBrowser.elementSpaceDictionary.ContainsKey(kvp.Key.Id.IntegerValue))
                            {
                                try
                                {
                                    se = ElementInfoCS.GetElement(kvp.Key.Document, bidBrowser.elementSpaceDictionary[kvp.Key.Id.IntegerValue]) as SpatialElement;
                                }
                                catch
                                {
                                }
                            }

                            // Sources without a space add nothing to the result.
                            if (se != null)
                            {
                                int spaceElementId = se.Id.IntegerValue;

                                foreach (Element e in kvp.Value)
                                {
                                    try
                                    {
                                        // Within each space, every target id collects the ids of
                                        // the sources in that space that list it. A target listed
                                        // by sources in two spaces appears under both.
                                        if (!spaceElementsFirstLevelInterferenceDictionary.ContainsKey(spaceElementId))
                                        {
                                            spaceElementsFirstLevelInterferenceDictionary.Add(spaceElementId, new Dictionary<int, List<int>>());
                                        }

                                        if (!spaceElementsFirstLevelInterferenceDictionary[spaceElementId].ContainsKey(e.Id.IntegerValue))
                                        {
                                            spaceElementsFirstLevelInterferenceDictionary[spaceElementId].Add(e.Id.IntegerValue, new List<int>() { kvp.Key.Id.IntegerValue });
                                        }
                                        else
                                        {
                                            spaceElementsFirstLevelInterferenceDictionary[spaceElementId][e.Id.IntegerValue].Add(kvp.Key.Id.IntegerValue);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                }
                            }
                        }
                    }
                    catch
                    {

                    }

                }

                // Turns ids back into Elements through the cache. A target missing from the cache
                // drops its whole entry, and a missing source is left out of its list.
                Dictionary<int, Dictionary<Element, List<Element>>> dicSpaceElementsFirstLevelInterferenceDictionary = new Dictionary<int, Dictionary<Element, List<Element>>>();

                foreach (KeyValuePair<int, Dictionary<int, List<int>>> kvp in spaceElementsFirstLevelInterferenceDictionary)
                {
                    if (kvp.Value != null && kvp.Value.Count > 0)
                    {
                        dicSpaceElementsFirstLevelInterferenceDictionary.Add(kvp.Key, new Dictionary<Element, List<Element>>());

                        foreach (KeyValuePair<int, List<int>> kvp1 in kvp.Value)
                        {
                            List<Element> lstIntersEl = new List<Element>();
                            foreach (int i in kvp1.Value)
                            {
                                if (docElementsCopy.ContainsKey(i))
                                {
                                    lstIntersEl.Add(docElementsCopy[i]);
                                }
                            }

                            Element el = null;
                            if (docElementsCopy.ContainsKey(kvp1.Key))
                            {
                                el = docElementsCopy[kvp1.Key];
                            }

                            if (el != null)
                            {
                                dicSpaceElementsFirstLevelInterferenceDictionary[kvp.Key].Add(el, lstIntersEl);
                            }

                        }

                    }
                }

                return dicSpaceElementsFirstLevelInterferenceDictionary;

            }
            catch
            {
                return null;
            }
        }

        #endregion Additional methods
    }
}
