/*
 * Builds a Windows Forms dialog that lists Revit elements in an embedded element browser for
 * review and editing, and reports how it was closed through DialogResult and the ExitCode field.
 * Each entry path first gathers the categories and elements to show: from the active selection,
 * from a dictionary of elements and their linked elements, or from prepared opening rows. It then
 * picks a configuration XML name and initialises the browser with a controller and, when present,
 * a multi-configuration controller. Some paths then show the form modally; the others return so
 * the caller can show it. The public fields FormController, FormMultiConfigurationController and
 * CategoryIds, and the default parameter list, are read during every path, so callers set them
 * before calling one. The caption takes the category name after a " - " separator, and static
 * fields keep the last position and size for later instances in the same process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.BEPV01;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Operations;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.BID.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
    /// <summary>
    /// The browser fills the top panel of a horizontal split container. The Cancel, OK and Adjust
    /// View buttons sit in a right-to-left table anchored to the bottom-right corner, so column 0
    /// (Cancel) is drawn rightmost.
    /// </summary>
    public class InsertElements_00 : System.Windows.Forms.Form, F1Help, IExitCodes
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// InitializeComponent never assigns this container, so the disposal branch in Dispose runs
        /// only if something else fills it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Button buttonAdjustView;
        public System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.Button buttonOK;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Public because controllers receive this browser by ref through InitController, and
        /// callers reach its inner bidBrowser directly.
        /// </summary>
        public ElementBrowserModify2 elementBrowser;
        private System.Windows.Forms.SplitContainer splitContainerMain;

        /// <summary>
        /// Standard designer disposal: owned components are released only on an explicit Dispose,
        /// never from the finalizer path where disposing is false.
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
        /// Creates the controls and lays them out with layout suspended. It wires the three button
        /// clicks plus the form's Load, Shown, FormClosing and HelpRequested events to the handlers
        /// below. Panel2 of the split container is left empty.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // elementBrowser
            // 
            this.elementBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.Location = new System.Drawing.Point(0, 0);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(855, 304);
            this.elementBrowser.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(84, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(84, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerMain.Panel1.Controls.Add(this.elementBrowser);
            this.splitContainerMain.Size = new System.Drawing.Size(855, 466);
            this.splitContainerMain.SplitterDistance = 304;
            this.splitContainerMain.TabIndex = 2;
            // 
            // MODIFY2_TEST
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(855, 466);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MODIFY2_TEST";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MODIFY2_TEST";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
            this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// SelectedCategoriesChanged searches for the first occurrence of this text, so everything
        /// after it in the caption counts as the category part.
        /// </summary>
        private string formCaptionSeparator = " - ";
        private ToolStripMenuItem menuItemUpdateRoomSpace = null;
        /// <summary>
        /// Stored by the four-argument constructor; both start as empty strings rather than null.
        /// </summary>
        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;
        public bool insertion = true;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms = null;
        private bool collectAssemblyCategories;
        

        /// <summary>
        /// Every other constructor chains here, so each instance runs InitializeComponent exactly
        /// once before any extra state is stored.
        /// </summary>
        public InsertElements_00()
        {
            InitializeComponent();

            // Localization and the browser event subscriptions are skipped when DesignMode reports
            // true.
            if (!DesignMode)
            {
                // Runs after InitializeComponent because it needs the controls to exist before it
                // can set their texts.
                Ac.Mui.Localization.SetControlsText(this);

                // The browser raises this with the category text as sender; see
                // SelectedCategoriesChanged for how the caption is rebuilt.
                elementBrowser.SelectedCategoriesChanged += new EventHandler(SelectedCategoriesChanged);
                elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;
            }
        }

        /// <summary>
        /// Runs on every activation, including returning from Revit to the form. When the flag is
        /// set it asks the browser to select its elements in the project again. The base call comes
        /// first so the Activated event is still raised.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (this.RefreshActiveViewAfterFormIsActivated)
            {
                elementBrowser._bem.SelectElementsInProject(true);
            }
        }
        /// <summary>
        /// A null or empty list leaves FormDefaultParameters null, so GetAgregattedGroups does not
        /// push defaults into the controller.
        /// </summary>
        public InsertElements_00(List<ParameterInfo> defaultParameters) : this()
        {
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                FormDefaultParameters = defaultParameters;
            }
        }
        

        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Only stores the flag; the chained parameterless constructor has already built the
        /// controls.
        /// </summary>
        public InsertElements_00(bool createAdditionMenu) : this()
        {
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the bool constructor to the parameterless one, so the flag is set before
        /// the room-space flag and the two initial paths are stored.
        /// </summary>
        public InsertElements_00(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile ) : this(createAdditionMenu)
        {
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
        }

        /// <summary>
        /// Rebuilds the caption from the base text before the first separator. Example: caption
        /// "Modify - Walls" with sender "Doors" becomes "Modify - Doors"; with a blank sender it
        /// becomes "Modify". If the caption has no separator yet, the separator and the text are
        /// appended even when the text is empty.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a string throws here and lands in the catch, leaving the
                // caption unchanged.
                string categories = (string)sender;
                int indexCaptionSeparator = Text.IndexOf(formCaptionSeparator);
                if (indexCaptionSeparator != -1)
                {
                    if (!string.IsNullOrWhiteSpace(categories))
                    {
                        Text = Text.Substring(0, indexCaptionSeparator)
                            + formCaptionSeparator + categories;
                    }
                    else
                    {
                        Text = Text.Substring(0, indexCaptionSeparator);
                    }
                }
                else
                {
                    Text = Text + formCaptionSeparator + categories;
                }
            }
            catch
            {
                // do not need special catch, ElementBrowser notify is designed generically, 
                // unsed parts are simply ignored 
            }
        }

        /// <summary>
        /// Shared by every show path and by CloseDataRefresh, which uses it to select elements in
        /// the active document. It must be set by a show method or SetCommandData before a refresh.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Filled while the configuration file is chosen, then passed by ref into the browser's
        /// Init, which may change it. The final value is appended to the caption.
        /// </summary>
        private string selectedCategoriesName;
        
        public bool _createAdditionalMenuForDataReader;
        private bool _createUpdateRoomSpaceMenuItem;
        /// <summary>
        /// A null value disables the check in CheckCategories. The same set is passed on to the
        /// browser and to the controller's file lookup.
        /// </summary>
        public HashSet<int> CategoryIds;
        public string LibraryLocation;
        /// <summary>
        /// When null, each path builds a fresh ElementInfoControlerModify2, or an openings
        /// controller in the openings paths. When set, the same instance is reused and
        /// re-initialised with the chosen file names on every call.
        /// </summary>
        public ElementInfoControlerModify2 FormController;
        /// <summary>
        /// When it already holds AllElements, the selection-based ShowDialog uses that set instead
        /// of the elements it collected. The openings paths create one when it is null.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Copied into the controller by GetAgregattedGroups before the filter is read.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters;
        /// <summary>
        /// Set only by Adjust View and CloseDataRefresh; OK and Cancel leave it as it was.
        /// </summary>
        public FormExitCodes ExitCode;
        /// <summary>
        /// Read when the form is shown to decide whether the browser restores its saved state.
        /// </summary>
        public bool RestoreState;
               

        /// <summary>
        /// Lets a caller provide command data without a show path, for example before calling
        /// CloseDataRefresh.
        /// </summary>
        public void SetCommandData(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        /// <summary>
        /// Showdialog by Bid
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            // Starts the browser with an empty element list and a category set holding only walls,
            // then shows the form modally.
            List<ElementInfoCS> elements = new List<ElementInfoCS>();

            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            HashSet<int> showOnlyCategories = new HashSet<int>();
            // The browser takes category ids as plain ints, so the built-in category enum is cast.
            showOnlyCategories.Add((int)BuiltInCategory.OST_Walls);

            var MySelectedCategories = showOnlyCategories;
            elementBrowser.InitTypes(commandData, allDocuments, elements, MySelectedCategories);

            return ShowDialog();
        }

        /// <summary>
        /// Modal path driven by the active selection: it collects categories and selected elements,
        /// chooses a configuration file, lists every instance of those categories in all documents,
        /// initialises the browser via ShowDialog2 and shows the form.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile="")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // Null entries and elements without a category are skipped, so they add neither a
            // category nor a selected row.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    selectedElements.Add(new ElementInfoCS(element, true));
                }
            }

            // Documents searched below; elements found in any document other than the active one
            // are shown read-only.
            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string configFile = string.Empty;
            // A caller-supplied name is used only in the FormController branch; without a
            // controller, the branches below overwrite it.
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                configFile = CategorySelectedParameterXmlFile;
            }
            
            
            // An empty selection passes, because CheckCategories finds nothing to reject.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported")); //"Selected categories not supported.");
                return DialogResult.Cancel;
            }

            if (FormController == null)
            {
                // With one category, the first selected element that has a category gives the
                // name. Example: selected walls give "sp_Walls.xml" and the caption name "Walls".
                if (categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null) continue;
                        configFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    // Zero or several categories fall back to the default file and a blank caption
                    // name.
                    configFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(configFile))
                {
                    // The controller decides both the file and the caption name. It may return
                    // null and put an explanation into message.
                    configFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                // A null file name means the controller refused the selection; the form is not
                // shown and Cancel is returned.
                if (configFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return DialogResult.Cancel;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // Normalised because the name is later concatenated into the caption and passed by ref
            // to the browser.
            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            // The flags decide which field groups each element is filled with in the loop below.
            ElementInfoCS.ElementFieldGroups aggregatedElementFieldGroups = GetAgregattedGroups(configFile);
            

            // The file names pair the config with a "grouping_" prefix, for example
            // "grouping_sp_Walls.xml" for "sp_Walls.xml". The same Init runs again in
            // GetAgregattedGroups and ShowDialog2.
            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
                controller = new ElementInfoControlerModify2("grouping_" + configFile, configFile);
            else
            {
                controller = this.FormController;
                controller.Init("grouping_" + configFile, configFile);
            }

            ElementFilter filter;
            ElementFilterSelected selected;
            controller.GetFilter(out filter, out selected);

            // For each selected category and each document, every non-type instance is listed.
            // Selecting one wall therefore lists all walls across the documents, while
            // selectedElements marks only the picked ones.
            foreach (ElementId categoryId in categories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    foreach (Element element in collector
                        .OfCategoryId(categoryId)
                        .WhereElementIsNotElementType())
                    {
                        ElementInfoCS ei = new ElementInfoCS(element, false);
                        ei.InitalizeFieldsByGroups(element, allDocuments, false, aggregatedElementFieldGroups);

                        // Rows from documents whose path differs from the active document's path
                        // become read-only.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            ei.ReadOnly = true;
                        }
                        elements.Add(ei);
                    }
                }
            }

            // An existing element set on the multi-configuration controller replaces both the
            // collected list and the selection.
            if (FormMultiConfigurationController != null && FormMultiConfigurationController.AllElements != null) //there exising sets of elements - switch sets
            {
                elements = FormMultiConfigurationController.AllElements;
                selectedElements = FormMultiConfigurationController.SelectedElements;
            }

            return ShowDialog2(commandData, allDocuments, elements, selectedElements, configFile);
        }

        /// <summary>
        /// Returns true only if every category id in the set appears in CategoryIds. A null
        /// CategoryIds or an empty set gives true. Example: CategoryIds holding only walls rejects
        /// a selection of walls and doors, because the doors id is not found.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (this.CategoryIds == null)
                return true;

            foreach (ElementId categoryId in categories)
            {
                bool found = false;
                foreach (int categoryInt in CategoryIds)
                {
                    if (categoryInt == categoryId.IntegerValue)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Shared tail of the selection-based modal path: shows a marquee progress, assigns and
        /// initialises the controller, loads data into the browser, sets the caption and hands the
        /// browser to the controllers. It then shows the form modally.
        /// </summary>
        public DialogResult ShowDialog2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            
            // The browser gets the file name first; the controller assigned next is re-initialised
            // with the same name and its grouping_ counterpart.
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // The last argument is false here and true in ShowDialog2Modless. On failure the
            // progress window is hidden so it does not stay open over Revit.
            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, false))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }
            // Appends to the current caption; a later SelectedCategoriesChanged replaces
            // everything after the first separator.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
            
            // Only controllers implementing IModifyElementsController2 receive the browser, and
            // only after its data is loaded.
            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }

            return ShowDialog();
        }

        /// <summary>
        /// Will have dictionaries between categories and linked elements (need for Modify and Multicopy of epps)
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "" )
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            //Create derivative element for every linked
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                try
                {
                    // Entries without a key, category or category id are skipped; any exception
                    // while reading one entry is swallowed so the other entries still load.
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        categories.Add(kvp.Key.Category.Id); //adding element category
                        ElementInfoCS eInfoCS = new ElementInfoCS(kvp.Key, true); //generate element for bid browser
                        selectedElements.Add(eInfoCS);
                        // The same instance goes into both the list and the selection, so every
                        // key row starts selected.
                        elements.Add(eInfoCS);

                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element item in kvp.Value)
                            {
                                try
                                {
                                    // Linked elements get the same checks and are also listed and
                                    // selected; a failure on one is swallowed without dropping the
                                    // rest of its entry.
                                    if (item != null && item.Category != null && item.Category.Id != null)
                                    {
                                        categories.Add(item.Category.Id); //adding element category
                                        ElementInfoCS eInfoCSLink = new ElementInfoCS(item, true); //generate element for bid browser
                                        selectedElements.Add(eInfoCSLink);
                                        elements.Add(eInfoCSLink);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch { }
            }

            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string configFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                configFile = CategorySelectedParameterXmlFile;
            }

            // A rejected category set shows the message and returns without preparing the browser,
            // so the form stays empty if shown.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported")); //"Selected categories not supported.");
                return;
            }

            // Unlike the plain ShowDialog, a passed file name is kept here when there are several
            // categories. The single-category name is taken from the dictionary.
            if (FormController == null)
            {
                if (categories.Count == 1)
                {
                    foreach (Element element in elementsDictionary.Keys)
                    {
                        if (element == null || element.Category == null) continue;
                        configFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(configFile))
                    {
                        configFile = "sp_Default.xml";
                        selectedCategoriesName = "";
                    }
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(configFile))
                {
                    // The controller still receives the active selection here, not the dictionary
                    // elements.
                    configFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                if (configFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            // getAllGroups is true here, so every group flag is set as soon as the configuration
            // names at least one group.
            ElementInfoCS.ElementFieldGroups aggregatedElementFieldGroups = GetAgregattedGroups(configFile, true);


            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
                controller = new ElementInfoControlerModify2("grouping_" + configFile, configFile);
            else
            {
                controller = this.FormController;
                controller.Init("grouping_" + configFile, configFile);
            }

            ElementFilter filter;
            ElementFilterSelected selected;
            controller.GetFilter(out filter, out selected);

            // The progress window starts only after the configuration steps, unlike ShowDialog2,
            // where it opens first.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(configFile);
            if (FormController == null)
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + configFile, configFile);
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + configFile, configFile);
            }

            // This overload also receives the dictionary, the element-to-space map and the
            // interference manager; on failure the method returns with the progress hidden.
            if (!elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                Text = Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }
        }

        /// <summary>
        /// Modal path for openings data held in a DataTable. Without a FormController it uses
        /// Modify2BidCntroller, which gets no file Init here. When no multi-configuration
        /// controller exists, it creates one and attaches a sort and filter controller before
        /// showing the form.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData,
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

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
                elementBrowser.controler = new Modify2BidCntroller();
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }
            else
            {
                // The new controller is stored in the field, so later calls on this form reuse it
                // instead of creating another.
                MultiConfigurationController2 _multiConfigurationController2 = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController = _multiConfigurationController2;
                FormMultiConfigurationController.InitController(ref elementBrowser);

                SortFilterControllerOpenings _SortFilterControllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS"); //context for sort and filter settings’ configurations
                // The event subscription keeps the local sort and filter controller reachable for
                // as long as the browser's event holds it.
                elementBrowser.bidBrowser.SetRowFilterEvent += _SortFilterControllerOpenings.SetRowFilter; // caches sorter and filter events from  _sfc
            }

            return ShowDialog();
        }

        /// <summary>
        /// Same sequence as ShowDialogOPENINGS, but the rows arrive as element and DataRow pairs,
        /// and the list of all openings is passed to InitOpenings2.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData,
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

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
                elementBrowser.controler = new Modify2BidCntroller();
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }
            else
            {
                MultiConfigurationController2 _multiConfigurationController2 = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController = _multiConfigurationController2;
                FormMultiConfigurationController.InitController(ref elementBrowser);

                SortFilterControllerOpenings _SortFilterControllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS"); //context for sort and filter settings’ configurations
                elementBrowser.bidBrowser.SetRowFilterEvent += _SortFilterControllerOpenings.SetRowFilter; // caches sorter and filter events from  _sfc
            }

            return ShowDialog();
        }

        /// <summary>
        /// Same setup as ShowDialogOPENINGS2 with Modify2CommonCommandsForInterference as the
        /// default controller. It returns true after setup instead of showing the form, so the
        /// caller decides how to show it.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData,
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

            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
                elementBrowser.controler = new Modify2CommonCommandsForInterference();
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return false;
            }
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }
            else
            {
                MultiConfigurationController2 _multiConfigurationController2 = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController = _multiConfigurationController2;
                FormMultiConfigurationController.InitController(ref elementBrowser);

                SortFilterControllerOpenings _SortFilterControllerOpenings = new SortFilterControllerOpenings("BEMC01\\_SFS"); //context for sort and filter settings’ configurations
                elementBrowser.bidBrowser.SetRowFilterEvent += _SortFilterControllerOpenings.SetRowFilter; // caches sorter and filter events from  _sfc
            }

            return true;
        }

        /// <summary>
        /// Turns the controller's selected group names into field-group flags. Example: groups
        /// "Architectural" and "Costs" give Common|Architectural|Cost. With getAllGroups true, any
        /// non-empty group list yields all six flags. A null selection yields Common only.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controller = null;
            // Uses or re-initialises the controller with the same grouping_ naming as the show
            // paths, so the filter read below matches the chosen file.
            if (this.FormController == null)
                controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            {
                controller = this.FormController;
                controller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            //set default parameters if any
            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                // Defaults are pushed before GetFilter so the controller holds them when it builds
                // the filter.
                controller.FormDefaultParameters = FormDefaultParameters;
            }

            ElementFilter filter;
            ElementFilterSelected selected;
            controller.GetFilter(out filter, out selected);


            // Common is the starting value, so it is present in every result built by the loop.
            ElementInfoCS.ElementFieldGroups elementFieldGroups = ElementInfoCS.ElementFieldGroups.Common;

            try
            {
                if (selected != null)
                {
                    foreach (string groupName in selected.Groups)
                    {
                        // The group name "Costs" maps to the Cost flag; each check ORs in one
                        // flag, so repeated names change nothing.
                        if (groupName == "Architectural" || getAllGroups)
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Architectural ;
                        }

                        if (groupName == "Common")
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Common;
                        }

                        if (groupName == "Host" || getAllGroups)
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Host;
                        }

                        if (groupName == "Mechanical" || getAllGroups)
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        }

                        if (groupName == "Costs" || getAllGroups)
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        }

                        if (groupName == "Assembly" || getAllGroups)
                        {
                            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                        }

                    }
                    
                    // No groups but some fields means the flags are derived from the fields. This
                    // replaces, rather than extends, the value built so far.
                    if (selected.Groups.Count == 0 && selected.Fields.Count != 0)
                    {
                        //this is the case when the defoult configuration was used and it must be filtered correctly
                        elementFieldGroups = GroupUtils.GetAgregattedGroupsFromFields(selected, filter);
                    }

                }
            }
            catch { }

            return elementFieldGroups;
        }

        /// <summary>
        /// With the default argument the generic button stays visible but disabled; with true it is
        /// disposed and any error is swallowed. A null button means nothing happens.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton=false)
        {
            if (elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                elementBrowser.bidBrowser.GenericButton1.Visible = true;
                elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else if (elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                { }
            }
        }

        #region Form methods

        //Form position
        private static int locationX = 0;
        private static int locationY = 0;
        private static int height;
        private static int width;
        /// <summary>
        /// Decides whether Adjust View closes the form or only minimises it.
        /// </summary>
        public bool MinimizeFormOnAdjustView;

        /// <summary>
        /// Read on every activation; see OnActivated.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated;

        /// <summary>
        /// Restoring runs on Shown, after Load has positioned the form.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState)
                elementBrowser.RestoreFormState();
        }

        /// <summary>
        /// Applies the saved position, then forces the normal window state, then applies sort and
        /// filter settings. Those settings are applied only when the multi-configuration controller
        /// has a sort and filter controller.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            SetPosition();
            this.WindowState = FormWindowState.Normal; //bugfix ako bouda minimizirani go pootvarq normalno

            if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                FormMultiConfigurationController.SetSortFilter();
        }

        /// <summary>
        /// Restores both location and size when a position was saved; otherwise only the location
        /// is set.
        /// </summary>
        void SetPosition()
        {
            //check the static X,Y parameters for single session
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
                this.Location = new System.Drawing.Point(100, 100);
        }

        /// <summary>
        /// Saves the location and size on every close, whatever the dialog result, so the next
        /// instance in the process reopens there.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;

            height = this.Height;
            width = this.Width;
        }


        /// <summary>
        /// The browser is told first, then the result is set and the form closed. ExitCode is not
        /// changed.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// ExitCode tells the caller that Adjust View was chosen. When minimising, the form stays
        /// open and no dialog result is set.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            this.ExitCode = FormExitCodes.AdjustView;

            if (!MinimizeFormOnAdjustView)
                this.Close();
            else
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Sets OK and closes; ExitCode keeps its earlier value.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            HashSet<ElementInfoCS> iii = elementBrowser.selectedElements;
            foreach (ElementInfoCS ei in iii)
            {
                ElementInfoCS eii = new ElementInfoCS(ei.Element, true);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Wired to HelpRequested, so F1 on the form opens the help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #endregion

        #region Refresh
        /// <summary>
        /// Closes the form with a refresh code after first making sure elements stay selected in
        /// Revit. The multi-configuration controller is then refilled from the browser so the next
        /// ShowDialog reuses that element set. Any exception is logged and the form stays open.
        /// </summary>
        public void CloseDataRefresh()
        {
            
            try
            {
                // An empty grid means nothing is listed, so the first child of the first tree node
                // is selected to fill the grid again.
                if (elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    //Select allrows (controller will restore selected elements)
                    this.elementBrowser.bidBrowser.treeView.SelectedNode = this.elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
                    // Read after the tree selection changes so the grid holds that node's
                    // elements. Those elements are then selected in the active document, which
                    // needs commandData to be set.
                    List<Element> eInfoCSs = elementBrowser.GetGridViewElements();
                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, eInfoCSs, true);
                }

                if (FormMultiConfigurationController != null)
                {
                    // Marked unloaded before the element set is replaced, so the next open reloads
                    // everything from AllElements.
                    FormMultiConfigurationController.IsLoaded = false; //Force reload all data
                    FormMultiConfigurationController.AllElements = elementBrowser.GetAllElements();
                    FormMultiConfigurationController.InitSelectedElements(); //unselect all
                }

                // Set before Close so the caller sees it once ShowDialog returns.
                this.ExitCode = FormExitCodes.RefreshData;
                this.Close();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CloseDataRefresh()  ", ex);
            }

        }
        #endregion

        #region For showDialog Modless

        /// <summary>
        /// Same collection and configuration steps as the selection-based ShowDialog, but it
        /// returns a bool and does not take an existing element set from the multi-configuration
        /// controller. It finishes through ShowDialog2Modless, which leaves showing to the caller.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    selectedElements.Add(new ElementInfoCS(element, true));
                }
            }

            var allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string configFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                configFile = CategorySelectedParameterXmlFile;
            }


            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported")); //"Selected categories not supported.");
                // False reports that nothing was prepared; the form stays uninitialised.
                return false;
            }

            if (FormController == null)
            {
                if (categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null) continue;
                        configFile = "sp_" + element.Category.Name + ".xml";
                        selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    configFile = "sp_Default.xml";
                    selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(configFile))
                {
                    configFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
                if (configFile == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                    return false;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }


            ElementInfoCS.ElementFieldGroups aggregatedElementFieldGroups = GetAgregattedGroups(configFile);


            ElementInfoControlerModify2 controller = null;
            if (this.FormController == null)
                controller = new ElementInfoControlerModify2("grouping_" + configFile, configFile);
            else
            {
                controller = this.FormController;
                controller.Init("grouping_" + configFile, configFile);
            }

            ElementFilter filter;
            ElementFilterSelected selected;
            controller.GetFilter(out filter, out selected);

            // As in the modal path, every non-type instance of each selected category is listed
            // from every document, and rows outside the active document become read-only.
            foreach (ElementId categoryId in categories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    foreach (Element element in collector
                        .OfCategoryId(categoryId)
                        .WhereElementIsNotElementType())
                    {
                        ElementInfoCS ei = new ElementInfoCS(element, false);
                        ei.InitalizeFieldsByGroups(element, allDocuments, false, aggregatedElementFieldGroups);

                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            ei.ReadOnly = true;
                        }
                        elements.Add(ei);
                    }
                }
            }

            return ShowDialog2Modless(commandData, allDocuments, elements, selectedElements, configFile);
        }


        /// <summary>
        /// Same setup as ShowDialog2 with true as the browser's last Init argument. It returns true
        /// instead of showing the form, and false if the browser refused the data.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {

            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;


            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (FormController == null)
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            {
                elementBrowser.controler = FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true))
            {
                if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
                return false;
            }
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();

            IModifyElementsController2 iModifyElementsController = elementBrowser.controler as IModifyElementsController2;
            if (iModifyElementsController != null)
                iModifyElementsController.InitController(ref elementBrowser);

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }
            // Reaching here means the browser and controllers are ready; showing the form is up to
            // the caller.
            return true;
        }
        

        #endregion


    }
}
