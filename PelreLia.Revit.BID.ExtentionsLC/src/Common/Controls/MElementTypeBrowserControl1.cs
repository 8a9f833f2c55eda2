/*
 * Shows Revit element types as a tree of category, family and type nodes, next to a ListView of
 * 128-pixel preview images and a second ListView of assembly types. An Init overload must run
 * first: it stores the command data and document, rebuilds the two DataTables, and fills rows and
 * tree nodes from a category, a category set or an id set. Selecting a node raises
 * familyTree_AfterSelect, which lists that node's types keyed by type id. The chosen item's
 * ElementId tag becomes selectedElementId. For windows and doors, previews and captions can come
 * from the type named by an assembly parameter, and the selection can follow the types of
 * instances selected in Revit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using System.Text.RegularExpressions;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Tree nodes carry TreeNodeTagInfo tags holding a category id, a type or family id and a
    /// preview image. The list view fillers read these tags, so any node added to familyTree needs
    /// one. Family nodes also need child nodes, or the Level 1 branch treats them as single leaves.
    /// </summary>
    public class MElementTypeBrowserControl1 : UserControl
    {
        /// <summary>
        /// Each list item's caption is this parameter's value, read through
        /// ElementInfoCS.GetParameterValue and cast to string.
        /// </summary>
        private const BuiltInParameter TypeNameParameter = BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM;

        /// <summary>
        /// Width and height of a type or instance. getWxH and FormatDefaultName read both the
        /// stored double and the display string of each.
        /// </summary>
        private const BuiltInParameter WidthParameter = BuiltInParameter.FAMILY_WIDTH_PARAM;

        private const BuiltInParameter HeightParameter = BuiltInParameter.FAMILY_HEIGHT_PARAM;

        /// <summary>
        /// getSkylightFamilies, FillWithOneFamily and excludingSkylights read this family parameter
        /// as an int and single out families whose value is 4.
        /// </summary>
        private const BuiltInParameter HostingBehaviorParameter = BuiltInParameter.FAMILY_HOSTING_BEHAVIOR;

        /// <summary>
        /// Static, so one value is shared by every instance of the control.
        /// </summary>
        public static SearchRequestManager _searchRequest;

        /// <summary>
        /// Category ids that drive the outer loop of the filtered tree builders.
        /// SetFilteredElementTypes builds no tree while this is null, so the Init overloads assign
        /// it before calling that method.
        /// </summary>
        private HashSet<ElementId> familyHash;

        public event EventHandler DragDropEvent;

        private ExternalCommandData _commandData;

        private Document _document;

        /// <summary>
        /// Set by ListViewImages_SelectedIndexChanged_1 from the Tag of the single selected item,
        /// and reset to null when nothing is selected.
        /// </summary>
        private ElementId selectedElementId;

        private List<int> _curtainWallIds;

        internal SplitContainer splitContainer1;

        private bool onlyOneFamily;

        private bool onlySkylight;

        private bool showAllFamilySymbols;

        public MElementTypeBrowserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The designer gives row 1 an absolute height of 0 and assemblyListView a 0 by 0 size, so
        /// the assembly list starts hidden. This swaps the row styles so ListViewImages gets a
        /// fixed 210 pixels and the docked assemblyListView fills the rest. The styles are replaced
        /// rather than edited, and Refresh repaints the control.
        /// </summary>
        public void AssemblyWindowVisible()
        {
            assemblyListView.Dock = DockStyle.Fill;
            RowStyle row1 = new RowStyle(SizeType.Absolute, 210);
            RowStyle row2 = new RowStyle(SizeType.Percent, 100);
            RowStyle style1 = tableLayoutPanel3.RowStyles[0];
            RowStyle style2 = tableLayoutPanel3.RowStyles[1];
            tableLayoutPanel3.RowStyles[0] = row1;
            tableLayoutPanel3.RowStyles[1] = row2;
            Refresh();
        }

        private System.Windows.Forms.Form _BIDForm;

        /// <summary>
        /// The property and the field are the same table. Every Init overload that calls
        /// InitDataTable replaces it, so a table assigned from outside survives only until the next
        /// Init. The fill methods create rows through this property and add them through the field.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }

            set
            {
                _dataTable = value;
            }
        }

        /// <summary>
        /// The setter clears the list view, then sets the selected node to null and back. This
        /// raises familyTree_AfterSelect again, so the images are rebuilt for the same node. With
        /// no node selected, nothing is rebuilt and the list stays empty.
        /// </summary>
        public bool ShowAllFamilySymbols
        {
            get
            {
                return showAllFamilySymbols;
            }

            set
            {
                showAllFamilySymbols = value;
                ListViewImages.Clear();
                TreeNode selectedNode = familyTree.SelectedNode;
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = selectedNode;
                ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// While true, addTypeImagesToListView(ElementId) lists only the family type whose Name
        /// equals oneElementName exactly. While false, it lists every type of the family.
        /// </summary>
        private bool onlyOne = true;

        private string oneElementName = "";

        /// <summary>
        /// True by default. FamilyInstanceTag clears it; after that, list items take the fetched
        /// element's Id as Tag instead of the node's TypeId, and the onlyOne branch of
        /// addTypeImagesToListView(ElementId) sets no Tag at all.
        /// </summary>
        private bool fsTag = true;

        /// <summary>
        /// Needs commandData with an active UI document, which is dereferenced after the guarded
        /// selection read. When no elements are passed, the FamilyInstances in the current Revit
        /// selection are used, and failures during that read are swallowed. The distinct type ids
        /// of those instances decide which leaf is selected after FillDataTable and fillTreeView
        /// run. The first root is the fallback.
        /// </summary>
        public void Init(
            ExternalCommandData commandData,
            ElementId categoryId,
            List<Autodesk.Revit.DB.Element> initialSelectedElements = null)
        {
            // Both DataTables are rebuilt first, so rows from an earlier Init never mix into this
            // fill.
            InitDataTable();
            HashSet<int> intialElementsTypeId = null;
            if (initialSelectedElements == null)
            {
                try
                {
                    if (commandData != null &&
                        commandData.Application != null &&
                        commandData.Application.ActiveUIDocument != null &&
                        commandData.Application.ActiveUIDocument.Selection != null &&
                        commandData.Application.ActiveUIDocument.Selection.Elements != null &&
                        commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                    {
                        initialSelectedElements = new List<Element>();
                        foreach (Autodesk.Revit.DB.Element e in commandData.Application.ActiveUIDocument.Selection.Elements)
                        {
                            if (e != null && e is FamilyInstance)
                            {
                                initialSelectedElements.Add(e);
                            }
                        }
                    }
                }
                catch { }
            }
            // Each FamilyInstance contributes its type's integer id once. Non-instances, and
            // instances whose Symbol read throws, are skipped. Example: three selected doors of
            // types 101, 101 and 205 give the set {101, 205}.
            if (initialSelectedElements != null && initialSelectedElements.Count > 0)
            {
                intialElementsTypeId = new HashSet<int>();
                foreach (Element element in initialSelectedElements)
                {
                    if (element is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = (element as FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null && !intialElementsTypeId.Contains(fs.Id.IntegerValue))
                            {
                                intialElementsTypeId.Add(fs.Id.IntegerValue);
                            }
                        }
                        catch
                        { }
                    }
                }
            }

            // _catId must be set here because removeFamilyFormDataTable later rebuilds the tree
            // from it.
            _catId = categoryId;
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;

            FillDataTable(categoryId);

            fillTreeView(categoryId);

            // Cleared so that SetExpandedNode selects the first matching leaf it reaches.
            _nodeSelected = false;

            // Any missing or empty input falls back to the first root. Otherwise every root is
            // searched, and the first root is still selected when no leaf matched.
            if (initialSelectedElements == null ||

                initialSelectedElements != null && initialSelectedElements.Count == 0 ||
                intialElementsTypeId == null ||
                (intialElementsTypeId != null && intialElementsTypeId.Count == 0))
            {
                SelectFirstNode();
            }
            else
            {
                if (familyTree.Nodes.Count > 0)
                {
                    foreach (TreeNode node in familyTree.Nodes)
                    {
                        SetExpandedNode(node, intialElementsTypeId);
                    }

                    if (_nodeSelected == false)
                    {
                        SelectFirstNode();
                    }
                }
            }

        }

        /// <summary>
        /// Selecting Nodes[0] raises familyTree_AfterSelect, which fills the list view for it; on
        /// an empty tree nothing happens.
        /// </summary>
        private void SelectFirstNode()
        {
            if (familyTree.Nodes.Count > 0)
            {
                familyTree.SelectedNode = familyTree.Nodes[0];
                familyTree.SelectedNode.Expand();
            }
        }

        /// <summary>
        /// Depth-first walk. Each node whose tag TypeId is in the set is expanded together with all
        /// its ancestors, and the first such node reached is selected. Later matches are only
        /// expanded, because _nodeSelected is already true. Example: root Doors, family Single,
        /// type 101 in the set: the type, Single and Doors are expanded and the type is selected.
        /// An exception on one node is swallowed, and its children are still visited.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {
            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        TreeNodeTagInfo ni = node.Tag as TreeNodeTagInfo;
                        if (ni != null && ni.TypeId != null && intialElementsTypeId.Contains(ni.TypeId.IntegerValue))
                        {
                            node.Expand();

                            if (_nodeSelected == false)
                            {
                                familyTree.SelectedNode = node;
                                _nodeSelected = true;
                            }

                            if (node.Parent != null)
                            {
                                bool isExit = true;
                                TreeNode nParent = node.Parent;
                                // Climbs one parent at a time, expanding each, until the root's
                                // null Parent ends the loop.
                                while (isExit)
                                {
                                    nParent.Expand();

                                    nParent = nParent.Parent;
                                    if (nParent == null)
                                    {
                                        isExit = false;
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }

                foreach (TreeNode childNode in node.Nodes)
                {
                    SetExpandedNode(childNode, intialElementsTypeId);
                }
            }
        }

        /// <summary>
        /// Shared by Init, ReselectLeavesForWindowsCase and SetExpandedNode. Callers clear it, and
        /// SetExpandedNode sets it on its first selection.
        /// </summary>
        private bool _nodeSelected;

        /// <summary>
        /// Set only by the assembly Init overload. Once true, captions built by
        /// addCategoryImagesToListView, addTypeImagesToListView(ElementId, TreeNode) and
        /// addCTypeImagesToListView also carry the type's size from getWxH. When GetAssemblyId
        /// finds an assembly, they add a second line with its family name and size.
        /// </summary>
        private bool assemblys;

        /// <summary>
        /// Turns on assembly previews and captions, resets the tables, then fills in a fixed order.
        /// First the assembly list gets every type of window families whose name contains the
        /// assembly name; then one row is added per selected instance with its InstanceID; then the
        /// tree is built from those rows. Every id in selectedElementsIds must name a
        /// FamilyInstance. Setting changeImage here overrides an earlier
        /// changeTypeImagesWithAssemblies(false).
        /// </summary>
        public void Init(
            ExternalCommandData commandData,
            ElementId categoryId,
            List<int> selectedElementsIds,
            bool showAssembies)
        {

            changeImage = true;

            assemblys = true;
            InitDataTable();
            _catId = categoryId;
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;

            FillDataTableAssembliesForReplace(categoryId);

            FillDataTableAssemblies(categoryId, selectedElementsIds);

            fillTreeView(categoryId);

        }

        /// <summary>
        /// Clears the tree, then fills rows and nodes for every category id in familiesHash from
        /// the active document. The tree gets one root per category that has element types, in the
        /// set's enumeration order. When _reselectLeavesForWindowsCase is true, the selection then
        /// moves to the types of the instances selected in Revit.
        /// </summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> familiesHash)
        {
            InitDataTable();
            familyHash = familiesHash;

            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
            FillDataTable(familiesHash);

            if (_reselectLeavesForWindowsCase == true)
            {
                ReselectLeavesForWindowsCase();
            }
        }

        /// <summary>
        /// Works like the previous overload but reads types from the given document instead of the
        /// active one. _commandData is still kept, because the Revit selection used for reselecting
        /// comes from it.
        /// </summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> familiesHash, Document document)
        {
            InitDataTable();
            familyHash = familiesHash;

            _commandData = commandData;
            _document = document;
            FillDataTable(familiesHash);
            if (_reselectLeavesForWindowsCase == true)
            {
                ReselectLeavesForWindowsCase();
            }

        }

        /// <summary>
        /// familyHash is set to the category set before SetFilteredElementTypes runs, so the tree
        /// is built; the nodes are then sorted by text.
        /// </summary>
        public void Init(ExternalCommandData commandData, Document doc, HashSet<ElementId> categoryHash, HashSet<ElementId> filteredElementTypes, bool filteredFamilies)
        {
            _commandData = commandData;
            _document = doc;
            familyHash = categoryHash;
            SetFilteredElementTypes(filteredElementTypes);
            familyTree.Sort();
        }

        /// <summary>
        /// The same set serves as the category ids of the outer loop and as the element ids of the
        /// inner one. So only types whose own category id is also in the set get a node.
        /// Reselection then runs whatever _reselectLeavesForWindowsCase holds.
        /// </summary>
        public void Init(ExternalCommandData commandData, HashSet<ElementId> familiesHash, bool filteredFamilies)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
            familyHash = familiesHash;
            SetFilteredElementTypes(familiesHash);

            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Resets both tables and adds one row per ElementType id. It rebuilds the tree only when
        /// familyHash is set; otherwise the old tree nodes stay while the table is new.
        /// </summary>
        public void SetFilteredElementTypes(HashSet<ElementId> filteredElementTypes)
        {
            InitDataTable();
            FillDataTableFromElementTypesIdList(filteredElementTypes);
            if (null != familyHash)
            {
                familyTree.Nodes.Clear();
                fillTreeViewFilteredElementTypes(filteredElementTypes);
            }
        }

        /// <summary>
        /// Builds a two-level tree. For each category id in familyHash, a root named after the
        /// category holds one leaf per listed type of that category, tagged with the type id and
        /// its 128-pixel preview. Leaves sit at Level 1 with no children, so selecting one goes to
        /// addTypeImagesToListView with the node. Every listed id is fetched once per category: 3
        /// categories and 10 ids cost 30 lookups. Exceptions are logged and end the build.
        /// </summary>
        private void fillTreeViewFilteredElementTypes(HashSet<ElementId> filteredElementTypes)
        {
            try
            {
                var elements = filteredElementTypes
                                   .Select(e => new { id = e, fs = ElementInfoCS.GetElement(_document, e) as ElementType })
                                   .Where(a => a.fs != null)
                                   .GroupBy(a => a.fs.Category.Name, a => a.fs)
                                   .OrderBy(g => g.Key);


                var sfs = filteredElementTypes
                          .Select(e => new { id = e, fs = ElementInfoCS.GetElement(_document, e) as ElementType })
                          .Where(a => a.fs != null)
                          .GroupBy(a => a.fs.Category.Name, a => a.fs)
                          .Select(g => new { Header = g.Key, SubGroups = g.GroupBy(c => c.Name).Select(g2 => g2) });

                bool elementfound = false;
                foreach (ElementId number1 in familyHash)
                {
                    TreeNode rootNode = null;
                    foreach (ElementId number in filteredElementTypes)
                    {
                        Autodesk.Revit.DB.Element element = ElementInfoCS.GetElement(_document, number);
                        if (element is ElementType)
                        {
                            ElementType elementFs = element as ElementType;
                            if (elementFs.Category.Id == number1)
                            {
                                // The root is created lazily, so a category with no matching types
                                // adds no root.
                                if (rootNode == null)
                                {
                                    rootNode = new TreeNode(elementFs.Category.Name)
                                    {
                                        Tag = new TreeNodeTagInfo(number1, null, null)
                                    };
                                }

                                TreeNode childNode = new TreeNode(elementFs.Name)
                                {
                                    Tag = new TreeNodeTagInfo(number1, elementFs.Id, elementFs.GetPreviewImage(new Size(128, 128)))
                                };

                                rootNode.Nodes.Add(childNode);
                            }
                        }
                    }
                    if (elementfound)
                    {
                        break;
                    }
                    else if (null != rootNode)
                    {
                        familyTree.Nodes.Add(rootNode);
                    }
                }
                // Setting SelectedNode to null first makes the reassignment raise AfterSelect even
                // when Nodes[0] was already selected, so the list view is filled for the new first
                // root.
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
            {
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Rows from here leave FamilyID and InstanceID as DBNull, because an ElementType need not
        /// belong to a family. Ids that are not ElementTypes are skipped. A row that throws while
        /// being filled, such as a type with no category, is dropped.
        /// </summary>
        private void FillDataTableFromElementTypesIdList(HashSet<ElementId> filteredElementTypes)
        {
            foreach (ElementId elementId in filteredElementTypes)
            {
                Element element = ElementInfoCS.GetElement(_document, elementId);
                if (element is ElementType)
                {
                    try
                    {
                        ElementType elementTypeInstance = element as ElementType;
                        System.Data.DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = elementTypeInstance.Category.Id;
                        myRow["CategoryName"] = elementTypeInstance.Category.Name;
                        myRow["TypeID"] = elementTypeInstance.Id;
                        myRow["TypeName"] = elementTypeInstance.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// A Family id adds one row per type in Family.Symbols, and a FamilySymbol id adds its own
        /// row. A set holding both a family and one of its types therefore lists that type twice.
        /// Other ids are skipped, and nothing here catches exceptions.
        /// </summary>
        private void FillDataTableFromFamilyIdList(HashSet<ElementId> filteredFamilies)
        {
            foreach (ElementId elementId in filteredFamilies)
            {
                Element element = ElementInfoCS.GetElement(_document, elementId);
                if (element is Family)
                {
                    var family = element as Family;
                    foreach (FamilySymbol smb in family.Symbols)
                    {
                        var dtRow = DataTable.NewRow();
                        dtRow["CategoryID"] = smb.Category.Id;
                        dtRow["CategoryName"] = smb.Category.Name;
                        dtRow["FamilyID"] = smb.Family.Id;
                        dtRow["FamilyName"] = smb.Family.Name;
                        dtRow["TypeID"] = smb.Id;
                        dtRow["TypeName"] = smb.Name;
                        _dataTable.Rows.Add(dtRow);
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol smb = element as FamilySymbol;
                    var dtRow = DataTable.NewRow();
                    dtRow["CategoryID"] = smb.Category.Id;
                    dtRow["CategoryName"] = smb.Category.Name;
                    dtRow["FamilyID"] = smb.Family.Id;
                    dtRow["FamilyName"] = smb.Family.Name;
                    dtRow["TypeID"] = smb.Id;
                    dtRow["TypeName"] = smb.Name;
                    _dataTable.Rows.Add(dtRow);
                }
            }
        }

        /// <summary>
        /// When true, window and door leaves use the preview of the type returned by GetAssemblyId.
        /// fillTreeView(ElementId) also tries the assembly of the row's InstanceID for any
        /// category.
        /// </summary>
        private bool changeImage = true;

        public void changeTypeImagesWithAssemblies(bool value)
        {
            changeImage = value;
        }

        /// <summary>
        /// Rebuilds the tree from _dataTable. It makes one root tagged with catId, one child per
        /// distinct FamilyName in name order, and one leaf per row. The root's text comes from the
        /// category of the first row's element, so an empty table gives a nameless root with no
        /// children. Rows are read as "TypeId" and "InstanceId". DataRow lookup by column name
        /// falls back to a case-insensitive match, so these reach TypeID and InstanceID.
        /// </summary>
        private void fillTreeView(ElementId catId)
        {
            var categories = _dataTable.AsEnumerable()
                                   .Select(myRow => new { MyFullRow = myRow, Category = myRow })
                                   .GroupBy(a => a.Category.Field<string>("FamilyName"), a => a.MyFullRow)
                                   .OrderBy(g => g.Key);

            familyTree.Nodes.Clear();
            bool isFirst = false;
            TreeNode rootNode = new TreeNode();
            rootNode.Tag = new TreeNodeTagInfo(catId, null, null);
            foreach (var gr in categories)
            {
                TreeNode childNode = new TreeNode(gr.Key.ToString());
                FamilySymbol fs = null;
                foreach (var category in gr)
                {
                    TreeNode fsNode = new TreeNode(category["TypeName"].ToString());
                    ElementId elementId = (ElementId)category["TypeId"];
                    Element element = ElementInfoCS.GetElement(_document, elementId);
                    if (!isFirst)
                    {
                        rootNode.Text = element.Category.Name;
                        isFirst = true;
                    }
                    // fs must be a FamilySymbol, because the preview and the family node's tag
                    // read it.
                    fs = element as FamilySymbol;

                    TreeNodeTagInfo nodeInfo = null;

                    if (changeImage)
                    {
                        ElementId assemblyId = null;
                        // Only window and door types are checked on the type itself. For every
                        // category, a null result here leads to the instance lookup below.
                        if (catId.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            assemblyId = GetAssemblyId(element);
                        }
                        else if (catId.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = GetAssemblyId(element);
                        }

                        if (assemblyId == null)
                        {
                            // Only rows from FillDataTableAssemblies carry an InstanceID. For
                            // other rows the column holds DBNull, so the cast throws and the catch
                            // logs it, and the type's own preview is used.
                            try
                            {
                                ElementId instanceId = (ElementId)category["InstanceId"];
                                if (instanceId != null)
                                {
                                    Element instanceElement = ElementInfoCS.GetElement(_document, instanceId);
                                    assemblyId = GetAssemblyId(instanceElement);
                                }
                            }
                            catch (System.Exception e)
                            {
                                DebugUtilities.WriteLine(e);
                            }
                        }

                        // The assembly id must name a FamilySymbol. The preview then shows the
                        // assembly type, while the tag keeps this row's TypeID.
                        if (assemblyId != null)
                        {
                            Element assemblyElement = ElementInfoCS.GetElement(_document, assemblyId);
                            FamilySymbol fsElement = assemblyElement as FamilySymbol;

                            nodeInfo = new TreeNodeTagInfo(catId, (ElementId)category["TypeId"], fsElement.GetPreviewImage(new Size(128, 128)));
                        }
                        else
                        {
                            nodeInfo = new TreeNodeTagInfo(catId, (ElementId)category["TypeId"], fs.GetPreviewImage(new Size(128, 128)));
                        }
                    }
                    else
                    {
                        nodeInfo = new TreeNodeTagInfo(catId, (ElementId)category["TypeId"], fs.GetPreviewImage(new Size(128, 128)));
                    }

                    fsNode.Tag = nodeInfo;
                    childNode.Nodes.Add(fsNode);
                }
                // Tagged with the family of the last row handled; the rows of a group share a
                // FamilyName, not necessarily one family.
                childNode.Tag = new TreeNodeTagInfo(catId, fs.Family.Id, null);
                rootNode.Nodes.Add(childNode);
            }
            // The root is added even when the table is empty, then selected through the
            // null-and-back step so the list view is rebuilt.
            familyTree.Nodes.Add(rootNode);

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

        ///pencerenin kullanmis oldugu aseembly bilgisinin ceken metod
    
        public ElementId GetAssemblyId(Element window)
        {
            // Reads the parameter named by WindowsAssemblyName.AssemblyParameterName on the
            // instance and on its type, and casts each result to ElementId. If only one value is
            // non-null, that value is returned. When both are set, they must compare equal with
            // ==, or the result is null. Elements that are neither instances nor types also give
            // null. For a FamilySymbol, both reads hit the same element.
            ElementId assamblyIdSymbol = null;
            ElementId assamblyIdInstance = null;
            if (window is FamilyInstance)
            {
                FamilyInstance win = window as FamilyInstance;
                assamblyIdInstance = (ElementId)ElementInfoCS.GetParameterValue(win, WindowsAssemblyName.AssemblyParameterName);
                assamblyIdSymbol = (ElementId)ElementInfoCS.GetParameterValue(win.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                assamblyIdInstance = (ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
                assamblyIdSymbol = (ElementId)ElementInfoCS.GetParameterValue(window as FamilySymbol, WindowsAssemblyName.AssemblyParameterName);
            }
            if (assamblyIdSymbol != null && assamblyIdInstance == null)
            {
                return assamblyIdSymbol;
            }
            else if (assamblyIdSymbol == null && assamblyIdInstance != null)
            {
                return assamblyIdInstance;
            }
            else if (assamblyIdSymbol != null && assamblyIdInstance != null && assamblyIdSymbol == assamblyIdInstance)
            {
                return assamblyIdInstance;
            }
            return null;
        }

        /// <summary>
        /// Takes family or type ids. For each category id in familyHash, Family ids of that
        /// category become family nodes, each with a leaf per type, under a root for the category.
        /// The first FamilySymbol id met instead builds the whole tree from every listed type,
        /// grouped by category name and then family name, and stops both loops. Roots added for
        /// earlier categories stay, while this category's family nodes are dropped. Leaves use the
        /// assembly preview for windows and doors while changeImage is true. Exceptions are logged.
        /// </summary>
        private void fillTreeViewFiltered(HashSet<ElementId> filteredFamilies)
        {

            try
            {
                var elements = filteredFamilies
                                   .Select(e => new { id = e, fs = ElementInfoCS.GetElement(_document, e) as FamilySymbol })
                                   .Where(a => a.fs != null)
                                   .GroupBy(a => a.fs.Category.Name, a => a.fs)
                                   .OrderBy(g => g.Key);


                // The query runs only when it is enumerated in the FamilySymbol branch. It groups
                // the listed FamilySymbols by category name and, within each group, by family
                // name.
                var sfs = filteredFamilies
                          .Select(e => new { id = e, fs = ElementInfoCS.GetElement(_document, e) as FamilySymbol })
                          .Where(a => a.fs != null)
                          .GroupBy(a => a.fs.Category.Name, a => a.fs)
                          .Select(g => new { Header = g.Key, SubGroups = g.GroupBy(c => c.Family.Name).Select(g2 => g2) });

                bool elementfound = false;
                foreach (ElementId number1 in familyHash)
                {
                    TreeNode rootNode = null;
                    foreach (ElementId number in filteredFamilies)
                    {
                        Autodesk.Revit.DB.Element element = ElementInfoCS.GetElement(_document, number);
                        if (element is Family)
                        {
                            Family elementFs = element as Family;
                            if (elementFs.FamilyCategory.Id == number1)
                            {
                                if (rootNode == null)
                                {
                                    rootNode = new TreeNode(elementFs.FamilyCategory.Name)
                                    {
                                        Tag = new TreeNodeTagInfo(number1, null, null)
                                    };
                                }

                                TreeNode childNode = new TreeNode(elementFs.Name);

                                foreach (FamilySymbol fsd in elementFs.Symbols)
                                {
                                    TreeNode fsNode = new TreeNode(fsd.Name);

                                    TreeNodeTagInfo tagInfo = null;

                                    if (changeImage)
                                    {
                                        ElementId assemblyId = null;
                                        if (number1.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                        {
                                            assemblyId = GetAssemblyId(fsd);
                                        }
                                        else if (number1.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                        {
                                            assemblyId = GetAssemblyId(fsd);
                                        }

                                        if (assemblyId != null)
                                        {
                                            Element assemblyElement = ElementInfoCS.GetElement(_document, assemblyId);
                                            FamilySymbol fsElement = assemblyElement as FamilySymbol;

                                            tagInfo = new TreeNodeTagInfo(number1, fsd.Id, fsElement.GetPreviewImage(new Size(128, 128)));
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(number1, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                        }
                                    }
                                    else
                                    {
                                        tagInfo = new TreeNodeTagInfo(number1, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                    }


                                    fsNode.Tag = tagInfo;
                                    childNode.Nodes.Add(fsNode);
                                }

                                childNode.Tag = new TreeNodeTagInfo(number1, elementFs.Id, null);
                                rootNode.Nodes.Add(childNode);
                            }
                        }
                        else if (element is FamilySymbol)
                        {
                            // Each category group gets a fresh root. A family node is added only
                            // when it holds leaves, and a root only when it holds family nodes.
                            foreach (var g in sfs)
                            {
                                rootNode = null;
                                foreach (var g2 in g.SubGroups)
                                {
                                    TreeNode subRootNode = null;
                                    FamilySymbol fs = null;
                                    foreach (FamilySymbol fsd in g2)
                                    {
                                        if (rootNode == null)
                                        {
                                            rootNode = new TreeNode(fsd.Category.Name)
                                            {
                                                Tag = new TreeNodeTagInfo(fsd.Category.Id, null, null)
                                            };
                                        }

                                        if (subRootNode == null)
                                        {
                                            subRootNode = new TreeNode(g2.Key.ToString());
                                        }
                                        TreeNode childNode = new TreeNode(fsd.Name);
                                        fs = fsd;

                                        TreeNodeTagInfo tagInfo = null;

                                        if (changeImage)
                                        {
                                            ElementId assemblyId = null;
                                            if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                            {
                                                assemblyId = GetAssemblyId(fsd);
                                            }
                                            else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                            {
                                                assemblyId = GetAssemblyId(fsd);
                                            }

                                            if (assemblyId != null)
                                            {
                                                Element assemblyElement = ElementInfoCS.GetElement(_document, assemblyId);
                                                FamilySymbol fsElement = assemblyElement as FamilySymbol;

                                                // When an assembly is found, the tag takes the outer
                                                // category id; the other two paths use the type's
                                                // own category id.
                                                tagInfo = new TreeNodeTagInfo(number1, fsd.Id, fsElement.GetPreviewImage(new Size(128, 128)));
                                            }
                                            else
                                            {
                                                tagInfo = new TreeNodeTagInfo(fsd.Category.Id, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                            }
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(fsd.Category.Id, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                        }

                                        childNode.Tag = tagInfo;
                                        subRootNode.Nodes.Add(childNode);
                                        // Reassigned for each type. The types in a group share a
                                        // family name, and the last one's family ends up in the
                                        // tag.
                                        subRootNode.Tag = new TreeNodeTagInfo(fsd.Category.Id, fs.Family.Id, null);
                                    }
                                    if (subRootNode != null && subRootNode.Nodes.Count > 0)
                                    {
                                        rootNode.Nodes.Add(subRootNode);
                                    }
                                }

                                if (rootNode != null && rootNode.Nodes.Count > 0)
                                {
                                    familyTree.Nodes.Add(rootNode);
                                }
                            }
                            // Setting elementfound ends the outer loop too, so the tree built from
                            // sfs is final.
                            elementfound = true;
                            break;
                        }

                    }
                    if (elementfound)
                    {
                        break;
                    }
                    else if (null != rootNode)
                    {
                        familyTree.Nodes.Add(rootNode);
                    }

                }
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
            {
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Appends, without clearing, one root per category id in familyHash that has element
        /// types. Each root holds family nodes in name order, and each leaf is tagged with the
        /// category id, type id and preview. Window and door leaves take the assembly's preview
        /// while changeImage is true. The root's text comes from the category's first element type,
        /// which need not be a FamilySymbol, but families are built only from FamilySymbols.
        /// </summary>
        private void fillTreeView()
        {
            foreach (ElementId number in familyHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategoryId(number).WhereElementIsElementType().ToElements();
                if (elementList.Count != 0)
                {
                    var elements = elementList
                                       .Select(e => new { id = e, fs = e as FamilySymbol })
                                       .Where(a => a.fs != null)
                                       .GroupBy(a => a.fs.Family.Name, a => a.fs)
                                       .OrderBy(g => g.Key);


                    TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
                    rootNode.Tag = new TreeNodeTagInfo(number, null, null);
                    foreach (var gr in elements)
                    {
                        TreeNode childNode = new TreeNode(gr.Key.ToString());
                        FamilySymbol fs = null;
                        foreach (var fsd in gr)
                        {
                            TreeNode fsNode = new TreeNode(fsd.Name);
                            fs = fsd;

                            TreeNodeTagInfo tagInfo = null;

                            if (changeImage)
                            {
                                ElementId assemblyId = null;
                                if (number.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                {
                                    assemblyId = GetAssemblyId(fsd);
                                }
                                else if (number.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    assemblyId = GetAssemblyId(fsd);
                                }

                                if (assemblyId != null)
                                {
                                    Element assemblyElement = ElementInfoCS.GetElement(_document, assemblyId);
                                    FamilySymbol fsElement = assemblyElement as FamilySymbol;

                                    tagInfo = new TreeNodeTagInfo(number, fsd.Id, fsElement.GetPreviewImage(new Size(128, 128)));
                                }
                                else
                                {
                                    tagInfo = new TreeNodeTagInfo(number, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                }
                            }
                            else
                            {
                                tagInfo = new TreeNodeTagInfo(number, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                            }

                            fsNode.Tag = tagInfo;
                            childNode.Nodes.Add(fsNode);
                        }
                        childNode.Tag = new TreeNodeTagInfo(number, fs.Family.Id, null);
                        rootNode.Nodes.Add(childNode);
                    }
                    familyTree.Nodes.Add(rootNode);
                }
            }
        }

        /// <summary>
        /// Adds one row per FamilySymbol among the category's element types. Other element types
        /// are skipped, and InstanceID stays DBNull. The table is not cleared here, so callers run
        /// InitDataTable first.
        /// </summary>
        private void FillDataTable(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

            foreach (Autodesk.Revit.DB.Element elem in elementList)
            {
                if (elem is FamilySymbol)
                {
                    FamilySymbol fs = (FamilySymbol)elem;
                    System.Data.DataRow myRow = DataTable.NewRow();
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
        /// Every id must name a FamilyInstance, or the cast throws. Each instance's family is
        /// stored with its type name in a Dictionary, whose Add throws when the family key is
        /// already present. A counter then pairs each enumerated entry with the instance at the
        /// same position. The first type of that family whose Name equals the stored name becomes a
        /// row with TypeID and InstanceID. Example: an instance of F with type T1 and one of G with
        /// type T2 give the rows (F, T1, first instance) and (G, T2, second instance).
        /// </summary>
        private void FillDataTableAssemblies(ElementId categoryId, List<int> selectedElementsIds)
        {
            Dictionary<Family, string> assamblyList = new Dictionary<Family, string>();
            Dictionary<string, FamilyInstance> kk = new Dictionary<string, FamilyInstance>();
            List<Family> assamblyList1 = new List<Family>();
            List<string> assamblyStringList1 = new List<string>();
            List<FamilyInstance> famInstanceList = new List<FamilyInstance>();
            foreach (int number in selectedElementsIds)
            {
                Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_document, number);
                FamilyInstance fInstance = (FamilyInstance)elem;
                famInstanceList.Add(fInstance);
                assamblyStringList1.Add(fInstance.Symbol.Name);
                assamblyList1.Add(fInstance.Symbol.Family);
                assamblyList.Add(fInstance.Symbol.Family, fInstance.Symbol.Name);
            }
            int sayac = 0;
            foreach (KeyValuePair<Family, string> pair in assamblyList)
            {
                FamilyInstance familyInstance = famInstanceList[sayac];
                sayac++;
                foreach (FamilySymbol fs2 in pair.Key.Symbols)
                {
                    // Names are compared exactly, and the break keeps at most one row per family.
                    if (fs2.Name == pair.Value)
                    {
                        System.Data.DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = fs2.Category.Id;
                        myRow["CategoryName"] = fs2.Category.Name;
                        myRow["FamilyID"] = pair.Key.Id;
                        myRow["FamilyName"] = pair.Key.Name;
                        myRow["TypeID"] = fs2.Id;
                        myRow["TypeName"] = fs2.Name;
                        myRow["InstanceID"] = familyInstance.Id;
                        _dataTable.Rows.Add(myRow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds window families whose name contains the assembly name constant, keeping each
        /// family once by id. Every type of those families becomes a row in _dataTableAssemblies
        /// and an item in assemblyListView. Only window and door categories get the constant.
        /// Neither the table nor the list view is cleared here.
        /// </summary>
        private void FillDataTableAssembliesForReplace(ElementId categoryId)
        {

            string name = "";
            if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                name = WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                name = WindowsAssemblyName.AssemblyNameConst;
            }

            // The collector ignores categoryId and has no type filter, so door requests also
            // search windows, and instances and types both count.
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategory(
                BuiltInCategory.OST_Windows).
                ToElements();

            Dictionary<ElementId, Family> _accaptedList = new Dictionary<ElementId, Family>();

            foreach (Autodesk.Revit.DB.Element elem in elementList)
            {
                if (elem is FamilyInstance)
                {
                    FamilyInstance asFamilyInstance = (FamilyInstance)elem;
                    if (isPrefixInStartOfFamilyName(
                        asFamilyInstance.Symbol.Family.Name,
                        name) &&
                        !_accaptedList.Keys.Contains(asFamilyInstance.Symbol.Family.Id))
                    {
                        _accaptedList.Add(asFamilyInstance.Symbol.Family.Id, asFamilyInstance.Symbol.Family);
                    }
                }
                else if (elem is FamilySymbol)
                {
                    FamilySymbol familySymbol = (FamilySymbol)elem;
                    if (isPrefixInStartOfFamilyName(familySymbol.Family.Name, name) &&
                        !_accaptedList.Keys.Contains(familySymbol.Family.Id))
                    {
                        _accaptedList.Add(familySymbol.Family.Id, familySymbol.Family);
                    }
                }
            }

            foreach (KeyValuePair<ElementId, Family> pair in _accaptedList)
            {
                foreach (FamilySymbol fs2 in pair.Value.Symbols)
                {
                    System.Data.DataRow myRow = _dataTableAssemblies.NewRow();
                    myRow["CategoryID"] = fs2.Category.Id;
                    myRow["CategoryName"] = fs2.Category.Name;
                    myRow["FamilyID"] = pair.Key;
                    myRow["FamilyName"] = pair.Value.Name;
                    myRow["TypeID"] = fs2.Id;
                    myRow["TypeName"] = fs2.Name;
                    _dataTableAssemblies.Rows.Add(myRow);

                    ListViewItem listItem = new ListViewItem();

                    // A missing preview becomes a blank 128 by 128 bitmap, so each item has an
                    // image under its key, the type's integer id as text.
                    System.Drawing.Bitmap previewImage = fs2.GetPreviewImage(new Size(128, 128));
                    if (previewImage == null)
                    {
                        previewImage = new System.Drawing.Bitmap(128, 128);
                    }
                    imageListAssemblies.Images.Add(fs2.Id.IntegerValue.ToString(), previewImage);

                    Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_document, fs2.Id);
                    FamilySymbol fs = (FamilySymbol)elem;
                    // The caption is the type's family-and-type name parameter, and the Tag
                    // carries the type's ElementId for selection handlers.
                    listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);

                    listItem.ImageKey = fs2.Id.IntegerValue.ToString();
                    listItem.Tag = fs2.Id;
                    assemblyListView.Items.Add(listItem);
                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// Replaces the assembly list with the given ids. Table rows, images and items are cleared
        /// first. Then a Family id adds all its types, a FamilySymbol id adds itself, and other ids
        /// are skipped. Each item uses the same key, caption and Tag scheme as
        /// FillDataTableAssembliesForReplace, and a missing preview is replaced with a blank
        /// bitmap. ListView.Clear also removes any columns.
        /// </summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> filteredFamilies)
        {
            DocumentManager.GetAllDocuments(_document);
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            _dataTableAssemblies.Clear();
            imageListAssemblies.Images.Clear();
            assemblyListView.Clear();

            foreach (ElementId elementId in filteredFamilies)
            {
                Element element = ElementInfoCS.GetElement(_document, elementId);
                if (element is Family)
                {
                    Family family = element as Family;
                    foreach (FamilySymbol smb in family.Symbols)
                    {
                        System.Data.DataRow myRow = _dataTableAssemblies.NewRow();
                        myRow["CategoryID"] = smb.Category.Id;
                        myRow["CategoryName"] = smb.Category.Name;
                        myRow["FamilyID"] = family.Id;
                        myRow["FamilyName"] = family.Name;
                        myRow["TypeID"] = smb.Id;
                        myRow["TypeName"] = smb.Name;
                        _dataTableAssemblies.Rows.Add(myRow);

                        ListViewItem listItem = new ListViewItem();

                        System.Drawing.Bitmap previewImage = smb.GetPreviewImage(new Size(128, 128));
                        if (previewImage == null)
                        {
                            previewImage = new System.Drawing.Bitmap(128, 128);
                        }
                        imageListAssemblies.Images.Add(smb.Id.IntegerValue.ToString(), previewImage);

                        listItem.Text = (string)ElementInfoCS.GetParameterValue(smb, TypeNameParameter);
                        listItem.ImageKey = smb.Id.IntegerValue.ToString();
                        listItem.Tag = smb.Id;
                        assemblyListView.Items.Add(listItem);
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol smb = element as FamilySymbol;
                    System.Data.DataRow myRow = _dataTableAssemblies.NewRow();
                    myRow["CategoryID"] = smb.Category.Id;
                    myRow["CategoryName"] = smb.Category.Name;
                    myRow["FamilyID"] = smb.Family.Id;
                    myRow["FamilyName"] = smb.Family.Name;
                    myRow["TypeID"] = smb.Id;
                    myRow["TypeName"] = smb.Name;
                    _dataTableAssemblies.Rows.Add(myRow);

                    ListViewItem listItem = new ListViewItem();

                    System.Drawing.Bitmap previewImage = smb.GetPreviewImage(new Size(128, 128));
                    if (previewImage == null)
                    {
                        previewImage = new System.Drawing.Bitmap(128, 128);
                    }
                    imageListAssemblies.Images.Add(smb.Id.IntegerValue.ToString(), previewImage);

                    listItem.Text = (string)ElementInfoCS.GetParameterValue(smb, TypeNameParameter);
                    listItem.ImageKey = smb.Id.IntegerValue.ToString();
                    listItem.Tag = smb.Id;
                    assemblyListView.Items.Add(listItem);
                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// Returns name.Contains(prefix), so the text can match at any position in the name. A null
        /// name throws.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            if (name.Contains(prefix))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the tree, then handles each category id in the set that has at least one element
        /// type. It builds a root with family nodes in name order and leaves tagged with previews,
        /// adds that root, then adds a table row per FamilySymbol. No assembly previews are used
        /// here. Categories without element types get neither rows nor a root, and the table is
        /// only appended to.
        /// </summary>
        private void FillDataTable(HashSet<ElementId> familiesHash)
        {
            familyTree.Nodes.Clear();

            foreach (ElementId number in familiesHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Autodesk.Revit.DB.Element> elementList = collector.
                    OfCategoryId(number).
                    WhereElementIsElementType().
                    ToElements();

                if (elementList.Count != 0)
                {
                    var elements = elementList.
                        Select(e => new { id = e, fs = e as FamilySymbol }).
                        Where(a => a.fs != null).
                        GroupBy(a => a.fs.Family.Name, a => a.fs).
                        OrderBy(g => g.Key);

                    // The root's text comes from the first element type, so a category holding
                    // only non-family types still gets an empty root.
                    TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
                    rootNode.Tag = new TreeNodeTagInfo(number, null, null);
                    foreach (var g in elements)
                    {
                        TreeNode childNode = new TreeNode(g.Key.ToString());
                        FamilySymbol fs = null;
                        foreach (var fsd in g)
                        {
                            TreeNode fsNode = new TreeNode(fsd.Name);
                            fs = fsd;
                            fsNode.Tag = new TreeNodeTagInfo(number, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                            childNode.Nodes.Add(fsNode);
                        }
                        childNode.Tag = new TreeNodeTagInfo(number, fs.Family.Id, null);
                        rootNode.Nodes.Add(childNode);
                    }
                    familyTree.Nodes.Add(rootNode);

                    foreach (Autodesk.Revit.DB.Element elem in elementList)
                    {
                        if (elem is FamilySymbol)
                        {
                            FamilySymbol fs = (FamilySymbol)elem;
                            System.Data.DataRow myRow = DataTable.NewRow();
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
        }

        /// <summary>
        /// Clears fsTag; see that field for which Tag list items get afterwards.
        /// </summary>
        public void FamilyInstanceTag()
        {
            fsTag = false;
        }

        /// <summary>
        /// Replaces both tables with fresh, empty ones that have the same ElementId and string
        /// columns. Only _dataTable has InstanceID, which FillDataTableAssemblies fills. Both
        /// tables are named Elements.
        /// </summary>
        private void InitDataTable()
        {
            _dataTable = new System.Data.DataTable("Elements");
            _dataTable.Columns.Add("CategoryID", typeof(ElementId));
            _dataTable.Columns.Add("CategoryName", typeof(string));
            _dataTable.Columns.Add("FamilyID", typeof(ElementId));
            _dataTable.Columns.Add("FamilyName", typeof(string));
            _dataTable.Columns.Add("TypeID", typeof(ElementId));
            _dataTable.Columns.Add("TypeName", typeof(string));
            _dataTable.Columns.Add("InstanceID", typeof(ElementId));

            _dataTableAssemblies = new System.Data.DataTable("Elements");
            _dataTableAssemblies.Columns.Add("CategoryID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("CategoryName", typeof(string));
            _dataTableAssemblies.Columns.Add("FamilyID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("FamilyName", typeof(string));
            _dataTableAssemblies.Columns.Add("TypeID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("TypeName", typeof(string));
        }

        /// <summary>
        /// Removes from _dataTable, and from the tree through removeFamilyFormDataTable, every
        /// family whose value of the given parameter equals parameterValue. The family is read from
        /// the first row of each FamilyName group. parameterValue must box the exact type that st
        /// implies, int, double or string, or the cast throws. ElementId and other storage types
        /// remove nothing. Example: Integer with 4 removes a family reading 4 and keeps one reading
        /// 3.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            _catId = catId;

            // OrderBy buffers every group before handing out the first, so deleting rows inside
            // the loop leaves the enumeration intact.
            var categories = _dataTable.AsEnumerable()
                .Select(myRow => new { MyFullRow = myRow, Category = myRow })
                                   .GroupBy(a => a.Category.Field<string>("FamilyName"), a => a.MyFullRow)
                                   .OrderBy(g => g.Key);

            foreach (var gr in categories)
            {
                FamilySymbol fs = null;
                Family fam = null;
                foreach (var category in gr)
                {
                    ElementId elementId = (ElementId)category["TypeId"];
                    Element element = ElementInfoCS.GetElement(_document, elementId);
                    fs = element as FamilySymbol;
                    fam = fs.Family;
                    break;
                }
                if (fam != null)
                {
                    switch (st)
                    {
                        case StorageType.Integer:
                            int intValue = (int)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (intValue != (int)parameterValue)
                            {
                                // continue moves on to the next family group and skips the
                                // removal.
                                continue;
                            }
                            // Each removal rebuilds the tree from _catId, so removing n families
                            // means n rebuilds.
                            removeFamilyFormDataTable(fam);
                            break;
                        case StorageType.Double:
                            double doubleValue = (double)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (doubleValue != (double)parameterValue)
                            {
                                continue;
                            }
                            removeFamilyFormDataTable(fam);
                            break;
                        case StorageType.ElementId:
                            break;
                        case StorageType.String:
                            string param = (string)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (param != (string)parameterValue)
                            {
                                continue;
                            }
                            removeFamilyFormDataTable(fam);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only families whose parameter equals parameterValue. Integer and Double remove a
        /// family whose value is not equal, and String removes a family whose text differs. The
        /// casting rules of the exclude variant apply, and ElementId and other storage types keep
        /// everything. Afterwards, the tree selection follows the types of the instances selected
        /// in Revit.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            _catId = catId;
            var categories = _dataTable.AsEnumerable()
                .Select(myRow => new { MyFullRow = myRow, Category = myRow })
                                   .GroupBy(a => a.Category.Field<string>("FamilyName"), a => a.MyFullRow)
                                   .OrderBy(g => g.Key);

            foreach (var gr in categories)
            {
                FamilySymbol fs = null;
                Family fam = null;
                foreach (var category in gr)
                {
                    ElementId elementId = (ElementId)category["TypeId"];
                    Element element = ElementInfoCS.GetElement(_document, elementId);
                    fs = element as FamilySymbol;
                    fam = fs.Family;
                    break;
                }
                if (fam != null)
                {
                    switch (st)
                    {
                        case StorageType.Integer:
                            int intValue = (int)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (intValue == (int)parameterValue)
                            {
                                continue;
                            }
                            removeFamilyFormDataTable(fam);
                            break;
                        case StorageType.Double:
                            double doubleValue = (double)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (doubleValue == (double)parameterValue)
                            {
                                continue;
                            }
                            removeFamilyFormDataTable(fam);
                            break;
                        case StorageType.ElementId:
                            break;
                        case StorageType.String:
                            string param = (string)ElementInfoCS.GetParameterValue(fam, parameter);
                            if (param != (string)parameterValue)
                            {
                                removeFamilyFormDataTable(fam);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Moves the tree selection to the types of the FamilyInstances currently selected in
        /// Revit. Matching leaves are expanded with their ancestors and the first one is selected;
        /// without a match, the first root is selected. With no selected instance, or an empty
        /// tree, the selection stays as it is. Any exception is swallowed.
        /// </summary>
        private void ReselectLeavesForWindowsCase()
        {
            try
            {
                HashSet<int> intialElementsTypeId = null;
                List<Element> initialSelectedElements = null;

                initialSelectedElements = GetElementsFromSelection(initialSelectedElements);

                if (initialSelectedElements != null && initialSelectedElements.Count > 0)
                {
                    intialElementsTypeId = GetElementsTypeIds(intialElementsTypeId, initialSelectedElements);

                    if (familyTree.Nodes.Count > 0)
                    {
                        if (intialElementsTypeId != null && intialElementsTypeId.Count > 0)
                        {
                            _nodeSelected = false;

                            foreach (TreeNode node in familyTree.Nodes)
                            {
                                SetExpandedNode(node, intialElementsTypeId);
                            }

                            if (_nodeSelected == false)
                            {
                                SelectFirstNode();
                            }
                        }
                        else
                        {
                            SelectFirstNode();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Discards the incoming set and returns a new one holding each FamilyInstance's type id
        /// once. Other elements, and instances whose Symbol read throws, are skipped. If the whole
        /// loop fails, the result is null.
        /// </summary>
        private static HashSet<int> GetElementsTypeIds(HashSet<int> intialElementsTypeId, List<Element> initialSelectedElements)
        {
            try
            {
                intialElementsTypeId = new HashSet<int>();
                foreach (Element element in initialSelectedElements)
                {
                    if (element is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = (element as FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null && !intialElementsTypeId.Contains(fs.Id.IntegerValue))
                            {
                                intialElementsTypeId.Add(fs.Id.IntegerValue);
                            }
                        }
                        catch { }
                    }
                }
                return intialElementsTypeId;
            }
            catch { return null; }
        }

        /// <summary>
        /// Returns the argument unchanged when _commandData gives no selection or an empty one.
        /// Otherwise it returns a new list of the selected FamilyInstances, which is empty when
        /// none of them are instances. Any exception returns null.
        /// </summary>
        private List<Element> GetElementsFromSelection(List<Element> initialSelectedElements)
        {
            try
            {
                if (_commandData != null &&
                    _commandData.Application != null &&
                    _commandData.Application.ActiveUIDocument != null &&
                    _commandData.Application.ActiveUIDocument.Selection != null &&
                    _commandData.Application.ActiveUIDocument.Selection.Elements != null &&
                    _commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Autodesk.Revit.DB.Element e in _commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (e != null && e is FamilyInstance)
                        {
                            initialSelectedElements.Add(e);
                        }
                    }
                }
                return initialSelectedElements;
            }
            catch { return null; }
        }

        /// <summary>
        /// Rows are gathered first and deleted after the walk, so Rows is not changed while it is
        /// enumerated. Delete followed by AcceptChanges removes the rows for good, and the tree is
        /// rebuilt from the remaining rows under _catId. A row whose FamilyID is DBNull makes the
        /// cast throw.
        /// </summary>
        private void removeFamilyFormDataTable(Family fam)
        {
            List<System.Data.DataRow> _removableRowsList = new List<System.Data.DataRow>();
            foreach (System.Data.DataRow dr in _dataTable.Rows)
            {
                if ((ElementId)dr["FamilyId"] == fam.Id)
                {
                    _removableRowsList.Add(dr);
                    _dataTable.AcceptChanges();
                }
            }
            foreach (System.Data.DataRow dr in _removableRowsList)
            {
                dr.Delete();
            }
            _dataTable.AcceptChanges();
            fillTreeView(_catId);
        }

        /// <summary>
        /// Returns each window family, once, whose HostingBehaviorParameter reads 4. The value
        /// lives on the family, so the first type of a group decides, and the break stops after the
        /// family is added. A family that does not match is still checked once per type.
        /// </summary>
        private List<Family> getSkylightFamilies()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> elementList = collector.
                OfCategory(BuiltInCategory.OST_Windows).
                WhereElementIsElementType().
                ToElements();
            var elements = elementList.
                Select(e => new { id = e, fs = e as FamilySymbol }).
                Where(a => a.fs != null).
                GroupBy(a => a.fs.Family.Name, a => a.fs).
                OrderBy(g => g.Key);

            List<Family> skylights = new List<Family>();

            foreach (var g in elements)
            {
                foreach (var sym in g)
                {
                    int windowType = (int)ElementInfoCS.GetParameterValue(sym.Family, HostingBehaviorParameter);
                    if (windowType == 4)
                    {
                        skylights.Add(sym.Family);
                        break;
                    }
                }
            }
            return skylights;
        }

        /// <summary>
        /// familyId is passed to OfCategoryId, so it is read as a category id. Families of that
        /// category whose hosting value is 4 become nodes under one root appended to the tree. If
        /// none match, or the category has no element types, nothing is added. Leaves put the
        /// family id in the category slot, and family nodes have a null category id.
        /// </summary>
        private void FillWithOneFamily(ElementId familyId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategoryId(familyId).WhereElementIsElementType().ToElements();

            if (elementList.Count == 0)
            {
                return;
            }

            var elements = elementList
                                   .Select(e => new { id = e, fs = e as FamilySymbol })
                                   .Where(a => a.fs != null)
                                   .GroupBy(a => a.fs.Family.Name, a => a.fs)
                                   .OrderBy(g => g.Key);
            TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(familyId, null, null);
            List<Family> skylights = new List<Family>();

            foreach (var g in elements)
            {
                foreach (var sym in g)
                {
                    int windowType = (int)ElementInfoCS.GetParameterValue(sym.Family, HostingBehaviorParameter);
                    if (windowType == 4)
                    {
                        skylights.Add(sym.Family);
                        break;
                    }
                }
            }

            if (skylights.Count != 0)
            {
                foreach (Family fam in skylights)
                {
                    TreeNode childNode = new TreeNode(fam.Name);
                    foreach (FamilySymbol fsd in fam.Symbols)
                    {
                        TreeNode fsNode = new TreeNode(fsd.Name);
                        fsNode.Tag = new TreeNodeTagInfo(fam.Id, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                        childNode.Nodes.Add(fsNode);
                    }
                    childNode.Tag = new TreeNodeTagInfo(null, fam.Id, null);
                    rootNode.Nodes.Add(childNode);
                }
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Appends a root for categoryId without clearing the tree. A family whose
        /// HostingBehaviorParameter value is 4 is left out whole. The check reads the family, so its
        /// first symbol decides, and the nodes built for that family so far are discarded. Even
        /// when every family is left out, the empty root is still added. The parameter value is
        /// unboxed to int.
        /// </summary>
        public void excludingSkylights(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

            // A category with no element types returns before any root is made.
            if (elementList.Count == 0)
            {
                return;
            }

            var elements = elementList
                                   .Select(e => new { id = e, fs = e as FamilySymbol })
                                   .Where(a => a.fs != null)
                                   .GroupBy(a => a.fs.Family.Name, a => a.fs)
                                   .OrderBy(g => g.Key);

            TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
            foreach (var gr in elements)
            {
                TreeNode childNode = new TreeNode(gr.Key.ToString());
                FamilySymbol fs = null;
                bool isSkylight = false;
                foreach (var fsd in gr)
                {
                    int windowType = (int)ElementInfoCS.GetParameterValue(fsd.Family, HostingBehaviorParameter);
                    if (windowType == 4)
                    {
                        isSkylight = true;
                        break;
                    }
                    TreeNode fsNode = new TreeNode(fsd.Name);
                    fs = fsd;
                    fsNode.Tag = new TreeNodeTagInfo(categoryId, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                    childNode.Nodes.Add(fsNode);
                }
                if (!isSkylight)
                {
                    // fs is the last type added. A family that passes the check added all its
                    // types, so fs is set here.
                    childNode.Tag = new TreeNodeTagInfo(categoryId, fs.Family.Id, null);
                    rootNode.Nodes.Add(childNode);
                }
            }
            familyTree.Nodes.Add(rootNode);
        }

        /// <summary>
        /// Appends roots without clearing the tree. With showAll, categoryId is ignored and one
        /// root is added per FillCategories category that has element types, in the set's
        /// enumeration order. Otherwise a single root is added for categoryId, or nothing when it
        /// has no element types. Leaves carry their own previews, not assembly images, and no table
        /// rows are written.
        /// </summary>
        public void FillWithFamilies(ElementId categoryId, bool showAll)
        {
            if (showAll)
            {
                // This local set hides the familyHash field, which stays untouched.
                HashSet<ElementId> familyHash = new HashSet<ElementId>();

                FillCategories(_document, out familyHash);

                foreach (ElementId number in familyHash)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(_document);
                    IList<Autodesk.Revit.DB.Element> elementList = collector.
                        OfCategoryId(number).
                        WhereElementIsElementType().
                        ToElements();

                    if (elementList.Count != 0)
                    {
                        var elements = elementList.
                            Select(e => new { id = e, fs = e as FamilySymbol }).
                            Where(a => a.fs != null).
                            GroupBy(a => a.fs.Family.Name, a => a.fs).
                            OrderBy(g => g.Key);


                        TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
                        rootNode.Tag = new TreeNodeTagInfo(number, null, null);
                        foreach (var g in elements)
                        {
                            TreeNode childNode = new TreeNode(g.Key.ToString());
                            FamilySymbol fs = null;
                            foreach (var fsd in g)
                            {
                                TreeNode fsNode = new TreeNode(fsd.Name);
                                fs = fsd;
                                fsNode.Tag = new TreeNodeTagInfo(number, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                                childNode.Nodes.Add(fsNode);
                            }
                            childNode.Tag = new TreeNodeTagInfo(number, fs.Family.Id, null);
                            rootNode.Nodes.Add(childNode);
                        }
                        familyTree.Nodes.Add(rootNode);
                    }
                }
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Autodesk.Revit.DB.Element> elementList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                if (elementList.Count == 0)
                {
                    return;
                }

                var elements = elementList
                                       .Select(e => new { id = e, fs = e as FamilySymbol })
                                       .Where(a => a.fs != null)
                                       .GroupBy(a => a.fs.Family.Name, a => a.fs)
                                       .OrderBy(g => g.Key);

                TreeNode rootNode = new TreeNode(elementList[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
                foreach (var g in elements)
                {
                    TreeNode childNode = new TreeNode(g.Key.ToString());
                    FamilySymbol fs = null;
                    foreach (var fsd in g)
                    {
                        TreeNode fsNode = new TreeNode(fsd.Name);
                        fs = fsd;
                        fsNode.Tag = new TreeNodeTagInfo(categoryId, fsd.Id, fsd.GetPreviewImage(new Size(128, 128)));
                        childNode.Nodes.Add(fsNode);
                    }
                    childNode.Tag = new TreeNodeTagInfo(categoryId, fs.Family.Id, null);
                    rootNode.Nodes.Add(childNode);
                }
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Level 0, a category, lists an image for every child node. Level 1 lists the child types
        /// of a node that has children, otherwise only the selected node itself, and Level 2 lists
        /// one type. A node without a tag does nothing, and
        /// a tag of another type makes the cast throw.
        /// </summary>
        private void familyTree_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            TreeNodeTagInfo ni = (TreeNodeTagInfo)e.Node.Tag;
            if (ni == null)
            {
                return;
            }
            if (e.Node.Level == 0)
            {
                // Scrollable is forced on for the category view, and Refresh repaints once the
                // items are added; the other levels skip the Refresh.
                ListViewImages.Clear();
                ListViewImages.Scrollable = true;
                addCategoryImagesToListView(ni.CategoryId, e.Node);
                ListViewImages.Refresh();
            }
            if (e.Node.Level == 1)
            {
                ListViewImages.Clear();
                if (e.Node.Nodes.Count > 0)
                {
                    addCategoryImagesToListView(ni.CategoryId, e.Node);
                }
                else
                {
                    // A Level 1 node without children is a leaf from a two-level tree, so it is
                    // listed from its own tag.
                    addTypeImagesToListView(ni.TypeId, e.Node);
                }
            }
            if (e.Node.Level == 2)
            {
                ListViewImages.Clear();
                // A Level 2 node is a type leaf; the list shows that one type, selected and
                // focused.
                addCTypeImagesToListView(ni.TypeId);
            }
        }

        /// <summary>
        /// Adds one item per type under the category node, keyed by its TypeId: the child nodes, or
        /// the types of a child family node.
        /// </summary>
        private void addCategoryImagesToListView(ElementId catId, TreeNode rootNode)
        {

            // An unusable document becomes null here, and then the tree and the list are emptied
            // instead.
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                List<ListViewItem> items = new List<ListViewItem>();
                // A family's node lists its types.
                foreach (TreeNode childNode in rootNode.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Count > 0 ? n.Nodes.Cast<TreeNode>() : new[] { n }))
                {
                    // Every listed node must carry a TreeNodeTagInfo tag, or the cast throws.
                    // Example: a root with family A holding two types and family B holding three
                    // yields five items.
                    TreeNodeTagInfo ni = (TreeNodeTagInfo)childNode.Tag;

                    // A missing preview is replaced on the tag itself, so the blank bitmap is
                    // reused the next time the node is selected.
                    if (ni.PreviewImage == null)
                    {
                        ni.PreviewImage = new Bitmap(128, 128);
                    }

                    ListViewItem listItem = new ListViewItem();

                    // The key is the type's integer id and matches the ImageKey set below. The
                    // element must be an ElementType, or the cast throws.
                    ImageListImagesLarge.Images.Add(ni.TypeId.IntegerValue.ToString(), ni.PreviewImage);
                    Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_document, ni.TypeId);
                    ElementType fs = (ElementType)elem;
                    listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);

                    // Example caption with assemblys on: the type name, then " / " and a getWxH
                    // result such as 900x1200, then on a new line the assembly family name, " : "
                    // and its size.
                    if (assemblys)
                    {
                        string wxh = string.Empty;
                        wxh = " / " + getWxH(fs);
                        listItem.Text += wxh;
                        ElementId assamblyId = GetAssemblyId(fs);
                        if (assamblyId != null)
                        {
                            Element assamblyElement = ElementInfoCS.GetElement(_document, assamblyId);
                            FamilySymbol asmFs = (FamilySymbol)assamblyElement;
                            listItem.Text += "\n" + asmFs.Family.Name + " : " + getWxH(asmFs);
                        }
                    }
                    listItem.ImageKey = ni.TypeId.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = ni.TypeId;
                    }
                    else
                    {
                        listItem.Tag = elem.Id;
                    }
                    
                    items.Add(listItem);
                }

                if (items != null)
                {
                    ListViewImages.Items.AddRange(items.ToArray());
                }

                // Selecting the first item raises SelectedIndexChanged, which sets
                // selectedElementId.
                if (ListViewImages.Items.Count >= 1)
                {
                    ListViewImages.Items[0].Selected = true;
                }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Calls GetHashCode only to probe the reference. A null _document throws
        /// NullReferenceException, and any exception sets the field to null, which makes the list
        /// fillers clear the control.
        /// </summary>
        private void CheckIfDocumentIsNotNull()
        {
            try
            {
                _document.GetHashCode();
            }
            catch
            {
                _document = null;
            }
        }

        /// <summary>
        /// Returns " / " plus FormatDefaultName for the assembly type that GetAssemblyId finds. It
        /// returns an empty string when there is no assembly or the id does not name a
        /// FamilySymbol. GetAssemblyId is called twice with the same input.
        /// </summary>
        private string GetAssemblysWidthHeightAsString(FamilySymbol fs)
        {
            string strAssemby = string.Empty;
            ElementId assamblyId = GetAssemblyId(fs);
            if (assamblyId != null)
            {
                ElementId assamblyFsId = GetAssemblyId(fs);
                Element assamblyElement = ElementInfoCS.GetElement(_document, assamblyFsId);
                if (assamblyElement is FamilySymbol)
                {
                    FamilySymbol asmFs = (FamilySymbol)assamblyElement;
                    string wxh = FormatDefaultName(asmFs);
                    strAssemby = " / " + wxh;
                }
            }
            return strAssemby;
        }

        /// <summary>
        /// Lists one item built from the node's tag, with the same image key, caption and Tag rules
        /// as addCategoryImagesToListView; the item comes from the tag, not from elementId. Any
        /// exception drops the item silently, so the cleared list stays empty.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId, TreeNode rootNode)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                List<ListViewItem> listItems = new List<ListViewItem>();
                try
                {
                    TreeNode childNode = rootNode;
                    TreeNodeTagInfo ni = (TreeNodeTagInfo)childNode.Tag;

                    if (ni.PreviewImage == null)
                    {
                        ni.PreviewImage = new Bitmap(128, 128);
                    }

                    ListViewItem listItem = new ListViewItem();

                    ImageListImagesLarge.Images.Add(ni.TypeId.IntegerValue.ToString(), ni.PreviewImage);
                    Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(_document, ni.TypeId);
                    ElementType fs = (ElementType)elem;
                    listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);

                    if (assemblys)
                    {
                        string wxh = string.Empty;
                        wxh = " / " + getWxH(fs);
                        listItem.Text += wxh;
                        ElementId assamblyId = GetAssemblyId(fs);
                        if (assamblyId != null)
                        {
                            Element assamblyElement = ElementInfoCS.GetElement(_document, assamblyId);
                            FamilySymbol asmFs = (FamilySymbol)assamblyElement;
                            listItem.Text += "\n" + asmFs.Family.Name + " : " + getWxH(asmFs);
                        }
                    }
                    listItem.ImageKey = ni.TypeId.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = ni.TypeId;
                    }
                    else
                    {
                        listItem.Tag = elem.Id;
                    }

                    listItems.Add(listItem);
                }
                catch
                { }

                if (listItems != null)
                {
                    ListViewImages.Items.AddRange(listItems.ToArray());
                }

                if (ListViewImages.Items.Count >= 1)
                {
                    ListViewImages.Items[0].Selected = true;
                }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Empties the tree and the list items, swallowing any exception. Images already added to
        /// ImageListImagesLarge stay.
        /// </summary>
        public void ClearItems()
        {
            try
            {
                if (familyTree != null &&
                    familyTree.Nodes != null)
                {
                    familyTree.Nodes.Clear();
                }

                if (ListViewImages != null &&
                    ListViewImages.Items != null)
                {
                    ListViewImages.Items.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists the types of a Family id, one item each, keyed by the type's integer id, with a
        /// blank bitmap for a missing preview. Non-Family ids list nothing. Items are appended, so
        /// callers clear the list first, and any exception stops the listing silently.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                try
                {
                    Autodesk.Revit.DB.Element element = ElementInfoCS.GetElement(_document, elementId);
                    if (element != null)
                    {
                        Family fm = element as Family;
                        if (fm != null)
                        {
                            foreach (Autodesk.Revit.DB.Element elem in fm.Symbols)
                            {
                                if (elem != null)
                                {
                                    FamilySymbol fs = (FamilySymbol)elem;

                                    // Only the type whose Name equals oneElementName is listed,
                                    // and it gets a Tag only while fsTag is true; the other branch
                                    // always tags the type id.
                                    if (onlyOne)
                                    {
                                        if (fs.Name == oneElementName)
                                        {
                                            var previewImage = fs.GetPreviewImage(new Size(128, 128));
                                            if (previewImage == null)
                                            {
                                                previewImage = new Bitmap(128, 128);
                                            }
                                            ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                                            ListViewItem listItem = new ListViewItem();
                                            listItem.Name = fs.Name;
                                            listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);
                                            listItem.ImageKey = fs.Id.IntegerValue.ToString();
                                            if (fsTag)
                                            {
                                                listItem.Tag = fs.Id;
                                            }
                                            ListViewImages.Items.Add(listItem);
                                        }
                                    }
                                    else
                                    {
                                        var previewImage = fs.GetPreviewImage(new Size(128, 128));
                                        if (previewImage == null)
                                        {
                                            previewImage = new Bitmap(128, 128);
                                        }
                                        ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                                        ListViewItem listItem = new ListViewItem();
                                        listItem.Name = fs.Name;
                                        listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);
                                        listItem.ImageKey = fs.Id.IntegerValue.ToString();
                                        listItem.Tag = fs.Id;
                                        ListViewImages.Items.Add(listItem);
                                    }
                                }
                            }
                            if (ListViewImages.Items.Count >= 1)
                            {
                                ListViewImages.Items[0].Selected = true;
                            }
                        }
                    }
                }
                catch
                { }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Lists a single FamilySymbol. A missing element, or one that is not a FamilySymbol,
        /// returns without clearing or adding anything. Caption and Tag follow the same rules as
        /// the tag-driven fillers.
        /// </summary>
        private void addCTypeImagesToListView(ElementId elementId)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                Autodesk.Revit.DB.Element element = ElementInfoCS.GetElement(_document, elementId);
                if (element == null)
                {
                    return;
                }
                FamilySymbol fs = element as FamilySymbol;
                if (fs == null)
                {
                    return;
                }
                try
                {
                    var previewImage = fs.GetPreviewImage(new Size(128, 128));
                    if (previewImage == null)
                    {
                        previewImage = new Bitmap(128, 128);
                    }
                    ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), previewImage);

                    ListViewItem listItem = new ListViewItem();
                    listItem.Name = fs.Name;
                    listItem.Text = (string)ElementInfoCS.GetParameterValue(fs, TypeNameParameter);

                    if (assemblys)
                    {
                        string wxh = string.Empty;
                        wxh = " / " + getWxH(fs);
                        listItem.Text += wxh;
                        ElementId assamblyId = GetAssemblyId(fs);
                        if (assamblyId != null)
                        {
                            Element assamblyElement = ElementInfoCS.GetElement(_document, assamblyId);
                            FamilySymbol asmFs = (FamilySymbol)assamblyElement;
                            listItem.Text += "\n" + asmFs.Family.Name + " : " + getWxH(asmFs);
                        }
                    }

                    listItem.ImageKey = fs.Id.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = fs.Id;
                    }
                    else
                    {
                        listItem.Tag = element.Id;
                    }

                    // UseItemStyleForSubItems is turned off so the sub-item's own white-on-blue
                    // colors apply; sub-items are shown only in a view that has columns.
                    listItem.UseItemStyleForSubItems = false;
                    listItem.SubItems.Add(new ListViewItem.ListViewSubItem(listItem, "subitem", System.Drawing.Color.White, System.Drawing.Color.Blue, listItem.Font));

                    ListViewImages.Items.Add(listItem);

                    // Item 0 is this item because familyTree_AfterSelect clears the list before
                    // calling here; Focus moves keyboard focus to the list.
                    ListViewImages.Items[0].Selected = true;
                    ListViewImages.Items[0].Focused = true;
                    ListViewImages.Focus();
                }
                catch
                { }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// MultiSelect is off, so at most one item is selected. An item with a null Tag yields
        /// null, and a Tag of another type makes the cast throw.
        /// </summary>
        private void ListViewImages_SelectedIndexChanged_1(Object sender, EventArgs e)
        {
            selectedElementId = null;
            if (ListViewImages.SelectedItems.Count == 1)
            {
                this.selectedElementId = (ElementId)ListViewImages.SelectedItems[0].Tag;
            }
        }

        private void selectAssemblyInListView(ElementId assemblyId)
        {
        }

        /// <summary>
        /// Sets the width in pixels of Panel1, which holds the tree. Panel1 is the fixed panel, so
        /// it keeps this width when the control is resized.
        /// </summary>
        public void setSplitterDistance(int dist)
        {
            splitContainer1.SplitterDistance = dist;
        }

        public int getSplitterDistance()
        {
            return splitContainer1.SplitterDistance;
        }

        private EventHandler _handler;

        public void okButtonCallback(EventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Handlers are added and never removed, so registering twice runs a handler twice. It runs
        /// after ListViewImages_SelectedIndexChanged_1, which was subscribed first, so
        /// selectedElementId is already updated.
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            ListViewImages.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Subscribes to the same event as AssemblySelectionChangedCallback, so using both with one
        /// handler runs it twice per change.
        /// </summary>
        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Wraps the EventHandler in a TreeViewEventHandler. It is subscribed after
        /// familyTree_AfterSelect, so the list view is already filled when it runs.
        /// </summary>
        public void treeAfterSelectCallBack(EventHandler handler)
        {
            familyTree.AfterSelect += new TreeViewEventHandler(handler);
        }

        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Category id that fillTreeView uses when removeFamilyFormDataTable rebuilds the tree. It
        /// is set by the category Init overloads and by the include and exclude filters.
        /// </summary>
        private ElementId _catId;

        private System.Data.DataTable _dataTable;

        /// <summary>
        /// Rows behind assemblyListView: the types offered as assemblies. This table has no
        /// InstanceID column.
        /// </summary>
        private System.Data.DataTable _dataTableAssemblies;

        /// <summary>
        /// Returns the ids of 39 built-in categories. In FillWithFamilies, the HashSet's
        /// enumeration order decides the root order, not the listing order here.
        /// </summary>
        private static void FillCategories(Document oDocument, out HashSet<ElementId> familyHash)
        {
            Autodesk.Revit.DB.Categories categories = oDocument.Settings.Categories;
            Autodesk.Revit.DB.Category category = null;
            familyHash = new HashSet<ElementId>();

            category = categories[BuiltInCategory.OST_DuctTerminal];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_BoundaryConditions];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_CableTrayFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Casework];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Columns];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_CommunicationDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ConduitFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DataDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Doors];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DuctAccessory];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DuctFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ElectricalEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ElectricalFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Entourage];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_FireAlarmDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Furniture];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_FurnitureSystems];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_GenericModel];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_LightingDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_LightingFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Mass];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_MechanicalEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_NurseCallDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Parking];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PipeAccessory];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PipeFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Planting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PlumbingFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_SecurityDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Site];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_SpecialityEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Sprinklers];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralColumns];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructConnections];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralFoundation];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralFraming];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralStiffener];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_TelephoneDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Windows];
            familyHash.Add(category.Id);
        }

        private void assemblyListView_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds a size label from the type's width and height display strings and the unit text
        /// around the x in its Name. Example: the Name "900 mm x 1200 mm" gives first " mm ",
        /// separator x and second " mm". first loses its spaces to become mm, so width 900 and
        /// height 1200 give 900mmx1200 mm.
        /// </summary>
        private string FormatDefaultName(
          FamilySymbol elementFs)
        {
            string strSeperator = string.Empty;
            string strFirstString = string.Empty;
            string strSecondString = string.Empty;
            // get_Parameter returns null when the type lacks the parameter, and then these calls
            // throw.
            double width = (double)elementFs.get_Parameter(WidthParameter).AsDouble();
            double height = (double)elementFs.get_Parameter(HeightParameter).AsDouble();
            string stringWidth = elementFs.get_Parameter(WidthParameter).AsValueString();
            string stringHeight = elementFs.get_Parameter(HeightParameter).AsValueString();

            // Trims the decimal part of both strings; the doubles play no part in the result.
            getWithoutEmptyDecimals(width, height, ref stringWidth, ref stringHeight);

            findUnitNameAddin(elementFs.Name, ref strFirstString, ref strSecondString, ref strSeperator);
            string strFirstAndScondTogether = string.Empty;
            // When the Name has no match, the separator defaults to x and both unit texts stay
            // empty, giving for example 900x1200.
            if (strSeperator == "")
            {
                strSeperator = "x";
            }
            if (strFirstString.Length > 0)
            {
                // Spaces are stripped from the first unit text. If nothing else remains, it
                // becomes a single space, which puts a space on each side of the separator: a Name
                // "90 x 120" with width 90 and height 120 gives 90 x 120.
                strFirstString = strFirstString.Replace(" ", "");
                if (strFirstString == "")
                {
                    strFirstString = " ";
                }
            }
            if (strFirstString == " ")
            {
                strFirstAndScondTogether =
                    stringWidth + strFirstString + strSeperator + strFirstString + stringHeight + strSecondString;
            }
            else
            {
                strFirstAndScondTogether =
                    stringWidth + strFirstString + strSeperator + stringHeight + strSecondString;
            }
            return strFirstAndScondTogether;
        }

        /// <summary>
        /// Sets first to the text between the match's leading digits and the x or X that precedes
        /// the second number, second to the text after that number, and separatorX to the letter.
        /// With no match, the ref values stay as passed. With several matches, the last one wins.
        /// </summary>
        public static void findUnitNameAddin(
          string input,
          ref string first,
          ref string second,
          ref string separatorX)
        {
            Regex regex = new Regex("(\\d+)(?<first>(.*)(\\s*))((?<separator>[xX]))(\\s*)(\\d+)(?<second>(.*)(\\s*)(\\w*))");
            foreach (Match match in regex.Matches(input))
            {
                first = match.Groups["first"].Value;
                second = match.Groups["second"].Value;
                separatorX = match.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Works only on the strings. When both contain a comma, each is cut at its last comma;
        /// otherwise, when both contain a dot, each is cut at its last dot; otherwise both stay as
        /// they are. Everything after the cut is dropped, so "900.5" and "1200.0" become 900 and
        /// 1200, while "900,0" paired with "1200.0" stays as is.
        /// </summary>
        public void getWithoutEmptyDecimals(
          double number1,
          double number2,
          ref string stringNumber1,
          ref string stringNumber2)
        {
            int commaIndex1 = stringNumber1.LastIndexOf(",");
            int commaIndex2 = stringNumber2.LastIndexOf(",");
            int dotIndex1 = stringNumber1.LastIndexOf(".");
            int dotIndex2 = stringNumber2.LastIndexOf(".");
            if (commaIndex1 != -1 && commaIndex2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, commaIndex1);
                stringNumber2 = stringNumber2.Substring(0, commaIndex2);
                return;
            }
            if (dotIndex1 != -1 && dotIndex2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, dotIndex1);
                stringNumber2 = stringNumber2.Substring(0, dotIndex2);
            }
        }

        /// <summary>
        /// Accepts a FamilySymbol or a FamilyInstance. For other elements familySymbol stays null,
        /// and reading its parameter throws. For a FamilySymbol, both sources are the same element.
        /// The result always uses a lowercase x between width and height.
        /// </summary>
        public string getWxH(
          Autodesk.Revit.DB.Element windowElement)
        {
            FamilySymbol familySymbol = null;
            if (windowElement is FamilySymbol)
            {
                familySymbol = windowElement as FamilySymbol;
            }
            if (windowElement is FamilyInstance)
            {
                FamilyInstance familyInstance = windowElement as FamilyInstance;
                familySymbol = familyInstance.Symbol;
            }
            double elementWidth = (double)ElementInfoCS.GetParameterValue(windowElement, WidthParameter);
            double elementHeight = (double)ElementInfoCS.GetParameterValue(windowElement, HeightParameter);
            double symbolWidth = (double)ElementInfoCS.GetParameterValue(familySymbol, WidthParameter);
            double symbolHeight = (double)ElementInfoCS.GetParameterValue(familySymbol, HeightParameter);
            double number1;
            double number2;
            // This choice of doubles feeds only getWithoutEmptyDecimals, which works on the
            // strings.
            if (elementWidth == 0.0 && elementHeight == 0.0)
            {
                number1 = symbolWidth;
                number2 = symbolHeight;
            }
            else
            {
                number1 = elementWidth;
                number2 = elementHeight;
            }
            string stringNumber1 = windowElement.get_Parameter(WidthParameter).AsValueString();
            string stringNumber2 = windowElement.get_Parameter(HeightParameter).AsValueString();
            string stringNumber3 = familySymbol.get_Parameter(WidthParameter).AsValueString();
            string stringNumber4 = familySymbol.get_Parameter(HeightParameter).AsValueString();
            string stringNumber5;
            string stringNumber6;
            // When the element's width display string is 0.0 or 0,0, the type's strings are used
            // instead: an instance reading 0.0 on a type reading 900.0 by 1200.0 gives 900x1200.
            if (stringNumber1 == "0.0" || stringNumber1 == "0,0")
            {
                stringNumber5 = stringNumber3;
                stringNumber6 = stringNumber4;
            }
            else
            {
                stringNumber5 = stringNumber1;
                stringNumber6 = stringNumber2;
            }
            getWithoutEmptyDecimals(number1, number2, ref stringNumber5, ref stringNumber6);
            return stringNumber5 + "x" + stringNumber6;
        }

        /// <summary>
        /// Forwards the drag with the list view as sender and the ItemDragEventArgs as e;
        /// subscribers read the dragged item from e. Nothing happens without a subscriber.
        /// </summary>
        private void ListViewImages_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (this.DragDropEvent != null)
            {
                DragDropEvent(sender, e);
            }
        }

        private bool _reselectLeavesForWindowsCase = true;

        /// <summary>
        /// Decides whether the two Init overloads that take only a families set move the selection
        /// to the Revit-selected types. It is true by default and must be set before Init to take
        /// effect.
        /// </summary>
        public void SetReselectLeavesForWindowsCase(bool p)
        {
            _reselectLeavesForWindowsCase = p;
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Public, so outside code can add nodes; each one needs a TreeNodeTagInfo tag for
        /// familyTree_AfterSelect.
        /// </summary>
        public System.Windows.Forms.TreeView familyTree;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal System.Windows.Forms.ListView ListViewImages;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Clearing the list view leaves this image list untouched, so it keeps every image added
        /// under a type id key, plus the images loaded from resources.
        /// </summary>
        private System.Windows.Forms.ImageList ImageListImagesLarge;
        /// <summary>
        /// Starts at a 0 by 0 size in a row of height 0; AssemblyWindowVisible docks it and gives
        /// it the rest of the panel.
        /// </summary>
        private System.Windows.Forms.ListView assemblyListView;
        private System.Windows.Forms.ImageList imageListAssemblies;
        /// <summary>
        /// Resources, including the ImageListImagesLarge stream, are looked up through a
        /// ComponentResourceManager for CategoryBrowserControl1, not for this class.
        /// familyTree_AfterSelect, ListViewImages_ItemDrag and the SelectedIndexChanged handlers
        /// are subscribed here, before any callback method can add its own.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryBrowserControl1));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.familyTree = new System.Windows.Forms.TreeView();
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
            this.splitContainer1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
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
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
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
            this.familyTree.AfterSelect += new TreeViewEventHandler(this.familyTree_AfterSelect);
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
            this.ListViewImages.ItemDrag += new ItemDragEventHandler(this.ListViewImages_ItemDrag);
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
            // MElementTypeBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "MCategoryBrowserControl1";
            this.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
