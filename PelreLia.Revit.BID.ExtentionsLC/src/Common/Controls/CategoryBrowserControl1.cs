/*
 * Shows the family types of a Revit document as a tree of category roots, family groups and type
 * leaves, next to a list of 128x128 previews. Each Init overload, and SetFilteredFamilies, first
 * rebuilds the DataTable through InitDataTable and fills rows from the document. The tree is then
 * built from those rows or straight from element collectors, and each node's Tag holds a
 * TreeNodeTagInfo carrying ids and a preview. Selecting a node runs familyTree_AfterSelect, which
 * fills ListViewImages from those tags; selecting one item stores its ElementId in
 * selectedElementId. The flags changeImage, assemblys and fsTag change which preview, caption and
 * item Tag are used. Every fill method reads the active document through _commandData, so an Init
 * overload must have set it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class CategoryBrowserControl1 : UserControl
    {
        /// <summary>
        /// Read only by addTypeImagesToListView(ElementId): while onlyOne is true, that method
        /// lists only the symbols whose Name equals oneElementName.
        /// </summary>
        private bool onlyOne = true;
        private string oneElementName = "";

        /// <summary>
        /// _searchRequest
        /// </summary>
        public static SearchRequestManager _searchRequest;

        /// <summary>
        /// Starts true; FamilyInstanceTag sets it to false. The list builders then take element.Id,
        /// not the tag's id, as the item Tag, and addTypeImagesToListView(ElementId) leaves the Tag
        /// unset on its onlyOne path.
        /// </summary>
        private bool fsTag = true;
        /// <summary>
        /// While true, the tree builders give window and door types the preview of the type
        /// returned by GetAssemblyId. Set by the assemblies Init overload and by
        /// changeTypeImagesWithAssemblies, and read only when a tree is built.
        /// </summary>
        bool changeImage = true;

        /// <summary>
        /// CategoryBrowserControl1
        /// </summary>
        public CategoryBrowserControl1()
        {
            // Creates the child controls and subscribes familyTree_AfterSelect,
            // ListViewImages_ItemDrag and both SelectedIndexChanged handlers. Every other member
            // touches those controls, so this call must come first.
            InitializeComponent();
        }

        /// <summary>
        /// DragDropEvent
        /// </summary>
        public event EventHandler DragDropEvent;

        /// <summary>
        /// Set by each Init overload. Every collector and GetElement call goes through
        /// _commandData.Application.ActiveUIDocument.Document, so calling a fill method before any
        /// Init dereferences null.
        /// </summary>
        private ExternalCommandData _commandData = null;

        /// <summary>
        /// Category ids passed to the families-hash Init overloads. SetFilteredFamilies checks it
        /// only when _catId is null, and fillTreeViewFiltered walks it as its list of categories.
        /// </summary>
        private HashSet<ElementId> familyHash;

        /// <summary>
        /// Updated by ListViewImages_SelectedIndexChanged_1 from the Tag of the single selected
        /// item.
        /// </summary>
        private ElementId selectedElementId = null;

        List<int> _curtainWallIds;

        private System.Windows.Forms.Form _BIDForm;

        EventHandler _handler = null;

        private bool onlyOneFamily = false;

        private bool onlySkylight;

        /// <summary>
        /// AssemblyWindowVisible
        /// </summary>
        public void AssemblyWindowVisible()
        {
            // Widens the assembly list. In the designer it sits in a 0-pixel absolute row at size
            // 0x0, so it has to be docked to Fill before it can take the space that the new row
            // styles give it.
            this.assemblyListView.Dock = DockStyle.Fill;

            // Row 0, holding ListViewImages, becomes a fixed 210-pixel band, and row 1 takes the
            // rest. For example, a control 447 pixels high leaves about 237 pixels for
            // assemblyListView.
            RowStyle rs = new RowStyle(SizeType.Absolute, 210);
            RowStyle rs1 = new RowStyle(SizeType.Percent, 100);
            this.tableLayoutPanel3.RowStyles[0] = rs;
            this.tableLayoutPanel3.RowStyles[1] = rs1;

            // Repaints so the new row sizes show at once, without waiting for the next layout
            // pass.
            this.Refresh();
        }

        private bool showAllFamilySymbols;

        /// <summary>
        /// Category given to the single-category Init overloads. SetFilteredFamilies and
        /// removeFamilyFormDataTable rebuild the tree from it, and it stays null until one of those
        /// overloads has run.
        /// </summary>
        private ElementId _catId;

        /// <summary>
        /// DataTable
        /// </summary>
        public DataTable DataTable
        {
            // Exposes _dataTable. InitDataTable replaces the instance, so a reference a caller
            // took before a later Init or SetFilteredFamilies no longer reflects the tree.
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        private DataTable _dataTable;

        /// <summary>
        /// Same columns as _dataTable except InstanceID. Filled by the two
        /// FillDataTableAssembliesForReplace methods together with assemblyListView; the tree
        /// builders read only _dataTable.
        /// </summary>
        private DataTable _dataTableAssemblies;

        /// <summary>
        /// ShowAllFamilySymbols
        /// </summary>
        public bool ShowAllFamilySymbols
        {
            set
            {
                // After clearing the list, the setter sets the selected node to null and then back
                // to the same node. That makes the reassignment count as a change, so AfterSelect
                // runs and familyTree_AfterSelect refills ListViewImages. When no node was
                // selected, both assignments are null and the list stays empty.
                this.showAllFamilySymbols = value;
                ListViewImages.Clear();
                TreeNode selected = this.familyTree.SelectedNode;
                this.familyTree.SelectedNode = null;
                this.familyTree.SelectedNode = selected;
                ListViewImages.Refresh();
            }
            get { return this.showAllFamilySymbols; }
        }

        /// <summary>
        /// Set to true by the assemblies Init overload. While true, every list caption gets " / "
        /// plus getWxH and, when GetAssemblyId finds one, a second line naming the assembly's
        /// family and size.
        /// </summary>
        private bool assemblys = false;


        /// <summary>
        /// Init
        /// </summary>
        public void Init(ExternalCommandData commandData, ElementId categoryId, List<Element> initialSelectedElements = null)
        {
            // Replaces both tables, so rows from any earlier Init are gone before the new category
            // is loaded. The tree itself is cleared later, in fillTreeView.
            InitDataTable();



            HashSet<int> intialElementsTypeId = null;

            try
            {
                // With no explicit selection, the FamilyInstance elements of the current Revit
                // selection are used instead. The null checks and the empty catch leave
                // initialSelectedElements null whenever the selection cannot be read.
                if (initialSelectedElements == null && commandData != null && commandData.Application != null && commandData.Application.ActiveUIDocument != null && commandData.Application.ActiveUIDocument.Selection != null &&
                    commandData.Application.ActiveUIDocument.Selection.Elements != null && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e != null && e is FamilyInstance)
                        {
                            initialSelectedElements.Add(e);
                        }
                    }
                }
            }
            catch
            { }

            // Reduces the selection to distinct symbol ids. For example, instances of types 101,
            // 101 and 205 give the set {101, 205}. An instance whose Symbol throws is skipped.
            if (initialSelectedElements != null && initialSelectedElements.Count > 0)
            {
                intialElementsTypeId = new HashSet<int>();
                foreach (Element e in initialSelectedElements)
                {
                    if (e is FamilyInstance)
                    {
                        try
                        {
                            var f = ((FamilyInstance)e).Symbol;
                            if (f != null && f.Id != null && !intialElementsTypeId.Contains(f.Id.IntegerValue))
                                intialElementsTypeId.Add(f.Id.IntegerValue);
                        }
                        catch
                        { }
                    }
                }
            }

            // _catId must be stored here, because removeFamilyFormDataTable later rebuilds the
            // tree from it.
            this._catId = categoryId;
            this._commandData = commandData;

            // fillTreeView already selects the root. _nodeSelected is reset afterwards so that
            // SetExpandedNode can move the selection to the first leaf that matches the Revit
            // selection.
            FillDataTable(categoryId);
            fillTreeView(categoryId);
            _nodeSelected = false;

            // Falls back to the first node when there is no selection, when the list is empty, or
            // when no selected element produced a type id (an empty set).
            if (initialSelectedElements == null || (initialSelectedElements != null && initialSelectedElements.Count == 0) || (intialElementsTypeId != null && intialElementsTypeId.Count == 0))
            {
                SelectFirstNode();
            }
            else
            {
                // Walks every root recursively. The first leaf whose type id is in the set becomes
                // selected, and every matching leaf and its ancestors are expanded. If nothing
                // matched, the root is selected again.
                if (familyTree.Nodes.Count > 0)
                {
                    foreach (TreeNode node in familyTree.Nodes)
                    {
                        SetExpandedNode(node, intialElementsTypeId);
                    }
                    if (!_nodeSelected)
                        SelectFirstNode();
                }
            }

        }

        /// <summary>
        /// Selects Nodes[0], the category root in a single-category tree, and expands it. The
        /// selection raises AfterSelect, which lists every type preview of that category. Does
        /// nothing when the tree is empty.
        /// </summary>
        private void SelectFirstNode()
        {
            if (familyTree.Nodes.Count > 0)
            {
                this.familyTree.SelectedNode = this.familyTree.Nodes[0];
                this.familyTree.SelectedNode.Expand();
            }
        }

        /// <summary>
        /// Shared by the callers and the recursive SetExpandedNode. Callers reset it to false
        /// before the walk, so only the first matching leaf takes the selection.
        /// </summary>
        bool _nodeSelected;

        /// <summary>
        /// Depth-first walk. A node counts as a match only when its tag is a TreeNodeTagInfo whose
        /// TypeId is set and is in the set. Root tags are built with null in that position, so
        /// roots never match. For example, with {205}, the leaf for type 205 is selected and
        /// expanded, and so are its group and root.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {

            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        var tag = node.Tag as TreeNodeTagInfo;
                        // The as-cast gives null for a tag of any other type, so such nodes are
                        // skipped rather than throwing. Any exception from the id lookup is
                        // swallowed by the surrounding catch.
                        if (tag != null && tag.TypeId != null && intialElementsTypeId.Contains(tag.TypeId.IntegerValue))
                        {
                            node.Expand();

                            if (!_nodeSelected)
                            {
                                familyTree.SelectedNode = node;
                                _nodeSelected = true;
                            }


                            // Climbs the Parent chain and expands each ancestor until it reaches a
                            // node with no parent, so the matched leaf becomes visible.
                            if (node.Parent != null)
                            {
                                bool loop = true;
                                TreeNode parentNode = node.Parent;
                                while (loop)
                                {
                                    parentNode.Expand();
                                    parentNode = parentNode.Parent;
                                    if (parentNode == null)
                                        loop = false;
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
                // Recursion goes on below a node even after it matched. This lets several leaves
                // carrying the same type id all be expanded, while only the first one is selected.
                foreach (TreeNode nextNode in node.Nodes)
                    SetExpandedNode(nextNode, intialElementsTypeId);
            }
            
        }

        /// <summary>
        /// Sets changeImage and assemblys before anything is built, because fillTreeView reads
        /// changeImage and the list builders read assemblys. Then the tables are reset, _catId and
        /// _commandData are stored, and the three fill steps run in a fixed order.
        /// </summary>
        public void Init(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, bool showAssembies)
        {
            changeImage = true;
            this.assemblys = true;
            InitDataTable();

            this._catId = categoryId;
            this._commandData = commandData;
            // Fills _dataTableAssemblies and adds items to assemblyListView and
            // imageListAssemblies. Neither of those two controls is cleared here, so calling this
            // overload again adds to what is already listed.
            FillDataTableAssembliesForReplace(categoryId);
            // Fills _dataTable with one row per distinct family among the selected ids, including
            // the InstanceID that fillTreeView uses when it looks for an assembly.
            FillDataTableAssemblies(categoryId, selectedElementsIds);

            // Builds the tree from the rows just added and selects the root, which lists all of
            // their previews.
            fillTreeView(categoryId);

        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> familiesHash)
        {
            // FillDataTable(HashSet) clears and builds the tree in the same pass that adds the
            // rows, but selects no node. Selection is left to ReselectLeavesForWindowsCase when
            // _reselectLeavesForWindowsCase is true.
            this.InitDataTable();
            this.familyHash = familiesHash;
            this._commandData = commandData;

            this.FillDataTable(familiesHash);
            if (_reselectLeavesForWindowsCase)
                ReselectLeavesForWindowsCase();
        }

        public void Init(ExternalCommandData commandData, HashSet<ElementId> familiesHash, bool filteredFamilies)
        {
            // The table reset happens inside SetFilteredFamilies. Unlike the overload above, this
            // one always reselects, whatever the value of _reselectLeavesForWindowsCase.
            this._commandData = commandData;
            this.familyHash = familiesHash;
            this.SetFilteredFamilies(familiesHash);
            ReselectLeavesForWindowsCase();
        }

        public void SetFilteredFamilies(HashSet<ElementId> filteredFamilies)
        {
            // Rows come from FillDataTableFromFamilyIdList. If a category was loaded earlier, the
            // tree is rebuilt from those rows. Otherwise, if familyHash is set, the tree is built
            // straight from the ids. If both are null, the table is filled but the tree is left as
            // it was.
            this.InitDataTable();
            this.FillDataTableFromFamilyIdList(filteredFamilies);
            // Takes priority over familyHash. A control first set up with a single category keeps
            // grouping under that category, even when the ids given here belong to others.
            if (_catId != null)
            {
                fillTreeView(_catId);
            }
            else if (familyHash != null)
            {
                this.familyTree.Nodes.Clear();
                this.fillTreeViewFiltered(filteredFamilies);
            }
        }

        /// <summary>
        /// Each id may name a Family, which adds a row for every one of its symbols, or a
        /// FamilySymbol, which adds just that row. Ids resolving to anything else are ignored, and
        /// InstanceID stays DBNull in every row.
        /// </summary>
        private void FillDataTableFromFamilyIdList(HashSet<ElementId> filteredFamilies)
        {
            foreach (ElementId familyId in filteredFamilies)
            {
                Element elt = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, familyId);
                if (elt is Family)
                {
                    Family fam = elt as Family;
                    // Category and family come from the symbol, so each row repeats the data of
                    // its family; fillTreeView later groups the rows by the FamilyName column.
                    foreach (FamilySymbol fs in fam.Symbols)
                    {
                        DataRow myRow;
                        myRow = this.DataTable.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = fs.Family.Id;
                        myRow["FamilyName"] = fs.Family.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                }
                else if (elt is FamilySymbol)
                {
                    FamilySymbol fs = elt as FamilySymbol;
                    DataRow myRow;
                    myRow = this.DataTable.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = fs.Family.Id;
                    myRow["FamilyName"] = fs.Family.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(myRow);
                }
            }

        }

        /// <summary>
        /// Only trees built after this call are affected; nodes that already exist keep their
        /// preview.
        /// </summary>
        public void changeTypeImagesWithAssemblies(bool value) {
                this.changeImage = value;
            }

        /// <summary>
        /// Groups every _dataTable row by FamilyName, with groups sorted by name, and builds a
        /// single root for catId that holds one group per family and one leaf per row. Each row's
        /// element is fetched again by TypeID to get its category, its preview and, for windows and
        /// doors, its assembly.
        /// </summary>
        private void fillTreeView(ElementId catId)
        {
            // The anonymous pair holds the same row twice, so the grouping key and the grouped
            // value come from one row. Lookups such as "TypeId" and "InstanceId" still reach the
            // "TypeID" and "InstanceID" columns, because DataTable column names match without
            // regard to case.
            var list = (from myRow in this.DataTable.AsEnumerable()
                        select new
                        {
                            myRow,
                            fs = myRow
                        })
                  .GroupBy(pair => pair.myRow.Field<String>("FamilyName"), pair => pair.fs)
                  .OrderBy(g => g.Key);

            // Clearing first lets this run again, from removeFamilyFormDataTable for example,
            // without the tree gaining a second root.
            familyTree.Nodes.Clear();

            bool flag = false;
            // The root is added even when the table is empty, so after this method the tree always
            // holds one node. Its text stays empty in that case, and its tag carries no type.
            TreeNode rootNode = new TreeNode();
            rootNode.Tag =  new TreeNodeTagInfo(catId, null, null);

            foreach (var g in list)
            {
                TreeNode group = new TreeNode(g.Key.ToString());
                FamilySymbol firstfamilyType = null;
                foreach (var myRow in g)
                {
                    TreeNode node = new TreeNode(myRow["TypeName"].ToString());

                    ElementId myId = (ElementId)myRow["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, myId);
                    // The first row's category names the root. In practice all rows share catId,
                    // so any row would give the same name.
                    if (!flag)
                    {
                        rootNode.Text = typeElement.Category.Name;
                        flag = true;
                    }

                    // The FillDataTable variants add only FamilySymbol rows, so this cast holds
                    // for them; a row naming any other kind of element would throw here.
                    FamilySymbol elementFs = (FamilySymbol)typeElement;
                    firstfamilyType = elementFs;

                    /// TreeNode tag for preview image
                    TreeNodeTagInfo treeNodeTag = null;

                    if (changeImage)
                    {
                        // A linked assembly type is looked up only for the categories OST_Windows and
                        // OST_Doors. Other categories go straight to the instance lookup below.
                        var assemblyId = (catId.IntegerValue == (int)BuiltInCategory.OST_Windows) ? GetAssemblyId(elementFs) : (catId.IntegerValue == (int)BuiltInCategory.OST_Doors) ? GetAssemblyId(elementFs) : null;
                        // When the type has no assembly, the instance recorded in InstanceID is
                        // tried instead. Only rows from FillDataTableAssemblies carry one; for
                        // other rows the DBNull value makes the cast throw, the catch logs it, and
                        // assemblyId stays null.
                        if (assemblyId == null)
                        {
                            try
                            {
                                // Rows from FillDataTableAssemblies hold the id of a placed
                                // instance here, which is why GetAssemblyId is called on an
                                // instance in this branch and not on the type.
                                var instId = (ElementId)myRow["InstanceId"];
                                if (instId != null)
                                {
                                    var inst = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, instId);
                                    assemblyId = GetAssemblyId(inst);
                                }
                            }
                            catch (System.Exception ex) { DebugUtilities.WriteLine(ex); }
                        }

                        // The leaf shows the preview of the assembly type in place of its own. The
                        // direct cast throws if the id held by the assembly parameter names
                        // anything other than a FamilySymbol.
                        if (assemblyId != null)
                        {
                            Element elemAssemblyHolder = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                            FamilySymbol fsAssembly = (FamilySymbol)elemAssemblyHolder;

                            treeNodeTag = new TreeNodeTagInfo(catId, (ElementId)myRow["TypeId"], fsAssembly.GetPreviewImage(new System.Drawing.Size(128, 128)));
                        }
                        else
                        {
                            treeNodeTag = new TreeNodeTagInfo(catId, (ElementId)myRow["TypeId"], elementFs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                        }
                    }
                    else
                    {



                        treeNodeTag = new TreeNodeTagInfo(catId, (ElementId)myRow["TypeId"], elementFs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                    }
                    node.Tag = treeNodeTag;

                    group.Nodes.Add(node);
                }
                
                // firstfamilyType holds the last symbol visited, not the first. Every row in the
                // group shares one family name, so its Family.Id stands for the group. GroupBy
                // never yields an empty group, so it is never null here.
                group.Tag = new TreeNodeTagInfo(catId, firstfamilyType.Family.Id, null);
                rootNode.Nodes.Add(group);
            }
           

            this.familyTree.Nodes.Add(rootNode);

            // The root was always added above, so this branch always runs. Setting null and then
            // Nodes[0] makes AfterSelect fire even if that node was already selected, so all
            // previews are listed.
            if (familyTree.Nodes.Count != 0)
            {
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = familyTree.Nodes[0];
                ListViewImages.Refresh();
            }
            else
            {
                ListViewImages.Clear();
            }
        }

        /// <summary>
        /// Reads the parameter named by WindowsAssemblyName.AssemblyParameterName from the element
        /// and, for an instance, also from its Symbol; for a symbol both reads hit the same
        /// element. Elements that are neither an instance nor a symbol give null.
        /// </summary>
        public Autodesk.Revit.DB.ElementId GetAssemblyId(Element window) {
            Autodesk.Revit.DB.ElementId winAssemblyId = null;
            Autodesk.Revit.DB.ElementId typeAssemblyId = null;
            if (window is FamilyInstance)
            {
                var fi = window as FamilyInstance;
                // typeAssemblyId holds the instance's own value and winAssemblyId holds its type's
                // value. The casts assume that GetParameterValue returns an ElementId or null for
                // this parameter.
                typeAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName);
                winAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                typeAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
                winAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue((FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
            }

            // If exactly one value is set, it is returned. If both are set, the id comes back only
            // when == holds between them; otherwise the result is null. For example, instance 501
            // with type null gives 501, both 501 gives 501, and instance 501 with type 502 gives
            // null.
            if (typeAssemblyId != null && winAssemblyId == null)
                return typeAssemblyId;
            else if (typeAssemblyId == null && winAssemblyId != null)
                return winAssemblyId;
            else if (typeAssemblyId != null && winAssemblyId != null && typeAssemblyId == winAssemblyId)
                return winAssemblyId;
            else
                return null;
        }

        /// <summary>
        /// Draws the tree from ids without using the table. Family ids are grouped under the
        /// categories listed in familyHash. At the first id that resolves to a FamilySymbol, the
        /// symbol ids are grouped by their own category and family names, and then both loops stop.
        /// Any exception is logged, which can leave the tree partly built.
        /// </summary>
        private void fillTreeViewFiltered(HashSet<ElementId> filteredFamilies)
        {
            try
            {
                // Deferred query: only ids that resolve to a FamilySymbol pass the Where, and they
                // are grouped by category name and then by family name. It is evaluated only when
                // the symbol branch enumerates it.
                var elementsToList =
                filteredFamilies.Select(e => new { fs = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, e) as FamilySymbol }).Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Category.Name, pair => pair.fs)
                                    .Select(g => new { Category = g.Key, SubGroups = g.GroupBy(c => c.Family.Name) });

                bool thereWasAFamily = false;
                // Outer loop over the category ids in familyHash. Each category whose families
                // appear among the ids gets one root, created the first time such a family is met.
                foreach (ElementId categoryId in this.familyHash)
                {
                    TreeNode rootNode = null;
                    foreach (ElementId familyId in filteredFamilies)
                    {
                        Element elt = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, familyId);
                        // A Family id yields a group holding all of its symbols, and it lands
                        // under this root only when its FamilyCategory matches the current
                        // category.
                        if (elt is Family)
                        {
                            Family fam = elt as Family;
                            if (fam.FamilyCategory.Id == categoryId)
                            {
                                if (rootNode == null)
                                {
                                    rootNode = new TreeNode(fam.FamilyCategory.Name);
                                    rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
                                }
                                TreeNode group = new TreeNode(fam.Name);
                                foreach (FamilySymbol fs in fam.Symbols)
                                {
                                    TreeNode node = new TreeNode(fs.Name);
                                    TreeNodeTagInfo treeNodeTag = null;
                                    if (changeImage)
                                    {
                                        var assemblyId = (categoryId.IntegerValue == (int)BuiltInCategory.OST_Windows) ? GetAssemblyId(fs) : (categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors) ? GetAssemblyId(fs) : null;
                                        if (assemblyId != null)
                                        {
                                            Element elemAssemblyHolder = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                                            FamilySymbol fsAssembly = (FamilySymbol)elemAssemblyHolder;

                                            treeNodeTag = new TreeNodeTagInfo(categoryId,
                                                fs.Id, fsAssembly.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                        }
                                        else
                                        {
                                            treeNodeTag = new TreeNodeTagInfo(categoryId,
                                                fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                        }
                                    }
                                    else
                                    {
                                        treeNodeTag = new TreeNodeTagInfo(categoryId,
                                            fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                    }
                                    node.Tag = treeNodeTag;
                                    group.Nodes.Add(node);
                                }
                                group.Tag = new TreeNodeTagInfo(categoryId, fam.Id, null);
                                rootNode.Nodes.Add(group);
                            }
                        }
                        else if (elt is FamilySymbol)
                        {
                            // Builds one root per category-name group and one tree group per
                            // family-name subgroup of the symbol ids, no matter which category the
                            // outer loop is on.
                            foreach (var g in elementsToList)
                            {
                                rootNode = null;
                                foreach (var g2 in g.SubGroups)
                                {
                                    TreeNode group = null;
                                    FamilySymbol firstfamilyType = null;
                                    foreach (FamilySymbol fs in g2)
                                    {
                                        if (rootNode == null)
                                        {
                                            rootNode = new TreeNode(fs.Category.Name);
                                            rootNode.Tag = new TreeNodeTagInfo(fs.Category.Id, null, null);
                                        }
                                        if (group == null)
                                        {
                                            group = new TreeNode(g2.Key.ToString());
                                        }
                                        TreeNode node = new TreeNode(fs.Name);
                                        firstfamilyType = fs;

                                        TreeNodeTagInfo treeNodeTag = null;
                                        if (changeImage)
                                        {
                                            var assemblyId = (firstfamilyType.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) ? GetAssemblyId(fs) : (firstfamilyType.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors) ? GetAssemblyId(fs) : null;
                                            if (assemblyId != null)
                                            {
                                                Element elemAssemblyHolder = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                                                FamilySymbol fsAssembly = (FamilySymbol)elemAssemblyHolder;

                                                treeNodeTag = new TreeNodeTagInfo(categoryId,
                                                    fs.Id, fsAssembly.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                            }
                                            else
                                            {
                                                treeNodeTag = new TreeNodeTagInfo(fs.Category.Id,
                                                    fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                            }
                                        }
                                        else
                                        {
                                            treeNodeTag = new TreeNodeTagInfo(fs.Category.Id,
                                                fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                        }
                                        node.Tag = treeNodeTag;
                                        group.Nodes.Add(node);
                                        group.Tag = new TreeNodeTagInfo(fs.Category.Id,
                                            firstfamilyType.Family.Id, null);
                                    }
                                    // Groups without leaves are dropped, and below, roots without
                                    // groups are never added, so no empty branch is shown.
                                    if (group != null)
                                        if (group.Nodes.Count > 0)
                                            rootNode.Nodes.Add(group);
                                }
                                if (rootNode != null)
                                    if (rootNode.Nodes.Count > 0)
                                        familyTree.Nodes.Add(rootNode);
                            }
                            // Setting the flag and breaking stop both loops. The symbol ids have
                            // already been drawn in full, so going through the other categories
                            // would add them a second time.
                            thereWasAFamily = true;
                            break;
                        }
                    }
                    if (thereWasAFamily)
                    {
                        break;
                    }
                    else
                    {
                        if (rootNode != null) familyTree.Nodes.Add(rootNode);
                    }
                }
                // When at least one root was added, the first is selected through null so that
                // AfterSelect lists its previews. When nothing was added, the list is cleared so
                // no stale previews remain.
                if (familyTree.Nodes.Count != 0)
                {
                    familyTree.SelectedNode = null;
                    familyTree.SelectedNode = familyTree.Nodes[0];
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                }
            }
            catch (Exception ex)
            { DebugUtilities.WriteLine(ex); }
        }

        /// <summary>
        /// Builds one root for each category in familyHash that has element types, straight from
        /// collectors, applying the same assembly preview swap as fillTreeView. It adds to the tree
        /// without clearing it first.
        /// </summary>
        private void fillTreeView()
        {
            foreach (ElementId categoryId in this.familyHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                // Categories without element types are skipped, so they get no root. elements[0]
                // below is safe only because of this check.
                if (elements.Count == 0)
                {
                    continue;
                }

                var elementsToList = elements
                                    .Select(e => new { fs = e as FamilySymbol })
                                    .Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                    .OrderBy(g => g.Key);

                // The root is named after the first element type's category. If none of the types
                // is a FamilySymbol, the root is still added, with no groups under it.
                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

                foreach (var g in elementsToList)
                {
                    TreeNode group = new TreeNode(g.Key.ToString());
                    FamilySymbol firstfamilyType = null;
                    foreach (var g2 in g)
                    {
                        TreeNode node = new TreeNode(g2.Name);

                        firstfamilyType = g2;

                        /// TreeNode tag for preview image
                        TreeNodeTagInfo treeNodeTag = null;
                        if (changeImage)
                        {
                            var assemblyId = (categoryId.IntegerValue == (int)BuiltInCategory.OST_Windows) ? GetAssemblyId(g2) : (categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors) ? GetAssemblyId(g2) : null;
                            if (assemblyId != null)
                            {
                                Element elemAssemblyHolder = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                                FamilySymbol fsAssembly = (FamilySymbol)elemAssemblyHolder;

                                treeNodeTag = new TreeNodeTagInfo(categoryId,
                                    g2.Id, fsAssembly.GetPreviewImage(new System.Drawing.Size(128, 128)));
                            }
                            else
                            {
                                treeNodeTag = new TreeNodeTagInfo(categoryId,
                                    g2.Id, g2.GetPreviewImage(new System.Drawing.Size(128, 128)));
                            }
                        }
                        else
                        {
                            treeNodeTag = new TreeNodeTagInfo(categoryId,
                                g2.Id, g2.GetPreviewImage(new System.Drawing.Size(128, 128)));
                        }
                        node.Tag = treeNodeTag;

                        group.Nodes.Add(node);
                    }
                    // GroupBy never yields an empty group, so firstfamilyType is always set at
                    // this point and stands for the group's family.
                    group.Tag = new TreeNodeTagInfo(categoryId, firstfamilyType.Family.Id, null);
                    rootNode.Nodes.Add(group);
                }

                this.familyTree.Nodes.Add(rootNode);
            }
        }
        /// <summary>
        /// Replaces the caller's set with a new one holding the ids of 39 fixed built-in
        /// categories. Because the parameter is passed by ref, whatever set the caller passed in is
        /// discarded. A HashSet has no defined order, so the roots built from it may not follow
        /// this list.
        /// </summary>
        private static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash)
        {
            Categories cats = oDocument.Settings.Categories;
            Category cat = null;
            familyHash = new HashSet<ElementId>();
            cat = cats[BuiltInCategory.OST_DuctTerminal];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_BoundaryConditions];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_CableTrayFitting];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Casework];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Columns];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_CommunicationDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_ConduitFitting];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_DataDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Doors];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_DuctAccessory];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_DuctFitting];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_ElectricalEquipment];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_ElectricalFixtures];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Entourage];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_FireAlarmDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Furniture];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_FurnitureSystems];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_GenericModel];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_LightingDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_LightingFixtures];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Mass];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_MechanicalEquipment];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_NurseCallDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Parking];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_PipeAccessory];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_PipeFitting];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Planting];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_PlumbingFixtures];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_SecurityDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Site];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_SpecialityEquipment];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Sprinklers];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_StructuralColumns];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_StructConnections];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_StructuralFoundation];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_StructuralFraming];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_StructuralStiffener];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_TelephoneDevices];
            familyHash.Add(cat.Id);
            cat = cats[BuiltInCategory.OST_Windows];
            familyHash.Add(cat.Id);
        }

        /// <summary>
        /// assemblyListView_SelectedIndexChanged
        /// </summary>
        private void assemblyListView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Builds a width-x-height label from the WINDOW_WIDTH and WINDOW_HEIGHT strings, with
        /// their decimals cut, and borrows the spacing and the suffix from the type's own name.
        /// Used by GetAssemblysWidthHeightAsString.
        /// </summary>
        private string FormatDefaultName(FamilySymbol elementFs) {
            string first = string.Empty;
            string second = string.Empty;
            string separatorX = string.Empty;
            double double1 = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
            double double2 = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
            string stringNumber1 = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
            string stringNumber2 = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
            getWithoutEmptyDecimals(double1, double2, ref stringNumber1, ref stringNumber2);

            // For a type named "900 x 1200 mm", the regex gives first = " ", separatorX = "x" and
            // second = " mm". A name with no match leaves all three empty.
            findUnitNameAddin(elementFs.Name, ref first, ref second, ref separatorX);

            string res = string.Empty;
            // With no separator found, "x" is used. For example, widths "900" and heights "1200"
            // with no match in the name give "900x1200".
            if (separatorX == "")
                separatorX = "x";
            if (first.Length > 0)
            {
                first = first.Replace(" ", "");
                if (first == "")
                    first = " ";
            }
            // A first that held only spaces becomes one space on each side of the separator, so
            // "900 x 1200 mm" comes back as "900 x 1200 mm". Any other text goes before the
            // separator only; for example "mm " gives "900mmx1200" plus the suffix.
            if (first == " ")
                res = stringNumber2 + first + separatorX + first + stringNumber1 + second;
            else
                res = stringNumber2 + first + separatorX + stringNumber1 + second;

            return res;
        }



        /// <summary>
        /// Splits a name of the form "&lt;digits&gt;&lt;text&gt;x&lt;digits&gt;&lt;text&gt;" into
        /// the text after the first number, the separator and the text after the second number.
        /// Arguments with no match are left untouched.
        /// </summary>
        public static void findUnitNameAddin(string input, ref string first, ref string  second,  ref string separatorX)
        {
            // The greedy (.*) in first backtracks only as far as the last x or X that is followed
            // by digits, so in "A 2x3 900 x 1200" the split happens at the last x.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
            System.Text.RegularExpressions.MatchCollection matches = re.Matches(input);

            // If there are several matches, the last one wins. The greedy tail of second usually
            // swallows the rest of the name, so there is normally only one.
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                first = match.Groups["first"].Value;
                second = match.Groups["second"].Value;
                separatorX = match.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Cuts both strings at their last comma when both contain one; otherwise each is cut at
        /// its own last dot, if it has one. Any fraction is dropped, not only zeros. The double
        /// arguments do not affect the result.
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
        {
            string csNumber1 = number1.ToString();
            string csNumber2 = number2.ToString();
            int pos1Complete = csNumber1.Length;
            int pos2Complete = csNumber2.Length;
            int pos1 = csNumber1.Length;
            int pos2 = csNumber2.Length;
            pos1Complete = stringNumber1.LastIndexOf(",");
            pos2Complete = stringNumber2.LastIndexOf(",");
            pos1 = stringNumber1.LastIndexOf(".");
            pos2 = stringNumber2.LastIndexOf(".");

            // For example, "900,0" and "1200,0" give "900" and "1200", while "900.5" and "1200"
            // give "900" and "1200". If only one string has a comma, the dot branch runs for both.
            if (pos1Complete != -1 && pos2Complete != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, pos1Complete);
                stringNumber2 = stringNumber2.Substring(0, pos2Complete);
            }
            else
            {
                if (pos1 != -1)
                    stringNumber1 = stringNumber1.Substring(0, pos1);
                if (pos2 != -1)
                    stringNumber2 = stringNumber2.Substring(0, pos2);
            }
        }
        /// <summary>
        /// Returns "height x width" for an instance or a symbol. The values come from the element,
        /// or from its type when the element's own values are zero, and decimals are cut as in
        /// getWithoutEmptyDecimals. For example, "1200.0" and "900.0" give "1200x900".
        /// </summary>
        public string getWxH(Element windowElement) {
            FamilySymbol winType = null;
            if (windowElement is FamilySymbol)
                winType = (FamilySymbol)windowElement;
            if (windowElement is FamilyInstance)
            {
                var famInst = (FamilyInstance)windowElement;
                winType = famInst.Symbol;
            }

            double height = (double)ElementInfoCS.GetParameterValue(windowElement, BuiltInParameter.WINDOW_HEIGHT);
            double width = (double)ElementInfoCS.GetParameterValue(windowElement, BuiltInParameter.WINDOW_WIDTH);
            double typeHeight = (double)ElementInfoCS.GetParameterValue(winType, BuiltInParameter.WINDOW_HEIGHT);
            double typeWidth = (double)ElementInfoCS.GetParameterValue(winType, BuiltInParameter.WINDOW_WIDTH);

            // The type's values are used only when both the element's height and its width are
            // zero. For a symbol, winType is the element itself, so both sides read the same
            // values.
            double dblHeight = (height == 0 && width == 0) ? typeHeight : height;
            double dblWidth = (height == 0 && width == 0) ? typeWidth : width;

            string csHeight = windowElement.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
            string csWidth = windowElement.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
            string csTypeHeight = winType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
            string csTypeWidth = winType.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();

            // The fallback to the type strings depends on the height string alone: "0.0" or "0,0"
            // switches both height and width to the type strings.
            string formattedHeight = (csHeight == "0.0" || csHeight == "0,0") ? csTypeHeight : csHeight;
            string formattedWidth = (csHeight == "0.0" || csHeight == "0,0") ? csTypeWidth : csWidth;

            // Both strings are cut together, so they must use the same decimal separator for the
            // comma branch to apply.
            getWithoutEmptyDecimals(dblHeight, dblWidth, ref formattedHeight, ref formattedWidth);


            return formattedHeight + "x" + formattedWidth;
        }
        /// <summary>
        /// Passes the drag on to DragDropEvent subscribers with the original sender and
        /// ItemDragEventArgs. With no subscribers, nothing happens.
        /// </summary>
        private void ListViewImages_ItemDrag(object sender, ItemDragEventArgs e)
        {

            if (DragDropEvent != null)
                DragDropEvent(sender, e);
        }

        /// <summary>
        /// FillDataTable
        /// </summary>
        private void FillDataTable(ElementId categoryId)
        {
            // One row per FamilySymbol element type in the category. InstanceID stays DBNull, so
            // in fillTreeView these rows take no assembly from an instance.
            FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            foreach (Element elt in elements)
            {
                // Element types that are not FamilySymbol objects are skipped, so they never
                // appear in the table or the tree.
                if (elt is FamilySymbol)
                {
                    FamilySymbol fs = elt as FamilySymbol;
                    DataRow myRow;
                    myRow = this.DataTable.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = fs.Family.Id;
                    myRow["FamilyName"] = fs.Family.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(myRow);
                }
            }
        }


        /// <summary>
        /// Turns the selected instance ids into table rows: one row per distinct family, taken from
        /// the first selected instance of that family and naming that instance's type.
        /// </summary>
        private void FillDataTableAssemblies(ElementId categoryId, List<int> selectedElementsIds)
        {
            Dictionary<Autodesk.Revit.DB.Family, string> families = new Dictionary<Autodesk.Revit.DB.Family, string>();
            List<Autodesk.Revit.DB.Family> fam_list = new List<Autodesk.Revit.DB.Family>();
            List<String> type = new List<String>();
            List<Autodesk.Revit.DB.FamilyInstance> fi_list = new List<Autodesk.Revit.DB.FamilyInstance>();
            // Each id must be a FamilyInstance, or the cast throws. Only the first id of each
            // family is kept.
            foreach (int selectedId in selectedElementsIds) {
                Element element = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, selectedId);
                Autodesk.Revit.DB.FamilyInstance inst = (Autodesk.Revit.DB.FamilyInstance)element;
                if (families.ContainsKey(inst.Symbol.Family))
                    continue;
                fi_list.Add(inst);
                type.Add(inst.Symbol.Name);
                fam_list.Add(inst.Symbol.Family);
                families.Add(inst.Symbol.Family, inst.Symbol.Name);
            }

            // Pairs each family entry with the instance stored at the same position in fi_list.
            // Both were added together in the loop above, and nothing is ever removed.
            int i = 0;
            foreach (var entry in families) {
                FamilyInstance inst = fi_list[i];
                i++;
                foreach (Autodesk.Revit.DB.FamilySymbol elementFs in entry.Key.Symbols)
                {
                    // Finds the symbol whose Name equals the recorded type name, adds one row that
                    // carries the instance id, and stops. For example, instances of F1 "A 900", F1
                    // "A 1200" and F2 "B" give rows F1/"A 900" and F2/"B".
                    if (elementFs.Name == entry.Value)
                    {
                        DataRow myRow;
                        myRow = this.DataTable.NewRow();
                        myRow["CategoryID"] = elementFs.Category.Id;
                        myRow["CategoryName"] = elementFs.Category.Name;
                        myRow["FamilyID"] = entry.Key.Id;
                        myRow["FamilyName"] = entry.Key.Name;
                        myRow["TypeID"] = elementFs.Id;
                        myRow["TypeName"] = elementFs.Name;
                        myRow["InstanceID"] = inst.Id;
                        _dataTable.Rows.Add(myRow);
                        break;
                    }
                }
            }
        }

        private void FillDataTableAssembliesForReplace(ElementId categoryId)
        {
            // Categories other than OST_Windows and OST_Doors keep an empty prefix. An empty string is
            // contained in every name, so every window family then matches.
            string assemblyPrefix = "";
            if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                assemblyPrefix = PelreLia.Revit.BID.ExtentionsLC.Forms.WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                assemblyPrefix = PelreLia.Revit.BID.ExtentionsLC.Forms.WindowsAssemblyName.AssemblyNameConst;
            }

            FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
            // Collects every element in the windows category, instances and types alike, whatever
            // categoryId is, and keeps each family whose name contains the prefix.
            IList<Element> elements = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            Dictionary<ElementId, Autodesk.Revit.DB.Family> families = new Dictionary<ElementId, Autodesk.Revit.DB.Family>();

            // Instances and symbols both lead to their family; the dictionary key on the family id
            // keeps each family once.
            foreach (var e in elements)
            {
                if (e is FamilyInstance)
                {
                    FamilyInstance fi = (FamilyInstance)e;
                    if (isPrefixInStartOfFamilyName(fi.Symbol.Family.Name, assemblyPrefix) && !families.Keys.Contains(fi.Symbol.Family.Id))
                    {
                        families.Add(fi.Symbol.Family.Id, fi.Symbol.Family);
                    }
                }
                else if (e is FamilySymbol)
                {
                    FamilySymbol fs = (FamilySymbol)e;
                    if (isPrefixInStartOfFamilyName(fs.Family.Name, assemblyPrefix) && !families.Keys.Contains(fs.Family.Id))
                    {
                        families.Add(fs.Family.Id, fs.Family);
                    }
                }
            }

            // Every symbol of each kept family gets a table row, an image in imageListAssemblies
            // keyed by its integer id, and a list item that uses that key.
            foreach (var entry in families)
            {
                foreach (Autodesk.Revit.DB.FamilySymbol elementFs in entry.Value.Symbols)
                {
                    DataRow myRow;
                    myRow = this._dataTableAssemblies.NewRow();
                    myRow["CategoryID"] = elementFs.Category.Id;
                    myRow["CategoryName"] = elementFs.Category.Name;
                    myRow["FamilyID"] = entry.Key;
                    myRow["FamilyName"] = entry.Value.Name;
                    myRow["TypeID"] = elementFs.Id;
                    myRow["TypeName"] = elementFs.Name;
                    _dataTableAssemblies.Rows.Add(myRow);

                    ListViewItem item = new ListViewItem();

                    // A missing preview is replaced by a blank 128x128 bitmap, so each item still
                    // has an image under its key.
                    var img = elementFs.GetPreviewImage(new System.Drawing.Size(128, 128));
                    if (img == null)
                    {
                        img = new System.Drawing.Bitmap(128, 128);
                    }
                    // The key is the symbol's integer id as a string, and item.ImageKey below uses
                    // the same string to find the image.
                    this.imageListAssemblies.Images.Add(elementFs.Id.IntegerValue.ToString(), img);

                    var el = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, elementFs.Id);
                    FamilySymbol elementf = (FamilySymbol)el;
                    // The caption comes from SYMBOL_NAME_PARAM on the element fetched again by id,
                    // and item.Tag holds the ElementId for handlers subscribed through
                    // selectedItemAssemblyChangedCallBack.
                    item.Text = (string)ElementInfoCS.GetParameterValue(elementf, BuiltInParameter.SYMBOL_NAME_PARAM);
                    item.ImageKey = elementFs.Id.IntegerValue.ToString();
                    item.Tag = elementFs.Id;
                    this.assemblyListView.Items.Add(item);
                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// Replaces the assembly list with the symbols named by the ids. A Family id adds all of
        /// its symbols and a FamilySymbol id adds one; other ids are ignored. Each symbol gets a
        /// row, an image and an item, as in FillDataTableAssembliesForReplace.
        /// </summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> filteredFamilies)
        {
            DocumentManager.GetAllDocuments(this._commandData.Application.ActiveUIDocument.Document);

            // The table, the image list and the list view are all cleared first, so repeated calls
            // replace rather than add. ListView.Clear also removes any columns.
            this._dataTableAssemblies.Clear();
            this.imageListAssemblies.Images.Clear();
            this.assemblyListView.Clear();

            // Ids are handled in set order, so list items appear in that order and are not sorted.
            foreach (ElementId familyId in filteredFamilies)
            {
                Element elt = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, familyId);
                if (elt is Family)
                {
                    Family fam = elt as Family;
                    foreach (FamilySymbol elementFs in fam.Symbols)
                    {
                        DataRow myRow;
                        myRow = this._dataTableAssemblies.NewRow();
                        myRow["CategoryID"] = elementFs.Category.Id;
                        myRow["CategoryName"] = elementFs.Category.Name;
                        myRow["FamilyID"] = elementFs.Family.Id;
                        myRow["FamilyName"] = elementFs.Family.Name;
                        myRow["TypeID"] = elementFs.Id;
                        myRow["TypeName"] = elementFs.Name;
                        _dataTableAssemblies.Rows.Add(myRow);

                        ListViewItem item = new ListViewItem();

                        var img = elementFs.GetPreviewImage(new System.Drawing.Size(128, 128));
                        if (img == null)
                        {
                            img = new System.Drawing.Bitmap(128, 128);
                        }
                        this.imageListAssemblies.Images.Add(elementFs.Id.IntegerValue.ToString(), img);
                        item.Text = (string)ElementInfoCS.GetParameterValue(elementFs, BuiltInParameter.SYMBOL_NAME_PARAM);
                        item.ImageKey = elementFs.Id.IntegerValue.ToString();
                        item.Tag = elementFs.Id;
                        this.assemblyListView.Items.Add(item);
                    }
                }
                else if (elt is FamilySymbol)
                {
                    FamilySymbol fs = elt as FamilySymbol;

                    {
                        DataRow myRow;
                        myRow = this._dataTableAssemblies.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = fs.Family.Id;
                        myRow["FamilyName"] = fs.Family.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTableAssemblies.Rows.Add(myRow);

                        ListViewItem item = new ListViewItem();

                        var img = fs.GetPreviewImage(new System.Drawing.Size(128, 128));
                        if (img == null)
                        {
                            img = new System.Drawing.Bitmap(128, 128);
                        }
                        this.imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), img);
                        item.Text = (string)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                        item.ImageKey = fs.Id.IntegerValue.ToString();
                        item.Tag = fs.Id;
                        this.assemblyListView.Items.Add(item);
                    }
                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// True when prefix occurs anywhere in name, compared by ordinal, not only at its start.
        /// For example, ("W-PRE-1", "PRE") is true.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            return name.Contains(prefix);
        }
        /// <summary>
        /// FillDataTable
        /// </summary>
        private void FillDataTable(HashSet<ElementId> familiesHash)
        {
            // Only the tree is cleared here; the caller has already reset the table through
            // InitDataTable.
            familyTree.Nodes.Clear();
            foreach (ElementId categoryId in familiesHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                if (elements.Count == 0)
                {
                    continue;
                }

                var elementsToList = elements
                                    .Select(e => new { fs = e as FamilySymbol})
                                    .Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                    .OrderBy(g => g.Key);

                // Unlike fillTreeView, the leaves here always show their own preview, and
                // changeImage is ignored.
                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

                foreach (var g in elementsToList)
                {
                    TreeNode group = new TreeNode(g.Key.ToString());
                    FamilySymbol firstfamilyType = null;
                    foreach (var g2 in g)
                    {
                        TreeNode node = new TreeNode(g2.Name);
                        firstfamilyType = g2;
                        /// TreeNode tag for preview image

                        node.Tag = new TreeNodeTagInfo(categoryId,
                            g2.Id, g2.GetPreviewImage(new System.Drawing.Size(128, 128)));

                        group.Nodes.Add(node);
                    }
                    group.Tag = new TreeNodeTagInfo(categoryId, firstfamilyType.Family.Id, null);
                    rootNode.Nodes.Add(group);
                }

                this.familyTree.Nodes.Add(rootNode);

                // Rows are added after the root, one per FamilySymbol, so table and tree list the
                // same types for each category.
                foreach (Element elt in elements)
                {
                    if (elt is FamilySymbol)
                    {
                        FamilySymbol fs = elt as FamilySymbol;
                        DataRow myRow;
                        myRow = this.DataTable.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = fs.Family.Id;
                        myRow["FamilyName"] = fs.Family.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                }
            }
        }
        /// <summary>
        /// Switches the list builders to using element.Id as each item's Tag. The change is
        /// one-way, since nothing shown sets fsTag back to true.
        /// </summary>
        public void FamilyInstanceTag()
        {
            this.fsTag = false;
        }

        /// <summary>
        /// InitDataTable
        /// </summary>
        private void InitDataTable()
        {
            // Both tables are named "Elements" and store Revit ElementId objects in their id
            // columns. Only _dataTable has InstanceID, which FillDataTableAssemblies fills and
            // fillTreeView reads.
            _dataTable = new DataTable("Elements");

            _dataTable.Columns.Add("CategoryID", typeof(ElementId));
            _dataTable.Columns.Add("CategoryName", typeof(string));
            _dataTable.Columns.Add("FamilyID", typeof(ElementId));
            _dataTable.Columns.Add("FamilyName", typeof(string));
            _dataTable.Columns.Add("TypeID", typeof(ElementId));
            _dataTable.Columns.Add("TypeName", typeof(string));
            _dataTable.Columns.Add("InstanceID", typeof(ElementId));

            _dataTableAssemblies = new DataTable("Elements");
            _dataTableAssemblies.Columns.Add("CategoryID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("CategoryName", typeof(string));
            _dataTableAssemblies.Columns.Add("FamilyID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("FamilyName", typeof(string));
            _dataTableAssemblies.Columns.Add("TypeID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("TypeName", typeof(string));
        }

        /// <summary>
        /// ExcludeCategoryFamilyHavingBuiltinParameter
        /// </summary>
        /// <param name="catId"></param>
        /// <param name="parameter"></param>
        /// <param name="st"></param>
        /// <param name="parameterValue"></param>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            // Groups the rows by family name and takes the Family of each group's first row. The
            // built-in parameter is read on that Family, and all of the family's rows are dropped
            // when its value equals parameterValue. catId is not read.
            var list = (from myRow in this.DataTable.AsEnumerable()
                        select new
                        {
                            myRow,
                            fs = myRow
                  })
                  .GroupBy(pair => pair.myRow.Field<String>("FamilyName"), pair => pair.fs)
                  .OrderBy(g => g.Key);

            // OrderBy buffers every grouped row when the foreach starts, so removing rows inside
            // the loop does not disturb the groups still to come.
            foreach (var g in list)
            {
                Family fam = null;
                foreach (var myRow in g)
                {
                    ElementId myId = (ElementId)myRow["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, myId);
                    FamilySymbol elementFs = (FamilySymbol)typeElement;
                    fam = elementFs.Family;
                    break;
                }
                // parameterValue must box the same type as st (int, double or string), or the
                // unboxing cast throws InvalidCastException. Doubles are compared exactly.
                if (fam != null)
                {
                    switch (st)
                    {
                        case StorageType.Integer:
                            int intvalue = (int)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (intvalue == (int)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.Double:
                            // For example, with StorageType.Double and 0.5 boxed as a double, a
                            // family whose value is 0.5 is removed, while a value that differs by
                            // rounding is kept.
                            double dblvalue = (double)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (dblvalue == (double)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                        // ElementId parameters are never compared, so every family is kept for
                        // that storage type.
                        case StorageType.ElementId:
                            break;
                        case StorageType.String:
                            string stringvalue = (string)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (stringvalue == (string)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The inverse filter: families whose value differs from parameterValue are removed, so
        /// only matching families stay. The same boxing rule applies, and the Revit selection is
        /// then shown in the rebuilt tree.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            var list = (from myRow in this.DataTable.AsEnumerable()
                        select new
                        {
                            myRow,
                            fs = myRow
                        })
                  .GroupBy(pair => pair.myRow.Field<String>("FamilyName"), pair => pair.fs)
                  .OrderBy(g => g.Key);

            foreach (var g in list)
            {
                Family fam = null;
                foreach (var myRow in g)
                {
                    ElementId myId = (ElementId)myRow["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, myId);
                    FamilySymbol elementFs = (FamilySymbol)typeElement;
                    fam = elementFs.Family;
                    break;
                }
                if (fam != null)
                {
                    switch (st)
                    {
                        case StorageType.Integer:
                            int intvalue = (int)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (intvalue != (int)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.Double:
                            double dblvalue = (double)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (dblvalue != (double)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.ElementId:
                            break;
                        case StorageType.String:
                            string stringvalue = (string)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (stringvalue != (string)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                    }
                }
            }
            // Each removal rebuilt the tree and selected the root, so the leaves matching the
            // Revit selection are picked again here.
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Reads the current Revit selection and selects the first leaf that matches one of its
        /// types, expanding every match. If the selection is empty or unreadable, the tree keeps
        /// its current selection. Every exception is swallowed.
        /// </summary>
        private void ReselectLeavesForWindowsCase()
        {
            try
            {
                HashSet<int> intialElementsTypeId = null;
                List<Element> initialSelectedElements = null;
                // Passes null and gets back either a new list of FamilyInstance elements or null.
                initialSelectedElements = GetElementsFromSelection(initialSelectedElements);

                if (initialSelectedElements != null && initialSelectedElements.Count > 0)
                {
                    intialElementsTypeId = GetElementsTypeIds(intialElementsTypeId, initialSelectedElements);

                    if (familyTree.Nodes.Count > 0)
                    {
                        if (intialElementsTypeId != null && intialElementsTypeId.Count > 0)
                        {

                            // The flag is reset before the walk, so a match from an earlier pass
                            // does not block selection now.
                            _nodeSelected = false;
                            foreach (TreeNode node in familyTree.Nodes)
                            {
                                SetExpandedNode(node, intialElementsTypeId);
                            }

                            if (!_nodeSelected)
                                SelectFirstNode();
                        }
                        else
                        {
                            SelectFirstNode();
                        }
                    }
                }
            }
            catch
            { }
        }


        /// <summary>
        /// The incoming set argument is never read, because a new set replaces it. Returns the
        /// distinct symbol ids of the FamilyInstance elements, or null if the loop throws.
        /// </summary>
        private static HashSet<int> GetElementsTypeIds(HashSet<int> intialElementsTypeId, List<Element> initialSelectedElements)
        {
            try
            {
                // Elements that are not instances are skipped, and an instance whose Symbol throws
                // is skipped by the inner catch.
                intialElementsTypeId = new HashSet<int>();
                foreach (Element e in initialSelectedElements)
                {
                    if (e is FamilyInstance)
                    {
                        try
                        {
                            var f = ((FamilyInstance)e).Symbol;
                            if (f != null && f.Id != null && !intialElementsTypeId.Contains(f.Id.IntegerValue))
                                intialElementsTypeId.Add(f.Id.IntegerValue);
                        }
                        catch
                        { }
                    }
                }
                return intialElementsTypeId;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Returns a new list of the selected FamilyInstance elements. The argument comes back
        /// unchanged when the selection is empty or unreadable, and null comes back if reading it
        /// throws.
        /// </summary>
        private List<Element> GetElementsFromSelection(List<Element> initialSelectedElements)
        {
            try
            {
                if (_commandData != null && _commandData.Application != null && _commandData.Application.ActiveUIDocument != null && _commandData.Application.ActiveUIDocument.Selection != null &&
                    _commandData.Application.ActiveUIDocument.Selection.Elements != null && _commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Element e in _commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e != null && e is FamilyInstance)
                        {
                            initialSelectedElements.Add(e);
                        }
                    }
                }

                // Callers pass null, so for them the result is null whenever there is no usable
                // selection.
                return initialSelectedElements;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// removeFamilyFormDataTable
        /// </summary>
        /// <param name="fam"></param>
        private void removeFamilyFormDataTable(Family fam)
        {
            // Rows are collected first and deleted afterwards, because deleting from
            // _dataTable.Rows while enumerating it would change the collection in use.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow category in _dataTable.Rows)
            {
                if ((ElementId)category["FamilyId"] == fam.Id)
                {
                    rows.Add(category);
                    _dataTable.AcceptChanges();
                }
            }
            // Delete marks each row as Deleted, and the AcceptChanges call that follows removes
            // those rows from the table.
            foreach (DataRow category in rows)
            {
                category.Delete();
            }

            // After this call the deleted rows are detached, so the rebuild below no longer sees
            // them.
            _dataTable.AcceptChanges();
           
            // Rebuilding from _catId gives a single-category tree and selects its root, so the
            // list now shows the remaining types.
            fillTreeView(_catId);
        }


        /// <summary>
        /// getSkylightFamilies
        /// </summary>
        private List<Family> getSkylightFamilies()
        {
            // Collects the window family types, groups them by family name, and keeps each family
            // whose FAMILY_HOSTING_BEHAVIOR value is 4.
            FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements = collector.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsElementType().ToElements();
            
           var elementsToList = elements
                                    .Select(e => new { fs = e as FamilySymbol})
                                    .Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                    .OrderBy(g => g.Key);

            List<Family> skyFams = new List<Family>();
            // The value is read from the Family, so every symbol in a group gives the same answer.
            // The break keeps each family in the list once.
            foreach (var x in elementsToList)
                {
                    foreach (var fs in x)
                    {
                        // The cast to int assumes that GetParameterValue returns a boxed int for
                        // this parameter.
                        int roofwall = (int)ElementInfoCS.GetParameterValue(fs.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                        if (roofwall == 4)
                        {
                            skyFams.Add(fs.Family);
                            break;
                        }
                    }
                }

            return skyFams;
        }

        /// <summary>
        /// The id is passed to OfCategoryId, so it is treated as a category. A root is built
        /// holding only the families whose FAMILY_HOSTING_BEHAVIOR value is 4, each with all of its
        /// symbols.
        /// </summary>
        private void FillWithOneFamily(ElementId familyId)
        {
                FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
                // An id with no element types returns before any node is made.
                IList<Element> elements = collector.OfCategoryId(familyId).WhereElementIsElementType().ToElements();

                if (elements.Count == 0)
                {
                    return;
                }

                var elementsToList = elements
                                    .Select(e => new { fs = e as FamilySymbol })
                                    .Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                    .OrderBy(g => g.Key);

                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(familyId, null, null);

                List<Family> skyFams = new List<Family>();
                foreach (var g in elementsToList)
                {
                    foreach (var fs in g)
                    {
                        int roofwall = (int)ElementInfoCS.GetParameterValue(fs.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                        if (roofwall == 4)
                        {
                            skyFams.Add(fs.Family);
                            break;
                        }
                    }
                }

                // The root is added only when at least one family qualified, so otherwise the tree
                // stays as it was.
                if (skyFams.Count != 0)
                {
                    foreach (Family fam in skyFams)
                    {
                        TreeNode group = new TreeNode(fam.Name);

                        foreach (FamilySymbol familyType in fam.Symbols)
                        {
                            TreeNode node = new TreeNode(familyType.Name);

                                        /// TreeNode tag for preview image
                            node.Tag = new TreeNodeTagInfo(fam.Id,
                                                familyType.Id, familyType.GetPreviewImage(new System.Drawing.Size(128, 128)));

                            group.Nodes.Add(node);
                        }
                        // The group's tag puts null in the category position and the family id
                        // second. Leaf tags above use the family id first.
                        group.Tag = new TreeNodeTagInfo(null, fam.Id, null);
                        rootNode.Nodes.Add(group);
                    }
                    this.familyTree.Nodes.Add(rootNode);
                }
            
        }

        /// <summary>
        /// Adds one root for the category, keeping only families whose FAMILY_HOSTING_BEHAVIOR
        /// value is not 4. It adds to the tree without clearing it and selects no node.
        /// </summary>
        public void excludingSkylights(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

            if (elements.Count == 0)
            {
                return;
            }

            var elementsToList = elements
                                .Select(e => new { fs = e as FamilySymbol })
                                .Where(a => a.fs != null)
                                .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                .OrderBy(g => g.Key);
            TreeNode rootNode = new TreeNode(elements[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
            foreach (var g in elementsToList)
            {
                TreeNode group = new TreeNode(g.Key.ToString());
                FamilySymbol familySymbol = null;
                bool skyFound = false;
                // The value comes from the Family, so the first symbol already decides. A group
                // with value 4 breaks out before adding any leaf.
                foreach (var fs in g)
                {
                    int roofwall = (int)ElementInfoCS.GetParameterValue(fs.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                    if (roofwall == 4)
                    {
                        skyFound = true;
                        break;
                    }
                    
                    TreeNode node = new TreeNode(fs.Name);
                    familySymbol = fs;
                    node.Tag = new TreeNodeTagInfo(categoryId,
                        fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));

                    group.Nodes.Add(node);
                }
                // Only kept groups get a tag and a place under the root. familySymbol is set for
                // them, since the first symbol passed the check.
                if (!skyFound)
                {
                    group.Tag = new TreeNodeTagInfo(categoryId, familySymbol.Family.Id, null);
                    rootNode.Nodes.Add(group);
                }
            }

            // The root is added even when every group was dropped.
            this.familyTree.Nodes.Add(rootNode);

        }

        /// <summary>
        /// FillWithFamilies
        /// </summary>
        public void FillWithFamilies(ElementId categoryId, bool showAll)
        {
            // With showAll, every category from FillCategories that has element types gets a root;
            // otherwise only categoryId does. Leaves show their own previews, nothing is cleared
            // first, and no node is selected.
            if (showAll)
            {
                HashSet<ElementId> familyHash = new HashSet<ElementId>();
                // The local familyHash shadows the field, so the field is left unchanged.
                FillCategories(this._commandData.Application.ActiveUIDocument.Document, ref familyHash);
                foreach (ElementId tmpCategoryId in familyHash)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
                    IList<Element> elements = collector.OfCategoryId(tmpCategoryId).WhereElementIsElementType().ToElements();

                    if (elements.Count == 0)
                    {
                        continue;
                    }

                    var elementsToList = elements
                                        .Select(e => new { fs = e as FamilySymbol })
                                        .Where(a => a.fs != null)
                                        .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                        .OrderBy(g => g.Key);
 
                    TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                    rootNode.Tag = new TreeNodeTagInfo(tmpCategoryId, null, null);

                    foreach (var g in elementsToList)
                    {
                        TreeNode group = new TreeNode(g.Key.ToString());
                        FamilySymbol firstfamilyType = null;
                        foreach (var g2 in g)
                        {
                            TreeNode node = new TreeNode(g2.Name);

                            firstfamilyType = g2;

                            /// TreeNode tag for preview image
                            node.Tag = new TreeNodeTagInfo(tmpCategoryId,
                                g2.Id, g2.GetPreviewImage(new System.Drawing.Size(128, 128)));

                            group.Nodes.Add(node);
                        }
                        group.Tag = new TreeNodeTagInfo(tmpCategoryId, firstfamilyType.Family.Id, null);
                        rootNode.Nodes.Add(group);
                    }
                    // One root per category that has types; categories with none were skipped
                    // above.
                    this.familyTree.Nodes.Add(rootNode);
                }
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(this._commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                if (elements.Count == 0)
                {
                    return;
                }

                var elementsToList = elements
                                    .Select(e => new { fs = e as FamilySymbol })
                                    .Where(a => a.fs != null)
                                    .GroupBy(pair => pair.fs.Family.Name, pair => pair.fs)
                                    .OrderBy(g => g.Key);

                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

                foreach (var g in elementsToList)
                {
                    TreeNode group = new TreeNode(g.Key.ToString());
                    FamilySymbol firstfamilyType = null;
                    foreach (var g2 in g)
                    {
                        TreeNode node = new TreeNode(g2.Name);

                        firstfamilyType = g2;

                        /// TreeNode tag for preview image
                        node.Tag = new TreeNodeTagInfo(categoryId,
                            g2.Id, g2.GetPreviewImage(new System.Drawing.Size(128, 128)));

                        group.Nodes.Add(node);
                    }
                    group.Tag = new TreeNodeTagInfo(categoryId, firstfamilyType.Family.Id, null);
                    rootNode.Nodes.Add(group);
                }

                this.familyTree.Nodes.Add(rootNode);
            }
        }


        /// <summary>
        /// familyTree_AfterSelect
        /// </summary>
        private void familyTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The direct cast throws if a node carries some other kind of Tag. Every builder shown
            // sets a TreeNodeTagInfo, and a null tag leaves the list unchanged.
            TreeNodeTagInfo tag = (TreeNodeTagInfo)e.Node.Tag;
            if (tag == null)
            {
                return;
            }

            // Level 0, a category root, lists every leaf two levels down.
            if (e.Node.Level == 0)
            {
                ListViewImages.Clear();
                ListViewImages.Scrollable = true;
                addCategoryImagesToListView(tag.CategoryId, e.Node);
                ListViewImages.Refresh();
            }
            // Level 1, a family group, lists that group's leaves.
            if (e.Node.Level == 1)
            {
                ListViewImages.Clear();
                addTypeImagesToListView(tag.TypeId, e.Node);
            }
            // Level 2, a type leaf, lists just that type.
            if (e.Node.Level == 2)
            {
                ListViewImages.Clear();
                addCTypeImagesToListView(tag.TypeId);
            }
        }


        /// <summary>
        /// addCategoryImagesToListView
        /// </summary>
        private void addCategoryImagesToListView(ElementId catId, TreeNode rootNode)
        {
            // Builds one item per leaf under the root. Items are added in a single AddRange, and
            // then the first item is selected, which runs ListViewImages_SelectedIndexChanged_1.
            List<ListViewItem> items = new List<ListViewItem>();

            foreach (TreeNode group in rootNode.Nodes)
            {
                foreach (TreeNode node in group.Nodes)
                {
                    TreeNodeTagInfo tag = (TreeNodeTagInfo)node.Tag;
                    // A missing preview is replaced by a blank 128x128 bitmap and written back to
                    // the tag, so later selections reuse it.
                    if (tag.PreviewImage == null)
                    {
                        tag.PreviewImage = new System.Drawing.Bitmap(128, 128);
                    }
                    ListViewItem item = new ListViewItem();
                    this.ImageListImagesLarge.Images.Add(tag.TypeId.IntegerValue.ToString(), tag.PreviewImage);
                    Element element = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, tag.TypeId);
                    FamilySymbol elementType = (FamilySymbol)element;
                   
                        item.Text = (string)ElementInfoCS.GetParameterValue(elementType, BuiltInParameter.SYMBOL_NAME_PARAM);
                    // When assemblys is set, a caption such as "Type A" becomes "Type A /
                    // 1200x900", with a second line such as "Family X : 1200x600" when
                    // GetAssemblyId finds an assembly type.
                    if (assemblys) {
                        string widxheight = " / " + this.getWxH(elementType);
                        item.Text = item.Text + widxheight;

                        var assemblyId = GetAssemblyId(elementType);
                        if (assemblyId != null) {
                            var assemblyElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                            FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;
                            item.Text = item.Text + "\n" + assemblyFs.Family.Name + " : " + getWxH(assemblyFs);

                        }
                    }

                    // ImageKey matches the key used in the Images.Add call above, so each item
                    // shows its own preview.
                    item.ImageKey = tag.TypeId.IntegerValue.ToString();
                    if (fsTag)
                    {
                        item.Tag = tag.TypeId;
                    }
                    else
                    {
                        item.Tag = element.Id;
                    }
                            
                    items.Add(item);
                }
            }

            if (items != null)
            {
                this.ListViewImages.Items.AddRange(items.ToArray());
            }
            // Selecting item 0 updates selectedElementId and notifies the handlers added through
            // selectedItemChangedCallBack.
            if (this.ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }
        }
        /// <summary>
        /// Returns " / " plus FormatDefaultName of the assembly type, such as " / 900 x 1200 mm".
        /// The result is empty when there is no assembly or the id names something other than a
        /// FamilySymbol.
        /// </summary>
        private string GetAssemblysWidthHeightAsString(FamilySymbol fs) {

            string res = string.Empty;
            var assemblyId = GetAssemblyId(fs);
            if (assemblyId != null)
            {
                var assemblyElemId = GetAssemblyId(fs);
                Element elem = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyElemId);
                if (elem is FamilySymbol) {
                    FamilySymbol fsA = (FamilySymbol)elem;
                    var formattedName = FormatDefaultName(fsA);
                    res = " / " + formattedName;
                }
            }

            return res;
        }
        /// <summary>
        /// Same as addCategoryImagesToListView, but for the leaves of one family group. The
        /// elementId argument is not read; the group node alone decides what is listed.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId, TreeNode rootNode)
        {
            List<ListViewItem> items = new List<ListViewItem>();

            foreach (TreeNode node in rootNode.Nodes)
            {
                // Each leaf tag must hold a TypeId that resolves to a FamilySymbol, or the cast
                // below throws.
                TreeNodeTagInfo tag = (TreeNodeTagInfo)node.Tag;
                if (tag.PreviewImage == null)
                {
                    tag.PreviewImage = new System.Drawing.Bitmap(128, 128);
                }
                ListViewItem item = new ListViewItem();
                this.ImageListImagesLarge.Images.Add(tag.TypeId.IntegerValue.ToString(), tag.PreviewImage);
                Element element = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, tag.TypeId);
                FamilySymbol elementType = (FamilySymbol)element;
                   
                    item.Text = (string)ElementInfoCS.GetParameterValue(elementType, BuiltInParameter.SYMBOL_NAME_PARAM);
                    if (assemblys) {
                        string widxheight = " / " + this.getWxH(elementType);
                        item.Text = item.Text + widxheight;
                        var assemblyId = GetAssemblyId(elementType);
                        if (assemblyId != null) {
                            var assemblyElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                            FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;
                            item.Text = item.Text + "\n" + assemblyFs.Family.Name + " : " + getWxH(assemblyFs);

                        }
                    }
                    

                item.ImageKey = tag.TypeId.IntegerValue.ToString();
                if (fsTag)
                {
                    item.Tag = tag.TypeId;
                }
                else
                {
                    item.Tag = element.Id;
                }
                items.Add(item);
            }

            if (items != null)
            {
                this.ListViewImages.Items.AddRange(items.ToArray());
            }

            if (this.ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }

        }

        /// <summary>
        /// addTypeImagesToListView
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId)
        {
            // The id must name a Family, or the cast throws. Items are added one at a time, and
            // the first one is selected at the end.
            Element element = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, elementId);
            Family family = (Family)element;
            foreach (Autodesk.Revit.DB.FamilySymbol elementType in family.Symbols)
            {
                // With onlyOne set, only symbols whose Name equals oneElementName get an item.
                if (onlyOne)
                {
                    if (elementType.Name == this.oneElementName)
                    {
                        System.Drawing.Bitmap tmpImage = elementType.GetPreviewImage(new System.Drawing.Size(128, 128));
                        if (tmpImage == null)
                        {
                            tmpImage = new System.Drawing.Bitmap(128, 128);
                        }
                        this.ImageListImagesLarge.Images.Add(elementType.Id.IntegerValue.ToString(), tmpImage);

                        ListViewItem item = new ListViewItem();
                        item.Name = elementType.Name;
                        item.Text = (string)ElementInfoCS.GetParameterValue(elementType, BuiltInParameter.SYMBOL_NAME_PARAM);
                        item.ImageKey = elementType.Id.IntegerValue.ToString();
                            if (fsTag)
                            {
                                item.Tag = elementType.Id;
                            }
                        this.ListViewImages.Items.Add(item);
                    }
                }
                else
                {
                    System.Drawing.Bitmap tmpImage = elementType.GetPreviewImage(new System.Drawing.Size(128, 128));
                    if (tmpImage != null)
                    {
                        tmpImage = new System.Drawing.Bitmap(128, 128);
                    }
                    this.ImageListImagesLarge.Images.Add(elementType.Id.IntegerValue.ToString(), tmpImage);

                    ListViewItem item = new ListViewItem();
                    item.Name = elementType.Name;
                    item.Text = (string)ElementInfoCS.GetParameterValue(elementType, BuiltInParameter.SYMBOL_NAME_PARAM);
                    item.ImageKey = elementType.Id.IntegerValue.ToString();
                    item.Tag = elementType.Id;
                    this.ListViewImages.Items.Add(item);
                }
            }
            if (this.ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }
        }


        /// <summary>
        /// Lists the single type of the selected leaf, with the same caption rules as the other
        /// list builders. It then selects and focuses that item and moves keyboard focus to
        /// ListViewImages.
        /// </summary>
        private void addCTypeImagesToListView(ElementId elementId)
        {
            Element element = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, elementId);
            FamilySymbol elementType = (FamilySymbol)element;
        
                System.Drawing.Bitmap tmpImage = elementType.GetPreviewImage(new System.Drawing.Size(128, 128));
                if (tmpImage == null)
                {
                    tmpImage = new System.Drawing.Bitmap(128, 128);
                }
                this.ImageListImagesLarge.Images.Add(elementType.Id.IntegerValue.ToString(), tmpImage);

                ListViewItem item = new ListViewItem();
                item.Name = elementType.Name;
                item.Text = (string)ElementInfoCS.GetParameterValue(elementType, BuiltInParameter.SYMBOL_NAME_PARAM);
            if (assemblys) {
                string widxheight = " / " + this.getWxH(elementType);
                item.Text = item.Text + widxheight;
                var assemblyId = GetAssemblyId(elementType);
                if (assemblyId != null)
                {
                    var assemblyElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, assemblyId);
                    FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;
                    item.Text = item.Text + "\n" + assemblyFs.Family.Name + " : " + getWxH(assemblyFs);

                }
            }

                item.ImageKey = elementType.Id.IntegerValue.ToString();
            if (fsTag)
            {
                item.Tag = elementType.Id;
            }
            else
            {
                item.Tag = element.Id;
            }
            // Turning off UseItemStyleForSubItems lets the sub-item keep its own white-on-blue
            // colours. Sub-items appear only in the Details view.
            item.UseItemStyleForSubItems = false;
            item.SubItems.Add(new ListViewItem.ListViewSubItem(item, "subitem", System.Drawing.Color.White, System.Drawing.Color.Blue, item.Font));
                
                this.ListViewImages.Items.Add(item);
            
            // An item was just added, so Items[0] exists, and selecting it runs the selection
            // handler for this type.
            this.ListViewImages.Items[0].Selected = true;
            this.ListViewImages.Items[0].Focused = true;
            this.ListViewImages.Focus();
        }

        /// <summary>
        /// ListViewImages_SelectedIndexChanged
        /// </summary>
        private void ListViewImages_SelectedIndexChanged_1(object sender, EventArgs e)
        {
         
         
                // Runs only when exactly one item is selected. With MultiSelect off, the
                // zero-selection event that fires while selection moves between items is skipped.
                if (this.ListViewImages.SelectedItems.Count == 1)
                {
                    // The Tag holds an ElementId in every list builder except the onlyOne path of
                    // addTypeImagesToListView when fsTag is false. There the Tag is null, and
                    // selectedElementId becomes null.
                    this.selectedElementId = (ElementId)this.ListViewImages.SelectedItems[0].Tag;



                    var selectedElement = ElementInfoCS.GetElement(this._commandData.Application.ActiveUIDocument.Document, this.selectedElementId);
                    FamilySymbol selectedFS = (FamilySymbol)selectedElement;
                    // Reads the parameter named "assembly" from the selected type and passes the
                    // value on to selectAssemblyInListView.
                    ElementId assemblyId = (ElementId)ElementInfoCS.GetParameterValue(selectedFS, "assembly");
                    selectAssemblyInListView(assemblyId);
                }
        }

        private void selectAssemblyInListView(ElementId assemblyId) {
        }

        #region Methods
        /// <summary>
        /// setSplitterDistance
        /// </summary>
        public void setSplitterDistance(int dist)
        {
            // Panel1 is fixed, so the tree pane keeps this width when the control is resized.
            this.splitContainer1.SplitterDistance = dist;
        }

        /// <summary>
        /// getSplitterDistance
        /// </summary>
        public int getSplitterDistance()
        {
            // The current width of the tree pane in pixels, which setSplitterDistance accepts
            // back.
            return this.splitContainer1.SplitterDistance;
        }


        /// <summary>
        /// okButtonCallback
        /// </summary>
        public void okButtonCallback(EventHandler handler)
        {
            // Replaces any handler stored by an earlier call.
            _handler = handler;

        }


        /// <summary>
        /// selectedItemChangedCallBack
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            // The handler runs after ListViewImages_SelectedIndexChanged_1, which was subscribed
            // in InitializeComponent, so selectedElementId is already updated when it runs. Each
            // call adds another subscription.
            this.ListViewImages.SelectedIndexChanged += handler;
        }


        /// <summary>
        /// selectedItemAssemblyChangedCallBack
        /// </summary>
        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            // Fires for selection changes in assemblyListView, whose item Tags hold symbol
            // ElementIds. Each call adds another subscription.
            this.assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// treeAfterSelectCallBack
        /// </summary>
        public void treeAfterSelectCallBack(EventHandler handler)
        {
            // Wraps the handler's Invoke as a TreeViewEventHandler, which works because
            // TreeViewEventArgs derives from EventArgs. The handler runs after
            // familyTree_AfterSelect has refilled the list.
            this.familyTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(handler.Invoke);
        }

        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            // Subscribes to the same event as selectedItemAssemblyChangedCallBack, so a handler
            // registered through both runs twice.
            this.assemblyListView.SelectedIndexChanged += handler;
        }
        #endregion
    


        /// <summary>
        /// Read only by Init(commandData, familiesHash). The filtered Init overload and
        /// IncludeOnlyCategoryFamilyHavingBuiltinParameter reselect regardless of it.
        /// </summary>
        private bool _reselectLeavesForWindowsCase = true;

        public void SetReselectLeavesForWindowsCase(bool p)
        {
            // Only affects Init calls made after this one.
            _reselectLeavesForWindowsCase = p;
        }
    }
}
