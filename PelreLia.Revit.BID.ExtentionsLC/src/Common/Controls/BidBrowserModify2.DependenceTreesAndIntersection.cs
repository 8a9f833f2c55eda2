/*
 * Groups main elements and the elements they intersect with by spatial element (room or space) and
 * then by category, and shows them in a tree whose nodes are linked to data table rows through
 * _treeRows. InitIntersection stores the intersection inputs, sets up the document and the tree
 * view controller, and then calls UpdateTree. CreateTreeByDocumentCategoryElementDependence groups
 * ElementsDictionary by space and category and passes the result to CreateTree, while
 * CreateTreeByElementDependence builds a flat list of main elements instead. The public lookups
 * query the ElementRelations and AdditionalInfo tables, which pair an ElementID with a
 * JoinsToElementID, to find related rows in either direction, delete an element's entries, or
 * resolve its spatial element. Most steps swallow exceptions and fall back to null or empty
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        #region Intersection DataTable
        /// <summary>
        /// Groups id-based intersection data into space id, then main element category id, then
        /// main element, then joined elements. The outer key is taken as a space id, the inner key
        /// as a main element id and its list as joined element ids, all resolved through
        /// idElementDict. For example, {5: {101: [202, 203]}} with element 101 in category 7
        /// becomes {5: {7: {e101: [e202, e203]}}}. Null or empty input gives an empty dictionary.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<int, Dictionary<int, List<int>>> spaceElementElements, Dictionary<int, Element> idElementDict)
        {
            // The result is a new dictionary even on empty input, so callers only need to check
            // its Count.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> newDictionary = new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();

            if (spaceElementElements != null && spaceElementElements.Count > 0
                && idElementDict != null && idElementDict.Count > 0)
            {
                foreach (KeyValuePair<int, Dictionary<int, List<int>>> spaceCategoryElement in spaceElementElements)
                {
                    // Each space has its own try block, so a failure in one space leaves the
                    // groups already built for other spaces intact.
                    try
                    {
                        if (spaceCategoryElement.Value != null && spaceCategoryElement.Value.Count > 0)
                        {
                            int spaceId = spaceCategoryElement.Key;
                            // The space entry is created before any of its elements are resolved,
                            // so a space whose elements all fail still appears with an empty or
                            // partial category map.
                            if (!newDictionary.ContainsKey(spaceId))
                            {
                                newDictionary.Add(spaceId, new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }

                            foreach (KeyValuePair<int, List<int>> categoryElement in spaceCategoryElement.Value)
                            {
                                // An id missing from idElementDict throws KeyNotFoundException,
                                // and this catch skips only that main element before the loop
                                // moves on.
                                try
                                {
                                    // The category key comes from the main element, so joined
                                    // elements are filed under the category of the element they
                                    // intersect with, not under their own.
                                    if (categoryElement.Value != null && categoryElement.Value.Count > 0)
                                    {
                                        //find this element
                                        int mainElementCategoryId = idElementDict[categoryElement.Key].Category.Id.IntegerValue;
                                        if (!newDictionary[spaceId].ContainsKey(mainElementCategoryId))
                                        {
                                            newDictionary[spaceId].Add(mainElementCategoryId, new Dictionary<Element,List<Element>>());
                                        }

                                        //find elements
                                        List<Element> joinedElements = new List<Element>();
                                        // One missing joined id throws before anything is stored
                                        // for this main element, so its whole list is dropped, and
                                        // the category entry created above may stay empty.
                                        foreach (int elementId in categoryElement.Value)
                                        {
                                            joinedElements.Add(idElementDict[elementId]);
                                        }

                                        // If the same main element object already has an entry in
                                        // this space and category, the joined elements are
                                        // appended instead of replacing the list, so repeats are
                                        // possible.
                                        if (!newDictionary[spaceId][mainElementCategoryId].ContainsKey(idElementDict[categoryElement.Key]))
                                        {
                                            newDictionary[spaceId][mainElementCategoryId].Add(idElementDict[categoryElement.Key], joinedElements);
                                        }
                                        else
                                        {
                                            newDictionary[spaceId][mainElementCategoryId][idElementDict[categoryElement.Key]].AddRange(joinedElements);
                                        }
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
            }

            return newDictionary;
        }

        private void CreateTreeByDocumentCategoryElementDependence()
        {
            // The tree is rebuilt only when grouping produced at least one space. With empty
            // input, the current tree and its row links are cleared.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> elementsDictionaryCategory = FillElementsDictionaryWithSpatialeCategoryDependence(ElementsDictionary);
            if (elementsDictionaryCategory != null && elementsDictionaryCategory.Count > 0)
            {
                CreateTree(elementsDictionaryCategory);
            }
            else
            {
                // The node-to-row map is cleared together with the nodes, so it never keeps
                // entries for nodes that have left the tree.
                _treeRows.Clear();
                treeView.Nodes.Clear();
            }
        }

        /// <summary>
        /// Groups ElementsDictionary by spatial element and category without resolving ids, and
        /// each main element keeps the joined list it came with. The space comes from
        /// ElementInfoCS.GetSpatialElement, falls back to emptySpatialElementId when none is found,
        /// and is replaced by elementSpaceDictionary whenever that map holds the element's id.
        /// Example: element 101 of category 7, found in space 500 but mapped to 600, is stored at
        /// [600][7][e101].
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<Element, List<Element>> elementsDictionary)
        {
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> newDictionary = new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();

            if (elementsDictionary != null && elementsDictionary.Count > 0)
            {
                foreach (KeyValuePair<Element, List<Element>> mainElementAndJoinedElements in elementsDictionary)
                {
                    // An element that throws, for instance on a null Id or Category, is skipped by
                    // the empty catch, and the others are still grouped.
                    try
                    {
                        // Elements without a category are left out, since the category id is the
                        // second grouping key.
                        if (mainElementAndJoinedElements.Key.Id != null && mainElementAndJoinedElements.Key.Category != null && mainElementAndJoinedElements.Key.Category.Id != null)
                        {
                            //find spatialElement
                            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(mainElementAndJoinedElements.Key, false);
                            // Elements that lie in no room or space share the
                            // emptySpatialElementId bucket, which CreateTree shows under the
                            // placeholder caption.
                            int spatialElementId = emptySpatialElementId;
                            if (spatialElement != null)
                            {
                                spatialElementId = spatialElement.Id.IntegerValue;
                            }

                            // The explicit element-to-space map takes priority over the geometric
                            // lookup above whenever both give a value.
                            if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(mainElementAndJoinedElements.Key.Id.IntegerValue))
                            {
                                try
                                {
                                    spatialElementId = elementSpaceDictionary[mainElementAndJoinedElements.Key.Id.IntegerValue];
                                }
                                catch
                                {
                                }
                            }

                            
                            //find main element category
                            int mainElementCategoryId = mainElementAndJoinedElements.Key.Category.Id.IntegerValue;
                            if (!newDictionary.ContainsKey(spatialElementId))
                            {
                                newDictionary.Add(spatialElementId, new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }

                            if (!newDictionary[spatialElementId].ContainsKey(mainElementCategoryId))
                            {
                                newDictionary[spatialElementId].Add(mainElementCategoryId, new Dictionary<Element, List<Element>>());
                            }

                            // A main element that is already present keeps its first joined list,
                            // and a later entry for the same object is ignored rather than merged.
                            if (!newDictionary[spatialElementId][mainElementCategoryId].ContainsKey(mainElementAndJoinedElements.Key))
                            {
                                newDictionary[spatialElementId][mainElementCategoryId].Add(mainElementAndJoinedElements.Key, mainElementAndJoinedElements.Value);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return newDictionary;
        }

        /// <summary>
        /// Builds a flat tree directly in treeView, with one top-level node per main element that
        /// has a data row and that element's intersecting elements as children. Node text is the
        /// type name followed by ";  ID : " and the id, and each node is linked to its row in
        /// _treeRows. Neither the tree nor _treeRows is cleared here, so the new nodes are added to
        /// whatever the tree already holds.
        /// </summary>
        private void CreateTreeByElementDependence()
        {
            
            foreach (KeyValuePair<Element, List<Element>> mainElementAndJoinedElements in ElementsDictionary)
            {
                if (mainElementAndJoinedElements.Key != null && mainElementAndJoinedElements.Key.Id != null)
                {
                    DataRow dataRow = GetDataRowByElementId(mainElementAndJoinedElements.Key.Id.IntegerValue);
                    // A main element whose id has no row in the data table gets no node, and its
                    // joined elements are skipped with it.
                    if (dataRow != null)
                    {
                        string mainElementCategory = String.Empty;
                        string mainElementFamilyName = String.Empty;
                        string mainElementTypeName = String.Empty;

                        Autodesk.Revit.DB.Mechanical.Space spaceRoom = null;

                        ElementInfoCS.GetFamilyAndTypeInfo(mainElementAndJoinedElements.Key, ref mainElementCategory, ref mainElementFamilyName, ref mainElementTypeName, ref spaceRoom);
                        TreeNode mainElementNode = treeView.Nodes.Add(mainElementTypeName + ";  ID : " + mainElementAndJoinedElements.Key.Id.IntegerValue);
                        // Each node is a new object, so its row list is created here and holds a
                        // single row.
                        if (!_treeRows.ContainsKey(mainElementNode))
                        {
                            _treeRows.Add(mainElementNode, new List<DataRow>());
                        }
                        _treeRows[mainElementNode].Add(dataRow);

                        if (mainElementAndJoinedElements.Value != null && mainElementAndJoinedElements.Value.Count > 0)
                        {
                            // Red marks a main element that has at least one intersection.
                            mainElementNode.ForeColor = System.Drawing.Color.Red;
                            foreach (Element joinElement in mainElementAndJoinedElements.Value)
                            {
                                // The main element's own id is excluded, so an element listed as
                                // joined with itself does not appear as its own child.
                                if (joinElement != null && joinElement.Id != null && joinElement.Id.IntegerValue != mainElementAndJoinedElements.Key.Id.IntegerValue)
                                {
                                    dataRow = GetDataRowByElementId(joinElement.Id.IntegerValue);
                                    if (dataRow != null)
                                    {
                                        string joinElementCategory = String.Empty;
                                        string joinElementFamilyName = String.Empty;
                                        string joinElementTypeName = String.Empty;

                                        Autodesk.Revit.DB.Mechanical.Space spaceRoomJoinElement = null;

                                        ElementInfoCS.GetFamilyAndTypeInfo(joinElement, ref joinElementCategory, ref joinElementFamilyName, ref joinElementTypeName, ref spaceRoomJoinElement);
                                        TreeNode joinElementNode = new TreeNode(joinElementTypeName + ";  ID : " + joinElement.Id.IntegerValue);
                                        mainElementNode.Nodes.Add(joinElementNode);
                                        if (!_treeRows.ContainsKey(joinElementNode))
                                        {
                                            _treeRows.Add(joinElementNode, new List<DataRow>());
                                        }
                                        _treeRows[joinElementNode].Add(dataRow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds treeView as a project root, then spaces, then categories, then main elements,
        /// then joined elements, clearing _treeRows and the nodes first. Only main elements with a
        /// non-empty joined list count, and a space node is attached to the root only after such an
        /// element was found in it. Each element node is linked to its data table row in _treeRows.
        /// Finally the root, the spaces and the categories are expanded and the root is selected.
        /// </summary>
        private void CreateTree(Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory)
        {
            // Both structures are cleared together, so no _treeRows entry outlives its node.
            _treeRows.Clear();

            treeView.Nodes.Clear();
            TreeNode rootNode = null;
            // The root takes the project name, or the localized document caption when the UI
            // document, its project information or the name is missing or empty.
            if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
            {
                rootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }

            // Categories are read from _document, so InitIntersection must have set _document
            // before this runs.
            Categories categories = _document.Settings.Categories;

            foreach (KeyValuePair<int, Dictionary<int, Dictionary<Element, List<Element>>>> spaceCategoriElementGroup in ElementsDictionaryCategory)
            {
                Element spatialElement = ElementInfoCS.GetElement(_document, spaceCategoriElementGroup.Key);
                // A group key that resolves to a spatial element is shown. A key that resolves to
                // nothing is shown only when it is the emptySpatialElementId bucket. Any other
                // key, such as one for a non-spatial element, is dropped together with its
                // elements.
                if ((spatialElement != null && spatialElement is SpatialElement)
                        || (spatialElement == null && spaceCategoriElementGroup.Key == emptySpatialElementId))
                {
                    bool addSpaceToTree = false;

                    TreeNode spaceNode = null;
                    if (spatialElement != null)
                    {
                        // The caption joins the category name, the number parameter's name and its
                        // value, so for a room numbered 12 it ends in " : 12". An unset or empty
                        // number shows the placeholder caption instead.
                        string spaceText = Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");
                        Parameter parameter = spatialElement.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                        if (parameter != null && parameter.HasValue)
                        {
                            String value = parameter.AsString();
                            if (!String.IsNullOrEmpty(value))
                                spaceText = value;
                        }
                        spaceNode = new TreeNode(spatialElement.Category.Name + " " + 
                                                 parameter.Definition.Name + " : " + spaceText);
                    }
                    else
                        spaceNode = new TreeNode(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));

                    TreeNode categoryNode = null;
                    foreach (KeyValuePair<int, Dictionary<Element, List<Element>>> categoryElementGroup in spaceCategoriElementGroup.Value)
                    {
                        // The grouping key, which is a category id, is cast back to
                        // BuiltInCategory for the lookup, and a category that the lookup cannot
                        // find is skipped along with its elements.
                        Category category = categories.get_Item((BuiltInCategory)categoryElementGroup.Key);
                        if (category != null)
                        {
                            string categoryText = Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");
                            if (!String.IsNullOrEmpty(category.Name))
                                categoryText = category.Name;
                            categoryNode = new TreeNode(categoryText);
                            foreach (KeyValuePair<Element, List<Element>> mainElementAndJoinedElements in categoryElementGroup.Value)
                            {
                                // Entries with an empty joined list are skipped, so elements with
                                // no intersection never appear in this tree.
                                if (mainElementAndJoinedElements.Key != null && mainElementAndJoinedElements.Key.Id != null
                                    && mainElementAndJoinedElements.Value != null && mainElementAndJoinedElements.Value.Count > 0)
                                {
                                    // The flag is set before the row lookup, so the category and
                                    // space are attached even when this element has no data row
                                    // and therefore gets no node.
                                    addSpaceToTree = true;
                                    DataRow dataRow = GetDataRowByElementId(mainElementAndJoinedElements.Key.Id.IntegerValue);
                                    if (dataRow != null)
                                    {
                                        string mainElementCategory = String.Empty;
                                        string mainElementFamilyName = String.Empty;
                                        string mainElementTypeName = String.Empty;

                                        Autodesk.Revit.DB.Mechanical.Space spaceRoom = null;

                                        ElementInfoCS.GetFamilyAndTypeInfo(mainElementAndJoinedElements.Key, ref mainElementCategory, ref mainElementFamilyName, ref mainElementTypeName, ref spaceRoom);
                                        TreeNode mainElementNode = new TreeNode(mainElementTypeName + ";  ID : " + mainElementAndJoinedElements.Key.Id.IntegerValue);
                                        categoryNode.Nodes.Add(mainElementNode);
                                        if (!_treeRows.ContainsKey(mainElementNode))
                                        {
                                            _treeRows.Add(mainElementNode, new List<DataRow>());
                                        }
                                        _treeRows[mainElementNode].Add(dataRow);

                                        // The space group here always holds at least the current
                                        // category, so this test passes and every main element
                                        // node added in this loop is red.
                                        if (spaceCategoriElementGroup.Value != null && spaceCategoriElementGroup.Value.Count > 0)
                                        {
                                            mainElementNode.ForeColor = System.Drawing.Color.Red;
                                            foreach (Element joinElement in mainElementAndJoinedElements.Value)
                                            {
                                                if (joinElement != null && joinElement.Id != null && joinElement.Id.IntegerValue != mainElementAndJoinedElements.Key.Id.IntegerValue)
                                                {
                                                    dataRow = GetDataRowByElementId(joinElement.Id.IntegerValue);
                                                    if (dataRow != null)
                                                    {
                                                        string joinElementCategory = String.Empty;
                                                        string joinElementFamilyName = String.Empty;
                                                        string joinElementTypeName = String.Empty;

                                                        Autodesk.Revit.DB.Mechanical.Space spaceRoomJoinElement = null;

                                                        ElementInfoCS.GetFamilyAndTypeInfo(joinElement, ref joinElementCategory, ref joinElementFamilyName, ref joinElementTypeName, ref spaceRoomJoinElement);
                                                        TreeNode joinElementNode = new TreeNode(joinElementTypeName + ";  ID : " + joinElement.Id.IntegerValue);
                                                        mainElementNode.Nodes.Add(joinElementNode);
                                                        if (!_treeRows.ContainsKey(joinElementNode))
                                                        {
                                                            _treeRows.Add(joinElementNode, new List<DataRow>());
                                                        }
                                                        _treeRows[joinElementNode].Add(dataRow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // addSpaceToTree belongs to the space and is not reset between
                            // categories, so once one category qualifies, the later categories of
                            // the same space are attached as well.
                            if (addSpaceToTree)
                            {
                                spaceNode.Nodes.Add(categoryNode);
                            }
                        }
                    }

                    if (addSpaceToTree)
                    {
                        rootNode.Nodes.Add(spaceNode);
                    }
                }
            }

            

            // Nodes[0] is the root added above, so this expands the root, each space and each
            // category, leaves element nodes collapsed, and then selects the root.
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                treeView.Nodes[0].Expand();
                if (treeView.Nodes[0].Nodes != null && treeView.Nodes[0].Nodes.Count > 0)
                {
                    foreach (TreeNode spaceNode in treeView.Nodes[0].Nodes)
                    {
                        spaceNode.Expand();
                        if (spaceNode.Nodes != null && spaceNode.Nodes.Count > 0)
                        {
                            foreach (TreeNode categoryNode in spaceNode.Nodes)
                            {
                                categoryNode.Expand();
                            }
                        }
                    }
                }

                treeView.SelectedNode = treeView.Nodes[0];
            }
        }
        #endregion Intersection DataTable

        /// <summary>
        /// Loads the intersection inputs and builds the tree. It stores the table, visible columns,
        /// controller, linked document data, ElementsDictionary and elementSpaceDictionary, and
        /// records each main element by id in mainInterferenceCheckElements. It then takes
        /// _document and _uidoc from the active UI document, loads the filter and grouping fields
        /// from the controller, enables the grid tools, sets up the tree view controller and calls
        /// UpdateTree.
        /// </summary>
        public void InitIntersection(ExternalCommandData commandData, DataTable dataTable, List<String> visibleColumns, BidBrowserControler controler, Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, ITreeViewController treeViewController = null)
        {
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;
            _visibleColumns = visibleColumns;
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;
            this.InterferenceRunManagerTable = InterferenceRunManager;
            if (ElementsDictionary != null && ElementsDictionary.Count > 0)
            {
                // The map is created only when it is null, so repeated calls add to the existing
                // map, and an id that is already present keeps the element stored first.
                if (mainInterferenceCheckElements == null)
                {
                    mainInterferenceCheckElements = new Dictionary<int, Element>();
                }

                foreach (KeyValuePair<Element, List<Element>> mainElementAndJoinedElements in ElementsDictionary)
                {
                    try
                    {
                        if (mainElementAndJoinedElements.Key.Id != null && !mainInterferenceCheckElements.ContainsKey(mainElementAndJoinedElements.Key.Id.IntegerValue))
                        {
                            mainInterferenceCheckElements.Add(mainElementAndJoinedElements.Key.Id.IntegerValue, mainElementAndJoinedElements.Key);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // _document must be set before UpdateTree, because tree building reads categories and
            // elements from it.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);

            _controler.GetFilter(out _filter, out _filterSelected);
            // The grouping fields are the fields of the filter's deserialized selected
            // configuration.
            _groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;

            // A null controller is replaced by the default
            // SprinklerSystemIntersectTreeViewController. A supplied controller is kept when it is
            // of that type or of the reverse-space type. Either way, the controller receives a
            // back reference to this control through bidBrowser.
            if (treeViewController == null)
            {
                SprinklerSystemIntersectTreeViewController load = new SprinklerSystemIntersectTreeViewController();
                load.bidBrowser = this;
                this.treeViewController = load;
            }
            else
            {
                try
                {
                    if (treeViewController is SprinklerSystemIntersectTreeViewController)
                    {
                        var temp = treeViewController as SprinklerSystemIntersectTreeViewController;
                        temp.bidBrowser = this;
                        this.treeViewController = temp;
                    }
                    else
                    {
                        // For any other type the as cast yields null, so the bidBrowser assignment
                        // throws and the catch below installs the default controller.
                        var temp = treeViewController as SprinklerSystemIntersectTreeView_ReverseSpace_Controller;
                        temp.bidBrowser = this;
                        this.treeViewController = temp;
                    }
                }
                catch
                {
                    SprinklerSystemIntersectTreeViewController load = new SprinklerSystemIntersectTreeViewController();
                    load.bidBrowser = this;
                    this.treeViewController = load;
                }
            }

            _displayDTController = new ShowDataTableOpenings();

            UpdateTree();
        }

        /// <summary>
        /// Returns the dt rows for the elements that the given element intersects with. It selects
        /// the ElementRelations rows whose ElementID equals UniqueId, then collects the dt rows
        /// whose UNIQUEID matches each relation's JoinsToElementID. For example, relations (A, B)
        /// and (A, C) make a call with A return the rows for B and C. A row appears once for each
        /// relation that points to it, and no relations give an empty list.
        /// </summary>
        public List<DataRow> GetRelatedRowsInterference(String UniqueId, ref System.Data.DataTable dt)
        {
            List<DataRow> selectedRows = new List<DataRow>();

            // The id is placed between single quotes in a DataTable.Select filter expression.
            String query = "[ElementID] = '" + UniqueId + "'";

             DataRow[] rows = ElementRelations.Select(query);

            foreach(DataRow r in rows)
            {
                // The query is lazy and scans all of dt once per relation when it is enumerated
                // below.
                EnumerableRowCollection<DataRow> enumNumbersQuery = from _r in dt.AsEnumerable()
                                                            where _r.Field<String>(this.UNIQUEID) == r["JoinsToElementID"].ToString()
                                                            select _r;
                if (enumNumbersQuery != null)
                {
                    foreach (DataRow selectedRow in enumNumbersQuery)
                    {
                        selectedRows.Add(selectedRow);
                    }
                }
            }

            

            return selectedRows;        
        }

        #region RemoveFromELemetRelation

        /// <summary>
        /// Deletes the entries for each given unique id: ElementRelations rows that have the id as
        /// ElementID, and AdditionalInfo rows whose UNIQUE_ID equals it. Rows where the id appears
        /// only as JoinsToElementID are kept. Failures on one id or one row are swallowed, so the
        /// remaining ids are still processed.
        /// </summary>
        public void RemoveRowsFromRelatedElement(HashSet<String> ElementsID)
        {
            foreach (String UniqueId in ElementsID)
            {
                String query = "[ElementID] = '" + UniqueId + "'";

                DataRow[] rows = null;

                try
                {
                    // Select returns an array, so removing its rows from the table inside the loop
                    // does not disturb the enumeration.
                    rows = ElementRelations.Select(query);

                    if (rows != null && rows.Count() > 0)
                    {
                        foreach (DataRow r in rows)
                        {
                            try
                            {
                                ElementRelations.Rows.Remove(r);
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
                

                //additionalinfo

                query = "[UNIQUE_ID] = '" + UniqueId + "'";

                rows = null;

                try
                {
                    rows = AdditionalInfo.Select(query);

                    if (rows != null && rows.Count() > 0)
                    {
                        foreach (DataRow r in rows)
                        {
                            try
                            {
                                AdditionalInfo.Rows.Remove(r);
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
        }
        #endregion

        /// <summary>
        /// Works the other way round from GetRelatedRowsInterference. It selects the relations
        /// whose JoinsToElementID equals UniqueId and returns the dt rows whose UNIQUEID matches
        /// each relation's ElementID, so with relation (A, B) a call with B returns the row for A.
        /// Repeats and empty results behave as in the forward lookup.
        /// </summary>
        public List<DataRow> GetRelatedRowsInterferenceReverse(String UniqueId, ref System.Data.DataTable dt)
        {
            List<DataRow> selectedRows = new List<DataRow>();

            String query = "[JoinsToElementID] = '" + UniqueId + "'";

            DataRow[] rows = ElementRelations.Select(query);

            foreach (DataRow r in rows)
            {
                EnumerableRowCollection<DataRow> enumNumbersQuery = from _r in dt.AsEnumerable()
                                                                    where _r.Field<String>(this.UNIQUEID) == r["ElementID"].ToString()
                                                                    select _r;
                if (enumNumbersQuery != null)
                {
                    foreach (DataRow selectedRow in enumNumbersQuery)
                    {
                        selectedRows.Add(selectedRow);
                    }
                }
            }

            return selectedRows;
        }

        /// <summary>
        /// Returns the first dt row whose UNIQUEID column equals UniqueId. It returns null when
        /// nothing matches or when the lookup throws, for example because a value cannot be read as
        /// a string.
        /// </summary>
        public DataRow GetRowByUNIQUEID(String UniqueId, ref System.Data.DataTable dt)
        {
            DataRow selectedRow = null;

            try
            {
                selectedRow = null;
                EnumerableRowCollection<DataRow> enumNumbersQuery = from _r in dt.AsEnumerable()
                                                                    where _r.Field<String>(this.UNIQUEID) == UniqueId
                                                                    select _r;
                if (enumNumbersQuery != null)
                {
                    // The break stops at the first match, so later rows with the same id are
                    // ignored.
                    foreach (DataRow r in enumNumbersQuery)
                    {
                        selectedRow = r;
                        break;
                    }
                }

                return selectedRow;
            }
            catch
            { 
                return null;
            }
        }

        /// <summary>
        /// Finds an element's spatial element through the relation tables. It looks up the id first
        /// as an ElementID and, if no relation has it there, as a JoinsToElementID. In both cases
        /// the first relation's ElementID, the main element, selects the AdditionalInfo row, and
        /// that row's SpatialElementId is resolved in the active document. So with relation (A, B),
        /// a call with B returns A's spatial element. Any step that finds nothing or throws gives
        /// null.
        /// </summary>
        public SpatialElement GetSpatialElementFromReletions(String uid)
        {
            try
            {
                String query = "[ElementID] = '" + uid + "'";

                DataRow[] rows = ElementRelations.Select(query);

                if (rows == null || rows != null && rows.Count() == 0)
                {
                    query = "[JoinsToElementID] = '" + uid + "'";

                    rows = ElementRelations.Select(query);

                }

                if (rows == null || rows != null && rows.Count() == 0)
                    return null;

                // The main element's id, not necessarily uid, keys the AdditionalInfo lookup, so
                // joined elements share their main element's space.
                String query1 = "[" + this.UNIQUEID + "] = '" + rows[0]["ElementID"] + "'";

                DataRow[] rows1 = AdditionalInfo.Select(query1);

                if (rows1 == null || rows1 != null && rows1.Count() == 0)
                    return null;

                // The cell is unboxed directly to int, so it must hold an Int32, and anything else
                // throws into the catch that returns null. An element that is not a SpatialElement
                // also gives null through the as cast.
                SpatialElement spatialElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, (int)rows1[0]["SpatialElementId"]) as SpatialElement;

                return spatialElement;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Resolves spatialId in the active document and returns it only if it is a SpatialElement.
        /// A failed lookup or any other element type gives null.
        /// </summary>
        public SpatialElement GetSpatialElement(int spatialId)
        {
            try
            {
                return ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, spatialId) as SpatialElement;
            }
            catch
            {
                return null;
            }
        }

    }
}
