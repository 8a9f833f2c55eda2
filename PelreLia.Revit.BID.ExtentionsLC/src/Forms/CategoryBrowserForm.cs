using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// The family type browser dialog: a category/family/type tree with type previews
    /// (CategoryBrowserControl1) and OK, Close, Edit Family and Type Naming buttons. After OK,
    /// SelectedElementId is the chosen type. With drag and drop enabled, dragging a type closes
    /// the dialog with exitCode "DragDrop" and the type in selectedFamilySymbolForDrag.
    /// </summary>
    public partial class CategoryBrowserForm : Form
    {
        private ExternalCommandData _commandData;
        private CategoryBrowserController _controller;
        private EventHandler _okCallBack;

        /// <summary>
        /// Why the dialog closed: "OK", "DragDrop", "EditFamily", or null when it was closed.
        /// </summary>
        public string exitCode;
        public FamilySymbol selectedFamilySymbolForDrag;

        public bool EnableDragDropWithSymbolPlace { get; set; }

        /// <summary>
        /// Shows the type naming dialog of the type-name button; the default controller when null.
        /// </summary>
        public ITypeNamingController TypeNamingController { get; set; }

        public CategoryBrowserForm(Transaction currentTransaction = null)
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
            categoryBrowserControl.DragDropEvent += categoryBrowserControl_DragDropEvent;
        }

        /// <summary>
        /// The type selected in the preview list, or null.
        /// </summary>
        public ElementId SelectedElementId
        {
            get
            {
                if (categoryBrowserControl.ListViewImages.SelectedItems.Count == 1)
                    return categoryBrowserControl.ListViewImages.SelectedItems[0].Tag as ElementId;
                return null;
            }
        }

        /// <summary>
        /// Fills ids with the categories that hold family types in the document: only the given
        /// categories when some are given, less the excluded ones.
        /// </summary>
        public static void FillCategories(Document doc, ref HashSet<ElementId> ids, HashSet<BuiltInCategory> selectedCategories, List<int> excludeCategories)
        {
            if (ids == null)
                ids = new HashSet<ElementId>();
            foreach (Element element in new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).ToElements())
            {
                if (element.Category == null)
                    continue;
                int categoryId = element.Category.Id.IntegerValue;
                if (selectedCategories != null && selectedCategories.Count > 0 && !selectedCategories.Contains((BuiltInCategory)categoryId))
                    continue;
                if (excludeCategories != null && excludeCategories.Contains(categoryId))
                    continue;
                ids.Add(element.Category.Id);
            }
        }

        /// <summary>
        /// Lists the family types of the given categories.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, HashSet<ElementId> categoryIds)
        {
            _commandData = commandData;
            categoryBrowserControl.Init(commandData, categoryIds);
        }

        /// <summary>
        /// Replacement mode: lists the types of one category with the types of the elements to
        /// replace preselected; the controller follows the selected type and OK runs the callback
        /// given to buttonOkCallBack.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, Form parentForm, CategoryBrowserController controller)
        {
            _commandData = commandData;
            _controller = controller;
            if (controller != null)
                categoryBrowserControl.selectedItemChangedCallBack(controller.itemSelected);
            List<Element> elements = new List<Element>();
            if (selectedElementsIds != null)
            {
                foreach (int id in selectedElementsIds)
                {
                    Element element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, id);
                    if (element != null)
                        elements.Add(element);
                }
            }
            categoryBrowserControl.Init(commandData, categoryId, elements);
        }

        /// <summary>
        /// Lists the types of one category, the types of the given (or else the selected)
        /// instances preselected.
        /// </summary>
        public void InitializeForTypeChange(ExternalCommandData commandData, ElementId categoryId, List<Element> selectedElements = null)
        {
            _commandData = commandData;
            categoryBrowserControl.Init(commandData, categoryId, selectedElements);
        }

        /// <summary>
        /// Lists only the given families (or types).
        /// </summary>
        public void InitializeForSpecifiedFamilies(ExternalCommandData commandData, HashSet<ElementId> familyIds, HashSet<ElementId> categoryIds = null)
        {
            _commandData = commandData;
            categoryBrowserControl.Init(commandData, familyIds, true);
        }

        public void SetCBC(CategoryBrowserController controller)
        {
            _controller = controller;
        }

        public void SetFormCaption(string caption)
        {
            this.Text = caption;
        }

        public void SetReselectLeavesForWindowsCase(bool value)
        {
            categoryBrowserControl.SetReselectLeavesForWindowsCase(value);
        }

        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            categoryBrowserControl.ExcludeCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            categoryBrowserControl.IncludeOnlyCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        public void buttonOkCallBack(EventHandler handler)
        {
            _okCallBack = handler;
        }

        public void cbKeepOldDimensionsCallBack(EventHandler handler)
        {
            checkBoxKeepOldDimensions.CheckedChanged += handler;
        }

        public void ShowKeepOldDimensionsCheckBox(bool visible)
        {
            checkBoxKeepOldDimensions.Visible = visible;
        }

        public void buttonEditFamilySetVisible(bool visible)
        {
            buttonEditFamily.Visible = visible;
        }

        public void buttonCloseVisible(bool visible)
        {
            buttonClose.Visible = visible;
        }

        public void buttonOkVisible(bool visible)
        {
            buttonOK.Visible = visible;
        }

        public void buttonTypeNameConfigurationVisible(bool visible)
        {
            buttonTypeNameConfiguration.Visible = visible;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // The dialog is shown again and again by the family browser loop: each showing starts
            // with no exit code and no dragged type.
            if (this.Visible)
            {
                exitCode = null;
                selectedFamilySymbolForDrag = null;
            }
            base.OnVisibleChanged(e);
        }

        private FamilySymbol GetSelectedFamilySymbol()
        {
            ElementId id = SelectedElementId;
            if (id == null || _commandData == null)
                return null;
            return ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id) as FamilySymbol;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (_okCallBack != null)
            {
                // The replacement callbacks work on the chosen type.
                if (SelectedElementId == null)
                {
                    MessageBoxUtilities.ShowMessage("messageSelectFamilyType", MessageBoxIcon.Information);
                    return;
                }
                try
                {
                    _okCallBack(this, e);
                }
                catch (Exception ex)
                {
                    // A failed replacement ends the dialog as Close does.
                    MessageBoxUtilities.ShowMessage1(ex.Message);
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }
            }
            exitCode = "OK";
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void categoryBrowserControl_DragDropEvent(object sender, EventArgs e)
        {
            if (!EnableDragDropWithSymbolPlace)
                return;
            ItemDragEventArgs dragArgs = e as ItemDragEventArgs;
            ListViewItem item = dragArgs != null ? dragArgs.Item as ListViewItem : null;
            if (item == null || !(item.Tag is ElementId))
                return;
            selectedFamilySymbolForDrag = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, (ElementId)item.Tag) as FamilySymbol;
            if (selectedFamilySymbolForDrag == null)
                return;
            exitCode = "DragDrop";
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            FamilySymbol fs = GetSelectedFamilySymbol();
            if (fs == null)
            {
                MessageBoxUtilities.ShowMessage("messageSelectFamilyType", MessageBoxIcon.Information);
                return;
            }
            try
            {
                _commandData.Application.ActiveUIDocument.Document.EditFamily(fs.Family);
            }
            catch (Exception ex)
            {
                MessageBoxUtilities.ShowMessage1(ex.Message);
                return;
            }
            exitCode = "EditFamily";
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void buttonTypeNameConfiguration_Click(object sender, EventArgs e)
        {
            FamilySymbol fs = GetSelectedFamilySymbol();
            if (fs == null)
            {
                MessageBoxUtilities.ShowMessage("messageSelectFamilyType", MessageBoxIcon.Information);
                return;
            }
            ITypeNamingController namingController = TypeNamingController ?? new TypeNamingDefaultController();
            NewTypeNaming ntn = namingController.ShowForm(fs);
            if (_controller != null)
                _controller.ntn = ntn;
        }
    }
}
