/*
 * Sets up the element browser control by taking or gathering a list of element wrappers, choosing
 * which parameter columns to show, noting which categories the elements span, building a DataTable
 * from them and passing it to the embedded bidBrowser. The first Init overload can empty the
 * element list and ask the user for categories. It then fills the list from every document through
 * ExtraxtElements, filtered by a saved sort/filter configuration when one applies. The two
 * interference overloads take the elements as given and pass relation dictionaries to the browser;
 * the last also adds a UNIQUE_ID column and drops repeated element rows before calling
 * InitIntersection. State kept on the control between calls, such as _selectedCategories,
 * CategoryNames, controler and _bem, carries from one Init to the next, and _bem is created only
 * on the first successful call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.BID;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;
using Ac.Gui.Forms;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Returns false when the user cancels the category choice or when no table can be built,
        /// and true otherwise. When the element list is empty it is filled in place, every new
        /// element is added to selectedElements, and selectedCategory receives the single
        /// category's name or Default_Global.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {

            // Created only when absent, so categories picked in an earlier call survive and can be
            // offered again as the preselection in Partial mode.
            if (_selectedCategories == null)
            {
                _selectedCategories = new List<Category>();
            }

            _allElements = elements;
            _allDocuments = allDocuments;
            this.commandData = commandData;

            this.selectedElements = selectedElements;
            // These dictionaries are rebuilt on every call. commonParameters copies the empty
            // allParameters, so it also starts empty; BuildTable fills all three by ref.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable eTable = new ElementsToDataTable(false);


            // In Partial mode the caller's list is emptied. This is the same object stored in
            // _allElements, and emptying it forces the category prompt below.
            if (LoadOptions == Modify2LoadOptions.Partial)
            {
                elements.Clear();
            }

            if (elements.Count == 0)
            {
                // The controller is handed to the browser before prompting. The progress display
                // is hidden while the category dialog is open and shown again once extraction
                // finishes.
                bidBrowser._controler = controler;
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                List<Category> selectedCats = null;
                bool choosed = false;
                string configname = null;
                SortFilterSerialization2 SortFilter = null;

                if (LoadOptions == Modify2LoadOptions.Partial)
                {

                    // Any exception in this block is swallowed. choosed then keeps its last value
                    // and SortFilter may stay null, so if the dialog never confirmed, Init returns
                    // false.
                    try
                    {
                        ModifyElementsCategories lc = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                        lc.categoryIds = categoryIds;
                        lc.multiSelect = MultiSelect;
                        lc.FormMultiConfigurationController = this.GetFormMultiConfigurationController();

                        if (_selectedCategories != null && _selectedCategories.Count > 0)
                            lc.preselectedCategories = _selectedCategories;
                        choosed = lc.PromptSelectCategoryWithCategoryGroupingTabs();
                        selectedCats = lc.selectedCategories;
                        configname = lc.SavedConfiguration.SelectedValue.ToString();
                        // An empty configuration name resets the host form's load options to
                        // Undefined. Otherwise the named configuration's files are copied and its
                        // sort/filter is read back for use during extraction.
                        if (string.IsNullOrEmpty(configname))
                        {
                            MODIFY2_TEST form = this.FindForm() as MODIFY2_TEST;
                            if (form != null)
                                form.SetLoadOptions(Modify2LoadOptions.Undefined);
                        }
                        else
                        {
                            // The configuration is keyed by the single category's name when
                            // exactly one was picked, and by the controller's multi-category name
                            // otherwise. For example, one category "Doors" with configuration "A"
                            // reads "A.xml" under "Doors".
                            string name = lc.FormMultiConfigurationController._multiCategoryName;
                            if (selectedCats.Count == 1)
                            {
                                name = selectedCats[0].Name;
                            }
                            lc.FormMultiConfigurationController.CopyConfigurationFiles(name, configname);
                            SortFilter = lc.FormMultiConfigurationController.SortFilterController.Deserialize(name, configname + ".xml");
                            try
                            {
                                lc.FormMultiConfigurationController.SortFilterController.FromSelection = false;
                            }
                            catch { }
                        }
                    }
                    catch { }
                    // Cleared after the prompt because the old picks were only needed as a
                    // preselection. The list is refilled from the new choice below.
                    _selectedCategories.Clear();
                }
                else
                {
                    // A single category id skips the dialog. The id is cast to BuiltInCategory and
                    // looked up in the active document's categories, and the choice counts as
                    // confirmed.
                    if (categoryIds != null && categoryIds.Count == 1)
                    {
                        selectedCats = new List<Category> { commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault()] };
                        choosed = true;
                    }
                    else
                    {
                        ModifyElementsCategories lc = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                        lc.categoryIds = categoryIds;
                        lc.multiSelect = MultiSelect;
                        choosed = lc.PromptSelectCategoryWithCategoryGroupingTabs();
                        selectedCats = lc.selectedCategories;
                    }
                }

                if (choosed)
                {
                    // With one category its name becomes selectedCategory and it is appended to
                    // _selectedCategories. With several, the list is replaced and the name is
                    // Default_Global. This name builds the xml file names below; for a category
                    // named "Walls" the parameter file is selectedParametersFilePreffix +
                    // "Walls.xml".
                    if (selectedCats.Count == 1)
                    {
                        Category cat = selectedCats.First();
                        selectedCategory = cat.Name;
                        _selectedCategories.Add(cat);
                    }
                    else
                    {
                        _selectedCategories = selectedCats;
                        selectedCategory = GlobalConstantsBid.Default_Global;
                    }

                    // A confirmed choice with zero categories skips extraction, so elements stays
                    // empty but Init continues and builds an empty table.
                    if (selectedCats.Count > 0)
                    {

                        // An existing ElementInfoControlerModify2 is re-initialized with the new
                        // file names. Any other or missing controller is replaced by a new one.
                        if ((controler as ElementInfoControlerModify2) == null)
                        {
                            controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml", null);
                        }
                        else
                        {
                            (controler as ElementInfoControlerModify2).Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml");
                        }
                        bidBrowser._controler = controler;

                        // Appends to the same list object, so _allElements and the caller see the
                        // extracted elements.
                        ExtraxtElements(commandData, ref elements, allDocuments, selectedCats, SortFilter);

                        RefreshSelectedParameters(selectedParametersFilePreffix + selectedCategory + ".xml");

                        foreach (var item in elements)
                        {
                            selectedElements.Add(item);
                        }
                    }
                    Progress.Show(false);
                }
                else
                {
                    if (Progress.IsShown)
                        Progress.Hide();
                    // Cancelling returns before any columns, table or element manager are set up.
                    return false;
                }
            }


            // A null result means no saved column set exists. Default columns are then built and
            // saved so that the next load finds them, and only their names are kept in
            // selectedParameters.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);

                this.SaveSelectedParameters(_selectedParametersInfoList);

                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }

            // Special columns are added before BuildTable so that they can take part in building
            // the table.
            AddSpecialColumns();

            //new category grouping
            for (int i = 0; i < elements.Count; i++)
            {
                // CategoryNames is not reset here, so categories added by earlier Init calls still
                // count toward the check below.
                CategoryNames.Add(elements[i].Category);

            }

            // One category gives a title suffix such as " - Walls" and clears the multiple flag.
            // More than one gives an empty suffix and sets the flag. Zero leaves both values from
            // before.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // A null table makes Init return false before the browser or element manager are
            // touched.
            _dataTable = eTable.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
                return false;

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler, elements, allDocuments);
            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;


            // The element manager is made once per control. useModlessBem picks the
            // interference-check manager instead of the Modify2 one. Restoring the dynamic-section
            // checkbox from the session value is best effort, and any failure is ignored.
            if (_bem == null)
            {
                if (!useModlessBem)
                {
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection);
                    _bem.GenerateElementSelectionFunction();
                }
                else
                {
                    _bem = new PelreLia.Revit.BID.ExtentionsLC.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());
                    _bem.GenerateElementSelectionFunction();
                }
                try
                {
                    _bem.CheckBoxDynamicSectionBox.Checked = dynamicCheckboxCheckedSessionVar;
                }
                catch { }

            }
            return true;
        }

        /// <summary>
        /// Walks every selected category against every document, wraps each non-type element, and
        /// fills its fields for the browser's currently selected groups. Results are appended
        /// without clearing the list. With 2 categories and 3 documents there are 6 collector
        /// passes. A row filter is applied only when SortFilter has at least one entry; otherwise
        /// every element is kept.
        /// </summary>
        public void ExtraxtElements(ExternalCommandData commandData, ref List<ElementInfoCS> elements, List<Document> allDocuments, List<Category> selectedCats, SortFilterSerialization2 SortFilter)
        {
            var grps = bidBrowser.GetSelectedGroups();

            foreach (var cat in selectedCats)
            {
                foreach (var doc in allDocuments)
                {
                    var fec = new FilteredElementCollector(doc);
                    foreach (var elem in fec.OfCategoryId(cat.Id).WhereElementIsNotElementType())
                    {
                        ElementInfoCS curInfo = new ElementInfoCS(elem, false);
                        curInfo.InitalizeFieldsByGroups(elem, allDocuments, false, grps);
                        // Documents are told apart by PathName. Any element whose document path
                        // differs from the active document's is marked read-only.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            curInfo.ReadOnly = true;
                        }
                        if (SortFilter != null && SortFilter.RowFilter != null && SortFilter.RowFilter.Count > 0)
                        {
                            if (SortFilter.CheckElement(curInfo))
                            {
                                elements.Add(curInfo);
                            }
                        }
                        else
                        {
                            elements.Add(curInfo);
                        }

                    }

                }


            }

        }

        /// <summary>
        /// Returns the configuration controller of the host form when this control sits in a
        /// MODIFY2_TEST form, and null otherwise. An exception is logged and also gives null.
        /// </summary>
        private MultiConfigurationController2 GetFormMultiConfigurationController()
        {
            try
            {
                MODIFY2_TEST form = this.FindForm() as MODIFY2_TEST;
                if (form != null)
                {
                    return form.FormMultiConfigurationController;
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Sets up the browser for interference results from elements supplied by the caller, with
        /// no prompting. _selectedCategories is always reset, and elementsDictionary,
        /// elementSpaceDictionary and InterferenceRunManager are passed on to bidBrowser.Init.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, Dictionary<int, int> elementSpaceDictionary, PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager)
        {
            _selectedCategories = new List<Category>();

            _allElements = elements;
            _allDocuments = allDocuments;
            this.commandData = commandData;

            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable eTable = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);

                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }

            AddSpecialColumns();

            //new category grouping           
            for (int i = 0; i < elements.Count; i++)
            {                
                CategoryNames.Add(elements[i].Category);
            }

            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            _dataTable = eTable.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
                return false;


            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler, elements, elementsDictionary, allDocuments, elementSpaceDictionary, InterferenceRunManager);
            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;


            if (_bem == null)
            {  
                   // Unlike the first overload, the interference-check element manager is always
                   // used here.
                   _bem = new PelreLia.Revit.BID.ExtentionsLC.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());
                   _bem.GenerateElementSelectionFunction();
                

            }
            return true;
        }

        /// <summary>
        /// Works like the previous overload, but it also removes repeated element rows and passes
        /// the relation and extra-info tables to the browser. Setup then goes through
        /// InitIntersection with the active document.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments, List<ElementInfoCS> elements,
          HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, Dictionary<int, int> elementSpaceDictionary,
          I_InterferenceRun InterferenceRunManager, DataTable ElementRelations, DataTable AditionalInfo)
        {
            _selectedCategories = new List<Category>();

            _allElements = elements;
            _allDocuments = allDocuments;
            this.commandData = commandData;

            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable eTable = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);

                selectedParameters = new List<string>(_selectedParametersInfoList.Select(force_leaveaswriteline => force_leaveaswriteline.Name));
            }

            AddSpecialColumns();

            //new category grouping           
            for (int i = 0; i < elements.Count; i++)
            {                
                CategoryNames.Add(elements[i].Category);
            }

            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            _dataTable = eTable.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
                return false;


            // Removing repeats here keeps one row per element. The table is changed in place
            // before the browser receives it.
            AddUniqueIDandRemoveDublicatedRows(ref _dataTable);

         
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;

            // The relation tables are set on the browser first, and InitIntersection is then
            // called with the active document.
            bidBrowser.InitIntersection(commandData, _dataTable, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, null, elementsDictionary, elementSpaceDictionary, InterferenceRunManager, null);
            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;


            if (_bem == null)
            {
                
                _bem = new PelreLia.Revit.BID.ExtentionsLC.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());
                _bem.GenerateElementSelectionFunction();

            }
            return true;
        }


        /// <summary>
        /// Adds a UNIQUE_ID column filled from each row's element (the "ZALTEZAElementHid" cell), then
        /// removes every row whose id was already seen. The first row for an id stays and later
        /// rows go, so with three rows for one element, two are removed. Rows with no element, or
        /// with an empty id, are never removed. A DataTable already holding a UNIQUE_ID column
        /// makes Columns.Add throw before any row changes.
        /// </summary>
        public static void AddUniqueIDandRemoveDublicatedRows(ref DataTable dataTable)
        {

            dataTable.Columns.Add("UNIQUE_ID", typeof(string));
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    ElementInfoCS elementInfo = row["ZALTEZAElementHid"] as ElementInfoCS;
                    if (elementInfo != null)
                    {
                        row["UNIQUE_ID"] = elementInfo.Element.UniqueId;
                    }
                }
                catch { }

            }

            // Repeated rows are only gathered in this pass. Removing them while looping over
            // dataTable.Rows would change the collection being looped over and make the loop
            // throw.
            Dictionary<string, List<DataRow>> uniqueIDdublicated = new Dictionary<string, List<DataRow>>();
            HashSet<string> uniqueID = new HashSet<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Rows whose element gave no id hold DBNull. The cast then throws, and the
                    // catch skips the row, so such rows are never counted or removed.
                    string uID = (string)row["UNIQUE_ID"];
                    if (!string.IsNullOrEmpty(uID))
                    {
                        if (!uniqueID.Contains(uID))
                        {
                            uniqueID.Add(uID);
                        }
                        else
                        {
                            if (!uniqueIDdublicated.ContainsKey(uID))
                            {
                                uniqueIDdublicated.Add(uID, new List<DataRow>());
                            }
                            uniqueIDdublicated[uID].Add(row);
                        }
                    }
                }
                catch
                {
                }
            }

            // Only the later rows for each id were stored, so the first row for every id stays in
            // the table.
            if (uniqueIDdublicated != null && uniqueIDdublicated.Count > 0)
            {
                foreach (var item in uniqueIDdublicated)
                {
                    try
                    {
                        if (item.Value != null && item.Value.Count > 0)
                        {
                            foreach (var remItem in item.Value)
                            {
                                dataTable.Rows.Remove(remItem);
                            }
                        }
                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// Offers the user a grid of categories and returns true when at least one was chosen. When
        /// categoryIds is given, the list is narrowed to those ids. If none of them exist, a
        /// message lists them and no dialog is shown. It also records in _isMultipleCategories
        /// whether the pick was multi-select.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null)
        {

            selectedCats = new List<Category>();

            Dictionary<string, Category> CategoryList = ModifyElementsCategories.ChooseCategory(commandData);

            if (CategoryList != null && CategoryList.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> CategoryList2 = new Dictionary<string, Category>();
                foreach (var item in CategoryList)
                {
                    // Categories are matched by the integer value of their id, for example a
                    // built-in category id in categoryIds against Category.Id.IntegerValue.
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        CategoryList2.Add(item.Key, item.Value);
                    }
                }

                if (CategoryList2 != null && CategoryList2.Count > 0)
                {
                    CategoryList.Clear();
                    CategoryList = CategoryList2;
                }
                else
                {
                    string missingCat = string.Empty;

                    // Each requested id is shown by its BuiltInCategory name, one per line as " -
                    // NAME".
                    foreach (var item in categoryIds)
                    {
                        BuiltInCategory BICat = (BuiltInCategory)item;
                        missingCat = missingCat + " - " + BICat.ToString() + "\n";
                    }

                    MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCat), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // Emptying the list skips the dialog, so the method returns false.
                    CategoryList.Clear();
                }

            }

            if (CategoryList != null && CategoryList.Count > 0)
            {
                DataTable dataGridCategories = new DataTable();

                // The Category object travels in its own column so that a selected row can be
                // turned back into a Category. The visible column holds the name and sets the sort
                // order.
                dataGridCategories.Columns.Add("CategoryElement", typeof(Autodesk.Revit.DB.Category));
                dataGridCategories.Columns.Add("Category");
                DataView dv = dataGridCategories.DefaultView;
                dv.Sort = "Category";

                foreach (var item in CategoryList)
                {
                    dataGridCategories.Rows.Add(item.Value, item.Key);
                }

                dataGridCategories.DefaultView.Sort = "Category";
                GC.Collect();

                string selectCategories = Localization.GetString("globalCaptionSelectCategories");

                string Category = Localization.GetString("globalCaptionCategory");

                FormShowData showCategories = new FormShowData(dataGridCategories.DefaultView, selectCategories, DataGridViewSelectionMode.FullRowSelect,
                    new bool[] { false, true }, new int[] { 10, 300 }, new string[] { "CategoryElement", Category });


                showCategories.EnableDoubleClick();
                showCategories.dataGrid.MultiSelect = multiSelect;
                showCategories.Width = 300;

                // Only an OK result reads the selection; any other result leaves selectedCats
                // empty, and the method returns false.
                DialogResult result = showCategories.ShowDialog();
                Autodesk.Revit.DB.Category selCat = null;
                if (result == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection rows = showCategories.dataGrid.SelectedRows;

                    if (rows != null)
                    {
                        foreach (DataGridViewRow row in rows)
                        {
                            try
                            {
                                if (multiSelect == true)
                                {
                                    selCat = row.Cells["CategoryElement"].Value as Autodesk.Revit.DB.Category;
                                    // Duplicates are checked by reference, so the same Category
                                    // object is added only once.
                                    if (!selectedCats.Any(catIE => catIE == selCat))
                                    {
                                        selectedCats.Add(selCat);
                                    }
                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    // In single-select mode the first selected row decides the
                                    // result, and the method returns right away.
                                    selCat = row.Cells["CategoryElement"].Value as Autodesk.Revit.DB.Category;
                                    selectedCats.Add(selCat);
                                    _isMultipleCategories = false;
                                    return true;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            if (selectedCats.Count > 0)
            {
                return true;
            }

            return false;

        }
    }
}
