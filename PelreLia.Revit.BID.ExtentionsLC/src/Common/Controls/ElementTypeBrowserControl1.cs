/*
 * Hosts a WinForms browser for Revit element types. The left side is a tree of category, family
 * and type nodes, and the right side is a large-icon list of preview images, with a second list
 * for window or door assembly types that stays hidden at first. One of the Init overloads must run
 * first, because the fill methods read the active document through the stored ExternalCommandData.
 * Each overload rebuilds the shared DataTable and then builds the tree, either from that table
 * through fillTreeView or straight from element collectors. Selecting a tree node runs
 * familyTree_AfterSelect, which clears the image list and refills it according to the node's
 * depth, and picking an image records its element id in selectedElementId. The filter methods
 * delete whole families from the table and then rebuild or prune the tree, and the width-by-height
 * helpers build captions from family width and height parameters.
 */
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ServiceModel;
using System;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// User control whose tree nodes all carry a TreeNodeTagInfo tag holding a category id, a type
    /// id and an optional preview bitmap. The selection handler and the image-list builders read
    /// everything they show from those tags.
    /// </summary>
    public class ElementTypeBrowserControl1 : UserControl
    {
        private EventHandler _handler;
        private bool onlyOneFamily = false;
        private bool onlySkylight = false;
        private bool showAllFamilySymbols = false;
        /// <summary>
        /// Category passed to the single-category Init overloads. removeFamilyFormDataTable checks
        /// it: when it is set, the tree is rebuilt from the table, and when it is null, the
        /// matching family nodes are pruned in place.
        /// </summary>
        private Autodesk.Revit.DB.ElementId _catId = null;
        /// <summary>
        /// One row per family symbol, using the columns laid out in InitDataTable. fillTreeView and
        /// the two family filters group these rows by FamilyName, so the tree and this table must
        /// describe the same types.
        /// </summary>
        DataTable _dataTable;
        /// <summary>
        /// Rows for the assembly list view. They share the main table's columns except InstanceID,
        /// and each row gets a matching item in assemblyListView.
        /// </summary>
        DataTable _dataTableAssemblies;
        /// <summary>
        /// Source of the active UI document for every collector and GetElement call. Until an Init
        /// overload stores it, the fill methods fail with a null reference.
        /// </summary>
        ExternalCommandData _commandData;
        /// <summary>
        /// Holds category ids, not family ids. The category-hash Init overloads set it, and
        /// SetFilteredElementTypes rebuilds the tree only when it is non-null.
        /// </summary>
        HashSet<Autodesk.Revit.DB.ElementId> familyHash;
        /// <summary>
        /// Last element id taken from the single selected image item. It keeps its old value when
        /// the selection is cleared.
        /// </summary>
        Autodesk.Revit.DB.ElementId selectedElementId = null;
        List<int> _curtainWallIds;
        System.Windows.Forms.Form _BIDForm;
        /// <summary>
        /// Set by the assembly Init overload. When true, image captions get a " / WxH" suffix plus
        /// a second line naming the linked assembly family and its size.
        /// </summary>
        bool assemblys = false;
        /// <summary>
        /// Shared flag for the recursive SetExpandedNode walk. It stays false until the first
        /// matching type node is selected, so later matches are only expanded; callers reset it
        /// before each walk.
        /// </summary>
        bool _nodeSelected;
        /// <summary>
        /// While true, addTypeImagesToListView(ElementId) lists only the symbols whose name equals
        /// oneElementName; otherwise it lists every symbol of the family.
        /// </summary>
        bool onlyOne = true;
        string oneElementName = "";
        /// <summary>
        /// Chooses what the image items carry in Tag. FamilyInstanceTag switches it to false, and
        /// then the builders store the fetched element's Id instead of the tag's type id.
        /// </summary>
        bool fsTag = true;
        public static SearchRequestManager _searchRequest;

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TreeView familyTree;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Large-icon list whose items are keyed by type id strings into ImageListImagesLarge; it
        /// fills the top row of tableLayoutPanel3.
        /// </summary>
        internal System.Windows.Forms.ListView ListViewImages;
        private System.Windows.Forms.ImageList ImageListImagesLarge;
        /// <summary>
        /// Sits in the second row of tableLayoutPanel3, which the designer gives 0 pixels, so it
        /// shows only after AssemblyWindowVisible changes the row styles.
        /// </summary>
        private System.Windows.Forms.ListView assemblyListView;
        private System.Windows.Forms.ImageList imageListAssemblies;
        private System.Windows.Forms.ListView listView1;

        /// <summary>
        /// Raised by ListViewImages_ItemDrag with the list view as sender and the original
        /// ItemDragEventArgs, so a host form can start a drag without reaching into the control.
        /// </summary>
        public event EventHandler DragDropEvent;

        /// <summary>
        /// Makes the assembly list visible by swapping the row sizes of tableLayoutPanel3: the
        /// image list row becomes a fixed 210 pixels and the assembly row takes the remaining 100
        /// percent.
        /// </summary>
        public void AssemblyWindowVisible()
        {
            // Docking to Fill lets the list grow into its row once the row has height; with the
            // designer's zero-size bounds it would stay invisible.
            this.assemblyListView.Dock = DockStyle.Fill;
            RowStyle visibleStyle = new RowStyle(SizeType.Absolute, 210);;
            RowStyle style = new RowStyle(SizeType.Percent, 100);

            RowStyle rs = this.tableLayoutPanel3.RowStyles[0];
            RowStyle rs2 = this.tableLayoutPanel3.RowStyles[1];

            this.tableLayoutPanel3.RowStyles[0] = visibleStyle;
            this.tableLayoutPanel3.RowStyles[1] = style;

            // Repaints so that the new row layout appears at once rather than at the next layout
            // pass.
            this.Refresh();
        }

        /// <summary>
        /// Exposes the same table that the fill methods write through _dataTable. A value assigned
        /// here is replaced the next time InitDataTable runs, for example in any Init overload.
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        /// <summary>
        /// Changing the flag refreshes the image list by re-running the tree selection handler for
        /// the current node.
        /// </summary>
        public bool ShowAllFamilySymbols
        {
            get { return showAllFamilySymbols; }
            set
            {
                showAllFamilySymbols = value;
                ListViewImages.Clear();
                TreeNode selectedNode = this.familyTree.SelectedNode;
                // The TreeView raises AfterSelect only when the selection actually changes.
                // Setting null first makes the reassignment below raise it again, so the list is
                // rebuilt for the same node.
                this.familyTree.SelectedNode = null;
                this.familyTree.SelectedNode = selectedNode;
                ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// Only builds the designer layout; the tree and table stay empty until an Init overload
        /// runs.
        /// </summary>
        public ElementTypeBrowserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Single-category setup. It rebuilds the table and the tree for categoryId, then tries to
        /// select the tree node of each type used by the given elements, or by the family instances
        /// in the current Revit selection when none are given.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData,
          Autodesk.Revit.DB.ElementId categoryId,
          List<Autodesk.Revit.DB.Element> initialSelectedElements = null)
        {
            // Must come before FillDataTable, which adds rows to the freshly created _dataTable.
            InitDataTable();

            //Let's get selected elements to show selected types
            HashSet<int> intialElementsTypeId = null;
            // Reading the selection can throw; the empty catch leaves initialSelectedElements as
            // it was, usually null, so the code falls back to selecting the first node.
            try
            {
                if (initialSelectedElements == null)
                {
                    //get the initial elements. So they could be selected in the list view.
                    if (commandData != null && commandData.Application != null &&
                       commandData.Application.ActiveUIDocument != null &&
                       commandData.Application.ActiveUIDocument.Selection != null
                       && commandData.Application.ActiveUIDocument.Selection.Elements != null
                       && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)

                    {
                        // A new list is made only when the selection is non-empty. Only
                        // FamilyInstance elements are kept, because only they expose a Symbol
                        // whose id can match a type node.
                        initialSelectedElements = new List<Autodesk.Revit.DB.Element>();
                        foreach (Autodesk.Revit.DB.Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                        {
                            if (e != null && e is Autodesk.Revit.DB.FamilyInstance)
                            {
                                initialSelectedElements.Add(e);
                            }
                        }
                    }
                }
            }
            catch { }

            // Reduces the elements to a set of type id integers, for example three instances of
            // types 301, 301 and 305 become {301, 305}.
            if (initialSelectedElements != null && initialSelectedElements.Count > 0)
            {
                intialElementsTypeId = new HashSet<int>();
                foreach (Autodesk.Revit.DB.Element e in initialSelectedElements)
                {
                    if (e is Autodesk.Revit.DB.FamilyInstance)
                    {
                        try
                        {
                            // Each instance is wrapped in its own try so that one failing Symbol
                            // lookup does not abort the whole collection.
                            Autodesk.Revit.DB.FamilySymbol fs = (e as Autodesk.Revit.DB.FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null)
                            {
                                if (!intialElementsTypeId.Contains(fs.Id.IntegerValue))
                                {
                                    intialElementsTypeId.Add(fs.Id.IntegerValue);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            // Both fields must be set before FillDataTable and fillTreeView, which read the
            // document through _commandData.
            _catId = categoryId;
            _commandData = commandData;
            //Fill the data table with the types of the category.
            this.FillDataTable(categoryId);

            //Fill the tree
            this.fillTreeView(categoryId);
            //Select first node
            _nodeSelected = false;
            // Falls back to the first node when there is nothing to match: no elements, or
            // elements that yielded no type ids.
            if (initialSelectedElements == null || (initialSelectedElements != null && initialSelectedElements.Count == 0)
                || (intialElementsTypeId == null || (intialElementsTypeId != null && intialElementsTypeId.Count ==0)))
            {
                this.SelectFirstNode();
            }
            else if (this.familyTree.Nodes.Count > 0)
            {
                // Walks every root; SetExpandedNode recurses down to the type nodes and selects
                // the first match it meets.
                foreach (TreeNode node in this.familyTree.Nodes)
                {
                    this.SetExpandedNode(node, intialElementsTypeId);
                }
                // No type node matched the selection, for example because the selected instances
                // belong to another category, so the root is selected instead.
                if (!_nodeSelected)
                {
                    this.SelectFirstNode();
                }
            }
        }

        /// <summary>
        /// Selecting the root runs familyTree_AfterSelect at level 0, which lists the preview of
        /// every type under it.
        /// </summary>
        private void SelectFirstNode()
        {
            if (this.familyTree.Nodes.Count > 0)
            {
                this.familyTree.SelectedNode = this.familyTree.Nodes[0];
                this.familyTree.SelectedNode.Expand();
            }
        }

        /// <summary>
        /// Depth-first walk that expands each node whose tag's TypeId integer is in the set, along
        /// with all its ancestors. Only the first match found in pre-order becomes the selected
        /// node. Family nodes keep a family id in the TypeId slot, so they match only if that
        /// integer is in the set.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {
            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        TreeNodeTagInfo tag = node.Tag as TreeNodeTagInfo;
                        if (tag != null)
                        {
                            if (tag.TypeId != null)
                            {
                                if (intialElementsTypeId.Contains(tag.TypeId.IntegerValue))
                                {
                                    // Expanding here shows the node's own children; the ancestors
                                    // are expanded further down so that the node is reachable in
                                    // the view.
                                    node.Expand();
                                    if (!_nodeSelected)
                                    {
                                        // Selecting raises AfterSelect and fills the image list
                                        // for this node; the flag stops later matches from
                                        // stealing the selection.
                                        this.familyTree.SelectedNode = node;
                                        _nodeSelected = true;
                                    }
                                    // Climbs through Parent until null, expanding every level up
                                    // to the root.
                                    if (node.Parent != null)
                                    {
                                        bool _expandParent = true;
                                        TreeNode parent = node.Parent;
                                        while (_expandParent)
                                        {
                                            parent.Expand();
                                            parent = parent.Parent;
                                            if (parent == null)
                                            {
                                                _expandParent = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
                // The recursion goes on after a match, so every matching node in the tree is
                // expanded even though only the first one is selected.
                foreach (TreeNode nd in node.Nodes)
                {
                    this.SetExpandedNode(nd, intialElementsTypeId);
                }
            }
        }

        /// <summary>
        /// Assembly setup. The assembly list is filled with every symbol of the families found by
        /// FillDataTableAssembliesForReplace, and the main table gets one row per family of the
        /// selected instances. The tree is then built from that table with assembly previews turned
        /// on.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData,
            ElementId categoryId, List<int> selectedElementsIds, bool showAssembies)
        {
            // changeImage makes fillTreeView show the linked assembly's preview in place of the
            // type's own, and assemblys adds size captions in the image list.
            changeImage = true;
            assemblys = true;
            InitDataTable();
            _catId = categoryId;
            _commandData = commandData;

            // Order matters: InitDataTable has just created _dataTableAssemblies, which this call
            // fills along with assemblyListView.
            this.FillDataTableAssembliesForReplace(categoryId);
            // Adds the InstanceID values that fillTreeView falls back on when a type has no
            // assembly parameter of its own.
            this.FillDataTableAssemblies(categoryId, selectedElementsIds);
            this.fillTreeView(categoryId);
        }

        /// <summary>
        /// Multi-category setup. The tree and the table are built in one pass over the given
        /// category ids, then the current selection may be reselected. _catId is not set here, so
        /// later family removals prune nodes instead of rebuilding the tree.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData,
            HashSet<Autodesk.Revit.DB.ElementId> familiesHash)
        {
            InitDataTable();
            familyHash = familiesHash;
            _commandData = commandData;
            this.FillDataTable(familiesHash);

            // Defaults to true. Callers turn it off through SetReselectLeavesForWindowsCase before
            // this call to keep the first category root unselected.
            if (_reselectLeavesForWindowsCase)
            {
                ReselectLeavesForWindowsCase();
            }
        }

        /// <summary>
        /// Setup from an explicit list of element type ids, grouped under the given categories. The
        /// tree is sorted alphabetically afterwards because the node order follows the iteration
        /// order of the category set.
        /// </summary>
        public void Init(Autodesk.Revit.UI.ExternalCommandData commandData,
            HashSet<Autodesk.Revit.DB.ElementId> categoryHash,
            HashSet<Autodesk.Revit.DB.ElementId> filteredElementTypes, bool filteredFamilies)
        {
            _commandData = commandData;
            familyHash = categoryHash;
            // Calls InitDataTable itself, so this overload has no call of its own.
            this.SetFilteredElementTypes(filteredElementTypes);
            this.familyTree.Sort();
        }

        /// <summary>
        /// Public entry for re-filtering after setup. It rebuilds the table from the ids, and it
        /// rebuilds the tree only when a category set is known to group the types under.
        /// </summary>
        public void SetFilteredElementTypes(HashSet<Autodesk.Revit.DB.ElementId> filteredElementTypes)
        {
            InitDataTable();
            FillDataTableFromElementTypesIdList(filteredElementTypes);
            if (familyHash != null)
            {
                // The tree is cleared here because fillTreeViewFilteredElementTypes only appends
                // category nodes.
                familyTree.Nodes.Clear();
                this.fillTreeViewFilteredElementTypes(filteredElementTypes);
            }
        }

        /// <summary>
        /// Adds one row per id that resolves to an ElementType. FamilyID and FamilyName stay DBNull
        /// because a plain ElementType has no family; ids of non-type elements are skipped.
        /// </summary>
        private void FillDataTableFromElementTypesIdList(HashSet<ElementId> filteredElementTypes)
        {
            // Despite the loop variable's name, each id is an element type id.
            foreach (Autodesk.Revit.DB.ElementId catId in filteredElementTypes)
            {
                Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, catId);

                if (elem is ElementType)
                {
                    ElementType elemType = elem as ElementType;
                    DataRow newRow = DataTable.NewRow();
                    newRow["CategoryID"] = elemType.Category.Id;
                    newRow["CategoryName"] = elemType.Category.Name;
                    newRow["TypeID"] = elemType.Id;
                    newRow["TypeName"] = elemType.Name;
                    _dataTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Defaults to true. It is read by both fillTreeView overloads when they pick each type
        /// node's preview; changeTypeImagesWithAssemblies must run before the tree is built to have
        /// any effect.
        /// </summary>
        bool changeImage = true;
        public void changeTypeImagesWithAssemblies(bool value)
        {
            changeImage = value;
        }

        /// <summary>
        /// Builds one category root holding a family node for each distinct FamilyName in
        /// _dataTable, sorted by name, with a type node for each row. Each type node's preview
        /// comes from its window or door assembly when one is linked, and from the type itself
        /// otherwise.
        /// </summary>
        private void fillTreeView(Autodesk.Revit.DB.ElementId catId)
        {
            // The projection pairs each row with itself so the grouping below can key on one field
            // and yield whole rows.
            var tableDataSet = from myRow in _dataTable.AsEnumerable()
                               select new { myRow, fs = myRow };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             group p.fs by p.myRow.Field<string>("FamilyName") into g
                             orderby g.Key
                             select g;

            //Init Tree and add all elements
            this.familyTree.Nodes.Clear();
            // The root is created without text; its caption is taken from the category of the
            // first type processed.
            bool categoryFilled = false;
            TreeNode rootNode = new TreeNode();
            // The root tag carries only the category id; at level 0 the selection handler walks
            // the children's tags instead of this one.
            rootNode.Tag = new TreeNodeTagInfo(catId, null, null);
            foreach (var g in groupQuery)
            {
                // Now fill the tree view with everything
                TreeNode node = new TreeNode(g.Key.ToString());
                Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                foreach (DataRow r in g)  //groupByClassCodeResults
                {
                    // build new node.

                    TreeNode nodeTemp = new TreeNode(r["TypeName"].ToString());
                    // DataRow lookup by column name falls back to a case-insensitive match, so
                    // "TypeId" resolves to the TypeID column defined in InitDataTable.
                    Autodesk.Revit.DB.ElementId typeId = (Autodesk.Revit.DB.ElementId)r["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, typeId);
                    if (!categoryFilled)
                    {
                        rootNode.Text = typeElement.Category.Name;
                        categoryFilled = true;
                    }
                    // keep the type as a family symbol for later
                    fsSymbol = (Autodesk.Revit.DB.FamilySymbol)typeElement;
                    TreeNodeTagInfo tni = null;
                    if (changeImage)
                    {
                        Autodesk.Revit.DB.ElementId assemblyID = null;
                        // Windows and doors take the same path; in any other category assemblyID
                        // stays null and the instance fallback below is tried.
                        if (catId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows)
                        {
                            assemblyID = GetAssemblyId(typeElement);
                        }
                        else if (catId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
                        {
                            assemblyID = GetAssemblyId(typeElement);
                        }
                        if (assemblyID == null)
                        {
                            try
                            {
                                // Rows written by FillDataTable leave InstanceID as DBNull, so
                                // this cast throws and the catch logs it; only rows from
                                // FillDataTableAssemblies carry a usable instance id.
                                Autodesk.Revit.DB.ElementId instanceId = (Autodesk.Revit.DB.ElementId)r["InstanceId"];
                                if (instanceId != null)
                                {
                                    Autodesk.Revit.DB.Element instance = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, instanceId);
                                    assemblyID = GetAssemblyId(instance);
                                }
                            }
                            catch (Exception ex1)
                            {
                                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(ex1);
                            }
                        }
                        // When an assembly is found, its symbol's 128x128 preview replaces the
                        // type's own, so the tree shows the combined unit.
                        if (assemblyID != null)
                        {
                            Autodesk.Revit.DB.Element wa = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyID);
                            Autodesk.Revit.DB.FamilySymbol assemblySymbol = (Autodesk.Revit.DB.FamilySymbol)wa;
                            tni = new TreeNodeTagInfo(catId, (Autodesk.Revit.DB.ElementId)r["TypeId"],
                            assemblySymbol.GetPreviewImage(new Size(128, 128)));
                        }
                        else
                        {
                            tni = new TreeNodeTagInfo(catId, (Autodesk.Revit.DB.ElementId)r["TypeId"],
                                fsSymbol.GetPreviewImage(new Size(128, 128)));
                        }
                    }
                    else
                    {
                        tni = new TreeNodeTagInfo(catId, (Autodesk.Revit.DB.ElementId)r["TypeId"],
                        fsSymbol.GetPreviewImage(new Size(128, 128)));
                    }
                    nodeTemp.Tag = tni;
                    node.Nodes.Add(nodeTemp);
                }
                // The family node's TypeId slot holds the family id, taken from the last symbol of
                // the group; groups are never empty, so fsSymbol is set. removeFamilyNodesFromTree
                // matches on this value.
                node.Tag = new TreeNodeTagInfo(catId, fsSymbol.Family.Id, null);
                rootNode.Nodes.Add(node);
            }
            familyTree.Nodes.Add(rootNode);
            if (familyTree.Nodes.Count != 0)
            {
                // Clearing first forces AfterSelect to fire even when the root object is already
                // selected, so the image list is rebuilt for the new tree.
                this.familyTree.SelectedNode = null;
                this.familyTree.SelectedNode = familyTree.Nodes[0];
                ListViewImages.Refresh();
            }
            else
            {
                ListViewImages.Clear();
            }
        }

        /// <summary>
        /// Reads the assembly parameter named by WindowsAssemblyName.AssemblyParameterName from an
        /// instance and from its symbol, or twice from a symbol. It returns an id only when the two
        /// reads agree or only one is set: 500 and null give 500, 500 and 500 give 500, 500 and 600
        /// give null. Any other element type gives null.
        /// </summary>
        public Autodesk.Revit.DB.ElementId GetAssemblyId(Element window)
        {
            Autodesk.Revit.DB.ElementId instanceAssemblyId = null;
            Autodesk.Revit.DB.ElementId typeAssemblyId = null;
            if (window is FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)window;
                // The cast of the returned object yields null when the parameter lookup returns
                // null, which is what the checks below rely on.
                typeAssemblyId = (Autodesk.Revit.DB.ElementId)(ElementInfoCS.GetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName));
                instanceAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                // For a symbol both variables come from the same element, so the result depends on
                // that single read.
                typeAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
                instanceAssemblyId = (Autodesk.Revit.DB.ElementId)ElementInfoCS.GetParameterValue((Autodesk.Revit.DB.FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
            }
            if (instanceAssemblyId != null && typeAssemblyId == null)
            {
                return instanceAssemblyId;
            }
            else if (instanceAssemblyId == null && typeAssemblyId != null)
            {
                return typeAssemblyId;
            }
            else if (instanceAssemblyId != null && typeAssemblyId != null && instanceAssemblyId == typeAssemblyId)
            {
                return typeAssemblyId;
            }
            return null;
        }

        /// <summary>
        /// Builds one category node for each category in familyHash that owns at least one of the
        /// filtered types, with type nodes directly beneath it. This makes types level 1 leaves,
        /// which the selection handler treats as single types.
        /// </summary>
        private void fillTreeViewFilteredElementTypes(HashSet<Autodesk.Revit.DB.ElementId> filteredElementTypes)
        {
            try
            {
                // Every category scans the full type set, so the cost grows with categories times
                // types.
                foreach (Autodesk.Revit.DB.ElementId catId in familyHash)
                {
                    //flag to run the tree node with category level just once.
                    TreeNode catNode = null;

                    foreach (Autodesk.Revit.DB.ElementId elementTypeId in filteredElementTypes)
                    {
                        //Get types of the category
                        Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(
                            _commandData.Application.ActiveUIDocument.Document, elementTypeId);

                        if (elem is Autodesk.Revit.DB.ElementType)
                        {
                            Autodesk.Revit.DB.ElementType elemType = elem as ElementType;
                            //Add to the tree
                            if (elemType.Category.Id == catId)
                            {
                                // The node is created on the first matching type only, so
                                // categories with no filtered types never appear.
                                if (catNode == null)
                                {
                                    //Create category node
                                    catNode = new TreeNode(elemType.Category.Name);
                                    catNode.Tag = new TreeNodeTagInfo(catId, null, null);
                                }
                                TreeNode typeNode = new TreeNode(elemType.Name);
                                // The type node's tag holds the type's own preview; assembly
                                // previews are not used in this tree.
                                typeNode.Tag = new TreeNodeTagInfo(catId, elemType.Id,
                                    elemType.GetPreviewImage(new Size(128, 128)));

                                catNode.Nodes.Add(typeNode);
                            }
                        }
                    }

                    if (catNode != null)
                    {
                        //Add category node to tree
                        familyTree.Nodes.Add(catNode);
                    }
                }

                // After filling, selecting the first category lists its types; with no categories
                // the image list is cleared.
                if (familyTree.Nodes.Count != 0)
                {
                    this.familyTree.SelectedNode = null;
                    this.familyTree.SelectedNode = familyTree.Nodes[0];
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                }
            }
            catch (System.Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Appends one root per category in familyHash, each grouping that category's family
        /// symbols by family name. Like the single-category overload, it can swap in assembly
        /// previews, but it does not try the instance fallback.
        /// </summary>
        private void fillTreeView()
        {
            foreach (Autodesk.Revit.DB.ElementId catId in familyHash)
            {
                //Get test types of the category
                Autodesk.Revit.DB.FilteredElementCollector col =
                    new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements =
                    col.OfCategoryId(catId).WhereElementIsElementType().ToElements();

                // Skipping empty categories guards the elements[0] access used for the root
                // caption.
                if (elements.Count == 0)
                {
                    continue;
                }

                // Types that are not FamilySymbols become null here and are dropped by the where
                // clause, so system types never reach the tree.
                var tableDataSet = from e in elements
                                   select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

                // query to group the rows
                var groupQuery = from p in tableDataSet
                                 where p.fs != null
                                 group p.fs by p.fs.Family.Name into g
                                 orderby g.Key
                                 select g;

                // Now fill the tree view with everything
                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(catId, null, null);
                foreach (var group in groupQuery)
                {
                    TreeNode node = new TreeNode(group.Key.ToString());
                    Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                    foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                    {
                        // build new node.

                        TreeNode nodeTemp = new TreeNode(fs.Name);

                        fsSymbol = fs;

                        TreeNodeTagInfo tni = null;
                        if (changeImage)
                        {
                            Autodesk.Revit.DB.ElementId assemblyID = null;
                            if (catId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows)
                            {
                                assemblyID = GetAssemblyId(fs);
                            }
                            else if (catId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
                            {
                                assemblyID = GetAssemblyId(fs);
                            }
                            // Without an assembly id, the symbol's own preview is used; the check
                            // above runs only for the windows and doors categories.
                            if (assemblyID != null)
                            {
                                Autodesk.Revit.DB.Element wa = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyID);
                                Autodesk.Revit.DB.FamilySymbol assemblySymbol = (Autodesk.Revit.DB.FamilySymbol)wa;
                                tni = new TreeNodeTagInfo(catId, fs.Id,
                                assemblySymbol.GetPreviewImage(new Size(128, 128)));
                            }
                            else
                            {
                                tni = new TreeNodeTagInfo(catId, fs.Id,
                                fs.GetPreviewImage(new Size(128, 128)));
                            }
                        }
                        else
                        {
                            tni = new TreeNodeTagInfo(catId, fs.Id,
                                fs.GetPreviewImage(new Size(128, 128)));
                        }

                        nodeTemp.Tag = tni;

                        node.Nodes.Add(nodeTemp);
                    }
                    // As in the other builders, the family node keeps the family id in its TypeId
                    // slot.
                    node.Tag = new TreeNodeTagInfo(catId, fsSymbol.Family.Id, null);
                    rootNode.Nodes.Add(node);
                }
                //Add root node to main node.
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Adds one row per family symbol in the category. Element types that are not FamilySymbols
        /// are skipped, and InstanceID stays DBNull.
        /// </summary>
        private void FillDataTable(Autodesk.Revit.DB.ElementId categoryId)
        {
            FilteredElementCollector col =
                   new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements =
                col.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();


            foreach (Element e in elements)
            {
                if (e is Autodesk.Revit.DB.FamilySymbol)
                {
                    Autodesk.Revit.DB.FamilySymbol fs = (Autodesk.Revit.DB.FamilySymbol)e;
                    // DataTable returns _dataTable, so the row is created and added on the same
                    // table.
                    DataRow newRow = DataTable.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = fs.Family.Id;
                    newRow["FamilyName"] = fs.Family.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Adds one row per distinct family among the selected instance ids, using each family's
        /// first selected instance and that instance's symbol. The InstanceID it stores is what
        /// fillTreeView uses to find an assembly through the instance.
        /// </summary>
        private void FillDataTableAssemblies(Autodesk.Revit.DB.ElementId categoryId,
            List<int> selectedElementsIds)
        {
            Dictionary<Autodesk.Revit.DB.Family, string> wdwFamilyTypes = new Dictionary<Autodesk.Revit.DB.Family, string>();
            Dictionary<string, Autodesk.Revit.DB.FamilyInstance> wdwFamilyTypesInstances = new Dictionary<string, Autodesk.Revit.DB.FamilyInstance>();
            List<Autodesk.Revit.DB.Family> wdwFamilies = new List<Autodesk.Revit.DB.Family>();
            List<string> wdwFamilyTypesNames = new List<string>();
            List<Autodesk.Revit.DB.FamilyInstance> wdwFamilyInstancess = new List<Autodesk.Revit.DB.FamilyInstance>();
            foreach (var elemId in selectedElementsIds)
            {
                Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elemId);
                // The hard cast needs every id to be a FamilyInstance; any other element throws
                // here.
                Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)elem;
                // Keeps only the first instance of each family: for ids 10, 11 and 12, where 10
                // and 12 share a family, instances 10 and 11 are kept.
                if (wdwFamilies.Any(f => f.Id.IntegerValue == fi.Symbol.Family.Id.IntegerValue))
                {
                    continue;
                }
                wdwFamilyInstancess.Add(fi);
                wdwFamilyTypesNames.Add(fi.Symbol.Name);
                wdwFamilies.Add(fi.Symbol.Family);
                wdwFamilyTypes.Add(fi.Symbol.Family, fi.Symbol.Name);
            }

            // icount pairs each dictionary entry with the instance added in the same step, which
            // relies on the dictionary listing entries in the order they were added.
            int icount = 0;
            foreach (KeyValuePair<Autodesk.Revit.DB.Family, string> fmKeyValue in wdwFamilyTypes)
            {
                Autodesk.Revit.DB.FamilyInstance mfi = wdwFamilyInstancess[icount];
                icount = icount + 1;
                // The family's symbols are scanned for the one named like the chosen instance's
                // type, and the loop stops at the first name match.
                foreach (Autodesk.Revit.DB.FamilySymbol fs in fmKeyValue.Key.Symbols)
                {
                    if (fs.Name == fmKeyValue.Value)
                    {
                        DataRow newRow = DataTable.NewRow();
                        newRow["CategoryID"] = fs.Category.Id;
                        newRow["CategoryName"] = fs.Category.Name;
                        newRow["FamilyID"] = fmKeyValue.Key.Id;
                        newRow["FamilyName"] = fmKeyValue.Key.Name;
                        newRow["TypeID"] = fs.Id;
                        newRow["TypeName"] = fs.Name;
                        newRow["InstanceID"] = mfi.Id;
                        _dataTable.Rows.Add(newRow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lists every symbol of each family whose name contains the assembly prefix, adding a
        /// table row and a preview item to assemblyListView for each. The prefix comes from
        /// WindowsAssemblyName.AssemblyNameConst when categoryId is windows or doors.
        /// </summary>
        private void FillDataTableAssembliesForReplace(Autodesk.Revit.DB.ElementId categoryId)
        {
            string prefix = "";
            if (categoryId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }

            Autodesk.Revit.DB.FilteredElementCollector col =
                new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            // The collector is fixed to the windows category, whatever categoryId is, and takes
            // instances as well as types.
            IList<Element> elements =
                col.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Windows).ToElements();

            Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.Family> families = new Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.Family>();
            foreach (Element e in elements)
            {
                if (e is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)e;
                    // Instances and symbols are both reduced to their family; keying the
                    // dictionary by family id keeps each family once.
                    if (isPrefixInStartOfFamilyName(fi.Symbol.Family.Name, prefix))
                    {
                        if (!families.Keys.Contains(fi.Symbol.Family.Id))
                        {
                            families.Add(fi.Symbol.Family.Id, fi.Symbol.Family);
                        }
                    }
                }
                else if (e is Autodesk.Revit.DB.FamilySymbol)
                {
                    Autodesk.Revit.DB.FamilySymbol fs = (Autodesk.Revit.DB.FamilySymbol)e;
                    if (isPrefixInStartOfFamilyName(fs.Family.Name, prefix))
                    {
                        if (!families.Keys.Contains(fs.Family.Id))
                        {
                            families.Add(fs.Family.Id, fs.Family);
                        }
                    }
                }
            }

            foreach (KeyValuePair<ElementId, Family> kv in families)
            {
                foreach (Autodesk.Revit.DB.FamilySymbol fs in kv.Value.Symbols)
                {
                    DataRow newRow = _dataTableAssemblies.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = kv.Key;
                    newRow["FamilyName"] = kv.Value.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    _dataTableAssemblies.Rows.Add(newRow);

                    ListViewItem item = new ListViewItem();

                    // small images
                    Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));
                    // A blank 128x128 bitmap stands in for a missing preview so that the ImageKey
                    // set below always finds an image.
                    if (previewImage == null)
                    {
                        previewImage = new Bitmap(128, 128);
                    }
                    // The image key is the type id's integer as text, and item.ImageKey uses the
                    // same string.
                    imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                    Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, fs.Id);
                    Autodesk.Revit.DB.FamilySymbol elemFs = (Autodesk.Revit.DB.FamilySymbol)elem;
                    // The caption is the family name parameter of the symbol, read again through
                    // GetElement.
                    item.Text = (String)ElementInfoCS.GetParameterValue(elemFs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);

                    item.ImageKey = fs.Id.IntegerValue.ToString();
                    // The type id in Tag is what handlers subscribed through the assembly
                    // callbacks can read back.
                    item.Tag = fs.Id;
                    this.assemblyListView.Items.Add(item);
                }
            }
            this.assemblyListView.Refresh();
        }

        /// <summary>
        /// Replaces the assembly list with the symbols of the given ids. A Family contributes all
        /// of its symbols, a FamilySymbol contributes itself, and ids of any other element are
        /// ignored.
        /// </summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<Autodesk.Revit.DB.ElementId> filteredFamilies)
        {
            List<Autodesk.Revit.DB.Document> docs = DocumentManager.GetAllDocuments(_commandData.Application.ActiveUIDocument.Document);

            Autodesk.Revit.DB.FilteredElementCollector col =
                new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements =
                col.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Windows).ToElements();

            // The table, image list and list view are cleared together so that item keys and rows
            // stay in step with what is shown.
            this._dataTableAssemblies.Clear();
            this.imageListAssemblies.Images.Clear();
            this.assemblyListView.Clear();
            foreach (Autodesk.Revit.DB.ElementId famId in filteredFamilies)
            {
                Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, famId);
                if (elem is Autodesk.Revit.DB.Family)
                {
                    Autodesk.Revit.DB.Family fam = elem as Autodesk.Revit.DB.Family;
                    foreach (Autodesk.Revit.DB.FamilySymbol fs in fam.Symbols)
                    {
                        DataRow newRow = this._dataTableAssemblies.NewRow();
                        newRow["CategoryID"] = fs.Category.Id;
                        newRow["CategoryName"] = fs.Category.Name;
                        newRow["FamilyID"] = fam.Id;
                        newRow["FamilyName"] = fam.Name;
                        newRow["TypeID"] = fs.Id;
                        newRow["TypeName"] = fs.Name;
                        this._dataTableAssemblies.Rows.Add(newRow);

                        ListViewItem item = new ListViewItem();

                        // small images
                        Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));
                        if (previewImage == null)
                        {
                            previewImage = new Bitmap(128, 128);
                        }
                        imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);
                        item.Text = (String)ElementInfoCS.GetParameterValue(fs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                        item.ImageKey = fs.Id.IntegerValue.ToString();
                        item.Tag = fs.Id;
                        this.assemblyListView.Items.Add(item);

                    }
                }
                else if (elem is Autodesk.Revit.DB.FamilySymbol)
                {
                    Autodesk.Revit.DB.FamilySymbol fs = elem as Autodesk.Revit.DB.FamilySymbol;
                    DataRow newRow = this._dataTableAssemblies.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = fs.Family.Id;
                    newRow["FamilyName"] = fs.Family.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    this._dataTableAssemblies.Rows.Add(newRow);

                    ListViewItem item = new ListViewItem();

                    // small images
                    Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));
                    if (previewImage == null)
                    {
                        previewImage = new Bitmap(128, 128);
                    }
                    imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);
                    item.Text = (String)ElementInfoCS.GetParameterValue(fs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                    item.ImageKey = fs.Id.IntegerValue.ToString();
                    item.Tag = fs.Id;
                    this.assemblyListView.Items.Add(item);

                }
            }
            this.assemblyListView.Refresh();
        }

        /// <summary>
        /// Returns true when prefix occurs anywhere in name, not only at the start: "ABC" in "XABC"
        /// returns true.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            if (name.Contains(prefix))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the tree and the table in one pass over the category ids. Each category gets a
        /// root of families with type nodes that use their own previews, and its family symbols are
        /// then appended as table rows.
        /// </summary>
        private void FillDataTable(HashSet<Autodesk.Revit.DB.ElementId> familiesHash)
        {
            // Only the tree is cleared here; the table was just recreated by InitDataTable in the
            // calling Init.
            this.familyTree.Nodes.Clear();
            foreach (Autodesk.Revit.DB.ElementId catId in familiesHash)
            {
                //Get test types of the category
                Autodesk.Revit.DB.FilteredElementCollector col =
                    new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements =
                    col.OfCategoryId(catId).WhereElementIsElementType().ToElements();

                // Categories without element types are skipped before elements[0] is read for the
                // caption.
                if (elements.Count == 0)
                {
                    continue;
                }

                var tableDataSet = from e in elements
                                   select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

                // query to group the rows
                var groupQuery = from p in tableDataSet
                                 where p.fs != null
                                 group p.fs by p.fs.Family.Name into g
                                 orderby g.Key
                                 select g;

                // Now fill the tree view with everything
                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(catId, null, null);
                foreach (var group in groupQuery)
                {
                    TreeNode node = new TreeNode(group.Key.ToString());
                    Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                    foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                    {
                        // build new node.

                        TreeNode nodeTemp = new TreeNode(fs.Name);

                        fsSymbol = fs;

                        nodeTemp.Tag = new TreeNodeTagInfo(catId, fs.Id,
                            fs.GetPreviewImage(new Size(128, 128)));

                        node.Nodes.Add(nodeTemp);
                    }
                    node.Tag = new TreeNodeTagInfo(catId, fsSymbol.Family.Id, null);
                    rootNode.Nodes.Add(node);
                }
                //Add root node to main node.
                familyTree.Nodes.Add(rootNode);

                // The rows come from the same element list as the nodes, so the table matches the
                // tree for later filtering.
                foreach (Element e in elements)
                {
                    if (e is Autodesk.Revit.DB.FamilySymbol)
                    {
                        Autodesk.Revit.DB.FamilySymbol fs = (Autodesk.Revit.DB.FamilySymbol)e;
                        DataRow newRow = DataTable.NewRow();
                        newRow["CategoryID"] = fs.Category.Id;
                        newRow["CategoryName"] = fs.Category.Name;
                        newRow["FamilyID"] = fs.Family.Id;
                        newRow["FamilyName"] = fs.Family.Name;
                        newRow["TypeID"] = fs.Id;
                        newRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(newRow);
                    }
                }
            }
        }

        /// <summary>
        /// After this call, image items store the fetched element's id in Tag instead of the tag's
        /// type id; it affects only lists built afterwards.
        /// </summary>
        public void FamilyInstanceTag()
        {
            this.fsTag = false;
        }

        /// <summary>
        /// Creates both tables fresh and drops any earlier rows, so every Init path starts empty.
        /// The assembly table has no InstanceID column.
        /// </summary>
        private void InitDataTable()
        {
            _dataTable = new DataTable("Elements");
            _dataTable.Columns.Add("CategoryID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTable.Columns.Add("CategoryName", typeof(String));
            _dataTable.Columns.Add("FamilyID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTable.Columns.Add("FamilyName", typeof(String));
            _dataTable.Columns.Add("TypeID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTable.Columns.Add("TypeName", typeof(String));
            _dataTable.Columns.Add("InstanceID", typeof(Autodesk.Revit.DB.ElementId));

            _dataTableAssemblies = new DataTable("Elements");
            _dataTableAssemblies.Columns.Add("CategoryID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTableAssemblies.Columns.Add("CategoryName", typeof(String));
            _dataTableAssemblies.Columns.Add("FamilyID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTableAssemblies.Columns.Add("FamilyName", typeof(String));
            _dataTableAssemblies.Columns.Add("TypeID", typeof(Autodesk.Revit.DB.ElementId));
            _dataTableAssemblies.Columns.Add("TypeName", typeof(String));
        }

        /// <summary>
        /// Deletes every family whose family-level parameter equals parameterValue, comparing as
        /// int, double or string according to st; ElementId and None do nothing. The catId argument
        /// is not read.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(Autodesk.Revit.DB.ElementId catId, Autodesk.Revit.DB.BuiltInParameter parameter, Autodesk.Revit.DB.StorageType st, Object parameterValue)
        {
            // The grouping is buffered when the loop starts, so deleting rows inside the loop does
            // not disturb the groups still to come.
            var tableDataSet = from myRow in _dataTable.AsEnumerable()
                               select new { myRow, fs = myRow };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             group p.fs by p.myRow.Field<string>("FamilyName") into g
                             orderby g.Key
                             select g;

            foreach (var g in groupQuery)
            {
                Autodesk.Revit.DB.Family fsFamily = null;
                // Only the first row of each group is needed because all rows in a group share one
                // family.
                foreach (var r in g)  //groupByClassCodeResults
                {
                    Autodesk.Revit.DB.ElementId typeId = (Autodesk.Revit.DB.ElementId)r["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, typeId);
                    Autodesk.Revit.DB.FamilySymbol fs = (Autodesk.Revit.DB.FamilySymbol)typeElement;
                    fsFamily = fs.Family;
                    break;
                }
                if (fsFamily != null)
                {
                    switch (st)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            // Both sides are unboxed, so parameterValue must be a boxed int and
                            // the parameter must return one; a null or differently typed value
                            // throws here.
                            int intValue = (int)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            if (intValue == (int)parameterValue)
                            {
                                // Each removal rebuilds or prunes the tree at once, so several
                                // matching families mean several rebuilds.
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            // Doubles are compared exactly, so 1.0 and 0.9999999 do not match.
                            double dblValue = (double)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            if (dblValue == (double)parameterValue)
                            {
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            // String == compares ordinally and case-sensitively, and two nulls
                            // count as equal.
                            string strValue = (string)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            if (strValue == (string)parameterValue)
                            {
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            break;
                        case Autodesk.Revit.DB.StorageType.None:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the families whose family-level parameter equals parameterValue and deletes
        /// the rest, then restores the selection from the current Revit selection. The casts have
        /// the same needs as in the exclude method.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(Autodesk.Revit.DB.ElementId catId, Autodesk.Revit.DB.BuiltInParameter parameter, Autodesk.Revit.DB.StorageType st, Object parameterValue)
        {
            var tableDataSet = from myRow in _dataTable.AsEnumerable()
                               select new { myRow, fs = myRow };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             group p.fs by p.myRow.Field<string>("FamilyName") into g
                             orderby g.Key
                             select g;

            foreach (var g in groupQuery)
            {
                Autodesk.Revit.DB.Family fsFamily = null;
                foreach (var r in g)  //groupByClassCodeResults
                {
                    Autodesk.Revit.DB.ElementId typeId = (Autodesk.Revit.DB.ElementId)r["TypeId"];
                    Autodesk.Revit.DB.Element typeElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, typeId);
                    Autodesk.Revit.DB.FamilySymbol fs = (Autodesk.Revit.DB.FamilySymbol)typeElement;
                    fsFamily = fs.Family;
                    break;
                }
                if (fsFamily != null)
                {
                    switch (st)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            int intValue = (int)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            // The inverse of the exclude test: any family whose value differs is
                            // removed.
                            if (intValue != (int)parameterValue)
                            {
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            double dblValue = (double)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            if (dblValue != (double)parameterValue)
                            {
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            string strValue = (string)(ElementInfoCS.GetParameterValue(fsFamily, parameter));
                            if (strValue != (string)parameterValue)
                            {
                                this.removeFamilyFormDataTable(fsFamily);
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            break;
                        case Autodesk.Revit.DB.StorageType.None:
                            break;
                    }
                }
            }

            //Reselect leaves for windows
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Reselects the tree nodes of the types used by the selected family instances. Nothing
        /// changes when Revit has no selection, and any exception is swallowed.
        /// </summary>
        private void ReselectLeavesForWindowsCase()
        {
            try
            {
                HashSet<int> intialElementsTypeId = null;
                List<Element> initialSelectedElements = null;

                // Passing null means the result stays null when there is no selection, which the
                // check below treats as nothing to do.
                initialSelectedElements = GetElementsFromSelection(initialSelectedElements);

                if (initialSelectedElements != null && initialSelectedElements.Count > 0)
                {

                    intialElementsTypeId = GetElementsTypeIds(intialElementsTypeId,
                                                 initialSelectedElements);
                    if (this.familyTree.Nodes.Count > 0)
                    {
                        if (intialElementsTypeId != null && intialElementsTypeId.Count > 0)
                        {
                            // Reset so that SetExpandedNode can select the first match again
                            // during this walk.
                            _nodeSelected = false;
                            foreach (TreeNode node in this.familyTree.Nodes)
                            {
                                this.SetExpandedNode(node, intialElementsTypeId);
                            }

                            if (!_nodeSelected)
                            {
                                this.SelectFirstNode();
                            }
                        }
                        else
                        {
                            // The selection held no family types, so the first root is selected
                            // instead.
                            this.SelectFirstNode();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the distinct symbol id integers of the FamilyInstance elements in the list,
        /// skipping elements that fail. The incoming set is ignored and replaced; an outer failure,
        /// such as a null list, returns null.
        /// </summary>
        private static HashSet<int> GetElementsTypeIds(HashSet<int> intialElementsTypeId,
            List<Element> initialSelectedElements)
        {
            try
            {
                intialElementsTypeId = new HashSet<int>();
                foreach (Element e in initialSelectedElements)
                {
                    if (e is Autodesk.Revit.DB.FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = (e as Autodesk.Revit.DB.FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null)
                            {
                                if (!intialElementsTypeId.Contains(fs.Id.IntegerValue))
                                {
                                    intialElementsTypeId.Add(fs.Id.IntegerValue);
                                }
                            }
                        }
                        catch { }
                    }
                }
                return intialElementsTypeId;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Returns a new list of the FamilyInstance elements in the active selection, or the
        /// argument unchanged when the selection is empty or missing. Any exception returns null.
        /// </summary>
        private List<Element> GetElementsFromSelection(List<Element> initialSelectedElements)
        {
            try
            {
                if (_commandData != null && _commandData.Application != null &&
                               _commandData.Application.ActiveUIDocument != null &&
                               _commandData.Application.ActiveUIDocument.Selection != null
                               && _commandData.Application.ActiveUIDocument.Selection.Elements != null
                               && _commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Element e in _commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e != null && e is Autodesk.Revit.DB.FamilyInstance)
                        {
                            initialSelectedElements.Add(e);
                        }
                    }
                }
                return initialSelectedElements;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes every row of the family from _dataTable, then brings the tree into line, either
        /// by rebuilding it for _catId or by pruning the family's nodes.
        /// </summary>
        private void removeFamilyFormDataTable(Autodesk.Revit.DB.Family fam)
        {
            List<DataRow> rows = new List<DataRow>();

            // Rows are gathered first and deleted in a second loop, because deleting from Rows
            // while enumerating it would change the collection mid-loop.
            foreach (DataRow dr in _dataTable.Rows)
            {
                if (((Autodesk.Revit.DB.ElementId)dr["FamilyId"]) == fam.Id)
                {
                    rows.Add(dr);
                    _dataTable.AcceptChanges();
                }
            }

            foreach (var dr in rows)
            {
                dr.Delete();
            }
            // Delete only marks a row, and AcceptChanges removes the marked rows so the grouping
            // in fillTreeView no longer sees them.
            _dataTable.AcceptChanges();

            //Refill the tree
            if (_catId == null)
            {
                this.removeFamilyNodesFromTree(fam.Id);
            }
            else
            {
                this.fillTreeView(_catId);
            }
        }

        /// <summary>
        /// Removes the second-level nodes whose tag's TypeId integer equals familyId, which are the
        /// family nodes that carry the family id in that slot, then reselects the first root.
        /// </summary>
        private void removeFamilyNodesFromTree(Autodesk.Revit.DB.ElementId familyId)
        {
            List<TreeNode> nodes = new List<TreeNode>();
            foreach (TreeNode root in familyTree.Nodes)
            {
                foreach (TreeNode node in root.Nodes)
                {
                    TreeNodeTagInfo tag = node.Tag as TreeNodeTagInfo;
                    if (tag != null && tag.TypeId != null && tag.TypeId.IntegerValue == familyId.IntegerValue)
                    {
                        nodes.Add(node);
                    }
                }
            }
            // Removal happens after the scan because removing nodes while enumerating root.Nodes
            // would change the collection being walked.
            foreach (TreeNode node in nodes)
            {
                node.Remove();
            }
            if (familyTree.Nodes.Count != 0)
            {
                this.familyTree.SelectedNode = null;
                this.familyTree.SelectedNode = familyTree.Nodes[0];
                ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// Returns the families of window types whose FUNCTION_PARAM value, read from the family,
        /// is 4. A family is added once, at the first symbol where that value is found, and the
        /// list is in family-name order.
        /// </summary>
        private List<Autodesk.Revit.DB.Family> getSkylightFamilies()
        {
            Autodesk.Revit.DB.FilteredElementCollector col =
                new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements =
                col.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Windows).WhereElementIsElementType().ToElements();

            var tableDataSet = from e in elements
                               select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             where p.fs != null
                             group p.fs by p.fs.Family.Name into g
                             orderby g.Key
                             select g;

            List<Autodesk.Revit.DB.Family> skylightFamilies = new List<Autodesk.Revit.DB.Family>();
            foreach (var group in groupQuery)
            {
                foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                {
                    // The integer unbox needs the parameter to return a boxed int; a missing value
                    // throws.
                    int val = (int)(ElementInfoCS.GetParameterValue(fs.Family, Autodesk.Revit.DB.BuiltInParameter.FUNCTION_PARAM));
                    if (val == 4)
                    {
                        skylightFamilies.Add(fs.Family);
                        break;
                    }
                }
            }
            return skylightFamilies;
        }

        /// <summary>
        /// Appends a root holding only the families among the element types of the given id, which
        /// is passed to OfCategoryId, whose family FUNCTION_PARAM is 4. Nothing is added when there
        /// are no types or no such families.
        /// </summary>
        private void FillWithOneFamily(Autodesk.Revit.DB.ElementId familyId)
        {
            Autodesk.Revit.DB.FilteredElementCollector col =
                new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements =
                col.OfCategoryId(familyId).WhereElementIsElementType().ToElements();

            if (elements.Count == 0)
            {
                return;
            }

            var tableDataSet = from e in elements
                               select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             where p.fs != null
                             group p.fs by p.fs.Family.Name into g
                             orderby g.Key
                             select g;

            // Now fill the tree view with everything
            TreeNode rootNode = new TreeNode(elements[0].Category.Name);
            // The passed id is stored in the category slot of the root tag and of each type node's
            // tag.
            rootNode.Tag = new TreeNodeTagInfo(familyId, null, null);

            List<Autodesk.Revit.DB.Family> skylightFamilies = new List<Autodesk.Revit.DB.Family>();
            foreach (var group in groupQuery)
            {
                foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                {
                    int val = (int)(ElementInfoCS.GetParameterValue(fs.Family, Autodesk.Revit.DB.BuiltInParameter.FUNCTION_PARAM));
                    if (val == 4)
                    {
                        skylightFamilies.Add(fs.Family);
                        break;
                    }
                }
            }
            if (skylightFamilies.Count == 0)
            {
                return;
            }

            foreach (Autodesk.Revit.DB.Family fam in skylightFamilies)
            {
                TreeNode node = new TreeNode(fam.Name);
                foreach (Autodesk.Revit.DB.FamilySymbol fs in fam.Symbols)
                {
                    TreeNode nodeTemp = new TreeNode(fs.Name);
                    nodeTemp.Tag = new TreeNodeTagInfo(fam.Id, fs.Id,
                       fs.GetPreviewImage(new Size(128, 128)));

                    node.Nodes.Add(nodeTemp);
                }
                // The family node tag has a null category; the selection handler does not use it
                // for family nodes that have children.
                node.Tag = new TreeNodeTagInfo(null, fam.Id, null);
                rootNode.Nodes.Add(node);
            }
            //Add root node to main node.
            familyTree.Nodes.Add(rootNode);
        }

        /// <summary>
        /// Appends a root for the category that leaves out every family whose FUNCTION_PARAM value
        /// is 4. The existing tree and table are not cleared.
        /// </summary>
        public void excludingSkylights(Autodesk.Revit.DB.ElementId categoryId)
        {
            Autodesk.Revit.DB.FilteredElementCollector col =
                new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
            IList<Element> elements =
                col.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

            if (elements.Count == 0)
            {
                return;
            }


            var tableDataSet = from e in elements
                               select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

            // query to group the rows
            var groupQuery = from p in tableDataSet
                             where p.fs != null
                             group p.fs by p.fs.Family.Name into g
                             orderby g.Key
                             select g;

            // Now fill the tree view with everything
            TreeNode rootNode = new TreeNode(elements[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
            foreach (var group in groupQuery)
            {
                TreeNode node = new TreeNode(group.Key.ToString());
                Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                bool hasSkylight = false;
                foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                {
                    int val = (int)(ElementInfoCS.GetParameterValue(fs.Family, Autodesk.Revit.DB.BuiltInParameter.FUNCTION_PARAM));
                    // The value is read from the family, so it is the same for every symbol; the
                    // first symbol decides, and a matching family breaks out before any type node
                    // is built.
                    if (val == 4)
                    {
                        hasSkylight = true;
                        break;
                    }
                    // build new node.
                    TreeNode nodeTemp = new TreeNode(fs.Name);
                    fsSymbol = fs;
                    nodeTemp.Tag = new TreeNodeTagInfo(categoryId, fs.Id,
                        fs.GetPreviewImage(new Size(128, 128)));

                    node.Nodes.Add(nodeTemp);
                }
                if (!hasSkylight)
                {
                    // fsSymbol is set here because a family without the value went through all of
                    // its symbols.
                    node.Tag = new TreeNodeTagInfo(categoryId, fsSymbol.Family.Id, null);
                    rootNode.Nodes.Add(node);
                }
            }
            //Add root node to main node.
            familyTree.Nodes.Add(rootNode);
        }

        /// <summary>
        /// Appends roots of family symbols grouped by family without touching _dataTable. With
        /// showAll, one root is added per non-empty category from the fixed list in FillCategories;
        /// otherwise only categoryId is used.
        /// </summary>
        public void FillWithFamilies(Autodesk.Revit.DB.ElementId categoryId, bool showAll)
        {
            if (showAll)
            {
                HashSet<Autodesk.Revit.DB.ElementId> catHashSet = new HashSet<ElementId>();

                // FillCategories replaces the set through ref, so the empty set created above is
                // discarded.
                FillCategories(_commandData.Application.ActiveUIDocument.Document, ref catHashSet);
                foreach (Autodesk.Revit.DB.ElementId catHash in catHashSet)
                {
                    Autodesk.Revit.DB.FilteredElementCollector col =
                          new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                    IList<Element> elements =
                        col.OfCategoryId(catHash).WhereElementIsElementType().ToElements();

                    if (elements.Count == 0)
                    {
                        continue;
                    }


                    var tableDataSet = from e in elements
                                       select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

                    // query to group the rows
                    var groupQuery = from p in tableDataSet
                                     where p.fs != null
                                     group p.fs by p.fs.Family.Name into g
                                     orderby g.Key
                                     select g;

                    //Create category node
                    TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                    rootNode.Tag = new TreeNodeTagInfo(catHash, null, null);
                    foreach (var group in groupQuery)
                    {
                        TreeNode node = new TreeNode(group.Key.ToString());
                        Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                        foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                        {
                            // build new node.
                            TreeNode nodeTemp = new TreeNode(fs.Name);
                            fsSymbol = fs;
                            nodeTemp.Tag = new TreeNodeTagInfo(catHash, fs.Id,
                                fs.GetPreviewImage(new Size(128, 128)));

                            node.Nodes.Add(nodeTemp);
                        }
                        node.Tag = new TreeNodeTagInfo(catHash, fsSymbol.Family.Id, null);
                        rootNode.Nodes.Add(node);
                    }
                    //Add root node to main node.
                    familyTree.Nodes.Add(rootNode);
                }
            }
            else
            {
                //Get test types of the category
                Autodesk.Revit.DB.FilteredElementCollector col =
                    new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements =
                    col.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                if (elements.Count == 0)
                {
                    return;
                }

                var tableDataSet = from e in elements
                                   select new { myRow = e, fs = e as Autodesk.Revit.DB.FamilySymbol };

                // query to group the rows
                var groupQuery = from p in tableDataSet
                                 where p.fs != null
                                 group p.fs by p.fs.Family.Name into g
                                 orderby g.Key
                                 select g;

                // Now fill the tree view with everything
                TreeNode rootNode = new TreeNode(elements[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
                foreach (var group in groupQuery)
                {
                    TreeNode node = new TreeNode(group.Key.ToString());
                    Autodesk.Revit.DB.FamilySymbol fsSymbol = null;
                    foreach (Autodesk.Revit.DB.FamilySymbol fs in group)  //groupByClassCodeResults
                    {
                        // build new node.
                        TreeNode nodeTemp = new TreeNode(fs.Name);
                        fsSymbol = fs;
                        nodeTemp.Tag = new TreeNodeTagInfo(categoryId, fs.Id,
                            fs.GetPreviewImage(new Size(128, 128)));

                        node.Nodes.Add(nodeTemp);
                    }
                    node.Tag = new TreeNodeTagInfo(categoryId, fsSymbol.Family.Id, null);
                    rootNode.Nodes.Add(node);
                }
                //Add root node to main node.
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Refills the image list by node depth. Roots list every type below them; level 1 nodes
        /// list their children's types, or themselves when they are leaves, as in filtered trees;
        /// level 2 nodes list one type. The tag cast throws for tags of any other type.
        /// </summary>
        private void familyTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            TreeNodeTagInfo tag = (TreeNodeTagInfo)e.Node.Tag;
            if (tag == null)
            {
                return;
            }

            if (e.Node.Level == 0)
            {
                //Category selected

                //Clear images controls
                ListViewImages.Clear();
                // Set before filling so that a long category list can scroll.
                ListViewImages.Scrollable = true;

                //Call add images
                this.addCategoryImagesToListView(tag.CategoryId, e.Node);

                this.ListViewImages.Refresh();
            }


            if (e.Node.Level == 1)
            {
                //Family selected

                //Clear images controls

                ListViewImages.Clear();

                //Call add images
                if (e.Node.Nodes.Count > 0)
                {
                    // A family node with types is listed like a category, so all of its type nodes
                    // appear.
                    this.addCategoryImagesToListView(tag.CategoryId, e.Node);
                }
                else
                {
                    // A leaf at level 1 is itself a type, as in the filtered tree, so it is listed
                    // alone from its own tag.
                    this.addTypeImagesToListView(tag.TypeId, e.Node);
                }
            }

            if (e.Node.Level == 2)
            {
                //Type selected

                //Clear images controls
                ListViewImages.Clear();

                //Call add images
                this.addCTypeImagesToListView(tag.TypeId);
            }
        }

        /// <summary>
        /// Adds one item per type node under the selected node, using each type node's tag. A blank
        /// bitmap is written back into a tag that has no preview, so later selections reuse it.
        /// </summary>
        private void addCategoryImagesToListView(Autodesk.Revit.DB.ElementId catId, TreeNode rootNode)
        {
            // Items are collected first and added in one AddRange call, so the list updates once.
            List<ListViewItem> items = new List<ListViewItem>();
            // Family nodes carry no type of their own, so their type nodes are listed instead.
            List<TreeNode> typeNodes = new List<TreeNode>();
            foreach (TreeNode child in rootNode.Nodes)
            {
                if (child.Nodes.Count > 0)
                {
                    // Family nodes add their type children; the walk goes two levels deep, which
                    // covers both tree shapes built in this control.
                    typeNodes.AddRange(child.Nodes.Cast<TreeNode>());
                }
                else
                {
                    // A child without children is already a type node, such as in the filtered
                    // tree where types sit directly under the category.
                    typeNodes.Add(child);
                }
            }
            foreach (TreeNode node in typeNodes)
            {
                TreeNodeTagInfo tag = (TreeNodeTagInfo)node.Tag;
                if (tag.PreviewImage == null)
                {
                    tag.PreviewImage = new Bitmap(128, 128);
                }
                ListViewItem item = new ListViewItem();
                // The image key is the type id integer as text, and the item's ImageKey below uses
                // the same string.
                ImageListImagesLarge.Images.Add(tag.TypeId.IntegerValue.ToString(), tag.PreviewImage);

                Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, tag.TypeId);
                Autodesk.Revit.DB.ElementType elemFs = (Autodesk.Revit.DB.ElementType)elem;
                item.Text = (String)ElementInfoCS.GetParameterValue(elemFs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);

                // In assembly mode the caption grows, for example "Window A / 900x1200", followed
                // by a new line with the assembly family name and its own size when an assembly is
                // linked.
                if (assemblys)
                {
                    //wideh x height measurment measured
                    string wxh = " / " + getWxH(elemFs);
                    item.Text += wxh;

                    Autodesk.Revit.DB.ElementId assemblyID = this.GetAssemblyId(elemFs);
                    if (assemblyID != null)
                    {
                        Autodesk.Revit.DB.Element wa = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyID);
                        Autodesk.Revit.DB.FamilySymbol assemblySymbol = (Autodesk.Revit.DB.FamilySymbol)wa;
                        item.Text += "\n" + assemblySymbol.Family.Name + " : " + getWxH(assemblySymbol);
                    }
                }

                item.ImageKey = tag.TypeId.IntegerValue.ToString();
                // Both choices resolve to the same id here, because elem was fetched by
                // tag.TypeId.
                if (this.fsTag)
                {
                    item.Tag = tag.TypeId;
                }
                else
                {
                    item.Tag = elem.Id;
                }
                items.Add(item);
            }
            if (items != null)
            {
                ListViewImages.Items.AddRange(items.ToArray());
            }
            // Selecting the first item raises SelectedIndexChanged, which stores its id in
            // selectedElementId.
            if (ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Returns " / " plus the assembly's formatted size when the symbol links to an assembly
        /// that is a FamilySymbol, and an empty string in every other case.
        /// </summary>
        private string GetAssemblysWidthHeightAsString(Autodesk.Revit.DB.FamilySymbol fs)
        {
            string wxh = string.Empty;
            Autodesk.Revit.DB.ElementId ai = GetAssemblyId(fs);

            if (ai != null)
            {
                Autodesk.Revit.DB.ElementId assemblyId = this.GetAssemblyId(fs);
                Autodesk.Revit.DB.Element eleAssemb = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                if (eleAssemb is Autodesk.Revit.DB.FamilySymbol)
                {
                    Autodesk.Revit.DB.FamilySymbol elemFs = (Autodesk.Revit.DB.FamilySymbol)eleAssemb;
                    // FormatDefaultName joins the width and height value strings with the unit
                    // text parsed from the type name.
                    string name = FormatDefaultName(elemFs);
                    wxh = " / " + name;
                }
            }

            return wxh;
        }

        /// <summary>
        /// Lists the single type held in the node's own tag, with the same caption and Tag rules as
        /// the category listing; the elementId argument is not read.
        /// </summary>
        private void addTypeImagesToListView(Autodesk.Revit.DB.ElementId elementId, TreeNode rootNode)
        {
            List<ListViewItem> items = new List<ListViewItem>();
            TreeNode node = rootNode;
            TreeNodeTagInfo tag = (TreeNodeTagInfo)node.Tag;
            if (tag.PreviewImage == null)
            {
                tag.PreviewImage = new Bitmap(128, 128);
            }
            ListViewItem item = new ListViewItem();
            ImageListImagesLarge.Images.Add(tag.TypeId.IntegerValue.ToString(), tag.PreviewImage);

            Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, tag.TypeId);
            Autodesk.Revit.DB.ElementType elemFs = (Autodesk.Revit.DB.ElementType)elem;
            item.Text = (String)ElementInfoCS.GetParameterValue(elemFs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);


            if (assemblys)
            {
                //wideh x height measurment measured
                string wxh = " / " + getWxH(elemFs);
                item.Text += wxh;

                Autodesk.Revit.DB.ElementId assemblyID = this.GetAssemblyId(elemFs);
                if (assemblyID != null)
                {
                    Autodesk.Revit.DB.Element wa = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyID);
                    Autodesk.Revit.DB.FamilySymbol assemblySymbol = (Autodesk.Revit.DB.FamilySymbol)wa;
                    item.Text += "\n" + assemblySymbol.Family.Name + " : " + getWxH(assemblySymbol);
                }
            }
            item.ImageKey = tag.TypeId.IntegerValue.ToString();
            if (this.fsTag)
            {
                item.Tag = tag.TypeId;
            }
            else
            {
                item.Tag = elem.Id;
            }
            items.Add(item);

            if (items != null)
            {
                ListViewImages.Items.AddRange(items.ToArray());
            }
            if (ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Treats the id as a Family and lists its symbols: only those named oneElementName while
        /// onlyOne is true, or every symbol otherwise. The hard cast throws for any other element.
        /// </summary>
        private void addTypeImagesToListView(Autodesk.Revit.DB.ElementId elementId)
        {
            Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
            Autodesk.Revit.DB.Family fam = (Autodesk.Revit.DB.Family)elem;

            foreach (Autodesk.Revit.DB.FamilySymbol fs in fam.Symbols)
            {
                if (onlyOne)
                {
                    if (fs.Name == oneElementName)
                    {
                        //images
                        Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));

                        if (previewImage == null)
                        {
                            previewImage = new Bitmap(128, 128);
                        }

                        ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                        //item info
                        ListViewItem item = new ListViewItem();
                        item.Name = fs.Name;
                        item.Text = (String)ElementInfoCS.GetParameterValue(fs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                        item.ImageKey = fs.Id.IntegerValue.ToString();

                        // When fsTag is false in this branch, Tag stays null, and selecting the
                        // item sets selectedElementId to null.
                        if (this.fsTag)
                        {
                            item.Tag = fs.Id;
                        }

                        this.ListViewImages.Items.Add(item);
                    }
                }
                else
                {
                    //images
                    Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));
                    if (previewImage == null)
                    {
                        previewImage = new Bitmap(128, 128);
                    }

                    ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                    //item info
                    ListViewItem item = new ListViewItem();
                    item.Name = fs.Name;
                    item.Text = (String)ElementInfoCS.GetParameterValue(fs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                    item.ImageKey = fs.Id.IntegerValue.ToString();
                    item.Tag = fs.Id;
                    this.ListViewImages.Items.Add(item);
                }
            }
            if (ListViewImages.Items.Count >= 1)
            {
                this.ListViewImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Lists one element type, adding size and assembly captions in assembly mode, then selects
        /// and focuses it. The caller clears the list first, so Items[0] is the item just added.
        /// </summary>
        private void addCTypeImagesToListView(Autodesk.Revit.DB.ElementId elementId)
        {
            Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
            Autodesk.Revit.DB.ElementType fs = (Autodesk.Revit.DB.ElementType)elem;

            //images
            Bitmap previewImage = fs.GetPreviewImage(new Size(128, 128));

            if (previewImage == null)
            {
                previewImage = new Bitmap(128, 128);
            }

            ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

            //item info
            ListViewItem item = new ListViewItem();
            item.Name = fs.Name;
            item.Text = (String)ElementInfoCS.GetParameterValue(fs, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);

            if (assemblys)
            {
                //wideh x height measurment measured
                string wxh = " / " + getWxH(fs);
                item.Text += wxh;

                Autodesk.Revit.DB.ElementId assemblyID = this.GetAssemblyId(fs);
                if (assemblyID != null)
                {
                    Autodesk.Revit.DB.Element wa = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyID);
                    Autodesk.Revit.DB.FamilySymbol assemblySymbol = (Autodesk.Revit.DB.FamilySymbol)wa;
                    item.Text += "\n" + assemblySymbol.Family.Name + " : " + getWxH(assemblySymbol);
                }
            }

            item.ImageKey = fs.Id.IntegerValue.ToString();
            if (this.fsTag)
            {
                item.Tag = fs.Id;
            }
            else
            {
                item.Tag = elem.Id;
            }

            // Turning this off lets the subitem use its own white-on-blue colours; subitems appear
            // only in Details view.
            item.UseItemStyleForSubItems = false;

            ListViewItem.ListViewSubItem subitem =
             item.SubItems.Add(new ListViewItem.ListViewSubItem(item,
             "subitem", System.Drawing.Color.White, System.Drawing.Color.Blue, item.Font));

            this.ListViewImages.Items.Add(item);

            this.ListViewImages.Items[0].Selected = true;
            this.ListViewImages.Items[0].Focused = true;
            // Giving the list keyboard focus lets the arrow keys move through the images right
            // away.
            this.ListViewImages.Focus();
        }

        /// <summary>
        /// MultiSelect is off, so at most one item is selected. When the selection is cleared, the
        /// count is 0 and the previous id is kept.
        /// </summary>
        private void ListViewImages_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            if (ListViewImages.SelectedItems.Count == 1)
            {
                selectedElementId = (Autodesk.Revit.DB.ElementId)ListViewImages.SelectedItems[0].Tag;
            }
        }
        private void selectAssemblyInListView(Autodesk.Revit.DB.ElementId assemblyId)
        {
        }

        /// <summary>
        /// The left panel is fixed, so this distance is the tree's width in pixels; the designer
        /// starts it at 220.
        /// </summary>
        public void setSplitterDistance(int dist)
        {
            splitContainer1.SplitterDistance = dist;
        }

        public int getSplitterDistance()
        {
            return splitContainer1.SplitterDistance;
        }

        /// <summary>
        /// Stores the handler in _handler; no code in this control invokes it.
        /// </summary>
        public void okButtonCallback(EventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Each call adds another subscription, and none is removed, so calling twice runs the
        /// handler twice per change.
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            ListViewImages.SelectedIndexChanged += handler;
        }

        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            this.assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// The EventHandler is wrapped as a TreeViewEventHandler, so it receives TreeViewEventArgs
        /// typed as EventArgs after the control's own handler has run.
        /// </summary>
        public void treeAfterSelectCallBack(EventHandler handler)
        {
            this.familyTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(handler);
        }

        /// <summary>
        /// Subscribes to the same event as selectedItemAssemblyChangedCallBack.
        /// </summary>
        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            this.assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Replaces the referenced set with the ids of a fixed list of built-in model categories
        /// taken from the document's category settings; the incoming set's contents are discarded.
        /// </summary>
        private static void FillCategories(Autodesk.Revit.DB.Document oDocument,
          ref HashSet<Autodesk.Revit.DB.ElementId> familyHash)
        {
            Autodesk.Revit.DB.Categories oCategories = oDocument.Settings.Categories;
            Autodesk.Revit.DB.Category oCategory = null;
            familyHash = new HashSet<Autodesk.Revit.DB.ElementId>();

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_BoundaryConditions);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Casework);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Columns);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_CommunicationDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_DataDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Doors);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalFixtures);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Entourage);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_FireAlarmDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Furniture);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_FurnitureSystems);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_LightingDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_LightingFixtures);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Mass);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_NurseCallDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Parking);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Planting);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_SecurityDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Site);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_SpecialityEquipment);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_StructConnections);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralStiffener);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_TelephoneDevices);
            familyHash.Add(oCategory.Id);

            oCategory = oCategories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Windows);
            familyHash.Add(oCategory.Id);
        }


        private void assemblyListView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Builds a size caption for a symbol from its width and height value strings, with
        /// decimals trimmed, plus unit text parsed from the symbol's name. For a name "90 x 120"
        /// with widths shown as "900.0" and "1200.0", the result is "900 x 1200".
        /// </summary>
        private String FormatDefaultName(FamilySymbol elementFs)
        {
            String sizewidth = string.Empty;
            String sizeHeight = string.Empty;
            String separatorX = string.Empty;

            // These raw doubles are only handed to getWithoutEmptyDecimals, which trims the value
            // strings.
            double editSizeWidth = (double)(elementFs.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble());
            double editSizeHeight = (double)(elementFs.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM).AsDouble());

            string defaultSizeWidth = elementFs.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            string defaultSizeHeight = elementFs.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();

            // Trims each value string at its decimal separator, for example "900.0" becomes "900".
            getWithoutEmptyDecimals(editSizeWidth, editSizeHeight, ref defaultSizeWidth, ref defaultSizeHeight);

            //parse text value for unit separators and unit names.
            findUnitNameAddin(elementFs.Name, ref sizewidth, ref sizeHeight, ref separatorX);

            string valueDefault = string.Empty;
            // With no match in the name, the separator defaults to "x" and both unit strings stay
            // empty, giving "900x1200".
            if (separatorX == "")
            {
                separatorX = "x";
            }
            if (sizewidth.Length > 0)
            {
                // A width unit made only of spaces, such as " " in "90 x 120", becomes a single
                // space, which selects the spaced layout below.
                sizewidth = sizewidth.Replace(" ", "");
                if (sizewidth == "")
                {
                    sizewidth = " ";
                }
            }
            // The spaced layout puts the space on both sides of the separator: "900" + " " + "x" +
            // " " + "1200".
            if (sizewidth == " ")
            {
                valueDefault = defaultSizeWidth + sizewidth + separatorX + sizewidth + defaultSizeHeight + sizeHeight;
            }
            else
            {
                // Otherwise the units attach directly: for the name "90 cm x 120 cm", first is "
                // cm ", trimmed to "cm", and second is " cm", giving "900cmx1200 cm".
                valueDefault = defaultSizeWidth + sizewidth + separatorX + defaultSizeHeight + sizeHeight;
            }
            return valueDefault;
        }

        /// <summary>
        /// Parses a type name shaped like digits, text, x or X, digits, text, and returns the text
        /// after each number and the separator through ref. With no match, the ref values are left
        /// unchanged.
        /// </summary>
        public static void findUnitNameAddin(String input, ref String first, ref String second,
            ref string separatorX)
        {
            // first grabs greedily up to the last x or X followed by digits; second takes the rest
            // of the name. For "90 cm x 120 cm": first " cm ", separator "x", second " cm".
            Regex regex = new Regex("(\\d+)(?<first>(.*)(\\s*))((?<separator>[xX]))(\\s*)(\\d+)(?<second>(.*)(\\s*)(\\w*))");
            MatchCollection matches = regex.Matches(input);
            // Each match overwrites the outputs, so the last match wins.
            foreach (Match match in matches)
            {
                first = match.Groups["first"].Value;
                second = match.Groups["second"].Value;
                separatorX = match.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Cuts both value strings at their last comma when both contain one; otherwise cuts each
        /// at its own last dot. Everything from the separator on is dropped, so "900.0" becomes
        /// "900" and "1200.5" becomes "1200". The two doubles do not affect the result.
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
        {
            string number1String = number1.ToString();
            string number2String = number2.ToString();

            int indLastComma1 = number1String.Length;
            int indLastComma2 = number2String.Length;
            int indLastComma3 = number1String.Length;
            int indLastComma4 = number2String.Length;

            indLastComma1 = stringNumber1.LastIndexOf(",");
            indLastComma2 = stringNumber2.LastIndexOf(",");
            indLastComma3 = stringNumber1.LastIndexOf(".");
            indLastComma4 = stringNumber2.LastIndexOf(".");

            // Commas are used only when both strings have one. "900,0" with "1200" goes to the dot
            // branch and stays unchanged, since neither has a dot.
            if (indLastComma1 != -1 && indLastComma2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, indLastComma1);
                stringNumber2 = stringNumber2.Substring(0, indLastComma2);
            }
            else
            {
                if (indLastComma3 != -1)
                {
                    stringNumber1 = stringNumber1.Substring(0, indLastComma3);
                }
                if (indLastComma4 != -1)
                {
                    stringNumber2 = stringNumber2.Substring(0, indLastComma4);
                }
            }
        }

        /// <summary>
        /// Returns "WxH" for a window type or instance, such as "900x1200". It takes the element's
        /// own width and height and falls back to its symbol's values when the element's values are
        /// zero.
        /// </summary>
        public string getWxH(Autodesk.Revit.DB.Element windowElement)
        {
            Autodesk.Revit.DB.FamilySymbol windowFamSymbol = null;
            if (windowElement is Autodesk.Revit.DB.FamilySymbol)
            {
                windowFamSymbol = (Autodesk.Revit.DB.FamilySymbol)windowElement;
            }

            if (windowElement is Autodesk.Revit.DB.FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance wInst = (Autodesk.Revit.DB.FamilyInstance)windowElement;
                windowFamSymbol = wInst.Symbol;
            }
            // The unboxing casts need double-valued parameters; for a symbol argument, the edit
            // and default reads hit the same element.
            double editWidth = (double)(ElementInfoCS.GetParameterValue(windowElement, Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM));
            double editHeight = (double)(ElementInfoCS.GetParameterValue(windowElement, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM));
            double defaultWidth = (double)(ElementInfoCS.GetParameterValue(windowFamSymbol, Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM));
            double defaultHeight = (double)(ElementInfoCS.GetParameterValue(windowFamSymbol, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM));

            double sizeWidth = 0, sizeHeight = 0;
            // The numbers are replaced only when both are zero; a zero width with a non-zero
            // height keeps the element's values.
            if (editWidth == 0 && editHeight == 0)
            {
                sizeWidth = defaultWidth; sizeHeight = defaultHeight;
            }
            else
            {
                sizeWidth = editWidth; sizeHeight = editHeight;
            }

            string editWidthString = windowElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            string editHeightString = windowElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();
            string defaultWidthString = windowFamSymbol.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            string defaultHeightString = windowFamSymbol.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();


            string sizeWidthString, sizeHeightString;
            // The strings fall back on the element width's value string alone, matching the zero
            // text in either decimal style.
            if (editWidthString == "0.0" || editWidthString == "0,0")
            {
                sizeWidthString = defaultWidthString;
                sizeHeightString = defaultHeightString;
            }
            else
            {
                sizeWidthString = editWidthString;
                sizeHeightString = editHeightString;
            }

            // The decimals are trimmed before joining, so "900.0" and "1200.0" become "900x1200".
            getWithoutEmptyDecimals(sizeWidth, sizeHeight, ref sizeWidthString, ref sizeHeightString);
            return sizeWidthString + "x" + sizeHeightString;
        }

        /// <summary>
        /// Forwards the list view's ItemDrag unchanged to DragDropEvent subscribers; with no
        /// subscribers nothing happens.
        /// </summary>
        private void ListViewImages_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (DragDropEvent != null)
            {
                DragDropEvent(sender, e);
            }
        }

        /// <summary>
        /// Read only by Init(commandData, familiesHash), so the setter must be called before that
        /// overload to take effect.
        /// </summary>
        bool _reselectLeavesForWindowsCase = true;
        public void SetReselectLeavesForWindowsCase(bool p)
        {
            _reselectLeavesForWindowsCase = p;
        }

        /// <summary>
        /// Disposes the designer container, which owns both ImageLists, before the base control
        /// disposes its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a split container whose left panel, fixed at 220 pixels, holds the tree, and
        /// whose right panel holds the image list in a 100 percent row above the assembly list in a
        /// 0 pixel row. It also wires the tree's AfterSelect and the lists' ItemDrag and
        /// SelectedIndexChanged handlers, and loads the image list's starting images from the
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryBrowserControl1));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.familyTree = new System.Windows.Forms.TreeView();
            this.listView1 = new System.Windows.Forms.ListView();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.ListViewImages = new System.Windows.Forms.ListView();
            this.ImageListImagesLarge = new System.Windows.Forms.ImageList(this.components);
            this.assemblyListView = new System.Windows.Forms.ListView();
            this.imageListAssemblies = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 40;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.familyTree, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.listView1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(220, 447);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // familyTree
            // 
            this.familyTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.familyTree.Location = new System.Drawing.Point(3, 3);
            this.familyTree.Name = "familyTree";
            this.familyTree.Size = new System.Drawing.Size(214, 441);
            this.familyTree.TabIndex = 0;
            this.familyTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.familyTree_AfterSelect);
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(3, 450);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(0, 0);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.ListViewImages, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.assemblyListView, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(136, 447);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // ListViewImages
            // 
            this.ListViewImages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewImages.HideSelection = false;
            this.ListViewImages.LargeImageList = this.ImageListImagesLarge;
            this.ListViewImages.Location = new System.Drawing.Point(3, 3);
            this.ListViewImages.MultiSelect = false;
            this.ListViewImages.Name = "ListViewImages";
            this.ListViewImages.Size = new System.Drawing.Size(130, 441);
            this.ListViewImages.TabIndex = 3;
            this.ListViewImages.UseCompatibleStateImageBehavior = false;
            this.ListViewImages.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListViewImages_ItemDrag);
            this.ListViewImages.SelectedIndexChanged += new System.EventHandler(this.ListViewImages_SelectedIndexChanged_1);
            // 
            // ImageListImagesLarge
            // 
            this.ImageListImagesLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListImagesLarge.ImageStream")));
            this.ImageListImagesLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListImagesLarge.Images.SetKeyName(0, "Blue hills.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(1, "Sunset.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(2, "Water lilies.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(3, "Winter.jpg");
            // 
            // assemblyListView
            // 
            this.assemblyListView.LargeImageList = this.imageListAssemblies;
            this.assemblyListView.Location = new System.Drawing.Point(3, 450);
            this.assemblyListView.Name = "assemblyListView";
            this.assemblyListView.Size = new System.Drawing.Size(0, 0);
            this.assemblyListView.TabIndex = 4;
            this.assemblyListView.UseCompatibleStateImageBehavior = false;
            this.assemblyListView.SelectedIndexChanged += new System.EventHandler(this.assemblyListView_SelectedIndexChanged);
            // 
            // imageListAssemblies
            // 
            this.imageListAssemblies.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListAssemblies.ImageSize = new System.Drawing.Size(128, 128);
            this.imageListAssemblies.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CategoryBrowserControl1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "CategoryBrowserControl1";
            this.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
