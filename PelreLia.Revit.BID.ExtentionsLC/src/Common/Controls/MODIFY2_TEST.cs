/*
 * Hosts an element browser in a Revit dialog. Each entry point gathers Revit elements, resolves a
 * parameter configuration XML file, prepares controllers for the browser and initialises it, then
 * either shows the form modally or returns so the caller can show it modelessly. The elements come
 * from the current selection, from an element-to-related-elements dictionary, or from lists the
 * caller prepares for openings. FormController and FormMultiConfigurationController, when the
 * caller sets them before a show call, replace the default controllers and are re-initialised with
 * the resolved file name. A progress marquee covers loading, and the caption gets the category
 * name appended after a separator. Window position, size and splitter distance live in static
 * fields that are saved on closing and reused on the next Load of any instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Gui.Forms;
using System.Data;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

#pragma warning disable 1591

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class MODIFY2_TEST : System.Windows.Forms.Form, F1Help, IExitCodes
    {
        /// <summary>
        /// Separator between the base caption and the category name. SelectedCategoriesChanged uses
        /// IndexOf to find its first occurrence, so a base caption that already contains it would
        /// be cut at that point.
        /// </summary>
        private string formCaptionSeparator = " - ";

        private ToolStripMenuItem menuItemUpdateRoomSpace;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
        /// <summary>
        /// Assigned by the four-argument constructor; otherwise they keep their empty-string
        /// defaults.
        /// </summary>
        public string _initialDirectory = string.Empty;
        public string _initialFile = string.Empty;
        private bool collectAssemblyCategories ;

        /// <summary>
        /// Static, so every instance in the process shares them. MODIFY2_TEST_FormClosing writes
        /// the last bounds and SetPosition reads them on the next Load. A locationX of 0 is read as
        /// "nothing saved yet".
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;
        /// <summary>
        /// Saved from and restored to the browser's splitContainer1. Both accesses sit in try
        /// blocks because setting a SplitterDistance outside the panel's allowed range throws.
        /// </summary>
        private static int splitterDistance;

        /// <summary>
        /// Stored by SetCommandData and again by every show path before the browser is initialised.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Category name shown after the caption separator. It is set from a single selected
        /// category or cleared to empty, or filled by the controller and the browser's Init methods
        /// through ref. It is normalised from null to empty before use.
        /// </summary>
        private string selectedCategoriesName;

        public bool _createAdditionalMenuForDataReader;
        private bool _createUpdateRoomSpaceMenuItem;

        /// <summary>
        /// Allowed category ids as integer values; null means CheckCategories accepts any category.
        /// The same set is passed to the controller and to every browser Init call.
        /// </summary>
        public HashSet<int> CategoryIds;

        /// <summary>
        /// Assigned only here in the code shown.
        /// </summary>
        public bool insertion = true;

        /// <summary>
        /// MinimizeFormOnAdjustView chooses between minimising and closing a modal form when Adjust
        /// View is pressed. RefreshActiveViewAfterFormIsActivated makes OnActivated reselect the
        /// browser's elements in the project whenever the form gains focus.
        /// </summary>
        public bool MinimizeFormOnAdjustView;
        public bool RefreshActiveViewAfterFormIsActivated;

        /// <summary>
        /// Written by SetLoadOptions together with the browser's own copy. CloseDataRefresh reads
        /// the browser's copy, not this one.
        /// </summary>
        private Modify2LoadOptions LoadOptions;

        public string LibraryLocation;

        /// <summary>
        /// Optional controllers the caller may set before a show call. When FormController is null,
        /// each path builds its own controller. When FormMultiConfigurationController is null, the
        /// openings paths create one and store it here for later calls.
        /// </summary>
        public ElementInfoControlerModify2 FormController;
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Set only by the list constructor, and only when the list is non-empty.
        /// GetAgregattedGroups copies it onto the controller it uses.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;

        /// <summary>
        /// Forwarded to elementBrowser only by ShowDialog2.
        /// </summary>
        public string BidLibraryLocation;

        /// <summary>
        /// Written only in buttonAdjustView_Click, to FormExitCodes.AdjustView, when the form is
        /// modal.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// RestoreState makes the Shown handler restore the browser's saved state. AdjustViewMode
        /// makes the Load handler skip repositioning, the window-state reset and reapplying the
        /// sort filter.
        /// </summary>
        public bool RestoreState;
        public bool AdjustViewMode;

        /// <summary>
        /// Calls base first so that Activated subscribers run. Then, when requested, it pushes the
        /// browser's selection back into the Revit project on every activation, including each time
        /// the user returns from Revit.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (RefreshActiveViewAfterFormIsActivated)
            {
                // The true argument is passed straight to the browser's element manager; its
                // meaning lies in that method.
                elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        /// <summary>
        /// Action stored by ShowDialogOPENINGS2MODLESS and invoked with true by
        /// RefreshCutOpeningStructuralData; it stays null on the other paths, which leaves that
        /// call skipped.
        /// </summary>
        private Action<bool> RefreshChangesCutOpening;

        /// <summary>
        /// Builds the designer controls first, because everything below reads elementBrowser and
        /// its bidBrowser.
        /// </summary>
        public MODIFY2_TEST()
        {
            InitializeComponent();

            if (DesignMode == false)
            {
                // Localised texts replace the designer's "OK", "Cancel" and "Adjust View". The
                // three buttons are then set explicitly by resource key.
                Ac.Mui.Localization.SetControlsText(this);
                Ac.Mui.Localization.SetControlText(elementBrowser.bidBrowser);
                buttonAdjustView.Text = Ac.Mui.Localization.GetString("buttonAdjustView");
                buttonCancel.Text = Ac.Mui.Localization.GetString("buttonCancel");
                buttonOK.Text = Ac.Mui.Localization.GetString("buttonOK");

                // The browser reports a category change by raising this event with the new name as
                // sender, which keeps the caption in step.
                elementBrowser.SelectedCategoriesChanged += new EventHandler(SelectedCategoriesChanged);

                // The grid's context menu Opening event is routed to cmGrid_Opening.
                elementBrowser.bidBrowser.cmGrid.Opening += new CancelEventHandler(cmGrid_Opening);
            }
        }

        /// <summary>
        /// Chains to the default constructor. A null or empty list leaves FormDefaultParameters
        /// null, so GetAgregattedGroups does not overwrite the controller's own defaults.
        /// </summary>
        public MODIFY2_TEST(List<ParameterInfo> defaultParameters):this()
        {
            if (defaultParameters != null && defaultParameters.Count > 0 )
            {
                this.FormDefaultParameters = defaultParameters;
            }

        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Chains to the default constructor, so controls and localisation are ready before the
        /// flag is stored.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu)
            : this()
        {
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the one-flag constructor, then stores the room-space flag and the initial
        /// directory and file.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
            : this(createAdditionMenu)
        {
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
        }

        /// <summary>
        /// Rewrites the caption tail when the browser's category changes. With a separator present,
        /// everything after it is replaced, or removed when the name is blank: "Modify - Walls"
        /// with "Doors" becomes "Modify - Doors", and with "" becomes "Modify". Any exception, such
        /// as a sender that is not a string, is swallowed before the caption changes.
        /// </summary>
        public void SelectedCategoriesChanged(Object sender, EventArgs e)
        {
            try
            {
                // The sender is the category name itself, not a control.
                String selectedCategoriesName = (String)sender;
                int i = this.Text.IndexOf(this.formCaptionSeparator);
                if (i != -1)
                {
                    if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
                    {
                        this.Text = this.Text.Substring(0, i) + this.formCaptionSeparator + selectedCategoriesName;
                    }
                    else
                    {
                        this.Text = this.Text.Substring(0, i);
                    }
                }
                else
                {
                        // With no separator yet, the separator and name are appended: "Modify"
                        // with "Walls" becomes "Modify - Walls".
                        this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
                    
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets the command data for further data processing.
        /// </summary>
        /// <param name="commandData"></param>
        public void SetCommandData(ExternalCommandData commandData)
        {
            // Only stores the data. The show paths assign the same field themselves, so this
            // matters only for code that reads it before a show call.
            this.commandData = commandData;
        }

        /// <summary>
        /// Modal dialog for types of the Walls category. The element list passed to InitTypes
        /// starts empty, and the documents come from DocumentManager for the active document. The
        /// result is whatever the base ShowDialog returns.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, String CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            HashSet<int> showInCategories = new HashSet<int>() { (int)BuiltInCategory.OST_Walls };
            elementBrowser.InitTypes(commandData, allDocuments, allElements, showInCategories);
            return base.ShowDialog();
        }

        /// <summary>
        /// Shows the dialog and inits the TableView control.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, String CategorySelectedParameterXmlFile = "")
        {
            // Modal path driven by the Revit selection. The selection supplies both the categories
            // and the pre-selected rows, and then every non-type element of those categories in
            // every document becomes a row. Returns Cancel without showing the form when a
            // category is not allowed or no configuration file can be resolved.
            List<ElementInfoCS> elements = new List<ElementInfoCS>();

            //get elements and the categories to which they belong
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // Elements without a category are skipped, so they neither add a category nor appear
            // as selected.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    selectedCategories.Add(element.Category.Id);
                    ElementInfoCS eiCS = new ElementInfoCS(element, true);
                    selectedElements.Add(eiCS);
                }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            // Starts empty; a non-empty caller file name replaces it next.
            string categorySelectedParametersXmlFile =string.Empty ;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            // Rejects the whole selection when any of its categories is outside CategoryIds. An
            // empty selection passes.
            if ( CheckCategories(selectedCategories) == false )
            {
                Utilities.Utilities.ShowText( Ac.Mui.Localization.GetString( "messageCategoriesNotSupported") );
                return System.Windows.Forms.DialogResult.Cancel;
            }

            // Without a FormController, the file name comes from the category, and a
            // caller-supplied name is replaced in both branches. One category, for example Walls,
            // gives "sp_Walls.xml". Several categories, or none, give "sp_Default.xml" with an
            // empty caption name.
            if (this.FormController == null)
            {
                if (selectedCategories.Count == 1)
                {
                    // Any categorised element gives the same name here because exactly one
                    // category was collected, so the first one is taken.
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null)
                        {
                            continue;
                        }
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    categorySelectedParametersXmlFile ="sp_Default.xml" ;
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                // With a FormController, a caller-supplied file name wins. Otherwise the
                // controller chooses one from the categories and the selection, and may fill
                // selectedCategoriesName and an error message through ref. A null result means no
                // usable configuration.
                string message =null ;
                if ( string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    categorySelectedParametersXmlFile= FormController.GetCategorySelectedParameterXmlFile(selectedCategories, commandData.Application.ActiveUIDocument.Selection.Elements,ref this.selectedCategoriesName, ref message, commandData, this.CategoryIds);
                if (categorySelectedParametersXmlFile == null)
                { 
                    if ( message != null)
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.ShowText(message);
                    return DialogResult.Cancel ;
                }
                else
                {
                    // Once a file is resolved, the selected categories are passed to the
                    // controller's default configuration.
                    if ( this.FormController.DefaultConfiguration != null )
                        this.FormController.DefaultConfiguration.SetCategoryData(selectedCategories);
                }
            }

            // Guards the caption code and the browser's ref parameter against a null name left by
            // the controller.
            if (this.selectedCategoriesName == null)
                selectedCategoriesName = "";


            // Decides which field groups ElementInfoCS fills for each collected element.
            // getAllGroups false limits this to the groups the configuration selects.
            var agregattedGroups = this.GetAgregattedGroups(categorySelectedParametersXmlFile, false);

            // Builds a controller for the resolved file, or re-targets FormController to it. The
            // grouping file name is the configuration name with a "grouping_" prefix, for example
            // "grouping_sp_Walls.xml".
            ElementInfoControlerModify2 controlerModify2  =null ;
            if (this.FormController == null)
            {
                controlerModify2 = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            { 
                controlerModify2=this.FormController ;
                controlerModify2.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            DataSerializations.ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;

            controlerModify2.GetFilter(out elementFilter, out elementFilterSelected);

            // For every selected category in every document, each element instance (not type)
            // becomes an ElementInfoCS with the aggregated groups filled in. The work grows with
            // categories times documents times elements.
            foreach (ElementId ci in selectedCategories)
            {
                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
                    foreach (Element e in elementCollector.OfCategoryId(ci).WhereElementIsNotElementType())
                    {
                        ElementInfoCS type = new ElementInfoCS(e, false );
                        type.InitalizeFieldsByGroups(e, allDocuments, false, agregattedGroups);
                        // Rows from a document whose PathName differs from the active document's
                        // are marked ReadOnly.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            type.ReadOnly = true;
                        }
                        elements.Add(type);
                    }
                }
            }
            // A multi-configuration controller that already holds AllElements replaces both the
            // collected rows and the selection, so the collection above has no effect in that
            // case.
            if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.AllElements != null)
            {
                elements = this.FormMultiConfigurationController.AllElements;
                selectedElements = this.FormMultiConfigurationController.SelectedElements;
            }
            // The browser receives the categories before ShowDialog2 initialises it with the rows
            // and shows the form modally.
            this.elementBrowser.SetSelectedCategories(allDocuments, selectedCategories);
            return ShowDialog2(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }



        /// <summary>
        /// Every id in categories must match one of CategoryIds by IntegerValue, and the first miss
        /// returns false. Null CategoryIds allows everything, and an empty categories set returns
        /// true. Example: with CategoryIds {5, 7}, categories {5} gives true and {5, 9} gives false
        /// at 9.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (CategoryIds == null)
                return true;

            foreach (ElementId id in categories)
            {
                bool found = false;
                foreach (int category in CategoryIds)
                {
                    if (category == id.IntegerValue)
                    {
                        found = true;
                        break;
                    }
                }
                if ( found == false )
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Prepares the browser for elements paired with related elements, for example interference
        /// results, without showing the form. Each key and each of its related elements becomes
        /// both a selected row and a source of categories. Elements without a category are skipped,
        /// and an exception for one element is swallowed so the rest still load. Returns early,
        /// after a message, when a category is not allowed or no configuration resolves.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData,
            Dictionary<Element, List<Element>> elementsDictionary,
            Dictionary<int, int> elementSpaceDictionary, PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager ,
            String CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // Keys and related elements end up in the same flat lists. The dictionary itself also
            // goes to the browser, which keeps the pairing.
            foreach ( KeyValuePair<Element, List<Element>> ekvp in elementsDictionary)  
            {
                try
                {
                    Element element = ekvp.Key ;
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        selectedCategories.Add(element.Category.Id);
                        ElementInfoCS eiCS = new ElementInfoCS(element, true);
                        selectedElements.Add(eiCS);
                        allElements.Add(eiCS);

                        // A null or empty related list contributes nothing beyond the key.
                        if (ekvp.Value != null && ekvp.Value.Count > 0)
                        {
                            foreach (Element el in ekvp.Value)
                            {
                                try
                                {

                                    Element element1 = el;
                                    if (element1 != null && element1.Category != null && element1.Category.Id != null)
                                    {
                                        selectedCategories.Add(element1.Category.Id);
                                        ElementInfoCS eiCS1 = new ElementInfoCS(element1, true);
                                        selectedElements.Add(eiCS1);
                                        allElements.Add(eiCS1);

                                    }
                                }
                                catch {}
                            }
                        }

                    }
                }
                catch {}

            }


                List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
               
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile; 
            }


            // The category check covers the related elements too, so one unsupported related
            // element rejects the whole call.
            if (CheckCategories(selectedCategories) == false)
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return ;
            }

            // Unlike the selection path, a caller-supplied file name is kept when there are
            // several categories, and "sp_Default.xml" is used only when none was given. With one
            // category, the name still comes from the first categorised key.
            if (this.FormController == null)
            {
                if (selectedCategories.Count == 1)
                {
                    // The configuration name comes from elementsDictionary, from which
                    // selectedCategories was built.
                    foreach (Element element in elementsDictionary.Keys)
                    {
                        if (element == null || element.Category == null) continue;
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        this.selectedCategoriesName = "";
                    }
                }
            }
            else 
            { 
                // The controller receives the current Revit selection alongside the categories
                // built from the dictionary.
                string message =null ;
                if ( string.IsNullOrEmpty(categorySelectedParametersXmlFile) )
                    categorySelectedParametersXmlFile= FormController.GetCategorySelectedParameterXmlFile(selectedCategories, commandData.Application.ActiveUIDocument.Selection.Elements,ref this.selectedCategoriesName, ref message, commandData, this.CategoryIds);
                if ( categorySelectedParametersXmlFile == null)
                { 
                    if ( message != null)
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.ShowText(message);
                    return  ;
                }
                else
                {
                    if ( this.FormController.DefaultConfiguration != null )
                        this.FormController.DefaultConfiguration.SetCategoryData(selectedCategories);
                }
            }

            

            // Setting grouping by configuration.

            if (this.selectedCategoriesName == null)
                selectedCategoriesName = "";

            // Called with getAllGroups true. It also re-initialises FormController with this file
            // and copies FormDefaultParameters onto it.
            this.GetAgregattedGroups(categorySelectedParametersXmlFile, true);

           
            // get aggregated control 
            ElementInfoControlerModify2 controlerModify2  =null ;
            // Prepares the controller for the resolved file in the same way as GetAgregattedGroups
            // did.
            if (this.FormController == null)
            {
                controlerModify2 = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            { 
                controlerModify2=this.FormController ;
                controlerModify2.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            DataSerializations.ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;

            controlerModify2.GetFilter(out elementFilter, out elementFilterSelected);


            // A marquee progress window covers the browser load. Each exit below hides it,
            // checking IsShown first.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            // The browser is first initialised with the file name, then given its controller, then
            // loaded with data. The openings and selection paths follow the same order.
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if ( this.FormController == null )
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            { 
                // The browser shares FormController rather than a copy, so settings made by the
                // caller reach the grid.
                elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if ( controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Besides the flat lists, the browser receives the dictionary, the element-to-space
            // map and the run manager. A false result ends the method with nothing shown.
            if (false == elementBrowser.Init(commandData, elementsDictionary, allDocuments, allElements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return;
            }
            // Appended only for a non-blank name: a caption "Modify" with "Walls" becomes "Modify
            // - Walls", which SelectedCategoriesChanged can later rewrite.
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                    this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;             
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            // A controller that implements IModifyElementsController2 gets the browser only after
            // it has loaded. The multi-configuration controller follows it.
            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

        }

        /// <summary>
        /// Same preparation as the overload above, plus two tables, ElementRelations and
        /// AditionalInfo, passed straight to the browser's Init. The file name parameter has no
        /// default here.
        /// </summary>
        public void ShowDialog(ExternalCommandData commandData,
            Dictionary<Element, List<Element>> elementsDictionary,
            Dictionary<int, int> elementSpaceDictionary, PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager,
            String CategorySelectedParameterXmlFile, 
            DataTable ElementRelations,
            DataTable AditionalInfo
            )
        {
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach ( KeyValuePair<Element, List<Element>> ekvp in elementsDictionary)  
            {
                try
                {
                    Element element = ekvp.Key ;
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        selectedCategories.Add(element.Category.Id);
                        ElementInfoCS eiCS = new ElementInfoCS(element, true);
                        selectedElements.Add(eiCS);
                        allElements.Add(eiCS);

                        if (ekvp.Value != null && ekvp.Value.Count > 0)
                        {
                            foreach (Element el in ekvp.Value)
                            {
                                try
                                {

                                    Element element1 = el;
                                    if (element1 != null && element1.Category != null && element1.Category.Id != null)
                                    {
                                        selectedCategories.Add(element1.Category.Id);
                                        ElementInfoCS eiCS1 = new ElementInfoCS(element1, true);
                                        selectedElements.Add(eiCS1);
                                        allElements.Add(eiCS1);

                                    }
                                }
                                catch {}
                            }
                        }

                    }
                }
                catch {}

            }


                List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
               
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile; 
            }

            if (CheckCategories(selectedCategories) == false)
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return ;
            }

            if (this.FormController == null)
            {
                if (selectedCategories.Count == 1)
                {
                    // With one category, the file name is taken from the first categorised key of
                    // the dictionary.
                    foreach (Element element in elementsDictionary.Keys)
                    {
                        if (element == null || element.Category == null) continue;
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    // A caller-supplied file name is kept when there are several categories.
                    if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    {
                        categorySelectedParametersXmlFile = "sp_Default.xml";
                        this.selectedCategoriesName = "";
                    }
                }
            }
            else 
            { 
                string message =null ;
                // The controller looks at the Revit selection, not at the dictionary, when it
                // picks a file.
                if ( string.IsNullOrEmpty(categorySelectedParametersXmlFile) )
                    categorySelectedParametersXmlFile= FormController.GetCategorySelectedParameterXmlFile(selectedCategories, commandData.Application.ActiveUIDocument.Selection.Elements,ref this.selectedCategoriesName, ref message,commandData, this.CategoryIds);
                if ( categorySelectedParametersXmlFile == null)
                { 
                    if ( message != null)
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.ShowText(message);
                    return  ;
                }
                else
                {
                    if ( this.FormController.DefaultConfiguration != null )
                        this.FormController.DefaultConfiguration.SetCategoryData(selectedCategories);
                }
            }

            // Setting grouping by configuration.

            if (this.selectedCategoriesName == null)
                selectedCategoriesName = "";
            // Also re-targets FormController and copies FormDefaultParameters onto it.
            this.GetAgregattedGroups(categorySelectedParametersXmlFile, true);
           
            // get aggregated control 
            ElementInfoControlerModify2 controlerModify2  =null ;
            if (this.FormController == null)
            {
                controlerModify2 = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            { 
                controlerModify2=this.FormController ;
                controlerModify2.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            DataSerializations.ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;

            controlerModify2.GetFilter(out elementFilter, out elementFilterSelected);


            // The marquee is hidden on both exits below.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if ( this.FormController == null )
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            { 
                elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if ( controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // The two extra tables are the only difference from the previous overload.
            if (false == elementBrowser.Init(commandData, elementsDictionary, allDocuments, allElements, selectedElements, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager, ElementRelations, AditionalInfo ))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return;
            }
            // The caption grows by the separator and the name only when the name is not blank.
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

        }

        /// <summary>
        /// Modal path for openings, where the caller has already collected the documents, elements,
        /// selection and configuration name. dtEPP and the linked-document list go to InitOpenings.
        /// Returns Cancel without showing the form when the browser fails to load.
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData,
            DataTable dtEPP,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData
            )
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            // Without a FormController, this path uses Modify2BidCntroller instead of
            // ElementInfoControlerModify2. With one, Init runs only when it is an
            // ElementInfoControlerModify2.
            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            

            //overwrite configuration data
            if (this.FormController == null)
                this.elementBrowser.controler = new BID.Controllers.Modify2BidCntroller();
            else
            {
                this.elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if (controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // The final false argument is passed through to InitOpenings unchanged.
            if (false == elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, false))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel ;
            }
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            // An existing multi-configuration controller is only re-initialised. Otherwise one is
            // created under "BEMC01", a SortFilterControllerOpenings under "BEMC01\\_SFS" is
            // hooked to the grid's SetRowFilterEvent, and the new controller is kept for later
            // calls.
            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            else
            { 
                this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Modify2.Controllers.SortFilterControllerOpenings sortFilterControllerOpenings = new Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterControllerOpenings.SetRowFilter);

            }

            // The form is shown modally only after every controller is wired.
            return this.ShowDialog();
        }

        /// <summary>
        /// Same as ShowDialogOPENINGS, except the rows arrive as element/DataRow tuples together
        /// with all openings. The two relation tables are passed as null.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData,
            List<Tuple<ElementInfoCS, DataRow>> dTuples,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<OpeningInfo> allOpenings
            )
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);

            //overwrite configuration data
            if (this.FormController == null)
                this.elementBrowser.controler = new BID.Controllers.Modify2BidCntroller();
            else
            {
                this.elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if (controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Both tables are passed as null here; the modeless variant supplies them.
            if (false == elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings ,null , null,false ))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel;
            }
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            // The multi-configuration controller is set up as in ShowDialogOPENINGS.
            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            else
            {
                this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Modify2.Controllers.SortFilterControllerOpenings sortFilterControllerOpenings = new Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterControllerOpenings.SetRowFilter);

            }

            return this.ShowDialog();
        }

        /// <summary>
        /// Prepares the openings browser for modeless use without showing the form. Returns true
        /// when the browser is ready and false when it fails to load. The caller's RefreshChanges
        /// action is stored before anything else.
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData,
            List<Tuple<ElementInfoCS, DataRow>> dTuples,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            List<OpeningInfo> allOpenings,
            DataTable ElementRelations,  DataTable AditionalInfo, 
            Action<bool> RefreshChanges 
            )
        {
            this.RefreshChangesCutOpening= RefreshChanges ;

            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            // Without a FormController, this path uses Modify2CommonCommandsForInterference as the
            // browser's controller.
            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);

            //overwrite configuration data
            if (this.FormController == null)
                this.elementBrowser.controler = new PelreLia.Revit.BID.ExtentionsLC.Utilities.Modify2CommonCommandsForInterference();
            else
            {
                this.elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if (controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Unlike ShowDialogOPENINGS2, the relation and additional-info tables reach the
            // browser.
            if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, ElementRelations,   AditionalInfo, false))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return false;
            }
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            // Set only in this modeless path, after the controller is initialised and before the
            // multi-configuration controller is attached.
            elementBrowser.bidBrowser.initTransaction4Modless = true;

            // Both branches route the configuration controller's refreshCallback to
            // RefreshCutOpeningStructuralData and hook a sort filter to the grid. A supplied
            // controller gets the callback only when it is a ShowOpeningHostControl. A new one is
            // a CutOpeningStructMultiConfController. Unlike the modal openings paths, the sort
            // filter is attached even when the controller was supplied.
            if (this.FormMultiConfigurationController != null)
            {
                if ((this.FormMultiConfigurationController as ShowOpeningHostControl) != null)
                    (this.FormMultiConfigurationController as ShowOpeningHostControl).refreshCallback = this.RefreshCutOpeningStructuralData;

                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
                Modify2.Controllers.SortFilterControllerOpenings sortFilterControllerOpenings = new Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterControllerOpenings.SetRowFilter);
            }
            else
            {
                Openings.Controllers.CutOpeningStructMultiConfController multiConfigurationController2 = new Openings.Controllers.CutOpeningStructMultiConfController("BEMC01");
                multiConfigurationController2.refreshCallback = this.RefreshCutOpeningStructuralData;
                this.FormMultiConfigurationController = multiConfigurationController2;
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);

                Modify2.Controllers.SortFilterControllerOpenings sortFilterControllerOpenings = new Modify2.Controllers.SortFilterControllerOpenings("BEMC01\\_SFS");
                this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterControllerOpenings.SetRowFilter);
            }

            // Selection syncing needs the browser's element manager, so the handler is attached
            // only when _bem exists.
            if (this.elementBrowser._bem != null)
            {
                this.elementBrowser.BidBrowser.dataGridView.SelectionChanged += new System.EventHandler(dataGridView_SelectionChanged);
            }

            return true;
        }


        /// <summary>
        /// Keeps Revit in step with the grid while the dynamic section box checkbox is ticked.
        /// Nothing happens unless deletion has completed, the browser is loaded, something is
        /// selected and the tree view lacks focus. Only the first selected element and the first
        /// selected row are used. Every exception is swallowed, so selection in the grid is never
        /// blocked by this handler.
        /// </summary>
        void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.elementBrowser._bem != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked == true)
                {
                    if (this.elementBrowser._bem._deleteCompleted == true && this.elementBrowser._bem._isLoaded == true)
                    { 
                        List<Element> selectedElements = this.elementBrowser.GetSelectedElements();
                        if (selectedElements != null && selectedElements.Count > 0 && this.elementBrowser.BidBrowser.TreeView.Focused == false)
                        {
                            if (this.elementBrowser._bem._deleteCompleted == true && this.elementBrowser._bem._isLoaded == true)
                            { 
                                Element selectedElement = selectedElements[0];
                                Document selectedDocument = this.elementBrowser.commandData.Application.ActiveUIDocument.Document;
                                // A linked element has its opening resolved in the linked file and
                                // its position mapped into host coordinates before the linked
                                // handler runs. A non-linked element goes straight to the general
                                // handler below.
                                bool isLinked = ElementInfoCS.IsElementLinked(selectedElement, selectedDocument);
                                if (isLinked)
                                {
                                    try
                                    {
                                        // The row's "OpeningInfo" cell carries the ids used below.
                                        // Any other value type makes the cast null and skips the
                                        // linked handling.
                                        OpeningInfo openingInfo = this.elementBrowser.GetSelectedRows()[0].Cells["OpeningInfo"].Value as OpeningInfo;
                                        if (openingInfo != null)
                                        {
                                            FamilyInstance Opening = null;
                                            // The opening and the linked instance are looked up in
                                            // the active document by their ids. The instance's
                                            // UniqueId then selects the matching linked document.
                                            // Without a match, selectedDocument stays the active
                                            // one.
                                            Element opening = ElementInfoCS.GetElement(selectedDocument, openingInfo.openingUID);
                                            Instance linkedInstance = ElementInfoCS.GetElement(selectedDocument, openingInfo.linkedInstancesUID) as Instance;
                                            string uniqueID = null;
                                            if (linkedInstance != null)
                                            {
                                                uniqueID = linkedInstance.UniqueId;
                                            }

                                            LinkedDocumentInformation linkedDocDescription = DocumentManager.GetLinkedDocument(this.elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, uniqueID);
                                            if (linkedDocDescription != null)
                                            {
                                                selectedDocument = linkedDocDescription.document;
                                            }
                                            // The source opening is looked up in whichever
                                            // document was chosen above.
                                            Opening = ElementInfoCS.GetElement(selectedDocument, openingInfo.formOpeningFromUID) as FamilyInstance;


                                            XYZ location = MyGeometry.GetLocationPointPoint(Opening);
                                            // GetTransform maps a point from the link's
                                            // coordinates into the host's. For example, a link
                                            // placed 10 feet along X turns (2,0,0) into (12,0,0).
                                            XYZ linkedpoint = linkedInstance.GetTransform().OfPoint(location);
                                            Element host = null ;
                                            try
                                            {
                                                // The host is taken from the first related row's
                                                // "ZALTEZAElementHid" column. Any failure leaves it null
                                                // and the linked call still runs.
                                                host = (this.elementBrowser.BidBrowser.GetRelatedRows(openingInfo.openingUID, this.elementBrowser.BidBrowser._dataTable)[0]["ZALTEZAElementHid"] as ElementInfoCS).Element; 
                                            }
                                            catch{}

                                            // Any exception in this linked branch is caught by the
                                            // surrounding try, so the general handler below still
                                            // runs.
                                            this.elementBrowser._bem._bidBrowser_ElementAfterSelectCutOpeningLinked(selectedElement, host, linkedpoint, null);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                                // Runs for linked and non-linked selections alike, with the whole
                                // selection list.
                                this.elementBrowser._bem._bidBrowser_ElementAfterSelect(selectedElements);

                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Used as refreshCallback of the multi-configuration controller. Calls the stored
        /// RefreshChanges action with true, then rebuilds the browser tree. Errors are swallowed,
        /// and the result is always true.
        /// </summary>
        public bool RefreshCutOpeningStructuralData(string fileName)
        {
            try
            {

                if (this.RefreshChangesCutOpening != null)
                    this.RefreshChangesCutOpening(true);

                this.elementBrowser.bidBrowser.UpdateTree(); 
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Turns the configuration's selected groups into ElementFieldGroups flags. The value
        /// starts as Common, and each matching name in elementFilterSelected.Groups adds its flag;
        /// for example, Groups ["Host"] gives Common|Host. With getAllGroups true, any pass of the
        /// loop adds Architectural, Host, Mechanical, Cost and Assembly. An empty Groups list means
        /// the loop never runs, so getAllGroups has no effect then.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controlerModify2 = null;
            // Makes the same controller choice as the callers. Re-targeting FormController here
            // also changes it for every later step.
            if (this.FormController == null)
            {
                controlerModify2 = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            { 
                controlerModify2=this.FormController ;
                controlerModify2.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                
            }

            // Copied only when non-empty, so a controller's own defaults survive when none were
            // given.
            if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
            {
                controlerModify2.FormDefaultParameters = this.FormDefaultParameters;
            }
            DataSerializations.ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;

            controlerModify2.GetFilter(out elementFilter, out elementFilterSelected);

            // do interpretation = get needed constants
            ElementInfoCS.ElementFieldGroups agregattedGroups = ElementInfoCS.ElementFieldGroups.Common;
            // A failure while reading the filter returns the flags gathered so far.
            try
            {
                if (elementFilterSelected != null)
                {
                    foreach (string group in elementFilterSelected.Groups)
                    {
                        if (group == "Architectural" || getAllGroups==true)
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                        if (group == "Common" )
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Common;
                        if (group == "Host" || getAllGroups==true)
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Host;
                        if (group == "Mechanical" || getAllGroups==true)
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        if (group == "Costs" || getAllGroups==true)
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        if (group == "Assembly" || getAllGroups==true)
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                    // With no groups but some fields, GroupUtils derives the flags from the
                    // fields. Its result replaces the accumulated value rather than being combined
                    // with it.
                    if ( elementFilterSelected.Groups.Count ==0 &&  elementFilterSelected.Fields.Count != 0 )
                    {
                        agregattedGroups = GroupUtils.GetAgregattedGroupsFromFields(elementFilterSelected, elementFilter);
                    }

                }
            }
            catch { }
            return agregattedGroups;
        }

        /// <summary>
        /// With destrouButton false, the generic button stays visible but disabled. With true it is
        /// disposed, which also removes it from its parent. A null button is left alone.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == false )
            {
                elementBrowser.bidBrowser.GenericButton1.Visible = true;
                elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else if (elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == true)
            {

                try
                {
                    elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// Shown fires once, after the first display. With RestoreState set, the browser then
        /// restores its saved state.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState == true)
            {
                elementBrowser.RestoreFormState();
            }
        }

        /// <summary>
        /// Skipped entirely in AdjustViewMode. Otherwise the form takes the saved or default
        /// position, is forced to the normal window state, and has the sort filter reapplied when a
        /// sort-filter controller exists.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            if (!AdjustViewMode)
            {
                SetPosition();

                this.WindowState = FormWindowState.Normal;

                if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.SortFilterController != null)
                {
                    this.FormMultiConfigurationController.SetSortFilter();
                }
            }
        }

        /// <summary>
        /// Reuses the bounds saved by the last closed instance. locationX 0 means nothing is saved,
        /// so the form opens at (100, 100) with its designer size. A form last closed at exactly X
        /// = 0 also takes this branch.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new Size(width, height);
                try
                {
                    elementBrowser.bidBrowser.splitContainer1.SplitterDistance = splitterDistance;
                }
                catch { }
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Reloads the browser after changes. With Partial load options,
        /// RefreshAllDataFromSortFilter runs; otherwise RefreshConfiguration runs. The sort filter
        /// is then reapplied. Errors go to the debug log rather than to the user.
        /// </summary>
        public void CloseDataRefresh()
        {
            try
            {

                if (elementBrowser.LoadOptions == Modify2LoadOptions.Partial)
                {
                    elementBrowser.RefreshAllDataFromSortFilter();
                }
                else
                {
                    elementBrowser.RefreshConfiguration();
                }
                if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.SortFilterController != null)
                {
                    this.FormMultiConfigurationController.SetSortFilter();
                }
            }
            catch (Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" CloseDataRefresh()  ", ex);
            }
        }

        /// <summary>
        /// Saves the bounds into the static fields for SetPosition. A minimised window reports
        /// minimised bounds, so RestoreBounds keeps the normal size and place. The dynamic section
        /// box state is copied to a static session value only when the dialog ended with OK.
        /// </summary>
        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
            try
            {
                splitterDistance = elementBrowser.bidBrowser.splitContainer1.SplitterDistance;
            }
            catch { }

            //Dynamic section box
            if (this.elementBrowser != null && this.elementBrowser._bem != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.DialogResult==System.Windows.Forms.DialogResult.OK )
                ElementBrowserModify2.dynamicCheckboxCheckedSessionVar = this.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked;


            // Saves the clash-dependence checkbox state through the grid control when it exists.
            // Errors are ignored so that closing always completes.
            try//Show Clash Dependence-> Inverse Tree Dependences
            {
                if (this.elementBrowser != null &&
                    this.elementBrowser.bidBrowser != null &&
                    this.elementBrowser.bidBrowser.CheckBoxInverseTreeDependence != null )
                    this.elementBrowser.bidBrowser.SetClashDepenedenceSessionValue();
            }
            catch { }
        }

        /// <summary>
        /// The browser is notified first. Then the result is set and the form closes, which raises
        /// FormClosing and saves the bounds.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();

            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// When modeless, the form stays open and the browser reloads with RefreshDataHEAVY(false).
        /// When modal, ExitCode becomes AdjustView. Closing a modal form this way makes ShowDialog
        /// return Cancel, so ExitCode is what distinguishes this exit from Cancel.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            if (!this.Modal)
            {
                this.elementBrowser.RefreshDataHEAVY(false);
            }
            else
            {
                ExitCode = FormExitCodes.AdjustView;

                /**
                 * If this form is modal, its lifetime is limited to Revit and it CANNOT be operated.
                 * We have to move it to the background and allow Revit to be operated when the adjust view option is used.
                 * Later, we must open this form again.
                 */
                if (MinimizeFormOnAdjustView)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    this.Close();
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form already ends ShowDialog. Close also raises
            // FormClosing for modeless use.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Wired to HelpRequested, so pressing F1 opens the shared help. Sender and event arguments
        /// are ignored.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        /// <summary>
        /// Modeless counterpart of the selection-driven ShowDialog, with the same category check,
        /// file resolution and element collection. The multi-configuration controller's AllElements
        /// are not consulted. Returns whether ShowDialog2Modless prepared the browser; the form is
        /// not shown here.
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, String CategorySelectedParameterXmlFile = "")
        {
            List<ElementInfoCS> elements = new List<ElementInfoCS>();

            //get elements and the categories to which they belong
            HashSet<ElementId> selectedCategories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    selectedCategories.Add(element.Category.Id);
                    ElementInfoCS eiCS = new ElementInfoCS(element, true);
                    selectedElements.Add(eiCS);
                }
            }

            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            string categorySelectedParametersXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParametersXmlFile = CategorySelectedParameterXmlFile;
            }

            if (CheckCategories(selectedCategories) == false)
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false ;
            }

            if (this.FormController == null)
            {
                // Without a FormController, a caller-supplied file name is replaced here too:
                // "sp_<Category>.xml" for one category, "sp_Default.xml" otherwise.
                if (selectedCategories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        if (element == null || element.Category == null)
                        {
                            continue;
                        }
                        categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    categorySelectedParametersXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(categorySelectedParametersXmlFile))
                    categorySelectedParametersXmlFile = FormController.GetCategorySelectedParameterXmlFile(selectedCategories, commandData.Application.ActiveUIDocument.Selection.Elements, ref this.selectedCategoriesName, ref message, commandData, this.CategoryIds);
                if (categorySelectedParametersXmlFile == null)
                {
                    if (message != null)
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.ShowText(message);
                    return false ;
                }
                else
                {
                    if (this.FormController.DefaultConfiguration != null)
                        this.FormController.DefaultConfiguration.SetCategoryData(selectedCategories);
                }
            }



            if (this.selectedCategoriesName == null)
                selectedCategoriesName = "";


            var agregattedGroups = this.GetAgregattedGroups(categorySelectedParametersXmlFile, false);

            ElementInfoControlerModify2 controlerModify2 = null;
            if (this.FormController == null)
            {
                controlerModify2 = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controlerModify2 = this.FormController;
                controlerModify2.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            DataSerializations.ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;

            controlerModify2.GetFilter(out elementFilter, out elementFilterSelected);          

            // Rows from documents other than the active one are marked ReadOnly, as in the modal
            // path.
            foreach (ElementId ci in selectedCategories)
            {
                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
                    foreach (Element e in elementCollector.OfCategoryId(ci).WhereElementIsNotElementType())
                    {
                        ElementInfoCS type = new ElementInfoCS(e, false);
                        type.InitalizeFieldsByGroups(e, allDocuments, false, agregattedGroups);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            type.ReadOnly = true;
                        }
                        elements.Add(type);
                    }
                }
            }
            this.elementBrowser.SetSelectedCategories(allDocuments, selectedCategories);
            return ShowDialog2Modless(commandData, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile);
        }

        /// <summary>
        /// Sets both the form's and the browser's copies. CloseDataRefresh reads the browser's
        /// copy.
        /// </summary>
        public void SetLoadOptions(Modify2LoadOptions loadOptions)
        {
            this.LoadOptions = loadOptions;
            this.elementBrowser.LoadOptions = loadOptions;
        }

        /// <summary>
        /// Shared modal tail of the selection path. It initialises the browser with the file,
        /// passes BidLibraryLocation and the controller, loads the lists with a final false
        /// argument, updates the caption, initialises the controllers and shows the form modally.
        /// Returns Cancel without showing when loading fails.
        /// </summary>
        public DialogResult ShowDialog2(ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            elementBrowser.BidLibraryLocation = this.BidLibraryLocation;

            if (this.FormController == null)
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            {
                elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if (controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (false == elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, false))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return DialogResult.Cancel;
            }
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

            return this.ShowDialog();
        }

        /// <summary>
        /// Same steps as ShowDialog2, except that it loads with a final true argument, does not
        /// pass BidLibraryLocation, and returns true instead of showing the form.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile)
        {
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            this.commandData = commandData;
            elementBrowser.Init(categorySelectedParametersXmlFile);

            if (this.FormController == null)
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            else
            {
                elementBrowser.controler = this.FormController;

                // initalize the data in an existing controller.
                ElementInfoControlerModify2 controlerModify1 = elementBrowser.controler as ElementInfoControlerModify2;
                if (controlerModify1 != null)
                    controlerModify1.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            if (false == elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true))
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                return false;
            }
            // The caption is not extended when the name equals GlobalConstantsBid.Default_Global.
            if (!String.IsNullOrWhiteSpace(selectedCategoriesName) && selectedCategoriesName != GlobalConstantsBid.Default_Global)
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown == true)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            IModifyElementsController2 modify = elementBrowser.controler as IModifyElementsController2;
            if (modify != null)
                modify.InitController(ref elementBrowser);

            if (this.FormMultiConfigurationController != null)
            {
                this.FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }

            return true;
        }

    }
}
