/*
 * Shows a Revit dialog with two grids: the upper one lists elements of the chosen categories, and
 * the lower one holds family types that OK inserts at those elements. Each entry point first
 * gathers elements, either from the current selection across all open documents or from data the
 * caller passes in. It then picks a parameter XML file name and configures a filter controller.
 * Finally it initializes elementBrowser through ShowDialog2 or an openings variant and shows the
 * form modally, or returns without showing it in the modeless variants. FormController,
 * FormMultiConfigurationController, CategoryIds and selectedCategoriesName are shared across these
 * steps, and callers set them before calling a ShowDialog method. After the form closes, callers
 * read DialogResult, or ExitCode for Adjust View and data refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
    public class InsertElements : System.Windows.Forms.Form, F1Help, IExitCodes
    {
        #region MEMBERS

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Upper grid of elements. It is passed by ref to the controllers' InitController calls, so
        /// those calls are able to assign a different browser to this field.
        /// </summary>
        public ElementBrowserModify2 elementBrowser;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        /// <summary>
        /// Lower grid. Load fills it from elementBrowser, and buttonOK_Click reads its
        /// SymbolElements to decide what to insert.
        /// </summary>
        public ElementBrowser4Symbols elementBrowserSymbols;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFormControls;
        private System.Windows.Forms.Button buttonAdjustView;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Splits the caption into "base text - category names"; SelectedCategoriesChanged cuts the
        /// caption at the first occurrence of this string.
        /// </summary>
        private string formCaptionSeparator = " - ";
        private ToolStripMenuItem menuItemUpdateRoomSpace;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;

        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;

        bool collectAssemblyCategories = false;

        /// <summary>
        /// The position and size fields are static, so every InsertElements instance in the process
        /// shares them. SetPosition treats locationX == 0 as "nothing stored yet".
        /// </summary>
        static int locationX;
        static int locationY;

        static int height;
        static int width;

        /// <summary>
        /// Set by SetCommandData or by any ShowDialog variant; CloseDataRefresh needs it to select
        /// elements in the active UI document.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Passed by ref to the controller and to the browser Init calls, which can change it. It
        /// is set to "" before the browser sees it, and is appended to the caption when not blank.
        /// </summary>
        private string selectedCategoriesName;

        public bool _createAdditionalMenuForDataReader = false;
        private bool _createUpdateRoomSpaceMenuItem;


        /// <summary>
        /// Allowed category ids compared against ElementId.IntegerValue. Null means CheckCategories
        /// accepts any category; it is also passed on to the controller and browser.
        /// </summary>
        public HashSet<Int32> CategoryIds;

        public bool insertion = true;


        /// <summary>
        /// When true, Adjust View minimizes the form and leaves it open instead of closing it.
        /// </summary>
        public bool MinimizeFormOnAdjustView = false;
        /// <summary>
        /// When true, every activation of the form asks the browser to reselect its elements in the
        /// project (see OnActivated).
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated = false;

        public string LibraryLocation = null;


        /// <summary>
        /// When null, each entry point builds its own ElementInfoControlerModify2 or another
        /// default controller. When set, it is re-initialized with the current XML file names on
        /// every use and is asked to choose the XML file.
        /// </summary>
        public ElementInfoControlerModify2 FormController = null;

        /// <summary>
        /// If it already holds AllElements, the main ShowDialog uses its element lists instead of
        /// the freshly collected ones. The openings variants create one when it is null.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController = null;

        /// <summary>
        /// Assigned only when a non-empty list is given; GetAgregattedGroups copies it into the
        /// filter controller.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;

        /// <summary>
        /// Set to AdjustView or RefreshData just before closing, so the caller can tell those exits
        /// apart from OK and Cancel.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// Read when the form is first shown; true makes the browser restore its saved form state.
        /// </summary>
        public bool RestoreState;

        #endregion

        /// <summary>
        /// Disposes the designer container, then lets the base Form dispose the form and its child
        /// controls.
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
        /// Builds a horizontal split with elementBrowser filling the top panel, and
        /// elementBrowserSymbols plus the button row in the bottom panel. The button row is
        /// auto-sized and anchored to the bottom-right corner so it stays in the corner when the
        /// form resizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanelFormControls = new System.Windows.Forms.TableLayoutPanel();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.elementBrowserSymbols = new ElementBrowser4Symbols();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.tableLayoutPanelFormControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerMain.Panel1.Controls.Add(this.elementBrowser);
            this.splitContainerMain.Panel2.Controls.Add(this.tableLayoutPanelFormControls);
            this.splitContainerMain.Panel2.Controls.Add(this.elementBrowserSymbols);
            this.splitContainerMain.Size = new System.Drawing.Size(894, 483);
            this.splitContainerMain.SplitterDistance = 290;
            this.splitContainerMain.TabIndex = 2;
            // 
            // tableLayoutPanelFormControls
            // 
            this.tableLayoutPanelFormControls.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.tableLayoutPanelFormControls.AutoSize = true;
            this.tableLayoutPanelFormControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelFormControls.ColumnCount = 3;
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonAdjustView, 0, 0);
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanelFormControls.Location = new System.Drawing.Point(636, 157);
            this.tableLayoutPanelFormControls.Name = "tableLayoutPanelFormControls";
            this.tableLayoutPanelFormControls.RowCount = 1;
            this.tableLayoutPanelFormControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFormControls.Size = new System.Drawing.Size(258, 29);
            this.tableLayoutPanelFormControls.TabIndex = 38;
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(3, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(80, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(175, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(89, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // elementBrowser
            // 
            this.elementBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.Location = new System.Drawing.Point(0, 0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(894, 314);
            this.elementBrowser.TabIndex = 0;
            // 
            // elementBrowserSymbols
            // 
            this.elementBrowserSymbols.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.elementBrowserSymbols.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowserSymbols.Location = new System.Drawing.Point(0, 0);
            this.elementBrowserSymbols.Name = "elementBrowserSymbols";
            this.elementBrowserSymbols.Size = new System.Drawing.Size(894, 165);
            this.elementBrowserSymbols.TabIndex = 1;
            // 
            // InsertElements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 483);
            this.Controls.Add(this.splitContainerMain);
            this.Name = "tstFormSplitContainer";
            this.ShowIcon = false;
            this.Text = "Insert Elements";
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.tableLayoutPanelFormControls.ResumeLayout(false);
            this.tableLayoutPanelFormControls.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every other constructor chains here. Event wiring and the symbols grid setup run only at
        /// run time, not in the designer.
        /// </summary>
        public InsertElements()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                // Runs after InitializeComponent, so the controls it is given already exist.
                Ac.Mui.Localization.SetControlsText(this);

                // The browser raises this event with the category names string as sender, not the
                // browser itself.
                elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
                elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;

                // Load fires before Shown inside base.ShowDialog, so the position and symbols data
                // are set up before any saved state is restored.
                Load += MODIFY2_TEST_Load;
                Shown += MODIFY2_TEST_Shown;
                buttonAdjustView.Click += buttonAdjustView_Click;
                buttonCancel.Click += buttonCancel_Click;
                buttonOK.Click += buttonOK_Click;

                this.HelpRequested += OpenHelp;

                // --------------------------------
                // Initializing symobols grid
                elementBrowserSymbols.InitControls();
            }
        }

        /// <summary>
        /// Calls base first so Activated subscribers still run. The refresh then happens on every
        /// activation, including when the form is restored after a minimizing Adjust View.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (RefreshActiveViewAfterFormIsActivated)
            {
                elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        /// <summary>
        /// A null or empty list leaves FormDefaultParameters null, so GetAgregattedGroups does not
        /// override the controller's defaults.
        /// </summary>
        public InsertElements(List<ParameterInfo> defaultParameters)
            : this()
        {
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                this.FormDefaultParameters = defaultParameters;
            }
        }
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
        }
        /// <summary>
        /// Stores the flag after the parameterless constructor has built and wired the form.
        /// </summary>
        public InsertElements(bool createAdditionMenu)
            : this()
        {
            this._createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the one-flag constructor to the parameterless one, so all three run in
        /// that order before these fields are stored.
        /// </summary>
        public InsertElements(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
            : this(createAdditionMenu)
        {
            this._createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            this._initialDirectory = initialDirectory;
            this._initialFile = initialFile;
        }

        /// <summary>
        /// Example: caption "Insert Elements - Walls" with sender "Doors" becomes "Insert Elements
        /// - Doors", and with a blank sender it becomes "Insert Elements". A caption without the
        /// separator gets the separator and the name appended. A sender that is not a string makes
        /// the cast throw, and the empty catch leaves the caption unchanged.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                string selectedCategories = (string)sender;

                int separatorIndex = this.Text.IndexOf(this.formCaptionSeparator);

                if (separatorIndex != -1)
                {
                    if (!String.IsNullOrWhiteSpace(selectedCategories))
                    {
                        this.Text = this.Text.Substring(0, separatorIndex) + this.formCaptionSeparator + selectedCategories;
                    }
                    else
                    {
                        this.Text = this.Text.Substring(0, separatorIndex);
                    }
                }
                else
                {
                    this.Text = this.Text + this.formCaptionSeparator + selectedCategories;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Lets a caller supply command data without going through a ShowDialog method, for example
        /// before CloseDataRefresh.
        /// </summary>
        public void SetCommandData(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        #region ElementBrowser4Symbols

        /// <summary>
        /// Hands the browser's InitTypes an empty element list, every open document and a category
        /// set, then shows the form modally.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            // This local set hides the CategoryIds field, so the browser receives only the walls
            // category and the field keeps its value.
            HashSet<Int32> CategoryIds = new HashSet<Int32>() { (Int32)BuiltInCategory.OST_Walls };

            this.elementBrowser.InitTypes(
                commandData,
                allDocuments,
                allElements,
                CategoryIds
                );

            return base.ShowDialog();
        }

        /// <summary>
        /// Builds the element list from the current selection, chooses the parameter XML file,
        /// collects every non-type element of the selected categories in all open documents, and
        /// then hands off to ShowDialog2.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {

            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> categories = new HashSet<ElementId>();

            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            // Selected elements without a category are skipped. Several elements of one category
            // add that category id only once, because categories is a HashSet.
            foreach (Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem != null && elem.Category != null)
                {
                    categories.Add(elem.Category.Id);
                    selectedElements.Add(new ElementInfoCS(elem, true));
                }
            }

            bool useSelectedElements = false;
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }

            // Rejects the whole selection as soon as one category is outside CategoryIds; the user
            // sees the message and no controller work happens.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }

            if (this.FormController == null)
            {
                // Example: if every selected element is a wall whose category name is "Walls", the
                // file becomes "sp_Walls.xml" and the caption suffix becomes "Walls". This
                // overrides any file name the caller passed.
                if (categories.Count == 1)
                {
                    foreach (Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (elem == null || elem.Category == null)
                        {
                            continue;
                        }
                        categorySelectedParameterXmlFile = "sp_" + elem.Category.Name + ".xml";
                        this.selectedCategoriesName = elem.Category.Name;
                        break;
                    }
                }
                else
                {
                    // Also reached when nothing with a category is selected (zero categories). A
                    // file name passed by the caller is replaced here as well.
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string xmlFileParameterSelectionName = null;

                // The controller is consulted only when the caller did not name a file. Its null
                // result means the user cancelled its selection dialog.
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile =
                        this.FormController.GetCategorySelectedParameterXmlFile(
                            categories,
                            commandData.Application.ActiveUIDocument.Selection.Elements,
                            ref this.selectedCategoriesName,
                            ref xmlFileParameterSelectionName,
                            commandData,
                            this.CategoryIds);

                    // user has pressed cancel button
                    if (categorySelectedParameterXmlFile == null)
                    {
                        // The controller may return a message explaining the cancel; it is shown
                        // only when one is returned.
                        if (xmlFileParameterSelectionName != null)
                        {
                            Utilities.Utilities.ShowText(xmlFileParameterSelectionName);
                        }

                        return DialogResult.Cancel;
                    }
                }

                // Records the selected categories in the controller's default configuration when
                // one exists.
                if (this.FormController.DefaultConfiguration != null)
                {
                    this.FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // The controller may have left the name null; later code concatenates and passes it by
            // ref, so it is normalized to "".
            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            // The group flags decide which field groups InitalizeFieldsByGroups fills for each
            // collected element.
            ElementInfoCS.ElementFieldGroups agregattedGroups =
                this.GetAgregattedGroups(categorySelectedParameterXmlFile);

            ElementInfoControlerModify2 filterController = null;

            // Both controllers use the grouping file name "grouping_" plus the parameter file
            // name, e.g. "grouping_sp_Walls.xml".
            if (this.FormController == null)
            {
                filterController = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }
            else
            {
                filterController = this.FormController;

                filterController.Init(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }

            ElementFilter filter;
            ElementFilterSelected selectedFilter;
            filterController.GetFilter(out filter, out selectedFilter);

            // Visits each category in each open document. Example: two categories across three
            // documents run six collector queries; only instances are kept, because element types
            // are filtered out.
            foreach (ElementId categoryId in categories)
            {
                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector filteredElementCollector =
                            new FilteredElementCollector(doc);

                    foreach (Element elem in filteredElementCollector.OfCategoryId(categoryId).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(elem, false);

                        elementInfo.InitalizeFieldsByGroups(elem, allDocuments, useSelectedElements, agregattedGroups);

                        // Elements from a document whose PathName differs from the active
                        // document's are marked read-only, so rows from other documents are not
                        // editable in the grid.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }
                        allElements.Add(elementInfo);
                    }
                }
            }

            // A multi-configuration controller that already holds elements replaces both the
            // collected list and the selection, so the collection above does not reach the browser
            // in that case.
            if (this.FormMultiConfigurationController != null &&
                this.FormMultiConfigurationController.AllElements != null)
            {
                allElements = this.FormMultiConfigurationController.AllElements;
                selectedElements = this.FormMultiConfigurationController.SelectedElements;
            }

            // Returns Cancel from ShowDialog2 if browser initialization fails; otherwise returns
            // the modal result.
            return this.ShowDialog2(commandData, allDocuments, allElements, selectedElements, categorySelectedParameterXmlFile);
        }

        /// <summary>
        /// Returns true when CategoryIds is null or when categories is empty. Otherwise each
        /// category must match an entry by IntegerValue. Example: CategoryIds holding only the
        /// walls category and a selection of walls and doors gives false.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (this.CategoryIds == null)
            {
                return true;
            }
            foreach (ElementId catID in categories)
            {
                bool found = false;

                foreach (int catIdx in this.CategoryIds)
                {
                    if (catIdx == catID.IntegerValue)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Shared tail of the modal category flow: configure the browser's controller, initialize
        /// the browser with the elements, set the caption, hook up the controllers, then show the
        /// form.
        /// </summary>
        public DialogResult ShowDialog2(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile)
        {
            // The progress display is shown before the slow browser initialization and hidden on
            // both the failure and the success path.
            Ac.Gui.Forms.Progress.Show("Processing Data",true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            // Sets the browser's parameter file before a controller is attached; the full Init
            // below then runs with both in place.
            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            // Without a FormController, the browser gets a fresh controller built from the
            // grouping and parameter file names; otherwise the shared controller is re-initialized
            // with them.
            if (this.FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = this.FormController;

                ElementInfoControlerModify2 controller =
                    this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParametersXmlFile,
                        categorySelectedParametersXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.Init(
                commandData,
                allDocuments,
                elements,
                selectedElements,
                this.CategoryIds,
                true,
                ref this.selectedCategoriesName,
                false
                );

            // A failed browser initialization closes the progress display and returns Cancel
            // without showing the form.
            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return System.Windows.Forms.DialogResult.Cancel;
            }

            // Appends rather than replaces, so the caption reads "Insert Elements - Walls" after a
            // call with selectedCategoriesName "Walls".
            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            // Only controllers that implement IModifyElementsController2 get hooked to the
            // browser.
            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            // Runs after the browser is filled, so the multi-configuration controller works on the
            // loaded grid.
            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }

            // Raises Load and Shown, which position the form, fill the symbols grid and optionally
            // restore state.
            return base.ShowDialog();
        }

        /// <summary>
        /// Builds the element list from a dictionary that maps each key element to its related
        /// elements. Every key and value with a category is added as a selected element. It
        /// prepares the browser and returns without calling ShowDialog, so the caller must show the
        /// form.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData,
                                        Dictionary<Element, List<Element>> elementsDictionary,
                                        Dictionary<int, int> elementSpaceDictionary,
            Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager,
                                        string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> categories = new HashSet<ElementId>();

            HashSet<ElementInfoCS> bidScopeBoxIDs = new HashSet<ElementInfoCS>();

            // Each key and each related element is wrapped once and added both to the selection
            // set and to the element list. The try blocks make an element that throws be skipped
            // without stopping the loop.
            foreach (KeyValuePair<Element, List<Element>> item in elementsDictionary)
            {
                try
                {
                    if (item.Key != null && item.Key.Category != null && item.Key.Category.Id != null)
                    {
                        categories.Add(item.Key.Category.Id);
                        ElementInfoCS eics = new ElementInfoCS(item.Key, true);
                        bidScopeBoxIDs.Add(eics);
                        allElements.Add(eics);
                        if (item.Value != null && item.Value.Count > 0)
                        {
                            foreach (Element elem in item.Value)
                            {
                                try
                                {
                                    if (elem != null && elem.Category != null && elem.Category.Id != null)
                                    {
                                        categories.Add(elem.Category.Id);
                                        ElementInfoCS relatedElementInfo = new ElementInfoCS(elem, true);
                                        bidScopeBoxIDs.Add(relatedElementInfo);
                                        allElements.Add(relatedElementInfo);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                catch
                { }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }



            // Unsupported categories show the message and end the call before any controller or
            // browser setup.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            // With one category the file name is always derived from it, as in the main
            // ShowDialog. With several categories, a file name passed by the caller is kept and
            // "sp_Default.xml" is used only when none was given.
            if (this.FormController == null)
            {
                //Check categories Collection Count, if 1, only one category is selected

                if (categories.Count == 1)
                {
                    foreach (Element elem in elementsDictionary.Keys)
                    {
                        if (elem == null || elem.Category == null)
                        {
                            continue;
                        }
                        categorySelectedParameterXmlFile = "sp_" + elem.Category.Name + ".xml";
                        this.selectedCategoriesName = elem.Category.Name;
                        break;
                    }
                }
                else if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string xmlFileParameterSelectionName = null;

                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile =
                        this.FormController.GetCategorySelectedParameterXmlFile(
                            categories,
                            commandData.Application.ActiveUIDocument.Selection.Elements,
                            ref this.selectedCategoriesName,
                            ref xmlFileParameterSelectionName,
                            commandData,
                            this.CategoryIds);

                    // user has pressed cancel button
                    if (categorySelectedParameterXmlFile == null)
                    {
                        if (xmlFileParameterSelectionName != null)
                        {
                            Utilities.Utilities.ShowText(xmlFileParameterSelectionName);
                        }

                        return;
                    }
                }

                if (this.FormController.DefaultConfiguration != null)
                {
                    this.FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }
            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            // Called with getAllGroups true. The call also re-initializes FormController with this
            // file and hands it FormDefaultParameters.
            this.GetAgregattedGroups(categorySelectedParameterXmlFile, true);

            // Initalize the form

            ElementInfoControlerModify2 filterController = null;

            if (this.FormController == null)
            {
                filterController = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }
            else
            {
                filterController = this.FormController;
                filterController.Init(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }

            ElementFilter formFilter;
            ElementFilterSelected selectedFormFilter;
            filterController.GetFilter(out formFilter,
                                       out selectedFormFilter);

            // Init the Form
            // ------------------------------------------------
            Ac.Gui.Forms.Progress.Show("Processing Data",
                                        true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParameterXmlFile);

            if (this.FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }
            else
            {
                this.elementBrowser.controler = this.FormController;
                ElementInfoControlerModify2 controller = this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParameterXmlFile,
                        categorySelectedParameterXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.Init(
                commandData,
                elementsDictionary,
                allDocuments,
                allElements,
                bidScopeBoxIDs,
                this.CategoryIds,
                true,
                ref this.selectedCategoriesName,
                elementSpaceDictionary,
                InterferenceRunManager
                );

            // On failure the progress display is hidden and the method returns before the caption
            // and controllers are touched.
            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return;
            }




            // Same caption, progress and controller hookup as ShowDialog2, but the form is not
            // shown here.
            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }


        }

        /// <summary>
        /// Openings variant. The browser is filled by InitOpenings from the caller's elements and
        /// data table, and a multi-configuration controller is always present by the time the form
        /// is shown.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(
            ExternalCommandData commandData,
            DataTable dtEPP,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile,
        List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)

        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (this.FormController == null)
            {
                // The default controller here is a Modify2BidCntroller, not an
                // ElementInfoControlerModify2, so the Init below runs only for a FormController.
                this.elementBrowser.controler = new BID.Controllers.Modify2BidCntroller();
            }
            else
            {

                this.elementBrowser.controler = this.FormController;

                // FormController is already typed ElementInfoControlerModify2, so this cast
                // succeeds whenever the else branch runs.
                ElementInfoControlerModify2 controller =
                    this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParametersXmlFile,
                        categorySelectedParametersXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.InitOpenings(
                commandData,
                allDocuments,
                elements,
                selectedElements,
                this.CategoryIds,
                dtEPP,
                ref this.selectedCategoriesName,
                SelectedLinkedDocumentInformationData,
            false);

            // Initialization failure returns Cancel with the progress display hidden, as in
            // ShowDialog2.
            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return System.Windows.Forms.DialogResult.Cancel;
            }

            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            //-------------------------
            //does not stay longer than this dialog
            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                // Creates the controller under the key "BEMC01" and a sort and filter controller
                // under "BEMC01\\_SFS", and routes the grid's row filter event to it. The new
                // controller is stored in the field, so a later call on the same form takes the
                // first branch and does not subscribe again.
                this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings controllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += controllerOpenings.SetRowFilter;
            }
            //-------------------------




            return base.ShowDialog();
        }
        /// <summary>
        /// Same flow as ShowDialogOPENINGS, except the browser is filled by InitOpenings2 from
        /// element and data-row pairs and the list of openings.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(
            ExternalCommandData commandData,
            List<Tuple<ElementInfoCS, DataRow>> dTuples,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<OpeningInfo> allOpenings)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (this.FormController == null)
            {
                // Same default controller choice as ShowDialogOPENINGS.
                this.elementBrowser.controler = new BID.Controllers.Modify2BidCntroller();
            }
            else
            {

                this.elementBrowser.controler = this.FormController;

                ElementInfoControlerModify2 controller =
                    this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParametersXmlFile,
                        categorySelectedParametersXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.InitOpenings2(
                commandData,
                allDocuments,
                elements,
                selectedElements,
                this.CategoryIds,
                dTuples,
                ref this.selectedCategoriesName,
                SelectedLinkedDocumentInformationData,
                allOpenings,
                null,
                null,
            false);

            // Cancel is returned only when InitOpenings2 reports failure; otherwise the form is
            // shown modally below.
            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return System.Windows.Forms.DialogResult.Cancel;
            }

            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            //-------------------------
            //does not stay longer than this dialog
            if (this.FormMultiConfigurationController != null)
            {
                // Reuses an existing multi-configuration controller; otherwise one is created and
                // wired as in ShowDialogOPENINGS.
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings controllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += controllerOpenings.SetRowFilter;
            }
            //-------------------------


            return base.ShowDialog();
        }

        /// <summary>
        /// Modeless counterpart of ShowDialogOPENINGS2. It performs the same setup, returns true
        /// when the browser is ready and false on failure, and leaves showing the form to the
        /// caller.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(
    ExternalCommandData commandData,
    List<Tuple<ElementInfoCS, DataRow>> dTuples,
    List<Document> allDocuments,
    List<ElementInfoCS> elements,
    HashSet<ElementInfoCS> selectedElements,
    string categorySelectedParametersXmlFile,
    List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
    List<OpeningInfo> allOpenings)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (this.FormController == null)
            {

                // Without a FormController the browser gets a Modify2CommonCommandsForInterference
                // controller, unlike the modal openings variants.
                this.elementBrowser.controler = new Utilities.Modify2CommonCommandsForInterference();
            }
            else
            {

                this.elementBrowser.controler = this.FormController;

                ElementInfoControlerModify2 controller =
                    this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParametersXmlFile,
                        categorySelectedParametersXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.InitOpenings2(
                commandData,
                allDocuments,
                elements,
                selectedElements,
                this.CategoryIds,
                dTuples,
                ref this.selectedCategoriesName,
                SelectedLinkedDocumentInformationData,
                allOpenings,
                null,
                null,
            false);

            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                // False here tells the caller not to show the form; the progress display has
                // already been hidden.
                return false;
            }

            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            //-------------------------
            //does not stay longer than this dialog
            if (this.FormMultiConfigurationController != null)
            {
                // The multi-configuration setup matches the modal openings variants, including the
                // row filter subscription when the controller is created here.
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            else
            {
                this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                SortFilterControllerOpenings controllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += controllerOpenings.SetRowFilter;
            }
            //-------------------------


            return true;
        }

        /// <summary>
        /// Starts from Common and ORs in a flag for each group name found. Example: groups "Host"
        /// and "Costs" give Common|Host|Cost. With getAllGroups true and at least one group name,
        /// every flag is added. A null selected filter, or no group names and no fields, leaves
        /// just Common. An exception keeps the flags gathered so far.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(
            string categorySelectedParametersXmlFile,
            bool getAllGroups = false)
        {
            ElementInfoControlerModify2 filterController = null;


            // Same controller choice as the ShowDialog methods, so with a FormController this call
            // re-initializes it as a side effect.
            if (this.FormController == null)
            {

                filterController = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }
            else
            {

                filterController = this.FormController;
                filterController.Init(
                    "grouping_" + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }

            // Default parameters from the constructor go into the controller before GetFilter, so
            // the filter is read with them in place.
            if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
            {
                filterController.FormDefaultParameters = this.FormDefaultParameters;
            }

            ElementFilter formFilter;
            ElementFilterSelected selectedFormFilter;
            filterController.GetFilter(out formFilter,
                                       out selectedFormFilter);

            ElementInfoCS.ElementFieldGroups agregattedGroups =
                ElementInfoCS.ElementFieldGroups.Common;

            try
            {
                if (selectedFormFilter != null)
                {
                    foreach (String groupName in selectedFormFilter.Groups)
                    {
                        // Common is set from the start, so only the other five names change the
                        // result.
                        if (groupName == "Architectural" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                        }
                        if (groupName == "Common")
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Common;
                        }
                        if (groupName == "Host" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Host;
                        }
                        if (groupName == "Mechanical" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        }
                        if (groupName == "Costs" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        }
                        if (groupName == "Assembly" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                        }
                    }



                    // Only when no groups are chosen but fields are does the result come from the
                    // fields alone, replacing the accumulated value rather than adding to Common.
                    if (selectedFormFilter.Groups.Count == 0 && selectedFormFilter.Fields.Count != 0)
                    {
                        agregattedGroups =
                            GroupUtils.GetAgregattedGroupsFromFields(selectedFormFilter, formFilter);
                    }
                }
            }
            catch
            { }

            return agregattedGroups;
        }

        /// <summary>
        /// False (the default) shows the browser's first generic button in a disabled state; true
        /// disposes it and ignores errors from doing so. Nothing happens if the browser has no such
        /// button.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else
                if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Restoring in Shown rather than Load runs it after Load has positioned the form and
        /// filled the symbols grid.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (this.RestoreState)
            {
                this.elementBrowser.RestoreFormState();
            }
        }

        #region FORM BEHAVIOR

        /// <summary>
        /// Positions the form, forces the normal window state, applies any saved sort and filter,
        /// then fills the symbols grid from the already initialized upper browser; an error while
        /// filling that grid is ignored.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            this.SetPosition();

            // restore to normal size

            this.WindowState = System.Windows.Forms.FormWindowState.Normal;

            // Sort and filter are applied only when the multi-configuration controller has a sort
            // and filter controller.
            if (this.FormMultiConfigurationController != null &&
                this.FormMultiConfigurationController.SortFilterController != null)
            {
                this.FormMultiConfigurationController.SetSortFilter();
            }
            try
            {
                elementBrowserSymbols.SetData(elementBrowser);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stored coordinates restore both position and size. Otherwise the form opens at screen
        /// point (100, 100) with its designer client size of 894 by 483.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Copies the position and size into the static fields that SetPosition reads for the next
        /// form opened in the process.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;
        }

        #endregion

        #region FORM BUTTON EVENTS

        /// <summary>
        /// The browser is told about the cancel before the result is set and the form closes.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.elementBrowser.ButtonCancelClicked();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// With MinimizeFormOnAdjustView false the form closes, and the caller reads ExitCode. With
        /// it true the form is only minimized and stays open with its state, and OnActivated can
        /// refresh the view when the form is brought back.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            this.ExitCode = FormExitCodes.AdjustView;

            if (!this.MinimizeFormOnAdjustView)
            {
                Close();
            }
            else
            {
                this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The browser empties its selectedElements once it has filtered the grid to them, so
            // the hosts are the elements of the rows the grid shows.
            HashSet<ElementInfoCS> selectedElement = this.elementBrowser.GetCurrentGridViewRows();
            foreach (ElementInfoCS item in selectedElement)
            {
                new ElementInfoCS(item.Element, true);
            }

            // Each family type of the lower grid is inserted at the selected elements by its
            // chosen rule.
            foreach (ElementInfoCS symbolInfo in this.elementBrowserSymbols.SymbolElements)
            {
                // Each rule receives its own copy of the host list, so changes one rule makes to
                // its list do not reach the next symbol's rule.
                new Rules.RulesMain(symbolInfo, new List<ElementInfoCS>(selectedElement)).InsertElements();
            }

            // OK is set only after every symbol's rule has run; an exception from a rule leaves
            // the form open.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        #region FORM HELP EVENT

        /// <summary>
        /// Triggered by HelpRequested, for example F1, and ignores which control asked.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            Common.ConfigAppDomain.ShowHelp();
        }

        #endregion

        /// <summary>
        /// Prepares a reload and closes with ExitCode RefreshData. If the grid is empty, it selects
        /// the first child of the first tree node, then selects the grid's elements in the Revit
        /// UI. It then copies the browser's elements into the multi-configuration controller and
        /// marks that controller not loaded. Any exception is logged and the form stays open.
        /// </summary>
        public void CloseDataRefresh()
        {
            try
            {
                if (elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    // Throws when the tree has no such node; the catch below then logs and skips
                    // the close.
                    elementBrowser.bidBrowser.treeView.SelectedNode = elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
                    List<Element> selectedElem = elementBrowser.GetGridViewElements();
                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, selectedElem, true);
                }

                // Copies the browser's elements back so a later ShowDialog can take them from the
                // controller instead of collecting them again.
                if (this.FormMultiConfigurationController != null)
                {
                    this.FormMultiConfigurationController.IsLoaded = false;
                    this.FormMultiConfigurationController.AllElements = this.elementBrowser.GetAllElements();
                    this.FormMultiConfigurationController.InitSelectedElements();
                }

                this.ExitCode = FormExitCodes.RefreshData;
                Close();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CloseDataRefresh()  ", ex);
            }
        }

        /// <summary>
        /// Modeless counterpart of the main ShowDialog. It collects elements and chooses the XML
        /// file the same way, returns false on unsupported categories or cancel, and returns what
        /// ShowDialog2Modless returns. It does not take elements from
        /// FormMultiConfigurationController.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<ElementId> categories = new HashSet<ElementId>();

            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem != null && elem.Category != null)
                {
                    categories.Add(elem.Category.Id);
                    selectedElements.Add(new ElementInfoCS(elem, true));
                }
            }

            bool useSelectedElements = false;



            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }



            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }


            if (this.FormController == null)
            {
                //Check categories Collection Count, if 1, only one category is selected
                if (categories.Count == 1)
                {
                    foreach (Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (elem == null || elem.Category == null)
                        {
                            continue;
                        }
                        categorySelectedParameterXmlFile = "sp_" + elem.Category.Name + ".xml";
                        this.selectedCategoriesName = elem.Category.Name;
                        break;
                    }
                }
                else
                {
                    // As in the main ShowDialog, a caller-given file name is replaced when more
                    // than one category, or none, is selected.
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string xmlFileParameterSelectionName = null;

                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile =
                        this.FormController.GetCategorySelectedParameterXmlFile(
                            categories,
                            commandData.Application.ActiveUIDocument.Selection.Elements,
                            ref this.selectedCategoriesName,
                            ref xmlFileParameterSelectionName,
                            commandData,
                            this.CategoryIds);

                    // user has pressed cancel button
                    if (categorySelectedParameterXmlFile == null)
                    {
                        if (xmlFileParameterSelectionName != null)
                        {
                            Utilities.Utilities.ShowText(xmlFileParameterSelectionName);
                        }

                        return false;
                    }
                }

                if (this.FormController.DefaultConfiguration != null)
                {
                    this.FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            ElementInfoCS.ElementFieldGroups agregattedGroups =
                this.GetAgregattedGroups(categorySelectedParameterXmlFile);





            ElementInfoControlerModify2 filterController = null;


            if (this.FormController == null)
            {

                filterController = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }
            else
            {
                filterController = this.FormController;

                filterController.Init(
                    "grouping_" + categorySelectedParameterXmlFile,
                    categorySelectedParameterXmlFile);
            }

            ElementFilter filter;
            ElementFilterSelected selectedFilter;
            filterController.GetFilter(out filter, out selectedFilter);

            // Same category-by-document collection as the main ShowDialog, with rows from other
            // documents marked read-only.
            foreach (ElementId categoryId in categories)
            {
                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector filteredElementCollector =
                            new FilteredElementCollector(doc);

                    foreach (Element elem in filteredElementCollector.OfCategoryId(categoryId).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(elem, false);

                        elementInfo.InitalizeFieldsByGroups(elem, allDocuments, useSelectedElements, agregattedGroups);

                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }
                        allElements.Add(elementInfo);
                    }
                }
            }

            // The form is not shown here; the caller shows it when this returns true.
            return this.ShowDialog2Modless(commandData, allDocuments, allElements, selectedElements, categorySelectedParameterXmlFile);
        }
        /// <summary>
        /// Same steps as ShowDialog2, except the browser's Init gets true as its last argument
        /// where ShowDialog2 passes false. It returns true instead of showing the form.
        /// </summary>
        public bool ShowDialog2Modless(
    ExternalCommandData commandData,
    List<Document> allDocuments,
    List<ElementInfoCS> elements,
    HashSet<ElementInfoCS> selectedElements,
    string categorySelectedParametersXmlFile)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (this.FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2(
                    "grouping_" + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = this.FormController;

                ElementInfoControlerModify2 controller =
                    this.elementBrowser.controler as ElementInfoControlerModify2;

                if (controller != null)
                {
                    controller.Init(
                        "grouping_" + categorySelectedParametersXmlFile,
                        categorySelectedParametersXmlFile);
                }
            }

            // init before doing anything else
            bool ok = this.elementBrowser.Init(
                commandData,
                allDocuments,
                elements,
                selectedElements,
                this.CategoryIds,
                true,
                ref this.selectedCategoriesName, true
                );

            // False means the browser could not be initialized; the progress display is hidden and
            // the caption is left unchanged.
            if (!ok)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return false;
            }

            if (!String.IsNullOrWhiteSpace(this.selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + this.selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 mec = this.elementBrowser.controler as IModifyElementsController2;
            if (mec != null)
            {
                mec.InitController(ref this.elementBrowser);
            }

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
            }
            // True means the browser and controllers are ready for the caller to show the form.
            return true;
        }
    }
}
